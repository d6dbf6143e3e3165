/*
 * A SourceGrid cell whose drawing override only defers to the base Cell, so it draws like a plain
 * cell.
 */
using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;
using DevAge.Drawing;
using System.Drawing;

namespace LanguageEditor
{
    class SymbolGridCellView : Cell
    {
        public SymbolGridCellView()
            : base()
        {
        }

        protected override void OnDraw(GraphicsCache graphics, RectangleF area)
        {
           base.OnDraw(graphics, area);
        }
    }
}
