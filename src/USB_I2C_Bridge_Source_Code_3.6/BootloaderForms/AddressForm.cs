using System;
using System.Drawing;
using System.Windows.Forms;

namespace USBtoI2C
{
    /// <summary>
    /// Asks for the 7-bit I2C address (00-7F, hex) a .dld file is converted for.
    /// Shown with ShowDialog: OK or Cancel; GetCurrentAddress gives the chosen address.
    /// </summary>
    public class AddressForm : Form
    {
        private Label labelAddress;
        private NumericUpDown numericUpDownAddress;
        private Button buttonOk;
        private Button buttonCancel;

        public AddressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The address last chosen, 0x00-0x7F.
        /// </summary>
        public byte GetCurrentAddress()
        {
            return (byte)numericUpDownAddress.Value;
        }

        private void InitializeComponent()
        {
            labelAddress = new Label();
            numericUpDownAddress = new NumericUpDown();
            buttonOk = new Button();
            buttonCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)numericUpDownAddress).BeginInit();
            SuspendLayout();

            labelAddress.AutoSize = true;
            labelAddress.Location = new Point(12, 16);
            labelAddress.Text = "I2C slave address (hex, 7-bit):";

            numericUpDownAddress.Hexadecimal = true;
            numericUpDownAddress.Minimum = 0x00;
            numericUpDownAddress.Maximum = 0x7F;
            numericUpDownAddress.Location = new Point(190, 13);
            numericUpDownAddress.Size = new Size(56, 20);
            numericUpDownAddress.TabIndex = 0;

            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Location = new Point(90, 48);
            buttonOk.Size = new Size(75, 23);
            buttonOk.TabIndex = 1;

            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(171, 48);
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 2;

            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new Size(258, 83);
            Controls.Add(labelAddress);
            Controls.Add(numericUpDownAddress);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "I2C Address";

            ((System.ComponentModel.ISupportInitialize)numericUpDownAddress).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
