/*
 * Manages cam-mode operation of a drive, with one instance per DriveControlDs402 kept in a static
 * registry guarded by a lock. An instance is created on first request and disposed when a device
 * removal finds its drive control disposed. Each instance listens for changes of object 0x3805 on
 * the device, copies them into StatusWord and raises CamStatusUpdated. Profiles move as files to
 * and from slots 0–7, while configuration, parsing state, blending and offsets are plain object
 * reads and writes through Write. Write uses a PDO update when cyclic traffic is on and the object
 * is mapped, and a synchronous write otherwise; profile switching uses a control-word bit 4
 * handshake that a thread-pool worker completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Xml;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class CamControl : IOdeValueChangedEventListener, IDisposable
    {
        public delegate void CamStatusUpdatedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised from OnValueUpdated, on the thread that calls it, only when the status object's
        /// value actually changed.
        /// </summary>
        public event CamStatusUpdatedEventHandler CamStatusUpdated;
            
        /// <summary>
        /// Base index for per-profile objects: slot n uses 0x3810 + n, with subindex 1 for the
        /// configuration word and subindex 2 for the parsing state, so slot 7 reaches 0x3817.
        /// </summary>
        private const ushort CAM_CONFIG_OD_INDEX = 0x3810;
        /// <summary>
        /// The status object this class subscribes to in the constructor and filters for in
        /// OnValueUpdated.
        /// </summary>
        private const ushort CAM_STATUS_OD_INDEX = 0x3805;
        private const ushort CAM_MASTER_OFFSET_INDEX = 0x3806;
        private const ushort CAM_SLAVE_OFFSET_INDEX = 0x3807;
        private const ushort CAM_MIN_BLENDING_DIST_OD_INDEX = 0x380A;
        private const ushort CAM_CMD_OD_INDEX = 0x3800;

        /// <summary>
        /// Static multiplexers are shared by all instances and passed to whichever Device an
        /// instance targets.
        /// </summary>
        private static ODMultiplexer profileSelectorMux = new ODMultiplexer((ushort)StandardObjects.ModuleCamSelection);
        private static ODMultiplexer controlWordMux = new ODMultiplexer((ushort)StandardObjects.ControlWord);
        private static ODMultiplexer statusWordMux = new ODMultiplexer((ushort)StandardObjects.StatusWord);
        private static ODMultiplexer minBlendingDistMux = new ODMultiplexer((ushort)StandardObjects.ModuleMinBlendDistance);
        private static ODMultiplexer camMasterOffsetMux = new ODMultiplexer((ushort)StandardObjects.ModuleMasterOffset);
        private static ODMultiplexer camSlaveOffsetMux = new ODMultiplexer((ushort)StandardObjects.ModuleSlaveOffset);
        /// <summary>
        /// Subindices 1 to 4 of the switch-action object carry the control code and the three
        /// parameters of a CamControlWord, which SendCommand sends together.
        /// </summary>
        private static ODMultiplexer camCmdCtrlCodeMux = new ODMultiplexer((ushort)StandardObjects.ModuleSwitchAction, 0x01);
        private static ODMultiplexer camCmdParam1Mux = new ODMultiplexer((ushort)StandardObjects.ModuleSwitchAction, 0x02);
        private static ODMultiplexer camCmdParam2Mux = new ODMultiplexer((ushort)StandardObjects.ModuleSwitchAction, 0x03);
        private static ODMultiplexer camCmdParam3Mux = new ODMultiplexer((ushort)StandardObjects.ModuleSwitchAction, 0x04);
        private static ODMultiplexer guideValPosMux = new ODMultiplexer((ushort)StandardObjects.ModuleGuidanceValue);
        private static ODMultiplexer guideValVelMux = new ODMultiplexer((ushort)StandardObjects.ModuleVelGuidanceValue);

        /// <summary>
        /// Guards currentControls across GetCamControl, IsCamControlInitialized and the
        /// device-removal handler.
        /// </summary>
        private static object staticSyncLock = new object();

        static CamControl()
        {
            // Subscribed once, when the type is first used; static field initializers, including
            // currentControls, run before this body.
            DeviceManager.Instance.DeviceRemoved += Instance_DeviceRemoved;
        }

        /// <summary>
        /// Runs for every removed device; for drives it disposes and drops each registry entry
        /// whose drive control reports IsDisposed, not only an entry matching the removed device.
        /// </summary>
        private static void Instance_DeviceRemoved(object sender, DeviceManager.DeviceEventArgs e)
        {
            // The lock has no braces, so it covers the whole if statement below.
            lock (staticSyncLock)
            if (e.device is DriveDevice)
            {
                // Entries are collected first because removing from the dictionary while
                // enumerating its Keys would throw InvalidOperationException.
                Stack<DriveControlDs402> toBeRemoved = new Stack<DriveControlDs402>();
                foreach (DriveControlDs402 control in currentControls.Keys)
                {
                    if (control.IsDisposed)
                    {
                        toBeRemoved.Push(control);
                    }
                }

                while (toBeRemoved.Count > 0)
                {
                    DriveControlDs402 removedControl = toBeRemoved.Pop();
                    // Disposing detaches the status listener before the entry is dropped from the
                    // registry.
                    currentControls[removedControl].Dispose();
                    currentControls.Remove(removedControl);
                }
            }
        }

        public static bool IsCamControlInitialized(DriveControlDs402 control)
        {
            lock(staticSyncLock)
            {
                return currentControls.ContainsKey(control);
            }
        }

        /// <summary>
        /// Registry of one CamControl per drive control; it is only read or changed under
        /// staticSyncLock.
        /// </summary>
        private static Dictionary<DriveControlDs402, CamControl> currentControls = new Dictionary<DriveControlDs402, CamControl>();

        /// <summary>
        /// Returns the existing instance or creates and registers one, so repeated calls for the
        /// same drive control share one listener and one StatusWord.
        /// </summary>
        public static CamControl GetCamControl(DriveControlDs402 driveControl)
        {
            lock (staticSyncLock)
            {
                if (!currentControls.ContainsKey(driveControl))
                {
                    currentControls.Add(driveControl, new CamControl(driveControl));
                }

                return currentControls[driveControl];
            }
        }

        private DriveControlDs402 m_driveControl;

        public DriveControlDs402 DriveControl { get { return m_driveControl; } }

        public DriveDevice Device { get { return m_driveControl.Device; } }
        public CamControlWord ControlWord { get; private set; }
        public CamStatusWord StatusWord { get; private set; }

        /// <summary>
        /// Private, so instances only come from GetCamControl; both words start at zero until the
        /// first status change arrives.
        /// </summary>
        private CamControl(DriveControlDs402 control)
        {
            m_driveControl = control;
            this.ControlWord = new CamControlWord(0);
            this.StatusWord = new CamStatusWord(0);
            // Registers for change notifications of the status object; Dispose removes this
            // registration.
            this.Device.AddEventListener(new ODMultiplexer(CAM_STATUS_OD_INDEX), this);
        }


        #region Camprofiles and files functions
        public bool TransmitCamProfileSdo(CamProfile profile, int profileIndex)
        {
            if (profileIndex >= 0)
            {
            }

            return false;
        }

        /// <summary>
        /// Uploads a profile to slot 0–7; any other index returns false before any file work.
        /// progressCallback receives percentages from 0 to 100, 101 on completion and 102 on
        /// failure, and the method returns the result of FileService.Put.
        /// </summary>
        public bool TransmitCamProfileFile(CamProfile profile, int profileIndex, Func<int, bool> progressCallback)
        {
            if (profileIndex < 0 || profileIndex >= 8)
            {
                return false;
            }

            bool upload = false;

            // Slots are numbered from one on the device: index 0 maps to DSP/fs/Profile1.cam and
            // index 7 to Profile8.cam.
            string destinationFilename = "DSP/fs/Profile" + (profileIndex + 1).ToString() + ".cam";

            string fileToUpload = string.Empty;

            // Progress handler passed to Put; it returns true in every case.
            Func<FileTransferProgressEventArgs, bool> uploadProgressCallback = (e) =>
                {
                    if (e.OperationSuccessful)
                    {
                        if (e.OperationComplete)
                        {
                            // Completion is signalled before any percentage reported by the same
                            // event.
                            progressCallback(101); 
                        }

                        // A percentage is derived only when Tag is a three-element int array
                        // holding bytes done and total size: 512 of 2048 gives 0.25 and reports
                        // 25.
                        if (e.Tag is int[])
                        {
                            int[] handles = e.Tag as int[];

                            if (handles.Length == 3)
                            {
                                int offsetDownloaded = handles[0];
                                int filesize = handles[1];

                                double percentage = (double)offsetDownloaded / (double)filesize;

                                progressCallback((int)(percentage * 100.0));
                            }
                        }
                    }
                    else
                    {
                        progressCallback(102);
                    }

                    return true;
                };

            // Records whether fileToUpload must be freed; it is set only after a temporary path
            // has been obtained.
            bool createdTempfile = false;
            try
            {
                // A profile without a file name is serialized to a temporary file, so Put receives
                // a path on disk either way.
                if (string.IsNullOrEmpty(profile.Filename))
                {
                    fileToUpload = Dorrevia.Toolbox.BusinessLogic.FileService.Instance.NextTempFilepath;
                    createdTempfile = true;

                    XmlDocument doc = profile.Serialize();
                    doc.Save(fileToUpload);
                }
                else
                {
                    fileToUpload = profile.Filename;
                }

                upload = Dorrevia.Toolbox.BusinessLogic.FileService.Instance.Put(device: Device, localFile: fileToUpload, remoteFile: destinationFilename, progressFunc: uploadProgressCallback);
            }
            finally
            {
                // The temporary path is released even if serialization or Put throws; a file
                // supplied by the caller is left untouched.
                if (createdTempfile)
                {
                    Dorrevia.Toolbox.BusinessLogic.FileService.Instance.FreeTempFilepath(fileToUpload);
                }
            }

            return upload;
        }

        /// <summary>
        /// Downloads a profile from slot 0–7 into a local temporary file and parses it; the out
        /// profile is null on an invalid index or a failed download.
        /// </summary>
        public bool GetCamProfileFile(int profileIndex, out CamProfile profile)
        {
            if (profileIndex < 0 || profileIndex >= 8)
            {
                profile = null;
                return false;
            }

            bool downloadSuccessful = false;

            string sourceFilenameOnDevice = "DSP/fs/Profile" + (profileIndex + 1).ToString() + ".cam";
            string tempLocalFilename = string.Empty;

            // Get fills tempLocalFilename with the path of the local copy.
            downloadSuccessful = Dorrevia.Toolbox.BusinessLogic.FileService.Instance.Get(Device, sourceFilenameOnDevice, out tempLocalFilename);

            if (downloadSuccessful)
            {
                XmlDocument docFromDevice = new XmlDocument();
                try
                {
                    // A file that is not well-formed XML is caught here instead of propagating.
                    docFromDevice.Load(tempLocalFilename);
                    downloadSuccessful = true;
                }
                catch (Exception)
                {
                    downloadSuccessful = false;
                }

                ReadOnlyCollection<String> fileLoadLog;
                // Parse is called with false and its load log is discarded; the return value is
                // finally decided by whether Parse produced a profile.
                profile = CamProfile.Parse(docFromDevice, false, out fileLoadLog);

                downloadSuccessful = profile != null;
            }
            else
            {
                profile = null;
            }

            return downloadSuccessful;
        }


        /// <summary>
        /// Writes the configuration word to subindex 1 of 0x3810 + profileIndex, so index 2 writes
        /// 0x3812 sub 1; a zero return from WriteSync counts as success.
        /// </summary>
        public bool SetConfiguration(CamProfileConfiguration configuration, int profileIndex)
        {
            if (profileIndex < 0 || profileIndex >= 8)
            {
                return false;
            }

            ushort index = (ushort)(CAM_CONFIG_OD_INDEX + profileIndex);
            byte subindex = 0x01;
            ODMultiplexer mux = new ODMultiplexer(index, subindex);

            return Device.WriteSync(mux, configuration.Word) == 0;
        }

        /// <summary>
        /// Reads the same subindex that SetConfiguration writes; on any failure the out value is
        /// null.
        /// </summary>
        public bool GetConfiguration(int profileIndex, out CamProfileConfiguration configuration)
        {
            if (profileIndex < 0 || profileIndex >= 8)
            {
                configuration = null;
                return false;
            }

            ushort index = (ushort)(CAM_CONFIG_OD_INDEX + profileIndex);
            byte subindex = 0x01;
            ODMultiplexer mux = new ODMultiplexer(index, subindex);

            ushort config;
            if (Device.ReadSync(mux, out config) == 0)
            {
                configuration = new CamProfileConfiguration(config);
                return true;
            }
            else
            {
                configuration = null;
                return false;
            }
        }

        /// <summary>
        /// Reads subindex 2 of the profile's object; a read failure and a raw value with no
        /// matching CamParsingStateCode both yield false and a null state.
        /// </summary>
        public bool GetParsingState(int profileIndex, out CamProfileParsingState state)
        {
            if (profileIndex < 0 || profileIndex >= 8)
            {
                state = null;
                return false;
            }

            ushort index = (ushort)(CAM_CONFIG_OD_INDEX + profileIndex);
            byte subindex = 0x02;
            ODMultiplexer mux = new ODMultiplexer(index, subindex);

            ushort parsingval;
            if (Device.ReadSync(mux, out parsingval) == 0)
            {
                CamParsingStateCode parseResult = (CamParsingStateCode)parsingval;
                // Enum.IsDefined keeps unknown device codes from becoming unnamed enum values.
                if (Enum.IsDefined(typeof(CamParsingStateCode), parseResult))
                {
                    state = new CamProfileParsingState(parseResult);
                    return true;
                }
            }

            state = null;
            return false;
        }
        #endregion Camprofiles and files

        #region Controlword and statusword related parameters
        /// <summary>
        /// Selects profile slot 0–7 while the drive is in ISD cam mode, then raises control bit 4,
        /// with bit 5 set from changeImmediately, so the drive takes over the profile. It returns
        /// true before the drive has acknowledged.
        /// </summary>
        public bool SetActiveProfile(int profileIndex, bool changeImmediately)
        {
            if (profileIndex < 0 || profileIndex >= 8)
            {
                return false;
            }

            if (m_driveControl.CurrentMode.ModeId != enumModesOfOperation.ISDCamMode)
            {
                return false;
            }

            ushort val;
            Device.ReadSync(profileSelectorMux, out val);
            // Active profile is bit 0..10

            // Delayed change is bit 14
            // Drive must shutdown when changing directly
            val &= 0xC000;
            // Only bits 14 and 15 of the read value survive the mask, and the slot number plus one
            // fills the low bits: reading 0x4005 and selecting index 2 writes 0x4003.
            ushort setVal = (ushort)((profileIndex + 1) | val);
            if (!Write(profileSelectorMux, setVal))
            {
                return false;
            }

            // cw is the drive control's current control word object; every write in this method
            // reuses it, and the worker below captures it.
            IControlWord cw = m_driveControl.CurrentControlWord;
            // Bit 4 is written low first so that the following high write forms a rising edge,
            // even if the bit was already set.
            m_driveControl.CurrentMode.SetControlBitValue(4, false);
            m_driveControl.CurrentMode.ConfigureControlWord(cw);
            if (!Write(controlWordMux, cw.ToODValue()))
            {
                return false;
            }
            m_driveControl.CurrentMode.SetControlBitValue(4, true);
            m_driveControl.CurrentMode.SetControlBitValue(5, changeImmediately);
            m_driveControl.CurrentMode.ConfigureControlWord(cw);
            if (!Write(controlWordMux, cw.ToODValue()))
            {
                return false;
            }
            
            // The background worker completes the handshake by lowering bit 4 again once status
            // bit 12 is set. It polls every 20 ms for up to 5000 ms and then exits without
            // touching the control word.
            ThreadPool.QueueUserWorkItem((o) =>
                {
                    int curWaitTime = 5000;
                    int waitTime = 20;
                    // The flag comes from the bus type and its cyclic setting alone; without
                    // cyclic traffic the worker requests explicit status word reads.
                    bool pdoUpdate = ((BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication) ||
                                      (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus && BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication));
                    while (true)
                    {
                        if (m_driveControl.CurrentStatusWord[12])
                        {
                            m_driveControl.CurrentMode.SetControlBitValue(4, false);
                            m_driveControl.CurrentMode.ConfigureControlWord(cw);
                            Write(controlWordMux, cw.ToODValue());
                            break;
                        }
                        else
                        {
                            curWaitTime -= waitTime;
                            if (curWaitTime <= 0)
                            {
                                return;
                            }

                            if (!pdoUpdate)
                            {
                                // curWaitTime runs 4980, 4960 and so on, and only multiples of 150
                                // trigger a read: the first comes at 4800 (after 200 ms), then one
                                // every 300 ms.
                                if (curWaitTime % 150 == 0)
                                {
                                    Device.Read(statusWordMux, 0);
                                }
                            }
                            Thread.Sleep(waitTime);
                        }
                    }
                });

            // Returns true once both control word writes succeed, however the background handshake
            // ends.
            return true;
        }

        /// <summary>
        /// Maps to control word bit 9; the setter does nothing and the getter returns false unless
        /// the device is online and in ISD cam mode.
        /// </summary>
        public bool UseBlending
        {
            set
            {
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online && DriveControl.CurrentMode.ModeId == enumModesOfOperation.ISDCamMode)
                {
                    IControlWord cw = m_driveControl.CurrentControlWord;
                    m_driveControl.CurrentMode.SetControlBitValue(9, value);
                    m_driveControl.CurrentMode.ConfigureControlWord(cw);
                    Write(controlWordMux, cw.ToODValue());
                }
            }
            get
            {
                // The getter reports the locally held control word bit, not a fresh read from the
                // drive.
                return (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online &&
                        DriveControl.CurrentMode.ModeId == enumModesOfOperation.ISDCamMode &&
                        m_driveControl.CurrentControlWord[9]);
            }
        }

        /// <summary>
        /// Raw blending distance. The getter uses the cached value when the parameter is marked
        /// valid and a synchronous read otherwise, and it yields 0 when the device is offline.
        /// </summary>
        public uint MinBlendingDistance
        {
            set
            {
                Write(minBlendingDistMux, value);
            }
            get
            {
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
                {
                    uint minBlendDist = 0;
                    ODEBasic ode;
                    // TryGetParameter fails when the device has no entry for the object, which
                    // leaves the result at 0.
                    if (Device.TryGetParameter(minBlendingDistMux, out ode))
                    {
                        bool valueIsUpToDate = ode.IsValid;
                        if (valueIsUpToDate)
                        {
                            Device.TryGetCurrentValue<uint>(minBlendingDistMux, out minBlendDist);
                        }
                        else
                        {
                            Device.ReadSync<uint>(minBlendingDistMux, out minBlendDist);
                        }
                    }

                    return minBlendDist;
                }
                return 0;
            }
        }

        /// <summary>
        /// Degree view of MinBlendingDistanceRev: 90 degrees becomes 0.25 revolutions.
        /// </summary>
        public float MinBlendingDistanceDeg
        {
            get
            {
                return MinBlendingDistanceRev * 360.0f;
            }
            set
            {
                MinBlendingDistanceRev = value / 360.0f;
            }
        }

        /// <summary>
        /// The full 32-bit unsigned range stands for one revolution in the raw distance and offset
        /// values.
        /// </summary>
        private const double MAX_INT_AS_DOUBLE = (double)UInt32.MaxValue;
        public float MinBlendingDistanceRev
        {
            set
            {
                // Scales a revolution fraction to the raw range: 0.25 gives (uint)(4294967295 ×
                // 0.25) = 1073741823 after truncation. Only fractions from 0 up to 1 fit in a
                // uint.
                MinBlendingDistance = (uint)(MAX_INT_AS_DOUBLE * value);
            }
            get
            {
                return (float)(MinBlendingDistance / MAX_INT_AS_DOUBLE);
            }
        }

        /// <summary>
        /// Raw master offset, read with the same cached-or-synchronous pattern as
        /// MinBlendingDistance.
        /// </summary>
        public int CamMasterOffset
        {
            set
            {
                Write(camMasterOffsetMux, value);
            }
            get
            {
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
                {
                    int masterOffset = 0;
                    ODEBasic ode;
                    if (Device.TryGetParameter(camMasterOffsetMux, out ode))
                    {
                        bool valueIsUpToDate = ode.IsValid;
                        if (valueIsUpToDate)
                        {
                            Device.TryGetCurrentValue<int>(camMasterOffsetMux, out masterOffset);
                        }
                        else
                        {
                            Device.ReadSync<int>(camMasterOffsetMux, out masterOffset);
                        }
                    }

                    return masterOffset;
                }
                return 0;
            }
        }

        public float CamMasterOffsetRev
        {
            set
            {
                // Values outside −0.5 to 0.5 revolutions are ignored without an error.
                if (value <= 0.5f && value >= -0.5f)
                {
                    // Sign and magnitude are encoded separately: the magnitude is scaled to the
                    // raw range and bit 31 marks negative values, so −0.1 gives 429496729
                    // (0x19999999) with bit 31 set, which is 0x99999999.
                    uint val = (uint)(MAX_INT_AS_DOUBLE * Math.Abs(value));
                    if (Math.Sign(value) < 0)
                    {
                        val |= (uint)0x80000000;
                    }

                    CamMasterOffset = (int)val;
                }
            }
            get
            {
                // The getter divides the signed raw integer by the full unsigned range.
                return (float)(CamMasterOffset / MAX_INT_AS_DOUBLE);
            }
        }

        public float CamMasterOffsetDeg
        {
            get
            {
                return CamMasterOffsetRev * 360.0f;
            }
            set
            {
                CamMasterOffsetRev = value / 360.0f;
            }
        }

        
        /// <summary>
        /// Unlike the master offset, the slave offset is written and read as a float in
        /// revolutions, without scaling.
        /// </summary>
        public float CamSlaveOffsetRev
        {
            set
            {
                Write(camSlaveOffsetMux, value);
            }
            get
            {
                if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
                {
                    float slaveOffset = 0;
                    ODEBasic ode;
                    if (Device.TryGetParameter(camSlaveOffsetMux, out ode))
                    {
                        bool valueIsUpToDate = ode.IsValid;
                        if (valueIsUpToDate)
                        {
                            Device.TryGetCurrentValue<float>(camSlaveOffsetMux, out slaveOffset);
                        }
                        else
                        {
                            Device.ReadSync<float>(camSlaveOffsetMux, out slaveOffset);
                        }
                    }

                    return slaveOffset;
                }
                return 0;
            }
        }
        #endregion Controlword and statusword related parameters

        #region Command related functions
        /// <summary>
        /// Sends a cam command as one PDO update of the four switch-action subindices. It fails
        /// without sending when the device is offline, when cmd is null or its control code is not
        /// accepted by IsValid, or when the current control code cannot be read.
        /// </summary>
        public bool SendCommand(CamControlWord cmd)
        {
            if (DeviceManager.Instance.DeviceOnlineState(Device) != OnlineState.online)
            {
                return false;
            }

            if (cmd == null)
            {
                return false;
            }

            if (!cmd.IsValid)
            {
                return false;
            }

            ushort currentCmdVal;
            if (Device.ReadSync(camCmdCtrlCodeMux, out currentCmdVal) != 0)
            {
                return false;
            }

            // Bit 15 of the control code is set opposite to the value on the device, so even a
            // repeated identical command reaches the drive as a changed value.
            if ((currentCmdVal & 0x8000) == 0x8000)
            {
                // SetToggleBit modifies the caller's cmd object in place.
                cmd.SetToggleBit(false);
            }
            else
            {
                cmd.SetToggleBit(true);
            }
            
            return Device.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(camCmdCtrlCodeMux, cmd.ControlCodeValue),
                                       new KeyValuePair<ODMultiplexer, object>(camCmdParam1Mux, cmd.Parameter1Value),
                                       new KeyValuePair<ODMultiplexer, object>(camCmdParam2Mux, cmd.Parameter2Value),
                                       new KeyValuePair<ODMultiplexer, object>(camCmdParam3Mux, cmd.Parameter3Value));
        }
        #endregion Command related functions

        #region Support functions
        /// <summary>
        /// True only when the active bus is Powerlink or EtherCAT with cyclic communication on;
        /// Powerlink over X20 reports false.
        /// </summary>
        private bool CyclicCommunication
        {
            get
            {
                if (BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CommunicationOverX20)
                {
                    return false;
                }

                return ((BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication) ||
                        (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus && BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication));
            }
        }

        /// <summary>
        /// Common write path: an offline device returns false. With cyclic communication, a value
        /// mapped in either the CS or the user PDO set goes out by PDO update; anything else goes
        /// by synchronous write, where a zero return means success.
        /// </summary>
        private bool Write<T>(ODMultiplexer mux, T value)
        {
            bool sendValueViaPdos = false;
            if (DeviceManager.Instance.DeviceOnlineState(Device) == OnlineState.online)
            {                
                if (CyclicCommunication)
                {
                    sendValueViaPdos = (Device.CsPdoIsMapped(mux, true) || Device.UserPdoIsMapped(mux, true));
                }
            }
            else
            {
                return false; //can't write to a device, that is no longer online
            }

            if (sendValueViaPdos)
            {
                return Device.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(mux, value));
            }
            else
            {                
                return Device.WriteSync<T>(mux, value) == 0;
            }
        }

        /// <summary>
        /// Listener callback for registered objects: only the status object is handled, and
        /// unchanged values are dropped before StatusWord or the event is touched.
        /// </summary>
        public void OnValueUpdated<T>(object sender, ODEventArgs<T> e)
        {
            if (e.Multiplexer.Index == CAM_STATUS_OD_INDEX)
            {
                if (e.Value.Equals(e.OldValue))
                {
                    return;
                }

                // Convert.ToUInt32 accepts whatever numeric T the notification carries.
                this.StatusWord.Value = Convert.ToUInt32(e.Value);

                if (CamStatusUpdated != null)
                {
                    CamStatusUpdated(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Detaches the status listener unless the device is already disposed; it leaves the
        /// registry entry in place, and the device-removal handler removes that.
        /// </summary>
        public void Dispose()
        {
            if (!Device.Disposed)
            {
                Device.RemoveEventListener(new ODMultiplexer(CAM_STATUS_OD_INDEX, 0), this);
            }
        }
        #endregion Support functions

        #region EnterModeWithParameters
        /// <summary>
        /// Puts the drive into ISD cam mode and applies blending, offsets and the active profile.
        /// With cyclic communication everything goes out in one PDO update; otherwise the mode is
        /// set synchronously and the properties are written one by one.
        /// </summary>
        public bool EnterCamModeWithParameters(bool useBlending, float minBlendingDistanceRev, float camMasterOffsetRev, float camSlaveOffsetRev, int activeProfile, bool changeImmediately, bool controlParamCam)
        {
            if (CyclicCommunication)
            {
                // Here the control word bits are set directly on cw, not through
                // CurrentMode.SetControlBitValue as in SetActiveProfile.
                IControlWord cw = m_driveControl.CurrentControlWord;
                cw[9] = useBlending;
                cw[6] = controlParamCam;
                uint minBlendDist = (uint)(MAX_INT_AS_DOUBLE * minBlendingDistanceRev);
                int masterOffset = 0;
                // Uses the same sign-magnitude encoding as CamMasterOffsetRev, but an out-of-range
                // offset is sent as 0 instead of being skipped.
                if (camMasterOffsetRev <= 0.5f && camMasterOffsetRev >= -0.5f)
                {
                    uint val = (uint)(MAX_INT_AS_DOUBLE * Math.Abs(camMasterOffsetRev));
                    if (Math.Sign(camMasterOffsetRev) < 0)
                    {
                        val |= (uint)0x80000000;
                    }

                    masterOffset = (int)val;
                }
                ushort val2;
                Device.ReadSync(profileSelectorMux, out val2);
                // Active profile is bit 0..10

                // Delayed change is bit 14
                // Drive must shutdown when changing directly
                val2 &= 0xE000;
                // The 0xE000 mask keeps bits 13 to 15: reading 0xE002 and selecting profile 4
                // writes 0xE005.
                ushort setVal = (ushort)((activeProfile + 1) | val2);
                
                cw[4] = true;
                cw[5] = changeImmediately;
                // Mode of operation, control word, parameters, profile selector and the current
                // guide value position and velocity are all passed in a single UpdateViaPdo call.
                if (m_driveControl.UpdateViaPdo(new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer((ushort)StandardObjects.ModesOfOperation), DriveModes.IsdCamMode.ModeId),
                                                new KeyValuePair<ODMultiplexer, object>(new ODMultiplexer((ushort)StandardObjects.ControlWord), cw.ToODValue()),
                                                new KeyValuePair<ODMultiplexer, object>(minBlendingDistMux, minBlendDist),
                                                new KeyValuePair<ODMultiplexer, object>(camMasterOffsetMux, masterOffset),
                                                new KeyValuePair<ODMultiplexer, object>(camSlaveOffsetMux, camSlaveOffsetRev),
                                                new KeyValuePair<ODMultiplexer, object>(profileSelectorMux, setVal),
                                                new KeyValuePair<ODMultiplexer, object>(guideValPosMux, BusManager.Instance.GuideValueProvider.PositionRaw),
                                                new KeyValuePair<ODMultiplexer, object>(guideValVelMux, BusManager.Instance.GuideValueProvider.Velocity)))
                {
                    Thread.Sleep(1);
                    ThreadPool.QueueUserWorkItem((o) =>
                        {
                            int curWaitTime = 5000;
                            int waitTime = 20;
                            bool pdoUpdate = ((BusManager.Instance.CurrentBusType == enumBusType.EplBus && BusManager.Instance.BusConfig.PowerlinkConfig.CyclicCommunication) ||
                                              (BusManager.Instance.CurrentBusType == enumBusType.EtherCATBus && BusManager.Instance.BusConfig.EtherCatConfig.CyclicCommunication));
                            while (true)
                            {
                                // Unlike SetActiveProfile's worker, this one clears bit 4 only
                                // when the drive reports ISD cam mode as well as status bit 12.
                                if (m_driveControl.CurrentMode.ModeId == enumModesOfOperation.ISDCamMode &&
                                    m_driveControl.CurrentStatusWord[12])
                                {
                                    cw[4] = false;
                                    Write(controlWordMux, cw.ToODValue());
                                    break;
                                }
                                else
                                {
                                    curWaitTime -= waitTime;
                                    if (curWaitTime <= 0)
                                    {
                                        return;
                                    }

                                    if (!pdoUpdate)
                                    {
                                        if (curWaitTime % 150 == 0)
                                        {
                                            Device.Read(statusWordMux, 0);
                                        }
                                    }
                                    Thread.Sleep(waitTime);
                                }
                            }
                        });
                    return true;
                }

                return false;
            }
            else
            {
                // Fallback without cyclic traffic: each setter below goes through Write and its
                // result is not reported, so only SetModeSync and SetActiveProfile decide the
                // return value.
                if (DriveControl.SetModeSync(enumModesOfOperation.ISDCamMode, 100))
                {
                    UseBlending = useBlending;
                    MinBlendingDistanceRev = minBlendingDistanceRev;
                    CamMasterOffsetRev = camMasterOffsetRev;
                    CamSlaveOffsetRev = camSlaveOffsetRev;
                    return SetActiveProfile(activeProfile, changeImmediately);
                }
                return false;
            }
        }
        #endregion EnterModeWithParameters
    }
}
