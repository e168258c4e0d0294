using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace com.obrivia.idre.pdf.images
{
	/// <summary>
	/// BMP decoder (also fed by the PNG path, which converts to BMP first): the pixels become
	/// 8 bit RGB triples.
	/// </summary>
	[Serializable]
	public sealed class Bitmap : PdfImage
	{
		public override void Init(byte[] DataPixels, int DataPixelsSize)
		{
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(new MemoryStream(DataPixels, 0, DataPixelsSize)))
			{
				Width = bmp.Width;
				Height = bmp.Height;
				BitmapData bd = bmp.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				byte[] row = new byte[Width * 3];
				DataSize = Width * Height * 3;
				Data = new byte[DataSize];
				for (int y = 0; y < Height; y++)
				{
					Marshal.Copy(new IntPtr(bd.Scan0.ToInt64() + (long) y * bd.Stride), row, 0, row.Length);
					// 24bppRgb rows hold blue, green, red
					for (int x = 0; x < Width * 3; x += 3)
					{
						Data[y * Width * 3 + x] = row[x + 2];
						Data[y * Width * 3 + x + 1] = row[x + 1];
						Data[y * Width * 3 + x + 2] = row[x];
					}
				}
				bmp.UnlockBits(bd);
			}
			BitsPerComponent = 8;
			ColorSpace = (int) COLORSPACE.RGB;
			base.Init(DataPixels, DataPixelsSize);
		}
	}
}
