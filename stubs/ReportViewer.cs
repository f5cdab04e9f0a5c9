// Stand-in for Microsoft ReportViewer for WinForms (Microsoft.Reporting.WinForms), which NuGet here
// does not serve. It is a renderer, so it is not rebuilt: the control keeps the report definition
// path, parameters and data sources the program hands it and draws nothing of the report.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum PageCountMode
    {
        Estimate,
        Actual
    }

    public class ReportViewer : Control
    {
        public ReportViewer()
        {
            LocalReport = new LocalReport();
        }

        public LocalReport LocalReport { get; private set; }

        public PageCountMode PageCountMode { get; set; }

        public void RefreshReport()
        {
            Invalidate();
        }
    }

    public class LocalReport
    {
        private readonly Dictionary<string, ReportParameter> parameters = new Dictionary<string, ReportParameter>();

        public LocalReport()
        {
            DataSources = new Collection<ReportDataSource>();
        }

        public string ReportPath { get; set; }

        public bool EnableExternalImages { get; set; }

        public Collection<ReportDataSource> DataSources { get; private set; }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parameter in parameters)
            {
                this.parameters[parameter.Name] = parameter;
            }
        }

        public void ReleaseSandboxAppDomain()
        {
        }
    }

    public class ReportParameter
    {
        public ReportParameter()
        {
            Values = new StringCollection();
        }

        public ReportParameter(string name, string value)
            : this()
        {
            Name = name;
            Values.Add(value);
        }

        public string Name { get; set; }

        public StringCollection Values { get; private set; }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
