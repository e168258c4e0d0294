/*
 * Keeps the state of one report span as it appears inside a box: text, value, visual style index,
 * flags, value list, colours, mask and tooltip, with the shared definition in ParentRptSpan.
 * SetNewValue converts an incoming value to the definition's data type and derives the displayed
 * Text from a mask or a value-list match. ProcessRequest takes a value posted by the client, moves
 * the parent data sources to the rendered row and fires the book's changing-span event, then
 * stores, aborts or restores the value. GetClientMask builds the mask and text for a browser-side
 * mask. The RD3 methods compare the span with its copy on an earlier page and write only the
 * changed properties as XML attributes. Flag reads and writes are filtered by the definition's
 * RoleFlag bits.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

namespace com.obrivia.idre
{
	/// <summary>
	/// Most fields are friend-visible, so box, page and renderer code read and write them directly;
	/// only Flags is private and goes through the role-aware accessors below.
	/// </summary>
	[Serializable()]
	public sealed class ARptSpan
	{
		/// <summary>
		/// The box that holds this span instance; ProcessRequest, IsLastLineOfParagraph and the RD3
		/// code reach the section, page, data source positions and sibling spans through it.
		/// </summary>
		internal ARptBox Parent;
		/// <summary>
		/// Shared span definition supplying DataType, the default ValueList, RoleFlag, SpanID and
		/// FldIdx; almost every method dereferences it, so it must be set before use.
		/// </summary>
		internal /* friend */ CRptSpan ParentRptSpan;
		internal /* friend */ String Text;
		/// <summary>
		/// SetNewValue and ProcessRequest replace this reference rather than mutate it.
		/// </summary>
		internal /* friend */ IDVariant Value = new IDVariant();
		/// <summary>
		/// Starts at -1; SetNewValue can overwrite it with the VisualStyle of the matched
		/// value-list item.
		/// </summary>
		internal /* friend */ short VisAttrIdx ;
		internal /* friend */ short Scale;
		internal /* friend */ int MaxLen ;
		/// <summary>
		/// Index into the active value list of the item matched by Value, or -1 when nothing
		/// matched.
		/// </summary>
		internal /* friend */ short ValueSourceIdx;
		/// <summary>
		/// Bit set read through GetFlag/GetFlags: 0x10000000 is visibility and 0x20000000 is
		/// enablement, both masked by RoleFlag, and 0x40000000 adds 4 to the change-event code
		/// written by RD3RenderDifference.
		/// </summary>
		private int Flags ;
		/// <summary>
		/// A value of 1 is replaced by a renderer-specific default in GetStretch and is treated as
		/// the default by SetRD3Property.
		/// </summary>
		internal /* friend */ int Stretch;
		internal /* friend */ String ToolTip;
		internal /* friend */ String MimeType;
		/// <summary>
		/// Per-instance value list; when null, every reader falls back to ParentRptSpan.ValueList.
		/// </summary>
		internal /* friend */ System.Collections.ArrayList ValueList;
		internal /* friend */ MyImage Image;
		/// <summary>
		/// Colours use -1 for "not set", which SetRD3Property treats as the default and omits in a
		/// full tree.
		/// </summary>
		internal /* friend */ int BackColor;
		internal /* friend */ int ForeColor;
        internal /* friend */ String FontMod;
        internal /* friend */ String Mask;
        internal /* friend */ String Watermark;
        internal /* friend */ String ClassName;
		/// <summary>
		/// Default 3; RD3RenderDifference writes a "chg" attribute only when the combined code
		/// differs from 3.
		/// </summary>
		public int ChangeEventDef = 3;

		/// <summary>
		/// Strings start empty rather than null, so the Equals("") and Length checks in
		/// SetNewValue, GetClientMask and SetRD3Property work on a fresh span; MaxLen and Scale
		/// stay 0.
		/// </summary>
		public ARptSpan()
		{
			this.Parent = null;
			this.ParentRptSpan = null;
			this.Text = "";
			this.VisAttrIdx = - 1;
			this.Image = new MyImage();
			this.Flags = 0;
			this.MimeType = "";
			this.ToolTip = "";
			this.ValueSourceIdx = - 1;
			this.Stretch = 1;
			this.BackColor = - 1;
			this.ForeColor = - 1;
            this.FontMod = "";
            this.Mask = "";
            this.Watermark = "";
            this.ClassName = "";
		}

		/// <summary>
		/// Copies every display field from Src except Parent, so the copy stays in its own box.
		/// ValueList is rebuilt item by item with CRptSpanValItem.CopyFrom, so edits to the copy's
		/// list do not reach Src's list. The other reference fields are assigned directly.
		/// </summary>
		public void  CopyFrom(ARptSpan Src)
		{
			this.ParentRptSpan = Src.ParentRptSpan;
			this.Text = Src.Text;
			this.Value = Src.Value;
			this.VisAttrIdx = Src.VisAttrIdx;
			// Uses Src.GetFlags, so the copy receives the role-filtered flags and not Src's raw
			// bits.
			this.InitFlags(Src.GetFlags());
			this.MimeType = Src.MimeType;
			this.MaxLen = Src.MaxLen;
			this.Scale = Src.Scale;
			this.ToolTip = Src.ToolTip;
			this.ValueSourceIdx = Src.ValueSourceIdx;
			this.Stretch = Src.Stretch;
			this.Image = Src.Image;
			this.BackColor = Src.BackColor;
			this.ForeColor = Src.ForeColor;
			this.FontMod = Src.FontMod;
            this.Mask = Src.Mask;
            this.Watermark = Src.Watermark;
            this.ChangeEventDef = Src.ChangeEventDef;
	        this.ClassName = Src.ClassName;
	if (Src.ValueList != null)
	        {
			    this.ValueList = new System.Collections.ArrayList();
		        // The list is sized first because indexed assignment on an ArrayList needs
		        // existing slots.
		        IDREGlb.SetArraySize(this.ValueList, Src.ValueList.Count);
		        for (int i = 0; i < Src.ValueList.Count; i++)
		    {
			    this.ValueList[i] = new CRptSpanValItem();
			        ((CRptSpanValItem) (this.ValueList[i])).CopyFrom(((CRptSpanValItem) (Src.ValueList[i])));
		}
	        }
        }

		/// <summary>
		/// Stores NewValue, converts it to the definition's data type and rebuilds Text. A Type of
		/// 0 counts as empty and only blanks Text. Otherwise Text is chosen in this order: the
		/// span's own Mask, then a mask applied by the visual style, then the book's default mask
		/// for the data type, then plain ToString. A value-list match then overrides the text,
		/// tooltip and style.
		/// </summary>
		public void  SetNewValue(IDVariant NewValue)
		{
			this.Value = NewValue;
			if (NewValue.Type != 0)
			{
                //Set value.
				switch(ParentRptSpan.DataType)
				{
                    // Each DataType code is mapped to the IDVariant type code passed to
                    // changeType; codes not listed here, such as 0 or 10, are left unconverted.
                    case 1: 
                        NewValue.changeType(1);
                        break;
                    case 3: 
                    case 4: 
                        NewValue.changeType(4);
                        break;
                    case 2: 
                        NewValue.changeType(2);
                        break;
                    case 5: 
                    case 9: 
                    case 12: 
                        NewValue.changeType(5);
                        break;
                    case 11: 
                        NewValue.changeType(1);
                        break;
                    case 6: 
                    case 7: 
                    case 8:
                        // For the date/time types, a non-empty span Mask is used to parse the
                        // value through IDL.ToDateTime, which yields a new object for the
                        // formatting below.
                        if (!Mask.Equals(""))
                        {
                            NewValue = IDL.ToDateTime(NewValue, new IDVariant(Mask));
                        }
                        else
                        {
                            NewValue.changeType(3);
                        }
                        break;						
				}
				// The style list is found through the section's book when the definition's box
				// lies in a section, otherwise through the master's book; GetMainFrm and
				// GetParentBook make the same choice.
				VisAttrList Vs = null;
				if (ParentRptSpan.Parent.PSection != null)
				{
					Vs = ParentRptSpan.Parent.PSection.Parent.Parent.VisualStyleList;
				}
				else
				{
					Vs = ParentRptSpan.Parent.PMastro.Parent.VisualStyleList;
				}
				
				this.Text = NewValue.ToString();
				// MaskVal receives the output of ApplyMask and is used only when ApplyMask reports
				// that it applied a mask.
				IDVariant MaskVal =new IDVariant( NewValue);
                // if the span has a mask, use it
                if (Mask.Length > 0)
                {
                    this.Text = IDL.Format(NewValue, new IDVariant(Mask), GetMainFrm()).stringValue();
                }
                else if (!Vs.ApplyMask(this.VisAttrIdx, NewValue, MaskVal, GetMainFrm())) //if the mask has been NOT used
                {
                    // Fallback to the book's default masks; for example, DataType 8 formats with
                    // DateMsk + " " + TimeMsk. Types not listed, and empty masks, keep the
                    // ToString text.
                    String OrigMask = "";
                    switch (ParentRptSpan.DataType)
                    {
                        case 2: OrigMask = Vs.Parent.Parent.FloatMsk; break;
                        case 3:
                        case 4: OrigMask = Vs.Parent.Parent.CurrencyMsk; break;
                        case 6: OrigMask = Vs.Parent.Parent.DateMsk; break;
                        case 8: OrigMask = Vs.Parent.Parent.DateMsk + " " + Vs.Parent.Parent.TimeMsk; break;
                        case 7: OrigMask = Vs.Parent.Parent.TimeMsk; break;
                    }
                    if (OrigMask.Equals("") == false)
                    {
                        this.Text = IDL.Format(NewValue, new IDVariant(OrigMask), GetMainFrm()).stringValue();
                    }
                }
                else //If mask has been applied.
                    this.Text = MaskVal.stringValue();
				
				// Tests the active list (own list if set, else the definition's); the empty branch
				// covers the case with no list items and keeps the masked text.
				if (ValueList == null ? (ParentRptSpan.ValueList == null || ParentRptSpan.ValueList.Count == 0) : (ValueList == null || ValueList.Count == 0))
				{
				}
				else
				{
					System.Collections.ArrayList VList = ValueList != null ? ValueList : ParentRptSpan.ValueList;
					IDVariant TxtVal = new IDVariant("");
					IDVariant TipVal = new IDVariant("");
					// GetValueSourceVal fills TxtVal and TipVal and returns the index of the
					// matching item, or -1, which is narrowed to short here.
					this.ValueSourceIdx = (short) (ParentRptSpan.GetValueSourceVal(VList, Vs, this.Value, TxtVal, TipVal));
                    // When the style's control type is 2, the masked text is kept instead of the
                    // list item's text; the tooltip is still replaced.
                    if (Vs.ControlType(this.VisAttrIdx) != 2)
                    {
					    this.Text = TxtVal.ToString();
                    }
					this.ToolTip = TipVal.ToString();
					if (ValueSourceIdx != - 1)
					{
						// An item VisualStyle of -1 leaves the span's current style in place.
						if (((CRptSpanValItem) (VList[ValueSourceIdx])).VisualStyle != - 1)
						{
							this.VisAttrIdx = (short) (((CRptSpanValItem) (VList[ValueSourceIdx])).VisualStyle);
						}
					}
				}
			}
			else 
			{
				this.Text = "";
			}
		}

        /// <summary>
        /// Decides from Value, not Text: an empty Type 0 counts as zero, Types 1, 2 and 4 compare
        /// their numeric value with 0, Type 5 needs a null or empty string, and Types 3, 6 and any
        /// other code never count as zero.
        /// </summary>
        public bool IsZero()
        {
            switch (Value.Type)
            {
                case 0 : return true;
                case 1 : return Value.intValue() == 0;
                case 2 : return Value.dblValue() == 0;
                case 3 : return false;
                case 4 : return Value.decValue() == 0;
                case 5 : return Value.stringValue() == null || Value.stringValue().Length == 0;
                case 6 : return false;
                default :  return false;
            }
        }

        /// <summary>
        /// Looks at the rendered Text, so a value that formats to an empty string counts as empty
        /// even when Value is set.
        /// </summary>
        public bool IsEmpty()
        {
            return Text.Equals("");
        }

		/// <summary>
		/// Raw assignment with no role filtering; the filtering is applied later by GetFlag,
		/// GetFlags and SetFlag.
		/// </summary>
		public void  InitFlags(int vFlags)
		{
			Flags = vFlags;
		}

		/// <summary>
		/// Returns a filtered copy without touching Flags. Example: Flags 0x30000000 with RoleFlag
		/// 0x1 clears 0x10000000 (RoleFlag lacks 0x2) and returns 0x20000000.
		/// </summary>
		public int GetFlags()
		{
			int Ret = Flags;
			// Role item information, if Role-Item not in Role ... blank
			if ((ParentRptSpan.RoleFlag & 0x2) == 0)
				Ret = (int) (Ret & 0xEFFFFFFF);
			// Clears the enable bit when RoleFlag lacks 0x1.
			if ((ParentRptSpan.RoleFlag & 0x1) == 0)
				Ret = (int) (Ret & 0xDFFFFFFF);
			return Ret;
		}

		/// <summary>
		/// The visibility and enable bits are false whenever the role denies them; any other
		/// FlagIdx is a mask and returns true if any of its bits is set in Flags.
		/// </summary>
		public bool GetFlag(int FlagIdx)
		{
			if (FlagIdx == 0x10000000 && (ParentRptSpan.RoleFlag & 0x2) == 0)
				// check role for visibility
				return false;
			if (FlagIdx == 0x20000000 && (ParentRptSpan.RoleFlag & 0x1) == 0)
				// check role for enable
				return false;
			return !((Flags & FlagIdx) == 0);
		}

		/// <summary>
		/// After setting or clearing the requested bits, the role-forbidden bits are removed from
		/// the stored Flags, so SetFlag can never store visibility or enablement that RoleFlag
		/// denies.
		/// </summary>
		public void  SetFlag(int FlagIdx, bool newVal)
		{
			if (newVal)
				Flags |= FlagIdx;
			else
				Flags &= ~ FlagIdx;
			// Role item information, if Role-Item not in Role ... blank 
			if ((ParentRptSpan.RoleFlag & 0x2) == 0)
				Flags &= ~ 0x10000000;
			if ((ParentRptSpan.RoleFlag & 0x1) == 0)
				Flags &= ~ 0x20000000;
		}

		/// <summary>
		/// Handles a value posted for this span. In this method the local Parent is the CBook and
		/// this.Parent is the box; the two names must not be confused when editing. The steps are
		/// role check, checkbox mapping, type conversion, equality check, data source positioning,
		/// the OnChangingSpan event, and then store, cancel or abort.
		/// </summary>
		public void  ProcessRequest(IDVariant NewValue)
		{
			CBook Parent = ParentRptSpan.Parent.PMastro.Parent;
			// Role item information, if Role-Item not in Role ... blank 
			if ((ParentRptSpan.RoleFlag & 0x1) == 0)
			{
				// Without the enable role the request is logged when tracing is on and dropped
				// without touching Value.
				if (Parent.DTTObj.Level > 0)
					Parent.DTTObj.AddMsg(3, Parent.Parent.GetRTCGuid(ParentRptSpan.SpanID), 416, "ARptSpan.ProcessRequest", "Span " + Parent.Parent.GetObjName(ParentRptSpan.SpanID) + ": Span has been activated but a Role item prevent the span to be ENABLED -> skipping activation");
				return ;
			}

			// Snapshot of the book's update count; a different count after the event means the
			// handler refreshed the book.
			int OldUpdateCount = Parent.UpdateCount;
			// *********** convert number according the flags required in the VS Table *****
			int ControlType = ParentRptSpan.Parent.PMastro.Parent.VisualStyleList.ControlType(VisAttrIdx);
			// Only enabled spans whose style control type is 4 get the mapping below, and only
			// when the entry point is not using RD3.
			if (ControlType == 4 && GetFlag(0x20000000))
			{
				com.obrivia.ids.WebEntryPoint Caller = (com.obrivia.ids.WebEntryPoint) GetMainFrm();
				if (!Caller.ParamsObj().UseRD3)
				{
					// Exceptional handling of checkboxes
					// In HTML, checkboxes (and radio buttons as well) only submit values if the user has 
					// checked the checkboxes. If a checkbox is unchecked, its value is never submitted 
					// to the server. If not Rd3
					String ReqValue = NewValue.stringValue();
					System.Collections.ArrayList ValLst = ValueList;
					if (ValLst == null)
						ValLst = ParentRptSpan.ValueList;
					// With at least two list items, a non-empty posted value maps to item 0's
					// value and an empty one to item 1's; with fewer items the posted value is
					// kept.
					if (ValLst != null && ValLst.Count >= 2 && ControlType == 4)
					{
						if (!ReqValue.Equals(""))
						{
							NewValue = ((CRptSpanValItem) (ValLst[0])).Value;
						}
						else
						{
							NewValue = ((CRptSpanValItem) (ValLst[1])).Value;
						}
					}
				}
			}
			// DataType 0 leaves the posted value with whatever type it arrived in.
			if (ParentRptSpan.DataType != 0)
			{
				NewValue.changeType(IDREGlb.GetOLEType(ParentRptSpan.DataType));
			}
			// An unchanged value fires no event and changes nothing.
			if (NewValue.Equals(Value) == false)
			{
				//Go to the DSEposition
				System.Collections.ArrayList OldDSEPositions = new System.Collections.ArrayList();
				System.Collections.ArrayList ParentBoxList = new System.Collections.ArrayList();
				// Only spans in a section reposition data sources: the loop collects the enclosing
				// boxes, outermost first, by walking each box's section's ParentBox upward.
				if (this.Parent.ParentSect != null)
				{
					//Add al the parent boxes at the top of the list .
					CRptBox ARptBox = this.Parent.ParentRptBox;
					while(ARptBox != null)
					{
						ParentBoxList.Insert(0, ARptBox);
						ARptBox = ARptBox.PSection.Parent.ParentBox;
					}

					//From the parent to the child
					for (int i = 0; i < ParentBoxList.Count; i++)
					{
						ARptBox = (CRptBox) (ParentBoxList[i]);
						//Store the curent position
						OldDSEPositions.Add(ARptBox.PSection.Parent.DSE.GetCurrentPosition());
						// Nested data sources (those under a parent box) are closed, refreshed
						// with UpdateIMDB and reopened before positioning. Every level is then set
						// to the row recorded in this box's DSEPositions for the same depth, and
						// the old position is saved first for the restore below.
						if (ARptBox.PSection.Parent.ParentBox != null)
						{
                            ARptBox.PSection.Parent.DSE.Close();
                            ARptBox.PSection.Parent.DSE.UpdateIMDB(true);
                            ARptBox.PSection.Parent.DSE.Open();
						}
						ARptBox.PSection.Parent.DSE.SetCurrentPosition(this.Parent.DSEPositions[i]);
					}
				}
				if (Parent.DTTObj.Level > 0)
					Parent.DTTObj.AddMsg(3, Parent.Parent.GetRTCGuid(ParentRptSpan.SpanID), 417, "ARptSpan.ProcessRequest", "Span " + Parent.Parent.GetObjName(ParentRptSpan.SpanID) + ": Span value has changed from " + Value + " to " + NewValue + " -> Fire OnChangingSpan event");
				// DoIt starts at 0; a handler that sets it to -1 cancels the change.
				IDVariant DoIt = new IDVariant(0L);
				// The book's formatting context tells event code where the span lives: type 3 for
				// a section, 2 for a page. It is reset to 0 and null after handling.
				if (this.Parent.ParentSect != null)
				{
					Parent.FormattingObj = this.Parent.ParentSect;
					Parent.FormattingType = 3;
				}
				else if (this.Parent.ParentPage != null)
				{
					Parent.FormattingObj = this.Parent.ParentPage;
					Parent.FormattingType = 2;
				}
				int NewID = Parent.Parent.GetNewID2OldID(ParentRptSpan.SpanID);
				Parent.Parent.Fire_OnChangingSpan(NewID, Value, NewValue, DoIt);
				// A refresh during the handler sets AbortProcessReq, marks the span changed and
				// returns without storing the value or restoring the old positions.
				if (Parent.UpdateCount != OldUpdateCount)
				{
					Parent.AbortProcessReq = true;
					if (Parent.DTTObj.Level > 0)
						Parent.DTTObj.AddMsg(2, Parent.Parent.GetRTCGuid(ParentRptSpan.SpanID), 418, "ARptSpan.ProcessRequest", "Book " + Parent.Parent.GetObjName(0) + ": Book has been refreshed -> span change handling stopped");
					if (this.Parent.ParentSect != null)
					{
						Parent.FormattingObj = this.Parent.ParentSect;
						Parent.FormattingType = 3;
					}
					else if (this.Parent.ParentPage != null)
					{
						Parent.FormattingObj = this.Parent.ParentPage;
						Parent.FormattingType = 2;
					}
					Parent.Parent.AObjectChanged(this);
				}
				else
				{
					// Only section spans store an accepted value: SetNewValue converts and formats
					// it, and when the definition is bound to a field (FldIdx not -1) the stored
					// Value is written to the section's data source.
					if (DoIt.intValue() != - 1)
					{
						if (this.Parent.ParentSect != null)
						{
							//I don't know why, but this part of the code has there been a long time without any 
							//documentation... so if in the future something goes wrong... try to look at it first...
							SetNewValue(NewValue);
							if (Parent.DTTObj.Level > 0)
								Parent.DTTObj.AddMsg(3, Parent.Parent.GetRTCGuid(ParentRptSpan.SpanID), 418, "ARptSpan.ProcessRequest", "Span " + Parent.Parent.GetObjName(ParentRptSpan.SpanID) + ": Storing value in book's memory");
							if (ParentRptSpan.FldIdx != - 1)
							{
								if (Parent.DTTObj.Level > 0)
									Parent.DTTObj.AddMsg(3, Parent.Parent.GetRTCGuid(ParentRptSpan.SpanID), 419, "ARptSpan.ProcessRequest", "Span " + Parent.Parent.GetObjName(ParentRptSpan.SpanID) + ": The span is directly connected with a Field -> storing value in DataSource");
								this.Parent.ParentSect.ParentSection.Parent.DSE.SetFieldValue(ParentRptSpan.FldIdx, Value);
							}
						}
					}
					else
					{
						if (Parent.DTTObj.Level > 0)
							Parent.DTTObj.AddMsg(3, Parent.Parent.GetRTCGuid(ParentRptSpan.SpanID), 418, "ARptSpan.ProcessRequest", "Span " + Parent.Parent.GetObjName(ParentRptSpan.SpanID) + ": Value change has been canceled -> restoring original value");
						// On cancel the span briefly takes NewValue, is reported to
						// AObjectChanged, and then gets the old value back, leaving the original
						// value with the object flagged as changed.
						IDVariant OldSpanVal = Value;
						SetNewValue(NewValue);
						Parent.Parent.AObjectChanged(this);
						SetNewValue(OldSpanVal);
					}

					//Restore the old dse position
					if (OldDSEPositions.Count != 0)
					{
						for (int i = 0; i < ParentBoxList.Count; i++)
						{
							CRptBox ARptBox = (CRptBox) ParentBoxList[i];
							ARptBox.PSection.Parent.DSE.SetCurrentPosition(((int) OldDSEPositions[i]));
						}
					}
				}
				Parent.FormattingType = 0;
				Parent.FormattingObj = null;
			}
		}

		/// <summary>
		/// A Stretch of 1 becomes 4 under the PDF engine and 2 under the HTML engine; other values,
		/// and other engines, pass through unchanged.
		/// </summary>
		public int GetStretch(CPEBase PE)
		{
		    int val = (Stretch == 1) ? 
                    ((PE is CPEPDF) ? 4 :
                    ((PE is CPEHTML) ? 2 : Stretch)): Stretch;
            return val;
		}

		//Covers the bug that occurs when the span is in a section which is split into more pages
		//This function is to be used when rendering spans.
		public bool IsLastLineOfParagraph()
		{
			// Returns false only when the last saved report state sits on the same data source row
			// this section was rendered from and that section state still finds this span's
			// definition; in every other case it returns true.
			if (this.Parent.ParentSect != null && this.Parent.ParentSect.Parent != null)
			{
                AReportState LastState = Parent.ParentSect.Parent.GetState(Parent.ParentSect.ParentSection.Parent);
				if (LastState != null && LastState.DSEState.ActualPosition == this.Parent.ParentSect.DSEPosition)
				{
					ASectionState LastSectionState = (ASectionState) LastState.GetState(Parent.ParentSect.ParentSection);
					if (LastSectionState != null && LastSectionState.FindObject(ParentRptSpan) != null)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the main frame object of the owning book; callers cast it to WebEntryPoint.
		/// </summary>
		public Object GetMainFrm()
		{
			if (ParentRptSpan.Parent.PSection != null)
			{
				return ParentRptSpan.Parent.PSection.Parent.Parent.MainFrm;
			}
			else
			{
				return ParentRptSpan.Parent.PMastro.Parent.MainFrm;
			}
		}

		/// <summary>
		/// Same branch as GetMainFrm: through the section's book when the definition's box has a
		/// section, otherwise through the master.
		/// </summary>
		public CBook GetParentBook()
		{
			if (ParentRptSpan.Parent.PSection != null)
			{
				return ParentRptSpan.Parent.PSection.Parent.Parent;
			}
			else
			{
				return ParentRptSpan.Parent.PMastro.Parent;
			}
		}

        // called by restore session
        internal /* friend */ void GetClientMask(IDVariant vText, IDVariant vMask, IDVariant Value, String Mask, String Text, IDVariant vMaskType /* OUT */)
        {
        // The Mask, Text and Value parameters hide the fields of the same name, so the body works
        // on the passed-in values while MaxLen, Scale and DataType come from the instance. Results
        // go out through vText, vMask and vMaskType. Without UseClientMask, the text passes
        // through, the mask is empty and vMaskType is left untouched.
        com.obrivia.ids.WebEntryPoint Ep = (com.obrivia.ids.WebEntryPoint) this.GetMainFrm();
        if (Ep != null && Ep.ParamsObj().UseClientMask)
        {
            switch(com.obrivia.ids.Glb.ClassDT(ParentRptSpan.DataType))
		    {
          // For data class 3 the mask type is "A"; a mask of ">" or "<" only changes the case of
          // the text and is sent unchanged.
          case 3 : {
              vMaskType.set(new IDVariant("A"));
              System.Text.StringBuilder MsI = new System.Text.StringBuilder(Mask);
              if (Mask.Equals(">"))
              {
                  vText.set(new IDVariant(Text.ToUpper()));
                  vMask.set(new IDVariant(Mask));
                  return;
              }
              if (Mask.Equals("<"))
              {
                  vText.set(new IDVariant(Text.ToLower()));
                  vMask.set(new IDVariant(Mask));
                  return;
              }
              if (Mask.Length > 0) // there some properties, create properties
              {
                  // The mask is padded with its last character up to MaxLen and then cut to
                  // MaxLen; for example, "AA-#" with MaxLen 6 becomes "AA-###", and a MaxLen of 0
                  // cuts it to empty.
                  char LastC = MsI[MsI.Length - 1];
                  while (MsI.Length < MaxLen)
                  {
                      MsI.Append(LastC);
                  }
                  if (MsI.Length > MaxLen)
                  {
                      MsI.Remove(MaxLen, MsI.Length - MaxLen);
                  }
                  System.Text.StringBuilder TnI = new System.Text.StringBuilder(MsI.ToString());
                  int TxtPos = 0;
                  bool BOk = true;
                  // Placeholders A, a, &, # and % take the next text character, and once the text
                  // runs out the rest of the template is cut off. Before the first placeholder is
                  // filled, literals that match the text are skipped in the text. Example with
                  // mask "(##)": text "(12)" matches '(' and gives "(12)", and text "12"
                  // mismatches, resets to position 0 and also gives "(12)".
                  for (int i = 0; i < TnI.Length; i++)
                  {
                      char c = TnI[i];
                      switch (c)
                      {
                          case 'A' :	// no break
                          case 'a' :	// no break
                          case '&' :	// no break
                          case '#' :	// no break
                          case '%' : 
                              if (TxtPos < Text.Length)
                              { // take one character
                                  TnI[i] = Text[TxtPos++];
                                  BOk = false;
                              }
                              else
                              { // eliminate the extras 
                                  TnI.Remove(i, TnI.Length - i);
                                  i = TnI.Length;
                              }
                              break;
                          default :	// otherwise look for matching chars
                          if (BOk && TxtPos < Text.Length)
                          {
                                  if (TnI[i] == Text[TxtPos]) TxtPos++;
                                  else
                                  {
                                      TxtPos = 0;
                                      BOk = false;
                                  }
                          }
                          break;
                      }
                  }
                  vText.set(new IDVariant(TnI.ToString()));
                  // The padded mask, not the filled template, is sent as vMask.
                  vMask.set(new IDVariant(MsI.ToString()));
              }
              else vText.set(new IDVariant(Text)); // the text
              break; }
            // For data class 2 the mask type is "D": the span mask wins, otherwise the date, time
            // or date+time default for DataType 6, 7 or 8; the text is formatted with the mask
            // when one exists.
            case 2 :
                vMaskType.set(new IDVariant("D"));
                if (Mask.Length > 0)
                {
                    vMask.set(new IDVariant(Mask));
                }
                else switch (ParentRptSpan.DataType)
                {
                    case 6 :  vMask.set(new IDVariant(Ep.ParamsObj().DefaultDateMask)); break;
                    case 7 :  vMask.set(new IDVariant(Ep.ParamsObj().DefaultTimeMask)); break;
                    case 8 :  vMask.set(new IDVariant(Ep.ParamsObj().DefaultDateMask + " " + Ep.ParamsObj().DefaultTimeMask)); break;
                }
                if(vMask.stringValue().Length == 0)
                {
                    vText.set(new IDVariant(Text));
                }
                else
                {
                    vText.set(IDL.Format(Value, vMask, Ep));
                }
                break;
            // For data class 1 the mask type is "N": the span mask wins, otherwise a currency or
            // float default, or for DataType 1 MaxLen-1 '#' characters followed by "0" (MaxLen 5
            // gives "####0").
            case 1 :
                vMaskType.set(new IDVariant("N"));
                if (Mask.Length > 0)
                {
                    vMask.set(new IDVariant(Mask));
                }
                else switch (ParentRptSpan.DataType)
                {
                    case 4 : 
                    case 3 :  vMask.set(new IDVariant(Ep.ParamsObj().DefaultCurrencyMask)); break;
                    case 2 :  vMask.set(new IDVariant(Ep.ParamsObj().DefaultFloatMask)); break;
                    case 1 :  vMask.set(IDL.Add(IDL.Replicate(new IDVariant("#"), new IDVariant((long)(MaxLen - 1))), new IDVariant("0"))); break;
                }
                if (vMask.stringValue().Length == 0)
                {
                    vText.set(new IDVariant(Text));
                }
                else
                {
                System.Text.StringBuilder MsI = new System.Text.StringBuilder(vMask.stringValue());

                // Digit budgets by type: 4 uses MaxLen and the mask's own decimal count, 3 uses
                // MaxLen and Scale, 1 uses MaxLen and 0. Other types keep -1/-1, so ValidLeftLen
                // is 0 and no cropping happens.
                int LeftLen = -1;
                int RigthLen = -1;
                int PointPos = MsI.ToString().IndexOf(".");
                switch (ParentRptSpan.DataType)
                {
                    case 4 :
                        LeftLen = MaxLen;
                        if (PointPos > -1)
                        {
                            RigthLen = MsI.Length - PointPos - 1;
                        }
                        break;
                    case 3 :
                        LeftLen = MaxLen;
                        RigthLen = Scale;
                        break;
                    case 1 :
                        LeftLen = MaxLen;
                        RigthLen = 0;
                        break;
                }
                int ValidLeftLen = LeftLen - RigthLen;
                int LenDone = 0;
                // Scanning left from the point, '0' and '#' characters are counted, and at the
                // ValidLeftLen-th digit everything before it is removed. Example: "#,###,##0.00"
                // with DataType 3, MaxLen 6 and Scale 2 gives ValidLeftLen 4 and crops the mask to
                // "#,##0.00".
                if (ValidLeftLen > 0) // otherwise there is no point in searching
                {
                    if (PointPos == -1)
                    {
                        PointPos = MsI.Length;
                    }
                    for (int i = PointPos - 1; i >= 0; i--)
                    {
                        if (MsI[i] == '0' || MsI[i] == '#')
                        {
                            if (++LenDone == ValidLeftLen) // first group of 0
                            {
                                if (i <= 0) break; // no characters to crop
                                MsI.Remove(0, i);
                                break;
                            }
                        }
                    }
                }
                PointPos = MsI.ToString().IndexOf(".");
                // Decimals: a budget of 0 cuts the mask at the point, dropping the point itself;
                // otherwise the mask ends after the RigthLen-th decimal digit, and a mask with
                // fewer decimals stays as it is.
                if (PointPos > -1 && RigthLen >= 0)
                {
                    ValidLeftLen = RigthLen;
                    if (ValidLeftLen == 0)
                    {
                        MsI.Length = PointPos;
                    }
                    else
                    {
                        LenDone = 0;
                        for (int i = PointPos + 1; i < MsI.Length; i++)
                        {
                            if (MsI[i] == '0' || MsI[i] == '#')
                            {
                                if (++LenDone == ValidLeftLen)
                                {
                                    MsI.Length = i + 1;
                                    break;
                                }
                            }
                        }
                    }
                }
                vMask.set(new IDVariant(MsI.ToString()));
                // we send to the client the mask we got from the server
                // and we obtain the corresponding text
                vText.set(IDL.Format(Value, vMask, Ep));
                // Set '#' for '0'
                for (int i = 0; i < MsI.Length; i++)
                {
                    if (MsI[i] == '.') break;
                    if (MsI[i] == '0') MsI[i] = '#';
                }
                // Look for the decimal dot
                if (!Ep.ParamsObj().UseDecimalDot)
                {
                    // Without UseDecimalDot the separators are swapped: commas become dots and the
                    // original point becomes a comma, so "#,###.00" turns into "#.###,00".
                    PointPos = MsI.ToString().IndexOf(".");
                    MsI.Replace(',', '.');
                    if (PointPos >= 0) MsI[PointPos] = ',';
                }
                vMask.set(new IDVariant(MsI.ToString()));
                }
                break;
            } // switch
        } // if client masks
        else
        { // no client masks
            vText.set(new IDVariant(Text));
            vMask.set(new IDVariant(""));
        } // no client masks
        } // GetClientMask

        // render as RD3, data included
        public string GetRD3Ident()
        {
            // Built from "spn:S", the definition's SpanID and the box's RD3 identifier without its
            // first four characters, so two instances of one span in different boxes get different
            // identifiers.
            return "spn:S" + ParentRptSpan.SpanID + Parent.GetRD3Ident().Substring(4);
        }

        // add difference between me and my ancestor lastRD3Page
        // returns true if something has changed (or always if fulltree)
        internal bool RD3RenderDifference(XMLNode pnode, bool fulltree, APage lastRD3Page)
        {
            APage MyPage = Parent.GetPage();
            // register me as correct RD3 span map 
            MyPage.RD3ObjMap[GetRD3Ident()] = this;
            // Twenty property slots indexed like the SetRD3Property cases; slot 0 is never set and
            // has no case.
            System.Collections.BitArray RD3PropChg = fulltree ? null : new System.Collections.BitArray(20);
            IDVariant RD3Inserted = new IDVariant();
            bool Changed = fulltree;
            // calcualte the differences from RD3page   
            if (!Changed)
            {
                if (MyPage.RD3ChangedObjects != null) // the object is in a changed page
                {
                    ARptSpan oldMe = (ARptSpan) MyPage.RD3ChangedObjects[GetRD3Ident()];
                    // When the page has a changed-objects map and no entry matches, Changed stays
                    // false and no insert is written.
                    if (oldMe != null) Changed = CalcRD3Difference(oldMe, RD3PropChg, RD3Inserted);
                }
                else if (lastRD3Page != null && lastRD3Page.RD3ObjMap != null) // old parent has the old object
                {
                    Changed = CalcRD3Difference((ARptSpan) lastRD3Page.RD3ObjMap[GetRD3Ident()], RD3PropChg, RD3Inserted);
                    // if there is no difference but the page was just changed, all the properties are different
                    if (!Changed && lastRD3Page.RD3ChangedObjects != null && lastRD3Page.RD3ChangedObjects[GetRD3Ident()] != null)
                    {
                        // A span found unchanged in lastRD3Page but listed among that page's
                        // changed objects has all of its properties resent.
                        Changed = true;
                        RD3PropChg.SetAll(true);
                    }
                }
            }
            XMLNode n = (fulltree) ? pnode.AddNewElement("spn") : null;

            if (RD3Inserted.isTrue())
            {
                // "previd" names the next sibling span, or is empty when this span is last or the
                // next slot is null.
                n = pnode.AddNewElement("ins");
                n.SetAttribute("parid", Parent.GetRD3Ident());
                int i = Parent.Spans.IndexOf(this);
                n.SetAttribute("previd", (i == Parent.Spans.Count - 1 || Parent.Spans[i + 1] == null) ? "" :
                    ((ARptSpan) Parent.Spans[i + 1]).GetRD3Ident());
                Changed = true;
                RD3PropChg.SetAll(true);
            }

            // An unchanged span in a diff render gets no node at all.
            if (n == null && Changed) n = pnode.AddNewElement("chg");
            if (n != null) n.SetAttribute("id", GetRD3Ident());

            if (fulltree || Changed)
            {
                for (int i = 0; i < 20; i++)
                {
                    // The fulltree argument becomes nodef: a full tree skips default values, while
                    // a diff writes each flagged property even when it has been set back to its
                    // default.
                    if (fulltree || RD3PropChg[i]) SetRD3Property(i, n, fulltree);
                }
            }

            if (fulltree || RD3Inserted.isTrue())
            {
                // Written only for full trees and inserts; the 0x40000000 flag ORs in 4, and a
                // resulting code of 3 is omitted.
                int ced = this.ChangeEventDef;
                if ((this.Flags & 0x40000000) != 0) ced |= 4;
                if (ced != 3)
                {
                    n.SetAttribute("chg", ced.ToString());
                }
            }

            return Changed;
        }

        // calcuate the RD3 properties that are different between me and oldMe into the array RD3PropChg
        // return true if something is changed
        private bool CalcRD3Difference(ARptSpan oldMe, System.Collections.BitArray RD3PropChg, IDVariant RD3Inserted)
        {
            // A missing old copy counts as a newly inserted span, with every property changed.
            if (oldMe == null)
            {
                RD3Inserted.set(true);
                return true; // new span
            }
            // Text is also flagged when the value list reference differs or the book's ChangedObj
            // contains the definition, because the list affects the displayed label.
            RD3PropChg[1] = (oldMe.Text == null) != (Text == null) || (oldMe.Text != null && !oldMe.Text.Equals(Text));
            if (!RD3PropChg[1])
            { // caso in cui le label non cambiano, ma cambiano valore/maschera
                if (!Object.ReferenceEquals(oldMe.ValueList, ValueList) || // se valore cambiato, almeno un val in lista cambiato
                    this.GetParentBook().ChangedObj.Contains(this.ParentRptSpan)) // or valuelist als
                    RD3PropChg[1] = true;
            }
            RD3PropChg[2] = !oldMe.Value.Equals(Value);
            RD3PropChg[3] = oldMe.VisAttrIdx != VisAttrIdx;
            RD3PropChg[4] = oldMe.MaxLen != MaxLen;
            RD3PropChg[5] = oldMe.GetFlag(0x10000000) != GetFlag(0x10000000); // check role for visibility
            RD3PropChg[6] = oldMe.GetFlag(0x20000000) != GetFlag(0x20000000); // check role for enabled
            RD3PropChg[7] = oldMe.Stretch != Stretch;
            RD3PropChg[8] = (oldMe.ToolTip == null) != (ToolTip == null) || (oldMe.ToolTip != null && !oldMe.ToolTip.Equals(ToolTip));
            RD3PropChg[9] = (oldMe.MimeType == null) != (MimeType == null) || (oldMe.MimeType != null && !oldMe.MimeType.Equals(MimeType));
            // Images are compared only by emptiness, so replacing one image with another non-empty
            // image does not set this slot.
            RD3PropChg[10] = oldMe.Image.IsEmpty() != Image.IsEmpty();
            RD3PropChg[11] = !Object.ReferenceEquals(oldMe.ValueList, ValueList) || this.GetParentBook().ChangedObj.Contains(this.ParentRptSpan);
            // The data type is compared through each copy's own definition.
            RD3PropChg[12] = oldMe.ParentRptSpan.DataType != ParentRptSpan.DataType;
            RD3PropChg[13] = oldMe.Scale != Scale;
            RD3PropChg[14] = oldMe.BackColor != BackColor;
            RD3PropChg[15] = oldMe.ForeColor != ForeColor;
            RD3PropChg[16] = (oldMe.FontMod == null) != (FontMod == null) || (oldMe.FontMod != null && !oldMe.FontMod.Equals(FontMod));
            RD3PropChg[17] = (oldMe.Mask == null) != (Mask == null) || (oldMe.Mask != null && !oldMe.Mask.Equals(Mask));
            RD3PropChg[18] = (oldMe.Watermark == null) != (Watermark == null) || (oldMe.Watermark != null && !oldMe.Watermark.Equals(Watermark));
            RD3PropChg[19] = (oldMe.ClassName == null) != (ClassName == null) || (oldMe.ClassName != null && !oldMe.ClassName.Equals(ClassName));
	
            // Reports true if any slot is set.
            for (int i = 0; i < 20 ; i++) { if (RD3PropChg[i]) return true; }
            return false;
        }

        // set RD3 object's indexth property in t
        private void SetRD3Property(int idx, XMLNode t, bool nodef)
        {
            // Writes one property as an attribute or child of t. When nodef is true and the value
            // is the default for that property, the case returns without writing anything.
            switch (idx)
            {
                case 1 : // me->Text
                    if (Text == null || Text.Length == 0)
                    {
                        if (nodef) return;
                    }
                    String TextValue = (Text == null) ? "" : Text;
                    // For spans that are not enabled, the text is HTML-encoded under the HTML
                    // engine unless the effective mask (span mask, else style mask) is "=", and
                    // then passes through EncodeMultiLineSpaces.
                    if (!GetFlag(0x20000000))
                    {
                        CBook MyBook = GetParentBook();
                        String TextMask = MyBook.VisualStyleList.Mask(VisAttrIdx);
                        if (!this.Mask.Equals("")) TextMask = this.Mask;
                        if (!TextMask.Equals("=") && MyBook.PE is CPEHTML) TextValue = ((CPEHTML) MyBook.PE).HTMLEncode(TextValue, true);
                        TextValue = com.obrivia.ids.PField.EncodeMultiLineSpaces(TextValue); // gestione a livello di client
                    }
                    // When the style flags include 0x10000, the real text is replaced by eight
                    // asterisks.
                    if ((GetParentBook().VisualStyleList.Flags(VisAttrIdx) & 0x10000) != 0)
                        TextValue = "********";
                    t.SetAttribute("txt", TextValue);
                    break;
                case 2 : // me->Value
                    // "val" is written only when a value list exists (own list non-null or
                    // definition list non-empty); the matched item's image path and index follow
                    // whenever ValueSourceIdx is 0 or more.
                    if (ValueList != null || ParentRptSpan.ValueList.Count > 0)
                    {
                        if (Value == null || Value.Type == 0 || Value.stringValue().Length == 0)
                        {
                            if (nodef) return;
                        }
                        t.SetAttribute("val", Value.ToString());
                    }
                    if (ValueSourceIdx >= 0)
                    {
                        System.Collections.ArrayList vl = (ValueList == null) ? ParentRptSpan.ValueList : ValueList;
                        CRptSpanValItem cptsp = (CRptSpanValItem) vl[ValueSourceIdx];
                        if (!(cptsp.ImagePath.Length == 0)) t.SetAttribute("img", cptsp.ImagePath);
                        t.SetAttribute("idx", ValueSourceIdx.ToString());
                    }
                    break;
                case 3 : // me->VisAttrIdx
                    // Style 0, or the box's own style, is the default; otherwise the style list's
                    // true index is sent.
                    if (VisAttrIdx == 0 || VisAttrIdx == Parent.VisAttrIdx)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("sty", GetParentBook().VisualStyleList.GetTrueIdx(VisAttrIdx).ToString());
                    break;
                case 4 : // me->MaxLen
                    // A MaxLen of 255 or 0 counts as the default.
                    if (MaxLen == 255 || MaxLen == 0)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("max", MaxLen.ToString());
                    break;
                case 12 : // me->DataType
                    // Data class 3 counts as the default data type.
                    if (com.obrivia.ids.Glb.ClassDT(ParentRptSpan.DataType) == 3)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("dat", ParentRptSpan.DataType.ToString());
                    break;
                case 13 : // me->Scale
                    if (Scale == 0)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("sca", Scale.ToString());
                    break;
                case 5 : // me->isVisible(on this point Visible is true)
                    // Visible is the default for "vis"; in a full tree only hidden spans carry the
                    // attribute.
                    if (GetFlag(0x10000000)) // OK == 1
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("vis", GetFlag(0x10000000) ? "1" : "0");
                    break;
                case 6 : // me->isEnabled(on this point Enabled is true)
                    // In a full tree "ena" is omitted for disabled spans and written as "1" for
                    // enabled ones.
                    if (!GetFlag(0x20000000))
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("ena", GetFlag(0x20000000) ? "1" : "0");
                    break;
                case 7 : // me->Stretch
                    if (Stretch == 1)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("str", Stretch.ToString());
                    break;
                case 8 : // me->ToolTip
                    if (ToolTip == null || ToolTip.Length == 0)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("tip", (ToolTip == null) ? "" : ToolTip);
                    break;
                case 9 : // me->MimeType
                    if (MimeType == null || MimeType.Length == 0)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("mim", (MimeType == null) ? "" : MimeType);
                    break;
                case 10 : // me->HasImage
                    if (Image == null || Image.IsEmpty())
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("him", (Image != null && !Image.IsEmpty()) ? "1" : "0");
                    break;
                case 11 : // me->ValueList
                    // With no list anywhere, a full tree skips this property unless the raw
                    // 0x20000000 bit is set in Flags, read without role filtering.
                    if (ValueList == null && ParentRptSpan.ValueList.Count == 0)
                    {
                        // old value did not change (but one value in the valuelist)
                        if (nodef && ((Flags & 0x20000000) == 0)) return;
                    }
                    System.Collections.ArrayList vls = (ValueList == null) ? ParentRptSpan.ValueList : ValueList;
                    // Each item renders itself into a shared "val" child; on a diff render with no
                    // items, an empty "val" element is written instead.
                    if (vls.Count > 0)
                    {
                        XMLNode v = t.AddNewElement("val");
                        foreach (CRptSpanValItem cvl in vls)
                            cvl.RD3RenderDifference(v, nodef, this.GetMainFrm());
                    }
                    else if (!nodef)
                    {
                        if (ValueList == null || ValueList.Count == 0)
                        {
                            t.AddNewElement("val");
                        }
                    }
                    break;
                case 14: // me->m_BackColor
                    if (BackColor == -1)
                    {
                        if (nodef) return;
                    }
                    // Colours are sent as web colour strings, and as an empty string in a diff
                    // when reset to -1.
                    t.SetAttribute("bkc", (BackColor == -1) ? "" : com.obrivia.ids.Glb.GetWebColor(BackColor));
                    break;
                case 15: // me->m_ForeColor
                    if (ForeColor == -1)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("frc", (ForeColor == -1) ? "" : com.obrivia.ids.Glb.GetWebColor(ForeColor));
                    break;
                case 16: // me->m_FontMod
                    if (FontMod == null || FontMod.Length == 0)
                    {
                        if (nodef) return;
                    }
                    // The remaining string properties treat null or empty as the default and send
                    // an empty string in a diff.
                    t.SetAttribute("ftm", (FontMod == null) ? "" : FontMod);
                    break;
                case 17: // me->m_Mask
                    if (Mask == null || Mask.Length == 0)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("msk", (Mask == null) ? "" : Mask);
                    break;
                case 18: // me->m_Watermark
                    if (Watermark == null || Watermark.Length == 0)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("wtk", (Watermark == null) ? "" : Watermark);
                    break;
                case 19: // me->m_ClassName
                    if (ClassName == null || ClassName.Length == 0)
                    {
                        if (nodef) return;
                    }
                    t.SetAttribute("cln", (ClassName == null) ? "" : ClassName);
                    break;
            }
        }

    }
}
