/*
 * Prints the forms of a JSON file through a print class chosen by its template name, either to the
 * printer or into a PDF file. Main first resolves the class, then reads the JSON, then hands the
 * forms and parameters to IPrint. Any failure, including missing arguments, is written to standard
 * error and ends with exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using FireFormData.Forms2023;
using FireFormInterfaces;
using FireFormPDF;

namespace Print1098T
{
    /// <summary>
    /// The host's part: picks the print class by its attributes and prints the forms of a JSON file.
    /// Usage: Print1098T &lt;[Print] name&gt; &lt;input.json&gt; &lt;out.pdf | --print&gt;
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The JSON root, with an object holding Parameters and Forms; enums in Parameters may be
        /// written as names.
        /// </summary>
        public class Input
        {
            public PrintParameters Parameters { get; set; }
            public List<_1098_T> Forms { get; set; }
        }

        public static int Main(string[] args)
        {
            try
            {
                var print = (IPrint)Activator.CreateInstance(FindPrintClass(args[0]));
                var options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
                var input = JsonSerializer.Deserialize<Input>(File.ReadAllText(args[1]), options);
                // IPrint takes untyped objects, so the typed list is widened to a List of object.
                var forms = input.Forms.Cast<object>().ToList();
                if (args[2] == "--print")
                {
                    print.Print(forms, input.Parameters);
                }
                else
                {
                    // Both streams are disposed even if CopyTo throws, so the output file is
                    // closed on failure.
                    using (var pdf = print.PrintToPDF(forms, input.Parameters))
                    using (var output = File.Create(args[2]))
                    {
                        pdf.CopyTo(output);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                // Only the message is shown; the stack trace is dropped.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        /// <summary>
        /// The 1098-T (2023) print class whose Print attribute names the template.
        /// </summary>
        public static Type FindPrintClass(string templateName)
        {
            // GetCustomAttribute gives null for a missing attribute, so a class lacking any of the
            // three never matches. If several match, the first in GetTypes order wins.
            var found = typeof(Generate).Assembly.GetTypes().FirstOrDefault(t => typeof(IPrint).IsAssignableFrom(t)
                && t.GetCustomAttribute<FormTypeAttribute>()?.FormType == "1098-T"
                && t.GetCustomAttribute<FormYearAttribute>()?.Year == 2023
                && t.GetCustomAttribute<PrintAttribute>()?.TemplateName == templateName);
            return found ?? throw new Exception("No 1098-T 2023 print class for " + templateName);
        }
    }
}
