/*
 * Packs a cam command into one 64-bit value as four 16-bit fields in BitConverter byte order: the
 * control code at bytes 0–1, then parameters 1, 2 and 3. Each property setter rebuilds the whole
 * value through SetValue from the current fields. Bit 15 of the control code is a toggle bit that
 * ControlCode masks out and SetToggleBit changes.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class CamControlWord
    {
        private ulong m_value;
        public ulong Value { get { return m_value; } }

        public CamControlWord(ulong value)
        {
            m_value = value;
        }

        public CamControlWordAction ControlCode
        {
            get
            {
                // Masking with 0x7FFF hides the toggle bit, so 0x8003 and 0x0003 yield the same
                // action.
                return (CamControlWordAction)( ControlCodeValue & 0x7FFF );
            }
            set
            {
                SetValue(value, Parameter1Value, Parameter2Value, Parameter3Value);
            }
        }

        internal ushort ControlCodeValue
        {
            get
            {
                // Raw control code, including the toggle bit.
                return BitConverter.ToUInt16(BitConverter.GetBytes(m_value), 0);
            }
            set
            {
                // Goes through ControlCode's setter, which stores all 16 bits, bit 15 included.
                this.ControlCode = (CamControlWordAction)value;
            }
        }

        public ushort Parameter1Value
        {
            get
            {
                return BitConverter.ToUInt16(BitConverter.GetBytes(m_value), 2);
            }
            set
            {
                SetValue((CamControlWordAction)ControlCodeValue, value, Parameter2Value, Parameter3Value);
            }
        }

        public ushort Parameter2Value
        {
            get
            {
                return BitConverter.ToUInt16(BitConverter.GetBytes(m_value), 4);
            }
            set
            {
                SetValue((CamControlWordAction)ControlCodeValue, Parameter1Value, value, Parameter3Value);
            }
        }

        /// <summary>
        /// Reads bytes 4–7 as one float, overlapping Parameter2Value and Parameter3Value.
        /// </summary>
        public float Parameter2_32bit
        {
            get
            {
                return BitConverter.ToSingle(BitConverter.GetBytes(m_value), 4);
            }
            set
            {
                SetValue((CamControlWordAction)ControlCodeValue, Parameter1Value, value);
            }
        }

        public ushort Parameter3Value
        {
            get
            {
                return BitConverter.ToUInt16(BitConverter.GetBytes(m_value), 6);
            }
            set
            {
                SetValue((CamControlWordAction)ControlCodeValue, Parameter1Value, Parameter2Value, value);
            }
        }

        public void SetValue(CamControlWordAction action, ushort parameter1, ushort parameter2, ushort parameter3 )
        {
            byte[] bytes = new byte[8];
            BitConverter.GetBytes((ushort)action).CopyTo(bytes, 0);
            BitConverter.GetBytes(parameter1).CopyTo(bytes, 2);
            BitConverter.GetBytes(parameter2).CopyTo(bytes, 4);
            BitConverter.GetBytes(parameter3).CopyTo(bytes, 6);
            m_value = BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        /// Splits the float's four bytes: the first two become parameter 2 and the last two
        /// parameter 3, matching the layout that Parameter2_32bit reads.
        /// </summary>
        public void SetValue(CamControlWordAction action, ushort parameter1, float parameter23)
        {
            byte[] bytes = BitConverter.GetBytes(parameter23);
            SetValue(action, parameter1, BitConverter.ToUInt16(bytes, 0), BitConverter.ToUInt16(bytes, 2));
        }

        /// <summary>
        /// Only five actions count as valid; None and any unlisted value do not.
        /// </summary>
        public bool IsValid
        {
            get
            {
                switch (ControlCode)
                {
                    case CamControlWordAction.RotationStop:
                    case CamControlWordAction.SegmentParamDuringRuntime:
                    case CamControlWordAction.SetFollowSegment:
                    case CamControlWordAction.NodeSignalingStatus:
                    case CamControlWordAction.GoToSetPoint:
                        return true;
                    case CamControlWordAction.None:
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Sets or clears bit 15 of the whole value, the top bit of the control code field, and
        /// leaves the parameters unchanged.
        /// </summary>
        public void SetToggleBit(bool value)
        {
            if (value)
            {
                m_value |= ((ulong)0x8000);
            }
            else
            {
                m_value &= (ulong)0xFFFFFFFFFFFF7FFF;
            }
        }
    }
}
