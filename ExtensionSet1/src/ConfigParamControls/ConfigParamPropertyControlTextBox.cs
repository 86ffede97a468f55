using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1.ConfigParamControls
{
    /// <summary>
    /// Row editing a numeric or text parameter; a value the options reject is not taken over.
    /// </summary>
    public class ConfigParamPropertyControlTextBox : ConfigParamPropertyControl
    {
        private readonly ParamConfigurationOptionsProperty m_options;
        private TextBox textBox1;

        public ConfigParamPropertyControlTextBox(ParamConfigurationProperty parameter, ParamConfigurationOptionsProperty options)
            : base(parameter)
        {
            this.m_options = options;
            this.textBox1 = new TextBox();
            this.textBox1.Location = new Point(134, 8);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(125, 20);
            this.textBox1.TabIndex = 3;
            this.textBox1.Validated += new EventHandler(this.textBox1_Validated);
            this.Controls.Add(this.textBox1);
            // Added after the base layout: kept above the name label, which may be scaled wider.
            this.textBox1.BringToFront();
        }

        public override bool Concealed
        {
            get
            {
                return base.Concealed;
            }
            set
            {
                base.Concealed = value;
                this.textBox1.ReadOnly = value;
            }
        }

        public override string ParameterValue
        {
            get
            {
                return this.textBox1.Text;
            }
            set
            {
                this.textBox1.Text = value;
            }
        }

        protected override void OnPropertyValueStateUpdated(ParamConfigurationValueState state)
        {
            if (this.InvokeRequired)
                this.BeginInvoke(new MethodInvoker(() => this.OnPropertyValueStateUpdated(state)));
            else
                this.textBox1.BackColor = state == ParamConfigurationValueState.Dirty ? Color.LightYellow :
                                          state == ParamConfigurationValueState.Invalid ? Color.MistyRose : SystemColors.Window;
        }

        private void textBox1_Validated(object sender, EventArgs e)
        {
            if (this.m_parameter == null || this.textBox1.Text == this.m_parameter.Value)
                return;

            if (this.m_options != null && !this.m_options.ValidateValue(this.textBox1.Text))
            {
                this.textBox1.Text = this.m_parameter.Value;
                return;
            }

            this.m_parameter.Value = this.textBox1.Text;
            this.m_parameter.ValueState = ParamConfigurationValueState.Dirty;
            this.OnValueChanged(new EventArgs());
        }
    }
}
