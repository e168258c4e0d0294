/*
 * Holds one measured run of text with its position, font metrics and per-character widths, and
 * trims that text to fit a width.
 */
using System;
using System.Collections;
using System.Drawing;

namespace com.obrivia.idre
{

[Serializable]
public sealed class CSpanDiv
{
    internal short DataType;
    internal short Riga;
    internal short TextHeight;
    internal int TextWidth;
    internal short TextAscent;
    internal short TextLineGap;
    internal Point Point;
    internal String Text;
    internal ARptSpan Span;
    internal ArrayList CharPos;
    internal short JustSpace;
    internal short DelSpaces;
    internal short DelSpacesWidth;
	/// <summary>
	/// Costruisce un oggetto <code>CSpanDiv</code> vuoto.
	/// </summary>
    public CSpanDiv()
    {
        Text = "";
        DataType = 0;
        TextHeight = 0;
        TextWidth = 0;
        TextAscent = 0;
        TextLineGap = 0;
        Point = new Point(0, 0);
        Span = null;
        Riga = 0;
        CharPos = new ArrayList();
        JustSpace = 0;
        DelSpaces = 0;
        DelSpacesWidth = 0;
    }

    /// <summary>
    /// Adds two units of slack to Width. If TextWidth is over that limit, it returns the text
    /// before the first character whose running CharPos sum passes the limit, so CharPos needs a
    /// boxed int for each character it reaches. Example: "abc" with widths 5, 5 and 5, TextWidth 15
    /// and Width 8 gives a limit of 10; the sum reaches 15 at index 2, so "ab" is returned. A
    /// negative Width returns an empty string.
    /// </summary>
    public String GetText(int Width)
    {
        if (Width < 0)
            return "";
        Width += 2;
        if (TextWidth > Width)
        {
            int L = 0;
            for (int i = 0; i < Text.Length; i++)
            {
                L = L + (int)CharPos[i];
                if (L > Width)
                    return Text.Substring(0, i);
            }
        }
        return Text;
    }
}
}
