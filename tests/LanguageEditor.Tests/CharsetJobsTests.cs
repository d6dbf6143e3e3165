/*
 * Checks charset building in two ways: jobs L7 and L8 click MainForm's menu items inside Ui.Run,
 * while the other facts call Language and Character directly. In the GUI facts each assertion
 * reads state left by the clicks before it, so their order matters.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using LanguageEditor;
using Xunit;

namespace LanguageEditor.Tests
{
    /// <summary>
    /// Jobs L7 and L8 through MainForm, and the charset rules they rest on.
    /// </summary>
    public class CharsetJobsTests
    {
        [Fact]
        public void L7_GenerateShowsGlyphsFramesAndFontChangesThem()
        {
            Ui.Run(new[] { Ui.ExampleFolder() }, form =>
            {
                form.languageMenu.DropDownItems[1].PerformClick();
                Charset charset = Globals.LangList[1].charset;
                form.generateMenuItem.PerformClick();
                Assert.True(charset.valid);
                // The cell's image model is the Character itself, so Assert.Same compares
                // references.
                SymbolGridCellView cell = (SymbolGridCellView)form.charsetGrid[0, 1];
                Assert.Same(charset.Chars[1], cell.Image);
                using (Bitmap shown = new Bitmap(form.charsetGrid.Width, form.charsetGrid.Height))
                {
                    form.charsetGrid.DrawToBitmap(shown, new Rectangle(0, 0, shown.Width, shown.Height));
                    // Cell.OnDraw draws the image 2 pixels in from the cell's top left, so the
                    // first opaque pixel found by Ink, shifted by those offsets and 48 on x, must
                    // come out black.
                    Assert.Equal(Color.Black.ToArgb(), shown.GetPixel(48 + 2 + Ink(charset.Chars[1].bm).X, 2 + Ink(charset.Chars[1].bm).Y).ToArgb());
                }
                int height = charset.Chars[1].bm.Height;

                form.glyphFramesMenuItem.PerformClick();
                // The frames are painted into the stored bitmap itself, so its top left pixel
                // turns red.
                Assert.Equal(Color.Red.ToArgb(), charset.Chars[1].bm.GetPixel(0, 0).ToArgb());

                // fontsize follows the font menu at once, but AFont and the bitmaps change only on
                // the next generate.
                form.fontDialog.Font = new Font(FontFamily.GenericSerif, 24);
                form.fontMenuItem.PerformClick();
                Assert.Equal(24, charset.fontsize);
                form.generateMenuItem.PerformClick();
                Assert.Equal(24, charset.AFont.SizeInPoints);
                Assert.True(charset.Chars[1].bm.Height > height);
            });
        }

        /// <summary>
        /// Scans column by column, top to bottom, and returns the first fully opaque pixel; a
        /// bitmap without one gives (0, 0).
        /// </summary>
        private static Point Ink(Bitmap bm)
        {
            for (int x = 0; x < bm.Width; x++)
                for (int y = 0; y < bm.Height; y++)
                    if (bm.GetPixel(x, y).A == 255)
                        return new Point(x, y);
            return Point.Empty;
        }

        [Fact]
        public void L8_ExportWritesTheCTablesAndNoScratchFile()
        {
            string file = Path.Combine(Ui.ExampleFolder(), "font.c");
            Ui.Run(new string[0], form =>
            {
                form.fontDialog.Font = new Font(FontFamily.GenericSansSerif, 12);
                form.exportFontMenuItem.PerformClick();
            }, file);
            string[] lines = File.ReadAllLines(file);
            Assert.StartsWith("0x69, 0x00, 0x00, /* pBPT */", lines[1]);
            Assert.StartsWith("0x69, 0x06, 0x00, /* pBitmaps */", lines[2]);
            // Glyph rows end with the UTF-8 bytes and the character, e.g. п is 0xD0 0xBF. The п
            // row must not start with three 0xFF bytes.
            Assert.Contains(lines, l => l.EndsWith("/* 0xD0 0xBF *//* п */") && !l.StartsWith("0xFF, 0xFF, 0xFF"));
            Assert.Contains(lines, l => l.StartsWith("/* п */"));
            Assert.Contains(lines, l => l.EndsWith("/* 0xC3 0x9C *//* Ü */"));
            Assert.Contains(lines, l => l.EndsWith("/* 0xC3 0x8D *//* Í */"));
            Assert.False(File.Exists(file + "_"));
        }

        [Fact]
        public void GenerateCharsetSharesIndicesJoinsMarksAndReversesArabicRuns()
        {
            Language lang = new Language("Test", "Test");
            lang.AddStatement(new Statement("A", "aba"));
            lang.AddStatement(new Statement("B", "e\u0301b"));
            lang.AddStatement(new Statement("C", "a\u0627\u0628b"));
            lang.generateCharset();
            Charset cs = lang.charset;
            // In "aba" the first new character gets 1, b gets 2, and the repeated a reuses 1.
            Assert.Equal(new List<byte> { 1, 2, 1 }, lang.StatementList[0].Indices);
            // e with a combining acute becomes one glyph, and b keeps index 2 across statements.
            Assert.Equal(new List<byte> { (byte)cs.IndexOf("e\u0301"), 2 }, lang.StatementList[1].Indices);
            // The result is 255, then the characters in reverse order: b, the Arabic pair as one
            // glyph, then a.
            Assert.Equal(new List<byte> { 255, 2, (byte)cs.IndexOf("\u0627\u0628"), 1 }, lang.StatementList[2].Indices);
            Assert.Equal(5, cs.Chars.Count);
        }

        [Fact]
        public void QNBytesHoldWidthHeightAndColumnBitsOfOpaquePixels()
        {
            Character ch = new Character('x');
            ch.bm = new Bitmap(2, 10);
            ch.bm.SetPixel(0, 0, Color.Black);
            ch.bm.SetPixel(0, 9, Color.Black);
            ch.bm.SetPixel(1, 3, Color.Black);
            ch.bm.SetPixel(1, 4, Color.FromArgb(128, 0, 0, 0));
            // Output is width, height, then each column's bytes from the top, with bit n of byte k
            // being row 8k+n. Column 0 gives 0x01 (row 0) and 0x02 (row 9). Column 1 gives 0x08
            // (row 3), because the half-transparent row 4 does not count.
            Assert.Equal(new List<byte> { 2, 10, 0x01, 0x02, 0x08, 0x00 }, ch.getQNBytes());

            // Every byte but the last uses all 8 rows; a height of 8 fills one byte.
            ch.bm = new Bitmap(1, 20);
            ch.bm.SetPixel(0, 14, Color.Black);
            // Row 14 falls in the second byte (rows 8 to 15) at bit 6, giving 0x40.
            Assert.Equal(new List<byte> { 1, 20, 0x00, 0x40, 0x00 }, ch.getQNBytes());
            ch.bm = new Bitmap(1, 8);
            ch.bm.SetPixel(0, 7, Color.Black);
            Assert.Equal(new List<byte> { 1, 8, 0x80 }, ch.getQNBytes());
        }

        [Fact]
        public void StoredGlyphIsTheCroppedOne()
        {
            Character ch = new Character('i');
            ch.generateBitmap(new Font(FontFamily.GenericSansSerif, 12));
            Size cropped = ch.bm.Size;
            // GetImageFromString must keep the cropped size that generateBitmap produced.
            ch.GetImageFromString();
            Assert.Equal(cropped, ch.bm.Size);
        }
    }
}
