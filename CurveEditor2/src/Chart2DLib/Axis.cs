/*
 * Maps a fixed base interval onto the visible interval of one chart axis: the shown bounds are
 * (base bound + pan) × zoom, clamped to the value limits and rounded. Zoom is clamped so the
 * visible span stays between a smallest and a largest range, and pan is corrected so the visible
 * interval stays inside the limits. AxisType and SetRange fix those limits, Scale turns a wanted
 * interval into zoom and pan, and each change repaints the owning chart.
 */
using System.ComponentModel;
using System;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Chart2DLib
{
    public abstract class Axis
    {
        /// <summary>
        /// SetInitialRange sets MIN_ZOOM and MAX_ZOOM to MIN_RANGE and MAX_RANGE over the base
        /// span, so clamping Zoom between them keeps the visible span between those ranges.
        /// </summary>
        protected double MIN_ZOOM;
        protected double MAX_ZOOM;
        protected double MIN_VALUE;

        /// <summary>
        /// Tick is never smaller than a tenth of the visible span, so a non-integer axis shows at
        /// most this many intervals.
        /// </summary>
        const int MAX_NUMBER_OF_TICKS = 10;

        double MIN_RANGE;
        double MAX_RANGE;

        string m_NumberFormat;

        protected double MAX_VALUE = 360;
        protected double m_LowerBound = 0;
        protected double m_UpperBound = 360;
        protected double m_Zoom = 1.0;
        protected double m_Pan = 0;
        protected Chart2D m_Chart2d;

        private enumAxisType m_AxisType;
        /// <summary>
        /// Picks the smallest span and format, then sets the limits to the widest range for the
        /// type, which also makes them the base interval, so MAX_ZOOM becomes 1. Pan is reset; zoom
        /// is left unchanged.
        /// </summary>
        public enumAxisType AxisType
        { 
            private get { return m_AxisType; }
            set
            {
                m_AxisType = value;
                switch(value)
                {
                    case enumAxisType.Integer:
                        MIN_RANGE = 6;
                        m_NumberFormat = "G5";
                        SetRange(-2147483648, 2147483647);
                        break;

                    default:
                        MIN_RANGE = 0.01;
                        m_NumberFormat = "G5";
                        SetRange(-1.7014117331926443e+38, 1.7014117331926443e+38);
                        break;
                }

                m_Pan = 0.0f;
            }
        }

        /// <summary>
        /// Stays null until AxisType is assigned, because the constructor sets the type field
        /// directly.
        /// </summary>
        public string GetNumberFormatString()
        {
            return m_NumberFormat;
        }

        /// <summary>
        /// The AxisType setter does not run here, so MIN_RANGE and the zoom limits keep their zero
        /// defaults until AxisType or SetRange is called.
        /// </summary>
        protected Axis(Chart2D ct2d)
        {
            m_Chart2d = ct2d;
            m_AxisType = enumAxisType.Float;
        }

        /// <summary>
        /// The limits become the base interval, and the largest allowed span becomes their
        /// difference.
        /// </summary>
        public void SetRange(double minValue, double maxValue)
        {
            MIN_VALUE = minValue;
            MAX_VALUE = maxValue;
            MAX_RANGE = MAX_VALUE - MIN_VALUE;
            SetInitialRange(minValue, maxValue);

        }

        /// <summary>
        /// Call after SetRange, since MAX_ZOOM uses MAX_RANGE. For example, limits 0..360 with base
        /// 0..36 give MAX_ZOOM 10, so zoom 10 shows the whole range. The bounds must differ, or the
        /// limits divide by zero.
        /// </summary>
        public void SetInitialRange(double minValue, double maxValue)
        {
            m_LowerBound = minValue;
            m_UpperBound = maxValue;

            MIN_ZOOM = MIN_RANGE / (m_UpperBound - m_LowerBound);
            MAX_ZOOM = MAX_RANGE / (m_UpperBound - m_LowerBound);
        }

        /// <summary>
        /// Solves (base + pan) × zoom = wanted for both ends. Zoom is set first because the Pan
        /// setter clamps with the current zoom. For example, base 0..360 and wanted 90..180 give
        /// zoom 0.25 and pan 360, since (0+360)·0.25 = 90 and (360+360)·0.25 = 180. If zoom is
        /// clamped, the shown bounds differ from the wanted ones.
        /// </summary>
        public void Scale(double newLowerBound, double newUpperBound)
        {
            Zoom = (newLowerBound - newUpperBound) / (m_LowerBound - m_UpperBound);
            Pan = (m_LowerBound * newUpperBound - m_UpperBound * newLowerBound) / (newLowerBound - newUpperBound);
        }

        public virtual double LowerBound
        {
            get
            {
                // Rounds to two decimals, or to a whole number on Integer axes.
                double lb = Math.Max((m_LowerBound + m_Pan) * m_Zoom, MIN_VALUE);
                if (AxisType != enumAxisType.Integer)
                    return Math.Round(lb, 2);
                else
                    return Math.Round(lb);
            }

        }

        public virtual double UpperBound
        {
            get
            {
                // Uses the same mapping as LowerBound, capped at MAX_VALUE.
                var up = Math.Min((m_UpperBound + m_Pan) * m_Zoom, MAX_VALUE);
                if (AxisType != enumAxisType.Integer)
                    return Math.Round(up,2);
                else
                    return Math.Round(up);
            }
        }

        /// <summary>
        /// Splits a tenth of the span into a power of ten and a residual in [1,10), then rounds the
        /// residual up to 1, 2, 5 or 10. For example, span 360 gives 36, magnitude 10, residual 3.6
        /// and tick 50.
        /// </summary>
        public virtual double Tick
        {
            get
            {
                double range = (UpperBound - LowerBound) / MAX_NUMBER_OF_TICKS;
                double magnitude = Math.Pow(10f, Math.Floor(Math.Log(range) / Math.Log(10f)));
                double residual = range / magnitude;
                double tick = 0;

                if (residual > 5)
                {
                    tick = 10 * magnitude;
                }
                else if (residual > 2)
                {
                    tick = 5 * magnitude;
                }
                else if (residual > 1)
                {
                    tick = 2 * magnitude;
                }
                else
                {
                    tick = magnitude;
                }
                if (AxisType != enumAxisType.Integer)
                    return tick;
                else
                    return (int)tick;
            }
        }

        public virtual double Zoom
        {
            get
            {
                return m_Zoom;
            }
            set
            {
                // Pan is left as it is; the bound getters still clamp what is shown.
                if (m_Zoom != value)
                {
                    m_Zoom = Math.Min(Math.Max(MIN_ZOOM, value), MAX_ZOOM);
                    m_Chart2d.Invalidate();
                }
            }
        }

        public virtual double Pan
        {
            get
            {
                return m_Pan;
            }
            set
            {
                double newpan = value;

                // Places the offending end exactly on its limit. For example, with base 0..360,
                // zoom 1 and MIN_VALUE 0, a value of −50 gives pan 0.
                if ((m_LowerBound + value) * m_Zoom < MIN_VALUE)
                    newpan = MIN_VALUE / m_Zoom - m_LowerBound;
                else if ((m_UpperBound + value) * m_Zoom > MAX_VALUE)
                    newpan = MAX_VALUE / m_Zoom - m_UpperBound;

                m_Pan = newpan;

                // Unlike Zoom, this repaints on every assignment.
                m_Chart2d.Invalidate();
            }
        }

    }

    /// <summary>
    /// Overrides only to add designer Description and Category attributes and delegate to Axis. The
    /// bounds and Tick stay read-only.
    /// </summary>
    [TypeConverter(typeof(XAxisConverter))]
    public class XAxis : Axis
    {
        public XAxis(Chart2D ct2d) : base(ct2d)
        {
        }

        [Description("Sets the minimum limit for the X axis."),
        Category("Appearance")]
        public override double LowerBound
        {
            get
            {
                return base.LowerBound;
            }
        }

        [Description("Sets the maximum limit for the X axis."),
        Category("Appearance")]
        public override double UpperBound
        {
            get
            {
                return base.UpperBound;
            }
        }

        [Description("Sets the ticks for the X axis (Difference between two grid lines)."),
        Category("Appearance")]
        public override double Tick
        {
            get
            {
                return base.Tick;
            }
        }

        [Description("Sets the zoom factor for the X axis."),
        Category("Appearance")]
        public override double Zoom
        {
            get
            {
                return base.Zoom;
            }
            set
            {
                base.Zoom = value;
            }
        }

        [Description("Sets the pan factor for the X axis."),
        Category("Appearance")]
        public override double Pan
        {
            get
            {
                return base.Pan;
            }
            set
            {
                base.Pan = value;
            }
        }

    }



    /// <summary>
    /// Mirrors XAxis, using Y-axis descriptions and YAxisConverter.
    /// </summary>
    [TypeConverter(typeof(YAxisConverter))]
    public class YAxis : Axis
    {
        public YAxis(Chart2D ct2d) : base(ct2d)
        {
        }

        [Description("Sets the minimum limit for the Y axis."),
        Category("Appearance")]
        public override double LowerBound
        {
            get
            {
                return base.LowerBound;
            }
        }

        [Description("Sets the maximum limit for the Y axis."),
        Category("Appearance")]
        public override double UpperBound
        {
            get
            {
                return base.UpperBound;
            }
        }

        [Description("Sets the ticks for the Y axis (Difference between two grid lines)."),
        Category("Appearance")]
        public override double Tick
        {
            get
            {
                return base.Tick;
            }
        }

        [Description("Sets the zoom factor for the Y axis."),
        Category("Appearance")]
        public override double Zoom
        {
            get
            {
                return base.Zoom;
            }
            set
            {
                base.Zoom = value;
            }
        }

        [Description("Sets the pan factor for the Y axis."),
        Category("Appearance")]
        public override double Pan
        {
            get
            {
                return base.Pan;
            }
            set
            {
                base.Pan = value;
            }
        }

    }

}
