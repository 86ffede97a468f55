/*
 * A user control that shows five state buttons and a hidden error label, and paints vertical
 * arrows between the buttons. The constructor builds three arrow pens: solid black, dotted black
 * and gray. OnPaint draws every arrow from the buttons' current bounds, with the arrowhead at the
 * end point of each DrawLine call. ResetButtons restores only the buttons' back colours.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class NmtControlEtherCAT : NmtControl
    {
        public NmtControlEtherCAT()
        {
            InitializeComponent();

            // The pens are created after InitializeComponent, and OnPaint uses all three.
            arrowPenBlack = new Pen(Color.Black, 1.5f);
            arrowPenBlackDash = new Pen(Color.Black, 1.5f);
            arrowPenGray = new Pen(Color.Gray, 1.5f);

            // All three pens share one arrow cap instance.
            AdjustableArrowCap bigArrow = new AdjustableArrowCap(5, 5);
            arrowPenBlack.CustomEndCap = bigArrow;
            arrowPenBlackDash.CustomEndCap = bigArrow;
            arrowPenGray.CustomEndCap = bigArrow;
            // Only the dotted pen changes style; OnPaint uses it just for the two Bootstrap
            // arrows.
            arrowPenBlackDash.DashStyle = DashStyle.Dot;
        }

        #region Overrides

        /// <summary>
        /// Only back colours change here; the buttons' Enabled state and lbl_error are left as they
        /// are.
        /// </summary>
        public override void ResetButtons()
        {
            btn_bootStrap.BackColor         = SystemColors.Control;
            btn_initialization.BackColor    = SystemColors.Control;
            btn_operational.BackColor       = SystemColors.Control;
            btn_preoperational.BackColor    = SystemColors.Control;
            btn_safeoperational.BackColor   = SystemColors.Control;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Fixed lane at x 15, inside Operational's span (3 to 188). It runs from Operational's
            // top (349) up to Initialization's bottom (58), with the arrowhead on Initialization.
            int xOperational_before = 15;
            int yOperationalBottom = btn_operational.Top;
            int yInitializationTop = btn_initialization.Bottom;
            e.Graphics.DrawLine(arrowPenGray, xOperational_before, yOperationalBottom, xOperational_before, yInitializationTop);

            // Two lanes at 1/5 and 2/5 of Pre-operational's width (38 + 30 = 68 and 38 + 60 = 98)
            // carry arrows in opposite directions: down into Pre-operational at x 68 and back up
            // to Initialization at x 98.
            int xInitializationUp1 = btn_preoperational.Left + btn_preoperational.Width / 5;
            int xInitializationDown = btn_preoperational.Left + 2 * (btn_preoperational.Width / 5);
            int yInitializationBottom = btn_initialization.Bottom;
            int yPreoperationalUp = btn_preoperational.Top;
            e.Graphics.DrawLine(arrowPenGray, xInitializationUp1, yInitializationBottom, xInitializationUp1, yPreoperationalUp);
            e.Graphics.DrawLine(arrowPenGray, xInitializationDown, yPreoperationalUp, xInitializationDown, yInitializationBottom);

            int xPreOperationalFromOperationalUp = btn_preoperational.Left + btn_preoperational.Width / 5;
            int yOperationalTop = btn_operational.Top;
            int yPreoperationalDown1 = btn_preoperational.Bottom;
            // Reuses x 68 below Pre-operational, so this arrow lines up with the
            // Initialization-to-Pre-operational arrow. It runs from Operational's top (349) up to
            // Pre-operational's bottom (174).
            e.Graphics.DrawLine(arrowPenBlack, xPreOperationalFromOperationalUp, yOperationalTop, xPreOperationalFromOperationalUp, yPreoperationalDown1);

            // Lanes at 3/5 and 4/5 of Pre-operational's width (x 128 and 158); the arrow at 128
            // points down to Safe-operational and the one at 158 points back up.
            int xPreOperationalFromSafeOperationalUp = btn_preoperational.Left + 3 * (btn_preoperational.Width / 5);
            int xSafeOperationalFromPreOperationalDown = btn_preoperational.Left + 4 * (btn_preoperational.Width / 5);
            int yPreOperationalDown2 = btn_preoperational.Bottom;
            int ySafeOperationalUp1 = btn_safeoperational.Top;
            e.Graphics.DrawLine(arrowPenBlack, xPreOperationalFromSafeOperationalUp, yPreOperationalDown2, xPreOperationalFromSafeOperationalUp, ySafeOperationalUp1);
            e.Graphics.DrawLine(arrowPenBlack, xSafeOperationalFromPreOperationalDown, ySafeOperationalUp1, xSafeOperationalFromPreOperationalDown, yPreOperationalDown2);

            // Takes the same x values from Pre-operational, so these arrows continue the lanes
            // above. Both x values must also fall within Safe-operational (113 to 263) and
            // Operational (3 to 188).
            int xSafeOperationalFromOperationalUp = btn_preoperational.Left + 3 * (btn_preoperational.Width / 5);
            int xOperationalFromSafeOperationalDown = btn_preoperational.Left + 4 * (btn_preoperational.Width / 5);
            int ySafeOperationalBottom1 = btn_safeoperational.Bottom;
            int yOperationalTop1 = btn_operational.Top;
            e.Graphics.DrawLine(arrowPenBlack, xSafeOperationalFromOperationalUp, ySafeOperationalBottom1, xSafeOperationalFromOperationalUp, yOperationalTop1);
            e.Graphics.DrawLine(arrowPenBlack, xOperationalFromSafeOperationalDown, yOperationalTop1, xOperationalFromSafeOperationalDown, ySafeOperationalBottom1);

            // x = 113 + 3·(150/4) = 224, which passes through the gap between Pre-operational's
            // right edge (188) and Bootstrap's left edge (282). The arrow runs from
            // Safe-operational's top up to Initialization.
            int xSafeoperationalDown = btn_safeoperational.Left + 3 * (btn_safeoperational.Width / 4);
            int ySafeoperationalUp = btn_safeoperational.Top;
            int yInitializationDown = btn_initialization.Bottom;
            e.Graphics.DrawLine(arrowPenGray, xSafeoperationalDown, ySafeoperationalUp, xSafeoperationalDown, yInitializationDown);

            // Dotted pair at 1/3 and 2/3 of Bootstrap's width (x 313 and 344): the first arrow
            // goes down into Bootstrap and the second goes back up to Initialization.
            int xBootstrapDown = btn_bootStrap.Left + btn_bootStrap.Width / 3;
            int xBootstrapUp = btn_bootStrap.Left + 2 * (btn_bootStrap.Width / 3);
            yInitializationDown = btn_initialization.Bottom;
            int yBootstrapUp = btn_bootStrap.Top;
            e.Graphics.DrawLine(arrowPenBlackDash, xBootstrapDown, yInitializationDown, xBootstrapDown, yBootstrapUp);
            e.Graphics.DrawLine(arrowPenBlackDash, xBootstrapUp, yBootstrapUp, xBootstrapUp, yInitializationDown);
        }

        #endregion
    }
}
