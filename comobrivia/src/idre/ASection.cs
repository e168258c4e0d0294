/*
 * Holds one laid-out instance of a report section, placed on a page or inside a parent box (the
 * MastroBox), with its position, height, column settings and the report boxes placed in it. Layout
 * code places it into columns with ArrangeColumn. When the page runs out of room, SplitSubSection
 * moves the boxes that still fit into a new copy attached to the output box and leaves the rest
 * here for the next page. Lookups climb through MastroBox.ParentSect to enclosing sections and the
 * page. For incremental rendering, each instance builds a cached identity string, compares itself
 * with the instance of the same identity on a previous page, writes an XML insert or change node,
 * then lets its boxes do the same.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.obrivia.idre
{
[Serializable()]
public sealed class ASection
{
	/// <summary>
	/// Page that owns the section directly; when it is null, GetPage finds the page by climbing
	/// through MastroBox.ParentSect.
	/// </summary>
	internal APage Parent;
	internal CSection ParentSection;
	/// <summary>
	/// XPos, YPos, Height and ColSpace are in the book's internal units; the Get and Set methods
	/// convert them through the CBook reached as ParentSection.Parent.Parent.
	/// </summary>
	internal int XPos;
	internal int YPos;
	internal int Height;
	/// <summary>
	/// Bit flags. Bit 0x10000 is hidden by GetFlags and GetFlag, and cleared by SetFlag, whenever
	/// the design section lacks role bit 2.
	/// </summary>
	private int Flags;
	internal int VisAttrIdx;
	internal int ColSpace;
	internal int NumCol;
	/// <summary>
	/// Box this section is laid out in. Its Width, split into NumCol columns separated by ColSpace,
	/// gives the section's column width, and its LastColumnUsed counter is shared by successive
	/// ArrangeColumn calls.
	/// </summary>
	internal ARptBox MastroBox;
	internal int DSEPosition;
	internal int GH_DSEPos;
	internal int GH_PageNum;
	internal bool PageChanged;
	internal string ClassName;
	/// <summary>
	/// Cached result of GetRD3Ident; it stays null until first requested.
	/// </summary>
	internal string RD3IdentName;
	internal System.Collections.ArrayList BoxList;

	public ASection()
	{
		BoxList = new System.Collections.ArrayList();
		Parent = null;
		ParentSection = null;
		MastroBox = null;
		XPos = 0;
		YPos = 0;
		Height = 0;
		Flags = 0;
		DSEPosition = -1;
		VisAttrIdx = -1;
		ColSpace = 0;
		NumCol = 0;
		PageChanged = false;
		ClassName = "";
		GH_DSEPos = -1;
		GH_PageNum = -1;
	}

	/// <summary>
	/// Copies layout fields and references but not BoxList or RD3IdentName, so the copy keeps its
	/// own box list and builds its own identity.
	/// </summary>
	public void CopyFrom(ASection Src)
	{
		Parent = Src.Parent;
		ParentSection = Src.ParentSection;
		XPos = Src.XPos;
		YPos = Src.YPos;
		Height = Src.Height;
		Flags = Src.Flags;
		VisAttrIdx = Src.VisAttrIdx;
		ColSpace = Src.ColSpace;
		NumCol = Src.NumCol;
		MastroBox = Src.MastroBox;
		DSEPosition = Src.DSEPosition;
		GH_DSEPos = Src.GH_DSEPos;
		GH_PageNum = Src.GH_PageNum;
		PageChanged = Src.PageChanged;
		ClassName = Src.ClassName;
	}

	public void SetHeight(double newVal)
	{
		CBook @ref;
		@ref = ParentSection.Parent.Parent;
		Height = @ref.ConvertToInternalValue(newVal);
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

	public double GetYPos()
	{
		CBook @ref;
		@ref = ParentSection.Parent.Parent;
		return @ref.ConvertFromInternalValue(YPos);
	}

	/// <summary>
	/// True only when no non-null box has flag 0x10000 set; an empty list gives true.
	/// </summary>
	public bool ContainsBoxes()
	{
		int I;
		for (I = 0; I < BoxList.Count; I++)
		{
			if (BoxList[I] != null && ((ARptBox)BoxList[I]).GetFlag(0x10000))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A null slot counts as unfinished, while an empty list counts as fully printed.
	/// </summary>
	public bool IsFullyPrinted()
	{
		int I;
		for (I = 0; I < BoxList.Count; I++)
		{
			if (BoxList[I] == null || !((ARptBox)BoxList[I]).IsFullyPrinted())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Null slots are ignored, so a list holding only nulls counts as empty.
	/// </summary>
	public bool IsEmpty()
	{
		int I;
		for (I = 0; I < BoxList.Count; I++)
		{
			if (BoxList[I] != null && !((ARptBox)BoxList[I]).IsEmpty())
			{
				return false;
			}
		}
		return true;
	}

	public ARptBox GetAsARptBox()
	{
		ARptBox ret;
		ret = new ARptBox();
		ret.XPos = XPos;
		ret.YPos = YPos;
		ret.Height = Height;
		// Column width. For example, MastroBox.Width 1000, NumCol 3 and ColSpace 50 give (1000 -
		// 100) / 3 = 300. MastroBox must be set.
		ret.Width = (int)((double)(MastroBox.Width - (NumCol - 1) * ColSpace) / (double)NumCol);
		ret.VisAttrIdx = (short)VisAttrIdx;
		if (GetFlag(65536))
		{
			ret.InitFlags(65536);
		}
		ret.ParentSect = this;
		return ret;
	}

	/// <summary>
	/// Maps a design-time object to its laid-out counterpart. The design section returns this
	/// section, a design box returns its ARptBox, and a design span returns its ARptSpan. If
	/// nothing here matches, the search continues in the enclosing section through
	/// MastroBox.ParentSect, ending with null at the top.
	/// </summary>
	public object FindObject(object Cobj)
	{
		int J;
		if (Cobj == (object)ParentSection)
		{
			return this;
		}
		int I;
		for (I = 0; I < BoxList.Count; I++)
		{
			ARptBox box;
			box = (ARptBox)BoxList[I];
			if ((object)box.ParentRptBox == Cobj)
			{
				return box;
			}
			for (J = 0; J < box.Spans.Count; J++)
			{
				if (box.Spans[J] != null && (object)((ARptSpan)box.Spans[J]).ParentRptSpan == Cobj)
				{
					return box.Spans[J];
				}
			}
		}
		if (MastroBox != null && MastroBox.ParentSect != null)
		{
			return MastroBox.ParentSect.FindObject(Cobj);
		}
		return null;
	}

	/// <summary>
	/// Replaces all flags as given, without the role-bit masking that SetFlag applies.
	/// </summary>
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
	/// Places this section in the next free column of MastroBox. It returns true when that filled
	/// the last column, and then resets the shared counter to 0. With width 1000, 3 columns and
	/// ColSpace 50, columns are 300 wide, so XPos becomes 0, 350 and then 700 on successive calls,
	/// with the third call returning true.
	/// </summary>
	public bool ArrangeColumn()
	{
		int ColWidth;
		ColWidth = (int)((double)(MastroBox.Width - (NumCol - 1) * ColSpace) / (double)NumCol);
		XPos = MastroBox.LastColumnUsed * (ColWidth + ColSpace);
		MastroBox.LastColumnUsed++;
		if (MastroBox.LastColumnUsed >= NumCol)
		{
			MastroBox.LastColumnUsed = 0;
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Returns the owning page, climbing through enclosing sections when this one is nested. The
	/// loop expects some ancestor reached through MastroBox.ParentSect to have Parent set.
	/// </summary>
	public APage GetPage()
	{
		if (Parent != null)
		{
			return Parent;
		}
		APage p;
		p = null;
		ASection sect;
		sect = this;
		while (p == null)
		{
			sect = sect.MastroBox.ParentSect;
			p = sect.Parent;
		}
		return p;
	}

	/// <summary>
	/// Splits this section across a page break; inside this method MastroBox is the parameter, not
	/// the field. A box moves to a new section when its bottom, offset by the box's filled
	/// position, OutBox.YPos and this section's YPos, lies within MastroBox.Height. A box that does
	/// not fit may be split by SplitSubBox; otherwise it stays here, moved up by the height moved
	/// out so far. Returns true only when at least one box moved.
	/// </summary>
	internal bool SplitSubSection(ARptBox MastroBox, ARptBox OutBox)
	{
		CBook book;
		book = ParentSection.Parent.Parent;
		// Flag 0x80000, named KeepTogether in the log text, forbids splitting, so the section
		// stays whole and false is returned.
		if (GetFlag(0x80000))
		{
			if (book != null && book.DTTObj.MsgLevel >= 4)
			{
				book.AddVerboseMsg(book.Parent.GetRTCGuid(ParentSection.SectionID), 0x1f4, "ASection.SplitSubSection", "Section " + book.Parent.GetObjName(ParentSection.SectionID) + ": Section has KeepTogether flag set thus can NOT be divided -> This sub-section will remain a single piece");
			}
			return false;
		}
		ASection outSect;
		outSect = new ASection();
		outSect.CopyFrom(this);
		// The copy starts at zero height and grows to the lowest bottom among the boxes moved into
		// it.
		outSect.Height = 0;
		bool keepTogether2Sub;
		keepTogether2Sub = false;
		int I;
		for (I = 0; I < BoxList.Count; I++)
		{
			ARptBox box;
			box = (ARptBox)BoxList[I];
			// Fit test that sums the nested offsets down to the box bottom. For example,
			// YFilledPos 600, OutBox.YPos 0, YPos 100, box YPos 50 and box Height 200 give 950,
			// which fits a MastroBox.Height of 1000.
			if (MastroBox.YFilledPos + OutBox.YPos + YPos + box.YPos + box.Height <= MastroBox.Height)
			{
				// RemoveAt followed by I-- keeps the index on the element that slid into this
				// slot.
				BoxList.RemoveAt(I--);
				outSect.BoxList.Add(box);
				box.ParentSect = outSect;
				outSect.Height = System.Math.Max(outSect.Height, box.YPos + box.Height);
				if (book != null && book.DTTObj.MsgLevel >= 4)
				{
					book.AddVerboseMsg(book.Parent.GetRTCGuid(box.ParentRptBox.BoxID), 0x1f5, "ASection.SplitSubSection", "Sub-Box " + book.Parent.GetObjName(box.ParentRptBox.BoxID) + ": Sub-Box formatted successfully");
					book.DTTObj.AddParameter("", "", "Box XPos", book.InternalUnitToString(box.XPos));
					book.DTTObj.AddParameter("", "", "Box YPos", book.InternalUnitToString(box.YPos));
					book.DTTObj.AddParameter("", "", "Box Width", book.InternalUnitToString(box.Width));
					book.DTTObj.AddParameter("", "", "Box Height", book.InternalUnitToString(box.Height));
				}
			}
			else
			{
				// Once a box with sub-sections has been offered for splitting, keepTogether2Sub
				// blocks splitting of any later box that does not fit.
				if (!keepTogether2Sub)
				{
					keepTogether2Sub = box.SubSections != null && box.SubSections.Count > 0;
					// A successful split that leaves the box with sub-sections keeps it here,
					// while one that leaves none removes it; either way, the upward shift below is
					// skipped.
					if (box.SplitSubBox(MastroBox, outSect, OutBox.YPos))
					{
						if (box.SubSections != null && box.SubSections.Count != 0)
						{
							continue;
						}
						else
						{
							BoxList.RemoveAt(I--);
							continue;
						}
					}
					else
					{
						if (book != null && book.DTTObj.MsgLevel >= 4)
						{
							book.AddVerboseMsg(book.Parent.GetRTCGuid(box.ParentRptBox.BoxID), 0x1f6, "ASection.SplitSubSection", "Sub-Box " + book.Parent.GetObjName(box.ParentRptBox.BoxID) + ": Sub-Box can't be placed on the box and can NOT be split -> Storing in the cache for next page");
							book.DTTObj.AddParameter("", "", "Box YPos", book.InternalUnitToString(box.YPos));
							book.DTTObj.AddParameter("", "", "Box Height", book.InternalUnitToString(box.Height));
							book.DTTObj.AddParameter("", "", "MastroBox Height", book.InternalUnitToString(MastroBox.Height));
							book.DTTObj.AddParameter("", "", "Section YPos", book.InternalUnitToString(YPos));
						}
					}
				}
				else
				{
					if (book != null && book.DTTObj.MsgLevel >= 4)
					{
						book.AddVerboseMsg(book.Parent.GetRTCGuid(box.ParentRptBox.BoxID), 0x1f6, "ASection.SplitSubSection", "Sub-Box " + book.Parent.GetObjName(box.ParentRptBox.BoxID) + ": Sub-Box can't be placed on the box and can NOT be split -> Storing in the cache for next page");
						book.DTTObj.AddParameter("", "", "Box YPos", book.InternalUnitToString(box.YPos));
						book.DTTObj.AddParameter("", "", "Box Height", book.InternalUnitToString(box.Height));
						book.DTTObj.AddParameter("", "", "MastroBox Height", book.InternalUnitToString(MastroBox.Height));
						book.DTTObj.AddParameter("", "", "Section YPos", book.InternalUnitToString(YPos));
					}
				}
				// Boxes left behind move up by the height already moved out, so they start nearer
				// the top of the next piece.
				box.YPos = box.YPos - outSect.Height;
			}
		}
		// The split is committed only when something moved: the copy joins OutBox, OutBox grows to
		// cover it, and this remainder shrinks to its lowest remaining box and restarts at YPos 0.
		if (outSect.BoxList.Count > 0)
		{
			OutBox.SubSections.Add(outSect);
			outSect.MastroBox = OutBox;
			OutBox.Height = outSect.YPos + outSect.Height;
			int tMaxPos;
			tMaxPos = 0;
			int I_2;
			for (I_2 = 0; I_2 < BoxList.Count; I_2++)
			{
				ARptBox box_2;
				box_2 = (ARptBox)BoxList[I_2];
				tMaxPos = System.Math.Max(tMaxPos, box_2.YPos + box_2.Height);
			}
			Height = tMaxPos;
			YPos = 0;
			if (book != null && book.DTTObj.MsgLevel >= 4)
			{
				book.AddVerboseMsg(book.Parent.GetRTCGuid(ParentSection.SectionID), 0x1f7, "ASection.SplitSubSection", "Section " + book.Parent.GetObjName(ParentSection.SectionID) + ": Section has been split in 2 parts (SubBoxes formatted = " + outSect.BoxList.Count + ", SubBoxes that remains in cache = " + BoxList.Count + ")");
			}
			return true;
		}
		if (book != null && book.DTTObj.MsgLevel >= 4)
		{
			book.AddVerboseMsg(book.Parent.GetRTCGuid(ParentSection.SectionID), 0x1f8, "ASection.SplitSubSection", "Section " + book.Parent.GetObjName(ParentSection.SectionID) + ": Section has NOT been split (meybe the section is too short to contain sub-boxes)");
		}
		return false;
	}

	/// <summary>
	/// Builds the identity once and caches it: "sec:S", the section id, "R" and the data position,
	/// or the row id when SectType is 4. For a section in a nested report it adds ":" and then an
	/// "R" position for each enclosing report, with "B" and a box id between levels. It ends with
	/// ":" frame index ":" form index. Later changes of data position do not alter the cached
	/// value.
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

	/// <summary>
	/// Registers this section in its page's object map, decides whether it differs from the
	/// previous render, writes a node under pnode, then recurses into its boxes. Returns true if
	/// this section or any box in it was written as changed.
	/// </summary>
	internal bool RD3RenderDifference(XMLNode pnode, bool fulltree, APage lastRD3Page)
	{
		APage p;
		p = GetPage();
		p.RD3ObjMap[GetRD3Ident()] = this;
		System.Collections.BitArray RD3PropChg;
		// In full-tree mode every property is written, so no change mask is needed.
		RD3PropChg = (fulltree ? null : new System.Collections.BitArray(12));
		IDVariant RD3Inserted;
		RD3Inserted = new IDVariant();
		bool RD3Dirty;
		RD3Dirty = fulltree;
		if (!RD3Dirty)
		{
			// When the page already has a changed-objects map, only a section found there is
			// compared; a section missing from it is taken as unchanged.
			if (p.RD3ChangedObjects != null)
			{
				ASection oldMe;
				oldMe = (ASection)p.RD3ChangedObjects[GetRD3Ident()];
				if (oldMe != null)
				{
					RD3Dirty = CalcRD3Difference(oldMe, RD3PropChg, RD3Inserted);
				}
			}
			else
			{
				if (lastRD3Page != null && lastRD3Page.RD3ObjMap != null)
				{
					// Otherwise the section is compared with the one of the same identity on the
					// last rendered page, and absence there marks it inserted.
					RD3Dirty = CalcRD3Difference((ASection)lastRD3Page.RD3ObjMap[GetRD3Ident()], RD3PropChg, RD3Inserted);
					// A section that the last page itself listed as changed is resent in full even
					// when its properties match.
					if (!RD3Dirty && lastRD3Page.RD3ChangedObjects != null && lastRD3Page.RD3ChangedObjects[GetRD3Ident()] != null)
					{
						RD3Dirty = true;
						RD3PropChg.SetAll(true);
					}
				}
			}
		}
		XMLNode inode;
		inode = null;
		// Full-tree nodes are "sec". Incremental nodes are "ins" for a new section and "chg" for a
		// changed one, and an unchanged section gets no node.
		if (fulltree)
		{
			inode = pnode.AddNewElement("sec");
		}
		if (RD3Inserted.isTrue())
		{
			inode = pnode.AddNewElement("ins");
			// previd names the sibling that follows this one: the next sub-section of MastroBox
			// or, at page level, the next page section sharing the same MastroBox. It is empty
			// when there is none.
			if (ParentSection.Parent.ParentBox != null)
			{
				inode.SetAttribute("parid", MastroBox.GetRD3Ident());
				int n2sIdx;
				n2sIdx = MastroBox.SubSections.IndexOf(this);
				inode.SetAttribute("previd", n2sIdx == MastroBox.SubSections.Count - 1 ? "" : ((ASection)MastroBox.SubSections[n2sIdx + 1]).GetRD3Ident());
			}
			else
			{
				inode.SetAttribute("parid", p.GetRD3Ident());
				ASection n2se;
				n2se = null;
				int n2sIdx2;
				n2sIdx2 = p.Sections.IndexOf(this);
				int i;
				for (i = n2sIdx2 + 1; i < p.Sections.Count && n2se == null; i++)
				{
					ASection sect;
					sect = (ASection)p.Sections[i];
					if (sect.MastroBox == MastroBox)
					{
						n2se = sect;
					}
				}
				inode.SetAttribute("previd", n2se != null ? n2se.GetRD3Ident() : "");
			}
			RD3Dirty = true;
			RD3PropChg.SetAll(true);
		}
		if (inode == null)
		{
			if (RD3Dirty)
			{
				inode = pnode.AddNewElement("chg");
			}
		}
		if (inode != null)
		{
			inode.SetAttribute("id", GetRD3Ident());
		}
		if (fulltree || RD3Dirty)
		{
			int i_2;
			for (i_2 = 0; i_2 < 12; i_2++)
			{
				if (fulltree || RD3PropChg[i_2])
				{
					SetRD3Property(i_2, inode, fulltree);
				}
			}
		}
		bool ret;
		ret = RD3Dirty;
		XMLNode node2Pass;
		// In full-tree mode boxes nest under this node; incremental box nodes go flat under pnode
		// and are located by id.
		node2Pass = (fulltree ? inode : pnode);
		int i_3;
		for (i_3 = 0; i_3 < BoxList.Count; i_3++)
		{
			ARptBox rb;
			rb = (ARptBox)BoxList[i_3];
			ret |= rb.RD3RenderDifference(node2Pass, fulltree, lastRD3Page);
		}
		return ret;
	}

	/// <summary>
	/// Sets one bit per property index used by SetRD3Property and returns true if any property
	/// differs; a null old instance means the section is new. Bit 2 covers every input to the
	/// column width.
	/// </summary>
	private bool CalcRD3Difference(ASection oldMe, System.Collections.BitArray RD3PropChg, IDVariant RD3Inserted)
	{
		if (oldMe == null)
		{
			RD3Inserted.set(true);
			return true;
		}
		RD3PropChg[0] = !(oldMe.XPos == XPos);
		RD3PropChg[1] = !(oldMe.YPos == YPos);
		RD3PropChg[2] = !(oldMe.MastroBox.Width == MastroBox.Width && oldMe.NumCol == NumCol && oldMe.ColSpace == ColSpace);
		RD3PropChg[3] = !(oldMe.Height == Height);
		RD3PropChg[4] = !(oldMe.VisAttrIdx == VisAttrIdx);
		RD3PropChg[5] = !(oldMe.GetFlag(0x10000) == GetFlag(0x10000));
		RD3PropChg[6] = !(oldMe.NumCol == NumCol);
		RD3PropChg[7] = !(oldMe.ColSpace == ColSpace);
		RD3PropChg[8] = !((oldMe.MastroBox.GetRD3Ident()).Equals(MastroBox.GetRD3Ident()));
		RD3PropChg[9] = !(oldMe.DSEPosition == DSEPosition);
		RD3PropChg[10] = !(oldMe.GetFlag(0x1000000) == GetFlag(0x1000000));
		RD3PropChg[11] = oldMe.ClassName == null != (ClassName == null) || oldMe.ClassName != null && !oldMe.ClassName.Equals(ClassName);
		int i;
		for (i = 0; i < 12; i++)
		{
			if (RD3PropChg[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Writes one XML attribute by property index. When nodef is true, as in full-tree output,
	/// properties at their default are skipped: XPos and YPos 0, VisAttrIdx 0, flag 0x10000 set,
	/// NumCol 1, ColSpace 0, flag 0x1000000 clear and an empty class name. Width, height, master
	/// box and record position are always written.
	/// </summary>
	private void SetRD3Property(int idx, XMLNode t, bool nodef)
	{
		int colWidth;
		switch (idx)
		{
			default:
			{
				break;
			}

			case 0:
			{
				if (XPos == 0 && nodef)
				{
					break;
				}
				t.SetAttribute("xp", XPos.ToString());
				break;
			}

			case 1:
			{
				if (YPos == 0 && nodef)
				{
					break;
				}
				t.SetAttribute("yp", YPos.ToString());
				break;
			}

			case 2:
			{
				colWidth = (int)(((double)(MastroBox.Width - (NumCol - 1) * ColSpace) / (double)NumCol));
				t.SetAttribute("wid", colWidth.ToString());
				break;
			}

			case 3:
			{
				t.SetAttribute("hei", Height.ToString());
				break;
			}

			case 4:
			{
				if (VisAttrIdx == 0 && nodef)
				{
					break;
				}
				// Writes the style index mapped through the book's visual style list, not the raw
				// VisAttrIdx.
				t.SetAttribute("sty", ParentSection.Parent.Parent.VisualStyleList.GetTrueIdx((int)VisAttrIdx).ToString());
				break;
			}

			case 5:
			{
				// Reads the raw Flags, so GetFlag's role-bit masking does not apply here.
				if ((Flags & 0x10000) != 0 && nodef)
				{
					break;
				}
				t.SetAttribute("vis", ((Flags & 0x10000) != 0 ? "1" : "0"));
				break;
			}

			case 6:
			{
				if (NumCol == 1 && nodef)
				{
					break;
				}
				t.SetAttribute("col", NumCol.ToString());
				break;
			}

			case 7:
			{
				if (ColSpace == 0 && nodef)
				{
					break;
				}
				t.SetAttribute("csp", ColSpace.ToString());
				break;
			}

			case 8:
			{
				t.SetAttribute("mas", MastroBox.GetRD3Ident());
				break;
			}

			case 9:
			{
				t.SetAttribute("rec", DSEPosition.ToString());
				break;
			}

			case 10:
			{
				if ((Flags & 0x1000000) == 0 && nodef)
				{
					break;
				}
				t.SetAttribute("ovr", ((Flags & 0x1000000) != 0 ? "1" : "0"));
				break;
			}

			case 11:
			{
				if ((ClassName == null || ClassName.Length == 0) && nodef)
				{
					break;
				}
				t.SetAttribute("cln", (ClassName == null ? "" : ClassName));
				break;
			}
		}
	}

	/// <summary>
	/// Depth-first search by identity: each box is checked before the sub-sections nested in it,
	/// and null is returned when nothing matches.
	/// </summary>
	internal ARptBox RD3FindBox(string boxid)
	{
		int I;
		for (I = 0; I < BoxList.Count; I++)
		{
			ARptBox b;
			b = (ARptBox)BoxList[I];
			if (b.GetRD3Ident() == boxid)
			{
				return b;
			}
			if (b.SubSections != null)
			{
				int J;
				for (J = 0; J < b.SubSections.Count; J++)
				{
					ASection sect;
					sect = (ASection)b.SubSections[J];
					ARptBox ret;
					ret = sect.RD3FindBox(boxid);
					if (ret != null)
					{
						return ret;
					}
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Appends the leaf boxes of this section to boxes. A box with a SubSections list is replaced,
	/// recursively, by the boxes of its sub-sections, so a box with an empty list adds nothing.
	/// </summary>
	public void GetBoxesList(List<ARptBox> boxes) {
		foreach (object i in BoxList) {
			ARptBox box = (ARptBox) i;
			ArrayList subSections = box.SubSections;
			if (subSections != null) {
				foreach (object j in subSections) {
					ASection section = (ASection) j;
					section.GetBoxesList(boxes);
				}
			} else {
				boxes.Add(box);
			}
		}
	}
}
}
