/*
 * Draws a state-transition diagram over the designer's buttons, whose enabled state is left to
 * code that can reach their internal fields. Every line is computed from the buttons' current
 * bounds at paint time, so moving or resizing a button in the designer moves its arrows with it.
 * Thick black lines mark one group of transitions and thin cornflower-blue lines mark the other.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    public partial class AcmStateMachineControl : UserControl
    {
        public AcmStateMachineControl()
        {
            // Creates the buttons that OnPaint reads, so it must run before the first paint.
            this.InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Runs the base painting and any Paint handlers first, so the lines drawn below end up
            // on top.
            base.OnPaint(e);

            // x1 splits the two button columns, shifted 10 px right. With the designer layout:
            // (151 + 202) / 2 + 10 = 186. y2 falls between Standby and Power-up: (198 + 225) / 2 =
            // 211.
            int x1 = ((this.btnInit.Right + this.btnFault.Left) / 2) + 10;
            int y2 = (this.btnStandby.Bottom + this.btnPowerUp.Top) / 2;

            // Three gray boxes frame the top-left, top-right and bottom regions. The bottom box
            // uses Width - 1 and Height - 1 so its right and bottom edges stay inside the client
            // area.
            e.Graphics.DrawRectangle(Pens.DarkGray, 0, 0, x1, y2);
            e.Graphics.DrawRectangle(Pens.DarkGray, x1, 0, this.Width - 1 - x1, y2);
            e.Graphics.DrawRectangle(Pens.DarkGray, 0, y2, this.Width - 1, this.Height - 1 - y2);

            Pen p2 = new Pen(Color.Black, 2);

            Pen arrowA2 = new Pen(Color.Black, 2);
            arrowA2.CustomEndCap = new AdjustableArrowCap(5, 5);

            Pen pB = new Pen(Color.CornflowerBlue, 1);

            Pen arrowB = new Pen(Color.CornflowerBlue, 1);
            arrowB.CustomEndCap = new AdjustableArrowCap(5, 5);

            int x3 = this.btnInit.Left + (this.btnInit.Width / 2);
            e.Graphics.DrawLine(
                arrowB,
                x3,
                this.btnInit.Bottom,
                x3,
                this.btnDeviceNotReady.Top);

            // Routes Init to Fault reaction active along the gap between the columns at x = 176,
            // from y = 29 + 3 * 8 = 53 down to y = 86 + 11 = 97.
            int x4 = (x1 - 10);
            int y4 = this.btnInit.Top + 3 * (this.btnInit.Height / 4);
            int y5 = this.btnFaultReactionActive.Top + (this.btnFaultReactionActive.Height / 4);

            e.Graphics.DrawLine(pB, this.btnInit.Right, y4, x4, y4);
            e.Graphics.DrawLine(pB, x4, y4, x4, y5);
            e.Graphics.DrawLine(arrowB, x4, y5, this.btnFaultReactionActive.Left, y5);

            // Draws a down arrow at one third of the button width (26 + 41 = 67) and an up arrow
            // at two thirds (108), so the two opposite Device-not-ready and Standby transitions
            // don't overlap.
            int x5 = this.btnDeviceNotReady.Left + (this.btnDeviceNotReady.Width / 3);
            e.Graphics.DrawLine(
                arrowB,
                x5,
                this.btnDeviceNotReady.Bottom,
                x5,
                this.btnStandby.Top);

            int y6 = this.btnFaultReactionActive.Top + (this.btnFaultReactionActive.Height / 2);
            e.Graphics.DrawLine(
                arrowB,
                this.btnDeviceNotReady.Right,
                y6,
                this.btnFaultReactionActive.Left,
                y6);

            int x6 = this.btnDeviceNotReady.Left + (2 * (this.btnDeviceNotReady.Width / 3));
            e.Graphics.DrawLine(
                arrowB,
                x6,
                this.btnStandby.Top,
                x6,
                this.btnDeviceNotReady.Bottom);

            int x7 = this.btnStandby.Left + (this.btnStandby.Width / 2);
            e.Graphics.DrawLine(
                arrowA2,
                x7,
                this.btnStandby.Bottom,
                x7,
                this.btnPowerUp.Top);

            // Standby, Power-up and Operation enabled each enter Fault reaction active from below
            // at its quarter points: 233, 264 and 295 with the designer layout. This keeps the
            // three vertical runs apart.
            int y8 = this.btnStandby.Top + (this.btnStandby.Height / 2);
            int x9 = this.btnFaultReactionActive.Left + (this.btnFaultReactionActive.Width / 4);
            e.Graphics.DrawLine(
                pB,
                this.btnStandby.Right,
                y8,
                x9,
                y8);
            e.Graphics.DrawLine(
                arrowB,
                x9,
                y8,
                x9,
                this.btnFaultReactionActive.Bottom);

            // Power-up returns to Device not ready through the left margin at x = 12 and enters
            // its lower third (y = 91 + 22 = 113).
            int x11 = 12;
            int y10 = this.btnPowerUp.Top + (this.btnPowerUp.Height / 2);
            int y11 = this.btnDeviceNotReady.Top + (2 * (this.btnDeviceNotReady.Height / 3));

            e.Graphics.DrawLine(p2, this.btnPowerUp.Left, y10, x11, y10);
            e.Graphics.DrawLine(p2, x11, y10, x11, y11);
            e.Graphics.DrawLine(arrowA2, x11, y11, this.btnDeviceNotReady.Left, y11);

            int x12 = this.btnPowerUp.Left + (this.btnPowerUp.Width / 2);
            e.Graphics.DrawLine(
                arrowB,
                x12,
                this.btnPowerUp.Bottom,
                x12,
                this.btnOperationEnabled.Top);

            int y12 = this.btnPowerUp.Top + (this.btnPowerUp.Height / 2);
            int x13 = this.btnFaultReactionActive.Left + (2 * (this.btnFaultReactionActive.Width / 4));
            e.Graphics.DrawLine(
                pB,
                this.btnPowerUp.Right,
                y12,
                x13,
                y12);
            e.Graphics.DrawLine(
                arrowB,
                x13,
                y12,
                x13,
                this.btnFaultReactionActive.Bottom);

            // Operation enabled uses a path further out at x = 5 and enters the upper third (y =
            // 102). This nests it around the Power-up path so the two don't cross.
            int x15 = x11 - 7;
            int y13 = this.btnOperationEnabled.Top + (this.btnOperationEnabled.Height / 2);
            int y14 = this.btnDeviceNotReady.Top + (this.btnDeviceNotReady.Height / 3);

            e.Graphics.DrawLine(p2, this.btnOperationEnabled.Left, y13, x15, y13);
            e.Graphics.DrawLine(p2, x15, y13, x15, y14);
            e.Graphics.DrawLine(arrowA2, x15, y14, this.btnDeviceNotReady.Left, y14);

            int y15 = this.btnOperationEnabled.Top + (this.btnOperationEnabled.Height / 2);
            int x16 = this.btnFaultReactionActive.Left + (3 * (this.btnFaultReactionActive.Width / 4));
            e.Graphics.DrawLine(
                pB,
                this.btnOperationEnabled.Right,
                y15,
                x16,
                y15);
            e.Graphics.DrawLine(
                arrowB,
                x16,
                y15,
                x16,
                this.btnFaultReactionActive.Bottom);

            // The last two arrows run from Fault to Init at Init's mid-height, and up from Fault
            // reaction active into Fault at the reaction button's centre.
            int y17 = this.btnInit.Top + (this.btnInit.Height / 2);
            e.Graphics.DrawLine(arrowA2, this.btnFault.Left, y17, this.btnInit.Right, y17);

            int x17 = this.btnFaultReactionActive.Left + (this.btnFaultReactionActive.Width / 2);
            e.Graphics.DrawLine(arrowB, x17, this.btnFaultReactionActive.Top, x17, this.btnFault.Bottom);
        }
    }
}
