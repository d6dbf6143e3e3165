// Stand-in for SourceGrid's grid control (not served by NuGet): a scrollable table of cells
// that paints each cell through Cell.OnDraw and edits a cell in a TextBox.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevAge.Drawing;

namespace SourceGrid
{
    /// <summary>
    /// Keeps the cells in one array sized by Redim, and uses RowInfo heights and ColumnInfo widths,
    /// shifted by the scroll position, to give each cell its rectangle. Painting hands each
    /// non-null cell that meets the clip rectangle to Cell.Draw. A double-click opens the cell's
    /// TextBox editor over it: Enter or leaving the box commits, and Escape discards. A changed
    /// text is stored as a string before ValueChanged is raised.
    /// </summary>
    public class ColumnInfo
    {
        public int Width = 100;
    }

    public class RowInfo
    {
        public int Height = 20;
    }

    public class Grid : ScrollableControl
    {
        private Cells.Cell[,] cells = new Cells.Cell[0, 0];
        private List<RowInfo> rows = new List<RowInfo>();
        private List<ColumnInfo> columns = new List<ColumnInfo>();
        private CellContext editing;

        /// <summary>
        /// Raised after an editor has put a new value into a cell.
        /// </summary>
        public event EventHandler<CellContext> ValueChanged;

        public Grid()
        {
            AutoScroll = true;
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public List<RowInfo> Rows
        {
            get { return rows; }
        }

        public List<ColumnInfo> Columns
        {
            get { return columns; }
        }

        public int RowsCount
        {
            get { return rows.Count; }
        }

        public int ColumnsCount
        {
            get { return columns.Count; }
        }

        /// <summary>
        /// Empties the grid and gives it the new number of rows and columns.
        /// </summary>
        public void Redim(int rowCount, int columnCount)
        {
            EndEdit(false);
            cells = new Cells.Cell[rowCount, columnCount];
            rows.Clear();
            columns.Clear();
            for (int r = 0; r < rowCount; r++)
                rows.Add(new RowInfo());
            for (int c = 0; c < columnCount; c++)
                columns.Add(new ColumnInfo());
            UpdateSize();
        }

        public Cells.Cell this[int row, int column]
        {
            get { return cells[row, column]; }
            set
            {
                cells[row, column] = value;
                if (value != null)
                {
                    value.grid = this;
                    value.row = row;
                    value.column = column;
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the scroll area to the size of all rows and columns.
        /// </summary>
        public void UpdateSize()
        {
            int w = 0, h = 0;
            foreach (ColumnInfo c in columns)
                w += c.Width;
            foreach (RowInfo r in rows)
                h += r.Height;
            AutoScrollMinSize = new Size(w, h);
            Invalidate();
        }

        private Rectangle CellRectangle(int row, int column)
        {
            int x = AutoScrollPosition.X, y = AutoScrollPosition.Y;
            for (int c = 0; c < column; c++)
                x += columns[c].Width;
            for (int r = 0; r < row; r++)
                y += rows[r].Height;
            return new Rectangle(x, y, columns[column].Width, rows[row].Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            GraphicsCache cache = new GraphicsCache(e.Graphics, Font);
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < columns.Count; c++)
                {
                    Rectangle rc = CellRectangle(r, c);
                    if (cells[r, c] != null && rc.IntersectsWith(e.ClipRectangle))
                        cells[r, c].Draw(cache, rc);
                }
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            for (int r = 0; r < rows.Count; r++)
                for (int c = 0; c < columns.Count; c++)
                    if (CellRectangle(r, c).Contains(e.Location))
                        BeginEdit(r, c);
        }

        /// <summary>
        /// Shows the cell's editor over it; a cell without editor is not edited.
        /// </summary>
        public bool BeginEdit(int row, int column)
        {
            EndEdit(true);
            Cells.Cell cell = cells[row, column];
            if (cell == null || cell.Editor == null)
                return false;
            editing = new CellContext(this, row, column, cell);
            TextBox box = cell.Editor.Control;
            box.Bounds = CellRectangle(row, column);
            box.Text = cell.Value == null ? "" : cell.Value.ToString();
            box.KeyDown += EditorKeyDown;
            box.Leave += EditorLeave;
            Controls.Add(box);
            box.Focus();
            return true;
        }

        /// <summary>
        /// Closes the editor; with commit, a changed text becomes the value and ValueChanged is
        /// raised.
        /// </summary>
        public void EndEdit(bool commit)
        {
            if (editing == null)
                return;
            CellContext context = editing;
            editing = null;
            TextBox box = context.Cell.Editor.Control;
            box.KeyDown -= EditorKeyDown;
            box.Leave -= EditorLeave;
            Controls.Remove(box);
            string old = context.Cell.Value == null ? "" : context.Cell.Value.ToString();
            if (commit && box.Text != old)
            {
                context.Cell.Value = box.Text;
                if (ValueChanged != null)
                    ValueChanged(this, context);
            }
            Invalidate();
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                EndEdit(e.KeyCode == Keys.Enter);
            }
        }

        private void EditorLeave(object sender, EventArgs e)
        {
            EndEdit(true);
        }
    }
}
