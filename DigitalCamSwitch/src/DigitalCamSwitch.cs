using System.Collections.Generic;


namespace Dorrevia.Toolbox.DigitalCamSwitch
{
    /// <summary>
    /// Digital cam switch
    /// </summary>
    internal class DigitalCamSwitch
    {
        /// <summary>
        /// On compensation value, tooth application delay.
        /// </summary>
        public int OnCompensation
        {
            get;
            set;
        }

        /// <summary>
        /// Off compensation value, tooth application delay.
        /// </summary>
        public int OffCompensation
        {
            get;
            set;
        }

        public float Hysteresis
        {
            get;
            set;
        }

        /// <summary>
        /// Created empty in the constructor and never replaced from outside, so callers add
        /// switches to this list and it is never null.
        /// </summary>
        public List<SwitchInstance> Switches
        {
            get;
            private set;
        }

        public DigitalCamSwitch()
        {
            Switches = new List<SwitchInstance>();
        }
        public eDcsPositionUnit PositionUnit { get; set; }
    }
}
