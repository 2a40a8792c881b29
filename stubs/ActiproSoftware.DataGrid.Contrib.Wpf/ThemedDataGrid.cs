// Stand-in for a third-party themed data grid: a plain WPF DataGrid, which the grids of the
// plug-in use for editing rows.
namespace ActiproSoftware.Windows.Controls.DataGrid
{
    public class ThemedDataGrid : System.Windows.Controls.DataGrid
    {
    }
}
