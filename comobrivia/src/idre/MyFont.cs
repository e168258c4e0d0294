/*
 * Describes a font in one of two forms. The first is built from a "name,style,size" string and
 * backed by a PdfFont; the second wraps a System.Drawing Font. Ascent, line gap and height are
 * computed once, during construction. Width measurement walks the text character by character
 * using the PdfFont's widths and kerning, applies scaling and spacing, and converts each width
 * through the caller's CPEBase, so it only yields widths when the PdfFont form is present.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Text;
using com.obrivia.idre.pdf;

namespace com.obrivia.idre
{
[Serializable]
public sealed class MyFont
{
    internal String Name = "";
    internal bool Bold;
    internal bool Italic;
    internal bool Underline;
    internal bool StrikeOut;
    internal bool EmbedFont;
    internal bool UnicoFont;
    internal float Size;
    internal float Ascent;
    internal float Height;
    internal float LineGap;
    internal PdfFont FontS;
    internal Font FontA;
    //Parametri di allineamento
    internal int LetterSpacing = -1;
    internal int WordSpacing = -1;
    internal int HorizontalScale = -1;

    /// <summary>
    /// Splits at the first two commas. For example, "Arial,BI,10" gives Name "Arial", Bold and
    /// Italic, and Size 10. Style letters count anywhere in the middle field. A string with fewer
    /// than two commas makes Substring throw.
    /// </summary>
    internal MyFont(String FullFontName, bool vEmbedFont, bool vUnicoFont)
    {
        FontS = null;
        FontA = null;
        Name = FullFontName.Substring(0, FullFontName.IndexOf(","));
        FullFontName = FullFontName.Substring(FullFontName.IndexOf(",") + 1);
        String Style = FullFontName.Substring(0, FullFontName.IndexOf(","));
        EmbedFont = vEmbedFont;
        UnicoFont = vUnicoFont;
        Bold = (Style.IndexOf("B") != -1);
        Italic = (Style.IndexOf("I") != -1);
        Underline = (Style.IndexOf("U") != -1);
        StrikeOut = (Style.IndexOf("S") != -1);
        FullFontName = FullFontName.Substring(FullFontName.IndexOf(",") + 1);
        try
        {
            // Parsed with the current culture. If parsing fails, the error is logged and Size
            // stays 0, which leaves Ascent, LineGap and Height at 0.
            float s = System.Single.Parse(FullFontName);
            Size = s; 
        }
        catch (System.FormatException e)
        {
            Console.Error.WriteLine("[MyFont::<Init>] NumberFormatException: " + e.Message);
            Console.Error.Flush();
        }

        FontS = PdfFont.getFont(Name, Bold, Italic);
        FontS.iIsUnicode = UnicoFont;
        Ascent = FontS.getAscent() * Size;
        // The line gap is the descent plus the leading, each scaled by Size, and Height adds it to
        // the ascent.
        LineGap = -FontS.getDescent() * Size + FontS.getLeading() * Size;
        Height = Ascent + LineGap;
    }

    /// <summary>
    /// FontS is left null in this form, so GetCharacterPlacement and GetStringWidth produce nothing
    /// for it. Bold and Italic are only set when the style is exactly that single value, so a bold
    /// italic font sets neither.
    /// </summary>
    internal MyFont(Font Font, Graphics GraphObj)
    {
        FontA = Font;
        Name = FontA.Name;
        Size = (int)FontA.Size;
        Bold = (FontA.Style == FontStyle.Bold);
        Italic = (FontA.Style == FontStyle.Italic);
        Underline = false;
        StrikeOut = false;

        Font FaSel = FontA;
        Height = (int)FaSel.GetHeight();
        FontFamily ffs = FaSel.FontFamily;
        // The arithmetic is integer: the truncated size times the cell ascent, divided by the em
        // height. For example, 10 * 1854 / 2048 gives 9. LineGap here uses the whole line spacing
        // rather than the descent plus leading.
        Ascent = (int)FaSel.Size * ffs.GetCellAscent(FaSel.Style) / ffs.GetEmHeight(FaSel.Style);
        LineGap = (int)FaSel.Size * ffs.GetLineSpacing(FaSel.Style) / ffs.GetEmHeight(FaSel.Style);
    }

    public PdfFont ServletFont()
    {
        // The asserts only fire in debug builds; otherwise a null may be returned.
        System.Diagnostics.Debug.Assert(FontS != null);
        return FontS;
    }

    public Font AppletFont()
    {
        System.Diagnostics.Debug.Assert(FontA != null);
        return FontA;
    }
    
    /// <summary>
    /// Replaces CharPos with one physical width per character for the first StrLen characters, and
    /// CSpanDiv.GetText later sums these widths. StrLen must not exceed the text length. Parent
    /// must be non-null whenever FontS is set.
    /// </summary>
    public void GetCharacterPlacement(String TextLine, int StrLen, ArrayList CharPos, Graphics GraphObj, CPEBase Parent)
    {
        CharPos.Clear();
        if (FontS != null)
        {
        	for (int i = 0; i < StrLen; i++) 
        	{
        	    // PdfFont widths are per thousand units of size. For example, a width of 500 at
        	    // Size 10 gives 5.
        	    float Width = (FontS.GetCharWidth(TextLine[i]) / 1000.0f) * Size;
                if (i > 0)
        		    Width += (FontS.GetKerning(TextLine[i-1], TextLine[i]) * Size);
                //Horizontal scaling
        		if (HorizontalScale != 0 && HorizontalScale != 100)
					Width = (float)((Width * HorizontalScale) / 100.0f);
        		//Character spacing
        		if (LetterSpacing != 0)
        			Width += (LetterSpacing/100.0f);
        		//Word Spacing
        		if (WordSpacing != 0 && TextLine[i] == ' ')
        			Width += (WordSpacing/100.0f);

        		//Correzione per font in HTML
        		if (Parent != null && Parent is CPEHTML && Parent.Parent.HtmlFontHStretch != 0)
        		    Width *= (1.0f + (Parent.Parent.HtmlFontHStretch / 100.0f));

                CharPos.Add(Parent.FromPointsToPhysical(Width));
        	}
        }
    }

    /// <summary>
    /// Performs the same per-character calculation without the HTML stretch, converting and summing
    /// each character separately. The result can therefore differ from a CharPos total for HTML
    /// parents. It returns 0 when FontS is null.
    /// </summary>
    public int GetStringWidth(String Str, Graphics GraphObj, CPEBase Parent)
    {
        int Width = 0;
        if (FontS != null)
        	for (int i = 0; i < Str.Length; i++)
        	{
        	    float fnCharWidth = (FontS.GetCharWidth(Str[i]) / 1000.0f) * Size;
                if (i > 0)
        		    fnCharWidth += FontS.GetKerning(Str[i-1], Str[i]) * Size;
                //Horizontal scaling
        		if (HorizontalScale != 0 && HorizontalScale != 100)
					fnCharWidth = (float)(fnCharWidth * HorizontalScale / 100.0f);
        		//Character spacing
        		if (LetterSpacing != 0)
        			fnCharWidth += LetterSpacing / 100f;
        		//Word Spacing
        		if (WordSpacing != 0 && Str[i] == ' ')
        			fnCharWidth += WordSpacing / 100f;
                Width += Parent.FromPointsToPhysical(fnCharWidth);
        	}
        return Width;
    }

    public void Reset()
    {
        if (FontS != null)
            FontS.Reset();
    }

    public override String ToString()
    {
        StringBuilder Buf = new StringBuilder();
        Buf.Append("Name = " + Name + ",");
        Buf.Append((Bold)?"B":"");
        Buf.Append((Italic)?"I":"");
        Buf.Append(", " + Size);
        Buf.Append("\nHeight = " + Height);
        Buf.Append("\nAscent = " + Ascent);
        Buf.Append("\nLineGap = " + LineGap);
        Buf.Append("\nEMBED = " + EmbedFont);
        Buf.Append("\nUNICODE = " + UnicoFont);
        if (FontS != null)
        {
            Buf.Append("\nServlet");
            Buf.Append("   FontName = " + FontS.FontName);
            Buf.Append("   FontPath = " + FontS.FontPath);
            Buf.Append("   FamilyName = " + FontS.FamilyName);
            Buf.Append("   FullName = " + FontS.FullName);
            Buf.Append("   IsBold = " + FontS.IsBold);
            Buf.Append("   IsItalic = " + FontS.IsItalic);
        }
        if (FontA != null)
        {
            Buf.Append("\nApplet");
            Buf.Append("   IsBold = " + (FontA.Style == FontStyle.Bold));
            Buf.Append("   IsItalic = " + (FontA.Style == FontStyle.Italic));
        }
        return Buf.ToString();
    }
}
}
