/*
 * Builds a pattern alignment profile in the same way as the mark alignment case: an inner
 * constant-speed builder, whose ID counts this builder reports, produces the motion. A pattern
 * detection exit condition configured from the block is then added to it.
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
    /// Class used for convert PatternAlignmentBlock to cam profile
    /// </summary>
    internal sealed class PatternAlignmentBuilder : BlockBuilder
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
           if (block.BlockType != Isd510BlockType.PatternAlignmentBlock || NodeIds == null || NodeIds.Length != GetNeededNumberOfNodeIds() || SegmentIds == null || SegmentIds.Length != GetNeededNumberOfSegmentIds())
              return new AdvancedCamProfile("", IsdCurveSubType.Standard);
           this.block = block;
           PatternAlignmentBlock markBlock = block as PatternAlignmentBlock;
           // The IDs must reach the inner builder before its Convert, which otherwise fails its
           // length check and returns an empty profile.
           converter.setParameters(NodeIds, SegmentIds, ExitId);
           AdvancedCamProfile prof = converter.Convert(block, type);
           // convert parameters for pattern detection and add exit condition
           ExitPatternDetection exit = new ExitPatternDetection(ExitId);
           ExitPatternDetection.Parameters param = exit.ExitParameters as ExitPatternDetection.Parameters;
           param.Input = (byte)markBlock.Input;
           param.Threshold = markBlock.Threshold;
           // Input and SubSample are cast to byte; in an unchecked context, values above 255 keep
           // only their low 8 bits, e.g. 300 becomes 44.
           param.Subsample = (byte)markBlock.SubSample;
           param.CheckLength = markBlock.CheckLength;
           // The exit is attached to the inner builder's profile, which is returned.
           prof.AddExit(exit);
           return prof;
        }
    }
}
