using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Chart2DLib;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// A segment of a curve: wraps the toolbox segment, keeps the display units and the cached
    /// drawing data (polynomial coefficients) that is recomputed when dsNeedsUpdate is set.
    /// </summary>
    [Serializable]
    public abstract class Segment : Element
    {
        private const double RPM_TO_RADS_FACTOR = 2.0 * Math.PI / 60;

        private string m_name = string.Empty;
        private Curve m_relatedCurve;
        private bool m_dsNeedsUpdate = true;

        protected ISegment m_toolboxSegment;
        protected double[] coefficients = new double[6];
        protected double minSpeed;
        protected double maxSpeed;
        protected double minAcceleration;
        protected double maxAcceleration;

        protected Segment(CurveEditor2 editor, Curve relatedCurve, string segmentName)
            : base(enumElementType.Segment, editor, relatedCurve)
        {
            m_name = segmentName ?? string.Empty;
            if (relatedCurve != null)
            {
                PositionUnit = relatedCurve.PositionUnit;
                VelocityUnit = relatedCurve.VelocityUnit;
                AccelerationUnit = relatedCurve.AccelerationUnit;
                JerkUnit = relatedCurve.JerkUnit;
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [Description("Name of the element.")]
        [PropertyOrder(1)]
        public override string Name
        {
            get { return m_name; }
            set
            {
                if (!string.IsNullOrEmpty(value) && value != m_name)
                {
                    string oldName = m_name;
                    m_name = value;
                    OnNameChanged(oldName);
                }
            }
        }

        [Category("\u200B\u200B\u200BParameters")]
        [DisplayName("ID")]
        [Description("ID of the segment.")]
        [PropertyOrder(2)]
        public override ushort Id
        {
            get { return m_toolboxSegment == null ? (ushort)0 : m_toolboxSegment.Id; }
            set
            {
                if (m_toolboxSegment != null)
                {
                    m_toolboxSegment.Id = value;
                }
            }
        }

        [Browsable(false)]
        public override Curve RelatedCurve
        {
            get { return m_relatedCurve; }
            protected set { m_relatedCurve = value; }
        }

        [Browsable(false)]
        public ISegment ToolboxSegment
        {
            get { return m_toolboxSegment; }
            protected set { m_toolboxSegment = value; }
        }

        /// <summary>
        /// True when this is the default segment of its preceding node.
        /// </summary>
        [Browsable(false)]
        public bool Default
        {
            get { return m_toolboxSegment != null && m_toolboxSegment.Default; }
            set
            {
                if (m_toolboxSegment != null)
                {
                    m_toolboxSegment.Default = value;
                }
            }
        }

        /// <summary>
        /// Actions started when the segment begins.
        /// </summary>
        [Browsable(false)]
        public List<ushort> StartActionIds
        {
            get { return (m_toolboxSegment as Isd510Segment).startActionIds; }
        }

        /// <summary>
        /// Actions started when the segment ends.
        /// </summary>
        [Browsable(false)]
        public List<ushort> EndActionIds
        {
            get { return (m_toolboxSegment as Isd510Segment).endActionIds; }
        }

        /// <summary>
        /// Guide or time (event) segment.
        /// </summary>
        [Browsable(false)]
        public abstract enumSegmentType SegmentType { get; }

        /// <summary>
        /// False hides the segment in the chart windows.
        /// </summary>
        [Browsable(false)]
        public bool IsVisible { get; set; } = true;

        [Browsable(false)]
        public PositionDisplay PositionUnit { get; set; }

        [Browsable(false)]
        public VelocityDisplay VelocityUnit { get; set; }

        [Browsable(false)]
        public AccelerationDisplay AccelerationUnit { get; set; }

        [Browsable(false)]
        public JerkDisplay JerkUnit { get; set; }

        [Browsable(false)]
        public double MinSpeed
        {
            get { return minSpeed; }
        }

        [Browsable(false)]
        public double MaxSpeed
        {
            get { return maxSpeed; }
        }

        [Browsable(false)]
        public double MinAcceleration
        {
            get { return minAcceleration; }
        }

        [Browsable(false)]
        public double MaxAcceleration
        {
            get { return maxAcceleration; }
        }

        /// <summary>
        /// Position at the end of the segment in the curve's position unit.
        /// </summary>
        [Browsable(false)]
        public virtual double EndRotorAngle
        {
            get { return 0.0; }
            set { }
        }

        /// <summary>
        /// Set when a value the drawing depends on changed.
        /// </summary>
        [Browsable(false)]
        protected internal virtual bool dsNeedsUpdate
        {
            get { return m_dsNeedsUpdate; }
            set { m_dsNeedsUpdate = value; }
        }

        public void SetDirty()
        {
            dsNeedsUpdate = true;
        }

        /// <summary>
        /// Creates the toolbox segment for a segment made in the editor.
        /// </summary>
        protected abstract void CreateToolboxSegment();

        /// <summary>
        /// Recomputes the coefficients the drawing uses.
        /// </summary>
        internal virtual void CalculateGraphicsData()
        {
        }

        public void UpdateDataSeries()
        {
            CalculateGraphicsData();
            dsNeedsUpdate = false;
        }

        public abstract void GetRotorAngleData(ref DataSeries ds, double xDiff, double encoderSpeed);

        public abstract void GetSpeedData(ref DataSeries ds, double xDiff, double encoderSpeed);

        public abstract void GetAccData(ref DataSeries ds, double xDiff, double encoderSpeed);

        public abstract void GetJerkData(ref DataSeries ds, double xDiff, double encoderSpeed);

        /// <summary>
        /// Adds the segment to its curve; updateTreeView asks for the project tree to be rebuilt.
        /// </summary>
        public abstract void Add(bool updateTreeView);

        /// <summary>
        /// Called when an ID of a connected node changed.
        /// </summary>
        protected virtual void HandleChangedNodeIdEvent(object sender, EventArgs a)
        {
        }

        protected virtual void OnNameChanged(string oldName)
        {
        }

        /// <summary>
        /// A drawing point with a position given in degrees (or UDU), shown in unit.
        /// </summary>
        protected Point BuildPoint(double x, double y, PositionDisplay unit)
        {
            return new Point(x, unit == PositionDisplay.rev ? y / 360.0 : y);
        }

        /// <summary>
        /// A drawing point with a velocity given in rpm, shown in unit.
        /// </summary>
        protected Point BuildPoint(double x, double y, VelocityDisplay unit)
        {
            switch (unit)
            {
                case VelocityDisplay.rps:
                    return new Point(x, y / 60.0);
                case VelocityDisplay.rads:
                    return new Point(x, y * RPM_TO_RADS_FACTOR);
                default:
                    return new Point(x, y);
            }
        }

        /// <summary>
        /// A drawing point with an acceleration given in rpm/s, shown in unit.
        /// </summary>
        protected Point BuildPoint(double x, double y, AccelerationDisplay unit)
        {
            switch (unit)
            {
                case AccelerationDisplay.rpss:
                    return new Point(x, y / 60.0);
                case AccelerationDisplay.radss:
                    return new Point(x, y * RPM_TO_RADS_FACTOR);
                default:
                    return new Point(x, y);
            }
        }

        /// <summary>
        /// A drawing point with a jerk given in rpm/s², shown in unit.
        /// </summary>
        protected Point BuildPoint(double x, double y, JerkDisplay unit)
        {
            switch (unit)
            {
                case JerkDisplay.rpsss:
                    return new Point(x, y / 60.0);
                case JerkDisplay.radsss:
                    return new Point(x, y * RPM_TO_RADS_FACTOR);
                default:
                    return new Point(x, y);
            }
        }
    }
}
