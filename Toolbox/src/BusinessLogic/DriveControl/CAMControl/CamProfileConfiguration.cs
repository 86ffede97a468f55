/*
 * Packs cam profile options into one 16-bit configuration word: bit 15 asks for cam data parsing,
 * bit 2 set means non-cyclic, bit 1 is master relative and bit 0 is slave relative. Each setter
 * changes only its own bit, and Word returns the raw value.
 */
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public class CamProfileConfiguration
    {
        private ushort m_word;

        public bool ParseCamData
        {
            // Shifting a ushort right by 15 leaves only bit 15, so the result is 0 or 1.
            get { return (m_word >> 15) == 0x01; }
            set
            {
                if (value)
                    m_word |= 0x8000;
                else
                    m_word &= 0x7FFF; 
            }
        }

        public bool Cyclic
        {
            // This flag is inverted: a cleared bit 2 means cyclic, so a zero word reads as cyclic.
            get { return (m_word & 0x0004) == 0; }
            set
            {
                if (value)
                    m_word &= 0xFFFB;
                else
                    m_word |= 0x0004;
            }
        }

        public bool MasterRelative
        {
            get { return (m_word & 0x0002) > 0; }
            set
            {
                if (value)
                    m_word |= 0x0002;
                else
                    m_word &= 0xFFFD;
            }
        }

        public bool SlaveRelative
        {
            get { return (m_word & 0x0001) > 0; }
            set
            {
                if (value)
                    m_word |= 0x0001;
                else
                    m_word &= 0xFFFE;
            }
        }

        public ushort Word { get { return m_word; } }


        public CamProfileConfiguration(ushort configWord)
        {
            m_word = configWord;
        }

        /// <summary>
        /// Starting from zero, each setter fixes one bit; for example parse, cyclic, not master and
        /// slave gives 0x8001.
        /// </summary>
        public CamProfileConfiguration(bool parse, bool cyclic, bool masterRelative, bool slaveRelative)
        {
            m_word = 0;
            ParseCamData = parse;
            Cyclic = cyclic;
            MasterRelative = masterRelative;
            SlaveRelative = slaveRelative;
        }
    }
}
