#define USELOCK
#if USELOCK
#define USELOCK_LOADFONT
#endif
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Globalization;


namespace com.obrivia.idre.pdf
{
	/// <summary>PdfFont class use for embedding TrueType fonts into pdf documents.
	/// Limitations:
	/// 	- Doesn't supports TrueType Collections.
	/// 	- Doesn't support embedding of fonts licenced for "Preview & Print" only </summary>
	[Serializable]
	public class PdfFont:PdfDictionary
	{
		
		internal System.Collections.Hashtable UsedGlyps = new System.Collections.Hashtable();
		
		internal class t_Header
		{
			internal long flags; // 16 bit
			internal long unitsPerEm; // 16 bit
			internal short xMin;
			internal short yMin;
			internal short xMax;
			internal short yMax;
			internal long macStyle;
		}
		internal class t_HorizontalHeader
		{
			internal short Ascender;
			internal short Descender;
			internal short LineGap;
			internal int advanceWidthMax;
			internal short minLeftSideBearing;
			internal short minRightSideBearing;
			internal short xMaxExtent;
			internal short caretSlopeRise;
			internal short caretSlopeRun;
			internal int numberOfHMetrics;
		}
		internal class t_WindowsMetrics
		{
			internal short xAvgCharWidth; // 16 bit
			internal long usWeightClass; // 16 bit
			internal long usWidthClass; // 16 bit
			internal short fsType;
			internal short ySubscriptXSize;
			internal short ySubscriptYSize;
			internal short ySubscriptXOffset;
			internal short ySubscriptYOffset;
			internal short ySuperscriptXSize;
			internal short ySuperscriptYSize;
			internal short ySuperscriptXOffset;
			internal short ySuperscriptYOffset;
			internal short yStrikeoutSize;
			internal short yStrikeoutPosition;
			internal short sFamilyClass;
			internal byte[] panose = new byte[10];
			internal long ulCharRange_Unused1; // 32 bit
			internal long ulCharRange_Unused2; // 32 bit
			internal long ulCharRange_Unused3; // 32 bit
			internal long ulCharRange_Unused4; // 32 bit
			internal byte[] achVendID = new byte[4];
			internal long fsSelection; // 16 bit
			internal long usFirstCharIndex; // 16 bit
			internal long usLastCharIndex; // 16 bit
			internal short sTypoAscender;
			internal short sTypoDescender;
			internal short sTypoLineGap;
			internal int usWinAscent;
			internal int usWinDescent;
			internal long ulCodePageRange1; // 32 bit
			internal long ulCodePageRange2; // 32 bit
			internal long sCapHeight; // 16 bit
		}
		internal class t_Glyph
		{
			internal int glyph;
			internal long width;
		}
		internal class t_Names
		{
			internal int PlatformID;
			internal int PlatformEncID;
			internal int LanguageID;
			internal int NameID;
			internal int StrLen;
			internal int StrOffset;
		}
		
		internal t_Header head;
		internal t_HorizontalHeader hhea;
		internal t_WindowsMetrics os_2;
		internal Hashtable EncodingTable;
		internal Hashtable KerningTable;
		
		internal PdfObject ToUnicode;
		internal PdfDictionary DescFont;
		public bool iIsUnicode = false;
		
		// CharWidths
		internal PdfArray CharWidths;
		
		// FntDescriptor
		internal PdfDictionary FntDescriptor;
		
		// FontFile
		internal PdfObject FontFile;
		
		internal int italicAngle;
		internal bool isFixedPitch;
		internal int[] GlyphWidths;
		
		public static System.Collections.Hashtable FontsMap;
		
		public const System.String COURIER = "Courier";
		public const System.String COURIER_BOLD = "Courier-Bold";
		public const System.String COURIER_BOLDOBLIQUE = "Courier-BoldOblique";
		public const System.String COURIER_OBLIQUE = "Courier-Oblique";
		public const System.String HELVETICA = "Helvetica";
		public const System.String HELVETICA_BOLD = "Helvetica-Bold";
		public const System.String HELVETICA_BOLDOBLIQUE = "Helvetica-BoldOblique";
		public const System.String HELVETICA_OBLIQUE = "Helvetica-Oblique";
		public const System.String SYMBOL = "Symbol";
		public const System.String TIMES_ROMAN = "Times-Roman";
		public const System.String TIMES_BOLD = "Times-Bold";
		public const System.String TIMES_BOLDITALIC = "Times-BoldItalic";
		public const System.String TIMES_ITALIC = "Times-Italic";
		public const System.String ZAPFDINGBATS = "ZapfDingbats";
		
		public virtual void  Init(System.String vBaseFont)
		{
			// /Type /Font
			// /Subtype /Type1
			// /BaseFont /___
			
			Add("/Type", "/Font");
			Add("/Subtype", "/Type1");
			vBaseFont = vBaseFont.Replace(" ", "");
			Add("/BaseFont", "/" + vBaseFont);
		}
		
		public virtual bool Init(string vFontPath, bool Embedded)
		{
			return Init(vFontPath, Embedded, false);
		}
		
		public virtual bool Init(string vFontPath, bool Embedded, bool flOnlyNames)
		{
			BaseFont = "";
			
			// TrueType Font
			try
			{
				FileStream FileIn = new FileStream(vFontPath, FileMode.Open, FileAccess.Read);
				BufferedStream BufferIn = new BufferedStream(FileIn);
				
				// Font Size
				int FontSize = (int) FileIn.Length;
				byte[] FontBuffer = new byte[FontSize];
				
				BufferIn.Read(FontBuffer, 0, FontBuffer.Length);
				BufferIn.Close();
				
				MemoryStream fntStream = new MemoryStream(FontBuffer);
				FontPath = vFontPath;
				head = new t_Header();
				hhea = new t_HorizontalHeader();
				os_2 = new t_WindowsMetrics();
				EncodingTable = new Hashtable();
				KerningTable = new Hashtable();

				// Version
				uint ver = PdfObject.GetUINT(fntStream, true);
				// Read nb. of tables
				int NbOfTables = PdfObject.GetSHORT(fntStream, true);
				// Skip rest of TrueType header
				fntStream.Seek(6, System.IO.SeekOrigin.Current);
				
				Hashtable TablePos = new Hashtable();
				for (int i = 0; i < NbOfTables; i++)
				{
					int tag = (int) PdfObject.GetUINT(fntStream, true);
					PdfObject.GetUINT(fntStream, true); // CheckSum
					int pos = (int) PdfObject.GetUINT(fntStream, true);
					PdfObject.GetUINT(fntStream, true);
					
					string tagStr = ((char) ((tag >> 24) & 0x000000FF)).ToString() + ((char) ((tag >> 16) & 0x000000FF)).ToString() + ((char) ((tag >> 8) & 0x000000FF)).ToString() + ((char) (tag & 0x000000FF)).ToString();
					
					TablePos[tagStr] = pos;
				}
				
				
				
				int Offset = (int) TablePos["head"];
				fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
				fntStream.Seek(16, System.IO.SeekOrigin.Current);
				head.flags = PdfObject.GetSHORT(fntStream, true);
				head.unitsPerEm = PdfObject.GetSHORT(fntStream, true);
				fntStream.Seek(16, System.IO.SeekOrigin.Current);
				head.xMin = (short) PdfObject.GetSHORT(fntStream, true);
				head.yMin = (short) PdfObject.GetSHORT(fntStream, true);
				head.xMax = (short) PdfObject.GetSHORT(fntStream, true);
				head.yMax = (short) PdfObject.GetSHORT(fntStream, true);
				head.macStyle = PdfObject.GetSHORT(fntStream, true);
				
				if ((head.macStyle & 1) != 0)
				{
					IsBold = true;
					if ((head.macStyle & 2) != 0)
					{
						IsItalic = true;
					}
				}
				else if ((head.macStyle & 2) != 0)
				{
					IsItalic = true;
				}

				if (!flOnlyNames)
				{
					Offset = (int) TablePos["hhea"];
					fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
					fntStream.Seek(4, System.IO.SeekOrigin.Current);
					hhea.Ascender = (short) PdfObject.GetSHORT(fntStream, true);
					hhea.Descender = (short) PdfObject.GetSHORT(fntStream, true);
					hhea.LineGap = (short) PdfObject.GetSHORT(fntStream, true);
					hhea.advanceWidthMax = PdfObject.GetSHORT(fntStream, true);
					hhea.minLeftSideBearing = (short) PdfObject.GetSHORT(fntStream, true);
					hhea.minRightSideBearing = (short) PdfObject.GetSHORT(fntStream, true);
					hhea.xMaxExtent = (short) PdfObject.GetSHORT(fntStream, true);
					hhea.caretSlopeRise = (short) PdfObject.GetSHORT(fntStream, true);
					hhea.caretSlopeRun = (short) PdfObject.GetSHORT(fntStream, true);
					fntStream.Seek(12, System.IO.SeekOrigin.Current);
					hhea.numberOfHMetrics = PdfObject.GetSHORT(fntStream, true);
					
					Offset = (int) TablePos["OS/2"];
					fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
					int version = PdfObject.GetSHORT(fntStream, true);
					os_2.xAvgCharWidth = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.usWeightClass = PdfObject.GetSHORT(fntStream, true);
					os_2.usWidthClass = PdfObject.GetSHORT(fntStream, true);
					os_2.fsType = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySubscriptXSize = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySubscriptYSize = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySubscriptXOffset = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySubscriptYOffset = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySuperscriptXSize = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySuperscriptYSize = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySuperscriptXOffset = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.ySuperscriptYOffset = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.yStrikeoutSize = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.yStrikeoutPosition = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.sFamilyClass = (short) PdfObject.GetSHORT(fntStream, true);
					for (int i = 0; i < os_2.panose.Length; i++)
					{
						os_2.panose[i] = (byte) fntStream.ReadByte();
					}
					fntStream.Seek(16, System.IO.SeekOrigin.Current); // Unicode Character Range
					for (int i = 0; i < os_2.achVendID.Length; i++)
					{
						os_2.achVendID[i] = (byte) fntStream.ReadByte();
					}
					os_2.fsSelection = PdfObject.GetSHORT(fntStream, true);
					os_2.usFirstCharIndex = PdfObject.GetSHORT(fntStream, true);
					os_2.usLastCharIndex = PdfObject.GetSHORT(fntStream, true);
					os_2.sTypoAscender = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.sTypoDescender = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.sTypoLineGap = (short) PdfObject.GetSHORT(fntStream, true);
					os_2.usWinAscent = PdfObject.GetSHORT(fntStream, true);
					os_2.usWinDescent = PdfObject.GetSHORT(fntStream, true);
					
					if (version == 1)
					{
						os_2.ulCodePageRange1 = PdfObject.GetUINT(fntStream, true);
						os_2.ulCodePageRange2 = PdfObject.GetUINT(fntStream, true);
					}
					
					os_2.sCapHeight = (int) (0.7 * head.unitsPerEm);
					
					if (hhea.Ascender == 0)
					{
						hhea.Ascender = (short) os_2.usWinAscent;
					}
					
					if (TablePos["post"] == null)
					{
						italicAngle = (int) (- System.Math.Atan2((double) hhea.caretSlopeRun, (double) hhea.caretSlopeRise) * 180 / System.Math.PI);
					}
					else
					{
						Offset = (int) TablePos["post"];
						fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
						fntStream.Seek(4, System.IO.SeekOrigin.Current);
						short fia_hi = (short) PdfObject.GetSHORT(fntStream, true);
						int fia_low = PdfObject.GetSHORT(fntStream, true);
						italicAngle = (int) ((fia_hi) + (double) fia_low / (1 << 14));
						fntStream.Seek(4, System.IO.SeekOrigin.Current);
						isFixedPitch = PdfObject.GetUINT(fntStream, true) != 0;
					}
					
					// hmtx
					Offset = (int) TablePos["hmtx"];
					fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
					GlyphWidths = new int[hhea.numberOfHMetrics];
					for (int i = 0; i < hhea.numberOfHMetrics; i++)
					{
						GlyphWidths[i] = (int) (PdfObject.GetSHORT(fntStream, true) * 1000 / head.unitsPerEm);
						PdfObject.GetSHORT(fntStream, true); // lsb
					}
					
					Offset = (int) TablePos["cmap"];
					fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
					int cmapstart = Offset;
					// cmap
					System.UInt32 cmapver = (uint) PdfObject.GetSHORT(fntStream, true);
					int numtables = PdfObject.GetSHORT(fntStream, true);
					
					IsSymbolicFont = false;
					int cmapid = 0;
					int cmap_ms_ucs = 0, cmap_mac = 0;
					for (int i = 0; i < numtables; i++)
					{
						int phid = PdfObject.GetSHORT(fntStream, true);
						int phsi = PdfObject.GetSHORT(fntStream, true);
						int poff = (int) PdfObject.GetUINT(fntStream, true);
						
						if (phid == 3 && phsi == 0)
						{
							IsSymbolicFont = true; // Microsoft Symbol
						}
						else if (phid == 3 && phsi == 1)
						{
							cmap_ms_ucs = poff;
						}
						else if (phid == 1 && phsi == 0)
						{
							cmap_mac = poff;
						}
					}
					
					cmapid = IsSymbolicFont?cmap_mac:cmap_ms_ucs;
					if (cmapid != 0)
					{
						fntStream.Seek(cmapstart + cmapid, System.IO.SeekOrigin.Begin);
						// cmapformat
						int fmt = PdfObject.GetSHORT(fntStream, true);
						if (fmt == 4)
						{
							int cmaplen = PdfObject.GetSHORT(fntStream, true) & 0xFFFF;
							fntStream.Seek(2, System.IO.SeekOrigin.Current); // reserved
							int cmapsegcnt = PdfObject.GetSHORT(fntStream, true) / 2;

							fntStream.Seek(6, System.IO.SeekOrigin.Current); // skip the next three reserved

							int[] endcount = new int[cmapsegcnt];
							for (int i = 0; i < cmapsegcnt; i++)
							{
								endcount[i] = (int) PdfObject.GetSHORT(fntStream, true);
								
								if (endcount[i] < 0)
								{
									endcount[i] = endcount[i] + System.UInt16.MaxValue + 1;
								}
							}
							
							fntStream.Seek(2, System.IO.SeekOrigin.Current); // reserved
							
							int[] startcount = new int[cmapsegcnt];
							for (int i = 0; i < cmapsegcnt; i++)
							{
								startcount[i] = (int) PdfObject.GetSHORT(fntStream, true);
								if (startcount[i] < 0)
								{
									startcount[i] = startcount[i] + System.UInt16.MaxValue + 1;
								}
							}
							
							int[] iddelta = new int[cmapsegcnt];
							for (int i = 0; i < cmapsegcnt; i++)
							{
								iddelta[i] = (int) PdfObject.GetSHORT(fntStream, true);
								if (iddelta[i] < 0)
								{
									iddelta[i] = iddelta[i] + System.UInt16.MaxValue + 1;
								}
							}
							
							int[] idrange = new int[cmapsegcnt];
							for (int i = 0; i < cmapsegcnt; i++)
							{
								idrange[i] = (int) PdfObject.GetSHORT(fntStream, true);
								if (idrange[i] < 0)
								{
									idrange[i] = idrange[i] + System.UInt16.MaxValue + 1;
								}
							}
							
							int off = (cmaplen/2) - 8 - (cmapsegcnt*4);
							
							int[] gid = new int[off];
							for (int i = 0; i < off; i++)
							{
								gid[i] = (int) PdfObject.GetSHORT(fntStream, true);
							}
							
							for (int i = 0; i < cmapsegcnt; i++)
							{
								for (int j = startcount[i]; j <= endcount[i] && j != System.UInt16.MaxValue; j++)
								{
									t_Glyph glyph = new t_Glyph();
									if (idrange[i] != 0)
									{
										int k = (idrange[i] / 2) + (j - startcount[i]) - cmapsegcnt + i;
										if (gid[k] != 0)
										{
											glyph.glyph = (gid[k] + iddelta[i]) & System.UInt16.MaxValue;
										}
										else
										{
											glyph = null;
											continue;
										}
									}
									else
									{
										glyph.glyph = (j + iddelta[i]) & System.UInt16.MaxValue;
									}
									if (glyph.glyph >= hhea.numberOfHMetrics)
									{
										glyph.width = GlyphWidths[hhea.numberOfHMetrics - 1];
									}
									else
									{
										glyph.width = GlyphWidths[glyph.glyph];
									}
									EncodingTable[j] = glyph;
								}
							}
							gid = null; endcount = null; startcount = null; iddelta = null; idrange = null;
						}
						else if (fmt == 0 || fmt == 6)
						{
							fntStream.Seek(4, System.IO.SeekOrigin.Current);
							
							int fc = 0, lc = 256;
							if (fmt == 6)
							{
								fc = PdfObject.GetSHORT(fntStream, true);
								lc = PdfObject.GetSHORT(fntStream, true);
							}
							for (int i = fc; i < lc; i++)
							{
								t_Glyph glyph = new t_Glyph();
								glyph.glyph = (int) PdfObject.GetNUINT(fntStream, 1, true);
								if (glyph.glyph >= hhea.numberOfHMetrics)
								{
									glyph.width = GlyphWidths[hhea.numberOfHMetrics - 1];
								}
								else
								{
									glyph.width = GlyphWidths[glyph.glyph];
								}
								EncodingTable[i] = glyph;
							}
						}
					}
				}
				
				
				Offset = (int) TablePos["name"];
				fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
				int tableformat = PdfObject.GetSHORT(fntStream, true);
				if (tableformat != 0)
				{
					throw new System.Exception("Name table format selector non supported (TableFormat = " + tableformat + ")");
				}
				int NumNameRecords = PdfObject.GetSHORT(fntStream, true);
				int StringStorageOffset = PdfObject.GetSHORT(fntStream, true);
				t_Names[] names = new t_Names[NumNameRecords];
				for (int i = 0; i < NumNameRecords; i++)
				{
					names[i] = new t_Names();
					names[i].PlatformID = PdfObject.GetSHORT(fntStream, true);
					names[i].PlatformEncID = PdfObject.GetSHORT(fntStream, true);
					names[i].LanguageID = PdfObject.GetSHORT(fntStream, true);
					names[i].NameID = PdfObject.GetSHORT(fntStream, true);
					names[i].StrLen = PdfObject.GetSHORT(fntStream, true);
					names[i].StrOffset = PdfObject.GetSHORT(fntStream, true);
				}
				
				FontName = "";
				FamilyName = "";
				FullName = "";
				
				for (int i = 0; i < names.Length; i++)
				{
					if (names[i].NameID == 1 || names[i].NameID == 4 || names[i].NameID == 6)
					{
						string tmpName = "";
						fntStream.Seek(Offset + StringStorageOffset + names[i].StrOffset, System.IO.SeekOrigin.Begin);
						if (names[i].PlatformID == 0 || names[i].PlatformID == 3)
						{
							tmpName = PdfObject.GetUNICODEString(fntStream, names[i].StrLen);
						}
						else
						{
							tmpName = PdfObject.GetString(fntStream, names[i].StrLen);
						}
						if (tmpName.Length > FamilyName.Length && names[i].NameID == 1)
						{
							FamilyName = tmpName;
						}
						
						if (tmpName.Length > FullName.Length && names[i].NameID == 4)
						{
							FullName = tmpName;
						}
						
						if (tmpName.Length > FontName.Length && names[i].NameID == 6)
						{
							FontName = tmpName;
						}
					}
				}
				
				BaseFont = FontName.Replace(" ", "");

				// kern				
				if (!flOnlyNames && TablePos["kern"] != null)
				{
					Offset = (int) TablePos["kern"];
					fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
					fntStream.Seek(2, System.IO.SeekOrigin.Current);
					int nTables = 0;
					nTables = (int) PdfObject.GetSHORT(fntStream, true);
					for (int k = 0; k < nTables; k++)
					{
						int start = Offset;
						fntStream.Seek(2, System.IO.SeekOrigin.Current);
						int length = (int) PdfObject.GetSHORT(fntStream, true);
						int cover = (int) PdfObject.GetSHORT(fntStream, true);
						if ((cover & 0xFFF7) == 1)
						{
							// Horizontal pair kerning
							int n = (int) PdfObject.GetSHORT(fntStream, true);
							fntStream.Seek(6, System.IO.SeekOrigin.Current);
							for (int i = 0; i < n; i++)
							{
								int left_right = (int) PdfObject.GetSHORT(fntStream, true);
								int right_left = (int) PdfObject.GetSHORT(fntStream, true);
								int val = (short) PdfObject.GetSHORT(fntStream, true);
								val = (int) (val * 1000 / head.unitsPerEm);
								KerningTable[(left_right << 16) + right_left] = val;
							}
						}
						Offset = start + length;
						fntStream.Seek(Offset, System.IO.SeekOrigin.Begin);
					}
				}
				
				// PdfDictionary
				if (!flOnlyNames)
				{
					Add("/Type", "/Font");
					Add("/Subtype", "/TrueType");
					Add("/BaseFont", "/" + BaseFont);
					Add("/Encoding", "/WinAnsiEncoding");
				
					FntDescriptor = new PdfDictionary();
					
					FntDescriptor.Add("/Type", "/FontDescriptor");
					FntDescriptor.Add("/Ascent", (float) (os_2.sTypoAscender * 1000f / head.unitsPerEm));
					FntDescriptor.Add("/CapHeight", (float) (os_2.sCapHeight * 1000f / head.unitsPerEm));
					FntDescriptor.Add("/Descent", (float) (os_2.sTypoDescender * 1000f / head.unitsPerEm));
					
					PdfArray abb = new PdfArray();
					abb.Add((float) (head.xMin * 1000 / head.unitsPerEm), false);
					abb.Add((float) (head.yMin * 1000 / head.unitsPerEm), false);
					abb.Add((float) (head.xMax * 1000 / head.unitsPerEm), false);
					abb.Add((float) (head.yMax * 1000 / head.unitsPerEm), false);
					
					FntDescriptor.Add("/FontBBox", abb);
					FntDescriptor.Add("/FontName", "/" + BaseFont);
					FntDescriptor.Add("/ItalicAngle", italicAngle);
					FntDescriptor.Add("/StemV", 80);
					
					int flgs = 0;
					
					if (isFixedPitch)
					{
						flgs |= 1 << 0;
					}
					
					flgs |= IsSymbolicFont?(1 << 2):(1 << 5);
					
					if ((head.macStyle & 2) != 0)
					{
						flgs |= 1 << 6;
					}
					
					if ((head.macStyle & 1) != 0)
					{
						flgs |= 1 << 18;
					}
					FntDescriptor.Add("/Flags", flgs);

                    if (Embedded)
                    {
                        // /FontFile2
                        FontFile = new PdfObject();

                        FontFile.Dict = new PdfDictionary();
                        FontFile.Dict.Add("/Length", FontSize);
                        FontFile.Dict.Add("/Length1", FontSize);
                        FontFile.Data = new byte[FontSize];
                        for (int i = 0; i < FontSize; i++)
                        {
                            FontFile.Data[i] = FontBuffer[i];
                        }
                        FontFile.DataSize = FontSize;
                        FontFile.HasStream = true;
                    }
				}
				FontBuffer = null;
				
				return true;
			}
			catch (System.Exception e)
			{
				System.Console.Error.WriteLine("[PdfFont::Init] Error while reading font (" + vFontPath + "): " + e.Message);
				System.Console.Error.Flush();
				return false;
			}
		}
		
		public void  Reset()
		{
			ID = - 1;
            UsedGlyps.Clear();
		}
		
		public virtual void  AddToDoc(PdfDocument doc, bool Embedded)
		{
			Doc = doc;
			Doc.AddChild(this);
			
			
			if (!IsUnicode() && FontPath.Length > 0)
			{
				CharWidths = new PdfArray();
				CharWidths.Doc = Doc;
				Doc.AddChild(CharWidths);
				PdfCollectionElem tce = Get("/Widths");
				if (tce == null)
				{
					Add("/Widths", CharWidths, true);
				}
				else
				{
					tce.SetData(CharWidths.GetIndirectRef());
				}
			}
			
			if (FntDescriptor != null)
			{
				FntDescriptor.Doc = Doc;
				Doc.AddChild(FntDescriptor);
				if (!IsUnicode())
				{
					PdfCollectionElem fd = Get("/FontDescriptor");
					if (fd == null)
					{
						Add("/FontDescriptor", FntDescriptor, true);
					}
					else
					{
						fd.SetData(FntDescriptor.GetIndirectRef());
					}
				}
			}
			
			if (Embedded && FontFile != null)
			{

				FontFile.Doc = Doc;
				Doc.AddChild(FontFile);

				PdfCollectionElem ff2 = FntDescriptor.Get("/FontFile2");
				if (ff2 == null)
				{
					FntDescriptor.Add("/FontFile2", FontFile, true);
				}
				else
				{
					ff2.SetData(FontFile.GetIndirectRef());
				}

			}
			
			if (IsUnicode())
			{
				PdfCollectionElem pce = null;
				
				// update some stuff
				Get("/Subtype").SetData("/Type0");
				Get("/Encoding").SetData("/Identity-H");
				
				// Create DescendantFont
				DescFont = new PdfDictionary();
				DescFont.Doc = Doc;
				Doc.AddChild(DescFont);
				DescFont.Add("/Type", "/Font");
				DescFont.Add("/Subtype", "/CIDFontType2");
				DescFont.Add("/BaseFont", "/" + BaseFont);
				DescFont.Add("/CIDToGIDMap", "/Identity");
				
				PdfDictionary cidinfo = new PdfDictionary();
				cidinfo.Add("/Supplement", "0");
				cidinfo.Add("/Ordering", "(Identity)");
				cidinfo.Add("/Registry", "(Adobe)");
				
				DescFont.Add("/CIDSystemInfo", cidinfo);
				
				DescFont.Add("/DW", "1000");
				DescFont.Add("/FontDescriptor", FntDescriptor, true);
				
				PdfArray da = new PdfArray();
				da.Add(DescFont.GetIndirectRef());
				pce = Get("/DescendantFonts");
				if (pce == null)
				{
					Add("/DescendantFonts", da);
				}
				else
				{
					pce.SetData(da);
				}
				
				// ToUnicode
				ToUnicode = new PdfObject();
				ToUnicode.Doc = Doc;
				ToUnicode.Dict = new PdfDictionary();
				Doc.AddChild(ToUnicode);
				
				pce = Get("/ToUnicode");
				if (pce == null)
				{
					Add("/ToUnicode", ToUnicode.GetIndirectRef());
				}
				else
				{
					pce.SetData(ToUnicode.GetIndirectRef());
				}
			}
		}
		
		public const System.String WinAnsiEncoding = "/WinAnsiEncoding";
		public static int WinAnsiEncode(int ch)
		{
			switch (ch)
			{
				case 0x80: 
					ch = 0x20AC; break;
				
				case 0x81: 
					ch = 0xFFFD; break;
				
				case 0x82: 
					ch = 0x201A; break;
				
				case 0x83: 
					ch = 0x0192; break;
				
				case 0x84: 
					ch = 0x201E; break;
				
				case 0x85: 
					ch = 0x2026; break;
				
				case 0x86: 
					ch = 0x2020; break;
				
				case 0x87: 
					ch = 0x2021; break;
				
				case 0x88: 
					ch = 0x02C6; break;
				
				case 0x89: 
					ch = 0x2030; break;
				
				case 0x8A: 
					ch = 0x0160; break;
				
				case 0x8B: 
					ch = 0x2039; break;
				
				case 0x8C: 
					ch = 0x0152; break;
				
				case 0x8D: 
					ch = 0xFFFD; break;
				
				case 0x8E: 
					ch = 0x017D; break;
				
				case 0x8F: 
					ch = 0xFFFD; break;
				
				case 0x90: 
					ch = 0xFFFD; break;
				
				case 0x91: 
					ch = 0x2018; break;
				
				case 0x92: 
					ch = 0x2019; break;
				
				case 0x93: 
					ch = 0x201C; break;
				
				case 0x94: 
					ch = 0x201D; break;
				
				case 0x95: 
					ch = 0x2022; break;
				
				case 0x96: 
					ch = 0x2013; break;
				
				case 0x97: 
					ch = 0x2014; break;
				
				case 0x98: 
					ch = 0x02DC; break;
				
				case 0x99: 
					ch = 0x2122; break;
				
				case 0x9A: 
					ch = 0x0161; break;
				
				case 0x9B: 
					ch = 0x203A; break;
				
				case 0x9C: 
					ch = 0x0153; break;
				
				case 0x9D: 
					ch = 0xFFFD; break;
				
				case 0x9E: 
					ch = 0x017E; break;
				
				case 0x9F: 
					ch = 0x0178; break;
			}
			
			return ch;
		}
		
		public static int WinAnsiDecode(int ch)
		{
			switch (ch)
			{
				case 0x20AC: 
					ch = 0x80; break;
				
				case 0x0192: 
					ch = 0x83; break;
				
				case 0x201A: 
					ch = 0x82; break;
				
				case 0x2026: 
					ch = 0x85; break;
				
				case 0x2020: 
					ch = 0x86; break;
				
				case 0x2021: 
					ch = 0x87; break;
				
				case 0x02C6: 
					ch = 0x88; break;
				
				case 0x2030: 
					ch = 0x89; break;
				
				case 0x2039: 
					ch = 0x8B; break;
				
				case 0x0160: 
					ch = 0x8A; break;
				
				case 0x0152: 
					ch = 0x8C; break;
				
				case 0x017D: 
					ch = 0x8E; break;
				
				case 0x2018: 
					ch = 0x91; break;
				
				case 0x2019: 
					ch = 0x92; break;
				
				case 0x201C: 
					ch = 0x93; break;
				
				case 0x201D: 
					ch = 0x94; break;
				
				case 0x2022: 
					ch = 0x95; break;
				
				case 0x2013: 
					ch = 0x96; break;
				
				case 0x2014: 
					ch = 0x97; break;
				
				case 0x02DC: 
					ch = 0x98; break;
				
				case 0x2122: 
					ch = 0x99; break;
				
				case 0x203A: 
					ch = 0x9B; break;
				
				case 0x0161: 
					ch = 0x9A; break;
				
				case 0x0153: 
					ch = 0x9C; break;
				
				case 0x017E: 
					ch = 0x9E; break;
				
				case 0x0178: 
					ch = 0x9F; break;
				
				case 0xFFFD: 
					ch = 0x81; break;
			}
			
			return ch;
		}
		
		public virtual long GetCharWidth(int ch)
		{
			// ch = glypID
			
			if (EncodingTable != null && hhea != null)
			{
				if (!IsSymbolicFont && ch >= 0x80 && ch <= 0x9F)
				{
					ch = WinAnsiEncode(ch);
				}
				
				t_Glyph glyph = (t_Glyph) EncodingTable[ch];
				
				if (glyph != null)
				{
					return glyph.width;
				}
				else
				{
					if (ch < hhea.numberOfHMetrics)
					{
						return GlyphWidths[ch];
					}
					else
					{
						return GlyphWidths[hhea.numberOfHMetrics - 1];
					}
				}
			}
			
			return 0;
		}
		
		public virtual float GetKerning(int chleft, int chright)
		{
			if (EncodingTable != null)
			{
				int lg = - 1;
				t_Glyph glyph = (t_Glyph) EncodingTable[chleft];
				if (glyph != null)
				{
					lg = glyph.glyph;
				}
				
				int rg = - 1;
				glyph = (t_Glyph) EncodingTable[chright];
				if (glyph != null)
				{
					rg = glyph.glyph;
				}
				
				if (lg == - 1 || rg == - 1)
				{
					return 0f;
				}
				
				
				Object kern = KerningTable[((lg << 16) + rg)];
				if (kern != null)
				{
					return ((int) kern)/1000.0f;
				}
			}
			return 0f;
		}
		
		internal bool IsSymbolicFont = false;
		public virtual bool IsSameFont(System.String vBaseFont)
		{
			PdfCollectionElem bf = Get("/BaseFont");
			if (bf != null)
			{
				if (bf.Type == 3 && ((System.String) bf.Value).Equals("/" + vBaseFont))
					return true;
			}
			return false;
		}
		
		// Bold & Italic
		public bool IsItalic;
		public bool IsBold;
		
		public string BaseFont = "";
		public string FontPath = "";
		public string FontName = "";
		public string FamilyName = "";
		public string FullName = "";

		public float getAscent()
		{
			if (head != null && head.unitsPerEm != 0)
			{
				return (float)hhea.Ascender/(float)head.unitsPerEm;
			}
			return 0.8f;
		}

		public float getDescent()
		{
			if (head != null && head.unitsPerEm != 0)
			{
				return (float)hhea.Descender/(float)head.unitsPerEm;
			}
			return -0.1f;
		}

		public float getLeading()
		{
			if (head != null && head.unitsPerEm != 0)
			{
				return (float)hhea.LineGap/(float)head.unitsPerEm;
			}
			return 0.0f;
		}
		
		internal class t_FontDATA
		{
			internal string FontName;
			internal bool IsBold;
			internal bool IsItalic;
			internal string FontPath;
			internal PdfFont Fnt;
		}
		
		public static void scanFontDirectory(string path)
		{
			int newfontcount = 0;
			if (!System.IO.Directory.Exists(path))
			{
				return;
			}
			System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(path);
			System.IO.FileSystemInfo[] dir = di.GetFileSystemInfos("*.*");

			if (dir == null) { return; }

			if (FontsMap == null)
			{
				FontsMap = new Hashtable();
			}
			for (int i = 0; i < dir.Length; i++)
			{
				string fontpath = dir[i].FullName;

				if (fontpath.ToUpper().EndsWith(".TTF"))
				{
					PdfFont fnt = new PdfFont();
					if (fnt.Init(fontpath, false, true))
					{
						ArrayList fntfamily = (ArrayList)FontsMap[fnt.FamilyName];
						if (fntfamily == null)
						{
							fntfamily = new ArrayList();
							FontsMap[fnt.FamilyName] = fntfamily;
						}
						else
						{
							bool exists = false;

							foreach (t_FontDATA f in fntfamily)
							{
								if (f.FontPath.Equals(fnt.FontPath))
								{
									exists = true;
									break;
								}
							}

							if (exists)
							{
								continue;
							}

						}
						t_FontDATA fontdata = new t_FontDATA();
						
						fontdata.FontName = fnt.FontName;
						fontdata.IsBold = fnt.IsBold;
						fontdata.IsItalic = fnt.IsItalic;
						fontdata.FontPath = fnt.FontPath;
						fontdata.Fnt = null;
						
						fntfamily.Add(fontdata);
						newfontcount++;
					}
					fnt = null;
				}
			}
            int totsize = 0;

            foreach (string fontfamilyname in FontsMap.Keys)
            {
                totsize += ((ArrayList)FontsMap[fontfamilyname]).Count;
            }
            System.Console.Out.WriteLine("[PdfFont::scanFontDirectory] Found " + newfontcount + " NEW fonts");
            System.Console.Out.WriteLine("    Directory: " + path);
            System.Console.Out.WriteLine("    Total: " + totsize + " fonts in " + FontsMap.Count + " families");
            System.Console.Out.Flush();
		}

        public static PdfFont getFont(string FontName, bool Bold, bool Italic)
        {
            if (FontsMap == null)
            {
                System.Console.Error.WriteLine("[PdfFont::getFont] No fonts found");
                System.Console.Error.Flush();
            }
            else
            {
                ArrayList fntfamily = (ArrayList)FontsMap[FontName];
                if (fntfamily == null) fntfamily = (ArrayList)FontsMap[FontName.Replace("Arial", "Liberation Sans").Replace("Times New Roman", "Liberation Serif").Replace("Courier New", "Liberation Mono")];
                if (fntfamily != null)
                {
                    IEnumerator et = fntfamily.GetEnumerator();
                    while (et.MoveNext())
                    {
                        t_FontDATA d = (t_FontDATA)et.Current;
                        if (d.IsBold == Bold && d.IsItalic == Italic)
                        {
#if USELOCK_LOADFONT
							lock(d) {
#endif
                            if (d.Fnt == null)
                            {
                                d.Fnt = new PdfFont();
                                d.Fnt.Init(d.FontPath, true);
                            }
#if USELOCK_LOADFONT
							}
#endif
                            return d.Fnt.Clone();
                        }
                    }
                    System.Console.Error.WriteLine("[PdfFont::getFont] Font " + FontName + "," + (Bold ? "B" : "") + (Italic ? "I" : "") + " not found in family");
                    System.Console.Error.Flush();

                    et = fntfamily.GetEnumerator();
                    while (et.MoveNext())
                    {
                        t_FontDATA d = (t_FontDATA)et.Current;
                        if ((Bold && Italic && (d.IsBold || d.IsItalic))
                            || (!Bold || !Italic) && (Bold || Italic) && (!d.IsBold && !d.IsItalic)) 
                        {
                            System.Console.Error.WriteLine("  -->  Replacing with " + FontName + "," + (d.IsBold ? "B" : "") + (d.IsItalic ? "I" : ""));
                            System.Console.Error.Flush();
#if USELOCK_LOADFONT
							lock(d) {
#endif
                            if (d.Fnt == null)
                            {
                                d.Fnt = new PdfFont();
                                d.Fnt.Init(d.FontPath, true);
                            }
#if USELOCK_LOADFONT
							}
#endif
                            return d.Fnt.Clone();
                        }
                    }
                    et = fntfamily.GetEnumerator();
                    et.MoveNext();
                    t_FontDATA D = (t_FontDATA)et.Current;
#if USELOCK_LOADFONT
						lock(D) {
#endif
                    if (D.Fnt == null)
                    {
                        D.Fnt = new PdfFont();
                        D.Fnt.Init(D.FontPath, true);
                    }
#if USELOCK_LOADFONT
						}
#endif
                    return D.Fnt.Clone();
                }
                else
                {
                    System.Console.Error.WriteLine("[PdfFont::getFont] Font " + FontName + " family not found");
                    System.Console.Error.Flush();
                }

            }
            System.Console.Error.WriteLine("  -->  Replacing with HELVETICA," + (Bold ? "B" : "") + (Italic ? "I" : ""));
            System.Console.Error.Flush();
            PdfFont fnt = new PdfFont();
            if (Bold && Italic)
            {
                fnt.Init(HELVETICA_BOLDOBLIQUE);
            }
            else if (Bold)
            {
                fnt.Init(HELVETICA_BOLD);
            }
            else if (Italic)
            {
                fnt.Init(HELVETICA_OBLIQUE);
            }
            else
            {
                fnt.Init(HELVETICA);
            }
            return fnt;
        }
		
		internal virtual PdfFont Clone()
		{
			PdfFont ret = new PdfFont();
			
			// FntDescriptor
			if (FntDescriptor != null)
			{
				ret.FntDescriptor = new PdfDictionary();
				ret.FntDescriptor.Doc = Doc; // Inherit from the source!
				if (FntDescriptor.Dictionary != null)
				{
					ret.FntDescriptor.Add(FntDescriptor, false);
				}
			}
			
			//  FontFile
			if (FontFile != null)
			{
				FontFile.FormatObject();
				
				ret.FontFile = new PdfObject();
				ret.FontFile.Doc = Doc; // Inherit from the source!
				ret.FontFile.Data = FontFile.Data;
				ret.FontFile.DataSize = FontFile.DataSize;
				ret.FontFile.HasStream = FontFile.HasStream;
				
				if (FontFile.Dict != null)
				{
					ret.FontFile.Dict = new PdfDictionary();
					ret.FontFile.Dict.Doc = Doc; // Inherit from the source!
					ret.FontFile.Dict.Add(FontFile.Dict, false);
				}
			}
			
			ret.head = head;
			ret.hhea = hhea;
			ret.os_2 = os_2;
			ret.italicAngle = italicAngle;
			ret.isFixedPitch = isFixedPitch;
			ret.GlyphWidths = GlyphWidths;
			ret.EncodingTable = EncodingTable;
			ret.KerningTable = KerningTable;
			ret.IsSymbolicFont = IsSymbolicFont;
			ret.BaseFont = BaseFont;
			ret.IsItalic = IsItalic;
			ret.IsBold = IsBold;
			ret.FontPath = FontPath;
			ret.FontName = FontName;
			ret.FamilyName = FamilyName;
			ret.FullName = FullName;
			ret.iIsUnicode = iIsUnicode;
			
			
			ret.Add(this, false);
			
			ret.SrcFont = this;
			
			return ret;
		}
		
		internal PdfFont SrcFont = null;
		
		public bool IsUnicode()
		{
			return iIsUnicode && FontPath.Length > 0;
		}

		public void AddedText(String txt)
		{
            if (txt == null || txt.Length == 0) { return; }
            int preftmp = -1;
            bool[] glyps = null;
			for (int i = 0; i < txt.Length; i++)
			{
                int code = PdfFont.WinAnsiDecode(txt[i]);
                if ((code >> 8) != preftmp || preftmp == -1)
                {
                    preftmp = code >> 8;
                    glyps = (bool[])UsedGlyps[preftmp];
                    if (glyps == null)
                    {
                        glyps = new bool[256];
                        UsedGlyps[preftmp] = glyps;
                    }
                }
                glyps[code & 0xff] = true;
			}
		}
		
		public override void  FormatObject()
		{
            if (IsUnicode())
            {
                StringBuilder rangecmap = new StringBuilder();
                StringBuilder textw = new StringBuilder();
                int beginbfrange = 0;
                textw.Append("[ ");
                foreach (int pref in UsedGlyps.Keys)
                {
                    bool[] usedglyph = (bool[])UsedGlyps[pref];
                    int stpos = 0;
                    int epos = 0;
                    for (stpos = 0; stpos < usedglyph.Length && !usedglyph[stpos]; stpos++) ;
                    for (epos = usedglyph.Length - 1; epos >= 0 && !usedglyph[epos]; epos--) ;
                    
					for (int ai = stpos; ai <= epos; ai++)
					{
						if (!usedglyph[ai])
						{
							continue;
						}
						t_Glyph glyph = (t_Glyph) EncodingTable[(pref << 8) + ai];
						if (glyph == null && PdfFont.WinAnsiEncode((pref << 8) + ai) != ((pref << 8) + ai))
						{
							glyph = (t_Glyph) EncodingTable[PdfFont.WinAnsiEncode((pref << 8) + ai)];
						}
						if (glyph == null)
						{
							System.Console.Error.WriteLine("[PdfFont::FormatObject] Can't find glyph " + ((pref << 8) + ai) + " for USE");
							System.Console.Error.Flush();
						}
						else
						{
							textw.Append(glyph.glyph);
							textw.Append(" [" + glyph.width);
							
							int pgl = glyph.glyph;
							t_Glyph lastglyph = glyph;
							
							int j;
							for (j = ai + 1; j <= epos; j++)
							{
								t_Glyph n_Glyph = (t_Glyph) EncodingTable[(pref << 8) + j];
								if (n_Glyph == null || (pgl != - 1 && n_Glyph.glyph != (pgl + 1)))
								{
									break;
								}
								pgl = n_Glyph.glyph;
								lastglyph = n_Glyph;
								textw.Append(" " + (usedglyph[j]?n_Glyph.width:0));
							}
							
							String numsch = glyph.glyph.ToString("X4");
							String numech = lastglyph.glyph.ToString("X4");
							String numcch = ((pref << 8) + ai).ToString("X4");
							
							rangecmap.Append("<");
							rangecmap.Append(numsch);
							rangecmap.Append("><");
							rangecmap.Append(numech);
							rangecmap.Append("><");
							rangecmap.Append(numcch);
							rangecmap.Append(">\n");
							textw.Append("] ");
							beginbfrange++;
							ai = j - 1;
						}
					}
				}
                textw.Append("]");
				
				PdfCollectionElem fdd = DescFont.Get("/W");
				if (fdd == null)
				{
					DescFont.Add("/W", textw.ToString());
				}
				else
				{
					fdd.SetData(textw.ToString());
				}
				
				
				StringBuilder toUni = new StringBuilder();
				
				toUni.Append("/CIDInit /ProcSet findresource begin\n");
				toUni.Append("12 dict begin\n");
				toUni.Append("begincmap\n");
				toUni.Append("/CIDSystemInfo\n");
				toUni.Append("<< /Registry (Adobe)\n");
				toUni.Append("/Ordering (UCS)\n");
				toUni.Append("/Supplement 0\n");
				toUni.Append(">> def\n");
				toUni.Append("/CMapName /Adobe-Identity-UCS def\n");
				toUni.Append("/CMapType 2 def\n");
				toUni.Append("1 begincodespacerange\n");
				toUni.Append("<0000><FFFF>\n");
				toUni.Append("endcodespacerange\n");
				toUni.Append(beginbfrange + " beginbfrange\n");
				toUni.Append(rangecmap);
				
				toUni.Append("endbfrange\n");
				toUni.Append("endcmap\n");
				toUni.Append("CMapName currentdict /CMap defineresource pop\n");
				toUni.Append("end end");
				
				ToUnicode.Data = System.Text.Encoding.GetEncoding(1252).GetBytes(toUni.ToString());
				ToUnicode.DataSize = ToUnicode.Data.Length;
				ToUnicode.HasStream = true;
				ToUnicode.Dict.Add("/Length", ToUnicode.DataSize);
			}
			else
			{
				int fcindex = 0, lcindex = 0;
				if (UsedGlyps.Count > 0)
				{
					bool[] usedGlyph = null;
					foreach( int ug in UsedGlyps.Keys) {
						usedGlyph = (bool[]) UsedGlyps[ug];
						if (ug == 0) {
							break;
						}
					}
					usedGlyph[63] = true;
					for (fcindex = 0; fcindex < 256 && (!usedGlyph[fcindex] || GetCharWidth(fcindex) == 0); fcindex++)
						;
					
					for (lcindex = 255; lcindex > fcindex && (!usedGlyph[lcindex] || GetCharWidth(lcindex) == 0); lcindex--)
						;
					
					for (int i = fcindex; i <= lcindex; i++)
					{
						CharWidths.Add((usedGlyph[i])?((int) GetCharWidth(i)):0, false);
					}
				}
				
				
				PdfCollectionElem fc = Get("/FirstChar");
				if (fc == null)
				{
					Add("/FirstChar", fcindex);
				}
				else
				{
					fc.SetData(fcindex);
				}
				
				fc = Get("/LastChar");
				if (fc == null)
				{
					Add("/LastChar", lcindex);
				}
				else
				{
					fc.SetData(lcindex);
				}
			}
			
			base.FormatObject();
		}
				
		public static void  ToString(System.String FontName, bool IsBold, bool IsItalic, System.String OutFileName)
		{
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.CurrencyDecimalSeparator = ".";
			nfi.CurrencyGroupSeparator = "";
			nfi.NumberDecimalSeparator = ".";
			nfi.NumberGroupSeparator = "";
			
			VisAttrList x = null;
			
			if (FontsMap == null)
			{
				x = new VisAttrList();
			}
			
			using (StreamWriter fooo = new StreamWriter(OutFileName))
			{
				PdfFont outfont = getFont(FontName, IsBold, IsItalic);
				
				fooo.Write("  PdfFont pf = new PdfFont();\n");
				
				fooo.Write("  pf.IsItalic = " + outfont.IsItalic.ToString().ToLower() + ";\n");
				fooo.Write("  pf.IsBold = " + outfont.IsBold.ToString().ToLower() + ";\n");
				fooo.Write("  pf.FontName = \"" + outfont.FontName + "\";\n");
				fooo.Write("  pf.FamilyName = \"" + outfont.FamilyName + "\";\n");
				
				fooo.Write("  pf.IsSymbolicFont = " + outfont.IsSymbolicFont.ToString().ToLower() + ";\n");
				fooo.Write("  pf.Ascent = " + outfont.getAscent().ToString(nfi) + ";\n");
				fooo.Write("  pf.Descent = " + outfont.getDescent().ToString(nfi) + ";\n");
				fooo.Write("  pf.LineGap = " + outfont.getLeading().ToString(nfi) + ";\n");
				
				int cnt = 0;
				
				if (outfont.GlyphWidths != null)
				{
					fooo.Write("  pf.GlyphWidths = new Array(");
					for (cnt = 0; cnt < outfont.GlyphWidths.Length; cnt++)
					{
						fooo.Write(((cnt > 0)?", ":"") + outfont.GlyphWidths[cnt]);
						if (cnt % 40 == 39) fooo.Write("\n    ");
					}
					fooo.Write("  );\n");
				}
				
				if (outfont.KerningTable != null)
				{
					fooo.Write("  pf.KerningTable = {");
					cnt = 0;
					foreach( int key in outfont.KerningTable.Keys) {
						int v = (int) outfont.KerningTable[(int) key];
						fooo.Write(((cnt > 0)?", ":"") + "\"" + key + "\" : \"" + v + "\"");
						if ((++cnt % 40) == 39) fooo.Write("\n    ");
					}
					fooo.Write("  };\n");
				}
				
				if (outfont.EncodingTable != null)
				{
					fooo.Write("  pf.EncodingTable = {");
					cnt = 0;
					foreach( int key in outfont.EncodingTable.Keys) {
						t_Glyph glyph = (t_Glyph) outfont.EncodingTable[(int) key];
						fooo.Write(((cnt > 0)?", ":"") + "\"" + key + "\" : {\"glyph\" : \"" + glyph.glyph + "\" , \"width\" : \"" + glyph.width + "\"}");
						if ((++cnt % 40) == 39) fooo.Write("\n    ");
					}
					fooo.Write("  };\n");
				}
				fooo.Close();
			}
		}
		
		
		// Methods for Binary Serializzation:
        private short littleToBigEndian(short val)
        {
            uint unum = (uint)val;
            unum = ((unum & 0xFF00) >> 8)
                   | ((unum & 0x00FF) << 8);
            return (short)unum;
        }

        private int littleToBigEndian(int val)
        {
            uint unum = (uint)val;
            unum = (unum & 0x000000FFU) << 24
                   | (unum & 0x0000FF00U) << 8
                   | (unum & 0x00FF0000U) >> 8
                   | (unum & 0xFF000000U) >> 24;
            return (int)unum;
        }
        
		internal bool CreateIDF(System.String IDFpath)
		{
			BufferedStream bout = new BufferedStream(new FileStream(IDFpath, FileMode.Create));
			BinaryWriter dout = new BinaryWriter(bout);
			
			bool fatto = true;
			try
			{
				dout.Write(littleToBigEndian((short)BaseFont.Length));
				for (int a = 0; a < BaseFont.Length; a++) { dout.Write((byte)BaseFont[a]); }
				dout.Write(littleToBigEndian((short)FamilyName.Length));
				for (int a = 0; a < FamilyName.Length; a++) { dout.Write((byte)FamilyName[a]); }
				dout.Write(littleToBigEndian(os_2.sTypoAscender));
				dout.Write(littleToBigEndian((short)os_2.sCapHeight));
				dout.Write(littleToBigEndian(os_2.sTypoDescender));
				dout.Write(littleToBigEndian((short)head.unitsPerEm));
				dout.Write(littleToBigEndian(head.xMin));
				dout.Write(littleToBigEndian(head.yMin));
				dout.Write(littleToBigEndian(head.xMax));
				dout.Write(littleToBigEndian(head.yMax));
				dout.Write(littleToBigEndian((short)head.macStyle));
				dout.Write(littleToBigEndian((short)hhea.numberOfHMetrics));
				dout.Write(littleToBigEndian(hhea.Ascender));
				dout.Write(littleToBigEndian(hhea.Descender));
				dout.Write(littleToBigEndian(hhea.LineGap));
				
				dout.Write((byte)((isFixedPitch) ? 1 : 0));
				dout.Write((byte)((IsSymbolicFont) ? 1 : 0));
				
				dout.Write(littleToBigEndian((short)italicAngle));
				
				dout.Write(littleToBigEndian(GlyphWidths.Length));
				for (int a = 0; a < GlyphWidths.Length; a++) { dout.Write(littleToBigEndian(GlyphWidths[a])); }
				
				dout.Write(littleToBigEndian(EncodingTable.Count));
				foreach (int a in EncodingTable.Keys)
				{
					t_Glyph g = (t_Glyph) EncodingTable[a];
					dout.Write(littleToBigEndian(a));
					dout.Write(littleToBigEndian(g.glyph));
					dout.Write(littleToBigEndian((int)g.width));
				}
				
				dout.Write(littleToBigEndian(KerningTable.Count));
				foreach (int key in KerningTable.Keys)
				{
					int k = (int) KerningTable[key];
					dout.Write(littleToBigEndian(key));
					dout.Write(littleToBigEndian(k));
				}
			}
			catch (System.Exception e)
			{
				fatto = false;
				System.Console.Error.WriteLine("[PdfFont::CreateIDF] Exception while creating IDF file: " + e.Message + "\n" + e.StackTrace);
				System.Console.Error.Flush();
			}
			bout.Close();
			return fatto;
		}
	}
}
