/*
 * Shows the PROFIdrive state machine as six disabled buttons at fixed coordinates, with arrows
 * painted between them. InitializeComponent builds the buttons through CreateStateButton. OnPaint
 * then reads their bounds to draw the transitions, combining button edges with fixed x positions
 * such as 126, 170, 295, 338, 402 and 422. Moving a button means moving the matching fixed x
 * values in OnPaint as well.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// State diagram of the PROFIdrive state machine. The subtool adds the transition buttons at
    /// fixed points between these state buttons, so the state buttons keep clear of them.
    /// </summary>
    public class ProfiDriveStateMachineControl : UserControl
    {
        public ProfiDriveStateMachineControl()
        {
            this.InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The arrow pen is disposed after painting. The plain segments use the shared
            // Pens.Black, which has no arrow cap.
            using (Pen arrow = new Pen(Color.Black, 1.5f))
            {
                arrow.CustomEndCap = new AdjustableArrowCap(5, 5);

                // Main column: down on the left part, back up on the right part.
                Button[] column = { this.btnSwitchingOnInhibited, this.btnReadyForSwitchingOn, this.btnSwitchedOn, this.btnOperation };
                for (int i = 0; i < column.Length - 1; i++)
                {
                    // The cap sits at the end point, so the first line points down into the next
                    // state. The second line is drawn from the next state's top, so it points back
                    // up.
                    e.Graphics.DrawLine(arrow, 126, column[i].Bottom, 126, column[i + 1].Top);
                    e.Graphics.DrawLine(arrow, 170, column[i + 1].Top, 170, column[i].Bottom);
                }

                // Operation to the two stop states and back from the ramp stop.
                int yOperation = this.btnOperation.Top + (this.btnOperation.Height / 2);
                // The column buttons sit at x 88 and are 120 wide, so this line runs from x 208 to
                // 422 at y 332, and both stop-state branches start from it.
                e.Graphics.DrawLine(Pens.Black, this.btnOperation.Right, yOperation, 422, yOperation);
                e.Graphics.DrawLine(arrow, 422, yOperation, 422, this.btnSwitchingOffQuick.Bottom);
                e.Graphics.DrawLine(arrow, 338, yOperation, 338, this.btnSwitchingOffRamp.Bottom);

                // Both stop states end in Switching on inhibited.
                int yInhibited = this.btnSwitchingOnInhibited.Top + (this.btnSwitchingOnInhibited.Height / 2);
                e.Graphics.DrawLine(Pens.Black, 402, this.btnSwitchingOffQuick.Top, 402, yInhibited);
                e.Graphics.DrawLine(arrow, 402, yInhibited, this.btnSwitchingOnInhibited.Right, yInhibited);
                // This segment has no cap because it joins the horizontal arrow drawn just above,
                // which already spans x 208 to 402.
                e.Graphics.DrawLine(Pens.Black, 295, this.btnSwitchingOffRamp.Top, 295, yInhibited);
            }
        }

        private static Button CreateStateButton(string name, string text, int x, int y)
        {
            Button button = new Button();
            button.Enabled = false;
            button.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            button.Location = new Point(x, y);
            button.Name = name;
            // Column buttons at x 88 get width 120 and the stop states at 260 and 372 get 100, so
            // the quick stop ends at x 472, inside the 483 wide control.
            button.Size = new Size(x < 250 ? 120 : 100, 40);
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            return button;
        }

        private void InitializeComponent()
        {
            this.btnSwitchingOnInhibited = CreateStateButton("btnSwitchingOnInhibited", "S1: Switching on inhibited", 88, 18);
            this.btnReadyForSwitchingOn = CreateStateButton("btnReadyForSwitchingOn", "S2: Ready for switching on", 88, 110);
            this.btnSwitchedOn = CreateStateButton("btnSwitchedOn", "S3: Switched on", 88, 212);
            this.btnOperation = CreateStateButton("btnOperation", "S4: Operation", 88, 312);
            this.btnSwitchingOffRamp = CreateStateButton("btnSwitchingOffRamp", "S5: Switching off (ramp)", 260, 205);
            this.btnSwitchingOffQuick = CreateStateButton("btnSwitchingOffQuick", "S5: Switching off (quick)", 372, 205);
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnSwitchingOnInhibited);
            this.Controls.Add(this.btnReadyForSwitchingOn);
            this.Controls.Add(this.btnSwitchedOn);
            this.Controls.Add(this.btnOperation);
            this.Controls.Add(this.btnSwitchingOffRamp);
            this.Controls.Add(this.btnSwitchingOffQuick);
            this.Name = "ProfiDriveStateMachineControl";
            this.Size = new Size(483, 371);
            this.ResumeLayout(false);
        }

        internal Button btnSwitchingOnInhibited;
        internal Button btnReadyForSwitchingOn;
        internal Button btnSwitchedOn;
        internal Button btnOperation;
        internal Button btnSwitchingOffRamp;
        internal Button btnSwitchingOffQuick;
    }
}
