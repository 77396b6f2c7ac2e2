// Stands in for Microsoft Excel (Microsoft.Office.Interop.Excel): there is no COM on this platform, so
// Excel cannot be started. This plain library has only the types and members the code calls, for the
// legislation import (.xlsm), the data sheet of Word's charts and the internal audit report (a new
// workbook saved as .xlsx, or as PDF through LibreOffice like Word's). A workbook is read, written and
// held by ClosedXML; members that Excel types as object are dynamic here too, as they are to the caller.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF = 0 }

    /// <summary>
    /// A class cannot have a member with its own name, so Application.Application comes from here.
    /// </summary>
    public class ApplicationBase
    {
        public Application Application { get { return (Application)this; } }
    }

    public class Application : ApplicationBase
    {
        internal readonly List<Workbook> Open = new List<Workbook>();

        public Application()
        {
            DisplayAlerts = true;
            Workbooks = new Workbooks(this);
        }

        public bool DisplayAlerts { get; set; }
        // Only recorded: there is no Excel window.
        public int WindowState { get; set; }
        public Workbooks Workbooks { get; private set; }

        /// <summary>
        /// The cells of the active sheet of the active (last opened) workbook.
        /// </summary>
        public Range Cells
        {
            get
            {
                var book = Open.Last().Book;
                return new Range((book.Worksheets.FirstOrDefault(w => w.TabActive) ?? book.Worksheet(1)).AsRange());
            }
        }

        public void Quit()
        {
            foreach (var workbook in Open.ToList())
                workbook.Close();
        }
    }

    public class Workbooks
    {
        readonly Application application;

        internal Workbooks(Application application)
        {
            this.application = application;
        }

        public Workbook Open(string Filename)
        {
            return new Workbook(application, new XLWorkbook(Filename), null);
        }

        /// <summary>
        /// A new workbook with one empty sheet, as Excel's default.
        /// </summary>
        public Workbook Add(object Template = null)
        {
            var book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return new Workbook(application, book, null);
        }
    }

    public class Workbook
    {
        readonly Action closed;
        internal readonly XLWorkbook Book;

        internal Workbook(Application application, XLWorkbook book, Action closed)
        {
            Application = application;
            Book = book;
            this.closed = closed;
            application.Open.Add(this);
        }

        public Application Application { get; private set; }
        public Sheets Worksheets { get { return new Sheets(Book); } }
        // Word's chart code spells it this way; Excel's late binding ignored case.
        public Sheets WorkSheets { get { return Worksheets; } }

        public void SaveAs(object Filename)
        {
            Book.SaveAs((string)Filename);
        }

        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename)
        {
            Word.LibreOffice.ToPdf((string)Filename, ".xlsx", path => Book.SaveAs(path));
        }

        public void Close(object SaveChanges = null)
        {
            if (closed != null)
                closed();
            Book.Dispose();
            Application.Open.Remove(this);
        }
    }

    public class Sheets
    {
        readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        // 1-based position or sheet name.
        public dynamic this[object Index]
        {
            get { return new Worksheet(Index is string ? book.Worksheet((string)Index) : book.Worksheet(Convert.ToInt32(Index))); }
        }
    }

    public class Worksheet
    {
        readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public string Name { get { return sheet.Name; } }
        public Range Cells { get { return new Range(sheet.AsRange()); } }

        /// <summary>
        /// As in Excel, formatted cells count as used.
        /// </summary>
        public Range UsedRange
        {
            get
            {
                var used = sheet.RangeUsed(XLCellsUsedOptions.All);
                return used == null ? new Range(sheet.Range(1, 1, 1, 1)) : new Range(used);
            }
        }
    }

    public class Range
    {
        readonly IXLRange range;
        readonly bool rows;

        internal Range(IXLRange range, bool rows = false)
        {
            this.range = range;
            this.rows = rows;
        }

        public Range Rows { get { return new Range(range, true); } }
        public int Count { get { return rows ? range.RowCount() : range.RowCount() * range.ColumnCount(); } }

        /// <summary>
        /// A cell of this range, 1-based; setting it sets the cell's value.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(Cell(RowIndex, ColumnIndex).AsRange()); }
            set { Cell(RowIndex, ColumnIndex).Value = XLCellValue.FromObject((object)value, System.Globalization.CultureInfo.CurrentCulture); }
        }

        IXLCell Cell(object row, object column)
        {
            return range.Cell(Convert.ToInt32(row), Convert.ToInt32(column));
        }

        /// <summary>
        /// Typed as Excel gives it: empty null, text string, number double, logical bool, date DateTime.
        /// </summary>
        public dynamic Value
        {
            get
            {
                var value = range.FirstCell().Value;
                if (value.IsBlank)
                    return null;
                if (value.IsText)
                    return value.GetText();
                if (value.IsNumber)
                    return value.GetNumber();
                if (value.IsBoolean)
                    return value.GetBoolean();
                if (value.IsDateTime)
                    return value.GetDateTime();
                return value.ToString();
            }
        }

        public bool MergeCells { get { return range.FirstCell().IsMerged(); } }
        public Interior Interior { get { return new Interior(range.FirstCell()); } }
    }

    public class Interior
    {
        readonly IXLCell cell;

        internal Interior(IXLCell cell)
        {
            this.cell = cell;
        }

        /// <summary>
        /// Blue * 65536 + green * 256 + red; a cell without fill is white (16777215), as in Excel.
        /// </summary>
        public double Color
        {
            get
            {
                var fill = cell.Style.Fill;
                if (fill.PatternType == XLFillPatternValues.None)
                    return 0xFFFFFF;
                var colour = fill.BackgroundColor.ColorType == XLColorType.Theme ? cell.Worksheet.Workbook.Theme.ResolveThemeColor(fill.BackgroundColor.ThemeColor).Color : fill.BackgroundColor.Color;
                return colour.B * 65536 + colour.G * 256 + colour.R;
            }
        }
    }
}
