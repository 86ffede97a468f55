/*
 * A dialog that asks for two distances and returns them as numbers. Each text box's Enabled state
 * says whether its distance is used, so the caller sets UseDeltaX and UseDeltaY before showing the
 * dialog. After DialogResult.OK it reads DeltaX and DeltaY.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// Asks by how much to move the selection: a guide value distance (DeltaX) and a rotor angle
    /// distance (DeltaY); a distance not used stays 0 and its box is disabled.
    /// </summary>
    public class MoveSelection : Form
    {
        private TextBox textBoxDeltaX;
        private TextBox textBoxDeltaY;

        public MoveSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// There is no separate flag: disabling the box both greys it out and keeps OK from parsing
        /// it.
        /// </summary>
        public bool UseDeltaX
        {
            get { return textBoxDeltaX.Enabled; }
            set { textBoxDeltaX.Enabled = value; }
        }

        public bool UseDeltaY
        {
            get { return textBoxDeltaY.Enabled; }
            set { textBoxDeltaY.Enabled = value; }
        }

        public double DeltaX { get; private set; }

        public double DeltaY { get; private set; }

        private void InitializeComponent()
        {
            Label labelDeltaX = new Label();
            Label labelDeltaY = new Label();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();
            this.textBoxDeltaX = new TextBox();
            this.textBoxDeltaY = new TextBox();
            this.SuspendLayout();
            // 
            // labels and boxes
            // 
            labelDeltaX.Text = "Guide value distance [deg]:";
            labelDeltaX.SetBounds(12, 15, 170, 20);
            this.textBoxDeltaX.Text = "0";
            this.textBoxDeltaX.Name = "textBoxDeltaX";
            this.textBoxDeltaX.SetBounds(190, 12, 100, 20);
            labelDeltaY.Text = "Rotor angle distance [deg]:";
            labelDeltaY.SetBounds(12, 45, 170, 20);
            this.textBoxDeltaY.Text = "0";
            this.textBoxDeltaY.Name = "textBoxDeltaY";
            this.textBoxDeltaY.SetBounds(190, 42, 100, 20);
            // 
            // buttons
            // 
            buttonOk.Text = "OK";
            buttonOk.SetBounds(134, 78, 75, 23);
            buttonOk.Click += new EventHandler(this.buttonOk_Click);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(215, 78, 75, 23);
            // 
            // MoveSelection
            // 
            this.AcceptButton = buttonOk;
            this.CancelButton = buttonCancel;
            this.ClientSize = new Size(302, 113);
            this.Controls.AddRange(new Control[] { labelDeltaX, this.textBoxDeltaX, labelDeltaY, this.textBoxDeltaY, buttonOk, buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MoveSelection";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Move selection";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Takes the distances; a box that does not hold a number keeps the dialog open.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            // TryParse is skipped for a disabled box, so these zeros are what gets stored for an
            // unused distance.
            double deltaX = 0.0;
            double deltaY = 0.0;
            // Only enabled boxes are parsed, with the current culture and NumberStyles.Float.
            // Under en-US, "1,5" fails because Float does not allow thousands separators, so the
            // warning is shown.
            if ((UseDeltaX && !double.TryParse(textBoxDeltaX.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out deltaX))
                || (UseDeltaY && !double.TryParse(textBoxDeltaY.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out deltaY)))
            {
                // The OK button has no DialogResult of its own, so returning here keeps the dialog
                // open.
                MessageBox.Show(this, "Please enter a number.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            DeltaX = deltaX;
            DeltaY = deltaY;
            DialogResult = DialogResult.OK;
        }
    }
}
