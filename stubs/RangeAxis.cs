// Stand-in for RangeAxis of the WPF Toolkit's charting (System.Windows.Controls.DataVisualization.Charting),
// which NuGet here does not serve. The program names it in one handler and draws its graphs with the
// WinForms chart, so only the member it sets is here.
namespace System.Windows.Controls.DataVisualization.Charting
{
    public abstract class RangeAxis : Control
    {
        public bool ShowGridLines { get; set; }
    }
}
