/*
 * Command-line entry point that copies the data of one sheet of a QN7 workbook into a new workbook
 * through ExcelBib. The calls run in a fixed order: list the sheets, pick and check one, read its
 * counts and then its data, create the new file, place the measure table, then save. The finally
 * block closes Excel on every exit path, including exceptions. Exit code 2 means bad arguments, 1
 * a read, sheet or write failure, and 0 success.
 */
using System;
using System.IO;

namespace QN7_NewExcelExportGenerator
{
    static class Program
    {
        /// <summary>
        /// QN7NewExcelExportGenerator.exe QN7-workbook new-workbook [sheet name or number] [rows per page, at least 50]
        /// </summary>
        internal static int Main(string[] args)
        {
            // Each body spans 50 rows from its offset, so fewer rows per page overwrite values.
            int rowsPerPage = 50;
            // && binds tighter than ||, so a fourth argument is parsed only when present; with
            // three arguments rowsPerPage stays 50.
            if (args.Length < 2 || args.Length > 3 && (!int.TryParse(args[3], out rowsPerPage) || rowsPerPage < 50))
            {
                Console.Error.WriteLine("usage: QN7NewExcelExportGenerator.exe <QN7 workbook> <new workbook> [sheet name or number] [rows per page, at least 50]");
                return 2;
            }
            ExcelBib excel = new ExcelBib(null);
            try
            {
                // Excel resolves relative names against its own folder, so full paths are passed.
                int count = excel.getExcelSheets(Path.GetFullPath(args[0]));
                if (count < 0)
                {
                    Console.Error.WriteLine("cannot read " + args[0]);
                    return 1;
                }
                excel.sheetNames.ForEach(Console.WriteLine);
                int sheetNr = 1;
                // A numeric argument is the 1-based sheet number, and any other text is looked up
                // by name. An unknown name gives IndexOf -1, so sheetNr becomes 0, which the range
                // check below rejects.
                if (args.Length > 2 && !int.TryParse(args[2], out sheetNr))
                    sheetNr = excel.sheetNames.IndexOf(args[2]) + 1;
                if (sheetNr < 1 || sheetNr > count)
                {
                    Console.Error.WriteLine("no sheet " + args[2]);
                    return 1;
                }
                if (excel.readExcelDataCounts(sheetNr) == 0)
                {
                    Console.Error.WriteLine("sheet " + excel.sheetNames[sheetNr - 1] + " is not a QN7 sheet (A1 or the count in H2 missing)");
                    return 1;
                }
                excel.readExcelData();
                excel.createNewExcelFile(Path.GetFullPath(args[1]));
                excel.placeMeasureTab(rowsPerPage);
                if (!excel.closeExcelProgsAndSave())
                {
                    Console.Error.WriteLine("cannot write " + args[1]);
                    return 1;
                }
                return 0;
            }
            finally
            {
                excel.closeExcelProg();
            }
        }
    }
}
