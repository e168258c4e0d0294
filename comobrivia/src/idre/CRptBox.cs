/*
 * Models one report box, which holds an ordered list of spans and a set of layout, style and flag
 * values. GetARptBox copies that state into a new runtime ARptBox, and calls GetARptSpan on each
 * span whose role-filtered flag allows it. Setters for visual style, colours and font modifier
 * also update spans that still carry the box's old value. Spans that have their own value keep it.
 * The role mask in RoleFlag hides flag bit 65536 on every read and write, and SetRoleFlag passes
 * the mask down to all spans.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using com.obrivia.ids;

namespace com.obrivia.idre
{
[Serializable()]
public sealed class CRptBox
{
	/// <summary>
	/// Raw bit set. Reads go through GetFlags or GetFlag so the role mask is applied.
	/// </summary>
	private	int		Flags;			// See RDI_BOX_F_*

	internal int		BoxID;
	internal int		XPos;
	internal int		YPos;
	internal int		Width;
	internal int		Height;
	internal int		HRsz;
	internal int		VRsz;
	internal int		Interline;
	internal int		VisAttrIdx;
	internal int		ImageIdx;
	internal short		FontHeight;
	internal string		ToolTip;
	/// <summary>
	/// Starts at -1, so every role bit is set and no flag is masked until a narrower value arrives.
	/// </summary>
	internal int		RoleFlag;		// RDI_ROLE_*, USE FOR ROW-BASED SECURITY
	internal int		Stretch;		// STRETCH_NEVER, STRETCH_SELF, STRETCH_GROUP
	internal int		VisProp;		// VIS_INVISIBLE, VIS_VISIBLE, VIS_INTERACTIVE
	internal double		Rotation;       // Value of the rotation
	private int		BackColor;
	private	int		ForeColor;
	private string		FontMod;
	internal int		Alignment;
	internal int		VAlignment;
	
	internal string		Badge;
	
	internal string		ClassName;
	
	internal CRptBox		NextBox;

	internal CReport			SubReport;
	internal CMastro			PMastro;
	internal CSection			PSection;

	internal AGraph SubGraph;

	/// <summary>
	/// Holds CRptSpan objects in order. Each position is kept in the runtime box's Spans array.
	/// </summary>
	internal ArrayList	SpanList	= new ArrayList();

/*********************************************************************************************/	
	public CRptBox()
	{
		// The defaults give a resize factor of 1, and -1 for visual style, colours and role. Empty
		// strings keep the Equals check in SetFontMod and the RD3 checks free of nulls.
		BoxID			= 0;
		PSection		= null;
		PMastro			= null;
		NextBox			= null;
		SubReport		= null;
		SubGraph		= null;

		XPos			= 0;
		YPos			= 0;
		Width    		= 0;
		Height    		= 0;
		HRsz			= 1;
		VRsz			= 1;
		Interline		= 0;
		Flags			= 0;
		ImageIdx		= 0;
		VisAttrIdx		= -1;
		FontHeight      = 0;
		ToolTip         = "";
		RoleFlag		= -1;

		Stretch			= 1;
		VisProp			= -1;
		
		ForeColor		= -1;
		BackColor		= -1;
		
		FontMod			= "";
		
		Badge			= "";
		
		Alignment		= 1;
		VAlignment		= 1;
		
		ClassName       = "";
	}
/*********************************************************************************************/	
    public int
    GetID()
    {
        return BoxID;
    }
/*********************************************************************************************/	
	public CBook
	GetBook()
	{
		// Uses the section's grandparent when the box sits in a section, and otherwise the PMastro
		// parent.
		return (PSection == null) ? PMastro.Parent : PSection.Parent.Parent;
	}
/*********************************************************************************************/	
	public IDVariant
	USpan()
	{
		return new IDVariant((long) SpanList.Count);
	}
/*********************************************************************************************/	
	public CRptSpan
	bSpan(IDVariant IndexOrCode)
	{
		// The book is resolved before the type test, so it is looked up for index lookups as well.
		CBook	Book	= GetBook();
		
		// A Type 1 variant is read as a zero-based index into this box's own SpanList. Any index
		// outside 0..Count-1 gives null.
		if (IndexOrCode.Type == 1)
		{
			if((IndexOrCode.intValue() >= SpanList.Count) || (IndexOrCode.intValue() < 0))
				return null;
			
			return (CRptSpan) SpanList[IndexOrCode.intValue()];
		}
		else if (IndexOrCode.Type == 5)
		{
			if (!Book.Parent.Code2IndexMap.ContainsKey(IndexOrCode.stringValue()))
				return null;
			
			return (CRptSpan) Book.Parent.FindObjByID(Book.Parent.Code2IndexMap[IndexOrCode.stringValue()]);
		}
		
		return null;
	}
/*********************************************************************************************/	
	public ARptBox
	GetARptBox( CDSEBase DSE )
	{
		ARptBox ARBox = new ARptBox();
		
		// The back reference and the flags are set first. The flags pass through GetFlags, so a
		// role-hidden bit 65536 never reaches the runtime box.
		ARBox.ParentRptBox = this;
		ARBox.InitFlags(GetFlags());
		ARBox.XPos			= (int) XPos;
		ARBox.YPos			= (int) YPos;
		ARBox.Width        		= (int) Width;
		ARBox.Height       		= (int) Height;
		ARBox.HRsz			= (short) HRsz;
		ARBox.VRsz			= (short) VRsz;
		ARBox.Interline		= (int) Interline;
		ARBox.SetVisualStyle((short) VisAttrIdx);
		ARBox.ImageIdx		= (short) ImageIdx;
		// The runtime fill position starts at zero for every new box.
		ARBox.YFilledPos	= 0;
		ARBox.ToolTip       = ToolTip;
		ARBox.Stretch		= Stretch;
		ARBox.Rotation		= Rotation;
		ARBox.VisProp		= VisProp;
		
		// Colours, alignment and font modifier go through the runtime box's own setters and
		// fields. Spans are added afterwards, so they are not present while these are set.
		ARBox.SetBackColor(this.BackColor);
		ARBox.SetForeColor(this.ForeColor);
		
		ARBox.Alignment		= this.Alignment;
		ARBox.VAlignment	= this.VAlignment;
		
		ARBox.SetFontMod(this.FontMod);
		
		ARBox.Badge			= this.Badge;
		
		ARBox.ClassName     = this.ClassName;
		
		// The Spans array is sized to SpanList.Count, so runtime indices match design indices.
		// Spans that are left out keep a null slot instead of shifting later entries.
		IDREGlb.SetArraySize(ARBox.Spans, SpanList.Count);
		for (int i = 0; i<SpanList.Count; i++)
		{
			CRptSpan CRSpan = (CRptSpan) SpanList[i];
			// GetFlag returns false for bit 268435456 when the span's RoleFlag lacks bit 2. In
			// that case the span's slot is null.
			if (CRSpan.GetFlag(268435456))
			{
				ARBox.Spans[i] = CRSpan.GetARptSpan(DSE);
				((ARptSpan) ARBox.Spans[i]).Parent = ARBox;
			}
			else
			{
				ARBox.Spans[i] = null;
			}
		}
		
		return ARBox;
	}
/*********************************************************************************************/	
	public void
	SetRect( int RectIdx, double newVal )
	{
		CBook	Book;
		
		if (PSection != null)
			Book = PSection.Parent.Parent;
		else
			Book = PMastro.Parent;

		// RectIdx 1 to 4 selects X, Y, width or height. Any other index changes nothing. The value
		// is converted to internal units by the book.
		int Column = RectIdx;
		if (Column == 1)
		{
			XPos = Book.ConvertToInternalValue(newVal);
			return;
		}
		if (Column == 2)
		{
			YPos = Book.ConvertToInternalValue(newVal);
			return;
		}
		if (Column == 3)
		{
			Width = Book.ConvertToInternalValue(newVal);
			return;
		}
		if (Column == 4)
		{
			Height = Book.ConvertToInternalValue(newVal);
			return;
		}
	}
/*********************************************************************************************/	
	public double
	GetRect( int RectIdx )
	{
		CBook	Book;
		
		if (PSection != null)
			Book = PSection.Parent.Parent;
		else
			Book = PMastro.Parent;

		// Same 1 to 4 mapping as SetRect, converted back from internal units. Any other index
		// returns 0.0.
		int Column = RectIdx;
		if (Column == 1)
		{
			return Book.ConvertFromInternalValue(XPos);
		}
		if (Column == 2)
		{
			return Book.ConvertFromInternalValue(YPos);
		}
		if (Column == 3)
		{
			return Book.ConvertFromInternalValue(Width);
		}
		if (Column == 4)
		{
			return Book.ConvertFromInternalValue(Height);
		}
        return 0.0;
	}
/*********************************************************************************************/	
	public void
	InitFlags(int vFlags)
	{
		this.Flags	= vFlags;
	}
/*********************************************************************************************/	
	public int
	GetFlags()
	{
		int		ReturnFlags = Flags;
		
		// RoleFlag -1 gives (-1 & 2) = 2, so the flags pass through unchanged. RoleFlag 0 removes
		// bit 65536 from the result.
		if ((RoleFlag & 2) == 0)
			ReturnFlags &= ~65536;
		
		return ReturnFlags;
	}
/*********************************************************************************************/	
	public bool
	GetFlag( int FlagIdx )
	{
		// Asking for bit 65536 reports false while the role lacks bit 2, even if the stored bit is
		// set.
		if ((FlagIdx == 65536) && ((RoleFlag & 2) == 0))	// MO-1.1050
			return false;
		
		return ((Flags & FlagIdx) != 0);
	}
/*********************************************************************************************/	
	public void
	SetFlag( int FlagIdx, bool newVal )
	{
		if (newVal)
			Flags	= (Flags | FlagIdx);
		else
			Flags	= (Flags & ~FlagIdx);
		
		// The stored bit is cleared here, not only masked on read. A bit cleared this way stays
		// off if the role is widened later.
		if ((RoleFlag & 2) == 0)
			Flags &= ~65536;
	}
/*********************************************************************************************/	
	public void
	SetRoleFlag(int newVal)
	{
		RoleFlag = newVal;
		
		// The new role is pushed into every span, so their own role masks follow the box.
		for (int idx = 0; idx < SpanList.Count; idx++)
			((CRptSpan) SpanList[idx]).SetRoleFlag(newVal);
	}
/*********************************************************************************************/	
	public int
	GetVisualStyle()
	{
		return this.VisAttrIdx;
	}
/*********************************************************************************************/	
	public void
	SetVisualStyle(int newVal)
	{
		// The loop must run before the field is overwritten, because it compares against the old
		// value. Example: the box has style 3, span A has 3 and span B has 7. After
		// SetVisualStyle(5), A has 5 and B still has 7.
		for (int idx = 0; idx < SpanList.Count; idx++)
		{
			CRptSpan CRSpan = (CRptSpan) SpanList[idx];
			
			if (CRSpan.VisAttrIdx == this.VisAttrIdx)
				CRSpan.VisAttrIdx = newVal;
		}
		
		this.VisAttrIdx = newVal;
	}
/*********************************************************************************************/	
	public int
	GetBackColor()
	{
		return BackColor;
	}
/*********************************************************************************************/	
	public void
	SetBackColor( int newCol )
	{
		// Only spans whose colour equals the box's current colour follow the change. Spans that
		// have their own colour keep it.
		for (int idx = 0; idx < SpanList.Count; idx++)
		{
			CRptSpan CRSpan = (CRptSpan) SpanList[idx];
			
			if (CRSpan.BackColor == BackColor)
				CRSpan.BackColor = newCol;
		}
		
		BackColor = newCol;
	}
/*********************************************************************************************/	
	public int
	GetForeColor()
	{
		return ForeColor;
	}
/*********************************************************************************************/	
	public void
	SetForeColor( int newCol )
	{
		// Same rule as SetBackColor: spans that match the old foreground colour take the new one,
		// and the rest are left alone.
		for (int idx = 0; idx < SpanList.Count; idx++)
		{
			CRptSpan CRSpan = (CRptSpan) SpanList[idx];
			
			if (CRSpan.ForeColor == ForeColor)
				CRSpan.ForeColor = newCol;
		}
		
		this.ForeColor = newCol;
	}
/*********************************************************************************************/	
	public string
	GetFontMod()
	{
		return FontMod;
	}
/*********************************************************************************************/	
	public void
	SetFontMod(string newVal)
	{
		// FontMod is compared with Equals, so an empty box value matches spans with an empty
		// value. Spans with another modifier are left alone.
		for (int idx = 0; idx < SpanList.Count; idx++)
		{
			CRptSpan CRSpan = (CRptSpan) SpanList[idx];
			
			if (CRSpan.FontMod.Equals(FontMod))
				CRSpan.FontMod = newVal;
		}
		
		FontMod = newVal;
	}
/*********************************************************************************************/	
}
}
