/*
 * Models a segment in which the rotor turns by a user-set simulated amount, backed by a toolbox
 * MoveDistanceSegment. The end angle is the start angle plus SimulatedDeltaRev.
 * CalculateGraphicsData fits a fifth-order polynomial between those two angles, using the adjacent
 * nodes' X positions and speeds and the segment's accelerations. The Get...Data methods then
 * sample that polynomial or its derivatives across the segment for the chart, so
 * CalculateGraphicsData must run before them. The start-position and simulated-delta setters set
 * dsNeedsUpdate.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows;
using Chart2DLib;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;
using ToolboxMoveDistanceSegment = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.MoveDistanceSegment;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    public class MoveDistanceSegment : MoveDistanceSegmentBase
    {
        public MoveDistanceSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, GuideNode precNode, GuideNode succNode, IAngleSegment toolboxSegment = null)
            : base(editor, relatedCurve, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        /// <summary>
        /// Takes an id from the owning curve and builds the toolbox segment from the two nodes'
        /// toolbox ids, passing the succeeding node's id before the preceding node's, plus two
        /// empty ushort arrays. Both nodes must be GuideNode instances, otherwise the as-casts
        /// yield null and the call throws.
        /// </summary>
        protected override void CreateToolboxSegment()
        {
            var segmentId = this.RelatedCurve.GetOrCreateSegmentId();
            this.ToolboxSegment = new ToolboxMoveDistanceSegment(segmentId, (this.SuccNode as GuideNode).ToolboxGuideNode.Id, (this.PrecNode as GuideNode).ToolboxGuideNode.Id, new ushort[0], new ushort[0]);
        }

        #region Properties

        /// <summary>
        /// the Property of ToolboxMoveSegment will only be used if the flag "StartPosSpecified" is true.
        /// Otherwise the start position is used by Toolbox internally.
        /// </summary>
        [Browsable(false)]
        protected override Double? StartPosRev
        {
            // Each accessor casts m_toolboxSegment to ToolboxMoveDistanceSegment, so it must be of
            // that type or a NullReferenceException follows. A null result means no start position
            // is specified.
            get
            {
                if ((this.m_toolboxSegment as ToolboxMoveDistanceSegment).StartPosSpecified == true)
                    return (this.m_toolboxSegment as ToolboxMoveDistanceSegment).StartPositionRev;
                else
                    return null;
            }
            set
            {
                // Null is stored as position 0 with StartPosSpecified false; any number is stored
                // and marked as specified. Example: setting 0.5 stores 0.5 with the flag true, so
                // the getter returns 0.5.
                if (value == null)
                {
                    (this.m_toolboxSegment as ToolboxMoveDistanceSegment).StartPositionRev = 0;
                    (this.m_toolboxSegment as ToolboxMoveDistanceSegment).StartPosSpecified = false;
                }
                else
                {
                    (this.m_toolboxSegment as ToolboxMoveDistanceSegment).StartPositionRev = (double)value;
                    (this.m_toolboxSegment as ToolboxMoveDistanceSegment).StartPosSpecified = true;
                }


                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// The velocity is completely determined by the adjacent nodes.
        /// Therefore the set/get methods of this property are based on the preceding node.
        /// </summary>    
        [Browsable(true)]
        [Category("\u200B\u200BStart")]
        [DisplayName("Start velocity")]
        [Description("Specifies the velocity at the beginning of this segment.")]
        [DefaultValue(0.0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(4)]
        public override double StartVelocity
        {
            get
            {                
                // Reading copies the preceding node's speed into the toolbox segment before
                // returning it, so the toolbox value keeps up with the node.
                ToolboxAngleSegment.StartVelocity = PrecedingNode.Speed;
                return ToolboxAngleSegment.StartVelocity;
            }

            set
            {
                PrecedingNode.Speed = value;
                ToolboxAngleSegment.StartVelocity = value;
            }
        }

        /// <summary>
        /// The velocity is completely determined by the adjacent nodes.
        /// Therefore the set/get methods of this property are based on the succeeding node.
        /// </summary>     
        [Browsable(true)]
        [Category("\u200BEnd")]
        [DisplayName("End velocity")]
        [Description("Specifies the velocity at the end of this segment.")]
        [DefaultValue(0.0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(5)]
        public override double EndVelocity
        {
            get
            {
                // Mirrors StartVelocity against the succeeding node: each read pushes that node's
                // speed into the toolbox segment.
                ToolboxAngleSegment.EndVelocity = SucceedingNode.Speed;
                return ToolboxAngleSegment.EndVelocity;
            }

            set
            {
                SucceedingNode.Speed = value;
                ToolboxAngleSegment.EndVelocity = value;
            }
        }

        /// <summary>
        /// the Start acceleration shows up in the START Category
        /// </summary>
        [Category("\u200B\u200BStart")]
        public override double StartAcceleration
        {
            // Overridden only to move the property into the Start category; the storage and the
            // update flag stay in the base class.
            get { return base.StartAcceleration; }
            set { base.StartAcceleration = value; }
        }

        /// <summary>
        /// the End acceleration shows up in the END Category
        /// </summary>
        [Category("\u200BEnd")]
        public override double EndAcceleration
        {
            // Likewise, overridden only to move EndAcceleration into the End category.
            get { return base.EndAcceleration; }
            set { base.EndAcceleration = value; }
        }

        #endregion // Properties

        #region Graphical data

        //----------------------------------------------------------------
        internal override void CalculateGraphicsData()
        {
            // The fit runs from the resulting start angle at the preceding node's X to
            // EndRotorAngleDeg at the succeeding node's X. Because that end angle depends on the
            // simulated delta, changing the delta changes this fit the next time it is
            // recalculated.
            this.coefficients = Helper.CalcP5Coeffs(new Point(this.PrecedingNode.PositionX, this.ResultingStartPosDeg), this.StartVelocity, this.StartAcceleration,
                                                    new Point(this.SucceedingNode.PositionX, this.EndRotorAngleDeg), this.EndVelocity, this.EndAcceleration);
        }

        //----------------------------------------------------------------

        [Browsable(true)] [DisplayName("Simulated angle")] [Category("Simulation")]
        [Description("Simulates the rotation angle sent to the drive at run-time.")]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [DefaultValue(0.0f)]
        public double SimulatedDelta {
            get
            {
                // The displayed value follows PositionUnit, in degrees or revolutions. Any other
                // unit reads as 0 and ignores writes.
                switch (this.PositionUnit)
                {
                    case PositionDisplay.deg:
                        return this.SimulatedDeltaDeg;                        
                    case PositionDisplay.rev:
                        return this.SimulatedDeltaRev;                        
                    default:
                        return 0d;
                }
            }
            set
            {
                switch (this.PositionUnit)
                {
                    case PositionDisplay.deg:
                        this.SimulatedDeltaDeg = value;
                        break;
                    case PositionDisplay.rev:
                        this.SimulatedDeltaRev = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Backing value of the simulated delta, held in revolutions; the degree form is derived
        /// from it.
        /// </summary>
        Double m_simulatedData;
        [Browsable(false)]
        private Double SimulatedDeltaRev
        {
            get { return m_simulatedData; }
            set
            {
                // The end angle, and with it the polynomial, depends on this value, hence the
                // update flag.
                m_simulatedData = value;
                dsNeedsUpdate = true;
            }
        }

        [Browsable(false)]
        private Double SimulatedDeltaDeg
        {
            // One revolution is 360 degrees: setting 90 stores 0.25, and a stored 0.25 reads back
            // as 90.
            get { return this.SimulatedDeltaRev * 360; }
            set { this.SimulatedDeltaRev = value / 360; }
        }

        [Browsable(false)]
        protected override Double EndRotorAngleRev
        {
            // Example: a start of 1.5 rev and a simulated delta of 0.25 rev give an end angle of
            // 1.75 rev.
            get { return this.ResultingStartPosRev + this.SimulatedDeltaRev; }
        }

        public override void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
				ds = new DataSeries();
			ds.Clear();
            ds.SeriesName = this.Name;            

            Point p;
            double start = this.PrecedingNode.PositionX;
            double sectionDiff = Helper.xValueDifference(PrecedingNode, SucceedingNode);
            // xDiff must be positive, or the loop never ends when sectionDiff is positive.
            // Example: sectionDiff 1 and xDiff 0.3 sample offsets 0, 0.3, 0.6 and 0.9.
            for (double x = 0; x < sectionDiff; x += xDiff)
            {
                // Horner evaluation of the position polynomial c5*x^5 + ... + c1*x + c0 at offset
                // x, plotted at x plus the preceding node's X. Example: with c1 = 2, c0 = 1 and
                // the rest 0, the loop gives 2 at x = 0.5.
                double y = this.coefficients[5];
                for (int i = 4; i >= 0; i--)
                    y = (y * x) + this.coefficients[i];
                p = BuildPoint(x + start, y, this.PositionUnit);
                ds.AddPoint(p);
            }
            // The closing point uses EndRotorAngleDeg directly instead of evaluating the
            // polynomial at sectionDiff.
            ds.AddPoint(BuildPoint(this.SucceedingNode.PositionX, this.EndRotorAngleDeg, this.PositionUnit));
        }

        //----------------------------------------------------------------
        public override void GetSpeedData(ref DataSeries ds, double xDiff, double encoderSpeedRpm)
        {            
            if (ds == null)
				ds = new DataSeries();            
			ds.Clear();
            ds.SeriesName = this.Name;
            ds.LineStyle.Pattern = DashStyle.Dash;
            Point p;
            double start = this.PrecedingNode.PositionX;
            
            double sectionDiff;
            {
                double x;
                sectionDiff = Helper.xValueDifference(this.PrecedingNode, this.SucceedingNode);
                for (x = 0; x < sectionDiff; x += xDiff)
                {
                    // First derivative by Horner, 5*c5*x^4 + 4*c4*x^3 + 3*c3*x^2 + 2*c2*x + c1,
                    // then scaled by encoderSpeedRpm. Example: with c2 = 1, c1 = 0.5 and the rest
                    // 0, the derivative at x = 3 is 6.5.
                    double y = 5 * this.coefficients[5];
                    for (int i = 4; i >= 1; i--)
                        y = (y * x) + (i * this.coefficients[i]);
                    y = y * encoderSpeedRpm;
                    p = BuildPoint(x + start, y, this.VelocityUnit);
                    ds.AddPoint(p);
                }
            }

            // The last point is the succeeding node's stored speed times encoderSpeedRpm, not the
            // polynomial's value.
            ds.AddPoint(BuildPoint(this.SucceedingNode.PositionX, this.SucceedingNode.Speed * encoderSpeedRpm, this.VelocityUnit));

            // The speed bounds are made symmetric using the larger magnitude: MinY -3 and MaxY 2
            // give -3 and 3.
            double max = Math.Abs(Math.Max(Math.Abs((double)ds.MinY), Math.Abs((double)ds.MaxY)));
            this.minSpeed = -max;
            this.maxSpeed = max;
        }

        //----------------------------------------------------------------
        /// <summary>
        /// Calculates the acceleration Data of this segment.
        /// </summary>
        public override void GetAccData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
				ds = new DataSeries();            
			ds.Clear();
            ds.SeriesName = this.Name;
            ds.LineStyle.Pattern = DashStyle.Dash;
            Point p;
            double start = this.PrecedingNode.PositionX;
            double sectionDiff = Helper.xValueDifference(this.PrecedingNode, this.SucceedingNode);
            // / and * bind left to right, so this is (encoderSpeed squared / 5) * pi.
            double gearing = Math.Pow(encoderSpeed, 2) / 5 * Math.PI;
            for (double x = 0; x < sectionDiff; x += xDiff)
            {
                // Second derivative by Horner: 20*c5*x^3 + 12*c4*x^2 + 6*c3*x + 2*c2.
                double y = 20 * coefficients[5];
                for (int i = 4; i >= 2; i--)
                    y = (y * x) + (i * (i - 1) * coefficients[i]);
                y *= gearing;
                p = BuildPoint(x + start, y, this.AccelerationUnit);
                ds.AddPoint(p);
            }

            // The closing point evaluates the second derivative at sectionDiff, the offset that
            // the strict loop test leaves out.
            double xToBuild = sectionDiff;
            double valueff = 20 * coefficients[5];
            for (int i = 4; i >= 2; i--)
                valueff = (valueff * xToBuild) + (i * (i - 1) * coefficients[i]);
            valueff *= gearing;
            p = BuildPoint(xToBuild + start, valueff, this.AccelerationUnit);
            ds.AddPoint(p);

            // Same symmetric bounds rule as GetSpeedData, applied to acceleration.
            double max = Math.Abs(Math.Max(Math.Abs((double)ds.MinY), Math.Abs((double)ds.MaxY)));
            this.minAcceleration = -max;
            this.maxAcceleration = max;
        }
        //----------------------------------------------------------------
        /// <summary>
        /// Calculates the jerk Data of this segment.
        /// </summary>
        public override void GetJerkData(ref DataSeries ds, double xDiff, double encoderSpeed)
        {
            if (ds == null)
				ds = new DataSeries();            
			ds.Clear();
            ds.SeriesName = this.Name;
            ds.LineStyle.Pattern = DashStyle.Dash;
            Point p;
            double start = this.PrecedingNode.PositionX;
            double sectionDiff = Helper.xValueDifference(this.PrecedingNode, this.SucceedingNode);
            double gearing = Math.Pow(encoderSpeed, 3) * 1.2 * Math.PI;
            for (double x = 0; x < sectionDiff; x += xDiff)
            {
                // Third derivative by Horner: 60*c5*x^2 + 24*c4*x + 6*c3, then scaled by
                // encoderSpeed cubed times 1.2 times pi.
                double y = 60 * coefficients[5];
                for (int i = 4; i >= 3; i--)
                    y = (y * x) + (i * (i - 1) * (i - 2) * coefficients[i]);
                y *= gearing;
                p = BuildPoint(x + start, y, this.JerkUnit);
                ds.AddPoint(p);
            }

            // As with acceleration, the closing point evaluates the third derivative at
            // sectionDiff.
            double xToBuild = sectionDiff;
            double valueff = 60 * coefficients[5];
            for (int i = 4; i >= 3; i--)
                valueff = (valueff * xToBuild) + (i * (i - 1) * (i - 2) * coefficients[i]);
            valueff *= gearing;
            p = BuildPoint(xToBuild + start, valueff, this.JerkUnit);
            ds.AddPoint(p);
        }

        #endregion
    }
}
