using System;

namespace FireFormInterfaces
{
    /// <summary>
    /// The form a print class prints, e.g. "1098-T".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormTypeAttribute : Attribute
    {
        public FormTypeAttribute(string formType)
        {
            FormType = formType;
        }

        public string FormType { get; }
    }
}
