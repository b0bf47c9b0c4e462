// Stand-in for Excel's interop assembly (Excel is a host program and NuGet does not serve the
// assembly): only the members the program calls; written cells are kept in memory, nothing is opened.
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The Excel application
    /// </summary>
    public class Application
    {
        private Workbooks m_workbooks = new Workbooks();
        private bool m_visible;

        public bool Visible {
            get { return m_visible; }
            set { m_visible = value; }
        }

        public Workbooks Workbooks {
            get { return m_workbooks; }
        }
    }
}
