/*
 * Holds the working state of a section while it is being formatted: its height, flags, column
 * settings and the ARptBox states of its boxes, plus snapshots for undoing a width adaptation.
 * Arrange snapshots the boxes, reduces the column count when the available column is much narrower
 * than at design time, and hands the width difference to CBoxArranger. Reset restores the snapshot
 * widths and positions. CopyFrom builds a state from another one, taking its flags from the
 * report's permanent state when one exists, and object lookup also searches the formatting objects
 * of enclosing reports.
 */
using System;
using System.Collections;

namespace com.obrivia.idre
{
[Serializable()]
public sealed class ASectionState
{
	internal AReportState Parent;
	internal CSection ParentSection;
	internal ARptBox MastroBox;
	internal int Height;
	private int Flags;
	internal int VisAttrIdx;
	internal int ColSpace;
	internal int NumCol;
	/// <summary>
	/// Height saved by Arrange for Reset; -1 means no height has been saved.
	/// </summary>
	internal int SavedHeight;
	internal int PrevBottomBorder;
	internal bool Reprint;
	internal int GH_DSEPos;
	internal int GH_PageNum;
	internal bool PageChanged;
	internal string ClassName;
	internal string RD3IdentName;
	internal System.Collections.ArrayList BoxStates;
	/// <summary>
	/// Copies of BoxStates taken by Arrange, matched back to the live boxes by ParentRptBox in
	/// Reset.
	/// </summary>
	internal System.Collections.ArrayList SavedBoxStates;

	public ASectionState()
	{
		BoxStates = new System.Collections.ArrayList();
		SavedBoxStates = new System.Collections.ArrayList();
		Parent = null;
		ParentSection = null;
		MastroBox = null;
		Flags = 0;
		VisAttrIdx = -1;
		Height = 0;
		ColSpace = 0;
		NumCol = 0;
		SavedHeight = -1;
		PrevBottomBorder = 0;
		Reprint = false;
		PageChanged = false;
		ClassName = "";
		GH_DSEPos = -1;
		GH_PageNum = -1;
	}

	/// <summary>
	/// Parent must already be set, because the permanent state is looked up through it. Flags come
	/// from the source, masked by GetFlags, unless a permanent state exists, in which case its
	/// flags win. Only source boxes with flag 0x10000 are deep-copied, and they are appended to any
	/// boxes already held.
	/// </summary>
	public void CopyFrom(ASectionState Src)
	{
		ParentSection = Src.ParentSection;
		MastroBox = Src.MastroBox;
		Height = Src.Height;
		InitFlags(Src.GetFlags());
		VisAttrIdx = Src.VisAttrIdx;
		NumCol = Src.NumCol;
		ColSpace = Src.ColSpace;
		PrevBottomBorder = Src.PrevBottomBorder;
		PageChanged = Src.PageChanged;
		ClassName = Src.ClassName;
		PSectionState pSect;
		pSect = Parent.ParentReport.GetPermanentState(this);
		if (pSect != null)
		{
			InitFlags(pSect.Flags);
		}
		System.Collections.IEnumerator E;
		E = Src.BoxStates.GetEnumerator();
		while (E.MoveNext())
		{
			ARptBox rb;
			rb = (ARptBox)E.Current;
			if (rb.GetFlag(0x10000))
			{
				ARptBox newRB;
				newRB = new ARptBox();
				newRB.CopyFrom(rb);
				BoxStates.Add(newRB);
			}
		}
	}

	public bool IsEmpty()
	{
		System.Collections.IEnumerator E;
		E = BoxStates.GetEnumerator();
		while (E.MoveNext())
		{
			ARptBox b;
			b = (ARptBox)E.Current;
			if (!b.IsEmpty())
			{
				return false;
			}
		}
		return true;
	}

	public object FindObject(object Cobj)
	{
		int J;
		if (Cobj == (object)ParentSection)
		{
			return this;
		}
		System.Collections.IEnumerator E;
		E = BoxStates.GetEnumerator();
		while (E.MoveNext())
		{
			ARptBox box;
			box = (ARptBox)E.Current;
			if ((object)box.ParentRptBox == Cobj)
			{
				return box;
			}
			for (J = 0; J < box.Spans.Count; J++)
			{
				ARptSpan s;
				s = (ARptSpan)box.Spans[J];
				if (s != null && (object)s.ParentRptSpan == Cobj)
				{
					return (ARptSpan)box.Spans[J];
				}
			}
		}
		// If nothing matches here, this climbs to each enclosing report through its parent box and
		// asks that report's formatting object. It stops at the top or at a report with no
		// formatting object.
		for (CReport report = ParentSection.Parent; report.ParentBox != null;)
		{
			CReport newReport;
			newReport = report.ParentBox.PSection.Parent;
			if (newReport.FormattingObj == null)
			{
				break;
			}
			object ret;
			ret = newReport.FormattingObj.FindObject(Cobj);
			if (ret != null)
			{
				return ret;
			}
			report = report.ParentBox.PSection.Parent;
		}
		return null;
	}

	public void SetHeight(double newVal)
	{
		CBook @ref;
		@ref = ParentSection.Parent.Parent;
		Height = @ref.ConvertToInternalValue(newVal);
	}

	public void SetColSpace(double newVal)
	{
		CBook @ref;
		@ref = ParentSection.Parent.Parent;
		ColSpace = @ref.ConvertToInternalValue(newVal);
	}

	public double GetHeight()
	{
		CBook @ref;
		@ref = ParentSection.Parent.Parent;
		return @ref.ConvertFromInternalValue(Height);
	}

	public double GetColSpace()
	{
		CBook @ref;
		@ref = ParentSection.Parent.Parent;
		return @ref.ConvertFromInternalValue(ColSpace);
	}

	/// <summary>
	/// The position is the master box's filled position; -1 is returned unconverted when there is
	/// no master box.
	/// </summary>
	public double GetYPos()
	{
		CBook @ref;
		@ref = ParentSection.Parent.Parent;
		if (MastroBox != null)
		{
			return @ref.ConvertFromInternalValue(MastroBox.YFilledPos);
		}
		return -1;
	}

	public void InitFlags(int vFlags)
	{
		Flags = vFlags;
	}

	public int GetFlags()
	{
		int ret;
		ret = Flags;
		if ((ParentSection.RoleFlag & 2) == 0)
		{
			ret &= ~0x10000;
		}
		return ret;
	}

	public bool GetFlag(int FlagIdx)
	{
		if (FlagIdx == 0x10000 && (ParentSection.RoleFlag & 2) == 0)
		{
			return false;
		}
		return ((Flags & FlagIdx) != 0);
	}

	public void SetFlag(int FlagIdx, bool newVal)
	{
		if (newVal)
		{
			Flags = Flags | FlagIdx;
		}
		else
		{
			Flags = Flags & ~FlagIdx;
		}
		if ((ParentSection.RoleFlag & 2) == 0)
		{
			Flags = Flags & ~0x10000;
		}
	}

	/// <summary>
	/// Space below the lowest box with flag 0x10000. Height 500 with box bottoms at 300 and 420
	/// gives 80; with no such box the result is the whole Height.
	/// </summary>
	public int GetBottomBorder()
	{
		int tMaxPos;
		tMaxPos = 0;
		System.Collections.IEnumerator E;
		E = BoxStates.GetEnumerator();
		while (E.MoveNext())
		{
			ARptBox rb;
			rb = (ARptBox)E.Current;
			if (rb.GetFlag(0x10000))
			{
				tMaxPos = System.Math.Max(tMaxPos, rb.YPos + rb.Height);
			}
		}
		return Height - tMaxPos;
	}

	public void Arrange()
	{
		SavedBoxStates.Clear();
		if (NumCol == 0)
		{
			NumCol = ParentSection.NumCol;
		}
		if (BoxStates.Count == 0)
		{
			// With no boxes nothing is snapshotted, so this call gives Reset nothing new to
			// restore.
			return;
		}
		SavedHeight = Height;
		System.Collections.IEnumerator E;
		E = BoxStates.GetEnumerator();
		while (E.MoveNext())
		{
			ARptBox rb;
			rb = (ARptBox)E.Current;
			ARptBox savedRb;
			savedRb = new ARptBox();
			savedRb.CopyFrom(rb, false, false);
			SavedBoxStates.Add(savedRb);
		}
		CBook book;
		book = ParentSection.Parent.Parent;
		int wantedWidth;
		// wantedWidth is the design column width of the section's render target; colWidth is the
		// width now available in MastroBox.
		wantedWidth = (int)((double)(ParentSection.RendersInto.Width - (ParentSection.NumCol - 1) * ParentSection.ColSpace) / (double)ParentSection.NumCol);
		int colWidth;
		colWidth = (int)((double)(MastroBox.Width - (NumCol - 1) * ColSpace) / (double)NumCol);
		// Integer percentage shortfall. For example, design width 1000 with 3 columns and ColSpace
		// 50 gives wantedWidth 300. An actual width of 700 gives colWidth 200 and a shortfall of
		// 33, which is over 20, so NumCol becomes (700 + 50) / (300 + 50) = 2. This only applies
		// while NumCol and ColSpace still match the design.
		if ((wantedWidth - colWidth) * 100 / wantedWidth > 20 && ParentSection.NumCol == NumCol && ParentSection.ColSpace == ColSpace)
		{
			int newNumCol;
			newNumCol = (MastroBox.Width + ColSpace) / (wantedWidth + ColSpace);
			if (newNumCol < 1)
			{
				newNumCol = 1;
			}
			if (NumCol != newNumCol && book.DTTObj.MsgLevel >= 4)
			{
				book.AddVerboseMsg(book.Parent.GetRTCGuid(ParentSection.SectionID), 0x28a, "ASectionState.Arrange", "Section " + book.Parent.GetObjName(ParentSection.SectionID) + ": Section width is smaller than design time by more than 20% -> Suppressing columns (from " + NumCol + " to " + newNumCol + ", OrigColWidth = " + book.InternalUnitToString(wantedWidth) + ", NewColWidth = " + book.InternalUnitToString(colWidth) + ")");
			}
			NumCol = newNumCol;
		}
		// Recomputed with the possibly reduced NumCol; in the example, (700 - 50) / 2 = 325, so dw
		// is -25.
		colWidth = (int)((double)(MastroBox.Width - (NumCol - 1) * ColSpace) / (double)NumCol);
		int dw;
		dw = wantedWidth - colWidth;
		if (dw == 0)
		{
			return;
		}
		if (book.DTTObj.MsgLevel >= 4)
		{
			book.AddVerboseMsg(book.Parent.GetRTCGuid(ParentSection.SectionID), 0x1f9, "ASectionState.Arrange", "Section " + book.Parent.GetObjName(ParentSection.SectionID) + ": Section width is different from design time -> Adapting section's content -> DeltaWidth = " + book.InternalUnitToString(dw));
		}
		System.Collections.ArrayList List;
		List = new System.Collections.ArrayList();
		int I;
		for (I = 0; I < BoxStates.Count; I++)
		{
			List.Add(BoxStates[I]);
		}
		CBoxArranger Arr;
		Arr = new CBoxArranger();
		Arr.BookObj = book;
		Arr.Init(List, dw, 0, new CRect(0, 0, colWidth, Height));
		int minWidth;
		// Minimum box width for the arranger: 100, or 254 when the book's UM is 2.
		minWidth = 100;
		if (ParentSection.Parent.Parent.UM == 2)
		{
			minWidth = 254;
		}
		Arr.Arrange(minWidth);
		Arr.Apply(true);
	}

	/// <summary>
	/// Undoes Arrange. It restores the saved height, drops each box's span division list, and
	/// restores width and XPos from the snapshot with the same ParentRptBox. Height and YPos are
	/// restored only when flag 0x80000 is set. The snapshot list is emptied, but SavedHeight is
	/// kept.
	/// </summary>
	public void Reset()
	{
		if (SavedHeight > -1)
		{
			Height = SavedHeight;
		}
		System.Collections.IEnumerator F;
		F = BoxStates.GetEnumerator();
		while (F.MoveNext())
		{
			ARptBox b1;
			b1 = (ARptBox)F.Current;
			if (b1.SpanDivList != null)
			{
				b1.SpanDivList = null;
			}
			System.Collections.IEnumerator E;
			E = SavedBoxStates.GetEnumerator();
			while (E.MoveNext())
			{
				ARptBox b2;
				b2 = (ARptBox)E.Current;
				if (b2.ParentRptBox == b1.ParentRptBox)
				{
					b1.Width = b2.Width;
					b1.XPos = b2.XPos;
					if (GetFlag(0x80000))
					{
						b1.Height = b2.Height;
						b1.YPos = b2.YPos;
					}
					break;
				}
			}
		}
		SavedBoxStates.Clear();
	}

	/// <summary>
	/// Same identity scheme as ASection.GetRD3Ident, cached on the first call.
	/// </summary>
	public string GetRD3Ident()
	{
		if (RD3IdentName == null)
		{
			RD3IdentName = "sec:S" + ParentSection.SectionID + "R" + (ParentSection.SectType != 4 ? (ParentSection.Parent.DSE.GetCurrentPosition()).ToString() : ParentSection.Parent.DSE.GetRowId());
			if (ParentSection.Parent.ParentBox != null)
			{
				RD3IdentName += ":";
				CRptBox ps;
				ps = ParentSection.Parent.ParentBox;
				while (ps != null && ps.PSection.Parent != null)
				{
					RD3IdentName = RD3IdentName + "R" + (ps.PSection.SectType != 4 ? (ps.PSection.Parent.DSE.GetCurrentPosition()).ToString() : ps.PSection.Parent.DSE.GetRowId());
					ps = ps.PSection.Parent.ParentBox;
					if (ps != null)
					{
						RD3IdentName += "B" + ps.BoxID;
					}
				}
			}
			RD3IdentName = RD3IdentName + ":" + MastroBox.ParentRptBox.PMastro.Parent.FrIndex + ":" + MastroBox.ParentRptBox.PMastro.Parent.Parent.ParentS.Parent.FormIdx;
		}
		return RD3IdentName;
	}
}
}
