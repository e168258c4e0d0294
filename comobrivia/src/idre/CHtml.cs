/*
 * Shrinks a report's boxes when their container loses width or height, and provides helpers for
 * running aggregates and for sorting cached rows. CBoxArranger cuts the container into a grid of
 * CCell bands. Init must run first to build the grid. Arrange then shrinks the cells, and Apply
 * copies the new positions and sizes back onto the boxes and can pull them inside the container.
 * Apply rounds to the grid only after Arrange has stored a positive GridSize, and verbose messages
 * are written only when BookObj is set from outside. CDSEAggr accumulates aggregate values, and
 * SortRS orders row indexes of an IDCachedRowSet by several columns.
 */
using System;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Web;
using System.Web.Mail;
using System.Xml.Xsl;

namespace com.obrivia.idre{

/// <summary>
/// One grid cell between two neighbouring row edges and two neighbouring column edges; BoxList
/// holds every box that covers the whole cell.
/// </summary>
[Serializable] 	 
internal class CCell
{
	internal ArrayList BoxList;
	internal int Top, Height, Left, Width;

	public CCell()
	{
		BoxList = new ArrayList();
		Top = 0;
		Height = 0;
		Left = 0;
		Width = 0;
	}
}	



/// <summary>
/// Holds the box grid shared by Init, ArrangeBand, ApplyBand and DoKeepInside; ArrangeBand changes
/// the cells in Matrix and ApplyBand reads them back.
/// </summary>
[Serializable] 	 
public sealed class CBoxArranger
{
	/// <summary>
	/// Counts of cells, one less than the number of distinct edges; after Init with an empty list
	/// both are -1, so Arrange returns at once.
	/// </summary>
	internal int Rows, Columns;
	/// <summary>
	/// Amounts to take off the container's width and height; a band is processed only when its
	/// value is nonzero.
	/// </summary>
	internal int MissingWidth, MissingHeight;
	internal CRect Container;
	internal int GridSize;
	internal CBook BookObj;
	
	/// <summary>
	/// Indexed [row][column]; the last row and the last column slots stay null and are never read,
	/// because loops stop at Rows and Columns.
	/// </summary>
	internal CCell [][] Matrix;
	internal ArrayList BoxList;

	public CBoxArranger()
	{
		Rows = 0;
		Columns = 0;
		MissingWidth = 0;
		MissingHeight = 0;
		GridSize = 0;
	}

	/// <summary>
	/// Builds the grid from the edges of every box and records which boxes cover each cell; it
	/// resets Rows and Columns, so it can be called again on a new list.
	/// </summary>
	public void Init(ArrayList vBoxList, int vMissingWidth, int vMissingHeight, CRect vOrigContainer)
	{
		Rows = 0;
		Columns = 0;
		BoxList = vBoxList;
		MissingWidth = vMissingWidth;
		MissingHeight = vMissingHeight;
		Container = vOrigContainer;

		ArrayList tmpRows, tmpColumns;
		tmpRows = new ArrayList();
		tmpColumns = new ArrayList();
		int i,j;
  		// Each box adds its top, bottom, left and right edges; a linear search skips duplicates
  		// and the edge is inserted before the first larger one, so both lists stay sorted and
  		// distinct.
  		for (i=0; i<BoxList.Count; i++)
		{
			ARptBox Box = (ARptBox)BoxList[i];
			int x, y, w, h;
			x = Box.XPos;
			y = Box.YPos;
			w = Box.Width;
			h = Box.Height;

			for (j=0; j<tmpRows.Count; j++)
			{
				if ( (int)tmpRows[j] == y ) break;
			}
			if (j==tmpRows.Count)
			{
				int k;
				for (k=0; k<tmpRows.Count; k++)
				{
					if ( (int)tmpRows[k] > y ) 
						break;
				}
				tmpRows.Insert(k, y);
			}


			for (j=0; j<tmpRows.Count; j++)
			{
				if ( (int)tmpRows[j] == y+h ) break;
			}
			if (j==tmpRows.Count)
			{
				int k;
				for (k=0; k<tmpRows.Count; k++)
				{
					if ( (int)tmpRows[k] > y+h ) 
						break;
				}
				tmpRows.Insert(k, y+h);
			}
	
			for (j=0; j<tmpColumns.Count; j++)
			{
				if ( (int)tmpColumns[j] == x ) break;
			}
			if (j==tmpColumns.Count)
			{
				int k;
				for (k=0; k<tmpColumns.Count; k++)
				{
					if ( (int)tmpColumns[k] > x )
						break;
				}
				tmpColumns.Insert(k, x);
			}
	

			for (j=0; j<tmpColumns.Count; j++)
			{
				if ( (int)tmpColumns[j] == x+w ) break;
			}
			if (j==tmpColumns.Count)
			{
				int k;
				for (k=0; k<tmpColumns.Count; k++)
				{
					if ( (int)tmpColumns[k] > x+w )
						break;
				}
				tmpColumns.Insert(k, x+w);
			}
		}

		Matrix = new CCell[tmpRows.Count][];
		for (i=0; i<tmpRows.Count; i++)
		{
			Matrix[i] = new CCell[tmpColumns.Count];
		}

		// Cell sizes are differences of neighbouring edges, e.g. row edges 0, 40, 100 give cells
		// of height 40 and 60.
		for (i=0; i<tmpRows.Count-1; i++)
		{
			for (j=0; j<tmpColumns.Count-1; j++)
			{
				int k;

				CCell Cell;
				Cell = new CCell(); 

				Matrix[i][j] = Cell;
				
				Cell.Top = (int)tmpRows[i];
				Cell.Height = (int)tmpRows[i+1] - (int)tmpRows[i];
				Cell.Left = (int)tmpColumns[j];
				Cell.Width = (int)tmpColumns[j+1] - (int)tmpColumns[j];
				
				for (k=0; k<BoxList.Count; k++)
				{
					ARptBox Box = (ARptBox)BoxList[k];
					int x, y, w, h;
					x = Box.XPos;
					y = Box.YPos;
					w = Box.Width;
					h = Box.Height;

					// Every box edge is a grid edge, so a box either covers a cell completely or
					// not at all, and this test catches each cell that a box spans.
					if ( x <= Cell.Left && x+w >= Cell.Left+Cell.Width &&
						 y <= Cell.Top && y+h >= Cell.Top+Cell.Height )
					{
						Cell.BoxList.Add(Box);
					}
				}
			}
		}
		
		Rows = tmpRows.Count-1;
		Columns = tmpColumns.Count-1;
	}

	/// <summary>
	/// Width bands are shrunk before height bands; the two passes are independent because each one
	/// changes only one axis of the cells.
	/// </summary>
	public void Arrange(int vGridSize)
	{
		if (Rows <= 0 || Columns <= 0)
			return;
		
		GridSize = vGridSize;

		if (MissingWidth != 0)
		{
			ArrangeBand(false);
		}
	
		if (MissingHeight != 0)
		{
			ArrangeBand(true);
		}
	
	}

	/// <summary>
	/// Shrinks one axis: rows when flVertical is true, columns otherwise. Every array below is
	/// indexed by band, whatever its name says. It works in two passes: the first measures how much
	/// space can be given up, and the second takes it off the bands and shifts the later bands
	/// back.
	/// </summary>
	public void ArrangeBand(bool flVertical)
	{
		int i,j;
		int TotalSpace = 0;
		bool [] ColumnContainsNonAdaptableBox = new bool[flVertical ? Rows : Columns];
		bool [] ColumnIsEmpty = new bool[flVertical ? Rows : Columns];
		int MissingExtent = (flVertical ? MissingHeight : MissingWidth);

		int PreservedSpace=0;

		i=0;
		while ( i < (flVertical ? Rows : Columns) )
		{
			ColumnIsEmpty[i] = true;
			ColumnContainsNonAdaptableBox[i] = false;
			j=0;
			while ( j < (flVertical ? Columns : Rows) )
			{
				CCell Cell;
				if (flVertical)
					Cell = Matrix[i][j];
				else
					Cell = Matrix[j][i];

				if ( Cell.BoxList.Count > 0 )
				{
					ColumnIsEmpty[i] = false;
					int k;
					for (k=0; k<Cell.BoxList.Count; k++)
					{
						ARptBox Box = (ARptBox)Cell.BoxList[k];
						// Only resize mode 3 lets a box adapt along this axis; any other box
						// blocks its whole band from shrinking.
						if ( (flVertical ? Box.VRsz : Box.HRsz) != 3 )
						{
							ColumnContainsNonAdaptableBox[i] = true;
						}
					}
				}
				j++;
			}
			// A band with any blocking box keeps its size and adds nothing to either total.
			if (!ColumnContainsNonAdaptableBox[i])
			{
				if ( ColumnIsEmpty[i] )
				{
					// An empty band gives up its share of the missing extent in proportion to its
					// size in the container; the band's size is read from its first cell because
					// all cells in a band share it.
					PreservedSpace += (flVertical ? Matrix[i][0].Height : Matrix[0][i].Width) * MissingExtent / (flVertical ? Container.height : Container.width);
				}
				else
				{
					// An adaptable band can give up all but one grid unit of its size.
					TotalSpace += (flVertical ? Matrix[i][0].Height : Matrix[0][i].Width) - GridSize;
				}
			}
			
			i++;
		}

		// Truncates down to a whole number of grid units, e.g. 27 with a grid of 10 becomes 20.
		if (GridSize > 0)
			PreservedSpace = (int)((float)PreservedSpace / (float)GridSize) * GridSize;

		int ActualMissingExtent = MissingExtent;
		MissingExtent -= PreservedSpace;
		// Adaptable bands never give up more than TotalSpace, so each one keeps at least GridSize.
		if (MissingExtent>TotalSpace)
			MissingExtent = TotalSpace;

		if (MissingExtent==0 || TotalSpace==0)
			return;

		// Example: container width 1000, MissingWidth 100, grid 10; an empty column of 200
		// preserves 20; an adaptable column of 300 makes TotalSpace 290 and MissingExtent 80.
		// Decrements are 20 and 290*80/290=80, which adds up to 100; a column holding a blocking
		// box gets 0.
		i=0;
		while ( i < (flVertical ? Rows : Columns) )
		{
			int Decrement = 0;
			if ( !ColumnContainsNonAdaptableBox[i] )
			{
				if ( ColumnIsEmpty[i] )
				{
					Decrement = (flVertical ? Matrix[i][0].Height : Matrix[0][i].Width) * ActualMissingExtent / (flVertical ? Container.height : Container.width);
				}
				else
				{
					Decrement = ((flVertical ? Matrix[i][0].Height : Matrix[0][i].Width) - GridSize) * MissingExtent / TotalSpace;
				}
			}
			if ( Decrement != 0)
			{
				j=0;
				while (j < (flVertical ? Columns : Rows))
				{
					CCell CellA;
					if (flVertical)
						CellA = Matrix[i][j];
					else
						CellA = Matrix[j][i];

					if (flVertical)
						CellA.Height -= Decrement;
					else
						CellA.Width -= Decrement;

					j++;
				}
				// Every later band moves back by the same decrement, so the bands stay next to
				// each other.
				int i1 = i+1;
				while (i1 < (flVertical ? Rows : Columns) )
				{
					int j1=0;
					while (j1 < (flVertical ? Columns : Rows) )
					{
						CCell CellB;

						if (flVertical)
							CellB = Matrix[i1][j1];
						else
							CellB = Matrix[j1][i1];


						if (flVertical)
							CellB.Top -= Decrement;
						else
							CellB.Left -= Decrement;

						j1++;
					}
					i1++;
				}
			}
			i++;
		}
		
	}


	/// <summary>
	/// Writes the new cell geometry onto the boxes for each axis that Arrange processed, and then
	/// optionally clamps the boxes to the container.
	/// </summary>
	public void Apply(Boolean KeepInside)
	{
		if (MissingWidth != 0)
		{
			ApplyBand(false);
		}
	
		if (MissingHeight != 0)
		{
			ApplyBand(true);
		}
		
		if (KeepInside)
		{
			DoKeepInside();
		}
	}

	/// <summary>
	/// Works out each box's new start and extent along one axis from the cells it covers. The grid
	/// is walked one column at a time (or one row at a time for width), and the start comes from
	/// the first cell where the box is seen. Boxes in no cell never enter the table and are left
	/// unchanged.
	/// </summary>
	public void ApplyBand(bool flVertical)
	{
		Hashtable AppliedBoxes = new Hashtable();
		
		int i=0;
		while (i < (flVertical ? Columns : Rows ) )
		{
			int j = 0;
			while ( j < (flVertical ? Rows : Columns ) )
			{
				CCell Cell;
				
				if (flVertical)
					Cell = Matrix[j][i];
				else
					Cell = Matrix[i][j];


				if (Cell.BoxList.Count > 0)
				{
					int k;
					for (k=0; k<Cell.BoxList.Count; k++)
					{
						ARptBox Box;
						
						Box = (ARptBox)Cell.BoxList[k];
						
						CCell Cell2;
						// The table maps each box to a CCell used as scratch space for that box's
						// new geometry.
						Cell2 = (CCell)AppliedBoxes[Box];
						
						if (Cell2 == null)
						{
							Cell2 = new CCell();
							if (flVertical)
								Cell2.Top = Cell.Top;
							else
								Cell2.Left = Cell.Left;
							AppliedBoxes[Box] = Cell2;
						}
						// Seeing the box's starting edge again means a new column or row of its
						// cells has begun, so the extent is reset; without this a box spanning two
						// columns would have its height summed twice.
						if ( Cell2.Left == Cell.Left )
							Cell2.Width = 0;
						if ( Cell2.Top == Cell.Top )
							Cell2.Height = 0;
						
						if (flVertical)
							Cell2.Height += Cell.Height;
						else
							Cell2.Width += Cell.Width;
					}
				}
				j++;
			}
			i++;
		}

		// Rounds to the nearest grid multiple by adding 0.5 and truncating, e.g. with a grid of
		// 10, 23 becomes 20 and 25 becomes 30.
		if (GridSize > 0)
		{
			System.Collections.IEnumerator Enum = AppliedBoxes.Keys.GetEnumerator();
			while ( Enum.MoveNext() ) 
			{
				ARptBox Box = (ARptBox)Enum.Current;
				CCell Cell = (CCell)AppliedBoxes[Box];
				if (Box != null && Cell != null)
				{
					if (flVertical)
					{
						Cell.Top = (int)(((float)Cell.Top / (float)GridSize) + 0.5) * GridSize;
						Cell.Height = (int)(((float)Cell.Height / (float)GridSize) + 0.5) * GridSize;
					}
					else
					{
						Cell.Left = (int)(((float)Cell.Left / (float)GridSize) + 0.5) * GridSize;
						Cell.Width = (int)(((float)Cell.Width / (float)GridSize) + 0.5) * GridSize;
					}
				}
			}
			
		}

		System.Collections.IEnumerator Enum1 = AppliedBoxes.Keys.GetEnumerator();
		while ( Enum1.MoveNext() ) 
		{
			ARptBox Box;
			Box = (ARptBox)Enum1.Current;

			CCell Cell = (CCell)AppliedBoxes[Box];
			if (Box != null && Cell != null)
			{
				if (flVertical)
				{
					// Resize mode 2 or higher moves the box to the new position; only mode 3 also
					// takes the new size.
					if (Box.VRsz >= 2)
					{
						if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4 && Box.YPos != Cell.Top)
							BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
								506, "CBoxArranger.ApplyBand",
								"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
								": Box moved and changed Top from " + BookObj.InternalUnitToString(Box.YPos) +
								" to " + BookObj.InternalUnitToString(Cell.Top));
						Box.YPos = Cell.Top;
					}
					if (Box.VRsz == 3)
					{
						if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4 && Box.Height != Cell.Height)
							BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
								507, "CBoxArranger.ApplyBand",
								"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
								": Box adapted and changed Height from " + BookObj.InternalUnitToString(Box.Height) +
								" to " + BookObj.InternalUnitToString(Cell.Height));
						Box.Height = Cell.Height;
					}
				}
				else
				{
					if (Box.HRsz >= 2)
					{
						if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4 && Box.XPos != Cell.Left)
							BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
								506, "CBoxArranger.ApplyBand",
								"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
								": Box moved and changed Left from " + BookObj.InternalUnitToString(Box.XPos) +
								" to " + BookObj.InternalUnitToString(Cell.Left));
						Box.XPos = Cell.Left;
					}
					if (Box.HRsz == 3)
					{
						if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4 && Box.Width != Cell.Width)
							BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
								507, "CBoxArranger.ApplyBand",
								"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
								": Box adapted and changed Width from " + BookObj.InternalUnitToString(Box.Width) +
								" to " + BookObj.InternalUnitToString(Cell.Width));
						Box.Width = Cell.Width;
					}
				}
			}
		}

	}

	/// <summary>
	/// Clamps every box in the list to the container. It shrinks an oversized box first, so the
	/// moves below can fit it. Left and top are compared with 0, while right and bottom are
	/// compared with the container's own edges.
	/// </summary>
	public void DoKeepInside()
	{
		int i;
		for (i=0; i<BoxList.Count; i++)
		{
			ARptBox Box;
			Box = (ARptBox)BoxList[i];
			
			CRect r = new CRect(Box.XPos, Box.YPos, Box.XPos+Box.Width, Box.YPos+Box.Height);
			CRect r2 = new CRect();
			r2.Intersect(Container, r);
			if ((object)r2 != (object)r)
			{
				// After the width is clamped, r's right edge is reset, so the right-edge check
				// below works with the new width.
				if (r.width > Container.width)
				{
					if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4 && Box.Width != Container.width)
						BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
							508, "CBoxArranger.DoKeepInside",
							"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
							": Box was too big for its container and changed Width from " + BookObj.InternalUnitToString(Box.Width) +
							" to " + BookObj.InternalUnitToString(Container.width));
					Box.Width = Container.width;
					r.setRight(r.left() + Container.width);
				}
				if (r.height > Container.height)
				{
					if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4 && Box.Height != Container.height)
						BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
							508, "CBoxArranger.DoKeepInside",
							"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
							": Box was too big for its container and changed Height from " + BookObj.InternalUnitToString(Box.Height) +
							" to " + BookObj.InternalUnitToString(Container.height));
					Box.Height = Container.height;
					r.setBottom(r.top() + Container.height);
				}
				// The right-edge check below still uses r, which this move does not change.
				if (r.left() < 0)
				{
					if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4)
						BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
							509, "CBoxArranger.DoKeepInside",
							"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
							": Box was exiting from its container and moved horizzontally from " + BookObj.InternalUnitToString(Box.XPos) +
							" to " + BookObj.InternalUnitToString(0));
					Box.XPos = 0;
				}
				if (r.top() < 0)
				{
					if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4)
						BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
							509, "CBoxArranger.DoKeepInside",
							"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
							": Box was exiting from its container and moved vertically from " + BookObj.InternalUnitToString(Box.YPos) +
							" to " + BookObj.InternalUnitToString(0));
					Box.YPos = 0;
				}
				// Aligns the box's right edge with the container's right edge, e.g. container
				// right 500 and width 120 give XPos 380.
				if (r.right() > Container.right())
				{
					if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4)
						BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
							509, "CBoxArranger.DoKeepInside",
							"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
							": Box was exiting from its container and moved horizzontally from " + BookObj.InternalUnitToString(Box.XPos) +
							" to " + BookObj.InternalUnitToString(Container.right() - r.width));

					Box.XPos = Container.right() - r.width;
				}
				if (r.bottom() > Container.bottom())
				{
					if (BookObj!=null && BookObj.DTTObj.MsgLevel >= 4)
						BookObj.AddVerboseMsg(BookObj.Parent.GetRTCGuid(Box.ParentRptBox.BoxID),
							509, "CBoxArranger.DoKeepInside",
							"Box " + BookObj.Parent.GetObjName(Box.ParentRptBox.BoxID) + 
							": Box was exiting from its container and moved vertically from " + BookObj.InternalUnitToString(Box.YPos) +
							" to " + BookObj.InternalUnitToString(Container.bottom() - r.height));
					Box.YPos = Container.bottom() - r.height;
				}
			}
		}
	}


}


/// <summary>
/// Running aggregates for one set of values; GetAggrFunct reads them and Update(CDSEAggr) merges
/// another set into this one.
/// </summary>
[Serializable] 	 
public sealed class CDSEAggr
{
	internal IDVariant Sum=new IDVariant();
	internal IDVariant Min=new IDVariant();
	internal IDVariant Max=new IDVariant();
	internal IDVariant DistinctSum=new IDVariant();
	internal int CountNN;
  	internal double Sum2;
  	/// <summary>
  	/// When true, the next numeric value is added to DistinctSum; it is set to false at that point.
  	/// </summary>
  	internal bool UpdateDistinctSum=true;

  	internal CDSEAggr() { CountNN=0; Sum2=0;}

  	internal void Update(IDVariant Value)
  	{
	  	// Values of type 0 change no aggregate at all, not even the count.
	  	if (Value.Type==0) return;

	  	// Count
	  	CountNN++;

	  	// Max
	  	if (Max.Type==0 || Value.CompareTo(Max)>0) Max=Value;

	  	// Min
	  	if (Min.Type==0 || Value.CompareTo(Min)<0) Min=Value;

	  	// Count, Min and Max take every value that is not type 0, but Sum, Sum2 and DistinctSum
	  	// take numeric values only, so AVG divides a numeric sum by the count of all values.
	  	if (IsNumber(Value))
	  	{
		  	// Sum
		  	Sum.set(IDL.Add(Sum, Value));

		  	// Sum2
		  	double v=Value.dblValue();
		  	Sum2+=(v*v);

    		// Only the first numeric value seen by this instance goes into DistinctSum; later ones
    		// are skipped.
    		if (UpdateDistinctSum)
    		{
				UpdateDistinctSum=false;
				DistinctSum.set(IDL.Add(DistinctSum, Value));
			}
	  	}
  	}

  	/// <summary>
  	/// Merges another aggregate by adding its counts and sums and keeping the larger Max and
  	/// smaller Min; Sum2 keeps adding, so STD stays correct across merges.
  	/// </summary>
  	internal void Update(CDSEAggr Src)
  	{
	  	CountNN+=Src.CountNN;
	  	if (Src.Max.Type!=0 && (Max.Type==0 || Src.Max.CompareTo(Max)>0)) Max=Src.Max;
	  	if (Min.Type==0 || Src.Min.CompareTo(Min)<0) Min=Src.Min;
	  	Sum.set(IDL.Add(Sum, Src.Sum));
	  	DistinctSum.set(IDL.Add(DistinctSum, Src.DistinctSum));
	  	Sum2+=Src.Sum2;
  	}


  	internal int Compare(IDVariant v1, IDVariant v2)
  	{
	  	return v1.CompareTo(v2);
  	}

  	/// <summary>
  	/// Type codes 1, 2 and 4 count as numeric.
  	/// </summary>
  	internal bool IsNumber(IDVariant v)
  	{
  		switch (v.Type)
	  	{
		  	case 1:
		  	case 2:
		  	case 4:
			  	return true;
	  	}
	  	return false;
  	}

  	/// <summary>
  	/// Writes the requested aggregate into RetVal; an unknown FunctType leaves RetVal unchanged.
  	/// </summary>
  	internal void GetAggrFunct(int FunctType, IDVariant RetVal)
  	{
	  	switch (FunctType)
	  	{
		  	case 1: // SUM
			  	RetVal.set(Sum);
			  	return;
		  	case 2: // AVG
			  	// With no values counted, RetVal is left unchanged, which avoids dividing by zero.
			  	if (CountNN==0) return;
			  	RetVal.set(IDL.Div(Sum, new IDVariant((long)CountNN)));
			  	return;
		  	case 3: // DIS
			  	// Computes the square of the standard deviation by reusing case 4 and multiplying
			  	// the result by itself.
			  	GetAggrFunct(4, RetVal);
			  	RetVal.set(IDL.Mul(RetVal, RetVal));
			  	return;
		  	case 4: // STD
			  	// With fewer than two values the result is left unchanged.
			  	if (CountNN<2) return;
		  	    double avg = Sum.dblValue()/CountNN;
                // Sample deviation from running sums: sum of (x-avg)^2 = Sum2 + n*avg^2 -
                // 2*avg*Sum, divided by n-1; e.g. values 2 and 4 give sqrt(2).
                double std = Math.Sqrt(  (Sum2 + CountNN * avg * avg - 2 * avg * Sum.dblValue())/(CountNN-1)  );
			    RetVal.set(new IDVariant(std));
			  	return;

		  	case 5: // COUNT
			  	RetVal.set(new IDVariant((long)CountNN));
			  	return;
		  	case 6: // MIN
			  	RetVal.set(Min);
			  	return;
		  	case 7: // MAX
			  	RetVal.set(Max);
			  	return;
		  	case 8: // SUMDISTINCT
			  	RetVal.set(DistinctSum);
			  	return;
      }
  	}
}


/// <summary>
/// Sorts row indexes by the values in several columns of a cached rowset; the first NumSort entries
/// of SortColumns and SortAscending are used as paired keys.
/// </summary>
internal class SortRS : IComparer
{
    internal int[] SortColumns;                 // Columns to sort
    internal bool[] SortAscending;              // Ascending/Descencing
    internal int NumSort;                       // Number of sort columns
    internal IDCachedRowSet RS;                    // The rowset to sort

    internal SortRS (int[] cols, bool[] asc, int n, IDCachedRowSet rs)
    {
        SortColumns=cols;
        SortAscending=asc;
        NumSort=n;
        RS=rs;
    }

    /// <summary>
    /// Both arguments are boxed row numbers. Columns are compared in order until one differs, so
    /// the first sort column has priority.
    /// </summary>
    public virtual int Compare (Object o1, Object o2)
    {
    	int r1=(int)o1;
	    int r2=(int)o2;
        int cmp=0;
	    for (int i=0; i<NumSort && cmp==0; i++)
	    {
		    IComparable o;					// Must implement comparable
		    IComparable w;
		    
		    try
		    {
    			o=(IComparable)RS.GetObjectDirect(r1, SortColumns[i]);
    			w=(IComparable)RS.GetObjectDirect(r2, SortColumns[i]);
    			// A null sorts before any value, and two nulls are equal.
    			if (null==o)
			    { // deal with NULLS--always smaller
				    cmp= (null==w) ? 0 : -1;
			    }
			    else if (null==w)
			    { // deal with NULLS--always smaller
				    cmp= (null==o) ? 0 : +1;
			    }
			    else cmp= o.CompareTo(w);
                // A descending column flips the result, and nulls then sort last, e.g. 3 against 5
                // gives a positive result.
                if (!SortAscending[i])
                    cmp=-cmp;
            }
            catch (Exception e)
            {
	            // The error is logged and cmp stays 0, so a column that cannot be compared counts
	            // as equal and the next column decides.
	            Console.Error.WriteLine("[SortRS::Compare] Exception while sorting: "+e.Message+"\n"+e.StackTrace);
	            Console.Error.Flush();
		    }
	    } // for i
	    // Zero means the rows are equal in every sort column.
	    return cmp;
    }
} // class SortRS

}
