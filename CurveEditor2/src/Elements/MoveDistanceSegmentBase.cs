/*
 * Shared base for segments whose motion is set by a change in rotor angle. It keeps the start and
 * end accelerations in the toolbox segment and exposes that segment typed as IAngleSegment.
 * Derived classes supply the drawing and velocity handling, and the static Create method builds
 * them.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using Chart2DLib;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Segments;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    [Serializable]
    public abstract class MoveDistanceSegmentBase : GuideSegment
    {
        #region ctor

        /// <summary>
        /// Always returns a MoveDistanceSegment, passing every argument through unchanged.
        /// </summary>
        public static MoveDistanceSegmentBase Create(CurveEditor2 editor, Curve relatedCurve, string segmentName, GuideNode precNode, GuideNode succNode, IAngleSegment toolboxSegment = null)
        {
            return new MoveDistanceSegment(editor, relatedCurve, segmentName, precNode, succNode, toolboxSegment);
        }

        /// <summary>
        /// Every instance, including MoveDistanceSegment, is registered with the base class as
        /// enumGuideSegmentType.AngleSegment.
        /// </summary>
        public MoveDistanceSegmentBase(CurveEditor2 editor, Curve relatedCurve, string segmentName, GuideNode precNode, GuideNode succNode, IAngleSegment toolboxSegment = null)
            : base(editor, relatedCurve, enumGuideSegmentType.AngleSegment, segmentName, precNode, succNode, toolboxSegment)
        {
        }

        #endregion

        [Browsable(false)]
        public IAngleSegment ToolboxAngleSegment
        {
            // The as-cast yields null when the toolbox segment does not implement IAngleSegment,
            // and the acceleration members below then throw on access.
            get { return this.ToolboxSegment as IAngleSegment; }
            private set { this.ToolboxSegment = value; }
        }

        [Browsable(false)]
        public override double EndRotorAngle
        {
            // The end angle reported is where the segment ends (EndRotorAngleRev), in the curve's unit.
            get { return base.EndRotorAngle; }
        }

        /// <summary>
        /// the Start acceleration shows up in the PARAMETERS-Category
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("Start acceleration")]
        [Description("Specifies the acceleration at the beginning of this segment. Given in degree per square degrees")]
        [DefaultValue(0.0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(6)]
        public virtual double StartAcceleration
        {
            get
            {
                // The value lives only in the toolbox segment; this class keeps no copy of it.
                return this.ToolboxAngleSegment.StartAcceleration;
            }

            set
            {
                // CalculateGraphicsData reads this acceleration when fitting the polynomial, so
                // each change also sets dsNeedsUpdate.
                this.ToolboxAngleSegment.StartAcceleration = value;
                dsNeedsUpdate = true;
            }
        }

        /// <summary>
        /// the End acceleration shows up in the PARAMETERS-Category
        /// </summary>
        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("End acceleration")]
        [Description("Specifies the acceleration at the end of this segment. Given in degree per square degrees")]
        [DefaultValue(0.0f)]
        [TypeConverter(typeof(NotNullableDoubleConverter))]
        [PropertyOrder(7)]
        public virtual double EndAcceleration
        {
            get
            {
                return ToolboxAngleSegment.EndAcceleration;
            }

            // Same storage and update-flag rule as StartAcceleration.
            set
            {
                ToolboxAngleSegment.EndAcceleration = value;
                dsNeedsUpdate = true;
            }
        }
    }
}
