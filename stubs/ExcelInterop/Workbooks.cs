// Stand-in for Excel's interop assembly (Excel is a host program and NuGet does not serve the
// assembly): only the members the program calls; written cells are kept in memory, nothing is opened.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The open workbooks of an application
    /// </summary>
    public class Workbooks
    {
        /// <summary>
        /// Adds a workbook with one worksheet; a template is not read.
        /// </summary>
        public Workbook Add(object Template) {
            return new Workbook();
        }
    }
}
