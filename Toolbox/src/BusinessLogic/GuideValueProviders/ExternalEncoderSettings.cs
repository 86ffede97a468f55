/*
 * Exposes the external encoder configuration of one device as properties that read and write its
 * object dictionary directly, with no caching. Every get performs a synchronous read and every set
 * a synchronous write. Each access first checks that DeviceManager reports the device online. When
 * the device is offline, or a read returns a nonzero status, getters fall back to 0, false or
 * NoEncoder, and setters do nothing. The settings live at index 0x3000, subindices 1 to 8, plus an
 * enable flag at 0x3001, subindex 0.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic.GuideValueProviders
{
    public class ExternalEncoderSettings
    {
        #region Free variables 

        /// <summary>
        /// The device that all reads and writes go to; it is set once by the internal constructor.
        /// </summary>
        Device m_device;

        #endregion

        #region PDO multiplexers of external encoder settings
        /// <summary>
        /// These multiplexers are static and shared by every instance; only the device differs
        /// between instances.
        /// </summary>
        static ODMultiplexer multiturnBitsMux = new ODMultiplexer(0x3000, 1);
        static ODMultiplexer singleturnBitsMux = new ODMultiplexer(0x3000, 2);
        static ODMultiplexer alignBitsMux = new ODMultiplexer(0x3000, 3);
        static ODMultiplexer flagBitsMux = new ODMultiplexer(0x3000, 4);
        static ODMultiplexer clockFreqMux = new ODMultiplexer(0x3000, 5);
        static ODMultiplexer crcPolyMux = new ODMultiplexer(0x3000, 6);
        static ODMultiplexer grayEncodingMux = new ODMultiplexer(0x3000, 7);
        static ODMultiplexer encoderTypeMux = new ODMultiplexer(0x3000, 8);
        static ODMultiplexer enableMux = new ODMultiplexer(0x3001, 0);

        #endregion

        #region Encoder settings Properties
        public ExternalEncoderType Type
        {
            get
            {
                ushort et;
                // The online check runs first, so an offline device is never read; a zero return
                // from ReadSync is taken as success.
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(encoderTypeMux, out et) == 0)
                {
                    ExternalEncoderType eet = (ExternalEncoderType)et;
                    // A raw value that matches no defined ExternalEncoderType member is reported
                    // as NoEncoder instead of being passed through.
                    if (!Enum.IsDefined(typeof(ExternalEncoderType), eet))
                    {
                        eet = ExternalEncoderType.NoEncoder;
                    }
                    return eet;
                }
                return ExternalEncoderType.NoEncoder;
            }
            set
            {
                // Undefined enum values are dropped without writing, so a cast from an arbitrary
                // number cannot reach the device.
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && Enum.IsDefined(typeof(ExternalEncoderType), value))
                {
                    ushort tmp = (ushort)value;
                    m_device.WriteSync(encoderTypeMux, tmp);
                }
            }
        }

        public ushort MultiturnBits
        {
            get
            {
                ushort tmp;
                // A zero from this getter is ambiguous: it may be the device's value, an offline
                // device or a failed read.
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(multiturnBitsMux, out tmp) == 0)
                {
                    return tmp;
                }
                return 0;
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    // The write result is not checked; a caller must read the value back to
                    // confirm it.
                    m_device.WriteSync(multiturnBitsMux, value);
                }
            }
        }

        public ushort SingleTurnBits
        {
            get
            {
                ushort tmp;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(singleturnBitsMux, out tmp) == 0)
                {
                    return tmp;
                }
                return 0;
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(singleturnBitsMux, value);
                }
            }
        }

        public ushort AlignBits
        {
            get
            {
                ushort tmp;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(alignBitsMux, out tmp) == 0)
                {
                    return tmp;
                }
                return 0;
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(alignBitsMux, value);
                }
            }
        }

        public ushort FlagBits
        {
            get
            {
                ushort tmp;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(flagBitsMux, out tmp) == 0)
                {
                    return tmp;
                }
                return 0;
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(flagBitsMux, value);
                }
            }
        }

        public float ClockFrequencyMhz
        {
            get
            {
                float tmp;
                // This setting is read and written as a float, unlike the ushort settings around
                // it.
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(clockFreqMux, out tmp) == 0)
                {
                    return tmp;
                }
                return 0;
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(clockFreqMux, value);
                }
            }
        }

        public ushort CrcPolynomial
        {
            get
            {
                ushort tmp;
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(crcPolyMux, out tmp) == 0)
                {
                    return tmp;
                }
                return 0;
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    m_device.WriteSync(crcPolyMux, value);
                }
            }
        }

        public bool UseGrayCoding
        {
            get
            {
                ushort tmp;
                // Any nonzero stored value counts as gray coding on, so 2 reads as true.
                return (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(grayEncodingMux, out tmp) == 0 && tmp > 0);
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    // The value is written back as exactly 1 or 0.
                    m_device.WriteSync(grayEncodingMux, value ? (ushort)1 : (ushort)0);
                }
            }
        }

        public bool Enable
        {
            get
            {
                ushort tmp;
                // Only a stored value of exactly 1 counts as enabled, so 2 reads as false, unlike
                // UseGrayCoding.
                return (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online && m_device.ReadSync(enableMux, out tmp) == 0 && tmp == 1);
            }
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(m_device) == OnlineState.online)
                {
                    // The value is written as a byte, while the getter reads the same object as a
                    // ushort.
                    m_device.WriteSync(enableMux, value ? (byte)1 : (byte)0);
                }
            }
        }

        #endregion

        /// <summary>
        /// The constructor is internal, so instances are created within this assembly for a given
        /// device.
        /// </summary>
        internal ExternalEncoderSettings(Device device)
        {
            m_device = device;
        }
    }
}
