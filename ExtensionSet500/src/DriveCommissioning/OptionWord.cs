using System;
using System.Collections;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.ExtensionSet500.DriveCommissioning
{
	/// <summary>
	/// ODVar can be written with up to 16 boolean values.
	/// </summary>
	internal class OptionWord : IControlWord
	{
		#region private variables
		protected bool[] m_bits;
		#endregion

		#region public properties
		/// <summary>
		/// max. 16 bools
		/// </summary>
		public int BitCount { get; private set; }

		/// <summary>
		/// Get or Set the Value for a specific bit
		/// </summary>
		/// <param name="index">the index value identifies the bit</param>
		/// <returns>true or false for the corresponding bit</returns>
		/// <exception cref="IndexOutOfRangeException">Exception is thrown if bit is not included in bitfield</exception>
		public bool this[int index]
		{
			get
			{
				// A negative index passes this check, but the array access below then throws the
				// same exception type.
				if (index >= BitCount)
					throw new IndexOutOfRangeException();
				return m_bits[index];
			}
			set
			{
				if (index >= BitCount)
					throw new IndexOutOfRangeException();
				m_bits[index] = value;
			}
		}
		#endregion

		#region construction
		/// <summary>
		/// Initializes a new instance of the <see cref="OptionWord"/> class with 16 bits.
		/// </summary>
		public OptionWord()
			: this(16)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="OptionWord"/> class.
		/// </summary>
		/// <param name="bitCount">The bit count.</param>
		protected OptionWord(int bitCount)
		{
			BitCount = bitCount;
			m_bits = new bool[bitCount];
		}
		#endregion

		#region public methods
		/// <summary>
		/// as defined in IControlWord for StateMachineEngine
		/// Should be implemented as explicit interface implementation actually <br/>
		/// In this mode the type of the Message corresponds to the BusManager.CurrnentBusType <br/>
		/// --> use public Message ToMessage(enumBusType busType) with defined BusType to specify<br/>
		/// </summary>
		/// <returns>Message created from ControlWord Information</returns>
		public Message ToMessage()
		{
			return ToMessage(BusManager.Instance.CurrentBusType);
		}

		/// <summary>
		/// as defined in IControlWord for StateMachineEngine <br/>
		/// Should be implemented as explicit interface implementation actually <br/>
		/// </summary>
		/// <param name="busType">specify the Type of Message you need</param>
		/// <returns>the default Message</returns>
		public Message ToMessage(enumBusType busType)
		{
			// Every bus type gets the same default Message, and it is built from none of the bits.
			return default(Message);
		}

		/// <summary>
		/// Converts thw Option Word to a byte array (can be used to build a message)
		/// </summary>
		/// <returns>Byte Array</returns>
		public byte[] GetBytes()
		{
			// BitArray packs bit 0 into the lowest bit of byte 0, so setting bits 0 and 9 gives
			// the bytes 0x01 and 0x02.
			BitArray ba = new BitArray(m_bits);
			// BitCount must be a multiple of 8, otherwise this array is one byte too short and
			// CopyTo throws ArgumentException.
			byte[] retVal = new byte[m_bits.Length / 8];
			ba.CopyTo(retVal, 0);
			return retVal;
		}
		/// <summary>
		/// Provides the Bool array as a 16 bit value
		/// </summary>
		/// <returns>the 16 bit as 2 Bytes</returns>
		public ushort ToODValue()
		{
			// BitConverter uses the machine byte order, which is little-endian on Windows, so bit
			// i of the word is bit i of the value: bits 0 and 9 give 0x0201 = 513.
			return BitConverter.ToUInt16(GetBytes(), 0);
		}

		/// <summary>
		/// Provides a copy of the boolean array
		/// </summary>
		/// <param name="array"></param>
		public void CopyTo(bool[] array)
		{
			// The target array must have at least BitCount entries.
			m_bits.CopyTo(array, 0);
		}

		/// <summary>
		/// Updates the object by copying data from a Value
		/// </summary>
		/// <param name="value"></param>
		public void ReadODValue(ushort value)
		{
			// GetBytes yields two bytes, so this is always 16 bits, and m_bits must hold at least
			// 16 entries or CopyTo throws.
			BitArray ba = new BitArray(BitConverter.GetBytes(value));
			m_bits.Initialize();
			ba.CopyTo(m_bits, 0);
		}
		#endregion
	}
}
