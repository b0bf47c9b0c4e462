// Stand-in for Excel's interop assembly (Excel is a host program and NuGet does not serve the
// assembly): only the members the program calls; written cells are kept in memory, nothing is opened.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The worksheets of a workbook, counted from 1
    /// </summary>
    public class Sheets
    {
        private List<Worksheet> m_sheets = new List<Worksheet>();

        public Sheets() {
            m_sheets.Add(new Worksheet("Sheet1"));
        }

        public object this[object Index] {
            get { return m_sheets[(int)Index - 1]; }
        }

        /// <summary>
        /// Adds one worksheet after After when given, else before Before, else first.
        /// </summary>
        public object Add(object Before, object After, object Count, object Type) {
            Worksheet sheet = new Worksheet("Sheet" + (m_sheets.Count + 1));
            int index = 0;
            if (After is Worksheet) {
                index = m_sheets.IndexOf((Worksheet)After) + 1;
            }
            else if (Before is Worksheet) {
                index = m_sheets.IndexOf((Worksheet)Before);
            }
            m_sheets.Insert(index, sheet);
            return sheet;
        }
    }
}
