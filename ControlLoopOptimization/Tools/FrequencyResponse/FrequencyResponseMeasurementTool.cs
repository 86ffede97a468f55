/*
 * A Windows Forms tool that configures, starts and aborts a frequency response measurement on the
 * selected drive and plots the result it reads back. Configure builds a log-spaced frequency list
 * from the numeric inputs and passes it to the runner. The runner's state change events are
 * marshalled onto the UI thread, where they set the error text and decide which buttons are
 * enabled. Run goes to the thread pool because it blocks. The result button reads unwrapped points
 * from the drive and pairs them, index by index, with the frequencies stored by the last
 * configure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ControlLoopOptimization.Tools.FrequencyResponse
{
    /// <summary>
    /// Configures, runs and aborts a frequency response measurement on one drive through
    /// FrequencyResponseRunner, and shows the unwrapped result (magnitude and phase per frequency).
    /// </summary>
    public partial class FrequencyResponseMeasurementTool : ExtensionForm
    {
        /// <summary>
        /// Passed to LogSampling.LogPoints as the sampling base, while the chart's x axis always
        /// uses Math.Log10.
        /// </summary>
        private const double LOG_BASE = 10;

        /// <summary>
        /// Created in OnSetDevice, and UpdateControls and every handler dereference it, so a device
        /// has to be set before the form is used.
        /// </summary>
        private FrequencyResponseRunner m_runner;
        /// <summary>
        /// Frequencies from the last configure click, null until then; ShowResult indexes it in
        /// parallel with the read points.
        /// </summary>
        private ReadOnlyCollection<double> m_frequencies;
        private Series m_magnitudeSeries;
        private Series m_phaseSeries;
        /// <summary>
        /// True from a configure click until the first state other than Configuring arrives, which
        /// decides whether the error line shows the configuration outcome.
        /// </summary>
        private bool m_configuring;

        public FrequencyResponseMeasurementTool()
        {
            InitializeComponent();

            // The combo boxes are bound to the enum values, which is why btn_configure_Click can
            // cast SelectedItem straight back to each enum type.
            cb_mode.DataSource = Enum.GetValues(typeof(FrequencyResponseMode));
            cb_excitation.DataSource = Enum.GetValues(typeof(ExcitationControlLoopMode));
            cb_amplitudeMode.DataSource = Enum.GetValues(typeof(FrequencyResponseAmplitudeMode));

            // The magnitude (dB) and the phase (degree) over log10 of the frequency, one area each.
            chart1.ChartAreas.Add(new ChartArea("Magnitude"));
            chart1.ChartAreas.Add(new ChartArea("Phase"));
            chart1.ChartAreas["Phase"].AxisY.Minimum = -180;
            chart1.ChartAreas["Phase"].AxisY.Maximum = 180;
            chart1.ChartAreas["Phase"].AxisY.Interval = 90;
            // X values are log10 of the frequency, so an interval of 1 puts one grid line per
            // decade: frequency 10 sits at x = 1 and 100 at x = 2.
            chart1.ChartAreas["Magnitude"].AxisX.Interval = 1;
            chart1.ChartAreas["Phase"].AxisX.Interval = 1;
            chart1.ChartAreas["Magnitude"].AxisX.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            chart1.ChartAreas["Phase"].AxisX.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            chart1.ChartAreas["Phase"].AxisY.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            m_magnitudeSeries = chart1.Series.Add("Magnitude");
            m_magnitudeSeries.ChartArea = "Magnitude";
            m_magnitudeSeries.ChartType = SeriesChartType.Line;
            m_magnitudeSeries.Color = System.Drawing.Color.CornflowerBlue;
            m_magnitudeSeries.BorderWidth = 2;
            m_phaseSeries = chart1.Series.Add("Phase");
            m_phaseSeries.ChartArea = "Phase";
            m_phaseSeries.ChartType = SeriesChartType.Line;
            m_phaseSeries.Color = System.Drawing.Color.OrangeRed;
            m_phaseSeries.BorderWidth = 2;
        }

        protected override void OnSetDevice()
        {
            this.Text = string.Format("Frequency Response Measurement - {0} [ID = {1}]", Device.DeviceType.ToString(), Device.ID);

            // Subscribing here routes every later state change through Status_StateChanged, and
            // the immediate UpdateControls shows the runner's initial state.
            m_runner = new FrequencyResponseRunner(Device as DriveDevice);
            m_runner.Status.StateChanged += Status_StateChanged;
            UpdateControls();
        }

        public override InternalExtensionState CaptureInternalState()
        {
            // The tool keeps no state to persist, so an empty state is returned and
            // LoadInternalState ignores what it is given.
            return new EmptyExtensionState();
        }

        public override void LoadInternalState(InternalExtensionState state)
        {
        }

        public override String InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override String FormExtensionType()
        {
            return typeof(FrequencyResponseMeasurementTool).AssemblyQualifiedName;
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        #region Events

        private void Status_StateChanged(object sender, FrequencyResponseRunState e)
        {
            // The runner raises the event on pool threads and on the status-word event.
            if (Disposing || IsDisposed)
            {
                return;
            }

            if (InvokeRequired)
            {
                // Re-enters this handler asynchronously on the UI thread, so the code below always
                // runs there and the raising thread does not wait for it.
                BeginInvoke(new MethodInvoker(() => { Status_StateChanged(sender, e); }));
                return;
            }

            // An abort is done once the run is back in Ready.
            if (e == FrequencyResponseRunState.Ready && m_runner.Status.AbortRequired)
            {
                m_runner.AbortReset();
            }

            // The runner keeps its last error, so it is shown only for a configuration that
            // failed or a run that went wrong.
            if (m_configuring && e != FrequencyResponseRunState.Configuring)
            {
                // Example: after Configure the runner reports Configuring, then Ready; if
                // Configured is true the line is cleared, otherwise it shows LastErrorString.
                m_configuring = false;
                lbl_error.Text = m_runner.Status.Configured ? string.Empty : m_runner.LastErrorString;
            }
            else if (e == FrequencyResponseRunState.Error)
            {
                lbl_error.Text = m_runner.LastErrorString;
            }

            UpdateControls();
        }

        private void btn_configure_Click(object sender, EventArgs e)
        {
            // Stored as a read-only list so a later result is paired with the frequencies actually
            // configured, even if the inputs have changed since.
            m_frequencies = new ReadOnlyCollection<double>(LogSampling.LogPoints(LOG_BASE, (double)nu_startFrequency.Value, (double)nu_endFrequency.Value, (int)nu_points.Value).ToList());

            FrequencyResponseConfiguration configuration = new FrequencyResponseConfiguration();
            configuration.Mode = (FrequencyResponseMode)cb_mode.SelectedItem;
            configuration.ControlLoopMode = (ExcitationControlLoopMode)cb_excitation.SelectedItem;
            configuration.AmplitudeMode = (FrequencyResponseAmplitudeMode)cb_amplitudeMode.SelectedItem;
            configuration.Amplitude = (float)nu_amplitude.Value;
            configuration.Frequencies = m_frequencies;

            // Set before Configure, because state events for this configuration can arrive during
            // or right after the call and the handler needs the flag.
            m_configuring = true;
            lbl_error.Text = string.Empty;
            m_runner.Configure(configuration);
        }

        private void btn_run_Click(object sender, EventArgs e)
        {
            // Run waits for Operation Enabled, so it runs off the UI thread.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                // Only a false return is handled here; a successful run is reported through the
                // StateChanged events. The error is posted to the UI thread because this code runs
                // on a pool thread.
                if (!m_runner.Run())
                {
                    BeginInvoke(new MethodInvoker(() =>
                    {
                        lbl_error.Text = m_runner.LastErrorString;
                        UpdateControls();
                    }));
                }
            });
        }

        private void btn_abort_Click(object sender, EventArgs e)
        {
            // The abort finishes in Status_StateChanged, which calls AbortReset once the state
            // returns to Ready.
            m_runner.Abort();
            UpdateControls();
        }

        private void btn_result_Click(object sender, EventArgs e)
        {
            // A new unwrapper reads the data from the drive on the UI thread on each click.
            FreqResponsePoint[] points = new FrequencyResponseUnwrapper(Device as DriveDevice).GetUnwrappedData();
            ShowResult(points);
        }

        private void FrequencyResponseMeasurementTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_runner != null)
            {
                // Detaching keeps the runner from raising events into a closed form.
                m_runner.Status.StateChanged -= Status_StateChanged;
            }
        }

        #endregion

        private void UpdateControls()
        {
            FrequencyResponseRunState state = m_runner.Status.State;
            bool configured = m_runner.Status.Configured;

            // Configure is offered in Ready or Offline, run only in Ready after a successful
            // configure, and result only while Acquiring.
            btn_configure.Enabled = state == FrequencyResponseRunState.Ready || state == FrequencyResponseRunState.Offline;
            btn_run.Enabled = state == FrequencyResponseRunState.Ready && configured;
            btn_abort.Enabled = state == FrequencyResponseRunState.Running || state == FrequencyResponseRunState.Acquiring || state == FrequencyResponseRunState.Error;
            btn_result.Enabled = state == FrequencyResponseRunState.Acquiring;

            lbl_state.Text = string.Format("State: {0}{1}", state, configured ? " (configured)" : string.Empty);
        }

        /// <summary>
        /// Plots and lists the points; point i belongs to the i-th configured frequency. An empty
        /// result (read failure) is reported in the error line.
        /// </summary>
        private void ShowResult(FreqResponsePoint[] points)
        {
            m_magnitudeSeries.Points.Clear();
            m_phaseSeries.Points.Clear();
            lv_result.Items.Clear();

            // A length mismatch counts as a failure too, since pairing points with frequencies by
            // index would misalign them.
            if (points.Length == 0 || m_frequencies == null || points.Length != m_frequencies.Count)
            {
                lbl_error.Text = "No frequency response data could be read from the drive.";
                return;
            }

            for (int i = 0; i < points.Length; i++)
            {
                double frequency = m_frequencies[i];
                // Converts the magnitude to dB: 0.5 gives about -6.02 dB and 10 gives 20 dB; a
                // magnitude of 0 gives negative infinity.
                double magnitudeDb = 20 * Math.Log10(points[i].magnitude);
                // Radians to degrees: a phase of π/2 gives 90.
                double phaseDeg = points[i].phase * 180 / Math.PI;

                m_magnitudeSeries.Points.Add(new DataPoint(Math.Log10(frequency), magnitudeDb));
                m_phaseSeries.Points.Add(new DataPoint(Math.Log10(frequency), phaseDeg));

                // Invariant culture keeps the decimal point the same in every locale; the columns
                // are frequency, magnitude in dB and phase in degrees.
                lv_result.Items.Add(new ListViewItem(new[]
                {
                    frequency.ToString("0.###", CultureInfo.InvariantCulture),
                    magnitudeDb.ToString("0.00", CultureInfo.InvariantCulture),
                    phaseDeg.ToString("0.0", CultureInfo.InvariantCulture)
                }));
            }
            // Clears any error left over from an earlier failed read once the plot succeeds.
            lbl_error.Text = string.Empty;
        }
    }
}
