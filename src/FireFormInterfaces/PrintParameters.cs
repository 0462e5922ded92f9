using System.Collections.Generic;
using System.Drawing;

namespace FireFormInterfaces
{
    public class PrintParameters
    {
        public enum FormKindEnum
        {
            Continuous,
            EveryRecipientOnItsOwnPage
        }

        public enum PrintTypeEnum
        {
            ActualSize,
            FitToPage
        }

        public FormKindEnum FormKind { get; set; }

        public PrintTypeEnum PrintType { get; set; }

        public bool IsDraft { get; set; }

        /// <summary>
        /// Fields joined to every form, such as the filer's "FilerNameAddress1" and "FilerTIN1".
        /// </summary>
        public List<FieldData> DefaultData { get; set; } = new List<FieldData>();

        /// <summary>
        /// Moves the printed content right (X) and down (Y), in points. Print only.
        /// </summary>
        public PointF PrePrintedOffset { get; set; }

        /// <summary>
        /// Grows the printed content in width and height, in points. Print only.
        /// </summary>
        public SizeF PrePrintedSizeOffset { get; set; }
    }
}
