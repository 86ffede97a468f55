/*
 * Declares a state in the device state graph. It lists its commands and neighbouring states, finds
 * the command leading to a target state, tests a status word for a match, and provides a display
 * color.
 */
using System.Collections.Generic;
using System.Drawing;
namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    public interface IDeviceState
    {
        uint StateId { get; }
        string Name { get; }

        IEnumerable<ICommand> AvailableCommands { get; }
        IEnumerable<IDeviceState> AdjacentStates { get; }

        ICommand GetCommand(IDeviceState targetState);

        bool MatchesStatusWord(IStatusWord word);

        // color for device state
        System.Drawing.Color StateColor { get; }
    }
}
