/*
 * Gives the user buttons that send node-state commands (reset communication, reset device, enter
 * pre-operational, start, stop) to the form's single device through BusManager, addressed by the
 * device's ID. OnSetDevice puts the device name in the title, subscribes to the device's online
 * and offline events, and removes those subscriptions when the form closes. While the device is
 * not online every button is disabled. The form saves no state of its own.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    public partial class NMTSubTool : ExtensionForm
    {
        public NMTSubTool()
        {
            InitializeComponent();
        }

        protected override void ConfigureHelpProvider(ToolboxHelp.SubtoolHelpProvider provider)
        {
            provider.HelpNamespace = Path.Combine(MainForm.ApplicationFolder, HelpNamespace);
            provider.SetShowHelp(this, true);
        }

        protected override string HelpNamespace
        {
            get { return @"Help\ExtensionSet1.chm"; }
        }

        protected override string HelpKeyword
        {
            get { return @"NMT Tool"; }
        }

        protected override void OnSetDevice()
        {
            Text += string.Format(" - {0}", Device.ToString());
            Device.GoneOnline += Device_GoneOnline;
            Device.GoneOffline += Device_GoneOffline;
            // Captured in a local so the close handler unsubscribes from the same device object
            // that was subscribed to, even if Device changes later.
            var device = Device;
            FormClosed += (s, args) =>
            {
                device.GoneOnline -= Device_GoneOnline;
                device.GoneOffline -= Device_GoneOffline;
            };
            
            // The events report only changes, so the current state is applied here; the buttons
            // start enabled, so only the offline case needs handling.
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
                Device_GoneOffline(this, null);
        }

        void Device_GoneOffline(object sender, EventArgs e)
        {
            // The events may be raised off the UI thread; BeginInvoke posts the same call to the
            // UI thread without blocking the sender, and that second call reaches the loop.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Device_GoneOffline(sender, e)));
                return;
            }
            foreach (var c in Controls)
                ((Control)c).Enabled = false;
        }

        void Device_GoneOnline(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => Device_GoneOnline(sender, e)));
                return;
            }
            foreach (var c in Controls)
                ((Control)c).Enabled = true;
        }

        /// <summary>
        /// There is nothing to persist, so the shared empty state is returned and InternalStateType
        /// names its type.
        /// </summary>
        public override InternalExtensionState CaptureInternalState()
        {
            return EmptyExtensionState.Instance;
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return typeof(NMTSubTool).AssemblyQualifiedName;
        }

        /// <summary>
        /// Each handler sends one command for Device.ID and checks no result.
        /// </summary>
        private void btnResetComm_Click(object sender, EventArgs e)
        {
            BusManager.Instance.ResetCommunication(Device.ID);
        }

        private void btnResetDev_Click(object sender, EventArgs e)
        {
            BusManager.Instance.ResetRemoteNode(Device.ID);
        }

        private void btnEnterPreOp_Click(object sender, EventArgs e)
        {
            BusManager.Instance.EnterPreOperational(Device.ID);
        }

        private void btnStartAll_Click(object sender, EventArgs e)
        {
            BusManager.Instance.StartRemoteNode(Device.ID);
        }

        private void btnStopAll_Click(object sender, EventArgs e)
        {
            BusManager.Instance.StopRemoteNode(Device.ID);
        }
    }
}
