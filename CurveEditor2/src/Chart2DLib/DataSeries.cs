using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Point = System.Windows.Point;

namespace Chart2DLib
{
    /// <summary>
    /// One named series of chart points in data coordinates, drawn with its line and symbol style.
    /// </summary>
    public class DataSeries
    {
        private List<Point> m_PointList = new List<Point>();
        private LineStyle m_LineStyle = new LineStyle();
        private SymbolStyle m_SymbolStyle = new SymbolStyle();
        private string m_SeriesName = "";
        private double m_MinY;
        private double m_MaxY;

        public DataSeries()
        {
        }

        public string SeriesName
        {
            get { return m_SeriesName; }
            set { m_SeriesName = value; }
        }

        public List<Point> PointList
        {
            get { return m_PointList; }
            set { m_PointList = value; }
        }

        public LineStyle LineStyle
        {
            get { return m_LineStyle; }
            set { m_LineStyle = value; }
        }

        public SymbolStyle SymbolStyle
        {
            get { return m_SymbolStyle; }
            set { m_SymbolStyle = value; }
        }

        /// <summary>
        /// Smallest Y of the points as of the last AddPoint, Clear or CalcMinMax; 0 for an empty
        /// series.
        /// </summary>
        public double MinY
        {
            get { return m_PointList.Count == 0 ? 0 : m_MinY; }
        }

        /// <summary>
        /// Largest Y of the points as of the last AddPoint, Clear or CalcMinMax; 0 for an empty
        /// series.
        /// </summary>
        public double MaxY
        {
            get { return m_PointList.Count == 0 ? 0 : m_MaxY; }
        }

        /// <summary>
        /// Recomputes MinY and MaxY after the points were changed in place.
        /// </summary>
        public void CalcMinMax()
        {
            m_MinY = double.MaxValue;
            m_MaxY = double.MinValue;
            foreach (Point p in m_PointList)
            {
                m_MinY = Math.Min(m_MinY, p.Y);
                m_MaxY = Math.Max(m_MaxY, p.Y);
            }
        }

        public void AddPoint(Point pt)
        {
            if (m_PointList.Count == 0)
            {
                m_MinY = pt.Y;
                m_MaxY = pt.Y;
            }
            else
            {
                m_MinY = Math.Min(m_MinY, pt.Y);
                m_MaxY = Math.Max(m_MaxY, pt.Y);
            }
            m_PointList.Add(pt);
        }

        public void Clear()
        {
            m_PointList.Clear();
            m_MinY = 0;
            m_MaxY = 0;
        }

        /// <summary>
        /// True when a point of the series, or a line between two neighbouring points, passes
        /// through the rectangle of hitWidth x hitHeight centred on pt (data coordinates).
        /// </summary>
        public bool HitTest(Point pt, double hitWidth, double hitHeight)
        {
            RectangleF rect = new RectangleF((float)(pt.X - hitWidth / 2.0), (float)(pt.Y - hitHeight / 2.0),
                (float)hitWidth, (float)hitHeight);
            return HitTest(rect);
        }

        /// <summary>
        /// True when a point of the series lies in selRect or a drawn line crosses it.
        /// </summary>
        public bool HitTest(RectangleF selRect)
        {
            for (int i = 0; i < m_PointList.Count; i++)
            {
                if (selRect.Contains(m_PointList[i].ToPointF()))
                {
                    return true;
                }
                if (i > 0 && m_LineStyle.IsVisible
                    && LineIntersectsRect(m_PointList[i - 1], m_PointList[i], selRect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Liang-Barsky clipping of the line p1-p2 against the rectangle.
        /// </summary>
        private static bool LineIntersectsRect(Point p1, Point p2, RectangleF rect)
        {
            double t0 = 0.0;
            double t1 = 1.0;
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { p1.X - rect.Left, rect.Right - p1.X, p1.Y - rect.Top, rect.Bottom - p1.Y };

            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                    {
                        return false;
                    }
                }
                else
                {
                    double t = q[i] / p[i];
                    if (p[i] < 0)
                    {
                        t0 = Math.Max(t0, t);
                    }
                    else
                    {
                        t1 = Math.Min(t1, t);
                    }
                    if (t0 > t1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Holds the series a chart draws.
    /// </summary>
    public class DataCollection
    {
        private List<DataSeries> m_DataSeries = new List<DataSeries>();

        public List<DataSeries> DataSeries
        {
            get { return m_DataSeries; }
            set { m_DataSeries = value; }
        }

        public void Add(DataSeries ds)
        {
            m_DataSeries.Add(ds);
        }

        public void Clear()
        {
            m_DataSeries.Clear();
        }
    }

    public static class PointExtensions
    {
        public static PointF ToPointF(this Point point)
        {
            return new PointF((float)point.X, (float)point.Y);
        }
    }
}
