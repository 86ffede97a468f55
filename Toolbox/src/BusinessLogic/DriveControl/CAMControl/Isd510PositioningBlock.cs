using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Abstract representation of a SD-510 CAM Control block.
    /// Extends Isd510Block by adding the following entities:
    /// StartVel, EndVel, StartAcc and EndAcc.
    /// </summary>
    public abstract class Isd510PositioningBlock : Isd510Block, IPositioningBlock
    {
        /// <summary>
        /// Value has no specified lower and upper bound.
        /// </summary>
        protected const float DEF_VELOCITY = 0f;

        /// <summary>
        /// Value has no specified lower and upper bound.
        /// </summary>
        protected const float DEF_ACCELERATION = 0f;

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
        /// Constructor to create a CAM Control positioning block.
        /// </summary>
        /// <param name="startGuideValue">Value is expected to be between 0 and 1 (not included).</param>
        /// <param name="deltaGuideValue">Value is expected to be between 0 (not included) and 1 (not included).</param>
        /// <param name="startVel"></param>
        /// <param name="endVel"></param>
        /// <param name="startAcc"></param>
        /// <param name="endAcc"></param>
        protected Isd510PositioningBlock(double startGuideValue, double deltaGuideValue, double startVel, double endVel, double startAcc, double endAcc)
             : base(startGuideValue, deltaGuideValue)
        {
            // None of these four motion values is range-checked, so any double is accepted.
            this.StartVel = startVel;
            this.EndVel = endVel;
            this.StartAcc = startAcc;
            this.EndAcc = endAcc;
        }

        /// <summary>
        /// Constructors to create a CAM Control default positioning block.
        /// </summary>
        protected Isd510PositioningBlock()
            : this(
            DEF_START_GUIDE_VALUE, DEF_DELTA_GUIDE_VALUE,
            DEF_VELOCITY, DEF_VELOCITY, DEF_ACCELERATION, DEF_ACCELERATION)
        {
            // no implementation needed.
        }
    }
}
