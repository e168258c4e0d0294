using System;

namespace com.obrivia.idre.pdf.images
{
	/// <summary>
	/// String table of the GIF LZW decoder: the codes below the clear code are single pixels,
	/// clear and end codes follow, and every other code is a known code plus one pixel.
	/// Size is the next free code, from which the decoder takes its code width.
	/// </summary>
	[Serializable]
	internal sealed class GifLZWDictionary
	{
		private const int MAXCODES = 4096;
		private int ClearCode;
		private int[] Prefix = new int[MAXCODES];
		private int[] Suffix = new int[MAXCODES];
		private int[] Length = new int[MAXCODES];
		internal int Size;

		internal GifLZWDictionary(int vClearCode)
		{
			ClearCode = vClearCode;
			for (int i = 0; i < ClearCode; i++)
			{
				Suffix[i] = i;
				Length[i] = 1;
			}
			Reset();
		}

		internal void Reset()
		{
			Size = ClearCode + 2;
		}

		internal void AddItem(int PrefixCode, int Pixel)
		{
			if (Size >= MAXCODES)
				return;
			Prefix[Size] = PrefixCode;
			Suffix[Size] = Pixel;
			Length[Size] = Length[PrefixCode] + 1;
			Size++;
		}

		/// <summary>
		/// Writes the pixels of Code into Buf from Pos on; returns the position after them.
		/// </summary>
		internal int GetString(int Code, int[] Buf, int Pos)
		{
			int n = Length[Code];
			for (int i = Pos + n - 1; i >= Pos; i--)
			{
				Buf[i] = Suffix[Code];
				Code = Prefix[Code];
			}
			return Pos + n;
		}
	}
}
