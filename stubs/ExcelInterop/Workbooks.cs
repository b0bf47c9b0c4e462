// Stand-in for Excel's interop assembly (Excel is a host program and NuGet does not serve the
// assembly): only the members the program calls; written cells are kept in memory, nothing is opened.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The open workbooks of an application
    /// </summary>
    public class Workbooks
    {
        private List<Workbook> m_workbooks = new List<Workbook>();

        /// <summary>
        /// Adds a workbook with one worksheet; a template is not read.
        /// </summary>
        public Workbook Add(object Template) {
            Workbook workbook = new Workbook();
            m_workbooks.Add(workbook);
            return workbook;
        }
    }
}
