/*
 * Lays out one design-time report section onto pages. FormatPage first decides whether the section
 * prints now, through the forced page header/footer rule, IsCompleted and WantToPrint. It then
 * builds a runtime ASectionState from the design values with GetASectionState, fires the
 * formatting events, and lays out each visible box into every free mastro box of the page that
 * FindMastroBoxesInThisPage finds. Each attempt either adds an ASection to the page or container,
 * rolls back earlier keep-with-next sections, or leaves the unfinished state in NextRepState for
 * the next page. Sections share fill state through each mastro box's YFilledPos and
 * YFilledPosPrev, which FormatPage and FillAllReportsMastros advance. All flag reads go through
 * GetFlag/GetFlags, which report SF_VISIBLE as off unless RoleFlag carries ROLE_SECT_FLAGS_CHANGE.
 */
namespace com.obrivia.idre {
	using System;
	using System.Collections;

	/// <summary>
	/// Design-time section: owns its CRptBox list, type, height, flag word and the head of the box
	/// chain it renders into, and produces ASectionState and ASection instances for each page it
	/// appears on.
	/// </summary>
	[Serializable] public sealed class CSection {
		// Section types
		private const int	CS_REPORT_HEADER	= 1;
		/// <summary>
		/// FormatPage compares SectType values numerically to decide whether an unfinished earlier
		/// section blocks this one, so the ascending order from report header to report footer is
		/// relied on.
		/// </summary>
		private const int	CS_PAGE_HEADER		= 2;
		private const int	CS_GROUP_HEADER		= 3;
		private const int	CS_DETAIL			= 4;
		private const int	CS_GROUP_FOOTER		= 5;
		private const int	CS_PAGE_FOOTER		= 6;
		private const int	CS_REPORT_FOOTER	= 7;

		// Section flags
		private const int	SF_VISIBLE			= 65536;
		/// <summary>
		/// Section flags are single bits from bit 16 upward, kept together in Flags and tested with
		/// a bitwise AND in GetFlag; for example Flags = 65536|524288 has SF_VISIBLE and
		/// SF_KEEP_TOGETHER set.
		/// </summary>
		private const int	SF_NEWPAGE_AFTER	= 131072;
		private const int	SF_NEWPAGE_BEFORE	= 262144;
		private const int	SF_KEEP_TOGETHER	= 524288;
		private const int	SF_KEEP_W_NEXT		= 1048576;
		private const int	SF_HIDEEMPTY		= 2097152;
		private const int	SF_GH_SHOWCHILDREN	= 8388608;
		private const int	SF_OVERLAY			= 16777216;
		private const int	SF_GH_NEWPAGE		= 33554432;
		private const int	SF_BOTTOMBOX		= 67108864;

		// Box flags
		private const int	BF_VISIBLE			= 65536;
		/// <summary>
		/// Box flags reuse the same bit values as section flags (BF_VISIBLE equals SF_VISIBLE), so
		/// they are only meaningful when tested on a box's own flag word through CRptBox or ARptBox
		/// GetFlag.
		/// </summary>
		private const int	BF_SHOW_PREVIEWED	= 131072;
		private const int	BF_SHOW_PRINTED		= 262144;
		private const int	BF_OVERFLOW			= 524288;
		private const int	BF_OMITIFZERO		= 2097152;
		private const int	BF_OMITDUP			= 4194304;

		// Span flags
		private const int	SPF_OMITDUPLICATE	= 268435456;

		/// <summary>
		/// Compared with ARptBox.VRsz: boxes with this value always get HandleVertResize, and when
		/// continued into another mastro box their height drops to 0.
		/// </summary>
		private const int	VRSZ_FIXED			= 3;

		// Formatting types
		private const int	FT_NONE				= 0;
		/// <summary>
		/// Written into the book's FormattingType while an event fires: FT_SECTION while
		/// OnFormattingSection sees the ASectionState, FT_SECTION_OBJ while
		/// OnAfterFormattingSection sees the ASection, and FT_NONE once each event returns.
		/// </summary>
		private const int	FT_SECTION			= 1;
		private const int	FT_SECTION_OBJ		= 4;

		/// <summary>
		/// Bit tested in RoleFlag; when it is clear, GetFlag reports SF_VISIBLE as false and
		/// GetFlags and SetFlag strip that bit.
		/// </summary>
		private const int	ROLE_SECT_FLAGS_CHANGE	= 2;

		// Debug trace
		private const int	LEVEL_CHECKS		= 4;
		/// <summary>
		/// Verbose trace messages are added only when the book's DTTObj.MsgLevel is at least
		/// LEVEL_CHECKS; the two failure constants are used when a permanent state for a group
		/// header cannot be found.
		/// </summary>
		private const int	TYPE_CHECK_FAILURE	= 2;
		private const int	CHECK_FAILURE		= 100;

		// Variant types
		private const int	VT_LONG				= 1;
		/// <summary>
		/// Matched against IDVariant.Type in bBox to choose between lookup by index and lookup by
		/// code.
		/// </summary>
		private const int	VT_STRING			= 5;

		/// <summary>
		/// Identifier used to look up the section's name, trace id, event id and permanent states.
		/// </summary>
		internal int		SectionID = 0;
		/// <summary>
		/// Design boxes in index order; bBox indexes into this list, and FormatPage creates one
		/// ARptBox per visible entry.
		/// </summary>
		internal ArrayList	BoxList = new ArrayList();
		/// <summary>
		/// Owning report; Parent.Parent is the CBook, and Parent.Parent.Parent supplies name
		/// lookups, code maps and event firing.
		/// </summary>
		internal CReport	Parent = null;
		/// <summary>
		/// Column count used when the runtime state leaves NumCol at 0, which GetASectionState
		/// always does.
		/// </summary>
		internal int		NumCol;
		/// <summary>
		/// Column spacing and section height are stored in the book's internal unit; use the
		/// Set/Get accessors below to convert.
		/// </summary>
		internal int		ColSpace;
		internal int		SectType;		// See CS_* constants
		internal int		Height;
		internal int		VisAttrIdx;		// BandPaint[VisAttrIdx] -> VisAttr object
		internal string		ClassName = "";
		/// <summary>
		/// Bit set of SF_* values; read it through GetFlag or GetFlags so the RoleFlag visibility
		/// rule is applied.
		/// </summary>
		private int			Flags;
		internal string		DBFieldName = "";
		/// <summary>
		/// Group depth, -1 by default; WantToPrint and FormatPage compare it with the DSE state's
		/// HideGroupLevel.
		/// </summary>
		internal int		GroupLevel = -1;
		/// <summary>
		/// First design box of the chain this section flows through; when it is null the section
		/// never prints and is skipped by FillAllReportsMastros.
		/// </summary>
		internal CRptBox	RendersInto = null;
		/// <summary>
		/// Defaults to -1, which has every bit set, so ROLE_SECT_FLAGS_CHANGE passes until
		/// SetRoleFlag stores another value.
		/// </summary>
		internal int		RoleFlag = -1;
		/// <summary>
		/// DSE position remembered when a group header with SF_GH_NEWPAGE starts a new group;
		/// copied into each new state.
		/// </summary>
		internal int		GH_DSEPos = -1;
		/// <summary>
		/// Page number on which the current group of a new-page group header started; restored from
		/// cached states and stored in permanent states.
		/// </summary>
		internal int		GH_PageNum = -1;

		internal CSection() {}

		public int GetID() {
			return this.SectionID;
		}
		/// <summary>
		/// Returns the report's parent book; Parent must already be set.
		/// </summary>
		public CBook GetBook() {
			return this.Parent.Parent;
		}
		/// <summary>
		/// Wraps the box count as a long variant, so with 3 boxes this returns 3 and valid numeric
		/// indexes for bBox are 0 to 2.
		/// </summary>
		public IDVariant UBox() {
			return new IDVariant((long)this.BoxList.Count);
		}
		/// <summary>
		/// A long variant is treated as an index into BoxList; a string variant is treated as a
		/// code resolved through the shared Code2IndexMap and FindObjByID, so the match is not
		/// limited to this section's boxes. Every other variant type, an out-of-range index or an
		/// unknown code gives null.
		/// </summary>
		public CRptBox bBox(IDVariant IndexOrCode) {
			if (IndexOrCode.Type == VT_LONG) {
                // With 3 boxes, indexes -1 and 3 both fall outside 0..2 and return null instead of
                // throwing.
                if (IndexOrCode.intValue()>=0 && IndexOrCode.intValue()<this.BoxList.Count) {
					return (CRptBox)this.BoxList[IndexOrCode.intValue()];
				} else {
					return null;
				}
			}
			if (IndexOrCode.Type == VT_STRING && this.Parent.Parent.Parent.Code2IndexMap.ContainsKey(IndexOrCode.stringValue())) {
				return (CRptBox)this.Parent.Parent.Parent.FindObjByID((int)this.Parent.Parent.Parent.Code2IndexMap[IndexOrCode.stringValue()]);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Height and ColSpace are kept in the book's internal unit; these four accessors convert
		/// through the CBook, so Parent and Parent.Parent must be set before they are called.
		/// </summary>
		internal void SetHeight(double newVal) {
		    CBook Book = this.Parent.Parent;
		    this.Height = Book.ConvertToInternalValue(newVal);
		}
		internal void SetColSpace(double newVal) {
		    CBook Book = this.Parent.Parent;
		    this.ColSpace = Book.ConvertToInternalValue(newVal);
		}
		internal double GetHeight() {
		    CBook Book = this.Parent.Parent;
		    return Book.ConvertFromInternalValue(this.Height);
		}
		internal double GetColSpace() {
		    CBook Book = this.Parent.Parent;
		    return Book.ConvertFromInternalValue(this.ColSpace);
		}

		/// <summary>
		/// Finds the mastro page the section should continue on after PrevPage. With no previous
		/// page it returns the mastro of RendersInto. Otherwise it finds the box used on PrevPage's
		/// mastro and walks NextBox until it reaches a box placed on a different mastro. For a
		/// chain A(m1) -&gt; B(m1) -&gt; C(m2) with PrevPage on m1, the walk goes A, B, C and
		/// returns m2.
		/// </summary>
		internal CMastro GetNextMastro(AReportState RepState, APage PrevPage, ADSEState NewDSEState) {
			CRptBox		CurrentBox;
			ArrayList	CheckedList;

			// Set the correct DSE position for the current level, because the state expects that when trying to find a mastro page!
			if (RepState!=null) RepState.GetState(this);

			// A section with no target box never prints, so there is no mastro to return.
			if (this.RendersInto==null) {
				if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
					this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 525, "CSection.GetNextMastro", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section does not render anywhere. Skipping...");
				}
				return null;
			}

			if (PrevPage==null) {		// Test first page
				if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
					this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 526, "CSection.GetNextMastro", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section asks for box '"+this.Parent.Parent.Parent.GetObjName(this.RendersInto.BoxID)+"' that is in page '"+this.Parent.Parent.Parent.GetObjName(this.RendersInto.PMastro.MastroID)+"' (first page)");
				}
				return this.RendersInto.PMastro;
			}

			// Locates which box of the chain belongs to the previous page's mastro; without one,
			// or when that box has no continuation, the section cannot continue.
			CurrentBox=this.SearchMyCurrentBox(PrevPage.ParentMastro);
			if (CurrentBox==null || CurrentBox.NextBox==null) {
				if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
					this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 527, "CSection.GetNextMastro", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section was previously printed into box '"+((CurrentBox!=null)?this.Parent.Parent.Parent.GetObjName(CurrentBox.BoxID):"???")+"' but this box does NOT continue in any other box (NextBox=NULL) -> this section will not be printed anymore");
				}
				return null;
			}

			// Return the Mastro 
			// that contains the first box that
			// 1) has not been already printed for this section
			// 2) physically it is after the current mastro
			// Note: continuation boxes must be physically placed after their parent!
			CheckedList=new ArrayList();
			// Seeds the visited list so that a chain that cycles back to the starting box is
			// detected.
			CheckedList.Add(CurrentBox);

			// Advances while the box is still on the previous mastro, so several boxes on the same
			// page are skipped together.
			while (((object)CurrentBox.PMastro)==((object)PrevPage.ParentMastro)) {
				CurrentBox=CurrentBox.NextBox;
				if (CurrentBox==null) {
					if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
						this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 528, "CSection.GetNextMastro", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Box chain ended. This section will not be printed anymore");
					}
					return null;
				}
				if (CheckedList.IndexOf(CurrentBox)!=-1) {	// Prevent infinite loop
					if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
						this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 529, "CSection.GetNextMastro", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section will continue into box '"+this.Parent.Parent.Parent.GetObjName(CurrentBox.BoxID)+"'");
					} 
					// On a cycle such as A(m1) -> B(m1) -> A, the revisited box's mastro is
					// returned, which here is m1 again.
					return CurrentBox.PMastro;
				}
				CheckedList.Add(CurrentBox);
			}
			if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
				this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 530, "CSection.GetNextMastro", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section will continue into box '"+this.Parent.Parent.Parent.GetObjName(CurrentBox.BoxID)+"'");
			}
			return CurrentBox.PMastro;
		}

		/// <summary>
		/// Walks the chain from RendersInto to the first box placed on PrevMastro and returns it; a
		/// null PrevMastro gives RendersInto itself. For A(m1) -&gt; B(m2) and PrevMastro m2 the
		/// result is B. Returns null when the chain ends or revisits a box. RendersInto must be
		/// non-null when PrevMastro is given.
		/// </summary>
		internal CRptBox SearchMyCurrentBox(CMastro PrevMastro) {
			CRptBox		CurrentBox;
			ArrayList	CheckedList;

			if (PrevMastro==null) return this.RendersInto;

			CurrentBox=this.RendersInto;
			CheckedList=new ArrayList();
			while (((object)CurrentBox.PMastro)!=((object)PrevMastro)) {
				CurrentBox=CurrentBox.NextBox;
				// RendersInto itself is not recorded, so a cycle back to it is caught one lap
				// later; the loop still ends.
				if (CurrentBox==null || CheckedList.IndexOf(CurrentBox)!=-1) return null;
				CheckedList.Add(CurrentBox);
			}
			return CurrentBox;
		}

		/**
		 * Call this method if you need to know if the section has been completed in this page in the previous request
		 */
		internal bool IsCompleted(AReportState PrevRepState, AReportState NextRepState) {
			// If the DSE has moved past the position saved on the previous page, the section is
			// treated as done for that data.
			if (PrevRepState!=null && NextRepState!=null && PrevRepState.DSEState.ActualPosition!=NextRepState.ParentReport.DSE.GetCurrentPosition()) {
				return true;
			} else {
				// Otherwise the section counts as finished when the previous page kept no state
				// for it, or kept a state with no box states left while the section has boxes. It
				// returns false only when leftover box states exist, or when the section has no
				// boxes but a state was kept.
				ASectionState PrevSecState=(PrevRepState!=null)?PrevRepState.GetState(this):null;
				return (PrevSecState==null || (PrevSecState.BoxStates.Count==0 && BoxList.Count>0));
			}
		}

		internal bool WantToPrint(AReportState PrevRepState, ADSEState NewDSEState) {
			bool Completed;

			// Completed means the previous page kept no state for this section and the DSE
			// position has not moved, so nothing new is due.
			Completed=(NewDSEState!=null && PrevRepState!=null && PrevRepState.GetState(this)==null && PrevRepState.DSEState.ActualPosition==NewDSEState.ActualPosition);

			if (this.RendersInto==null) return false;

			// While a group header has hidden its children (HideGroupLevel != -1), deeper
			// sections, every detail and the footer at the hidden level lose the Completed mark,
			// so the later checks decide for them.
			if (Completed && PrevRepState!=null && PrevRepState.DSEState.HideGroupLevel!=-1 && this.SectType!=CS_PAGE_HEADER && this.SectType!=CS_PAGE_FOOTER) {
				// Hide sections :
				//	* Details of sections which have level greater than the GH level
				//	* Details which are exactly the same level of the GH section level
				//	* GF
				if (this.GroupLevel>PrevRepState.DSEState.HideGroupLevel ||
					this.SectType==CS_DETAIL ||
					(this.GroupLevel==PrevRepState.DSEState.HideGroupLevel && this.SectType==CS_GROUP_FOOTER)) {
					Completed=false;
				}
			}

			// Details print only while the DSE is open, holds records and is not at end of file,
			// and never when Completed.
			if (this.SectType==CS_DETAIL) {		// Detail section : must print only if there are records left
				if (Completed) return false;
				return (this.Parent.DSE.IsOpen() && this.Parent.DSE.GetNumRecords()>0 && !this.Parent.DSE.IsEof());
			}

			// Page headers and footers never print through this path; FormatPage forces them on
			// the first loop instead.
			if (this.SectType==CS_PAGE_HEADER || this.SectType==CS_PAGE_FOOTER) return false;

			// Without a new DSE state, only a report placed inside a parent box can go on.
			if (NewDSEState==null && this.Parent.ParentBox==null) return false;

			// Headers ask IsMyGroupTime with the header flag true and footers with false, so the
			// same group change triggers the right side.
			bool WantToPrint=this.Parent.DSE.IsMyGroupTime(this.GroupLevel, (this.SectType==CS_REPORT_HEADER || this.SectType==CS_GROUP_HEADER), NewDSEState);

			// Report header and footer also print when the DSE is closed or empty, but a Completed
			// mark still suppresses them below.
			if (this.SectType==CS_REPORT_HEADER || this.SectType==CS_REPORT_FOOTER) {	// Also print Master sections if DSE is not open or has no records!
				if (!this.Parent.DSE.IsOpen() || this.Parent.DSE.RecordCount()==0) WantToPrint=true;
			}

			if (Completed) return false;

			return WantToPrint;
		}

		/// <summary>
		/// Formats this section into NextPage, or into Container for a sub-report. Returns true
		/// when the section is finished for this call: not due, hidden, empty under HideIfEmpty,
		/// fully placed, overlaid, or rolled back. Returns false after every mastro box of the page
		/// has been tried and content is left, in which case the unfinished state is added to
		/// NextRepState.SectionStates. HasRollBacked becomes true on a rollback, CanRollBack is
		/// updated as sections are placed, and Reprint takes the state's Reprint value.
		/// </summary>
		internal bool FormatPage(APage PrevPage, APage NextPage, bool FirstLoop, MyBoolean HasRollBacked, MyBoolean CanRollBack, MyBoolean Reprint, ARptBox Container) {
			AReportState	PrevRepState, NextRepState;
			ASectionState	PrevSecState, NewSecState;
			ArrayList		MastroBoxes;
			ARptBox			curArptBoxCurrent;
			int				ID;
			int				row;
			ArrayList		mb;
			int				mast;
			CSection		Sec3;
			ArrayList		SContainer;
			ASection		prevSection;
			ARptBox			biggestBox;
			int				tmp, bidx;
			int				s;
			ARptSpan		CurrentSpan;
			ARptBox			contCRptBox, NextContinuationRptBox;
			ARptBox			PrevBoxWithSameDef;
			int				i;
			IEnumerator		ABState_Enumerator, ABState_Enumerator2, NewPage_MastroBoxes_Enumerator;
			int				StartIdx;
			int				StartIdx2;

			// PrevSecState is what was left of this section on the previous page, if anything.
			PrevRepState=null;PrevSecState=null;
			if (PrevPage!=null) {
				PrevRepState=PrevPage.GetState(this.Parent);
				if (PrevRepState!=null) PrevSecState=PrevRepState.GetState(this);
			}
			NextRepState=(NextPage!=null)?NextPage.GetState(this.Parent):null;

			#region Main if
			// On the first loop of a page, page headers, page footers and group headers with
			// SF_GH_NEWPAGE are forced on, unless the previous page's report state says PrintPHPF
			// is false; with no previous state they are always forced.
			bool MustPrint = (FirstLoop && ((this.SectType==CS_PAGE_HEADER || this.SectType==CS_PAGE_FOOTER) || (this.SectType==CS_GROUP_HEADER && GetFlag(SF_GH_NEWPAGE)))
										? ((PrevRepState!=null) ? PrevRepState.PrintPHPF : true)
										: false);
			
		    bool Completed=false;
		    if (MustPrint) {
				if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
					this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 531, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Wants to print (first request for this page)");
				}
			    if (FirstLoop) {
					// When the DSE already sits at RecordCount, a new-page group header is kept
					// only if some detail section is still unfinished or still wants to print.
					// Here Completed means such a pending detail was found.
					if (this.SectType==CS_GROUP_HEADER && GetFlag(SF_GH_NEWPAGE) && NextRepState!=null && NextRepState.DSEState.ActualPosition==this.Parent.DSE.RecordCount()) {
						// First check if we really have to print this GH that might be pushed on the next page 
						// Use CRT way : if no detail can be printed in this page skip the NPB GroupHeader
						Completed=false;
						ADSEState	DSEState=(NextRepState!=null)?NextRepState.DSEState:null;
						for (int cs1_idx=0; cs1_idx<this.Parent.SectionsList.Count; cs1_idx++) {
							CSection		Cs1=(CSection)this.Parent.SectionsList[cs1_idx];
						    if (Cs1.SectType==CS_DETAIL) {
								if (!Cs1.IsCompleted(PrevRepState, NextRepState) || (PrevRepState!=null && Cs1.WantToPrint(PrevRepState, DSEState))) {
									Completed=true;
								    break;
								}
							}
						}

						if (!Completed) {
							if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
								this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 532, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section is GH and it has ShowOnNewPage flag set but all details have been already printed before -> Skipping");
							}
							MustPrint=false;
						}
				    }
				}
			}
			// A section that is not forced still prints when the previous page left it unfinished.
			if (!MustPrint && PrevRepState!=null) {
				MustPrint|=(!IsCompleted(PrevRepState, NextRepState));
				if (MustPrint && this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
					this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 533, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section did NOT want to be printed but it was partially printed on previous page -> Printing section");
				}
			}
			// Otherwise the ordinary group, detail and header rules in WantToPrint decide.
			if (!MustPrint) MustPrint|=WantToPrint(PrevRepState, (NextRepState!=null)?NextRepState.DSEState:null);
			if (MustPrint) {
				if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
					this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 534, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section wants to print something on the page");
				}

				// Always starts from a fresh state built from design values plus any
				// permanent-state flags; it is filled or copied below.
				NewSecState=(ASectionState)GetASectionState(NextRepState);

				MastroBoxes=new ArrayList();

				// A sub-report formats only into its container box; a normal section uses every
				// free mastro box of its chain on this page.
				if (Container!=null) {
					MastroBoxes.Add(Container);
				} else {
				    FindMastroBoxesInThisPage(MastroBoxes, NextPage);
				}
				
				// The state is rebuilt when there is no leftover, when inside a container, or when
				// the DSE has moved, so page numbers and record values are refreshed. Otherwise
				// the leftover from the previous page is copied.
				if (PrevSecState==null || Container!=null || (PrevRepState.DSEState.ActualPosition!=NextRepState.DSEState.ActualPosition)) {		// Refresh state for each page to refresh pagenumbers and other particular messages
					if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
						this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 535, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Creating a new instance from design time section");
					}
				    // We first Create box states...
				    for (row=0; row<this.BoxList.Count; row++) {
						if (((CRptBox)this.BoxList[row]).GetFlag(BF_VISIBLE)) {
							ARptBox				NewArptb=((CRptBox)this.BoxList[row]).GetARptBox(this.Parent.DSE);
							NewSecState.BoxStates.Add(NewArptb);
						}
					}

					// ...then we format them with OnBeforeFormatting-truncated values 
					if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
						this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 536, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Fire OnBeforeFormatting event");
					}

					// The target mastro box is set before the event so handlers see where the
					// section will go.
					if (MastroBoxes.Count>0) {
						NewSecState.MastroBox=(ARptBox)MastroBoxes[0];
					} else {
						NewSecState.MastroBox=null;
					}

					// The formatting object and type are published only while OnFormattingSection
					// runs and are cleared right after.
					this.Parent.Parent.FormattingObj=NewSecState;
					this.Parent.Parent.FormattingType=FT_SECTION;
					this.Parent.FormattingObj=NewSecState;
					ID=this.Parent.Parent.Parent.GetNewID2OldID(this.SectionID);
					this.Parent.Parent.Parent.Fire_OnFormattingSection(ID);
					this.Parent.Parent.FormattingType=FT_NONE;
					this.Parent.Parent.FormattingObj=null;
					// HTML handling runs after the event so values changed by handlers are
					// processed too.
					for (row=0; row<NewSecState.BoxStates.Count; row++) {
						ARptBox		currentBox=(ARptBox)NewSecState.BoxStates[row];
						currentBox.HandleHTML(this.Parent.DSE);
					}

					for (row=0; row<NewSecState.BoxStates.Count; row++) {
						ARptBox		currentBox=(ARptBox)NewSecState.BoxStates[row];

						// Null spans are dropped only for boxes without BF_OVERFLOW; overflowing
						// boxes keep their span positions.
						if (!currentBox.GetFlag(BF_OVERFLOW)) currentBox.DeleteNullSpans();
					}

					// Passes the state's Reprint value back to the caller through the shared
					// MyBoolean.
					Reprint.set(NewSecState.Reprint);

					// A handler can hide the section by clearing SF_VISIBLE on the state; nothing
					// is added to the page and no state is kept.
					if (!NewSecState.GetFlag(SF_VISIBLE)) {
						// If I remove the section in OnBeforeFormatting, build a temporary invalid state (to trigger a refetching of the section UMV in case it will be formatted later)
						NewSecState=null;
						if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
							this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 537, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has been hidden during OnBeforeFormatting event. Skipping...");
						}
						return true;
					}

					// The section must be printed : now Create objs from Umv, because the user known which UMVs are the section
					// getting from the UMVs the user supplied
					ABState_Enumerator=NewSecState.BoxStates.GetEnumerator();
					while (ABState_Enumerator.MoveNext()) {
						ARptBox		curArptBox=(ARptBox)ABState_Enumerator.Current;
						// Compute values and Create each piece at runtime
						if (curArptBox.GetFlag(BF_VISIBLE)) curArptBox.LogDSEpositions();
					}

					// Saves the bottom border as a reference: later steps keep it when boxes
					// resize, shift or are continued.
					NewSecState.PrevBottomBorder=NewSecState.GetBottomBorder();
				} else {
					if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
						this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 538, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section was previously formatted -> Retrieving instance from cache");
					}
					// Reuses the cached leftover and restores the group header page number it
					// carried.
					NewSecState.CopyFrom(PrevSecState);
					this.GH_PageNum=NewSecState.GH_PageNum;
				}

				// New page before is applied only when some box of the page already holds content,
				// because the fill check returns early when every box is still empty.
				if (NewSecState.GetFlag(SF_NEWPAGE_BEFORE)) {
					if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
						this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 539, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Flag NewPageBefore set -> filling all boxes in the current page (except PH or PF if they are in a box different from mine)");
					}
					this.FillAllReportsMastros(NextPage, true);
				}

				ASection NewSec=null;
				bool StillMastrosToPrint=false;
				// Each mastro box gets its own attempt with a reset copy of the section state and
				// DSE position.
				NewPage_MastroBoxes_Enumerator=MastroBoxes.GetEnumerator();
				while (NewPage_MastroBoxes_Enumerator.MoveNext()) {
					// We have one Arptb for each MastroBox
					curArptBoxCurrent=(ARptBox)NewPage_MastroBoxes_Enumerator.Current;
					NewSecState.Reset();		// Clear the section and spans states and DSE position: each Arptb needs a fresh copy of the current section/span states & DSE position

					NewSecState.MastroBox=curArptBoxCurrent;
					NewSecState.Arrange();

					if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
						this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 540, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Formatting Sub-Reports or Sub-Graphs");
					}

					ABState_Enumerator=NewSecState.BoxStates.GetEnumerator();
					while (ABState_Enumerator.MoveNext()) {
						ARptBox		ab=(ARptBox)ABState_Enumerator.Current;
						// For boxes that are not graphs, the column height offered to the
						// sub-report is the largest free space below the box across the mastro
						// boxes, but never less than the box itself. For example, a mastro box of
						// height 1000 filled to 300, a box at YPos 50 and a bottom border of 20
						// give 630; a box of height 700 raises that to 700.
						if (!ab.FormatGraph()) {	// If it is not a Graph (checked in the past format),compute the max height of a column in the SubReport
							int 		colH=0;
							IEnumerator	Arb_MastroBoxes_Enumerator=MastroBoxes.GetEnumerator();
							while (Arb_MastroBoxes_Enumerator.MoveNext()) {
								ARptBox		curMR=(ARptBox)Arb_MastroBoxes_Enumerator.Current;
								colH=Math.Max(colH, curMR.Height-curMR.YFilledPos-ab.YPos-NewSecState.PrevBottomBorder);
							}
							
							if (colH<ab.Height) {
								colH=ab.Height;
							}

							int nh=ab.FormatSubReport(colH);
							// The box only grows to fit the sub-report, it never shrinks here.
							if (nh>ab.Height) {		// If the new max height of a column is bigger than the box, adapt box height
								ab.Height=nh;
							}
						}
					}

					ABState_Enumerator=NewSecState.BoxStates.GetEnumerator();
					while (ABState_Enumerator.MoveNext()) {
						ARptBox		ab=(ARptBox)ABState_Enumerator.Current;
						// Vertical resizing runs for fixed boxes and for boxes that cannot
						// overflow; overflowing flexible boxes keep their height so text can
						// continue.
						if (ab.VRsz==VRSZ_FIXED || !ab.GetFlag(BF_OVERFLOW)) {
							ab.HandleVertResize();
						}
					}

					// Fix the Section height
					int h= NewSecState.GetBottomBorder();

					// If resizing pulled the bottom border up, the height grows by the difference:
					// a saved border of 20 and a new one of 12 add 8.
					if (h<NewSecState.PrevBottomBorder) {
						int oldh=NewSecState.Height;
						NewSecState.Height+=NewSecState.PrevBottomBorder-h;

						if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
							this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 541, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Bottom border has changed. Fixing it (PreviousHeight = "+this.Parent.Parent.InternalUnitToString(oldh)+", NewHeight = "+this.Parent.Parent.InternalUnitToString(NewSecState.Height)+")");
						}
					}

					// An overlay section starts at the previous fill position, so it is drawn over
					// what was printed there before.
					if (NewSecState.GetFlag(SF_OVERLAY)) {		// If the section has the overlay flag set, the section is rendered on the same position where it has been previously printed on previous mastro page of the same mastro box
						curArptBoxCurrent.YFilledPos=curArptBoxCurrent.YFilledPosPrev;
					}

					// Delete a Section created in the next page but for the wrong Mastro Box
					if (Container!=null) {
						SContainer=Container.SubSections;	
					} else {
						SContainer=NextPage.Sections;	
					}

					prevSection=null;
					// Finds the most recent section placed in the same mastro box.
					if (SContainer!=null) {
						for (int k=SContainer.Count-1; k>=0; k--) {
							ASection	Sj=(ASection)SContainer[k];
						    if (((object)Sj.MastroBox)==((object)NewSecState.MastroBox)) {
								prevSection=Sj;
								break;
							}
						}
					}

					if (prevSection!=null) {
						// We are adapting the height in the same page so the heights must be consistent
						if (prevSection.NumCol!=(NewSecState.NumCol!=0 ? NewSecState.NumCol : this.NumCol) && prevSection.MastroBox.LastColumnUsed>0) {
							prevSection.MastroBox.LastColumnUsed=0;
							if (prevSection.MastroBox.YFilledPos<prevSection.MastroBox.Height) {
								if (prevSection.MastroBox.YFilledPos+prevSection.Height>prevSection.MastroBox.Height) {
									prevSection.Height=prevSection.MastroBox.Height-prevSection.MastroBox.YFilledPos;
								}
								
								prevSection.MastroBox.YFilledPos+=prevSection.Height;
								prevSection.MastroBox.YFilledPosPrev=prevSection.MastroBox.YFilledPos;
							}
						}
					}

					// NewSec starts with one empty BoxList slot per box state; pieces are stored
					// from slot 0 and the list is trimmed afterwards.
					NewSec=(ASection)this.GetASection(NewSecState);
					NewSec.Parent=NextPage;

					// Follows all Spans with their chain
					ARptBox	curArptBox;
					int	arptb_idx=0;
					// Box states that must not print are removed here, so row is stepped back
					// after each removal to avoid skipping the next state.
					for (row=0; row<NewSecState.BoxStates.Count; row++) {
						curArptBox=(ARptBox)NewSecState.BoxStates[row];
						bool	printable=true;

						if (!curArptBox.GetFlag(BF_VISIBLE)) {
							if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
								this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(curArptBox.ParentRptBox.BoxID), 542, "CSection.FormatPage", "Box "+this.Parent.Parent.Parent.GetObjName(curArptBox.ParentRptBox.BoxID)+": Box is invisible -> Skipping");
							}
							printable=false;
						}
						// OmitIfZero drops a box only when its value tests as zero.
						if (curArptBox.GetFlag(BF_OMITIFZERO) && curArptBox.IsZero()) {
							if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
								this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(curArptBox.ParentRptBox.BoxID), 543, "CSection.FormatPage", "Box "+this.Parent.Parent.Parent.GetObjName(curArptBox.ParentRptBox.BoxID)+": Box has OmitIfZero flag set and it is ZERO -> Skipping");
							}
							printable=false;
						}
						// Boxes are filtered by the output mode: printing requires BF_SHOW_PRINTED
						// and preview requires BF_SHOW_PREVIEWED.
						if (this.Parent.Parent.IsPrinting && !curArptBox.GetFlag(BF_SHOW_PRINTED)) {
							if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
								this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(curArptBox.ParentRptBox.BoxID), 544, "CSection.FormatPage", "Box "+this.Parent.Parent.Parent.GetObjName(curArptBox.ParentRptBox.BoxID)+": Box has ShowWhenPrinted flag set and the book is printing -> Skipping");
							}
							printable=false;
						}
						if (!this.Parent.Parent.IsPrinting && !curArptBox.GetFlag(BF_SHOW_PREVIEWED)) {
							if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
								this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(curArptBox.ParentRptBox.BoxID), 545, "CSection.FormatPage", "Box "+this.Parent.Parent.Parent.GetObjName(curArptBox.ParentRptBox.BoxID)+": Box has ShowWhenPreviewed flag set and the book is shown in preview -> Skipping");
							}
							printable=false;
						}

						// OmitDup looks for the latest placed instance of the same design box. It
						// compares only spans flagged SPF_OMITDUPLICATE, and the box is dropped
						// when none of them differs. For example, if the previous value was "A"
						// and the current one is "A", the loop ends with i equal to the span count
						// and the box is skipped.
						if (curArptBox.GetFlag(BF_OMITDUP)) {
							if (SContainer!=null) {
								PrevBoxWithSameDef=null;
								for (int i2=SContainer.Count-1; i2>=0; i2--) {
									ASection		prevArptSection=(ASection)SContainer[i2];
									for (int k=0; k<prevArptSection.BoxList.Count; k++) {
										if (((object)((ARptBox)prevArptSection.BoxList[k]).ParentRptBox)==((object)curArptBox.ParentRptBox)) {
											PrevBoxWithSameDef=(ARptBox)prevArptSection.BoxList[k];
											break;
										}
									}
									if (PrevBoxWithSameDef!=null) break;
								}
								if (PrevBoxWithSameDef!=null) {
									for (i=0; i<curArptBox.Spans.Count; i++) {
										CurrentSpan=(ARptSpan)curArptBox.Spans[i];
										if (CurrentSpan!=null && CurrentSpan.GetFlag(SPF_OMITDUPLICATE) && PrevBoxWithSameDef.Spans[i]!=null && !CurrentSpan.Value.Equals(((ARptSpan)PrevBoxWithSameDef.Spans[i]).Value)) break;
									}

									if (i==curArptBox.Spans.Count) {
										if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
											this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(curArptBox.ParentRptBox.BoxID), 546, "CSection.FormatPage", "Box "+this.Parent.Parent.Parent.GetObjName(curArptBox.ParentRptBox.BoxID)+": Box has OmitDuplicate flag set and the previous instance was exactly equal to me -> Skipping");
										}
										printable=false;
									}
								}
							}
						}

						if (!printable) {
							curArptBox=null;
							NewSecState.BoxStates.RemoveAt(row--);
						} else {
							// First check if there is another arptb continued by me in box chain
							contCRptBox=null;
							// Finds the runtime state of the box that continues this one in the
							// chain, so overflowing text can be handed to it.
							if (curArptBox.ParentRptBox.NextBox!=null) {
								for (ABState_Enumerator2=NewSecState.BoxStates.GetEnumerator(); ABState_Enumerator2.MoveNext();) {
									ARptBox		curBox2=(ARptBox)ABState_Enumerator2.Current;
									if (((object)curBox2.ParentRptBox)==((object)curArptBox.ParentRptBox.NextBox)) {
										contCRptBox=curBox2;
										break;
									}
								}
							}

							// Search the modified-but-not-printed-part of the current Box In this Page
							NextContinuationRptBox=curArptBox.FormatPage(curArptBoxCurrent, contCRptBox);

							if (NextContinuationRptBox!=null) {
								NextContinuationRptBox.ParentSect=NewSec;
								NewSec.BoxList[arptb_idx]=NextContinuationRptBox;
								arptb_idx++;

								// A finished box leaves the state. An unfinished fixed box keeps
								// height 0 for its remainder, and a sub-report also resets the
								// section height to its bottom border plus the saved border.
								if (curArptBox.IsCompleted()) {
									curArptBox=null;
									NewSecState.BoxStates.RemoveAt(row--);
								} else if (curArptBox.VRsz==VRSZ_FIXED) {	// Continue with height at 0 (some parts might be printed from next mastro page)
									curArptBox.Height=0;
									if (curArptBox.SubSections!=null) {	// If it is a SubReport restore the height after band ended
										NewSecState.Height=(NewSecState.GetBottomBorder()+NewSecState.PrevBottomBorder);
									}
								}
							}
						}
					}
					// Trims BoxList to the number of pieces actually placed.
					IDREGlb.SetArraySize(NewSec.BoxList, arptb_idx);

					// Now try to print the section
					if (curArptBoxCurrent.YFilledPos==0) {
						for (mast=0; mast<this.Parent.SectionsList.Count; mast++) {
							Sec3=(CSection)this.Parent.SectionsList[mast];
						    if (((object)Sec3)==((object)this)) break;		// Only GHs before the current section
						    if (Sec3.SectType==CS_GROUP_HEADER && Sec3.GetFlag(SF_GH_NEWPAGE)) {
								mb=new ArrayList();
								Sec3.FindMastroBoxesInThisPage(mb, NextPage);
								if (mb.Contains(curArptBoxCurrent)) {
									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(Sec3.SectionID), 547, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(Sec3.SectionID)+": Section is a GH and has ShowOnNewPage flag set -> Printing it now");
									}
									Sec3.FormatPage(PrevPage, NextPage, true, HasRollBacked, CanRollBack, Reprint, Container);
								}
							}
					    }
						NewSec.YPos=curArptBoxCurrent.YFilledPos;
					}

					bool Handled=false;
					// Except for report and page headers and footers, a section waits while an
					// unfinished section of a lower type is still pending on this page. Its pieces
					// go back into the state so the next attempt starts from the original content.
					if (NextRepState!=null && this.SectType!=CS_REPORT_HEADER && this.SectType!=CS_PAGE_HEADER && this.SectType!=CS_PAGE_FOOTER) {
						for (s=0; s<NextRepState.SectionStates.Count; s++) {
							PrevSecState=(ASectionState)NextRepState.SectionStates[s];
						    if (PrevSecState.ParentSection.SectType!=CS_PAGE_HEADER && PrevSecState.ParentSection.SectType!=CS_PAGE_FOOTER && PrevSecState.ParentSection.SectType<this.SectType) {
								if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
									this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 571, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section was formatted but will NOT be printed in this page at this moment because section '"+this.Parent.Parent.Parent.GetObjName(PrevSecState.ParentSection.SectionID)+"' was not completely printed on this page.");
								}
								// Remove the new section from this page, but move its boxes to NewSecState: the next time FormatPage is called, they will be back in NewSec 
								for (int b=0; b<NewSec.BoxList.Count; b++) {		// Because at the moment nothing prevents code from reprinting on the next page the same contents that have been partially printed in this one
									ARptBox		ACurr=(ARptBox)NewSec.BoxList[b];
									int			r=0;

									for (ABState_Enumerator2=NewSecState.BoxStates.GetEnumerator(); ABState_Enumerator2.MoveNext();) {
										ARptBox		curState=(ARptBox)ABState_Enumerator2.Current;
										// The piece is inserted before the first state with a
										// larger BoxID, which keeps the list ordered: states 3, 7,
										// 9 and piece 8 give position 2.
										if (ACurr.ParentRptBox.BoxID<curState.ParentRptBox.BoxID) break;
										r++;
									}

									NewSecState.BoxStates.Insert(r, ACurr);
								}
							    NewSec.BoxList.Clear();
								
								// Going backwards, text already handed to a continuation box is
								// moved back into the original span and cleared in the
								// continuation, so "Hello " plus "world" becomes "Hello world"
								// again.
								for (row=NewSecState.BoxStates.Count-1; row>=0; row--) {
									curArptBox=(ARptBox)NewSecState.BoxStates[row];
									// Sub-report boxes restart from their first column on the next
									// attempt.
									if (curArptBox.ParentRptBox.SubReport!=null) curArptBox.LastColumnUsed=0;
									// First check if there is another arptb continued by me in box chain
									contCRptBox=null;
									if (curArptBox.ParentRptBox.NextBox!=null) {
										for (int row2=0; row2<NewSecState.BoxStates.Count; row2++) {
											ARptBox		curBox2=(ARptBox)NewSecState.BoxStates[row2];
											if (((object)curBox2.ParentRptBox)==((object)curArptBox.ParentRptBox.NextBox)) {
												contCRptBox=curBox2;
												break;
											}
									    }

										if (contCRptBox!=null) {
											for (StartIdx=0; StartIdx<contCRptBox.Spans.Count; StartIdx++) {
												CurrentSpan=(ARptSpan)contCRptBox.Spans[StartIdx];
												if (CurrentSpan!=null) {
													if (curArptBox.Spans[StartIdx]!=null) {
														((ARptSpan)curArptBox.Spans[StartIdx]).Text+=CurrentSpan.Text;
													} else {
														curArptBox.Spans[StartIdx]=CurrentSpan;
														((ARptSpan)curArptBox.Spans[StartIdx]).Parent=curArptBox;
													}
													contCRptBox.Spans[StartIdx]=null;
												}
											}
										}
									}
								}

							    // Nothing is placed in this box; the loop goes on to the next
							    // mastro box.
							    NewSec=null;
								StillMastrosToPrint=true;
								Handled=true;
								break;
							}
						}
				    }

					// Placement is tried only while the mastro box has free height left.
					if (!Handled && curArptBoxCurrent.Height-curArptBoxCurrent.YFilledPos>0) {		// There is height for printing our section !
						// This branch runs when NewSec holds no placed boxes or no piece was
						// produced; the else branch, where pieces were produced, places the
						// section and returns true.
						if (!NewSec.ContainsBoxes() || arptb_idx==0) {		// Section print has finished already
							// Has part of the section been printed ?
							if (!NewSec.IsFullyPrinted() || NewSecState.BoxStates.Count>0) {		// Continued sections in this page might have already been fully printed, so check also if remaining boxes in the cache are fully printed, too.
								// The section has not been printed...
								if (NewSec.GetFlag(SF_KEEP_TOGETHER)) {	// ...because I can't split it, so go on to continue POD on next box in the chain if it exists (this might even split the section if there is a keep with next flag in the previous section), otherwise go to next page
									// Under KeepTogether every piece goes back into the state in
									// BoxID order and continuation text is merged back, as in the
									// waiting case above.
									for (StartIdx2=0; StartIdx2<NewSec.BoxList.Count; StartIdx2++) {		// Because at the moment nothing prevents code from reprinting on the next page the same contents that have been partially printed in this one
										ARptBox		ACurr=(ARptBox)NewSec.BoxList[StartIdx2];
										int			r=0;

										for (ABState_Enumerator2=NewSecState.BoxStates.GetEnumerator(); ABState_Enumerator2.MoveNext();) {
										    ARptBox		curState=(ARptBox)ABState_Enumerator2.Current;
											if (ACurr.ParentRptBox.BoxID<curState.ParentRptBox.BoxID) break;
											r++;
										}

										NewSecState.BoxStates.Insert(r, ACurr);
									}
								    NewSec.BoxList.Clear();

									for (row=NewSecState.BoxStates.Count-1; row>=0; row--) {
										curArptBox=(ARptBox)NewSecState.BoxStates[row];
										if (curArptBox.ParentRptBox.SubReport!=null) curArptBox.LastColumnUsed=0;

										// First check if there is another arptb continued by me in box chain
										contCRptBox=null;
										if (curArptBox.ParentRptBox.NextBox!=null) {
											for (int row2=0; row2<NewSecState.BoxStates.Count; row2++) {
												ARptBox		curBox2=(ARptBox)NewSecState.BoxStates[row2];
												if (((object)curBox2.ParentRptBox)==((object)curArptBox.ParentRptBox.NextBox)) {
													contCRptBox=curBox2;
													break;
												}
											}
											if (contCRptBox!=null) {
												for (StartIdx=0; StartIdx<contCRptBox.Spans.Count; StartIdx++) {
													CurrentSpan=(ARptSpan)contCRptBox.Spans[StartIdx];
													if (CurrentSpan!=null) {
														if (curArptBox.Spans[StartIdx]!=null) {
															((ARptSpan)curArptBox.Spans[StartIdx]).Text+=CurrentSpan.Text;
														} else {
															curArptBox.Spans[StartIdx]=CurrentSpan;
															((ARptSpan)curArptBox.Spans[StartIdx]).Parent=curArptBox;
														}
														contCRptBox.Spans[StartIdx]=null;
													}
												}
											}
										}
									}

									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 548, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section was partially printed but it can't be split (KeepTogether flag set). Trying next box in the box chain");
									}
									NewSec=null;
									StillMastrosToPrint=true;
								} else {	// ...because the free height of the mastro box+the section height is larger than the height of my mastro boxes -> even God cannot print it -> skip it
									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 549, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has been partially printed");
									}
									// The section is given exactly the free height left in the
									// mastro box.
									NewSec.Height=curArptBoxCurrent.Height-curArptBoxCurrent.YFilledPos;
									
									// A section under HideIfEmpty is dropped only when both the
									// placed part and the leftover state are empty; the page is
									// still marked as having printed something.
									if (NewSec.GetFlag(SF_HIDEEMPTY) && NewSec.IsEmpty() && NewSecState.IsEmpty()) {
										NewSecState=null;
										NewSec=null;
										if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										    this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 550, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section is empty and it has the HideIfEmpty flag set -> Skipping");
										}
										if (NextRepState!=null && NextRepState.PrintedSomething==0 ) NextRepState.PrintedSomething=(NextPage!=null)?NextPage.PageNum:-1;
										return true;
									}
									
									// For group headers that show children, the permanent state
									// records only the first page of the group, because it is set
									// only while PageNum is -1.
									if (this.SectType==CS_GROUP_HEADER && NewSec.GetFlag(SF_GH_SHOWCHILDREN)) {		// Save the page at which the previous Section GH occurence has been printed, for next passes ( adjust DSE and page numbering state)
										PSectionState PermSecState=(PSectionState)this.Parent.GetPermanentState(this.SectionID, this.Parent.DSE.GetCurrentPosition());
										if (PermSecState!=null && PermSecState.PageNum==-1) PermSecState.PageNum=NewSec.Parent.PageNum;
									}
									
									// GH_PageNum changes only when a new group starts, so later
									// pages of the same group carry the start page forward.
									if (this.SectType==CS_GROUP_HEADER && this.GetFlag(SF_GH_NEWPAGE) && NextRepState!=null) {		// Store DSE position in PermanentState object
										if (this.Parent.DSE.IsMyGroupTime(this.GroupLevel, true, NextRepState.DSEState)) {
											this.GH_PageNum=NewSec.Parent.PageNum;
										}
										NewSec.GH_PageNum=this.GH_PageNum;
									
										PSectionState PermSecState=(PSectionState)this.Parent.GetPermanentState(this.SectionID, this.Parent.DSE.GetCurrentPosition(), false);
									    if (PermSecState!=null) {
											PermSecState.PageNum=NewSec.Parent.PageNum;
											PermSecState.GH_PageNum=NewSec.GH_PageNum;
									    } else {
											this.Parent.Parent.DTTObj.AddMsg(TYPE_CHECK_FAILURE, this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), CHECK_FAILURE, "CSection.FormatPage", "Section '"+this.Parent.Parent.Parent.GetObjName(this.SectionID)+"': Can't locate the PermanentState for a GH with ShowNewPage set");
										}
									}
									
									
									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 551, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Fire OnAfterFormatting event");
									}
									this.Parent.Parent.FormattingObj=NewSec;
									this.Parent.Parent.FormattingType=FT_SECTION_OBJ;
									ID=this.Parent.Parent.Parent.GetNewID2OldID(this.SectionID);
									this.Parent.Parent.Parent.Fire_OnAfterFormattingSection(ID);
									this.Parent.Parent.FormattingType=FT_NONE;
									this.Parent.Parent.FormattingObj=null;
									this.Parent.FormattingObj=null;

									// PrintedSomething keeps the number of the first page that
									// printed anything, or -1 when there is no page.
									if (NextRepState!=null && NextRepState.PrintedSomething==0 ) NextRepState.PrintedSomething=(NextPage!=null)?NextPage.PageNum:-1;

									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 552, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Adding section to the page");
										this.Parent.Parent.DTTObj.AddParameter("", "", "Section YPos", this.Parent.Parent.InternalUnitToString(NewSec.YPos));
										this.Parent.Parent.DTTObj.AddParameter("", "", "Section Height", this.Parent.Parent.InternalUnitToString(NewSec.Height));
									}

									if (Container!=null) {	
										// It's a report-subsection. Is it time to add it actually, or it will add it later when the container is ready?
										if (Container.SubSections==null) Container.SubSections=new ArrayList();
									    Container.SubSections.Add(NewSec);
									} else {
										NextPage.Sections.Add(NewSec);
									}

									// An overlay section is printed only in the first mastro box;
									// the box is marked full and the rest is discarded.
									if (NewSec.GetFlag(SF_OVERLAY)) {		// If the section has the overlay flag set, it is printed only in the first mastro box, beacuse it is rendered on the same position where it has been previously printed
										if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
											this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 553, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has Overlay flag set but it has been partially printed. Remaining part will NOT be printed anymore -> removing it from cache");
										}
									    curArptBoxCurrent.YFilledPosPrev=curArptBoxCurrent.YFilledPos;
									    curArptBoxCurrent.YFilledPos=curArptBoxCurrent.Height;

										NewSecState=null;
									    return true;
									}
									
									// After a partial print the page must stay, so rollback is
									// turned off.
									CanRollBack.set(false);		// Others Items can be inserted after current section => don't remove current page (nor continuation sections)! 

									// Move up all boxes inside the section 1+max border
									tmp=Int32.MaxValue;
									for (ABState_Enumerator2=NewSecState.BoxStates.GetEnumerator(); ABState_Enumerator2.MoveNext();) {
										ARptBox			ch2=(ARptBox)ABState_Enumerator2.Current;
										tmp=Math.Min(tmp, ch2.YPos);
									}
									for (ABState_Enumerator2=NewSecState.BoxStates.GetEnumerator(); ABState_Enumerator2.MoveNext();) {
										ARptBox		ch2=(ARptBox)ABState_Enumerator2.Current;
										ch2.YPos-=tmp;
									}
									NewSecState.Height-=NewSecState.PrevBottomBorder;
									NewSecState.Height-=tmp-NewSecState.PrevBottomBorder;
									NewSecState.SavedHeight=NewSecState.Height;

									// If column arrangement says the section does not fit, the
									// next mastro box is tried without marking this one full.
									if (!NewSec.ArrangeColumn()) continue;
								}
								Handled=true;
							} else {// The section has been truncated...
								// ...because in this Mastro Box remains less free height than we need for the full Section
								if (curArptBoxCurrent.YFilledPos+NewSec.Height>curArptBoxCurrent.Height) {
									NewSec.Height=curArptBoxCurrent.Height-curArptBoxCurrent.YFilledPos;
									// If the section has the HeightDynamic set to False and it contains only a box
									// with HeightDynamic set to False too, this means that NO ALIGNMENTS can be done
									// in the Section, but the box can Align.. in this case the section must
									// be clipped to the box!
									if (!NewSec.GetFlag(SF_KEEP_TOGETHER) && NewSec.BoxList.Count==1) {
										biggestBox=(ARptBox)NewSec.BoxList[0];
										if (!biggestBox.GetFlag(BF_OVERFLOW) && biggestBox.SubSections!=null && biggestBox.SubSections.Count>0 && biggestBox.Height<NewSec.Height) {
											tmp=NewSec.ParentSection.Height-biggestBox.ParentRptBox.Height;	// Height of the free space of the section!
											NewSec.Height=biggestBox.Height+tmp;
										}
									}
								}

								// Delete empty Section
								if (NewSec.GetFlag(SF_HIDEEMPTY) && NewSec.IsEmpty()) {
									NewSecState=null;
									NewSec=null;
									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
									    this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 554, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section is empty and it has the HideIfEmpty flag set -> Skipping");
									}
									if (NextRepState!=null && NextRepState.PrintedSomething==0 ) NextRepState.PrintedSomething=(NextPage!=null)?NextPage.PageNum:-1;
									return true;
								}

								// The fill position before this section is kept for a later
								// overlay.
								curArptBoxCurrent.YFilledPosPrev=curArptBoxCurrent.YFilledPos;
								// The fill advances by the height of the row. For a section in a
								// later column (XPos != 0), that is the tallest earlier section of
								// the same row. For example, heights 80 at XPos 0, 120 at XPos 200
								// and a new 100 advance the fill by 120.
								if (NewSec.ArrangeColumn()) {		// Check if still time to go...
									bidx=NewSec.Height;

									if (SContainer!=null && NewSec.XPos!=0) {
										for (int k=SContainer.Count-1; k>=0; k--) {
											ASection	Sj=(ASection)SContainer[k];
											if (((object)Sj.MastroBox)!=((object)NewSec.MastroBox)) break;
											bidx=Math.Max(bidx, Sj.Height);
											if (Sj.XPos==0) break;
										}

										if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS && NewSec.Height!=bidx) {
											this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 555, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has ColumnNumber!=1 -> Adapting MastroBox filling state to the maximum heigth of other sections in the current \"row\"");
											this.Parent.Parent.DTTObj.AddParameter("", "", "Section Height", this.Parent.Parent.InternalUnitToString(NewSec.Height));
											this.Parent.Parent.DTTObj.AddParameter("", "", "\"Row\" Height", this.Parent.Parent.InternalUnitToString(bidx));
										}
									}

									curArptBoxCurrent.YFilledPos+=bidx;
								}

								if (!NewSec.GetFlag(SF_OVERLAY)) {
									curArptBoxCurrent.YFilledPosPrev=curArptBoxCurrent.YFilledPos;
								}

								// The section printed completely, so no state is kept for later
								// pages.
								NewSecState=null;

								if (this.SectType==CS_GROUP_HEADER && NewSec.GetFlag(SF_GH_SHOWCHILDREN)) {		// Store DSE position in PermanentState object
									PSectionState PermSecState=(PSectionState)this.Parent.GetPermanentState(this.SectionID, this.Parent.DSE.GetCurrentPosition());
									if (PermSecState!=null && PermSecState.PageNum==-1) PermSecState.PageNum=NewSec.Parent.PageNum;
								}

								if (this.SectType==CS_GROUP_HEADER && this.GetFlag(SF_GH_NEWPAGE) && NextRepState!=null) {		// Store DSE position in PermanentState object
									if (this.Parent.DSE.IsMyGroupTime(this.GroupLevel, true, NextRepState.DSEState)) {
										this.GH_PageNum=NewSec.Parent.PageNum;
									}
									NewSec.GH_PageNum=this.GH_PageNum;
									
									PSectionState PermSecState=(PSectionState)this.Parent.GetPermanentState(this.SectionID, this.Parent.DSE.GetCurrentPosition(), false);
								    if (PermSecState!=null) {
										PermSecState.PageNum=NewSec.Parent.PageNum;
										PermSecState.GH_PageNum=NewSec.GH_PageNum;
								    } else {
										this.Parent.Parent.DTTObj.AddMsg(TYPE_CHECK_FAILURE, this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), CHECK_FAILURE, "CSection.FormatPage", "Section '"+this.Parent.Parent.Parent.GetObjName(this.SectionID)+"': Can't locate the PermanentState for a GH with ShowNewPage set");
									}
								}

								if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
									this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 556, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Fire OnAfterFormatting event");
								}
								// The placed ASection is exposed to OnAfterFormattingSection only
								// while the event runs.
								this.Parent.Parent.FormattingObj=NewSec;
								this.Parent.Parent.FormattingType=FT_SECTION_OBJ;
								ID=this.Parent.Parent.Parent.GetNewID2OldID(this.SectionID);
								this.Parent.Parent.Parent.Fire_OnAfterFormattingSection(ID);
								this.Parent.Parent.FormattingType=FT_NONE;
								this.Parent.Parent.FormattingObj=null;
								this.Parent.FormattingObj=null;

								if (NextRepState!=null && NextRepState.PrintedSomething==0 ) NextRepState.PrintedSomething=(NextPage!=null)?NextPage.PageNum:-1;

								if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
									this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 557, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Adding section to the page");
									this.Parent.Parent.DTTObj.AddParameter("", "", "Section YPos", this.Parent.Parent.InternalUnitToString(NewSec.YPos));
									this.Parent.Parent.DTTObj.AddParameter("", "", "Section Height", this.Parent.Parent.InternalUnitToString(NewSec.Height));
								}

								if (Container!=null) {
									// It's a report-subsection. Is it time to Add it actually, or it will Add it later when the container is ready?
									if (Container.SubSections==null) Container.SubSections=new ArrayList();
									Container.SubSections.Add(NewSec);
								} else {
									NextPage.Sections.Add(NewSec);
								}
								
								// Hiding is lifted by a group footer at or below the hidden level,
								// by a group header showing children at or below it, or by a
								// deeper header that hides its own children.
								if (NextRepState!=null && NextRepState.DSEState.HideGroupLevel!=-1) {
									bool	turnOnFlag=false;
									if (this.SectType==CS_GROUP_FOOTER && this.GroupLevel>=NextRepState.DSEState.HideGroupLevel) {
										turnOnFlag=true;
										if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
											this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 558, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": ShowChildren of one of previous GH sections is False,  this is a GF and its level is equal to the GH level -> Remove filtering. From now on sections will be shown");
										}
									} else if (this.SectType==CS_GROUP_HEADER) {
										if (NewSec.GetFlag(SF_GH_SHOWCHILDREN) && this.GroupLevel>=NextRepState.DSEState.HideGroupLevel) {
											turnOnFlag=true;
											if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
												this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 559, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": ShowChildren of one of previous GH sections is False,  this is a GH and its level is equal to the GH level -> Remove filtering. From now on sections will be shown");
											}
										} else if (!NewSec.GetFlag(SF_GH_SHOWCHILDREN) && this.GroupLevel>NextRepState.DSEState.HideGroupLevel) {
											turnOnFlag=true;
											if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
												this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 560, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": ShowChildren of one of previous GH sections is False,  my level is equal to the GH level -> Remove filtering. From now on sections will be shown");
											}
										}
									}
									
									if (turnOnFlag) NextRepState.DSEState.HideGroupLevel=-1;
								}
																
								// A header that hides its children then sets its own level, so
								// HideGroupLevel 1 and a level 2 header without show children ends
								// at 2.
								if (NextRepState!=null && this.SectType==CS_GROUP_HEADER && !NewSec.GetFlag(SF_GH_SHOWCHILDREN)) {
									NextRepState.DSEState.HideGroupLevel=this.GroupLevel;
									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 561, "CSection.FormatPage", "Section '"+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has ShowChildren flag set to False -> Adding filtering. From now on all sections with level below "+this.GroupLevel+" will be hidden");
									}
								}

								// New page after fills every box of the page without the empty
								// check.
								if (NewSec.GetFlag(SF_NEWPAGE_AFTER)) {
									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 562, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Flag NewPageBefore set -> Filling all boxes in the current page (except for PH or PF if they are in a box different from mine)");
									}
									this.FillAllReportsMastros(NextPage);
								}

								// After a full print, rollback is allowed again.
								CanRollBack.set(true);

								// A bottom-box section moves to the bottom of the mastro box and
								// fills it: a box of height 1000 and a section of 120 give YPos
								// 880.
								if (NewSec.GetFlag(SF_BOTTOMBOX)) {
									NewSec.YPos=curArptBoxCurrent.Height-NewSec.Height;
									curArptBoxCurrent.YFilledPos=curArptBoxCurrent.Height;
									if (!NewSec.GetFlag(SF_OVERLAY)) {
										curArptBoxCurrent.YFilledPosPrev=curArptBoxCurrent.YFilledPos;
									}
									if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
										this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 563, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Flag ShowBottomBox set -> Moving the section to the bottom of the Mastro box (YPos = "+this.Parent.Parent.InternalUnitToString(NewSec.YPos)+", MastroBoxHeight = "+this.Parent.Parent.InternalUnitToString(curArptBoxCurrent.Height)+")");
									}
									CanRollBack.set(false);
								}
								return true;
							}
						}
				    }

					// Nothing fitted here, so the next mastro box of the chain is tried.
					if (!Handled) {
						if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
							this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 564, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has not been printed. Trying next box in the mastro chain (if available)");
						}
						NewSec=null;
						StillMastrosToPrint=true;
					}

					// Outside containers, when rollback is allowed, the loop walks back over
					// trailing sections of this mastro box that have SF_KEEP_W_NEXT and belong to
					// different parent sections. Those sections are removed together with this
					// one, and the DSE is reset to the section before them.
					if (Container==null) {
					    if (StillMastrosToPrint && CanRollBack.get()) {
						    // Foreach CSection NPASection Section we rollback the last element of the page, top-downish
						    if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
							    this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 565, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has NOT been printed -> Kept in cache for next page");
						    }
						    ASection	lastSectioProbablyToKeepWithThis=null;

						    // The walk stops at the first section that does not qualify; reaching
						    // a different mastro box cancels the rollback.
						    for (StartIdx=NextPage.Sections.Count-1; StartIdx>=0; StartIdx--) {
							    ASection sec=(ASection)NextPage.Sections[StartIdx];
							    if (((object)sec.MastroBox)!=((object)curArptBoxCurrent)) {
								    lastSectioProbablyToKeepWithThis=null;
								    break;
							    }
							    if (((object)sec.ParentSection)!=((object)this) && sec.ParentSection.GetFlag(SF_KEEP_W_NEXT) && (lastSectioProbablyToKeepWithThis==null || ((object)lastSectioProbablyToKeepWithThis.ParentSection)!=((object)sec.ParentSection))) {
								    lastSectioProbablyToKeepWithThis=sec;
								    continue;
							    }
							    break;
						    }
						    // StartIdx moves to the first section to remove. For example, with
						    // [detail, keep-with-next header] the header at index 1 is removed;
						    // when every section qualifies StartIdx becomes 0 and nothing is
						    // removed.
						    if (lastSectioProbablyToKeepWithThis!=null) StartIdx++;

						    if (lastSectioProbablyToKeepWithThis!=null && StartIdx>0) {
							    if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
								    this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 566, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section has not been printed and previous instance of section "+this.Parent.Parent.Parent.GetObjName(lastSectioProbablyToKeepWithThis.ParentSection.SectionID)+" had the KeepWithNextSection flag set -> Removing that from the current page and storing it in cache with me (will print on next page)");
							    }
							    HasRollBacked.set(true);
							    // The box is marked full so nothing else goes on this page, and
							    // the DSE is moved back to the data of the section that stays.
							    curArptBoxCurrent.YFilledPos=curArptBoxCurrent.Height;
							    curArptBoxCurrent.YFilledPosPrev=curArptBoxCurrent.Height;

								ASection prevSection2=(ASection)NextPage.Sections[StartIdx-1];
							    this.Parent.DSE.SetCurrentPosition(prevSection2.DSEPosition);
							    NextRepState.DSEState.ActualPosition=prevSection2.DSEPosition;
							    NextPage.Sections.RemoveRange(StartIdx, NextPage.Sections.Count-StartIdx);	// Don't undelete-back stored section states : trash them.
							    NewSecState=null;
							    NewSec=null;
							    return true;
						    }	// Else go on with saving this page in the display buffer
					    }
					}

					// Each tried box is then marked full, so later sections go to the next box or
					// page; overlays keep the previous fill position.
					curArptBoxCurrent.YFilledPosPrev=curArptBoxCurrent.YFilledPos;
					curArptBoxCurrent.YFilledPos=curArptBoxCurrent.Height;
					if (NewSec!=null && !NewSec.GetFlag(SF_OVERLAY)) {
						curArptBoxCurrent.YFilledPosPrev=curArptBoxCurrent.YFilledPos;
					}
				}

				// The leftover is stored for the next page only when boxes remain or the section
				// has no design boxes; sub-report leftovers are not stored here.
				NewSecState.Reset();
				if (NewSecState.BoxStates.Count!=0 || this.BoxList.Count==0) {
				    if (Container==null) NextRepState.SectionStates.Add(NewSecState);
				} else {
					NewSecState=null;
				}
				return false;
			} else {
				if (this.Parent.Parent.DTTObj.MsgLevel>=LEVEL_CHECKS) {
					this.Parent.Parent.AddVerboseMsg(this.Parent.Parent.Parent.GetRTCGuid(this.SectionID), 567, "CSection.FormatPage", "Section "+this.Parent.Parent.Parent.GetObjName(this.SectionID)+": Section does NOT want to print (maybe is not the right time to do it and was not partially printed before)");
				}
				return true;
			}
			#endregion
		}

		/// <summary>
		/// Fills every mastro box of the page unconditionally.
		/// </summary>
		public void FillAllReportsMastros(APage NextPage) {
			FillAllReportsMastros(NextPage, false);
		}
		
		/// <summary>
		/// Collects the mastro boxes on this page of every visible, non page header/footer section
		/// of the report and marks them full. With flCheckEmpty it does nothing while all of them
		/// are still empty. Duplicates can occur when sections share boxes; they are set to the
		/// same value.
		/// </summary>
		public void FillAllReportsMastros(APage NextPage, bool flCheckEmpty) {
			ArrayList		MastroBoxesList=new ArrayList();

			// All sections of this report...
			for (int s2=0; s2<this.Parent.SectionsList.Count; s2++) {
				CSection		Sec2=(CSection)this.Parent.SectionsList[s2];
			    if (Sec2.SectType!=CS_PAGE_HEADER && Sec2.SectType!=CS_PAGE_FOOTER && Sec2.GetFlag(SF_VISIBLE) && Sec2.RendersInto!=null) {
					ArrayList MastroBoxes2=new ArrayList();
					Sec2.FindMastroBoxesInThisPage(MastroBoxes2, NextPage);
					IEnumerator	en=MastroBoxes2.GetEnumerator();
					while (en.MoveNext()) {
						MastroBoxesList.Add(en.Current);
					}
				}
			}

			if (flCheckEmpty) {
				bool	ok=true;
				IEnumerator	en=MastroBoxesList.GetEnumerator();
				while (en.MoveNext()) {
					ARptBox		ABox=(ARptBox)en.Current;
					// One box with content is enough to require filling all of them.
					if (ABox.YFilledPos!=0) {
						ok=false;
						break;
					}
				}
				if (ok) return;
			}
			
			IEnumerator	en2=MastroBoxesList.GetEnumerator();
			while (en2.MoveNext()) {
				ARptBox		ABox=(ARptBox)en2.Current;
				// Set the YFilledPos to the max for all boxes
				ABox.YFilledPos=ABox.Height;
				ABox.YFilledPosPrev=ABox.Height;
			}
		}

		// For each mastro page, checks all the MastroBoxes used by me. Add to the passed ArrayList all boxes in this page
		internal void FindMastroBoxesInThisPage(ArrayList MastroBoxesList, APage NextPage) {
			CRptBox			Box2=this.SearchMyCurrentBox(NextPage.ParentMastro);
			if (Box2==null) return;

			MastroBoxesList.Add(Box2);
			while (((object)Box2.PMastro)==((object)NextPage.ParentMastro)) {
				Box2=Box2.NextBox;
				if (Box2==null || MastroBoxesList.IndexOf(Box2)!=-1) break;		// Prevent infinite loop
				MastroBoxesList.Add(Box2);
			}

			// Check if the Arptb has not been filled completely yet
			for (int bB=0; bB<MastroBoxesList.Count; bB++) {
				CRptBox		mB=(CRptBox)MastroBoxesList[bB];
				ARptBox		cr=null;
				for (int k=0; k<NextPage.MastroBoxes.Count; k++) {
					if (((object)((ARptBox)NextPage.MastroBoxes[k]).ParentRptBox)==((object)mB)) {
						cr=(ARptBox)NextPage.MastroBoxes[k];
						break;
					}
				}

				// A runtime box is kept only while it has free height, or while an overlay section
				// can still reuse its previous position; otherwise it is removed and the index is
				// stepped back.
				if (cr!=null && (cr.YFilledPos<cr.Height || (GetFlag(SF_OVERLAY) && cr.YFilledPosPrev<cr.Height))) {
					MastroBoxesList[bB]=cr;
				} else {
					MastroBoxesList.RemoveAt(bB--);
				}
			}
		}

		/// <summary>
		/// Builds the printable ASection from a state. YPos is the mastro box's current fill
		/// position, so MastroBox must be set, and BoxList gets one empty slot per box state for
		/// FormatPage to fill.
		/// </summary>
		internal ASection GetASection(ASectionState NewSecState) {
			ASection	NewSec=new ASection();
			NewSec.ParentSection=this;
			NewSec.MastroBox=NewSecState.MastroBox;
			NewSec.XPos=0;		// ADD_ARRANGE
			NewSec.YPos=NewSecState.MastroBox.YFilledPos;
			NewSec.Height=NewSecState.Height;
			NewSec.InitFlags(NewSecState.GetFlags());
			NewSec.VisAttrIdx=NewSecState.VisAttrIdx;
			NewSec.ColSpace=NewSecState.ColSpace;
			NewSec.NumCol=NewSecState.NumCol;
			NewSec.GH_DSEPos=NewSecState.GH_DSEPos;
			NewSec.PageChanged=NewSecState.PageChanged;		// Needed for React on NaN Values with paginated areas
			NewSec.ClassName=NewSecState.ClassName;

			// A state without a report state takes the DSE position straight from the report's
			// DSE.
			if (NewSecState.Parent!=null) {
				NewSec.DSEPosition=NewSecState.Parent.DSEState.ActualPosition;
			} else {
				NewSec.DSEPosition=NewSecState.ParentSection.Parent.DSE.GetCurrentPosition();		// If the section is not in a report (but in a report subsection...)
			}
			NewSec.GetRD3Ident();

			IDREGlb.SetArraySize(NewSec.BoxList, NewSecState.BoxStates.Count);

			return NewSec;
		}

		/// <summary>
		/// Builds a fresh runtime state from design values. NumCol is left at 0 so the design
		/// NumCol applies. For a new-page group header it records the group's start DSE position
		/// and ensures a permanent state exists for the current position. Flags saved in a matching
		/// permanent state replace the design flags.
		/// </summary>
		internal ASectionState GetASectionState(AReportState NextRepState) {
			ASectionState	NewSecState=new ASectionState();
			NewSecState.Parent=NextRepState;		// To draw in the correct Mastro Box
			NewSecState.ParentSection=this;
			NewSecState.Height=Height;
			NewSecState.InitFlags(GetFlags());
			NewSecState.VisAttrIdx=VisAttrIdx;
			NewSecState.ColSpace=ColSpace;
			NewSecState.NumCol=0;
			NewSecState.ClassName=ClassName;

			if (this.SectType==CS_GROUP_HEADER && GetFlag(SF_GH_NEWPAGE) && NextRepState!=null)  {		// Store DSE position in PermanentState object
				// GH_DSEPos changes only at a new group, so each page of that group carries the
				// same start position.
				if (this.Parent.DSE.IsMyGroupTime(this.GroupLevel, true, NextRepState.DSEState)) {
					this.GH_DSEPos=NextRepState.DSEState.ActualPosition;
				}
				NewSecState.GH_DSEPos=this.GH_DSEPos;
						
				PSectionState PermSecState=this.Parent.GetPermanentState(this.SectionID, this.Parent.DSE.GetCurrentPosition());
				// A missing permanent state is created with the current DSE position, the current
				// flags and the group start position.
				if (PermSecState==null) {
					PermSecState=new PSectionState();
					Parent.PermStatesList.Add(PermSecState);
					PermSecState.SectionID=this.SectionID;
					PermSecState.DSECurrentPosition=this.Parent.DSE.GetCurrentPosition();
					PermSecState.Flags=GetFlags();
					PermSecState.GH_DSECurrentPosition=NewSecState.GH_DSEPos;
				}
			}
			
			// Apply to new instances of the band the formatting flags from permanent states
			PSectionState PermState=this.Parent.GetPermanentState(NewSecState);
			if (PermState!=null) {
				NewSecState.InitFlags(PermState.Flags);
			}
			
			return NewSecState;
		}

		/// <summary>
		/// Stores the flag word as given, with no RoleFlag masking.
		/// </summary>
		public void InitFlags(int vFlags) {
			this.Flags = vFlags;
		}

		/// <summary>
		/// Strips SF_VISIBLE when RoleFlag lacks the role bit: RoleFlag 0 with Flags 65536|131072
		/// returns 131072.
		/// </summary>
		public int GetFlags() {
			int aF = this.Flags;
			if ((this.RoleFlag & ROLE_SECT_FLAGS_CHANGE) == 0) {
				aF &= (~SF_VISIBLE);
			}
			return aF;
		}

		/// <summary>
		/// Only SF_VISIBLE depends on RoleFlag; every other flag is a plain bit test.
		/// </summary>
		public bool GetFlag(int FlagIdx) {
			if (FlagIdx==SF_VISIBLE && (this.RoleFlag & ROLE_SECT_FLAGS_CHANGE) == 0) {		// Temporary until we don't have BTRole fully functional
				return false;
			} else {
				return ((this.Flags & FlagIdx) != 0);
			}
		}

		/// <summary>
		/// Without the role bit, SF_VISIBLE is also cleared in the stored word, so it stays off
		/// even if the role bit is set later, until InitFlags restores it.
		/// </summary>
		public void SetFlag(int FlagIdx, bool newVal) {
			if (newVal == true) {
				this.Flags |= FlagIdx;
			} else {
				this.Flags &= (~FlagIdx);
			}
			if ((this.RoleFlag & ROLE_SECT_FLAGS_CHANGE) == 0) {
				this.Flags &= (~SF_VISIBLE);
			}
		}

		/// <summary>
		/// Applies the same role value to every design box of the section.
		/// </summary>
		public void SetRoleFlag(int newVal) {
			this.RoleFlag = newVal;
			for (int i = 0; i < this.BoxList.Count; i++) {
				((CRptBox)this.BoxList[i]).SetRoleFlag(newVal);
			}
		}

		/// <summary>
		/// Compares by reference: true for this section, one of its boxes, or a span of one of its
		/// boxes; deeper objects are not searched.
		/// </summary>
		public bool IsChildOf(object Cobj) {
			if (Cobj == this) {
				return true;
			} else {
				for (int i = 0; i < this.BoxList.Count; i++) {
					CRptBox aB = (CRptBox)this.BoxList[i];
					if (aB == Cobj) {
						return true;
					} else {
						for (int j = 0; j < aB.SpanList.Count; j++) {
							CRptSpan s = (CRptSpan)aB.SpanList[j];
							if (s == Cobj) {
								return true;
							}
						}
					}
				}
				return false;
			}
		}
	}
}
