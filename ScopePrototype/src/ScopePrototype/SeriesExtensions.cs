using System.Windows.Forms.DataVisualization.Charting;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// Chart series helpers of the scope.
    /// </summary>
    internal static class SeriesExtensions
    {
        /// <summary>
        /// Removes all points of the series. Without invalidate the points are taken off from the
        /// end with updates suspended, which is much faster for long traces than Clear and leaves
        /// the repaint to the points added next.
        /// </summary>
        public static void ClearPoints(this Series series, bool invalidate)
        {
            if (invalidate)
            {
                series.Points.Clear();
                return;
            }

            series.Points.SuspendUpdates();
            for (int i = series.Points.Count - 1; i >= 0; i--)
            {
                series.Points.RemoveAt(i);
            }
            series.Points.ResumeUpdates();
        }
    }
}
