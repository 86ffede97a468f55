using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
    /// <summary>
    /// Context sensitive PDO mapping of a device. The receive PDO is nine 32-bit slots (object
    /// 0x5050, subindexes 1 to 9) holding a fixed part and a variable part whose layout is chosen
    /// by the context selector byte; the transmit PDO is nine slots of object 0x5051 holding the
    /// fixed transmit part.
    /// </summary>
    public abstract class CsOdMap : IDisposable
    {
        public const ushort RpdoSlotIndex = 0x5050;
        public const ushort TpdoSlotIndex = 0x5051;
        public const int SlotCount = 9;
        public const int PdoLength = SlotCount * sizeof(uint);

        protected Device m_device;

        /// <summary>
        /// When set, the bus sends and receives process data through this mapping.
        /// </summary>
        public bool IsActive { get; set; }

        public abstract ContextSelector RpdoFixedPart { get; }

        /// <summary>
        /// Layout of the variable part for the context selected in RpdoFixedPart.
        /// </summary>
        public abstract ContextSelector RPdoContext { get; }

        public abstract ContextSelector TpdoFixedPart { get; }

        public abstract void FinishInit(Device device);

        protected abstract void DisposeSpecific();

        /// <summary>
        /// Turns values addressed by their own objects into the nine receive PDO slots. The
        /// context is chosen that carries every value not in the fixed part; values that fit no
        /// context are left out. Fixed part objects not given keep their last sent value.
        /// </summary>
        public IPdoOutValues Translate(IPdoOutValues values)
        {
            var given = values.Values.ToList();
            var variable = given.Where(v => !RpdoFixedPart.Contains(v.Key)).Select(v => v.Key).ToList();

            byte previous = RpdoFixedPart.SelectedContext;
            if (variable.Count > 0 && !RPdoContext.ContainsAll(variable))
            {
                for (int context = 0; context < 0x100; context++)
                {
                    RpdoFixedPart.SelectedContext = (byte)context;
                    if (RPdoContext.SelectedContext == context && RPdoContext.ContainsAll(variable))
                    {
                        break;
                    }
                }
                if (!RPdoContext.ContainsAll(variable))
                {
                    RpdoFixedPart.SelectedContext = previous;
                }
            }

            foreach (var value in given)
            {
                m_lastRpdoValues[value.Key] = value.Value;
            }

            byte[] pdo = new byte[PdoLength];
            Fill(pdo, RpdoFixedPart);
            Fill(pdo, RPdoContext);
            if (RpdoFixedPart.SelectorOffset >= 0)
            {
                pdo[RpdoFixedPart.SelectorOffset] = RpdoFixedPart.SelectedContext;
            }

            IPdoOutValues result = values.CreateNewInstance();
            for (int slot = 0; slot < SlotCount; slot++)
            {
                byte[] slotBytes = new byte[sizeof(uint)];
                Array.Copy(pdo, slot * sizeof(uint), slotBytes, 0, sizeof(uint));
                result.SetValue(new ODMultiplexer(RpdoSlotIndex, (byte)(slot + 1)), slotBytes);
            }
            return result;
        }

        private readonly Dictionary<ODMultiplexer, byte[]> m_lastRpdoValues = new Dictionary<ODMultiplexer, byte[]>();

        private void Fill(byte[] pdo, ContextSelector part)
        {
            foreach (var slot in part.Slots)
            {
                byte[] value;
                if (m_lastRpdoValues.TryGetValue(slot.Multiplexer, out value) && value != null)
                {
                    Array.Copy(value, 0, pdo, slot.Offset, Math.Min(value.Length, slot.Length));
                }
            }
        }

        /// <summary>
        /// Hands the objects of the received transmit PDO to the device as values read from it.
        /// </summary>
        public void UpdateTxPdoValues(IPdoInValues values)
        {
            if (m_device == null)
            {
                return;
            }
            foreach (var slot in TpdoFixedPart.Slots)
            {
                byte[] buffer = new byte[slot.Length];
                ODEBasic entry;
                if (values.GetData(slot.Offset, buffer) && m_device.TryGetParameter(slot.Multiplexer, out entry))
                {
                    m_device.UpdateValue(slot.Multiplexer, Device.FromBytes(buffer, entry.ValueType), false, true, true);
                }
            }
        }

        public void Dispose()
        {
            IsActive = false;
            DisposeSpecific();
            m_device = null;
        }
    }
}
