using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dorrevia.Toolbox.OutputWindow;

namespace Dorrevia.Toolbox.BusinessLogic.EC
{
	/// <summary>
	/// Code specific to EtherCAT handling in Toolbox
	/// </summary>
	public class EC
	{
		/// <summary>
		/// EtherCAT specific : Local store of the DDEI interface
		/// </summary>
		public DDEI.DDEI EtherCatInterface { get; internal set; }

		// EtherCAT minimum version
		public const ushort ECAT_MIN_VERSION_MAJOR = 3;
		public const ushort ECAT_MIN_VERSION_MINOR = 4;
		public const ushort ECAT_MIN_VERSION_BETA = 0;

		/// <summary>
		/// Our networks NMT cycle length, important for PEL synchronization
		/// </summary>
		public UInt32 NMT_CycleLen_U32
		{
			get
			{
				// Default cycle length of 2250000; the "5/10 KHz" switching frequency setting
				// shortens it to 2200000.
				UInt32 NMT_CycleLen_U32 = 2250000;

				// Only this exact setting string selects the shorter cycle; any other value keeps
				// the default.
				if (Dorrevia.Toolbox.Properties.Settings.Default.EcatSwitchFrequency == "5/10 KHz")
				{
					NMT_CycleLen_U32 = 2200000;
				}

				return NMT_CycleLen_U32;
			}
		}

		#region EtherCAT cyclic configuration

		public bool CyclicCommunication
		{
			get { return EtherCatInterface.CyclicCommunication; }
			set { EtherCatInterface.CyclicCommunication = value; }
		}

		public bool SuspendPdoProcessing
		{
			get { return EtherCatInterface.SuspendCyclicCommunication; }
			set { EtherCatInterface.SuspendCyclicCommunication = value; }
		}

		public bool UseDistributedClocks
		{
			get
			{
				return EtherCatInterface.UseDistributedClocks;
			}
			set
			{
				EtherCatInterface.UseDistributedClocks = value;
			}

		}

		#endregion

		private object m_pdoUpdateLock = new object();

		/// <summary>
		/// Updates the PDO mapping for all slaves that are encoded in the project. 
		/// This is called when the device list in the project is changed due 
		/// to changes in the operating mode. 
		/// (e.g. affects VDQ when the Vacon 100 switches from BASIC to FULL mode)
		/// </summary>
		/// <remarks>
		/// The intent of the device bus disconnect below is to ensure that all slaves
		/// will be go into PRE OPERATIONAL, when the bus is reconnected. The PDO mapping
		/// feature in @KBUS, however, makes it a NOP, if the device is already in PRE
		/// OPERATIONAL.
		/// </remarks>
		public void UpdatePdoMapping()
		{
			// Serializes concurrent remapping requests so that one disconnect/reconnect cycle
			// finishes before the next begins.
			lock (m_pdoUpdateLock)
			{

				// Snapshot the online devices before disconnecting, so the same set is brought
				// back online afterwards.
				List<Device> OnlineDevices = new List<Device>(DeviceManager.Instance.OnlineDevices);

				String NetworkName = BusManager.Instance.CurrentNetName;

				// Disconnecting forces the slaves back through PRE OPERATIONAL on reconnect, which
				// is where the new PDO mapping gets applied.
				BusManager.Instance.DisconnectFromNet();
				// we need to wait a bit, before the EtherCAT Stack gets shut down
				Thread.Sleep(15);

				if (StandardOutput.VerboseMode)
				{
					foreach (Device d in OnlineDevices)
					{
						StandardOutput.WriteLine(OutputType.Information, LoggingLevel.Verbose, "UpdatePdoMapping(): NMT State Device {0} is {1}", d.NameString, this.EtherCatInterface.GetNmtState((ushort)d.ID).ToString());
					}

				}
				StandardOutput.WriteLine(OutputType.Information, LoggingLevel.LowLevel, "UpdatePdoMapping(): Disconnected from bus, trying to reconnect ...");
				// Reconnects to CurrentNetwork; NetworkName is captured above but never passed
				// here.
				BusManager.Instance.ConnectToNet(BusManager.Instance.CurrentNetwork);
				// Fixed wait that gives the stack time to come back up before TryGoOnline is
				// called; a shorter delay may make devices fail to go online.
				Thread.Sleep(2000);

				DeviceConnectionState lastState = new DeviceConnectionState();
				StandardOutput.WriteLine(OutputType.Information, LoggingLevel.LowLevel, "UpdatePdoMapping(): Reconnected to the bus, trying go online");

				List<Device> FailList;
				// Devices that fail to go online are returned in FailList, but they are not
				// reported or retried here.
				DeviceManager.Instance.TryGoOnline(OnlineDevices, out FailList, lastState);

			}

		}

	}
}
