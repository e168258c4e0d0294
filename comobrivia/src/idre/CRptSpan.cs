/*
 * Models report spans and the value-list items a span can carry. GetARptSpan copies a span's
 * settings into a runtime ARptSpan. When a field index and data source are present, it fills the
 * text, image or MIME type from the current record, and otherwise uses the span's static text.
 * GetValueSourceVal finds the value-list item for a data value and writes its display text and
 * tooltip. Two flag bits are tied to RoleFlag bits: 268435456 to role bit 2 and 536870912 to role
 * bit 1. They are masked on every read and write.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using com.obrivia.ids;

namespace com.obrivia.idre
{
[Serializable()]
public sealed class CRptSpanValItem
{
	internal string		Name; 
	internal string		Description;
	
	internal IDVariant	Value				= new IDVariant();
	
	internal MyImage	Image;
	internal string		ImagePath;
	
	internal int		VisualStyle;
	
	
/*******************************************************************************/
	internal CRptSpanValItem()
	{
		Name		= "";
		Description	= "";
		
		ImagePath	= "";
		
		// -1 means no style. RD3RenderDifference then writes no "sty" attribute.
		VisualStyle	= -1;
		
		Image		= new MyImage();
	}
/*******************************************************************************/
	internal void
	CopyFrom(CRptSpanValItem Src)
	{
		Name			= Src.Name;
		Description		= Src.Description;
		ImagePath		= Src.ImagePath;
		Value			= Src.Value;
		Image			= Src.Image;
		VisualStyle		= Src.VisualStyle;
	}
/*******************************************************************************/
	internal bool
	RD3RenderDifference(XMLNode pnode, bool fulltree, object w)
	{
		// Adds one "vli" child under pnode and writes only non-empty attributes. The result is
		// always true.
		XMLNode tnode = pnode.AddNewElement("vli");
			
		if (Name != null && Name.Length > 0)
			tnode.SetAttribute("txt", Name);
		if (Value != null && Value.stringValue( ).Length > 0)
			tnode.SetAttribute("val", Value.stringValue());
		if (Description != null && Description.Length > 0)
			tnode.SetAttribute("tip", Description);
		if (ImagePath != null && ImagePath.Length > 0)
			tnode.SetAttribute("img", ImagePath);
		// Only a set style reads w, which must then be a WebEntryPoint. The stored index is mapped
		// through its VisualStyleList before it is written.
		if (VisualStyle != -1)
		{
			WebEntryPoint w2 = (WebEntryPoint)w;
			tnode.SetAttribute("sty", w2.VisualStyleList.GetTrueIdx(VisualStyle).ToString());
		}
		
		return true;
	}	
/*******************************************************************************/
}

[Serializable()]
public sealed class CRptSpan
{
	private int		Flags;

	internal int		SpanID;
	/// <summary>
	/// The owning box. GetBook and the image branch of GetARptSpan go through it, so it must be set
	/// before they are called.
	/// </summary>
	internal CRptBox		Parent;
	internal string		Text;
	internal string		ToolTip;
	/// <summary>
	/// -1 means the span is not bound to a field, and GetARptSpan then uses the static Text.
	/// </summary>
	internal int		FldIdx;
	internal int		VisAttrIdx;
	internal int		DataType;
	internal int		Scale;
	internal int		MaxLen;
	internal int		RoleFlag;		// RDI_ROLE_*, USE FOR ROW-BASED SECURITY
	internal int		Stretch;		// STRETCH_NEVER, STRETCH_SELF, STRETCH_GROUP
	
	internal int		BackColor;
	internal int		ForeColor;
	internal string		FontMod;
	
	internal string		Mask;
	
	internal string		Watermark;
	
	/// <summary>
	/// Holds CRptSpanValItem entries that GetValueSourceVal searches in order.
	/// </summary>
	internal ArrayList	ValueList	= new ArrayList();
	
	internal string		ClassName;

/**********************************************************
**********************************************************/	
	public CRptSpan()
	{
		SpanID		= 0;
		Parent		= null;
		Text		= "";
		FldIdx		= -1;
		MaxLen = 0;
		Scale		= 0;
		DataType	= 0;
		Flags 		= 0;
		ToolTip     = "";
		RoleFlag	= -1;
		
		Stretch		= 1;
		
		BackColor   = -1;
		ForeColor	= -1;
		
		FontMod		= "";
		
		Mask		= "";
		
		Watermark	= "";
		
		ClassName		= "";
	}
/*********************************************************************************************/	
	public int
	GetID()
	{
		return SpanID;
	}
/*********************************************************************************************/	
	public CBook
	GetBook()
	{
		return (Parent.PSection == null) ? Parent.PMastro.Parent: Parent.PSection.Parent.Parent;
	}
/*********************************************************************************************/	
	public ARptSpan
	GetARptSpan( CDSEBase DSE )
	{
		ARptSpan ARSpan = new ARptSpan();
		
		ARSpan.ParentRptSpan = this;
		
		ARSpan.VisAttrIdx	= (short) VisAttrIdx;
		ARSpan.Scale		= (short) Scale;
		ARSpan.MaxLen		= MaxLen;
		
		// The flags pass through GetFlags, so role-hidden bits never reach the runtime span.
		ARSpan.InitFlags(GetFlags());
		
		ARSpan.ToolTip      = ToolTip;
		ARSpan.Stretch		= Stretch;
		
		ARSpan.BackColor	= this.BackColor;
		ARSpan.ForeColor	= this.ForeColor;
		
		ARSpan.FontMod		= this.FontMod;
		
		ARSpan.Mask			= this.Mask;
		
		ARSpan.Watermark	= this.Watermark;
		
		ARSpan.ClassName    = this.ClassName;
		
		if ((FldIdx != -1) && (DSE != null))
		{
			// Read image
			if (DataType == 10)
			{
				CBook		Book = null;

				if (Parent.PMastro != null && Parent.PMastro.Parent != null)
					Book = Parent.PMastro.Parent;
				// When both owners are set, the section's book wins because it is assigned second.
				if (Parent.PSection != null && Parent.PSection.Parent.Parent != null)
					Book = Parent.PSection.Parent.Parent;

				// Retrieve the value of parameter mobilenativeblob
				bool NativeBlob = false;
				if (Book.Parent.ParentS != null)
				{
					NativeBlob = Book.Parent.ParentS.Parent.MainFrm.ParamsObj().NativeBlob;
				}
				else
					NativeBlob = false;

				bool	blobInFile = false;
				
				// With no PE on the book, no blob is loaded and Text stays at the runtime span's
				// default.
				if (Book.PE != null)
				{
					blobInFile = Book.PE.BlobInFile;
					// Inline blobs are loaded into ARSpan.Image and the MIME string goes into
					// Text. File blobs put the source path into Text and the MIME string into
					// MimeType.
					if (!blobInFile)
					{
						IDVariant mime = new IDVariant("");
						DSE.GetBlobContent(FldIdx, ARSpan.Image, mime, NativeBlob);
						ARSpan.Text = mime.ToString();
					}
					else
					{
						bool NoTds = false;
						// Check the Visual Attribute: if NOTDS, don't use the path taken from the TDS
						if ((Book.VisualStyleList.Flags(VisAttrIdx) & 2097152) != 0)
								NoTds = true;
						// get The content
						IDVariant source = new IDVariant("");
						IDVariant mime = new IDVariant("");
						DSE.GetWEBBlobContent(FldIdx, source, mime, NoTds, NativeBlob);
						ARSpan.Text = source.ToString();
						ARSpan.MimeType = mime.ToString();
					}
					// Backslashes become forward slashes in both blob branches, so the inline MIME
					// text passes through this step too.
					ARSpan.Text = ARSpan.Text.Replace("\\", "/");
				}
			}
			else
			{
				IDVariant Var = new IDVariant();
				
				// Only field indices of 1 or more are read from the record. Index 0 falls back to
				// the static Text.
				if (FldIdx >= 1)
				{
					DSE.GetFieldValue(Var, FldIdx);
					ARSpan.SetNewValue(Var);
				}
				else
				{
					ARSpan.Text = Text;
				}
			}
		}
		else
		{
			ARSpan.Text = Text;
		}
		
		return ARSpan;
	}
/******************************************************************/
	public int			
	GetValueSourceVal(ArrayList ValList, VisAttrList VisList, IDVariant Value, IDVariant Text, IDVariant ToolTip)
	{
		int ReturnVal	= -1;
		
		CRptSpanValItem SVal = null;
		int idx;
		// Linear search that stops at the first item whose Value equals the given value, so
		// duplicate values resolve to the earliest item.
		for (idx = 0; idx < ValList.Count; idx++)
		{
			if (((CRptSpanValItem) ValList[idx]).Value.Equals(Value))
			{
				SVal = (CRptSpanValItem) ValList[idx];
				break;
			}
		}

		// When no item matches, -1 is returned and Text and ToolTip are left unchanged.
		if (SVal == null)
			return -1;
		
		string val = SVal.Name;
		// Style bit 131072 puts the value before the name. Example: Value "A" and Name "Alpha"
		// give "A - Alpha". The flags come from this span's own VisAttrIdx.
		if ((VisList.Flags(VisAttrIdx) & 131072) != 0)
		{
			IDVariant v = new IDVariant(SVal.Value);
			
			val = v.stringValue() + " - " + val;
		}

		Text.set(new IDVariant(val));
		
		// The description is copied into ToolTip only when style bit 262144 is set. Otherwise the
		// caller's ToolTip keeps its value.
		if ((VisList.Flags(VisAttrIdx) & 262144) != 0)
		{
			ToolTip.set(new IDVariant(SVal.Description));
		}

		// The index returned is the item's position in ValList.
		ReturnVal = idx;
		
		return ReturnVal;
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
		
		// RoleFlag -1 keeps both bits. A role without bit 2 drops 268435456, and a role without
		// bit 1 drops 536870912.
		if ((RoleFlag & 2) == 0)
			ReturnFlags &= ~268435456;
		if ((RoleFlag & 1) == 0)
			ReturnFlags &= ~536870912;
		
		return ReturnFlags;
	}
/*********************************************************************************************/	
	public bool
	GetFlag( int FlagIdx )
	{
		// Each role-tied bit reads as false while its role bit is missing, whatever is stored.
		if ((FlagIdx == 268435456) && ((RoleFlag & 2) == 0))			// MO-1.1050
			return false;
		
		if ((FlagIdx == 536870912) && ((RoleFlag & 1) == 0))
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
		
		// The role-tied bits are cleared in storage, so widening the role later does not bring
		// them back.
		if ((RoleFlag & 2) == 0)
			Flags &= ~268435456;
		
		if ((RoleFlag & 1) == 0)
			Flags &= ~536870912;
	}
/*********************************************************************************************/	
	public void
	SetRoleFlag(int newVal)
	{
		// Only stores the role. Flags already stored are not masked again until the next SetFlag
		// call. Reads are still masked.
		RoleFlag = newVal;
	}
/*********************************************************************************************/	

}
}
