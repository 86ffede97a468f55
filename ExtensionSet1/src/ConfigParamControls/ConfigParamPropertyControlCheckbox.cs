/*
 * Maps an on/off parameter onto a check box. Values pushed from the parameter reach ParameterValue
 * through the base row and set the box. A user click runs checkBox1_CheckedChanged, which writes
 * "1" or "0" back, marks the value Dirty and raises ValueChanged. The state handlers colour the
 * box and show label1 as a black frame while the value is Dirty.
 */
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1.ConfigParamControls
{
  /// <summary>
  /// Row editing an on/off parameter stored as "1" or "0".
  /// </summary>
  public class ConfigParamPropertyControlCheckbox : ConfigParamPropertyControl
  {
    private IContainer components;
    private CheckBox checkBox1;
    private Label label1;
    /// <summary>
    /// Shared by every checkbox row and not disposed with any of them.
    /// </summary>
    private static ToolTip tooltip = new ToolTip();

    public ConfigParamPropertyControlCheckbox(ParamConfigurationProperty parameter)
      : base(parameter)
    {
      // The base constructor has already built the name, unit and info controls and subscribed to
      // the parameter, so this adds only the check box and its frame.
      this.InitializeComponent();
      this.Unit = string.Empty;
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
        // The base setter italicizes the name. This one also disables the box, so a concealed
        // value cannot be toggled.
        this.checkBox1.Enabled = !value;
      }
    }

    public override string ParameterValue
    {
      get
      {
        // Only the check state is read, so the getter always returns exactly "1" or "0".
        return !this.checkBox1.Checked ? "0" : "1";
      }
      set
      {
        // Anything but "1" or "0" after trimming is ignored. Null throws.
        if (!(value.Trim() == "1") && !(value.Trim() == "0"))
          return;
        bool flag = value.Trim() == "1";
        // Skips an unchanged value so no CheckedChanged fires.
        if (this.checkBox1.Checked == flag)
          return;
        // Fires checkBox1_CheckedChanged, which leaves a value pushed from the parameter alone,
        // as the parameter already holds it.
        this.checkBox1.Checked = flag;
      }
    }

    public bool WarningStyle
    {
      set
      {
        FontStyle fontStyle = value ? FontStyle.Bold : FontStyle.Regular;
        Color color = value ? Color.Red : Color.Black;
        // The new font starts from label1's font, not from the name label's current one.
        this.lblPropName.Font = new Font(this.label1.Font, fontStyle);
        this.lblPropName.ForeColor = color;
      }
    }

    protected override void OnPropertyStateChanged(ParamConfigurationState state)
    {
      // Any state other than InConfig shows yellow.
      if (this.InvokeRequired)
        this.BeginInvoke((Delegate)new MethodInvoker((() => this.OnPropertyStateChanged(state))));
      else if (state == ParamConfigurationState.InConfig)
        this.checkBox1.BackColor = Control.DefaultBackColor;
      else
        this.checkBox1.BackColor = Color.Yellow;
    }

    protected override void OnPropertyValueStateUpdated(ParamConfigurationValueState state)
    {
      // A Dirty value shows label1, which sits one pixel out from the box on every side and draws
      // a black frame around it.
      if (this.InvokeRequired)
        this.BeginInvoke((Delegate)new MethodInvoker((() => this.OnPropertyValueStateUpdated(state))));
      else if (state == ParamConfigurationValueState.Dirty)
        this.label1.Visible = true;
      else
        this.label1.Visible = false;
    }

    public string Tooltip
    {
      get
      {
        // The getter reads the tip set on the row itself. The setter puts the same text on the
        // box, the name label and the row, so hovering over any of them shows it.
        return ConfigParamPropertyControlCheckbox.tooltip.GetToolTip((Control) this);
      }
      set
      {
        ConfigParamPropertyControlCheckbox.tooltip.SetToolTip((Control) this.checkBox1, value);
        ConfigParamPropertyControlCheckbox.tooltip.SetToolTip(this.Controls["lblPropName"], value);
        ConfigParamPropertyControlCheckbox.tooltip.SetToolTip((Control) this, value);
      }
    }

    private void checkBox1_CheckedChanged(object sender, EventArgs e)
    {
      // Needs a non-null parameter.
      if (this.m_parameter.Value == this.ParameterValue)
        return;
      this.m_parameter.Value = this.ParameterValue;
      this.m_parameter.ValueState = ParamConfigurationValueState.Dirty;
      this.OnValueChanged(new EventArgs());
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The SetChildIndex calls move each control to the front in turn, so checkBox1 ends up on top
    /// and label1 sits just beneath it.
    /// </summary>
    private void InitializeComponent()
    {
      this.checkBox1 = new System.Windows.Forms.CheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // lblPropName
      // 
      this.lblPropName.Size = new System.Drawing.Size(217, 36);
      // 
      // checkBox1
      // 
      this.checkBox1.Location = new System.Drawing.Point(244, 12);
      this.checkBox1.Name = "checkBox1";
      this.checkBox1.Size = new System.Drawing.Size(13, 13);
      this.checkBox1.TabIndex = 3;
      this.checkBox1.UseVisualStyleBackColor = true;
      this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
      // 
      // label1
      // 
      this.label1.BackColor = System.Drawing.Color.Black;
      this.label1.Location = new System.Drawing.Point(243, 11);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(15, 15);
      this.label1.TabIndex = 4;
      this.label1.Text = "label1";
      this.label1.Visible = false;
      // 
      // ConfigParamPropertyControlCheckbox
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.checkBox1);
      this.Controls.Add(this.label1);
      this.Name = "ConfigParamPropertyControlCheckbox";
      this.Controls.SetChildIndex(this.lblPropName, 0);
      this.Controls.SetChildIndex(this.lblUnit, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.checkBox1, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
