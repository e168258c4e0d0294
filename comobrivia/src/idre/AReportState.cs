using System;
using System.Collections;

namespace com.obrivia.idre
{
	/// <summary>
	/// @exclude
	/// AReportState.java
	/// </summary>
	[Serializable]
	public sealed class AReportState
	{
		internal APage Parent;                      // parent report out (APreview)
		internal CReport ParentReport;              // parent report
		internal ADSEState DSEState;                // state of DSE component
		internal bool PrintPHPF;                    // print Page Header Page Footer?
		/// <summary>
		/// An int, not a bool; 0 means nothing printed yet.
		/// </summary>
		internal int PrintedSomething;              // 1 if we printed something
		internal ArrayList SectionStates = new ArrayList();		// SectionState objects
		public AReportState()
		{
			Parent              = null;
			ParentReport        = null;
			DSEState            = null;
			PrintPHPF           = true;
			PrintedSomething    = 0;
		}
		
		/// <summary>
		/// A SectionState is the state object of a section in the reportstate.
		/// SectionState objects are never used globally, only within the
		/// space of one report out. DEPRECTED - ONLY USED BY OLDER OUTPUTS
		/// </summary>
		public ASectionState GetState(CSection Sec)
		{
			// Walks the list in insertion order; if several states share one section, the first
			// one added wins.
			IEnumerator Iterator = this.SectionStates.GetEnumerator();
			while (Iterator.MoveNext())
			{
				ASectionState State = (ASectionState) Iterator.Current;
				// Matches by reference, not by Equals, so only the exact section object that was
				// stored is found.
				if ((object) State.ParentSection == (object) Sec) return State;
			}
			// Null when no state was stored for this section, including when Sec is null and no
			// state has a null parent.
			return null;
		}
	}
}
