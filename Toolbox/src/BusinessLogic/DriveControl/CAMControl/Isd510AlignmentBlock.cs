using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Abstract representation of a SD-510 CAM Control block.
    /// Extends Isd510Block by adding the following entities:
    /// StartVel, EndVel, StartAcc and EndAcc.
    /// </summary>
    public abstract class Isd510AlignmentBlock : Isd510Block, IAlignmentBlock
    {
        /// <summary>
        /// Value has no specified lower and upper bound.
        /// </summary>
        protected const double DEF_VELOCITY = 0.0d;

        /// <summary>
        /// Value has no specified lower and upper bound.
        /// </summary>
        protected const double DEF_ACCELERATION = 0.0d;

        /// <summary>
        /// Start velocity of associated block.
        /// <remarks>Value has no specified lower and upper bound.</remarks>
        /// </summary>
        public double StartVel { get; set; }

        /// <summary>
        /// End velocity of associated block.
        /// <remarks>Value has no specified lower and upper bound.</remarks>
        /// </summary>
        public double EndVel { get; set; }

        /// <summary>
        /// Start acceleration of associated block.
        /// <remarks>Value has no specified lower and upper bound.</remarks>
        /// </summary>
        public double StartAcc { get; set; }

        /// <summary>
        /// End acceleration of associated block.
        /// <remarks>Value has no specified lower and upper bound.</remarks>
        /// </summary>
        public double EndAcc { get; set; }

        /// <summary>
        /// Constructor to create a CAM Control alignment block.
        /// </summary>
        /// <param name="startGuideValue">Value is expected to be between 0 and 1 (not included).</param>
        /// <param name="deltaGuideValue">Value is expected to be between 0 (not included) and 1 (not included).</param>
        /// <param name="startVel"></param>
        /// <param name="endVel"></param>
        /// <param name="startAcc"></param>
        /// <param name="endAcc"></param>
        protected Isd510AlignmentBlock(double startGuideValue, double deltaGuideValue, double startVel, double endVel, double startAcc, double endAcc)
            : base(startGuideValue, deltaGuideValue)
        {
            // Same unchecked motion values as the positioning blocks. Subclasses add the
            // alignment-specific data.
            this.StartVel = startVel;
            this.EndVel = endVel;
            this.StartAcc = startAcc;
            this.EndAcc = endAcc;
        }

        /// <summary>
        /// Constructors to create a CAM Control default alignment block.
        /// </summary>
        protected Isd510AlignmentBlock()
            : this(DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE,
            DEF_VELOCITY, DEF_VELOCITY, DEF_ACCELERATION, DEF_ACCELERATION)
        {
            // no implementation needed.
        }
    }
}
