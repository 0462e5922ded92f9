/*
 * Drives the 1098-T 2023 print classes through IPrint and reads the output back word by word with
 * PdfPig. The static constructor puts the stubs folder first on PATH, so the lp that Render starts
 * is stubs/lp. PrintInto gives each print run a fresh TMPDIR and PRINT_SPOOL. The tests then read
 * the spooled jobs from that folder and check that no temporary files are left behind. The last
 * test runs the example host end to end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using FireFormData.Forms2023;
using FireFormInterfaces;
using FireFormPDF;
using FireFormPDF.Forms2023;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using Xunit;

namespace FireFormPDF.Tests
{
    // One class, so that the tests that change PATH, TMPDIR and PRINT_SPOOL never run side by side.
    public class PrintTests
    {
        /// <summary>
        /// Field initializers run before the static constructor body, so Root is already set when
        /// PATH is changed.
        /// </summary>
        private static readonly string Root = FindRoot();

        static PrintTests()
        {
            // The ":" separator assumes a Unix PATH.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        private static string FindRoot()
        {
            var dir = AppContext.BaseDirectory;
            // At the file system root GetDirectoryName returns null and Path.Combine then throws,
            // so a missing stubs folder fails the type initializer.
            while (!File.Exists(Path.Combine(dir, "stubs", "lp")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        private static List<object> Forms(int count)
        {
            // Box1 for n = 2 is 2000.5, which ToFieldData prints as "2,000.50". Box7 is checked
            // for odd n. Box4, Box5, Box6 and Box10 stay zero and so print nothing.
            return Enumerable.Range(1, count).Select(n => (object)new _1098_T
            {
                StudentTIN = "TIN-" + n,
                StudentName = "Student" + n,
                StreetAddress = n + " Main Street",
                CityStateZip = "Springfield, IL",
                AccountNumber = "ACCT-" + n,
                Box1 = 1000 * n + 0.5m,
                Box7 = n % 2 == 1
            }).ToList();
        }

        private static PrintParameters Parameters(PrintParameters.FormKindEnum formKind = PrintParameters.FormKindEnum.Continuous)
        {
            var parameters = new PrintParameters { FormKind = formKind };
            // One filer TIN per slot, FilerTIN1 to FilerTIN3, to show which slots receive
            // DefaultData.
            for (int slot = 1; slot <= 3; slot++)
            {
                parameters.DefaultData.Add(new FieldData { Name = "FilerTIN" + slot, Value = "FTIN-" + slot });
            }
            return parameters;
        }

        private static byte[] ToPdf(IPrint print, List<object> forms, PrintParameters parameters)
        {
            using (var pdf = print.PrintToPDF(forms, parameters))
            {
                // The cast assumes PrintToPDF returns a MemoryStream. ToArray copies the whole
                // buffer whatever its position.
                return ((MemoryStream)pdf).ToArray();
            }
        }

        private static List<List<Word>> Words(byte[] pdf)
        {
            using (var document = PdfDocument.Open(pdf))
            {
                // The pages are materialized inside the using, before the document is disposed.
                return document.GetPages().Select(page => page.GetWords().ToList()).ToList();
            }
        }

        private static List<string> Texts(List<Word> words)
        {
            return words.Select(w => w.Text).ToList();
        }

        [Theory]
        [InlineData(typeof(Print_5181_L18TB_1098T_2023_OUTPUT))]
        [InlineData(typeof(Print_5182_L18TC_1098T_2023_OUTPUT))]
        public void OutputTemplatesHoldThreeFormsAPageWithTheFilerOfEachSlot(Type printClass)
        {
            // Seven forms at three a page make 3 pages. Form n sits on page (n - 1) / 3, so form 4
            // is on the second page and form 7 alone on the third.
            var pages = Words(ToPdf((IPrint)Activator.CreateInstance(printClass), Forms(7), Parameters()));

            Assert.Equal(3, pages.Count);
            for (int n = 1; n <= 7; n++)
            {
                var words = Texts(pages[(n - 1) / 3]);
                Assert.Contains("Student" + n, words);
                Assert.Contains("TIN-" + n, words);
                Assert.Contains("ACCT-" + n, words);
                // For n = 1 this builds "1,000.50", matching the N2 text from ToFieldData.
                Assert.Contains((1000 * n).ToString("N0", System.Globalization.CultureInfo.InvariantCulture) + ".50", words);
            }
            // Slot 1 is at the top; odd forms check box 7, and a zero amount prints nothing.
            var names = pages[0].Where(w => w.Text.StartsWith("Student")).OrderByDescending(w => w.BoundingBox.Bottom).Select(w => w.Text);
            Assert.Equal(new[] { "Student1", "Student2", "Student3" }, names);
            // Forms 1 and 3 are odd, so the first page has two box 7 checks.
            Assert.Equal(2, Texts(pages[0]).Count(t => t == "X"));
            Assert.DoesNotContain(pages.SelectMany(Texts), t => t.Contains("0.00"));
            Assert.Equal(new[] { "FTIN-1", "FTIN-2", "FTIN-3" }, Texts(pages[0]).Where(t => t.StartsWith("FTIN")).OrderBy(t => t));
            // The last page holds only form 7, so only slot 1 gets its filer TIN; empty slots stay
            // blank.
            Assert.Equal(new[] { "FTIN-1" }, Texts(pages[2]).Where(t => t.StartsWith("FTIN")));
        }

        [Fact]
        public void OwnPageModePutsOneRecipientAndTheFilerInEverySlot()
        {
            var parameters = Parameters(PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage);
            // With two forms this gives two pages, each repeating its recipient in all three
            // slots.
            var pages = Words(ToPdf(new Print_5181_L18TB_1098T_2023_OUTPUT(), Forms(2), parameters));

            Assert.Equal(2, pages.Count);
            for (int n = 1; n <= 2; n++)
            {
                var words = Texts(pages[n - 1]);
                Assert.Equal(3, words.Count(t => t.StartsWith("Student")));
                Assert.Equal(3, words.Count(t => t == "Student" + n));
                Assert.Equal(new[] { "FTIN-1", "FTIN-2", "FTIN-3" }, words.Where(t => t.StartsWith("FTIN")).OrderBy(t => t));
            }
        }

        [Theory]
        [InlineData(PrintParameters.FormKindEnum.Continuous)]
        [InlineData(PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage)]
        public void BackersGiveOnePageAForm(PrintParameters.FormKindEnum formKind)
        {
            // The blank backer still gives one page a form in both form kinds, but it prints no
            // text.
            var blank = Words(ToPdf(new Print_5182_L18TC_1098T_2023_Backer(), Forms(2), Parameters(formKind)));
            Assert.Equal(2, blank.Count);
            Assert.All(blank, words => Assert.Empty(words));

            var viewing = Words(ToPdf(new Print_5182_L18TC_1098T_2023_Backer_FrVwng(), Forms(2), Parameters(formKind)));
            Assert.Equal(2, viewing.Count);
            Assert.Equal(new[] { "Student1" }, Texts(viewing[0]).Where(t => t.StartsWith("Student")));
            Assert.Equal(new[] { "Student2" }, Texts(viewing[1]).Where(t => t.StartsWith("Student")));
            Assert.Contains("FTIN-1", Texts(viewing[1]));
        }

        [Fact]
        public void DraftStampsEveryPageAndActualSizeAsksViewersNotToScale()
        {
            var print = new Print_5182_L18TC_1098T_2023_OUTPUT();
            var parameters = Parameters();
            parameters.IsDraft = true;
            var draft = ToPdf(print, Forms(4), parameters);
            // Only FitToPage is set here, with no draft mark and no default data.
            var plain = ToPdf(print, Forms(4), new PrintParameters { PrintType = PrintParameters.PrintTypeEnum.FitToPage });

            using (var document = PdfDocument.Open(draft))
            {
                Assert.All(document.GetPages(), page => Assert.Contains("DRAFT", page.Text));
            }
            using (var document = PdfDocument.Open(plain))
            {
                Assert.All(document.GetPages(), page => Assert.DoesNotContain("DRAFT", page.Text));
            }
            // The draft run keeps the default ActualSize, so Generate.Write adds the PrintScaling
            // None viewer preference; the raw file is searched as text.
            Assert.Contains("/PrintScaling/None", Encoding.ASCII.GetString(draft));
            Assert.DoesNotContain("/PrintScaling", Encoding.ASCII.GetString(plain));
        }

        [Fact]
        public void OnlyFormsArePrinted()
        {
            var print = new Print_5181_L18TB_1098T_2023_OUTPUT();
            var others = new List<object> { "text", 42 };

            Assert.Equal("No printable forms found", Assert.Throws<Exception>(() => print.PrintToPDF(others, Parameters())).Message);
            Assert.Equal("No printable forms found", Assert.Throws<Exception>(() => print.Print(others, Parameters())).Message);
            var mixed = Forms(2);
            // The non-forms sit between the two forms; they are skipped, and the forms still share
            // one page in order.
            mixed.InsertRange(1, others);
            var pages = Words(ToPdf(print, mixed, Parameters()));
            Assert.Single(pages);
            Assert.Equal(new[] { "Student1", "Student2" }, Texts(pages[0]).Where(t => t.StartsWith("Student")));
        }

        /// <summary>
        /// Prints with the stand-in printer into a fresh spool folder, with temporary files kept
        /// in a fresh folder too; returns the spooled files and the temporary folder.
        /// </summary>
        private static (List<string> Spooled, string Temp) PrintInto(string spool, List<object> forms, PrintParameters parameters)
        {
            // A fresh folder so that the test can check that Render deletes every temporary file
            // it made.
            var temp = Directory.CreateTempSubdirectory().FullName;
            var oldTemp = Environment.GetEnvironmentVariable("TMPDIR");
            Environment.SetEnvironmentVariable("TMPDIR", temp);
            Environment.SetEnvironmentVariable("PRINT_SPOOL", spool);
            try
            {
                new Print_5181_L18TB_1098T_2023_OUTPUT().Print(forms, parameters);
            }
            finally
            {
                // TMPDIR is restored even when Print throws, so later tests create temporary files
                // in the usual place.
                Environment.SetEnvironmentVariable("TMPDIR", oldTemp);
            }
            // Sorted by name to give the order in which the jobs are read.
            return (Directory.GetFiles(spool).OrderBy(f => f).ToList(), temp);
        }

        [Fact]
        public void PrintSendsEachPageInOrderMovedAndResizedForPrePrintedPaper()
        {
            var parameters = Parameters();
            // Content moves 36 points right and 18 down, and grows by 20 points in width and 40 in
            // height.
            parameters.PrePrintedOffset = new System.Drawing.PointF(36, 18);
            parameters.PrePrintedSizeOffset = new System.Drawing.SizeF(20, 40);
            var spool = Path.Combine(Directory.CreateTempSubdirectory().FullName, "spool");

            var (spooled, temp) = PrintInto(spool, Forms(4), parameters);

            // Four forms fill two pages, and Render sends each page as its own job.
            Assert.Equal(2, spooled.Count);
            Assert.Empty(Directory.GetFiles(temp));
            var unmoved = Words(ToPdf(new Print_5181_L18TB_1098T_2023_OUTPUT(), Forms(4), Parameters()));
            var printed = spooled.Select(f => Words(File.ReadAllBytes(f)).Single()).ToList();
            Assert.Equal(new[] { "Student1", "Student2", "Student3" }, Texts(printed[0]).Where(t => t.StartsWith("Student")).OrderBy(t => t));
            Assert.Equal(new[] { "Student4" }, Texts(printed[1]).Where(t => t.StartsWith("Student")));
            // Letter is 612 x 792 points; PDF measures y upwards from the bottom.
            foreach (var word in unmoved[0])
            {
                // The X scale is (612 + 20) / 612 = 632 / 612; a word at left 306 lands at 316 +
                // 36 = 352.
                var left = word.BoundingBox.Left * 632 / 612 + 36;
                // The Y scale is 832 / 792, and the shift is down by 18 + 40; a word at bottom 396
                // lands at 416 - 58 = 358.
                var bottom = word.BoundingBox.Bottom * 832 / 792 - 18 - 40;
                Assert.Contains(printed[0], w => w.Text == word.Text && Math.Abs(w.BoundingBox.Left - left) < 0.01 && Math.Abs(w.BoundingBox.Bottom - bottom) < 0.01);
            }
        }

        [Fact]
        public void PrintThrowsWhatTheFailingPrinterSaid()
        {
            // The spool path is an existing file, so the test expects lp to fail and exit nonzero.
            var notAFolder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "file");
            File.WriteAllText(notAFolder, "");

            var error = Assert.Throws<Exception>(() => PrintInto(notAFolder, Forms(1), Parameters()));

            // Render adds lp's standard output and error to its exception message.
            Assert.Contains("lp: Unable to spool into " + notAFolder, error.Message);
        }

        [Fact]
        public void HostPicksEachPrintClassByItsAttributesAndPrintsTheExample()
        {
            var printClasses = typeof(Generate).Assembly.GetTypes().Where(t => t.IsClass && typeof(IPrint).IsAssignableFrom(t)).ToList();
            // All four must be found again by their own template names, so each is the first class
            // that matches its name.
            Assert.Equal(4, printClasses.Count);
            foreach (var printClass in printClasses)
            {
                Assert.Equal(printClass, Print1098T.Program.FindPrintClass(printClass.GetCustomAttribute<PrintAttribute>().TemplateName));
            }

            var output = Path.Combine(Directory.CreateTempSubdirectory().FullName, "forms.pdf");
            // The viewing backer prints one page a form, so four pages mean the example file holds
            // four forms.
            var exitCode = Print1098T.Program.Main(new[] { "5182_L18TC-1098T-2023-Backer-FrVwng.pdf", Path.Combine(Root, "examples", "Print1098T", "forms.json"), output });

            Assert.Equal(0, exitCode);
            var pages = Words(File.ReadAllBytes(output));
            Assert.Equal(4, pages.Count);
            Assert.Contains("Lopez", Texts(pages[0]));
        }
    }
}
