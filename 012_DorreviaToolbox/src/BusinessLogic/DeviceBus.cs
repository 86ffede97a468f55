using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.Drivers;
using Dorrevia.Toolbox.OutputWindow;
using System;
using Dorrevia.Toolbox.LogWriter;


namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Carries the network descriptor and bus type that were current when the event was raised;
    /// both are fixed at construction.
    /// </summary>
    public class BusEventArgs : EventArgs
    {
        private INetworkDescriptor m_descriptor;
        private enumBusType m_currentBusType;

        public BusEventArgs(INetworkDescriptor descriptor, enumBusType currentBusType)
        {
            m_descriptor = descriptor;
            m_currentBusType = currentBusType;
        }

        public INetworkDescriptor descriptor 
        {
            get
            {
                return m_descriptor;
            }
        }

        public enumBusType BusType
        {
            get 
            {
                return m_currentBusType;
            }
        }
    }

    public class BusStateEventArgs : EventArgs
    {
        public uint BusStateCode { get; private set; }
        /// <summary>
        /// Only codes 0, 4, 8 and 16 have text; code 0 yields a single space and any other code
        /// yields an empty string.
        /// </summary>
        public string BusStateText 
        { 
            get 
            {
                switch (BusStateCode)
                {
                    case 0: return " ";
                    case 4: return "BUS LIGHT";
                    case 8: return "BUS HEAVY";
                    case 16: return "BUS OFF";
                    default: return string.Empty;
                }
            }
        }

        public BusStateEventArgs(uint busStateCode)
        {
            BusStateCode = busStateCode;
        }
    }
}
