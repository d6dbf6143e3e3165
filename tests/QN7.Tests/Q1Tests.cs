/*
 * Runs Program.Main end to end on QN7 workbooks: each test writes an .xlsx sheet with NPOI into
 * its own temp folder, runs Main with that file and an .xls target, then reopens the written HSSF
 * workbook to check values, bold headers and medium frames by A1 address. The fields book and
 * sheet are set only by ReadResult, so Cell, Value and the assert helpers need a ReadResult call
 * first. Dispose deletes the folder with everything written in it.
 */
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using QN7_NewExcelExportGenerator;
using Xunit;

namespace QN7.Tests
{
    // Q1 through Program.Main and ExcelBib on QN7 workbooks written here; the result is read with NPOI.
    public class Q1Tests : IDisposable
    {
        /// <summary>
        /// A new Guid folder per test instance keeps tests from sharing input or output files.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qn7-" + Guid.NewGuid())).FullName;
        private IWorkbook book;
        private ISheet sheet;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // A QN7 sheet: title in A1, count in H2, headers in row 3, limit headers in C4/D4 (combi), values from row 5
        // (value emptyA without its first column, value emptyB without its second).
        private string Qn7(int? count, bool combi = false, int emptyA = 0, int emptyB = 0)
        {
            IWorkbook qn7 = new XSSFWorkbook();
            ISheet s = qn7.CreateSheet("Messung");
            s.CreateRow(0).CreateCell(0).SetCellValue("QN7-12 Messung");
            IRow row = s.CreateRow(1);
            if (count.HasValue)
                row.CreateCell(7).SetCellValue(count.Value);
            row = s.CreateRow(2);
            row.CreateCell(0).SetCellValue("Nr");
            row.CreateCell(1).SetCellValue("OK");
            row = s.CreateRow(3);
            if (combi)
            {
                row.CreateCell(2).SetCellValue("UD");
                row.CreateCell(3).SetCellValue("LD");
            }
            // Value i goes to sheet row index 3+i, so value 1 lands on row 5; column C gets i+0.5
            // and D gets -i, which lets the tests tell where each value was placed. A null count
            // writes no value rows.
            for (int i = 1; i <= (count ?? 0); i++)
            {
                row = s.CreateRow(3 + i);
                if (i != emptyA)
                    row.CreateCell(0).SetCellValue(i);
                if (i != emptyB)
                    row.CreateCell(1).SetCellValue("ok");
                row.CreateCell(2).SetCellValue(i + 0.5);
                row.CreateCell(3).SetCellValue(-i);
            }
            // Every call uses the same name, so a second Qn7 call in one test overwrites the first
            // input.
            string file = Path.Combine(dir, "qn7.xlsx");
            using (FileStream stream = File.Create(file))
                qn7.Write(stream);
            return file;
        }

        private int Run(string qn7)
        {
            // The output path is always new.xls in the test folder; the result is Main's exit
            // code.
            return Program.Main(new[] { qn7, Path.Combine(dir, "new.xls") });
        }

        private void ReadResult()
        {
            using (FileStream stream = File.OpenRead(Path.Combine(dir, "new.xls")))
                book = new HSSFWorkbook(stream);
            sheet = book.GetSheetAt(0);
        }

        private ICell Cell(string address)
        {
            CellReference at = new CellReference(address);
            // The null-conditional returns null for a missing row, and a missing cell also reads
            // as null.
            return sheet.GetRow(at.Row)?.GetCell(at.Col);
        }

        private object Value(string address)
        {
            ICell cell = Cell(address);
            if (cell == null || cell.CellType == CellType.Blank)
                return null;
            // Numeric cells come back as double, so expected numbers are written as 1.0, not 1.
            return cell.CellType == CellType.Numeric ? (object)cell.NumericCellValue : cell.StringCellValue;
        }

        private void AssertHeader(string address, string text)
        {
            Assert.Equal(text, Value(address));
            Assert.True(Cell(address).CellStyle.GetFont(book).IsBold, address);
        }

        private void AssertFrame(string topLeft, string bottomRight)
        {
            // Only the outer edges are checked, on the top-left and bottom-right corner cells.
            Assert.Equal(BorderStyle.Medium, Cell(topLeft).CellStyle.BorderTop);
            Assert.Equal(BorderStyle.Medium, Cell(topLeft).CellStyle.BorderLeft);
            Assert.Equal(BorderStyle.Medium, Cell(bottomRight).CellStyle.BorderBottom);
            Assert.Equal(BorderStyle.Medium, Cell(bottomRight).CellStyle.BorderRight);
        }

        [Fact]
        public void NormalModeFillsThreeGroupsOf49ThenASecondBody()
        {
            Assert.Equal(0, Run(Qn7(160)));
            ReadResult();
            Assert.Equal("QN7-12", sheet.SheetName);
            foreach (string group in new[] { "A", "E", "I" })
            {
                string c = ((char)(group[0] + 2)).ToString();
                AssertHeader(group + "1", "Nr");
                AssertHeader(c + "1", " [µm]");
                AssertHeader(group + "51", "Nr");
                AssertFrame(group + "1", c + "50");
                AssertFrame(group + "51", c + "100");
            }
            // Each group holds 49 values in rows 2 to 50: A50 is 49, E2 is 50 and I50 is 147, so
            // value 148 starts the second body at A52 under its header row 51.
            Assert.Equal(1.0, Value("A2"));
            Assert.Equal("ok", Value("B2"));
            Assert.Equal(1.5, Value("C2"));
            Assert.Equal(49.0, Value("A50"));
            Assert.Equal(50.0, Value("E2"));
            Assert.Equal(147.0, Value("I50"));
            Assert.Equal(148.0, Value("A52"));
            Assert.Equal(160.0, Value("A64"));
            // The second body holds 148 to 160 only, so A65 and the second group E52 stay empty.
            Assert.Null(Value("A65"));
            Assert.Null(Value("E52"));
        }

        [Fact]
        public void CombiModeFillsTwoGroupsOfFourWithLimitHeaders()
        {
            Assert.Equal(0, Run(Qn7(60, true)));
            ReadResult();
            foreach (string group in new[] { "A", "F" })
            {
                char a = group[0];
                AssertHeader(group + "1", "Nr");
                AssertHeader((char)(a + 2) + "1", "UD [µm]");
                AssertHeader((char)(a + 3) + "1", "LD [µm]");
                AssertFrame(group + "1", (char)(a + 3) + "50");
            }
            // With combi the second group starts at F, so F2 holding 50 shows 49 values per group;
            // value 60 is the eleventh there, row 12, and its D value -60 lands in I.
            Assert.Equal(-1.0, Value("D2"));
            Assert.Equal(50.0, Value("F2"));
            Assert.Equal(-60.0, Value("I12"));
            Assert.Null(Value("F13"));
        }

        [Fact]
        public void EmptyFirstColumnEndsTheTable()
        {
            // Value 4 has no first column, so the output stops after values 1 to 3, with 3 in A4.
            Assert.Equal(0, Run(Qn7(10, false, 4)));
            ReadResult();
            Assert.Equal(3.0, Value("A4"));
            Assert.Null(Value("A5"));
            Assert.Null(Value("B5"));
            Assert.Null(Value("A6"));

            // An empty second column does not end it.
            Assert.Equal(0, Run(Qn7(10, false, 0, 4)));
            ReadResult();
            Assert.Null(Value("B5"));
            Assert.Equal(4.5, Value("C5"));
            Assert.Equal(10.0, Value("A11"));
        }

        [Fact]
        public void MissingFileEndsWithoutFile()
        {
            Assert.NotEqual(0, Run(Path.Combine(dir, "none.xlsx")));
            Assert.False(File.Exists(Path.Combine(dir, "new.xls")));
            // A target folder that does not exist also gives a nonzero exit.
            Assert.NotEqual(0, Program.Main(new[] { Qn7(10), Path.Combine(dir, "none", "new.xls") }));
        }

        [Fact]
        public void RowsPerPageBelow50IsRefusedBeforeAnyWorkbook()
        {
            // Standard error is swapped to capture the usage text and restored in finally so later
            // tests write to the real stream.
            TextWriter error = Console.Error;
            StringWriter usage = new StringWriter();
            Console.SetError(usage);
            try
            {
                foreach (string rows in new[] { "49", "abc" })
                    Assert.Equal(2, Program.Main(new[] { Path.Combine(dir, "none.xlsx"), Path.Combine(dir, "new.xls"), "1", rows }));
            }
            finally
            {
                Console.SetError(error);
            }
            Assert.Contains("at least 50", usage.ToString());
            Assert.False(File.Exists(Path.Combine(dir, "new.xls")));
        }

        [Fact]
        public void SheetWithoutCountEndsWithoutFile()
        {
            // A null count leaves H2 empty.
            Assert.NotEqual(0, Run(Qn7(null)));
            Assert.False(File.Exists(Path.Combine(dir, "new.xls")));
        }
    }
}
