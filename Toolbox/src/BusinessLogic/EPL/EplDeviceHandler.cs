/*
 * Keeps one handler per device on an openPOWERLINK bus and moves process data between those
 * handlers and the stack once per sync. GetHandler builds and caches a handler per device ID by
 * device type. Each handler's EnablePdosMn writes its own local mapping objects and links its byte
 * arrays to the stack, using an offset from a process-wide counter to pick distinct indices.
 * Callers stage outputs through SetPdoValue into a temp copy. On each sync, Instance_Sync holds
 * the static lock, sets the handler's m_outValueLock flag and calls HandlePdoIO, which copies
 * staged bytes into the linked arrays, clears the flag and publishes inputs to object dictionary
 * entries or to the bus's context-sensitive map. Dispose, CleanUp and a DeviceRemoved subscription
 * keep the static registry in step with removed, disposed and renumbered devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.BusinessLogic.EPL
{
    /// <summary>
    /// Registry, sync loop and per-device base in one type. The static members (s_sycLock,
    /// m_handlers, currentPdoOffset, Instance_Sync) are shared by every handler, while each
    /// instance owns its m_pdoOffset, its exchange flag and its Device. Subclasses supply three
    /// phases: EnablePdosMn writes the mapping and links arrays, SetPdoValue stages outputs from a
    /// message, and HandlePdoIO moves staged outputs into the linked arrays and publishes inputs
    /// once per sync.
    /// </summary>
    internal abstract class EplDeviceHandler : IDisposable
    {
        /// <summary>
        /// Drive handler that maps named drive objects directly: ten output entries into the out
        /// mapping object and seven input entries into the in mapping object, each object addressed
        /// with subindex m_pdoOffset + 1. Inputs are published through cached object dictionary
        /// entries rather than the context-sensitive map, although SetPdoValue still translates
        /// through that map when it is active.
        /// </summary>
        private class ISD500DriveHandlerUserMapping : ISD500DriveHandler
        {
            /// <summary>
            /// Input buffers that EnableStatusMn links to the stack. The decoded properties read 2
            /// bytes for the status word, 4 for the 32-bit values and 1 for the single-byte values,
            /// matching their array lengths.
            /// </summary>
            private class ProcessDataIn : ContextSensitivePdo.IPdoInValues
            {
                public byte[] statusWord = new byte[2];
                public byte[] positionActualValue = new byte[4];
                public byte[] posDemandInternalValue = new byte[4];
                public byte[] velocityActualValue = new byte[4];
                public byte[] torqueActualValue = new byte[4];
                public byte[] modeOfOperationDisplay = new byte[1];
                public byte[] pdoTxId = new byte[1];

                /// <summary>
                /// BitConverter decodes in the machine's byte order, so on a little-endian host the
                /// bytes {0x37, 0x06} read as StatusWord 0x0637. Each getter decodes at the moment
                /// it is called, so two reads can differ between syncs.
                /// </summary>
                public ushort StatusWord { get { return BitConverter.ToUInt16(statusWord, 0); } }
                public int PositionActualValue { get { return BitConverter.ToInt32(positionActualValue, 0); } }
                public int VelocityActualValue { get { return BitConverter.ToInt32(velocityActualValue, 0); } }
                /// <summary>
                /// The single byte is reinterpreted as signed, so 0xFF reads as -1 and 0x80 as
                /// -128.
                /// </summary>
                public sbyte ModeOfOperationDisplay { get { return (sbyte)modeOfOperationDisplay[0]; } }
                public byte PdoTxId { get { return pdoTxId[0]; } }

                /// <summary>
                /// Returns a new instance whose arrays hold copies of the current bytes rather than
                /// shared references. Later stack writes into this instance's linked arrays
                /// therefore leave the clone unchanged.
                /// </summary>
                public ProcessDataIn Clone()
                {
                    ProcessDataIn cloned = new ProcessDataIn();
                    statusWord.CopyTo(cloned.statusWord, 0);
                    positionActualValue.CopyTo(cloned.positionActualValue, 0);
                    posDemandInternalValue.CopyTo(cloned.posDemandInternalValue, 0);
                    velocityActualValue.CopyTo(cloned.velocityActualValue, 0);
                    torqueActualValue.CopyTo(cloned.torqueActualValue, 0);
                    modeOfOperationDisplay.CopyTo(cloned.modeOfOperationDisplay, 0);
                    pdoTxId.CopyTo(cloned.pdoTxId, 0);
                    return cloned;
                }
                #region IPdoInValues Members
                /// <summary>
                /// Returns false for every offset and leaves buffer untouched, so any caller asking
                /// this class for input bytes by offset receives nothing.
                /// </summary>
                public bool GetData(int offset, byte[] buffer)
                {
                    return false;
                }
                #endregion
            }

            /// <summary>
            /// Each handler has two instances. m_processDataOut holds the arrays that
            /// EnableControlMn links to the stack. m_processDataOutTemp is the staging copy that
            /// SetPdoValue and SetDefaultPdoValues write, and HandlePdoIO copies the staged bytes
            /// across each sync.
            /// </summary>
            private class ProcessDataOut
            {
                public byte[] controlWord = new byte[2];
                public byte[] positionOptionCode = new byte[2];
                public byte[] targetPosition = new byte[4];
                public byte[] targetVelocity = new byte[4];
                public byte[] modeOfOperation = new byte[1];
                public byte[] profileVelocity = new byte[4];
                public byte[] profileAcceleration = new byte[4];
                public byte[] profileDeceleration = new byte[4];
                public byte[] maxTorque = new byte[2];
                public byte[] pdoRxId = new byte[1];
            }

            /// <summary>
            /// The first ten multiplexers key the values SetPdoValue takes from a message, and four
            /// of them also key the defaults SetDefaultPdoValues reads. The last five key the
            /// entries the constructor caches for publishing inputs. All are static, so every
            /// instance shares them.
            /// </summary>
            private static readonly ODMultiplexer controlWordMux = new ODMultiplexer(0x6040);
            private static readonly ODMultiplexer positionOptionCodeMux = new ODMultiplexer(0x60F2);
            private static readonly ODMultiplexer modeOfOperationMux = new ODMultiplexer(0x6060);
            private static readonly ODMultiplexer targetPositionMux = new ODMultiplexer(0x607A);
            private static readonly ODMultiplexer targetVelocityMux = new ODMultiplexer(0x60FF);
            private static readonly ODMultiplexer profileVelocityMux = new ODMultiplexer(0x6081);
            private static readonly ODMultiplexer profileAccelerationMux = new ODMultiplexer(0x6083);
            private static readonly ODMultiplexer profileDecelerationMux = new ODMultiplexer(0x6084);
            private static readonly ODMultiplexer maxTorqueMux = new ODMultiplexer(0x2053);
            private static readonly ODMultiplexer pdoRxIdMux = new ODMultiplexer(0x5040);
            private static readonly ODMultiplexer statusWordMux = new ODMultiplexer(0x6041);
            private static readonly ODMultiplexer modeOfOperationDisplayMux = new ODMultiplexer(0x6061, 0x00);
            private static readonly ODMultiplexer positionActualValueMux = new ODMultiplexer(0x6064, 0x00);
            private static readonly ODMultiplexer velocityActualValueMux = new ODMultiplexer(0x606C, 0x00);
            private static readonly ODMultiplexer pdoTxIdMux = new ODMultiplexer(0x5041, 0x00);
            
            /// <summary>
            /// LinkObject hands m_processDataOut's arrays to the stack, so they must be filled in
            /// place and never reassigned. Only m_processDataOutTemp's arrays may be replaced, as
            /// SetDefaultPdoValues does.
            /// </summary>
            private ProcessDataIn m_processDataIn = new ProcessDataIn();
            private ProcessDataOut m_processDataOut = new ProcessDataOut();
            private ProcessDataOut m_processDataOutTemp = new ProcessDataOut();

            /// <summary>
            /// Filled once in the constructor through 'as' casts. If the device has no such entry,
            /// or its entry has another value type, the field stays null. HandlePdoIO pushes each
            /// sync's decoded inputs into these entries.
            /// </summary>
            private ObjectDictionaryEntry<ushort> m_statusWordOde;
            private ObjectDictionaryEntry<sbyte> m_modesOfOperationDisplayOde;
            private ObjectDictionaryEntry<int> m_posActValOde;
            private ObjectDictionaryEntry<int> m_velActValOde;
            private ObjectDictionaryEntry<byte> m_pdoTxIdOde;

            /// <summary>
            /// Looks up the five input entries on the device once, reusing one ODEBasic variable.
            /// The TryGetParameter results are not checked; the 'as' casts decide whether each
            /// field is set.
            /// </summary>
            public ISD500DriveHandlerUserMapping(Device device)
                : base(device) 
            {
                ODEBasic ode;
                device.TryGetParameter(statusWordMux, out ode);
                m_statusWordOde = ode as ObjectDictionaryEntry<ushort>;

                device.TryGetParameter(modeOfOperationDisplayMux, out ode);
                m_modesOfOperationDisplayOde = ode as ObjectDictionaryEntry<sbyte>;

                device.TryGetParameter(positionActualValueMux, out ode);
                m_posActValOde = ode as ObjectDictionaryEntry<int>;

                device.TryGetParameter(velocityActualValueMux, out ode);
                m_velActValOde = ode as ObjectDictionaryEntry<int>;

                device.TryGetParameter(pdoTxIdMux, out ode);
                m_pdoTxIdOde = ode as ObjectDictionaryEntry<byte>;
            }
            #region Overrides
            /// <summary>
            /// Runs on the sync thread while Instance_Sync holds the static lock and has set
            /// m_outValueLock. It copies all ten staged arrays into the linked output arrays,
            /// clears the flag so SetPdoValue may stage again, then decodes the inputs and pushes
            /// them into the cached entries. CopyTo copies the whole staged array, so a staged
            /// array longer than its linked target throws, and Instance_Sync swallows the
            /// exception.
            /// </summary>
            protected override void HandlePdoIO()
            {
                
                    m_processDataOutTemp.controlWord.CopyTo(m_processDataOut.controlWord, 0);
                    m_processDataOutTemp.positionOptionCode.CopyTo(m_processDataOut.positionOptionCode, 0);
                    m_processDataOutTemp.modeOfOperation.CopyTo(m_processDataOut.modeOfOperation, 0);
                    m_processDataOutTemp.targetPosition.CopyTo(m_processDataOut.targetPosition, 0);
                    m_processDataOutTemp.targetVelocity.CopyTo(m_processDataOut.targetVelocity, 0);
                    m_processDataOutTemp.profileVelocity.CopyTo(m_processDataOut.profileVelocity, 0);
                    m_processDataOutTemp.profileAcceleration.CopyTo(m_processDataOut.profileAcceleration, 0);
                    m_processDataOutTemp.profileDeceleration.CopyTo(m_processDataOut.profileDeceleration, 0);
                    m_processDataOutTemp.maxTorque.CopyTo(m_processDataOut.maxTorque, 0);
                    m_processDataOutTemp.pdoRxId.CopyTo(m_processDataOut.pdoRxId, 0);
                
                // Clearing the flag right after the output copy, before the input updates, keeps
                // any SetPdoValue spin as short as the copy itself. Instance_Sync clears the flag
                // again in its finally block.
                m_outValueLock = false;

                // The status word, mode display, actual position, actual velocity and handler ID
                // reach the object dictionary here. The torque and position-demand arrays are
                // linked but not published.
                m_statusWordOde.UpdateValue(m_processDataIn.StatusWord, false, true, true);
                m_modesOfOperationDisplayOde.UpdateValue(m_processDataIn.ModeOfOperationDisplay, false, true, true);
                m_posActValOde.UpdateValue(m_processDataIn.PositionActualValue, false, true, true);
                m_velActValOde.UpdateValue(m_processDataIn.VelocityActualValue, false, true, true);
                m_pdoTxIdOde.UpdateValue(m_processDataIn.PdoTxId, false, true, true);
            }

            /// <summary>
            /// Seeds the staged profile velocity, acceleration, deceleration and max torque with
            /// the device's defaults, but only when all four entries exist. If any lookup fails,
            /// none is seeded and those staged arrays stay as they were, zero on a fresh handler.
            /// </summary>
            protected override void SetDefaultPdoValues()
            {
                ODEBasic odeProfileVelocity;
                ODEBasic odeProfileAcceleration;
                ODEBasic odeProfileDeceleration;
                ODEBasic odeMaxTorque;
                if (Device.TryGetParameter(profileVelocityMux, out odeProfileVelocity) &&
                    Device.TryGetParameter(profileAccelerationMux, out odeProfileAcceleration) &&
                    Device.TryGetParameter(profileDecelerationMux, out odeProfileDeceleration) &&
                    Device.TryGetParameter(maxTorqueMux, out odeMaxTorque))
                {
                    // Each default replaces the staged array with a fresh one from
                    // BitConverter.GetBytes. A uint gives 4 bytes and a ushort 2, matching the
                    // linked arrays HandlePdoIO copies into. A default of another value type makes
                    // the cast throw InvalidCastException, which the drive base's EnablePdosMn
                    // swallows.
                    m_processDataOutTemp.profileVelocity = BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)odeProfileVelocity).DefaultValue);
                    m_processDataOutTemp.profileAcceleration = BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)odeProfileAcceleration).DefaultValue);
                    m_processDataOutTemp.profileDeceleration = BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)odeProfileDeceleration).DefaultValue);
                    m_processDataOutTemp.maxTorque = BitConverter.GetBytes(((ObjectDictionaryEntry<ushort>)odeMaxTorque).DefaultValue);
                }
            }

            /// <summary>
            /// Builds the out mapping object 0x1A00 + m_pdoOffset with ten entries, points its
            /// companion object 0x1800 + m_pdoOffset at the device, and links the ten output
            /// arrays. For m_pdoOffset 2 it writes objects 0x1A02 and 0x1802, and every entry and
            /// link uses subindex 3.
            /// </summary>
            protected override void EnableControlMn()
            {
                ushort mappingIndex = (ushort)(0x1A00 + m_pdoOffset);
                // Multiplying by 0x10000 moves the offset above the low 16 bits, so it adds to the
                // subindex part of each entry. With m_pdoOffset 2, 0x0010000000016040 becomes
                // 0x0010000000036040; its low bits 0x6040 and subindex 3 match the
                // LinkObject(0x6040, ..., m_pdoOffset + 1) call below.
                ulong indexMask = (m_pdoOffset) * 0x10000UL;
                StandardOutput.WriteLine(LoggingLevel.Verbose, "EPL: Using local PDO index {0} for {1}", mappingIndex.ToString("X"), Device.ToString());

                // Setting the entry count to zero first takes the mapping out of use while its
                // entries are rewritten. The final count is written only after all entries and
                // links exist.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x00 });

                // In every entry the top 16 bits equal the linked array's size in bits: 0x10 for
                // the 2-byte control word, 0x08 for 1 byte, 0x20 for 4 bytes. The next field is
                // the running sum of the widths before it: 0x00, 0x10, 0x18, 0x38 and so on up to
                // 0xD8. Reordering or resizing one entry means recomputing every later one.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0010000000016040UL + indexMask)); // Controlword
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x02, BitConverter.GetBytes(0x0008001000016060UL + indexMask)); // Mode of operation
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x03, BitConverter.GetBytes(0x002000180001607AUL + indexMask)); // Target position
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x04, BitConverter.GetBytes(0x0020003800016081UL + indexMask)); // Profile velocity
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x05, BitConverter.GetBytes(0x00100058000160F2UL + indexMask)); // Position option code
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x06, BitConverter.GetBytes(0x00200068000160FFUL + indexMask)); // Target velocity
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x07, BitConverter.GetBytes(0x0020008800016083UL + indexMask)); // Profile acceleration
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x08, BitConverter.GetBytes(0x002000A800016084UL + indexMask)); // Profile deceleration
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x09, BitConverter.GetBytes(0x001000C800012053UL + indexMask)); // Max torque
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x0A, BitConverter.GetBytes(0x000800D800015040UL + indexMask)); // Handler ID

                // Subindex 0x01 of the companion object takes the device's ID as a single byte, so
                // Device.ID must fit in one byte.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x02, new byte[] { 0x00 }); 

                // Each LinkObject call ties one output array to its object at subindex m_pdoOffset
                // + 1. The size argument is passed by ref and reset before each call to that
                // array's length in bytes, the same width the matching mapping entry declares in
                // bits.
                uint iLinkCount = 1;
                uint iLinkMaxSize = 0x02;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6040, m_processDataOut.controlWord, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x01;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6060, m_processDataOut.modeOfOperation, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x607A, m_processDataOut.targetPosition, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x02;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x60F2, m_processDataOut.positionOptionCode, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x60FF, m_processDataOut.targetVelocity, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6081, m_processDataOut.profileVelocity, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6083, m_processDataOut.profileAcceleration, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6084, m_processDataOut.profileDeceleration, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x02;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x2053, m_processDataOut.maxTorque, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x01;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5040, m_processDataOut.pdoRxId, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);

                // Writing the count last puts the finished mapping into use; the count here is
                // ten, one per entry above.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x0A });
            }

            /// <summary>
            /// Mirror of EnableControlMn for inputs: mapping object 0x1600 + m_pdoOffset, companion
            /// object 0x1400 + m_pdoOffset, and links that let the stack fill m_processDataIn's
            /// arrays. The same multiply-by-0x10000 rule puts m_pdoOffset + 1 into every entry's
            /// subindex.
            /// </summary>
            protected override void EnableStatusMn()
            {
                ushort mappingIndex = (ushort)(0x1600 + m_pdoOffset);
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)mappingIndex, 0x00, new byte[] { 0x00 }); // Zero out current entry count 

                ulong indexMask = (m_pdoOffset) * 0x10000UL;

                // Widths and offsets follow the output side's pattern. The widths are 0x10, 0x08,
                // 0x20, 0x20, 0x10, 0x20 and 0x08 bits, and each offset is the sum of the widths
                // before it, ending at 0x88.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0010000000016041UL + indexMask)); // Statusword
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x02, BitConverter.GetBytes(0x0008001000016061UL + indexMask)); // Mode of operation display
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x03, BitConverter.GetBytes(0x0020001800016064UL + indexMask)); // Position actual value
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x04, BitConverter.GetBytes(0x002000380001606CUL + indexMask)); // Velocity actual value
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x05, BitConverter.GetBytes(0x0010005800016077UL + indexMask)); // Torque actual value
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x06, BitConverter.GetBytes(0x00200068000160FCUL + indexMask)); // Pos demand internal value
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x07, BitConverter.GetBytes(0x0008008800015041UL + indexMask)); // Status handler ID

                // As on the output side, subindex 0x01 of the companion object gets the device's
                // ID.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x02, new byte[] { 0x01 });

                // Links the seven input arrays, each at subindex m_pdoOffset + 1 of its own
                // object, with the size variable reset before each call.
                uint linkCount = 1;
                uint maxLinkSize = 0x02;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6041, m_processDataIn.statusWord, ref linkCount, ref maxLinkSize, m_pdoOffset + 1);
                maxLinkSize = 0x01;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6061, m_processDataIn.modeOfOperationDisplay, ref linkCount, ref maxLinkSize, m_pdoOffset + 1);
                maxLinkSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6064, m_processDataIn.positionActualValue, ref linkCount, ref maxLinkSize, m_pdoOffset + 1);
                maxLinkSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x606C, m_processDataIn.velocityActualValue, ref linkCount, ref maxLinkSize, m_pdoOffset + 1);
                maxLinkSize = 0x02;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x6077, m_processDataIn.torqueActualValue, ref linkCount, ref maxLinkSize, m_pdoOffset + 1);
                maxLinkSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x60FC, m_processDataIn.posDemandInternalValue, ref linkCount, ref maxLinkSize, m_pdoOffset + 1);
                maxLinkSize = 0x01;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5041, m_processDataIn.pdoTxId, ref linkCount, ref maxLinkSize, m_pdoOffset + 1); // statusID

                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)mappingIndex, 0x00, new byte[] { 0x08 });
            }

            private void EnableControlCn()
            {

            }
            private void EnableStatusCn()
            {

            }

            /// <summary>
            /// Stages output values from a message for the next sync. Messages without an
            /// EplPdoOutValues payload are ignored, and values are translated first when the bus's
            /// context-sensitive map is active. The method then spins until Instance_Sync has
            /// finished HandlePdoIO's output copy for this handler. It copies each value present
            /// into the matching staged array; absent keys leave that staged array as it was.
            /// </summary>
            internal override void SetPdoValue(Message msg)
            {
                if (msg.data == null)
                    return;
                if (!(msg.data is EplPdoOutValues))
                    return;

                EplPdoOutValues oPdoOutValues = (EplPdoOutValues)msg.data;
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if ((csOdMap != null) && csOdMap.IsActive)
                    oPdoOutValues = (EplPdoOutValues)csOdMap.Translate(oPdoOutValues);

                while (m_outValueLock);

                // CopyTo writes into the existing staged array. A 2-byte value for targetPosition
                // changes bytes 0 and 1 and keeps bytes 2 and 3 from before. A value longer than
                // the staged array makes CopyTo throw ArgumentException.
                byte[] value;
                if (oPdoOutValues.TryGetValue(controlWordMux, out value))
                    value.CopyTo(m_processDataOutTemp.controlWord, 0);
                if (oPdoOutValues.TryGetValue(positionOptionCodeMux, out value))
                    value.CopyTo(m_processDataOutTemp.positionOptionCode, 0);
                if (oPdoOutValues.TryGetValue(modeOfOperationMux, out value))
                    value.CopyTo(m_processDataOutTemp.modeOfOperation, 0);
                if (oPdoOutValues.TryGetValue(targetPositionMux, out value))
                    value.CopyTo(m_processDataOutTemp.targetPosition, 0);
                if (oPdoOutValues.TryGetValue(targetVelocityMux, out value))
                    value.CopyTo(m_processDataOutTemp.targetVelocity, 0);
                if (oPdoOutValues.TryGetValue(profileVelocityMux, out value))
                    value.CopyTo(m_processDataOutTemp.profileVelocity, 0);
                if (oPdoOutValues.TryGetValue(profileAccelerationMux, out value))
                    value.CopyTo(m_processDataOutTemp.profileAcceleration, 0);
                if (oPdoOutValues.TryGetValue(profileDecelerationMux, out value))
                    value.CopyTo(m_processDataOutTemp.profileDeceleration, 0);
                if (oPdoOutValues.TryGetValue(maxTorqueMux, out value))
                    value.CopyTo(m_processDataOutTemp.maxTorque, 0);
                if (oPdoOutValues.TryGetValue(pdoRxIdMux, out value))
                    value.CopyTo(m_processDataOutTemp.pdoRxId, 0);
            }

            /// <summary>
            /// Takes no extra action on going offline; Instance_Sync already skips devices that are
            /// not online.
            /// </summary>
            protected override void OnDeviceGoneOffline() { }

            protected override void DisposeSpecific() { }
            #endregion
        }

        /// <summary>
        /// Drive handler that maps nine generic 32-bit slots instead of named objects. Outputs are
        /// keyed by (0x5050, 1..9) in messages and defaults, but they are mapped and linked as
        /// object 0x5200 + m_pdoOffset. Inputs are linked as object 0x5300 + m_pdoOffset and handed
        /// to the bus's context-sensitive map as one 36-byte block. The constructor switches that
        /// map on.
        /// </summary>
        private class ISD500DriveHandlerCsPdoMapping : ISD500DriveHandler
        {
            private class ProcessDataIn : ContextSensitivePdo.IPdoInValues
            {
                /// <summary>
                /// Nine separate 4-byte arrays, one per linked subindex, because each LinkObject
                /// call gets its own buffer. processData is their contiguous 36-byte copy, rebuilt
                /// by Integrate each sync.
                /// </summary>
                public byte[] _5051_1 = new byte[sizeof(uint)];
                public byte[] _5051_2 = new byte[sizeof(uint)];
                public byte[] _5051_3 = new byte[sizeof(uint)];
                public byte[] _5051_4 = new byte[sizeof(uint)];
                public byte[] _5051_5 = new byte[sizeof(uint)];
                public byte[] _5051_6 = new byte[sizeof(uint)];
                public byte[] _5051_7 = new byte[sizeof(uint)];
                public byte[] _5051_8 = new byte[sizeof(uint)];
                public byte[] _5051_9 = new byte[sizeof(uint)];
                public byte[] processData = new byte[sizeof(uint) * 9];
                #region IPdoInValues Members
                /// <summary>
                /// Copies buffer.Length bytes starting at byte offset of the 36-byte block, so
                /// offset 8 with a 4-byte buffer returns subindex 3's value. Any offset plus length
                /// beyond 36 makes Array.Copy throw ArgumentException instead of returning false.
                /// </summary>
                public bool GetData(int offset, byte[] buffer)
                {
                    Array.Copy(processData, offset, buffer, 0, buffer.Length);
                    return true;
                }

                /// <summary>
                /// Places slot n at byte 4 × (n − 1): slot 1 fills bytes 0–3 and slot 9 fills bytes
                /// 32–35. This matches the bit offsets 0x00 to 0x100 in EnableStatusMn's entries.
                /// </summary>
                public void Integrate()
                {
                    Array.Copy(_5051_1, 0, processData, 0, sizeof(uint));
                    Array.Copy(_5051_2, 0, processData, sizeof(uint), sizeof(uint));
                    Array.Copy(_5051_3, 0, processData, sizeof(uint) * 2, sizeof(uint));
                    Array.Copy(_5051_4, 0, processData, sizeof(uint) * 3, sizeof(uint));
                    Array.Copy(_5051_5, 0, processData, sizeof(uint) * 4, sizeof(uint));
                    Array.Copy(_5051_6, 0, processData, sizeof(uint) * 5, sizeof(uint));
                    Array.Copy(_5051_7, 0, processData, sizeof(uint) * 6, sizeof(uint));
                    Array.Copy(_5051_8, 0, processData, sizeof(uint) * 7, sizeof(uint));
                    Array.Copy(_5051_9, 0, processData, sizeof(uint) * 8, sizeof(uint));
                }
                #endregion
            }

            /// <summary>
            /// Output slots for subindices 1–9, 4 bytes each. As in the other handler, the
            /// m_processDataOut instance is linked and the temp instance is staged.
            /// </summary>
            private class ProcessDataOut
            {
                public byte[] _5050_1 = new byte[sizeof(uint)];
                public byte[] _5050_2 = new byte[sizeof(uint)];
                public byte[] _5050_3 = new byte[sizeof(uint)];
                public byte[] _5050_4 = new byte[sizeof(uint)];
                public byte[] _5050_5 = new byte[sizeof(uint)];
                public byte[] _5050_6 = new byte[sizeof(uint)];
                public byte[] _5050_7 = new byte[sizeof(uint)];
                public byte[] _5050_8 = new byte[sizeof(uint)];
                public byte[] _5050_9 = new byte[sizeof(uint)];
            }

            /// <summary>
            /// Message and default keys for the nine output slots. They are static, so every
            /// instance shares them.
            /// </summary>
            protected static ODMultiplexer _5050_1_od_mux = new ODMultiplexer(0x5050, 1);
            protected static ODMultiplexer _5050_2_od_mux = new ODMultiplexer(0x5050, 2);
            protected static ODMultiplexer _5050_3_od_mux = new ODMultiplexer(0x5050, 3);
            protected static ODMultiplexer _5050_4_od_mux = new ODMultiplexer(0x5050, 4);
            protected static ODMultiplexer _5050_5_od_mux = new ODMultiplexer(0x5050, 5);
            protected static ODMultiplexer _5050_6_od_mux = new ODMultiplexer(0x5050, 6);
            protected static ODMultiplexer _5050_7_od_mux = new ODMultiplexer(0x5050, 7);
            protected static ODMultiplexer _5050_8_od_mux = new ODMultiplexer(0x5050, 8);
            protected static ODMultiplexer _5050_9_od_mux = new ODMultiplexer(0x5050, 9);

            /// <summary>
            /// Turns on the bus's context-sensitive map when the device sits on an
            /// OpenPowerLinkBus. The flag is set on the map the bus exposes, not on this handler.
            /// </summary>
            public ISD500DriveHandlerCsPdoMapping(Device device)
                : base(device) 
            {
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if (csOdMap != null)
                    csOdMap.IsActive = true;
            }

            /// <summary>
            /// m_outValueSync serializes SetPdoValue's slot replacement against HandlePdoIO's copy.
            /// It covers a sync that begins after SetPdoValue's spin has ended but before its
            /// replacements are done.
            /// </summary>
            private ProcessDataIn m_processDataIn = new ProcessDataIn();
            private ProcessDataOut m_processDataOut = new ProcessDataOut();
            private ProcessDataOut m_processDataOutTemp = new ProcessDataOut();
            private readonly Object m_outValueSync = new Object();

            #region Overrides
            /// <summary>
            /// Copies the nine staged slots into the linked output arrays under m_outValueSync and
            /// clears m_outValueLock. It then rebuilds the contiguous input block and, if the
            /// context-sensitive map is active, lets the map pull input values through GetData.
            /// </summary>
            protected override void HandlePdoIO()
            {
                // The lock covers the whole try/catch/finally statement, so the flag is cleared
                // while the lock is still held. Because the catch is empty, one bad slot stops the
                // copy of later slots for this sync only. If slot 3 holds a 6-byte array, CopyTo
                // throws: slots 1–2 are already updated and slots 3–9 keep last sync's bytes. A
                // 2-byte slot copies only bytes 0–1.
                lock (m_outValueSync)
                try
                {
                    m_processDataOutTemp._5050_1.CopyTo(m_processDataOut._5050_1, 0);
                    m_processDataOutTemp._5050_2.CopyTo(m_processDataOut._5050_2, 0);
                    m_processDataOutTemp._5050_3.CopyTo(m_processDataOut._5050_3, 0);
                    m_processDataOutTemp._5050_4.CopyTo(m_processDataOut._5050_4, 0);
                    m_processDataOutTemp._5050_5.CopyTo(m_processDataOut._5050_5, 0);
                    m_processDataOutTemp._5050_6.CopyTo(m_processDataOut._5050_6, 0);
                    m_processDataOutTemp._5050_7.CopyTo(m_processDataOut._5050_7, 0);
                    m_processDataOutTemp._5050_8.CopyTo(m_processDataOut._5050_8, 0);
                    m_processDataOutTemp._5050_9.CopyTo(m_processDataOut._5050_9, 0);
                }                   
                catch
                {
                }
                finally
                {
                    m_outValueLock = false;
                }

                // Integrate must run before UpdateTxPdoValues, because GetData serves bytes from
                // processData rather than from the linked arrays.
                m_processDataIn.Integrate();

                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if ((csOdMap != null) && csOdMap.IsActive)
                    csOdMap.UpdateTxPdoValues(m_processDataIn);
            }

            /// <summary>
            /// Seeds each staged slot from its default independently; a missing entry leaves that
            /// slot as it was, zero on a fresh handler. Array.Copy writes into the existing 4-byte
            /// slot instead of replacing it. A default of a type other than uint throws
            /// InvalidCastException, which EnablePdosMn swallows, leaving the later slots unseeded.
            /// </summary>
            protected override void SetDefaultPdoValues()
            {
                ODEBasic ode;
                if (Device.TryGetParameter(_5050_1_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_1, sizeof(uint));
                if (Device.TryGetParameter(_5050_2_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_2, sizeof(uint));
                if (Device.TryGetParameter(_5050_3_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_3, sizeof(uint));
                if (Device.TryGetParameter(_5050_4_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_4, sizeof(uint));
                if (Device.TryGetParameter(_5050_5_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_5, sizeof(uint));
                if (Device.TryGetParameter(_5050_6_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_6, sizeof(uint));
                if (Device.TryGetParameter(_5050_7_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_7, sizeof(uint));
                if (Device.TryGetParameter(_5050_8_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_8, sizeof(uint));
                if (Device.TryGetParameter(_5050_9_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_9, sizeof(uint));
            }

            /// <summary>
            /// Maps the nine output slots. Unlike the user mapping, the offset is added to the low
            /// 16 bits, so it changes the object index rather than the subindex. With m_pdoOffset 3
            /// the mapping object is 0x1A03, entry 1 is 0x0020000000015203, and the links target
            /// object 0x5203 at subindices 1–9.
            /// </summary>
            protected override void EnableControlMn()
            {
                ushort mappingIndex = (ushort)(0x1A00 + m_pdoOffset);
                ulong indexMask = m_pdoOffset;
                StandardOutput.WriteLine(LoggingLevel.Verbose, "EPL: Using local PDO index {0} for {1}", mappingIndex.ToString("X"), Device.ToString());

                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x00 });
                // Every entry is 0x20 bits wide, one 4-byte slot, at offset 0x20 × (n − 1): from
                // 0x00 for subindex 1 to 0x100 for subindex 9.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0020000000015200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x02, BitConverter.GetBytes(0x0020002000025200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x03, BitConverter.GetBytes(0x0020004000035200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x04, BitConverter.GetBytes(0x0020006000045200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x05, BitConverter.GetBytes(0x0020008000055200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x06, BitConverter.GetBytes(0x002000A000065200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x07, BitConverter.GetBytes(0x002000C000075200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x08, BitConverter.GetBytes(0x002000E000085200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x09, BitConverter.GetBytes(0x0020010000095200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x02, new byte[] { 0x00 }); // status ID

                // The subindices 1–9 here are literals. The same linkCount and maxLinkSize
                // variables are passed by ref to all nine calls without being reset.
                uint linkCount = 1;
                uint maxLinkSize = 4;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_1, ref linkCount, ref maxLinkSize, 1);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_2, ref linkCount, ref maxLinkSize, 2);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_3, ref linkCount, ref maxLinkSize, 3);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_4, ref linkCount, ref maxLinkSize, 4);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_5, ref linkCount, ref maxLinkSize, 5);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_6, ref linkCount, ref maxLinkSize, 6);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_7, ref linkCount, ref maxLinkSize, 7);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_8, ref linkCount, ref maxLinkSize, 8);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_9, ref linkCount, ref maxLinkSize, 9);

                // A count of 9 puts all nine entries into use.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x09 });
            }

            /// <summary>
            /// Same layout as EnableControlMn, for inputs: mapping object 0x1600 + m_pdoOffset,
            /// entries for object 0x5300 + m_pdoOffset, and companion object 0x1400 + m_pdoOffset.
            /// The links go into the nine _5051 arrays that Integrate later joins.
            /// </summary>
            protected override void EnableStatusMn()
            {
                ushort mappingIndex = (ushort)(0x1600 + m_pdoOffset);
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)mappingIndex, 0x00, new byte[] { 0x00 });

                ulong indexMask = m_pdoOffset;
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0020000000015300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x02, BitConverter.GetBytes(0x0020002000025300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x03, BitConverter.GetBytes(0x0020004000035300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x04, BitConverter.GetBytes(0x0020006000045300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x05, BitConverter.GetBytes(0x0020008000055300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x06, BitConverter.GetBytes(0x002000A000065300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x07, BitConverter.GetBytes(0x002000C000075300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x08, BitConverter.GetBytes(0x002000E000085300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x09, BitConverter.GetBytes(0x0020010000095300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x02, new byte[] { 0x01 });

                uint linkCount = 1;
                uint maxLinkSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_1, ref linkCount, ref maxLinkSize, 1);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_2, ref linkCount, ref maxLinkSize, 2);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_3, ref linkCount, ref maxLinkSize, 3);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_4, ref linkCount, ref maxLinkSize, 4);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_5, ref linkCount, ref maxLinkSize, 5);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_6, ref linkCount, ref maxLinkSize, 6);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_7, ref linkCount, ref maxLinkSize, 7);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_8, ref linkCount, ref maxLinkSize, 8);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_9, ref linkCount, ref maxLinkSize, 9);

                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x09 }); // 9 entries
            }

            /// <summary>
            /// Uses the same payload checks and translation as the user mapping's SetPdoValue.
            /// After waiting for m_outValueLock to clear, it stores values by reference through
            /// TakeValue under m_outValueSync.
            /// </summary>
            internal override void SetPdoValue(Message msg)
            {
                if (msg.data == null)
                    return;
                if (!(msg.data is EplPdoOutValues))
                    return;

                EplPdoOutValues oPdoOutValues = (EplPdoOutValues)msg.data;
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if ((csOdMap != null) && csOdMap.IsActive)
                    oPdoOutValues = (EplPdoOutValues)csOdMap.Translate(oPdoOutValues);

                while (m_outValueLock);

                // A found value replaces the temp array; a missing key keeps the previous array.
                // Subindex 9 is never written here, so it keeps its default.
                lock (m_outValueSync)
                {
                    // After a hit the staged slot is the message's own array. A caller that
                    // changes that array afterwards therefore changes what the next sync copies
                    // out.
                    TakeValue(oPdoOutValues, _5050_1_od_mux, ref this.m_processDataOutTemp._5050_1);
                    TakeValue(oPdoOutValues, _5050_2_od_mux, ref this.m_processDataOutTemp._5050_2);
                    TakeValue(oPdoOutValues, _5050_3_od_mux, ref this.m_processDataOutTemp._5050_3);
                    TakeValue(oPdoOutValues, _5050_4_od_mux, ref this.m_processDataOutTemp._5050_4);
                    TakeValue(oPdoOutValues, _5050_5_od_mux, ref this.m_processDataOutTemp._5050_5);
                    TakeValue(oPdoOutValues, _5050_6_od_mux, ref this.m_processDataOutTemp._5050_6);
                    TakeValue(oPdoOutValues, _5050_7_od_mux, ref this.m_processDataOutTemp._5050_7);
                    TakeValue(oPdoOutValues, _5050_8_od_mux, ref this.m_processDataOutTemp._5050_8);
                }
            }

            protected override void OnDeviceGoneOffline() { }

            protected override void DisposeSpecific() { }
            #endregion
        }

        /// <summary>
        /// Handler for encoders. It takes an offset and is stored in the registry like the others,
        /// but it maps, links and stages nothing, so each sync calls an empty HandlePdoIO for it.
        /// </summary>
        private class EncoderHandler : EplDeviceHandler
        {
            public EncoderHandler(Device device)
                : base(device) { }

            internal override void EnablePdosMn()
            {
   
            }

            internal override void EnablePdosCn()
            {
      
            }

            internal override void SetPdoValue(Message msg)
            {

            }

            protected override void DisposeSpecific() { }

            protected override void OnDeviceGoneOffline() { }

            protected override void HandlePdoIO()
            {

            }

        }

        /// <summary>
        /// Access-module handler that maps a control word and handler ID out and a status word in.
        /// It uses the same subindex = m_pdoOffset + 1 scheme as the user-mapped drive handler.
        /// Unlike that handler, it also passes its inputs to the context-sensitive map when the map
        /// is active.
        /// </summary>
        private class AccessModuleHandlerUserMapping : AccessModuleHandler
        {
            private class ProcessDataIn : ContextSensitivePdo.IPdoInValues
            {
                public byte[] statusWord = new byte[2];

                public ushort StatusWord { get { return BitConverter.ToUInt16(this.statusWord, 0); } }

                #region IPdoInValues Members
                /// <summary>
                /// Answers only a request for offset 1 with a 2-byte buffer, copying the status
                /// word bytes in order. Any other offset or length returns false and leaves buffer
                /// untouched.
                /// </summary>
                public bool GetData(int offset, byte[] buffer)
                {
                    if (offset == 1 && buffer.Length == 2)
                    {
                        buffer[0] = statusWord[0];
                        buffer[1] = statusWord[1];
                        return true;
                    }
                    return false;
                }
                #endregion
            }

            /// <summary>
            /// controlWord is linked as 2 bytes and pdoRxId as 1. ControlWord decodes the first two
            /// bytes in machine byte order.
            /// </summary>
            private class ProcessDataOut
            {
                public byte[] controlWord = new byte[2];
                public byte[] pdoRxId = new byte[1];

                public ushort ControlWord { get { return BitConverter.ToUInt16(this.controlWord, 0); } }
            }

            /// <summary>
            /// Message key for the staged control word and lookup key for the status-word entry.
            /// </summary>
            private static readonly ODMultiplexer controlWordMux = new ODMultiplexer(0x4040);
            private static readonly ODMultiplexer statusWordMux = new ODMultiplexer(0x4041);

            private ProcessDataIn m_processDataIn = new ProcessDataIn();
            private ProcessDataOut m_processDataOut = new ProcessDataOut();
            private ProcessDataOut m_processDataOutTemp = new ProcessDataOut();

            private ObjectDictionaryEntry<ushort> m_statusWordOde;

            /// <summary>
            /// Only the DamDevice constructor looks up the status-word entry; the SabDevice and
            /// PsmDevice constructors leave m_statusWordOde null.
            /// </summary>
            public AccessModuleHandlerUserMapping(SabDevice device)
                : base(device) { }

            public AccessModuleHandlerUserMapping(PsmDevice device)
                : base(device) { }

            public AccessModuleHandlerUserMapping(DamDevice device)
                : base(device)
            {
                ODEBasic ode;
                device.TryGetParameter(statusWordMux, out ode);
                m_statusWordOde = ode as ObjectDictionaryEntry<ushort>;
            }

            protected override void EnableControlMn()
            {
                // Assign local PDO OUT (mapping index 6656 + x) from Powerlink configuration (compare with xap file in Powerite)
                ushort mappingIndex = (ushort)(0x1A00 + m_pdoOffset);
                // With m_pdoOffset 1, the mapping object is 0x1A01 and indexMask is 0x10000. The
                // control-word entry becomes 0x0010000000024040, matching LinkObject(0x4040, ...,
                // 2).
                ulong indexMask = (m_pdoOffset) * 0x10000UL;
                StandardOutput.WriteLine(LoggingLevel.Verbose, "EPL: Using local PDO index {0} for {1}", mappingIndex.ToString("X"), Device.ToString());

                // Reset mapping
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x00 });

                // Enable mapping
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0010000000014040UL + indexMask)); // Controlword
                // The handler-ID entry starts at bit offset 0x10, right after the 16-bit control
                // word, and is 0x08 bits wide, matching the 1-byte pdoRxId link.
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x02, BitConverter.GetBytes(0x0008001000015040UL + indexMask)); // Handler ID

                // Set target IDs
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x02, new byte[] { 0x01 });

                // Link local object to PowerLink variables
                uint iLinkCount = 1;
                uint iLinkMaxSize = 0x02;
                // The 2-byte control-word array is linked first, then the size is reset to 1 for
                // pdoRxId; both links use subindex m_pdoOffset + 1.
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x4040, m_processDataOut.controlWord, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);
                iLinkMaxSize = 0x01;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5040, m_processDataOut.pdoRxId, ref iLinkCount, ref iLinkMaxSize, m_pdoOffset + 1);

                // Enable this PDO index (i.e. set the size)
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x02 }); // Number of mapping entries      
            }

            /// <summary>
            /// Maps only the 16-bit status word, at bit offset 0 of object 0x4041 with subindex
            /// m_pdoOffset + 1, and links the 2-byte statusWord array to it.
            /// </summary>
            protected override void EnableStatusMn()
            {
                // Assign local PDO IN (mapping index 5632 + x) from Powerlink configuration (compare with xap file in Powerite)
                ushort mappingIndex = (ushort)(0x1600 + m_pdoOffset);
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)mappingIndex, 0x00, new byte[] { 0x00 }); // Zero out current entry count 

                // Accumulate proper PDO mapping addressing programatically
                ulong indexMask = (m_pdoOffset) * 0x10000UL;

                // Enable mapping
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0010000000014041UL + indexMask)); // Statusword

                // Set target IDs
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x02, new byte[] { 0x01 });

                // Link local object to PowerLink variables                
                uint linkCount = 1;
                uint maxLinkSize = 0x02;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x4041, m_processDataIn.statusWord, ref linkCount, ref maxLinkSize, m_pdoOffset + 1);

                // Enable this PDO index (i.e. set the size)
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)mappingIndex, 0x00, new byte[] { 0x01 }); // 1 entry
            }

            /// <summary>
            /// On a little-endian host these two bytes decode as ControlWord 1. The new array
            /// replaces the staged one, and HandlePdoIO copies it into the linked control-word
            /// array on the next sync.
            /// </summary>
            protected override void SetDefaultPdoValues()
            {
                // Set the bit signaling that control PDO rx ID pertains to this device
                m_processDataOutTemp.controlWord = new byte[] { 0x01, 0x00 };
            }

            /// <summary>
            /// Uses the same payload checks and translation as the other SetPdoValue methods, then
            /// stages only the control word.
            /// </summary>
            internal override void SetPdoValue(Message msg)
            {
                if (msg.data == null)
                    return;
                if (!(msg.data is EplPdoOutValues))
                    return;

                EplPdoOutValues oPdoOutValues = (EplPdoOutValues)msg.data;
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if ((csOdMap != null) && csOdMap.IsActive)
                    oPdoOutValues = (EplPdoOutValues)csOdMap.Translate(oPdoOutValues);

                // Exchange outputs
                while (m_outValueLock);

                // The staged field itself is the out argument, so TryGetValue assigns it on every
                // call, hit or miss. TakeValue, by contrast, keeps the previous array on a miss.
                oPdoOutValues.TryGetValue(controlWordMux, out this.m_processDataOutTemp.controlWord);
            }

            protected override void OnDeviceGoneOffline() { }

            protected override void DisposeSpecific() { }

            /// <summary>
            /// Copies the staged control word into the linked array and clears the flag. It then
            /// publishes the status word to the cached entry and, when the context-sensitive map is
            /// active, lets the map read the status word through GetData at offset 1.
            /// </summary>
            protected override void HandlePdoIO()
            {
                m_processDataOutTemp.controlWord.CopyTo(m_processDataOut.controlWord, 0);
                m_outValueLock = false;
                m_statusWordOde.UpdateValue(m_processDataIn.StatusWord, false, true, true);

                // influence only those (inputs) values that are mapped by custom database:
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if ((csOdMap != null) && csOdMap.IsActive)
                    csOdMap.UpdateTxPdoValues(m_processDataIn);
            }
        }

        /// <summary>
        /// Access-module handler with the same nine-slot 32-bit layout as the context-sensitive
        /// drive handler, and one constructor per access-module device type. Each constructor
        /// switches the bus's context-sensitive map on. GetHandler uses this class for Sab, Psm,
        /// Dam and Acm devices.
        /// </summary>
        private class AccessModuleCsPdoMapping : AccessModuleHandler
        {
            public AccessModuleCsPdoMapping(SabDevice device)
                : base(device) 
            {
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if (csOdMap != null)
                    csOdMap.IsActive = true;
            }

            public AccessModuleCsPdoMapping(PsmDevice device)
                : base(device) 
            {
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if (csOdMap != null)
                    csOdMap.IsActive = true;            
            }

            public AccessModuleCsPdoMapping(DamDevice device)
                : base(device) 
            {
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if (csOdMap != null)
                    csOdMap.IsActive = true;            
            }

            public AccessModuleCsPdoMapping(AcmDevice device)
                : base(device) 
            {
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if (csOdMap != null)
                    csOdMap.IsActive = true;
            }

            /// <summary>
            /// Same nine linked 4-byte input slots and 36-byte contiguous block as the drive
            /// handler's version; GetData and Integrate behave identically.
            /// </summary>
            private class ProcessDataIn : ContextSensitivePdo.IPdoInValues
            {
                #region IPdoInValues Members
                public bool GetData(int offset, byte[] buffer)
                {
                    Array.Copy(processData, offset, buffer, 0, buffer.Length);
                    return true;
                }
                #endregion

                public void Integrate()
                {
                    Array.Copy(_5051_1, 0, processData, 0, sizeof(uint));
                    Array.Copy(_5051_2, 0, processData, sizeof(uint), sizeof(uint));
                    Array.Copy(_5051_3, 0, processData, sizeof(uint) * 2, sizeof(uint));
                    Array.Copy(_5051_4, 0, processData, sizeof(uint) * 3, sizeof(uint));
                    Array.Copy(_5051_5, 0, processData, sizeof(uint) * 4, sizeof(uint));
                    Array.Copy(_5051_6, 0, processData, sizeof(uint) * 5, sizeof(uint));
                    Array.Copy(_5051_7, 0, processData, sizeof(uint) * 6, sizeof(uint));
                    Array.Copy(_5051_8, 0, processData, sizeof(uint) * 7, sizeof(uint));
                    Array.Copy(_5051_9, 0, processData, sizeof(uint) * 8, sizeof(uint));
                }

                public byte[] _5051_1 = new byte[sizeof(uint)];
                public byte[] _5051_2 = new byte[sizeof(uint)];
                public byte[] _5051_3 = new byte[sizeof(uint)];
                public byte[] _5051_4 = new byte[sizeof(uint)];
                public byte[] _5051_5 = new byte[sizeof(uint)];
                public byte[] _5051_6 = new byte[sizeof(uint)];
                public byte[] _5051_7 = new byte[sizeof(uint)];
                public byte[] _5051_8 = new byte[sizeof(uint)];
                public byte[] _5051_9 = new byte[sizeof(uint)];

                // size: 36 bytes
                public byte[] processData = new byte[sizeof(uint) * 9];
            }

            /// <summary>
            /// Unlike the drive version, these slots start null, and Init allocates each missing
            /// 4-byte array.
            /// </summary>
            private class ProcessDataOut
            {
                public byte[] _5050_1;
                public byte[] _5050_2;
                public byte[] _5050_3;
                public byte[] _5050_4;
                public byte[] _5050_5;
                public byte[] _5050_6;
                public byte[] _5050_7;
                public byte[] _5050_8;
                public byte[] _5050_9;
 
                public ProcessDataOut()
                {
                    this.Init();
                }
                /// <summary>
                /// Allocates only the slots that are null, so calling it again keeps existing
                /// arrays and their bytes. SetDefaultPdoValues relies on this to make sure every
                /// staged slot exists before copying defaults into it.
                /// </summary>
                public void Init()
                {
                    if (this._5050_1 == null)
                        this._5050_1 = new byte[sizeof(uint)];
                    if (this._5050_2 == null)
                        this._5050_2 = new byte[sizeof(uint)];
                    if (this._5050_3 == null)
                        this._5050_3 = new byte[sizeof(uint)];
                    if (this._5050_4 == null)
                        this._5050_4 = new byte[sizeof(uint)];
                    if (this._5050_5 == null)
                        this._5050_5 = new byte[sizeof(uint)];
                    if (this._5050_6 == null)
                        this._5050_6 = new byte[sizeof(uint)];
                    if (this._5050_7 == null)
                        this._5050_7 = new byte[sizeof(uint)];
                    if (this._5050_8 == null)
                        this._5050_8 = new byte[sizeof(uint)];
                    if (this._5050_9 == null)
                        this._5050_9 = new byte[sizeof(uint)];
                }
            }

            protected static ODMultiplexer _5050_1_od_mux = new ODMultiplexer(0x5050, 1);
            protected static ODMultiplexer _5050_2_od_mux = new ODMultiplexer(0x5050, 2);
            protected static ODMultiplexer _5050_3_od_mux = new ODMultiplexer(0x5050, 3);
            protected static ODMultiplexer _5050_4_od_mux = new ODMultiplexer(0x5050, 4);
            protected static ODMultiplexer _5050_5_od_mux = new ODMultiplexer(0x5050, 5);
            protected static ODMultiplexer _5050_6_od_mux = new ODMultiplexer(0x5050, 6);
            protected static ODMultiplexer _5050_7_od_mux = new ODMultiplexer(0x5050, 7);
            protected static ODMultiplexer _5050_8_od_mux = new ODMultiplexer(0x5050, 8);
            protected static ODMultiplexer _5050_9_od_mux = new ODMultiplexer(0x5050, 9);

            private ProcessDataIn m_processDataIn = new ProcessDataIn();
            private ProcessDataOut m_processDataOut = new ProcessDataOut();
            private ProcessDataOut m_processDataOutTemp = new ProcessDataOut();
            private readonly Object m_outValueSync = new Object();

            /// <summary>
            /// Same exchange as the context-sensitive drive handler. It copies under
            /// m_outValueSync, swallows failures and clears the flag in finally, then runs
            /// Integrate, then UpdateTxPdoValues when the map is active.
            /// </summary>
            protected override void HandlePdoIO()
            {
                lock (m_outValueSync)
                try
                {
                    m_processDataOutTemp._5050_1.CopyTo(m_processDataOut._5050_1, 0);
                    m_processDataOutTemp._5050_2.CopyTo(m_processDataOut._5050_2, 0);
                    m_processDataOutTemp._5050_3.CopyTo(m_processDataOut._5050_3, 0);
                    m_processDataOutTemp._5050_4.CopyTo(m_processDataOut._5050_4, 0);
                    m_processDataOutTemp._5050_5.CopyTo(m_processDataOut._5050_5, 0);
                    m_processDataOutTemp._5050_6.CopyTo(m_processDataOut._5050_6, 0);
                    m_processDataOutTemp._5050_7.CopyTo(m_processDataOut._5050_7, 0);
                    m_processDataOutTemp._5050_8.CopyTo(m_processDataOut._5050_8, 0);
                    m_processDataOutTemp._5050_9.CopyTo(m_processDataOut._5050_9, 0);
                }
                catch
                {
                }
                finally
                {
                    m_outValueLock = false;
                }
                m_processDataIn.Integrate();

                // influence only those (inputs) values that are mapped by custom database:
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if ((csOdMap != null) && csOdMap.IsActive)
                    csOdMap.UpdateTxPdoValues(m_processDataIn);
            }

            /// <summary>
            /// Makes sure every staged slot exists, then copies each available default into its
            /// slot; slots without an entry keep their bytes. AccessModuleHandler.EnablePdosMn does
            /// not wrap this call in a try, so a default of a type other than uint throws out to
            /// EnablePdosMn's caller.
            /// </summary>
            protected override void SetDefaultPdoValues()
            {
                this.m_processDataOutTemp.Init();
                ODEBasic ode;
                if (this.Device.TryGetParameter(_5050_1_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_1, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_2_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_2, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_3_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_3, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_4_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_4, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_5_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_5, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_6_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_6, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_7_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_7, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_8_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_8, sizeof(uint));
                if (this.Device.TryGetParameter(_5050_9_od_mux, out ode))
                    Array.Copy(BitConverter.GetBytes(((ObjectDictionaryEntry<uint>)ode).DefaultValue), this.m_processDataOutTemp._5050_9, sizeof(uint));
            }

            /// <summary>
            /// Same mapping as the drive handler's context-sensitive version. The offset selects
            /// object 0x5200 + m_pdoOffset, entries are 32 bits each at offsets 0x00 to 0x100, and
            /// the links use subindices 1–9.
            /// </summary>
            protected override void EnableControlMn()
            {
                // Assign local PDO OUT (mapping index 6656 + x) from powerlink configuration (compare with xap file in Powerite)
                ushort mappingIndex = (ushort)(0x1A00 + m_pdoOffset);
                ulong indexMask = m_pdoOffset;
                StandardOutput.WriteLine(LoggingLevel.Verbose, "EPL: Using local PDO index {0} for {1}", mappingIndex.ToString("X"), Device.ToString());

                // Reset mapping
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x00 });

                // Enable mapping
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0020000000015200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x02, BitConverter.GetBytes(0x0020002000025200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x03, BitConverter.GetBytes(0x0020004000035200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x04, BitConverter.GetBytes(0x0020006000045200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x05, BitConverter.GetBytes(0x0020008000055200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x06, BitConverter.GetBytes(0x002000A000065200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x07, BitConverter.GetBytes(0x002000C000075200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x08, BitConverter.GetBytes(0x002000E000085200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x09, BitConverter.GetBytes(0x0020010000095200UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1800 + m_pdoOffset), 0x02, new byte[] { 0x00 }); // status ID

                // Link local object to PowerLink variables
                uint linkCount = 1;
                uint maxLinkSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_1, ref linkCount, ref maxLinkSize, 1);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_2, ref linkCount, ref maxLinkSize, 2);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_3, ref linkCount, ref maxLinkSize, 3);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_4, ref linkCount, ref maxLinkSize, 4);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_5, ref linkCount, ref maxLinkSize, 5);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_6, ref linkCount, ref maxLinkSize, 6);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_7, ref linkCount, ref maxLinkSize, 7);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_8, ref linkCount, ref maxLinkSize, 8);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5200 + (uint)indexMask, m_processDataOut._5050_9, ref linkCount, ref maxLinkSize, 9);

                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x09 }); // 9 entries
            }

            /// <summary>
            /// Input counterpart, which links the nine _5051 arrays to object 0x5300 + m_pdoOffset.
            /// With m_pdoOffset 0, that is object 0x5300 under mapping object 0x1600.
            /// </summary>
            protected override void EnableStatusMn()
            {
                // Assign local PDO IN (mapping index 5632 + x) from powerlink configuration (compare with xap file in Powerite)
                ushort mappingIndex = (ushort)(0x1600 + m_pdoOffset);
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)mappingIndex, 0x00, new byte[] { 0x00 }); // zero out current entry count 

                ulong indexMask = m_pdoOffset;
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x01, BitConverter.GetBytes(0x0020000000015300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x02, BitConverter.GetBytes(0x0020002000025300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x03, BitConverter.GetBytes(0x0020004000035300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x04, BitConverter.GetBytes(0x0020006000045300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x05, BitConverter.GetBytes(0x0020008000055300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x06, BitConverter.GetBytes(0x002000A000065300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x07, BitConverter.GetBytes(0x002000C000075300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x08, BitConverter.GetBytes(0x002000E000085300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x09, BitConverter.GetBytes(0x0020010000095300UL + indexMask));
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x01, new byte[] { Device.ID });
                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx((ushort)(0x1400 + m_pdoOffset), 0x02, new byte[] { 0x01 });

                // Link local object to PowerLink variables
                uint linkCount = 1;
                uint maxLinkSize = 0x04;
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_1, ref linkCount, ref maxLinkSize, 1);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_2, ref linkCount, ref maxLinkSize, 2);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_3, ref linkCount, ref maxLinkSize, 3);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_4, ref linkCount, ref maxLinkSize, 4);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_5, ref linkCount, ref maxLinkSize, 5);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_6, ref linkCount, ref maxLinkSize, 6);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_7, ref linkCount, ref maxLinkSize, 7);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_8, ref linkCount, ref maxLinkSize, 8);
                openPOWERLINK_V2.EplApiStack.Instance.LinkObject(0x5300 + (uint)indexMask, m_processDataIn._5051_9, ref linkCount, ref maxLinkSize, 9);

                BusManager.Instance.BusConfig.PowerlinkConfig.WriteLocalObjectEx(mappingIndex, 0x00, new byte[] { 0x09 }); // 9 entries
            }

            /// <summary>
            /// Same flow as the drive handler's context-sensitive SetPdoValue: payload checks,
            /// optional translation, a spin on m_outValueLock, then by-reference staging of slots
            /// 1–8 under m_outValueSync.
            /// </summary>
            internal override void SetPdoValue(Message msg)
            {
                if (msg.data == null)
                    return;
                if (!(msg.data is EplPdoOutValues))
                    return;

                EplPdoOutValues oPdoOutValues = (EplPdoOutValues)msg.data;
                ContextSensitivePdo.CsOdMap csOdMap = this.ContextSensitivePdoMap;
                if ((csOdMap != null) && csOdMap.IsActive)
                    oPdoOutValues = (EplPdoOutValues)csOdMap.Translate(oPdoOutValues);

                // exchange outputs
                while (m_outValueLock);

                // copy only first 8 OD entries, last _5050_9 allways set to zero;
                // a missing key keeps the previous array
                lock (m_outValueSync)
                {
                    TakeValue(oPdoOutValues, _5050_1_od_mux, ref this.m_processDataOutTemp._5050_1);
                    TakeValue(oPdoOutValues, _5050_2_od_mux, ref this.m_processDataOutTemp._5050_2);
                    TakeValue(oPdoOutValues, _5050_3_od_mux, ref this.m_processDataOutTemp._5050_3);
                    TakeValue(oPdoOutValues, _5050_4_od_mux, ref this.m_processDataOutTemp._5050_4);
                    TakeValue(oPdoOutValues, _5050_5_od_mux, ref this.m_processDataOutTemp._5050_5);
                    TakeValue(oPdoOutValues, _5050_6_od_mux, ref this.m_processDataOutTemp._5050_6);
                    TakeValue(oPdoOutValues, _5050_7_od_mux, ref this.m_processDataOutTemp._5050_7);
                    TakeValue(oPdoOutValues, _5050_8_od_mux, ref this.m_processDataOutTemp._5050_8);
                }
            }

            protected override void OnDeviceGoneOffline() { }

            protected override void DisposeSpecific() { }
        }

        /// <summary>
        /// Guards m_handlers. Instance_Sync holds it for a whole sync pass, so GetHandler,
        /// RemoveHandler, CleanUp and Dispose on other threads wait for the pass to finish. It is a
        /// Monitor lock, so the same thread may take it again, which Dispose relies on when it
        /// calls RemoveHandler and CleanUp.
        /// </summary>
        private static Object s_sycLock = new Object();
        /// <summary>
        /// One handler per device ID; Instance_Sync walks its values on every sync.
        /// </summary>
        private static Dictionary<ushort, EplDeviceHandler> m_handlers = new Dictionary<ushort, EplDeviceHandler>(); 
        /// <summary>
        /// Process-wide counter: each constructed handler takes the current value and increments
        /// it. The counter only increases, so offsets of disposed handlers are not reused.
        /// GetHandler constructs its handlers under s_sycLock, which keeps two constructions from
        /// taking the same offset.
        /// </summary>
        private static uint currentPdoOffset = 0x00;

        /// <summary>
        /// Returns the cached handler for a device ID, or builds one by device type. It returns
        /// null if no device has that ID or the device's type has no handler. A null result is not
        /// cached, so the next call looks again.
        /// </summary>
        public static EplDeviceHandler GetHandler(ushort deviceId)
        {
            // The device list is read outside s_sycLock through DevicesThreadUnsafe. If several
            // devices share the ID, only the first match is used.
            List<Device> devs = new List<Device>(from dev in DeviceManager.Instance.DevicesThreadUnsafe where dev.ID == deviceId select dev);
            if (devs.Count() == 0)
                return null;
            lock (s_sycLock)
            {
                if (m_handlers.ContainsKey(deviceId))
                    return m_handlers[deviceId];
                EplDeviceHandler handler;
                // Drives get the context-sensitive drive handler, the four access-module types get
                // the context-sensitive access-module handler, and encoders get the empty
                // EncoderHandler. The 'as' casts pass null when the device object is not the
                // matching subclass.
                switch (devs[0].DeviceType)
                {
                    case enumDeviceType.Drive: handler = new ISD500DriveHandlerCsPdoMapping(devs[0]);
                        break;
                    case enumDeviceType.Sab: handler = new AccessModuleCsPdoMapping(devs[0] as SabDevice);
                        break;
                    case enumDeviceType.Encoder: handler = new EncoderHandler(devs[0]);
                        break;
                    case enumDeviceType.Psm: handler = new AccessModuleCsPdoMapping(devs[0] as PsmDevice);
                        break;
                    case enumDeviceType.Dam: handler = new AccessModuleCsPdoMapping(devs[0] as DamDevice);
                        break;
                    case enumDeviceType.Acm: handler = new AccessModuleCsPdoMapping(devs[0] as AcmDevice);
                        break;
                    default: handler = null;
                        break;
                }
                // Only a built handler is cached and given a DeviceRemoved subscription. A new
                // subscription is added for each handler built.
                if (handler != null)
                {
                    m_handlers.Add(deviceId, handler);
                    // When a device is removed, this disposes and drops the handler stored under
                    // that device's ID. When the IDs agree, Dispose has already removed the entry
                    // through RemoveHandler, so the Remove that follows finds nothing.
                    DeviceManager.Instance.DeviceRemoved += delegate(Object o, DeviceManager.DeviceEventArgs e) 
                    {
                        if (m_handlers.ContainsKey((ushort)e.device.ID))
                        {
                            m_handlers[(ushort)e.device.ID].Dispose();
                            m_handlers.Remove((ushort)e.device.ID);
                        }
                    };
                }

                return handler;
            }
        }

        /// <summary>
        /// Drops the entry for an ID if present and ignores a missing ID. Dispose calls it while
        /// already holding s_sycLock.
        /// </summary>
        protected static void RemoveHandler(ushort deviceId)
        {
            lock (s_sycLock)
            {
                if (m_handlers.ContainsKey(deviceId))
                    m_handlers.Remove(deviceId);
            }
        }

        /// <summary>
        /// Brings m_handlers in line with their devices. Handlers that are disposed, or whose
        /// device is gone or disposed, get Dispose called. A live handler whose device's ID no
        /// longer matches its key is moved to the new ID.
        /// </summary>
        internal static void CleanUp()
        {
            lock (s_sycLock)
            {
                // The loop walks a copy of the keys, because Dispose and the re-keying below
                // change m_handlers while it runs.
                List<ushort> currentList = new List<ushort>(m_handlers.Keys);
                foreach (ushort key in currentList)
                {
                    EplDeviceHandler handler = m_handlers[key];
                    if (handler.IsDisposed || handler.Device == null || handler.Device.Disposed)
                    {
                        handler.Dispose();
                        continue; 
                    }
                    // Re-keying example: a handler stored under 5 whose device now has ID 7 is
                    // removed from 5 and added under 7. If 7 already has a handler, this one is
                    // dropped from the dictionary without being disposed.
                    if (handler.Device.ID != key)
                    {
                        //Re-key
                        m_handlers.Remove(key);
                        if (!m_handlers.ContainsKey((ushort)handler.Device.ID))
                            m_handlers.Add((ushort)handler.Device.ID, handler);           
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes the sync callback once per process, the first time the type is used; syncs
        /// reach handlers only from then on.
        /// </summary>
        static EplDeviceHandler()
        {
            openPOWERLINK_V2.EplApiStack.Instance.Sync += new openPOWERLINK_V2.Sync_EventHandler(Instance_Sync);
        }

        /// <summary>
        /// Drive base that fixes the order in which EnablePdosMn runs the three setup steps and
        /// leaves EnablePdosCn empty. DriveDevice returns null when the device is another type.
        /// </summary>
        private abstract class ISD500DriveHandler : EplDeviceHandler
        {
            protected abstract void EnableControlMn();
            protected abstract void EnableStatusMn();
            protected abstract void SetDefaultPdoValues();

            protected DriveDevice DriveDevice { get { return this.Device as DriveDevice; } }

            public ISD500DriveHandler(Device device)
                : base(device) { }

            /// <summary>
            /// Runs the control mapping, then the status mapping, then the defaults. Exceptions
            /// from SetDefaultPdoValues are swallowed, so a bad default does not reach the caller
            /// once both mappings are in place; exceptions from the two Enable steps propagate.
            /// </summary>
            internal override void EnablePdosMn()
            {
                EnableControlMn();
                EnableStatusMn();
                try
                {
                    this.SetDefaultPdoValues();
                }
                catch (Exception)
                {
                }
            }

            internal override void EnablePdosCn()
            {
            }
        }

        /// <summary>
        /// Access-module base with the same three-step EnablePdosMn as the drive base and one
        /// constructor per access-module device type.
        /// </summary>
        private abstract class AccessModuleHandler : EplDeviceHandler
        {
            protected abstract void EnableControlMn();
            protected abstract void EnableStatusMn();
            protected abstract void SetDefaultPdoValues();

            public AccessModuleHandler(SabDevice device)
                : base(device) { }

            public AccessModuleHandler(PsmDevice device)
                : base(device) { }

            public AccessModuleHandler(DamDevice device)
                : base(device) { }

            public AccessModuleHandler(AcmDevice device)
                : base(device) { }

            /// <summary>
            /// Same order as the drive base, but an exception from SetDefaultPdoValues propagates
            /// to the caller.
            /// </summary>
            internal override void EnablePdosMn()
            {
                EnableControlMn();
                EnableStatusMn();
                SetDefaultPdoValues();
            }

            internal override void EnablePdosCn()
            {
            }
        }

        /// <summary>
        /// Taken from currentPdoOffset at construction. The user-mapped handlers turn it into the
        /// subindex m_pdoOffset + 1, and the context-sensitive ones add it to objects 0x5200 and
        /// 0x5300. The mapping handlers also add it to mapping objects 0x1A00/0x1600 and companion
        /// objects 0x1800/0x1400.
        /// </summary>
        private readonly uint m_pdoOffset;
        /// <summary>
        /// Instance_Sync sets this just before HandlePdoIO; HandlePdoIO clears it after the output
        /// copy, and Instance_Sync clears it again in its finally block. SetPdoValue spins on it,
        /// and volatile makes each spin iteration re-read the field instead of reusing a cached
        /// value.
        /// </summary>
        private volatile bool m_outValueLock = false;

        protected Device Device { get; set; }
        /// <summary>
        /// Resolved from the device's bus on every read. It is null when the handler has no device,
        /// as after Dispose, or when the device is not on an OpenPowerLinkBus. Callers check for
        /// null before reading IsActive.
        /// </summary>
        public ContextSensitivePdo.CsOdMap ContextSensitivePdoMap
        {
            get
            {
                if (this.Device == null)
                    return null;

                OpenPowerLinkBus openPowerLinkBus = this.Device.Bus as OpenPowerLinkBus;
                if (openPowerLinkBus == null)
                    return null;

                return openPowerLinkBus.ContextSensitivePdoMap;
            }
        }

        /// <summary>
        /// Per-instance lock taken by OnNmtStateChange, and by Dispose after s_sycLock; Dispose
        /// always takes the static lock first.
        /// </summary>
        private Object m_syncLock = new Object();
        /// <summary>
        /// Takes the next offset and subscribes to the device's GoneOffline event; Dispose removes
        /// that subscription.
        /// </summary>
        protected EplDeviceHandler(Device device)
        {
            m_pdoOffset = currentPdoOffset;
            currentPdoOffset++;

            this.Device = device;
            device.GoneOffline += new Device.GoneOfflineEventHandler(device_GoneOffline);
        }

        /// <summary>
        /// If the device is disposed, this disposes the handler instead of checking its state.
        /// Otherwise the device's CheckNmtState runs under m_syncLock, so it cannot overlap with
        /// Dispose on another thread.
        /// </summary>
        public void OnNmtStateChange(enumNMTState oldState)
        {
            if (this.Device.Disposed)
            {
                Dispose();
                return;
            }
            lock (m_syncLock)
            {
                this.Device.CheckNmtState(oldState, false);
            }
        }

        public bool IsDisposed { get; protected set; }
        /// <summary>
        /// A second call finds IsDisposed set and does nothing. The order matters: the GoneOffline
        /// subscription and the registry entry are removed while Device is still set, because both
        /// need it, and Device is cleared only afterwards. Instance_Sync then skips this handler
        /// even if it is still stored.
        /// </summary>
        public void Dispose()
        {
            lock (s_sycLock)
            lock (m_syncLock)
            {
                if (!IsDisposed)
                {
                    // A new delegate for the same method and target compares equal, so this
                    // removes the subscription made in the constructor.
                    this.Device.GoneOffline -= new Device.GoneOfflineEventHandler(device_GoneOffline);
                    DisposeSpecific();
                    RemoveHandler(this.Device.ID);
                    this.IsDisposed = true;
                    this.Device = null;
                    // CleanUp runs while the static lock is still held; the lock is re-entrant if
                    // Dispose was reached from inside CleanUp.
                    CleanUp();
                }
            }
        }

        /// <summary>
        /// Forwards the device's GoneOffline event to the subclass; every subclass here does
        /// nothing with it.
        /// </summary>
        private void device_GoneOffline(object sender, EventArgs e)
        {
            this.OnDeviceGoneOffline();
        }

        /// <summary>
        /// EnablePdosMn and EnablePdosCn set up the mapping and links; SetPdoValue stages outputs
        /// from a message for the next sync.
        /// </summary>
        internal abstract void EnablePdosMn();
        internal abstract void EnablePdosCn();
        internal abstract void SetPdoValue(Message msg);

        /// <summary>
        /// A value the message holds replaces the staged slot; a missing key keeps the slot's previous array.
        /// </summary>
        protected static void TakeValue(EplPdoOutValues values, ODMultiplexer mux, ref byte[] slot)
        {
            // The slot is replaced by reference, not copied into. After a hit, the staged slot and
            // the message share one array, and its length becomes whatever the message supplied.
            byte[] value;
            if (values.TryGetValue(mux, out value))
                slot = value;
        }
        /// <summary>
        /// DisposeSpecific runs inside Dispose with both locks held. OnDeviceGoneOffline runs on
        /// the thread that raises GoneOffline, outside any lock taken here.
        /// </summary>
        protected abstract void DisposeSpecific();
        protected abstract void OnDeviceGoneOffline();

        /// <summary>
        /// Called by the stack on each sync. Under s_sycLock it visits every stored handler whose
        /// device is set, not disposed and online, marks it busy, runs HandlePdoIO and clears the
        /// mark. An exception from one handler is swallowed, so the remaining handlers still run in
        /// the same pass.
        /// </summary>
        private static void Instance_Sync()
        {
            // Raises the priority of the thread the stack calls on; the setting stays on that
            // thread after this method returns.
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            lock (s_sycLock)
            {
                foreach (var handler in m_handlers.Values)
                {
                    if (handler.Device == null || handler.Device.Disposed || handler.Device.State != OnlineState.online)
                        continue;
                    try
                    {
                        Thread.BeginCriticalRegion(); //must assure this code is not aborted in the middle
                        // Set before HandlePdoIO so that a concurrent SetPdoValue for this handler
                        // waits until the output copy is done. The finally clears it even when
                        // HandlePdoIO throws, so SetPdoValue is not left spinning.
                        handler.m_outValueLock = true;
                        handler.HandlePdoIO();
                     }
                    catch
                    { }
                    finally
                    {
                        handler.m_outValueLock = false;
                        Thread.EndCriticalRegion();
                    }
                }
            }
        }

        /// <summary>
        /// Runs once per sync for each online handler, with s_sycLock held and m_outValueLock set.
        /// Each mapping subclass clears m_outValueLock right after copying its staged outputs, so
        /// SetPdoValue can resume before inputs are published.
        /// </summary>
        protected abstract void HandlePdoIO();
    }
}
