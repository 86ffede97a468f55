/*
 * Holds the chart title's text, font and color for the designer's Appearance category. Each setter
 * stores a new value and repaints the owning chart only when the value differs from the current
 * one.
 */
using System.ComponentModel;
using System.Drawing;

namespace Chart2DLib
{
    [TypeConverter(typeof(Title2DConverter))]
    public class Title2D
    {
        Chart2D chart2d;
        private string title = "Title";
        /// <summary>
        /// By default the title is "Title" in black, 12-point regular Arial.
        /// </summary>
        Font titleFont = new Font("Arial", 12, FontStyle.Regular);
        Color titleFontColor = Color.Black;

        public Title2D(Chart2D ct2d)
        {
            chart2d = ct2d;
        }

        [Description("Creates a title for the chart."),
        Category("Appearance")]
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                // Strings compare by content, so assigning the same text triggers no repaint.
                if (title != value)
                {
                    title = value;
                    chart2d.Invalidate();
                }
            }
        }

        [Description("The font used to display the title."),
        Category("Appearance")]
        public Font TitleFont
        {
            get
            {
                return titleFont;
            }
            set
            {
                if (titleFont != value)
                {
                    titleFont = value;
                    chart2d.Invalidate();
                }
            }
        }

        [Description("Sets the color of the title."),
        Category("Appearance")]
        public Color TitleFontColor
        {
            get
            {
                return titleFontColor;
            }
            set
            {
                if (titleFontColor != value)
                {
                    titleFontColor = value;
                    chart2d.Invalidate();
                }
            }
        }
    }
}
