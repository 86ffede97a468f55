/*
 * Shows the SAB state machine as a column of five disabled state buttons, a Fault button to its
 * right, three gray frames with titles and the painted transitions. OnPaint derives the frame
 * borders and arrow positions from the button bounds set in InitializeComponent, so moving a
 * button moves its arrows. The frame titles stay at fixed points.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet500
{
    /// <summary>
    /// State diagram of the SAB: the states with power disabled on the left, the fault state on
    /// the right and the powered states below.
    /// </summary>
    public class SabStateMachineControl : UserControl
    {
        public SabStateMachineControl()
        {
            this.InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // With the shown layout, x1 is ((151 + 202) / 2) + 10 = 186 and y2 is (173 + 205) / 2
            // = 189, so the lower frame holds Power-up and Operation enabled.
            int x1 = ((this.btnInit.Right + this.btnFault.Left) / 2) + 10;
            int y2 = (this.btnStandby.Bottom + this.btnPowerUp.Top) / 2;

            e.Graphics.DrawRectangle(Pens.DarkGray, 0, 0, x1, y2);
            // Subtracting 1 keeps the right and bottom borders inside the client area; with the
            // shown size the right frame is 143 wide.
            e.Graphics.DrawRectangle(Pens.DarkGray, x1, 0, this.Width - 1 - x1, y2);
            e.Graphics.DrawRectangle(Pens.DarkGray, 0, y2, this.Width - 1, this.Height - 1 - y2);

            using (Pen arrowB = new Pen(Color.CornflowerBlue, 1))
            using (Pen arrowA2 = new Pen(Color.Black, 2))
            {
                arrowB.CustomEndCap = new AdjustableArrowCap(5, 5);
                arrowA2.CustomEndCap = new AdjustableArrowCap(5, 5);

                // Downward transitions on the left third, upward ones on the right third of the
                // state column.
                Button[] column = { this.btnInit, this.btnUAuxDisabled, this.btnStandby, this.btnPowerUp, this.btnOperationEnabled };
                for (int i = 0; i < column.Length - 1; i++)
                {
                    // With integer division, a 125 wide button at x 26 gives xDown 67 and xUp 108.
                    int xDown = column[i].Left + (column[i].Width / 3);
                    int xUp = column[i].Left + (2 * (column[i].Width / 3));
                    // The first two downward steps use the thin blue pen and the rest use the 2 px
                    // black one.
                    e.Graphics.DrawLine(i < 2 ? arrowB : arrowA2, xDown, column[i].Bottom, xDown, column[i + 1].Top);
                    // Skipping i = 0 means no upward arrow is drawn from UAux disabled back to
                    // Init.
                    if (i > 0)
                    {
                        e.Graphics.DrawLine(arrowA2, xUp, column[i + 1].Top, xUp, column[i].Bottom);
                    }
                }

                // Every state can fall into Fault; Fault returns to Init.
                int xFault = this.btnFault.Left + (this.btnFault.Width / 2);
                int yInit = this.btnInit.Top + (this.btnInit.Height / 2);
                // The arrow starts on Fault's left edge, which spans y 24 to 69, and its cap lands
                // on Init's right edge at y 41.
                e.Graphics.DrawLine(arrowA2, this.btnFault.Left, yInit, this.btnInit.Right, yInit);
                // Because the loop starts at 1, the plain blue lines begin at UAux disabled and
                // end at Fault's centre x of 264.
                for (int i = 1; i < column.Length; i++)
                {
                    int y = column[i].Top + (column[i].Height / 2);
                    e.Graphics.DrawLine(Pens.CornflowerBlue, column[i].Right, y, xFault, y);
                }
                // A single arrow from the middle of Operation enabled up to Fault's bottom
                // collects all those lines.
                e.Graphics.DrawLine(arrowB, xFault, this.btnOperationEnabled.Top + (this.btnOperationEnabled.Height / 2), xFault, this.btnFault.Bottom);
            }
        }

        private static Button CreateStateButton(string name, string text, int x, int y, int height)
        {
            Button button = new Button();
            button.Enabled = false;
            button.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            button.Location = new Point(x, y);
            button.Name = name;
            // All state buttons are 125 wide; the caller sets the height, 35 or 45 here.
            button.Size = new Size(125, height);
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            return button;
        }

        private static Label CreateFrameLabel(string text, int x, int y)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            label.ForeColor = SystemColors.Highlight;
            label.Location = new Point(x, y);
            label.Text = text;
            return label;
        }

        private void InitializeComponent()
        {
            this.btnInit = CreateStateButton("btnInit", "Init", 26, 24, 35);
            this.btnUAuxDisabled = CreateStateButton("btnUAuxDisabled", "UAux disabled", 26, 81, 35);
            this.btnStandby = CreateStateButton("btnStandby", "Standby", 26, 138, 35);
            this.btnPowerUp = CreateStateButton("btnPowerUp", "Power-up", 26, 205, 35);
            this.btnOperationEnabled = CreateStateButton("btnOperationEnabled", "Operation enabled", 26, 262, 45);
            this.btnFault = CreateStateButton("btnFault", "Fault", 202, 24, 45);
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.btnInit);
            this.Controls.Add(this.btnUAuxDisabled);
            this.Controls.Add(this.btnStandby);
            this.Controls.Add(this.btnPowerUp);
            this.Controls.Add(this.btnOperationEnabled);
            this.Controls.Add(this.btnFault);
            this.Controls.Add(CreateFrameLabel("Power Disabled", 3, 5));
            this.Controls.Add(CreateFrameLabel("Fault", 286, 5));
            this.Controls.Add(CreateFrameLabel("Power Enabled", 3, 312));
            this.Name = "SabStateMachineControl";
            this.Size = new Size(330, 330);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal Button btnInit;
        internal Button btnUAuxDisabled;
        internal Button btnStandby;
        internal Button btnPowerUp;
        internal Button btnOperationEnabled;
        internal Button btnFault;
    }
}
