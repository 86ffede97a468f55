/*
 * Gives every block its kind, the guide value where it starts, and how far it spans in guide
 * value.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    public interface IBlock
    {
        Isd510BlockType BlockType { get; }

        double StartGuideValue { get; set; }
        double DeltaGuideValue { get; set; }
    }
}
