// Stand-in for SourceGrid (not served by NuGet): the cell, its context, its image model and
// its text editor, only as far as LanguageEditor calls them.
using System.Drawing;
using DevAge.Drawing;

namespace SourceGrid
{
    /// <summary>
    /// Where a cell is drawn or edited: its grid, position and the cell itself.
    /// </summary>
    public class CellContext
    {
        public Grid Grid;
        public int Row;
        public int Column;
        public Cells.Cell Cell;

        public CellContext(Grid grid, int row, int column, Cells.Cell cell)
        {
            Grid = grid;
            Row = row;
            Column = column;
            Cell = cell;
        }

        public object Value
        {
            get { return Cell.Value; }
        }
    }
}

namespace SourceGrid.Cells.Models
{
    /// <summary>
    /// A model that gives the image a cell draws.
    /// </summary>
    public interface IImage
    {
        Image GetImage(CellContext cellContext);
    }
}

namespace SourceGrid.Cells.Editors
{
    /// <summary>
    /// Edits a cell's value as text in a WinForms TextBox laid over the cell.
    /// </summary>
    public class TextBox
    {
        public System.Windows.Forms.TextBox Control = new System.Windows.Forms.TextBox();
    }
}

namespace SourceGrid.Cells
{
    public class Cell
    {
        private object value;
        private Models.IImage image;
        private Editors.TextBox editor;
        internal Grid grid;
        internal int row;
        internal int column;

        public Cell()
        {
        }

        public Cell(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// The image model drawn in the cell, or null.
        /// </summary>
        public Models.IImage Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// The editor; null keeps the cell read-only.
        /// </summary>
        public Editors.TextBox Editor
        {
            get { return editor; }
            set { editor = value; }
        }

        internal void Draw(GraphicsCache graphics, RectangleF area)
        {
            OnDraw(graphics, area);
        }

        /// <summary>
        /// Draws the frame, then the image of the image model, then the value as text.
        /// </summary>
        protected virtual void OnDraw(GraphicsCache graphics, RectangleF area)
        {
            Graphics g = graphics.Graphics;
            g.DrawRectangle(Pens.LightGray, area.X, area.Y, area.Width, area.Height);
            float x = area.X + 2;
            if (image != null)
            {
                Image img = image.GetImage(new CellContext(grid, row, column, this));
                if (img != null)
                {
                    g.DrawImage(img, x, area.Y + 2, img.Width, img.Height);
                    x += img.Width + 4;
                }
            }
            if (value != null)
            {
                g.DrawString(value.ToString(), graphics.Font, Brushes.Black,
                    new RectangleF(x, area.Y + 2, area.Right - x, area.Height - 2));
            }
        }
    }
}

namespace DevAge.Drawing
{
    /// <summary>
    /// The Graphics a cell draws on, with the grid's font.
    /// </summary>
    public class GraphicsCache
    {
        public Graphics Graphics;
        public Font Font;

        public GraphicsCache(Graphics graphics, Font font)
        {
            Graphics = graphics;
            Font = font;
        }
    }
}
