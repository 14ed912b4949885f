using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace USBtoI2C
{
    /// <summary>
    /// Writes Excel 97-2003 workbooks (.xls) through NPOI, in the shape of Excel's object model:
    /// workbooks, a workbook, its active sheet, cells addressed from 1, SaveAs, Close.
    /// </summary>
    public class ExcelWrapper : IDisposable
    {
        /// <summary>
        /// This is null when NPOI could not be loaded. Only IsExcelActive and Dispose check for
        /// that.
        /// </summary>
        private List<HSSFWorkbook> workBooks;

        public ExcelWrapper()
        {
            try
            {
                // Any exception here, including a failed assembly load, leaves the wrapper
                // inactive instead of failing the caller.
                Start();
            }
            catch (Exception)
            {
                // NPOI could not be loaded: IsExcelActive() reports it
                workBooks = null;
            }
        }

        /// <summary>
        /// NoInlining keeps the NPOI references inside Start. A load failure then comes when Start
        /// is compiled, inside the constructor's try, and not when the constructor itself is
        /// compiled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Start()
        {
            workBooks = new List<HSSFWorkbook>();
            // touches NPOI, so a missing or broken NPOI fails here and not in the first call
            new HSSFWorkbook().Close();
        }

        /// <summary>
        /// True when workbooks can be made.
        /// </summary>
        public bool IsExcelActive()
        {
            return workBooks != null;
        }

        public object GetWorkBooks()
        {
            return workBooks;
        }

        /// <summary>
        /// A new workbook in workBooks, with one sheet, "Sheet1", active.
        /// </summary>
        public object AddWorkBook(object workBooks)
        {
            HSSFWorkbook wb = new HSSFWorkbook();
            wb.CreateSheet("Sheet1");
            // Index 0 is the sheet just created, so GetActiveSheet returns it.
            wb.SetActiveSheet(0);
            ((List<HSSFWorkbook>)workBooks).Add(wb);
            return wb;
        }

        public object GetActiveSheet(object workBook)
        {
            HSSFWorkbook wb = (HSSFWorkbook)workBook;
            return wb.GetSheetAt(wb.ActiveSheetIndex);
        }

        /// <summary>
        /// Sets the cell at row, col (both from 1). Numbers, and strings that read as a number
        /// (as Excel takes a typed value), go in as numbers; anything else as text.
        /// </summary>
        public void Cell(object sheet, int row, int col, object value)
        {
            ISheet s = (ISheet)sheet;
            // NPOI counts rows and cells from 0, so row 1, col 1 is cell A1. An existing row or
            // cell is reused.
            IRow r = s.GetRow(row - 1) ?? s.CreateRow(row - 1);
            ICell c = r.GetCell(col - 1) ?? r.CreateCell(col - 1);
            double number;
            if (value is string)
            {
                // Parsing uses the current culture, so under a comma-decimal culture "1,5" becomes
                // 1.5. NumberStyles.Float allows no thousands separators, so "1,000" in an English
                // culture stays text.
                if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                    c.SetCellValue(number);
                else
                    c.SetCellValue((string)value);
            }
            else if (value is IConvertible && !(value is bool) && !(value is char) && !(value is DateTime))
                c.SetCellValue(Convert.ToDouble(value, CultureInfo.CurrentCulture));
            else
                c.SetCellValue(Convert.ToString(value, CultureInfo.CurrentCulture));
        }

        public void SaveAs(object workBook, string fileName)
        {
            // FileMode.Create overwrites an existing file.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                ((HSSFWorkbook)workBook).Write(fs);
            }
        }

        public void Close(object workBook)
        {
            HSSFWorkbook wb = (HSSFWorkbook)workBook;
            // The workbook is removed first so that Dispose does not close it a second time.
            workBooks.Remove(wb);
            wb.Close();
        }

        /// <summary>
        /// Closes the workbooks still open.
        /// </summary>
        public void Dispose()
        {
            if (workBooks == null)
                return;
            foreach (HSSFWorkbook wb in workBooks)
                wb.Close();
            // Clearing the list means a second Dispose closes nothing again.
            workBooks.Clear();
        }
    }
}
