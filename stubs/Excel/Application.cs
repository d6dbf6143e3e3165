// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel), handing on to NPOI.
// Only the members ExcelBib calls; sheet numbers are 1-based as in Excel.
using System.IO;
using System.Runtime.CompilerServices;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; }
        public string Version { get { return "NPOI " + typeof(IWorkbook).Assembly.GetName().Version; } }
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
            // No process to end: the workbooks live in memory only.
        }
    }

    public class Workbooks
    {
        /// <summary>Reads a whole .xls or .xlsx file; a missing or unreadable file throws.</summary>
        public Workbook Open(string fileName)
        {
            using (FileStream file = File.OpenRead(fileName))
            {
                return new Workbook(WorkbookFactory.Create(file));
            }
        }

        /// <summary>A new .xls workbook with one sheet.</summary>
        public Workbook Add()
        {
            HSSFWorkbook book = new HSSFWorkbook();
            book.CreateSheet("Sheet1");
            return new Workbook(book);
        }
    }

    public class Workbook
    {
        private readonly IWorkbook book;

        internal Workbook(IWorkbook book)
        {
            this.book = book;
        }

        public Sheets Worksheets { get { return new Sheets(book); } }

        public void Close(object saveChanges, object fileName, object routeWorkbook)
        {
            // Open read the file whole, so nothing is held; changes are not saved.
        }

        public void SaveAs(object fileName, object fileFormat, object password, object writeResPassword,
            object readOnlyRecommended, object createBackup, XlSaveAsAccessMode accessMode,
            object conflictResolution, object addToMru, object textCodepage, object textVisualLayout, object local)
        {
            // Writes the workbook in its own format: BIFF8 (.xls, Excel 97-2003) for one made by Add.
            // NPOI cannot write BIFF5, so xlExcel5 gets BIFF8, which every Excel since 97 reads.
            using (FileStream file = File.Create((string)fileName))
            {
                book.Write(file);
            }
        }
    }

    public class Sheets
    {
        private readonly IWorkbook book;

        internal Sheets(IWorkbook book)
        {
            this.book = book;
        }

        public int Count { get { return book.NumberOfSheets; } }

        /// <summary>The sheet with the 1-based number index.</summary>
        [IndexerName("Default")]
        public Worksheet this[object index]
        {
            get { return new Worksheet(book.GetSheetAt(System.Convert.ToInt32(index) - 1)); }
        }

        public Worksheet get_Item(object index)
        {
            return this[index];
        }

        /// <summary>For Worksheets.Item[n], an indexed property in Excel's interop.</summary>
        public Sheets Item { get { return this; } }
    }

    public class Worksheet
    {
        private readonly ISheet sheet;

        internal Worksheet(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public string Name
        {
            get { return sheet.SheetName; }
            set { sheet.Workbook.SetSheetName(sheet.Workbook.GetSheetIndex(sheet), value); }
        }

        public Range Cells { get { return Whole(false); } }
        public Range Columns { get { return Whole(true); } }
        public Range Rows { get { return Whole(false); } }

        private Range Whole(bool columns)
        {
            NPOI.SS.SpreadsheetVersion version = sheet.Workbook.SpreadsheetVersion;
            return new Range(sheet, 0, 0, version.LastRowIndex, version.LastColumnIndex, columns);
        }

        /// <summary>For Range["A5:A9"] and Range["A1", "C50"], an indexed property in Excel's interop.</summary>
        public RangeIndexer Range { get { return new RangeIndexer(sheet); } }
    }
}
