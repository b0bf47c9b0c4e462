// Stand-in for Excel's interop assembly (Excel is a host program and NuGet does not serve the
// assembly): only the members the program calls; written cells are kept in memory, nothing is opened.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A worksheet whose cells are kept by address, e.g. "B3"
    /// </summary>
    public class Worksheet
    {
        private Dictionary<string, object> m_cells = new Dictionary<string, object>();
        private string m_name;

        internal Worksheet(string _name) {
            m_name = _name;
        }

        public string Name {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// The cell at Cell1; a second corner is not read.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2) {
            return new Range(m_cells, (string)Cell1);
        }
    }
}
