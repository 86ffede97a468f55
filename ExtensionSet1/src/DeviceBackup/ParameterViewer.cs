using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Dorrevia.Common.ConfigurationParameter;
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using Dorrevia.Toolbox.BusinessLogic;

namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    using DeviceBackup = Dorrevia.Toolbox.DeviceBackup.DeviceBackup;

    /// <summary>
    /// Lists the configuration parameters, with their values, read from a device or held by a
    /// loaded backup.
    /// </summary>
    public class ParameterViewer : Form
    {
        private readonly Device m_Device;
        private readonly ConfigParamInterface m_Editor;

        private ListView lv_Parameters;
        private ColumnHeader col_Parameter;
        private ColumnHeader col_Value;
        private Label lbl_Message;

        /// <summary>
        /// Exactly one of m_Device and m_Editor is set, depending on which constructor is used.
        /// </summary>
        public ParameterViewer(Device device)
            : this()
        {
            m_Device = device;
            this.Text = "Parameters of " + device.NameString;
        }

        public ParameterViewer(DeviceBackup backup)
            : this()
        {
            m_Editor = backup.Editor;
            this.Text = "Parameters of backup " + backup.Name;
        }

        private ParameterViewer()
        {
            InitializeComponent();
        }

        private async void ParameterViewer_Load(object sender, EventArgs e)
        {
            ConfigParamInterface editor = m_Editor;
            string message = string.Empty;

            // A device is read when the window opens; a backup shows the configuration it holds.
            if (m_Device != null)
            {
                editor = new ConfigParamInterface(m_Device);
                // Options are pulled before the configuration, and the configuration only when the
                // options return no message. A null or empty message means success.
                message = await editor.PullDeviceOptions();

                if (string.IsNullOrEmpty(message))
                {
                    message = await editor.PullDeviceConfig(ConfigParameter.ImportParamsOptions.All);
                }
            }
            else if (editor == null)
            {
                message = "The backup holds no configuration.";
            }

            this.lbl_Message.Text = message;

            if (string.IsNullOrEmpty(message))
            {
                // The editor is not null here: it was either created for the device or came from
                // the backup.
                ShowParameters(editor.ConfigParameter);
            }
        }

        private void ShowParameters(ConfigParameter configuration)
        {
            this.lv_Parameters.BeginUpdate();
            this.lv_Parameters.Items.Clear();

            foreach (ParamConfigurationComponent component in configuration.Parameters)
            {
                foreach (KeyValuePair<string, ParamConfigurationProperty> property in component.AllProperties(string.Empty))
                {
                    // Leading and trailing slashes are trimmed from each key, so "/Motor/Speed/"
                    // is shown as "Motor/Speed".
                    this.lv_Parameters.Items.Add(new ListViewItem(new string[] { property.Key.Trim('/'), property.Value.Value }));
                }
            }

            // Columns are sized after all rows are added, so the widths fit the longest text.
            this.lv_Parameters.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            this.lv_Parameters.EndUpdate();
        }

        private void InitializeComponent()
        {
            this.lv_Parameters = new ListView();
            this.col_Parameter = new ColumnHeader();
            this.col_Value = new ColumnHeader();
            this.lbl_Message = new Label();
            this.SuspendLayout();
            //
            // lv_Parameters
            //
            this.lv_Parameters.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lv_Parameters.Columns.AddRange(new ColumnHeader[] {
            this.col_Parameter,
            this.col_Value});
            this.lv_Parameters.FullRowSelect = true;
            this.lv_Parameters.GridLines = true;
            this.lv_Parameters.HideSelection = false;
            this.lv_Parameters.Location = new Point(12, 12);
            this.lv_Parameters.Name = "lv_Parameters";
            this.lv_Parameters.Size = new Size(460, 380);
            this.lv_Parameters.TabIndex = 0;
            this.lv_Parameters.UseCompatibleStateImageBehavior = false;
            this.lv_Parameters.View = View.Details;
            //
            // col_Parameter
            //
            this.col_Parameter.Text = "Parameter";
            this.col_Parameter.Width = 300;
            //
            // col_Value
            //
            this.col_Value.Text = "Value";
            this.col_Value.Width = 140;
            //
            // lbl_Message
            //
            this.lbl_Message.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lbl_Message.Location = new Point(12, 399);
            this.lbl_Message.Name = "lbl_Message";
            this.lbl_Message.Size = new Size(460, 40);
            this.lbl_Message.TabIndex = 1;
            //
            // ParameterViewer
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(484, 446);
            this.Controls.Add(this.lv_Parameters);
            this.Controls.Add(this.lbl_Message);
            this.Name = "ParameterViewer";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Parameters";
            this.Load += new EventHandler(this.ParameterViewer_Load);
            this.ResumeLayout(false);
        }
    }
}
