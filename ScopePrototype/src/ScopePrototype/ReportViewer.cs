/*
 * Builds a window around a report viewer control that is loaded by reflection during construction,
 * so the code needs no compile-time reference to it and its absence shows up as an exception from
 * the constructor. The Set and Add methods only store the device, version, comment, image file
 * path, trace settings and data, marker settings and signals in fields; each call replaces the
 * earlier value.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.TraceControl;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// Report window of the Scope. It hosts the Microsoft Report Viewer control, which comes with
    /// the Report Viewer runtime; without that runtime the constructor throws and the Scope tells
    /// the user the runtime is missing.
    /// </summary>
    internal class ReportViewer : Form
    {
        private const string VIEWER_ASSEMBLY = "Microsoft.ReportViewer.WinForms, Version=11.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91";
        private const string VIEWER_TYPE = "Microsoft.Reporting.WinForms.ReportViewer";

        private Device m_device;
        private string m_scopeVersion;
        private string m_comments;
        private string m_imageFile;
        private TraceSettings m_traceSettings;
        private TraceData m_traceData;
        private int m_firstMarker;
        private int m_secondMarker;
        private string m_markerDelta;
        private string m_resolution;
        private SignalChooser[] m_signals;

        /// <exception cref="System.IO.FileNotFoundException">The Report Viewer runtime is not installed.</exception>
        public ReportViewer()
        {
            // Loading by full display name binds to exactly that assembly identity; when it cannot
            // be found, Assembly.Load throws FileNotFoundException, the exception named on the
            // constructor.
            Assembly viewerAssembly = Assembly.Load(VIEWER_ASSEMBLY);
            // GetType with throwOnError true throws instead of returning null when the type is
            // missing. The cast fails unless the created object is a WinForms control.
            // Activator.CreateInstance uses the type's public parameterless constructor.
            Control viewer = (Control)Activator.CreateInstance(viewerAssembly.GetType(VIEWER_TYPE, true));
            viewer.Dock = DockStyle.Fill;
            this.Controls.Add(viewer);
            this.ClientSize = new Size(800, 600);
            this.Text = "Scope report";
        }

        public void SetDevice(Device device)
        {
            m_device = device;
        }

        public void SetScopeVersion(string version)
        {
            m_scopeVersion = version;
        }

        public void SetComments(string comments)
        {
            m_comments = comments;
        }

        public void SetScopeImage(string imageFile)
        {
            m_imageFile = imageFile;
        }

        public void SetTraceSettings(TraceControl traceControl, TraceSettings settings)
        {
            m_traceSettings = settings;
        }

        public void SetTraceData(TraceControl traceControl, TraceData data)
        {
            m_traceData = data;
        }

        public void SetChartSettings(int firstMarker, int secondMarker, string markerDelta, string resolution)
        {
            m_firstMarker = firstMarker;
            m_secondMarker = secondMarker;
            m_markerDelta = markerDelta;
            m_resolution = resolution;
        }

        public void AddSignals(SignalChooser[] signals)
        {
            m_signals = signals;
        }
    }
}
