/*
 * A WinForms control that shows one drive as a picture, with its device data in a tooltip and a
 * spinner for editing its ID. Setting DeviceInfo loads the stored ID into the spinner. Editing the
 * spinner shows apply and revert buttons whenever the value differs from that stored ID. Apply
 * checks the new ID against sibling controls of the same type and writes it through the bus's ID
 * assignment. It then raises ValueSet. OnPaint draws a vertical line through the control, broken
 * by the picture.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;
using Dorrevia.Toolbox.BusinessLogic.SabControl;
using Dorrevia.Toolbox.Dialogs;
using Dorrevia.Toolbox.ExtensionSet500.Properties;

namespace Dorrevia.Toolbox.ExtensionSet500
{
	public class DriveInstanceVis : UserControl
	{
		/// <summary>
		/// Raised by ApplyId once the ID check passes, whether or not the device accepted the
		/// write; listeners can compare ConfiguredId with CurrentId to tell.
		/// </summary>
		public delegate void ValueSetDelegate(DriveInstanceVis sender, EventArgs e);

		/// <summary>
		/// Static, so every instance draws with the same 2-pixel black pen.
		/// </summary>
		private static Pen linePen = new Pen(Color.Black, 2f);

		private DeviceInfo m_deviceInfo;

		private ToolTip m_tooltip = new ToolTip();

		private IContainer components;

		private PictureBox pictureBox1;

		public NumericUpDown nu_id;

		private Button btn_apply;

		private Button btn_revert;

		public uint LineId
		{
			get;
			set;
		}

		public SabDevice Device
		{
			get;
			set;
		}

		public int DeviceIndex
		{
			get;
			set;
		}

		/// <summary>
		/// The id must lie within 1 to 239, the spinner range, or setting nu_id.Value throws.
		/// </summary>
		public byte ConfiguredId
		{
			get
			{
				return this.m_deviceInfo.Id;
			}
			private set
			{
				// Stored first so the ValueChanged raised by the next line compares against the
				// new id.
				this.m_deviceInfo.Id = value;
				this.nu_id.Value = value;
				this.btn_apply.Visible = false;
				this.btn_revert.Visible = false;
			}
		}

		public DeviceInfo DeviceInfo
		{
			get
			{
				return this.m_deviceInfo;
			}
			set
			{
				// The value must not be null, since value.Id is read at once.
				this.m_deviceInfo = value;
				this.ConfiguredId = value.Id;
				string text = string.Empty;
				if (value.IsValid)
				{
					text = value.ManufactDevNameString + "\nProduct code: " + value.ProductCode
						.ToString() + "\nRev. " + value.RevisionNumber.ToString() + "\nSN: " + value.SerialNumber
						.ToString() + "\nMAC: " + value.MacAddressString;
				}
				else
				{
					text = "Invalid data";
				}
				this.m_tooltip.SetToolTip(this.pictureBox1, text);
			}
		}

		public bool IsDirty
		{
			get
			{
				// Apply is visible exactly when the spinner differs from ConfiguredId, so its
				// visibility serves as the unsaved-change flag.
				return this.btn_apply.Visible;
			}
		}

		public byte CurrentId
		{
			get
			{
				// The cast cannot truncate, since the spinner is bounded to 1..239.
				return (byte)this.nu_id.Value;
			}
		}

		public event ValueSetDelegate ValueSet;

		public DriveInstanceVis()
		{
			this.InitializeComponent();
		}

		private void nu_id_ValueChanged(object sender, EventArgs e)
		{
			// This also runs when ConfiguredId or revert sets the spinner, so those paths end with
			// both buttons hidden.
			if ((byte)this.nu_id.Value == this.ConfiguredId)
			{
				this.btn_apply.Visible = false;
				this.btn_revert.Visible = false;
			}
			else
			{
				this.btn_apply.Visible = true;
				this.btn_revert.Visible = true;
			}
		}

		private void btn_apply_Click(object sender, EventArgs e)
		{
			this.ApplyId();
		}

		public void ApplyId()
		{
			// An ID another drive of the line shows is refused, as the ID dialog refuses it.
			string error = EplSetIdDialog.CheckIds(this.CurrentId, 1, 1, this.Parent.Controls.OfType<DriveInstanceVis>()
				.Where(vis => vis != this).Select(vis => (int)vis.CurrentId).ToList());
			if (error != null)
			{
				MessageBox.Show(this, error, this.ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// A parent is required here.
			this.Parent.Cursor = Cursors.WaitCursor;
			this.SetId((byte)this.nu_id.Value);
			// Re-runs the comparison after the write. On success the stored ID equals the spinner
			// and both buttons hide. On failure the stored ID keeps its old value and both buttons
			// stay visible.
			this.nu_id_ValueChanged(this, EventArgs.Empty);
			if (this.ValueSet != null)
			{
				this.ValueSet(this, new EventArgs());
			}
			this.Parent.Cursor = Cursors.Default;
		}

		private void SetId(byte id)
		{
			// The stored id changes only when SetDeviceId reports success.
			if (SabControl.GetSabControl(this.Device).IdAssignment.SetDeviceId(this.LineId, this.DeviceIndex, id))
			{
				this.m_deviceInfo.Id = id;
			}
		}

		private void btn_revert_Click(object sender, EventArgs e)
		{
			// Setting the spinner here raises ValueChanged, which already hides both buttons; the
			// explicit hides below repeat that.
			this.nu_id.Value = this.ConfiguredId;
			this.btn_apply.Visible = false;
			this.btn_revert.Visible = false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// With the picture at x 3 and 50 wide, the line runs at x 28, from 0 to 10 and from 46
			// down.
			int x = this.pictureBox1.Size.Width / 2 + this.pictureBox1.Location.X;
			int y = 0;
			int y2 = this.pictureBox1.Top;
			int y3 = this.pictureBox1.Bottom;
			// Bottom is in parent coordinates (Top + Height), so for a control at Top 20 the lower
			// line runs to 80, not 60.
			int bottom = this.Bottom;
			e.Graphics.DrawLine(linePen, x, y, x, y2);
			e.Graphics.DrawLine(linePen, x, y3, x, bottom);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The spinner's start value of 239 is set before the ValueChanged handler is attached, so
		/// no handler runs during layout.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DriveInstanceVis));
			this.pictureBox1 = new PictureBox();
			this.nu_id = new NumericUpDown();
			this.btn_apply = new Button();
			this.btn_revert = new Button();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			((ISupportInitialize)this.nu_id).BeginInit();
			this.SuspendLayout();
			this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(3, 10);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(50, 36);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.nu_id.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.nu_id.Location = new Point(60, 19);
			this.nu_id.Maximum = new decimal(new int[4]
			{
				239,
				0,
				0,
				0
			});
			this.nu_id.Minimum = new decimal(new int[4]
			{
				1,
				0,
				0,
				0
			});
			this.nu_id.Name = "nu_id";
			this.nu_id.Size = new Size(41, 20);
			this.nu_id.TabIndex = 3;
			this.nu_id.Value = new decimal(new int[4]
			{
				239,
				0,
				0,
				0
			});
			this.nu_id.ValueChanged += new EventHandler(nu_id_ValueChanged);
			this.btn_apply.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btn_apply.Image = (Image)Resources.accept;
			this.btn_apply.Location = new Point(102, 17);
			this.btn_apply.Name = "btn_apply";
			this.btn_apply.Size = new Size(24, 24);
			this.btn_apply.TabIndex = 4;
			this.btn_apply.UseVisualStyleBackColor = true;
			this.btn_apply.Visible = false;
			this.btn_apply.Click += new EventHandler(btn_apply_Click);
			this.btn_revert.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btn_revert.Image = (Image)resources.GetObject("btn_revert.Image");
			this.btn_revert.Location = new Point(125, 17);
			this.btn_revert.Name = "btn_revert";
			this.btn_revert.Size = new Size(24, 24);
			this.btn_revert.TabIndex = 5;
			this.btn_revert.UseVisualStyleBackColor = true;
			this.btn_revert.Visible = false;
			this.btn_revert.Click += new EventHandler(btn_revert_Click);
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.btn_revert);
			this.Controls.Add(this.btn_apply);
			this.Controls.Add(this.nu_id);
			this.Controls.Add(this.pictureBox1);
			this.Name = "DriveInstanceVis";
			this.Size = new Size(151, 60);
			((ISupportInitialize)this.pictureBox1).EndInit();
			((ISupportInitialize)this.nu_id).EndInit();
			this.ResumeLayout(false);
		}
	}
}
