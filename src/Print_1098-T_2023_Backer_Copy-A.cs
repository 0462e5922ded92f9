/*
 * Turns 1098-T form objects into filled PDF pages for four page layouts. Each layout is a class
 * that pairs one embedded PDF template with a forms-per-page count. Every class runs the same
 * pipeline: ExtractOperableItems keeps the inputs that implement I_1098_T, and each of those is
 * flattened to a FieldData list. FillFormsData then regroups those lists into one list per page
 * and numbers the '#' fields by their slot. A Generate instance built from the template applies
 * each page list. PrintToPDF returns the result as an in-memory stream, while Print saves it to
 * files and hands them to Render; the classes share no state, and each call builds its own
 * Generate object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using FireFormData.Forms2023;
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;

namespace FireFormPDF.Forms2023
{
    /// <summary>
    /// Layout with FORMS_PER_PAGE set to 0; the attributes carry the form type, year and PDF name
    /// for this layout.
    /// </summary>
    [FormType("1098-T")]
    [FormYear(2023)]
    [Print("5182_L18TC-1098T-2023-Backer.pdf")]
    public class Print_5182_L18TC_1098T_2023_Backer : IPrint
    {
        /// <summary>
        /// Name of the embedded resource holding this layout's PDF template; it must match a
        /// manifest resource name of this assembly exactly, because GetManifestResourceStream
        /// returns null for a name it does not find.
        /// </summary>
        public const string RESOURCE_NAME = "10e35fba-526b-4d5d-816f-94d472b7c575";
        /// <summary>
        /// Slot count passed to FillFormsData. With 0, the grouping branch closes a page after
        /// every form, because formNo &gt;= 0 holds each time, so each form gets its own page list
        /// with its '#' fields suffixed 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 0;

        /// <summary>
        /// Keeps the items whose runtime type is I_1098_T or implements it, in input order, and
        /// casts them; other objects are dropped without error. A null element would make
        /// q.GetType() throw, so the list must hold no nulls.
        /// </summary>
        public List<I_1098_T> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1098_T);
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_1098_T)q).ToList();
        }

        /// <summary>
        /// Builds the filled PDF and returns it as a stream. It throws when no input implements
        /// I_1098_T, so an empty or unrelated list never reaches the generator.
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {

            var formsToPrint = ExtractOperableItems(forms);
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                // The cast assumes every item is a _1098_T; an item that only implements I_1098_T
                // would come out null here, and the ToFieldData call would throw.
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            // Opens the template named by RESOURCE_NAME from this assembly's manifest resources; a
            // new stream is opened on every call.
            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            // The generator gets the draft flag and a flag that is true only when PrintType is
            // FitToPage.
            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            // Each data set from FillFormsData is passed to ApplyDataToPage in turn, in the order
            // the forms came in.
            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            // GetTempFileName creates an empty file with a unique name, and Save then writes the
            // generated PDF to that path.
            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);

            // The bytes are copied into memory before the temp file is deleted, so the returned
            // stream stays readable after the file is gone, and the caller owns it.
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);
            return ms;
        }

        /// <summary>
        /// Prepares the pages the same way as PrintToPDF and throws on the same empty input. The
        /// pages are then saved to files by SaveToFiles and passed to Render together with the
        /// pre-printed position and size offsets from the parameters before PrintPdf runs.
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            //get only the ones that are printable forms
            var formsToPrint = ExtractOperableItems(forms);
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            var allFiles = generator.SaveToFiles();
            //send them to print
            var render = new Render(allFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Regroups per-form field lists into per-page lists. When sameRecipientPerPage is true,
        /// each form gets its own list holding numberOfFormsPerPage copies of its fields, '#'
        /// fields are suffixed with the copy number, and the whole defaultData is appended after
        /// every copy. Otherwise consecutive forms share a list, numberOfFormsPerPage at a time,
        /// and each '#' field is suffixed with the form's slot on that page. Only the defaults
        /// whose names end in that slot number are added.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData)
        {
            var ret = new List<List<FieldData>>();

            // True when the caller chose EveryRecipientOnItsOwnPage.
            if (sameRecipientPerPage)
            {
                foreach (var oneFormData in data)
                {
                    var oneFormOnMultiplePages = new List<FieldData>();

                    // Example with 3 copies: an entry named 'A#' appears as 'A#1', 'A#2' and
                    // 'A#3', while entries without '#' are added three times unchanged.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var entry in oneFormData)
                        {
                            //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                            //data inside that single form
                            var currentEntry = entry.Clone();
                            // The suffix goes onto the clone and not onto entry, so entry keeps
                            // its name for the next copy, which appends its own number; appending
                            // to entry itself would stack suffixes such as 'A#12'.
                            if (currentEntry.Name.Contains("#"))
                            {
                                currentEntry.Name += i;
                            }
                            oneFormOnMultiplePages.Add(currentEntry);
                        }

                        // The defaults are added unfiltered once per copy, so with 3 copies each
                        // default appears three times, as the same objects rather than clones.
                        if (defaultData.Count > 0)
                        {
                            oneFormOnMultiplePages.AddRange(defaultData);
                        }
                    }


                    // One list per recipient, so all copies of a recipient go to ApplyDataToPage
                    // as one data set.
                    ret.Add(oneFormOnMultiplePages);

                }
            }
            else
            {
                // formNo is the 1-based slot of the current form on the page being filled.
                int formNo = 1;
                var currentForm = new List<FieldData>();
                foreach (var oneFormData in data)
                {

                    foreach (var entry in oneFormData)
                    {
                        //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                        //data inside that single form
                        var currentEntry = entry.Clone();
                        if (currentEntry.Name.Contains("#"))
                        {
                            currentEntry.Name += formNo;
                        }
                        currentForm.Add(currentEntry);
                    }

                    if (defaultData.Count > 0)
                    {
                        // A default belongs to a slot when its name ends with that slot's number.
                        // For example, in slot 2 a default named 'X2' is added and 'X1' is not;
                        // the test looks only at the trailing text.
                        var defaultEntries = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        currentForm.AddRange(defaultEntries);
                    }

                    // The page is full, so it is stored and a new one is started. Setting formNo
                    // to 0 lets the increment below put the next form in slot 1.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        ret.Add(currentForm);
                        formNo = 0;
                        currentForm = new List<FieldData>();
                    }
                    formNo++;
                }

                // Adds the last, partly filled page; for example, 7 forms at 3 per page give pages
                // of 3, 3 and 1 form. A trailing page that gathered no entries is not added.
                if (currentForm.Count > 0)
                {
                    ret.Add(currentForm);
                }
            }

            return ret;
        }

    }

    /// <summary>
    /// Layout with one form per page, otherwise built like the class above. With
    /// numberOfFormsPerPage 1, both modes give one page list per form with '#' fields suffixed 1.
    /// The same-recipient mode adds all defaults, while the grouping mode adds only those whose
    /// names end in 1.
    /// </summary>
    [FormType("1098-T")]
    [FormYear(2023)]
    [Print("5182_L18TC-1098T-2023-Backer-FrVwng.pdf")]
    public class Print_5182_L18TC_1098T_2023_Backer_FrVwng : IPrint
    {
        /// <summary>
        /// Embedded template for this layout, looked up by exact name in this assembly's manifest
        /// resources.
        /// </summary>
        public const string RESOURCE_NAME = "960acf17-1178-4df3-8cc0-d0baa0cae4d0";
        /// <summary>
        /// With 1, the grouping branch closes a page after every form, and formNo returns to 1 for
        /// the next one.
        /// </summary>
        public const int FORMS_PER_PAGE = 1;

        /// <summary>
        /// Same filter as in the other layouts: only items whose runtime type implements I_1098_T
        /// are kept.
        /// </summary>
        public List<I_1098_T> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1098_T);
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_1098_T)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {

            var formsToPrint = ExtractOperableItems(forms);
            // An input list with no I_1098_T items stops here with an exception, before any
            // template is opened.
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                // Each item must be a _1098_T for ToFieldData to be reachable; an item that is not
                // one yields null from the cast.
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            // The PDF takes a round trip through a temp file, which is deleted once its bytes are
            // in the MemoryStream.
            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);

            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            //get only the ones that are printable forms
            var formsToPrint = ExtractOperableItems(forms);
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            // SaveToFiles supplies the files that Render prints; unlike PrintToPDF, nothing is
            // returned to the caller.
            var allFiles = generator.SaveToFiles();
            //send them to print
            var render = new Render(allFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Same regrouping as in the other layouts, called here with numberOfFormsPerPage 1.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData)
        {
            var ret = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                foreach (var oneFormData in data)
                {
                    var oneFormOnMultiplePages = new List<FieldData>();

                    // With 1 the loop runs once, so each recipient contributes a single copy plus
                    // one full set of defaults.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var entry in oneFormData)
                        {
                            //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                            //data inside that single form
                            var currentEntry = entry.Clone();
                            if (currentEntry.Name.Contains("#"))
                            {
                                currentEntry.Name += i;
                            }
                            oneFormOnMultiplePages.Add(currentEntry);
                        }

                        if (defaultData.Count > 0)
                        {
                            oneFormOnMultiplePages.AddRange(defaultData);
                        }
                    }


                    ret.Add(oneFormOnMultiplePages);

                }
            }
            else
            {
                int formNo = 1;
                var currentForm = new List<FieldData>();
                foreach (var oneFormData in data)
                {

                    foreach (var entry in oneFormData)
                    {
                        //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                        //data inside that single form
                        var currentEntry = entry.Clone();
                        if (currentEntry.Name.Contains("#"))
                        {
                            currentEntry.Name += formNo;
                        }
                        currentForm.Add(currentEntry);
                    }

                    if (defaultData.Count > 0)
                    {
                        // In slot 1, a default is added when its name ends in '1'.
                        var defaultEntries = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        currentForm.AddRange(defaultEntries);
                    }

                    if (formNo >= numberOfFormsPerPage)
                    {
                        ret.Add(currentForm);
                        formNo = 0;
                        currentForm = new List<FieldData>();
                    }
                    formNo++;
                }

                // Here every page is closed inside the loop, so this adds something only when the
                // last page was left open.
                if (currentForm.Count > 0)
                {
                    ret.Add(currentForm);
                }
            }

            return ret;
        }

    }

    /// <summary>
    /// Layout with three forms per page, fed by the same pipeline as the other layouts.
    /// </summary>
    [FormType("1098-T")]
    [FormYear(2023)]
    [Print("5181_L18TB-1098T-2023-OUTPUT.pdf")]
    public class Print_5181_L18TB_1098T_2023_OUTPUT : IPrint
    {
        /// <summary>
        /// Template for this layout; GetManifestResourceStream gives null if no manifest resource
        /// has this exact name.
        /// </summary>
        public const string RESOURCE_NAME = "dc2eaf2c-7e76-46b0-b841-0083632864df";
        /// <summary>
        /// Three slots per page: in the grouping branch, 4 forms give one page for slots 1 to 3 and
        /// a second page with the fourth form in slot 1.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        public List<I_1098_T> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1098_T);
            // Non-matching objects are filtered out silently; an exception follows only when none
            // match.
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_1098_T)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {

            var formsToPrint = ExtractOperableItems(forms);
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            // The template stream goes straight into the Generate constructor below.
            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);

            // The stream is filled from the saved file and positioned at the start before the file
            // is deleted.
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            //get only the ones that are printable forms
            var formsToPrint = ExtractOperableItems(forms);
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            // Files from SaveToFiles go to Render along with the pre-printed offsets from the
            // parameters.
            var allFiles = generator.SaveToFiles();
            //send them to print
            var render = new Render(allFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Called with numberOfFormsPerPage 3: either three copies of one recipient per list, or up
        /// to three different recipients per list.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData)
        {
            var ret = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                foreach (var oneFormData in data)
                {
                    var oneFormOnMultiplePages = new List<FieldData>();

                    // Builds copies 1, 2 and 3 of one recipient, each with its '#' fields numbered
                    // by the copy.
                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var entry in oneFormData)
                        {
                            //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                            //data inside that single form
                            var currentEntry = entry.Clone();
                            if (currentEntry.Name.Contains("#"))
                            {
                                currentEntry.Name += i;
                            }
                            oneFormOnMultiplePages.Add(currentEntry);
                        }

                        if (defaultData.Count > 0)
                        {
                            oneFormOnMultiplePages.AddRange(defaultData);
                        }
                    }


                    ret.Add(oneFormOnMultiplePages);

                }
            }
            else
            {
                int formNo = 1;
                var currentForm = new List<FieldData>();
                foreach (var oneFormData in data)
                {

                    foreach (var entry in oneFormData)
                    {
                        //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                        //data inside that single form
                        var currentEntry = entry.Clone();
                        if (currentEntry.Name.Contains("#"))
                        {
                            // formNo is 1, 2 or 3 here, so each form's '#' fields target its own
                            // third of the page.
                            currentEntry.Name += formNo;
                        }
                        currentForm.Add(currentEntry);
                    }

                    if (defaultData.Count > 0)
                    {
                        var defaultEntries = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        currentForm.AddRange(defaultEntries);
                    }

                    // Reached after the third form on a page, because formNo counts 1, 2, 3.
                    if (formNo >= numberOfFormsPerPage)
                    {
                        ret.Add(currentForm);
                        formNo = 0;
                        currentForm = new List<FieldData>();
                    }
                    formNo++;
                }

                // With 5 forms, this adds the page holding forms 4 and 5 in slots 1 and 2.
                if (currentForm.Count > 0)
                {
                    ret.Add(currentForm);
                }
            }

            return ret;
        }

    }

    /// <summary>
    /// Second three-per-page layout; apart from its attributes and template, it works the same as
    /// the class above.
    /// </summary>
    [FormType("1098-T")]
    [FormYear(2023)]
    [Print("5182_L18TC-1098T-2023-OUTPUT.pdf")]
    public class Print_5182_L18TC_1098T_2023_OUTPUT : IPrint
    {
        /// <summary>
        /// Template for this layout, looked up by exact manifest resource name.
        /// </summary>
        public const string RESOURCE_NAME = "9bf6e638-525d-438c-8be0-7ccca81c87c8";
        /// <summary>
        /// Three slots per page, as in the class above.
        /// </summary>
        public const int FORMS_PER_PAGE = 3;

        public List<I_1098_T> ExtractOperableItems(List<object> objects)
        {
            Type type = typeof(I_1098_T);
            return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_1098_T)q).ToList();
        }

        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {

            var formsToPrint = ExtractOperableItems(forms);
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                // The forms' field lists are built in input order, which sets their slots and
                // pages in FillFormsData.
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            // Output is saved to a temp file first and then read back into memory.
            string tempFile = Path.GetTempFileName();
            generator.Save(tempFile);

            MemoryStream ms = new MemoryStream(File.ReadAllBytes(tempFile));
            ms.Position = 0;
            File.Delete(tempFile);
            return ms;
        }

        public void Print(List<object> forms, PrintParameters parameters)
        {
            //get only the ones that are printable forms
            var formsToPrint = ExtractOperableItems(forms);
            if (formsToPrint.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            //reformat the data
            var data = new List<List<FieldData>>();
            foreach (var form in formsToPrint)
            {
                var frm = form as _1098_T;
                data.Add(frm.ToFieldData());
            }

            //prepare the data
            var dataToApply = FillFormsData(data, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.EveryRecipientOnItsOwnPage, parameters.DefaultData);

            var resourceForm = Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME);

            var generator = new Generate(resourceForm, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.FitToPage);

            foreach (var oneDataSet in dataToApply)
            {
                generator.ApplyDataToPage(oneDataSet);
            }

            // Render receives the saved files and the pre-printed position and size offsets, and
            // PrintPdf prints them.
            var allFiles = generator.SaveToFiles();
            //send them to print
            var render = new Render(allFiles, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            render.PrintPdf();
        }

        /// <summary>
        /// Same three-slot regrouping as in the class above, with the same use of '#' suffixes and
        /// slot-matched defaults.
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage, List<FieldData> defaultData)
        {
            var ret = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                foreach (var oneFormData in data)
                {
                    var oneFormOnMultiplePages = new List<FieldData>();

                    for (int i = 1; i <= numberOfFormsPerPage; i++)
                    {
                        foreach (var entry in oneFormData)
                        {
                            //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                            //data inside that single form
                            var currentEntry = entry.Clone();
                            if (currentEntry.Name.Contains("#"))
                            {
                                currentEntry.Name += i;
                            }
                            oneFormOnMultiplePages.Add(currentEntry);
                        }

                        // Each of the three copies gets the full defaultData, so every default
                        // appears three times in the recipient's list.
                        if (defaultData.Count > 0)
                        {
                            oneFormOnMultiplePages.AddRange(defaultData);
                        }
                    }


                    ret.Add(oneFormOnMultiplePages);

                }
            }
            else
            {
                int formNo = 1;
                var currentForm = new List<FieldData>();
                foreach (var oneFormData in data)
                {

                    foreach (var entry in oneFormData)
                    {
                        //the # in name of field means, that whatever form we are printing currently (copies) write a variation of the 
                        //data inside that single form
                        var currentEntry = entry.Clone();
                        if (currentEntry.Name.Contains("#"))
                        {
                            currentEntry.Name += formNo;
                        }
                        currentForm.Add(currentEntry);
                    }

                    if (defaultData.Count > 0)
                    {
                        // In the grouping branch, only defaults ending with the current slot
                        // number are added, for example those ending in '3' for the third form on
                        // a page.
                        var defaultEntries = defaultData.Where(q => q.Name.EndsWith(formNo.ToString())).ToList();
                        currentForm.AddRange(defaultEntries);
                    }

                    if (formNo >= numberOfFormsPerPage)
                    {
                        ret.Add(currentForm);
                        formNo = 0;
                        currentForm = new List<FieldData>();
                    }
                    formNo++;
                }

                // Adds the last page when the form count is not a multiple of 3.
                if (currentForm.Count > 0)
                {
                    ret.Add(currentForm);
                }
            }

            return ret;
        }

    }
}
