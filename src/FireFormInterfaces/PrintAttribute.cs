using System;

namespace FireFormInterfaces
{
    /// <summary>
    /// The file name of the template a print class fills.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrintAttribute : Attribute
    {
        public PrintAttribute(string templateName)
        {
            TemplateName = templateName;
        }

        public string TemplateName { get; }
    }
}
