namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
	using StateMachine;
	using System;
	using System.Collections;

	/// <summary>
	/// Basic bit values definition for the drive status word
	/// </summary>
	internal class StatusWord : IStatusWord, IWord
	{
		private ushort m_value;

		public void ReadODValue(ushort value)
		{
			m_value = value;
			// BitConverter uses the machine's byte order. On little-endian Windows the array
			// begins with the low byte, so m_bits[0] is bit 0 of the word.
			BitArray valueBits = new BitArray(BitConverter.GetBytes(value));
			// Initialize does not clear a bool array. Every bit is overwritten by CopyTo anyway
			// because the word has exactly 16 bits.
			m_bits.Initialize();
			// CopyTo needs m_bits to hold at least 16 elements, so a subclass built with a smaller
			// bitCount throws here.
			valueBits.CopyTo(m_bits, 0);
		}

		#region Bits

		/// <summary>
		/// Returns the bit values of the word in the form of an array
		/// </summary>
		protected bool[] m_bits;

		/// <summary>
		/// Returns the number of bit for this word
		/// </summary>
		public int BitCount { get; private set; }

		public bool this[int index]
		{
			get
			{
				// Only the upper bound is checked. A negative index is rejected by the array
				// access itself.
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

		#endregion Bits

		#region Constructors

		public Message ToMessage()
		{
			return ToMessage(BusManager.Instance.CurrentBusType);
		}

		public Message ToMessage(enumBusType busType)
		{
			return default(Message);
		}

		/// <summary>
		/// Creates a word with the bits cleared
		/// </summary>
		public StatusWord() :
			this(16)
		{
		}

		/// <summary>
		/// Creates a word with the bits cleared and the specified bit count
		/// </summary>
		protected StatusWord(int bitCount)
		{
			// The array length is fixed here, and the named status bits below assume it is at
			// least 12.
			this.BitCount = bitCount;
			m_bits = new bool[bitCount];
		}

		#endregion Constructors

		/// <summary>
		/// Power stage status bit (output), bit 4
		/// </summary>
		public bool StatusVoltageEnabled
		{
			get { return m_bits[4]; }
			set { m_bits[4] = value; }
		}

		/// <summary>
		/// Emergency stop request (output), bit 5
		/// </summary>
		public bool StatusQuickStop
		{
			get { return m_bits[5]; }
			set { m_bits[5] = value; }
		}

		/// <summary>
		/// Drive warning status (output), bit 7
		/// </summary>
		public bool StatusWarning
		{
			get { return m_bits[7]; }
			set { m_bits[7] = value; }
		}

		/// <summary>
		/// Remote control activated (input), bit 9
		/// </summary>
		public bool StatusRemote
		{
			get { return m_bits[9]; }
			set { m_bits[9] = value; }
		}

		/// <summary>
		/// Target position reached (output), bit 10
		/// </summary>
		public bool StatusTargetReached
		{
			get { return m_bits[10]; }
			set { m_bits[10] = value; }
		}

		/// <summary>
		/// Internal limit active (output), bit 11
		/// </summary>
		public bool StatusInternalLimitActive
		{
			get { return m_bits[11]; }
			set { m_bits[11] = value; }
		}

		/// <summary>
		/// Copies the status word bit array
		/// </summary>
		/// <param name="array">destination</param>
		public void CopyTo(bool[] array)
		{
			m_bits.CopyTo(array, 0);
		}

		public bool Equals(IStatusWord statusWord)
		{
			if (statusWord == null)
				return false;

			// Words compare by the last value read. Bits changed through the setters do not take
			// part.
			return (statusWord.GetType() == this.GetType()) && (m_value == (statusWord as StatusWord).m_value);
		}

		public bool EqualsValue<T>(T value)
		{
			if (value == null)
				return false;

			// Only a boxed ushort can match. An int with the same number is treated as unequal.
			return (value.GetType() == typeof(ushort)) && (m_value == Convert.ToUInt16(value));
		}
	}
}
