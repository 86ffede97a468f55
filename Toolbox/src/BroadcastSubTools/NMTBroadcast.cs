/*
 * Gives the user five buttons that each send one NMT command to every node on the bus at once.
 * Each click handler passes a display name and a BusManager method to Broadcast. Broadcast first
 * checks that the bus is online, then runs the method with node ID 0 on a pool thread and logs a
 * line to the output window. The form keeps no state of its own beyond the parent form, so it
 * reports an empty extension state.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.BroadcastSubTools
{
    /// <summary>
    /// Sends an NMT command to all nodes of the connected network at once (node ID 0).
    /// </summary>
    internal class NMTBroadcast : ExtensionForm
    {
        /// <summary>
        /// The NMT address of all nodes.
        /// </summary>
        private const byte ALL_NODES = 0;

        private readonly MainForm m_parentForm;

        public NMTBroadcast(MainForm parentForm)
        {
            m_parentForm = parentForm;
            InitializeComponent();
        }

        /// <summary>
        /// Sends the command on a pool thread so the bus call does not block the window.
        /// </summary>
        private void Broadcast(string commandName, Action<byte> command)
        {
            // This check runs on the UI thread before any work is queued; when offline nothing is
            // sent or logged, and only the message box appears.
            if (BusManager.Instance.OnlineState != OnlineState.online)
            {
                // The parent form is passed as the owner of the message box, so it opens in front
                // of the main window.
                MessageBox.Show(m_parentForm, "Connect to a network first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The command runs on a pool thread and nothing is marshalled back to the form, so the
            // window stays responsive while the bus call blocks.
            ThreadPool.QueueUserWorkItem(o =>
            {
                command(ALL_NODES);
                // This line is written from the pool thread, and only after the command has
                // returned.
                StandardOutput.WriteLine(OutputType.Information, LoggingLevel.HighLevel, "NMT broadcast: {0} sent to all nodes.", commandName);
            });
        }

        private void btn_start_Click(object sender, EventArgs e)
        {
            // The method group converts to Action<byte>, and Broadcast always passes ALL_NODES as
            // that byte.
            Broadcast("Start remote node", BusManager.Instance.StartRemoteNode);
        }

        private void btn_stop_Click(object sender, EventArgs e)
        {
            Broadcast("Stop remote node", BusManager.Instance.StopRemoteNode);
        }

        private void btn_preOperational_Click(object sender, EventArgs e)
        {
            Broadcast("Enter pre-operational", BusManager.Instance.EnterPreOperational);
        }

        private void btn_resetNode_Click(object sender, EventArgs e)
        {
            Broadcast("Reset node", BusManager.Instance.ResetRemoteNode);
        }

        private void btn_resetCommunication_Click(object sender, EventArgs e)
        {
            Broadcast("Reset communication", BusManager.Instance.ResetCommunication);
        }

        #region ExtensionForm Interface

        protected override string HelpKeyword
        {
            get { return "NMT Broadcast"; }
        }

        protected override string HelpNamespace
        {
            get { return "Help\\Toolbox.chm"; }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }

        public override InternalExtensionState CaptureInternalState()
        {
            // Nothing needs to be restored, so the shared empty state is returned.
            return EmptyExtensionState.Instance;
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btn_start = new System.Windows.Forms.Button();
            this.btn_stop = new System.Windows.Forms.Button();
            this.btn_preOperational = new System.Windows.Forms.Button();
            this.btn_resetNode = new System.Windows.Forms.Button();
            this.btn_resetCommunication = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // btn_start
            //
            this.btn_start.Location = new System.Drawing.Point(12, 12);
            this.btn_start.Name = "btn_start";
            this.btn_start.Size = new System.Drawing.Size(180, 23);
            this.btn_start.TabIndex = 0;
            this.btn_start.Text = "Start remote nodes";
            this.btn_start.Click += new System.EventHandler(this.btn_start_Click);
            //
            // btn_stop
            //
            this.btn_stop.Location = new System.Drawing.Point(12, 41);
            this.btn_stop.Name = "btn_stop";
            this.btn_stop.Size = new System.Drawing.Size(180, 23);
            this.btn_stop.TabIndex = 1;
            this.btn_stop.Text = "Stop remote nodes";
            this.btn_stop.Click += new System.EventHandler(this.btn_stop_Click);
            //
            // btn_preOperational
            //
            this.btn_preOperational.Location = new System.Drawing.Point(12, 70);
            this.btn_preOperational.Name = "btn_preOperational";
            this.btn_preOperational.Size = new System.Drawing.Size(180, 23);
            this.btn_preOperational.TabIndex = 2;
            this.btn_preOperational.Text = "Enter pre-operational";
            this.btn_preOperational.Click += new System.EventHandler(this.btn_preOperational_Click);
            //
            // btn_resetNode
            //
            this.btn_resetNode.Location = new System.Drawing.Point(12, 99);
            this.btn_resetNode.Name = "btn_resetNode";
            this.btn_resetNode.Size = new System.Drawing.Size(180, 23);
            this.btn_resetNode.TabIndex = 3;
            this.btn_resetNode.Text = "Reset nodes";
            this.btn_resetNode.Click += new System.EventHandler(this.btn_resetNode_Click);
            //
            // btn_resetCommunication
            //
            this.btn_resetCommunication.Location = new System.Drawing.Point(12, 128);
            this.btn_resetCommunication.Name = "btn_resetCommunication";
            this.btn_resetCommunication.Size = new System.Drawing.Size(180, 23);
            this.btn_resetCommunication.TabIndex = 4;
            this.btn_resetCommunication.Text = "Reset communication";
            this.btn_resetCommunication.Click += new System.EventHandler(this.btn_resetCommunication_Click);
            //
            // NMTBroadcast
            //
            this.ClientSize = new System.Drawing.Size(204, 163);
            this.Controls.Add(this.btn_resetCommunication);
            this.Controls.Add(this.btn_resetNode);
            this.Controls.Add(this.btn_preOperational);
            this.Controls.Add(this.btn_stop);
            this.Controls.Add(this.btn_start);
            this.Name = "NMTBroadcast";
            this.Text = "NMT Broadcast";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btn_start;
        private System.Windows.Forms.Button btn_stop;
        private System.Windows.Forms.Button btn_preOperational;
        private System.Windows.Forms.Button btn_resetNode;
        private System.Windows.Forms.Button btn_resetCommunication;

        #endregion
    }
}
