/*
 * Shows a fixed, read-only text about the touch probe trigger window in a small tool window,
 * titled with the device ID once a device is set. It offers no help entry and keeps no state of
 * its own to save.
 */
using System.Windows.Forms;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Explains the trigger window of the touch probe configuration; opened from its window
    /// settings.
    /// </summary>
    public partial class TouchProbeInfo : ExtensionForm
    {
        public TouchProbeInfo()
        {
            InitializeComponent();
        }

        protected override void OnSetDevice()
        {
            Text = "Touch Probe Window [ID = " + Device.ID.ToString() + "]";
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        protected override string HelpKeyword
        {
            get { return string.Empty; }
        }

        protected override string HelpNamespace
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Nothing is captured; the empty state matches the type that InternalStateType reports.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState();
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return this.GetType().AssemblyQualifiedName;
        }
    }
}
