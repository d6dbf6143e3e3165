/*
 * Renders font characters into bitmaps and exports them, with fixed symbol bitmaps, as C byte
 * literals: a three-pointer header, a 32-entry page table, seven lookup tables, then the bitmaps.
 * Each table covers 64 code points (bpt0 covers 0 to 127), so page p matches UTF-8 lead byte 0xC0
 * + p. CreateCyrill adds glyphs and crops them to one shared vertical band. It then writes the
 * pages twice: first to a scratch file to learn bitmap offsets and total size, then to the target
 * after the header and tables built from them. The static tables carry those offsets between
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace LanguageEditor
{
    public class Charset
    {
        /// <summary>
        /// Top-level table of 32 three-byte offsets, one per 64-code-point page. Entries 0, 2, 3,
        /// 5, 16, 17 and 18 are pointed at the lookup tables by CreateCyrill and the rest stay -1;
        /// entry 0 leads to bpt0, which spans 128 slots. Being static, it is shared by every
        /// instance and rebuilt on each CreateCyrill call.
        /// </summary>
        private static Int32[] pagetable = new Int32[32];
        /// <summary>
        /// Lookup table for code points 0 to 127, each slot a bitmap offset or -1. Slots 1 to 31,
        /// except 9, 10, 12 and 13, hold the fixed symbols written by writeBPT0, and slots 32 to
        /// 126 hold the rendered ASCII glyphs.
        /// </summary>
        private static Int32[] bpt0 = new Int32[128];
        /// <summary>
        /// Slots for U+0080 to U+00BF, lead byte 0xC2. Slots 0 to 29 take fixed symbols, and slots
        /// 46 and 53 take the rendered U+00AE and U+00B5.
        /// </summary>
        private static Int32[] bpt2 = new Int32[64];
        /// <summary>
        /// Slots for U+00C0 to U+00FF, lead byte 0xC3, filled by writeBPT from the characters the
        /// charset contains.
        /// </summary>
        private static Int32[] bpt3 = new Int32[64];
        /// <summary>
        /// Slots for U+0140 to U+017F, lead byte 0xC5, filled by writeBPT.
        /// </summary>
        private static Int32[] bpt5 = new Int32[64];
        /// <summary>
        /// Slots for U+0400 to U+043F, lead byte 0xD0, filled by writeBPT.
        /// </summary>
        private static Int32[] bpt16 = new Int32[64];
        /// <summary>
        /// Slots for U+0440 to U+047F, lead byte 0xD1, filled by writeBPT.
        /// </summary>
        private static Int32[] bpt17 = new Int32[64];
        /// <summary>
        /// Slots for U+0480 to U+04BF, lead byte 0xD2, filled by writeBPT.
        /// </summary>
        private static Int32[] bpt18 = new Int32[64];
        

        /// <summary>
        /// Glyphs added through add. CreateCyrill appends to it without clearing first, and Clear
        /// leaves a single '\0' entry.
        /// </summary>
        public List<Character> Chars;
        /// <summary>
        /// Public so XmlSerializer writes it. The AFont setter keeps it in step with the font, and
        /// InitializeFont rebuilds the font from it after loading.
        /// </summary>
        public string fontname;
        public float fontsize;
        /// <summary>
        /// Null until AFont is set, InitializeFont runs or CreateCyrill assigns it. add and
        /// writeImage both render with it.
        /// </summary>
        private Font aFont;
        [XmlIgnore]
        public Font AFont
        {
            get
            {
                return aFont;
            }
            set
            {
                // Assigning null replaces aFont and then throws at the FontFamily access, leaving
                // fontname and fontsize unchanged.
                aFont = value;
                fontname = aFont.FontFamily.Name;
                // SizeInPoints rather than Size, so InitializeFont, which builds with
                // GraphicsUnit.Point, gets back the same size whatever unit the assigned font
                // used.
                fontsize = aFont.SizeInPoints;
            }
        }
        public bool valid;
        /// <summary>
        /// Added only to the shared top trim in cropHeight; it is 0 unless set.
        /// </summary>
        public int vOffset;

        /// <summary>
        /// Charset-wide top and bottom trim, int.MaxValue until cropHeight computes them.
        /// writeImage reuses these values so every exported glyph is cut to the same band.
        /// </summary>
        private int TopWhite = int.MaxValue;
        private int BottomWhite = int.MaxValue;
        
        /// <summary>
        /// Only the serializable name and size get defaults; aFont stays null, so a font must be
        /// assigned before add renders anything.
        /// </summary>
        public Charset()
        {
            Chars = new List<Character>();
            fontname = "Arial";
            fontsize = 12f;
            valid = false;
        }

        public bool contains(string ch)
        {
            // Builds a probe Character and relies on List.Contains, which compares with
            // Character's Equals, so the answer depends on how Character defines equality.
            return Chars.Contains(new Character(ch));
        }

        public void add(char ch)
        {
            // Delegates to the string overload, so the glyph is rendered immediately with the
            // current font.
            add(ch.ToString());
        }

        public void add(string ch)
        {
            // Rendering happens at once with aFont, so the font must be set beforehand. Duplicates
            // are not checked: adding the same text twice appends a second entry.
            Character newcharacter = new Character(ch);
            newcharacter.generateBitmap(aFont);
            Chars.Add(newcharacter);
            
        }

        public void cropHeight()
        {
            // Reset first so that a repeated call does not keep a smaller minimum from an earlier
            // character set.
            TopWhite = int.MaxValue;
            BottomWhite = int.MaxValue;
            foreach (Character ch in Chars)
            {
                if (ch.Ch != null)
                {
                    // Negative values are skipped, and the minimum over all characters keeps every
                    // glyph's ink inside the band. Example: tops of 4, 2 and -1 give 2.
                    if ((ch.TopWhite < TopWhite) && (ch.TopWhite >= 0))
                        TopWhite = ch.TopWhite;
                    if ((ch.BottomWhite < BottomWhite) && (ch.BottomWhite >= 0))
                        BottomWhite = ch.BottomWhite;
                }
            }

            // Only the top edge is shifted. If no character supplied a non-negative top, TopWhite
            // is still int.MaxValue, and a positive vOffset wraps it to a negative number under
            // C#'s default unchecked arithmetic.
            TopWhite += vOffset;

            foreach (Character ch in Chars)
            {
                // Every character with a bitmap is cropped with the same two limits, so their
                // heights match.
                if (ch.bm != null)
                    ch.CropHeigth(TopWhite, BottomWhite);
            }
        }

        public int IndexOf(string ch)
        {
            // Linear scan that returns the first match, so later duplicates are never reported,
            // and -1 when nothing matches. Every entry visited must have a non-null Ch, or the
            // Equals call throws.
            for (int i = 0; i < Chars.Count; i++)
            {
                if (Chars[i].Ch.Equals(ch))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Löscht den Zeichensatz, fügt aber das '\0' Zeichen wieder hinzu
        /// </summary>
        public void Clear()
        {
            Chars.Clear();
            Chars.Add(new Character('\0'));
        }

        /// <summary>
        /// Schreibt einen Speicherort in eine Datei
        /// </summary>
        private void writePointer(StreamWriter file, Int32 pointer)
        {
            // Keeps only the low 24 bits and writes them least significant byte first. Example:
            // 1641 (0x000669) becomes "0x69, 0x06, 0x00,". A value of -1 becomes three 0xFF bytes,
            // and bits above 23 are dropped.
            byte byte3 = (byte)((pointer & 0x00FF0000) >> (2 * 8));
            byte byte2 = (byte)((pointer & 0x0000FF00) >> (1 * 8));
            byte byte1 = (byte)((pointer & 0x000000FF));
            file.Write("0x" + byte1.ToString("X2") +
                ", 0x" + byte2.ToString("X2") +
                ", 0x" + byte3.ToString("X2") + ",");
        }

        private Int32 writeImage(StreamWriter file, char zeichen)
        {
            // Renders a fresh Character rather than reusing one from Chars, and crops it with the
            // charset-wide limits. cropHeight must therefore have run first, or the limits are
            // still int.MaxValue.
            Character ch = new Character();
            ch.Ch = zeichen.ToString();
            ch.generateBitmap(aFont);
            ch.CropHeigth(TopWhite, BottomWhite);
            List<byte> data = ch.getQNBytes();
            // The entry opens with the bitmap's width and height in hex. X2 prints two digits only
            // while a value is below 256.
            file.Write("/* " + ch.Ch + " */ " +
                "0x" + ch.bm.Width.ToString("X2") + ", " +
                 "0x" + ch.bm.Height.ToString("X2") + ",   ");
            // Starts at 2 because the first two positions were already written as width and
            // height. The output thus holds exactly data.Count bytes, matching the return value.
            for (int i = 2; i < data.Count; i++)
            {
                file.Write("0x" + data[i].ToString("X2") + ", ");
            }
            file.WriteLine();
            // Size of the entry in bytes, which callers add to the running bitmap offset.
            return data.Count;
        }

        private Int32 writeSymbol(StreamWriter file, string description, int pad, params byte[] data)
        {
            StringBuilder cmt = new StringBuilder("/* " + description);
            while (cmt.Length < pad)
            {
                cmt.Append(" ");
            }
            cmt.Append("*/ ");
            file.Write(cmt.ToString());
            for (int i = 0; i < data.Length; i++)
            {
                file.Write("0x" + data[i].ToString("X2") + ", ");
            }
            file.WriteLine();
            // Callers advance the bitmap offset by this many bytes.
            return data.Length;
        }

        public void CreateCyrill(Font xFont)
        {
            // BitmapsLength starts at 0 and sums the size of every bitmap written in the first
            // pass.
            Int32 LookUpTablesOffset, BitmapsOffset, BitmapsLength = 0;
            // Assigned directly, so fontname and fontsize are not updated the way the AFont setter
            // would update them.
            aFont = xFont;

            // Code points 32 to 56, space through the digit 8, are rendered and added to Chars.
            for (int i = 32; i < 57; i++)
            {
                add((char)i);
            }
            // Accented Latin letters from pages 3 and 5 and four Cyrillic capitals from page 16.
            // The page a character falls in decides which lookup table lists it.
            add('Á');
            add('Ä');
            add('É');
            add('Í');
            add('Ó');
            add('Ö');
            add('Ú');
            add('Ü');
            add('ß');
            add('á');
            add('ä');
            add('é');
            add('í');
            add('ó');
            add('ö');
            add('ú');
            add('ü');
            add('Ő');
            add('ő');
            add('Ű');
            add('ű');
            add('Ё');
            add('Є');
            add('І');
            add('Ї');
            // U+0410 to U+043F, all on page 16, followed by U+0440 to U+0449 on page 17.
            for (int i = 0x410; i < 0x440; i++)
            {
                add((char)i);
            }
            for (int i = 0x440; i < 0x44A; i++)
            {
                add((char)i);
            }
            // More Cyrillic letters on page 17, then U+0490 and U+0491 on page 18.
            add('ь');
            add('ю');
            add('я');
            add('ё');
            add('є');
            add('і');
            add('ї');
            add('Ґ');
            add('ґ');

            // Must come before the export, because writeImage crops with the limits computed here.
            cropHeight();

            // -1 marks an empty slot. writePointer prints it as 0xFF, 0xFF, 0xFF, and
            // writePagetable treats any non-positive entry as empty.
            for (int i = 0; i < pagetable.Length; i++)
                pagetable[i] = -1;

            for (int i = 0; i < bpt0.Length; i++)
                bpt0[i] = -1;

            // One loop resets all six 64-slot tables, relying on bpt16 having the same length as
            // the others.
            for (int i = 0; i < bpt16.Length; i++)
            {
                bpt2[i] = -1;
                bpt3[i] = -1;
                bpt5[i] = -1;
                bpt16[i] = -1;
                bpt17[i] = -1;
                bpt18[i] = -1;
            }

            // The header is three 3-byte pointers (9 bytes) and the page table takes 32 * 3 = 96
            // bytes, so the lookup tables start at 105.
            LookUpTablesOffset = 9 + pagetable.Length * 3;

            // Each table starts where the previous one ends, three bytes per slot. That gives 105
            // for page 0, 105 + 128 * 3 = 489 for page 2, 681 for page 3, 873 for page 5, and
            // 1065, 1257 and 1449 for pages 16 to 18.
            pagetable[0] = LookUpTablesOffset;
            pagetable[2] = LookUpTablesOffset + bpt0.Length * 3;
            pagetable[3] = LookUpTablesOffset + (bpt0.Length + bpt2.Length) * 3;
            pagetable[5] = LookUpTablesOffset +
                (bpt0.Length + bpt2.Length + bpt3.Length) * 3;
            pagetable[16] = LookUpTablesOffset +
                (bpt0.Length + bpt2.Length + bpt3.Length + bpt5.Length) * 3;
            pagetable[17] = LookUpTablesOffset +
                (bpt0.Length + bpt2.Length + bpt3.Length + bpt5.Length + bpt16.Length) * 3;
            pagetable[18] = LookUpTablesOffset +
                (bpt0.Length + bpt2.Length + bpt3.Length + bpt5.Length + bpt16.Length + bpt17.Length) * 3;

            // The bitmaps follow all 512 lookup slots: 105 + 512 * 3 = 1641.
            BitmapsOffset = LookUpTablesOffset +
                (bpt0.Length + bpt2.Length + bpt3.Length + bpt5.Length +
                bpt16.Length + bpt17.Length + bpt18.Length) * 3;

            // If the dialog is cancelled nothing is written, though the characters have already
            // been added to Chars and cropped.
            SaveFileDialog save = new SaveFileDialog();
            if (save.ShowDialog() == DialogResult.OK)
            {
                StreamWriter file = new StreamWriter(save.FileName);
                // Scratch file next to the target that takes the first pass. Its text is
                // discarded; only the offsets and total length it yields are used.
                StreamWriter buffer = new StreamWriter(save.FileName + "_");
                file.WriteLine("// Font: " + aFont.Name + " " + aFont.Size);
                // Font smoothing is switched off for both passes, so that they render the same
                // glyphs; the saved setting is restored afterwards.
                Int32 fontSmoothing = Character.GetFontSmoothing();
                Character.SetFontSmoothing(0);
                // First pass: each call records bitmap offsets in its table and returns the
                // running length. This order fixes the bitmap order and has to match the second
                // pass.
                BitmapsLength = writeBPT0(BitmapsLength, buffer);
                BitmapsLength = writeBPT2(BitmapsLength, buffer);
                BitmapsLength = writeBPT3(BitmapsLength, buffer);
                BitmapsLength = writeBPT5(BitmapsLength, buffer);
                BitmapsLength = writeBPT16(BitmapsLength, buffer);
                BitmapsLength = writeBPT17(BitmapsLength, buffer);
                BitmapsLength = writeBPT18(BitmapsLength, buffer);
                
                // Header: offset of the lookup tables, offset of the bitmaps, and total size,
                // which is the bitmap start plus all bitmap bytes.
                writePointer(file, LookUpTablesOffset);
                file.WriteLine(" /* pBPT */");
                writePointer(file, BitmapsOffset);
                file.WriteLine(" /* pBitmaps */");
                writePointer(file, BitmapsOffset + BitmapsLength);
                file.WriteLine(" /* CharsetSize */");
                file.WriteLine();
                // Emits the page table and every lookup table with the offsets gathered in the
                // first pass.
                writePagetable(file);
                file.WriteLine();
                file.WriteLine();
                
                buffer.Close();
                // Second pass writes the bitmaps themselves in the same order. The tables were
                // already written above, so what this pass records in them does not reach the
                // file.
                BitmapsLength = writeBPT0(BitmapsLength, file);
                BitmapsLength = writeBPT2(BitmapsLength, file);
                BitmapsLength = writeBPT3(BitmapsLength, file);
                BitmapsLength = writeBPT5(BitmapsLength, file);
                BitmapsLength = writeBPT16(BitmapsLength, file);
                BitmapsLength = writeBPT17(BitmapsLength, file);
                BitmapsLength = writeBPT18(BitmapsLength, file);
                Character.SetFontSmoothing(fontSmoothing);
                
                file.Close();
                // The scratch file is deleted only after both writers are closed.
                File.Delete(save.FileName + "_");
            }
        }

        private void writePagetable(StreamWriter f)
        {
            int B;
            char C;

            //write pagetable
            for (int i = 0; i < pagetable.Length; i++)
            {
                // Page table entries come first, in page order; entries never assigned print as
                // -1.
                writePointer(f, pagetable[i]);
                f.WriteLine(" /* Pagetable " + i + " */");
            }

            //write pages
            for (int i = 0; i < bpt0.Length; i++)
            {
                // Each slot gets a trailing comment: the character when the slot holds a bitmap,
                // otherwise its table and index.
                writePointer(f, bpt0[i]);

                // Slots below 32 hold symbols, so they are labeled by table and index even when
                // filled.
                if (((bpt0[i] > 0)) && (i >= 32))
                {
                    B = 0x80 + i;
                    C = (char)i;
                    f.Write("/*      0x" + B.ToString("X2") + " */");
                    f.WriteLine("/* " + C + " */");
                }
                else
                {
                    f.Write("/*           */");
                    f.WriteLine("/* BPT  0, " + i + " */");
                }

            }

            for (int i = 0; i < bpt2.Length; i++)
            {
                writePointer(f, bpt2[i]);
                // Below 30 the slots are symbols. From 30 on, a filled slot is labeled with its
                // UTF-8 pair, 0xC2 followed by 0x80 + i; example: slot 53 is U+00B5, encoded 0xC2
                // 0xB5.
                if (((bpt2[i] > 0)) && (i >= 30))
                {
                    B = 0x80 + i;
                    C = (char)(i + 0x80);
                    if (i == 53) C = (char)0xb5;
                    if (i == 46) C = (char)0xae;
                    f.Write("/* 0x" + 0xC2.ToString("X2") + " " +
                        "0x" + B.ToString("X2") + " */");
                    f.WriteLine("/* " + C + " */");
                }
                else
                {
                    f.Write("/*           */");
                    f.WriteLine("/* BPT  2, " + i + " */");
                }

            }
            for (int i = 0; i < bpt3.Length; i++)
            {
                writePointer(f, bpt3[i]);
                // Slot i is U+00C0 + i, encoded as 0xC3 then 0x80 + i. Example: slot 31 is U+00DF,
                // encoded 0xC3 0x9F.
                if (((bpt3[i] > 0)))
                {
                    B = 0x80 + i;
                    C = (char)(i + 0xC0);
                    f.Write("/* 0x" + 0xC3.ToString("X2") + " " +
                        "0x" + B.ToString("X2") + " */");
                    f.WriteLine("/* " + C + " */");
                }
                else
                {
                    f.Write("/*           */");
                    f.WriteLine("/* BPT  3, " + i + " */");
                }

            }
            for (int i = 0; i < bpt5.Length; i++)
            {
                writePointer(f, bpt5[i]);
                // Slot i is U+0140 + i, encoded as 0xC5 then 0x80 + i. Example: slot 16 is U+0150,
                // encoded 0xC5 0x90.
                if (((bpt5[i] > 0)))
                {
                    B = 0x80 + i;
                    C = (char)(i + 0x140);
                    f.Write("/* 0x" + 0xC5.ToString("X2") + " " +
                        "0x" + B.ToString("X2") + " */");
                    f.WriteLine("/* " + C + " */");
                }
                else
                {
                    f.Write("/*           */");
                    f.WriteLine("/* BPT  5, " + i + " */");
                }

            }
            for (int i = 0; i < bpt16.Length; i++)
            {
                writePointer(f, bpt16[i]);
                // Slot i is U+0400 + i with lead byte 0xD0. Example: slot 16 is U+0410, encoded
                // 0xD0 0x90.
                if (((bpt16[i] > 0)))
                {
                    B = 0x80 + i;
                    C = (char)(i + 0x400);
                    f.Write("/* 0x" + 0xD0.ToString("X2") + " " +
                        "0x" + B.ToString("X2") + " */");
                    f.WriteLine("/* " + C + " */");
                }
                else
                {
                    f.Write("/*           */");
                    f.WriteLine("/* BPT 16, " + i + " */");
                }

            }
            for (int i = 0; i < bpt17.Length; i++)
            {
                writePointer(f, bpt17[i]);
                // Slot i is U+0440 + i with lead byte 0xD1.
                if (((bpt17[i] > 0)))
                {
                    B = 0x80 + i;
                    C = (char)(i + 0x440);
                    f.Write("/* 0x" + 0xD1.ToString("X2") + " " +
                        "0x" + B.ToString("X2") + " */");
                    f.WriteLine("/* " + C + " */");
                }
                else
                {
                    f.Write("/*           */");
                    f.WriteLine("/* BPT 17, " + i + " */");
                }

            }
            for (int i = 0; i < bpt18.Length; i++)
            {
                writePointer(f, bpt18[i]);
                // Slot i is U+0480 + i with lead byte 0xD2. Example: slot 16 is U+0490.
                if (((bpt18[i] > 0)))
                {
                    B = 0x80 + i;
                    C = (char)(i + 0x480);
                    f.Write("/* 0x" + 0xD2.ToString("X2") + " " +
                        "0x" + B.ToString("X2") + " */");
                    f.WriteLine("/* " + C + " */");
                }
                else
                {
                    f.Write("/*           */");
                    f.WriteLine("/* BPT 18, " + i + " */");
                }

            }
        }

        /// <summary>
        /// Scans the 64 code points of the page starting at page * 0x40; page 16 covers U+0400 to
        /// U+043F. Each code point that contains reports present gets the current offset in bpt[j],
        /// and its rendered bytes are appended. Absent ones keep -1. Returns the offset just past
        /// the last bitmap written.
        /// </summary>
        private int writeBPT(int[] bpt, int bitmapoffset, StreamWriter f, int page)
        {
            char i = (char)(page * 0x40);
            f.WriteLine();
            f.WriteLine("/* Bitmappage " + page + " */");
            for (int j = 0; j < 0x40; j++)
            {
                if (contains((char)(i + j) + ""))
                {
                    bpt[j] = bitmapoffset;
                    bitmapoffset += writeImage(f, (char)(i + j));
                }
            }
            return bitmapoffset;
        }

        /// <summary>
        /// Thin wrappers that bind each table to its page number. writeBPT0 and writeBPT2 build
        /// their pages by hand instead.
        /// </summary>
        private int writeBPT18(int bitmapoffset, StreamWriter f)
        {
            return writeBPT(bpt18, bitmapoffset, f, 18);
        }

        private int writeBPT17(int bitmapoffset, StreamWriter f)
        {
            return writeBPT(bpt17, bitmapoffset, f, 17);
        }

        private int writeBPT16(int bitmapoffset, StreamWriter f)
        {
            return writeBPT(bpt16, bitmapoffset, f, 16);
        }

        private int writeBPT5(int bitmapoffset, StreamWriter f)
        {
            return writeBPT(bpt5, bitmapoffset, f, 5);
        }

        private int writeBPT3(int bitmapoffset, StreamWriter f)
        {
            return writeBPT(bpt3, bitmapoffset, f, 3);
        }
        /// <summary>
        /// Fills slots 0 to 29 in order from fixed byte tables, then renders U+00AE and U+00B5 into
        /// slots 46 and 53. Those two are written whether or not Chars contains them, and all other
        /// slots stay -1.
        /// </summary>
        private int writeBPT2(int bitmapoffset, StreamWriter f)
        {
            f.WriteLine();
            f.WriteLine("/* Bitmappage 2 */");
            // Each slot is set before its bytes are written, so it holds the start offset of its
            // own entry.
            bpt2[0] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 0", 18, 0x00A, 0x014, 0x0F0, 0x0FF, 0x000, 0x0FC,
                0x0FF, 0x003, 0x00E, 0x0E0, 0x007, 0x003, 0x038, 0x00C, 0x003, 0x00E, 0x00C,
                0x083, 0x003, 0x00C, 0x0E3, 0x000, 0x00C, 0x03E, 0x000, 0x007, 0x0FC, 0x0FF,
                0x003, 0x0F0, 0x0FF, 0x000);
            bpt2[1] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 1", 18, 0x007, 0x014, 0x00C, 0x000, 0x000,
                0x00C, 0x000, 0x000, 0x006, 0x000, 0x000, 0x006, 0x000, 0x000, 0x003, 0x000,
                0x000, 0x0FF, 0x0FF, 0x00F, 0x0FF, 0x0FF, 0x0F9);
            bpt2[2] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 2", 18, 0x00A, 0x014, 0x010, 0x080, 0x00F,
                0x01C, 0x0C0, 0x00F, 0x00E, 0x060, 0x00C, 0x003, 0x030, 0x00C, 0x003, 0x018,
                0x00C, 0x003, 0x00C, 0x00C, 0x003, 0x006, 0x00C, 0x00E, 0x003, 0x00C, 0x0FC,
                0x001, 0x00C, 0x070, 0x000, 0x00C);
            bpt2[3] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 3", 18, 0x00A, 0x014, 0x010, 0x080, 0x000, 0x01C,
                0x080, 0x003, 0x00E, 0x000, 0x007, 0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C,
                0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C, 0x00E, 0x00F, 0x007, 0x0FC, 0x0F9,
                0x003, 0x0F0, 0x0F0, 0x000);
            bpt2[4] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 4", 18, 0x008, 0x014, 0x0C0, 0x01F, 0x000, 0x0FF,
                0x01F, 0x000, 0x03F, 0x018, 0x000, 0x000, 0x018, 0x000, 0x080, 0x0FF, 0x00F,
                0x080, 0x0FF, 0x00F, 0x000, 0x018, 0x000, 0x000, 0x018, 0x000);
            bpt2[5] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 5", 18, 0x00A, 0x014, 0x0E0, 0x087, 0x000, 0x0FF,
                0x087, 0x003, 0x01F, 0x006, 0x007, 0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C,
                0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C, 0x003, 0x01E,
                0x007, 0x003, 0x0FC, 0x003, 0x003, 0x0E0, 0x000);
            bpt2[6] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 6", 18, 0x00A, 0x014, 0x0F0, 0x0FF, 0x000, 0x0FC,
                0x0FF, 0x003, 0x00E, 0x01C, 0x007, 0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C,
                0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C, 0x00E, 0x01C, 0x007, 0x01C, 0x0F8,
                0x003, 0x010, 0x0E0, 0x000);
            bpt2[7] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 7", 18, 0x008, 0x014, 0x003, 0x000, 0x000, 0x003,
                0x000, 0x00E, 0x003, 0x0C0, 0x00F, 0x003, 0x0F8, 0x001, 0x003, 0x03F, 0x000,
                0x0E3, 0x007, 0x000, 0x0FF, 0x000, 0x000, 0x01F, 0x000, 0x000);
            bpt2[8] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 8", 18, 0x00A, 0x014, 0x070, 0x0F0, 0x000, 0x0FC,
                0x0FD, 0x003, 0x08E, 0x00F, 0x007, 0x003, 0x007, 0x00C, 0x003, 0x006, 0x00C,
                0x003, 0x006, 0x00C, 0x003, 0x007, 0x00C, 0x08E, 0x00F, 0x007, 0x0FC, 0x0FD,
                0x003, 0x070, 0x0F0, 0x000);
            bpt2[9] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium 9", 18, 0x00A, 0x014, 0x070, 0x080, 0x000, 0x0FC,
                0x081, 0x003, 0x08E, 0x003, 0x007, 0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C,
                0x003, 0x006, 0x00C, 0x003, 0x006, 0x00C, 0x08E, 0x003, 0x007, 0x0FC, 0x0FF,
                0x003, 0x0F0, 0x0FF, 0x000);
            bpt2[10] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium .", 18, 0x004, 0x014, 0x000, 0x000, 0x006,
                0x000, 0x000, 0x00F, 0x000, 0x000, 0x00F, 0x000, 0x000, 0x006);
            bpt2[11] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Medium -", 18, 0x005, 0x014, 0x000, 0x006, 0x000,
                0x000, 0x006, 0x000, 0x000, 0x006, 0x000, 0x000, 0x006, 0x000, 0x000, 0x006,
                0x000);
            bpt2[12] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sanduhr 1", 18, 0x00C,
                0x00C, 0x000, 0x000, 0x000, 0x000, 0x000, 0x000, 0x00E, 0x007, 0x09E, 0x004, 0x07E,
                0x004, 0x07E, 0x004, 0x09E, 0x004, 0x00E, 0x007, 0x000, 0x000, 0x000, 0x000, 0x000,
                0x000);
            bpt2[13] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sanduhr 2", 18, 0x00C,
                0x00C, 0x000, 0x000, 0x000, 0x000, 0x000, 0x000, 0x00E, 0x007, 0x09A, 0x006, 0x07A,
                0x006, 0x07A, 0x006, 0x09A, 0x006, 0x00E, 0x007, 0x000, 0x000, 0x000, 0x000, 0x000,
                0x000);
            bpt2[14] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sanduhr 3", 18, 0x00C,
                0x00C, 0x000, 0x000, 0x000, 0x000, 0x000, 0x000, 0x00E, 0x007, 0x092, 0x007, 0x072,
                0x007, 0x072, 0x007, 0x092, 0x007, 0x00E, 0x007, 0x000, 0x000, 0x000, 0x000, 0x000,
                0x000);
            bpt2[15] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sanduhr 4", 18, 0x00C,
                0x00C, 0x000, 0x000, 0x000, 0x000, 0x000, 0x000, 0x00E, 0x007, 0x092, 0x007, 0x0E2,
                0x007, 0x0E2, 0x007, 0x092, 0x007, 0x00E, 0x007, 0x000, 0x000, 0x000, 0x000, 0x000,
                0x000);

            bpt2[16] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sanduhr 5", 18, 0x00C,
                0x00C, 0x080, 0x000, 0x0C0, 0x001, 0x0C0, 0x003, 0x0C0, 0x007, 0x0C0, 0x00F, 0x0E0,
                0x007, 0x07E, 0x000, 0x021, 0x000, 0x022, 0x000, 0x024, 0x000, 0x028, 0x000, 0x010,
                0x000);
            bpt2[17] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sanduhr 6", 18, 0x00C,
                0x00C, 0x000, 0x000, 0x0F8, 0x001, 0x0F8, 0x001, 0x0F8, 0x001, 0x0F0, 0x000, 0x060,
                0x000, 0x060, 0x000, 0x090, 0x000, 0x008, 0x001, 0x008, 0x001, 0x0F8, 0x001, 0x000,
                0x000);
            bpt2[18] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sanduhr 7", 18, 0x00C,
                0x00C, 0x010, 0x000, 0x038, 0x000, 0x03C, 0x000, 0x03E, 0x000, 0x03F, 0x000,
                0x07E, 0x000, 0x0E0, 0x007, 0x040, 0x008, 0x040, 0x004, 0x040, 0x002, 0x040, 0x001,
                0x080, 0x000);
            bpt2[19] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Antenna probe", 18, 0x007, 0x008, 0x001, 0x002, 0x01F, 0x002,
                0x0F9, 0x028, 0x010);

            bpt2[20] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Average", 18, 0x006, 0x00C, 0x014, 0x002, 0x034, 0x003,
                0x0E4, 0x001, 0x0E4, 0x001, 0x034, 0x003, 0x014, 0x002);
            bpt2[21] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Triangle up", 18, 0x00A, 0x00C, 0x000, 0x002, 0x080, 0x003,
                0x0E0, 0x003, 0x0F0, 0x003, 0x0FC, 0x003, 0x0FC, 0x003, 0x0F0, 0x003, 0x0E0, 0x003,
                0x080, 0x003, 0x000, 0x002);
            bpt2[22] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Triangle left", 18, 0x008, 0x00C, 0x060, 0x000, 0x060, 0x000,
                0x0F0, 0x000, 0x0F8, 0x001, 0x0F8, 0x001, 0x0FC, 0x003, 0x0FC, 0x003, 0x0FE, 0x007);
            bpt2[23] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Triangle down", 18, 0x00A, 0x00C, 0x004, 0x000, 0x01C, 0x000,
                0x07C, 0x000, 0x0FC, 0x000, 0x0FC, 0x003, 0x0FC, 0x003, 0x0FC, 0x000, 0x07C, 0x000,
                0x01C, 0x000, 0x004, 0x000);
            bpt2[24] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Triangle right", 18, 0x008, 0x00C, 0x0FE, 0x007, 0x0FC, 0x003,
                0x0FC, 0x003, 0x0F8, 0x001, 0x0F8, 0x001, 0x0F0, 0x000, 0x060, 0x000, 0x060, 0x000);
            bpt2[25] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Sigma", 18, 0x007, 0x00C, 0x0E0, 0x001, 0x0F0, 0x003, 0x010, 0x002,
                0x010, 0x002, 0x0F0, 0x003, 0x0F0, 0x001, 0x010, 0x000);
            bpt2[26] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Arrow up", 18, 0x006, 0x00C, 0x0C0, 0x000, 0x060, 0x000, 0x030, 0x000,
                0x030, 0x000, 0x060, 0x000, 0x0C0, 0x000);
            bpt2[27] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Arrow down", 18, 0x006, 0x00C, 0x030, 0x000, 0x060, 0x000, 0x0C0, 0x000,
                0x0C0, 0x000, 0x060, 0x000, 0x030, 0x000);
            bpt2[28] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Bullet", 18, 0x005, 0x00C, 0x070, 0x000, 0x0D8, 0x000, 0x0E8, 0x000,
                 0x0F8, 0x000, 0x070, 0x000);
            bpt2[29] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Small infi", 18, 0x00A, 0x00C, 0x0F0, 0x000, 0x008, 0x001, 0x008, 0x001,
                0x008, 0x001, 0x0F0, 0x000, 0x0F0, 0x000, 0x008, 0x001, 0x008, 0x001, 0x008, 0x001, 0x0F0, 0x000);
            // These two come from the font rather than fixed bytes, so they follow the chosen
            // typeface and the shared crop.
            bpt2[46] = bitmapoffset;
            bitmapoffset += writeImage(f, (char)0xae);
            bpt2[53] = bitmapoffset;
            bitmapoffset += writeImage(f, (char)0xb5);
            return bitmapoffset;
        }

        /// <summary>
        /// Writes fixed symbol tables into hand-picked slots of bpt0, then renders every code point
        /// from 32 to 126 whether or not Chars contains it.
        /// </summary>
        private int writeBPT0(int bitmapoffset, StreamWriter f)
        {
            f.WriteLine("/* Bitmappage 1 */");
            // Slots 0, 9, 10, 12, 13 and 127 are never filled here and stay -1.
            bpt0[1] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Auto-FeNFe", 18, 0x08, 0x08, 0x0e4, 0x062, 0x0a2, 0x082,
                0x082, 0x08A, 0x08C, 0x04e);
            bpt0[2] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Battery empty", 18, 0x08, 0x0c, 0x0FC, 0x00F, 0x004, 0x008,
                0x027, 0x009, 0x0C5, 0x008, 0x0C5, 0x008, 0x027, 0x009, 0x004, 0x008, 0x0FC, 0x00F);
            bpt0[3] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Attention", 18, 0x010, 0x010, 0x000, 0x070, 0x000, 0x0FC,
                 0x000, 0x0CF, 0x0C0, 0x0C3, 0x0F0, 0x0C0, 0x03C, 0x0C0, 0x00E, 0x0C0, 0x0E3, 0x0DB,
                 0x0E3, 0x0DB, 0x00E, 0x0C0, 0x03C, 0x0C0, 0x0F0, 0x0C0, 0x0C0, 0x0C3, 0x000, 0x0CF,
                 0x000, 0x0FC, 0x000, 0x070);
            bpt0[4] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Lift off probe", 18, 0x00B, 0x00D, 0x03F, 0x010, 0x045, 0x010,
                0x09D, 0x013, 0x09D, 0x013, 0x045, 0x010, 0x03F, 0x010, 0x080, 0x000, 0x040, 0x000,
                0x0E0, 0x007, 0x040, 0x000, 0x080, 0x000);
            bpt0[5] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Place probe", 18, 0x00B, 0x00B, 0x03F, 0x004, 0x045, 0x004,
                0x09D, 0x007, 0x09D, 0x007, 0x045, 0x004, 0x03F, 0x004, 0x080, 0x000, 0x000, 0x001,
                0x0F0, 0x003, 0x000, 0x001, 0x080, 0x000);
            bpt0[6] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Battery half", 18, 0x005, 0x009, 0x0FC, 0x001, 0x0E7, 0x001,
                0x0E5, 0x001, 0x0E7, 0x001, 0x0FC, 0x001);
            bpt0[7] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Battery low", 18, 0x007, 0x009, 0x082, 0x000, 0x0FC, 0x001,
                0x02F, 0x001, 0x015, 0x001, 0x02F, 0x001, 0x0FC, 0x001, 0x082, 0x000);
            bpt0[8] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Buzzer off", 18, 0x008, 0x008, 0x038, 0x0BA, 0x07c, 0x06C,
                0x0BA, 0x0FE, 0x044, 0x082);
            bpt0[11] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Continous", 18, 0x008, 0x008, 0x03A, 0x046, 0x08E, 0x080, 0x081,
                0x081, 0x042, 0x03C);
            bpt0[14] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Antenna", 18, 0x007, 0x008, 0x001, 0x002, 0x004, 0x0FF, 0x004,
                  0x002, 0x001);
            bpt0[15] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big Infi", 18, 0x014, 0x014, 0x000, 0x00E, 0x000, 0x080, 0x03F,
                 0x000, 0x0C0, 0x071, 0x000, 0x0C0, 0x060, 0x000, 0x060, 0x0C0, 0x000, 0x060, 0x0C0,
                 0x000, 0x060, 0x0C0, 0x000, 0x0C0, 0x060, 0x000, 0x0C0, 0x071, 0x000, 0x080, 0x03F,
                 0x000, 0x080, 0x03F, 0x000, 0x0C0, 0x071, 0x000, 0x0C0, 0x060, 0x000, 0x060, 0x0C0,
                 0x000, 0x060, 0x0C0, 0x000, 0x060, 0x0C0, 0x000, 0x0C0, 0x060, 0x000, 0x0C0, 0x071,
                 0x000, 0x080, 0x03F, 0x000, 0x000, 0x00E, 0x000);
            bpt0[16] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 0", 18, 0x00F, 0x01E, 0x0E0, 0x0FF, 0x0FF, 0x001, 0x0F8,
                 0x0FF, 0x0FF, 0x007, 0x0FC, 0x0FF, 0x0FF, 0x00F, 0x01E, 0x000, 0x0C0, 0x01F, 0x00F,
                 0x000, 0x0F0, 0x03F, 0x007, 0x000, 0x0FE, 0x038, 0x007, 0x0C0, 0x01F, 0x038, 0x007,
                 0x0F8, 0x003, 0x038, 0x007, 0x07F, 0x000, 0x038, 0x0E7, 0x00F, 0x000, 0x038, 0x0FF,
                 0x001, 0x000, 0x03C, 0x07E, 0x000, 0x000, 0x01E, 0x0FC, 0x0FF, 0x0FF, 0x00F, 0x0F8,
                 0x0FF, 0x0FF, 0x007, 0x0E0, 0x0FF, 0x0FF, 0x001);
            bpt0[17] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 1", 18, 0x00A, 0x01E, 0x038, 0x000, 0x000, 0x000, 0x038,
                0x000, 0x000, 0x000, 0x01C, 0x000, 0x000, 0x000, 0x01C, 0x000, 0x000, 0x000, 0x01C,
                0x000, 0x000, 0x000, 0x00E, 0x000, 0x000, 0x000, 0x00E, 0x000, 0x000, 0x000, 0x0FF,
                0x0FF, 0x0FF, 0x03F, 0x0FF, 0x0FF, 0x0FF, 0x03F, 0x0FF, 0x0FF, 0x0FF, 0x03F);
            bpt0[18] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 2", 18, 0x00F, 0x01E, 0x060, 0x000, 0x080, 0x03F, 0x078,
                0x000, 0x0C0, 0x03F, 0x07C, 0x000, 0x0E0, 0x03F, 0x01E, 0x000, 0x0F0, 0x038, 0x00F,
                0x000, 0x078, 0x038, 0x007, 0x000, 0x03C, 0x038, 0x007, 0x000, 0x01E, 0x038, 0x007,
                0x000, 0x00F, 0x038, 0x007, 0x080, 0x007, 0x038, 0x007, 0x0C0, 0x003, 0x038, 0x00F,
                0x0E0, 0x001, 0x038, 0x01E, 0x0F0, 0x000, 0x038, 0x0FC, 0x07F, 0x000, 0x038, 0x0F8,
                0x03F, 0x000, 0x038, 0x0E0, 0x01F, 0x000, 0x038);
            bpt0[19] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 3", 18, 0x00F, 0x01E, 0x060, 0x000, 0x080, 0x001, 0x078,
                0x000, 0x080, 0x007, 0x07C, 0x000, 0x080, 0x00F, 0x01E, 0x000, 0x000, 0x01E, 0x00F,
                0x000, 0x000, 0x03C, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007,
                0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x00F,
                0x0F0, 0x001, 0x03C, 0x01E, 0x0F8, 0x003, 0x01E, 0x0FC, 0x03F, 0x0FF, 0x00F, 0x0F8,
                0x01F, 0x0FF, 0x007, 0x0E0, 0x007, 0x0FC, 0x001);
            bpt0[20] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 4", 18, 0x00F, 0x01E, 0x000, 0x0FE, 0x000, 0x000, 0x0C0,
                0x0FF, 0x000, 0x000, 0x0F8, 0x0FF, 0x000, 0x000, 0x0FF, 0x0E1, 0x000, 0x000, 0x03F,
                0x0E0, 0x000, 0x000, 0x007, 0x0E0, 0x000, 0x000, 0x000, 0x0E0, 0x000, 0x000, 0x000,
                0x0FE, 0x0FF, 0x03F, 0x000, 0x0FE, 0x0FF, 0x03F, 0x000, 0x0FE, 0x0FF, 0x03F, 0x000,
                0x0E0, 0x000, 0x000, 0x000, 0x0E0, 0x000, 0x000, 0x000, 0x0E0, 0x000, 0x000, 0x000,
                0x0E0, 0x000, 0x000, 0x000, 0x000, 0x000, 0x000);
            bpt0[21] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 5", 18, 0x00F, 0x01E, 0x000, 0x0FF, 0x080, 0x001, 0x0FF,
                0x0FF, 0x080, 0x007, 0x0FF, 0x0FF, 0x080, 0x00F, 0x0FF, 0x0E0, 0x000, 0x01E, 0x007,
                0x0E0, 0x000, 0x03C, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007,
                0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007,
                0x0E0, 0x001, 0x03C, 0x007, 0x0C0, 0x003, 0x01E, 0x007, 0x080, 0x0FF, 0x00F, 0x007,
                0x000, 0x0FF, 0x007, 0x007, 0x000, 0x0FC, 0x001);
            bpt0[22] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 6", 18, 0x00F, 0x01E, 0x0E0, 0x0FF, 0x0FF, 0x001, 0x0F8,
                0x0FF, 0x0FF, 0x007, 0x0FC, 0x0FF, 0x0FF, 0x00F, 0x01E, 0x080, 0x003, 0x01E, 0x00F,
                0x0C0, 0x001, 0x03C, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007,
                0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x00F,
                0x0E0, 0x001, 0x03C, 0x01E, 0x0C0, 0x003, 0x01E, 0x07C, 0x080, 0x0FF, 0x00F, 0x078,
                0x000, 0x0FF, 0x007, 0x060, 0x000, 0x0FC, 0x001);
            bpt0[23] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 7", 18, 0x00B, 0x01E, 0x007, 0x000, 0x000, 0x000, 0x007,
                0x000, 0x000, 0x000, 0x007, 0x000, 0x000, 0x03C, 0x007, 0x000, 0x0C0, 0x03F, 0x007,
                0x000, 0x0FC, 0x03F, 0x007, 0x0C0, 0x0FF, 0x003, 0x007, 0x0FC, 0x03F, 0x000, 0x087,
                0x0FF, 0x003, 0x000, 0x0FF, 0x03F, 0x000, 0x000, 0x0FF, 0x003, 0x000, 0x000, 0x07F,
                0x000, 0x000, 0x000);
            bpt0[24] = bitmapoffset;

            bitmapoffset += writeSymbol(f, "Big 8", 18, 0x00F, 0x01E, 0x0E0, 0x007, 0x0FC, 0x001, 0x0F8, 0x01F,
                0x0FF, 0x007, 0x0FC, 0x0BF, 0x0FF, 0x00F, 0x01E, 0x0F8, 0x003, 0x01E, 0x00F, 0x0F0, 0x001,
                0x03C, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038,
                0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x00F, 0x0F0, 0x001, 0x03C, 0x01E,
                0x0F8, 0x003, 0x01E, 0x0FC, 0x0BF, 0x0FF, 0x00F, 0x0F8, 0x01F, 0x0FF, 0x007, 0x0E0, 0x007,
                0x0FC, 0x001);
            bpt0[25] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Big 9", 18, 0x00F, 0x01E, 0x0E0, 0x007, 0x080, 0x001, 0x0F8, 0x01F,
                0x080, 0x007, 0x0FC, 0x03F, 0x080, 0x00F, 0x01E, 0x078, 0x000, 0x01E, 0x00F, 0x0F0, 0x000,
                0x03C, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038,
                0x007, 0x0E0, 0x000, 0x038, 0x007, 0x0E0, 0x000, 0x038, 0x00F, 0x0F0, 0x000, 0x03C, 0x01E,
                0x078, 0x000, 0x01E, 0x0FC, 0x0FF, 0x0FF, 0x00F, 0x0F8, 0x0FF, 0x0FF, 0x007, 0x0E0, 0x0FF,
                0x0FF, 0x001);
            bpt0[26] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Big .", 18, 0x004, 0x01E, 0x000, 0x000, 0x000, 0x018, 0x000,
                0x000, 0x000, 0x03C, 0x000, 0x000, 0x000, 0x03C, 0x000, 0x000, 0x000, 0x018);
            bpt0[27] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Big -", 18, 0x005, 0x01E, 0x000, 0x0E0, 0x000, 0x000, 0x000,
                0x0E0, 0x000, 0x000, 0x000, 0x0E0, 0x000, 0x000, 0x000, 0x0E0, 0x000, 0x000, 0x000,
                0x0E0, 0x000, 0x000);
            bpt0[28] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Big l", 18, 0x003, 0x014, 0x080, 0x0FF, 0x007, 0x080, 0x0FF,
                 0x00F, 0x000, 0x000, 0x00C);
            bpt0[29] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Big i", 18, 0x003, 0x014, 0x000, 0x0FB, 0x007, 0x000, 0x0FB,
                 0x00F, 0x000, 0x000, 0x00C);
            bpt0[30] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Big µ", 18, 0x009, 0x015, 0x000, 0x0F8, 0x01F, 0x000, 0x0F8,
                0x01F, 0x000, 0x000, 0x006, 0x000, 0x000, 0x00C, 0x000, 0x000, 0x00C, 0x000, 0x000,
                0x00C, 0x000, 0x000, 0x00C, 0x000, 0x0F8, 0x007, 0x000, 0x0F8, 0x003);
            bpt0[31] = bitmapoffset;
            bitmapoffset += writeSymbol(f, "Big m", 18, 0x00B, 0x014, 0x000, 0x008, 0x000, 0x000, 0x0F0,
                0x00F, 0x000, 0x0F8, 0x00F, 0x000, 0x008, 0x000, 0x000, 0x008, 0x000, 0x000, 0x0F8,
                0x00F, 0x000, 0x0F8, 0x00F, 0x000, 0x008, 0x000, 0x000, 0x008, 0x000, 0x000, 0x0F8,
                0x00F, 0x000, 0x0F0, 0x00F);
            // ASCII glyphs come last on this page, so their offsets follow all the symbol bytes.
            f.WriteLine("/* ASCII-Chars */");
            // Every code point from 32 to 126 is written, including those CreateCyrill never added
            // to Chars.
            for (int i = 32; i < 127; i++)
            {
                bpt0[i] = bitmapoffset;
                bitmapoffset += writeImage(f, (char)i);
            }
            return bitmapoffset;
        }

        internal void DrawRectangles()
        {
            foreach (Character ch in Chars)
            {
                // Chars[0] ('\0') has no bitmap.
                if (ch.bm != null)
                    ch.DrawRectangle();
            }
        }

        /// <summary>
        /// Rebuilds aFont from the serialized name and size as a regular face, reading the size in
        /// points, the unit AFont stores.
        /// </summary>
        internal void InitializeFont()
        {
            aFont = new Font(fontname, fontsize, FontStyle.Regular, GraphicsUnit.Point);
        }

    }
}
