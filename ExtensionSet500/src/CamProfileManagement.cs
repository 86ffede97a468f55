/*
 * Builds one tab page per CAM profile slot, each holding a CamProfileControl; once a device is
 * set, it hands every control its slot index and the device as a DriveDevice. Help and captured
 * state stay empty.
 */
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// Shows the eight CAM profile slots of a drive, one CamProfileControl per slot.
    /// </summary>
    public partial class CamProfileManagement : ExtensionForm
    {
        /// <summary>
        /// Number of CAM profile slots a drive holds.
        /// </summary>
        private const int ProfileCount = 8;

        /// <summary>
        /// Filled by InitializeComponent with ProfileCount controls, in tab order.
        /// </summary>
        private CamProfileControl[] m_profileControls;

        public CamProfileManagement()
        {
            // Must run before OnSetDevice, which indexes m_profileControls.
            InitializeComponent();
        }

        protected override void OnSetDevice()
        {
            Text = "CAM Profile Management [ID = " + Device.ID.ToString() + "]";

            for (int i = 0; i < m_profileControls.Length; i++)
            {
                // Index follows tab order: the "Profile 1" tab gets index 0.
                m_profileControls[i].ProfileIndex = i;
                // The as cast gives null, not an exception, when the device is no DriveDevice.
                m_profileControls[i].Device = Device as DriveDevice;
            }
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
        /// The type returned here must match the one InternalStateType names.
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
