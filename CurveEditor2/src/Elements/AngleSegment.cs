/*
 * Plots a segment's rotor angle as a flat dashed line at the preceding node's angle, and draws its
 * speed, acceleration and jerk graphs from a fifth-order polynomial. CalculateGraphicsData must
 * run first: it fills coefficients from the adjacent nodes' X positions, angles and speeds and
 * from the segment's accelerations. The Get...Data methods then sample derivatives of that
 * polynomial in steps of xDiff. Velocities are held on the GuideNode objects and are copied into
 * the toolbox segment whenever they are read or written.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows;
using Chart2DLib;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    public class AngleSegment : MoveDistanceSegmentBase
    {
        public AngleSegment(CurveEditor2 editor, Curve relatedCurve, string segmentName, GuideNode precNode, GuideNode succNode, IAngleSegment toolboxSegment = null)
            : base(editor, relatedCurve, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        protected override void CreateToolboxSegment()
        {
        }

        #region Properties

        /// <summary>
        /// The start position comes straight from the preceding node, in revolutions.
        /// </summary>
        internal protected override double ResultingStartPosRev
        {
            get { return this.PrecedingNode.PositionYRev; }
        }

        /// <summary>
        /// The velocity is completely determined by the adjacent nodes.
        /// Therefore the set/get methods of this property are based on the preceding node.
        /// </summary>    
        [Browsable(false)]
        public override double StartVelocity
        {
            // Reading also writes: the preceding node's speed is copied into the toolbox segment
            // before it is returned, so the toolbox value keeps up with the node even if the node
            // changed elsewhere.
            get
            {                
                ToolboxAngleSegment.StartVelocity = PrecedingNode.Speed;
                return ToolboxAngleSegment.StartVelocity;
            }

            set
            {
                PrecedingNode.Speed = value;
                ToolboxAngleSegment.StartVelocity = value;
            }
        }

        [Browsable(false)]
        public override double EndVelocity
        {
            // Same copying as StartVelocity, but against the succeeding node.
            get
            {
                ToolboxAngleSegment.EndVelocity = SucceedingNode.Speed;
                return ToolboxAngleSegment.EndVelocity;
            }

            set
            {
                SucceedingNode.Speed = value;
                ToolboxAngleSegment.EndVelocity = value;
            }
        }

        #endregion // Properties

        #region Graphical data

        //----------------------------------------------------------------
        internal override void CalculateGraphicsData()
        {
            // The polynomial's target is not the succeeding node's angle but the preceding angle
            // moved by half a turn. It moves up when the succeeding angle is equal or higher and
            // down otherwise. Example: preceding 90 and succeeding 200 give 270; preceding 300 and
            // succeeding 100 give 120.
            double newPrec;
            if (PrecedingNode.PositionYDeg <= SucceedingNode.PositionYDeg)
                newPrec = PrecedingNode.PositionYDeg + 180;
            else
                newPrec = PrecedingNode.PositionYDeg - 180;

            this.coefficients = Helper.CalcP5Coeffs(new Point(PrecedingNode.PositionX, PrecedingNode.PositionYDeg), this.StartVelocity, this.StartAcceleration,
                                                    new Point(SucceedingNode.PositionX, newPrec), this.EndVelocity, this.EndAcceleration);
        }
        //----------------------------------------------------------------
        public override void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed)
         {
             // A null series is replaced by a new one, which reaches the caller because ds is
             // passed by ref. Existing points are cleared, so the series holds only this segment's
             // data.
             if (ds == null)  
				ds = new DataSeries();
			ds.Clear();
             ds.SeriesName = this.Name;
             ds.LineStyle.Pattern = DashStyle.Dash;
             double start = PrecedingNode.PositionX;
             Point p;
            
            // Offsets run from 0 up to, but not including, sectionDiff in steps of xDiff, and a
            // final point is added at the succeeding node's X. xDiff must be positive, or the loop
            // never ends when sectionDiff is positive. Example: sectionDiff 1 and xDiff 0.3 give
            // offsets 0, 0.3, 0.6 and 0.9, plus the end point.
            double sectionDiff = Helper.xValueDifference(PrecedingNode, SucceedingNode);
             for (double x = 0; x < sectionDiff; x += xDiff)
             {
                 // Every point uses the preceding node's angle, so the line is flat across the
                 // segment.
                 p = BuildPoint(x + start, PrecedingNode.PositionYDeg, this.PositionUnit);
                 ds.AddPoint(p);
             }

            ds.AddPoint(BuildPoint(SucceedingNode.PositionX, PrecedingNode.PositionYDeg, this.PositionUnit)); 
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
            double start = PrecedingNode.PositionX;

            double sectionDiff;
            {
                double x;
                sectionDiff = Helper.xValueDifference(PrecedingNode, SucceedingNode);
                for (x = 0; x < sectionDiff; x += xDiff)
                {
                    // Horner evaluation of the first derivative, 5*c5*x^4 + 4*c4*x^3 + 3*c3*x^2 +
                    // 2*c2*x + c1, at offset x from the preceding node. Example: with c2 = 1, c1 =
                    // 0.5 and the rest 0, the loop gives 2*3 + 0.5 = 6.5 at x = 3.
                    double y = 5 * coefficients[5];
                    for (int i = 4; i >= 1; i--)
                        y = (y * x) + (i * coefficients[i]);
                    y = y * encoderSpeedRpm;
                    p = BuildPoint(x + start, y, this.VelocityUnit);
                    ds.AddPoint(p);
                }
            }

            // The end point is the succeeding node's stored speed times encoderSpeedRpm, not the
            // polynomial evaluated at sectionDiff.
            ds.AddPoint(BuildPoint(SucceedingNode.PositionX, SucceedingNode.Speed * encoderSpeedRpm, this.VelocityUnit));

            // The speed range is made symmetric around zero using the larger magnitude: MinY -3
            // and MaxY 2 give -3 to 3.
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
            double start = PrecedingNode.PositionX;
            double sectionDiff = Helper.xValueDifference(PrecedingNode, SucceedingNode);
            // / and * bind left to right, so this computes (encoderSpeed squared / 5) * pi.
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

            // The closing point evaluates the same expression at sectionDiff itself, which the
            // loop's strict < test leaves out.
            double xToBuild = sectionDiff;
            double valueff = 20 * coefficients[5];
            for (int i = 4; i >= 2; i--)
                valueff = (valueff * xToBuild) + (i * (i - 1) * coefficients[i]);
            valueff *= gearing;
            p = BuildPoint(xToBuild + start, valueff, this.AccelerationUnit);
            ds.AddPoint(p);

            // Same symmetric rule as GetSpeedData, applied to the acceleration bounds.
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
            double start = PrecedingNode.PositionX;
            double sectionDiff = Helper.xValueDifference(PrecedingNode, SucceedingNode);
            double gearing = ((Math.Pow(encoderSpeed, 3)) * 1.2 * Math.PI);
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

            // As in GetAccData, the closing point is evaluated at sectionDiff.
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
