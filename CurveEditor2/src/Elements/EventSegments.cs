/*
 * Event segments of the curve editor wrap a toolbox CAM segment between two time nodes and turn it
 * into chart series for position, speed, acceleration and jerk. LinearTimeSegment and its five
 * subclasses draw a straight line between the node positions and differ only in the toolbox
 * segment type they create. TimePoly keeps its distance, velocities and accelerations in a toolbox
 * TimePoly and samples a fifth-order polynomial fitted in CalculateGraphicsData. Its setters raise
 * dsNeedsUpdate, and each TimePoly Get*Data call refreshes the data through UpdateDataSeries
 * before sampling. Callers pass a DataSeries by ref so it can be created on first use and reused
 * afterwards.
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
    /// Base of the event segments drawn as a straight move from the preceding to the succeeding
    /// time node; they have no shape of their own on the guide axis.
    /// </summary>
    [Serializable]
    public abstract class LinearTimeSegment : TimeSegment
    {
        protected LinearTimeSegment(CurveEditor2 editor, Curve relatedCurve, enumTimeSegmentType type, string segmentName,
            TimeNode precNode, TimeNode succNode, ITimeSegment toolboxSegment)
            : base(editor, relatedCurve, type, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        /// <summary>
        /// Position at the end is the succeeding node's PositionY itself, so setting it moves that
        /// node.
        /// </summary>
        [Browsable(false)]
        public override double EndRotorAngle
        {
            get { return SucceedingNode.PositionY; }
            set { SucceedingNode.PositionY = value; }
        }

        /// <summary>
        /// Draws only the two node points, whatever xDiff is, giving a straight line in the
        /// position chart.
        /// </summary>
        public override void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            // A null series is created here and handed back through ref, so callers may pass null
            // on the first call.
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            ds.AddPoint(new Point(PrecedingNode.PositionX, PrecedingNode.PositionY));
            ds.AddPoint(new Point(SucceedingNode.PositionX, SucceedingNode.PositionY));
        }

        /// <summary>
        /// Two points joining start and end velocity, each scaled by encoderSpeed; the series'
        /// extremes are kept in minSpeed and maxSpeed.
        /// </summary>
        public override void GetSpeedData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            ds.AddPoint(BuildPoint(PrecedingNode.PositionX, StartVelocity * encoderSpeed, VelocityUnit));
            ds.AddPoint(BuildPoint(SucceedingNode.PositionX, EndVelocity * encoderSpeed, VelocityUnit));
            minSpeed = ds.MinY;
            maxSpeed = ds.MaxY;
        }

        /// <summary>
        /// Cleared and named but left without points, so no acceleration curve is drawn for these
        /// segments.
        /// </summary>
        public override void GetAccData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
        }

        /// <summary>
        /// Like acceleration, the jerk series stays empty.
        /// </summary>
        public override void GetJerkData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
        }

        /// <summary>
        /// Segment IDs come from the related curve, which hands out an unused or existing ID.
        /// </summary>
        protected ushort NewSegmentId()
        {
            return RelatedCurve.GetOrCreateSegmentId();
        }
    }

    /// <summary>
    /// Event segment moving the axis by a polynomial of fifth order in time.
    /// </summary>
    [Serializable]
    public class TimePoly : TimeSegment
    {
        public TimePoly(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode, ITimePoly toolboxSegment)
            : base(editor, relatedCurve, enumTimeSegmentType.TimePoly, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        /// <summary>
        /// Passes null as toolbox segment; the acceleration setters below write into
        /// ToolboxTimePoly, so they depend on m_toolboxSegment already being a CamSegments.TimePoly
        /// when they run.
        /// </summary>
        public TimePoly(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode, float startAcc, float endAcc)
            : base(editor, relatedCurve, enumTimeSegmentType.TimePoly, segmentName, precNode, succNode, null)
        {
            StartAcceleration = startAcc;
            EndAcceleration = endAcc;
        }

        /// <summary>
        /// The as-cast yields null if m_toolboxSegment holds another segment type, and every
        /// property below dereferences it.
        /// </summary>
        private CamSegments.TimePoly ToolboxTimePoly
        {
            get { return m_toolboxSegment as CamSegments.TimePoly; }
        }

        protected override void CreateToolboxSegment()
        {
            // Arguments are a new segment ID, then the succeeding and preceding node IDs in that
            // order, then two empty ushort arrays.
            m_toolboxSegment = new CamSegments.TimePoly(RelatedCurve.GetOrCreateSegmentId(), SucceedingNode.Id, PrecedingNode.Id,
                new ushort[0], new ushort[0]);
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Distance")]
        [Description("Rotor angle moved during this segment, in degrees.")]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(5)]
        public double DeltaRotorAngleDeg
        {
            // The distance is held by the toolbox segment in degrees; the setter flags the series
            // for recalculation.
            get { return ToolboxTimePoly.DeltaAngle; }
            set
            {
                ToolboxTimePoly.DeltaAngle = value;
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Position at the end, in the curve's position unit.
        /// </summary>
        [Browsable(false)]
        public override double EndRotorAngle
        {
            // In revolutions the degree distance is divided by 360: preceding Y 1.0 rev and
            // distance 180° give 1.5 rev; any other unit adds the distance unchanged. The setter
            // inverts this, so 1.5 rev from 1.0 gives back 180°.
            get { return PrecedingNode.PositionY + (PositionUnit == PositionDisplay.rev ? DeltaRotorAngleDeg / 360.0 : DeltaRotorAngleDeg); }
            set { DeltaRotorAngleDeg = PositionUnit == PositionDisplay.rev ? (value - PrecedingNode.PositionY) * 360.0 : value - PrecedingNode.PositionY; }
        }

        [Category("\u200B\u200BStart")]
        [DisplayName("Start acceleration")]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(6)]
        public double StartAcceleration
        {
            get { return ToolboxTimePoly.StartAcc; }
            set
            {
                ToolboxTimePoly.StartAcc = value;
                dsNeedsUpdate = true;
            }
        }

        [Category("\u200BEnd")]
        [DisplayName("End acceleration")]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(7)]
        public double EndAcceleration
        {
            get { return ToolboxTimePoly.EndAcc; }
            set
            {
                ToolboxTimePoly.EndAcc = value;
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        public override double StartVelocity
        {
            get { return ToolboxTimePoly.StartVel; }
            set
            {
                ToolboxTimePoly.StartVel = value;
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        public override double EndVelocity
        {
            get { return ToolboxTimePoly.EndVel; }
            set
            {
                ToolboxTimePoly.EndVel = value;
                dsNeedsUpdate = true;
            }
        }

        internal override void CalculateGraphicsData()
        {
            // Fits the quintic from the start point in degrees with start velocity and
            // acceleration to an end point at preceding Y plus the distance, not the succeeding
            // node's Y; e.g. 90° plus 180° ends at 270°.
            coefficients = Helper.CalcP5Coeffs(new Point(PrecedingNode.PositionX, PrecedingNode.PositionYDeg), StartVelocity, StartAcceleration,
                new Point(SucceedingNode.PositionX, PrecedingNode.PositionYDeg + DeltaRotorAngleDeg), EndVelocity, EndAcceleration);
        }

        public override void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            // Recomputes before sampling so the coefficients reflect any value changed by a
            // setter.
            if (dsNeedsUpdate)
            {
                UpdateDataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            double startX = PrecedingNode.PositionX;
            // x is the offset from the segment start; startX + x gives the chart X.
            double len = SucceedingNode.PositionX - startX;
            // The strict bound stops before the end, which is then added exactly with
            // EndRotorAngle; length 10 and step 4 sample 0, 4, 8 and then the end point at 10.
            for (double x = 0.0; x < len; x += xDiff)
            {
                // Horner's scheme from the highest coefficient: y = ((((c5·x + c4)·x + c3)·x +
                // c2)·x + c1)·x + c0.
                double y = coefficients[5];
                for (int order = 4; order >= 0; order--)
                {
                    y = y * x + coefficients[order];
                }
                ds.AddPoint(BuildPoint(startX + x, y, PositionUnit));
            }
            ds.AddPoint(new Point(SucceedingNode.PositionX, EndRotorAngle));
        }

        public override void GetSpeedData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            if (dsNeedsUpdate)
            {
                UpdateDataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            double startX = PrecedingNode.PositionX;
            double len = SucceedingNode.PositionX - startX;
            // Here the bound includes len, and no separate end point is added; the last sample is
            // at len only when the summed steps reach it exactly.
            for (double x = 0.0; x <= len; x += xDiff)
            {
                // First derivative by Horner: starting from 5·c5 and adding order·c_order down to
                // c1 gives 5c5x⁴ + 4c4x³ + 3c3x² + 2c2x + c1.
                double y = 5.0 * coefficients[5];
                for (int order = 4; order >= 1; order--)
                {
                    y = y * x + order * coefficients[order];
                }
                // Velocity is scaled by encoderSpeed, as in the linear segments.
                ds.AddPoint(BuildPoint(startX + x, y * encoderSpeed, VelocityUnit));
            }
            minSpeed = ds.MinY;
            maxSpeed = ds.MaxY;
        }

        public override void GetAccData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            if (dsNeedsUpdate)
            {
                UpdateDataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            double startX = PrecedingNode.PositionX;
            double len = SucceedingNode.PositionX - startX;
            // Evaluated left to right, so π multiplies the quotient; computed once per call.
            double convertValue = encoderSpeed * encoderSpeed / 5.0 * Math.PI;
            for (double x = 0.0; x <= len; x += xDiff)
            {
                // 20 = 5·4 starts the second derivative; the loop adds order·(order−1)·c_order,
                // ending with 2·c2.
                double y = 20.0 * coefficients[5];
                for (int order = 4; order >= 2; order--)
                {
                    y = y * x + order * (order - 1) * coefficients[order];
                }
                ds.AddPoint(BuildPoint(startX + x, y * convertValue, AccelerationUnit));
            }
            // Acceleration extremes are kept like the speed extremes; jerk keeps none.
            minAcceleration = ds.MinY;
            maxAcceleration = ds.MaxY;
        }

        public override void GetJerkData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
            {
                ds = new DataSeries();
            }
            if (dsNeedsUpdate)
            {
                UpdateDataSeries();
            }
            ds.Clear();
            ds.SeriesName = Name;
            double startX = PrecedingNode.PositionX;
            double len = SucceedingNode.PositionX - startX;
            // Jerk is scaled by encoderSpeed cubed times 1.2·π.
            double convertValue = Math.Pow(encoderSpeed, 3) * 1.2 * Math.PI;
            for (double x = 0.0; x <= len; x += xDiff)
            {
                // 60 = 5·4·3 starts the third derivative, giving 60c5x² + 24c4x + 6c3.
                double y = 60.0 * coefficients[5];
                for (int order = 4; order >= 3; order--)
                {
                    y = y * x + order * (order - 1) * (order - 2) * coefficients[order];
                }
                ds.AddPoint(BuildPoint(startX + x, y * convertValue, JerkUnit));
            }
        }
    }

    /// <summary>
    /// Event segment running the axis at a velocity.
    /// </summary>
    [Serializable]
    public class VelocitySegment : LinearTimeSegment
    {
        public VelocitySegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode, CamSegments.VelocitySegment toolboxSegment)
            : base(editor, relatedCurve, enumTimeSegmentType.VelocitySegment, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        /// <summary>
        /// Each linear subclass differs only in the toolbox segment type it builds here, with the
        /// same ID and node order as TimePoly.
        /// </summary>
        protected override void CreateToolboxSegment()
        {
            m_toolboxSegment = new CamSegments.VelocitySegment(NewSegmentId(), SucceedingNode.Id, PrecedingNode.Id, new ushort[0], new ushort[0]);
        }
    }

    /// <summary>
    /// Event segment driving the axis with a torque.
    /// </summary>
    [Serializable]
    public class TorqueSegment : LinearTimeSegment
    {
        public TorqueSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode, CamSegments.TorqueSegment toolboxSegment)
            : base(editor, relatedCurve, enumTimeSegmentType.TorqueSegment, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        protected override void CreateToolboxSegment()
        {
            m_toolboxSegment = new CamSegments.TorqueSegment(NewSegmentId(), SucceedingNode.Id, PrecedingNode.Id, new ushort[0], new ushort[0]);
        }
    }

    /// <summary>
    /// Event segment synchronizing the axis to the guide value.
    /// </summary>
    [Serializable]
    public class SyncSegment : LinearTimeSegment
    {
        public SyncSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode, CamSegments.SyncSegment toolboxSegment)
            : base(editor, relatedCurve, enumTimeSegmentType.SyncSegment, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        protected override void CreateToolboxSegment()
        {
            m_toolboxSegment = new CamSegments.SyncSegment(NewSegmentId(), SucceedingNode.Id, PrecedingNode.Id, new ushort[0], new ushort[0]);
        }
    }

    /// <summary>
    /// Event segment switching the motor's power stage off.
    /// </summary>
    [Serializable]
    public class PwmOffSegment : LinearTimeSegment
    {
        public PwmOffSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode, CamSegments.PwmOffSegment toolboxSegment)
            : base(editor, relatedCurve, enumTimeSegmentType.PwmOffSegment, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        protected override void CreateToolboxSegment()
        {
            m_toolboxSegment = new CamSegments.PwmOffSegment(NewSegmentId(), SucceedingNode.Id, PrecedingNode.Id, new ushort[0], new ushort[0]);
        }
    }

    /// <summary>
    /// Event segment measuring or compensating friction.
    /// </summary>
    [Serializable]
    public class FrictionSegment : LinearTimeSegment
    {
        public FrictionSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, TimeNode precNode, TimeNode succNode, CamSegments.FrictionSegment toolboxSegment)
            : base(editor, relatedCurve, enumTimeSegmentType.FrictionSegment, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        protected override void CreateToolboxSegment()
        {
            m_toolboxSegment = new CamSegments.FrictionSegment(NewSegmentId(), SucceedingNode.Id, PrecedingNode.Id, new ushort[0], new ushort[0]);
        }
    }
}
