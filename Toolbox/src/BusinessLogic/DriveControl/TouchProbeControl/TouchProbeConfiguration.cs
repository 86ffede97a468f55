/*
 * Keeps one touch probe's eight configuration bits in memory and turns them into the byte a caller
 * writes to the drive. Properties map enum values onto fixed bits: bit 0 enable, bit 1 trigger
 * mode, bits 2–3 source, bits 4 and 5 positive and negative edge sampling, and bit 6 the accept
 * condition. AcceptByte and IgnoreByte return the same seven bits and differ only in bit 7, which
 * they force clear or set. Nothing is written to the device from this class; TouchProbeControl
 * combines two of these bytes into one write.
 */
using System;
using System.Collections;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;


namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    #region class TouchProbeConfiguration

    public class TouchProbeConfiguration : IOdeValueChangedEventListener, IDisposable
    {
        #region Construction and member variables

        private DriveDevice m_device;
        private object       m_syncLock = new object();

        /// <summary>
        /// Index 0 is the least significant bit of the byte; no member sets index 7, whose value
        /// comes only from AcceptByte or IgnoreByte.
        /// </summary>
        private bool[]      m_configBits;

        internal TouchProbeConfiguration(DriveDevice device)
        {
            m_device = device;

            // All bits start false: disabled, trigger on first event, source Input, both sampling
            // edges disabled and accept condition Always.
            m_configBits = new bool[8];

            RegisterEventHandlers();
        }

        #endregion

        #region Properties

        internal byte AcceptByte
        {
            get
            {
                // The BitArray holds its own copy of the bools, so setting bit 7 below leaves
                // m_configBits untouched.
                BitArray bitArray = new BitArray(m_configBits);
                bitArray.Set(7, false);

                byte[] data = new byte[1];
                // With eight bits the copy fills exactly one byte; for example enabled, continuous
                // and source ZeroImpulse set bits 0, 1 and 2, so AcceptByte is 0x07.
                bitArray.CopyTo(data, 0);

                return data[0];
            }
        }

        internal byte IgnoreByte
        {
            get
            {
                BitArray bitArray = new BitArray(m_configBits);
                // Same bits as AcceptByte with bit 7 set, so the example above gives 0x87.
                bitArray.Set(7, true);

                byte[] data = new byte[1];
                bitArray.CopyTo(data, 0);

                return data[0];
            }
        }

        /// <summary>
        /// Values other than the two listed cases leave bit 1 as it was.
        /// </summary>
        public TouchProbeTrigger TriggerType
        {
            get
            {
                return m_configBits[1] ? TouchProbeTrigger.Continuous : TouchProbeTrigger.TriggerFirstEvent;
            }
            set
            {
                switch (value)
                {
                    case TouchProbeTrigger.TriggerFirstEvent:
                        m_configBits[1] = false;
                        break;
                    case TouchProbeTrigger.Continuous:
                        m_configBits[1] = true;
                        break;
                }
            }
        }

        public TouchProbeSource Source
        {
            get
            {
                // Bits 2 and 3 are read as a two-bit code: both clear is Input, bit 2 alone is
                // ZeroImpulse and bit 3 alone is Custom.
                if (m_configBits[2] == false && m_configBits[3] == false)
                {
                    return TouchProbeSource.Input;
                }
                else if (m_configBits[2] == true && m_configBits[3] == false)
                {
                    return TouchProbeSource.ZeroImpulse;
                }
                else if (m_configBits[2] == false && m_configBits[3] == true)
                {
                    return TouchProbeSource.Custom;
                }
                else
                {
                    // Both bits set has no named source and reads back as Unknown; no case in the
                    // setter produces that pair.
                    return TouchProbeSource.Unknown;
                }
            }
            set
            {
                switch (value)
                {
                    case TouchProbeSource.Input:
                        m_configBits[2] = false;
                        m_configBits[3] = false;
                        break;
                    case TouchProbeSource.ZeroImpulse:
                        m_configBits[2] = true;
                        m_configBits[3] = false;
                        break;
                    case TouchProbeSource.Custom:
                        m_configBits[2] = false;
                        m_configBits[3] = true;
                        break;
                    // Unknown and any other value leave both bits unchanged, so the previous
                    // source stays in force.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Positive and negative edge sampling are independent bits, so both can be enabled at
        /// once.
        /// </summary>
        public TouchProbeSamplingConfig SamplingConfigPositive
        {
            get
            {
                return m_configBits[4] ? TouchProbeSamplingConfig.Enable : TouchProbeSamplingConfig.Disable;
            }
            set
            {
                switch (value)
                {
                    case TouchProbeSamplingConfig.Disable:
                        m_configBits[4] = false;
                        break;
                    case TouchProbeSamplingConfig.Enable:
                        m_configBits[4] = true;
                        break;
                }
            }
        }

        public TouchProbeSamplingConfig SamplingConfigNegative
        {
            get
            {
                return m_configBits[5] ? TouchProbeSamplingConfig.Enable : TouchProbeSamplingConfig.Disable;
            }
            set
            {
                switch (value)
                {
                    case TouchProbeSamplingConfig.Disable:
                        m_configBits[5] = false;
                        break;
                    case TouchProbeSamplingConfig.Enable:
                        m_configBits[5] = true;
                        break;
                }
            }
        }

        public TouchProbeTriggerEvent TriggerEventAcceptCondition
        {
            get
            {
                return m_configBits[6] ? TouchProbeTriggerEvent.Window : TouchProbeTriggerEvent.Always;
            }
            set
            {
                switch (value)
                {
                    case TouchProbeTriggerEvent.Always:
                        m_configBits[6] = false;
                        break;
                    case TouchProbeTriggerEvent.Window:
                        m_configBits[6] = true;
                        break;
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Enable and Disable change only bit 0 in memory; the new value reaches the drive through
        /// AcceptByte or IgnoreByte, as TouchProbeControl.TransmitConfiguration uses them.
        /// </summary>
        public void Enable()
        {
            m_configBits[0] = true;
        }

        public void Disable()
        {
            m_configBits[0] = false;
        }

        #endregion

        #region Event registration and handling

        private void RegisterEventHandlers()
        {
        }

        private void UnregisterEventHandlers()
        {
        }

        public void OnValueUpdated<T> (object sender, ODEventArgs<T> e)
        {

        }
        #endregion

        #region Disposal

        private bool disposed = false;

        /// <summary>
        /// The lock and flag make repeat calls harmless, because only the first call unregisters
        /// and drops the device reference.
        /// </summary>
        public void Dispose()
        {
            lock (m_syncLock)
            {
                if (!disposed)
                {
                    UnregisterEventHandlers();

                    m_device = null;
                }

                disposed = true;
            }
        }

        #endregion
    }

    #endregion
}
