/*
 * Wraps a visual-style list from the com.obrivia.ids namespace and adds font caching and
 * padding/border arithmetic for rendering. Each attribute getter asks ISVSlist first, then
 * IAVSlist, and otherwise returns 0 or null. Many setters write to both lists, but gradient,
 * opacity, visual-attribute, derived and font setters write only to ISVSlist. set_VisualStyleList
 * must be called before Font or ResetFonts, because it builds the two font caches those methods
 * index into. GetPaddings builds on GetBorderWidths, and both turn a border type into per-side
 * sizes, optionally scaled to a unit.
 */
using System;
using System.Collections;
using com.obrivia.idre;
using com.obrivia.idre.pdf;

namespace com.obrivia.idre
{
	/// <summary>
	/// Each style index (IndVA) selects one entry of the wrapped list, and Index selects a sub-slot
	/// within that entry, such as a side or a font slot.
	/// </summary>
	[Serializable()]
	public sealed class VisAttrList
	{
		/// <summary>
		/// The getters prefer this list over IAVSlist whenever it is set.
		/// </summary>
		private com.obrivia.ids.VisAttrList ISVSlist = null;
		private com.obrivia.ids.VisAttrList IAVSlist = null;

		/// <summary>
		/// Font caches, indexed as [style][font slot][font string] to a MyFont; there are two
		/// independent caches, chosen by the WhichCache argument of Font and ResetFonts.
		/// </summary>
		private Hashtable [][] CachedFonts = null;		
		private Hashtable [][] CachedFonts2 = null;		

		public CBook Parent = null;

		/// <summary>
		/// Replaces the wrapped list, clears IAVSlist and discards both caches, so earlier MyFont
		/// objects are no longer reachable from here.
		/// </summary>
		public void set_VisualStyleList(com.obrivia.ids.VisAttrList AttrList) 
		{
			ISVSlist = AttrList;
			IAVSlist = null;

			// Each style gets 7 font slots, so any Index passed to Font must be in 0..6, or the
			// cache lookup throws.
			CachedFonts = new Hashtable[AttrList.Size()][];
			for(int i = 0 ; i < AttrList.Size() ; i++)
			{
				CachedFonts[i] = new Hashtable[7];
				for(int j = 0 ; j < CachedFonts[i].Length ; j++)
				{
					CachedFonts[i][j] = new Hashtable();
				}
			}
			CachedFonts2 = new Hashtable[AttrList.Size()][];
			for(int i = 0 ; i < AttrList.Size() ; i++)
			{
				CachedFonts2[i] = new Hashtable[7];
				for(int j = 0 ; j < CachedFonts2[i].Length ; j++)
				{
					CachedFonts2[i][j] = new Hashtable();
				}
			}		
		}


		/// <summary>
		/// Reports 0 when neither list is set.
		/// </summary>
		public int Size() 
		{
			if(ISVSlist != null)
				return ISVSlist.Size();

			else if(IAVSlist != null)
				return IAVSlist.Size();
			else
				return 0;
		}
		public void set_Size(int Value) 
		{
			if(ISVSlist != null)
				ISVSlist.set_Size(Value);

			if(IAVSlist != null)
				IAVSlist.set_Size(Value);
		}
		/// <summary>
		/// VisualAttribute and Derived fall back to IAVSlist on read, but their setters write only
		/// to ISVSlist.
		/// </summary>
		public System.Object VisualAttribute(int IndVA) {return (ISVSlist != null) ? ISVSlist.VisualAttribute(IndVA) : ((IAVSlist != null) ? IAVSlist.VisualAttribute(IndVA) : null);}
		public void set_VisualAttribute(int IndVA, com.obrivia.ids.VisAttrObj Value) {if(ISVSlist != null) ISVSlist.set_VisualAttribute(IndVA, Value);}
		public System.Object Derived(int IndVA) {return (ISVSlist != null) ? ISVSlist.Derived(IndVA) : ((IAVSlist != null) ? IAVSlist.Derived(IndVA):null);}
		public void set_Derived(int IndVA, com.obrivia.ids.VisAttrObj Value) {if(ISVSlist != null) ISVSlist.set_Derived(IndVA, Value);}
		public int Alignment(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.Alignment(IndVA, Index) : ((IAVSlist != null) ? IAVSlist.Alignment(IndVA, Index) : 0);}
		public void set_Alignment(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_Alignment(IndVA, Index, Value); if(IAVSlist != null) IAVSlist.set_Alignment(IndVA, Index, Value);}
		public int ControlType(int IndVA) { return (ISVSlist != null) ? ISVSlist.ControlType(IndVA) : ((IAVSlist != null) ? IAVSlist.ControlType(IndVA) : 0);}
		public void set_ControlType(int IndVA, int Value) {if(ISVSlist != null) ISVSlist.set_ControlType(IndVA, Value); if(IAVSlist != null) IAVSlist.set_ControlType(IndVA, Value);}
		public System.String Mask(int IndVA) { return (ISVSlist != null) ? ISVSlist.Mask(IndVA) : ((IAVSlist != null) ? IAVSlist.Mask(IndVA) : null);}
		public void set_Mask(int IndVA, System.String Value) {if(ISVSlist != null) ISVSlist.set_Mask(IndVA, Value); if(IAVSlist != null) IAVSlist.set_Mask(IndVA, Value);}
		public int RowOffset(int IndVA) { return (ISVSlist != null) ? ISVSlist.RowOffset(IndVA) : ((IAVSlist != null) ? IAVSlist.RowOffset(IndVA) : 0);}
		public void set_RowOffset(int IndVA, int Value) {if(ISVSlist != null) ISVSlist.set_RowOffset(IndVA, Value); if(IAVSlist != null) IAVSlist.set_RowOffset(IndVA, Value);}
		public int BorderType(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.BorderType(IndVA, Index) : ((IAVSlist != null) ? IAVSlist.BorderType(IndVA, Index) : 0);}
		public void set_BorderType(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_BorderType(IndVA, Index, Value); if(IAVSlist != null) IAVSlist.set_BorderType(IndVA, Index, Value);}
		public int Color(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.Color(IndVA, Index) : ((IAVSlist != null) ? IAVSlist.Color(IndVA, Index) : 0);}
		public void set_Color(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_Color(IndVA, Index, Value); if(IAVSlist != null) IAVSlist.set_Color(IndVA, Index, Value);}
		/// <summary>
		/// Gradient and opacity values exist only on ISVSlist; without it they read as 0 and writes
		/// are dropped.
		/// </summary>
		public int GradCol(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.GradCol(IndVA, Index) : 0;}
		public void set_GradCol(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_GradCol(IndVA, Index, Value);}
		public int GradDir(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.GradDir(IndVA, Index) : 0;}
		public void set_GradDir(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_GradDir(IndVA, Index, Value);}
		public int Opacity(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.Opacity(IndVA, Index) : 0;}
		public void set_Opacity(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_Opacity(IndVA, Index, Value);}
		

		public System.Object Font(int IndVA, int Index) { return Font(IndVA, Index, ""); }
		public System.Object Font(int IndVA, int Index, string BIUS) { return Font(IndVA, Index, BIUS, 1); }
		/// <summary>
		/// The font string comes from ISVSlist and can be modified by BIUS, and the resulting
		/// string is the cache key. This means the same slot can hold several MyFont objects, one
		/// per style variant. Any WhichCache other than 2 uses the first cache.
		/// </summary>
		public System.Object Font(int IndVA, int Index, string BIUS, int WhichCache) 
		{ 
			Hashtable[][] cachedFonts = null;
			if(WhichCache == 2)
				cachedFonts = CachedFonts2;
			else
				cachedFonts = CachedFonts;

			string xFont = ISVSlist.Font(IndVA, Index);

			// BIUS replaces the second comma-separated field, so "a,b,c" with BIUS "x" becomes
			// "a,x,c"; a font string with no comma has no second field, and the assignment throws.
			if(BIUS.Length > 0)
			{
				string[] split = xFont.Split(new char[] {','}); 
				split[1] = BIUS;
				xFont = String.Join(",", split);
			}
			


			// Hashtable returns null for a missing key, and set_Font stores null under a key, so
			// both cases fall through to building a new font.
			if(cachedFonts[IndVA][Index][xFont] != null)
				return cachedFonts[IndVA][Index][xFont];


			//	parse the font string:
			if(ISVSlist != null)
			{
				// Flag bits 22 (4194304) and 23 (8388608) ask MyFont to skew glyphs instead of
				// relying on a real bold or italic face.
				bool skew_bold = ((ISVSlist.Flags(IndVA) & 4194304) != 0);
				bool skew_italic = ((ISVSlist.Flags(IndVA) & 8388608) != 0);
				MyFont font = new MyFont(xFont, skew_bold, skew_italic);
				// Spacing and scale come from the style rather than the font string, yet the cache
				// key is only the string, so changing these values on the list does not affect
				// fonts already cached.
				font.LetterSpacing = ISVSlist.LetterSpacing(IndVA);
				font.HorizontalScale = ISVSlist.HorizontalScale(IndVA); 
				font.WordSpacing = ISVSlist.WordSpacing(IndVA);
				cachedFonts[IndVA][Index][xFont] = font; 
				return font;
			}

			return null;
		}
		/// <summary>
		/// Stores null under the new font string in the first cache so the next Font call rebuilds
		/// it; the second cache and entries under other strings are left as they are.
		/// </summary>
		public void set_Font(int IndVA, int Index, string Value) {if(ISVSlist != null) {ISVSlist.set_Font(IndVA, Index, Value); CachedFonts[IndVA][Index][Value] = null;}}
		public void set_Font(int IndVA, int Index, System.Drawing.Font Value) {}
	
		public int Flags(int IndVA) { return (ISVSlist != null) ? ISVSlist.Flags(IndVA) : ((IAVSlist != null) ? IAVSlist.Flags(IndVA) : 0);}
		public void set_Flags(int IndVA, int Value) {if(ISVSlist != null) ISVSlist.set_Flags(IndVA, Value); if(IAVSlist != null) IAVSlist.set_Flags(IndVA, Value);}
		public int CBorColor(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.CBorColor(IndVA, Index) : ((IAVSlist != null) ? IAVSlist.CBorColor(IndVA, Index) : 0);}
		public void set_CBorColor(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_CBorColor(IndVA, Index, Value); if(IAVSlist != null) IAVSlist.set_CBorColor(IndVA, Index, Value);}
		public int CBorWidth(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.CBorWidth(IndVA, Index) : ((IAVSlist != null) ? IAVSlist.CBorWidth(IndVA, Index) : 0);}
		public void set_CBorWidth(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_CBorWidth(IndVA, Index, Value); if(IAVSlist != null) IAVSlist.set_CBorWidth(IndVA, Index, Value);}
		public int CBorPadding(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.CBorPadding(IndVA, Index) : ((IAVSlist != null) ? IAVSlist.CBorPadding(IndVA, Index) : 0);}
		public void set_CBorPadding(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_CBorPadding(IndVA, Index, Value); if(IAVSlist != null) IAVSlist.set_CBorPadding(IndVA, Index, Value);}
		public int CBorType(int IndVA, int Index) { return (ISVSlist != null) ? ISVSlist.CBorType(IndVA, Index) : ((IAVSlist != null) ? IAVSlist.CBorType(IndVA, Index) : 0);}
		public void set_CBorType(int IndVA, int Index, int Value) {if(ISVSlist != null) ISVSlist.set_CBorType(IndVA, Index, Value); if(IAVSlist != null) IAVSlist.set_CBorType(IndVA, Index, Value);}
		
		/// <summary>
		/// Returns whether a mask was handled. An empty or missing mask returns false and leaves
		/// Text unchanged. The mask "=" copies Value as it is, and any other mask formats Value
		/// through IDL.Format with the context w. With only IAVSlist set, the method returns true
		/// without writing Text.
		/// </summary>
		public bool ApplyMask(int VisStyle, IDVariant Value, IDVariant Text, Object w)  
		{
			if(ISVSlist != null)
			{
				string mask = ISVSlist.Mask(VisStyle);
				if(mask == null || mask.Length == 0) return false;
				if(!mask.Equals("="))
					Text.set(IDL.Format(Value, new IDVariant(mask), w));
				else
					Text.set(Value);
				
				return true;
			}
			else if(IAVSlist != null)
			{
				return true;
			}

			return false;
		}

		public void GetPaddings(int IndVA, IDVariant TopPadding, IDVariant LeftPadding, IDVariant BottomPadding, IDVariant RightPadding) { GetPaddings(IndVA, TopPadding, LeftPadding, BottomPadding, RightPadding, -1, null);}
		public void GetPaddings(int IndVA, IDVariant TopPadding, IDVariant LeftPadding, IDVariant BottomPadding, IDVariant RightPadding, int Units) { GetPaddings(IndVA, TopPadding, LeftPadding, BottomPadding, RightPadding, Units, null);}
		/// <summary>
		/// Only the border type at Index 1 chooses the padding. Standard borders pad 12 on the
		/// bordered sides. Custom borders read CBorPadding with 1 = top, 2 = right, 3 = bottom and
		/// 4 = left. Types outside 1..9 give zero padding.
		/// </summary>
		public void GetPaddings(int IndVA, IDVariant TopPadding, IDVariant LeftPadding, IDVariant BottomPadding, IDVariant RightPadding, int Units,CPEBase PE)  
		{
			int b = BorderType(IndVA,1);
			float top = 0, left = 0, bottom = 0, right = 0;
			switch(b)
			{
				case 1: 	//	borderNone
				{
					top = left = bottom = right = 0;
				}break;
				
				case 4: 	//	borderBevel,
				case 5: 	//	borderEngraved,
				case 6: 	//	borderInset,
				case 7: 	//	borderRaised,
				case 8: 	//	borderShadow,
				{
					top = left = bottom = right = 12;
				}break;

				case 2: 	//	borderHoriz,
				{
					top = bottom = 12;
					left = right = 0;
				}break;

				case 3: 	//	borderVert
				{
					top = bottom = 0;
					left = right = 12;
				}break;
				
				case 9: 	//	borderCustom
				{
					top = CBorPadding(IndVA,1);
					left = CBorPadding(IndVA,4);
					bottom = CBorPadding(IndVA,3);
					right = CBorPadding(IndVA,2);
				}break;
			}

			#region Round Up Padding From Border Type

			// A Units of -1 leaves values as they are, 1 scales by 8.819445, and any other value
			// scales by 3.4722223; for example, a padding of 12 becomes 105.83334 or 41.666668.
			if(Units != -1)	// user has selected something
			{
				if(Units == 1) // mm							//	convert padding to proper units
				{
					top *= 8.819445f;
					left *= 8.819445f;
					bottom *= 8.819445f;
					right *= 8.819445f;
				}
				else // inch
				{
					top *= 3.4722223f;
					left *= 3.4722223f;
					bottom *= 3.4722223f;
					right *= 3.4722223f;
				}
			}
			#endregion
			#region Add Border Width

			// A null PE is not a CPEHTML, so it takes this branch. For a CPEHTML engine, the four
			// output variants are not written at all.
			if(!(PE is CPEHTML))
			{
				IDVariant boderTopWidth = new IDVariant(0), boderLeftWidth = new IDVariant(0), boderBottomWidth = new IDVariant(0), boderRightWidth = new IDVariant(0);
				// Border widths are scaled with the same Units, so both summands are in the same
				// unit.
				GetBorderWidths(IndVA, boderTopWidth, boderLeftWidth, boderBottomWidth, boderRightWidth, Units, PE);
		
				// Padding and border width are each truncated toward zero and then added. For
				// example, with type 2, Units -1 and PE null, top is 12 + 1 = 13 and left is 0 + 0
				// = 0.
				TopPadding.set(new IDVariant((int)top + boderTopWidth.intValue()));
				LeftPadding.set(new IDVariant((int)left + boderLeftWidth.intValue()));
				BottomPadding.set(new IDVariant((int)bottom + boderBottomWidth.intValue()));
				RightPadding.set(new IDVariant((int)right + boderRightWidth.intValue()));
			}
			#endregion
		}

		public void GetBorderWidths(int IndVA, IDVariant TopBrdWidth, IDVariant LeftBrdWidth, IDVariant BottomBrdWidth, IDVariant RightBrdWidth) { GetBorderWidths(IndVA, TopBrdWidth, LeftBrdWidth, BottomBrdWidth, RightBrdWidth, -1, null);}
		public void GetBorderWidths(int IndVA, IDVariant TopBrdWidth, IDVariant LeftBrdWidth, IDVariant BottomBrdWidth, IDVariant RightBrdWidth, int Units) { GetBorderWidths(IndVA, TopBrdWidth, LeftBrdWidth, BottomBrdWidth, RightBrdWidth, Units, null);}
		/// <summary>
		/// Follows the same side mapping as GetPaddings, with CBorWidth for custom borders.
		/// Standard borders use the engine's border size, or 1 when PE is null.
		/// </summary>
		public void GetBorderWidths(int IndVA, IDVariant TopBrdWidth, IDVariant LeftBrdWidth, IDVariant BottomBrdWidth, IDVariant RightBrdWidth, int Units,CPEBase PE)  
		{
			int b = BorderType(IndVA,1);
			float top = 0, left = 0, bottom = 0, right = 0;
			float brdWidth = PE != null ? PE.GetBorderSize() : 1;
			switch(b)
			{
				case 1: 	//	borderNone
				{
					top = left = bottom = right = 0;
				}break;
				
				case 4: 	//	borderBevel,
				case 5: 	//	borderEngraved,
				case 6: 	//	borderInset,
				case 7: 	//	borderRaised,
				case 8: 	//	borderShadow,
				{
					top = left = bottom = right = brdWidth;
				}break;

				case 2: 	//	borderHoriz,
				{
					top = bottom = brdWidth;
					left = right = 0;
				}break;

				case 3: 	//	borderVert
				{
					top = bottom = 0;
					left = right = brdWidth;
				}break;
				
				case 9: 	//	borderCustom
				{
					top = CBorWidth(IndVA,1);
					left = CBorWidth(IndVA,4);
					bottom = CBorWidth(IndVA,3);
					right = CBorWidth(IndVA,2);
				}break;
			}

			#region Round Up Padding From Border Type

			// With Units 1, PE null and type 4, each side is 1 * 8.819445 and is truncated to 8
			// below.
			if(Units != -1)	// user has selected something
			{
				if(Units == 1) // mm							//	convert padding to proper units
				{
					top *= 8.819445f;
					left *= 8.819445f;
					bottom *= 8.819445f;
					right *= 8.819445f;
				}
				else // inch
				{
					top *= 3.4722223f;
					left *= 3.4722223f;
					bottom *= 3.4722223f;
					right *= 3.4722223f;
				}
			}
			#endregion

			// The widths are always written, including zero for border types outside 1..9.
			TopBrdWidth.set(new IDVariant((int)top));
			LeftBrdWidth.set(new IDVariant((int)left));
			BottomBrdWidth.set(new IDVariant((int)bottom));
			RightBrdWidth.set(new IDVariant((int)right));
			
		}
		public void ResetFonts() { ResetFonts(1);}



		/// <summary>
		/// Calls Reset on every cached MyFont but keeps the entries, so later Font calls still
		/// return the same objects; the same cache selection as Font applies.
		/// </summary>
		public void ResetFonts(int WhichCache) 
		{
			Hashtable[][] cachedFonts = null;
			if(WhichCache == 2)
				cachedFonts = CachedFonts2;
			else
				cachedFonts = CachedFonts;

		
			for(int i = 0 ; i < cachedFonts.Length ; i++)
			{
				for(int j = 0 ; j < cachedFonts[i].Length ; j++)
				{
					System.Collections.IDictionaryEnumerator iDE = cachedFonts[i][j].GetEnumerator();
					while(iDE.MoveNext())
					{
						MyFont font = (MyFont)iDE.Value;
						// Entries nulled by set_Font stay in the table with a null value, so they
						// are skipped here.
						if(font != null)
							font.Reset();
					}
				}
			}
		}

		/// <summary>
		/// Delegates to ISVSlist; without it the result is 0.
		/// </summary>
		public int GetTrueIdx(int idx)
		{
			if (ISVSlist != null)
				return ISVSlist.GetTrueIdx(idx);
			return 0;
		}

		/// <summary>
		/// Runs once, before the class is first used, so system font files are scanned before any
		/// MyFont is built. The Windows paths are scanned without an existence check. On Linux,
		/// only the subdirectories of /usr/share/fonts/truetype whose names start with "liberation"
		/// are scanned, and only when that directory exists.
		/// </summary>
		static VisAttrList()
		{
			//
			// read in all system fonts:
			//
			PdfFont.scanFontDirectory("c:/windows/fonts");
			PdfFont.scanFontDirectory("c:/winnt/fonts");
			if (System.IO.Directory.Exists("/usr/share/fonts/truetype"))
				foreach (string d in System.IO.Directory.GetDirectories("/usr/share/fonts/truetype", "liberation*")) PdfFont.scanFontDirectory(d);
		}
	}
}
