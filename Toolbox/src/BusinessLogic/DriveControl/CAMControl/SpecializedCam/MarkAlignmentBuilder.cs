/*
 * Builds a mark alignment profile by running an inner constant-speed builder on the block, then
 * attaching a rectangle mark detection exit condition. The inner builder is created with the
 * instance and both ID counts are delegated to it, so callers must supply six node IDs and four
 * segment IDs. Convert hands its IDs and exit ID to the inner builder, lets it build the motion,
 * then fills the exit parameters from the block.
 */
using System;
using System.Text;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.ExitConditions;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam
{
    using ExitConditions;
    using Segments;
    using SynchronizedMotion;

    /// <summary>
    /// Class used for convert MarkAlignmentBlock to cam profile
    /// </summary>
    internal sealed class MarkAlignmentBuilder : BlockBuilder
    {
       private BlockBuilder converter = getInstance(Isd510BlockType.ConstantSpeedBlock);
       public override UInt16 GetNeededNumberOfNodeIds()
       {
          return converter.GetNeededNumberOfNodeIds();
       }
       public override UInt16 GetNeededNumberOfSegmentIds()
       {
          return converter.GetNeededNumberOfSegmentIds();
       }

       public override AdvancedCamProfile Convert(IBlock block, enumBlockMovementType type)
       {
          // Check of type and requirements on id's
          if (block.BlockType != Isd510BlockType.MarkAlignmentBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() || SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds())
             return new AdvancedCamProfile("", IsdCurveSubType.Standard);
            this.block = block;
            MarkAlignmentBlock markBlock = block as MarkAlignmentBlock;
            // This must precede the inner Convert, which returns an empty profile unless its own
            // ID arrays have the required lengths.
            converter.setParameters(NodeIds, SegmentIds, ExitId);
            AdvancedCamProfile prof = converter.Convert(block, type);
            // convert parameters for mark detection and add exit condition
            ExitRectangleMarkDetection exit = new ExitRectangleMarkDetection(ExitId);
            ExitRectangleMarkDetection.Parameters param = exit.ExitParameters as ExitRectangleMarkDetection.Parameters;
            // The sensor type is mapped to the detection mode by member name; Enum.Parse throws
            // ArgumentException if no mode has that name.
            ExitRectangleMarkDetection.RectMarkDetModeParam mode = (ExitRectangleMarkDetection.RectMarkDetModeParam)
              Enum.Parse(typeof(ExitRectangleMarkDetection.RectMarkDetModeParam), markBlock.SensorType.ToString());
            param.Input = (byte)markBlock.Input;
            param.Mode = mode;
            param.Threshold = markBlock.Threshold;
            param.MaxLength = markBlock.MaxLength;
            param.MinLength = markBlock.MinLength;
            // The exit goes onto the profile returned by the inner builder, and that profile is
            // what is returned.
            prof.AddExit(exit);
            return prof;
        }
    }
}
