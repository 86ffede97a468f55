/*
 * Edits the drive's 16-bit positioning option code (object 0x60F2) through three groups of radio
 * buttons: relative option in bits 0–1, request-response option in bits 4–5, and rotary axis
 * direction in bits 6, 7 and 15. OnSetDevice reads the current value, shows it through ReadOptions
 * and registers for updates. Each user choice changes its bits in the shared
 * PositionOptionCodeWord, sends the whole word and refreshes the hex label. Values that come back
 * from the device go through ReadOptions with suspendRbEvents set, so setting the buttons only
 * updates texts and images and does not send again. The groups are enabled only in profile
 * position mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;
using Message = Dorrevia.Toolbox.BusinessLogic.Message;

using Dorrevia.Toolbox.ToolboxHelp;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class PositioningOptionTool : ExtensionForm , IOdeValueChangedEventListener
    {
        #region CONSTANTS
        /// <summary>
        /// Description texts for the read-only boxes, shown when the matching radio button becomes
        /// checked, including while the buttons are being set from a value read from the device.
        /// </summary>
        private const string REL_PREC_TGT_POS_DESCR =
            "Positioning moves are performed relative to the preceding (internal absolute) target position (resp. relative to 0 if there is no preceding target position).";
        private const string REL_POS_INT_DEM_VAL_DESCR =
            "Positioning moves are performed relative to the position internal demand value (object 0x60FC) output of the trajectory generator.";
        private const string REL_POS_ACT_VAL =
            "Positioning moves are performed relative to the position actual value (object 0x6064).";

        private const string RRO_HANDSHAKE_DESCR =
            "The handshake between the drive and the master is performed.";
        private const string RRO_AUTO_TGT_REACHED_DESCR =
            "The drive device releases autonomously the new setpoint bit as soon as target is reached.";
        private const string RRO_AUTO_NEW_DATA_DESCR =
            "The drive releases autonomously the new setpoint bit as soon as able to accept new set-point data.";

        private const string RADO_NORMAL_DESCR =
            "Normal positioning similar to linear axis; If reaching or exceeding the position range limits (0x607B) the input value automatically wraps to the other end of the range. " +
            "Positioning can be relative or absolute. Only with this bit combination, the movement greater than a modulo value is possible.";
        private const string RADO_NEGATIVE_DESCR =
            "Positioning only in negative direction; If target position is higher than actual position, axis moves over the min position limit (0x607B, 01) to the target position.";
        private const string RADO_POSITIVE_DESCR =
            "Positioning only in positive direction; If target position is lower than actual position, axis moves over the max position limit (0x607B, 02) to the target position.";
        private const string RADO_OPTIMIZED_DESCR =
            "Positioning with the shortest way to the target position. Note: If the distance in both directions is the same, the axis moves in positive direction.";
        private const string RADO_LAST_DESCR =
            "Positioning in last direction; Similar to positioning only in negative resp. positive direction; depending on the last known positioning direction. " +
            "If there has not been a previous direction, positive direction is used.";
        #endregion

        /// <summary>
        /// Holds the option code as 16 bools, where index i is bit i of the unsigned value, so bit
        /// 0 is the least significant bit.
        /// </summary>
        class PositionOptionCodeWord : IWord
        {
            const int BIT_COUNT = 16;

            bool[] m_bits = new bool[BIT_COUNT];

            public int BitCount
            {
                get { return BIT_COUNT; }
            }

            public void CopyTo(bool[] array)
            {
                m_bits.CopyTo(array, 0);
            }

            /// <summary>
            /// GetBytes gives the two bytes of the value in the platform's byte order, and BitArray
            /// puts the low bit of each byte first. On a little-endian machine 0x8041 sets indices
            /// 0, 6 and 15. CopyTo then overwrites all 16 entries.
            /// </summary>
            public void ReadODValue(ushort value)
            {
                System.Collections.BitArray b = new System.Collections.BitArray(BitConverter.GetBytes(value));
                m_bits.Initialize();
                b.CopyTo(m_bits, 0);
            }

            public Message ToMessage()
            {
                return ToMessage(BusManager.Instance.CurrentBusType);
            }

            public Message ToMessage(enumBusType busType)
            {
                return default(Message);
            }

            /// <summary>
            /// The upper bound is checked here; a negative index throws from the array access
            /// itself.
            /// </summary>
            public bool this[int index]
            {
                get
                {
                    if (index >= BitCount) throw new IndexOutOfRangeException();
                    return m_bits[index];
                }
                set
                {
                    if (index >= BitCount) throw new IndexOutOfRangeException();
                    m_bits[index] = value;
                }
            }

            /// <summary>
            /// Reverses ReadODValue. 16 bits pack into 2 bytes, with index 0 as the low bit of the
            /// first byte. Indices 0 and 6 give 0x41 0x00.
            /// </summary>
            public Byte[] GetBytes()
            {
                System.Collections.BitArray b = new System.Collections.BitArray(m_bits);
                Byte[] bytes = new byte[m_bits.Length / 8];
                b.CopyTo(bytes, 0);
                return bytes;
            }

            /// <summary>
            /// Rebuilds the ushort from GetBytes in the same byte order. The bytes 0x41 0x00 give
            /// 0x0041.
            /// </summary>
            public ushort ToODValue()
            {
                return BitConverter.ToUInt16(GetBytes(),0);
            }
        }

        DriveControlDs402 m_driveControl;
        /// <summary>
        /// The one working copy of the option word. User edits change only their own bits here, and
        /// every Send writes the whole word.
        /// </summary>
        PositionOptionCodeWord m_posOptCode = new PositionOptionCodeWord();

        /// <summary>
        /// Static, so every instance of the tool uses the same multiplexer for 0x60F2.
        /// </summary>
        static readonly ODMultiplexer posOptCodeMux = new ODMultiplexer(0x60F2);

        public PositioningOptionTool()
        {
            InitializeComponent();
        }

        protected override void ConfigureHelpProvider(SubtoolHelpProvider provider)
        {
        }

        /// <summary>
        /// There is no per-form state to keep, so an empty state object is returned and
        /// LoadInternalState ignores what it gets.
        /// </summary>
        public override ExtensionForm.InternalExtensionState CaptureInternalState()
        {
            return new EmptyExtensionState();
        }

        protected override string HelpKeyword
        {
            get { return string.Empty; }
        }

        protected override string HelpNamespace
        {
            get { return string.Empty; }
        }

        public override void LoadInternalState(ExtensionForm.InternalExtensionState state)
        {
        }

        public override string InternalStateType()
        {
            return typeof(EmptyExtensionState).AssemblyQualifiedName;
        }

        public override string FormExtensionType()
        {
            return this.GetType().AssemblyQualifiedName;
        }

        /// <summary>
        /// The current value is read and shown before the listener and the mode handler are
        /// attached. CheckModeOfOperation runs once at the end so the enabled state is right before
        /// the first mode change.
        /// </summary>
        protected override void OnSetDevice()
        {
            this.Text = "Positioning Options [ID = " + this.Device.ID.ToString() + "]";
            m_driveControl = DriveControlDs402.GetDriveControl(this.Device as DriveDevice);

            ushort value;
            this.Device.ReadSync(posOptCodeMux, out value);
            ReadOptions(value);

            this.Device.AddEventListener(posOptCodeMux, this);

            //check operating mode
            m_driveControl.CurrentModeChanged += new DriveControlDs402.CurrentModeChangedEventHandler(m_driveControl_CurrentModeChanged);
            CheckModeOfOperation();
        }

        void m_driveControl_CurrentModeChanged(object sender, EventArgs e)
        {
            CheckModeOfOperation();
        }

        #region relative option checkbox handlers
        /// <summary>
        /// CheckedChanged fires both for the button that loses the check and for the one that gains
        /// it. The Checked tests make only the newly checked button act. The description is set
        /// before the suspend check, so it follows values read from the device too.
        /// </summary>
        private void rb_rel_precTgt_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rel_precTgt.Checked) tb_rel.Text = REL_PREC_TGT_POS_DESCR;
            if (suspendRbEvents) return;
            if (rb_rel_precTgt.Checked) RelativeOptionChanged(false, false);
        }

        private void rb_rel_intDemVal_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rel_intDemVal.Checked) tb_rel.Text = REL_POS_INT_DEM_VAL_DESCR;
            if (suspendRbEvents) return;
            if (rb_rel_intDemVal.Checked) RelativeOptionChanged(true, false);
        }

        private void rb_rel_posActVal_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rel_posActVal.Checked) tb_rel.Text = REL_POS_ACT_VAL;
            if (suspendRbEvents) return;
            if (rb_rel_posActVal.Checked) RelativeOptionChanged(false, true);
        }

        bool suspendRbEvents;
        #endregion

        /// <summary>
        /// Writes the whole word through UpdateViaPdo. A thread-pool item then waits 150 ms and
        /// reads 0x60F2 again, so this method does not block the UI thread during that wait.
        /// </summary>
        private void Send()
        {
            m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>[]{new KeyValuePair<ODMultiplexer,object>(posOptCodeMux, m_posOptCode.ToODValue())});

            System.Threading.ThreadPool.QueueUserWorkItem(
                delegate
                {
                    System.Threading.Thread.Sleep(150);
                    this.Device.Read(posOptCodeMux, 0);
                });
        }

        /// <summary>
        /// Only bits 0 and 1 change; all other bits keep their current values. If the other bits
        /// are 0, internal demand value gives 0x0001 and actual value gives 0x0002.
        /// </summary>
        private void RelativeOptionChanged(bool bit0, bool bit1)
        {
            m_posOptCode[0] = bit0;
            m_posOptCode[1] = bit1;
            Send();
            DisplayResult(m_posOptCode.ToODValue());
        }

        /// <summary>
        /// Sets bits 4 and 5 only. Target reached gives 0x0010 and ready for new data gives 0x0020,
        /// if the other bits are 0.
        /// </summary>
        private void RroChanged(bool bit4, bool bit5)
        {
            m_posOptCode[4] = bit4;
            m_posOptCode[5] = bit5;
            Send();
            DisplayResult(m_posOptCode.ToODValue());
        }

        /// <summary>
        /// Sets bits 6, 7 and 15 together, so switching from last direction to negative only also
        /// clears bit 15. Negative gives 0x0040, positive 0x0080, optimized 0x00C0 and last 0x8000.
        /// </summary>
        private void RadoChanged(bool bit6, bool bit7, bool bit15)
        {
            m_posOptCode[6] = bit6;
            m_posOptCode[7] = bit7;
            m_posOptCode[15] = bit15;
            Send();
            DisplayResult(m_posOptCode.ToODValue());
        }

        /// <summary>
        /// Only the object index is compared, not the subindex, and the payload is read as a
        /// ushort.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e.Multiplexer.Index == posOptCodeMux.Index)
            {
                var ee = e as ODEventArgs<ushort>;
                ReadOptions(ee.Value);
            }
        }

        /// <summary>
        /// Can be called from non-UI threads, so it posts itself to the UI thread with BeginInvoke
        /// and returns right away. "X4" pads to four hex digits, so 0xC0 shows as 0x00C0.
        /// </summary>
        private void DisplayResult(ushort value)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => DisplayResult(value)));
                return;
            }

            lbl_result.Text = "Resulting positioning option code: 0x" + value.ToString("X4");
        }

        /// <summary>
        /// Device updates can arrive on other threads, so this posts itself to the UI thread. The
        /// word is loaded before the flag is set, because the Read methods check its bits. While
        /// the flag is set, setting a button only changes its text and image and does not send or
        /// change the word.
        /// </summary>
        private void ReadOptions(ushort options)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => ReadOptions(options)));
                return;
            }

            m_posOptCode.ReadODValue(options);
            DisplayResult(options);
            suspendRbEvents = true;
            ReadRelativeOption();
            ReadRro();
            ReadRado();
            suspendRbEvents = false;
        }

        /// <summary>
        /// Bit pattern 11 matches no branch, so the previous button stays checked while the word
        /// still holds both bits.
        /// </summary>
        private void ReadRelativeOption()
        {
            if (!m_posOptCode[0] && !m_posOptCode[1]) //00 prec tgt pos
            {
                rb_rel_precTgt.Checked = true;
            }
            else if (m_posOptCode[0] && !m_posOptCode[1]) //01 pos int dem val
            {
                rb_rel_intDemVal.Checked = true;
            }
            else if (!m_posOptCode[0] && m_posOptCode[1]) //10 pos act val
            {
                rb_rel_posActVal.Checked = true;
            }
        }

        /// <summary>
        /// As in ReadRelativeOption, the pattern with both bits 4 and 5 set matches no branch and
        /// leaves the buttons as they were.
        /// </summary>
        private void ReadRro()
        {
            if (!m_posOptCode[4] && !m_posOptCode[5]) //00 handshake
            {
                rb_rro_handshake.Checked = true;
            }
            else if (m_posOptCode[4] && !m_posOptCode[5]) //01 target reached
            {
                rb_rro_tgt_reached.Checked = true;
            }
            else if (!m_posOptCode[4] && m_posOptCode[5]) //10 ready for new data
            {
                rb_rro_ready_for_data.Checked = true;
            }
        }

        /// <summary>
        /// Only five of the eight patterns of bits 6, 7 and 15 choose a button. Any pattern with
        /// bit 15 and bit 6 or 7 set changes no button.
        /// </summary>
        private void ReadRado()
        {
            if (!m_posOptCode[6] && !m_posOptCode[7] && !m_posOptCode[15]) //000 normal
            {
                rb_rado_normal.Checked = true;
            }
            else if (m_posOptCode[6] && !m_posOptCode[7] && !m_posOptCode[15]) //010 negative only
            {
                rb_rado_negative.Checked = true;
            }
            else if (!m_posOptCode[6] && m_posOptCode[7] && !m_posOptCode[15]) //100 positive only
            {
                rb_rado_positive.Checked = true;
            }
            else if (m_posOptCode[6] && m_posOptCode[7] && !m_posOptCode[15]) //110 optimized
            {
                rb_rado_optimized.Checked = true;
            }
            else if (!m_posOptCode[6] && !m_posOptCode[7] && m_posOptCode[15]) //001 last direction
            {
                rb_rado_last.Checked = true;
            }
        }

        /// <summary>
        /// Removes the device listener and the mode handler added in OnSetDevice. Removing a new
        /// delegate instance works because delegates compare equal when their target and method are
        /// the same.
        /// </summary>
        private void PositioningOptionTool_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Device.RemoveEventListener(posOptCodeMux, this);
            m_driveControl.CurrentModeChanged -= new DriveControlDs402.CurrentModeChangedEventHandler(m_driveControl_CurrentModeChanged);
        }

        #region RRO connector event handlers
        private void rb_rro_handshake_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rro_handshake.Checked) tb_rro.Text = RRO_HANDSHAKE_DESCR;
            if (suspendRbEvents) return;
            if (rb_rro_handshake.Checked) RroChanged(false, false);
        }

        private void rb_rro_tgt_reached_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rro_tgt_reached.Checked) tb_rro.Text = RRO_AUTO_TGT_REACHED_DESCR;
            if (suspendRbEvents) return;
            if (rb_rro_tgt_reached.Checked) RroChanged(true, false);
        }

        private void rb_rro_ready_for_data_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rro_ready_for_data.Checked) tb_rro.Text = RRO_AUTO_NEW_DATA_DESCR;
            if (suspendRbEvents) return;
            if (rb_rro_ready_for_data.Checked) RroChanged(false, true);
        }
        #endregion

        #region RADO connector event handlers
        /// <summary>
        /// Along with the text, each direction choice sets its own picture. Both are set before the
        /// suspend check, so values read from the device update them too.
        /// </summary>
        private void rb_rado_normal_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rado_normal.Checked)
            {
                tb_rado.Text = RADO_NORMAL_DESCR;
                pb_rado.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.rado_normal;
            }
            if (suspendRbEvents) return;
            if (rb_rado_normal.Checked) RadoChanged(false, false, false);
        }

        private void rb_rado_negative_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rado_negative.Checked)
            {
                tb_rado.Text = RADO_NEGATIVE_DESCR;
                pb_rado.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.rado_negative;
            }
            if (suspendRbEvents) return;
            if (rb_rado_negative.Checked) RadoChanged(true, false, false);
        }

        private void rb_rado_positive_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rado_positive.Checked)
            {
                tb_rado.Text = RADO_POSITIVE_DESCR;
                pb_rado.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.rado_positive;
            }
            if (suspendRbEvents) return;
            if (rb_rado_positive.Checked) RadoChanged(false, true, false);
        }

        private void rb_rado_optimized_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rado_optimized.Checked)
            {
                tb_rado.Text = RADO_OPTIMIZED_DESCR;
                pb_rado.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.rado_optimal;
            }
            if (suspendRbEvents) return;
            if (rb_rado_optimized.Checked) RadoChanged(true, true, false);
        }

        /// <summary>
        /// Sets only bit 15 and clears bits 6 and 7, which matches the branch ReadRado uses for
        /// last direction.
        /// </summary>
        private void rb_rado_last_CheckedChanged(object sender, EventArgs e)
        {
            if (rb_rado_last.Checked)
            {
                tb_rado.Text = RADO_LAST_DESCR;
                pb_rado.Image = global::Dorrevia.Toolbox.ExtensionSet500.Properties.Resources.rado_positive;
            }
            if (suspendRbEvents) return;
            if (rb_rado_last.Checked) RadoChanged(false, false, true);
        }
        #endregion

        /// <summary>
        /// Called from OnSetDevice and from the mode change event, which may come on another
        /// thread, so it posts itself to the UI thread. Any mode other than pp_mode disables all
        /// three groups, hides the picture and shows the notice label.
        /// </summary>
        private void CheckModeOfOperation()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => CheckModeOfOperation()));
                return;
            }

            bool available = m_driveControl.CurrentMode.ModeId == enumModesOfOperation.pp_mode;

            gb_rel.Enabled = available;
            gb_rro.Enabled = available;
            gb_rado.Enabled = available;
            pb_rado.Visible = available;
            lbl_unavailable.Visible = !available;
        }
    }
}
