namespace USBtoI2C
{
    partial class I2CBLForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(I2CBLForm));
            this.buttonFName = new System.Windows.Forms.Button();
            this.panel = new System.Windows.Forms.Panel();
            this.labelFPath = new System.Windows.Forms.Label();
            this.labelAddress = new System.Windows.Forms.Label();
            this.cbAddress = new System.Windows.Forms.ComboBox();
            this.pbDownload = new System.Windows.Forms.ProgressBar();
            this.bDownload = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tsLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsLabelStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.openBootloaderDialog = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.rbOff = new System.Windows.Forms.RadioButton();
            this.labelFPresent = new System.Windows.Forms.Label();
            this.rbOn = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.TimerUpdateStatus = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonFName
            // 
            this.buttonFName.Location = new System.Drawing.Point(327, 64);
            this.buttonFName.Name = "buttonFName";
            this.buttonFName.Size = new System.Drawing.Size(86, 23);
            this.buttonFName.TabIndex = 0;
            this.buttonFName.Text = "File Name";
            this.buttonFName.UseVisualStyleBackColor = true;
            this.buttonFName.Click += new System.EventHandler(this.buttonFName_Click);
            // 
            // panel
            // 
            this.panel.AutoScroll = true;
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel.Controls.Add(this.labelFPath);
            this.panel.Location = new System.Drawing.Point(107, 19);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(305, 39);
            this.panel.TabIndex = 1;
            // 
            // labelFPath
            // 
            this.labelFPath.AutoSize = true;
            this.labelFPath.Location = new System.Drawing.Point(1, 4);
            this.labelFPath.Margin = new System.Windows.Forms.Padding(0);
            this.labelFPath.Name = "labelFPath";
            this.labelFPath.Size = new System.Drawing.Size(405, 13);
            this.labelFPath.TabIndex = 0;
            this.labelFPath.Text = "C:\\Documents and Settings\\Engeneer\\Ìîè äîêóìåíòû\\My Received Files\\test.dld";
            // 
            // labelAddress
            // 
            this.labelAddress.AutoSize = true;
            this.labelAddress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelAddress.Location = new System.Drawing.Point(12, 89);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(48, 13);
            this.labelAddress.TabIndex = 2;
            this.labelAddress.Text = "Address:";
            // 
            // cbAddress
            // 
            this.cbAddress.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAddress.FormattingEnabled = true;
            this.cbAddress.Location = new System.Drawing.Point(105, 89);
            this.cbAddress.Name = "cbAddress";
            this.cbAddress.Size = new System.Drawing.Size(56, 21);
            this.cbAddress.TabIndex = 3;
            // 
            // pbDownload
            // 
            this.pbDownload.Location = new System.Drawing.Point(12, 140);
            this.pbDownload.Name = "pbDownload";
            this.pbDownload.Size = new System.Drawing.Size(321, 23);
            this.pbDownload.TabIndex = 5;
            this.pbDownload.Value = 100;
            // 
            // bDownload
            // 
            this.bDownload.Location = new System.Drawing.Point(339, 140);
            this.bDownload.Name = "bDownload";
            this.bDownload.Size = new System.Drawing.Size(86, 23);
            this.bDownload.TabIndex = 6;
            this.bDownload.Text = "Download";
            this.bDownload.UseVisualStyleBackColor = true;
            this.bDownload.Click += new System.EventHandler(this.bDownload_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsLabel,
            this.tsLabelStatus});
            this.statusStrip.Location = new System.Drawing.Point(0, 169);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(438, 22);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 7;
            this.statusStrip.Text = "statusStrip1";
            // 
            // tsLabel
            // 
            this.tsLabel.Name = "tsLabel";
            this.tsLabel.Size = new System.Drawing.Size(362, 17);
            this.tsLabel.Spring = true;
            this.tsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tsLabelStatus
            // 
            this.tsLabelStatus.AutoSize = false;
            this.tsLabelStatus.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.tsLabelStatus.BorderStyle = System.Windows.Forms.Border3DStyle.Sunken;
            this.tsLabelStatus.Margin = new System.Windows.Forms.Padding(0, 3, 1, 2);
            this.tsLabelStatus.Name = "tsLabelStatus";
            this.tsLabelStatus.Size = new System.Drawing.Size(60, 17);
            this.tsLabelStatus.Paint += new System.Windows.Forms.PaintEventHandler(this.tsLabelStatus_Paint);
            // 
            // openBootloaderDialog
            // 
            this.openBootloaderDialog.Filter = "DLD Files (*.dld)|*.dld";
            this.openBootloaderDialog.Title = "Open";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.rbOff);
            this.groupBox1.Controls.Add(this.labelFPresent);
            this.groupBox1.Controls.Add(this.rbOn);
            this.groupBox1.Controls.Add(this.panel);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.buttonFName);
            this.groupBox1.Controls.Add(this.labelAddress);
            this.groupBox1.Controls.Add(this.cbAddress);
            this.groupBox1.Location = new System.Drawing.Point(12, 10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(417, 120);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Bootloader settings";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(12, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 12;
            this.label2.Text = "File Name:";
            // 
            // rbOff
            // 
            this.rbOff.AutoSize = true;
            this.rbOff.Location = new System.Drawing.Point(146, 66);
            this.rbOff.Name = "rbOff";
            this.rbOff.Size = new System.Drawing.Size(39, 17);
            this.rbOff.TabIndex = 11;
            this.rbOff.Text = "Off";
            this.toolTip.SetToolTip(this.rbOff, "Requires user to specify I2C slave address manully.\r\nTypically necessary when there are some slave devices on I2C bus.");
            this.rbOff.UseVisualStyleBackColor = true;
            this.rbOff.CheckedChanged += new System.EventHandler(this.rbOff_CheckedChanged);
            // 
            // labelFPresent
            // 
            this.labelFPresent.AutoSize = true;
            this.labelFPresent.ForeColor = System.Drawing.Color.Red;
            this.labelFPresent.Location = new System.Drawing.Point(12, 42);
            this.labelFPresent.Name = "labelFPresent";
            this.labelFPresent.Size = new System.Drawing.Size(89, 13);
            this.labelFPresent.TabIndex = 5;
            this.labelFPresent.Text = "File is not present";
            // 
            // rbOn
            // 
            this.rbOn.AutoSize = true;
            this.rbOn.Checked = true;
            this.rbOn.Location = new System.Drawing.Point(105, 66);
            this.rbOn.Name = "rbOn";
            this.rbOn.Size = new System.Drawing.Size(39, 17);
            this.rbOn.TabIndex = 10;
            this.rbOn.TabStop = true;
            this.rbOn.Text = "On";
            this.toolTip.SetToolTip(this.rbOn, "If there is one I2C slave on the bus, then DLD file is downloaded there automatically");
            this.rbOn.UseVisualStyleBackColor = true;
            this.rbOn.CheckedChanged += new System.EventHandler(this.rbOn_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(12, 66);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(76, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Autodetection:";
            // 
            // TimerUpdateStatus
            // 
            this.TimerUpdateStatus.Interval = 350;
            this.TimerUpdateStatus.Tick += new System.EventHandler(this.TimerUpdate_Status);
            // 
            // I2CBLForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(438, 191);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.bDownload);
            this.Controls.Add(this.pbDownload);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(446, 225);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(446, 225);
            this.Name = "I2CBLForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "I2C Bootloader";
            this.Load += new System.EventHandler(this.I2CBLForm_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.I2CBLForm_FormClosed);
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonFName;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Label labelFPath;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.ComboBox cbAddress;
        private System.Windows.Forms.ProgressBar pbDownload;
        private System.Windows.Forms.Button bDownload;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel tsLabel;
        private System.Windows.Forms.ToolStripStatusLabel tsLabelStatus;
        private System.Windows.Forms.OpenFileDialog openBootloaderDialog;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelFPresent;
        private System.Windows.Forms.Timer TimerUpdateStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rbOff;
        private System.Windows.Forms.RadioButton rbOn;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
