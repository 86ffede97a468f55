/*
 * A WinForms base control that shows one configuration parameter as a name label, a unit label and
 * an info button, and keeps itself in step with a ParamConfigurationProperty. The constructor
 * subscribes to the parameter's value, value-state and state events. The Load handler replays the
 * current values through the same virtual handlers, so subclasses draw them by overriding
 * ParameterValue and the two state hooks. OnControlValueChanged maps a sender control's label and
 * ParameterName to a set of group flags, then shows or hides this control, and sometimes its
 * grandparent panel, depending on whether its Attributes share a flag with that set.
 */
using Dorrevia.Common.ConfigurationParameter.ConfigParam;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1.ConfigParamControls
{
    public class ConfigParamPropertyControl : UserControl
    {
        /// <summary>
        /// Backing flag for Concealed, read again by InfoString.
        /// </summary>
        private bool m_concealed;
        protected readonly ParamConfigurationProperty m_parameter;
        private IContainer components;
        protected Label lblPropName;
        protected Label lblUnit;
        private Button btnInfo;
        /// <summary>
        /// Grandparent container names that are shown or hidden together with this control when the
        /// sender is labelled "Feedback Type".
        /// </summary>
        private string[] parentBoxes = new string[] { "UtoF", "BissB", "BissC", "SSI", "EnDat_01_02", "EnDat_21_22" };

        public event EventHandler ValueChanged;

        public event EventHandler VisibilityChanged;

        /// <summary>
        /// When set, this action replaces all visibility logic for senders labelled "Feedback Type"
        /// or "Motor Thermal Sensor Type".
        /// </summary>
        public System.Action OnControlValueChangedAction;
        /// <summary>
        /// Empty in the base class; OnControlValueChanged lowercases the sender's value and matches
        /// group rules against it.
        /// </summary>
        public virtual string ParameterName { get; } = "";

        public ConfigParamPropertyControl(ParamConfigurationProperty parameter)
        {
            this.InitializeComponent();
            this.m_parameter = parameter;
            // The parameterless constructor passes null, leaving the control unbound; the Load
            // handler makes the same check.
            if (this.m_parameter == null)
                return;
            // The events are routed through virtual methods, so subclasses react by overriding
            // them rather than subscribing themselves.
            this.m_parameter.ValueUpdated += (ParamConfigurationPropertyValueUpdated)(s => this.OnPropertyValueUpdated(s));
            this.m_parameter.ValueStateUpdated += (ParamConfigurationPropertyValueStateUpdated)(state => this.OnPropertyValueStateUpdated(state));
            this.m_parameter.StateChanged += (ParamConfigurationPropertyStateChanged)(state => this.OnPropertyStateChanged(state));
        }

        public ConfigParamPropertyControl()
          : this((ParamConfigurationProperty)null)
        {
        }

        public void OnValueChanged(EventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler eventHandler = this.ValueChanged;
            if (eventHandler == null)
                return;
            eventHandler((object)this, e);
        }

        public enumConfigOptionsAttributesParam Attributes { get; set; }

        /// <summary>
        /// Setting true italicises the name label; the flag also adds a not-editable notice to
        /// InfoString.
        /// </summary>
        public virtual bool Concealed
        {
            get
            {
                return this.m_concealed;
            }
            set
            {
                this.m_concealed = value;
                if (!value)
                    return;
                this.lblPropName.Font = new Font(this.lblPropName.Font, FontStyle.Italic);
            }
        }

        public string ControlName
        {
            get
            {
                return this.lblPropName.Text;
            }
            set
            {
                this.lblPropName.Text = value;
            }
        }

        /// <summary>
        /// Subclasses must override both accessors, because OnPropertyValueUpdated and the Load
        /// handler write values through the setter.
        /// </summary>
        public virtual string ParameterValue
        {
            get
            {
                throw new Exception("Base class should not be instantiated.");
            }
            set
            {
                throw new Exception("Base class should not be instantiated.");
            }
        }

        public string Unit
        {
            get
            {
                return this.lblUnit.Text;
            }
            set
            {
                this.lblUnit.Text = value;
            }
        }

        public string Description { get; set; }

        public string InfoString
        {
            get
            {
                string description = this.Description;
                // For example, Description "Max speed" on a concealed control becomes "Max speed",
                // a blank line, then the notice.
                if (this.Concealed)
                    description += "\n\nThis parameter is not user-editable.";
                return description;
            }
        }

        private void btnInfo_Click(object sender, EventArgs e)
        {
            // The owning form is the dialog owner, and the label text is used as the dialog's
            // title.
            MessageBox.Show((IWin32Window)this.ParentForm, this.InfoString, this.ControlName, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        protected virtual void OnPropertyValueUpdated(string value)
        {
            // Off the UI thread, the same method is queued again on the control's thread without
            // waiting, and that call sets the value.
            if (this.InvokeRequired)
                this.BeginInvoke((Delegate)new MethodInvoker((() => this.OnPropertyValueUpdated(value))));
            else
                this.ParameterValue = value;
        }

        /// <summary>
        /// Empty hook that subclasses can override; the Load handler also calls it with the current
        /// state.
        /// </summary>
        protected virtual void OnPropertyStateChanged(ParamConfigurationState state)
        {
        }

        protected virtual void OnPropertyValueStateUpdated(ParamConfigurationValueState state)
        {
        }

        public void OnControlValueChanged(object sender, EventArgs args)
        {
            // The sender is the control whose value changed: its label text selects the case
            // below, and its ParameterName supplies the flags.
            var cpp = sender as ConfigParamPropertyControl;
            string name = cpp.ControlName;
            string paramVal = cpp.ParameterName.ToLower();

            if (OnControlValueChangedAction != null && (name.Equals("Feedback Type") || name.Equals("Motor Thermal Sensor Type")))
            {
                OnControlValueChangedAction();
                return;
            }

            // Starts with no flags. A sender label matching no case leaves it at zero, which hides
            // this control whenever its Attributes include any flag above 1.
            enumConfigOptionsAttributesParam result = 0;
            switch (name)
            {
                // Any value other than exactly "pmm" maps to FirstGroup.
                case "Motor Type":

                    if (!paramVal.Equals("pmm"))
                    {
                        result = enumConfigOptionsAttributesParam.FirstGroup;
                    }
                    else
                    {
                        result = enumConfigOptionsAttributesParam.SecondGroup;
                    }
                    break;

                // The tests are substring matches that add up. For example, "endat21" sets both
                // FifthGroup and EighthGroup, and "hiperface dsl" sets FifthGroup and
                // Encoder11VGroup.
                case "Feedback Type":
                    if (paramVal.Contains("biss-c"))
                    {
                        result |= enumConfigOptionsAttributesParam.SecondGroup;
                    }
                    if (paramVal.Contains("resolver"))
                    {
                        result |= enumConfigOptionsAttributesParam.FirstGroup;
                    }
                    if (paramVal.Contains("open loop u/f"))
                    {
                        result |= enumConfigOptionsAttributesParam.ThirdGroup;
                    }
                    if (paramVal.Contains("biss-b"))
                    {
                        result |= enumConfigOptionsAttributesParam.FourthGroup;
                    }
                    if (paramVal.Contains("hiperface dsl") || paramVal.Contains("endat21"))
                    {
                        result |= enumConfigOptionsAttributesParam.FifthGroup;
                    }
                    if (paramVal.Contains("ssi"))
                    {
                        result |= enumConfigOptionsAttributesParam.SixthGroup;
                    }
                    if (paramVal.Contains("endat01"))
                    {
                        result |= enumConfigOptionsAttributesParam.SeventhGroup;
                    }
                    if (paramVal.Contains("endat21"))
                    {
                        result |= enumConfigOptionsAttributesParam.EighthGroup;
                    }
                    if (paramVal.Contains("sincos"))
                    {
                        result |= enumConfigOptionsAttributesParam.NinthGroup;
                    }
                    if (paramVal.Contains("hiperface") || paramVal.Contains("11"))
                    {
                        result |= enumConfigOptionsAttributesParam.Encoder11VGroup;
                    }
                    
                    // Visibility set here is only provisional: the loop below overwrites it if
                    // Attributes contain any flag above 1.
                    if (this.Name == "numericTextBox_FeedbackOffset")
                    {
                        if (paramVal.Contains("open loop fc-sfoc") || paramVal.Contains("open loop u/f"))
                        {
                            this.Visible = false;
                        }
                        else
                        {
                            this.Visible = true;
                        }

                    }

                    break;

                case "Thermal Sensor Type":
                    // "no sensor" must match exactly, while "ptc" may appear anywhere in the
                    // value.
                    if (paramVal.Equals("no sensor") || paramVal.Contains("ptc"))
                    {
                        result |= enumConfigOptionsAttributesParam.SecondGroup;
                    }
                    break;

                case "Encoder Type":
                    // BiSS values here must match exactly, unlike the substring tests in the
                    // feedback case.
                    if (paramVal.Equals("biss-c"))
                    {
                        result |= enumConfigOptionsAttributesParam.SecondGroup;
                    }
                    if (paramVal.Equals("biss-b"))
                    {
                        result |= enumConfigOptionsAttributesParam.FourthGroup;
                    }
                    if (paramVal.Contains("ssi"))
                    {
                        result |= enumConfigOptionsAttributesParam.SixthGroup;
                    }
                    break;
            }

            // Each enum value is tested as an int, and values of 1 or less are skipped. The
            // control stays visible if any of its Attributes flags is in result. Otherwise the
            // last flag tested hides it, and VisibilityChanged fires once per flag tested.
            foreach (int val in System.Enum.GetValues(typeof(enumConfigOptionsAttributesParam)))
            {
                if (val > 1)
                {
                    if ((Attributes & (enumConfigOptionsAttributesParam)val) == (enumConfigOptionsAttributesParam)val)
                    {
                        // This assumes a grandparent exists; that panel follows the same flag test
                        // when its name is one of parentBoxes.
                        if (name == "Feedback Type" && parentBoxes.Any(s => this.Parent.Parent.Name == s))
                        {
                            this.Parent.Parent.Visible = (result & (enumConfigOptionsAttributesParam)val) > 0;

                        }
                        this.Visible = (result & (enumConfigOptionsAttributesParam)val) > 0;
                        VisibilityChanged?.Invoke(this, new EventArgs());
                        if (this.Visible == true)
                            break;
                    }
                }

            }
        }

        /// <summary>
        /// Replays the parameter's current value, value state and state once the control loads,
        /// because the events only report later changes.
        /// </summary>
        private void ConfigParamPropertyControl_Load(object sender, EventArgs e)
        {
            if (this.m_parameter == null)
                return;
            this.OnPropertyValueUpdated(this.m_parameter.Value);
            this.OnPropertyValueStateUpdated(this.m_parameter.ValueState);
            this.OnPropertyStateChanged(this.m_parameter.State);
        }

        protected override void Dispose(bool disposing)
        {
            // Frees the designer's component container, if one was created, before the base class
            // releases the control.
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblPropName = new System.Windows.Forms.Label();
            this.lblUnit = new System.Windows.Forms.Label();
            this.btnInfo = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPropName
            // 
            this.lblPropName.Location = new System.Drawing.Point(3, 0);
            this.lblPropName.Name = "lblPropName";
            this.lblPropName.Size = new System.Drawing.Size(128, 36);
            this.lblPropName.TabIndex = 0;
            this.lblPropName.Text = "Property name";
            this.lblPropName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblUnit
            // 
            this.lblUnit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUnit.Location = new System.Drawing.Point(263, 0);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(49, 36);
            this.lblUnit.TabIndex = 1;
            this.lblUnit.Text = "unit";
            this.lblUnit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnInfo
            // 
            this.btnInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInfo.AutoSize = true;
            this.btnInfo.FlatAppearance.BorderSize = 0;
            this.btnInfo.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnInfo.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnInfo.Image = global::Dorrevia.Toolbox.ExtensionSet1.Properties.Resources.info;
            this.btnInfo.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnInfo.Location = new System.Drawing.Point(313, 6);
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.Size = new System.Drawing.Size(24, 25);
            this.btnInfo.TabIndex = 2;
            this.btnInfo.UseVisualStyleBackColor = true;
            this.btnInfo.Click += new System.EventHandler(this.btnInfo_Click);
            // 
            // ConfigParamPropertyControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnInfo);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.lblPropName);
            this.Name = "ConfigParamPropertyControl";
            this.Size = new System.Drawing.Size(340, 35);
            this.Load += new System.EventHandler(this.ConfigParamPropertyControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
