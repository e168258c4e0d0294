/*
 * Holds one panel field's list and form geometry, its flag bits and per-row state, and writes the
 * field's HTML. Render picks one of RenderStatic, RenderList or RenderForm from IdxPanel, the
 * panel mode and the Flags bits. Those methods get positions from FldRect, GetHeaderRect and
 * GetValueRect and write markup through w.WriteStr. The setters store new values and call
 * RD3Change with a numeric code for each property they change. Per-row values sit in Values,
 * indexed by Parent.ValidatingRow, or by Parent.AttR when no row is validating.
 */
using System;
using System.Collections;

namespace com.obrivia.ids {
	[Serializable]
	public sealed partial class PField {
		internal const string RD3IDENT_SEPARATOR = "|";
		internal const string RD3IDENT_SEPARATOR_VALUE = "=";
		/// <summary>
		/// Owning panel; page and group flags, visual styles, panel mode and the current row are
		/// all read through it.
		/// </summary>
		internal IDPanel Parent;
		internal int	  Index;
		internal int 	  VisualStyle;
		/// <summary>
		/// Bit field tested across the class: bit 2 and bit 1 carry visibility and enabled state
		/// (see GetDynFlags and SetDynFlags), 0x10000 selects list-column layout in list mode, and
		/// the higher bits select header and presence options per mode.
		/// </summary>
		internal int	  Flags;
		public String	 iGuid;
		internal int	  Page;
		internal int 	  Group;
		internal String   Expr;
		internal int	  DataType;
		internal int 	  MaxLength;
		internal int	  vScale;
		internal int	  iVisualFlags;
		internal int 	  ListLeft;
		internal int	  ListTop;
		internal int	  ListWidth;
		internal int	  ListHeight;
		internal int	  FormLeft;
		internal int	  FormTop;
		internal int	  FormWidth;
		internal int 	  FormHeight;
		internal int	  FormNumRow;
		internal int	  ListNumRow;
		public  Rect	 DesignListRect;
		public  Rect	 DesignFormRect;
		internal int   SortMode;
		internal bool	 MultiUpload;
		internal int   MaxUploadFiles;
		internal int	  MstCol;
		internal int	  SubFrame;
		internal int	  CmdIdx;
		internal PQuery   QueryValueSource;
		internal bool 	 Unbound;
		internal bool	 IsNamed;
		internal bool	 IsExtended;
		internal int	  EditorType;
		internal String   ActImg;
		internal bool	 RDCaption;
		internal int	  Transformation;
		internal int    TrOffset;
		internal bool	 flLookupExtended;
		internal int[]	PosDimPerc;
		internal Hashtable   CellSubForms;
		internal ArrayList FontList;
		internal ArrayList ColorList;
		internal ArrayList TokenList;
		internal int   GroupAggregation;
		internal IDVariant  GroupAggrLabel;
		internal int   GroupDirection;
		bool RD3Changed;
		internal bool UseHilight, UserChangedField;
		internal String iQBESep;
		internal bool iMultiCriteria, useTextSelection, sendSelection;
		public  String iClassName;
		public 	String   QBEComboFilterValue;
		public 	String   QBEFilterPopup;
		public 	bool    iRowBreakBefore;
		internal String   CustomElementCls;
		internal String   FieldCode;

		// exported Methods

		public bool IsActive(){
			// Only bit 0x02000000 is tested; every other bit is ignored.
			return (Flags & (int)(0x02000000)) != (int)(0);
		}
		
		

		/// <summary>
		/// Per-row elements are created only on a call made while CustomElementCls is still null
		/// and the class name is exactly "CustomElementSubForm"; later calls just overwrite the
		/// class name and code. With CustomElementCls null, a null classname throws at Equals.
		/// </summary>
		public void SetCustomContentCls(String code, String classname) {
			if (CustomElementCls == null && classname.Equals("CustomElementSubForm")) {
				for (int i = 0 ; i < Values.Length; i++) {
					PValue rec = (PValue)Values[i];
					// Rows that already have an element keep it. Each new one is flagged RD3NewObj
					// and its row is marked changed with code 0.
					if (rec.iCustomElement == null) {
						rec.iCustomElement = new CustomElement(rec, "CustomElementSubForm");
						rec.iCustomElement.RD3NewObj = true;
						rec.RD3Change((int)0);
					}
				}
			}
			CustomElementCls = classname;
			FieldCode = code;
		}

		/// <summary>
		/// Returns null until SetCustomContentCls has set a class; after that it reads the element
		/// of the validating row, or of Parent.AttR when ValidatingRow is -1.
		/// </summary>
		public CustomElement GetCustomElem() {
			if (CustomElementCls == null)
				return null;
			return ((PValue)Values[(int)((Parent.ValidatingRow == -1) ? Parent.AttR : Parent.ValidatingRow)]).iCustomElement;
		}

		/// <summary>
		/// PropType 0 reads list geometry and any other value reads form geometry, into a new Rect
		/// the caller may change. In list mode, with bit 0x10000 clear and the row selector shown,
		/// Left moves 20 to the right, e.g. ListLeft 100 gives 120.
		/// </summary>
		internal Rect FldRect(int PropType)
		{
			Rect r = new Rect();
			if (PropType == (int)0) {
				r.Left = ListLeft;
				r.Top = ListTop;
				r.Width = (int)ListWidth;
				r.Height = (int)ListHeight;
				if (((int)(Flags & 0x00010000) == (int)(0)) && Parent.ShowRowSelector)
					r.Left += 20;
						  
			}
			else {
				r.Left = FormLeft;
				r.Top = FormTop;
				r.Width = FormWidth;
				r.Height = FormHeight;
			}
			return (r);

		}

		/// <summary>
		/// Stores the rect as given, with no row-selector shift, and reports change codes 19 to 22
		/// for list geometry or 31 to 34 for form geometry.
		/// </summary>
		internal void set_FldRect(int PropType, Rect r)
		{
			if (PropType == (int)0) {
				ListLeft = r.Left;
				ListTop = r.Top;
				ListWidth = (int)r.Width;
				ListHeight = (int)r.Height;
				RD3Change((int)19); RD3Change((int)20); RD3Change((int)21); RD3Change((int)22);
			}
			else {
				FormLeft = r.Left;
				FormTop = r.Top;
				FormWidth = (int)r.Width;
				FormHeight = (int)r.Height;
				RD3Change((int)31); RD3Change((int)32); RD3Change((int)33); RD3Change((int)34);
			}

		}

		public bool IsPresent()
		{
			return (IsPresent(true));
		}

		/// <summary>
		/// Checks run in order and the first failure returns false: the page's bit 2 is clear, the
		/// group's bit 2 is clear, the field's own bit 2 is clear (only when flCheckVisible), or
		/// the field sits on a page other than Parent.PanelPage. For example, Page 1 while
		/// PanelPage is 0 gives false. Otherwise the answer is bit 0x20000 in panel mode 0, or bit
		/// 0x40000 in any other mode.
		/// </summary>
		internal bool IsPresent(bool flCheckVisible)
		{
			if (Page != -1 && ((Parent.bPages(Page).Flags & (int)2) == (int)0)) return(false);
			if (Group != -1 && ((Parent.bGroups(Group).Flags & (int)2) == (int)0)) return(false);
			if (flCheckVisible && ((Flags & (int)2) == (int)0)) return(false);
			if (Page > -1 && Parent.PanelPage != Page) return(false);
			if (Parent.PanelMode == (int)0) {
				if ((Flags & (int)0x00020000) > (int)0) return (true);
			} else {
				if ((Flags & (int)0x00040000) > (int)0) return (true);
			}
			return (false);
		}

		/// <summary>
		/// Resize modes go into the HResMode and VResMode slots at index PropType. Only PropType 0
		/// or 1 also copies the rect into the matching design rect and reports codes 24/25 or
		/// 36/37.
		/// </summary>
		internal void SetRect(int PropType, Rect r, int hr, int vr) {
			set_FldRect(PropType, r);
			HResMode[PropType] = hr;
			VResMode[PropType] = (int)vr;
			if (PropType == (int)0) { RD3Change((int)24); RD3Change((int)25); DesignListRect = r; }
			if (PropType == (int)1) { RD3Change((int)36); RD3Change((int)37); DesignFormRect = r; }
		}

		/// <summary>
		/// Reports change code 26 for list header size and 38 for form header size; any other
		/// PropType only updates the array.
		/// </summary>
		internal void SetHeaderSize(int PropType, int s)
		{
			HeaderSize[PropType] = (int)s;
			if (PropType == (int)0) { RD3Change((int)26); }
			if (PropType == (int)1) { RD3Change((int)38); }
		}

		public void set_HdrSize(int PropType, int s) { SetHeaderSize(PropType, s); }
		public int HdrSize(int PropType) { return(HeaderSize[PropType]); }
		internal void SetVisualStyle(int NewValue)
		{
			// The field-wide style changes only when no row is validating or IdxPanel is -1;
			// otherwise only the validating row's value gets the new style.
			if (Parent.ValidatingRow == -1 || IdxPanel == -1) {
				if (VisualStyle != NewValue) {
					// Style 0 counts as control type 1. Only a move into control type 7 switches
					// the editor to 1, and only a move out of type 7 switches it back to 0; other
					// changes leave the editor alone.
					int OldType = (VisualStyle == (int)0) ? (int)1 : Parent.VS.ControlType(VisualStyle);
					int NewType = (NewValue == (int)0) ? (int)1 : Parent.VS.ControlType(NewValue);
					if (NewType == (int)7) {
						Parent.SetFieldEditor(Index, 1); // Edit
					}
					else if (OldType == (int)7) {
						Parent.SetFieldEditor(Index, 0); // PopField
					}
					VisualStyle = NewValue;

					// Reached only when the style actually changes, so setting the same value
					// reports nothing.
					RD3Change((int)3);
				}
			} else
				Values[(int)Parent.ValidatingRow].VisualStyle = NewValue;
		}

		/// <summary>
		/// Mask bit 2 updates the validating row's Visible and bit 1 its Enabled, each to 0 or 1
		/// from the same bit of vFlags. Parent.ValidatingRow must be a valid row index here.
		/// </summary>
		internal void SetDynFlags(int vFlags, int Mask)
		{
			if ((Mask & (int)2) > 0) {
				PValue v = (PValue)Values[(int)Parent.ValidatingRow];
				v.Visible = ((vFlags & (int)2) == (int)0) ? (int)0 : (int)1;
				// A visibility change raises the panel's RD flag only when the field would be
				// present if its own visible bit were ignored.
				if (IsPresent(false)) Parent.set_RD(true);
			}
			if ((Mask & (int)1) > 0) {
				PValue v = (PValue)Values[(int)Parent.ValidatingRow];
				v.Enabled = ((vFlags & (int)1) == (int)0) ? (int)0 : (int)1;
			}
		}

		public int GetDynFlags()
		{
			// Starts from Flags and clears bit 2 or bit 1 when the validating row's last visible
			// or enabled state was 0. For example, Flags 3 with LastVisible 0 gives 1.
			int r = Flags;
		
			if (((PValue)(Values[(int)Parent.ValidatingRow])).LastVisible == (int)0) r &= ~((int)2);
			if (((PValue)(Values[(int)Parent.ValidatingRow])).LastEnabled == (int)0) r &= ~((int)1);

			return(r);
		}

		/// <summary>
		/// Appends in call order with no duplicate check on Value or Name.
		/// </summary>
		internal void AddVLItem(IDVariant Value, String Name, String Description, String Image, int VisIdx)
		{
			PVLItem NewEntry = new PVLItem();

			NewEntry.Name = Name;
			NewEntry.Description = Description;
			NewEntry.Image = Image;
			NewEntry.Value = Value;
			NewEntry.VisIdx = VisIdx;

			ValueList.Add(NewEntry);
		}

		/// <summary>
		/// Panel mode 0 tests bit 0x00200000 and any other mode tests 0x00400000; a true result
		/// makes the header sit above the value rather than beside it.
		/// </summary>
		bool IsVertHeader(int PanelMode) {
			if (PanelMode == (int)0) {
				return((Flags & (int)0x00200000) != (int)0);
			} else {
				return((Flags & (int)0x00400000) != (int)0);
			}
		}

		/// <summary>
		/// Panel mode 0 tests bit 0x80000 and any other mode tests 0x00100000.
		/// </summary>
		bool IsHeaderHidden(int PanelMode) {
			if (PanelMode == (int)0) {
				return((Flags & (int)0x80000) != (int)0);
			} else {
				return((Flags & (int)0x00100000) != (int)0);
			}
		}

		internal Rect GetHeaderRect(int PanelMode) {
			Rect r = new Rect();

			// A list-mode column header takes the column's width but the panel's top and header
			// height, shifted left by Parent.LeftOffs.
			if (PanelMode == (int)0 && ((Flags & (int)0x10000) != (int)0)) {
				r.Left = ListLeft - Parent.LeftOffs;
				r.Top = Parent.ListTop;
				r.Width = ListWidth;
				r.Height = (int)Parent.HeaderSize;
				return(r);
			}
			// A hidden header returns an empty Rect.
			if (IsHeaderHidden(PanelMode)) {
				return(r);
			} else {
				r = FldRect(PanelMode);
				// A vertical header keeps the field rect but takes HeaderSize as its height; a
				// side header takes it as its width, e.g. a field 200 wide with HeaderSize 80
				// gives a header 80 wide.
				if (IsVertHeader(PanelMode)) {
					r.Height = (int)HeaderSize[PanelMode];
				} else {
					r.Width = (int)HeaderSize[PanelMode];
				}
				return(r);
			}
		}

		internal Rect GetValueRect(int PanelMode, int nRow) {
			Rect r = FldRect(PanelMode);
			if (PanelMode == (int)0 && ((Flags & (int)0x10000) != (int)0)) {
				// Each row moves down by MaxHRow plus OffsetRow(), e.g. nRow 3, MaxHRow 20 and
				// offset 2 add 66 to Top.
				r.Top += (int)nRow * ((int)Parent.MaxHRow + (int)Parent.OffsetRow());
				r.Left -= (int)Parent.LeftOffs;
				return(r);
			}
			if (IsHeaderHidden(PanelMode)) {
				return(r);
			} else {
				// The value takes what the header leaves after a 4-pixel gap: width 200 with
				// header 80 gives width 116 and Left moved 84.
				if (IsVertHeader(PanelMode)) {
					r.Height = (int)(r.Height - HeaderSize[PanelMode] - 4);
					r.Top += (int)(HeaderSize[PanelMode] + 4);
				} else {
					r.Width = (int)(r.Width - HeaderSize[PanelMode] - 4);
					r.Left += (int)(HeaderSize[PanelMode] + 4);
				}
				return(r);
			}
		}

		internal void Render(WebEntryPoint w, WebForm pForm, int nRow, int AttR)
		{
			// When IdxPanel is -1 the presence check is skipped here; RenderStatic then runs only
			// for AttR 0 and only if the field is present ignoring its own visible bit.
			if (IdxPanel != -1 && !IsPresent()) return;
			if (IdxPanel == -1) {
				if (AttR == (int)0) {
					if (IsPresent(false)) RenderStatic(w, pForm);
				}
			} else {
				// List-column fields render once per row; form-layout fields render only for AttR
				// 0.
				if (Parent.PanelMode == (int)0 && ((int)(Flags & (int)0x10000) > (int)0)) {
					RenderList(w, pForm, nRow, AttR, false);
				} else {
					if (AttR == 0 && IsVisible(AttR)) RenderForm(w, pForm, nRow, false);
				}
			}
			// For a field with a command, row 0 also writes script that stores this field's
			// element name under the command's FKNum. When RDStatus is 2 the statements are
			// written without the script tags.
			if (CmdIdx > (int)0 && AttR == (int)0) {
				int ComplIdx = w.CmdObj.CmdLin[CmdIdx].FKNum;
				if (w.UseRD && ComplIdx > (int)0) {
					if (w.RDStatus != (int)2) w.Out.Write("<script>if (!" + "StdFKInit" + ") InitStdFK();");
					w.Out.Write("window.parent.frames['Main'].CstFK["+(object)ComplIdx+"]='A"+Parent.FrIndex+"C"+Index+"R0';");
					if (w.RDStatus != (int)2) w.Out.Write("</script>");
				}
			}
		}

		internal void RenderForm(WebEntryPoint w, WebForm pForm, int nRow, bool onlyhdr)
		{
			Rect r;
			int	BkCol, GrBkCol;
			int	cVS;
			bool	flMultiRow;
		
			cVS = GetVisualStyle(nRow);
			if ((int)Parent.PanelMode == (int)0) {
				flMultiRow = (int)ListNumRow > (int)1;
			} else {
				flMultiRow = (int)FormNumRow > (int)1;
			}

			if (!IsHeaderHidden(Parent.PanelMode)) {
				r = GetHeaderRect(Parent.PanelMode);
				// The header div id is F, frame index, H, field index; RenderList and RenderStatic
				// use the same pattern.
				w.WriteStr("<div id=\"F" + Parent.FrIndex + "H" + Index + "\" style=\"" + Parent.VS.GetWebRect(cVS, ((int)Parent.PanelMode) == 1 ? (int)4 : (int)2, r, (int)0, w.BrowserClass));
				w.WriteStr(";" + HdrFormStyle(nRow));

				BkCol = Parent.VS.Color(cVS, (int)17);
				GrBkCol = Parent.VS.GradCol(cVS, (int)17);
				// A gradient is used only when the browser class is not 2 and a gradient color
				// exists. Otherwise the solid color is written with opacity only below 100, and
				// with filter:none in any other case.
				if (w.BrowserClass != (int)2 && GrBkCol != -1){
					w.WriteStr(";background-color:none;" + Glb.GetWebGradient(BkCol, GrBkCol, Parent.VS.GradDir(cVS, (int)17)));
				}else{
					w.WriteStr(";background-color:" + Glb.GetWebColor(BkCol));
					if (w.BrowserClass != (int)2 && Parent.VS.Opacity(cVS, (int)17) < 100){
						w.WriteStr(";" + Glb.GetWebOpacity(Parent.VS.Opacity(cVS , (int)17)));
					}else{
						w.WriteStr(";filter:none");
					}
				}
				if (!w.ParamsObj().ShowFieldImageInValue && (int)Image.Length > (int)0){
					w.WriteStr(";background-image:url(images/" + Image + ")");
				}
				w.WriteStr(";" + GetHeaderAlignStyle(cVS));
				// Single-row fields forbid wrapping, so a header with ListNumRow or FormNumRow of
				// 1 stays on one line.
				if (!flMultiRow) w.WriteStr(";white-space:nowrap");
				w.WriteStr(HandleNNStyle());
				w.WriteStr("\" class=VSH" + cVS);
				w.WriteStr(" title=\"" + Glb.HTMLEncode(Tooltip) + "\"");
				w.WriteStr(">");
				if (Parent.PanelMode == (int)0) {
					w.WriteStr(Glb.HTMLEncode(AbbrHeaderList, false, true));
				} else {
					w.WriteStr(Glb.HTMLEncode(AbbrHeaderForm, false, true));
				}

				GetBlobCaption(w, r, nRow);

				w.WriteStr("</div>");
			}

			if (!onlyhdr) {
				r = GetValueRect((int)Parent.PanelMode, 0);
				// The value rect uses row 0 whatever nRow is, and panel mode 1 passes true as the
				// third argument.
				RenderValue(w, nRow, Parent.PanelMode == (int)1, r);
			}
		}

		internal void RenderStatic(WebEntryPoint w, WebForm pForm)
		{
			Rect		r;
			String	Txt;
			bool		flMultiRow;

			// With bit 2 clear only an empty positioned span is written, under the same id a
			// visible field would use.
			if ((Flags & (int)0x00000002) == (int)0) {
				if (SubFrame != 0) {
					w.WriteStr("<span id=F" + pForm.FormIdx + "I" + SubFrame);
				} else {
					w.WriteStr("<span id=F" + Parent.FrIndex + "H" + Index);
				}
				w.WriteStr(" style=\"" + Parent.VS.GetWebRect(VisualStyle, Parent.PanelMode == (int)0? (int)2 : (int)4, (int)1, (int)1, (int)0, (int)0, (int)2, w.BrowserClass));
				w.WriteStr("\"></span>");
				return;
			}

			if ((int)Parent.PanelMode == (int)0) {
				flMultiRow = (int)ListNumRow > (int)1;
			} else {
				flMultiRow = (int)FormNumRow > (int)1;
			}

			r = FldRect(Parent.PanelMode);
			w.WriteStr("<div style=\"" + Parent.VS.GetWebRect(VisualStyle,Parent.PanelMode == 0? (int)1 : (int)6, r, 0, w.BrowserClass));
			if ((int)Image.Length > (int)0){
				w.WriteStr(";background-image:url(images/" + Image + ")");
			}
			if (SubFrame != 0) {
				String szOverflowStyle = "";
				// ShowScrollbar 0 hides both scrollbars, 1 allows only horizontal, 2 allows only
				// vertical; any other value, or missing content, falls back to overflow:auto.
				if (Parent.Parent.Frames[SubFrame].Content != null) {
					switch (Parent.Parent.Frames[SubFrame].Content.ShowScrollbar) {
					case 0:
						szOverflowStyle = ";overflow:hidden";
						break;
					case 1:
						szOverflowStyle = ";overflow-y:hidden;overflow-x:auto";
						break;
					case 2:
						szOverflowStyle = ";overflow-x:hidden;overflow-y:auto";
						break;
					}
				}
				if (szOverflowStyle.Length == 0)
					szOverflowStyle = ";overflow:auto";
				w.WriteStr(szOverflowStyle);
			}
			if (!flMultiRow) w.WriteStr(";white-space:nowrap");
			w.WriteStr("\" class=VSV" + VisualStyle);
			// The tooltip goes on the div unless this is a non-subframe field with both VisFlags
			// bit 0x00200000 and Flags bit 1 set; in that case the image input below carries it.
			if (SubFrame != 0 || (VisFlags(0) & (int)0x00200000) == (int)0 || (Flags & (int)0x00000001) == (int)0) {
			  if (Tooltip.Length > 0) w.WriteStr(" title=\"" + Glb.HTMLEncode(Tooltip) + "\"");
			}
			if (SubFrame != 0) {
				w.WriteStr(" id=F" + pForm.FormIdx + "I" + SubFrame);
			} else {
				w.WriteStr(" id=F" + Parent.FrIndex + "H" + Index);
			}
			w.WriteStr(">");
			if (SubFrame != 0) {
				// Embedded content gets the rect less 12 in width and less 24, plus 20 more unless
				// the frame is hidden, in height: 300x200 with a shown frame gives 288x156.
				if (Parent.Parent.Frames[SubFrame].Content is OBook) {
					((OBook)Parent.Parent.Frames[SubFrame].Content).Width = r.Width - 8 - 4;
					((OBook)Parent.Parent.Frames[SubFrame].Content).Height = r.Height - 24 - (Parent.Parent.Frames[SubFrame].FrHidden ? 0 : 20);
				}
				if (Parent.Parent.Frames[SubFrame].Content is ATree) {
					((ATree)Parent.Parent.Frames[SubFrame].Content).Width = r.Width - 8 - 4;
					((ATree)Parent.Parent.Frames[SubFrame].Content).Height = r.Height - 24 - 20;
				}
				if (Parent.Parent.Frames[SubFrame].Content is AGraph) {
					int nWidth = r.Width - 8 - 4;
					int nHeight = r.Height - 24 - (Parent.Parent.Frames[SubFrame].FrHidden ? 0 : 20);
					// The graph is rebuilt only when its size actually changes.
					if (((AGraph)Parent.Parent.Frames[SubFrame].Content).Width != nWidth || ((AGraph)Parent.Parent.Frames[SubFrame].Content).Height != nHeight) {
						((AGraph)Parent.Parent.Frames[SubFrame].Content).Width = nWidth;
						((AGraph)Parent.Parent.Frames[SubFrame].Content).Height = nHeight;
						((AGraph)Parent.Parent.Frames[SubFrame].Content).UpdateGraph(w, true);
					}
				}
				Parent.Parent.Frames[SubFrame].Render(w, pForm, false);
			} else {
				if (((int)(VisFlags((int)0)) & (int)0x00200000) != (int)0 && (Flags & (int)0x00000001) != (int)0) {
					String onclk = (this.CmdIdx > 0) ? w.CmdObj.CmdLin[CmdIdx].ConfirmationEvent(w) : "";
					w.WriteStr("<span style=\"position:absolute;" + Parent.VS.GetWebRect(VisualStyle,Parent.PanelMode == 0? (int)1 : (int)6, (int)0, (int)0, (int)(-999), (int)(-999), (int)2, w.BrowserClass) + "\">");
					w.WriteStr("<input " + w.DTTObj.GetDTTID(this.iGuid, 0 + "act") + "type=image " + onclk);
					if (Tooltip.Length > 0) w.WriteStr(" title=\"" + Glb.HTMLEncode(Tooltip) + "\"");
					w.WriteStr(" name=A" + Parent.FrIndex + "C" + Index + "R0 src=\"images/tsubmit.gif\" style=\"" + Parent.VS.GetWebRect(VisualStyle,(Parent.PanelMode == (int)0? (int)1 : (int)6), (int)-999, (int)-999, r.Width, r.Height, (int)1, w.BrowserClass) + "\">");
					w.WriteStr("</span>");
				}
				if (Parent.VS.Mask(VisualStyle).Length > 0){
					// The header text goes through the style's mask when there is one. A mask of
					// exactly "=" on the row-0 style leaves the text unencoded.
					Txt = IDL.Format(new IDVariant(Header), new IDVariant(Parent.VS.Mask(VisualStyle)),(Object)w).stringValue();
				}else{
					Txt = Header;
				}
				int cVS = GetVisualStyle((int)0);
				if (!Parent.VS.Mask(cVS).Equals("=")) {
					Txt = Glb.HTMLEncode(Txt, false, true);
				}
				w.WriteStr(Txt);
			}
			w.WriteStr("</div>");
		}

		internal void RenderList(WebEntryPoint w, WebForm pForm, int nRow, int AttR, bool onlyhdr)
		{
			Rect r;
			int cVS;
	

			cVS = GetVisualStyle(nRow);

			if (AttR == (int)0 && !IsHeaderHidden(Parent.PanelMode)) {
				r = GetHeaderRect(Parent.PanelMode);
				// When the field belongs to a group, the group's list height is cut from the top
				// of the header.
				if (Group > (int)-1) {
					r.Top = r.Top + (int)(Parent.bGroups(Group).ListHeight);
					r.Height = r.Height - (int)(Parent.bGroups(Group).ListHeight);
				}
				w.WriteStr("<div id=\"F" + Parent.FrIndex + "H" + Index + "\" style=\"" + Parent.VS.GetWebRect(cVS, 2, r.Left, r.Top, r.Width + 1, r.Height + 1, 0, w.BrowserClass));
				if (!w.ParamsObj().ShowFieldImageInValue && (int)Image.Length > (int)0){
					w.WriteStr(";background-image:url(images/" + Image + ")");
				}
				w.WriteStr(";" + GetHeaderAlignStyle(cVS));
				if (w.BrowserClass == 2 && Parent.VS.GradCol(cVS, 7) != -1) {
					w.WriteStr(";background-color:" + Glb.GetWebColor(Parent.VS.Color(cVS, 7)));
				}
				w.WriteStr(HandleNNStyle());
				w.WriteStr("\" class=VSH" + cVS);
				w.WriteStr(" title=\"" + Glb.HTMLEncode(Tooltip) + "\">");
				w.WriteStr(Glb.HTMLEncode(AbbrHeaderList, false, true));

				GetBlobCaption(w, r, nRow);

				int m_nSortArrowHeight = 0;
                int m_nSortArrowWidth = 0;
				bool flModSortArrowPos = false;
				bool flStillMoveSortArrow = false;
				// With PanelsSortAlways a clickable arrow sized 7x14 for the classic theme, or
				// 30x10 otherwise, is the only sort control. Without it a transparent input covers
				// the whole header, plus a 9x9 static arrow when SortMode is not 0.
				if (w.ParamsObj().PanelsSortAlways) {
					if (w.ParamsObj().Theme.Equals("classic")) {
						m_nSortArrowWidth = 7;
						m_nSortArrowHeight = 14;
					} else {
						m_nSortArrowWidth = 30;
						m_nSortArrowHeight = 10;
					}
				} else {
					if (SortMode != (int)0) {
						m_nSortArrowWidth = 9;
						m_nSortArrowHeight = 9;
						flModSortArrowPos = true;
					}
					flStillMoveSortArrow = true;
				}

				// Sort controls need panel flag 0x00002000, a DataType other than 10, panel status
				// 2, IdxPanel 0 or a SortFld other than -1, and IsNamed false.
				if ((int)(Parent.Flags & (int)0x00002000) != (int)0 && DataType != (int)10 && Parent.Status() == (int)2) {
					if (IdxPanel == 0 || SortFld != -1) {
						if (!IsNamed) {
							if (flStillMoveSortArrow) {
								w.WriteStr("<input "+w.DTTObj.GetDTTID(this.iGuid,"sort")+"type=image " + (w.ParamsObj().HtmlConstraints == (int)1? "" : "tabindex=-1") + " name=sort" + Parent.FrIndex + "_" + Index + " src=\"images/tsubmit.gif\" style=\"position:absolute;" + Parent.VS.GetWebRect(cVS, 1, (int)0, (int)0, r.Width - 1, r.Height - 1, 1, w.BrowserClass) + "\">");
							}
							// The arrow goes to the header's bottom right, or at Left 1 for
							// right-aligned fields: width 120, height 20 and a 30x10 arrow give
							// Left 90 and Top 10.
							if (flModSortArrowPos || flStillMoveSortArrow == false) {
								if (!IsRightAligned((int)(-1), false))
									r.Left = r.Width - m_nSortArrowWidth;
								else
									r.Left = 1;
								r.Width = (int)m_nSortArrowWidth;
								r.Top = r.Height - m_nSortArrowHeight;
								r.Height = (int)m_nSortArrowHeight;
								w.WriteStr("<span style=\"position:absolute;" + Parent.VS.GetWebRect(cVS, 1, r.Left, r.Top, r.Width - 1, r.Height - 1, 2, w.BrowserClass) + "\">");
								if (flModSortArrowPos) {
									// SortMode 0 picks the sortno image, -1 sortup, and any other
									// value sortdn.
									w.WriteStr("<img zorder=-1 src=\"images/" + (SortMode == 0 ? "sortno" : (SortMode == -1 ? "sortup" : "sortdn")) + ".gif\" alt=\"\">");
								} else {
									w.WriteStr("<input "+w.DTTObj.GetDTTID(this.iGuid,"sort")+"type=image " + (w.ParamsObj().HtmlConstraints == (int)1? "" : "tabindex=-1") + " name=\"sort" + Parent.FrIndex + "_" + Index + "\" src=\"images/" + (SortMode == 0 ? "sortno" : (SortMode == -1 ? "sortup" : "sortdn")) + ".gif\">");
								}
								w.WriteStr("</span>");
							}
						}
					}
				}
				w.WriteStr("</div>");
			}

			// The value is drawn for row AttR, whose index also sets its vertical offset in
			// GetValueRect.
			if (!onlyhdr && IsVisible(AttR)) {
				r = GetValueRect((int)Parent.PanelMode, AttR);
				RenderValue(w, AttR, false, r);
			}
		}
	}
}
