using System;
using System.Drawing;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// The color a ColorChangedHandler is told about.
    /// </summary>
    public class ColorChangeArgs : EventArgs
    {
        public ColorChangeArgs(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }
}
