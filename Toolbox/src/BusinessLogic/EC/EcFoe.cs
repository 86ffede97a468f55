/*
 * Wraps EtherCAT file reads and writes on a device as queued operations. A bus communication
 * thread calls Perform, which runs the transfer through the shared EtherCAT interface and then
 * sets OperationFinished and OperationSuccessful. Meanwhile other threads poll Progress and those
 * flags, or call Cancel. The progress object handed to the transfer is the same one that Cancel
 * flags and Progress reads.
 */
using System;
using System.Linq;
using Dorrevia.Toolbox.OutputWindow;
using Dorrevia.Toolbox.DDEI;

namespace Dorrevia.Toolbox.BusinessLogic.EC
{
	/// <summary>
	/// Base class for EcFoe calls. It is derived from IOperation so that the class 
	/// can be queued to the communication thread of the bus instance responsible for the 
	/// comm port
	/// </summary>
	abstract class EcFoeOperation : IOperation
	{
		public bool OperationFinished { get; protected set; }
		public bool OperationSuccessful { get; protected set; }
		public readonly string RemoteFile;

		public uint Progress
		{
			get { return m_progress.value; }
		}

		/// <summary>
		/// Passed to ReadFile or WriteFile in Perform; its value feeds Progress and Cancel sets its
		/// cancel flag.
		/// </summary>
		protected DDEI.DDEI.DDEIFileProgress m_progress;
		private DateTime m_timeStamp;

		/// <summary>
		/// Automatically assigned to the devices in the currently connected EtherCAT network. 
		/// </summary>
		public ushort DeviceId { get; private set; }

		public EcFoeOperation(ushort deviceId, string remoteFile, DateTime timestamp)
		{
			this.RemoteFile = remoteFile;
			this.DeviceId = deviceId;
			this.m_timeStamp = timestamp;
			this.OperationFinished = false;

			m_progress = new DDEI.DDEI.DDEIFileProgress();
		}

		public abstract bool Cancel();

		#region IOperation implementation

		public abstract void Perform(DeviceBus bus);

		public ODEBasic Ode
		{
			get { return null; }
		}

		public DateTime Timestamp
		{
			get { return m_timeStamp; }
			
		}

		public int TimeDelay
		{
			get { return 0; }
		}

		#endregion
	}

	class EcFoeGetOperation : EcFoeOperation
	{

		private byte[] m_data;

		public byte[] Data
		{
			get
			{
				// Returns a copy only after a successful finish, so callers cannot alter the
				// stored buffer; in every other case an empty array comes back.
				if (OperationFinished && OperationSuccessful)
				{
					byte[] ret = new byte[m_data.Length];
					Array.Copy(m_data, ret, m_data.Length);
					return ret;
				}
				return new byte[0];
			}
		}

		public EcFoeGetOperation(ushort deviceId, string remoteFile) :
			base(deviceId, remoteFile, DateTime.Now)
		{
		}

		public override void Perform(DeviceBus bus)
		{
			m_progress.value = 0;
			// A result of zero bytes counts as failure, so an empty remote file reports
			// unsuccessful. Exceptions from ReadFile are not caught here and leave
			// OperationFinished false.
			int read = BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.ReadFile(DeviceId, RemoteFile, m_progress, out m_data);
			OperationSuccessful = (read > 0);
			OperationFinished = true;
		}

		public override bool Cancel()
		{
			// If Perform completes after this call, it overwrites the finished and successful
			// flags with its own result.
			m_progress.cancel = true;
			OperationFinished = true;
			OperationSuccessful = false;
			return true;

		}
	}

	class EcFoePutOperation : EcFoeOperation
	{
		byte[] m_data;

		public EcFoePutOperation(ushort deviceId, string targetFile, byte[] data) :
			base(deviceId, targetFile, DateTime.Now)
		{
			this.m_data = data;
		}

		public override void Perform(DeviceBus bus)
		{
			try
			{
				m_progress.value = 0;
				int written = BusManager.Instance.BusConfig.EtherCatConfig.EtherCatInterface.WriteFile(DeviceId, RemoteFile, m_progress, m_data);
				OperationSuccessful = (written > 0);
			}
			catch
			{
				OperationSuccessful = false;
			}
			OperationFinished = true;
		}

		public override bool Cancel()
		{
			m_progress.cancel = true;
			OperationFinished = true;
			OperationSuccessful = false;
			return true;
		}
	}
}
