using System.Windows.Forms.DataVisualization.Charting;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// The chart of the scope forms. The forms reach all of its behaviour through the Chart
    /// members and events.
    /// </summary>
    public class HookChart : Chart
    {
    }
}
