// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel), handing on to NPOI.
// A Range is a rectangle of one sheet; its indexers are 1-based and relative to its top left cell.
using System;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        private readonly ISheet sheet;
        private readonly int row1, col1, row2, col2; // 0-based, inclusive
        private readonly bool columns; // this[n] gives the n-th column, else the n-th row

        internal Range(ISheet sheet, int row1, int col1, int row2, int col2, bool columns)
        {
            this.sheet = sheet;
            this.row1 = row1;
            this.col1 = col1;
            this.row2 = row2;
            this.col2 = col2;
            this.columns = columns;
        }

        private bool WholeColumns { get { return row1 == 0 && row2 == sheet.Workbook.SpreadsheetVersion.LastRowIndex; } }

        /// <summary>Columns[n] or Rows[n].</summary>
        public dynamic this[object index]
        {
            get
            {
                int n = Convert.ToInt32(index) - 1;
                return columns ? new Range(sheet, row1, col1 + n, row2, col1 + n, true)
                               : new Range(sheet, row1 + n, col1, row1 + n, col2, false);
            }
        }

        /// <summary>Cells[row, column]; setting it sets the cell's value (null clears it).</summary>
        public dynamic this[object row, object column]
        {
            get
            {
                int r = row1 + Convert.ToInt32(row) - 1, c = col1 + Convert.ToInt32(column) - 1;
                return new Range(sheet, r, c, r, c, false);
            }
            set
            {
                Range cell = this[row, column];
                cell.SetValue(value);
            }
        }

        /// <summary>One cell's value, or a 1-based [rows, columns] array for more cells.</summary>
        public dynamic Value2 { get { return Values(false); } }

        /// <summary>As Value2, but date-formatted numbers come as DateTime.</summary>
        public object get_Value()
        {
            return Values(true);
        }

        public Font Font { get { return new Font(this); } }

        public double ColumnWidth
        {
            set
            {
                // NPOI counts in 1/256 of a character, Excel in characters.
                for (int c = col1; c <= col2; c++)
                    sheet.SetColumnWidth(c, value * 256);
            }
        }

        public double RowHeight
        {
            set
            {
                for (int r = row1; r <= row2; r++)
                    CellUtil.GetRow(r, sheet).HeightInPoints = (float)value;
            }
        }

        public void BorderAround(XlLineStyle lineStyle, XlBorderWeight weight, XlColorIndex colorIndex, object color)
        {
            // ExcelBib names only a continuous medium line in the automatic color.
            CellRangeAddress region = new CellRangeAddress(row1, row2, col1, col2);
            RegionUtil.SetBorderTop(BorderStyle.Medium, region, sheet);
            RegionUtil.SetBorderBottom(BorderStyle.Medium, region, sheet);
            RegionUtil.SetBorderLeft(BorderStyle.Medium, region, sheet);
            RegionUtil.SetBorderRight(BorderStyle.Medium, region, sheet);
        }

        private object Values(bool dates)
        {
            if (row1 == row2 && col1 == col2)
                return CellValue(sheet.GetRow(row1)?.GetCell(col1), dates);
            Array values = Array.CreateInstance(typeof(object), new[] { row2 - row1 + 1, col2 - col1 + 1 }, new[] { 1, 1 });
            for (int r = Math.Max(row1, sheet.FirstRowNum); r <= Math.Min(row2, sheet.LastRowNum); r++)
            {
                IRow row = sheet.GetRow(r);
                for (int c = col1; row != null && c <= Math.Min(col2, row.LastCellNum - 1); c++)
                    values.SetValue(CellValue(row.GetCell(c), dates), r - row1 + 1, c - col1 + 1);
            }
            return values;
        }

        // Excel's types: double, string, bool; an empty cell is null.
        private static object CellValue(ICell cell, bool dates)
        {
            if (cell == null)
                return null;
            switch (cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType)
            {
                case CellType.Numeric:
                    return dates && DateUtil.IsCellDateFormatted(cell) ? (object)cell.DateCellValue : cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return null;
            }
        }

        private void SetValue(object value)
        {
            ICell cell = sheet.GetRow(row1)?.GetCell(col1);
            if (cell == null)
            {
                if (value == null)
                    return;
                cell = CellUtil.GetCell(CellUtil.GetRow(row1, sheet), col1);
                // A new cell takes its column's format, as in Excel.
                ICellStyle columnStyle = sheet.GetColumnStyle(col1);
                if (columnStyle != null)
                    cell.CellStyle = columnStyle;
            }
            if (value == null)
                cell.SetBlank();
            else if (value is string)
                cell.SetCellValue((string)value);
            else if (value is bool)
                cell.SetCellValue((bool)value);
            else
                cell.SetCellValue(Convert.ToDouble(value));
        }

        /// <summary>Gives the range's cells (or, for whole columns, the columns' format) a changed font.</summary>
        internal void ChangeFont(bool? bold, double? size)
        {
            IWorkbook book = sheet.Workbook;
            if (WholeColumns)
            {
                for (int c = col1; c <= col2; c++)
                {
                    ICellStyle style = book.CreateCellStyle();
                    style.CloneStyleFrom(sheet.GetColumnStyle(c) ?? book.GetCellStyleAt(0));
                    style.SetFont(ChangedFont(style, bold, size));
                    sheet.SetDefaultColumnStyle(c, style);
                }
                return;
            }
            for (int r = row1; r <= row2; r++)
            {
                for (int c = col1; c <= col2; c++)
                {
                    ICell cell = CellUtil.GetCell(CellUtil.GetRow(r, sheet), c);
                    CellUtil.SetFont(cell, ChangedFont(cell.CellStyle, bold, size));
                }
            }
        }

        // The style's font with bold or size changed: one of the workbook's fonts if it has it, else a new one.
        private IFont ChangedFont(ICellStyle style, bool? bold, double? size)
        {
            IWorkbook book = sheet.Workbook;
            IFont old = style.GetFont(book);
            bool isBold = bold ?? old.IsBold;
            double points = size ?? old.FontHeightInPoints;
            IFont font = book.FindFont(isBold, old.Color, (short)(points * 20), old.FontName, old.IsItalic,
                                       old.IsStrikeout, old.TypeOffset, old.Underline);
            if (font == null)
            {
                font = book.CreateFont();
                font.CloneStyleFrom(old);
                font.IsBold = isBold;
                font.FontHeightInPoints = points;
            }
            return font;
        }
    }

    public class Font
    {
        private readonly Range range;

        internal Font(Range range)
        {
            this.range = range;
        }

        public bool Bold { set { range.ChangeFont(value, null); } }
        public double Size { set { range.ChangeFont(null, value); } }
    }

    /// <summary>Worksheet.Range[cell1] and Range[cell1, cell2]: the rectangle spanning both addresses.</summary>
    public class RangeIndexer
    {
        private readonly ISheet sheet;

        internal RangeIndexer(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public Range this[string cell1, string cell2 = null]
        {
            get
            {
                CellRangeAddress a = CellRangeAddress.ValueOf(cell1), b = CellRangeAddress.ValueOf(cell2 ?? cell1);
                return new Range(sheet, Math.Min(a.FirstRow, b.FirstRow), Math.Min(a.FirstColumn, b.FirstColumn),
                                 Math.Max(a.LastRow, b.LastRow), Math.Max(a.LastColumn, b.LastColumn), false);
            }
        }
    }
}
