// Stand-in for Microsoft.Reporting.WinForms (the ReportViewer control), which is not available on Mono.
// RefreshReport reads the .rdlc (from ReportPath, else the embedded resource of the entry assembly),
// then shows the report's title and, for each data set, a grid whose columns are the data set's fields,
// filled from the ReportDataSource of that name. A subreport raises SubreportProcessing and shows the
// data sources that the handler adds, the same way.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource() { }

        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
        public ReportDataSource this[string name]
        {
            get { return this.FirstOrDefault(d => d.Name == name); }
        }
    }

    public class SubreportProcessingEventArgs : EventArgs
    {
        public SubreportProcessingEventArgs(string reportPath)
        {
            ReportPath = reportPath;
            DataSources = new ReportDataSourceCollection();
        }

        public string ReportPath { get; private set; }
        public ReportDataSourceCollection DataSources { get; private set; }
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    public class LocalReport
    {
        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public ReportDataSourceCollection DataSources { get; private set; }
        public string ReportPath { get; set; }
        public string ReportEmbeddedResource { get; set; }
        public event SubreportProcessingEventHandler SubreportProcessing;

        internal XDocument Load(string name)
        {
            if (!string.IsNullOrEmpty(ReportPath))
            {
                string path = name == null ? ReportPath : Path.Combine(Path.GetDirectoryName(ReportPath.Replace('\\', Path.DirectorySeparatorChar)), name + ".rdlc");
                return XDocument.Load(path.Replace('\\', Path.DirectorySeparatorChar));
            }
            string resource = name == null ? ReportEmbeddedResource : ReportEmbeddedResource.Substring(0, ReportEmbeddedResource.LastIndexOf('.', ReportEmbeddedResource.Length - 6) + 1) + name + ".rdlc";
            Stream stream = Assembly.GetEntryAssembly().GetManifestResourceStream(resource);
            if (stream == null)
            {
                throw new InvalidOperationException("The report definition for report '" + resource + "' has not been specified");
            }
            return XDocument.Load(stream);
        }

        internal ReportDataSourceCollection OnSubreportProcessing(string name)
        {
            var args = new SubreportProcessingEventArgs(name);
            if (SubreportProcessing != null)
            {
                SubreportProcessing(this, args);
            }
            return args.DataSources;
        }
    }

    public class ServerReport
    {
        public Uri ReportServerUrl { get; set; }
    }

    public class ReportViewer : UserControl
    {
        public ReportViewer()
        {
            LocalReport = new LocalReport();
            ServerReport = new ServerReport();
            AutoScroll = true;
        }

        public LocalReport LocalReport { get; private set; }
        public ServerReport ServerReport { get; private set; }

        public void RefreshReport()
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            // Loading and filling happen here, synchronously on the calling thread, whereas the
            // real control processes the report in the background and signals the end through its
            // RenderingComplete event.
            Show(panel, LocalReport.Load(null), LocalReport.DataSources);
            Controls.Clear();
            Controls.Add(panel);
        }

        private void Show(FlowLayoutPanel panel, XDocument report, ReportDataSourceCollection sources)
        {
            XNamespace ns = report.Root.Name.Namespace;
            // Of the report's items, only text boxes named Title are shown, as the literal text of
            // their values, whereas the real control renders every report item and evaluates the
            // expressions in them.
            foreach (XElement title in report.Descendants(ns + "Textbox").Where(t => (string)t.Attribute("Name") == "Title"))
            {
                panel.Controls.Add(new Label { Text = string.Concat(title.Descendants(ns + "Value").Select(v => v.Value)), AutoSize = true, Font = new System.Drawing.Font(Font.FontFamily, 14f) });
            }
            foreach (XElement dataSet in report.Descendants(ns + "DataSet"))
            {
                var grid = new DataGridView { Name = (string)dataSet.Attribute("Name"), ReadOnly = true, AllowUserToAddRows = false, Width = 1200, Height = 300 };
                var fields = dataSet.Descendants(ns + "Field").Select(f => new { Name = (string)f.Attribute("Name"), Data = (string)f.Element(ns + "DataField") }).ToList();
                foreach (var field in fields)
                {
                    grid.Columns.Add(field.Name, field.Name);
                }
                ReportDataSource source = sources[grid.Name];
                if (source != null && source.Value != null)
                {
                    var list = ((IListSource)(source.Value as IListSource ?? new ListSourceOf(source.Value))).GetList();
                    foreach (object item in list)
                    {
                        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
                        grid.Rows.Add(fields.Select(f => properties[f.Data] == null ? null : properties[f.Data].GetValue(item)).ToArray());
                    }
                }
                panel.Controls.Add(grid);
            }
            foreach (XElement subreport in report.Descendants(ns + "Subreport"))
            {
                string name = (string)subreport.Element(ns + "ReportName");
                Show(panel, LocalReport.Load(name), LocalReport.OnSubreportProcessing(name));
            }
        }

        private class ListSourceOf : IListSource
        {
            private readonly object value;

            public ListSourceOf(object value)
            {
                this.value = value;
            }

            public bool ContainsListCollection { get { return false; } }

            public System.Collections.IList GetList()
            {
                return value as System.Collections.IList ?? ((System.Collections.IEnumerable)value).Cast<object>().ToList();
            }
        }
    }
}
