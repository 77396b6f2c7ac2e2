// Stands in for Microsoft Word (Microsoft.Office.Interop.Word): there is no COM on this platform, so
// Word cannot be started. This plain library has only the types and members the report code calls.
// Documents.Add reads the template (.dotx) with DocumentFormat.OpenXml, or starts a blank document
// without one, and each call edits that document's XML: new tables, table cells, added rows, deleted
// columns, find-and-replace in the body, headers and footers, sections copied after a page break,
// pasted pictures. A chart's data come out as a table in place of the chart. SaveAs2 writes a real .docx; ExportAsFixedFormat hands a .docx to LibreOffice
// (soffice --headless --convert-to pdf) and throws where LibreOffice is not installed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Excel = Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Interop.Word
{
    public enum WdBreakType { wdPageBreak = 7 }
    public enum WdReplace { wdReplaceAll = 2 }
    public enum XlRowCol { xlColumns = 2 }
    public enum WdInlineShapeType { wdInlineShapePicture = 3, wdInlineShapeChart = 12 }
    public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1 }
    public enum WdExportFormat { wdExportFormatPDF = 17 }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint = 0 }
    public enum WdExportRange { wdExportAllDocument = 0 }
    public enum WdExportItem { wdExportDocumentContent = 0 }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0 }

    /// <summary>
    /// A class cannot have a member with its own name, so Application.Application comes from here.
    /// </summary>
    public class ApplicationBase
    {
        public Application Application { get { return (Application)this; } }
    }

    public class Application : ApplicationBase
    {
        public Application()
        {
            Documents = new Documents();
        }

        public Documents Documents { get; private set; }
        // Only recorded: there is no Word window to show.
        public bool Visible { get; set; }

        public void Activate()
        {
        }

        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            foreach (var document in Documents.Open.ToList())
                document.Close(SaveChanges, OriginalFormat, RouteDocument);
        }
    }

    public class Documents
    {
        internal readonly List<Document> Open = new List<Document>();

        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            var document = new Document(this, Template as string);
            Open.Add(document);
            return document;
        }
    }

    /// <summary>
    /// A 1-based list, as Word's collections are.
    /// </summary>
    public class WordList<T> : IEnumerable<T>
    {
        readonly List<T> items;

        internal WordList(IEnumerable<T> items)
        {
            this.items = items.ToList();
        }

        public T this[int Index] { get { return items[Index - 1]; } }
        public int Count { get { return items.Count; } }
        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    public class Document
    {
        readonly Documents documents;
        readonly MemoryStream stream = new MemoryStream();
        internal readonly WordprocessingDocument Package;
        internal readonly W.Body Body;

        internal Document(Documents documents, string template)
        {
            this.documents = documents;
            if (template == null)
            {
                // Without a template (Type.Missing), Word starts a blank document.
                Package = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document);
                Package.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(), new W.SectionProperties()));
                Body = Package.MainDocumentPart.Document.Body;
                return;
            }
            // A missing template throws here, as it does in Word.
            var bytes = File.ReadAllBytes(template);
            stream.Write(bytes, 0, bytes.Length);
            Package = WordprocessingDocument.Open(stream, true);
            Package.ChangeDocumentType(WordprocessingDocumentType.Document);
            Body = Package.MainDocumentPart.Document.Body;
        }

        public Range Content { get { return new Range(this, Body, 0, null); } }
        public Words Words { get { return new Words { Last = new Range(this, Body, Content.End - 1, null) }; } }
        public Tables Tables { get { return new Tables(this); } }
        public WordList<InlineShape> InlineShapes { get { return Content.InlineShapes; } }
        public PageSetup PageSetup { get { return new PageSetup(SectionProperties()); } }

        public Range Range(int Start, int End = -1)
        {
            return new Range(this, Body, Start, End < 0 ? (int?)null : End);
        }

        /// <summary>
        /// Section k runs up to and including the k-th paragraph that carries a section break; the
        /// last section runs to the end and has the body's own section properties.
        /// </summary>
        public WordList<Section> Sections
        {
            get
            {
                var blocks = Content.Blocks();
                var props = SectionProperties();
                var sections = new List<Section>();
                var start = 0;
                for (var i = 0; i < blocks.Count; i++)
                {
                    if (blocks[i] is W.Paragraph && ((W.Paragraph)blocks[i]).ParagraphProperties?.SectionProperties != null)
                    {
                        sections.Add(new Section(this, start, i + 1, props.Take(sections.Count + 1).ToList()));
                        start = i + 1;
                    }
                }
                sections.Add(new Section(this, start, blocks.Count, props));
                return new WordList<Section>(sections);
            }
        }

        internal List<W.SectionProperties> SectionProperties()
        {
            return Body.Descendants<W.SectionProperties>().ToList();
        }

        public void SaveAs2(object FileName)
        {
            Package.Save();
            File.WriteAllBytes((string)FileName, stream.ToArray());
        }

        /// <summary>
        /// Word writes the PDF itself; here LibreOffice converts a saved copy (see LibreOffice.ToPdf).
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport, WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps, bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            LibreOffice.ToPdf(OutputFileName, ".docx", path => SaveAs2(path));
        }

        public void Close(object SaveChanges, object OriginalFormat, object RouteDocument)
        {
            Package.Dispose();
            documents.Open.Remove(this);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            Close(SaveChanges, OriginalFormat, RouteDocument);
        }
    }

    /// <summary>
    /// Office writes PDF itself; here the document is saved in a temporary folder and LibreOffice
    /// converts it (soffice --headless). Without LibreOffice, Process.Start throws and the export fails.
    /// </summary>
    internal static class LibreOffice
    {
        internal static void ToPdf(string OutputFileName, string extension, Action<string> save)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                var copy = Path.Combine(folder, Path.GetFileNameWithoutExtension(OutputFileName) + extension);
                save(copy);
                var process = Process.Start(new ProcessStartInfo("soffice", "--headless --convert-to pdf --outdir \"" + folder + "\" \"" + copy + "\"") { UseShellExecute = false });
                process.WaitForExit();
                var pdf = Path.ChangeExtension(copy, ".pdf");
                if (!File.Exists(pdf))
                    throw new IOException("LibreOffice made no PDF of " + copy);
                File.Copy(pdf, OutputFileName, true);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }

    public class Words
    {
        public Range Last { get; internal set; }
    }

    /// <summary>
    /// A span of the paragraphs and tables of one container: the body, a table cell, a header or a
    /// footer. Start and End count those blocks, not characters; End is open (null) when the range
    /// runs to the end of its container and grows with it, as a cell's range does in Word.
    /// </summary>
    public class Range
    {
        const string CopyFormat = "Word.Range.Copy";
        static List<OpenXmlElement> copied;
        internal readonly Document Doc;
        internal readonly OpenXmlElement Box;
        // The run of an inline shape; a picture pasted into this range goes before it.
        internal W.Run Anchor;
        int start;
        int? end;
        Find find;

        internal Range(Document doc, OpenXmlElement box, int start, int? end)
        {
            Doc = doc;
            Box = box;
            this.start = start;
            this.end = end;
        }

        public int Start { get { return start; } }
        public int End { get { return end ?? Blocks().Count; } }
        public Find Find { get { return find ?? (find = new Find(this)); } }
        public ParagraphFormat ParagraphFormat { get { return new ParagraphFormat(this); } }

        public WordList<InlineShape> InlineShapes
        {
            get { return new WordList<InlineShape>(Span().SelectMany(e => e.Descendants<W.Drawing>()).Where(d => d.Inline != null).Select(d => new InlineShape(Doc, d))); }
        }

        internal List<OpenXmlElement> Blocks()
        {
            return Box.Elements().Where(e => e is W.Paragraph || e is W.Table).ToList();
        }

        internal List<OpenXmlElement> Span()
        {
            return Blocks().Skip(start).Take(End - start).ToList();
        }

        public void SetRange(int Start, int End)
        {
            start = Start;
            end = End;
        }

        /// <summary>
        /// Paragraphs end with "\r", and a cell's text ends with Word's end-of-cell mark "\r\a".
        /// Setting the text makes one paragraph per line, formatted like the range's first paragraph.
        /// </summary>
        public string Text
        {
            get { return string.Join("\r", Span().Select(e => e.InnerText)) + (Box is W.TableCell ? "\r\a" : "\r"); }
            set
            {
                var span = Span();
                var first = span.OfType<W.Paragraph>().FirstOrDefault() ?? new W.Paragraph();
                var lines = (value ?? "").Replace("\a", "").Replace("\r\n", "\r").Split('\r', '\n');
                var paragraphs = lines.Select(line => NewParagraph(first, line)).ToList();
                InsertBefore(span.FirstOrDefault(), paragraphs);
                foreach (var e in span)
                    e.Remove();
                if (end != null)
                    end = start + paragraphs.Count;
            }
        }

        static W.Paragraph NewParagraph(W.Paragraph like, string text)
        {
            var paragraph = new W.Paragraph();
            if (like.ParagraphProperties != null)
                paragraph.Append(like.ParagraphProperties.CloneNode(true));
            if (text != "")
            {
                var run = new W.Run(new W.Text(text) { Space = SpaceProcessingModeValues.Preserve });
                var runProperties = like.Descendants<W.RunProperties>().FirstOrDefault();
                if (runProperties != null)
                    run.PrependChild(runProperties.CloneNode(true));
                paragraph.Append(run);
            }
            return paragraph;
        }

        internal void InsertBefore(OpenXmlElement at, IEnumerable<OpenXmlElement> elements)
        {
            foreach (var e in elements)
            {
                if (at != null)
                    at.InsertBeforeSelf(e);
                else
                    Box.InsertBefore(e, Box.GetFirstChild<W.SectionProperties>());
            }
        }

        public void Delete(ref object Unit, ref object Count)
        {
            foreach (var e in Span())
                e.Remove();
            // Word always keeps a paragraph at the end of the document.
            if (Box is W.Body && !(Blocks().LastOrDefault() is W.Paragraph))
                Box.InsertBefore(new W.Paragraph(), Box.GetFirstChild<W.SectionProperties>());
        }

        public void InsertBreak(ref object Type)
        {
            InsertBefore(Span().FirstOrDefault(), new[] { new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })) });
        }

        /// <summary>
        /// Copy keeps copies of the range's blocks and marks the clipboard, so that Clipboard.Clear
        /// and Clipboard.SetImage by the caller work as they do with Word.
        /// </summary>
        public void Copy()
        {
            copied = Span().Select(e => e.CloneNode(true)).ToList();
            Clipboard.SetDataObject(new DataObject(CopyFormat, CopyFormat));
        }

        /// <summary>
        /// Copied blocks go before this range (the last paragraph mark cannot be replaced); an image
        /// on the clipboard becomes a picture. Mono's clipboard gives no image back, so there the
        /// picture paste inserts nothing.
        /// </summary>
        public void Paste()
        {
            if (Clipboard.ContainsData(CopyFormat) && copied != null)
                InsertBefore(Span().FirstOrDefault(), copied.Select(e => e.CloneNode(true)));
            else if (Clipboard.ContainsImage())
            {
                var image = Clipboard.GetImage();
                if (image != null)
                    InsertPicture(image);
            }
        }

        internal void InsertPicture(Image image)
        {
            var mainPart = Doc.Package.MainDocumentPart;
            var imagePart = mainPart.AddImagePart(ImagePartType.Png);
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                png.Position = 0;
                imagePart.FeedData(png);
            }
            var drawing = new W.Drawing(string.Format(PictureXml, image.Width * 9525L, image.Height * 9525L, mainPart.GetIdOfPart(imagePart), Doc.Body.Descendants<W.Drawing>().Count() + 100));
            var run = new W.Run(drawing);
            if (Anchor != null)
                Anchor.InsertBeforeSelf(run);
            else
                Span().OfType<W.Paragraph>().First().Append(run);
        }

        const string PictureXml = "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
            + "<wp:inline distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\"><wp:extent cx=\"{0}\" cy=\"{1}\"/><wp:docPr id=\"{3}\" name=\"Picture {3}\"/><wp:cNvGraphicFramePr/>"
            + "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic><pic:nvPicPr><pic:cNvPr id=\"{3}\" name=\"Picture {3}\"/><pic:cNvPicPr/></pic:nvPicPr>"
            + "<pic:blipFill><a:blip r:embed=\"{2}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>"
            + "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{0}\" cy=\"{1}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>";
    }

    public class ParagraphFormat
    {
        readonly Range range;
        float spaceBefore;

        internal ParagraphFormat(Range range)
        {
            this.range = range;
        }

        public float SpaceBefore
        {
            get { return spaceBefore; }
            set
            {
                spaceBefore = value;
                foreach (var paragraph in range.Span().SelectMany(e => e is W.Paragraph ? new[] { (W.Paragraph)e } : e.Descendants<W.Paragraph>()))
                {
                    var properties = paragraph.ParagraphProperties ?? paragraph.PrependChild(new W.ParagraphProperties());
                    if (properties.SpacingBetweenLines == null)
                        properties.SpacingBetweenLines = new W.SpacingBetweenLines();
                    properties.SpacingBetweenLines.Before = ((int)(value * 20)).ToString();
                }
            }
        }
    }

    public class WordFont
    {
        // Word's int: any value but 0 means bold; null means not set.
        public int? Bold { get; set; }
    }

    public class Replacement
    {
        public Replacement()
        {
            Font = new WordFont();
        }

        public string Text { get; set; }
        public WordFont Font { get; private set; }
    }

    /// <summary>
    /// Replace-all within the range's text runs, the way string.Replace works: text put in is not
    /// searched again. A placeholder must lie within one run of the template.
    /// </summary>
    public class Find
    {
        readonly Range range;

        internal Find(Range range)
        {
            this.range = range;
            Replacement = new Replacement();
        }

        public string Text { get; set; }
        public Replacement Replacement { get; private set; }

        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards, ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format, ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics, ref object MatchAlefHamza, ref object MatchControl)
        {
            var text = FindText as string ?? Text;
            var with = ReplaceWith as string ?? Replacement.Text ?? "";
            var bold = Replacement.Font.Bold;
            var found = false;
            foreach (var t in range.Span().SelectMany(e => e.Descendants<W.Text>()).Where(t => t.Text.Contains(text)).ToList())
            {
                found = true;
                var parts = t.Text.Split(new[] { text }, StringSplitOptions.None);
                var run = t.Parent as W.Run;
                if (bold == null || run == null)
                {
                    t.Text = string.Join(with, parts);
                    t.Space = SpaceProcessingModeValues.Preserve;
                    continue;
                }
                // With a bold setting the run is split into before / replacement / after.
                for (var i = 0; i < parts.Length; i++)
                {
                    if (i > 0)
                        run.InsertBeforeSelf(Piece(run, with, bold));
                    if (parts[i] != "")
                        run.InsertBeforeSelf(Piece(run, parts[i], null));
                }
                t.Remove();
                if (!run.Elements().Any(e => !(e is W.RunProperties)))
                    run.Remove();
            }
            return found;
        }

        static W.Run Piece(W.Run like, string text, int? bold)
        {
            var properties = like.RunProperties == null ? new W.RunProperties() : (W.RunProperties)like.RunProperties.CloneNode(true);
            if (bold != null)
                properties.Bold = new W.Bold { Val = bold != 0 };
            return new W.Run(properties, new W.Text(text) { Space = SpaceProcessingModeValues.Preserve });
        }
    }

    public class Tables : WordList<Table>
    {
        readonly Document doc;

        internal Tables(Document doc) : base(doc.Body.Elements<W.Table>().Select(t => new Table(doc, t)))
        {
            this.doc = doc;
        }

        /// <summary>
        /// A table of empty cells with single borders, its columns sharing the text width, put
        /// where the range starts (the range's own text moves after it).
        /// </summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            var table = new W.Table(SingleBorders(), new W.TableGrid(Enumerable.Range(0, NumColumns).Select(c => new W.GridColumn { Width = (9000 / NumColumns).ToString() })));
            for (var r = 0; r < NumRows; r++)
                table.Append(new W.TableRow(Enumerable.Range(0, NumColumns).Select(c => new W.TableCell(new W.Paragraph()))));
            Range.InsertBefore(Range.Span().FirstOrDefault(), new[] { table });
            return new Table(doc, table);
        }

        internal static W.TableProperties SingleBorders()
        {
            return new W.TableProperties(new W.TableBorders(
                new W.TopBorder { Val = W.BorderValues.Single, Size = 4 }, new W.LeftBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.BottomBorder { Val = W.BorderValues.Single, Size = 4 }, new W.RightBorder { Val = W.BorderValues.Single, Size = 4 },
                new W.InsideHorizontalBorder { Val = W.BorderValues.Single, Size = 4 }, new W.InsideVerticalBorder { Val = W.BorderValues.Single, Size = 4 }));
        }
    }

    public class Table
    {
        readonly Document doc;
        readonly W.Table table;

        internal Table(Document doc, W.Table table)
        {
            this.doc = doc;
            this.table = table;
        }

        public WordList<Column> Columns
        {
            get { return new WordList<Column>(table.GetFirstChild<W.TableGrid>().Elements<W.GridColumn>().Select((g, i) => new Column(table, g, i))); }
        }

        public Rows Rows { get { return new Rows(doc, table); } }

        public Cell Cell(int Row, int Column)
        {
            return new Cell { Range = new Range(doc, table.Elements<W.TableRow>().ElementAt(Row - 1).Elements<W.TableCell>().ElementAt(Column - 1), 0, null) };
        }
    }

    public class Cell
    {
        public Range Range { get; internal set; }
    }

    public class Rows
    {
        readonly Document doc;
        readonly W.Table table;

        internal Rows(Document doc, W.Table table)
        {
            this.doc = doc;
            this.table = table;
        }

        /// <summary>
        /// Appends an empty copy of the last row.
        /// </summary>
        public void Add()
        {
            var last = table.Elements<W.TableRow>().Last();
            var row = (W.TableRow)last.CloneNode(true);
            foreach (var cell in row.Elements<W.TableCell>())
                new Range(doc, cell, 0, null).Text = "";
            last.InsertAfterSelf(row);
        }
    }

    public class Column
    {
        readonly W.Table table;
        readonly W.GridColumn gridColumn;
        readonly int index;

        internal Column(W.Table table, W.GridColumn gridColumn, int index)
        {
            this.table = table;
            this.gridColumn = gridColumn;
            this.index = index;
        }

        // Points; the document keeps twentieths of a point.
        public float Width
        {
            get { return float.Parse(gridColumn.Width.Value) / 20f; }
            set
            {
                var twips = ((int)Math.Round(value * 20)).ToString();
                gridColumn.Width = twips;
                foreach (var cell in Cells())
                {
                    var properties = cell.TableCellProperties ?? cell.PrependChild(new W.TableCellProperties());
                    properties.TableCellWidth = new W.TableCellWidth { Width = twips, Type = W.TableWidthUnitValues.Dxa };
                }
            }
        }

        IEnumerable<W.TableCell> Cells()
        {
            return table.Elements<W.TableRow>().Select(r => r.Elements<W.TableCell>().ElementAt(index)).ToList();
        }

        public void Delete()
        {
            foreach (var cell in Cells())
                cell.Remove();
            gridColumn.Remove();
        }
    }

    public class Section
    {
        readonly Document doc;
        readonly int start;
        readonly int end;
        // This section's properties last, those of the sections before it in front.
        readonly List<W.SectionProperties> properties;

        internal Section(Document doc, int start, int end, List<W.SectionProperties> properties)
        {
            this.doc = doc;
            this.start = start;
            this.end = end;
            this.properties = properties;
        }

        public Range Range { get { return new Range(doc, doc.Body, start, end); } }
        public PageSetup PageSetup { get { return new PageSetup(new List<W.SectionProperties> { properties.Last() }); } }
        public HeadersFooters Headers { get { return new HeadersFooters(doc, HeaderOrFooter<W.HeaderReference>()); } }
        public HeadersFooters Footers { get { return new HeadersFooters(doc, HeaderOrFooter<W.FooterReference>()); } }

        /// <summary>
        /// A section without its own primary header or footer shows the one of the section before.
        /// </summary>
        OpenXmlElement HeaderOrFooter<T>() where T : W.HeaderFooterReferenceType
        {
            var reference = Enumerable.Reverse(properties).SelectMany(p => p.Elements<T>()).FirstOrDefault(r => r.Type == null || r.Type.Value == W.HeaderFooterValues.Default);
            return reference == null ? new W.Header() : doc.Package.MainDocumentPart.GetPartById(reference.Id).RootElement;
        }
    }

    public class HeadersFooters
    {
        readonly HeaderFooter primary;

        internal HeadersFooters(Document doc, OpenXmlElement root)
        {
            primary = new HeaderFooter { Range = new Range(doc, root, 0, null) };
        }

        public HeaderFooter this[WdHeaderFooterIndex Index] { get { return primary; } }
    }

    public class HeaderFooter
    {
        public Range Range { get; internal set; }
    }

    public class PageSetup
    {
        readonly List<W.SectionProperties> properties;

        internal PageSetup(List<W.SectionProperties> properties)
        {
            this.properties = properties;
        }

        // Word's int: -1 on, 0 off.
        public int DifferentFirstPageHeaderFooter
        {
            get { return properties.First().GetFirstChild<W.TitlePage>() != null ? -1 : 0; }
            set
            {
                foreach (var p in properties)
                {
                    p.RemoveAllChildren<W.TitlePage>();
                    if (value != 0)
                        p.Append(new W.TitlePage());
                }
            }
        }
    }

    public class InlineShape
    {
        readonly Document doc;
        readonly W.Drawing drawing;

        internal InlineShape(Document doc, W.Drawing drawing)
        {
            this.doc = doc;
            this.drawing = drawing;
        }

        public WdInlineShapeType Type
        {
            get { return drawing.Inline.Graphic.GraphicData.Uri.Value.EndsWith("/chart") ? WdInlineShapeType.wdInlineShapeChart : WdInlineShapeType.wdInlineShapePicture; }
        }

        public Range Range
        {
            get
            {
                var paragraph = drawing.Ancestors<W.Paragraph>().First();
                var index = paragraph.Parent.Elements().Where(e => e is W.Paragraph || e is W.Table).ToList().IndexOf(paragraph);
                return new Range(doc, paragraph.Parent, index, index + 1) { Anchor = (W.Run)drawing.Parent };
            }
        }

        // Points; the drawing keeps EMUs (12700 a point). The width follows, as for a picture in Word.
        public float Height
        {
            get { return drawing.Inline.Extent.Cy.Value / 12700f; }
            set
            {
                var cy = (long)(value * 12700);
                var cx = drawing.Inline.Extent.Cx.Value * cy / drawing.Inline.Extent.Cy.Value;
                drawing.Inline.Extent.Cx = cx;
                drawing.Inline.Extent.Cy = cy;
                foreach (var extents in drawing.Descendants<DocumentFormat.OpenXml.Drawing.Extents>())
                {
                    extents.Cx = cx;
                    extents.Cy = cy;
                }
            }
        }

        public Chart Chart { get { return new Chart(doc, drawing); } }

        public void Delete()
        {
            drawing.Parent.Remove();
        }
    }

    /// <summary>
    /// The chart's data sheet is a ClosedXML workbook, loaded from the workbook embedded in the
    /// template's chart. When the data are closed, the chart is replaced by a table of its source
    /// data: row 1 holds the series names, column A the categories, and each value cell is shaded
    /// with the colour given to its point or series.
    /// </summary>
    public class Chart
    {
        readonly Document doc;
        readonly W.Drawing drawing;
        int lastRow;
        int lastColumn;
        List<ChartSeries> series = new List<ChartSeries>();

        internal Chart(Document doc, W.Drawing drawing)
        {
            this.doc = doc;
            this.drawing = drawing;
            ChartData = new ChartData(this);
        }

        public ChartData ChartData { get; private set; }

        internal ChartPart Part
        {
            get { return (ChartPart)doc.Package.MainDocumentPart.GetPartById(drawing.Descendants<DocumentFormat.OpenXml.Drawing.Charts.ChartReference>().First().Id); }
        }

        /// <summary>
        /// Source has the form "Sheet1!$A1:$D5". Each column from B is a series with one point per
        /// row from 2.
        /// </summary>
        public void SetSourceData(string Source, XlRowCol PlotBy)
        {
            var corner = Source.Substring(Source.IndexOf('!') + 1).Split(':')[1].Replace("$", "");
            SetSource(int.Parse(corner.Substring(1)), corner[0] - 'A' + 1);
        }

        internal void SetSource(int rows, int columns)
        {
            lastRow = rows;
            lastColumn = columns;
            series = Enumerable.Range(2, Math.Max(0, columns - 1)).Select(c => new ChartSeries(rows - 1)).ToList();
        }

        public dynamic SeriesCollection(object Index = null)
        {
            return series;
        }

        internal void WriteTable(IXLWorksheet sheet)
        {
            var table = new W.Table(Tables.SingleBorders());
            table.Append(new W.TableGrid(Enumerable.Range(0, lastColumn).Select(c => new W.GridColumn { Width = (9000 / Math.Max(1, lastColumn)).ToString() })));
            for (var r = 1; r <= lastRow; r++)
            {
                var row = new W.TableRow();
                for (var c = 1; c <= lastColumn; c++)
                {
                    var value = sheet.Cell(r, c).Value;
                    var cell = new W.TableCell(new W.Paragraph(new W.Run(new W.Text(value.IsNumber ? value.GetNumber().ToString("0.###") : value.ToString()))));
                    var colour = r > 1 && c > 1 ? series[c - 2].Colour(r - 2) : null;
                    if (colour != null)
                        cell.PrependChild(new W.TableCellProperties(new W.Shading { Val = W.ShadingPatternValues.Clear, Fill = string.Format("{0:X2}{1:X2}{2:X2}", colour & 0xFF, (colour >> 8) & 0xFF, (colour >> 16) & 0xFF) }));
                    row.Append(cell);
                }
                table.Append(row);
            }
            var part = Part;
            drawing.Ancestors<W.Paragraph>().First().InsertAfterSelf(table);
            drawing.Parent.Remove();
            doc.Package.MainDocumentPart.DeletePart(part);
        }
    }

    public class ChartData
    {
        readonly Chart chart;
        Excel.Workbook workbook;

        internal ChartData(Chart chart)
        {
            this.chart = chart;
        }

        public void Activate()
        {
            if (workbook != null)
                return;
            var data = new MemoryStream();
            var embedded = chart.Part.EmbeddedPackagePart;
            if (embedded != null)
            {
                using (var s = embedded.GetStream())
                    s.CopyTo(data);
                data.Position = 0;
            }
            var book = embedded != null ? new XLWorkbook(data) : new XLWorkbook();
            if (book.Worksheets.Count == 0)
                book.AddWorksheet("Sheet1");
            var used = book.Worksheet(1).RangeUsed();
            chart.SetSource(used == null ? 0 : used.LastRow().RowNumber(), used == null ? 0 : used.LastColumn().ColumnNumber());
            workbook = new Excel.Workbook(new Excel.Application(), book, () =>
            {
                chart.WriteTable(book.Worksheet(1));
                workbook = null;
            });
        }

        /// <summary>
        /// An Excel workbook, late bound as in Word. It throws while the data are not activated,
        /// which is how the caller sees that Close has finished.
        /// </summary>
        public dynamic Workbook
        {
            get
            {
                if (workbook == null)
                    throw new InvalidOperationException("The chart data are not open.");
                return workbook;
            }
        }
    }

    public class ChartFormat
    {
        // An Office colour, blue * 65536 + green * 256 + red; null while not set.
        public int? Color { get; set; }
    }

    public class ChartPoint
    {
        public ChartPoint()
        {
            Border = new ChartFormat();
            Interior = new ChartFormat();
        }

        public ChartFormat Border { get; private set; }
        public ChartFormat Interior { get; private set; }
    }

    public class ChartSeries : ChartPoint
    {
        readonly List<ChartPoint> points;

        internal ChartSeries(int count)
        {
            points = Enumerable.Range(0, Math.Max(0, count)).Select(i => new ChartPoint()).ToList();
        }

        public List<ChartPoint> Points(object Index = null)
        {
            return points;
        }

        internal int? Colour(int point)
        {
            return points[point].Interior.Color ?? Interior.Color;
        }
    }
}
