/*
 * Comment editor dialog with a multiline text box and OK and Cancel buttons. Each button's
 * DialogResult closes the form when it is shown with ShowDialog. A caller sets CommentText, shows
 * the dialog and reads CommentText back when the result is OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ScopePrototype
{
    /// <summary>
    /// Dialog to edit the comment stored with a trace.
    /// </summary>
    internal class CommentForm : Form
    {
        private TextBox tb_comment;
        private Button btn_ok;
        private Button btn_cancel;

        public CommentForm()
        {
            this.tb_comment = new TextBox();
            this.btn_ok = new Button();
            this.btn_cancel = new Button();
            this.SuspendLayout();

            this.tb_comment.Multiline = true;
            this.tb_comment.ScrollBars = ScrollBars.Vertical;
            // AcceptsReturn makes Enter start a new line in the box instead of pressing the
            // AcceptButton. Anchored on all four sides, the box grows with the resizable window.
            this.tb_comment.AcceptsReturn = true;
            this.tb_comment.Location = new Point(12, 12);
            this.tb_comment.Size = new Size(360, 160);
            this.tb_comment.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.btn_ok.Text = "OK";
            this.btn_ok.DialogResult = DialogResult.OK;
            this.btn_ok.Location = new Point(216, 180);
            this.btn_ok.Size = new Size(75, 23);
            this.btn_ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.DialogResult = DialogResult.Cancel;
            this.btn_cancel.Location = new Point(297, 180);
            this.btn_cancel.Size = new Size(75, 23);
            this.btn_cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // Escape triggers Cancel from anywhere in the form, and Enter triggers OK whenever
            // focus is outside the text box.
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new Size(384, 215);
            this.Controls.Add(this.tb_comment);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;
            this.Text = "Trace comment";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The text box holds the only copy of the comment; no separate field backs this property.
        /// </summary>
        public string CommentText
        {
            get { return this.tb_comment.Text; }
            set { this.tb_comment.Text = value; }
        }
    }
}
