using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace USBtoI2C
{
    /// <summary>
    /// Help > About: the program's name, version and copyright, read from the assembly.
    /// </summary>
    public class AboutBox : Form
    {
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private Button okButton;

        public AboutBox()
        {
            // Must come first: it creates the labels written below, which are null until then.
            InitializeComponent();

            Assembly assembly = Assembly.GetExecutingAssembly();
            string product = GetAttribute<AssemblyProductAttribute>(assembly, a => a.Product);
            if (product == "")
                product = assembly.GetName().Name;
            string copyright = GetAttribute<AssemblyCopyrightAttribute>(assembly, a => a.Copyright);
            if (copyright == "")
                copyright = "No copyright notice";

            Text = "About " + product;
            labelProductName.Text = product;
            labelVersion.Text = "Version " + assembly.GetName().Version;
            labelCopyright.Text = copyright;
        }

        private static string GetAttribute<T>(Assembly assembly, Func<T, string> value) where T : Attribute
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(T), false);
            if (attributes.Length == 0)
                return "";
            // Only the first attribute found is used, so callers need to test for "" alone.
            return value((T)attributes[0]) ?? "";
        }

        private void InitializeComponent()
        {
            labelProductName = new Label();
            labelVersion = new Label();
            labelCopyright = new Label();
            okButton = new Button();
            SuspendLayout();

            labelProductName.AutoSize = true;
            labelProductName.Font = new Font(Font, FontStyle.Bold);
            labelProductName.Location = new Point(12, 15);

            labelVersion.AutoSize = true;
            labelVersion.Location = new Point(12, 40);

            labelCopyright.AutoSize = true;
            labelCopyright.Location = new Point(12, 62);

            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(207, 92);
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 0;

            AcceptButton = okButton;
            CancelButton = okButton;
            ClientSize = new Size(294, 127);
            Controls.Add(labelProductName);
            Controls.Add(labelVersion);
            Controls.Add(labelCopyright);
            Controls.Add(okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            ResumeLayout(false);
            PerformLayout();
        }
    }
}
