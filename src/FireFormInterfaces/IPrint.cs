using System.Collections.Generic;
using System.IO;

namespace FireFormInterfaces
{
    /// <summary>
    /// A print class of one form and template, found by its FormType, FormYear and Print attributes.
    /// </summary>
    public interface IPrint
    {
        Stream PrintToPDF(List<object> forms, PrintParameters parameters);

        void Print(List<object> forms, PrintParameters parameters);
    }
}
