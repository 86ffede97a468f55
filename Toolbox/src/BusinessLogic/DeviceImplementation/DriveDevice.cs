/*
 * Represents a drive-type device that reports and sets its drive profile through object dictionary
 * entry 0x4050, and tracks the COB-IDs of receive PDOs 1 to 4. NMT state changes steer the PDO
 * handling. Stopped, Initialisation and Undefined abort pending operations and reset the cached
 * PDO COB-ID entries. PreOperational starts a thread-pool read of the RPDO COB-IDs into a map,
 * which GetCobIdFromRpdoIndex later reads under the same lock. Going offline also resets the PDO
 * entries. SetProfileSync writes the profile through a PDO when the entry is mapped for receive,
 * and otherwise through a read-compare-write with ReadSync and WriteSync.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic.DriveControl;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.DeviceImplementation
{
    public class DriveDevice : Device
    {
        /// <summary>
        /// One multiplexer for the active profile entry is shared by all instances.
        /// ACTIVE_PROFILE_OD_INDEX is a compile-time constant, so declaring it after this field
        /// does not affect the static initializer.
        /// </summary>
        private static ODMultiplexer deviceProfileMux = new ODMultiplexer(ACTIVE_PROFILE_OD_INDEX);
        private const ushort ACTIVE_PROFILE_OD_INDEX = (ushort)0x4050;

        protected override string SpecificInfo
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Maps RPDO numbers 1 to 4 to the COB-ID read from subindex 1 of 0x1400 to 0x1403. A
        /// thread-pool item writes it while callers read it, so every access locks on the
        /// dictionary itself.
        /// </summary>
        private Dictionary<ushort, uint> m_rpdoCobIdMap = new Dictionary<ushort, uint>();

        public DriveDevice(byte id,  FirmwareVersion firmwareVersion)
            : base(enumDeviceType.Drive, id, firmwareVersion)
        {
            this.GoneOnline += (sender, e) => 
            {
            };

            // Going offline resets only the object dictionary entries. m_rpdoCobIdMap keeps the
            // last COB-IDs that were read.
            this.GoneOffline += (sender, e) =>
            {
                InvalidatePdos();
            };
        }

        /// <summary>
        /// Returns the profile of the drive device
        /// If the bus is EPL or CANopen, the DS402 profile is returned
        /// On PN the Drive AC1 profile is returned as default or if bus is offline
        /// For all other busses, the profile is read from bus if device is online
        /// else the local value is returned
        /// </summary>
        public enumDriveProfile DriveProfile
        {
            get
            {
                // EPL and CAN always use DS402, so no entry is read for them.
                switch (this.Bus.BusType)
                {
                    case enumBusType.EplBus:
                    case enumBusType.CanBus:
                        return enumDriveProfile.Ds402;
                }

                ODEBasic ode;
                if (TryGetParameter(deviceProfileMux, out ode))
                {
                    // When the device is online and the cached value is stale, a synchronous read
                    // runs first. Its result code and u16 are ignored, and the value returned
                    // below is taken from ode.
                    if (State == OnlineState.online)
                    {
                        if (!ode.IsValid)
                        {
                            ushort u16;
                            base.ReadSync<ushort>(deviceProfileMux, out u16);
                        }
                    }
                    else if (Bus.BusType == enumBusType.ProfiNetBus)
                    {
                        return enumDriveProfile.ProfiDriveAc1;
                    }
                    return (enumDriveProfile)((ObjectDictionaryEntry<ushort>)ode).Value;
                }
                else if (Bus.BusType == enumBusType.ProfiNetBus)
                {
                    return enumDriveProfile.ProfiDriveAc1;
                }
                return enumDriveProfile.None;
            }
        }

        protected override void OnNmtStateChanged(NmtStateChangedEventArgs e)
        {
            switch (e.NewState)
            {
                case enumNMTState.Stopped:
                case enumNMTState.Initialisation:
                case enumNMTState.Undefined:
                    // Leaving operation aborts pending work and resets the PDO entries.
                    // Operational and any unlisted state fall through with no action.
                    AbortOperations();
                    InvalidatePdos();
                    break;
                case enumNMTState.PreOperational:
                    // Both arguments are ignored by EnablePdos, so this call only starts the
                    // background COB-ID read.
                    EnablePdos(false, false);
                    break;
            }
        }

        protected override object ConfigData(enumBusType busType)
        {
            return null;
        }

        /// <summary>
        /// Resets subindex 1 of all eight PDO communication entries in the local dictionary and
        /// skips any the device lacks. It does not clear m_rpdoCobIdMap.
        /// </summary>
        private void InvalidatePdos()
        {
            foreach (var cob in PdoCobIds)
            {
                var mux = new ODMultiplexer(cob, 1);
                ODEBasic ode;
                if (TryGetParameter(mux, out ode))
                {
                    ode.ResetToDefaultValue();
                }
            }
        }

        //arguments ignored
        /// <summary>
        /// Takes the COB-IDs of RPDO 1 to 4 (0x1400 to 0x1403, subindex 1) from the device, so
        /// GetCobIdFromRpdoIndex can address them. The reads run on the thread pool, so the NMT
        /// event that calls this is not held up by them.
        /// </summary>
        public uint EnablePdos(bool enableOnDevice, bool nmtStartIfNecessary)
        {
            // Returns NoError at once, before any read has run. A failed read leaves the map's
            // previous value for that RPDO in place.
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                // rpdoIndex steps 1 to 4 in line with 0x1400 to 0x1403 and advances even when a
                // read fails, so 0x1402 always lands under key 3.
                ushort rpdoIndex = 1;
                foreach (ushort cob in RPdoCobIds)
                {
                    uint cobId;
                    if (ReadSync(new ODMultiplexer(cob, 1), out cobId) == (uint)enumErrors.NoError)
                    {
                        lock (m_rpdoCobIdMap)
                        {
                            m_rpdoCobIdMap[rpdoIndex] = cobId;
                        }
                    }
                    rpdoIndex++;
                }
            });
            return (uint)enumErrors.NoError;
        }

        private IEnumerable<ushort> RPdoCobIds
        {
            get
            {
                yield return 0x1400;
                yield return 0x1401;
                yield return 0x1402;
                yield return 0x1403;
            }
        }

        /// <summary>
        /// Yields the four receive PDO communication indices, then the transmit ones at 0x1800 to
        /// 0x1803, eight in all.
        /// </summary>
        private IEnumerable<ushort> PdoCobIds
        {
            get
            {
                foreach (ushort pdo in RPdoCobIds)
                {
                    yield return pdo;
                }
                yield return 0x1800;
                yield return 0x1801;
                yield return 0x1802;
                yield return 0x1803;
            }
        }



        /// <summary>
        /// Returns false for a key outside 1 to 4, or until the background read for that RPDO has
        /// succeeded.
        /// </summary>
        internal bool GetCobIdFromRpdoIndex(ushort rpdoIndex, out uint cobId)
        {
            lock (m_rpdoCobIdMap)
            {
                return m_rpdoCobIdMap.TryGetValue(rpdoIndex, out cobId);
            }
        }

        protected override void DisposeImpl()
        {
            DriveControlDs402.Clean();
        }

        /// <summary>
        /// Returns false without logging if the device has no profile entry. A PDO write that fails
        /// does not fall back to the read-compare-write path; it goes straight to the error
        /// message.
        /// </summary>
        public bool SetProfileSync(enumDriveProfile deviceProfile)
        {
            ODEBasic ode;
            if (!TryGetParameter(deviceProfileMux, out ode))
            {
                return false;
            }
            bool isRPdo = false;
            if (Bus.ProcessDataEnabled)
            {
                // Check, if Pdos are no in the state to be changed
                if (CsPdoActive)
                {
                    // With cyclic-sync PDOs active their mapping decides, otherwise the user PDO
                    // mapping does. Either way, true means the entry is mapped for receive.
                    isRPdo = CsPdoIsMapped(deviceProfileMux, true);
                }
                else
                {
                    isRPdo = UserPdoIsMapped(deviceProfileMux, true);
                }
            }
            if (isRPdo)
            {
                var pdoReadVals = new List<KeyValuePair<ODMultiplexer, object>>
                { new KeyValuePair<ODMultiplexer, object>(deviceProfileMux, (ushort)deviceProfile)};
                if (UpdateViaPdo(pdoReadVals))
                {
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel,
                        "Device profile set to {0} on device [ID = {1}].", deviceProfile.ToString("F"), ID);

                    return true;
                }
            }
            else
            {
                ushort u16;
                if ((base.ReadSync<ushort>(deviceProfileMux, out u16) != (uint)enumErrors.NoError))
                {
                    // A failed read returns false before the error message below is written.
                    return false;
                }
                if (u16 == (ushort)deviceProfile)
                {
                    // The profile already matches, so nothing is written or logged.
                    return true;
                }
                if (base.WriteSync<ushort>(deviceProfileMux, (ushort)deviceProfile) == (uint)enumErrors.NoError)
                {
                    StandardOutput.WriteLine(OutputType.Information, LoggingLevel.MediumLevel,
                        "Device profile set to {0} on device [ID = {1}].", deviceProfile.ToString("F"), ID);

                    return true;
                }
            }
            StandardOutput.WriteLine(OutputType.Error, LoggingLevel.HighLevel,
                "Device profile could not be set to {0} on device [ID = {1}].", deviceProfile.ToString("F"), ID);

            return false;
        }
    }
}
