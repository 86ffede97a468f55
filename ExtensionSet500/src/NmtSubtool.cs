/*
 * Shows and drives the NMT state of one device in a tool window whose state control depends on the
 * current bus type. Each state change, whether from the device's NmtStateChanged event or from
 * decoded SDO reads of object index 0x1F8C, goes through Device_NmtStateChanged. That handler
 * resets every button and highlights the one mapped to the new state. On an EPL bus without cyclic
 * communication, the user may start a thread-pool loop that polls that index once a second.
 * OnValueUpdated turns each polled byte into a state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.ToolboxHelp;
using System.Threading;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class NmtSubtool : ExtensionForm, IOdeValueChangedEventListener
    {
        /// <summary>
        /// Maps states to the button that shows them. On EPL both PreOperational and
        /// NMT_CS_PRE_OPERATIONAL1 light btn_preoperational1. On EtherCAT, Stopped lights
        /// btn_safeoperational and NMT_CS_BASIC_ETHERNET lights btn_bootStrap.
        /// </summary>
        private Dictionary<enumNMTState, Button> m_buttonMap;
        /// <summary>
        /// Set only for EtherCAT; it stays null on EPL, which is why the state handler checks it
        /// before use.
        /// </summary>
        private Label m_errorLabel;

        public NmtSubtool()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it reads buttons from the nmtControl1
            // created there.
            InitializeButtonMap();
        }


        private void InitializeButtonMap()
        {
            m_buttonMap = new Dictionary<enumNMTState, Button>();
            // Relies on InitializeComponent having created the control type that matches this same
            // bus type. Any other bus type leaves the map empty, so no button is ever highlighted.
            switch (BusManager.Instance.CurrentBusType)
            {
                case enumBusType.EplBus:
                    {
                        NmtControlEPL epl = nmtControl1 as NmtControlEPL;

                        m_buttonMap.Add(enumNMTState.Initialisation, epl.btn_initialization);
                        m_buttonMap.Add(enumNMTState.NMT_CS_BASIC_ETHERNET, epl.btn_basicEthernet);
                        m_buttonMap.Add(enumNMTState.NMT_CS_NOT_ACTIVE, epl.btn_notActive);
                        m_buttonMap.Add(enumNMTState.NMT_CS_PRE_OPERATIONAL1, epl.btn_preoperational1);
                        m_buttonMap.Add(enumNMTState.NMT_CS_PRE_OPERATIONAL2, epl.btn_preoperational2);
                        m_buttonMap.Add(enumNMTState.PreOperational, epl.btn_preoperational1);
                        m_buttonMap.Add(enumNMTState.NMT_CS_READY_TO_OPERATE, epl.btn_readyToOperate);
                        m_buttonMap.Add(enumNMTState.Operational, epl.btn_operational);
                        m_buttonMap.Add(enumNMTState.Stopped, epl.btn_stopped);
                    }
                    break;

                case enumBusType.EtherCATBus:
                    {
                        NmtControlEtherCAT die = nmtControl1 as NmtControlEtherCAT;

                        m_buttonMap.Add(enumNMTState.Initialisation, die.btn_initialization);
                        m_buttonMap.Add(enumNMTState.PreOperational, die.btn_preoperational);
                        m_buttonMap.Add(enumNMTState.Stopped, die.btn_safeoperational);
                        m_buttonMap.Add(enumNMTState.Operational, die.btn_operational);
                        m_buttonMap.Add(enumNMTState.NMT_CS_BASIC_ETHERNET, die.btn_bootStrap);

                        // Only the EtherCAT buttons get commands here. Device.ID is read when a
                        // button is clicked, so it uses whichever device is set at that time.
                        die.btn_initialization.Click += delegate { BusManager.Instance.ResetRemoteNode(Device.ID); };
                        die.btn_preoperational.Click += delegate { BusManager.Instance.EnterPreOperational(Device.ID); };
                        die.btn_safeoperational.Click += delegate { BusManager.Instance.StopRemoteNode(Device.ID); };
                        die.btn_operational.Click += delegate { BusManager.Instance.StartRemoteNode(Device.ID); };

                        m_errorLabel = die.lbl_error;
                    }
                    break;
            }
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
            provider.SetShowHelp(this, true);
        }


        protected override string HelpNamespace
        {
            get { return "Help\\ExtensionSetFastlane.chm"; }
        }
        protected override string HelpKeyword
        {
            get { return "NMT State Machine"; }
        }


        protected override void OnSetDevice()
        {
            Text = "NMT Control [ID = " + Device.ID.ToString() + "]";

            Device.NmtStateChanged += Device_NmtStateChanged;
            // Unsubscribes on close so the device's event no longer holds and calls this form.
            FormClosing += delegate { Device.NmtStateChanged -= Device_NmtStateChanged; };
        }

        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState(); // No state needed, device object contains NMT state
        }
        public override string InternalStateType()
        {
            return typeof(ExtensionForm.EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType() { return this.GetType().AssemblyQualifiedName; }

        /// <summary>
        /// Device events and polled values can arrive off the UI thread. Such calls are re-posted
        /// to the UI thread with BeginInvoke and handled there.
        /// </summary>
        private void Device_NmtStateChanged(object sender, NmtStateChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { Device_NmtStateChanged(sender, e); });
                return;
            }

            // Clears any earlier highlight first. An Undefined or unmapped state therefore leaves
            // no button lit.
            nmtControl1.ResetButtons();

            if (e.NewState != enumNMTState.Undefined && m_buttonMap.ContainsKey(e.NewState))
            {
                m_buttonMap[e.NewState].BackColor = System.Drawing.Color.LightGreen;
            }

            if (e.Error)
            {
                if (m_errorLabel != null)
                {
                    m_errorLabel.Visible = true;
                }
            }
            else
            {
                if (m_errorLabel != null)
                {
                    m_errorLabel.Visible = false;
                }
            }
        }

        /// <summary>
        /// Last state decoded from polling, passed as the old state of the next synthetic event.
        /// </summary>
        private enumNMTState m_sdoNmtState = enumNMTState.Undefined;
        private void NmtSubtool_Load(object sender, EventArgs e)
        {
            // Polling is offered only for EPL when cyclic communication is off.
            if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && !BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication)
            {
                string msg = "Cyclic communication is not activated. Do you want to cyclically poll the NMT state every 1000ms via SDO reads?\n\nNote: when cyclic communication is started, the polling is stopped.";
                string title = "NMT Control";

                if (MessageBox.Show(this, msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The listener is registered before the loop starts, so polled values reach
                    // OnValueUpdated.
                    Device.AddEventListener(new ODMultiplexer(0x1F8C), this);
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        // Stops once cyclic communication is switched on or the form is disposed,
                        // then removes the listener. The read's return value is unused; values
                        // arrive through the listener.
                        while (!BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication &&
                            !IsDisposed)
                        {
                            Device.Read(new ODMultiplexer(0x1F8C), 0);
                            Thread.Sleep(1000);
                        }

                        Device.RemoveEventListener(new ODMultiplexer(0x1F8C), this);
                    });
                }
            }
            // Paints the current state once, whether or not polling was chosen. Old and new states
            // are equal and no error is flagged.
            Device_NmtStateChanged(null, new NmtStateChangedEventArgs(Device.NmtState, Device.NmtState, false));
        }

        /// <summary>
        /// For index 0x1F8C the event is cast through object to ODEventArgs&lt;byte&gt;, so T is
        /// taken to be byte. Any byte not listed stays Undefined and clears all highlights. For
        /// example, 29 becomes NMT_CS_PRE_OPERATIONAL1, and on EPL that lights btn_preoperational1.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            enumNMTState newState = enumNMTState.Undefined;
            if (e.Multiplexer.Index == 0x1F8C)
            {
                switch (((ODEventArgs<byte>)(object)e).Value)
                {
                    case 25:
                    case 41:
                    case 57:
                    case 121: newState = enumNMTState.Initialisation; break;
                    case 28: newState = enumNMTState.NMT_CS_NOT_ACTIVE; break;
                    case 29: newState = enumNMTState.NMT_CS_PRE_OPERATIONAL1; break;
                    case 93: newState = enumNMTState.NMT_CS_PRE_OPERATIONAL2; break;
                    case 109: newState = enumNMTState.NMT_CS_READY_TO_OPERATE; break;
                    case 253: newState = enumNMTState.Operational; break;
                    case 77: newState = enumNMTState.Stopped; break;
                    case 30: newState = enumNMTState.NMT_CS_BASIC_ETHERNET; break;
                }

                Device_NmtStateChanged(sender, new NmtStateChangedEventArgs(m_sdoNmtState, newState, false));
                // Stored after the call, so the next event reports this value as its old state.
                m_sdoNmtState = newState;
            }
        }

        private void btn_nodeReset_Click(object sender, EventArgs e)
        {
            // Sends a node reset for this device's ID through the bus manager.
            BusManager.Instance.ResetRemoteNode(Device.ID);
        }

        private void btn_swReset_Click(object sender, EventArgs e)
        {
            // Sends a software reset for this device's ID through the bus manager.
            BusManager.Instance.ResetSoftware(Device.ID);
        }
    }
}
