// Stand-in for Excel's interop assembly (Excel is a host program and NuGet does not serve the
// assembly): only the members the program calls; written cells are kept in memory, nothing is opened.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// One cell of a worksheet
    /// </summary>
    public class Range
    {
        private Dictionary<string, object> m_cells;
        private string m_address;

        internal Range(Dictionary<string, object> _cells, string _address) {
            m_cells = _cells;
            m_address = _address;
        }

        public object Value2 {
            get {
                object value;
                m_cells.TryGetValue(m_address, out value);
                return value;
            }
            set { m_cells[m_address] = value; }
        }
    }
}
