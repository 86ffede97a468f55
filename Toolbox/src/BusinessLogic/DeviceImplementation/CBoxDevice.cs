/*
 * Device subclass for the CBox. Beyond the base Device, it supplies the EMCY COB-ID address and
 * reads the first RPDO and TPDO COB-IDs from subindex 1 of 0x1400 and 0x1800. EnablePdos clears
 * bit 31 of each COB-ID, entering pre-operational first when needed and optionally starting the
 * node afterwards. It keeps the resulting COB-IDs in RpdoCobId and TpdoCobId.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    public class CBoxDevice : Device
    {

        #region requirements for Device implementation

        /// <summary>
        /// A new multiplexer for 0x1014 subindex 0 is built on every read.
        /// </summary>
        protected internal override ODMultiplexer EmcyCobIdAddress
        {
            get
            {
                return new ODMultiplexer
                (
                    0x1014,
                    0x00
                );
            }
        }

        protected override string SpecificInfo
        {
            get
            {
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// The communication parameter indices of the first RPDO and TPDO; subindex 1 of each holds
        /// the COB-ID.
        /// </summary>
        public readonly UInt16 RpdoCobIdIndex = 0x1400;
        public readonly UInt16 TpdoCobIdIndex = 0x1800;

        internal CBoxDevice(byte id, FirmwareVersion firmwareVersion)
            : base(enumDeviceType.CBox, id, firmwareVersion)
        {

        }

        #region device implementation requirements

        internal override bool PerformDeviceChecks()
        {
            // No checks for this device
            return true;
        }
        protected override object ConfigData(enumBusType busType)
        {
            // Not required
            return null;
        }
        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {
            // Not required
        }

        #endregion
        /// <summary>
        /// Uses literal 0x1400 rather than RpdoCobIdIndex, so a change to one must be mirrored in
        /// the other.
        /// </summary>
        public bool TryGetRpdoCobId(out UInt32 cobId)
        {

            return TryGetCurrentValue(
                new ODMultiplexer(
                        0x1400,
                        0x01
                        ),
                out cobId);

        }

        public bool TryGetTpdoCobId(out UInt32 cobId)
        {
            return TryGetCurrentValue(
                new ODMultiplexer(
                        0x1800,
                        0x01
                        ),
                out cobId);
        }

        /// <summary>
        /// Written only by EnablePdo after a successful read; 0 until then.
        /// </summary>
        public UInt32 RpdoCobId { get; private set; }
        public UInt32 TpdoCobId { get; private set; }


        /// <summary>
        /// Configures the RPDO first and the TPDO only if that returned 0. nmtStartIfNecessary goes
        /// only to the TPDO call, so any node start comes after both PDOs are handled. The first
        /// nonzero error code is returned.
        /// </summary>
        public UInt32 EnablePdos(bool enableOnDevice, bool nmtStartIfNecessary)
        {

            UInt32 enableResult = 0;

            enableResult = EnablePdo(RpdoCobIdIndex, enableOnDevice, false);
            
            if (enableResult == 0)
            {
                enableResult = EnablePdo(TpdoCobIdIndex, enableOnDevice, nmtStartIfNecessary);
                return enableResult;
            }
            else
            {
                return enableResult;
            }

        }

        private UInt32 EnablePdo(ushort pdoIndex, bool enableOnDevice, bool nmtStartIfNecessary)
        {
            UInt32 errorCode = 0;

            bool preopStarted = false;

            ODMultiplexer cobIdMux = new ODMultiplexer(
                                                        pdoIndex,
                                                        0x01
                                                       );

            // Read cob id (first try to get cached value, otherwise send read REQUEST)
            ODEBasic cobIdOde;
            // Prefers the cached entry and falls back to a synchronous read only when the entry is
            // not valid.
            TryGetParameter(cobIdMux, out cobIdOde);

            UInt32 cobId;
            if (cobIdOde.IsValid)
            {
                cobId = (cobIdOde as ObjectDictionaryEntry<UInt32>).Value;
            }
            else
            {

                errorCode = ReadSync(cobIdMux, out cobId);
                if (errorCode != 0)
                {
                    // Returns before updating RpdoCobId or TpdoCobId.
                    return errorCode;
                }
            }

            if (enableOnDevice)
            {
                // Transform to bytes
                Byte[] inBytes = BitConverter.GetBytes(cobId);

                BitArray bitarr = new BitArray(inBytes);

                // The 4 bytes give a 32-bit BitArray, and index 31 is the top COB-ID bit. For
                // example, 0x80000201 has it set and is rewritten as 0x00000201.
                bool validity = bitarr[bitarr.Length - 1];

                if (validity == true)
                {
                    // Set corresponding bit to "0" (enabled)
                    if (NmtState != enumNMTState.PreOperational && !preopStarted)
                    {
                        // Switches the node to pre-operational only when it is not already there,
                        // and records that so the node can be started again below.
                        BusManager.Instance.EnterPreOperational(ID);
                        preopStarted = true;
                    }

                    bitarr[bitarr.Length - 1] = false;

                    // Convert back to cob id
                    bitarr.CopyTo(inBytes, 0);

                    cobId = BitConverter.ToUInt32(inBytes, 0);

                    // Write cob id to device
                    WriteSync(cobIdMux, cobId);
                    // Reads back so that cobId and the raised update event carry the device's
                    // stored value.
                    ReadSync(cobIdMux, out cobId);

                    (cobIdOde as ObjectDictionaryEntry<UInt32>).RaiseUpdateEvent(cobId, true, false);
                }
            }

            // Any index other than TpdoCobIdIndex is stored as the RPDO COB-ID.
            if (pdoIndex == TpdoCobIdIndex)
            {
                TpdoCobId = cobId;
            }
            else
            {
                RpdoCobId = cobId;
            }

            if (nmtStartIfNecessary)
            {
                // Starts the node if this call moved it to pre-operational or if it is not yet
                // operational.
                if (preopStarted || NmtState != enumNMTState.Operational)
                {
                    BusManager.Instance.StartRemoteNode(ID);
                }
            }

            return errorCode;
        }

        /// <summary>
        /// Nothing device-specific to release.
        /// </summary>
        protected override void DisposeImpl()
        {

        }
    }
}
