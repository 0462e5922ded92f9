using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace FireFormPDF
{
    /// <summary>
    /// Prints PDF files on the default printer through lp, with the content moved and resized
    /// to meet pre-printed paper.
    /// </summary>
    public class Render
    {
        private readonly List<string> files;
        private readonly PointF offset;
        private readonly SizeF sizeOffset;

        public Render(List<string> files, PointF offset, SizeF sizeOffset)
        {
            this.files = files;
            this.offset = offset;
            this.sizeOffset = sizeOffset;
        }

        /// <summary>
        /// Prints the files in order, each as its own job, and deletes them once printed.
        /// </summary>
        public void PrintPdf()
        {
            foreach (var file in files)
            {
                var shifted = Path.GetTempFileName();
                Shift(file, shifted);

                var startInfo = new ProcessStartInfo("lp", new[] { shifted })
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                string said;
                int exitCode;
                using (var lp = Process.Start(startInfo))
                {
                    said = lp.StandardOutput.ReadToEnd() + lp.StandardError.ReadToEnd();
                    lp.WaitForExit();
                    exitCode = lp.ExitCode;
                }
                File.Delete(shifted);
                File.Delete(file);
                if (exitCode != 0)
                {
                    throw new Exception("Printing failed: " + said);
                }
            }
        }

        /// <summary>
        /// Writes a copy of the file whose pages keep their size while the content's top-left
        /// corner moves offset.X points right and offset.Y points down, and its width and height
        /// grow by sizeOffset.
        /// </summary>
        private void Shift(string file, string shifted)
        {
            // Otherwise iText writes numbers of 1 and more with two decimals, and a scale of
            // 1.0327 would print as 1.03.
            ByteBuffer.HighPrecision = true;
            var reader = new PdfReader(file);
            var document = new Document(reader.GetPageSizeWithRotation(1));
            using (var output = new FileStream(shifted, FileMode.Create))
            {
                var writer = PdfWriter.GetInstance(document, output);
                document.Open();
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    var size = reader.GetPageSizeWithRotation(page);
                    document.SetPageSize(size);
                    document.NewPage();
                    var scaleX = (size.Width + sizeOffset.Width) / size.Width;
                    var scaleY = (size.Height + sizeOffset.Height) / size.Height;
                    // PDF places y upwards from the bottom: the top edge lands offset.Y below the page's top.
                    writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, page), scaleX, 0, 0, scaleY, offset.X, -offset.Y - sizeOffset.Height);
                }
                document.Close();
            }
            reader.Close();
        }
    }
}
