/*
 * Shows the progress of a device search that reports through UpdateState, and lets the user cancel
 * it. Each report is applied to the controls on the UI thread, which lists the found IDs inside
 * the configured range. The form closes itself on Success or Error. The first report supplies the
 * shared state object, which carries a cancel request back to the search.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows.Forms;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Util;

#endregion

namespace Dorrevia.Toolbox.Dialogs
{
    public partial class DeviceSearchForm : Form
    {

        private DeviceConnectionState state;
        /// <summary>
        /// Volatile because the cancel button sets it and UpdateState reads it, and UpdateState
        /// hands its UI work to BeginInvoke.
        /// </summary>
        private volatile bool m_cancel;
        private UInt32 rangeFromId;
        private UInt32 rangeToId;

        public DeviceSearchForm()
            : this(1u, 239u)
        {
 
        }
        public DeviceSearchForm(UInt32 rangeFromId, UInt32 rangeToId)
        {
            InitializeComponent();
            this.rangeFromId = rangeFromId;
            this.rangeToId = rangeToId;
            
        }

        public void UpdateState(IAsyncResult result)
        {
            DeviceConnectionStatusResult res = result as DeviceConnectionStatusResult;
            if (res == null)
            {
                return;
            }
            
            if (state == null)
            {
                state = res.State;
                // A cancel clicked before the first report reaches the state here.
                state.Cancel = m_cancel;
            }
            

            try
            {

                // If the form is already disposed, this call throws and the catch ignores it.
                this.BeginInvoke(new MethodInvoker(
                    delegate()
                    {
                        // Clamped to the bar's range: with Maximum 100, a Progress of 120 shows
                        // 100 and -5 shows 0.
                        progress.Value = Math.Max(0, Math.Min(progress.Maximum, res.State.Progress));
                        
                        if (state.SuccessfulIds.Count() > 0)
                        {
                            // Only IDs inside the range are listed: with range 1..239 and found
                            // IDs 5 and 300, the label shows {5}.
                            lbl_statusInfo.Text = "Found node IDs: {" + String.Join(", ", 
                                (from id in state.SuccessfulIds where id >= rangeFromId && id <= rangeToId select id.ToString()).ToArray()) + "}";
                        }
                        else
                        {
                            lbl_statusInfo.Text = String.Empty;
                        }

                        lbl_additionalInfo.Text = res.State.AdditionalInfoString;

                        if (res.State.LineIndex == 0)
                            lbl_searching.Text = "Searching for devices in central line...";
                        else
                            lbl_searching.Text = "Searching for devices in decentral line...";
                        lbl_searching.Text = res.State.OperationTypeMessage;
                        lbl_additionalInfo.Text = res.State.Operation.GetDescription() ;
                            

                        if (res.State.State == enumDeviceConnectionState.Success || res.State.State == enumDeviceConnectionState.Error)
                        {
                            this.Close();
                        }
                    }
                    ));
            }
            catch {
                //ignore, form is disposed
            }
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            try {
                m_cancel = true;
                // While state is still null, this line throws and the catch skips the label and
                // animation changes. m_cancel is set first, so the cancel still reaches the state
                // in UpdateState.
                state.Cancel = true;
                lbl_searching.Text = "Cancelling search...";
                pb_searchAnimation.Enabled = false;
            }
            catch { }
        }

        private void DeviceSearchForm_Shown(object sender, EventArgs e)
        {
            // Closes at once if a cancel was already requested or the search had left Running
            // before the form was shown.
            if (m_cancel == true || (state != null && state.State != enumDeviceConnectionState.Running))
            {
                Close();
            }
        }

    }
}
