using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Configuration and status of the drive's two touch probes, side by side.
    /// </summary>
    public partial class TouchProbeSubtool : ExtensionForm
    {
        public TouchProbeSubtool()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The probe indexes are set in the designer, so each panel knows its probe before
        /// Initialize runs. Each status panel follows its configuration panel.
        /// </summary>
        protected override void OnSetDevice()
        {
            Text = "Touch Probe [ID = " + Device.ID.ToString() + "]";

            DriveDevice drive = Device as DriveDevice;
            touchProbeConfig1.Initialize(drive);
            touchProbeConfig2.Initialize(drive);
            touchProbeStatus1.Initialize(drive);
            touchProbeStatus2.Initialize(drive);
            touchProbeStatus1.TouchProbeConfig = touchProbeConfig1;
            touchProbeStatus2.TouchProbeConfig = touchProbeConfig2;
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
