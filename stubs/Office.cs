// Stand-in for the Office interop assemblies (Microsoft.Office.Interop.Excel and .Word). Office is a
// host program that is not rebuilt here: these types only let the program's code compile and run;
// nothing creates a running Office behind them.
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public void Quit()
        {
        }
    }

    public class Workbook
    {
    }
}

namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
    }
}
