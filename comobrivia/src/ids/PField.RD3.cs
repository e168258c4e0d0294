/*
 * Turns a field's state into XML for the RD3 client and applies client requests back onto the
 * field. Setters call RD3Change, which records the changed property index in RD3PropChg and raises
 * RD3Changed. RD3RenderDifference then writes either a full element, where SetRD3Property skips
 * properties still at their defaults, or a "chg" element with only the dirty properties. It clears
 * the dirty state and lets each PValue render its own changes. The remaining methods handle client
 * resizes, look up a field's concept through a document template, and attach sub-forms to the
 * field's frame list.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace com.obrivia.ids
{
	public sealed partial class PField
	{
		/// <summary>
		/// Builds the client id of a caption or value cell. Layout 1 uses the "f" suffixes and any
		/// other layout the "l" suffixes. Static fields (IdxPanel -1) always get the caption id. In
		/// a non-1 layout, row 3 gives the id plus ":lv3", and a row outside 0..NumRows-1 is
		/// replaced by the selected row.
		/// </summary>
		public String GetRD3Ident(int row, bool onCaption)
		{
			if(onCaption || IdxPanel==-1)
				return GetRD3Ident() + (Parent.Layout()!=1 ? ":lc" : ":fc");
			else
			{
				if(Parent.Layout()!=1)
				{
					if(row < 0 || row >= Parent.NumRows)
						row = Parent.SelectedRow();
					return GetRD3Ident() + ":lv" + row;
				}
				else
					return GetRD3Ident() + ":fv";
			}
		}

		internal void RD3Change(int idx)
		{
			RD3Change(idx, true);
		}
		/// <summary>
		/// Marks one property index dirty, or clears it when value is false. RD3Changed stays
		/// raised either way until the next render resets both.
		/// </summary>
		internal void RD3Change(int idx, bool value)
		{
			RD3PropChg[idx] = value;
			RD3Changed = true;
		}

		/// <summary>
		/// Returns true when the field had pending property changes or any of its rendered values
		/// reported a change. With fulltree false, only dirty properties go out, under a "chg"
		/// element.
		/// </summary>
		internal bool RD3RenderDifference(XMLNode pnode, bool fulltree, bool flForce)
		{

			//In IDIS Design Time, Field list is not sorted by index but by column position, need
			//to send all tha fields so that Render RenderDesign can reset correctly
			if (!flForce && fulltree && Index == 0)
				flForce = true;

			// When the main frame allows RD3CanOWA, every field is rendered, even those in neither
			// list nor form.
			if(!flForce && Parent.MainFrm.RD3CanOWA)
				flForce = true;

			// Returns before the dirty flags are cleared, so pending changes stay queued for a
			// later render.
			if(!flForce && (Flags & (Glb.FLD_INLIST | Glb.FLD_INFORM)) == 0)
				return false;

			// Recomputes the display text of every value once. The flag is cleared first so the
			// recalculation is not repeated on the next render.
			if(CalculateMask && Parent.Status()!=1)
			{
				CalculateMask = false;
				for(int i=0; i< Values.Length; i++)
					GetRD2Text(i);
			}

			// node stays null when there is neither a full tree nor a pending change. The property
			// loop below runs under the same condition, so it never receives a null node.
			XMLNode node = null;
			if(fulltree)
				node = pnode.AddNewElement(GetRD3Name());
			else if(RD3Changed)
				node = pnode.AddNewElement("chg");
			if(node!=null)
				node.SetAttribute("id",GetRD3Ident());

			// Captured before the reset below, so the return value still reports property changes
			// sent in this pass.
			bool _changed = RD3Changed;
			if(fulltree || RD3Changed)
			{
				// In full-tree mode every index is sent with nodef true, so SetRD3Property leaves
				// out values equal to their defaults. In delta mode only dirty indexes are sent,
				// and defaults are written too so the client can reset them.
				for(int a=0; a<RD3PropChg.Length; a++)
					if(RD3PropChg[a] || fulltree)
						SetRD3Property(a,node,fulltree);
				RD3Changed = false;
				RD3PropChg.SetAll(false);
			}

			if(fulltree)
			{
				if(MultiUpload)
					node.SetAttribute("mup",(MultiUpload) ? "1" : "0");
				if (MaxUploadSize != (10*1024*1024) )  // Define 10Mb as the default value. 
					node.SetAttribute("mus",(MaxUploadSize).ToString());
				if (MaxUploadFiles != 0 )  
					node.SetAttribute("muf",(MaxUploadFiles).ToString());
				if (!UploadExtensions.Equals(""))
					node.SetAttribute("uex",UploadExtensions);
				if (!UploadDescription.Equals(""))
					node.SetAttribute("uds",UploadDescription);
				if(AggregateOfField>=0)
					node.SetAttribute("aof",AggregateOfField.ToString());
				if(HasConcept("DO_ID"))
					node.SetAttribute("cvs", " ");

				// vd starts from ChangeEventDef, and bit 4 is added when the hot-click flag is
				// set. ChangeEventDef 3 with the flag gives 7 and writes chg="7". Without the flag
				// it stays 3 and nothing is written.
				int vd = ChangeEventDef;
				if((Flags & Consts.CN_FLD_WAS_HOTCB_CLICK) != 0)
					vd |= 4;
				if(ClickEventDef != 7)
					node.SetAttribute("clk", ClickEventDef.ToString());

				if(vd != 3)	//Only add attribute is default is not set
					node.SetAttribute("chg", vd.ToString());

				// The database code and primary-key marker are only sent in RD3CanOWA mode and
				// only for non-IMDB panels.
				if(Parent.MainFrm.RD3CanOWA && !Parent.IsIMDB())
				{
					node.SetAttribute("dbc",Code);
					if((Flags & Glb.FLD_ISKEY)!=0)
						node.SetAttribute("ipk","1");
				}

			}
			// Values nest under the new field element in a full tree. Otherwise they go straight
			// under the caller's node, not under "chg".
			XMLNode parentnode = (fulltree) ? node : pnode;
			// Because && binds tighter than ||, this reads (list mode and in list) or (form mode
			// and in form) or forced.
			bool cv2 = (Parent.PanelMode==0 && (Flags & Glb.FLD_INLIST)!=0 ||
				Parent.PanelMode==1 && (Flags & Glb.FLD_INFORM)!=0 ||
				flForce);

			// Static fields (IdxPanel -1) have no values to render.
			if(IdxPanel > -1 && cv2)
			{
				// In a full tree with status 1, only the first value is rendered.
				if(fulltree && Parent.Status()==1)
					_changed |= Values[0].RD3RenderDifferences(parentnode, fulltree);
				else
					foreach(PValue _val in Values)
						_changed |= _val.RD3RenderDifferences(parentnode, fulltree);
			}

			return _changed;
		}

		/// <summary>
		/// Writes one property, chosen by idx, onto t. When nodef is true, most cases return
		/// without writing if the property is at its default. When nodef is false the value is
		/// written even if it is the default.
		/// </summary>
		private void SetRD3Property(int idx, XMLNode t, bool nodef)
		{
			switch (idx)
			{
				case RD3Glb.FLD_INDEX : t.SetAttribute("idx", Index.ToString());
					break;

				case RD3Glb.FLD_VISIBLE:
					// Visible is the default, so a full tree writes vis only for hidden fields.
					if(((Flags & Glb.OBJ_VISIBLE)!=0) && nodef) return;
					t.SetAttribute("vis", (((Flags & Glb.OBJ_VISIBLE)!=0) ? "1" : "0"));
					break;

				case RD3Glb.FLD_ENABLED:
					bool ena = ((Flags & Glb.OBJ_ENABLED)!=0);
					// A field on panel above 0 whose query has no LKEParams is sent as disabled
					// whatever its enabled flag says.
					if(IdxPanel>0 && Parent.Queries[IdxPanel].LKEParams==null)
						ena = false;		//Dbdfileds are disabled by default
					if(ena && nodef) return;
					t.SetAttribute("ena", (ena ? "1" : "0"));
					break;

				case RD3Glb.FLD_VISATTR :
					t.SetAttribute("sty", Parent.MainFrm.VisualStyleList.GetTrueIdx(VisualStyle).ToString());
					break;

				case RD3Glb.FLD_LISTLIST:
					if(((Flags & 65536)!=0) && nodef) return;
					t.SetAttribute("lli", ((Flags & 65536)!=0) ? "1" : "0");
					break;

				case RD3Glb.FLD_CANACTIVATE :
					if(((Flags & Glb.FLD_CANACTIVATE) == 0) && nodef) return;
					t.SetAttribute("act", (((Flags & Glb.FLD_CANACTIVATE) != 0) ? "1" : "0"));
					break;

				case RD3Glb.FLD_ACTIVABLEDISABLED :
					// The value is inverted: "1" means the FLD_NOACTD bit is clear. A full tree
					// writes it only in that case.
					if(((Flags & Glb.FLD_NOACTD)!=0) && nodef) return;
					t.SetAttribute("acd", (((Flags & Glb.FLD_NOACTD) == 0) ? "1" : "0"));
					break;

				case RD3Glb.FLD_QVS:
					bool qvs = false;
					// Without flag bit 8388608, qvs is true when some query has this field as its
					// FieldIndex. With the bit set, alo="1" is written and qvs stays false.
					if((Flags & 8388608)==0)
					{
						for(int a=0; a<Parent.UQueries(); a++)
							if(Parent.bQueries(a).FieldIndex==Index)
							{
								qvs = true;
								break;
							}
					}
					else
						t.SetAttribute("alo","1");
					if(!qvs && nodef) return;
					t.SetAttribute("qvs", (qvs ? "1" : "0"));
					break;

				case RD3Glb.FLD_ACTWIDTH:
					if(ActWidth==Consts.CN_CALC_WIDTH && nodef) return;
					t.SetAttribute("acw", ActWidth.ToString());
					break;

				case RD3Glb.FLD_ACTIMAGE:
					// A null image and an empty image both count as default, and null is sent as
					// an empty string.
					if((ActImg==null || ActImg.Equals("")) && nodef) return;
					t.SetAttribute("aci", (ActImg==null) ? "" : ActImg.ToString());
					break;

				case RD3Glb.FLD_OPTIONAL:
					if(((Flags & 16384)!=0) && nodef) return;
					t.SetAttribute("opt", (((Flags & 16384)!=0) ? "1" : "0"));
					break;

				case RD3Glb.FLD_IMAGE:
					if(Image.Length==0 && nodef) return;
					t.SetAttribute("img", Image);
					break;

				case RD3Glb.FLD_IMGRESMODE:
					if(ImageResMode==Consts.CN_HRE_IMAGERESMODE_TOSCALE && nodef) return;
					t.SetAttribute("irm", ImageResMode.ToString());
					break;

				case RD3Glb.FLD_HEADER :
					// The mask is the field's own, or the visual style's when that is empty. The
					// header is formatted through it only for static fields. Value fields send the
					// raw header.
					String _msk = (Mask.Equals("")) ? Parent.VS.Mask(VisualStyle) : Mask, _val;
					if (_msk.Length > 0 && IdxPanel<0)
						_val = IDL.Format(new IDVariant(Header),new IDVariant(_msk), Parent.MainFrm).stringValue();
					else _val = Header;
					if(_val.Length==0 && nodef) return;
					t.SetAttribute("hdr", _val);
					break;

				case RD3Glb.FLD_TOOLTIP:
					if(Tooltip.Length==0 && nodef) return;
					t.SetAttribute("tip", Tooltip);
					break;

				case RD3Glb.FLD_PAGE:
					if(Page==0 && nodef) return;
					t.SetAttribute("pag", Page.ToString());
					break;

				case RD3Glb.FLD_GROUP:
					if(Group==-1 && nodef) return;
					// A group of -1 never writes gru, in a full tree or a delta. Otherwise the
					// group is sent by its RD3 ident rather than its index.
					if(Group!=-1)
						t.SetAttribute("gru", "" + Parent.Groups[Group].GetRD3Ident());
					break;

				case RD3Glb.FLD_DATATYPE:
					t.SetAttribute("dat", DataType.ToString());
					break;

				case RD3Glb.FLD_MAXLENGTH:
					if(MaxLength==Consts.CN_MAX_FIELD_LENGTH && nodef) return;
					t.SetAttribute("max", ""+MaxLength);
					break;

				case RD3Glb.FLD_SORTMODE:
					if(SortMode==0 && nodef) return;
					t.SetAttribute("smo", ""+SortMode);
					// gro repeats the sort mode only when the field is in the grouping list and
					// grouping is enabled and shown. Otherwise it is "0", and only when list QBE
					// is enabled.
					if(Parent.UseListQBEEnabled())
					{
						if(Parent.GroupingList.IndexOf(this)>=0 && Parent.GroupingEnabled() && Parent.ShowGroups())
							t.SetAttribute("gro", ""+SortMode);
						else
							t.SetAttribute("gro", "0");
					} 
					break;

				case RD3Glb.FLD_INLIST:
					if(((Flags & Glb.FLD_INLIST)!=0) && nodef) return;
					t.SetAttribute("inl", ((Flags & Glb.FLD_INLIST)!=0) ? "1" : "0");
					break;

				case RD3Glb.FLD_LISTHEADER: 
					if(AbbrHeaderList.Length==0 && nodef) return;
					t.SetAttribute("lih", AbbrHeaderList);
					break;

				case RD3Glb.FLD_HDRLIST:
					bool flclickable = ((Flags & Consts.CN_FLD_CLICK_ON_HEADER)!=0);
					if(!flclickable && nodef)
						return;
					// The value is inverted: "0" means the header is clickable.
					t.SetAttribute("hdl", flclickable ? "0" : "1");
					break;

				case RD3Glb.FLD_HDRLISTABOVE:
					if(((Flags & Glb.FLD_VERTHDRLIST)==0) && nodef) return;
					t.SetAttribute("hla", ((Flags & Glb.FLD_VERTHDRLIST)!=0) ? "1" : "0");
					break;

				case RD3Glb.FLD_LISTLEFT:
					if(ListLeft==0 && nodef) return;
					t.SetAttribute("lle", ListLeft.ToString());
					break;

				case RD3Glb.FLD_LISTTOP:
					if(ListTop==0 && nodef) return;
					t.SetAttribute("lto", ListTop.ToString());
					break;

				case RD3Glb.FLD_LISTWIDTH:
					if(ListWidth==0 && nodef) return;
					t.SetAttribute("lwi", ListWidth.ToString());
					break;

				case RD3Glb.FLD_LISTHEIGHT:
					if(ListHeight==0 && nodef) return;
					t.SetAttribute("lhe", ListHeight.ToString());
					break;

				case RD3Glb.FLD_LISTHDRSIZE:
					// In a full tree the list header size is skipped when it is zero, or when the
					// field is in the list with flag bit 65536 set.
					if(((HeaderSize[Glb.PANEL_LIST]==0) ||
						(((Flags & Glb.FLD_INLIST)!=0) && ((Flags & 65536)!=0)))
						&& nodef) return;
					t.SetAttribute("lhs", HeaderSize[Glb.PANEL_LIST].ToString());
					break;

				case RD3Glb.FLD_LISTNUMROWS:
					if(ListNumRow==0 && nodef) return;
					t.SetAttribute("lnr", ListNumRow.ToString());
					break;

				case RD3Glb.FLD_LISTHRESMODE:
					if(HResMode[Glb.PANEL_LIST]==Glb.FRESMODE_NONE && nodef) return;
					t.SetAttribute("lhr", HResMode[Glb.PANEL_LIST].ToString());
					break;

				case RD3Glb.FLD_LISTVRESMODE:
					if(VResMode[Glb.PANEL_LIST]==Glb.FRESMODE_NONE && nodef) return;
					t.SetAttribute("lvr", VResMode[Glb.PANEL_LIST].ToString());
					break;

				case RD3Glb.FLD_INFORM:
					if(((Flags & Glb.FLD_INFORM)!=0) && nodef) return;
					t.SetAttribute("inf", ((Flags & Glb.FLD_INFORM)!=0) ? "1" : "0");
					break;

				case RD3Glb.FLD_FORMHEADER:
					if(AbbrHeaderForm.Length==0 && nodef) return;
					t.SetAttribute("foh", AbbrHeaderForm);
					break;

				case RD3Glb.FLD_HDRFORM:
					if(((Flags & Glb.FLD_NOHDRFORM)!=0) && nodef) return;
					t.SetAttribute("hdf", (((Flags & Glb.FLD_NOHDRFORM)!=0) ? "1" : "0"));
					break;

				case RD3Glb.FLD_HDRFORMABOVE:
					if(((Flags & Glb.FLD_VERTHDRFORM)==0) && nodef) return;
					t.SetAttribute("hfa", (((Flags & Glb.FLD_VERTHDRFORM)!=0) ? "1" : "0"));
					break;

				case RD3Glb.FLD_FORMLEFT:
					if(FormLeft==0 && nodef) return;
					t.SetAttribute("fle", FormLeft.ToString());
					break;

				case RD3Glb.FLD_FORMTOP:
					if(FormTop==0 && nodef) return;
					t.SetAttribute("fto", FormTop.ToString());
					break;

				case RD3Glb.FLD_FORMWIDTH:
					if(FormWidth==0 && nodef) return;
					t.SetAttribute("fwi", FormWidth.ToString());
					break;

				case RD3Glb.FLD_FORMHEIGHT:
					if(FormHeight==0 && nodef) return;
					t.SetAttribute("fhe", FormHeight.ToString());
					break;

				case RD3Glb.FLD_FORMHDRSIZE:
					if(HeaderSize[Glb.PANEL_FORM]==0 && nodef) return;
					t.SetAttribute("fhs", HeaderSize[Glb.PANEL_FORM].ToString());
					break;

				case RD3Glb.FLD_FORMNUMROWS:
					if(FormNumRow==0 && nodef) return;
					t.SetAttribute("fnr", FormNumRow.ToString());
					break;

				case RD3Glb.FLD_FORMHRESMODE:
					if(HResMode[Glb.PANEL_FORM]==Glb.FRESMODE_NONE && nodef) return;
					t.SetAttribute("fhr", HResMode[Glb.PANEL_FORM].ToString());
					break;

				case RD3Glb.FLD_FORMVRESMODE:
					if(VResMode[Glb.PANEL_FORM]==Glb.FRESMODE_NONE && nodef) return;
					t.SetAttribute("fvr", VResMode[Glb.PANEL_FORM].ToString());
					break;

				case RD3Glb.FLD_IDXPANEL:
					if(IdxPanel==0 && nodef) return;
					t.SetAttribute("idp", ""+IdxPanel);
					break;

				case RD3Glb.FLD_SUBFRAME:
					if(SubFrame==0 && nodef) return;
					// SubFrame indexes the owning frame's Frames array, and the client gets that
					// frame content's ident.
					t.SetAttribute("sub", Parent.Parent.Frames[SubFrame].Content.GetRD3Ident());
					break;

				case RD3Glb.FLD_TABORDER:
					// Both tab orders are sent only when advanced tab order is enabled, whatever
					// nodef is.
					if(Parent.IsAdvTabOrderEnabled()) {
						t.SetAttribute("lta", Parent.GetFieldIdxTabOrder(Index, Glb.PANEL_LIST).ToString());
						t.SetAttribute("fta", Parent.GetFieldIdxTabOrder(Index, Glb.PANEL_FORM).ToString());
					}
					break;

				case RD3Glb.FLD_VALUELIST:
					if(ValueList.Count==0 && nodef) return;
					// Each item renders itself under "vls". In a delta, an emptied list sends
					// del="1" instead of items.
					XMLNode cnode = t.AddNewElement("vls");
					if(ValueList.Count>0)
						foreach(PVLItem _item in ValueList)
							_item.RD3RenderDifference(cnode, nodef, Parent.MainFrm);
					else
						cnode.SetAttribute("del","1");
					break;

				case RD3Glb.FLD_EDITORTYPE:
					if(EditorType==0 && nodef) return;
					t.SetAttribute("edi",EditorType.ToString());
					break;

				case RD3Glb.FLD_SCALE:
					if(vScale==0 && nodef) return;
					t.SetAttribute("fsc",vScale.ToString());
					break;

				case RD3Glb.FLD_CMDIDX:
					if(CmdIdx==0 && nodef) return;
					// The command is sent by reference, for example CmdIdx 5 becomes "cmd:5".
					t.SetAttribute("cmd", "cmd:"+CmdIdx);
					break;

				case RD3Glb.FLD_CAUSEVALIDATION:
					if(CauseValidation && nodef) return;
					t.SetAttribute("cva", ""+((CauseValidation)? "1" : "0"));
					break;

				case RD3Glb.FLD_CANSORT:
					// Sorting is allowed for main-panel fields, or for fields with a SortFld,
					// unless the data type is DT_DOC_OLE. A full tree writes srt only when sorting
					// is off.
					bool fsort = (IdxPanel==0 || SortFld != -1) && DataType!=Glb.DT_DOC_OLE;
					if(fsort && nodef) return;
					t.SetAttribute("srt", fsort ? "1" : "0");
					break;

				case RD3Glb.FLD_LKE:
					bool fllke = (IdxPanel>0 && Parent.Queries[IdxPanel].LKEParams!=null);
					if(!fllke && nodef) return;
					t.SetAttribute("lke", fllke ? "1" : "0");
					break;

				case RD3Glb.FLD_QBEENAB:
					if(QBEEnabled && nodef) return;
					t.SetAttribute("qen", QBEEnabled ? "1" : "0");
					break;

				case RD3Glb.FLD_SUPERACTIVE:
					bool fc = ((Flags & Glb.FLD_SUPERACTIVE)!=0);
					if(!fc && nodef)
						return;
					t.SetAttribute("sac", fc ? "1" : "0");
					break;

				case RD3Glb.FLD_USEHL:
					if(!UseHilight && nodef) return;
					t.SetAttribute("uhl", (UseHilight) ? "1" : "0");
					break;

				case RD3Glb.FLD_VISPROP:
					if(iVisualFlags==Consts.CN_INVALID_VISUAL_FLAGS && nodef) return;
					t.SetAttribute("vfl", ""+iVisualFlags);
					break;

				case RD3Glb.FLD_UNBOUND:
					if(!Unbound && nodef) return;
					t.SetAttribute("unb", (Unbound) ? "1" : "0");
					break;

				case RD3Glb.FLD_COMBOMULTISEL:
					// Here true is the skipped state, so a full tree writes cms only when
					// multi-selection is off.
					if(MultiSelectionComboBox() && nodef) return;
					t.SetAttribute("cms", (MultiSelectionComboBox()) ? "1" : "0");
					break;

				case RD3Glb.FLD_USETEXTSELECTION:
					if(!UseTextSelection() && nodef) return;
					t.SetAttribute("uts", (UseTextSelection()) ? "1" : "0");
					break;

				case RD3Glb.FLD_BACKCOLOR:
					if(BackColor==Consts.CN_BGC_DEFAULT_COLOR && nodef) return;
					// In a delta, a return to the default color is sent as an empty string.
					t.SetAttribute("bkc", (BackColor==Consts.CN_BGC_DEFAULT_COLOR) ? "" : Glb.GetWebColor(BackColor));
					break;

				case RD3Glb.FLD_FORECOLOR:
					if(ForeColor==Consts.CN_FRC_DEFAULT_COLOR && nodef) return;
					t.SetAttribute("frc", (ForeColor==Consts.CN_FRC_DEFAULT_COLOR) ? "" : Glb.GetWebColor(ForeColor));
					break;

				case RD3Glb.FLD_MASK:
					if(Mask.Length==0 && nodef) return;
					t.SetAttribute("msk", Mask);
					break;

				case RD3Glb.FLD_FONTMOD:
					if(FontMod.Length==0 && nodef) return;
					t.SetAttribute("ftm", FontMod);
					break;

				case RD3Glb.FLD_ALIGN:
					if(Alignment==-1 && nodef) return;
					t.SetAttribute("aln", ""+Alignment);
					break;
					
				case RD3Glb.FLD_WATERMARK:
					if(iWaterMark.Equals("") && nodef) return;
					t.SetAttribute("wtm", iWaterMark);
					break;

				case RD3Glb.FLD_OPENCOMBO:
					// Sent only in deltas, as a one-time request.
					if(!nodef)
						t.SetAttribute("ocb", "1");
					break;

				case RD3Glb.FLD_BADGE:
					if(iBadge.Length==0 && nodef) return;
					t.SetAttribute("bdg", iBadge);
					break;

				case RD3Glb.FLD_EDCOLORS:
					// A null list writes nothing even in a delta. An emptied list in a delta sends
					// del="1".
					if(ColorList==null)
						break;
					if(ColorList.Count==0 && nodef) return;
					XMLNode clnode = t.AddNewElement("cls");
					if(ColorList.Count>0)
					{
						for(int cl=0; cl<ColorList.Count; cl++)
							clnode.SetAttribute("col"+cl,ColorList[cl].ToString());
					}
					else
						clnode.SetAttribute("del","1");
					break;

				case RD3Glb.FLD_EDFONTS:
					if(FontList==null)
						break;
					if(FontList.Count==0 && nodef) return;
					XMLNode fnode = t.AddNewElement("fls");
					if(FontList.Count>0)
						foreach(PVLItem _item in FontList)
							_item.RD3RenderDifference(fnode, nodef, Parent.MainFrm);
					else
						fnode.SetAttribute("del","1");
					break;

				case RD3Glb.FLD_EDTOKENS:
					if(TokenList==null)
						break;
					if(TokenList.Count==0 && nodef) return;
					XMLNode tnode = t.AddNewElement("tks");
					if(TokenList.Count>0)
						foreach(PVLItem _item in TokenList)
							_item.RD3RenderDifference(tnode, nodef, Parent.MainFrm);
					else
						tnode.SetAttribute("del","1");
					break;

				case RD3Glb.FLD_EDTOOLBAR:
					if(ShowEditorToolbar() && nodef) return;
					t.SetAttribute("uet", ShowEditorToolbar() ? "1" : "0");
					break;

				case RD3Glb.FLD_EDCOMMANDS:
					if(iToolCommandEnabled==-1 && nodef) return;
					t.SetAttribute("itc", ""+iToolCommandEnabled);
					break;

				case RD3Glb.FLD_DEFFORMAT:
					if(iDefaultFormatting.Equals("") && nodef) return;
					t.SetAttribute("def", iDefaultFormatting);
					break;

				case RD3Glb.FLD_CLASSNAME:
					if((iClassName==null || iClassName.Length==0) && nodef) return;
					t.SetAttribute("cln", (iClassName==null) ? "" : iClassName);
					break;

				case RD3Glb.FLD_POSDIMPERC:
					if(PosDimPerc==null && nodef) return;
					// Percentages are joined with commas, for example {10,20,30,40} gives
					// "10,20,30,40".
					t.SetAttribute("pdp", (PosDimPerc==null) ? "" : String.Join(",",Array.ConvertAll<int,String>(PosDimPerc,Convert.ToString)));
					break;

				case RD3Glb.FLD_QBEFILTER:
					// A filter is written when one is set or when this is a delta, and only if
					// list QBE is enabled.
					if((LastQBE!=null && LastQBE.Length!=0) || !nodef)
					{
						if(Parent.UseListQBEEnabled())
							t.SetAttribute("qbf", (LastQBE==null) ? "" : LastQBE);
					}
					break;

					//The bigger one:
				case RD3Glb.FLD_QBESENDCOMBO:
					// The combo values for a QBE filter are only produced on request in deltas,
					// never in a full tree.
					if(nodef)
						break;

					PValue _savev = (Values.Length>0) ? Values[0] : null;
					// A temporary value with the first value's index holds the filter text as both
					// Text and Value.
					PValue _tv = new PValue(this,_savev.Index);

					_tv.Text = (QBEComboFilterValue!=null) ? QBEComboFilterValue : "";
					_tv.Value = new IDVariant(_tv.Text);

					// _tvt picks the value source: 1 is a lookup on the field's query, 2 is set by
					// flag bit 8388608, and 3 is a query whose FieldIndex is this field. With 0
					// nothing is emitted.
					int _tvt = 0;
					//The tipical case, dbd fields
					if(IdxPanel>0 && Parent.Queries[IdxPanel].LKEParams!=null)
					{
						// Swaps the filter value into Values[0] and puts the panel in status 1
						// with this field active. AddLKERow and UpdateLKE then run the lookup on
						// the filter text with QBEComboQuery on. Every swapped value is restored
						// right after, in this order.
						Values[0] = _tv;
						int _oldstatus = Parent.iStatus;
						int _oldidx = Parent.Parent.IdxFieldActived;
						Parent.iStatus = 1;
						Parent.Parent.IdxFieldActived = Index;
						Parent.bQueries(IdxPanel).QBEComboQuery = true;
						Parent.bQueries(IdxPanel).AddLKERow(0);
						Parent.bQueries(IdxPanel).UpdateLKE(Parent.MainFrm);
						Parent.bQueries(IdxPanel).QBEComboQuery = false;
						Values[0] = _savev;
						Parent.iStatus = _oldstatus;
						Parent.Parent.IdxFieldActived = _oldidx;
						_tvt = 1;
					}
					// Flag bit 8388608 takes precedence over the lookup result and uses the
					// QueryValueSource already held by the field.
					if((Flags & 8388608)!=0)
						_tvt = 2;
					if(_tvt==0)
						for(int a=0; a<Parent.UQueries(); a++)
							if(Parent.bQueries(a).FieldIndex==Index)
							{
								QueryValueSource = Parent.bQueries(a);
								_tvt = 3;
								break;
							}
					if(_tvt == 0)
						break;

					// The source kind and any pending popup go on a "vnl" element, which the
					// chosen source then fills with values.
					XMLNode vnnode = t.AddNewElement("vnl");
					vnnode.SetAttribute("typ",_tvt.ToString());
					vnnode.SetAttribute("popup",  (QBEFilterPopup != null) ? QBEFilterPopup : "");
					switch(_tvt)
					{
						case 1:
							Parent.bQueries(IdxPanel).GetLKEValues(Parent.MainFrm, CanActivate(_tv.Index), _tv, vnnode, true);
							break;
						case 2:
							QueryValueSource.GetValueSource(Parent.MainFrm, _tv.Index, 
								new IDVariant(), Glb.ClassDT(DataType)==Glb.DTC_NUMBER, true, false, vnnode);
							break;
						case 3:
							QueryValueSource.GetValueSource(Parent.MainFrm, _tv.Index, 
								new IDVariant(), Glb.ClassDT(DataType)==Glb.DTC_NUMBER, false, false, vnnode);
							// The source found for case 3 was assigned only for this call, so it
							// is released here.
							QueryValueSource = null;
							break;
					}
					// Popup and filter text are cleared so each request is answered once.
					QBEFilterPopup = null;
					QBEComboFilterValue = null;
					break;

				case RD3Glb.FLD_OPENQBEFILTERPOPUP:
					if(nodef)
						break;
					t.SetAttribute("oqbf", "1");
					break;

				case RD3Glb.FLD_ROWBREAKBEFORE:
					if(!iRowBreakBefore && nodef)
						break;
					t.SetAttribute("fbr", iRowBreakBefore ? "1" : "0");
					break;
				}
		}

		/// <summary>
		/// Applies a client resize: "obn" chooses list or form, and par1 to par4 are width, height,
		/// left and top. int.Parse throws if any of them is missing or not numeric.
		/// </summary>
		internal void RD3Resize(XMLNode node)
		{
			string _t = node.GetAttribute("obn");
			if(_t=="list")
			{
				ListWidth = int.Parse(node.GetAttribute("par1"));
				ListHeight = int.Parse(node.GetAttribute("par2"));
				ListLeft = int.Parse(node.GetAttribute("par3"));
				ListTop = int.Parse(node.GetAttribute("par4"));
				// Only the list branch resets UserChangedField.
				UserChangedField = false;	//There was only a resize... no real changes
			}
			if(_t=="form")
			{
				FormWidth = int.Parse(node.GetAttribute("par1"));
				FormHeight = int.Parse(node.GetAttribute("par2"));
				FormLeft = int.Parse(node.GetAttribute("par3"));
				FormTop = int.Parse(node.GetAttribute("par4"));
			}
		}

		/// <summary>
		/// Static fields (IdxPanel -1) are skipped. Other fields clear LastModified on every value.
		/// </summary>
		public void ClearLastValue()
		{
			if(IdxPanel != -1)
				for(int i = 0; i < Values.Length; i++)    
					Values[i].LastModified = false;
		}

		public bool VisualFlag(int flag) {return ((iVisualFlags & flag) != 0);}
		/// <summary>
		/// Acts only when the bit actually changes. With flags 0101, flag 0100 and value false, the
		/// flags become 0001 and FLD_VISPROP is marked dirty.
		/// </summary>
		public void set_VisualFlag(int flag, bool value)
		{
			if((iVisualFlags & flag) != (value ? flag : 0))
			{
				// & binds tighter than |, so the bit is cleared first and then set again if value
				// is true.
				iVisualFlags = iVisualFlags & ~flag | (value ? flag : 0);
				RD3Change(RD3Glb.FLD_VISPROP);
				if(flag == Consts.CN_FLG_ROW_SELECT)			//The Row Select Command
					Parent.SetFieldSuperActive(Index,value);	
				if(flag == Consts.CN_FLG_IS_FIELD_ACTIVATOR && !value)	//The field is not activator anymore...
					Parent.SetFieldActivator(Index,-1);
			}
		}

		public bool MultiSelectionComboBox()
		{
			return iMultiSelectionComboBox;
		}

		/// <summary>
		/// Marks the property dirty only when the value changes, so a repeated set sends nothing.
		/// </summary>
		public void set_MultiSelectionComboBox(bool value)
		{
			if(iMultiSelectionComboBox != value)
			{
				iMultiSelectionComboBox = value;
				RD3Change(RD3Glb.FLD_COMBOMULTISEL);
			}
		}

		/**
		* Check if this PField has the specified concept
		* @return boolean value (true / false)
		*/
		public bool HasConcept(String Concept)
		{
			// field that are not belonging to a DO but a document or a pl map don't have a concept
			if(!Parent.IsDO())
				return Concept.Equals("DO_ID") && DataType==Glb.DT_CHAR && MaxLength == 20;

			// Within a DO, only main-panel fields (IdxPanel 0) can have a concept.
			if(IdxPanel != 0) 
				return false;

			// When the query has no template, a document is created by its master table name. The
			// main frame's namespace is tried first, then each component's. The lookup ignores
			// case, and SetMainFrm is called with whichever frame supplied the document. Any
			// exception leaves doc null, so the result is false.
			com.obrivia.doc.IDDocument doc = Parent.bQueries(0).DocTempl;
			if(doc == null)
			try
			{
				Object tobj = Parent.MainFrm.GetType().Assembly.CreateInstance(((Parent.MainFrm.CompNameSpace!=null) ? Parent.MainFrm.CompNameSpace + "." : "") + Parent.bQueries(0).MstTableName, true);
				if(tobj != null && tobj is com.obrivia.doc.IDDocument)
					doc = (com.obrivia.doc.IDDocument) tobj;
				if(doc != null)
					doc.SetMainFrm(Parent.MainFrm,Parent.IMDB);
				else
					foreach(WebEntryPoint _wep in Parent.MainFrm.CompList)
					{
						tobj = _wep.GetType().Assembly.CreateInstance(_wep.CompNameSpace + "." + Parent.bQueries(0).MstTableName, true);
						if(tobj != null && tobj is com.obrivia.doc.IDDocument)
							doc = (com.obrivia.doc.IDDocument) tobj;
						if(doc != null)
						{
							doc.SetMainFrm(_wep,_wep.IMDB);
							break;
						}
					}
			}
			catch(Exception) {}

			// The concept of the document property at GetDOIdx must match, and an index of 0 or
			// less never matches.
			return (doc != null && GetDOIdx(doc) > 0 && Concept.Equals(doc.GetMD().GetProp((GetDOIdx(doc))).Concept));
		}

		/// <summary>
		/// Computed once and cached: " " for DO_ID fields and ";" otherwise. Later concept changes
		/// do not change the cached value.
		/// </summary>
		public String GetQBESep()
		{
			if(iQBESep==null)
			{
				if(HasConcept("DO_ID"))
					iQBESep = " ";
				else
					iQBESep = ";";
			}
			return iQBESep;
		}

	/** 
		Sets a subform inside the field replacing the subform that was there (if any)
		<p>For fields in a form, the RowNumber parameter must be set with the index of the row, the SetSubForm applies only to.
		For fields in a list, if subform (for a row) is not defined, the field doesn't show the related html for the row, even if there is a regular value displayed.
		<br>Also note that switching subform using buttons is not possible for fields in list. This is possible using the list's context menu.
		@see AField#SetSubForm
		*/
		public void SetSubForm(WebForm newForm, bool IsStatic, int Layout, int RowNumber)
		{
			int i;

			// IsStatic must match the field kind. A mismatch logs a design-time error to DTTObj
			// and changes nothing.
			if(IsStatic != (IdxPanel == -1))
			{
				if(IdxPanel != -1)
					Parent.MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_ERROR, iGuid, Consts.CN_DTT_NOISRUNNABLE, "PField.SetSubForm", "Field " + Parent.GetDTTCaption() + "." + GetDTTCaption() + ": can't add a sub-form inside a non-static field. Use the SetValueSubForm method instead");
				else
					Parent.MainFrm.DTTObj.AddMsg(DTTEngine.DTTMSG_ERROR, iGuid, Consts.CN_DTT_NOISRUNNABLE, "PField.SetSubForm", "Field " + Parent.GetDTTCaption() + "." + GetDTTCaption() + ": can't add a sub-form inside a static field. Use the SetLabelSubForm method instead");
				return;
			}

			// A static field with Layout -1 takes the panel mode. A value field with RowNumber -1
			// takes the validating row, or else AttR, plus one, because rows here count from 1.
			if(IsStatic && Layout == -1)
				Layout = Parent.PanelMode;
			else if(!IsStatic && RowNumber == -1)
				RowNumber = ((Parent.ValidatingRow > -1 ? Parent.ValidatingRow : Parent.AttR) + 1);
			
			// A null form detaches the sub-form: the frame index goes to 0 for static fields, and
			// the row entry is cleared for value fields.
			if(newForm == null)
			{
				if(IsStatic)
					Parent.SetSubFrame(Index, 0);
				else
					SetSubFrame(RowNumber, null);
				return;
			}

			// Frame 0 is skipped. An existing frame whose ASubForm wraps newForm is reused instead
			// of creating a new one.
			for(i = 1; i < Parent.Parent.Frames.Length; i++)
				if(Parent.Parent.Frames[i].Content is ASubForm && ((ASubForm) Parent.Parent.Frames[i].Content).pSubForm == newForm)
				{
					if(IsStatic)
						Parent.SetSubFrame(Index, i);
					else
					{
						ASubForm _actsf = (ASubForm) Parent.Parent.Frames[i].Content;
						// Search the row with this subform already defined
						int _k = -1;
						// Finds the row that already shows this sub-form by matching its ident
						// with the value's "SubForm" property. _k counts from 1, like RowNumber.
						for(int j=0; j<Values.Length; j++)
						{
							PValue _v = Values[j];
							IDVariant _sf = (IDVariant)_v.iCustomElement.Property("SubForm");
							if(_sf!=null && _sf.stringValue().Equals(_actsf.GetRD3Ident()))
							{
								_k = (j+1);
								break;
							}
						}
						// If another row held the sub-form, that row is cleared first, so it shows
						// in one row at a time.
						if(_k!=RowNumber)
						{
							//Still not assigned...
							if(_k!=-1)
								SetSubFrame(_k, null);
							SetSubFrame(RowNumber, _actsf);
						}
					}
					return;
				}

			// Otherwise the frame list grows by one. The new frame is hidden, flagged as new for
			// RD3, and parented to the owning frame.
			Array.Resize(ref Parent.Parent.Frames, Parent.Parent.Frames.Length + 1);
			AFrame _Frame = new AFrame(Parent.Parent.Frames.Length - 1);
			Parent.Parent.Frames[Parent.Parent.Frames.Length - 1] = _Frame;
			_Frame.Parent = Parent.Parent;
			_Frame.FrHidden = true;
			_Frame.RD3NewObj = true;

			ASubForm _sform = new ASubForm(Parent.Parent);
			_Frame.Content = _sform;
			_sform.FrIndex = _Frame.Index;
			// The sub-form takes the list size when Layout is PANEL_LIST and the form size in all
			// other cases, and is sized before Init.
			_sform.Height = (Layout == Glb.PANEL_LIST) ? ListHeight : FormHeight;
			_sform.Width = (Layout == Glb.PANEL_LIST) ? ListWidth : FormWidth;
			_sform.Init(newForm, newForm.MainFrm);

			if(IsStatic)
				Parent.SetSubFrame(Index, Parent.Parent.Frames.Length - 1);
			else
				SetSubFrame(RowNumber, _sform);
		}
	}
}
