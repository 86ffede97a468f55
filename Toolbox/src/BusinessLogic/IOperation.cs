/*
 * An internal operation on one entry, with timestamp and delay, run through Perform on a
 * DeviceBus.
 */
using System;

namespace Dorrevia.Toolbox.BusinessLogic
{
    internal interface IOperation
    {
        ODEBasic Ode { get; }
        DateTime Timestamp { get; }
        int TimeDelay { get; }
        void Perform(DeviceBus bus);
    }
}
