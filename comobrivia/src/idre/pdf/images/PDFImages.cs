/*
 * Parses GIF, JPEG and PNG byte buffers into the fields of PdfImage, and hands TIFF bytes on
 * without parsing them. Each class overrides Init(byte[], int). It wraps the bytes in a
 * MemoryStream and walks the format's blocks with the PdfObject reading helpers. It then fills
 * Width, Height, BitsPerComponent, ColorSpace, Data, DataSize, the escaped Palette string and Dict
 * entries, and calls base.Init last, once those fields are set. Gif decodes the LZW stream of one
 * chosen frame into packed color-table indices, Png inflates and unfilters its image data into
 * three bytes per pixel, and Jpeg keeps the whole buffer and tags it /DCTDecode. Malformed input
 * throws Exception with a message that starts with the class and method in brackets.
 */
using System;
using System.IO;

namespace com.obrivia.idre.pdf.images
{
    /// <summary>
    /// Reads a GIF stream and keeps the pixels and color table of one frame, chosen by Param, plus
    /// an optional transparent index.
    /// </summary>
    [Serializable]
    public sealed class Gif : PdfImage
    {
        /// <summary>
        /// Filled once per Init from the header and logical screen fields. Only the tag, the
        /// version and the global color table fields are used afterwards.
        /// </summary>
        internal Gif.t_GIFHEADER gifh = new Gif.t_GIFHEADER();

        /// <summary>
        /// Overwritten by every image block that readImageData reads. After Init it holds the
        /// fields of the last frame in the stream, which is not always the stored one.
        /// </summary>
        internal Gif.t_GIFIMAGEBLOCK giim = new Gif.t_GIFIMAGEBLOCK();

        /// <summary>
        /// Holds the bytes of the sub-block most recently read by readSubBlock, one byte per int. A
        /// sub-block length is one byte, so at most 255 entries are used.
        /// </summary>
        internal int[] Block = new int[256];

        /// <summary>
        /// Param is the 1-based number of the image block whose pixels are stored. With 1, only the
        /// first frame of an animation is kept and later frames are parsed and dropped.
        /// </summary>
        public Gif()
        {
            this.Param = 1;
        }

        /// <summary>
        /// Reads the header, the optional global color table and then every block until the
        /// terminating byte. Each block type either feeds readImageData, records the transparent
        /// index, or is skipped after checking its zero terminator.
        /// </summary>
        public override void Init(byte[] DataPixels, int DataPixelsSize)
        {
            MemoryStream dataPixels = new MemoryStream(DataPixels);
            // Tag and version are read as three-byte values here but only checked after the packed
            // byte is decoded. A bad file still fails before any color table is read.
            this.gifh.ghTag = (int)PdfObject.GetNUINT(dataPixels, 3);
            this.gifh.ghType = (int)PdfObject.GetNUINT(dataPixels, 3);
            this.gifh.ghLogWidth = PdfObject.GetSHORT(dataPixels);
            this.gifh.ghLogHeight = PdfObject.GetSHORT(dataPixels);
            // The packed screen byte: if the helper hands back a negative value, adding 256 brings
            // it into 0..255 before the bits are split.
            int num = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (num < 0)
            {
                num += 256;
            }
            // Bit 7 flags a global table, bits 4 to 6 hold the color resolution, bit 3 the sort
            // flag and bits 0 to 2 the table size exponent.
            this.gifh.ghGlobColTable = ((num >> 7 & 1) != 0);
            this.gifh.ghColResol = (byte)(num >> 4 & 7);
            this.gifh.ghSortGlobColTable = ((num >> 3 & 1) != 0);
            this.gifh.ghGlobColTableSize = (byte)(num & 7);
            this.gifh.ghBackColIdx = (byte)PdfObject.GetNUINT(dataPixels, 1);
            this.gifh.ghAspectRatio = (byte)PdfObject.GetNUINT(dataPixels, 1);
            // Maps the table size exponent to a bit depth PDF accepts. Exponent 0 (2 colors) gives
            // 1 bit, 1 (4 colors) gives 2, 2 (8 colors) gives 4, 3 (16 colors) gives 4, and 4 or
            // more gives 8.
            switch (this.gifh.ghGlobColTableSize)
            {
                case 0:
                case 1:
                case 3:
                    {
                        this.BitsPerComponent = (int)(this.gifh.ghGlobColTableSize + 1);
                        break;
                    }
                case 2:
                    {
                        this.BitsPerComponent = 4;
                        break;
                    }
                default:
                    {
                        this.BitsPerComponent = 8;
                        break;
                    }
            }
            if (this.gifh.ghTag != 4606279)
            {
                throw new Exception(string.Concat(new object[] { "[Gif::Init] Not a GIF file! (TAG = 0x", Convert.ToString(this.gifh.ghTag, 16), ")" }));
            }
            // Only two version values pass; any other throws with the value in hexadecimal.
            if (this.gifh.ghType != 6371128 && this.gifh.ghType != 6371640)
            {
                throw new Exception(string.Concat(new object[] { "[Gif::Init] Only GIF87a and GIF89a are supported (TYPE = 0x", Convert.ToString(this.gifh.ghType, 16), ")" }));
            }
            // The table has 1 << (exponent + 1) entries of three bytes. Exponent 7 gives 256
            // entries, that is 768 bytes read by ComputePalette.
            if (this.gifh.ghGlobColTable)
            {
                this.ComputePalette(dataPixels, 1 << ((int)((int)this.gifh.ghGlobColTableSize + 1) & 31));
            }
            // The variable named height holds the transparent color index for the stored frame, or
            // -1 when none was seen. num2 counts image blocks from 1, and flag ends the loop.
            int height = -1;
            int num2 = 1;
            bool flag = false;
            while (!flag)
            {
                // The block introducer byte. At end of stream ReadByte returns -1, which reaches
                // the unknown-type throw, so a stream without the terminating byte fails.
                int num3 = dataPixels.ReadByte();
                switch (num3)
                {
                    case 44:
                        // An image block is always decoded so the stream advances past it, but
                        // pixels are kept only when its count matches Param.
                        this.readImageData(dataPixels, num2 == this.Param);
                        num2++;
                        break;
                    // The terminating byte; anything after it is not read.
                    case 59:
                        flag = true;
                        break;
                    default:
                        switch (num3)
                        {
                            case 33:
                                {
                                    // The extension label picks how the block is skipped or read.
                                    // The names in the error messages (PTEB, GCEB, CEB, AEB) tag
                                    // the four handled labels; other labels fall through without
                                    // reading further, and the loop resumes at the next byte.
                                    int num4 = dataPixels.ReadByte();
                                    if (num4 != 1)
                                    {
                                        if (num4 != 249)
                                        {
                                            if (num4 == 254)
                                            {
                                                // Reads one sub-block length and seeks past that
                                                // many bytes. Only a single sub-block is accepted: a
                                                // second nonzero length byte throws as unterminated.
                                                byte nUINT = (byte)PdfObject.GetNUINT(dataPixels, 1);
                                                dataPixels.Seek((long)((int)nUINT), SeekOrigin.Current);
                                                nUINT = (byte)PdfObject.GetNUINT(dataPixels, 1);
                                                if (nUINT != 0)
                                                {
                                                    throw new Exception(string.Concat("[Gif::Init] CEB block not terminated! (b = 0x", Convert.ToString(nUINT, 16), ")"));
                                                }
                                            }
                                            else if (num4 == 255)
                                            {
                                                byte nUINT;
                                                // Skips the block size byte, then reads an
                                                // 8-character identifier and a 3-character code that
                                                // decide how the payload is skipped.
                                                dataPixels.Seek(1L, SeekOrigin.Current);
                                                string @string = PdfObject.GetString(dataPixels, 8);
                                                string str2 = PdfObject.GetString(dataPixels, 3);
                                                if (@string.Equals("XMP Data") && str2.Equals("XMP"))
                                                {
                                                    // The payload for this identifier pair is skipped
                                                    // byte by byte up to its first zero byte, and the
                                                    // next byte must then also be zero.
                                                    this.readZeroTerminatedBlock(dataPixels);
                                                }
                                                else
                                                {
                                                    // Other application payloads are skipped one
                                                    // sub-block at a time until a zero length. The
                                                    // Seek(-1) puts that zero byte back so the
                                                    // terminator check below reads it.
                                                    while (this.readSubBlock(dataPixels) != 0)
                                                    {
                                                    }
                                                    dataPixels.Seek(-1L, SeekOrigin.Current);
                                                }
                                                nUINT = (byte)PdfObject.GetNUINT(dataPixels, 1);
                                                if (nUINT != 0)
                                                {
                                                    throw new Exception(string.Concat("[Gif::Init] AEB block not terminated! (b = 0x", Convert.ToString(nUINT, 16), ")"));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Skips the block size byte, keeps only bit 0 of the
                                            // packed byte (the transparency flag), then skips the
                                            // two bytes in front of the transparent index.
                                            dataPixels.Seek(1L, SeekOrigin.Current);
                                            byte nUINT = (byte)(PdfObject.GetNUINT(dataPixels, 1) & 1L);
                                            dataPixels.Seek(2L, SeekOrigin.Current);
                                            if (nUINT != 0)
                                            {
                                                // The index is recorded only while num2 still equals
                                                // Param, that is, for the block that precedes the
                                                // stored frame's image block; otherwise the byte is
                                                // skipped.
                                                if (num2 == this.Param)
                                                {
                                                    height = (int)((byte)PdfObject.GetNUINT(dataPixels, 1));
                                                }
                                                else
                                                {
                                                    dataPixels.Seek(1L, SeekOrigin.Current);
                                                }
                                            }
                                            else
                                            {
                                                dataPixels.Seek(1L, SeekOrigin.Current);
                                            }
                                            nUINT = (byte)PdfObject.GetNUINT(dataPixels, 1);
                                            if (nUINT != 0)
                                            {
                                                throw new Exception(string.Concat("[Gif::Init] GCEB block not terminated! (b = 0x", Convert.ToString(nUINT, 16), ")"));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Skips 13 fixed bytes, then one sub-block of text, and
                                        // requires a zero terminator right after it.
                                        dataPixels.Seek(13L, SeekOrigin.Current);
                                        byte nUINT = (byte)PdfObject.GetNUINT(dataPixels, 1);
                                        dataPixels.Seek((long)((int)nUINT), SeekOrigin.Current);
                                        nUINT = (byte)PdfObject.GetNUINT(dataPixels, 1);
                                        if (nUINT != 0)
                                        {
                                            throw new Exception(string.Concat("[Gif::Init] PTEB block not terminated! (b = 0x", Convert.ToString(nUINT, 16), ")"));
                                        }
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Any other introducer byte, including -1 at end of stream,
                                    // aborts the parse.
                                    throw new Exception(string.Concat("[Gif::Init] Unknown block type (Type = 0x", Convert.ToString(num3, 16), ")"));
                                }
                            case 0:
                                {
                                    // A stray zero byte is skipped; readImageData leaves one
                                    // behind when its data ends on a zero-length sub-block.
                                    break;
                                }
                        }
                        break;
                }
            }
            this.ColorSpace = 3;
            // With a transparent index, /Mask gets an array holding that index twice, the low and
            // high end of a one-index color key range.
            if (height != -1)
            {
                PdfArray pdfArray = new PdfArray();
                pdfArray.Add(height);
                pdfArray.Add(height, false);
                this.Dict.Add("/Mask", pdfArray);
            }
            // Called last so the base sees the final Width, Height, BitsPerComponent, Data and
            // palette.
            base.Init(DataPixels, DataPixelsSize);
        }

        /// <summary>
        /// Reads nEntries three-byte colors and writes them into Palette as a PDF literal string,
        /// escaping the bytes that the string syntax reserves. PaletteSize keeps the raw byte
        /// count, and PaletteLen the escaped length.
        /// </summary>
        private void ComputePalette(MemoryStream DataPixels, int nEntries)
        {
            // The worst case escapes every byte, two output bytes per input byte, so 6 per entry,
            // plus 2 for the parentheses.
            this.Palette = new byte[nEntries * 6 + 2];
            this.PaletteSize = nEntries * 3;
            this.PaletteLen = 0;
            // Opens the literal string with a left parenthesis.
            this.Palette[this.PaletteLen++] = 40;
            for (int i = 0; i < nEntries * 3; i++)
            {
                byte nUINT = (byte)DataPixels.ReadByte();
                byte escape = 0;
                // Line feed, carriage return, tab, backspace and form feed become a backslash and
                // a letter, and parentheses and backslash become a backslash and themselves. For 2
                // entries with one byte equal to 40, PaletteLen ends at 1 + 5 + 2 + 1 = 9 in a
                // 14-byte buffer.
                switch (nUINT)
                {
                    case 10:
                        escape = 110;
                        break;
                    case 13:
                        escape = 114;
                        break;
                    case 9:
                        escape = 116;
                        break;
                    case 8:
                        escape = 98;
                        break;
                    case 12:
                        escape = 102;
                        break;
                    case 40:
                    case 41:
                    case 92:
                        escape = nUINT;
                        break;
                }
                if (escape != 0)
                {
                    this.Palette[this.PaletteLen++] = 92;
                    this.Palette[this.PaletteLen++] = escape;
                }
                else
                {
                    this.Palette[this.PaletteLen++] = nUINT;
                }
            }
            // Closes the string; PaletteLen now counts every written byte.
            this.Palette[this.PaletteLen++] = 41;
        }

        /// <summary>
        /// Reads one image descriptor, an optional local color table and the LZW data that follows.
        /// When flStorePixels is true it decodes into Data; otherwise it still decodes every code,
        /// only to move the stream past the block.
        /// </summary>
        private void readImageData(MemoryStream DataPixels, bool flStorePixels)
        {
            this.giim.gimLeft = PdfObject.GetSHORT(DataPixels);
            this.giim.gimTop = PdfObject.GetSHORT(DataPixels);
            this.giim.gimWidth = PdfObject.GetSHORT(DataPixels);
            this.giim.gimHeight = PdfObject.GetSHORT(DataPixels);
            // Only the stored frame sets the image size; frames that are only skipped leave it
            // alone.
            if (flStorePixels)
            {
                this.Height = this.giim.gimHeight;
                this.Width = this.giim.gimWidth;
            }
            // Packed byte: bit 7 flags a local table, bit 6 interlacing, and bits 0 to 2 the local
            // table size exponent.
            byte nUINT = (byte)PdfObject.GetNUINT(DataPixels, 1);
            this.giim.gimLocColTable = ((nUINT >> 7 & 1) != 0);
            this.giim.gimInterlace = ((nUINT >> 6 & 1) != 0);
            this.giim.gimSort = ((nUINT >> 5 & 4) != 0);
            this.giim.gimLocColTableSize = nUINT & 7;
            // A frame that is not stored has its local table skipped: 3 bytes times 1 << (exponent
            // + 1) entries.
            if (this.giim.gimLocColTable && !flStorePixels)
            {
                DataPixels.Seek(3L * (1 << ((this.giim.gimLocColTableSize + 1) & 31)), SeekOrigin.Current);
            }
            else if (this.giim.gimLocColTable)
            {
                // For the stored frame, a local table replaces the global bit depth and palette,
                // with the same mapping as in Init.
                switch (this.giim.gimLocColTableSize)
                {
                    case 0:
                    case 1:
                    case 3:
                        {
                            this.BitsPerComponent = this.giim.gimLocColTableSize + 1;
                            break;
                        }
                    case 2:
                        {
                            this.BitsPerComponent = 4;
                            break;
                        }
                    default:
                        {
                            this.BitsPerComponent = 8;
                            break;
                        }
                }
                this.ComputePalette(DataPixels, 1 << ((int)(this.giim.gimLocColTableSize + 1) & 31));
            }
            if (flStorePixels)
            {
                if (this.BitsPerComponent != 8)
                {
                    // Rows below 8 bits are padded to whole bytes. Width 10 at 4 bits gives (40 +
                    // 7) / 8 = 5 bytes per row, times the height.
                    this.DataSize = (this.giim.gimWidth * this.BitsPerComponent + 7) / 8 * this.giim.gimHeight;
                }
                else
                {
                    this.DataSize = this.giim.gimWidth * this.giim.gimHeight;
                }
                this.Data = new byte[this.DataSize];
                // Sub-byte pixels are ORed into their byte below, so those bytes must start at
                // zero.
                if (this.BitsPerComponent != 8)
                {
                    for (int i = 0; i < this.DataSize; i++)
                    {
                        this.Data[i] = 0;
                    }
                }
            }
            // The minimum code size gives the clear code (num = 1 << size) and the end code (num1
            // = clear + 1). num2 is the current code, num3 the previous one, num4 and num5 a bit
            // buffer and its bit count, num6 and num7 the sub-block length and read position, and
            // num8 and num9 the output row and column.
            int nUINT1 = (int)PdfObject.GetNUINT(DataPixels, 1);
            int num = 1 << ((int)nUINT1 & 31);
            int num1 = num + 1;
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            int num5 = 0;
            // Loads the first data sub-block into Block before any code is read.
            int num6 = this.readSubBlock(DataPixels);
            int num7 = 0;
            int num8 = 0;
            int num9 = 0;
            bool flag = false;
            GifLZWDictionary gifLZWDictionary = new GifLZWDictionary(num);
            // Scratch buffer for the string of one code. 4096 is the number of codes a 12-bit
            // width can address.
            int[] numArray = new int[4096];
            int num10 = 0;
            // Interlaced frames start with a row step of 8; others step one row at a time.
            int num11 = (this.giim.gimInterlace ? 8 : 1);
            while (num2 != num1)
            {
                // Reset so the end-of-data branches below can mark the end by setting num2 to the
                // end code.
                num2 = -1;
                int num12 = 0;
                // Code width is the bit length of the dictionary size, capped at 12. Size 300
                // gives 9 bits, 1024 gives 11, and 5000 gives 12.
                if (gifLZWDictionary.Size >= 2048)
                {
                    num12 = 12;
                }
                else if (gifLZWDictionary.Size >= 1024)
                {
                    num12 = 11;
                }
                else if (gifLZWDictionary.Size >= 512)
                {
                    num12 = 10;
                }
                else if (gifLZWDictionary.Size >= 256)
                {
                    num12 = 9;
                }
                else if (gifLZWDictionary.Size >= 128)
                {
                    num12 = 8;
                }
                else if (gifLZWDictionary.Size >= 64)
                {
                    num12 = 7;
                }
                else if (gifLZWDictionary.Size >= 32)
                {
                    num12 = 6;
                }
                else if (gifLZWDictionary.Size < 16)
                {
                    if (gifLZWDictionary.Size >= 8)
                    {
                        num12 = 4;
                    }
                    else if (gifLZWDictionary.Size >= 4)
                    {
                        num12 = 3;
                    }
                    else if (gifLZWDictionary.Size < 2)
                    {
                        num12 = 1;
                    }
                    else
                    {
                        num12 = 2;
                    }
                }
                else
                {
                    num12 = 5;
                }
                // At most two bytes are added per code: the buffer keeps under 8 leftover bits,
                // and two more bytes always reach 12.
                if (num5 < num12)
                {
                    // Bytes are appended above the bits already held, so codes are taken from the
                    // least significant bits first.
                    num4 |= this.Block[num7++] << (num5 & 31);
                    num5 += 8;
                    // When a sub-block is used up the next one is loaded. A zero length ends the
                    // data, and the Seek(-1) leaves that zero byte for Init's loop to skip.
                    if (num7 == num6)
                    {
                        num6 = this.readSubBlock(DataPixels);
                        num7 = 0;
                        if (num6 == 0)
                        {
                            num2 = num1;
                            DataPixels.Seek(-1L, SeekOrigin.Current);
                        }
                    }
                    if (num2 != num1 && num5 < num12)
                    {
                        num4 |= this.Block[num7++] << (num5 & 31);
                        num5 += 8;
                        if (num7 == num6)
                        {
                            num6 = this.readSubBlock(DataPixels);
                            num7 = 0;
                            if (num6 == 0)
                            {
                                num2 = num1;
                                DataPixels.Seek(-1L, SeekOrigin.Current);
                            }
                        }
                    }
                }
                if (num2 != num1)
                {
                    // Takes the low num12 bits as the code and shifts them out. With num4 = 0x3A5
                    // and a width of 9, the code is 0x1A5, and 0x1 stays with one bit.
                    num2 = num4 & (1 << (num12 & 31)) - 1;
                    num4 >>= num12 & 31;
                    num5 -= num12;
                }
                int num13 = 0;
                // A code may exceed the dictionary size by at most 2; anything larger throws.
                if (num2 > gifLZWDictionary.Size + 2)
                {
                    throw new Exception(string.Concat(new object[] { "[Gif::readImageData] Wrong dict size (Code = ", num2, ", DictSize = ", gifLZWDictionary.Size, ")" }));
                }
                if (num2 != num)
                {
                    if (num2 != num1)
                    {
                        // Right after a clear code the first code is output as is, and no entry is
                        // added.
                        if (!flag)
                        {
                            // A known code outputs its string and adds previous string + first
                            // byte of this string.
                            if (num2 < gifLZWDictionary.Size)
                            {
                                num13 = gifLZWDictionary.GetString(num2, numArray, num13);
                                gifLZWDictionary.AddItem(num3, numArray[0]);
                                num3 = num2;
                            }
                            else
                            {
                                // A code not yet in the dictionary outputs previous string + its
                                // own first byte, and that same string is added as the new entry.
                                num13 = gifLZWDictionary.GetString(num3, numArray, num13);
                                numArray[num13++] = numArray[0];
                                gifLZWDictionary.AddItem(num3, numArray[0]);
                                num3 = num2;
                            }
                        }
                        else
                        {
                            flag = false;
                            num13 = gifLZWDictionary.GetString(num2, numArray, num13);
                            num3 = num2;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    // The clear code empties the dictionary and makes the next code a fresh start.
                    gifLZWDictionary.Reset();
                    flag = true;
                }
                // Only the stored frame writes pixels; num13 counts the bytes in numArray for this
                // code.
                if (num13 != 0 && flStorePixels)
                {
                    for (int i1 = 0; i1 < num13; i1++)
                    {
                        if (this.BitsPerComponent != 8)
                        {
                            // Byte index = row × padded row bytes + column / pixels-per-byte; the
                            // shift puts the first pixel in the high bits. At 4 bits, column 3 of
                            // row 2 with 5-byte rows goes to byte 11, low nibble (shift 0).
                            int gimWidth = (this.giim.gimWidth * this.BitsPerComponent + 7) / 8 * num8 + num9 / (8 / this.BitsPerComponent);
                            byte num14 = (byte)(numArray[i1] << (8 - this.BitsPerComponent * (num9 % (8 / this.BitsPerComponent)) - this.BitsPerComponent & 31));
                            this.Data[gimWidth] = (byte)(this.Data[gimWidth] | num14);
                        }
                        else
                        {
                            // At 8 bits each index takes one byte, and rows are exactly gimWidth
                            // long.
                            this.Data[num9 + num8 * this.giim.gimWidth] = (byte)numArray[i1];
                        }
                        num9++;
                        // At the end of a row the column resets and the row advances by the
                        // current step.
                        if (num9 >= this.giim.gimWidth)
                        {
                            num9 = 0;
                            num8 += num11;
                            // An interlaced frame moves to its next pass once the row reaches or
                            // passes the height. A non-interlaced frame throws only when the row
                            // goes past the height.
                            if (num8 > this.giim.gimHeight || (this.giim.gimInterlace && num8 == this.giim.gimHeight))
                            {
                                if (this.giim.gimInterlace)
                                {
                                    int num15 = num10;
                                    num10 = num15 + 1;
                                    // Pass starts and steps after the first pass (start 0, step
                                    // 8): start 4 step 8, then start 2 step 4, then start 1 step
                                    // 2. For height 10 the rows come out as 0, 8, 4, 2, 6, 1, 3,
                                    // 5, 7, 9.
                                    switch (num15)
                                    {
                                        case 0:
                                            {
                                                num8 = 4;
                                                num11 = 8;
                                                break;
                                            }
                                        case 1:
                                            {
                                                num8 = 2;
                                                num11 = 4;
                                                break;
                                            }
                                        case 2:
                                            {
                                                num8 = 1;
                                                num11 = 2;
                                                break;
                                            }
                                    }
                                }
                                else
                                {
                                    throw new Exception("[Gif::readImageData] Too many bits for an un-interlaced image");
                                }
                            }
                        }
                    }
                }
            }
            gifLZWDictionary = null;
            numArray = null;
        }

        /// <summary>
        /// Reads a length byte and that many bytes into Block, and returns the length; zero means
        /// the terminator of a sub-block chain.
        /// </summary>
        private int readSubBlock(MemoryStream DataPixels)
        {
            int nUINT = (int)PdfObject.GetNUINT(DataPixels, 1);
            for (int i = 0; i < nUINT; i++)
            {
                this.Block[i] = DataPixels.ReadByte();
            }
            return nUINT;
        }

        /// <summary>
        /// Consumes bytes up to and including the first zero byte.
        /// </summary>
        private void readZeroTerminatedBlock(MemoryStream DataPixels)
        {
            int num = 0;
            do
            {
                num = DataPixels.ReadByte();
            }
            while (num != 0);
        }

        /// <summary>
        /// Fields of the GIF header and logical screen descriptor as split out by Init.
        /// </summary>
        internal class t_GIFHEADER
        {
            internal int ghTag;

            internal int ghType;

            internal int ghLogWidth;

            internal int ghLogHeight;

            internal bool ghGlobColTable;

            internal byte ghColResol;

            internal bool ghSortGlobColTable;

            /// <summary>
            /// Exponent of the global table size: the table holds 1 &lt;&lt; (value + 1) entries.
            /// </summary>
            internal byte ghGlobColTableSize;

            internal byte ghBackColIdx;

            internal byte ghAspectRatio;

            public t_GIFHEADER()
            {
            }
        }

        /// <summary>
        /// Fields of one image descriptor, filled by readImageData for each frame read.
        /// </summary>
        internal class t_GIFIMAGEBLOCK
        {
            internal int gimLeft;

            internal int gimTop;

            internal int gimWidth;

            internal int gimHeight;

            internal bool gimLocColTable;

            internal bool gimInterlace;

            internal bool gimSort;

            /// <summary>
            /// Exponent of the local table size, 0..7, with the same entry count rule as the global
            /// one.
            /// </summary>
            internal int gimLocColTableSize;

            public t_GIFIMAGEBLOCK()
            {
            }
        }
    }

    /// <summary>
    /// Reads only enough JPEG header to set the size, component count and Adobe flag, then stores
    /// the whole buffer as a /DCTDecode stream.
    /// </summary>
    [Serializable]
    public sealed class Jpeg : PdfImage
    {
        public Jpeg() : base()
        {
            // Width and Height stay 0 and ColorSpace -1 unless a frame marker is met before the
            // scan starts.
            this.Width = this.Height = 0;
            this.ColorSpace = -1;
        }

        /// <summary>
        /// Walks marker segments from the start until the scan or end marker, reading the frame
        /// header, the JFIF marker and the Adobe marker and skipping the rest by their length
        /// fields.
        /// </summary>
        public override void Init(byte[] DataPixels, int DataPixelsSize)
        {
            MemoryStream dataPixels = new MemoryStream(DataPixels);
            // The first two bytes must be 255 and then 216; read as one two-byte value, the first
            // byte lands in the low byte, which the check tests.
            int nUINT = (int)PdfObject.GetNUINT(dataPixels, 2);
            if (nUINT >> 8 != 216 || (nUINT & 255) != 255)
            {
                throw new Exception(string.Concat(new string[] { "[Jpeg::Init] Wrong start TAG (T1 = 0x", Convert.ToString(nUINT >> 8, 16), ", T2 = 0x", Convert.ToString(nUINT & 255, 16), ")" }));
            }
            bool flag = false;
            while (true)
            {
                // Every segment must begin with a 255 byte; padding or garbage before a marker
                // throws.
                nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
                if (nUINT != 255)
                {
                    throw new Exception(string.Concat("[Jpeg::Init] Wrong block start byte (found 0x", Convert.ToString(nUINT, 16), " expected 0xFF)"));
                }
                int num = (int)PdfObject.GetNUINT(dataPixels, 1);
                int nUINT1 = 0;
                // Markers 208 to 215 and marker 1 carry no length field; every other marker is
                // followed by a two-byte length that counts itself.
                if ((num < 208 || num > 215) && num != 1)
                {
                    nUINT1 = (int)PdfObject.GetNUINT(dataPixels, 2, true);
                }
                // The scan marker (218) or the end marker (217) stops the walk; the scan's length
                // has already been read, but nothing uses it.
                if (num == 217 || num == 218)
                {
                    break;
                }
                switch (num)
                {
                    case 192:
                    case 193:
                    case 194:
                        {
                            // The three frame markers give precision, height, width and the
                            // component count; only 8-bit precision is accepted.
                            this.BitsPerComponent = (int)((byte)PdfObject.GetNUINT(dataPixels, 1));
                            if (this.BitsPerComponent != 8)
                            {
                                throw new Exception(string.Concat(new object[] { "[Jpeg::Init] Unexpected BPC (", this.BitsPerComponent, ") for Marker 0x", Convert.ToString(num, 16) }));
                            }
                            this.Height = (int)PdfObject.GetSHORT(dataPixels, true);
                            this.Width = (int)PdfObject.GetSHORT(dataPixels, true);
                            // ColorSpace takes the component count byte as is, so 1, 3 or 4 for
                            // common files.
                            this.ColorSpace = (int)((byte)PdfObject.GetNUINT(dataPixels, 1));
                            // Six payload bytes were read. A length of 17 leaves 11, and the skip
                            // below moves 9 more, so 2 + 6 + 9 = 17 bytes are consumed in all.
                            nUINT1 -= 6;
                            break;
                        }
                    case 224:
                        {
                            // This segment needs length 16 or more and must begin with the five
                            // bytes checked below, or Init throws.
                            if (nUINT1 < 16)
                            {
                                throw new Exception(string.Concat("[Jpeg::Init] Wrong Segment Length (=", nUINT1, ")"));
                            }
                            bool read = dataPixels.ReadByte() == 74 && dataPixels.ReadByte() == 70 && dataPixels.ReadByte() == 73 && dataPixels.ReadByte() == 70 && dataPixels.ReadByte() == 0;
                            nUINT1 -= 5;
                            if (!read)
                            {
                                throw new Exception("[Jpeg::Init] Can't find the JFIF+0x00 marker");
                            }
                            break;
                        }
                    case 238:
                        {
                            // A segment of length over 12 that starts with "Adobe" sets the flag
                            // that later inverts the decode range for four-component images.
                            string str = PdfObject.GetString(dataPixels, 5);
                            if (nUINT1 > 12 && str.Equals("Adobe"))
                            {
                                flag = true;
                            }
                            nUINT1 -= 5;
                            break;
                        }
                }
                // Skips what is left of the segment: its length minus the two length bytes minus
                // what was read. Markers without a length leave nUINT1 at 0 and skip nothing.
                if (nUINT1 != 0)
                {
                    dataPixels.Seek((long)(nUINT1 - 2), SeekOrigin.Current);
                }
            }
            // The compressed bytes are copied unchanged, DataPixelsSize of them, because the PDF
            // reader decodes them.
            this.DataSize = DataPixelsSize;
            this.Data = new byte[this.DataSize];
            int num1 = 0;
            while (num1 < this.DataSize)
            {
                this.Data[num1] = DataPixels[num1];
                num1++;
            }
            this.BitsPerComponent = 8;
            PdfArray pdfArray = new PdfArray();
            pdfArray.Add("/DCTDecode");
            this.Dict.Add("/Filter", pdfArray);
            // Four components with the Adobe flag get a /Decode array that maps each of the four
            // components from 1 to 0, inverting them.
            if (this.ColorSpace == 4 && flag)
            {
                this.Dict.Add("/Decode", "[1 0 1 0 1 0 1 0]");
            }
            base.Init(DataPixels, DataPixelsSize);
        }
    }

    /// <summary>
    /// Decodes a PNG into 8-bit three-byte pixels: chunks are read in order, IDAT data is gathered
    /// and inflated, then rows are unfiltered pass by pass and any extra channels are reduced.
    /// </summary>
    [Serializable]
    public sealed class Png : PdfImage
    {
        public Png()
        {
        }

        /// <summary>
        /// After the signature, chunks are read until the chunk type that sets flag; the header
        /// must come before the first data chunk, since the buffer size is taken from its fields.
        /// </summary>
        public override void Init(byte[] DataPixels, int DataPixelsSize)
        {
            MemoryStream dataPixels = new MemoryStream(DataPixels);
            // The eight signature bytes are checked one at a time, each with its own message.
            int nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 137)
            {
                throw new Exception("[Png::Init] Wrong signature byte0 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 80)
            {
                throw new Exception("[Png::Init] Wrong signature byte1 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 78)
            {
                throw new Exception("[Png::Init] Wrong signature byte2 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 71)
            {
                throw new Exception("[Png::Init] Wrong signature byte3 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 13)
            {
                throw new Exception("[Png::Init] Wrong signature byte4 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 10)
            {
                throw new Exception("[Png::Init] Wrong signature byte5 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 26)
            {
                throw new Exception("[Png::Init] Wrong signature byte6 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            nUINT = (int)PdfObject.GetNUINT(dataPixels, 1);
            if (nUINT != 10)
            {
                throw new Exception("[Png::Init] Wrong signature byte7 (= 0x" + Convert.ToString(nUINT, 16) + ")");
            }
            // num is the color type, nUINT1 the bit depth, num1 to num3 the compression, filter
            // and interlace methods, width the inflate buffer size, and num4 the bytes inflated so
            // far.
            Png.PngChunk pngChunk = new Png.PngChunk();
            int num = 0;
            int nUINT1 = 0;
            int num1 = 0;
            int num2 = 0;
            int num3 = 0;
            float single = 1f;
            // All data chunks are appended here so the compressed stream can be inflated in one
            // piece.
            MemoryStream idat = new MemoryStream();
            byte[] numArray = null;
            int width = 0;
            int num4 = 0;
            bool flag = false;
            while (!flag)
            {
                pngChunk.Read(dataPixels);
                MemoryStream memoryStream = null;
                // A zero-length chunk leaves DataBytes and memoryStream null.
                if (pngChunk.DataBytes != null)
                {
                    memoryStream = new MemoryStream(pngChunk.DataBytes);
                }
                int num5 = pngChunk.Type;
                switch (num5)
                {
                    case 1229472850:
                        {
                            this.Width = (int)PdfObject.GetUINT(memoryStream, true);
                            this.Height = (int)PdfObject.GetUINT(memoryStream, true);
                            // Width and Height come from unsigned fields cast to int, so values of
                            // 2^31 and above turn negative and are rejected here along with 0.
                            if (this.Width <= 0 || this.Height <= 0)
                            {
                                throw new Exception(string.Concat(new object[] { "[Png::Init] IHDR table: Wrong image size (", this.Width, "x", this.Height, ")" }));
                            }
                            nUINT1 = (int)((byte)PdfObject.GetNUINT(memoryStream, 1));
                            this.BitsPerComponent = nUINT1;
                            // Depth 16 is reported as 8 because only the high byte of each sample
                            // is kept later; nUINT1 keeps the real depth for byte arithmetic.
                            if (this.BitsPerComponent == 16)
                            {
                                this.BitsPerComponent = 8;
                            }
                            // Color type must be 0, 2, 3, 4 or 6; the message says Bit Depth but
                            // the value checked is the color type.
                            num = (int)((byte)PdfObject.GetNUINT(memoryStream, 1));
                            switch (num)
                            {
                                case 0:
                                    {
                                        break;
                                    }
                                default:
                                    {
                                        if (num != 2 && num != 3 && num != 4 && num != 6)
                                        {
                                            throw new Exception(string.Concat("[Png::Init] IHDR table: Wrong Bit Depth (= ", num, ")"));
                                        }
                                        break;
                                    }
                            }
                            num1 = (int)((byte)PdfObject.GetNUINT(memoryStream, 1));
                            if (num1 != 0)
                            {
                                throw new Exception("[Png::Init] IHDR table: Compression not handled");
                            }
                            num2 = (int)((byte)PdfObject.GetNUINT(memoryStream, 1));
                            if (num2 != 0)
                            {
                                throw new Exception("[Png::Init] IHDR table: FilterMethod not handled");
                            }
                            // Interlace method 0 uses the single whole-image pass below, and 1
                            // uses the seven Adam7 passes.
                            num3 = (int)((byte)PdfObject.GetNUINT(memoryStream, 1));
                            if (num3 != 0 && num3 != 1)
                            {
                                throw new Exception("[Png::Init] IHDR table: InterlaceMethod not handled");
                            }
                            break;
                        }
                    case 1347179589:
                        {
                            // A palette chunk is rejected for color types 0 and 4, built only for
                            // type 3, and ignored for types 2 and 6.
                            if (num == 0 || num == 4)
                            {
                                throw new Exception(string.Concat(new object[] { "[Png::Init] PLTE table: Wrong ColorType (=", num, ")" }));
                            }
                            if (num == 3)
                            {
                                if (pngChunk.Len % 3 != 0)
                                {
                                    throw new Exception(string.Concat(new object[] { "[Png::Init] PLTE table: Wrong Chunk Length (=", pngChunk.Len, "): must be a multiple of 3" }));
                                }
                                // Length over 3 gives the entry count; the palette string is built
                                // as in Gif.
                                this.ComputePalette(memoryStream, pngChunk.Len / 3);
                            }
                            break;
                        }
                    case 1229209940:
                        {
                            // The buffer is sized once, on the first data chunk, from an estimate
                            // using (Width + 1) × (Height + 1).
                            if (numArray == null)
                            {
                                long bufferSize = 0;
                                switch (num)
                                {
                                    case 0:
                                        {
                                            bufferSize = (long)nUINT1 * ((long)this.Width + 1) * ((long)this.Height + 1) / 8;
                                            break;
                                        }
                                    case 2:
                                        {
                                            // For color type 2, depth 8, 100 × 50: 101 × 51 × 3 =
                                            // 15453, plus 10 is 15463, which holds the 15050 bytes
                                            // of 50 rows of 301 bytes.
                                            bufferSize = ((long)this.Width + 1) * ((long)this.Height + 1) * 3 * nUINT1 / 8;
                                            break;
                                        }
                                    case 3:
                                        {
                                            bufferSize = ((long)this.Width + 1) * ((long)this.Height + 1) * 2;
                                            break;
                                        }
                                    case 4:
                                        {
                                            bufferSize = (long)nUINT1 * ((long)this.Width + 1) * ((long)this.Height + 1) / 8;
                                            break;
                                        }
                                    case 6:
                                        {
                                            // For color type 6, depth 8, 10 × 10: 8 × 11 × 11 × 6
                                            // = 5808, plus 10 is 5818 bytes.
                                            bufferSize = (long)nUINT1 * ((long)this.Width + 1) * ((long)this.Height + 1) * 6;
                                            break;
                                        }
                                }
                                bufferSize = bufferSize + 10;
                                // The estimate is kept in a long so that a size that cannot fit an
                                // array index throws here instead of wrapping.
                                if (bufferSize > int.MaxValue)
                                {
                                    throw new Exception(string.Concat(new object[] { "[Png::Init] IDAT table: Image too large (", this.Width, "x", this.Height, ")" }));
                                }
                                width = (int)bufferSize;
                                numArray = new byte[width];
                            }
                            idat.Write(pngChunk.DataBytes, 0, pngChunk.Len);
                            break;
                        }
                    case 1732332865:
                        {
                            // The chunk's four-byte value v becomes 100000 / v; v = 0 leaves
                            // single at 0 to avoid a division by zero.
                            single = PdfObject.GetUINT(memoryStream, true);
                            if (single != 0f)
                            {
                                single = (float)(100000d / single);
                            }
                            break;
                        }
                    case 1934772034:
                        {
                            int num6 = (int)PdfObject.GetNUINT(memoryStream, 1);
                            // The one-byte rendering intent 0 to 3 picks the /Intent name; any
                            // other value throws.
                            switch (num6)
                            {
                                case 0:
                                    {
                                        this.Dict.Add("/Intent", "/Perceptual");
                                        break;
                                    }
                                case 1:
                                    {
                                        this.Dict.Add("/Intent", "/RelativeColorimetric");
                                        break;
                                    }
                                case 2:
                                    {
                                        this.Dict.Add("/Intent", "/Saturation");
                                        break;
                                    }
                                case 3:
                                    {
                                        this.Dict.Add("/Intent", "/AbsoluteColorimetric");
                                        break;
                                    }
                                default:
                                    {
                                        throw new Exception(string.Concat("[Png::Init] sRGB table: Unexpected type (=", num6, ")"));
                                    }
                            }
                            break;
                        }
                    case 1766015824:
                        {
                            // Reads bytes up to the first zero byte, steps over one more byte, and
                            // requires the byte after that to be zero, or throws.
                            nUINT = (int)PdfObject.GetNUINT(memoryStream, 1);
                            while (nUINT != 0)
                            {
                                nUINT = (int)PdfObject.GetNUINT(memoryStream, 1);
                            }
                            memoryStream.Seek(1L, SeekOrigin.Current);
                            nUINT = (int)PdfObject.GetNUINT(memoryStream, 1);
                            if (nUINT != 0)
                            {
                                throw new Exception(string.Concat("[Png::Init] iCCP table: Unexpected compression method (=", nUINT, ")"));
                            }
                            break;
                        }
                    case 1229278788:
                        {
                            // This chunk type ends the loop; chunk types not listed in the switch
                            // are read and ignored.
                            flag = true;
                            break;
                        }
                }
            }
            // Position 2 skips the two-byte zlib header, which DeflateStream does not read. Reads
            // repeat until the buffer is full or the stream gives no more bytes.
            if (numArray != null) { idat.Position = 2; System.IO.Compression.DeflateStream z = new System.IO.Compression.DeflateStream(idat, System.IO.Compression.CompressionMode.Decompress); for (int n; num4 < numArray.Length && (n = z.Read(numArray, num4, numArray.Length - num4)) > 0; ) num4 += n; }
            // Bytes per pixel in the raw rows: color type 6 gives 4 × depth / 8, type 2 gives 3 ×
            // depth / 8, and every other type gives 3. Depth 16 with type 2 gives 6.
            int bpp = num == 6 ? 4 * nUINT1 / 8 : num == 2 ? 3 * nUINT1 / 8 : 3;
            // Each row needs Width × bpp bytes plus one filter byte; 100 × 50 at bpp 3 needs 50 ×
            // 301 = 15050 bytes.
            if (numArray == null || ((long)this.Width * bpp + 1) * (long)this.Height > (long)numArray.Length)
            {
                throw new Exception("[Png::Init] Image data missing or too short");
            }
            // The output is always three bytes per pixel.
            this.DataSize = this.Width * this.Height * 3;
            this.Data = new byte[this.DataSize];
            // When bpp is 3, rows are unfiltered straight into Data; otherwise a wider buffer is
            // unfiltered first and reduced into Data afterwards.
            byte[] raw = bpp == 3 ? this.Data : new byte[this.Width * bpp * this.Height];
            // Read position in the inflated bytes. It runs on through all passes, since their rows
            // follow each other in the stream.
            int num9 = 0;
            // An interlaced image comes in the seven Adam7 passes, a plain one in one pass; each row of a
            // pass is unfiltered against its neighbours in that pass and its pixels put in their places.
            for (int pass = num3 == 1 ? 1 : 0; pass < (num3 == 1 ? 8 : 1); pass++)
            for (int i = Png.Adam7[pass, 1]; i < this.Height; i += Png.Adam7[pass, 3])
            {
                // x0 is the pass's first byte in a row, dx the byte distance between its pixels,
                // and dy the byte distance between its rows in raw.
                int x0 = Png.Adam7[pass, 0] * bpp, dx = Png.Adam7[pass, 2] * bpp, dy = Png.Adam7[pass, 3] * this.Width * bpp;
                // The first row of a pass has no row above it in that pass, so b and c are 0
                // there.
                bool up = i >= Png.Adam7[pass, 1] + Png.Adam7[pass, 3];
                // A pass with no pixel in this row (start column past the width) has no filter
                // byte, so none is read.
                int filterType = x0 < this.Width * bpp ? (int)((byte)numArray[num9++]) : 0;
                // Walks a pixel's bytes one by one, then jumps to the next pixel of the pass. With
                // bpp 3, x0 12 and dx 24, j goes 12, 13, 14, then 36.
                for (int j = x0; j < this.Width * bpp; j += (j % bpp == bpp - 1) ? dx - bpp + 1 : 1)
                {
                    int pos = j + i * this.Width * bpp;
                    // a is the same byte of the previous pixel in the pass, b the same byte one
                    // pass row up, and c the byte up and to the left; each is 0 off the edge.
                    int a = (j >= x0 + dx) ? (int)raw[pos - dx] : 0;
                    int b = up ? (int)raw[pos - dy] : 0;
                    int c = (j >= x0 + dx && up) ? (int)raw[pos - dy - dx] : 0;
                    int x = (int)((byte)numArray[num9++]);
                    // Types 1 to 4 add the left, upper, rounded-down mean or Paeth prediction;
                    // type 0 and any other value leave the byte unchanged.
                    switch (filterType)
                    {
                        case 1:
                            x += a;
                            break;
                        case 2:
                            x += b;
                            break;
                        case 3:
                            x += (a + b) / 2;
                            break;
                        case 4:
                            x += Png.PaethPredictor(a, b, c);
                            break;
                    }
                    // Sums wrap modulo 256; for example 200 + 100 stores 44.
                    raw[pos] = (byte)(x & 255);
                }
            }
            // 16-bit samples keep their high byte; an alpha channel is laid over white.
            for (int k = 0; raw != this.Data && k < this.DataSize; k++)
            {
                // The channel byte sits at offset (k % 3) × depth / 8 in its pixel, and alpha at 3
                // × depth / 8. A sample of 0 with alpha 128 gives 255 − 255 × 128 / 255 = 127.
                int p = k / 3 * bpp, alpha = num == 6 ? raw[p + 3 * nUINT1 / 8] : 255;
                this.Data[k] = (byte)(255 - (255 - raw[p + k % 3 * nUINT1 / 8]) * alpha / 255);
            }
            this.ColorSpace = 3;
            base.Init(DataPixels, DataPixelsSize);
        }

        // The start and step of each pass (x, y, dx, dy): the whole image, then the Adam7 passes 1 to 7.
        private static readonly int[,] Adam7 = { { 0, 0, 1, 1 }, { 0, 0, 8, 8 }, { 4, 0, 8, 8 }, { 0, 4, 4, 8 }, { 2, 0, 4, 4 }, { 0, 2, 2, 4 }, { 1, 0, 2, 2 }, { 0, 1, 1, 2 } };

        /// <summary>
        /// Picks whichever of a, b and c is nearest to a + b − c, preferring a, then b, on ties.
        /// With a 10, b 20, c 15: p is 15, distances 5, 5, 0, so c is returned.
        /// </summary>
        private static int PaethPredictor(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            if (pb <= pc)
            {
                return b;
            }
            return c;
        }

        /// <summary>
        /// Same escaping as Gif.ComputePalette: nEntries three-byte colors become a parenthesized
        /// literal string in Palette.
        /// </summary>
        private void ComputePalette(MemoryStream DataPixels, int nEntries)
        {
            this.Palette = new byte[nEntries * 6 + 2];
            this.PaletteSize = nEntries * 3;
            this.PaletteLen = 0;
            this.Palette[this.PaletteLen++] = 40;
            for (int i = 0; i < nEntries * 3; i++)
            {
                byte nUINT = (byte)DataPixels.ReadByte();
                byte escape = 0;
                switch (nUINT)
                {
                    case 10:
                        escape = 110;
                        break;
                    case 13:
                        escape = 114;
                        break;
                    case 9:
                        escape = 116;
                        break;
                    case 8:
                        escape = 98;
                        break;
                    case 12:
                        escape = 102;
                        break;
                    case 40:
                    case 41:
                    case 92:
                        escape = nUINT;
                        break;
                }
                if (escape != 0)
                {
                    this.Palette[this.PaletteLen++] = 92;
                    this.Palette[this.PaletteLen++] = escape;
                }
                else
                {
                    this.Palette[this.PaletteLen++] = nUINT;
                }
            }
            this.Palette[this.PaletteLen++] = 41;
        }

        /// <summary>
        /// One chunk as read from the stream; the same instance is reused, and Read overwrites
        /// every field.
        /// </summary>
        internal class PngChunk
        {
            internal int Len;

            internal int Type;

            internal byte[] DataBytes;

            internal long CRC;

            public PngChunk()
            {
                this.DataBytes = null;
            }

            /// <summary>
            /// Reads the length, the type, the data and the four CRC bytes, leaving the stream at
            /// the next chunk.
            /// </summary>
            public void Read(MemoryStream DataPixelsPtr)
            {
                this.DataBytes = null;
                this.Len = (int)PdfObject.GetUINT(DataPixelsPtr, true);
                this.Type = (int)PdfObject.GetUINT(DataPixelsPtr, true);
                // Each of the four type bytes must be an ASCII letter, A to Z or a to z, or Read
                // throws and names the byte.
                if (this.Type >> 24 < 65 || this.Type >> 24 > 90)
                {
                    if (this.Type >> 24 < 97 || this.Type >> 24 > 122)
                    {
                        throw new Exception(string.Concat("[Png::Chunk.Read] Wrong type byte0 (= ", (char)(this.Type >> 24), ")"));
                    }
                }
                if ((this.Type >> 16 & 255) < 65 || (this.Type >> 16 & 255) > 90)
                {
                    if ((this.Type >> 16 & 255) < 97 || (this.Type >> 16 & 255) > 122)
                    {
                        throw new Exception(string.Concat("[Png::Chunk.Read] Wrong type byte1 (= ", (char)(this.Type >> 16 & 255), ")"));
                    }
                }
                if ((this.Type >> 8 & 255) < 65 || (this.Type >> 8 & 255) > 90)
                {
                    if ((this.Type >> 8 & 255) < 97 || (this.Type >> 8 & 255) > 122)
                    {
                        throw new Exception(string.Concat("[Png::Chunk.Read] Wrong type byte2 (= ", (char)(this.Type >> 8 & 255), ")"));
                    }
                }
                if ((this.Type & 255) < 65 || (this.Type & 255) > 90)
                {
                    if ((this.Type & 255) < 97 || (this.Type & 255) > 122)
                    {
                        throw new Exception(string.Concat("[Png::Chunk.Read] Wrong type byte3 (= ", (char)(this.Type & 255), ")"));
                    }
                }
                // The length must be non-negative and no larger than the bytes left, so a
                // truncated chunk throws before any data is read.
                if (this.Len < 0 || (long)this.Len > DataPixelsPtr.Length - DataPixelsPtr.Position)
                {
                    throw new Exception(string.Concat("[Png::Chunk.Read] Wrong chunk length (= ", this.Len, ")"));
                }
                // Zero-length chunks keep DataBytes null.
                if (this.Len != 0)
                {
                    this.DataBytes = new byte[this.Len];
                    for (int i = 0; i < this.Len; i++)
                    {
                        this.DataBytes[i] = (byte)DataPixelsPtr.ReadByte();
                    }
                }
                // The CRC is read so the next chunk starts at the right place; nothing here
                // compares it with the data.
                this.CRC = PdfObject.GetUINT(DataPixelsPtr, true);
            }
        }
    }

    /// <summary>
    /// Accepts TIFF bytes without reading any TIFF structure.
    /// </summary>
    [Serializable]
    public sealed class Tiff : PdfImage
    {
        public Tiff()
        {
        }

        /// <summary>
        /// Sets no image fields of its own and passes the bytes and size straight to base.Init.
        /// </summary>
        public override void Init(byte[] DataPixels, int DataPixelsSize)
        {
            new MemoryStream(DataPixels);
            base.Init(DataPixels, DataPixelsSize);
        }
    }
}
