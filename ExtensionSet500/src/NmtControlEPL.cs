/*
 * A user control that shows eight state buttons and paints arrows between them on its own surface.
 * OnPaint builds every arrow from the buttons' current bounds, so moving or resizing a button in
 * the designer moves its arrows too. Each route is a run of straight segments: all but the last
 * use linePen, and the last uses arrowPen, whose end cap draws the arrowhead. ResetButtons returns
 * every button to a disabled, default-coloured state.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class NmtControlEPL : NmtControl
    {
        /// <summary>
        /// Draws the inner segments of a route; it has no end cap, so bends join without
        /// arrowheads.
        /// </summary>
        private Pen linePen = new Pen(Color.Black, 1.5f);
        /// <summary>
        /// Used only for the last segment of each route. The arrowhead lands on the end point of
        /// that DrawLine call, so swapping a call's start and end points reverses the arrow.
        /// </summary>
        private Pen arrowPen = new Pen(Color.Black, 1.5f);

        public NmtControlEPL()
        {
            InitializeComponent();
            // Puts an arrow cap on the end of every line drawn with arrowPen; linePen is left
            // plain.
            arrowPen.CustomEndCap = new AdjustableArrowCap(5, 5);
        }

        /// <summary>
        /// Disables all eight buttons and sets each back colour to SystemColors.Control; nothing in
        /// this method enables any button again.
        /// </summary>
        public override void ResetButtons()
        {
            btn_basicEthernet.Enabled = false;
            btn_basicEthernet.BackColor = SystemColors.Control;
            btn_initialization.Enabled = false;
            btn_initialization.BackColor = SystemColors.Control;
            btn_notActive.Enabled = false;
            btn_notActive.BackColor = SystemColors.Control;
            btn_operational.Enabled = false;
            btn_operational.BackColor = SystemColors.Control;
            btn_preoperational1.Enabled = false;
            btn_preoperational1.BackColor = SystemColors.Control;
            btn_preoperational2.Enabled = false;
            btn_preoperational2.BackColor = SystemColors.Control;
            btn_readyToOperate.Enabled = false;
            btn_readyToOperate.BackColor = SystemColors.Control;
            btn_stopped.Enabled = false;
            btn_stopped.BackColor = SystemColors.Control;
        }

        /// <summary>
        /// The base paint runs first, then the arrows are drawn over it. All coordinates use
        /// integer division, so fractions of a button size are truncated.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Two separator lines across the full width, at fixed offsets below two buttons: y =
            // 42 + 10 = 52 and y = 104 + 5 = 109 with the designer layout.
            e.Graphics.DrawLine(Pens.DarkGray, 0, this.btn_initialization.Bottom + 10, this.Width, this.btn_initialization.Bottom + 10);
            e.Graphics.DrawLine(Pens.DarkGray, 0, this.btn_notActive.Bottom + 5, this.Width, this.btn_notActive.Bottom + 5);
            
            // Route from the right edge of Initialization (x 246) across at its mid-height (y = 4
            // + 38/2 = 23) to the centre of Not Active (x = 273 + 95/2 = 320), then an arrow down
            // to its top at y 70.
            int l1_start = (this.btn_initialization.Right);
            int l1_end = (this.btn_notActive.Location.X + this.btn_notActive.Width/2);
            int l1_y2 = (this.btn_initialization.Location.Y + this.btn_initialization.Height / 2);

            e.Graphics.DrawLine(linePen, l1_start, l1_y2, l1_end, l1_y2);
            e.Graphics.DrawLine(arrowPen, l1_end, l1_y2, l1_end, this.btn_notActive.Top);

            // A single arrow from the left edge of Not Active (273) leftward to the right edge of
            // Basic Ethernet (108), a third of the way down Not Active (y = 70 + 34/3 = 81).
            int l2_start = this.btn_notActive.Left;
            int l2_end = this.btn_basicEthernet.Right;
            int l2 = this.btn_notActive.Location.Y + this.btn_notActive.Height/3;

            e.Graphics.DrawLine(arrowPen, l2_start, l2, l2_end, l2);

            // Leaves the bottom centre of Basic Ethernet (x 60, y 104), drops to halfway down the
            // gap (104 + (134 − 104)/2 = 119), crosses to one third of Preoperational 1's width
            // (126 + 40 = 166), then an arrow goes down to its top at 134.
            int l3_xstart = this.btn_basicEthernet.Location.X + this.btn_basicEthernet.Width / 2;
            int l3_ystart = this.btn_basicEthernet.Bottom;
            int l3_yVertical = this.btn_basicEthernet.Bottom + (this.btn_preoperational1.Top - this.btn_basicEthernet.Bottom) / 2;
            int l3_xend = this.btn_preoperational1.Location.X + this.btn_preoperational1.Width / 3;
            int l3_yend = this.btn_preoperational1.Top;

            e.Graphics.DrawLine(linePen, l3_xstart, l3_ystart, l3_xstart, l3_yVertical);
            e.Graphics.DrawLine(linePen, l3_xstart, l3_yVertical, l3_xend, l3_yVertical);
            e.Graphics.DrawLine(arrowPen, l3_xend, l3_yVertical, l3_xend, l3_yend);

            // Mirrors the route above from Not Active but lands at two thirds of the width (126 +
            // 2·40 = 206). The two arrowheads on Preoperational 1's top therefore stay 40 pixels
            // apart, and both horizontal runs share y 119.
            int l4_xstart = this.btn_notActive.Location.X + this.btn_notActive.Width / 2;
            int l4_ystart = this.btn_notActive.Bottom;
            int l4_yVertical = this.btn_notActive.Bottom + (this.btn_preoperational1.Top - this.btn_notActive.Bottom) / 2;
            int l4_xend = this.btn_preoperational1.Location.X + 2*(this.btn_preoperational1.Width / 3);
            int l4_yend = this.btn_preoperational1.Top;
            
            e.Graphics.DrawLine(linePen, l4_xstart, l4_ystart, l4_xstart, l4_yVertical);
            e.Graphics.DrawLine(linePen, l4_xstart, l4_yVertical, l4_xend, l4_yVertical);
            e.Graphics.DrawLine(arrowPen, l4_xend, l4_yVertical, l4_xend, l4_yend);


            // This and the next two blocks form a straight downward chain at the buttons' shared
            // centre x (126 + 120/2 = 186), each running from one button's bottom to the next
            // button's top.
            int l5_xstart = this.btn_preoperational1.Location.X + this.btn_preoperational1.Width / 2;
            int l5_ystart = this.btn_preoperational1.Bottom;
            int l5_yend = this.btn_preoperational2.Top;

            e.Graphics.DrawLine(arrowPen, l5_xstart, l5_ystart, l5_xstart, l5_yend);

            int l6_xstart = this.btn_preoperational2.Location.X + this.btn_preoperational2.Width / 2;
            int l6_ystart = this.btn_preoperational2.Bottom;
            int l6_yend = this.btn_readyToOperate.Top;

            e.Graphics.DrawLine(arrowPen, l6_xstart, l6_ystart, l6_xstart, l6_yend);

            int l7_xstart = this.btn_readyToOperate.Location.X + this.btn_readyToOperate.Width / 2;
            int l7_ystart = this.btn_readyToOperate.Bottom;
            int l7_yend = this.btn_operational.Top;

            e.Graphics.DrawLine(arrowPen, l7_xstart, l7_ystart, l7_xstart, l7_yend);

            
            
            // A loop that leaves and re-enters Preoperational 2. It starts at the button's left
            // edge, a third of the way down (219 + 43/3 = 233), and goes left to x 108. It then
            // rises to two thirds of the gap above the button (184 + 2·(35/3) = 206) and moves
            // right to x = 126 + 120/4 = 156. The arrow ends pointing down onto the button's top
            // at 219.
            int l8_xstart = btn_preoperational2.Left;
            int l8_ystart = btn_preoperational2.Top + btn_preoperational2.Height / 3;
            
            int l8_xMiddle = btn_basicEthernet.Right;
            int l8_yMiddle = l8_ystart;

            int l8_xVertical = l8_xMiddle;
            int l8_yVertical = btn_preoperational1.Bottom + 2 * ((btn_preoperational2.Top - btn_preoperational1.Bottom) / 3);

            int l8_xend = btn_preoperational2.Left + btn_preoperational2.Width / 4;
            int l8_yend = l8_yVertical; 
            
            int l8_xtop = l8_xend;
            int l8_ytop = btn_preoperational2.Top;

            e.Graphics.DrawLine(linePen, l8_xstart, l8_ystart, l8_xMiddle, l8_yMiddle);
            e.Graphics.DrawLine(linePen, l8_xMiddle, l8_yMiddle, l8_xVertical, l8_yVertical);
            e.Graphics.DrawLine(linePen, l8_xVertical,l8_yVertical, l8_xend, l8_yend);
            e.Graphics.DrawLine(arrowPen, l8_xend, l8_yend, l8_xtop, l8_ytop);

            // One of three left-hand lanes into Stopped, at x 36, 60 and 84. Each lane ends at a
            // different height on Stopped's left edge: 382 + (int)(44·0.75) = 415 here, then 404
            // and 393 for the next two. The outer lanes start higher (247, 301, 353) and end
            // lower, so the three routes nest without crossing.
            int l9_xstart = btn_preoperational2.Left;
            int l9_ystart = btn_preoperational2.Top + 2 * btn_preoperational2.Height / 3;
            
            int l9_xMiddle = btn_basicEthernet.Left + (btn_basicEthernet.Width/4);
            int l9_yMiddle = l9_ystart;
            int l9_xVertical = l9_xMiddle;
            int l9_yVertical = btn_stopped.Top + (int)(btn_stopped.Height * 0.75);
            
            int l9_xend = btn_stopped.Left;
            int l9_yend = l9_yVertical;
            
            e.Graphics.DrawLine(linePen, l9_xstart, l9_ystart, l9_xMiddle, l9_yMiddle);
            e.Graphics.DrawLine(linePen, l9_xMiddle, l9_yMiddle, l9_xVertical, l9_yVertical);
            e.Graphics.DrawLine(arrowPen, l9_xVertical, l9_yVertical, l9_xend, l9_yend);
            
            // Middle lane: from Ready to Operate's left mid-height (286 + 15 = 301) to x 60, down
            // to Stopped's mid-height (382 + 22 = 404), then an arrow right to its left edge at
            // 126.
            int l10_xstart = btn_readyToOperate.Left;
            int l10_ystart = btn_readyToOperate.Top + btn_readyToOperate.Height / 2;
            
            int l10_xMiddle = btn_basicEthernet.Left + (btn_basicEthernet.Width / 2);
            int l10_yMiddle = l10_ystart;
            
            int l10_xtop = l10_xMiddle;
            int l10_ytop = btn_stopped.Top + btn_stopped.Height / 2;
            
            int l10_xend = btn_stopped.Left;
            int l10_yend = l10_ytop;
            
            e.Graphics.DrawLine(linePen, l10_xstart, l10_ystart, l10_xMiddle, l10_yMiddle);
            e.Graphics.DrawLine(linePen, l10_xMiddle, l10_yMiddle, l10_xtop, l10_ytop);
            e.Graphics.DrawLine(arrowPen, l10_xtop, l10_ytop, l10_xend, l10_yend);

            // Inner lane: x = 13 + (int)(95·0.75) = 84, from Operational's mid-height (353) down
            // to a quarter of Stopped's height (382 + 11 = 393).
            int l11_xstart = btn_operational.Left;
            int l11_ystart = btn_operational.Top + btn_operational.Height / 2;

            int l11_xMiddle = btn_basicEthernet.Left + (int)(btn_basicEthernet.Width * 0.75);
            int l11_yMiddle = l11_ystart;

            int l11_xtop = l11_xMiddle;
            int l11_ytop = btn_stopped.Top + btn_stopped.Height / 4;

            int l11_xend = btn_stopped.Left;
            int l11_yend = l11_ytop;

            e.Graphics.DrawLine(linePen, l11_xstart, l11_ystart, l11_xMiddle, l11_yMiddle);
            e.Graphics.DrawLine(linePen, l11_xMiddle, l11_yMiddle, l11_xtop, l11_ytop);
            e.Graphics.DrawLine(arrowPen, l11_xtop, l11_ytop, l11_xend, l11_yend);

            // Short right-hand route: 15 pixels out from Operational (x 261) at y 348, up to three
            // quarters of Preoperational 2's height (219 + 32 = 251), then an arrow left to its
            // right edge at 246.
            int l12_xstart = btn_operational.Right;
            int l12_ystart = btn_operational.Top + btn_operational.Height / 3;

            int l12_xMiddle = btn_operational.Right + 15;
            int l12_yMiddle = l12_ystart;

            int l12_xtop = l12_xMiddle;
            int l12_ytop = btn_preoperational2.Top + (int)(btn_preoperational2.Height * 0.75);

            int l12_xend = btn_preoperational2.Right;
            int l12_yend = l12_ytop;

            e.Graphics.DrawLine(linePen, l12_xstart, l12_ystart, l12_xMiddle, l12_yMiddle);
            e.Graphics.DrawLine(linePen, l12_xMiddle, l12_yMiddle, l12_xtop, l12_ytop);
            e.Graphics.DrawLine(arrowPen, l12_xtop, l12_ytop, l12_xend, l12_yend);

            // Runs 30 pixels out (x 276), wider than the route above, from a third of Stopped's
            // height (396) up to Preoperational 2's mid-height (240). Its lane sits outside the
            // one at 261.
            int l13_xstart = btn_stopped.Right;
            int l13_ystart = btn_stopped.Top + btn_stopped.Height / 3;

            int l13_xMiddle = btn_stopped.Right + 30;
            int l13_yMiddle = l13_ystart;

            int l13_xtop = l13_xMiddle;
            int l13_ytop = btn_preoperational2.Top + btn_preoperational2.Height / 2;
            
            int l13_xend = btn_preoperational2.Right;
            int l13_yend = l13_ytop;

            e.Graphics.DrawLine(linePen, l13_xstart, l13_ystart, l13_xMiddle, l13_yMiddle);
            e.Graphics.DrawLine(linePen, l13_xMiddle, l13_yMiddle, l13_xtop, l13_ytop);
            e.Graphics.DrawLine(arrowPen, l13_xtop, l13_ytop, l13_xend, l13_yend);

            // This and the three routes after it end on Preoperational 1's right edge, at 1/5 to
            // 4/5 of its height (144, 154, 164, 174). Their vertical lanes at x 368, 349, 330 and
            // 311 are taken at fifths of Not Active's span, so the arrowheads and lanes stay
            // apart.
            int l14_xstart = btn_stopped.Right;
            int l14_ystart = btn_stopped.Top + 2 * btn_stopped.Height / 3;

            int l14_xMiddle = btn_notActive.Right;
            int l14_yMiddle = l14_ystart;

            int l14_xtop = l14_xMiddle;
            int l14_ytop = btn_preoperational1.Top + btn_preoperational1.Height / 5;

            int l14_xend = btn_preoperational1.Right;
            int l14_yend = l14_ytop;

            e.Graphics.DrawLine(linePen, l14_xstart, l14_ystart, l14_xMiddle, l14_yMiddle);
            e.Graphics.DrawLine(linePen, l14_xMiddle, l14_yMiddle, l14_xtop, l14_ytop);
            e.Graphics.DrawLine(arrowPen, l14_xtop, l14_ytop, l14_xend, l14_yend);

            int l15_xstart = btn_operational.Right;
            int l15_ystart = btn_operational.Top + 2 * btn_operational.Height / 3;

            // Width/5 is truncated before multiplying: 95/5 = 19, so x = 273 + 4·19 = 349.
            int l15_xMiddle = btn_notActive.Left + 4 * (btn_notActive.Width / 5);
            int l15_yMiddle = l15_ystart;

            int l15_xtop = l15_xMiddle;
            int l15_ytop = btn_preoperational1.Top + 2 * (btn_preoperational1.Height / 5);

            int l15_xend = btn_preoperational1.Right;
            int l15_yend = l15_ytop;

            e.Graphics.DrawLine(linePen, l15_xstart, l15_ystart, l15_xMiddle, l15_yMiddle);
            e.Graphics.DrawLine(linePen, l15_xMiddle, l15_yMiddle, l15_xtop, l15_ytop);
            e.Graphics.DrawLine(arrowPen, l15_xtop, l15_ytop, l15_xend, l15_yend);

            int l16_xstart = btn_readyToOperate.Right;
            int l16_ystart = btn_readyToOperate.Top + 2 * btn_readyToOperate.Height / 3;

            int l16_xMiddle = btn_notActive.Left + 3 * (btn_notActive.Width / 5);
            int l16_yMiddle = l16_ystart;

            int l16_xtop = l16_xMiddle;
            int l16_ytop = btn_preoperational1.Top + 3 * (btn_preoperational1.Height / 5);

            int l16_xend = btn_preoperational1.Right;
            int l16_yend = l16_ytop;

            e.Graphics.DrawLine(linePen, l16_xstart, l16_ystart, l16_xMiddle, l16_yMiddle);
            e.Graphics.DrawLine(linePen, l16_xMiddle, l16_yMiddle, l16_xtop, l16_ytop);
            e.Graphics.DrawLine(arrowPen, l16_xtop, l16_ytop, l16_xend, l16_yend);

            // Innermost lane at x = 273 + 2·19 = 311. It starts on Preoperational 2's right edge a
            // quarter of the way down (219 + 10 = 229) and ends at 134 + 4·10 = 174.
            int l17_xstart = btn_preoperational2.Right;
            int l17_ystart = btn_preoperational2.Top + btn_preoperational2.Height / 4;

            int l17_xMiddle = btn_notActive.Left + 2 * (btn_notActive.Width / 5);
            int l17_yMiddle = l17_ystart;

            int l17_xtop = l17_xMiddle;
            int l17_ytop = btn_preoperational1.Top + 4 * (btn_preoperational1.Height / 5);

            int l17_xend = btn_preoperational1.Right;
            int l17_yend = l17_ytop;

            e.Graphics.DrawLine(linePen, l17_xstart, l17_ystart, l17_xMiddle, l17_yMiddle);
            e.Graphics.DrawLine(linePen, l17_xMiddle, l17_yMiddle, l17_xtop, l17_ytop);
            e.Graphics.DrawLine(arrowPen, l17_xtop, l17_ytop, l17_xend, l17_yend);
        }
    }
}
