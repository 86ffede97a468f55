/*
 * Two guide segment kinds wrap CAM toolbox segments for the curve editor and its property grid.
 * Every property setter writes through to the toolbox segment and then sets dsNeedsUpdate, so the
 * cached drawing data is rebuilt on the next update. ReturnSegment has zero velocity at both ends
 * and fills only the rotor angle series. It stores its end angle as an offset from Partition /
 * Revolutions. FlyingStopSegment starts at an editable velocity, runs a constant distance and
 * brakes to zero, and fills the rotor angle series and a two-point speed series. Both segments
 * leave the acceleration and jerk series empty apart from their name.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Chart2DLib;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;
using CamSegments = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Guide segment returning the axis to a partition of a turn: it ends at
    /// Partition / Revolutions + offset (in revolutions).
    /// </summary>
    [Serializable]
    public class ReturnSegment : GuideSegment
    {
        /// <summary>
        /// The segment type is fixed to ReturnSegment here; every other argument goes unchanged to
        /// GuideSegment.
        /// </summary>
        public ReturnSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, GuideNode precNode, GuideNode succNode, IReturnSegment toolboxSegment)
            : base(editor, relatedCurve, enumGuideSegmentType.ReturnSegment, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        private CamSegments.ReturnSegment ToolboxReturnSegment
        {
            // The `as` cast gives null when m_toolboxSegment holds another segment class, so every
            // accessor below needs a ReturnSegment toolbox object.
            get { return m_toolboxSegment as CamSegments.ReturnSegment; }
        }

        protected override void CreateToolboxSegment()
        {
            // Uses the next segment ID of the related curve. It passes the succeeding node's ID
            // before the preceding node's, plus two empty ushort arrays.
            m_toolboxSegment = new CamSegments.ReturnSegment(RelatedCurve.GetOrCreateSegmentId(), SuccNode.ToolboxNode.Id, PrecNode.ToolboxNode.Id,
                new ushort[0], new ushort[0]);
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Partition")]
        [Description("Number of the partition of the turn the axis returns to.")]
        [PropertyOrder(5)]
        public ushort Partition
        {
            get { return ToolboxReturnSegment.Partition; }
            set
            {
                // Stale drawing data must be flagged because the end angle read from the toolbox
                // depends on Partition.
                ToolboxReturnSegment.Partition = value;
                dsNeedsUpdate = true;
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Revolutions")]
        [Description("Number of partitions per turn.")]
        [PropertyOrder(6)]
        public uint Revolutions
        {
            get { return ToolboxReturnSegment.Revolutions; }
            set
            {
                // Changing Revolutions also moves the end angle, because the end is derived from
                // Partition / Revolutions.
                ToolboxReturnSegment.Revolutions = value;
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// The end is Partition / Revolutions + offset; setting it sets the offset.
        /// </summary>
        protected override double EndRotorAngleRev
        {
            get { return ToolboxReturnSegment.EndRotorAngle; }
            set
            {
                // Only the offset is stored, so the partition part is subtracted first. The cast
                // to double avoids integer division, which would give 0 for 1 / 4. Example:
                // Partition 1, Revolutions 4, value 0.5 gives an offset of 0.25.
                ToolboxReturnSegment.OffsetRev = value - Partition / (double)Revolutions;
                dsNeedsUpdate = true;
            }
        }

        protected override double? StartPosRev
        {
            // An unspecified start position reads as null rather than the stored 0.0.
            get { return ToolboxReturnSegment.StartPosSpecified ? (double?)ToolboxReturnSegment.StartPositionRev : null; }
            set
            {
                // Null clears the flag and stores 0.0, so the getter above turns it back into
                // null.
                ToolboxReturnSegment.StartPosSpecified = value != null;
                ToolboxReturnSegment.StartPositionRev = value ?? 0.0;
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        public override double StartVelocity
        {
            // The velocity is fixed at zero and the setter ignores writes; Browsable(false) keeps
            // it out of the grid.
            get { return 0.0; }
            set { }
        }

        [Browsable(false)]
        public override double EndVelocity
        {
            get { return 0.0; }
            set { }
        }

        /// <summary>
        /// A null ds is created because the parameter is passed by ref. Clearing it first keeps
        /// points from an earlier call from being left in the series.
        /// </summary>
        public override void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            // The curve runs from the preceding node's X and the resulting start angle to the
            // succeeding node's X and the end angle in degrees. All velocity and extra parameters
            // are passed as 0.
            Helper.CalcRotorAngle(ref ds, enumGuideSegmentType.ReturnSegment, encoderSpeed, xDiff,
                PrecedingNode.PositionX, ResultingStartPosDeg, 0, 0, SucceedingNode.PositionX, EndRotorAngleDeg, 0, 0, 0, 0);
        }

        /// <summary>
        /// Leaves the series empty and does not touch minSpeed or maxSpeed.
        /// </summary>
        public override void GetSpeedData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
        }

        public override void GetAccData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
        }

        public override void GetJerkData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
        }
    }

    /// <summary>
    /// Guide segment running on at the start velocity for a distance, then braking to stop.
    /// </summary>
    [Serializable]
    public class FlyingStopSegment : GuideSegment
    {
        /// <summary>
        /// The brake distance given to the constructor, kept as float for CreateToolboxSegment.
        /// </summary>
        private readonly float m_initialBrakeDist;

        public FlyingStopSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, GuideNode precNode, GuideNode succNode,
            double brakeDist, IFlyingStopSegment toolboxSegment)
            : base(editor, relatedCurve, enumGuideSegmentType.FlyingStopSegment, segmentName, precNode, succNode, toolboxSegment)
        {
            m_initialBrakeDist = (float)brakeDist;
            // Only a segment built without a toolbox object takes brakeDist through the setter,
            // which also flags the drawing. A given toolbox segment keeps its own brake distance.
            if (toolboxSegment == null)
            {
                BrakeDist = brakeDist;
            }
        }

        private CamSegments.FlyingStopSegment ToolboxFlyingStop
        {
            get { return m_toolboxSegment as CamSegments.FlyingStopSegment; }
        }

        protected override void CreateToolboxSegment()
        {
            // Same ID order as ReturnSegment. The start velocity is 0 and the brake distance comes
            // from the constructor value.
            m_toolboxSegment = new CamSegments.FlyingStopSegment(RelatedCurve.GetOrCreateSegmentId(), SuccNode.ToolboxNode.Id, PrecNode.ToolboxNode.Id,
                new ushort[0], new ushort[0], 0f, m_initialBrakeDist);
        }

        /// <summary>
        /// Distance run at constant velocity before braking, in revolutions.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Max. constant distance")]
        [Description("Rotor angle run at constant velocity before braking, in revolutions.")]
        [PropertyOrder(5)]
        public double MaxConstDist
        {
            get { return ToolboxFlyingStop.MaxConstDistanceRev; }
            set
            {
                ToolboxFlyingStop.MaxConstDistanceRev = value;
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        public double MaxConstDistDeg
        {
            // Converts revolutions to degrees, for example 0.25 rev gives 90°. The setter divides
            // back by 360.
            get { return MaxConstDist * 360.0; }
            set { MaxConstDist = value / 360.0; }
        }

        /// <summary>
        /// Rotor angle needed to brake, in degrees.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Brake distance")]
        [Description("Rotor angle needed to brake.")]
        [PropertyOrder(6)]
        public double BrakeDist
        {
            // Already in degrees, so it goes to CalcRotorAngle without conversion.
            get { return ToolboxFlyingStop.BrakeDist; }
            set
            {
                ToolboxFlyingStop.BrakeDist = value;
                dsNeedsUpdate = true;
            }
        }

        protected override double? StartPosRev
        {
            // Uses the same null mapping as ReturnSegment: an unspecified start reads as null and
            // is stored as 0.0.
            get { return ToolboxFlyingStop.StartPosSpecified ? (double?)ToolboxFlyingStop.StartPositionRev : null; }
            set
            {
                ToolboxFlyingStop.StartPosSpecified = value != null;
                ToolboxFlyingStop.StartPositionRev = value ?? 0.0;
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Overrides the hidden base property so that the start velocity shows and can be edited
        /// under Start. The converter keeps the grid from taking a null value.
        /// </summary>
        [Browsable(true)]
        [Category("\u200B\u200BStart")]
        [DisplayName("Start velocity")]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(4)]
        public override double StartVelocity
        {
            get { return ToolboxFlyingStop.StartVel; }
            set
            {
                ToolboxFlyingStop.StartVel = value;
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        public override double EndVelocity
        {
            get { return 0.0; }
            set { }
        }

        public override void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            // Unlike ReturnSegment, this passes the start velocity and the constant and brake
            // distances, both in degrees.
            Helper.CalcRotorAngle(ref ds, enumGuideSegmentType.FlyingStopSegment, encoderSpeed, xDiff,
                PrecedingNode.PositionX, ResultingStartPosDeg, StartVelocity, 0, SucceedingNode.PositionX, EndRotorAngleDeg, 0, 0,
                MaxConstDistDeg, BrakeDist);
        }

        public override void GetSpeedData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            // Draws a straight line from the start velocity, scaled by encoderSpeed into rpm, down
            // to zero at the succeeding node. Example: StartVelocity 0.5 and encoderSpeed 120 give
            // 60 rpm, which shows as 1 when VelocityUnit is rps.
            ds.AddPoint(BuildPoint(PrecedingNode.PositionX, StartVelocity * encoderSpeed, VelocityUnit));
            ds.AddPoint(BuildPoint(SucceedingNode.PositionX, 0.0, VelocityUnit));
            // With two points the range is simply the two values, for example 0 and 60.
            minSpeed = ds.MinY;
            maxSpeed = ds.MaxY;
        }

        public override void GetAccData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
        }

        public override void GetJerkData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
        }
    }
}
