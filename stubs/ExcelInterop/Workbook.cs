// Stand-in for Excel's interop assembly (Excel is a host program and NuGet does not serve the
// assembly): only the members the program calls; written cells are kept in memory, nothing is opened.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A workbook and its worksheets
    /// </summary>
    public class Workbook
    {
        private Sheets m_worksheets = new Sheets();

        public Sheets Worksheets {
            get { return m_worksheets; }
        }
    }
}
