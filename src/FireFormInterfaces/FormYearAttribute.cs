using System;

namespace FireFormInterfaces
{
    /// <summary>
    /// The tax year of the form a print class prints.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FormYearAttribute : Attribute
    {
        public FormYearAttribute(int year)
        {
            Year = year;
        }

        public int Year { get; }
    }
}
