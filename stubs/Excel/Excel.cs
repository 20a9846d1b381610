// Stand-in for Microsoft Excel's interop assembly, which needs Excel installed: it holds only the
// members that ExportToExcel calls and keeps what is written to it in memory. Where Excel is
// installed, the real Microsoft.Office.Interop.Excel takes its place.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public Workbooks Workbooks
        {
            get { return workbooks; }
        }

        public bool Visible { get; set; }

        public bool DisplayAlerts { get; set; }

        /// <summary>
        /// Closes every workbook unsaved; there is no Excel process here to end.
        /// </summary>
        public void Quit()
        {
            workbooks.Close();
        }
    }

    public class Workbooks
    {
        private readonly List<_Workbook> items = new List<_Workbook>();

        /// <summary>
        /// Adds an empty workbook with one worksheet; the template is not read.
        /// </summary>
        public _Workbook Add(object template)
        {
            _Workbook book = new _Workbook();
            items.Add(book);
            return book;
        }

        public void Close()
        {
            items.Clear();
        }
    }

    public class _Workbook
    {
        private readonly Sheets worksheets = new Sheets();

        public Sheets Worksheets
        {
            get { return worksheets; }
        }
    }

    public class Sheets
    {
        private readonly List<_Worksheet> items = new List<_Worksheet>() { new _Worksheet() };

        /// <summary>
        /// Sheets are numbered from 1.
        /// </summary>
        public object get_Item(object index)
        {
            return items[Convert.ToInt32(index) - 1];
        }
    }

    public class _Worksheet
    {
        /// <summary>
        /// Cell values by (row, column), both numbered from 1.
        /// </summary>
        public readonly Dictionary<Tuple<int, int>, object> Cells = new Dictionary<Tuple<int, int>, object>();

        /// <summary>
        /// Column widths in characters, set by AutoFit.
        /// </summary>
        public readonly Dictionary<int, int> ColumnWidths = new Dictionary<int, int>();

        public string Name { get; set; }

        /// <summary>
        /// The one-cell range at an address such as "B12"; the second cell is not read.
        /// </summary>
        public Range get_Range(object cell1, object cell2)
        {
            string address = cell1.ToString().ToUpperInvariant();
            int column = 0;
            int i = 0;
            for (; i < address.Length && char.IsLetter(address[i]); i++)
            {
                column = column * 26 + (address[i] - 'A' + 1);
            }
            return new Range(this, int.Parse(address.Substring(i)), column, 1, 1);
        }
    }

    public class Range
    {
        private readonly _Worksheet sheet;
        private readonly int row;
        private readonly int column;
        private readonly int rows;
        private readonly int columns;
        private readonly Font font = new Font();

        internal Range(_Worksheet sheet, int row, int column, int rows, int columns)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
            this.rows = rows;
            this.columns = columns;
        }

        public Font Font
        {
            get { return font; }
        }

        public Range Columns
        {
            get { return this; }
        }

        public Range get_Resize(object rowSize, object columnSize)
        {
            return new Range(sheet, row, column, Convert.ToInt32(rowSize), Convert.ToInt32(columnSize));
        }

        /// <summary>
        /// A two-dimensional array fills the range cell by cell, a one-dimensional one fills its
        /// first row, and any other value goes into every cell.
        /// </summary>
        public void set_Value(object rangeValueDataType, object value)
        {
            Array values = value as Array;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    object cell = value;
                    if (values != null && values.Rank == 2)
                    {
                        cell = r < values.GetLength(0) && c < values.GetLength(1) ? values.GetValue(r, c) : null;
                    }
                    else if (values != null)
                    {
                        cell = r == 0 && c < values.Length ? values.GetValue(c) : null;
                    }
                    sheet.Cells[Tuple.Create(row + r, column + c)] = cell;
                }
            }
        }

        /// <summary>
        /// Sets each column's width to the longest text in its cells within the range.
        /// </summary>
        public void AutoFit()
        {
            for (int c = column; c < column + columns; c++)
            {
                int width = 0;
                for (int r = row; r < row + rows; r++)
                {
                    object cell;
                    if (sheet.Cells.TryGetValue(Tuple.Create(r, c), out cell) && cell != null)
                    {
                        width = Math.Max(width, cell.ToString().Length);
                    }
                }
                sheet.ColumnWidths[c] = width;
            }
        }
    }

    public class Font
    {
        public object Bold { get; set; }
    }
}
