/*
 * Owns the two touch probe configurations and the status poller for one drive, and writes their
 * settings to the device. TransmitConfiguration packs probe 1's byte and probe 2's byte into one
 * 16-bit word written to object 0x60B8, sending AcceptByte for the chosen probe and IgnoreByte for
 * the other. SetAnalogInputConfiguration does a read-modify-write on object 0x200F so that only
 * the function fields of the two analog inputs change. Dispose tears down all three child objects
 * and drops the device reference.
 */
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.TouchProbeControl
{
    #region class TouchProbe

    public class TouchProbeControl : IOdeValueChangedEventListener, IDisposable
    {
        #region Construction and members

        private DriveDevice m_device;
        private object m_syncLock = new object();

        private ODMultiplexer touchProbeFunctionMux = new ODMultiplexer(0x60B8, 0x00);
        private ODMultiplexer analogUserInputConfigMux = new ODMultiplexer(0x200F, 0x00);


        public TouchProbeStatus TouchProbeStatus { get; private set; }

        public TouchProbeControl(DriveDevice device)
        {
            m_device = device;

            // Both configurations and the status object share the same device; the status object
            // registers its device listeners in its own constructor.
            this.TouchProbe1Config = new TouchProbeConfiguration(device);
            this.TouchProbe2Config = new TouchProbeConfiguration(device);
            this.TouchProbeStatus = new TouchProbeStatus(device);
        }

        #endregion

        #region Properties

        public TouchProbeConfiguration TouchProbe1Config { get; private set; }

        public TouchProbeConfiguration TouchProbe2Config { get; private set; }


        #endregion

        #region Event registration and handling

        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// The method sets the analog user inputs to generic user input with active polarity.
        /// The user has to take care to connect the desired functionality himself.
        /// </summary>
        public void SetAnalogInputConfiguration()
        {
            ushort analogUserInputConfig;
            // The current word is read first so that bits outside the two function fields are
            // written back unchanged.
            m_device.ReadSync(analogUserInputConfigMux, out analogUserInputConfig);

            bool[] readInputConfig = ConvertToBitArray(analogUserInputConfig);

            // Bits 0–2 become code 1 (bit 0 set, bits 1 and 2 clear); these are the positions
            // DualAnalogUserInputsConfig reads as FunctionInput1.
            readInputConfig[0] = true;
            readInputConfig[1] = false;
            readInputConfig[2] = false;

            // The same code 1 goes into bits 8–10, the FunctionInput2 field.
            readInputConfig[8] = true;
            readInputConfig[9] = false;
            readInputConfig[10] = false;


            analogUserInputConfig = ConvertToUshort(readInputConfig);
            m_device.Write(analogUserInputConfigMux, analogUserInputConfig);
        }

        /// <summary>
        /// Transmits the configuration for touch probe 1 and 2
        /// </summary>
        /// <param name="touchProbeIndex"></param>
        public void TransmitConfiguration(int touchProbeIndex)
        {
            byte touchProbe1Config, touchProbe2Config;

            // If we are configuring 1, ignore the measurements from 2 and vice versa
            if (touchProbeIndex == 1)
            {
                touchProbe1Config = TouchProbe1Config.AcceptByte;
                touchProbe2Config = TouchProbe2Config.IgnoreByte;
            }
            else if (touchProbeIndex == 2)
            {
                touchProbe1Config = TouchProbe1Config.IgnoreByte;
                touchProbe2Config = TouchProbe2Config.AcceptByte;
            }
            else
            {
                // Any index other than 1 or 2 throws before anything is written.
                throw new ArgumentException("The supported touch probe indexes are 1 and 2");
            }

            // Probe 2 goes in the high byte and probe 1 in the low byte; with probe 1 at 0x07 and
            // an all-clear probe 2 (IgnoreByte 0x80), index 1 sends 0x8007.
            ushort config = (ushort)(touchProbe2Config << 8 | touchProbe1Config);
            m_device.Write(touchProbeFunctionMux, config);
        }

        #endregion

        #region Disposal

        private bool disposed = false;

        /// <summary>
        /// TouchProbeStatus is disposed here as well, so its timer and device listeners stop
        /// with this call.
        /// </summary>
        public void Dispose()
        {
            lock (m_syncLock)
            {
                if (!disposed)
                {
                    TouchProbe1Config.Dispose();
                    TouchProbe1Config = null;

                    TouchProbe2Config.Dispose();
                    TouchProbe2Config = null;

                    TouchProbeStatus.Dispose();
                    TouchProbeStatus = null;

                    m_device = null;
                }

                disposed = true;
            }
        }

        #endregion

        #region helper functions
        /// <summary>
        /// Unpacks a ushort into 16 bools with index 0 as the least significant bit, the inverse of
        /// ConvertToUshort.
        /// </summary>
        private bool[] ConvertToBitArray(ushort status)
        {
            BitArray array = new BitArray(BitConverter.GetBytes(status));
            bool[] bits = new bool[16];
            array.CopyTo(bits, 0);
            return bits;
        }

        private ushort ConvertToUshort(bool[] bitArray)
        {
            // For a 16-element array this gives 15 / 8 + 1 = 2 bytes, the size ToUInt16 needs.
            byte[] bytes = new byte[(bitArray.Length - 1) / 8 + 1];
            BitArray helpBitArray = new BitArray(bitArray);
            helpBitArray.CopyTo(bytes, 0);

            return BitConverter.ToUInt16(bytes, 0);
        }

        #endregion
    }
    #endregion


}
