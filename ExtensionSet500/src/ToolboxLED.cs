using System;
using System.Windows.Forms;
using System.Drawing;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class ToolboxLed : UserControl
    {
        public delegate void ValueChangedEventHandler(object sender, bool v);

        /// <summary>
        /// Event that is raised when the On/Off function switches on or off.
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        private bool _Value;

        /// <summary>
        /// Enables or disables the On/Off function.
        /// </summary>
        [System.ComponentModel.Category("Custom Properties")]
        public bool Value
        {
            get
            {
                return _Value;
            }
            set
            {
                // Off the UI thread the whole update is posted, so the field change, ValueChanged
                // and the repaint all happen on the UI thread. Value can still read the old value
                // right after the set.
                if (InvokeRequired)
                {
                    BeginInvoke((MethodInvoker)delegate
                    {
                        _Value = value;
                        if (ValueChanged != null)
                        {
                            ValueChanged(this, value);
                        }
                        Refresh();
                    });
                    return;
                }
                _Value = value;
                // ValueChanged is raised on every set, even when the value does not change.
                if (ValueChanged != null)
                {
                    ValueChanged(this, value);
                }

                Refresh();
            }
        }

        private Color _OnColor = Color.Red;
        /// <summary>
        /// Sets the color of the component when it is on.
        /// </summary>
        [System.ComponentModel.Category("Custom Properties")]
        public Color OnColor
        {
            get
            {
                return _OnColor;
            }
            set
            {
                // The colour setters do not repaint. A new colour shows on the next paint, for
                // example after Value is set.
                _OnColor = value;
            }
        }

        private Color _OffColor = SystemColors.Control;
        /// <summary>
        /// Sets the color of the component when it is off.
        /// </summary>
        [System.ComponentModel.Category("Custom Properties")]
        public Color OffColor
        {
            get
            {
                return _OffColor;
            }
            set
            {
                _OffColor = value;
            }
        }

        private Color _BorderColor = SystemColors.ControlDark;
        /// <summary>
        /// Sets the border color of the componet.
        /// </summary>
        [System.ComponentModel.Category("Custom Properties")]
        public Color BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {
                _BorderColor = value;
            }
        }

        public ToolboxLed()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Overloaded OnPaint routine, draws the border and fills the control. 
        /// Current state input will determine fill color.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

            Pen borderPen = new Pen(_BorderColor, 1f);
            g.DrawEllipse(borderPen, 0, 0, this.Width, this.Height);
            // The whole area is filled with the border colour, then the face is drawn one pixel
            // in, leaving a one-pixel ring. For a 25 by 25 control the face is a 23 by 23 ellipse
            // at (1, 1).
            g.FillEllipse(new SolidBrush(_BorderColor), new Rectangle(0, 0, this.Width, this.Height));
            g.DrawEllipse(borderPen, 0, 0, this.Width - 1, this.Height - 1);

            if (_Value)
            {
                g.FillEllipse(new SolidBrush(_OnColor), new Rectangle(1, 1, this.Width - 2, this.Height - 2));
            }
            else
            {
                g.FillEllipse(new SolidBrush(_OffColor), new Rectangle(1, 1, this.Width - 2, this.Height - 2));
            }
        }

        /// <summary>
        /// Overloaded, scales control to ensure aspect ratio is intact and creates the control region.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The control is kept square at its smaller side, with a floor of 10 pixels: 40 by 25
            // becomes 25 by 25, and 6 by 8 becomes 10 by 10.
            float Min = (float)Math.Min(this.Width, this.Height);
            if (Min < 10.0f)
            {
                Min = 10.0f;
            }

            //Width & Height Must be equal - radius of Led & borders
            Width = Convert.ToInt32(Min);
            Height = Convert.ToInt32(Min);

            System.Drawing.Drawing2D.GraphicsPath oPath = new System.Drawing.Drawing2D.GraphicsPath();
            oPath.AddEllipse(0, 0, Width, Height);

            // This clips the control to the circle, so the corners are neither painted nor
            // hit-tested.
            Region = new Region(oPath);
        }
    }
}
