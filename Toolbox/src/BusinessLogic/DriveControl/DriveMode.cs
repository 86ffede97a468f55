/*
 * Keeps, for each DS402 mode of operation, a private copy of the mode specific control and status
 * bits and a text for each bit that has a meaning in that mode. A status word flows in through
 * ReadStatusWord, and ReactToStatusWord then decides whether the control copy must change.
 * ConfigureControlWord writes the control copy into an outgoing word, and ReadControlWord takes it
 * back from an existing word. Both bit arrays share one lock, so calls from different threads see
 * whole updates. DriveModesInternal holds one instance per mode and maps a mode id to its
 * instance, falling back to NoMode.
 */
using System.Collections.Generic;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// One mode of operation of a DS402 drive. Besides the state bits the control word carries
    /// mode specific bits (4, 5, 6, 9, 10, 12, 13, 14) and the status word reports mode specific
    /// bits (10, 12, 13); this class keeps the mode's own copy of them. The instances are shared
    /// singletons (DriveModesInternal), so modes can be compared by reference.
    /// </summary>
    internal class DriveMode : IDriveMode
    {
        /// <summary>
        /// Only these indices are copied between a word and the arrays. The state bits (0 to 3 and
        /// 7) stay with the caller's word.
        /// </summary>
        private static readonly int[] ModeControlBits = { 4, 5, 6, 9, 10, 12, 13, 14 };
        private static readonly int[] ModeStatusBits = { 10, 12, 13 };

        /// <summary>
        /// Profile position: new set-point (control bit 4) is answered by set-point acknowledge
        /// (status bit 12).
        /// </summary>
        private const int NewSetPointBit = 4;
        private const int SetPointAcknowledgeBit = 12;

        /// <summary>
        /// One lock guards both arrays, so a status read never interleaves with building a control
        /// word.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Holds one entry per bit of the 16-bit word. An index outside 0 to 15 in any accessor
        /// throws IndexOutOfRangeException.
        /// </summary>
        private readonly bool[] m_controlBits = new bool[16];
        private readonly bool[] m_statusBits = new bool[16];
        private readonly Dictionary<int, string> m_controlBitDescriptions;
        private readonly Dictionary<int, string> m_statusBitDescriptions;

        public string Name { get; private set; }
        public enumModesOfOperation ModeId { get; private set; }
        public byte ContextSelector { get; private set; }

        private DriveMode(enumModesOfOperation modeId, string name, byte contextSelector,
            Dictionary<int, string> controlBitDescriptions, Dictionary<int, string> statusBitDescriptions)
        {
            ModeId = modeId;
            Name = name;
            ContextSelector = contextSelector;
            // A null argument becomes an empty dictionary, so the description lookups need no null
            // check. Modes without texts for a word pass null.
            m_controlBitDescriptions = controlBitDescriptions ?? new Dictionary<int, string>();
            m_statusBitDescriptions = statusBitDescriptions ?? new Dictionary<int, string>();
        }

        /// <summary>
        /// Reads the copy from the last ReadStatusWord, not the live word. Bits outside
        /// ModeStatusBits are never written and stay false.
        /// </summary>
        public bool GetStatusBitValue(int index)
        {
            lock (m_lock)
            {
                return m_statusBits[index];
            }
        }

        /// <summary>
        /// Any index from 0 to 15 is stored. ConfigureControlWord copies only ModeControlBits, so a
        /// bit set outside that list never reaches a word.
        /// </summary>
        public void SetControlBitValue(int index, bool value)
        {
            lock (m_lock)
            {
                m_controlBits[index] = value;
            }
        }

        /// <summary>
        /// After this, the next ConfigureControlWord clears all eight mode bits in the word.
        /// </summary>
        public void ResetControlBits()
        {
            lock (m_lock)
            {
                for (int i = 0; i < m_controlBits.Length; i++)
                {
                    m_controlBits[i] = false;
                }
            }
        }

        /// <summary>
        /// Copies bits 10, 12 and 13 only, overwriting the previous copy of each.
        /// </summary>
        public void ReadStatusWord(IStatusWord word)
        {
            lock (m_lock)
            {
                foreach (int bit in ModeStatusBits)
                {
                    m_statusBits[bit] = word[bit];
                }
            }
        }

        /// <summary>
        /// Returns true when the control word must be sent again: in profile position mode a
        /// set-point that the drive has acknowledged is taken back.
        /// </summary>
        public bool ReactToStatusWord()
        {
            lock (m_lock)
            {
                // Example: in profile position mode, bit 4 is set and sent, and the drive then
                // reports bit 12. This call clears bit 4 and returns true, so the next
                // ConfigureControlWord sends bit 4 cleared. A repeat call returns false because
                // bit 4 is already false. In every other mode this returns false.
                if (ModeId == enumModesOfOperation.pp_mode && m_controlBits[NewSetPointBit] && m_statusBits[SetPointAcknowledgeBit])
                {
                    m_controlBits[NewSetPointBit] = false;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The reverse of ConfigureControlWord: mode bits are taken from the given word so the copy
        /// matches it. Other bits of the word are ignored.
        /// </summary>
        public void ReadControlWord(IControlWord word)
        {
            lock (m_lock)
            {
                foreach (int bit in ModeControlBits)
                {
                    m_controlBits[bit] = word[bit];
                }
            }
        }

        /// <summary>
        /// All eight mode bits are written, so a bit the mode holds false is cleared in the word
        /// even if it was set there.
        /// </summary>
        public void ConfigureControlWord(IControlWord word)
        {
            lock (m_lock)
            {
                foreach (int bit in ModeControlBits)
                {
                    word[bit] = m_controlBits[bit];
                }
            }
        }

        /// <summary>
        /// The description of a status bit while the last status word read has it set, else empty
        /// (a commissioning run reports the bits it ended with).
        /// </summary>
        public string GetStatusBitDescription(int index)
        {
            string description;
            // The text depends on the stored bit. For HomingMode, bit 13 set gives "Homing error"
            // and bit 13 clear gives an empty string. An index with no entry also gives an empty
            // string.
            return GetStatusBitValue(index) && m_statusBitDescriptions.TryGetValue(index, out description) ? description : string.Empty;
        }

        public string GetControlBitDescription(int index)
        {
            string description;
            // Unlike the status texts, this is returned whatever the bit's current value is.
            return m_controlBitDescriptions.TryGetValue(index, out description) ? description : string.Empty;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The modes of operation the drive knows; a mode id without an entry maps to NoMode.
        /// </summary>
        internal static class DriveModesInternal
        {
            /// <summary>
            /// Manufacturer specific mode ids that enumModesOfOperation does not name.
            /// </summary>
            private const sbyte GearModeId = -7;
            /// <summary>
            /// Casting these to enumModesOfOperation yields values the enum has no name for.
            /// GetMode still matches them by value.
            /// </summary>
            private const sbyte FrequencyResponseModeId = -8;

            /// <summary>
            /// ContextSelector is not a unique key: NoMode and the manufacturer modes use 0xFF, and
            /// U/f and profile velocity both use 0x01.
            /// </summary>
            public static readonly IDriveMode NoMode = new DriveMode(enumModesOfOperation.NoMode, "No mode", 0xFF, null, null);

            public static readonly IDriveMode ProfilePositionMode = new DriveMode(enumModesOfOperation.pp_mode, "Profile position mode", 0x00,
                new Dictionary<int, string> { { 4, "New set-point" }, { 5, "Change set immediately" }, { 6, "Absolute / relative" }, { 9, "Change on set-point" } },
                new Dictionary<int, string> { { 10, "Target reached" }, { 12, "Set-point acknowledge" }, { 13, "Following error" } });

            public static readonly IDriveMode UToFMode = new DriveMode(enumModesOfOperation.vl_mode, "U/f mode", 0x01,
                new Dictionary<int, string> { { 4, "Enable ramp" }, { 5, "Unlock ramp" }, { 6, "Reference ramp" } },
                null);

            public static readonly IDriveMode ProfileVelocityMode = new DriveMode(enumModesOfOperation.pv_mode, "Profile velocity mode", 0x01,
                null,
                new Dictionary<int, string> { { 10, "Target reached" }, { 12, "Speed" }, { 13, "Max slippage error" } });

            public static readonly IDriveMode TorqueProfileMode = new DriveMode(enumModesOfOperation.tq_mode, "Profile torque mode", 0x02,
                null,
                new Dictionary<int, string> { { 10, "Target reached" } });

            public static readonly IDriveMode HomingMode = new DriveMode(enumModesOfOperation.hm_mode, "Homing mode", 0x04,
                new Dictionary<int, string> { { 4, "Homing operation start" } },
                new Dictionary<int, string> { { 10, "Target reached" }, { 12, "Homing attained" }, { 13, "Homing error" } });

            /// <summary>
            /// Mode id -1 (ISDCamMode).
            /// </summary>
            public static readonly IDriveMode CamMode = new DriveMode(enumModesOfOperation.ISDCamMode, "CAM mode", 0x0B,
                new Dictionary<int, string> { { 4, "Start CAM" }, { 5, "Change profile immediately" }, { 9, "Guide value source" } },
                null);

            public static readonly IDriveMode IsdCurveMode = new DriveMode(enumModesOfOperation.CurveModeCSP, "Curve mode", 0x0C, null, null);

            public static readonly IDriveMode IsdResolverAmplitudeCalibrationMode = new DriveMode(enumModesOfOperation.AmplitudCalibration, "Resolver amplitude calibration", 0xFF,
                new Dictionary<int, string> { { 4, "Start calibration" } },
                new Dictionary<int, string> { { 10, "Calibration completed" }, { 12, "Calibration running" }, { 13, "Calibration failed" } });

            public static readonly IDriveMode AmaMode = new DriveMode(enumModesOfOperation.Ama, "AMA mode", 0xFF,
                new Dictionary<int, string> { { 4, "Start AMA" } },
                new Dictionary<int, string> { { 10, "AMA completed" }, { 12, "AMA failed" }, { 13, "AMA running" } });

            public static readonly IDriveMode EncoderOffset = new DriveMode(enumModesOfOperation.FeedbackAdjustment, "Encoder offset adjustment", 0xFF,
                new Dictionary<int, string> { { 4, "Start adjustment" } },
                new Dictionary<int, string> { { 10, "Adjustment completed" }, { 12, "Adjustment running" } });

            /// <summary>
            /// The Cia402ControlBits values 4, 5 and 6 are bit indices, used as keys like the plain
            /// numbers in the other tables.
            /// </summary>
            public static readonly IDriveMode GearMode = new DriveMode((enumModesOfOperation)GearModeId, "Gear mode", 0xFF,
                new Dictionary<int, string> { { (int)Cia402ControlBits.SyncModeSelect1, "Sync mode select 1" }, { (int)Cia402ControlBits.SyncModeSelect2, "Sync mode select 2" }, { (int)Cia402ControlBits.LagSyncDirection, "Lag sync direction" } },
                null);

            public static readonly IDriveMode FrequencyResponseMode = new DriveMode((enumModesOfOperation)FrequencyResponseModeId, "Frequency response mode", 0xFF,
                new Dictionary<int, string> { { ControlWordModeBits.XBit_4, "Start measurement" } },
                new Dictionary<int, string> { { StatusWordModeBits.YBit_12, "Acquiring" } });

            public static readonly IDriveMode IsdInertiaMeasurement = new DriveMode(enumModesOfOperation.InertiaMeasurement, "Inertia measurement", 0xFF,
                new Dictionary<int, string> { { 4, "Start measurement" } },
                new Dictionary<int, string> { { 10, "Measurement succeeded" }, { 12, "Measurement done" }, { 13, "Measurement failed" } });

            /// <summary>
            /// Its name equals that of IsdInertiaMeasurement, so compare ModeId or the reference to
            /// tell the two apart.
            /// </summary>
            public static readonly IDriveMode InertiaMeasurementM380 = new DriveMode(enumModesOfOperation.CommissioningInertiaM380, "Inertia measurement", 0xFF,
                new Dictionary<int, string> { { 4, "Start measurement" } },
                new Dictionary<int, string> { { 10, "Measurement succeeded" }, { 12, "Measurement done" }, { 13, "Measurement failed" } });

            /// <summary>
            /// Each ModeId occurs once in this list, so GetMode's first-match search does not
            /// depend on the order. Ids 7 to 10 (ip, csp, csv, cst) have no entry.
            /// </summary>
            private static readonly IDriveMode[] AllModes =
            {
                NoMode, ProfilePositionMode, UToFMode, ProfileVelocityMode, TorqueProfileMode, HomingMode, CamMode, IsdCurveMode,
                IsdResolverAmplitudeCalibrationMode, AmaMode, EncoderOffset, GearMode, FrequencyResponseMode, IsdInertiaMeasurement,
                InertiaMeasurementM380
            };

            /// <summary>
            /// Does a linear search over the fifteen entries. For example, csp_mode (8) finds no
            /// entry and returns NoMode, while (enumModesOfOperation)(-7) returns GearMode.
            /// </summary>
            public static IDriveMode GetMode(enumModesOfOperation modeId)
            {
                foreach (IDriveMode mode in AllModes)
                {
                    if (mode.ModeId == modeId)
                    {
                        return mode;
                    }
                }
                return NoMode;
            }
        }
    }

    /// <summary>
    /// Mode specific control word bits of the CiA 402 gear mode.
    /// </summary>
    public enum Cia402ControlBits
    {
        /// <summary>
        /// The values are control word bit indices, not flags.
        /// </summary>
        SyncModeSelect1 = 4,
        SyncModeSelect2 = 5,
        LagSyncDirection = 6
    }

    /// <summary>
    /// Indices of the mode specific control word bits (X) as the tools address them.
    /// </summary>
    public static class ControlWordModeBits
    {
        /// <summary>
        /// Equals the new set-point bit index used in profile position mode.
        /// </summary>
        public const int XBit_4 = 4;
    }

    /// <summary>
    /// Indices of the mode specific status word bits (Y) as the tools address them.
    /// </summary>
    public static class StatusWordModeBits
    {
        /// <summary>
        /// Equals the set-point acknowledge bit index used in profile position mode.
        /// </summary>
        public const int YBit_12 = 12;
    }
}
