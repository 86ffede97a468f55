/*
 * Hosts a TrackBar on a ToolStrip or StatusStrip and exposes its integer position as a double in
 * hundredths: Value and Maximum divide by 100 when read and multiply by 100 when written. The
 * TrackBar's ValueChanged is re-raised as this item's own event. When Maximum is lowered below the
 * current position, the position is pulled down and that event is raised directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Dorrevia.Toolbox.CurveEditor2
{
    [DesignerCategory("code")]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripTrackBar : ToolStripControlHost
    {
        public ToolStripTrackBar()
            : base(CreateControlInstance())
        {
        }

        public TrackBar TrackBar
        {
            get
            {
                return Control as TrackBar;
            }
        }

        /// <summary>
        /// Minimum 1 makes the smallest reachable Value 0.01.
        /// </summary>
        static Control CreateControlInstance() => new TrackBar()
        {
            AutoSize = false,
            Minimum = 1,
            Height = 16,
            BackColor = Color.Red
        };

        /// <summary>
        /// Writing scales and then truncates toward zero, so 0.257 becomes position 25 and reads
        /// back as 0.25. The TrackBar throws ArgumentOutOfRangeException for a scaled value outside
        /// Minimum..Maximum. Reads divide in float, so results carry float rounding once widened to
        /// double.
        /// </summary>
        public double Value
        {
            get
            {
                return TrackBar.Value / 100f;
            }
            set { TrackBar.Value = (int)(value * 100); }
        }

        public double Maximum
        {
            get
            {
                return TrackBar.Maximum / 100f;
            }
            set
            {
                // Example: with Maximum 5.0 and position 320 (3.2), setting Maximum to 2.0 stores
                // 200. Since 320 > 200, the position becomes 200 and ValueChanged fires with a new
                // plain object as sender rather than the TrackBar.
                int oldValue = TrackBar.Value;
                TrackBar.Maximum = (int)(value * 100);
                if (oldValue > TrackBar.Maximum)
                {
                    TrackBar.Value = TrackBar.Maximum;
                    trackBar_ValueChanged(new object(), new EventArgs());
                }
            }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            (control as TrackBar).ValueChanged += new EventHandler(trackBar_ValueChanged);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            (control as TrackBar).ValueChanged -= new EventHandler(trackBar_ValueChanged);
        }

        /// <summary>
        /// The sender passes through unchanged: it is the TrackBar for real moves and the
        /// placeholder object from the Maximum setter.
        /// </summary>
        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(sender, e);
            }
        }

        public event EventHandler ValueChanged;
        /// <summary>
        /// A width of 200 with the same 16-pixel height given to the hosted TrackBar.
        /// </summary>
        protected override Size DefaultSize
        {
            get { return new Size(200, 16); }
        }
    }
}
