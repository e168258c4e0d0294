/*
 * Builds a tree of record groups for a panel, one level for each entry in the panel's
 * GroupingList, and renders it as nested XML elements. Starting from a group whose Level is -1,
 * each GenerateGroups call reads the current record (Parent.AttR and Parent.ActualPosition()) and
 * either extends the last child group when the label matches or opens a new one, then recurses
 * into that child so every level sees the record. Each group on that path also feeds the record
 * into its PListGroupAggr list. RD3Expand and RD3ExpandGroups find groups by identity string or by
 * row range to toggle expansion and move the panel position. MantainStatus copies expansion flags
 * from an older tree, matching groups by label and field.
 */
using System;
using System.Collections;
namespace com.obrivia.ids
{
	/// Group instance.
    public class PListGroup
    {
        public const int EXPAND_ALL = 0;
        public const int EXPAND_SELECTED = 1;

		/// <summary>
		/// Inclusive range of positions taken from Parent.ActualPosition() while the group was
		/// built; they are part of the identity string.
		/// </summary>
		internal int iStartingRecord, iEndingRecord;
		internal IDVariant iLabel = new IDVariant();
		internal bool iExpanded;
		internal int FieldIdx = -1;
		/// <summary>
		/// Level -1 marks a group that no grouping field produced: getLabelNumber does not count it
		/// and RD3ExpandGroups does not toggle it, though it still visits its children.
		/// </summary>
		internal int Level = -1;
		internal int VisualStyle = -1;
		/// <summary>
		/// Smallest, largest and latest grouping value seen in the group, compared with compareTo;
		/// Min and Max replace labels that contain the GRPLB: marker.
		/// </summary>
		internal IDVariant Min, Max, Last;
		internal IDPanel Parent;
		internal ArrayList AggrList;
		/// <summary>
		/// Child groups of the next level, in the order their records arrived; GenerateGroups
		/// always extends or appends after the last one.
		/// </summary>
		internal ArrayList GroupList = new ArrayList();
		/** Group constructor.
		* @param    par   parent panel
		*/	
		public PListGroup(IDPanel par)
		{
			Parent=par;
			// One aggregator per panel field, including fields with AGGR_NONE, which are skipped
			// when updating and rendering.
			AggrList=new ArrayList();
			for (int i=0;i<Parent.Fields.Length;i++)
			{
				PField fld=Parent.Fields[i];
				AggrList.Add(new PListGroupAggr(fld.Code,fld.Index,fld.GroupAggregation,fld.GroupAggrLabel,Parent));
			}
            if (par.MainFrm.IsMobile())
            {
                iExpanded = true; // i gruppi sono sempre espansi su mobile
            }
		}
		
		internal string GetRD3Name()
		{
			return "grl";
		}
		
		public int Count()
		{
			// Both ends are inclusive, so a group spanning records 10 to 14 gives 5.
			return iEndingRecord-iStartingRecord+1;
		}

		public string GetRD3Ident()
		{
			// RD3Expand finds groups by comparing this string, so a group whose level or record
			// range changes gets a new identity; with Level 0 and records 10 to 14 it ends in
			// ":0:10:14".
			return GetRD3Name()+":"+ Parent.FrIndex + ":" + Parent.Parent.FormIdx + ":" +Level+":"+iStartingRecord +":"+iEndingRecord;
		}

		/** Groups rendering
		 *  @param  parNode  parent XML Node
		 */
		public void RD3RenderDifference(XMLNode parNode)
		{
			// Writes this group and, nested inside it, its aggregations and then its child groups,
			// so the XML mirrors the tree.
			XMLNode group = parNode.AddNewElement("lsg");
			group.SetAttribute("id",GetRD3Ident());
			group.SetAttribute("str",iStartingRecord.ToString());
			group.SetAttribute("end",iEndingRecord.ToString());
			group.SetAttribute("lvl",Level.ToString());
			if (VisualStyle!=-1)
				group.SetAttribute("sty",Parent.MainFrm.VisualStyleList.GetTrueIdx(VisualStyle).ToString());
			group.SetAttribute("exp",(iExpanded)? "1" : "0");
            string lbl = iLabel.stringValue();
            // A null label is shown as a localized constant in parentheses.
            if (IDL.IsNull(iLabel))
                lbl = "(" + Parent.MainFrm.RTCObj.GetConst("5C9238CA-6E6E-4844-843D-7C49454664A1", "vuoto", true) + ")";
            if (lbl.IndexOf("GRPLB:")!=-1) {
			    lbl=Min.stringValue()+" - "+ Max.stringValue();


                // The field's own Mask, when not empty, overrides the visual style mask and turns
                // off the arrot flag passed to GetClientMask.
                string cmask = Parent.VS.Mask(Parent.bFields(FieldIdx).VisualStyle);
			    bool arrot = true;
			    if (!Parent.bFields(FieldIdx).Mask.Equals("")) {
				    cmask=Parent.bFields(FieldIdx).Mask;
				    arrot=false;
			    }
				// With mask "=", the label stays the raw "Min - Max" text built above.
				if (!cmask.Equals("=")) {
					IDVariant cs1 = new IDVariant();
					if (!IDL.IsNull(Min)) {
						IDVariant fmask = new IDVariant();
						IDVariant align = new IDVariant();
						Parent.bFields(FieldIdx).GetClientMask(cs1, fmask, Min, cmask, Min.stringValue() , align, false, arrot);
					} else {
						cs1 = new IDVariant("(" + Parent.MainFrm.RTCObj.GetConst("5C9238CA-6E6E-4844-843D-7C49454664A1", "vuoto", true) + ")");
					}
					// An empty formatted bound is shown as "0".
					if (cs1.stringValue().Equals("")) cs1=new IDVariant("0");
					IDVariant cs2 = new IDVariant();
					if (!IDL.IsNull(Max)) {
						IDVariant fmask = new IDVariant();
						IDVariant align = new IDVariant();
						Parent.bFields(FieldIdx).GetClientMask(cs2, fmask, Max, cmask, Max.stringValue(), align, false, arrot);
					} else {
						cs2 = new IDVariant("(" + Parent.MainFrm.RTCObj.GetConst("5C9238CA-6E6E-4844-843D-7C49454664A1", "vuoto", true) + ")");
					}
					if (cs2.stringValue().Equals("")) cs2=new IDVariant("0");
					// Equal bounds collapse to one value: 5 and 5 give "5", while 3 and 7 give "3
					// - 7".
					if (cs1.equals(cs2)) {
						lbl=cs1.stringValue();
					} else {
						lbl=cs1.stringValue()+ " - " + cs2.stringValue();
					}
				}
			}
			group.SetAttribute("lbl",lbl);					
			for (int i=0; i<AggrList.Count;i++)
			{
				((PListGroupAggr)AggrList[i]).RD3RenderDifference(group);
			}
			for (int i=0; i<GroupList.Count;i++)
			{
				((PListGroup)GroupList[i]).RD3RenderDifference(group);
			}
		}
		
		/** Expansion property provider
		 *  @param  id      caller group id
		 *  @param  exp     join the group expanding
		 */
		public bool RD3Expand(string id,bool exp,int rw,bool userOperation, int totalRows)
		{
			// Depth-first search by identity; returns true once the group is found, even when its
			// state already matched exp.
			if (id.Equals(this.GetRD3Ident()))
			{
				if (iExpanded!=exp)
				{
					iExpanded=exp;					
					if (totalRows>0)
						Parent.UpdateDynRows(totalRows);
					// Devo puntare al primo record del gruppo
					int newActPos=(exp)? iStartingRecord : iEndingRecord;
					// When a row rw is given and it is not the panel's last row, the group
					// boundary is kept on screen row rw: expanding a group that starts at record
					// 10 with rw 3 sets AttR 3 and position 7.
					if (rw!=-1 && rw!=Parent.NumRows-1)
					{
						Parent.AttR=rw;
						newActPos=((exp)? iStartingRecord : iEndingRecord) -rw;
						// Evito di tornare al record 2 top
						if (newActPos<=0)
						{
							// With start 2 and rw 3, newActPos is -1, so AttR becomes 3-1-1 = 1
							// and the position is clamped to 1.
							Parent.AttR=rw+newActPos-1;
							newActPos=1;
						}
					}
					Parent.set_ActualPosition(newActPos);
					Parent.FireOnExpandingGroup(new IDVariant(iExpanded), new IDVariant(userOperation));
					// Only changes made by code queue an expgrp event carrying the new state.
					if (!userOperation)
					{
						RD3Event e = Parent.MainFrm.RD3AddEvent("expgrp",GetRD3Ident());
						e.SetAttribute("exp",(iExpanded)? "1" : "0");
					}
					Parent.RD3Change(31,false);
					Parent.RD3Change(23,false);
				}
				return true;
			} else
			{
				bool found=false;
				// Stops at the first child subtree that holds the target.
				for (int i=0; i<GroupList.Count;i++)
				{
					found|=((PListGroup)GroupList[i]).RD3Expand(id,exp,rw,userOperation,totalRows);
					if (found)
						break;
				}
				return found;
			}
		}

		/** Groups expansion control
		 *  @param  expansionType   EXPAND_ALL or EXPAND_SELECTED
		 *  @param  expand  expand or shrink group
		 *  @param  row     row used to select the groups
		 */
		public void RD3ExpandGroups(int expansionType, bool expand, int row)
		{
			// With EXPAND_SELECTED, a group whose range does not contain row is skipped together
			// with its whole subtree.
			if (expansionType == EXPAND_SELECTED) {
				if (!(this.iStartingRecord <= row && row <= this.iEndingRecord))
					return;
			}

		    // With EXPAND_SELECTED the expand argument is not used and the groups holding row are
		    // expanded.
		    bool exp = (expansionType == EXPAND_ALL)? expand : true;
		    if (Level!=-1)
    			RD3Expand(GetRD3Ident(), exp, -1, false, -1);
	    	for (int i=0; i<GroupList.Count;i++)
				((PListGroup)GroupList[i]).RD3ExpandGroups(expansionType, expand, row);
        }
 		
		/** generates interlaced groups
		 */
		public void GenerateGroups()
		{
			int gl=Level+1;
			// Every group on the path, the deepest included, counts the current record before
			// recursion stops.
			UpdateGroupAggregations();
			// A group at the last grouping level gets no children.
			if (gl>=Parent.GroupingList.Count)
				return;
			PField fld=(PField) Parent.GroupingList[gl];
			PField rfld=Parent.GetDecodingField(fld);
			// deco is set when the shown field is a decoding field other than the grouping field,
			// or when it has a lookup panel.
			bool deco=(rfld.Index!=fld.Index);
			if(rfld.IdxPanel>0)
			{
				Parent.bQueries(rfld.IdxPanel).UpdateLookup(Parent.AttR,Parent.MainFrm);
				deco=true;
			}
			// When that flag bit is set on the decoding field, each query from index 1 whose
			// FieldIndex is that field refreshes its lookup for the current row.
			if ((rfld.Flags & 8388608) != 0)
            {
                for (int i=1;i<Parent.UQueries();i++)
                    if (Parent.bQueries(i).FieldIndex == rfld.Index)
                            Parent.bQueries(i).UpdateLookup(Parent.AttR, Parent.MainFrm);
			}

			if (GroupList.Count==0)
			{
				IDVariant val=null;
				bool gicon=false;
				// The value is taken as the Text when the flag bit is set, as the first selected
				// value-list item's Name or else the Text for value-list fields, or as the raw
				// Value otherwise; the first two choices force deco on when the label is built.
				if ((rfld.Flags & 8388608) != 0)
				{
					val=new IDVariant(rfld.bValues(Parent.AttR).Text);
					gicon=true;
				}
				else if (rfld.ValueList.Count>0)
				{
					if (rfld.bValues(Parent.AttR).ValueListIndexes.Length>0)
					{
						val=new IDVariant(rfld.bValues(Parent.AttR).ValueListIndexes[0].Name);
						gicon=true;
					}
					else
						val=new IDVariant(rfld.bValues(Parent.AttR).Text);
				}
				else val=rfld.bValues(Parent.AttR).Value;
				PListGroup newg=new PListGroup(Parent);
				newg.Level=gl;
				newg.iStartingRecord=Parent.ActualPosition();
				newg.iEndingRecord=Parent.ActualPosition();
				newg.FieldIdx=rfld.Index;
				newg.VisualStyle = (rfld.GroupVS == -1)? rfld.VisualStyle : rfld.GroupVS;
				newg.Min=val;
				newg.Max=val;
				newg.Last=val;
				// c tells GetGroupLabel whether this is the last grouping level.
				bool c=(gl==Parent.GroupingList.Count-1);
				newg.iLabel = rfld.GetGroupLabel(val,((gicon)? true : deco),null,c);
				GroupList.Add(newg);
			}
			// For the very first record the value is computed again below and its label matches
			// the group just created, so that group simply ends at the same position.
			PListGroup lg=(PListGroup)GroupList[GroupList.Count-1];//assign the last group
			IDVariant newLabel=null;
			IDVariant val2 = null;
			bool gicon2=false;
			if ((rfld.Flags & 8388608) != 0)
            {
				val2=new IDVariant(rfld.bValues(Parent.AttR).Text);
				gicon2=true;
			}
			else if (rfld.ValueList.Count>0)
			{
				if (rfld.bValues(Parent.AttR).ValueListIndexes.Length>0)
				{
					val2=new IDVariant(rfld.bValues(Parent.AttR).ValueListIndexes[0].Name);
					gicon2=true;
				}
				else
					val2=new IDVariant(rfld.bValues(Parent.AttR).Text);
			}
			else val2=rfld.bValues(Parent.AttR).Value;
			bool c2=(gl==Parent.GroupingList.Count-1);
			newLabel = rfld.GetGroupLabel(val2,((gicon2)? true : deco),lg,c2);
			// A record extends the last group only if its label matches. Records with equal labels
			// that are not adjacent end up in separate groups.
			if (newLabel.Equals(lg.iLabel))
			{
				
				lg.iEndingRecord=Parent.ActualPosition();
				lg.Last=val2;
				if (val2.compareTo(lg.Min)<0)
					lg.Min=val2;
				if (val2.compareTo(lg.Max)>0)
					lg.Max=val2;
			}
			else
			{
				PListGroup newg=new PListGroup(Parent);
				newg.Level=gl;
				newg.iLabel=newLabel;
				newg.iStartingRecord=Parent.ActualPosition();
				newg.iEndingRecord=Parent.ActualPosition();
				newg.FieldIdx=rfld.Index;
				newg.VisualStyle = (rfld.GroupVS == -1)? rfld.VisualStyle : rfld.GroupVS;
				newg.Min=val2;
				newg.Max=val2;
				newg.Last=val2;
				GroupList.Add(newg);
				lg=newg;
			}
			// Recurses so the next grouping level handles the same record inside the chosen group.
			lg.GenerateGroups();
		}
		
		/** Aggregation Management
		 */
		public void UpdateGroupAggregations()
		{
			for (int i=0;i<AggrList.Count;i++)
			{
				try
				{
				PListGroupAggr aggrd=(PListGroupAggr) AggrList[i];
				PField fld=Parent.Fields[aggrd.FieldIdx];
				// Fields with AGGR_NONE are skipped, and their lookup is not refreshed.
				if (fld.GroupAggregation==PListGroupAggr.AGGR_NONE) continue;
				if(fld.IdxPanel>0)
				{
					Parent.bQueries(fld.IdxPanel).UpdateLookup(Parent.AttR,Parent.MainFrm);
				}

				IDVariant val=null;
				if ((fld.Flags & 8388608) != 0)
					val=new IDVariant(fld.bValues(Parent.AttR).Text);
				else if (fld.ValueList.Count>0)
				{
					if (fld.bValues(Parent.AttR).ValueListIndexes.Length>0)
						val=new IDVariant(fld.bValues(Parent.AttR).ValueListIndexes[0].Name);
					else
						val=new IDVariant(fld.bValues(Parent.AttR).Text);
				}
				else val=fld.bValues(Parent.AttR).Value;
				// Counts every record that reaches this point for the field; this count is the
				// divisor for the mean and deviation.
				aggrd.CountNN++;
				// A stored Min or Max with Type 0 is always replaced by the incoming value.
				if (val.compareTo(aggrd.Min)<0 || aggrd.Min.Type==0)
					aggrd.Min=val;
				if (val.compareTo(aggrd.Max)>0 || aggrd.Max.Type==0)
					aggrd.Max=val;
				aggrd.Sum=IDL.Add(aggrd.Sum,val);
				// The sum of squares is kept only for values of Type 1, 4 or 2.
				if (val.Type==1 || val.Type==4 || val.Type==2)
					aggrd.Sum2=IDL.Add(aggrd.Sum2,new IDVariant(val.dblValue()*val.dblValue()));
				}
				catch (Exception)
				{
				}
			}
		}

		/**.
		 * mantains groups expansion status using new variables addressing them extemporaly
		 */
		public void MantainStatus(PListGroup olg)
		{
			if (olg==null) return;
			bool mantain=true;
			PListGroup x=olg;//in order to give the proper level in case outermost group
			// For a non-root group, the old children are searched for one with the same label and
			// FieldIdx; a root group keeps matching against olg itself.
			if (Level!=-1) 
			{
				mantain=false;
				for (int i=0; i<olg.GroupList.Count;i++)
				{
					PListGroup og=(PListGroup)olg.GroupList[i];
					if (og.iLabel.equals(this.iLabel) && og.FieldIdx==this.FieldIdx)
					{
						// Outside mobile, an old expanded group whose end lies beyond
						// ActualPosition()+NumRows comes back collapsed, and its children are not
						// processed.
						if (og.iExpanded && iEndingRecord>Parent.ActualPosition()+Parent.NumRows && !Parent.MainFrm.IsMobile()) 
						{
							iExpanded=false;
							mantain=false;
							break;
						}
						iExpanded=og.iExpanded;
						x=og;
						mantain=true;
						break;
					}
				}
			}
			// Without a match, this subtree keeps the expansion state set by the constructor.
			if (!mantain) return;
			for (int i=0; i<GroupList.Count;i++)
				((PListGroup)GroupList[i]).MantainStatus(x);
		}

		public int getLabelNumber()
		{
			// Counts every non-root group in the subtree: a root with two children, each with
			// three children, gives 8.
			int n=(Level!=-1)?1:0;
			for (int i=0; i<GroupList.Count; i++)
				n+=((PListGroup)GroupList[i]).getLabelNumber();
			return n;
		}
	}
}
