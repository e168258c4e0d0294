/*
 * Drives one report of a book through page-by-page formatting, formatting as a sub-report inside a
 * box, CSV export and section selection, all around one data-source cursor held in DSE. The core
 * first asks GetNextMastro which page template the report needs next, then calls FormatPage on the
 * new page. Both open the data source on demand through OpenDSE, which also binds "::"-prefixed
 * span texts to column indexes. FormatPage attaches an AReportState to each page, and the
 * following call reads it back to resume at the saved record and to find sections left half
 * printed. Role flags mask out the SQL-write flag whenever the report is not enabled.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using com.obrivia.doc;
using com.obrivia.ids;


namespace com.obrivia.idre
{
    [Serializable()]
    public sealed class CReport
    {
        // message type used when a possible formatting loop is detected
        private const int DSE_LOOP_MSG_TYPE = 2;

        //Created by Core
        internal int                ReportID;
        /// <summary>
        /// Set when this report runs as a sub-report inside a box, null for a main report.
        /// FormatPage runs its stalled-cursor check only when it is null, and SelectSection
        /// searches the book's pages when null but the selected section's box otherwise.
        /// </summary>
        internal CRptBox            ParentBox;
        /// <summary>
        /// Order matters: GetNextMastro, FormatPage and FormatSubReport all walk sections by index,
        /// so an earlier section that asks for a page or a reprint takes precedence over later
        /// ones.
        /// </summary>
        internal ArrayList          SectionsList    = new ArrayList(); // array of CSection
        /// <summary>
        /// Reached through Parent.Parent for object names, GUIDs and code lookups, and through
        /// Parent.DTTObj for message levels and logging.
        /// </summary>
        internal CBook              Parent;			// parent book
        /// <summary>
        /// Bit set read through GetFlag and GetFlags; the SQL-write bit is masked whenever RoleFlag
        /// lacks the enabled bit.
        /// </summary>
        private int                 Flags;
        /// <summary>
        /// A single shared cursor: every method here moves its current position, so ExportData and
        /// a failed hash search in SelectSection save and restore it.
        /// </summary>
        internal CDSEBase           DSE;                  // DSE object for this report

        // assigned by RoleEngine
	    internal int 				RoleFlag;

		//Used while formatting
		public bool	ReInitGroups;				// Used to activate some stuff when first formatting a page
		internal ASectionState FormattingObj;	// used to store intermediate formatting information
        internal bool Freezed;				// to check if this object can be modified

        //Permanent state tracking
        internal ArrayList PermStatesList = new ArrayList();	// used to store permanent states


        //////////////////////////////////////////////////////////////////////////////////////
        // structors

        internal CReport()
        {
        	ReportID=0;
        	Parent=null;
			ParentBox=null;
			DSE=null;
        	Flags=0;
			// -1 has every bit set, so until SetRoleFlag runs, the enabled test in GetFlag,
			// GetFlags and SetFlag passes and the SQL-write bit is kept.
			RoleFlag=-1;
			ReInitGroups=true;
			FormattingObj=null;
			Freezed=false;
        }


        //////////////////////////////////////////////////////////////////////////////////////
        // queries

        public int GetID()
        {
        	return ReportID;
        }

        public CBook GetBook()
        {
        	return Parent;
        }

        /// <summary>
        /// Returns the section count as a long-typed variant; valid integer indexes for bSection
        /// run from 0 to this value minus one.
        /// </summary>
        public IDVariant USection()
        {
        	return new IDVariant((long)SectionsList.Count);
        }

        /// <summary>
        /// Integer variants index SectionsList directly, 0-based, and out-of-range indexes give
        /// null. String variants are codes resolved through the grandparent's code map to an object
        /// ID. Any other variant type gives null. E.g. with 3 sections, index 2 returns the last
        /// one and index 3 returns null.
        /// </summary>
        public CSection bSection(IDVariant IndexOrCode)
        {
        	if(IndexOrCode.Type==IDVariant.INTEGER)
        	{
        		if((IndexOrCode.intValue() >= 0) && (IndexOrCode.intValue() < SectionsList.Count))
	        		return (CSection)SectionsList[IndexOrCode.intValue()]; 
        		else
        			return null;
        	}

        	// The ID found in the code map is resolved with FindObjByID and the result is cast to
        	// CSection.
        	if((IndexOrCode.Type==IDVariant.STRING) && Parent.Parent.Code2IndexMap.ContainsKey(IndexOrCode.stringValue()))
        		return (CSection)Parent.Parent.FindObjByID((int)Parent.Parent.Code2IndexMap[IndexOrCode.stringValue()]);

        	return null;
        }


        //////////////////////////////////////////////////////////////////////////////////////
        // mutators - Formatting

        internal CMastro GetNextMastro(APage PrevPage)
        {
        // Core wants to know what Mastro to fill next

            int i;
            // Returns the page template this report needs next, or null when it needs none.
            // Sections left incomplete on PrevPage are asked first, so a half-printed section
            // continues before anything new starts. Otherwise sections are asked in list order,
            // and the first non-null answer ends the search.
            CSection Section;
            CMastro FirstNextMastro=null;

			//Open datasources
            if (Parent.DTTObj.MsgLevel >= 4 && DSE.IsOpen())
                Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID),510,"CReport.GetNextMastro","Report "+Parent.Parent.GetObjName(ReportID)+": Data source is already open. Using cached data");
			// OpenDSE runs only if the source is not already open, and it also binds span field
			// indexes. A failed open without HideIfEmpty falls through, so headers and footers can
			// still be requested with a closed source.
			if(!DSE.IsOpen() && !OpenDSE())
			{
				//If we couldn't open the the DSE and we have the HideIfEmpty, never mind the sections - skip the report
				if(GetFlag(IDREGlb.FL_REPORT_HIDEIFEMPTY))
				{
                    if (Parent.DTTObj.MsgLevel >= 4)
                        Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID),511,"CReport.GetNextMastro","Report "+Parent.Parent.GetObjName(ReportID)+": Can't open data source and HideIfEmpty flag set -> Skipping report");
					// A null result means no page is requested, so the report is skipped.
					return null;
				}
			}
			else if(DSE.IsOpen() && DSE.RecordCount()==0 && GetFlag(IDREGlb.FL_REPORT_HIDEIFEMPTY))
			{
				//If we have at least the header and the report has zero records and always hide it if it's empty
                if (Parent.DTTObj.MsgLevel >= 4)
                    Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 511, "CReport.GetNextMastro", "Report " + Parent.Parent.GetObjName(ReportID) + ": Report's query has no data and HideIfEmpty flag set -> Skipping report");
				return null;
			}

			//Gets the previous state
			AReportState PrevState=null;
			// A first page has no PrevPage, so PrevState stays null. That null later lets header
			// and footer sections bypass WantToPrint.
			if (PrevPage!=null)
                PrevState=PrevPage.GetState(this);

        	if (PrevState!=null)
        	{
                if (Parent.DTTObj.MsgLevel >= 4)
                    Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 512, "CReport.GetNextMastro", "Report " + Parent.Parent.GetObjName(ReportID) + ": Check if sections printed partially in previous page needs a particular page to be completed");
        		// Incomplete sections are checked in list order with no DSE state. The first one
        		// that returns a page decides the result, and sections returning null let the loop
        		// carry on.
        		for(i=0;i<SectionsList.Count;i++)
				{
					Section=(CSection)SectionsList[i];
					if(!Section.IsCompleted(PrevState,null))
					{
                        if (Parent.DTTObj.MsgLevel >= 4)
                            Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 513, "CReport.GetNextMastro", "Section " + Parent.Parent.GetObjName(Section.SectionID) + ": Section was not fully printed in previous page. Asking which page it needs to continue");
						FirstNextMastro=Section.GetNextMastro(PrevState,PrevPage,null);
						if(FirstNextMastro!=null)
							return FirstNextMastro;
					}
				}
                if (Parent.DTTObj.MsgLevel >= 4)
                    Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 514, "CReport.GetNextMastro", "Report " + Parent.Parent.GetObjName(ReportID) + ": No page is needed by partially printed sections. Check if sections wants to print something");
        	}
            else
                if (Parent.DTTObj.MsgLevel >= 4)
                    Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 515, "CReport.GetNextMastro", "Report " + Parent.Parent.GetObjName(ReportID) + ": Check if any section wants to print something");

			// DSE might be going to EOF if nothing found

			ADSEState             DSEState = null;
			// The state returned here is passed to each section's WantToPrint and GetNextMastro
			// below. It stays null when the source is closed.
			if(DSE.IsOpen())
				DSEState = DSE.Next(PrevState==null ? null : PrevState.DSEState,true);

			for(i=0; i<SectionsList.Count && FirstNextMastro == null; i++)
			{
				Section = (CSection)SectionsList[i];
				// With a closed or empty source, and only on the first page, report and page
				// headers and footers skip WantToPrint and go straight to GetNextMastro, so an
				// empty report can still show them. Every other section must pass WantToPrint
				// first.
				if ((DSE.IsOpen()==false || DSE.RecordCount()==0) && 
					(PrevState == null && ( Section.SectType==IDREGlb.SECT_REPORTHEADER ||
											Section.SectType==IDREGlb.SECT_REPORTFOOTER ||
											Section.SectType==IDREGlb.SECT_PAGEHEADER ||
											Section.SectType==IDREGlb.SECT_PAGEFOOTER)))
				//We need open sections when the data source is empty or closed
					;//Bypass the WantToPrint function
				else if(!Section.WantToPrint(PrevState,DSEState))
					continue;

				FirstNextMastro = Section.GetNextMastro(PrevState,PrevPage,DSEState);
				if(FirstNextMastro != null)
				{
                    if (Parent.DTTObj.MsgLevel >= 4)
                        Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 516, "CReport.GetNextMastro", "Section " + Parent.Parent.GetObjName(Section.SectionID) + ": Section requested a page of type '" + Parent.Parent.GetObjName(FirstNextMastro.MastroID) + "'");
					break;
				}
			}
			DSEState = null;

			return FirstNextMastro;
		}

       	/// <summary>
       	/// Fills NextPage with this report's sections, one pass per record, until a non-footer
       	/// section fails to fit or the data source reaches EOF. The new AReportState is added to
       	/// NextPage before any section formats. Its DSEState is the same object as Position, so
       	/// each DSE.Next(Position) below updates the state that the next page resumes from.
       	/// </summary>
       	internal void FormatPage(APage PrevPage, APage NextPage)
		{
        // Core tells this object that the Section is requested to format itself



            int i;
            CSection Section;
			AReportState PrevReportState=null;
			AReportState NewReportState=new AReportState();
			MyBoolean ReprintRequest, SectionsReprinted, CriticalsFound;
			bool	ContinueFormatting;
			int 	Retry;
			bool	FormattedOK;
			bool	FirstRun;

			if(PrevPage!=null)
                PrevReportState=PrevPage.GetState(this);

      		NewReportState.Parent=NextPage;
			NewReportState.ParentReport=this;
			NextPage.ReportStates.Add(NewReportState);
			// PrintedSomething carries over from the previous page, so it covers the whole report
			// so far and not just this page.
			if (PrevReportState!=null)
 					NewReportState.PrintedSomething=PrevReportState.PrintedSomething;
				
				
			ADSEState Position=new ADSEState();
			NewReportState.DSEState=Position;

			if(PrevReportState!=null)
			{
				// Resumes where the previous page stopped: the saved DSE state is copied and the
				// cursor moved to its recorded position. A first page starts at record 1 instead.
				Position.CopyFrom(PrevReportState.DSEState);
				if(DSE.IsOpen())
					DSE.SetCurrentPosition(PrevReportState.DSEState.ActualPosition);

			}
			else
			{
				if(DSE.IsOpen())
					DSE.SetCurrentPosition(1);
			}

			// FormatOK means that we can close the page as prepared.
			// ContinueDisplaying is described as a bit obscure...If nobody
			// has anything to print on this page (all formatpage sections give us a zero return), it
			// is time to stop requesting new pages from the sections
                          
			ContinueFormatting=true;
			// FirstRun is true only during the first pass over the sections on this page, and it
			// is cleared after that pass even if a reprint request ended it.
			FirstRun=true;
			
			// The flag is shared by all sections and all passes on this page, and only a reprint
			// request clears it.
			CriticalsFound=new MyBoolean(false); //they should not be now but at least now there is a chance to correct it with true
            if (Parent.DTTObj.MsgLevel >= 4)
                Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 517, "CReport.FormatPage", "Report " + Parent.Parent.GetObjName(ReportID) + ": Start formatting sections on the current page");
			// Each pass formats every section once against the current record and then advances
			// the cursor. E.g. if records 1 to 3 all fit and each Next advances one record, passes
			// run at records 1, 2 and 3, and the third Next reaches EOF, which clears PrintPHPF.
			while(ContinueFormatting)
			{
				for(i=0;i<SectionsList.Count;i++)
				{
					Section=(CSection)SectionsList[i];
                    if (Parent.DTTObj.MsgLevel >= 4)
                        Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 518, "CReport.FormatPage", "-------------------- Section " + Parent.Parent.GetObjName(Section.SectionID) + " (RecNum = " + DSE.GetCurrentPosition() + " out of " + DSE.RecordCount() + ") --------------------");
					
					//Do not print this section if it to be printed manualy
					if(!Section.GetFlag(IDREGlb.FL_SECT_VISIBLE))
					{
                        if (Parent.DTTObj.MsgLevel >= 4)
                            Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(Section.SectionID), 518, "CReport.FormatPage", "Section " + Parent.Parent.GetObjName(Section.SectionID) + ": Section is invisible. Skipping...");
						continue;
					}

					// Do not format this section if it is under a group that had ShowChildren set to false

					if(Section.SectType != IDREGlb.SECT_REPORTFOOTER &&
						Section.SectType != IDREGlb.SECT_PAGEFOOTER &&
						Position.HideGroupLevel != -1)
					{
						// HideGroupLevel marks a group whose ShowChildren is off. Deeper sections,
						// every group header and the footer of that same group are skipped. E.g.
						// with HideGroupLevel 1, a level-2 detail, any group header and a level-1
						// group footer are skipped, but a level-0 group footer still prints.
						// Report and page footers are exempt from this test.
						if( Section.GroupLevel>Position.HideGroupLevel ||
							Section.SectType==IDREGlb.SECT_GROUPHEADER ||
							(Section.GroupLevel==Position.HideGroupLevel && Section.SectType == IDREGlb.SECT_GROUPFOOTER))
						{
                            if (Parent.DTTObj.MsgLevel >= 4)
                                Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(Section.SectionID), 519, "CReport.FormatPage", "Section " + Parent.Parent.GetObjName(Section.SectionID) + ": One previous section has ShowChildren flag set to False and I'm included into that section -> Skipping section");
							continue;
						}
					}

					ReprintRequest=new MyBoolean(false);
					SectionsReprinted=new MyBoolean(true);
					
					FormattedOK=true;
					Retry=0;
					// Reformats one section for as long as it reports SectionsReprinted and still
					// fits. SectionsReprinted starts true only so the loop is entered, and it is
					// cleared before each call.
					while(SectionsReprinted.@get() && FormattedOK!=false)
					{
						SectionsReprinted.@set(false);

						//do for main objects
						FormattedOK=Section.FormatPage(PrevPage,NextPage,FirstRun,ReprintRequest,
													CriticalsFound,SectionsReprinted,null);
						if(FormattedOK)
							if(SectionsReprinted.@get() || Retry>0)
							{
                                if (Parent.DTTObj.MsgLevel >= 4)
                                    Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(Section.SectionID), 520, "CReport.FormatPage", "Section " + Parent.Parent.GetObjName(Section.SectionID) + ": Reprint requested -> Reformatting section");
								//if This section was reformatted before the id of the new section will not be unique
								if(Retry>0)
								{
									// After the first reprint, each later successful format
									// renames the last ASection on the page with a -Retry suffix,
									// keeping RD3IdentName unique. E.g. a name X becomes X-1 on
									// the second success and X-2 on the third.
									ASection NewSection=(ASection)NextPage.Sections[NextPage.Sections.Count-1];
									NewSection.RD3IdentName=NewSection.RD3IdentName+"-"+Retry;
								}
								Retry++;
							}
					}
					
					// Footers never stop the page: a report or page footer that fails leaves
					// ContinueFormatting unchanged. Any other failure ends formatting after this
					// pass, although later sections in the same pass are still formatted.
					if(Section.SectType != IDREGlb.SECT_REPORTFOOTER &&
						Section.SectType != IDREGlb.SECT_PAGEFOOTER)
						ContinueFormatting = ContinueFormatting && FormattedOK;
					// A reprint request ends this pass at the current section, forces
					// ContinueFormatting back on even after a failure, and clears CriticalsFound.
					// The cursor is still advanced below before the next pass.
					if(ReprintRequest.@get())
					{
						ContinueFormatting = true;
						CriticalsFound.@set(false);
						break;
					}
				}

				FirstRun=false;

				// With a closed source there is no record to move to, so a closed report gets
				// exactly one pass.
				ContinueFormatting &= DSE.IsOpen();
				if(ContinueFormatting)
				{
					DSE.Next(Position);
					// ActualPosition is the value the next page passes to SetCurrentPosition when
					// it resumes, because Position is this page's saved DSEState.
					Position.ActualPosition=DSE.GetCurrentPosition();
	
					if (DSE.IsEof())
					{
                        if (Parent.DTTObj.MsgLevel >= 4)
                            Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 521, "CReport.FormatPage", "Report " + Parent.Parent.GetObjName(ReportID) + ": Data source has no more records. Continue with other reports");
						NewReportState.PrintPHPF=false; //if we are at end we do not need to print the Page Header(Footer)
						ContinueFormatting=false;
					}
				}
			}

			// Runs only when DTTObj.Level is above zero. For a main report not yet at EOF, if the
			// cursor equals the position saved by the previous page, no record was consumed on
			// this page and a possible-loop message is logged.
			if(Parent.DTTObj.Level>0)
			if(		ParentBox==null &&
					PrevPage!=null && NextPage!=null && DSE.IsOpen() && DSE.IsEof()==false)
			{
				//Here we have a problem: Main report and page position did not change
				//from the previous. Something wrong happened.
				int pos=DSE.GetCurrentPosition();
				AReportState prevState=PrevPage.GetState(this);
				if(prevState!=null&&pos==prevState.DSEState.ActualPosition)
				{
                    Parent.DTTObj.AddMsg(DSE_LOOP_MSG_TYPE, Parent.Parent.GetRTCGuid(0), 464, "CReport.FormatPage", "Report " + Parent.Parent.GetObjName(ReportID) + ": Report DataSource position did't change from previous page -> Maybe one of my sections can't print and a potential LOOP will be hit");
				}
				
			}

		}
	
		/// <summary>
		/// Opens the data source and, only on success, resolves each span whose text starts with
		/// "::" to a column index. E.g. a span text "::NAME" gets FldIdx from GetFldIdx("NAME"). A
		/// bare "::" is left unbound because the text length must exceed 2. Returns false without
		/// touching spans when Open fails.
		/// </summary>
		internal bool OpenDSE()
		{
			if(!DSE.Open())
				return false;

            for (int i = 0; i < SectionsList.Count; i++)
            {
                CSection Section = ((CSection)SectionsList[i]);
                for (int j = 0; j < Section.BoxList.Count; j++)
                {
                    CRptBox RptBox = (CRptBox)Section.BoxList[j];
                    for (int k = 0; k < RptBox.SpanList.Count; k++)
                    {
                        CRptSpan RptSpan = (CRptSpan)RptBox.SpanList[k];

                        if (RptSpan.Text.Length > 2 && String.CompareOrdinal(RptSpan.Text.Substring(0, 2), "::") == 0)
                            RptSpan.FldIdx = DSE.GetFldIdx(RptSpan.Text.Substring(2));
                    }
                }
            }
			return true;
		}

   		internal PSectionState GetPermanentState(ASectionState DynSecState)
   		{
   		// given a dynamic state object, find or create a permanent 
   		// state object for it

            return GetPermanentState(DynSecState, true);
   		}

    	/// <summary>
    	/// Uses the dynamic state's section and the cursor's current record as the lookup key, so
    	/// the result depends on where the cursor stands when this is called.
    	/// </summary>
    	internal PSectionState GetPermanentState(ASectionState DynSecState, bool flLookForTrueGH)
    	{
            return GetPermanentState(DynSecState.ParentSection.SectionID, DSE.GetCurrentPosition(), flLookForTrueGH);
    	}

        internal PSectionState GetPermanentState(int SectID, int DSEPosition)
        {
            return GetPermanentState(SectID, DSEPosition, true);
        }

        /// <summary>
        /// Searches PermStatesList linearly for the first entry matching both section ID and record
        /// position, and returns null when none matches. With flLookForTrueGH set, a match that
        /// points to a different group-header position is looked up again at that position. E.g. a
        /// state at record 7 with GH_DSECurrentPosition 4 yields the same section's state at record
        /// 4, or null if none exists.
        /// </summary>
        internal PSectionState GetPermanentState(int SectID, int DSEPosition, bool flLookForTrueGH)
        {
            PSectionState ret = null;
            foreach (PSectionState i in PermStatesList)
            {
                if (i.DSECurrentPosition == DSEPosition && i.SectionID == SectID)
                {
                    ret = i;
                    break;
                }
            }
            if (flLookForTrueGH && ret != null && ret.GH_DSECurrentPosition != -1 && ret.GH_DSECurrentPosition != DSEPosition)
            {
                // The repeated lookup also follows links, so a chain is walked until it reaches a
                // state whose link is -1 or its own position.
                ret = GetPermanentState(SectID, ret.GH_DSECurrentPosition);
            }
            return ret;
        }

        internal void FormatSubReport(ARptBox Container)
        {
        // Core tells us to format ourselves in the scope of a paragraph

            int i;
            // Formats every record of this report into Container, the box instance holding it as a
            // sub-report. There is no page break here, so it runs until EOF or until a non-footer
            // section fails to fit.
            CSection Section;
			MyBoolean ReprintRequest, SectionsReprinted, CriticalsFound;
			bool	ContinueFormatting;
			int 	Retry;
			bool	FormattedOK;

			// The source is closed and UpdateIMDB(true) is called before reopening, so OpenDSE
			// opens afresh and rebinds span fields each time a container is formatted.
			if (DSE.IsOpen())
				DSE.Close();
			DSE.UpdateIMDB(true);
			if(!OpenDSE())
			{
				//If we couldn't open the the DSE and we have the HideIfEmpty, never mind the sections - skip the report
				if(GetFlag(IDREGlb.FL_REPORT_HIDEIFEMPTY))
				{
                    if (Parent.DTTObj.MsgLevel >= 4)
                        Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 651, "CReport.FormatSubReport", "Report " + Parent.Parent.GetObjName(ReportID) + ": Can't open data source and HideIfEmpty flag set -> Skipping report");
					return;
				}
			}
			else if(DSE.IsOpen() && DSE.RecordCount()==0 && GetFlag(IDREGlb.FL_REPORT_HIDEIFEMPTY))
			{
				//If we have at least the header and the report has zero records and always hide it if it's empty
                if (Parent.DTTObj.MsgLevel >= 4)
                    Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 651, "CReport.FormatSubReport", "Report " + Parent.Parent.GetObjName(ReportID) + ": Report's query has no data and HideIfEmpty flag set -> Skipping report");
				return;
			}
			

			// Always starts at record 1, because no state is carried from one container to the
			// next.
			if(DSE.IsOpen())
				DSE.SetCurrentPosition(1);
			
			

			// FormatOK means that we can close the page as prepared.
			// ContinueDisplaying is a bit obscure...If nobody
			// has anything to print on this page (all formatpage sections give us a zero return), it
			// is time to stop requesting new pages from the sections
                          
			ContinueFormatting=true;
			bool FirstRun=true;

			// Unlike in FormatPage, Position is local and not attached to any state. DSE.Next
			// updates it between passes, and its HideGroupLevel drives the skip test below.
			ADSEState Position=new ADSEState();
			while(ContinueFormatting)
			{
				for(i=0;i<SectionsList.Count;i++)
				{
					Section=(CSection)SectionsList[i];
                    if (Parent.DTTObj.MsgLevel >= 4)
                        Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(ReportID), 652, "CReport.FormatSubReport", "-------------------- Sub-Section " + Parent.Parent.GetObjName(Section.SectionID) + " (RecNum = " + DSE.GetCurrentPosition() + " out of " + DSE.RecordCount() + ") --------------------");

					//Do not print this section if it to be printed manualy
					if(!Section.GetFlag(IDREGlb.FL_SECT_VISIBLE))
					{
                        if (Parent.DTTObj.MsgLevel >= 4)
                            Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(Section.SectionID), 522, "CReport.FormatSubReport", "Sub-Section " + Parent.Parent.GetObjName(Section.SectionID) + ": Section is invisible. Skipping...");
						continue;
					}

					// Do not format this section if it is under a group that had ShowChildren set to false

					if(Section.SectType != IDREGlb.SECT_REPORTFOOTER &&
						Section.SectType != IDREGlb.SECT_PAGEFOOTER &&
						Position.HideGroupLevel != -1)
					{
						// Unlike in FormatPage, the footer of the hidden group itself is not
						// skipped here; only deeper sections and group headers are.
						if( Section.GroupLevel>Position.HideGroupLevel ||
							Section.SectType==IDREGlb.SECT_GROUPHEADER)
						{
                            if (Parent.DTTObj.MsgLevel >= 4)
                                Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(Section.SectionID), 523, "CReport.FormatSubReport", "Sub-Section " + Parent.Parent.GetObjName(Section.SectionID) + ": One previous sub-section has ShowChildren flag set to False and I'm included into that sub-section -> Skipping sub-section");
							continue;
						}
					}

					ReprintRequest=new MyBoolean(false);
					// CriticalsFound is fresh for each section here, whereas FormatPage shares one
					// flag across the page.
					CriticalsFound=new MyBoolean(false);
					SectionsReprinted=new MyBoolean(true);

					FormattedOK=true;
					Retry=0;
					while(SectionsReprinted.@get() && FormattedOK!=false)
					{
                        SectionsReprinted.@set(false);

						//do for main objects
						FormattedOK=Section.FormatPage(null,null,FirstRun,ReprintRequest,
													CriticalsFound,SectionsReprinted,Container);
						if(FormattedOK)
							if(SectionsReprinted.@get() || Retry>0)
							{
                                if (Parent.DTTObj.MsgLevel >= 4)
                                    Parent.AddVerboseMsg(Parent.Parent.GetRTCGuid(Section.SectionID), 524, "CReport.FormatSubReport", "Sub-Section " + Parent.Parent.GetObjName(Section.SectionID) + ": Reprint requested -> Reformatting sub-section");
								//if This section was reformatted before the id of the new section will not be unique
								if(Retry>0)
								{
									ASection NewSection=(ASection)Container.SubSections[Container.SubSections.Count-1];
									NewSection.RD3IdentName=NewSection.RD3IdentName+"-"+Retry;
								}
								Retry++;
							}

					}

					if(Section.SectType != IDREGlb.SECT_REPORTFOOTER &&
						Section.SectType != IDREGlb.SECT_PAGEFOOTER)
						ContinueFormatting = ContinueFormatting && FormattedOK;
				}

				FirstRun=false;


				// As in FormatPage, a closed source gets a single pass, and reaching EOF after
				// advancing ends the loop.
				ContinueFormatting &= DSE.IsOpen();
				if(ContinueFormatting)
				{
					DSE.Next(Position);
					Position.ActualPosition=DSE.GetCurrentPosition();
	
					if (DSE.IsEof())
						ContinueFormatting = false;
				}
			}
		}

		//flags handling

        public void InitFlags(int vFlags)
        {
            // Stores the value as given, with no role masking; GetFlag and GetFlags apply the mask
            // when reading.
            Flags = vFlags;
        }

		public int GetFlags()
		{
            // The stored flags stay untouched; only the returned copy loses the SQL-write bit
            // while RoleFlag lacks the enabled bit.
            if ( (RoleFlag & IDREGlb.OBJ_ENABLED) == 0)
            {
                return (Flags & ~(FlagsConst.JDRF_EnableSQLWrite));
            }
			return Flags;
		}

        public bool GetFlag(int FlagIdx)
        {
        // For Role engine, this code implies that this object has the 
        // requested Flag and the Zoom factor for it

        	if (FlagIdx==FlagsConst.JDRF_EnableSQLWrite
        	   && (RoleFlag & IDREGlb.OBJ_ENABLED)==0)
        			return false;
            // FlagIdx is a bit mask, so a mask with several bits returns true when any of them is
            // set. E.g. Flags 0b0101 with mask 0b0110 gives true.
            return ((Flags & FlagIdx)!=0);
        }


        public void SetFlag(int FlagIdx,bool newVal)
        {
            if(newVal)
                     Flags=Flags | FlagIdx;
            else
                     Flags=Flags & (~FlagIdx);

            // The role check runs after every update, so the SQL-write bit cannot stay set on a
            // report whose RoleFlag lacks the enabled bit.
            if ( (RoleFlag & IDREGlb.OBJ_ENABLED) == 0)
            {
                Flags=Flags & (~FlagsConst.JDRF_EnableSQLWrite);
            }
        }

		public void SetRoleFlag(int newVal)
		{
			// Flags is not rewritten here; GetFlag and GetFlags apply the new role value when
			// reading. The same value is pushed down to each section of the report.
			RoleFlag=newVal;

			for(int i=0;i<SectionsList.Count;i++)
				((CSection)SectionsList[i]).SetRoleFlag(newVal);
		}

		/// <summary>
		/// The shorter overloads default flOpen to true and encoding to null, which selects the
		/// configured encoding.
		/// </summary>
		public string ExportData(WebEntryPoint w)
		{
			return ExportData(w,true);
		}

		public string ExportData(WebEntryPoint w,bool flOpen)
		{
			return ExportData(w,flOpen,null);
		}

		/// <summary>
		/// Writes the whole data source to a CSV file in the web temp folder: one header line of
		/// column names, then one line per record. Returns the full path, or an empty string if
		/// anything throws. Columns of unspecified type are left out of both. The separator is a
		/// comma when the decimal mark is a dot and a semicolon otherwise, so decimal commas don't
		/// split fields.
		/// </summary>
		public string ExportData(WebEntryPoint w,bool flOpen,string encoding)
		{
			StringTokenizer st=new StringTokenizer();
			st.UseDecimalDot=w.ParamsObj().UseDecimalDot;
			IDVariant Separator=new IDVariant(st.UseDecimalDot ? "," : ";");

			try
			{
                // A new document ID makes the file name unique for each export.
                string filename = GUID.DocID2GUID((MDOInit.GetNewDocID()).stringValue()) + ".csv";
				string fullfile =  w.TempPath() + Path.DirectorySeparatorChar + filename;

                Encoding enc;
                // A null or empty encoding name falls back to the application setting, which is
                // UTF-8 or code page 1252.
                if (encoding == null || encoding == "")
                {
                    enc = w.ParamsObj().ExportUTF8 ? Encoding.UTF8 : Encoding.GetEncoding(1252);
                }
                else
                {
                    enc = Encoding.GetEncoding(encoding);
                }

                StreamWriter sw = new StreamWriter(new FileStream(fullfile, FileMode.Create), enc);

				//Save open/close/eof state of the DSE
				bool wasOpen = DSE.IsOpen();
				if(!wasOpen)
					DSE.Open();
				int pos=DSE.GetCurrentPosition();

				st.setString(new IDVariant(),Separator);
				for(int i=0;i<DSE.GetNumColumns();i++)
				{
					IDVariant  fieldId=new IDVariant();
					IDVariant  refer=new IDVariant();
					IDVariant  user_data=new IDVariant();

					// GetFldParam takes 1-based column numbers while GetFieldName takes the
					// 0-based index, hence the i+1.
					DSE.GetFldParam(i+1,fieldId,refer,user_data);
					if(fieldId.intValue()==IDREGlb.DT_UNSPEC)
						continue;

					st.addToken(new IDVariant(DSE.GetFieldName(i)));
				}


				sw.WriteLine(st.getString());
				DSE.MoveFirst();

				// Every row from the first record to EOF is exported, wherever the cursor stood
				// before.
				while(!DSE.IsEof())
				{
					st.setString(new IDVariant(),Separator);
					for(int i=0;i<DSE.GetNumColumns();i++)
					{
						IDVariant  fieldId=new IDVariant();
						IDVariant  refer=new IDVariant();
						IDVariant  user_data=new IDVariant();

						DSE.GetFldParam(i+1,fieldId,refer,user_data);
						if(fieldId.intValue()==IDREGlb.DT_UNSPEC)
							continue;

                        IDVariant Value = new IDVariant();
                        DSE.GetFieldValue(Value, i + 1);

                        // Numeric-class values that arrive as strings get a trailing tab when they
                        // are longer than 8 characters and exceed 100000000, or when they start
                        // with a zero not followed by a decimal separator. The tab stops them from
                        // reading as plain numbers. E.g. "00123" and "123456789" get the tab, but
                        // "0.5" does not.
                        if (IDL.IsNumber(Value) && Glb.ClassDT(fieldId.intValue()) == IDREGlb.DTC_NUMBER
                            && Value.Type == IDVariant.STRING)
                        {
                            string sNum = Value.stringValue();
                            bool cond = false;
                            if (sNum.Length > 8 && Value.longValue() > 100000000)
                            {
                                cond = true;
                            }
                            else
                                if (sNum.Length > 1 && sNum[0] == '0' && sNum[1] != '.' && sNum[1] != ',' && IDL.IsNumber(new IDVariant(sNum.Substring(1))))
                                {
                                    cond = true;
                                }
                            if (cond)
                            {
                                Value = new IDVariant(sNum + "\t");
                            }
                        }

						// A value starting with = is wrapped between =" and a closing quote, so it
						// is written as a quoted string rather than a bare formula.
						if(Value.stringValue().StartsWith("="))
							Value=new IDVariant("=\"" + Value + "\"");

						st.addToken(new IDVariant(Value));
					}

					sw.WriteLine(st.getString());

					DSE.MoveNext();
				}


				// Closing the writer flushes the file. The DSE is then put back: closed if it was
				// closed, or else rewound and stepped to the saved position. E.g. a saved position
				// of 5 means MoveFirst followed by four MoveNext calls.
				sw.Close();

				//restore open/close/eof state of the DSE
				if(!wasOpen)
					DSE.Close();
				else
				{
					//return to current position trying not to read all the datasource
					DSE.MoveFirst();
					for(int i=1;i < pos;++i)
						DSE.MoveNext();
				}

				// With flOpen, the file is registered as a temp file and the response is
				// redirected to it under temp/ in a new window. Otherwise only the path is
				// returned.
				if(flOpen)
				{
					w.TempFiles.Add(fullfile);
					w.set_RedirectTo(new IDVariant("temp/"+filename));
					w.set_RedirectNewWindow(true);

				}

				return fullfile;
      
			}
			catch(Exception Exc)
			{
				// Failures are logged rather than rethrown, and the method then returns an empty
				// string.
				this.GetBook().DTTObj.AddException(this.GetBook().Parent.GetRTCGuid(ReportID),"CReport.ExportData","Report " + GetBook().Parent.GetObjName(ReportID) + ": Can't export data", Exc);
			}

			return "";
		}

        /// <summary>
        /// Makes one printed instance of the section with ID SectionIdx the book's formatting
        /// object, chosen by record number or by HASH column value. Returns true on success and
        /// also when the selection is cleared. A main report searches the book's pages. A
        /// sub-report searches the box inside the currently selected section, so that section must
        /// be selected first.
        /// </summary>
        internal bool SelectSection(int SectionIdx, IDVariant RecNumOrHash)
        {
            // An empty variant, an empty string or record 0 clears the selection and still returns
            // true.
            CBook Book=this.GetBook();

            //Clear the selected section
            if (RecNumOrHash.Type == IDVariant.EMPTY ||
                (RecNumOrHash.Type == IDVariant.STRING && RecNumOrHash.stringValue().Length == 0) ||
                (RecNumOrHash.Type == IDVariant.INTEGER && RecNumOrHash.intValue() == 0))
            {
                if(Book.DTTObj.Level>0)
	                Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING,Book.Parent.GetRTCGuid(ReportID),800,"CReport.SelectSection","Report " + Book.Parent.GetObjName(ReportID) + ": Removing section selection");

                Book.FormattingType = CIDREObj.C_FT_NONE;
                Book.FormattingObj = null;
			    return true;
            }

            int HashIdx = -1;
            if (RecNumOrHash.Type == IDVariant.INTEGER)
            {
                int RecNum = RecNumOrHash.intValue();
                // The range check accepts RecordCount itself, so with 10 records the values 1 to
                // 10 are searched. An out-of-range number clears the selection instead of failing.
                if (RecNum < 0 || RecNum > DSE.RecordCount())/// RecOrHashNum can specify the AfterSectionRecord which must always be at least 0
                {
                    if(Book.DTTObj.Level>0)
                        Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING,Book.Parent.GetRTCGuid(ReportID),801,
                           "CReport.SelectSection",
                           "Report " + Book.Parent.GetObjName(ReportID) +
	                       ": Removing section selection (record number " + RecNum +" out of range 0-" + DSE.RecordCount() +")");

                    Book.FormattingType = CIDREObj.C_FT_NONE;
                    Book.FormattingObj = null;
                    return true;
                }
            }
            else if (RecNumOrHash.Type == IDVariant.STRING)
            {
                // String keys need a column named exactly HASH, matched case-sensitively. Its
                // 0-based index is later passed to GetFieldValue with +1.
                for (int j = 0; j < DSE.GetNumColumns() && HashIdx == -1; ++j)
                {
                    String ColName = DSE.GetFieldName(j);
                    if (ColName.Equals("HASH"))
                        HashIdx = j;
                }
                if (HashIdx == -1)
                {
                    if (Book.DTTObj.Level > 0)
                        Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 802, "CReport.SelectSection",
							"Report " + Book.Parent.GetObjName(ReportID) + ": Column HASH not found in the data source");
                    return false;
                }
            }

            // A sub-report's instances live inside its parent section's box, so the book must
            // already have an ASection selected.
            if (ParentBox != null)
            {
                if (Book.FormattingObj == null || !(Book.FormattingObj is ASection))
                {
                    if (Book.DTTObj.Level > 0)
                        Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 803, "CReport.SelectSection",
							"Report " + Book.Parent.GetObjName(ReportID) + ": You need to select the section that contains the sub-report before you can select a sub-report section");

                    return false;
                }
            }

            CSection ChildSection = null;
            for (int i = 0; i < SectionsList.Count && ChildSection == null; ++i)
            {
                CSection Section = (CSection)SectionsList[i];
                if (Section.SectionID == SectionIdx)
                    ChildSection = Section;
            }
            if (ChildSection == null)
            {
                if (Book.DTTObj.Level > 0)
                    Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 804, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": Can't find section inside the report");
                return false;
            }
            // Saved so that a failed hash search, which moves the cursor while comparing values,
            // can put it back.
            int OldPosition = DSE.GetCurrentPosition();

            if (ParentBox != null)
            {
                ARptBox ActualBox = null;
                ASection ActualSection = (ASection)Book.FormattingObj;
                // Finds the box instance in the selected section that was built from this report's
                // ParentBox.
                for (int i = 0; i < ActualSection.BoxList.Count && ActualBox == null; ++i)
                {
                    ARptBox Box = (ARptBox)ActualSection.BoxList[i];
                    if (Box.ParentRptBox == this.ParentBox)
                        ActualBox = Box;
                }
                if (ActualBox == null)
                {
                    if (Book.DTTObj.Level > 0)
                        Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 805, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": Can't find an instance of my box inside the activated section");

                    return false;
                }
                for (int i = 0; i < ActualBox.SubSections.Count; ++i)
                {
                    ASection SubSection = (ASection)ActualBox.SubSections[i];
                    if (SubSection.ParentSection.SectionID == SectionIdx)
                    {
                        // Integer keys are compared with each instance's DSEPosition. String keys
                        // move the cursor to each instance's record and compare its HASH value.
                        if (RecNumOrHash.Type == IDVariant.INTEGER &&
                            SubSection.DSEPosition != RecNumOrHash.intValue())
                        {
                            continue;
                        }
                        if (RecNumOrHash.Type == IDVariant.STRING)
                        {
                            DSE.SetCurrentPosition(SubSection.DSEPosition);

                            IDVariant Val = new IDVariant();
                            DSE.GetFieldValue(Val, HashIdx + 1);

                            if (!Val.Equals(RecNumOrHash))
                                continue;
                        }

                        if (Book.DTTObj.Level > 0)
                            Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 806, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": Section for record " + SubSection.DSEPosition + " selected");

                        // On a match the source is reopened and positioned on the instance's
                        // record, so the cursor stands there when true is returned.
                        DSE.Close();
                        DSE.UpdateIMDB(true);
                        DSE.Open();
                        DSE.SetCurrentPosition(SubSection.DSEPosition);
                        Book.FormattingObj = SubSection;
                        Book.FormattingType = CIDREObj.C_FT_SECTION_BEFORE;

                        return true;
                    }
                }
                if (Book.DTTObj.Level > 0)
                    Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 807, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": The activated section does not contain the right sub-section instance");
            }
            else
            {
                // For a main report, every book page is scanned. Unprinted pages are null entries,
                // and pages of another template cannot hold this section.
                for (int i = 0; i < Book.PagesList.Count; ++i)
                {
                    APage Page = (APage)Book.PagesList[i];
                    if (Page == null)
                    {
                        if (Book.DTTObj.MsgLevel >= 4)
                            Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 808, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": The page " + (i + 1) + " has not been printed yet");

                        continue;
                    }
                    if (Page.ParentMastro != ChildSection.RendersInto.PMastro)
                    {
                        if (Book.DTTObj.MsgLevel >= 4)
                            Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 809, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": The page " + Page.PageNum + " is not of the right type (section renders in a different page)");

                        continue;
                    }				
                                
                    if (Book.DTTObj.MsgLevel >= 4)
                        Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 810, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": Page " + Page.PageNum + " contains instances of requested section -> Checking if it contains the right instance");
					
				    for (int j=0;j<Page.Sections.Count;j++)
                    {
                        ASection Section = (ASection)Page.Sections[j];
                        if(Section.ParentSection.SectionID == SectionIdx)
                        {
                            if (RecNumOrHash.Type == IDVariant.INTEGER &&
                                Section.DSEPosition != RecNumOrHash.intValue())
                            {
                                continue;
                            }
                            if (RecNumOrHash.Type == IDVariant.STRING)
                            {
                                DSE.SetCurrentPosition(Section.DSEPosition);

                                IDVariant Val = new IDVariant();
                                DSE.GetFieldValue(Val, HashIdx + 1);

                                if (!Val.Equals(RecNumOrHash))
                                    continue;
                            }

                            if (Book.DTTObj.Level > 0)
                                Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 806, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": Section for record " + Section.DSEPosition + " selected");

                            // Unlike in the sub-report case, the source is not reopened here; only
                            // the cursor moves.
                            DSE.SetCurrentPosition(Section.DSEPosition);
                            Book.FormattingObj=Section;
                            Book.FormattingType=CIDREObj.C_FT_SECTION_BEFORE;

                            return true;
                        }
                    }

                    if (Book.DTTObj.MsgLevel >= 4)
				        Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 811, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": Page " + Page.PageNum + " does not contain the right section instance");
			    }
            }

            // Only hash searches move the cursor before a match, so only they restore it before
            // returning false.
            if (RecNumOrHash.Type == IDVariant.STRING)
                DSE.SetCurrentPosition(OldPosition);

		    if (Book.DTTObj.Level > 0)
                Book.DTTObj.AddMsg(DTTEngine.JDMSG_WARNING, Book.Parent.GetRTCGuid(ReportID), 812, "CReport.SelectSection", "Report " + Book.Parent.GetObjName(ReportID) + ": Can't locate the right section");
            
            return false;
        }
    }
}
