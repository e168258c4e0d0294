/*
 * Reads a placeable metafile from a byte buffer to size an image XObject. Init fills the header
 * fields and turns the bounding box into Width and Height. It then walks the following records one
 * at a time until the data runs out or a record header is out of range. Finally it hands the
 * original bytes to PdfImage.Init, which writes the image dictionary. All records are read into
 * one reused record object.
 */
using System;
using System.IO;

namespace com.obrivia.idre.pdf.images
{
	[Serializable]
	sealed public class Wmf : PdfImage
	{
		/// <summary>
		/// Init reads these fields in declaration order from the start of the buffer: a 4-byte Key
		/// followed by six 2-byte values, 16 bytes in all.
		/// </summary>
		internal class t_PlaceableMetaHeader
		{
			internal int Key;
			internal ushort Handle;
			internal ushort Left;
			internal ushort Top;
			internal ushort Right;
			internal ushort Bottom;
			internal ushort Inch;
		}

		/// <summary>
		/// Size and Function form the record header; Parameters holds the 16-bit values that follow
		/// it.
		/// </summary>
		internal class t_StandardMetaRecord
		{
			internal int Size;
			internal ushort Function;
			internal ushort[] Parameters;
		}

		private t_PlaceableMetaHeader wmfh;

		public Wmf()
			: base()
		{
			// Created here because Init writes into it without allocating.
			this.wmfh = new t_PlaceableMetaHeader();

		}

                //Initialize the image with raw data
		public override void Init(byte[] DataPixels, int DataPixelsSize)
		{
			// The stream position advances with each GetNUINT call, so the order of the reads
			// below fixes the layout.
			MemoryStream wmf_mem = new MemoryStream(DataPixels);
			this.wmfh.Key = (int) PdfObject.GetNUINT(wmf_mem, 4);
			this.wmfh.Handle = (ushort) PdfObject.GetNUINT(wmf_mem, 2);
			this.wmfh.Left = (ushort) PdfObject.GetNUINT(wmf_mem, 2);
			this.wmfh.Top = (ushort) PdfObject.GetNUINT(wmf_mem, 2);
			this.wmfh.Right = (ushort) PdfObject.GetNUINT(wmf_mem, 2);
			this.wmfh.Bottom = (ushort) PdfObject.GetNUINT(wmf_mem, 2);
			this.wmfh.Inch = (ushort) PdfObject.GetNUINT(wmf_mem, 2);

			// The bounds are subtracted as int, divided by Inch and scaled by 72, so Top 0, Bottom
			// 1440 and Inch 1440 give 72. Bottom below Top gives a negative size, and Inch must be
			// nonzero for a usable result.
			this.Height = (int) ((float) (this.wmfh.Bottom - this.wmfh.Top) / this.wmfh.Inch * 72F);
			this.Width = (int) ((float) (this.wmfh.Right - this.wmfh.Left) / this.wmfh.Inch * 72F);

			bool EOF = false;
			t_StandardMetaRecord mtr = new t_StandardMetaRecord();
			while (!EOF)
			{
				// A record header needs 6 bytes, 4 for Size and 2 for Function; with fewer left
				// the walk ends.
				if (wmf_mem.Length - wmf_mem.Position < 6)
				{
					EOF = true;
					break;
				}
				mtr.Size = (int) PdfObject.GetNUINT(wmf_mem, 4);
				mtr.Function = (ushort) PdfObject.GetNUINT(wmf_mem, 2);
				// Size counts the 6 header bytes, leaving (Size - 6) / 2 parameters, so Size 10
				// gives 2. Integer division truncates toward zero: Size 5 to 7 give 0 parameters,
				// and Size 4 or below gives a negative count.
				int params_count = (mtr.Size - 4 - 2) / 2;
				// Function 0, a negative count, or more parameters than the remaining bytes can
				// hold all end the walk, so the parameter loop only runs when the rest of the
				// buffer covers it.
				if (mtr.Function == 0 || params_count < 0 || params_count > (wmf_mem.Length - wmf_mem.Position) / 2)
				{
					EOF = true;
					break;
				}
				// A new array is made for each record, while Size and Function on mtr are
				// overwritten on each pass.
				mtr.Parameters = new ushort[params_count];
				for (int i = 0; i < params_count; i++)
				{
					mtr.Parameters[i] = (ushort) PdfObject.GetNUINT(wmf_mem, 2);
				}

				switch (mtr.Function)
				{
					case 30:
					{
						break;
					}
					case 53:
					{
						break;
					}
					case 54:
					{
						break;
					}
					case 55 :
					{
						break;
					}
					case 79:
					{
						break;
					}
					case 80:
					{
						break;
					}
					case 81:
					{
						break;
					}
					case 82:
					{
						break;
					}
					case 94:
					{
						break;
					}
					case 247:
					{
						break;
					}
					case 248:
					{
						break;
					}
					case 258:
					{
						break;
					}
					case 259:
					{
						break;
					}
					case 260:
					{
						break;
					}
					case 261:
					{
						break;
					}
					case 262:
					{
						break;
					}
					case 263:
					{
						break;
					}
					case 264:
					{
						break;
					}
					case 295:
					{
						break;
					}
					case 296:
					{
						break;
					}
					case 297:
					{
						break;
					}
					case 298:
					{
						break;
					}
					case 299:
					{
						break;
					}
					case 300:
					{
						break;
					}
					case 301:
					{
						break;
					}
					case 302:
					{
						break;
					}
					case 313:
					{
						break;
					}
					case 322:
					{
						break;
					}
					case 332:
					{
						break;
					}
					case 333:
					{
						break;
					}
					case 496:
					{
						break;
					}
					case 505:
					{
						break;
					}
					case 513:
					{
						break;
					}
					case 514:
					{
						break;
					}
					case 515:
					{
						break;
					}
					case 516:
					{
						break;
					}
					case 517:
					{
						break;
					}
					case 518:
					{
						break;
					}
					case 519:
					{
						break;
					}
					case 520:
					{
						break;
					}
					case 521:
					{
						break;
					}
					case 522:
					{
						break;
					}
					case 523:
					{
						break;
					}
					case 524:
					{
						break;
					}
					case 525:
					{
						break;
					}
					case 526:
					{
						break;
					}
					case 527:
					{
						break;
					}
					case 528:
					{
						break;
					}
					case 529:
					{
						break;
					}
					case 530:
					{
						break;
					}
					case 531:
					{
						break;
					}
					case 532:
					{
						break;
					}
					case 544:
					{
						break;
					}
					case 552:
					{
						break;
					}
					case 561:
					{
						break;
					}
					case 564:
					{
						break;
					}
					case 762:
					{
						break;
					}
					case 763:
					{
						break;
					}
					case 764:
					{
						break;
					}
					case 765:
					{
						break;
					}
					case 804:
					{
						break;
					}
					case 805:
					{
						break;
					}
					case 1040:
					{
						break;
					}
					case 1041:
					{
						break;
					}
					case 1042:
					{
						break;
					}
					case 1043:
					{
						break;
					}
					case 1044:
					{
						break;
					}
					case 1045:
					{
						break;
					}
					case 1046:
					{
						break;
					}
					case 1047:
					{
						break;
					}
					case 1048:
					{
						break;
					}
					case 1049:
					{
						break;
					}
					case 1050:
					{
						break;
					}
					case 1051:
					{
						break;
					}
					case 1055:
					{
						break;
					}
					case 1065:
					{
						break;
					}
					case 1078:
					{
						break;
					}
					case 1313:
					{
						break;
					}
					case 1336:
					{
						break;
					}
					case 1352:
					{
						break;
					}
					case 1564:
					{
						break;
					}
					case 1565:
					{
						break;
					}
					case 1574:
					{
						break;
					}
					case 1583:
					{
						break;
					}
					case 1790:
					{
						break;
					}
					case 1791:
						break;
					case 2071:
					{
						break;
					}
					case 2074:
					{
						break;
					}
					case 2096:
					{
						break;
					}
					case 2338:
					{
						break;
					}
					case 2368:
					{
						break;
					}
					case 2610:
					{
						break;
					}
					case 2851:
					{
						break;
					}
					case 2881:
					{
						break;
					}
					case 3379:
					{
						break;
					}
				}
			}
			// Runs after the walk with the original buffer, once Width and Height are set, so the
			// dictionary gets the computed size; BitsPerComponent, ColorSpace and Palette keep
			// whatever values they already held.
			base.Init(DataPixels, DataPixelsSize);
		}
	}

	internal sealed class MetaState
	{
		private System.Collections.ArrayList GDIObjects = new System.Collections.ArrayList();
	}
}
