using System.Collections.Generic;
using System.IO;
using FireFormInterfaces;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FireFormPDF
{
    /// <summary>
    /// Fills copies of a PDF template with field data and writes them out, one page set per
    /// ApplyDataToPage call.
    /// </summary>
    public class Generate
    {
        private readonly byte[] template;
        private readonly bool isDraft;
        private readonly bool fitToPage;
        private readonly List<byte[]> pageSets = new List<byte[]>();

        public Generate(Stream template, bool isDraft, bool fitToPage)
        {
            var bytes = new MemoryStream();
            template.CopyTo(bytes);
            this.template = bytes.ToArray();
            this.isDraft = isDraft;
            this.fitToPage = fitToPage;
        }

        /// <summary>
        /// Adds one flattened copy of the template's pages. Each field named like an entry shows
        /// its value, a later entry of the same name wins, and names the template lacks are
        /// passed over.
        /// </summary>
        public void ApplyDataToPage(List<FieldData> data)
        {
            var reader = new PdfReader(template);
            var output = new MemoryStream();
            var stamper = new PdfStamper(reader, output);
            var fields = stamper.AcroFields;
            foreach (var entry in data)
            {
                if (fields.Fields.ContainsKey(entry.Name))
                {
                    fields.SetField(entry.Name, entry.Value);
                }
            }
            stamper.FormFlattening = true;

            if (isDraft)
            {
                var font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    var size = reader.GetPageSize(page);
                    var content = stamper.GetOverContent(page);
                    content.BeginText();
                    content.SetFontAndSize(font, 120);
                    content.SetRgbColorFill(192, 192, 192);
                    content.ShowTextAligned(Element.ALIGN_CENTER, "DRAFT", size.Width / 2, size.Height / 2, 45);
                    content.EndText();
                }
            }

            stamper.Close();
            pageSets.Add(output.ToArray());
        }

        /// <summary>
        /// Writes all page sets, in order, into one PDF.
        /// </summary>
        public void Save(string file)
        {
            using (var output = new FileStream(file, FileMode.Create))
            {
                Write(output, pageSets);
            }
        }

        /// <summary>
        /// Writes each page set to its own temporary PDF and returns the paths in order.
        /// </summary>
        public List<string> SaveToFiles()
        {
            var files = new List<string>();
            foreach (var pageSet in pageSets)
            {
                var file = Path.GetTempFileName();
                using (var output = new FileStream(file, FileMode.Create))
                {
                    Write(output, new List<byte[]> { pageSet });
                }
                files.Add(file);
            }
            return files;
        }

        private void Write(Stream output, List<byte[]> sets)
        {
            var document = new Document();
            var copy = new PdfCopy(document, output);
            // Without FitToPage a viewer is asked to print at actual size.
            if (!fitToPage)
            {
                copy.AddViewerPreference(PdfName.Printscaling, PdfName.None);
            }
            document.Open();
            foreach (var set in sets)
            {
                var reader = new PdfReader(set);
                // The flattened copy keeps an empty AcroForm that PdfCopy would refer to without writing it.
                reader.Catalog.Remove(PdfName.Acroform);
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    copy.AddPage(copy.GetImportedPage(reader, page));
                }
            }
            document.Close();
        }
    }
}
