/*
 * Reads measurement rows from one worksheet of an existing workbook through a hidden Excel
 * instance and writes them into a new workbook, opened in a second hidden instance, as bordered
 * tables set side by side and then stacked. The calls must come in order: getExcelSheets,
 * readExcelDataCounts, readExcelData, createNewExcelFile, placeMeasureTab, then
 * closeExcelProgsAndSave or closeExcelProg. Each step leaves its results in fields the next one
 * reads: ws, header, measurecount, mode, cellsData and tableHeader. The mode flag chosen in
 * readExcelData sets both how rows are copied and the layout: three 3-column tables per body, or
 * two 4-column ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
// !!! set reference to the microsoft.office.core and !!! 
// !!! to the microsoft.office.interop.excel 		  !!!
using Excel = Microsoft.Office.Interop.Excel;

namespace QN7_NewExcelExportGenerator
{
    class ExcelBib
    {
        private BackgroundWorker backgroundworker; // not used at the time!
        private string destinationFile;
        /// <summary>
        /// Source and destination each get their own Excel instance; closeExcelProg closes both
        /// workbooks and quits both instances.
        /// </summary>
        private Excel.Application excelSource;
        private Excel.Application excelDestination;
        private Excel.Workbook wb;
        private Excel.Workbook wbNew;
        private Excel.Sheets sheets;
        private Excel.Worksheet ws;
        private Excel.Worksheet wsNew;
        /// <summary>
        /// Row count read from cell H2; it sizes cellsData and bounds every row loop.
        /// </summary>
        private int measurecount;
        /// <summary>
        /// True when cell C4 is empty: each row keeps a code, the column-B value and one value
        /// chosen from C or D. False: all four columns A to D are copied.
        /// </summary>
        private bool mode;
        /// <summary>
        /// Sized measurecount by 4; when mode is true only the first three columns are filled.
        /// </summary>
        private Object[,] cellsData;
        /// <summary>
        /// Index 0 and 1 hold A3 and B3, index 2 the unit suffix, and 3 and 4 hold C4 and D4, or
        /// empty strings when mode is true.
        /// </summary>
        private String[] tableHeader;
        /// <summary>
        /// First six characters of A1, later used as the name of the new worksheet.
        /// </summary>
        private String header;
        /// <summary>
        /// Rows in one table column block: one header row plus 49 data rows.
        /// </summary>
        private const int MeasureRowsPerPage = 50;
        public string version;
        public List<String> sheetNames; // für das Namen-Dropdown von QN7


        public ExcelBib(BackgroundWorker bw)
        {
            tableHeader = new String[5];
            measurecount = 0;
            // not used at the time! #
            backgroundworker = bw;
            header = "";
            version = "unknown";
		}

		/// <summary>
		/// opens the file and fills sheetNames with the names of all worksheets
		/// </summary>
		/// <param name="fileName">the file</param>
		/// <returns>number of worksheets, -1 if the file could not be opened</returns>
		public int getExcelSheets(string fileName)
        {
            try {
                excelSource = new Excel.Application();
                System.Threading.Thread.Sleep(2000);
                excelSource.Visible = false;
                excelSource.ScreenUpdating = false;
                wb = excelSource.Workbooks.Open(fileName);
                version = excelSource.Version;
                sheets = wb.Worksheets;
            } catch(Exception) { return -1; }

            sheetNames = new List<String>();
            // Worksheets are indexed from 1, so sheetNames[k] belongs to sheet number k + 1.
            for (int i = 1; i <= sheets.Count; ++i) {
                sheetNames.Add(((Excel.Worksheet)sheets.get_Item(i)).Name);
            }
            return sheets.Count;
        }

        /// <summary>
        /// sheetNr is the 1-based worksheet index; sheets must already be filled by a successful
        /// getExcelSheets. Returns 0 when A1 or H2 cannot be read as expected.
        /// </summary>
        public int readExcelDataCounts(int sheetNr)
        {
            ws = sheets[sheetNr];
            Excel.Range ausRng = ws.Columns[1]; // first column to read
            try {
                // Throws, and so returns 0, when A1 is empty or shorter than six characters.
                header = ausRng.Value2[1, 1].ToString().Substring(0, 6); // must always be declared so!
                ausRng = ws.Columns[8];
                // H2 must hold an integer; if it does not, measurecount keeps its earlier value
                // and 0 is returned.
                measurecount = int.Parse((ausRng.Value2[2, 1]).ToString()); // must always be declared so!
            } catch(Exception) {
                return 0;
            }
            return measurecount;
        }

        public void readExcelData()
        {
            // Needs ws and measurecount from readExcelDataCounts; a count of 0 leaves the array
            // empty and both copy loops run no rounds.
            cellsData = new System.Object[measurecount, 4];
            // 5. Zeile bis measurecount+4. Zeile aus den Spalten A bis D
            Excel.Range objRng = ws.Columns[1]; // to read first column
            Excel.Range DaRng = ws.Columns[2]; // to read second column
            Excel.Range UDRng = ws.Columns[3]; // to read third column
            Excel.Range LDRng = ws.Columns[4]; // to read fourth column
            tableHeader[0] = (objRng.Value2[3, 1]).ToString();
            tableHeader[1] = (DaRng.Value2[3, 1]).ToString();
            tableHeader[2] = " [µm]";

            // letztere sind Float Zahlen, bzw. null
            if ((UDRng.Value2[4, 1]) != null) {
                tableHeader[3] = (UDRng.Value2[4, 1]).ToString();
                tableHeader[4] = (LDRng.Value2[4, 1]).ToString();
                mode = false;
            } else { // UD, LD ist null // dann Standard OK Mode
                mode = true;
                tableHeader[3] = "";
                tableHeader[4] = "";
            }

            // get_Value on a multi-cell range returns a 1-based two-dimensional array, hence
            // GetValue(i, 1) with i from 1 to measurecount. The range spans at least two rows,
            // since a single cell gives no array.
            string lastRow = (Math.Max(measurecount, 2) + 4).ToString();
            if (mode) {
                Array[] cells = new Array[4];
                cells[0] = (System.Array)ws.Range["A5:A" + lastRow].get_Value();
                cells[1] = (System.Array)ws.Range["B5:B" + lastRow].get_Value();
                cells[2] = (System.Array)ws.Range["C5:C" + lastRow].get_Value();
                cells[3] = (System.Array)ws.Range["D5:D" + lastRow].get_Value();

                for (int i = 1; i <= measurecount; i++) {
                    cellsData[i - 1, 0] = cells[0].GetValue(i, 1);
                    cellsData[i - 1, 1] = cells[1].GetValue(i, 1);
                    // empirisch, aber es scheint alles ^^    
                    if (Convert.ToString(cellsData[i - 1, 1]).Length > 2) {
                        cellsData[i - 1, 2] = cells[3].GetValue(i, 1);
                    } else {
                        cellsData[i - 1, 2] = cells[2].GetValue(i, 1);
                    }
                }

            } else { // not mode
                Array[] cells = new Array[4];
                cells[0] = (System.Array)ws.Range["A5:A" + lastRow].get_Value();
                cells[1] = (System.Array)ws.Range["B5:B" + lastRow].get_Value();
                cells[2] = (System.Array)ws.Range["C5:C" + lastRow].get_Value();
                cells[3] = (System.Array)ws.Range["D5:D" + lastRow].get_Value();
                for (int i = 1; i <= measurecount; i++) {
                    cellsData[i - 1, 0] = cells[0].GetValue(i, 1);
                    cellsData[i - 1, 1] = cells[1].GetValue(i, 1);
                    cellsData[i - 1, 2] = cells[2].GetValue(i, 1);
                    cellsData[i - 1, 3] = cells[3].GetValue(i, 1);
                }
            }
        } // readExcelData();

        /// <summary>
        /// header must already be set by readExcelDataCounts, since it becomes the name of the
        /// first sheet of the new workbook.
        /// </summary>
        public void createNewExcelFile(string fileName)
        {
            destinationFile = fileName;
            excelDestination = new Excel.Application();
            System.Threading.Thread.Sleep(2000);
            excelDestination.Visible = false;
            wbNew = excelDestination.Workbooks.Add();
            wsNew = (Excel.Worksheet)wbNew.Worksheets.Item[1];
            wsNew.Name = header;
        }

        /// <summary>
        /// Column widths must be set before any data is placed, so placeMeasureTab calls this
        /// first.
        /// </summary>
        private void preparation()
        {
            if (mode)
                setColumnsNormal();
            else
                setColumnsCombi();
        }

        private void setColumnsNormal()
        {
            int fontsize = 10;
            // Runs for i = 1, 5 and 9: three blocks of three data columns (A-C, E-G, I-K), each
            // followed by a narrow spacer column.
            for (int i = 1; i <= 12; i += 4) {
                wsNew.Columns[i].ColumnWidth = 15;
                wsNew.Columns[i].Font.Size = fontsize;

                wsNew.Columns[(i + 1)].ColumnWidth = 4;
                wsNew.Columns[(i + 1)].Font.Size = fontsize;

                wsNew.Columns[(i + 2)].ColumnWidth = 6.8;
                wsNew.Columns[(i + 2)].Font.Size = fontsize;

                wsNew.Columns[(i + 3)].ColumnWidth = 0.4; //"D";
            }
        }

        private void setColumnsCombi()
        {
            int fontsize = 10;
            // Runs for i = 1 and 6: two blocks of four data columns (A-D, F-I), each followed by a
            // narrow spacer column.
            for (int i = 1; i <= 10; i += 5) {
                wsNew.Columns[i].ColumnWidth = 15;
                wsNew.Columns[i].Font.Size = fontsize;

                wsNew.Columns[(i + 1)].ColumnWidth = 4;
                wsNew.Columns[(i + 1)].Font.Size = fontsize;

                wsNew.Columns[(i + 2)].ColumnWidth = 9;
                wsNew.Columns[(i + 2)].Font.Size = fontsize;

                wsNew.Columns[(i + 3)].ColumnWidth = 9;
                wsNew.Columns[(i + 3)].Font.Size = fontsize;

                wsNew.Columns[(i + 4)].ColumnWidth = 0.5; //"E";
            }
        }

        /// <summary>
        /// rowsPerPage is the row step from one body of tables to the next; bodies stay apart only
        /// when it is at least MeasureRowsPerPage.
        /// </summary>
        public void placeMeasureTab(int rowsPerPage)
        {
            preparation();
            // tooffset is the column step between table blocks; highoffset is the row offset of
            // the current body.
            int tooffset = 0, highoffset = 0;

            if (mode)
                tooffset = 4;
            else
                tooffset = 5;

            int linesToNextCol = 0;
            int reihe = 2; // die erste Mögliche Zeile
            for (int nr = 0; nr < measurecount; nr++) {
                wsNew.Rows[(reihe + highoffset)].RowHeight = 13;
                wsNew.Cells[(reihe + highoffset), (1 + linesToNextCol)] = cellsData[nr, 0];
                // The empty code is written first, then copying stops at the first row whose
                // column-A value is null.
                if (cellsData[nr, 0] == null)
                    break;
                if (mode) {
                    wsNew.Cells[(reihe + highoffset), (2 + linesToNextCol)] = cellsData[nr, 1];
                    wsNew.Cells[(reihe + highoffset), (3 + linesToNextCol)] = cellsData[nr, 2];
                } else {
                    wsNew.Cells[(reihe + highoffset), (2 + linesToNextCol)] = cellsData[nr, 1];
                    wsNew.Cells[(reihe + highoffset), (3 + linesToNextCol)] = cellsData[nr, 2];
                    wsNew.Cells[(reihe + highoffset), (4 + linesToNextCol)] = cellsData[nr, 3];
                }

                // Example with mode true: entries 0 to 48 fill rows 2 to 50 of A-C; at reihe 50
                // the block is closed and the next entry goes to row 2 of column E. After 147
                // entries linesToNextCol reaches 12, so a new body starts rowsPerPage rows lower
                // at column A.
                if ((reihe % MeasureRowsPerPage) == 0) { // nach 50 Zeilen kommt eine fast leere mit rows per Page
                    tableBorder(highoffset); // setting Table Border
                    reihe = 2; // in der nächsten Spalte anfangen
                    linesToNextCol += tooffset;  // einzelner Zeilenversatz
                    if (linesToNextCol == (tooffset * (mode ? 3 : 2))) { // alle Spalten schon gefüllt ==> neuer Körper
                        highoffset += rowsPerPage;  // nach den Spalten nächsten Zeilenkörper anfangen
                        linesToNextCol = 0;   // neuer Körper mit Spalte 1 beginnen
                    }
                } else {
                    reihe++;
                }
            }
            // Draws borders and headers for the last body, which the loop only does when a block
            // is exactly full.
            tableBorder(highoffset);
        }

        /// <summary>
        /// Frames every block of the body starting at offsetReihe + 1, filled or not, and writes
        /// the bold header row into offsetReihe + 1; data start one row below it.
        /// </summary>
        private void tableBorder(int offsetReihe)
        {
            Excel.Range oRange;

            if (mode) {
                oRange = wsNew.Range["A" + (offsetReihe + 1).ToString(), "C" + (offsetReihe + MeasureRowsPerPage).ToString()];
                oRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium
                                                         , Excel.XlColorIndex.xlColorIndexAutomatic, System.Reflection.Missing.Value);
                oRange = wsNew.Range["E" + (offsetReihe + 1).ToString(), "G" + (offsetReihe + MeasureRowsPerPage).ToString()];
                oRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium
                                                         , Excel.XlColorIndex.xlColorIndexAutomatic, System.Reflection.Missing.Value);
                oRange = wsNew.Range["I" + (offsetReihe + 1).ToString(), "K" + (offsetReihe + MeasureRowsPerPage).ToString()];
                oRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium
                                                         , Excel.XlColorIndex.xlColorIndexAutomatic, System.Reflection.Missing.Value);

                for (int j = 1; j <= 12; j += 4) {
                    wsNew.Cells[(offsetReihe + 1), j] = tableHeader[0]; // Header Code
                    wsNew.Cells[(offsetReihe + 1), j].Font.Bold = true;
                    wsNew.Cells[(offsetReihe + 1), j + 1] = tableHeader[1]; // Header Code
                    wsNew.Cells[(offsetReihe + 1), j + 1].Font.Bold = true;
                    wsNew.Cells[(offsetReihe + 1), j + 2] = tableHeader[2]; // Header Code
                    wsNew.Cells[(offsetReihe + 1), j + 2].Font.Bold = true;
                }
            } else {
                oRange = wsNew.Range["A" + (offsetReihe + 1).ToString(), "D" + (offsetReihe + MeasureRowsPerPage).ToString()];
                oRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium
                                                , Excel.XlColorIndex.xlColorIndexAutomatic, System.Reflection.Missing.Value);
                oRange = wsNew.Range["F" + (offsetReihe + 1).ToString(), "I" + (offsetReihe + MeasureRowsPerPage).ToString()];
                oRange.BorderAround(Excel.XlLineStyle.xlContinuous, Excel.XlBorderWeight.xlMedium
                                                    , Excel.XlColorIndex.xlColorIndexAutomatic, System.Reflection.Missing.Value);
                for (int j = 1; j <= 10; j += 5) {
                    wsNew.Cells[(offsetReihe + 1), j] = tableHeader[0]; // Header Code
                    wsNew.Cells[(offsetReihe + 1), j].Font.Bold = true;
                    wsNew.Cells[(offsetReihe + 1), j + 1] = tableHeader[1]; // Header Code
                    wsNew.Cells[(offsetReihe + 1), j + 1].Font.Bold = true;
                    // In four-column mode the C4 and D4 texts get the unit suffix appended.
                    wsNew.Cells[(offsetReihe + 1), j + 2] = tableHeader[3] + tableHeader[2]; // Header Code
                    wsNew.Cells[(offsetReihe + 1), j + 2].Font.Bold = true;
                    wsNew.Cells[(offsetReihe + 1), j + 3] = tableHeader[4] + tableHeader[2]; // Header Code
                    wsNew.Cells[(offsetReihe + 1), j + 3].Font.Bold = true;
                }
            }
        }

        public bool closeExcelProgsAndSave()
        {
            bool saved = true;
            try {
                // Saved in the Excel 5 format; the method closes both Excel instances either way
                // and returns false when the save failed.
                wbNew.SaveAs(destinationFile, Excel.XlFileFormat.xlExcel5
                                            , System.Reflection.Missing.Value, System.Reflection.Missing.Value
                                            , System.Reflection.Missing.Value, System.Reflection.Missing.Value
                                            , Excel.XlSaveAsAccessMode.xlNoChange
                                            , System.Reflection.Missing.Value, System.Reflection.Missing.Value
                                            , System.Reflection.Missing.Value, System.Reflection.Missing.Value
                                            , System.Reflection.Missing.Value);

            } catch (Exception) {
                saved = false;
            }
            closeExcelProg();
            return saved;
        }

        /// <summary>
        /// Closes both workbooks without saving and quits both Excel instances. Safe to call twice
        /// because each reference is nulled after use.
        /// </summary>
        public void closeExcelProg()
        {
            // Source worksheet references are dropped before the source workbook is closed.
            sheets = null;
            ws = null;
            if (wb != null) {
                // Closes without saving, so unsaved changes to the source workbook are discarded.
                wb.Close(false, null, null);
                wb = null;
            }

            if (excelSource != null) {
                excelSource.Quit();
                excelSource = null;
            }

            if (wbNew != null) {
                // Also closes without saving; a new workbook must be saved through
                // closeExcelProgsAndSave before this runs.
                wbNew.Close(false, null, null);
                wbNew = null;
            }
            if (excelDestination != null) {
                excelDestination.Quit();
                excelDestination = null;
            }
        }
    }
}
