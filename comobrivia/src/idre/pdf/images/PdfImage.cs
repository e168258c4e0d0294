using System;

namespace com.obrivia.idre.pdf.images
{
	/// <summary>
	/// Base of the image decoders: an image XObject whose stream holds the pixels set by the
	/// decoder's Init. ColorSpace holds the number of colour components (1 gray, 3 RGB, 4 CMYK);
	/// a Palette (a PDF literal string of RGB triples) makes the image indexed.
	/// </summary>
	[Serializable]
	public class PdfImage : PdfObject
	{
		public enum COLORSPACE { BITMAP = 1, INDEXED = 2, RGB = 3, CMYK = 4 }

		public int Width;
		public int Height;
		public int BitsPerComponent = 8;
		public int ColorSpace = (int) COLORSPACE.RGB;
		public byte[] Palette;
		public int PaletteSize;
		public int PaletteLen;
		public int Param;

		public PdfImage()
		{
			Dict = new PdfDictionary();
			HasStream = true;
		}

		/// <summary>
		/// Called by the decoders once Width, Height, BitsPerComponent, ColorSpace, Palette and Data
		/// are known: writes the image dictionary.
		/// </summary>
		public virtual void Init(byte[] DataPixels, int DataPixelsSize)
		{
			Dict.Add("/Type", "/XObject");
			Dict.Add("/Subtype", "/Image");
			Dict.Add("/Width", Width);
			Dict.Add("/Height", Height);
			Dict.Add("/BitsPerComponent", BitsPerComponent);
			if (Palette != null)
			{
				PdfArray cs = new PdfArray();
				cs.Add("/Indexed");
				cs.Add("/DeviceRGB");
				cs.Add(PaletteSize / 3 - 1);
				cs.Add(Palette, PaletteLen);
				Dict.Add("/ColorSpace", cs);
			}
			else
				Dict.Add("/ColorSpace", ColorSpace == (int) COLORSPACE.BITMAP ? "/DeviceGray" : ColorSpace == (int) COLORSPACE.CMYK ? "/DeviceCMYK" : "/DeviceRGB");
		}
	}
}
