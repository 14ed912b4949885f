using System;
using System.Drawing;
using System.Windows.Forms;

namespace USBtoI2C
{
    /// <summary>
    /// Asks for the 7-bit I2C address (00-7F, listed in hex) a .dld file is converted for.
    /// Shown with ShowDialog: OK or Cancel; GetCurrentAddress gives the chosen address.
    /// </summary>
    public class AddressForm : Form
    {
        private Label labelAddress;
        private ComboBox cbAddress;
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
            // The items are 00 to 7F in order, so the index is the address itself: item "2A" is
            // index 0x2A. The drop-down list starts at index 0 and no item is removed, so the
            // index is never -1.
            return (byte)cbAddress.SelectedIndex;
        }

        /// <summary>
        /// The form is kept and shown again: each time it opens, the address list has the focus.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                ActiveControl = cbAddress;
        }

        private void InitializeComponent()
        {
            labelAddress = new Label();
            cbAddress = new ComboBox();
            buttonOk = new Button();
            buttonCancel = new Button();
            SuspendLayout();

            labelAddress.AutoSize = true;
            labelAddress.Location = new Point(12, 16);
            labelAddress.Text = "I2C slave address (hex, 7-bit):";

            cbAddress.DropDownStyle = ComboBoxStyle.DropDownList;
            for (int i = 0; i <= 0x7F; i++)
                cbAddress.Items.Add(i.ToString("X2"));
            cbAddress.SelectedIndex = 0;
            cbAddress.Location = new Point(190, 13);
            cbAddress.Size = new Size(56, 21);
            cbAddress.TabIndex = 0;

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
            Controls.Add(cbAddress);
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "I2C Address";

            ResumeLayout(false);
            PerformLayout();
        }
    }
}
