/*
 * Models one cam segment between two guide nodes, where the slave position follows a polynomial of
 * up to fifth order in the guide offset from the preceding node. Most data lives on the wrapped
 * toolbox segment: start position, distance and, for Isd510AdvancedCamProfile curves, velocities
 * and accelerations. For other curve types the accelerations sit in local fields and the
 * velocities on the nodes. Positions are converted between revolutions, degrees and udu according
 * to the curve's profile subtype and the display unit. Setters raise dsNeedsUpdate, and the
 * Coefficients and PolyOrder getters run UpdateDataSeries when it is set; the Get*Data methods
 * sample position and its first three derivatives from the coefficients that CalculateGraphicsData
 * fits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    [Serializable]
    public class GuidePoly : GuideSegment
    {
        // Used when curveType is not ISD510
        private double startAcceleration = 0.0;
        private double endAcceleration = 0.0;

        /// <summary>
        /// Casts the base ToolboxSegment with as, so this yields null if the stored segment does
        /// not implement IGuidePoly. Many members below cast it further to the concrete CAMControl
        /// GuidePoly to reach members the interface does not expose.
        /// </summary>
        [Browsable(false)]
        public Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IGuidePoly ToolboxGuidePoly
        {
            get => (ToolboxSegment as Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IGuidePoly);
            private set => ToolboxSegment = value;
        }

        /// <summary>
        /// Cached order, recalculated by CalculateGraphicsData and read through PolyOrder, which
        /// refreshes it first when the data is stale.
        /// </summary>
        private enumPolyOrder polyOrder = enumPolyOrder.P5;

        #region Construction / Destruction
        /// <summary>
        /// Wraps an existing toolbox segment and, if it already carries coefficients, rebuilds the
        /// editor-side end position, velocities and accelerations from them.
        /// </summary>
        public GuidePoly(
            CurveEditor2 editor,
            Curve relatedCurve,
            String segmentName,
            GuideNode precNode,
            GuideNode succNode,
            Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.IGuidePoly toolboxSegment)
            : base(editor, relatedCurve, enumGuideSegmentType.GuidePoly, segmentName, precNode, succNode, toolboxSegment)
        {
            // Update remaining properties from Coefficients if set
            if (ToolboxGuidePoly.Coefficients.Count > 0)
            {
                // The stored coefficients are taken to start at the linear term, so the start
                // position in degrees is prepended to form a six-term array indexed by power; e.g.
                // stored [2, 0, 0, 0, 0] with a start of 90 gives [90, 2, 0, 0, 0, 0].
                List<Double> coeffs = new List<double>();
                coeffs.Add(this.ResultingStartPosDeg);
                coeffs.AddRange(this.ToolboxGuidePoly.Coefficients.Select(c => (Double)c));
                this.coefficients = coeffs.ToArray();

                // The coefficients field must be filled before these calls, because each end value
                // is evaluated from that array over the two node x positions.
                this.EndRotorAngleDeg = CamMath.GetPositionAt(this.coefficients, precNode.PositionX, succNode.PositionX);
                this.StartVelocity = CamMath.GetVelocityStart(this.coefficients);
                this.EndVelocity = CamMath.GetVelocityAt(this.coefficients, precNode.PositionX, succNode.PositionX);
                this.StartAcceleration = CamMath.GetAccelerationStart(this.coefficients);
                this.EndAcceleration = CamMath.GetAccelerationAt(this.coefficients, precNode.PositionX, succNode.PositionX);
            }
        }

        /// <summary>
        /// Builds a new segment with no toolbox segment handed to the base, then sets its start
        /// from the preceding node's y and its end to endY.
        /// </summary>
        private GuidePoly(
            CurveEditor2 editor,
            Curve relatedCurve,
            String segmentName,
            GuideNode precNode,
            GuideNode succNode,
            Double endY,
            float startAcc,   // Used when curveType is not ISD510
            float endAcc)     // Used when curveType is not ISD510
            : base(editor, relatedCurve, enumGuideSegmentType.GuidePoly, segmentName, precNode, succNode, null)
        {
            StartPos = precNode.PositionY;
            EndPos = endY;
            // Assigned through the properties, so the values land on the toolbox segment or the
            // local fields depending on the curve type, and the data is marked stale.
            StartAcceleration = startAcc;
            EndAcceleration = endAcc;
        }

        /// <summary>
        /// The end position defaults to the succeeding node's y, so a new segment initially runs
        /// from one node's height to the next.
        /// </summary>
        public GuidePoly(
            CurveEditor2 editor,
            Curve relatedCurve,
            String segmentName,
            GuideNode precNode,
            GuideNode succNode,
            float startAcc = 0.0f,   // Used when curveType is not ISD510
            float endAcc = 0.0f)     // Used when curveType is not ISD510
            : this(editor,
                  relatedCurve,
                  segmentName,
                  precNode,
                  succNode,
                  succNode.PositionY,
                  startAcc,
                  endAcc)
        { }
        #endregion

        #region Methods
        /// <summary>
        /// Allocates a segment id from the curve and creates a concrete toolbox GuidePoly that
        /// links the two nodes by their toolbox ids. The succeeding node's id is passed before the
        /// preceding one, and both id arrays start empty.
        /// </summary>
        protected override void CreateToolboxSegment()
        {
            ushort newId = RelatedCurve.GetOrCreateSegmentId();
            base.ToolboxSegment = new Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly(
                newId, SuccNode.ToolboxNode.Id, PrecNode.ToolboxNode.Id, new ushort[0], new ushort[0]);
        }
        #endregion

        /// <summary>
        /// Relative or absolute execution, read from and written to the toolbox segment.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Type")]
        [Description("Defines if the segment is executed at an absolute slave position or if the segment is executed relative to the previous position.")]
        [DefaultValue(PolyType.relative)]
        [Browsable(true)]
        [PropertyOrderAttribute(4)]
        public PolyType Type
        {
            get { return (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).Type; }
            set
            {
                (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).Type = value;
                // Switching to relative clears any explicit start position, so the segment then
                // runs relative to the previous position.
                if (value == PolyType.relative)
                    StartPos = null;
            }
        }
        /// <summary>
        /// Start position in revolutions, or null when StartPosSpecified is false on the toolbox
        /// segment.
        /// </summary>
        [Browsable(false)]
        protected override double? StartPosRev
        {
            get
            {
                if (ToolboxGuidePoly.StartPosSpecified)
                {
                    // The udu subtype holds the value in udu, so it is converted to degrees and
                    // divided by 360; e.g. a value worth 180 degrees reads as 0.5 rev.
                    if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                        return Helper.ConvertUduToDeg(ToolboxGuidePoly.StartPositionUdu) / 360.0;
                    return ToolboxGuidePoly.StartPositionRev;
                }
                return null;
            }
            // We have to remember and restore the end pos, because the end pos is not stored directly in the segment.
            // If we set the start pos the end pos would remain, so the end pos relative to the start pos
            // would be different.
            set
            {
                // The udu subtype stores positions as udu, so the work is delegated to
                // StartPosUdu, which performs its own end-position capture and restore.
                if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                {
                    if (value != null)
                        StartPosUdu = Helper.ConvertDegToUdu((double)value * 360.0);
                    else
                        StartPosUdu = null;
                }
                else
                {
                    // Worked example: start 0 and distance 1 rev give an end of 1. Writing a start
                    // of 0.25 and then restoring the end of 1 recomputes the distance as 0.75;
                    // without the restore, the end would move to 1.25.
                    Double endPos = EndRotorAngleRev;
                    if (value != null)
                    {
                        (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPositionRev = (double)value;
                        // The specified flag is raised only for relative segments; for absolute
                        // segments only the value is written.
                        if (Type == PolyType.relative)
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPosSpecified = true;
                    }
                    else
                    {
                        // Null resets the value to zero, and only a relative segment also drops
                        // the specified flag.
                        if (Type == PolyType.relative)
                        {
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPositionRev = 0.0;
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPosSpecified = false;
                        }
                        else
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPositionRev = 0.0;
                    }

                    EndRotorAngleRev = endPos;
                    // Marks the cached coefficients stale, so the next read of Coefficients or
                    // PolyOrder recalculates them.
                    dsNeedsUpdate = true;
                }
            }
        }

        /// <summary>
        /// Udu counterpart of StartPosRev with the roles swapped: the udu subtype writes the
        /// toolbox segment directly, while other subtypes convert the value to degrees and go
        /// through StartPosDeg.
        /// </summary>
        [Browsable(false)]
        protected internal override int? StartPosUdu
        {
            get
            {
                if (ToolboxGuidePoly.StartPosSpecified)
                {
                    if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                        return ToolboxGuidePoly.StartPositionUdu;
                    // Outside the udu subtype, the toolbox degree value is converted to udu on
                    // read.
                    return Helper.ConvertDegToUdu(ToolboxGuidePoly.StartPositionDeg);
                }
                return null;
            }
            // We have to remember and restore the end pos, because the end pos is not stored directly in the segment.
            // If we set the start pos the end pos would remain, so the end pos relative to the start pos
            // would be different.
            set
            {
                if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                {
                    // Same end-position capture and restore as in StartPosRev, done here in
                    // integer udu.
                    int endPos = EndRotorAngleUdu;
                    if (value != null)
                    {
                        (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPositionUdu = (int)value;
                        if (Type == PolyType.relative)
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPosSpecified = true;
                    }
                    else
                    {
                        if (Type == PolyType.relative)
                        {
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPositionUdu = (int)0;
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPosSpecified = false;
                        }
                        else
                            (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartPositionUdu = (int)0;
                    }

                    EndRotorAngleUdu = endPos;
                    dsNeedsUpdate = true;
                }
                else
                {
                    if (value != null)
                        StartPosDeg = Helper.ConvertUduToDeg((int)value);
                    else
                        StartPosDeg = null;
                }
            }
        }


        /// <summary>
        /// Shown in the property grid, but it only forwards to the base EndRotorAngle. The end is
        /// not stored itself; it is derived from the start plus the distance.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("End position")]
        [Description("Specifies the (calculated) rotor angle at the end of this segment.")]
        [DefaultValue(0f)]
        [Browsable(true)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrderAttribute(6)]
        public Double EndPos
        {
            get { return EndRotorAngle; }
            set { EndRotorAngle = value; }
        }
        /// <summary>
        /// The end is derived as resulting start plus distance, and writing it stores the
        /// difference instead. For example, with a resulting start of 2 rev, writing 3.5 sets the
        /// distance to 1.5, and a later start change moves the end unless the caller restores it.
        /// </summary>
        [Browsable(false)]
        protected override double EndRotorAngleRev
        {
            get
            {
                return ResultingStartPosRev + DeltaRotorAngleRev;
            }

            set
            {
                DeltaRotorAngleRev = value - ResultingStartPosRev;
            }
        }
        /// <summary>
        /// Same derivation as EndRotorAngleRev, done in integer udu.
        /// </summary>
        [Browsable(false)]
        public override int EndRotorAngleUdu
        {
            get
            {
                return ResultingStartPosUdu + DeltaRotorAngleUdu;
            }

            set
            {
                DeltaRotorAngleUdu = value - ResultingStartPosUdu;
            }
        }

        /// <summary>
        /// Grid-facing distance in whatever unit PositionUnit selects. An unrecognised unit reads
        /// as 0 and ignores writes.
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Distance")]
        [Description("Rotor angle of the axis during this segment. Use negative values for “backward” movements.")]
        [DefaultValue(0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrderAttribute(7)]
        public Double DeltaRotorAngle
        {
            get
            {
                switch (PositionUnit)
                {
                    case PositionDisplay.deg:
                        return DeltaRotorAngleDeg;

                    case PositionDisplay.rev:
                        return DeltaRotorAngleRev;

                    case PositionDisplay.udu:
                        return DeltaRotorAngleUdu;

                    default:
                        return 0.0;
                }
            }
            set
            {
                switch (PositionUnit)
                {
                    case PositionDisplay.deg:
                        DeltaRotorAngleDeg = value;
                        break;

                    case PositionDisplay.rev:
                        DeltaRotorAngleRev = value;
                        break;

                    case PositionDisplay.udu:
                        // Udu storage is integral, so the input is rounded. Math.Round defaults to
                        // banker's rounding, so 12.6 becomes 13 and 12.5 becomes 12.
                        DeltaRotorAngleUdu = (int)Math.Round(value);
                        break;

                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Degrees are derived from revolutions by a factor of 360; e.g. 0.25 rev reads as 90.
        /// </summary>
        [Browsable(false)]
        public Double DeltaRotorAngleDeg
        {
            get { return DeltaRotorAngleRev * 360.0; }
            set { DeltaRotorAngleRev = value / 360.0; }
        }
        /// <summary>
        /// The udu subtype keeps the distance in udu, converted via degrees; other subtypes store
        /// revolutions directly on the toolbox segment.
        /// </summary>
        [Browsable(false)]
        public Double DeltaRotorAngleRev
        {
            get
            {
                if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                    return Helper.ConvertUduToDeg(ToolboxGuidePoly.DeltaAngleUdu) / 360.0;
                return ToolboxGuidePoly.DeltaAngleRev;
            }
            set
            {
                // This setter and the DeltaRotorAngleUdu setter call into each other across units.
                // Both branch on the same subtype, so each chain ends at the stored representation
                // without looping.
                if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                    DeltaRotorAngleUdu = Helper.ConvertDegToUdu(value * 360.0);
                else
                    ToolboxGuidePoly.DeltaAngleRev = value;
                dsNeedsUpdate = true;
            }
        }
        /// <summary>
        /// Outside the udu subtype, the value is derived from and written through the degree
        /// property.
        /// </summary>
        [Browsable(false)]
        public int DeltaRotorAngleUdu
        {
            get
            {
                if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                    return ToolboxGuidePoly.DeltaAngleUdu;
                return Helper.ConvertDegToUdu(DeltaRotorAngleDeg);
            }
            set
            {
                if (RelatedCurve.ProfileSubType == Isd510CamProfileSubType.Udu)
                    ToolboxGuidePoly.DeltaAngleUdu = value;
                else
                    DeltaRotorAngleDeg = Helper.ConvertUduToDeg(value);
                dsNeedsUpdate = true;
            }
        }

        #region Properties for ISD 507

        /// <summary>
        /// Only the advanced ISD 510 profile keeps this value on the toolbox segment; every other
        /// curve type uses the local field.
        /// </summary>
        [Category("\u200B\u200BStart")]
        [DisplayName("Start acceleration")]
        [Description("Specifies the acceleration of the axis at the beginning of the segment. The acceleration has to be given as a factor between the acceleration of the axis in relation to the velocity of the guide value (= 1 revolution of axis per square of round of guide value)." + "\n" +
                     "Note that it is possible to parameterized “jumps” in the acceleration when two succeeding segments have different end acceleration and start acceleration values.")]
        [DefaultValue(0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrderAttribute(6)]
        public double StartAcceleration
        {
            get
            {
                if (RelatedCurve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                    return (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartAcc;
                return this.startAcceleration;
            }
            set
            {
                if (RelatedCurve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                    (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartAcc = (double)value;
                else
                    this.startAcceleration = value;
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Routed by curve type in the same way as StartAcceleration.
        /// </summary>
        [Category("\u200BEnd")]
        [DisplayName("End acceleration")]
        [Description("Specifies the acceleration at the end of this segment. For more information, see \"Start acceleration\".")]
        [DefaultValue(0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrderAttribute(7)]
        public double EndAcceleration
        {
            get
            {
                if (RelatedCurve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                    return (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).EndAcc;
                return this.endAcceleration;
            }
            set
            {
                if (RelatedCurve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                    (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).EndAcc = (double)value;
                else
                    this.endAcceleration = value;
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Advanced profiles store the velocity on the segment; other curve types read the
        /// preceding node's speed.
        /// </summary>
        [Browsable(true)]
        [Category("\u200B\u200BStart")]
        [DisplayName("Start velocity")]
        [Description("Specifies the velocity of the axis at the beginning of this segment. The velocity is given as a factor between the velocity of the axis in relation to the velocity of the guide value (= 1 revolution of the axis per one round of guide value)." + "\n" +
                     "Note that for smooth movements the velocities of all segments that are connected by the same node should be the same. Incorrect parameterization will result in a “jump” in velocity.")]
        [DefaultValue(0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrderAttribute(6)]
        public override double StartVelocity
        {
            get
            {
                if (RelatedCurve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                    return (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartVel;
                return PrecedingNode.Speed;
            }
            set
            {

                switch (RelatedCurve.CurveType)
                {
                    case IsdCurveType.Isd510AdvancedCamProfile:
                        (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).StartVel = (double)value;
                        break;
                    // Basic profiles ignore the written value and keep the node speed, though the
                    // data is still marked stale.
                    case IsdCurveType.Isd510BasicCamProfile:
                        break;
                    // Other curve types write the speed onto the node itself, so anything else
                    // reading that node sees the change, such as a GuidePoly that ends there.
                    default:
                        PrecedingNode.Speed = (double)value;
                        break;
                }
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// Mirror of StartVelocity, using the succeeding node instead of the preceding one.
        /// </summary>
        [Browsable(true)]
        [Category("\u200BEnd")]
        [DisplayName("End velocity")]
        [Description("Specifies the velocity at the end of this segment. For more information, see \"Start velocity\".")]
        [DefaultValue(0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrderAttribute(7)]
        public override double EndVelocity
        {
            get
            {
                if (RelatedCurve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
                    return (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).EndVel;
                return SucceedingNode.Speed;
            }
            set
            {
                switch (RelatedCurve.CurveType)
                {
                    case IsdCurveType.Isd510AdvancedCamProfile:
                        (ToolboxGuidePoly as Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments.GuidePoly).EndVel = (double)value;
                        break;
                    case IsdCurveType.Isd510BasicCamProfile:
                        break;
                    default:
                        SucceedingNode.Speed = (double)value;
                        break;
                }
                dsNeedsUpdate = true;
            }
        }
        #endregion

        /// <summary>
        /// Six-term array indexed by the power of the offset from the preceding node's x. It is
        /// refreshed via UpdateDataSeries when marked stale; otherwise the cached array is returned
        /// as is.
        /// </summary>
        [Browsable(false)]
        public double[] Coefficients
        {
            get
            {
                if (dsNeedsUpdate)
                    UpdateDataSeries();
                return coefficients;
            }
        }


        /// <summary>
        /// Uses the same lazy refresh as Coefficients, so the order reflects the latest parameter
        /// changes.
        /// </summary>
        [Category("Information")]
        [DisplayName("Polynomial order")]
        [Description("Contains the polynomial order which results from the specified start and end point, start and end velocity, and start and end acceleration.")]
        [ReadOnly(true)]
        public enumPolyOrder PolyOrder
        {
            get
            {
                if (dsNeedsUpdate)
                    UpdateDataSeries();
                return polyOrder;
            }
        }

        #region calculation and data extraction methods

        /// <summary>
        /// Fits a quintic through the two end points using the start and end velocity and
        /// acceleration, classifies its effective order, and pushes the coefficients to the toolbox
        /// segment.
        /// </summary>
        internal override void CalculateGraphicsData()
        {
            // calculate new coefficients -> always P5 polynomials
            const int P5Order = 5;

            // Positions are fitted in udu when udu is displayed and in degrees otherwise,
            // including the rev display.
            Double startPos = PositionUnit == PositionDisplay.udu ? ResultingStartPosUdu : ResultingStartPosDeg;
            Double endPos = PositionUnit == PositionDisplay.udu ? EndRotorAngleUdu : EndRotorAngleDeg;
            this.coefficients = Helper.CalcP5Coeffs(
                new Point(PrecedingNode.PositionX, startPos),
                StartVelocity,
                StartAcceleration,
                new Point(SucceedingNode.PositionX, endPos),
                EndVelocity,
                EndAcceleration);

            // check which order, if 0 then leave
            this.polyOrder = enumPolyOrder.P5;
            // The order drops while the highest remaining term rounds to zero at 7 decimals, and
            // the check stops at the first nonzero term. So [0, 2, 0, 0, 0, 0] gives P1, while [0,
            // 0, 0, 0, 1e-3, 0] stays at P4.
            if (Math.Round(coefficients[P5Order], 7) == 0.0)
            {
                this.polyOrder = enumPolyOrder.P4;
                if (Math.Round(coefficients[4], 7) == 0.0)
                {
                    this.polyOrder = enumPolyOrder.P3;
                    if (Math.Round(coefficients[3], 7) == 0.0)
                    {
                        this.polyOrder = enumPolyOrder.P2;
                        if (Math.Round(coefficients[2], 7) == 0.0)
                        {
                            this.polyOrder = enumPolyOrder.P1;
                            if (Math.Round(coefficients[1], 7) == 0.0)
                            {
                                this.polyOrder = enumPolyOrder.P0;
                            }
                        }
                    }
                }
            }

            // set guidePoly coefficients
            if (RelatedCurve.CurveType == IsdCurveType.Isd410Curve)
            {
                ToolboxGuidePoly.SetCoefficients(this.coefficients);
            }
            else
            {
                ToolboxGuidePoly.SetCoefficients(new double[]{ this.coefficients[P5Order - 4],
                    this.coefficients[P5Order - 3],
                    this.coefficients[P5Order - 2],
                    this.coefficients[P5Order - 1], 
                    this.coefficients[P5Order]});
            }
        }

        /// <summary>
        /// Samples the position polynomial every xDiff along the segment, from offset 0 up to but
        /// not including the full length. It then adds the exact end point at the succeeding node,
        /// so the plotted curve closes on EndRotorAngle. xDiff must be positive for the loop to
        /// advance, and a passed-in ds is cleared and reused.
        /// </summary>
        public override void GetRotorAngleData(ref Chart2DLib.DataSeries ds, Double xDiff, double encoderSpeed)
        {
            if (ds == null)
                ds = new Chart2DLib.DataSeries();
            ds.Clear();
            ds.SeriesName = Name;

            Point p;
            Double startX = PrecedingNode.PositionX;    // Starting point x
            Double len = Helper.xValueDifference(PrecedingNode, SucceedingNode);

            for (Double xVal = 0.0; xVal < len; xVal += xDiff)
            {
                // calculate y = a∙t∙t∙t∙t∙t + b∙t∙t∙t∙t + c∙t∙t∙t + d∙t∙t + e∙t + f
                Double yVal = coefficients[5];
                for (int currentOrder = 4; currentOrder >= 0; currentOrder--)
                {
                    // Horner's scheme, working down from the fifth-power term. For example,
                    // coefficients [1, 2, 3, 0, 0, 0] at x = 2 give 3, then 3∙2+2 = 8, then 8∙2+1
                    // = 17, which matches 1+2∙2+3∙4.
                    yVal = yVal * xVal + coefficients[currentOrder];
                }
                p = BuildPoint(xVal + startX, yVal, PositionUnit);
                ds.AddPoint(p);
            }

            // Added even when the length is zero, so a degenerate segment still yields one point.
            ds.AddPoint(new Point(SucceedingNode.PositionX, EndRotorAngle));
        }

        /// <summary>
        /// Samples the first derivative in the same way and scales it by encoderSpeed. The extreme
        /// values found are kept in minSpeed and maxSpeed.
        /// </summary>
        public override void GetSpeedData(ref Chart2DLib.DataSeries ds, Double xDiff, double encoderSpeed)
        {
            if (ds == null)
                ds = new Chart2DLib.DataSeries();
            ds.Clear();
            ds.SeriesName = Name;

            Point p;
            Double startX = PrecedingNode.PositionX;    // Starting point x
            Double len = Helper.xValueDifference(PrecedingNode, SucceedingNode);

            for (Double xVal = 0.0; xVal < len; xVal += xDiff)
            {
                // calculate y' = 5 * a∙t∙t∙t∙t + 4 * b∙t∙t∙t + 3 * c∙t∙t + 2 * d∙t + e
                Double yDerVal = 5.0 * coefficients[5];
                for (int currentOrder = 4; currentOrder >= 1; currentOrder--)
                {
                    // Horner on the derivative, with each term multiplied by its power. For [0, 1,
                    // 2, 0, 0, 0] at x = 3, the value builds to 2∙2 = 4, then 4∙3+1 = 13, which
                    // matches 1+4∙3.
                    yDerVal = yDerVal * xVal + currentOrder * coefficients[currentOrder];
                }
                yDerVal = yDerVal * encoderSpeed;
                p = BuildPoint(xVal + startX, yDerVal, VelocityUnit);
                ds.AddPoint(p);
            }
            // The closing point uses EndVelocity rather than the polynomial. It is skipped for a
            // zero-length segment, which then leaves the series empty.
            if (len > 0.0)
                ds.AddPoint(BuildPoint(SucceedingNode.PositionX, EndVelocity * encoderSpeed, VelocityUnit));

            // MinY and MaxY are read after all points are added, so they include the closing
            // point.
            minSpeed = ds.MinY;
            maxSpeed = ds.MaxY;
        }

        /// <summary>
        /// Samples the second derivative. Unlike the speed series, the closing point is evaluated
        /// from the polynomial at the full length rather than taken from EndAcceleration.
        /// </summary>
        public override void GetAccData(ref Chart2DLib.DataSeries ds, Double xDiff, double encoderSpeedRpm)
        {
            if (ds == null)
                ds = new Chart2DLib.DataSeries();
            ds.Clear();
            ds.SeriesName = Name;

            Double startX = PrecedingNode.PositionX;    // Starting point x
            Double len = Helper.xValueDifference(PrecedingNode, SucceedingNode);
            // Evaluated left to right as (rpm squared / 5) times π; e.g. 60 rpm gives 720π.
            Double convertValue = encoderSpeedRpm * encoderSpeedRpm / (5.0) * Math.PI;

            for (Double xVal = 0.0; xVal < len; xVal += xDiff)
            {
                Double yAccVal = 20.0 * coefficients[5];
                for (int currentOrder = 4; currentOrder >= 2; currentOrder--)
                {
                    // Coefficient k contributes k∙(k−1) times itself; the leading 20 is that
                    // product for the fifth power.
                    yAccVal = yAccVal * xVal + currentOrder * (currentOrder - 1) * coefficients[currentOrder];
                }
                yAccVal = yAccVal * convertValue;
                Point p = BuildPoint(xVal + startX, yAccVal, AccelerationUnit);
                ds.AddPoint(p);
            }

            if (len > 0.0)
            {
                Double yAccVal = 20.0 * coefficients[5];
                Double xVal = len;
                for (int currentOrder = 4; currentOrder >= 2; currentOrder--)
                {
                    yAccVal = yAccVal * xVal + currentOrder * (currentOrder - 1) * coefficients[currentOrder];
                }
                yAccVal = yAccVal * convertValue;
                Point p = BuildPoint(xVal + startX, yAccVal, AccelerationUnit);
                ds.AddPoint(p);

            }

            minAcceleration = ds.MinY;
            maxAcceleration = ds.MaxY;
        }

        /// <summary>
        /// Samples the third derivative, with leading factor 60 = 5∙4∙3 and k∙(k−1)∙(k−2) for the
        /// lower terms. Unlike the speed and acceleration series, it records no minimum or maximum.
        /// </summary>
        public override void GetJerkData(ref Chart2DLib.DataSeries ds, Double xDiff, double encoderSpeed)
        {
            if (ds == null)
                ds = new Chart2DLib.DataSeries();
            ds.Clear();
            ds.SeriesName = Name;

            Point p;
            Double startX = PrecedingNode.PositionX;    // Starting point x
            Double len = Helper.xValueDifference(PrecedingNode, SucceedingNode);

            // The scale is encoderSpeed cubed times 1.2π; e.g. an encoderSpeed of 2 gives 9.6π.
            Double convertValue = Math.Pow(encoderSpeed, 3) * 1.2 * Math.PI;

            for (Double xVal = 0.0; xVal < len; xVal += xDiff)
            {
                Double yAccVal = 60.0 * coefficients[5];
                for (int currentOrder = 4; currentOrder >= 3; currentOrder--)
                {
                    yAccVal = yAccVal * xVal + currentOrder * (currentOrder - 1) * (currentOrder - 2) * coefficients[currentOrder];
                }
                yAccVal = yAccVal * convertValue;
                p = BuildPoint(xVal + startX, yAccVal, JerkUnit);
                ds.AddPoint(p);
            }

            if (len > 0.0)
            {
                // The closing point is evaluated from the polynomial at the full length, as in
                // GetAccData, and skipped for a zero-length segment.
                Double yAccVal = 60.0 * coefficients[5];
                Double xVal = len;
                for (int currentOrder = 4; currentOrder >= 3; currentOrder--)
                {
                    yAccVal = yAccVal * xVal + currentOrder * (currentOrder - 1) * (currentOrder - 2) * coefficients[currentOrder];
                }
                yAccVal = yAccVal * convertValue;
                p = BuildPoint(xVal + startX, yAccVal, JerkUnit);
                ds.AddPoint(p);

            }
        }
        #endregion
    }
}
