using System.Collections.Generic;
using System.Globalization;
using FireFormInterfaces;
using FireFormInterfaces.Forms2023;

namespace FireFormData.Forms2023
{
    /// <summary>
    /// The data of one 1098-T recipient.
    /// </summary>
    public class _1098_T : I_1098_T
    {
        public string StudentTIN { get; set; }
        public string StudentName { get; set; }
        public string StreetAddress { get; set; }
        public string CityStateZip { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>Payments received for qualified tuition and related expenses.</summary>
        public decimal Box1 { get; set; }
        /// <summary>Adjustments made for a prior year.</summary>
        public decimal Box4 { get; set; }
        /// <summary>Scholarships or grants.</summary>
        public decimal Box5 { get; set; }
        /// <summary>Adjustments to scholarships or grants for a prior year.</summary>
        public decimal Box6 { get; set; }
        /// <summary>Box 1 includes amounts for an academic period beginning January - March 2024.</summary>
        public bool Box7 { get; set; }
        /// <summary>At least half-time student.</summary>
        public bool Box8 { get; set; }
        /// <summary>Graduate student.</summary>
        public bool Box9 { get; set; }
        /// <summary>Insurance contract reimbursement or refund.</summary>
        public decimal Box10 { get; set; }

        /// <summary>
        /// One entry per property, named after it with a trailing "#" that the print classes
        /// replace by the slot number. Amounts read "1,234.50" and a zero amount is empty; a
        /// checked box is "X", and an unset text is empty.
        /// </summary>
        public List<FieldData> ToFieldData()
        {
            var ret = new List<FieldData>();
            foreach (var property in GetType().GetProperties())
            {
                var value = property.GetValue(this);
                string text;
                if (value is decimal amount)
                {
                    text = amount == 0 ? "" : amount.ToString("N2", CultureInfo.InvariantCulture);
                }
                else if (value is bool check)
                {
                    text = check ? "X" : "";
                }
                else
                {
                    text = (string)value ?? "";
                }
                ret.Add(new FieldData { Name = property.Name + "#", Value = text });
            }
            return ret;
        }
    }
}
