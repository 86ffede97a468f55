/*
 * Hosts a WinForms CheckBox drawn as a push button so it can sit on a ToolStrip or StatusStrip as
 * a toggle. Checked reads and writes the hosted box. The box's CheckStateChanged is re-raised as
 * this item's own event for as long as the host keeps the control subscribed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Dorrevia.Toolbox.CurveEditor2
{
    [DesignerCategory("code")]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]

    public class ToolStripCheckBox : ToolStripControlHost
    {
        public ToolStripCheckBox()
            : base(CreateControlInstance())
        {
        }

        public CheckBox CheckBox
        {
            get
            {
                return Control as CheckBox;
            }
        }

        /// <summary>
        /// Button appearance together with AutoCheck makes each click flip the state, like a toggle
        /// button.
        /// </summary>
        static Control CreateControlInstance() => new CheckBox()
        {
            AutoSize = true,
            AutoCheck = true,
            Appearance = Appearance.Button,
            TextAlign = ContentAlignment.MiddleCenter
        };


        public bool Checked
        {
            get
            {
                return this.CheckBox.Checked;
            }
            set { this.CheckBox.Checked = value; }
        }

        /// <summary>
        /// ToolStripControlHost calls these two methods to hook and unhook the hosted control's
        /// events. The -= succeeds with a new delegate because delegates to the same method on the
        /// same instance compare equal.
        /// </summary>
        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            (control as CheckBox).CheckStateChanged += new EventHandler(checkBox_CheckStateChanged);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            (control as CheckBox).CheckStateChanged -= new EventHandler(checkBox_CheckStateChanged);
        }

        /// <summary>
        /// The CheckBox stays the sender. Assigning Checked to a different value also reaches
        /// subscribers through this path.
        /// </summary>
        private void checkBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (CheckStateChanged != null)
            {
                CheckStateChanged(sender, e);
            }
        }

        public event EventHandler CheckStateChanged;
    }
}
