/*
 * Wraps one text string (usually a single character) together with a rendering of it in a given
 * font, for display in a SourceGrid cell and for export as a packed pixel format. generateBitmap
 * draws the text, trims its blank columns with CropWidth and stores the result both as the live
 * bitmap and as a base64 string, and CropHeigth can then trim rows. Only the string and the base64
 * text go into XML; after loading, GetImageFromString must run to rebuild the bitmap. getQNBytes
 * and bitmapToString turn the bitmap into column-wise bit bytes. Static helpers read and set the
 * Windows font-smoothing setting through SystemParametersInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using SourceGrid.Cells.Models;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace LanguageEditor
{
    public class Character : IImage
    {

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, ref int pvParam, uint fWinIni);
        
        const UInt32 SPI_GETFONTSMOOTHING = 0x004A;
        const UInt32 SPI_SETFONTSMOOTHING = 0x004B;
        const UInt32 SPIF_UPDATEINIFILE = 0x0001;    

        private string ch = null;
        private bool isSymbol = false;
        /// <summary>
        /// Both stay -1 until CropWidth finds at least one visible pixel; they are excluded from
        /// XML, so they are lost on reload.
        /// </summary>
        private int topWhite = -1;
        private int bottomWhite = -1;

        public string Ch
        {
            get { return ch; }
            set { ch = value; }
        }

        public bool IsSymbol
        {
            get { return isSymbol; }
            set { isSymbol = value; }
        }

        #region cropping

        [XmlIgnore]
        public int TopWhite
        {
            get { return topWhite; }
            set { topWhite = value; }
        }
        

        [XmlIgnore]
        public int BottomWhite
        {
            get { return bottomWhite; }
            set { bottomWhite = value; }
        }
        #endregion


        /// <summary>
        /// The live image is excluded from XML; bmString carries it instead and GetImageFromString
        /// rebuilds this field from it.
        /// </summary>
        [XmlIgnore]
        public Bitmap bm = null;
        public string bmString = null;

        public Character()
        {
        }

        public Character(char newch)
        {
            this.ch = newch.ToString();
            this.isSymbol = false;
        }

        public Character(string newch)
        {
            this.ch = newch;
            this.isSymbol = false;
        }

        public static int GetFontSmoothing()
        {
            int pvParam = 0;
            SystemParametersInfo(SPI_GETFONTSMOOTHING, 0, ref pvParam, 0);
            return pvParam;
        }

        public static void SetFontSmoothing(int newstate)
        {
            int pvParam = 0;
            // The new state goes in uiParam, and SPIF_UPDATEINIFILE asks Windows to keep the
            // change in the user profile rather than only for this session.
            SystemParametersInfo(SPI_SETFONTSMOOTHING, (uint)newstate, ref pvParam, SPIF_UPDATEINIFILE);
        }

        /// <summary>
        /// adds a character to the string in the character
        /// </summary>
        /// <param name="newch"></param>
        public void addChar(char newch)
        {
            // A null ch is treated as empty by string concatenation, so the first call on an empty
            // Character yields just the new character.
            this.ch = this.ch + newch.ToString();
        }

        /// <summary>
        /// generates a bitmap from the string
        /// </summary>
        /// <param name="aFont"></param>
        public void generateBitmap(Font aFont)
        {
            Size req_size;
            // The height is limited to one font line and the width is unlimited, so the text is
            // measured on a single line.
            Size max_size = new Size(int.MaxValue, aFont.Height);
            
            // A throwaway 64x64 bitmap only supplies a 72 dpi Graphics for measuring; the real
            // bitmap is created at the measured size afterwards.
            Bitmap b1 = new Bitmap(64,64);
            b1.SetResolution(72, 72);
            Graphics g1 = Graphics.FromImage(b1);
            g1.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
            req_size = TextRenderer.MeasureText(g1, this.Ch, aFont, max_size, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);

            // A measured width of 0 would make the Bitmap constructor throw, so a square of the
            // font height is used instead.
            if (req_size.Width == 0)
                req_size.Width = req_size.Height;

            g1.Dispose();
            b1.Dispose();
            b1 = new Bitmap(req_size.Width, req_size.Height );
            b1.SetResolution(72, 72);
            g1 = Graphics.FromImage(b1);
            TextRenderer.DrawText(g1, ch, aFont, new Point(0,0), Color.Black, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);

            #region cropping
            // CropWidth also sets TopWhite and BottomWhite, which CropHeigth can use later to trim
            // rows.
            bm = CropWidth(b1);
            #endregion
            g1.Dispose();
            bmString = GetStringFromImage(bm);
            b1.Dispose();
        }

        public string GetStringFromImage( Bitmap image)
        {
            if (image != null)
            {
                // The Bitmap type converter gives the encoded image bytes, which are then base64
                // encoded with a line break every 76 characters.
                System.ComponentModel.TypeConverter tc =
                System.ComponentModel.TypeDescriptor.GetConverter(image.GetType());

                // Get the byte representation.
                byte[] imageBytes = (byte[])tc.ConvertTo(image, typeof(byte[]));

                // Base 64 encode it and add carriage returns to 
                // stay close to headers and footers.
                return Convert.ToBase64String(imageBytes, Base64FormattingOptions.InsertLineBreaks);
            }
            else
                // Return null if there's no image.
                return null;
        }

        public void GetImageFromString()
        {
            if (bmString != null)
            {
                bm = GetBitmapFromString(bmString);
            }
            else
            {
                // Without stored data a 1x1 placeholder is used, so code that reads bm never sees
                // null.
                bm = new Bitmap(1, 1);
            }
        }

        public Bitmap GetBitmapFromString(string base64)
        {
            MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64));
            Bitmap loaded = new Bitmap(ms);
            // A bitmap needs its stream as long as it lives, so a copy outlives the stream.
            Bitmap tmp = new Bitmap(loaded);
            // The resolution is copied from the loaded bitmap so the copy keeps the stored dpi.
            tmp.SetResolution(loaded.HorizontalResolution, loaded.VerticalResolution);
            loaded.Dispose();
            ms.Close();
            ms.Dispose();
            return tmp;
        }




        public override bool Equals(object obj)
        {
            Character c = obj as Character;
            return Equals(c);
        }

        public bool Equals(Character c)
        {
            if (c == null)
                return false;
            // Two Characters are equal when their text is equal; the bitmap and IsSymbol play no
            // part.
            return (c.ch == this.ch);
        }

        public override int GetHashCode()
        {
            return ch.GetHashCode();
        }


        /// <summary>
        /// Converts the Bitmap into a byte array. First byte is the width, second is the height
        /// </summary>
        /// <returns>returns a List<byte> an image</returns>
        public List<byte> getQNBytes()
        {
            List<byte> retlist = new List<byte>();
            // Casting to byte keeps only the low 8 bits, so a width or height above 255 is
            // wrapped.
            retlist.Add((byte)bm.Width);
            retlist.Add((byte)bm.Height);
            byte content;
            Color pix;
            for (int column = 0; column < bm.Width; column++)
            {
                // Each column is split into bytes of 8 rows from the top; a height of 12 gives
                // (12+7)/8 = 2 bytes per column, so a 5-wide image yields 2 + 5*2 = 12 bytes.
                for (int byteRow = 0; byteRow < (bm.Height + 7) / 8; byteRow++)
                {
                    content = 0;
                    // Bits used in the last byte; the bytes before it use all 8 rows.
                    int anz = bm.Height % 8 != 0 ? bm.Height % 8 : 8; //anzahl der bits, die genutzt werden
                    for (int bit = 0; bit < 8; bit++)
                    {
                        try
                        {
                            // Full bytes read all 8 rows; the last byte of a column reads only anz
                            // rows, e.g. 4 when the height is 12, and stops there, leaving the
                            // upper bits zero.
                            if (bit < anz || byteRow < bm.Height / 8)
                                pix = bm.GetPixel(column, byteRow * 8 + bit);
                            else
                            {
                                pix = Color.White;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            pix = Color.White;
                            break;
                        }
                        // Only fully opaque pixels set a bit, with bit 0 for the topmost row of
                        // the byte.
                        if (pix.A == 255)
                        {
                            content += (byte)((1 << bit));
                        }
                    }
                    retlist.Add(content);
                }
            }
            return retlist;
        }


        /// <summary>
        /// Converts the Bitmap into a string. First byte is the width, second is the height
        /// </summary>
        /// <returns>returns a string an image</returns>
        public string bitmapToString()
        {
            StringBuilder retstr = new StringBuilder();
            List<byte> bytes = this.getQNBytes();
            foreach (byte x in bytes)
            {
                // Each byte becomes two uppercase hex digits and a semicolon, e.g. width 12 gives
                // "0C;".
                retstr.Append(x.ToString("X2")).Append(";");
            }
            return retstr.ToString();
        }

        #region cropping


        /// <summary>
        /// crops the bitmap to a minimum width
        /// </summary>
        /// <param name="b">bitmap to crop</param>
        private Bitmap CropWidth(Bitmap b)
        {
            int x, y;
            Color pixel = new Color();
            int xmin = b.Width;
            int xmax = 0;
            int ymax = 0;
            int ymin = b.Height;
            // Any pixel with non-zero alpha counts as ink, so the loops find the bounding box of
            // everything that was drawn.
            for (y = 0; y < b.Height; y++)
            {
                for (x = 0; x < b.Width; x++)
                {
                    pixel = b.GetPixel(x, y);
                    if (pixel.A != 0)
                    {
                        if (xmin > x)
                            xmin = x; //wenns ein pixel ist => ist wsl schon die erste Reihe dabei
                        if (ymin > y)
                            ymin = y;
                        if (xmax < x)
                            xmax = x;
                        if (ymax < y)
                            ymax = y;
                    }
                }

            }
            // No ink leaves xmin above xmax, and a copy is returned so the caller can dispose the
            // original.
            if (xmax < xmin || ymax < ymin) //It's an empty Image => don't cut anything
                return (Bitmap)b.Clone();

            // Only the width is trimmed; e.g. ink in columns 2 to 6 of a 10-wide image gives a
            // 5-wide result of the same height, drawn shifted left by xmin.
            Bitmap retval = new Bitmap(xmax - xmin + 1, b.Height);
            retval.SetResolution(72, 72);
            Graphics g = Graphics.FromImage(retval);

            topWhite = ymin;
            bottomWhite = b.Height - ymax;
            g.DrawImage(b, -xmin, 0);
            g.Dispose();

            return retval;
        }

        /// <summary>
        /// crops the Height of the character
        /// </summary>
        internal void CropHeigth(int TopW, int BottomW)
        {
            // For a 20-high bitmap with TopW 3 and BottomW 4 the new height is 14; drawing at
            // -TopW moves the first kept row to the top.
            Bitmap p = new Bitmap(bm.Width, bm.Height - TopW - BottomW + 1);
            p.SetResolution(72, 72);
            Graphics g = Graphics.FromImage(p);
            g.DrawImage(bm, 0, -TopW);
            bm.Dispose();
            bm = p;
            // The stored string is refreshed so the trimmed image is what goes into XML.
            bmString = GetStringFromImage(bm);
            g.Dispose();
        }

        #endregion
        internal void DrawRectangle()
        {
            Graphics g = Graphics.FromImage(bm);
            // Width and height minus one keep the one-pixel outline inside the bitmap; bmString is
            // not updated, so the outline exists only in memory.
            g.DrawRectangle(Pens.Red, 0, 0, bm.Width-1, bm.Height-1);
            g.Dispose();
        }
        public Image GetImage(SourceGrid.CellContext cellContext)
        {
            return this.bm;
        }
    }
}
