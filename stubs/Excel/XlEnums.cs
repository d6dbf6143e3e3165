// Stand-in for Excel's interop (Microsoft.Office.Interop.Excel), handing on to NPOI.
// Only the enum members ExcelBib names, with Excel's values.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlLineStyle
    {
        xlContinuous = 1
    }

    public enum XlBorderWeight
    {
        xlMedium = -4138
    }

    public enum XlColorIndex
    {
        xlColorIndexAutomatic = -4105
    }

    public enum XlFileFormat
    {
        // Excel 5 (BIFF5); the stand-in writes BIFF8 instead (see Workbook.SaveAs).
        xlExcel5 = 39
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }
}
