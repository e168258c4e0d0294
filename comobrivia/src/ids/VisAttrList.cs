using System;
using System.Collections;
using System.Text;

namespace com.obrivia.ids
{
	/// <summary>
	/// One visual style: for each element of an object (a field's value or header, a graph's
	/// canvas, legend, ...) its font ("name,BIUS,size"), colours (BGR ints as Glb.RGB makes them,
	/// -1 for none), gradient, opacity, alignment and border; custom borders keep one width,
	/// colour, type and padding a side (1 top, 2 right, 3 bottom, 4 left); and, for the whole
	/// style, the flags, the mask and the printing settings.
	/// </summary>
	[Serializable]
	public sealed class VisAttrObj
	{
		public const int MAXELEMENTS = 24;

		// elements of a graph's style
		public const int BODYTEXT = 1;
		public const int CAPTIONWIN = 2;
		public const int LEGEND = 3;
		public const int LEGENDBACKGR = 4;
		public const int DATALABELS = 5;
		public const int CANVAS = 6;
		public const int CANVASBORDER = 7;
		public const int GRAPHICHIGH = 8;
		public const int ShapesLINE = 9;
		// sides of a custom border
		public const int TOPBORDER = 1;
		public const int RIGHTBORDER = 2;
		public const int BOTTOMBORDER = 3;
		public const int LEFTBORDER = 4;
		// border types (1 none, ..., 9 custom, as idre.VisAttrList reads them)
		public const int NONE_BORDER = 1;
		public const int CUSTOM_BORDER = 9;
		// alignments (as the report engine's CPEBase numbers them)
		public const int ALIGNDEFAULT = 1;
		public const int ALIGNLEFT = 2;
		public const int ALIGNCENTER = 3;
		public const int ALIGNRIGHT = 4;
		// flags
		public const int VALUESONLINE = 131072;

		public string Name = "";
		public string ClassName = "";
		public string ClassHeader = "";
		public string Cursor = "";
		public string iMask = "";
		public int iFlags = 0;
		public int iControlType = 0;
		public int iRowOffset = 0;
		public int iLetterSpacing = 0;
		public int iWordSpacing = 0;
		public int iHorizontalScale = 100;
		public int iHeaderOffset = 0;
		public VisAttrObj iDerived = null;

		public string[] iFont = new string[MAXELEMENTS];
		public int[] iColor = new int[MAXELEMENTS];
		public int[] iGradCol = new int[MAXELEMENTS];
		public int[] iGradDir = new int[MAXELEMENTS];
		public int[] iOpacity = new int[MAXELEMENTS];
		public int[] iAlignment = new int[MAXELEMENTS];
		public int[] iBorderType = new int[MAXELEMENTS];
		public int[] iCBorColor = new int[MAXELEMENTS];
		public int[] iCBorWidth = new int[MAXELEMENTS];
		public int[] iCBorType = new int[MAXELEMENTS];
		public int[] iCBorPadding = new int[MAXELEMENTS];

		internal bool RD3Changed = true;

		public VisAttrObj()
		{
			int black = Glb.RGB(0, 0, 0);
			for (int i = 0; i < MAXELEMENTS; i++)
			{
				iFont[i] = "Arial,,10";
				iColor[i] = -1;
				iGradCol[i] = -1;
				iOpacity[i] = 100;
				iAlignment[i] = ALIGNDEFAULT;
				iBorderType[i] = NONE_BORDER;
			}
			// no backgrounds but canvas and legend, which are white; texts and borders are black
			iColor[Glb.VISCLR_FOREVALUE] = iColor[Glb.VISCLR_FOREHEAD] = iColor[Glb.VISCLR_FOREGROUP] = iColor[Glb.VISCLR_BORDERS] = black;
			iColor[CANVAS] = Glb.RGB(255, 255, 255);
			iColor[LEGENDBACKGR] = Glb.RGB(255, 255, 255);
		}

		public VisAttrObj(string name) : this()
		{
			Name = name;
		}

		public VisAttrObj Clone()
		{
			VisAttrObj o = (VisAttrObj)MemberwiseClone();
			o.iFont = (string[])iFont.Clone();
			o.iColor = (int[])iColor.Clone();
			o.iGradCol = (int[])iGradCol.Clone();
			o.iGradDir = (int[])iGradDir.Clone();
			o.iOpacity = (int[])iOpacity.Clone();
			o.iAlignment = (int[])iAlignment.Clone();
			o.iBorderType = (int[])iBorderType.Clone();
			o.iCBorColor = (int[])iCBorColor.Clone();
			o.iCBorWidth = (int[])iCBorWidth.Clone();
			o.iCBorType = (int[])iCBorType.Clone();
			o.iCBorPadding = (int[])iCBorPadding.Clone();
			o.RD3Changed = true;
			return o;
		}

		private static int E(int i) { return (i >= 0 && i < MAXELEMENTS) ? i : 0; }

		public string Font(int i) { return iFont[E(i)]; }
		public int Color(int i) { return iColor[E(i)]; }
		public int GradCol(int i) { return iGradCol[E(i)]; }
		public int GradDir(int i) { return iGradDir[E(i)]; }
		public int Opacity(int i) { return iOpacity[E(i)]; }
		public int Alignment(int i) { return iAlignment[E(i)]; }
		public int BorderType(int i) { return iBorderType[E(i)]; }
		public int CBorColor(int i) { return iCBorColor[E(i)]; }
		public int CBorWidth(int i) { return iCBorWidth[E(i)]; }
		public int CBorType(int i) { return iCBorType[E(i)]; }
		public int CBorPadding(int i) { return iCBorPadding[E(i)]; }
		public int Flags() { return iFlags; }
		public string Mask() { return iMask; }

		/// <summary>The width of the border of an element on one side (1 top, 2 right, 3 bottom, 4 left), in pixels.</summary>
		public int BorderWidth(int Index, int Side)
		{
			int b = BorderType(Index);
			if (b == CUSTOM_BORDER)
				return CBorWidth(Side);
			if (b <= NONE_BORDER)
				return 0;
			if (b == 2)	// horizontal lines only
				return (Side == TOPBORDER || Side == BOTTOMBORDER) ? 1 : 0;
			if (b == 3)	// vertical lines only
				return (Side == RIGHTBORDER || Side == LEFTBORDER) ? 1 : 0;
			return 1;
		}

		/// <summary>
		/// Turns the outer rectangle of element Index into the one a CSS style must give: in the
		/// CSS box model borders (flBorder) and paddings (flPadding, those of a custom border) are
		/// drawn outside width and height, so they are taken off; -999 (not given) stays.
		/// </summary>
		public void AdaptWebRect(int Index, Rect r, int Mode, int BrowserClass, string ClsName, bool flPadding, bool flBorder)
		{
			int dw = 0, dh = 0;
			if (flBorder)
			{
				dw += BorderWidth(Index, RIGHTBORDER) + BorderWidth(Index, LEFTBORDER);
				dh += BorderWidth(Index, TOPBORDER) + BorderWidth(Index, BOTTOMBORDER);
			}
			if (flPadding && BorderType(Index) == CUSTOM_BORDER)
			{
				dw += CBorPadding(RIGHTBORDER) + CBorPadding(LEFTBORDER);
				dh += CBorPadding(TOPBORDER) + CBorPadding(BOTTOMBORDER);
			}
			if (r.Width != -999)
				r.Width = Math.Max(0, r.Width - dw);
			if (r.Height != -999)
				r.Height = Math.Max(0, r.Height - dh);
		}
	}

	/// <summary>
	/// The table of the visual styles of an application: panels, graphs and books read their
	/// look from it by style index (the report engine through idre.VisAttrList). A style index
	/// outside the table reads the default style. When the application is a component, SynchTo
	/// copies its styles into its owner's table and GetTrueIdx gives the index there.
	/// </summary>
	[Serializable]
	public sealed class VisAttrList
	{
		/// <summary>Element of a panel's style that holds the colours of its body.</summary>
		public const int ATT_BODY = 0;

		private ArrayList List = new ArrayList();
		private int[] TrueIdx = null;			// index in the owner's table, for a component
		private static readonly VisAttrObj DefaultVS = new VisAttrObj();

		private VisAttrObj VS(int IndVA)
		{
			return (IndVA >= 0 && IndVA < List.Count) ? (VisAttrObj)List[IndVA] : DefaultVS;
		}

		private VisAttrObj VSW(int IndVA)
		{
			if (IndVA >= List.Count)
				set_Size(IndVA + 1);
			VisAttrObj o = (VisAttrObj)List[IndVA];
			o.RD3Changed = true;
			return o;
		}

		public int Size() { return List.Count; }
		public void set_Size(int Value)
		{
			while (List.Count < Value) List.Add(new VisAttrObj());
			if (List.Count > Value) List.RemoveRange(Value, List.Count - Value);
		}

		public VisAttrObj VisualAttribute(int IndVA) { return VS(IndVA); }
		public void set_VisualAttribute(int IndVA, VisAttrObj Value)
		{
			if (IndVA >= List.Count) set_Size(IndVA + 1);
			List[IndVA] = Value;
			Value.RD3Changed = true;
		}
		public VisAttrObj Derived(int IndVA) { return VS(IndVA).iDerived; }
		public void set_Derived(int IndVA, VisAttrObj Value) { VSW(IndVA).iDerived = Value; }

		/// <summary>The index of the style called VSName, 0 (the default style) when there is none.</summary>
		public int GetVS(string VSName)
		{
			if (VSName == null) return 0;
			for (int i = 0; i < List.Count; i++)
				if (((VisAttrObj)List[i]).Name.Equals(VSName, StringComparison.OrdinalIgnoreCase))
					return i;
			return 0;
		}

		public string Font(int IndVA, int Index) { return VS(IndVA).Font(Index); }
		public void set_Font(int IndVA, int Index, string Value) { VSW(IndVA).iFont[Index] = Value; }
		public int Color(int IndVA, int Index) { return VS(IndVA).Color(Index); }
		public void set_Color(int IndVA, int Index, int Value) { VSW(IndVA).iColor[Index] = Value; }
		public int GradCol(int IndVA, int Index) { return VS(IndVA).GradCol(Index); }
		public void set_GradCol(int IndVA, int Index, int Value) { VSW(IndVA).iGradCol[Index] = Value; }
		public int GradDir(int IndVA, int Index) { return VS(IndVA).GradDir(Index); }
		public void set_GradDir(int IndVA, int Index, int Value) { VSW(IndVA).iGradDir[Index] = Value; }
		public int Opacity(int IndVA, int Index) { return VS(IndVA).Opacity(Index); }
		public void set_Opacity(int IndVA, int Index, int Value) { VSW(IndVA).iOpacity[Index] = Value; }
		public int Alignment(int IndVA, int Index) { return VS(IndVA).Alignment(Index); }
		public void set_Alignment(int IndVA, int Index, int Value) { VSW(IndVA).iAlignment[Index] = Value; }
		public int BorderType(int IndVA, int Index) { return VS(IndVA).BorderType(Index); }
		public void set_BorderType(int IndVA, int Index, int Value) { VSW(IndVA).iBorderType[Index] = Value; }
		public int CBorColor(int IndVA, int Index) { return VS(IndVA).CBorColor(Index); }
		public void set_CBorColor(int IndVA, int Index, int Value) { VSW(IndVA).iCBorColor[Index] = Value; }
		public int CBorWidth(int IndVA, int Index) { return VS(IndVA).CBorWidth(Index); }
		public void set_CBorWidth(int IndVA, int Index, int Value) { VSW(IndVA).iCBorWidth[Index] = Value; }
		public int CBorType(int IndVA, int Index) { return VS(IndVA).CBorType(Index); }
		public void set_CBorType(int IndVA, int Index, int Value) { VSW(IndVA).iCBorType[Index] = Value; }
		public int CBorPadding(int IndVA, int Index) { return VS(IndVA).CBorPadding(Index); }
		public void set_CBorPadding(int IndVA, int Index, int Value) { VSW(IndVA).iCBorPadding[Index] = Value; }

		public int Flags(int IndVA) { return VS(IndVA).iFlags; }
		public void set_Flags(int IndVA, int Value) { VSW(IndVA).iFlags = Value; }
		public string Mask(int IndVA) { return VS(IndVA).iMask; }
		public void set_Mask(int IndVA, string Value) { VSW(IndVA).iMask = Value; }
		public int ControlType(int IndVA) { return VS(IndVA).iControlType; }
		public void set_ControlType(int IndVA, int Value) { VSW(IndVA).iControlType = Value; }
		public int RowOffset(int IndVA) { return VS(IndVA).iRowOffset; }
		public void set_RowOffset(int IndVA, int Value) { VSW(IndVA).iRowOffset = Value; }
		public int LetterSpacing(int IndVA) { return VS(IndVA).iLetterSpacing; }
		public int WordSpacing(int IndVA) { return VS(IndVA).iWordSpacing; }
		public int HorizontalScale(int IndVA) { return VS(IndVA).iHorizontalScale; }
		public int HeaderOffset(int IndVA) { return VS(IndVA).iHeaderOffset; }

		/// <summary>
		/// Turns the outer rectangle of an element into the one its style attribute must give
		/// (see VisAttrObj.AdaptWebRect); -999 (not given) stays as it is.
		/// </summary>
		public void AdaptWebRect(int IndVA, int Index, Rect r, int Mode, int BrowserClass, string ClsName)
		{
			VS(IndVA).AdaptWebRect(Index, r, Mode, BrowserClass, ClsName, false, true);
		}

		public string GetWebRect(int IndVA, int Index, Rect r, int Mode, int BrowserClass)
		{
			return GetWebRect(IndVA, Index, r.Left, r.Top, r.Width, r.Height, Mode, BrowserClass, null);
		}

		public string GetWebRect(int IndVA, int Index, Rect r, int Mode, int BrowserClass, string ClsName)
		{
			return GetWebRect(IndVA, Index, r.Left, r.Top, r.Width, r.Height, Mode, BrowserClass, ClsName);
		}

		public string GetWebRect(int IndVA, int Index, int Left, int Top, int Width, int Height, int Mode, int BrowserClass)
		{
			return GetWebRect(IndVA, Index, Left, Top, Width, Height, Mode, BrowserClass, null);
		}

		/// <summary>
		/// The CSS position and size of an element drawn with the style IndVA (the rest of its look
		/// comes from the VSV/VSH classes of the style sheet); -999 leaves a side out.
		/// </summary>
		public string GetWebRect(int IndVA, int Index, int Left, int Top, int Width, int Height, int Mode, int BrowserClass, string ClsName)
		{
			Rect r = new Rect();
			r.Left = Left;
			r.Top = Top;
			r.Width = Width;
			r.Height = Height;
			AdaptWebRect(IndVA, Index, r, Mode, BrowserClass, ClsName);
			StringBuilder sb = new StringBuilder();
			if (r.Left != -999) sb.Append("left:" + r.Left + "px;");
			if (r.Top != -999) sb.Append("top:" + r.Top + "px;");
			if (r.Width != -999) sb.Append("width:" + r.Width + "px;");
			if (r.Height != -999) sb.Append("height:" + r.Height + "px;");
			if (sb.Length > 0) sb.Length--;
			return sb.ToString();
		}

		/// <summary>Index of the style in the table the client knows (the owner's, for a component).</summary>
		public int GetTrueIdx(int idx)
		{
			return (TrueIdx != null && idx >= 0 && idx < TrueIdx.Length) ? TrueIdx[idx] : idx;
		}

		/// <summary>The opposite of GetTrueIdx: from the owner's index to this table's.</summary>
		public int GetTrueIdxInverse(WebEntryPoint w, int idx)
		{
			if (TrueIdx != null)
				for (int i = 0; i < TrueIdx.Length; i++)
					if (TrueIdx[i] == idx) return i;
			return idx;
		}

		/// <summary>
		/// Copies the styles of a component into the table of its owner: a style with the name of
		/// one of the owner's is that one, the others are added at the end.
		/// </summary>
		public void SynchTo(VisAttrList Dst)
		{
			if (Dst == null || Dst == this)
				return;
			TrueIdx = new int[List.Count];
			for (int i = 0; i < List.Count; i++)
			{
				VisAttrObj o = (VisAttrObj)List[i];
				int j = -1;
				if (o.Name.Length > 0)
					for (int k = 0; k < Dst.List.Count && j == -1; k++)
						if (((VisAttrObj)Dst.List[k]).Name.Equals(o.Name, StringComparison.OrdinalIgnoreCase))
							j = k;
				if (j == -1)
				{
					j = Dst.List.Count;
					Dst.List.Add(o.Clone());
				}
				TrueIdx[i] = j;
			}
		}

		/// <summary>
		/// Sends the styles to the RD3 client: all of them in a full tree, otherwise those changed
		/// since the last time. Answers whether anything was written.
		/// </summary>
		internal bool RD3RenderDifferences(XMLNode pnode, bool fulltree)
		{
			XMLNode t = null;
			bool ret = false;
			for (int i = 0; i < List.Count; i++)
			{
				VisAttrObj o = (VisAttrObj)List[i];
				if (!fulltree && !o.RD3Changed)
					continue;
				if (t == null)
				{
					t = pnode.AddNewElement(fulltree ? "vsl" : "chg");
					t.SetAttribute("id", "vsl");
				}
				XMLNode v = t.AddNewElement("vis");
				v.SetAttribute("id", GetTrueIdx(i).ToString());
				if (o.Name.Length > 0) v.SetAttribute("nam", o.Name);
				v.SetAttribute("ctt", o.iControlType.ToString());
				if (o.iMask.Length > 0) v.SetAttribute("msk", o.iMask);
				v.SetAttribute("rof", o.iRowOffset.ToString());
				v.SetAttribute("flg", o.iFlags.ToString());
				v.SetAttribute("lsp", o.iLetterSpacing.ToString());
				v.SetAttribute("wsp", o.iWordSpacing.ToString());
				v.SetAttribute("hsc", o.iHorizontalScale.ToString());
				if (o.iDerived != null) v.SetAttribute("der", o.iDerived.Name);
				if (o.Cursor.Length > 0) v.SetAttribute("cur", o.Cursor);
				v.SetAttribute("hof", o.iHeaderOffset.ToString());
				if (o.ClassName.Length > 0) v.SetAttribute("cls", o.ClassName);
				if (o.ClassHeader.Length > 0) v.SetAttribute("clh", o.ClassHeader);
				for (int e = 0; e < VisAttrObj.MAXELEMENTS; e++)
				{
					v.SetAttribute("fnt" + e, o.iFont[e]);
					v.SetAttribute("col" + e, o.iColor[e].ToString());
					if (o.iGradCol[e] != -1) v.SetAttribute("grc" + e, o.iGradCol[e] + "," + o.iGradDir[e]);
					if (o.iOpacity[e] != 100) v.SetAttribute("opa" + e, o.iOpacity[e].ToString());
					if (o.iAlignment[e] != VisAttrObj.ALIGNDEFAULT) v.SetAttribute("aln" + e, o.iAlignment[e].ToString());
					if (o.iBorderType[e] != VisAttrObj.NONE_BORDER) v.SetAttribute("bor" + e, o.iBorderType[e].ToString());
				}
				o.RD3Changed = false;
				ret = true;
			}
			return ret;
		}
	}
}
