using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards
{
    /// <summary>
    /// Dialog that steps through the pages of WizardPages: a title on top, the current page's
    /// content in the middle and the navigation buttons below. Next and Finish need the current
    /// page valid and its Run to succeed; Finish then saves every page, raises WizardCompleted and
    /// calls OnWizardCompletedSpec before closing with DialogResult.OK.
    /// </summary>
    public class WizardDialog : Form, IWizard
    {
        private const int MIN_WIDTH = 357;

        protected Label lbl_Title;
        protected Panel panel1;
        protected Button btn_First;
        protected Button btn_Prev;
        protected Button btn_Next;
        protected Button btn_Finish;
        private Panel pnl_Content;
        private WizardPageCollection m_WizardPages;
        private bool m_Completed;

        public event EventHandler WizardCompleted;

        public WizardDialog()
        {
            m_WizardPages = new WizardPageCollection();
            m_WizardPages.WizardPageLocationChanged += WizardPages_WizardPageLocationChanged;
            InitializeComponent();
        }

        public WizardPageCollection WizardPages
        {
            get { return m_WizardPages; }
        }

        private void InitializeComponent()
        {
            this.lbl_Title = new Label();
            this.panel1 = new Panel();
            this.btn_First = new Button();
            this.btn_Prev = new Button();
            this.btn_Next = new Button();
            this.btn_Finish = new Button();
            this.pnl_Content = new Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_Title
            // 
            this.lbl_Title.AutoSize = true;
            this.lbl_Title.Font = new Font("Arial", 14.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.lbl_Title.Location = new Point(93, 12);
            this.lbl_Title.Name = "lbl_Title";
            this.lbl_Title.Size = new Size(174, 24);
            this.lbl_Title.Text = "Wizard";
            // 
            // pnl_Content
            // 
            this.pnl_Content.Location = new Point(0, 48);
            this.pnl_Content.Name = "pnl_Content";
            this.pnl_Content.Size = new Size(MIN_WIDTH, 0);
            // 
            // btn_First
            // 
            this.btn_First.Location = new Point(8, 12);
            this.btn_First.Name = "btn_First";
            this.btn_First.Size = new Size(75, 23);
            this.btn_First.Text = "<< First";
            this.btn_First.Click += new EventHandler(this.btn_First_Click);
            // 
            // btn_Prev
            // 
            this.btn_Prev.Location = new Point(89, 12);
            this.btn_Prev.Name = "btn_Prev";
            this.btn_Prev.Size = new Size(75, 23);
            this.btn_Prev.Text = "< Back";
            this.btn_Prev.Click += new EventHandler(this.btn_Prev_Click);
            // 
            // btn_Next
            // 
            this.btn_Next.Location = new Point(170, 12);
            this.btn_Next.Name = "btn_Next";
            this.btn_Next.Size = new Size(75, 23);
            this.btn_Next.Text = "Next >";
            this.btn_Next.Click += new EventHandler(this.btn_Next_Click);
            // 
            // btn_Finish
            // 
            this.btn_Finish.Location = new Point(251, 12);
            this.btn_Finish.Name = "btn_Finish";
            this.btn_Finish.Size = new Size(75, 23);
            this.btn_Finish.Text = "Finish";
            this.btn_Finish.Click += new EventHandler(this.btn_Finish_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btn_First);
            this.panel1.Controls.Add(this.btn_Prev);
            this.panel1.Controls.Add(this.btn_Next);
            this.panel1.Controls.Add(this.btn_Finish);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(MIN_WIDTH, 48);
            // 
            // WizardDialog
            // 
            this.ClientSize = new Size(MIN_WIDTH, 96);
            this.Controls.Add(this.pnl_Content);
            this.Controls.Add(this.lbl_Title);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WizardDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Wizard";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Shows the first page; called by the derived dialog once its pages are added.
        /// </summary>
        protected void LoadWizard()
        {
            m_WizardPages.MoveFirst();
            ShowCurrentPage();
        }

        /// <summary>
        /// Places control in the middle of the dialog's width.
        /// </summary>
        protected void CenterHorizontally(Control control)
        {
            control.Left = Math.Max(0, (ClientSize.Width - control.Width) / 2);
        }

        /// <summary>
        /// Enables the buttons for where the current page stands; called again after the page set
        /// changed.
        /// </summary>
        protected void UpdateNavigation()
        {
            btn_First.Enabled = m_WizardPages.CanMovePrevious;
            btn_Prev.Enabled = m_WizardPages.CanMovePrevious;
            btn_Next.Enabled = m_WizardPages.CanMoveNext;
            btn_Finish.Enabled = m_WizardPages.CurrentPage != null;
        }

        /// <summary>
        /// Leaves the current page if it is valid and runs, then shows the next one.
        /// </summary>
        protected void OnNextPage(EventArgs e)
        {
            if (!m_WizardPages.CanMoveNext || !CompleteCurrentPage())
            {
                return;
            }
            m_WizardPages.MoveNext();
            ShowCurrentPage();
        }

        /// <summary>
        /// Shows the previous page; the current page is left without checks.
        /// </summary>
        protected void OnPreviousPage(EventArgs e)
        {
            if (!m_WizardPages.CanMovePrevious)
            {
                return;
            }
            m_WizardPages.MovePrevious();
            ShowCurrentPage();
        }

        /// <summary>
        /// What the derived wizard does with the pages' result once all pages saved.
        /// </summary>
        protected virtual void OnWizardCompletedSpec()
        {
        }

        protected virtual void btn_Next_Click(object sender, EventArgs e)
        {
            OnNextPage(e);
        }

        protected virtual void btn_Prev_Click(object sender, EventArgs e)
        {
            OnPreviousPage(e);
        }

        private void btn_First_Click(object sender, EventArgs e)
        {
            m_WizardPages.MoveFirst();
            ShowCurrentPage();
        }

        private void btn_Finish_Click(object sender, EventArgs e)
        {
            if (!CompleteCurrentPage())
            {
                return;
            }
            foreach (IWizardPage page in m_WizardPages.Pages)
            {
                page.Save();
            }
            m_Completed = true;
            WizardCompleted?.Invoke(this, EventArgs.Empty);
            OnWizardCompletedSpec();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closing the dialog other than by Finish cancels every page.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!m_Completed)
            {
                foreach (IWizardPage page in m_WizardPages.Pages)
                {
                    page.Cancel();
                }
                DialogResult = DialogResult.Cancel;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// True when the current page is valid and its Run succeeded; an invalid page shows its
        /// message.
        /// </summary>
        private bool CompleteCurrentPage()
        {
            IWizardPage page = m_WizardPages.CurrentPage;
            if (page == null || page.IsBusy)
            {
                return false;
            }
            if (!page.PageValid)
            {
                MessageBox.Show(this, page.ValidationMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return page.Run();
        }

        private void ShowCurrentPage()
        {
            IWizardPage page = m_WizardPages.CurrentPage;
            pnl_Content.Controls.Clear();
            if (page != null)
            {
                page.Load();
                UserControl content = page.Content;
                content.Location = new Point(0, 0);
                pnl_Content.Controls.Add(content);
                pnl_Content.Size = new Size(Math.Max(MIN_WIDTH, content.Width), content.Height);
                ClientSize = new Size(pnl_Content.Width, pnl_Content.Bottom + panel1.Height);
                lbl_Title.Text = page.Title;
                CenterHorizontally(lbl_Title);
            }
            UpdateNavigation();
        }

        private void WizardPages_WizardPageLocationChanged(object sender, WizardPageLocationChangedEventArgs e)
        {
            btn_Next.Enabled = e.PageLocation != WizardPageLocation.End;
        }
    }
}
