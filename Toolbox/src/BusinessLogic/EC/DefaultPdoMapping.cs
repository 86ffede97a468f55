/*
 * Builds four lookup tables of default process-data mappings for EtherCAT device type codes, once
 * per process, and returns them by type code. The static constructor first creates the four outer
 * dictionaries. It then runs one setup method per device group: drives, SAB, PSM, DAM and ACM.
 * Each setup method builds an rx user, rx cs, tx user and tx cs table, each keyed by a single
 * mapping index, and registers that table under every EtherCAT type code of its group. The user
 * tables (0x1600, 0x1A00) hold object entries, while the cs tables (0x1601, 0x1A01) are always
 * empty lists. The four public getters only read these tables, and an unknown type code gets a
 * fresh empty dictionary rather than null or an exception.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.BusinessLogic.EC
{
    /// <summary>
    /// default pdo mapping constants.
    /// </summary>
    public static class DefaultPdoMapping
    {
        /// <summary>
        /// The outer key is an application type code and the inner key is a mapping index. The
        /// value is the ordered entry list for that index, so List order is the order in which the
        /// setup methods added the entries.
        /// </summary>
        private static Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>> m_rxUserPdoMappings;
        /// <summary>
        /// Same shape as the rx user table; filled with the tx user mappings at key 0x1A00.
        /// </summary>
        private static Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>> m_txUserPdoMappings;
        /// <summary>
        /// Same shape; every group stores an empty list under key 0x1601 here.
        /// </summary>
        private static Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>> m_rxCsPdoMappings;
        /// <summary>
        /// Same shape; every group stores an empty list under key 0x1A01 here.
        /// </summary>
        private static Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>> m_txCsPdoMappings;

        /// <summary>
        /// The runtime runs this once, before the first getter call. The four fields must exist
        /// before any setup method runs, because each setup method calls Add on them directly. If a
        /// setup method throws, the type fails to initialize and every later getter call fails too.
        /// </summary>
        static DefaultPdoMapping()
        {
            m_rxUserPdoMappings = new Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>>();
            m_txUserPdoMappings = new Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>>();
            m_rxCsPdoMappings = new Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>>();
            m_txCsPdoMappings = new Dictionary<ushort, Dictionary<ushort, List<ODMultiplexer>>>();

            // The order of these calls does not change the result as long as the groups share no
            // type code. A type code reached by two methods, or listed twice in
            // ApplicationTypeCodes, makes Dictionary.Add throw an ArgumentException and aborts
            // initialization.
            SetMappingsIsd510General();
            SetMappingsSab();
            SetMappingsPsm();
            SetMappingsDam();
            SetMappingsAcm();
        }

        /// <summary>
        /// Lazy LINQ query: it is re-evaluated by each foreach that consumes it, so every setup
        /// method scans ApplicationTypeCodes four times. A code is kept only if its device type
        /// matches and its field bus is EtherCAT. Non-EtherCAT codes of the same device type
        /// therefore get no entry and fall through to the empty result in the getters.
        /// </summary>
        static IEnumerable<ushort> AllEcatDevices(enumDeviceType deviceType)
        {
            return ApplicationTypes.ApplicationTypeCodes.Where(appType =>
                ApplicationTypes.GetDeviceType(appType) == deviceType && ApplicationTypes.FieldBusType(appType) == enumBusType.EtherCATBus);
        }

        /// <summary>
        /// Fills all four tables for the Drive group. This is the only group whose user tables
        /// carry more than a few entries: 12 rx entries and 8 tx entries.
        /// </summary>
        private static void SetMappingsIsd510General()
        {
			// UserRxPdos
            Dictionary<ushort, List<ODMultiplexer>> rxUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            // Each inner dictionary built in this file has exactly one key. A caller iterating the
            // result for a drive type code therefore sees one index with its list.
            ushort indexRxUserProcessData = 0x1600;
			List<ODMultiplexer> odMultiplexerRxEntryList = new List<ODMultiplexer>();
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x6040)); // Control word
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x60f2));
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x607a)); // Target position
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x60ff)); // Target velocity
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x6060)); // Mode of operation
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x6081));
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x6083));
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x6084));
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x5040));
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x2053));
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x2060));
            odMultiplexerRxEntryList.Add(new ODMultiplexer(0x2064));

            // For example, GetRxUserMappings for a drive type code returns this dictionary: Count
            // 1, key 0x1600, and a list of 12 entries in the order added above.
            rxUserPdoMappings.Add(indexRxUserProcessData, odMultiplexerRxEntryList);

            // Every matching type code receives the same dictionary instance, not a copy. A change
            // made through one getter result is therefore seen by all type codes of this group.
            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Drive))
            {
                m_rxUserPdoMappings.Add(typeCode, rxUserPdoMappings);
            }

			// UserRxCsPdos
            Dictionary<ushort, List<ODMultiplexer>> rxCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            // The cs index is registered with an empty list, so callers find the key with zero
            // entries instead of a missing key. Code that tests ContainsKey behaves differently
            // from code that tests the list Count.
            ushort indexRxCs = 0x1601;
            List<ODMultiplexer> odMultiplexorRxCsEntryList = new List<ODMultiplexer>();

            // Adds the key with the empty list, so the rx cs table for every drive type code
            // exposes 0x1601 with no entries.
            rxCsPdoMappings.Add(indexRxCs, odMultiplexorRxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Drive))
            {
                m_rxCsPdoMappings.Add(typeCode, rxCsPdoMappings);
            }

            // UserTxPdo
            Dictionary<ushort, List<ODMultiplexer>> txUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            // Tx user index. For drives its list ends up with 8 entries; status word comes first.
            ushort indexTxUserProcessData = 0x1A00;
            List<ODMultiplexer> odMultiplexerEntryList = new List<ODMultiplexer>();
            odMultiplexerEntryList.Add(new ODMultiplexer(0x6041)); // Status word
            odMultiplexerEntryList.Add(new ODMultiplexer(0x6064)); // Position actual value
            odMultiplexerEntryList.Add(new ODMultiplexer(0x606c)); // Velocity actual value
            odMultiplexerEntryList.Add(new ODMultiplexer(0x6077)); // Torque actual value
            odMultiplexerEntryList.Add(new ODMultiplexer(0x6061)); // Mode of operation display
            odMultiplexerEntryList.Add(new ODMultiplexer(0x5041));
            odMultiplexerEntryList.Add(new ODMultiplexer(0x2062));
            odMultiplexerEntryList.Add(new ODMultiplexer(0x2065));

            // The tx user list is stored under a single key, as with the rx side, and then shared
            // by every drive type code in the loop below.
            txUserPdoMappings.Add(indexTxUserProcessData, odMultiplexerEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Drive))
            {
                m_txUserPdoMappings.Add(typeCode, txUserPdoMappings);
            }

            // UserTxCsPdo
            Dictionary<ushort, List<ODMultiplexer>> txCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            // Like the rx cs side: the key 0x1A01 is stored with an empty list for every drive
            // type code.
            ushort indexTxCs = 0x1A01;
            List<ODMultiplexer> odMultiplexorTxCsEntryList = new List<ODMultiplexer>();

            txCsPdoMappings.Add(indexTxCs, odMultiplexorTxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Drive))
            {
                m_txCsPdoMappings.Add(typeCode, txCsPdoMappings);
            }
        }

        /// <summary>
        /// Same four-table shape as the other groups. The tx user list differs: it holds three
        /// entries, and two of them use the two-argument ODMultiplexer constructor.
        /// </summary>
        private static void SetMappingsSab()
        {
            Dictionary<ushort, List<ODMultiplexer>> rxUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexRxUserProcessData = 0x1600;
            List<ODMultiplexer> odMultiplexerList = new List<ODMultiplexer>();
            odMultiplexerList.Add(new ODMultiplexer(0x4040)); // Control word

            rxUserPdoMappings.Add(indexRxUserProcessData, odMultiplexerList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Sab))
            {
                m_rxUserPdoMappings.Add(typeCode, rxUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> rxCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexRxCs = 0x1601;
            List<ODMultiplexer> odMultiplexorRxCsEntryList = new List<ODMultiplexer>();

            rxCsPdoMappings.Add(indexRxCs, odMultiplexorRxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Sab))
            {
                m_rxCsPdoMappings.Add(typeCode, rxCsPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxUserProcessData = 0x1A00;
            List<ODMultiplexer> odEntryRxEntryList = new List<ODMultiplexer>();
            odEntryRxEntryList.Add(new ODMultiplexer(0x4041)); // Status word
            // Uses the two-argument constructor, so the second value passed here is part of the
            // entry. The next line follows the same pattern with a different second value.
            odEntryRxEntryList.Add(new ODMultiplexer(0x2006, 0x00)); // Light curtain status
            odEntryRxEntryList.Add(new ODMultiplexer(0x2001, 0x04)); // Digital input

            // GetTxUserMappings for an SAB type code returns key 0x1A00 with these three entries,
            // in this order.
            txUserPdoMappings.Add(indexTxUserProcessData, odEntryRxEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Sab))
            {
                m_txUserPdoMappings.Add(typeCode, txUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxCs = 0x1A01;
            List<ODMultiplexer> odMultiplexorTxCsEntryList = new List<ODMultiplexer>();

            txCsPdoMappings.Add(indexTxCs, odMultiplexorTxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Sab))
            {
                m_txCsPdoMappings.Add(typeCode, txCsPdoMappings);
            }
        }

        /// <summary>
        /// PSM, DAM and ACM build identical tables, each with one rx user entry and one tx user
        /// entry. Each group still gets its own dictionary and list instances.
        /// </summary>
        private static void SetMappingsPsm()
        {
            Dictionary<ushort, List<ODMultiplexer>> rxUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            // Same rx user index as the drive group. The key only needs to be unique within one
            // inner dictionary, not across groups.
            ushort indexRxUserProcessData = 0x1600;
            List<ODMultiplexer> odMultiplexerList = new List<ODMultiplexer>();
            odMultiplexerList.Add(new ODMultiplexer(0x4040)); // Control word

            rxUserPdoMappings.Add(indexRxUserProcessData, odMultiplexerList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Psm))
            {
                m_rxUserPdoMappings.Add(typeCode, rxUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> rxCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexRxCs = 0x1601;
            List<ODMultiplexer> odMultiplexorRxCsEntryList = new List<ODMultiplexer>();

            rxCsPdoMappings.Add(indexRxCs, odMultiplexorRxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Psm))
            {
                m_rxCsPdoMappings.Add(typeCode, rxCsPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxUserProcessData = 0x1A00;
            List<ODMultiplexer> odEntryRxEntryList = new List<ODMultiplexer>();
            // A single entry, so GetTxUserMappings for a PSM type code yields key 0x1A00 with a
            // list of Count 1.
            odEntryRxEntryList.Add(new ODMultiplexer(0x4041)); // Status word

            txUserPdoMappings.Add(indexTxUserProcessData, odEntryRxEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Psm))
            {
                m_txUserPdoMappings.Add(typeCode, txUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxCs = 0x1A01;
            List<ODMultiplexer> odMultiplexorTxCsEntryList = new List<ODMultiplexer>();

            txCsPdoMappings.Add(indexTxCs, odMultiplexorTxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Psm))
            {
                m_txCsPdoMappings.Add(typeCode, txCsPdoMappings);
            }
        }

        /// <summary>
        /// Builds the same shape as SetMappingsPsm for the Dam device group, with one entry per
        /// user table and empty cs lists.
        /// </summary>
        private static void SetMappingsDam()
        {
            Dictionary<ushort, List<ODMultiplexer>> rxUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexRxUserProcessData = 0x1600;
            List<ODMultiplexer> odMultiplexerList = new List<ODMultiplexer>();
            odMultiplexerList.Add(new ODMultiplexer(0x4040)); // Control word

            rxUserPdoMappings.Add(indexRxUserProcessData, odMultiplexerList);

            // If no EtherCAT application type has the Dam device type, the loop body never runs
            // and the built dictionaries are simply dropped.
            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Dam))
            {
                m_rxUserPdoMappings.Add(typeCode, rxUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> rxCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexRxCs = 0x1601;
            List<ODMultiplexer> odMultiplexorRxCsEntryList = new List<ODMultiplexer>();

            rxCsPdoMappings.Add(indexRxCs, odMultiplexorRxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Dam))
            {
                m_rxCsPdoMappings.Add(typeCode, rxCsPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxUserProcessData = 0x1A00;
            List<ODMultiplexer> odEntryRxEntryList = new List<ODMultiplexer>();
            odEntryRxEntryList.Add(new ODMultiplexer(0x4041)); // Status word

            txUserPdoMappings.Add(indexTxUserProcessData, odEntryRxEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Dam))
            {
                m_txUserPdoMappings.Add(typeCode, txUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxCs = 0x1A01;
            List<ODMultiplexer> odMultiplexorTxCsEntryList = new List<ODMultiplexer>();

            txCsPdoMappings.Add(indexTxCs, odMultiplexorTxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Dam))
            {
                m_txCsPdoMappings.Add(typeCode, txCsPdoMappings);
            }
        }

        /// <summary>
        /// Builds the same shape as SetMappingsPsm for the Acm device group. This is the last group
        /// registered by the static constructor.
        /// </summary>
        private static void SetMappingsAcm()
        {
            Dictionary<ushort, List<ODMultiplexer>> rxUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexRxUserProcessData = 0x1600;
            List<ODMultiplexer> odMultiplexerList = new List<ODMultiplexer>();
            odMultiplexerList.Add(new ODMultiplexer(0x4040)); // Control word

            rxUserPdoMappings.Add(indexRxUserProcessData, odMultiplexerList);

            // Shares one rx user dictionary among every Acm EtherCAT type code, as in the other
            // groups.
            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Acm))
            {
                m_rxUserPdoMappings.Add(typeCode, rxUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> rxCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexRxCs = 0x1601;
            List<ODMultiplexer> odMultiplexorRxCsEntryList = new List<ODMultiplexer>();

            rxCsPdoMappings.Add(indexRxCs, odMultiplexorRxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Acm))
            {
                m_rxCsPdoMappings.Add(typeCode, rxCsPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txUserPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxUserProcessData = 0x1A00;
            List<ODMultiplexer> odEntryRxEntryList = new List<ODMultiplexer>();
            odEntryRxEntryList.Add(new ODMultiplexer(0x4041)); // Status word

            txUserPdoMappings.Add(indexTxUserProcessData, odEntryRxEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Acm))
            {
                m_txUserPdoMappings.Add(typeCode, txUserPdoMappings);
            }

            Dictionary<ushort, List<ODMultiplexer>> txCsPdoMappings = new Dictionary<ushort, List<ODMultiplexer>>();
            ushort indexTxCs = 0x1A01;
            List<ODMultiplexer> odMultiplexorTxCsEntryList = new List<ODMultiplexer>();

            txCsPdoMappings.Add(indexTxCs, odMultiplexorTxCsEntryList);

            foreach (ushort typeCode in AllEcatDevices(enumDeviceType.Acm))
            {
                m_txCsPdoMappings.Add(typeCode, txCsPdoMappings);
            }
        }

        /// <summary>
        /// Gets the RX user pdo mappings.
        /// </summary>
        /// <param name="typeCode">The type code.</param>
        /// <returns></returns>
        public static Dictionary<ushort, List<ODMultiplexer>> GetRxUserMappings(ushort typeCode)
        {
            // Declared without a value because TryGetValue always assigns the out parameter. On a
            // hit, the stored shared instance is returned.
            Dictionary<ushort, List<ODMultiplexer>> result;
            if (!m_rxUserPdoMappings.TryGetValue(typeCode, out result))
            {
                // A new dictionary is created on every miss and is not stored. Changes a caller
                // makes to it are therefore lost, and two calls with the same unknown code return
                // different objects.
                result = new Dictionary<ushort, List<ODMultiplexer>>();
            }
            return result;
        }

        /// <summary>
        /// Gets the RX cs pdo mappings.
        /// </summary>
        /// <param name="typeCode">The type code.</param>
        /// <returns></returns>
        public static Dictionary<ushort, List<ODMultiplexer>> GetRxCsMappings(ushort typeCode)
        {
            Dictionary<ushort, List<ODMultiplexer>> result;
            // Known type codes always hit here, because every group stores a cs table. The result
            // for them is key 0x1601 with an empty list.
            if (!m_rxCsPdoMappings.TryGetValue(typeCode, out result))
            {
                // An unknown code gives Count 0, whereas a known code gives Count 1 with an empty
                // list. Callers that need to tell these apart should check the key, not the
                // entries.
                result = new Dictionary<ushort, List<ODMultiplexer>>();
            }
            return result;
        }

        /// <summary>
        /// Gets the TX user pdo mappings.
        /// </summary>
        /// <param name="typeCode">The type code.</param>
        /// <returns></returns>
        public static Dictionary<ushort, List<ODMultiplexer>> GetTxUserMappings(ushort typeCode)
        {
            Dictionary<ushort, List<ODMultiplexer>> result;
            // For a drive type code, a hit returns key 0x1A00 with 8 entries. For PSM, DAM or ACM
            // codes it returns key 0x1A00 with 1 entry.
            if (!m_txUserPdoMappings.TryGetValue(typeCode, out result))
            {
                result = new Dictionary<ushort, List<ODMultiplexer>>();
            }
            return result;
        }

        /// <summary>
        /// Gets the TX cs pdo mappings.
        /// </summary>
        /// <param name="typeCode">The type code.</param>
        /// <returns></returns>
        public static Dictionary<ushort, List<ODMultiplexer>> GetTxCsMappings(ushort typeCode)
        {
            Dictionary<ushort, List<ODMultiplexer>> result;
            // Same lookup pattern as the other getters. A hit returns key 0x1A01 with an empty
            // list, and a miss returns a fresh empty dictionary.
            if (!m_txCsPdoMappings.TryGetValue(typeCode, out result))
            {
                result = new Dictionary<ushort, List<ODMultiplexer>>();
            }
            return result;
        }
    }
}
