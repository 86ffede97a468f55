/*
 * Reads and rewrites the PDO mapping of an EtherCAT slave through its object dictionary.
 * CreateForDevice builds an EcPdoMapping, and when the bus is online UpdateFromDevice reads the
 * sync manager modes from 0x1C00, each sync manager's assigned mapping indexes from 0x1C10 plus
 * its index, and the entries of each mapping index as PdoEntry lists.
 * EcPdoMappingProcedure.SetMappings moves the device to Pre-Operational, resolves the requested
 * multiplexers to parameters, writes and rereads each sync manager's mapping, then restores the
 * earlier NMT state. Reading and writing share one 32-bit entry layout: index in the high word,
 * subindex in bits 15 to 8, length in bits 7 to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Dorrevia.Toolbox.OutputWindow;


namespace Dorrevia.Toolbox.BusinessLogic.EC
{
	// Fieldbus independent

	/// <summary>
	/// Describes a PDO mapping entry for a mapped parameter
	/// </summary>
	public class PdoEntry
	{

		public ODMultiplexer Multiplexer { get; private set; }

		public int LengthBits { get; private set; }

		public int LengthBytes
		{
			// Integer division truncates, so a 12-bit entry reports 1 byte and entries shorter
			// than 8 bits report 0.
			get { return LengthBits/8; }
		}

		public int OffsetBits { get; private set; }

		public int OffsetBytes
		{
			get { return OffsetBits/8; }
		}

		#region Constructors

		public PdoEntry(ODMultiplexer ode, int lengthBits, int offsetBits)
		{
			this.Multiplexer = ode;
			this.LengthBits = lengthBits;
			this.OffsetBits = offsetBits;
		}

		#endregion

		#region Overrides

		public override string ToString()
		{
			return String.Format("{0}, offset: {1}, length: {2} ", this.Multiplexer.ToString(), this.OffsetBytes, this.LengthBytes);
		}

		/// <summary>
		/// Hashing and equality use only the multiplexer, so two entries for the same object
		/// compare equal whatever their length or offset; IsMappingSet depends on this through
		/// List.Contains.
		/// </summary>
		public override int GetHashCode()
		{
			return Multiplexer.GetHashCode();
		}

		public override bool Equals(Object obj)
		{
			if (obj == null)
			{
				return false;
			}

			PdoEntry pe = obj as PdoEntry;
			if (pe == null)
			{
				return false;
			}

			return (pe.Multiplexer == Multiplexer);
		}

		#endregion

	}

	// Fieldbus dependent

	public class EcPdoMapping
	{
		byte m_numberOfSyncManagers;
		/// <summary>
		/// Zero-based sync manager indexes that UpdateFromDevice found in mode 3 (Rx) and mode 4
		/// (Tx); entries are added but not removed, and the read-only views below wrap these same
		/// lists.
		/// </summary>
		List<byte> m_rpdoSyncManagerIndexes;
		List<byte> m_tpdoSyncManagerIndexes;

		// key = syncmanager index, value = list of mapping indexes
		Dictionary<byte, List<ushort>> m_mappingIndexes;

		// key = syncmanager index, value = mapped objects per mapping index
		Dictionary<byte, Dictionary<ushort, List<PdoEntry>>> m_mappedObjectIndexes;

		public Device Device { get; private set; }

		// sync manager indexes
		public byte NumberOfSyncManagers
		{
			get { return m_numberOfSyncManagers; }
			set
			{
				m_numberOfSyncManagers = value;
				IsValid = false;
			}
		}

		/// <summary>
		/// readonly, sync manager indexes with rx pdo mode ( 0x1C12 of slave )
		/// </summary>
		public ReadOnlyCollection<byte> RxPdoSyncManagerIndexes { get; private set; }

		/// <summary>
		/// readonly, sync manager indexes of tx pdos
		/// </summary>
		public ReadOnlyCollection<byte> TxPdoSyncManagerIndexes { get; private set; }

		/// <summary>
		/// Returns the stored list itself, so it reflects later updates; an unknown sync manager
		/// yields an empty array.
		/// </summary>
		public IEnumerable<ushort> GetMappingIndexes(byte syncManager)
		{
			List<ushort> list;
			if (m_mappingIndexes.TryGetValue(syncManager, out list))
			{
				return list;
			}
			return new ushort[0];
		}

		private void SetMappingIndexes(byte syncManager, params ushort[] indexes)
		{
			SetMappingIndexes(syncManager, (IEnumerable<ushort>)indexes);
		}

		private void SetMappingIndexes(byte syncManager, IEnumerable<ushort> indexes)
		{
			List<ushort> list;
			if (!m_mappingIndexes.TryGetValue(syncManager, out list))
			{
				list = new List<ushort>();
				m_mappingIndexes.Add(syncManager, list);
			}
			list.Clear();
			list.AddRange(indexes);
			IsValid = false;
		}

		public void AddMappingIndex(byte syncManager, ushort mappingIndex)
		{
			if (!m_mappingIndexes.ContainsKey(syncManager))
			{
				m_mappingIndexes.Add(syncManager, new List<ushort>());
			}
			m_mappingIndexes[syncManager].Add(mappingIndex);
			IsValid = false;
		}

		public Dictionary<ushort, List<PdoEntry>> GetMappedObjects(byte syncManager)
		{
			Dictionary<ushort, List<PdoEntry>> ret;
			// Null both before the first UpdateFromDevice and for a sync manager that is not in
			// PDO mode.
			if (m_mappedObjectIndexes != null && m_mappedObjectIndexes.TryGetValue(syncManager, out ret))
			{
				return ret;
			}
			return null;
		}

		private Dictionary<byte, Dictionary<ushort, List<PdoEntry>>> ReadMappedObjectIndexes()
		{
			var ret = new Dictionary<byte, Dictionary<ushort, List<PdoEntry>>>();

			// Read Tx pdo mappings
			foreach (byte syncManager in m_tpdoSyncManagerIndexes)
			{
				ret.Add(syncManager, ReadMappedObjectIndexes(syncManager));
			}
			// Read Rx pdo mappings
			foreach (byte syncManager in m_rpdoSyncManagerIndexes)
			{
				ret.Add(syncManager, ReadMappedObjectIndexes(syncManager));
			}
			return ret;
		}

		private Dictionary<ushort, List<PdoEntry>> ReadMappedObjectIndexes(byte syncManager)
		{
			var ret = new Dictionary<ushort, List<PdoEntry>>();
			var mappingIndexes = GetMappingIndexes(syncManager);
			// The offset runs on across all mapping indexes of the sync manager instead of
			// restarting per mapping index, giving each entry its bit position in the whole sync
			// manager image.
			int offsetBits = 0;
			foreach (ushort mapIndex in mappingIndexes)
			{
				ret.Add(mapIndex, new List<PdoEntry>());
				// get number of mapped indexes
				var nrOfIndexesMux = new ODMultiplexer(mapIndex, 0);

				byte numberOfMappedIndexes;
				// Subindex 0 of a mapping index holds its entry count; the entries follow in
				// subindexes 1 to that count.
				Device.ReadSync(nrOfIndexesMux, out numberOfMappedIndexes);

				for (byte subIndex = 1; subIndex <= numberOfMappedIndexes; subIndex++)
				{
					ODMultiplexer mux = new ODMultiplexer(mapIndex, subIndex);
					UInt32 val;
					Device.ReadSync(mux, out val);

					// Example: 0x60400010 decodes to index 0x6040, subindex 0x00, length 16 bits;
					// two such entries get offsets 0 and 16.
					ushort odIndex = (ushort)((val & 0xffff0000) >> 16);
					byte odSubIndex = (byte)((val & 0xff00) >> 8);
					byte odLength = (byte)((val & 0xff));
					ret[mapIndex].Add(new PdoEntry(new ODMultiplexer(odIndex, odSubIndex), odLength, offsetBits));
					offsetBits += odLength;
				}
			}

			return ret;
		}

		internal bool IsMappingSet(byte syncManager, Dictionary<ushort,List<ODEBasic>> mappingObjects)
		{
			var newList = Convert(mappingObjects);
			
			// Throws if UpdateFromDevice has not read this sync manager, because the field is null
			// before the first read and the indexer requires the key.
			var currentMapping = m_mappedObjectIndexes[syncManager];

			// Matches when both sides have the same mapping indexes with the same entry counts and
			// each new entry is found in the current list; entry order, lengths and offsets are
			// not compared.
			if (newList.Count != currentMapping.Count)
			{
				return false;
			}
			foreach (var kvp in newList)
			{
				if (!currentMapping.ContainsKey(kvp.Key))
				{
					return false;
				}
				var entries = kvp.Value;
				var curEntries = currentMapping[kvp.Key];
				if (curEntries.Count != entries.Count)
				{
					return false;
				}
				foreach (PdoEntry entry in entries)
				{
					if (!curEntries.Contains(entry))
					{
						return false;
					}
				}

			}
			return true;
		}

		private Dictionary<ushort, List<PdoEntry>> Convert(Dictionary<ushort, List<ODEBasic>> mappingObjects)
		{
			var ret = new Dictionary<ushort, List<PdoEntry>>();
			foreach (var kvp in mappingObjects)
			{
				int pdoOffsetBits = 0;
				// Null parameters are dropped. Each entry's offset is the running total after
				// adding its own length, e.g. lengths 16 and 32 give offsets 16 and 48.
				ret.Add(kvp.Key, new List<PdoEntry>(kvp.Value
					.Where(e => e != null)
					.Select(e => new PdoEntry(e.Multiplexer, LengthInBits(e), pdoOffsetBits += LengthInBits(e)))));
			}
			return ret;
		}

		public bool WriteMappedObjectIndexes(byte syncManager, Dictionary<ushort, List<ODEBasic>> mappingObjects)
		{
			return WriteMappedObjectIndexes(syncManager, Convert(mappingObjects));
		}

		private int LengthInBits(ODEBasic ode)
		{
			// Types not listed here, including double, bool and string, give a length of 0, which
			// is then written into the mapping entry as is.
			if (ode.ValueType == typeof(byte) || ode.ValueType == typeof(sbyte))
			{
				return 8;
			}
			if (ode.ValueType == typeof(short) || ode.ValueType == typeof(ushort))
			{
				return 16;
			}
			if (ode.ValueType == typeof(int) || ode.ValueType == typeof(uint) || ode.ValueType == typeof(float))
			{
				return 32;
			}
			if (ode.ValueType == typeof(Int64) || ode.ValueType == typeof(UInt64))
			{
				return 64;
			}
			return 0;
		}

		private bool WriteMappedObjectIndexes(byte syncManager, Dictionary<ushort, List<PdoEntry>> mappingIndexes)
		{
			// The local index list is replaced before any device write, so it holds the new
			// indexes even if a write below fails.
			SetMappingIndexes(syncManager, mappingIndexes.Keys);
			ushort smMappingIndex = (ushort)(0x1c10 + syncManager);

			// disable mapping indexes
			if (Device.WriteSync(new ODMultiplexer(smMappingIndex), (byte)0) != 0)
			{
				return false;
			}
			byte count = 1;
			// Subindexes 1, 2, and so on follow the dictionary's key order; the byte counter wraps
			// after 255 mapping indexes.
			foreach (ushort mappingIndex in mappingIndexes.Keys)
			{
				// set all available mapping indexes
				if (Device.WriteSync(new ODMultiplexer(smMappingIndex, count++), mappingIndex) != 0)
				{
					return false;
				}

				var mapping = mappingIndexes[mappingIndex];
				int numberOfObjects = mapping.Count;
				// A mapping index with no entries is still assigned, but its own contents are left
				// unchanged on the device.
				if (numberOfObjects > 0)
				{
					// disable all writes
					var nrOfMappedObjectsMux = new ODMultiplexer(mappingIndex, 0);
					if (Device.WriteSync(nrOfMappedObjectsMux, (byte)0) != 0)
					{
						return false;
					}

					// write new object mapping
					for (int i = 1; i <= numberOfObjects; i++)
					{
						var pdoEntry = mapping[i - 1];
						UInt32 data = 0;
						// Write object index
						data |= ((UInt32)pdoEntry.Multiplexer.Index) << 16;
						// Write object subindex in bits [15:8]
						data |= ((UInt32)pdoEntry.Multiplexer.Subindex) << 8;
						// Write length in bits [7:0]
						data |= (UInt32)pdoEntry.LengthBits;
						ODMultiplexer mux = new ODMultiplexer(mappingIndex, (byte)i);
						if (Device.WriteSync(mux, data) != 0)
						{
							return false;
						}
					}
					// Write number of mapped objects
					if (Device.WriteSync(nrOfMappedObjectsMux, (byte)numberOfObjects) != 0)
					{
						return false;
					}
				}
			}

			// enable mapping indexes
			if (Device.WriteSync(new ODMultiplexer(smMappingIndex), (byte)mappingIndexes.Count) != 0)
			{
				return false;
			}
			return true;
		}

		public bool IsValid
		{
			get;
			private set;
		}

		private EcPdoMapping(Device device)
		{
			this.Device = device;
			m_rpdoSyncManagerIndexes = new List<byte>();
			m_tpdoSyncManagerIndexes = new List<byte>();
			RxPdoSyncManagerIndexes = m_rpdoSyncManagerIndexes.AsReadOnly();
			TxPdoSyncManagerIndexes = m_tpdoSyncManagerIndexes.AsReadOnly();
			m_mappingIndexes = new Dictionary<byte, List<ushort>>();

		}

		public static bool CreateForDevice(Device device, out EcPdoMapping mapping)
		{
			// Non-EtherCAT devices get no mapping and false. EtherCAT devices always get an object
			// and true; it is read from the device only when the bus is online or going online,
			// and otherwise stays empty with no mapped objects.
			if (device.Bus.BusType != enumBusType.EtherCATBus)
			{
				mapping = null;
				return false;
			}

			mapping = new EcPdoMapping(device);

			if ((device.Bus as EtherCatBus).State == OnlineState.online || (device.Bus as EtherCatBus).State == OnlineState.goingOnline)
			{
				mapping.UpdateFromDevice();
			}

			return true;

		}

		public void UpdateFromDevice()
		{
			// Subindex 0 of 0x1C00 holds the number of sync managers, and subindexes 1 to that
			// count hold their modes. They are stored here zero-based, so subindex 3 is sync
			// manager 2, whose assignment object is 0x1C12.
			Device.ReadSync(new ODMultiplexer(0x1C00, 0), out m_numberOfSyncManagers);
			for (byte smIndex = 1; smIndex <= m_numberOfSyncManagers; smIndex++)
			{
				byte index = (byte)(smIndex - 1);
				byte smMode;
				// If the mode read fails, the sync manager is not classified, but its assignment
				// object is still read below.
				if (Device.ReadSync(new ODMultiplexer(0x1C00, smIndex), out smMode) == 0)
				{
					// Mode = 0 -> inactive, Mode = 1 -> mailbox out, Mode = 2 -> mailbox in, Mode = 3 -> buffered PDO out, Mode = 4 -> buffered PDO in
					if (smMode == (byte)3) // Rx Pdo
					{
						if (!m_rpdoSyncManagerIndexes.Contains(index))
						{
							m_rpdoSyncManagerIndexes.Add(index);
						}
					}
					else if (smMode == (byte)4) // Tx Pdo
					{
						if (!m_tpdoSyncManagerIndexes.Contains(index))
						{
							m_tpdoSyncManagerIndexes.Add(index);
						}
					}
				}
				ushort smMappingIndex = (ushort)(0x1c10 + index);

				ODMultiplexer mappingIndex0Mux = new ODMultiplexer(smMappingIndex, 0);
				byte numberOfMappingIndexes;
				Device.ReadSync(mappingIndex0Mux, out numberOfMappingIndexes);
				// Pd0 Mapping Indexes
				if (m_mappingIndexes.ContainsKey(index))
				{
					m_mappingIndexes[index].Clear();
				}
				else
				{
					m_mappingIndexes.Add(index, new List<ushort>());
				}
				if (numberOfMappingIndexes > 0)
				{

					for (byte mappingIndexIndex = 1; mappingIndexIndex <= numberOfMappingIndexes; mappingIndexIndex++)
					{
						ODMultiplexer mux = new ODMultiplexer(smMappingIndex, mappingIndexIndex);
						ushort odIndex;
						Device.ReadSync(mux, out odIndex);
						if (!m_mappingIndexes[index].Contains(odIndex))
						{
							m_mappingIndexes[index].Add(odIndex);
						}
					}
				}
			}
			// Replaces the whole mapped-object table, reading only the Tx and Rx sync managers.
			m_mappedObjectIndexes = ReadMappedObjectIndexes();
		}

		public void WriteToDevice()
		{

		}
	}

	public static class EcPdoMappingProcedure
	{

		public static bool SetMappings(Device device, EcPdoMapping map, bool pdoWorkaround, params KeyValuePair<byte, Dictionary <ushort, List<ODMultiplexer>>>[] mappings)
		{
			return SetMappings(device, map, pdoWorkaround, (IEnumerable<KeyValuePair < byte, Dictionary < ushort, List<ODMultiplexer>>>> )mappings);

		}

		public static bool SetMappings(Device device, EcPdoMapping map, bool pdoWorkaround, IEnumerable<KeyValuePair<byte, Dictionary<ushort, List<ODMultiplexer>>>> mappings)
		{
			bool retVal = false;

			// Captured before any transition so the finally block can restore it.
			enumNMTState state = device.NmtState;  

			try
			{
				if (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.PreOperational)
				{

					// Allows up to 31 attempts: the counter drops 50 per pass from 1500, and the
					// loop continues while it is not negative. With the 150 ms sleep that is about
					// 4.6 seconds per phase. Stopped is requested before Pre-Operational.
					int countDown = 1500;
					do
					{
						BusManager.Instance.StopRemoteNode(device.ID);
						System.Threading.Thread.Sleep(150);
						countDown -= 50;
					} while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.Stopped && countDown >= 0);


					countDown = 1500;
					do
					{
						BusManager.Instance.EnterPreOperational(device.ID);
						// Go to Pre-Operational
						System.Threading.Thread.Sleep(150);
						countDown -= 50;
					} while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.PreOperational && countDown >= 0);


				}

				// Mappings are written only once the device reports Pre-Operational.
				retVal = (DeviceManager.Instance.DeviceNmtState(device) == enumNMTState.PreOperational);

				if (retVal)
				{
					foreach (var kvp in mappings)
					{
						// Rereads the whole mapping after each successful write, so map reflects
						// the device; the first failing sync manager stops the loop and the later
						// ones are skipped.
						if (map.WriteMappedObjectIndexes(kvp.Key, Transform(device, kvp.Value)))
						{
							// Update
							map.UpdateFromDevice();
						}
						else
						{
							retVal = false;
							break;
						}
					}
				}
			}
			finally
			{
				// Restore the device to its previous state

				if (! pdoWorkaround)
				{
					// With pdoWorkaround set, the device stays in Pre-Operational. Otherwise a
					// device that was Stopped or Operational is first stopped, and an Operational
					// one is then restarted; other earlier states are left as they are.
					if (state == enumNMTState.Stopped || state == enumNMTState.Operational)
					{
						int countDown = 500;

						BusManager.Instance.StopRemoteNode(device.ID);
						while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.Stopped && countDown >= 0)
						{
							BusManager.Instance.StopRemoteNode(device.ID);
							System.Threading.Thread.Sleep(10);
							countDown -= 10;
						}
						// Each restore loop allows up to 51 passes of 10 ms; a counter at or below
						// 0 marks the whole call as failed, even after successful writes.
						if (countDown <= 0)
						{
							retVal = false;
						}
					}

					if (state == enumNMTState.Operational)
					{
						int countDown = 500;
						BusManager.Instance.StartRemoteNode(device.ID);
						while (DeviceManager.Instance.DeviceNmtState(device) != enumNMTState.Operational && countDown >= 0)
						{
							BusManager.Instance.StartRemoteNode(device.ID);
							System.Threading.Thread.Sleep(10);
							countDown -= 10;
						}

						if (countDown <= 0)
						{
							retVal = false;
						}
					}
				}

			}

			return retVal;
		}

		/// <summary>
		/// Multiplexers the device cannot resolve are skipped, so a mapping index can end up with
		/// fewer entries or none; its key is still kept.
		/// </summary>
		private static Dictionary<ushort, List<ODEBasic>> Transform(Device dev, Dictionary<ushort, List<ODMultiplexer>> map)
		{
			var ret = new Dictionary<ushort, List<ODEBasic>>();
			foreach (var kvp in map)
			{
				var odeList = new List<ODEBasic>();
				ret.Add(kvp.Key, odeList);
				foreach (ODMultiplexer mux in kvp.Value)
				{
					ODEBasic ode;
					if (dev.TryGetParameter(mux, out ode))
					{
						odeList.Add(ode);
					}
				}
			}
			return ret;
		}

	}
}
