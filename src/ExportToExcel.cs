/*
 * Builds an Excel worksheet from a list of objects through Office COM interop. GenerateReport
 * starts Excel and creates a workbook, then writes a bold header row from the properties of T that
 * carry a DescriptionAttribute. It writes one row per item below the header, optionally adds a
 * summary row, autofits the columns and shows Excel to the user. The private steps share the COM
 * references held in fields, and _range holds the most recently written range, which
 * SetHeaderStyle relies on. CreateExcelRef must run before the other steps, and the finally block
 * in GenerateReport releases the COM references whether or not the export succeeded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.ComponentModel;
using Microsoft.Office.Interop.Excel;
using System.Windows.Input;
namespace com.rentalia.Modules.ExprCRM
{
    /// <summary>
    /// 数据到处excel 的类
    /// </summary>
    public partial class ExportToExcel<T, U> where T : class where U : List<T>
    {
        #region 应用级变量
        /// <summary>
        /// Optional summary values written as one row starting in column A, with one blank row
        /// between it and the data; null skips the row.
        /// </summary>
        public List<string> sumData;
        /// <summary>
        /// Becomes the name of the first worksheet in the new workbook.
        /// </summary>
        public string SheetName;
        private Microsoft.Office.Interop.Excel.Application _excelApp;
        private Workbooks _books;
        private _Workbook _book;
        private Sheets _sheets;
        private _Worksheet _sheet;
        private Range _range;
        private Font _font;
        /// <summary>
        /// Passed wherever an interop call takes an optional COM argument that is left unset.
        /// </summary>
        private object _optionalValue = Missing.Value;
        /// <summary>
        /// Items to export, one worksheet row each; null or empty makes GenerateReport return
        /// before Excel is started.
        /// </summary>
        public List<T> dataToPrint;
        #endregion
        /// <summary>
        /// 公开的唯一方法 将传进来的数据生成excel文件
        /// </summary>
        public void GenerateReport()
        {
            try
            {
                // This return is inside the try, so the finally block still runs, and
                // ReleaseObject skips the release for each field that is still null.
                if (dataToPrint == null || dataToPrint.Count == 0) return;
                Mouse.SetCursor(Cursors.Wait);
                CreateExcelRef();
                FillSheet();
                OpenReport();
                Mouse.SetCursor(Cursors.Arrow);
            }
            catch (Exception ex)
            {
                // Excel started but not yet shown is closed, without asking to save the workbook.
                if (_excelApp != null && !_excelApp.Visible)
                {
                    _excelApp.DisplayAlerts = false;
                    _excelApp.Quit();
                }
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // 释放内存
                ReleaseObject(_font);
                // Releases go from the innermost objects out to the application itself.
                ReleaseObject(_range);
                ReleaseObject(_sheet);
                ReleaseObject(_sheets);
                ReleaseObject(_book);
                ReleaseObject(_books);
                ReleaseObject(_excelApp);
            }
        }
        /// <summary>
        /// 显示Excel文件
        /// </summary>
        private void OpenReport()
        {
            // Showing Excel hands the workbook to the user; Excel is not quit, and the finally
            // block only drops this code's COM references.
            _excelApp.Visible = true;
        }
        /// <summary>
        /// fill header and data
        /// </summary>
        private void FillSheet()
        {
            // CreateHeader writes row 1 and returns the property names in column order, which
            // WriteData uses to read each item.
            object[] header = CreateHeader();
            WriteData(header);
        }
        private void WriteData(object[] header)
        {
            // The whole data block is built in memory first, so Excel receives it in a single
            // set_Value call instead of one call per cell.
            object[,] objData = new object[dataToPrint.Count, header.Length];

            for (int r = 0; r < dataToPrint.Count; r++)
            {
                T data = dataToPrint[r];
                for (int c = 0; c < header.Length; c++)
                {
                    // Reads the property by name through reflection. Null becomes an empty string
                    // and other values are turned into text, so a Weight of 1.5 is stored as
                    // "1.5".
                    object value = typeof(T).InvokeMember(header[c].ToString(), BindingFlags.GetProperty, null, data, null);
                    objData[r, c] = value == null ? "" : value.ToString();
                }
            }

            // Data starts at A2, directly under the header row.
            AddExcelRows("A2", dataToPrint.Count, header.Length, objData);

            // Example: 10 items, 5 header columns and 3 summary values give data rows 2–11 and the
            // summary at A13. Autofit then covers rows 1–14 and 5 columns.
            int maxRow = dataToPrint.Count + 1;
            int maxColumn = header.Length;
            if (sumData != null)
            {
                AddExcelRows(string.Format("A{0}", dataToPrint.Count + 3), 1, sumData.Count, sumData.ToArray());
                maxColumn = header.Length > sumData.Count ? header.Length : sumData.Count;
                maxRow = dataToPrint.Count + 4;
            }
            //自动调整所有的列的列宽
            AutoFitColumns("A1", maxRow, maxColumn);
        }
        /// <summary>
        /// Uses the public properties of T; only those with a DescriptionAttribute become columns,
        /// titled by the description and ordered as GetProperties returns them.
        /// </summary>
        private object[] CreateHeader()
        {
            PropertyInfo[] infos = typeof(T).GetProperties();
            List<object> innames = new List<object>();
            List<object> outnames = new List<object>();
            for (int i = 0; i < infos.Length; i++)
            {
                object[] attrs = typeof(T).GetProperty(infos[i].Name).GetCustomAttributes(typeof(DescriptionAttribute),true);
                if(attrs!=null && attrs.Length>0)
                {
                    innames.Add(infos[i].Name);
                    outnames.Add(((DescriptionAttribute)attrs[0]).Description);
                }
            }

            object[] inname = innames.ToArray();
            object[] outname =  outnames.ToArray();

            AddExcelRows("A1", 1, inname.Length, outname);//设置标题

            // Must follow the header write directly, because SetHeaderStyle bolds whatever _range
            // currently holds.
            SetHeaderStyle();

            return inname;
        }
        private void SetHeaderStyle()
        {
            // The font is kept in a field so that the finally block in GenerateReport can release
            // it.
            _font = _range.Font;
            _font.Bold = true;
        }
        /// <summary>
        /// 启动Excel, 新建工作簿, 取第一个工作表并以SheetName命名
        /// </summary>
        private void CreateExcelRef()
        {
            _excelApp = new Microsoft.Office.Interop.Excel.Application();
            _books = _excelApp.Workbooks;
            _book = _books.Add(_optionalValue);
            _sheets = _book.Worksheets;
            // Worksheet indexes in the interop are 1-based, so this is the workbook's first sheet.
            _sheet = (_Worksheet)(_sheets.get_Item(1));
            _sheet.Name = SheetName;
        }
        /// <summary>
        /// Writes values (one row, or an object[,] grid) into the rows by columns range that starts
        /// at startCell, and leaves _range on that range.
        /// </summary>
        private void AddExcelRows(string startCell, int rows, int columns, object values)
        {
            // Example: "A2" resized to 10 rows and 5 columns gives A2:E11, which must match the
            // dimensions of values.
            _range = _sheet.get_Range(startCell, _optionalValue);
            _range = _range.get_Resize(rows, columns);
            _range.set_Value(_optionalValue, values);
        }
        /// <summary>
        /// 自动调整区域内各列的列宽
        /// </summary>
        private void AutoFitColumns(string startCell, int rows, int columns)
        {
            _range = _sheet.get_Range(startCell, _optionalValue);
            _range = _range.get_Resize(rows, columns);
            _range.Columns.AutoFit();
        }
        private void ReleaseObject(object obj)
        {
            try
            {
                if (obj != null)
                {
                    // Release errors are shown in a message box rather than rethrown, so the
                    // remaining releases in the finally block still run.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                }
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Forces a full garbage collection on every call, once per released reference.
                GC.Collect();
            }
        }
    }
}
