using System;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.DeviceBackup
{
    /// <summary>
    /// Edits the name and description of the backup selected in the backup tree; on OK the
    /// observer takes the new values and reloads its backups.
    /// </summary>
    internal partial class EditBackup : Form
    {
        private readonly IBackupTreeListObserver m_Observer;

        public EditBackup(IBackupTreeListObserver observer, string name, string description)
        {
            InitializeComponent();

            m_Observer = observer;
            this.tB_Name.Text = name;
            this.tB_Description.Text = description;
        }

        private void btn_Ok_Click(object sender, EventArgs e)
        {
            m_Observer.SetEditableAttributes(this.tB_Name.Text, this.tB_Description.Text);
            m_Observer.LoadBackups();
        }
    }
}
