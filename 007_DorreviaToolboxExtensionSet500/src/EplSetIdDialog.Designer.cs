namespace Dorrevia.Toolbox.ExtensionSet500
{
    partial class EplSetIdDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_description = new System.Windows.Forms.Label();
            this.nu_id = new System.Windows.Forms.NumericUpDown();
            this.gb_order = new System.Windows.Forms.GroupBox();
            this.rb_ascending = new System.Windows.Forms.RadioButton();
            this.rb_descending = new System.Windows.Forms.RadioButton();
            this.lbl_error = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).BeginInit();
            this.gb_order.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbl_description
            // 
            this.lbl_description.Location = new System.Drawing.Point(12, 9);
            this.lbl_description.Name = "lbl_description";
            this.lbl_description.Size = new System.Drawing.Size(300, 30);
            this.lbl_description.TabIndex = 0;
            // 
            // nu_id
            // 
            this.nu_id.Location = new System.Drawing.Point(12, 42);
            this.nu_id.Maximum = new decimal(new int[] { 239, 0, 0, 0 });
            this.nu_id.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nu_id.Name = "nu_id";
            this.nu_id.Size = new System.Drawing.Size(80, 20);
            this.nu_id.TabIndex = 1;
            this.nu_id.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nu_id.ValueChanged += new System.EventHandler(this.nu_id_ValueChanged);
            // 
            // gb_order
            // 
            this.gb_order.Controls.Add(this.rb_ascending);
            this.gb_order.Controls.Add(this.rb_descending);
            this.gb_order.Location = new System.Drawing.Point(12, 70);
            this.gb_order.Name = "gb_order";
            this.gb_order.Size = new System.Drawing.Size(300, 46);
            this.gb_order.TabIndex = 2;
            this.gb_order.TabStop = false;
            this.gb_order.Text = "Order";
            // 
            // rb_ascending
            // 
            this.rb_ascending.AutoSize = true;
            this.rb_ascending.Checked = true;
            this.rb_ascending.Location = new System.Drawing.Point(6, 19);
            this.rb_ascending.Name = "rb_ascending";
            this.rb_ascending.Size = new System.Drawing.Size(75, 17);
            this.rb_ascending.TabIndex = 0;
            this.rb_ascending.TabStop = true;
            this.rb_ascending.Text = "Ascending";
            this.rb_ascending.UseVisualStyleBackColor = true;
            this.rb_ascending.CheckedChanged += new System.EventHandler(this.rb_order_CheckedChanged);
            // 
            // rb_descending
            // 
            this.rb_descending.AutoSize = true;
            this.rb_descending.Location = new System.Drawing.Point(120, 19);
            this.rb_descending.Name = "rb_descending";
            this.rb_descending.Size = new System.Drawing.Size(82, 17);
            this.rb_descending.TabIndex = 1;
            this.rb_descending.Text = "Descending";
            this.rb_descending.UseVisualStyleBackColor = true;
            // 
            // lbl_error
            // 
            this.lbl_error.ForeColor = System.Drawing.Color.Red;
            this.lbl_error.Location = new System.Drawing.Point(12, 122);
            this.lbl_error.Name = "lbl_error";
            this.lbl_error.Size = new System.Drawing.Size(300, 30);
            this.lbl_error.TabIndex = 3;
            // 
            // btn_ok
            // 
            this.btn_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_ok.Location = new System.Drawing.Point(156, 158);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 4;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(237, 158);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 5;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // EplSetIdDialog
            // 
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(324, 193);
            this.Controls.Add(this.lbl_description);
            this.Controls.Add(this.nu_id);
            this.Controls.Add(this.gb_order);
            this.Controls.Add(this.lbl_error);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EplSetIdDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Set POWERLINK ID";
            ((System.ComponentModel.ISupportInitialize)(this.nu_id)).EndInit();
            this.gb_order.ResumeLayout(false);
            this.gb_order.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label lbl_description;
        private System.Windows.Forms.NumericUpDown nu_id;
        private System.Windows.Forms.GroupBox gb_order;
        private System.Windows.Forms.RadioButton rb_ascending;
        private System.Windows.Forms.RadioButton rb_descending;
        private System.Windows.Forms.Label lbl_error;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.Button btn_cancel;
    }
}
