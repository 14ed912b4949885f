/*
 * Exports a chart and its logged data, either as a picture (bitmap or enhanced metafile) from the
 * Picture tab or as delimited text, XML, an HTML table or an Excel workbook from the Data tab.
 * Before use, the caller supplies the chart, log and configuration through SetChart, SetLog and
 * SetGVarStruct, then calls InitSeriesData and SetWidthHeight, which read them. The Copy, Save and
 * Send buttons each branch on the active tab. Picture paths first gather options into the shared
 * bmpParams through GetPictureParams, and data paths into the shared Params through
 * GetSaveDataParams. The result then goes to the clipboard, to a chosen file, or to a fixed file
 * in the user folder that is passed to EmailController.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;

namespace USBtoI2C
{
    /// <summary>
    /// Summary description for ExportDialog.
    /// </summary>
    public class ExportDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Names the active top-level tab. GetTabMode maps index 1 to DATA and every other index to
        /// PICTURE, so it does not return NONE.
        /// </summary>
        public enum TabMode
        {
            PICTURE,
            DATA,
            NONE
        }
        private enum edMode
        {
            SAVE,
            COPY,
            SEND,
            CLOSE,
            NONE
        }
        /// <summary>
        /// Win32 calls used by SaveEmfToFile. CopyEnhMetaFile writes the metafile behind hemfSrc to
        /// the file lpszFile and returns a new handle, which DeleteEnhMetaFile must release.
        /// </summary>
        [DllImport("gdi32.dll")] private static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, string lpszFile);
        [DllImport("gdi32.dll")] private static extern bool DeleteEnhMetaFile(IntPtr hemf);
        /// <summary>
        /// Chosen through listBoxFormat: index 0 is BITMAP and index 1 is METAFILE (see
        /// GetPictureFormat).
        /// </summary>
        public enum PictureFormat
        {
            BITMAP,
            METAFILE
        }
        /// <summary>
        /// Chosen by GetDataFormat from the four radio buttons. NONE results only when no radio
        /// button is checked. EXCEL can be saved or sent but not copied.
        /// </summary>
        public enum DataFormat
        {
            TEXT,
            XML,
            HTML,
            EXCEL,
            NONE
        }
        /// <summary>
        /// Data-export options that GetSaveDataParams fills in place. A Delimiter or Quote of '\0'
        /// means "none". indexes holds variable indices into g_VarStruct.VarSettings, in the order
        /// of the series combo box.
        /// </summary>
        public class SaveParams
        {
            /// <summary>
            /// When true, text export adds a leading "Index" header column and starts each row with
            /// its zero-based row number.
            /// </summary>
            public bool pointIndex;
	        public bool Header;
	        public string DelimiterName;
	        public char Delimiter;
	        public char Quote;
            /// <summary>
            /// Resized by GetSaveDataParams to one entry when a single series is selected, or to
            /// all listed series when "(all)" is selected. An empty array yields rows with only X
            /// (and index) values.
            /// </summary>
            public int[] indexes;
        }
        /// <summary>
        /// Picture-export options. width and height are pixel sizes. pixelFormat selects the bitmap
        /// conversion, fMonochrome forces grayscale and ignores pixelFormat, and fEnhanced picks
        /// EmfPlusDual over EmfOnly for metafiles.
        /// </summary>
        public class PictureParams
        {
            public int width;
            public int height;
            public PixelFormat pixelFormat;
            public bool fMonochrome;
            public bool fEnhanced;
        }
        private System.Windows.Forms.TabControl  tabControlExportDialog;
		private System.Windows.Forms.TabPage     tabPagePicture;
		private System.Windows.Forms.TabPage     tabPageNative;
		private System.Windows.Forms.TabPage     tabPageData;

		private System.Windows.Forms.GroupBox    groupBoxFormat;
		private System.Windows.Forms.ListBox     listBoxFormat;

		private System.Windows.Forms.TabControl  tabControl1;
		private System.Windows.Forms.TabPage     tabPageSize;
		private System.Windows.Forms.Button      buttonCopy;
		private System.Windows.Forms.Button      buttonSave;
		private System.Windows.Forms.Button      buttonSend;
		private System.Windows.Forms.Button      buttonClose;

		private System.Windows.Forms.CheckBox    checkBoxRatio;
		private System.Windows.Forms.Label       labelHeight;
		private System.Windows.Forms.Label       labelWidth;
		private System.Windows.Forms.NumericUpDown numericUpDownHeight;
		private System.Windows.Forms.NumericUpDown numericUpDownWidth;
		private System.Windows.Forms.CheckBox    checkBoxFileSize;
		private System.Windows.Forms.CheckBox    checkBoxIncSerData;
		private System.Windows.Forms.ComboBox    comboBoxFormat;
		private System.Windows.Forms.Label       label2;
		private System.Windows.Forms.Label       labelSize;
		private System.Windows.Forms.GroupBox    groupBoxDataFormat;
		private System.Windows.Forms.ComboBox    comboBoxSeries;
		private System.Windows.Forms.Label       labelSeries;
		private System.Windows.Forms.RadioButton radioButtonExcel;
		private System.Windows.Forms.RadioButton radioButtonHTMLTable;
		private System.Windows.Forms.RadioButton radioButtonXML;
		private System.Windows.Forms.RadioButton radioButtonText;
		private System.Windows.Forms.GroupBox    groupBoxInclude;
		private System.Windows.Forms.CheckBox    checkBoxPointColors;
		private System.Windows.Forms.CheckBox    checkBoxHeader;
		private System.Windows.Forms.CheckBox    checkBoxPointLabels;
		private System.Windows.Forms.CheckBox    checkBoxPointIndex;
		private System.Windows.Forms.Label       labelDelimiter;
		private System.Windows.Forms.ComboBox    comboBoxDelimiter;
		private System.Windows.Forms.TextBox     textBox2;
		private System.Windows.Forms.TextBox     textBox1;
		private System.Windows.Forms.Label       labelTextQuotes;
		private System.Windows.Forms.TabPage     tabPageOptions;
		private System.Windows.Forms.CheckBox    checkBoxEnhanced;
		private System.Windows.Forms.CheckBox    checkBoxMonochrome;
		private System.Windows.Forms.ComboBox    comboBoxColor;
		private System.Windows.Forms.Label       labelColors;
        private System.Windows.Forms.SaveFileDialog saveExportDialog;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer  components = null;
        /// <summary>
        /// Chart width divided by chart height, set by SetWidthHeight. ProcessWidth and
        /// ProcessHeight use it to keep the aspect ratio. It stays 0 until SetWidthHeight runs.
        /// </summary>
        private double              ratio = 0;
        /// <summary>
        /// One shared instance that GetSaveDataParams overwrites field by field on every data
        /// export, so its values come from the latest export only.
        /// </summary>
        private SaveParams          Params = new SaveParams();
        /// <summary>
        /// One shared instance, rewritten in full by each GetPictureParams call and returned by it.
        /// Callers that change the returned object change this field.
        /// </summary>
        private PictureParams       bmpParams = new PictureParams();
        /// <summary>
        /// Converts a rendered bitmap to a lower bit depth or to grayscale. It needs the palettes
        /// that the constructor loads.
        /// </summary>
        private BitmapConverter     bmpConverter;
        /// <summary>
        /// Scratch buffer for SaveText, which clears it at the start of each call. Starting at a
        /// capacity of 5000 avoids early regrowth on small logs.
        /// </summary>
        private StringBuilder       sb = new StringBuilder(5000);
        private Chart.Chart         chart = null;
        private Log                 logSystem = null;
        private ConfigData          g_VarStruct = null;


        /// <summary>
        /// Selects the first entry of both combo boxes, so the colour depth starts at "Default" and
        /// the delimiter at "Space". It then loads the palettes from the embedded resource before
        /// any bitmap conversion can run.
        /// </summary>
        public ExportDialog()
		{
			 // Required for Windows Form Designer support
			InitializeComponent();
            comboBoxColor.SelectedIndex = 0;
            comboBoxDelimiter.SelectedIndex = 0;
            bmpConverter = new BitmapConverter();
            bmpConverter.LoadAllXMLPaletters(USBtoI2C.Properties.Resources.paletters);

            
		}
        /// <summary>
        /// Shows only the options that apply to the picture format. Bitmap (index 0) shows colour
        /// depth and monochrome; metafile (index 1) shows only the enhanced flag. Any other index
        /// leaves visibility as it was.
        /// </summary>
        private void listBoxFormat_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (listBoxFormat.SelectedIndex == 0)
            {
                this.labelColors.Visible = true;
                this.comboBoxColor.Visible = true;
                this.checkBoxMonochrome.Visible = true;
                this.checkBoxEnhanced.Visible = false;
            }
            if (listBoxFormat.SelectedIndex == 1)
            {
                this.labelColors.Visible = false;
                this.comboBoxColor.Visible = false;
                this.checkBoxMonochrome.Visible = false;
                this.checkBoxEnhanced.Visible = true;
            }
            
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabControlExportDialog = new System.Windows.Forms.TabControl();
            this.tabPagePicture = new System.Windows.Forms.TabPage();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageOptions = new System.Windows.Forms.TabPage();
            this.checkBoxEnhanced = new System.Windows.Forms.CheckBox();
            this.checkBoxMonochrome = new System.Windows.Forms.CheckBox();
            this.comboBoxColor = new System.Windows.Forms.ComboBox();
            this.labelColors = new System.Windows.Forms.Label();
            this.tabPageSize = new System.Windows.Forms.TabPage();
            this.numericUpDownHeight = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownWidth = new System.Windows.Forms.NumericUpDown();
            this.checkBoxRatio = new System.Windows.Forms.CheckBox();
            this.labelHeight = new System.Windows.Forms.Label();
            this.labelWidth = new System.Windows.Forms.Label();
            this.groupBoxFormat = new System.Windows.Forms.GroupBox();
            this.listBoxFormat = new System.Windows.Forms.ListBox();
            this.tabPageData = new System.Windows.Forms.TabPage();
            this.labelTextQuotes = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.comboBoxDelimiter = new System.Windows.Forms.ComboBox();
            this.labelDelimiter = new System.Windows.Forms.Label();
            this.groupBoxInclude = new System.Windows.Forms.GroupBox();
            this.checkBoxPointColors = new System.Windows.Forms.CheckBox();
            this.checkBoxHeader = new System.Windows.Forms.CheckBox();
            this.checkBoxPointLabels = new System.Windows.Forms.CheckBox();
            this.checkBoxPointIndex = new System.Windows.Forms.CheckBox();
            this.groupBoxDataFormat = new System.Windows.Forms.GroupBox();
            this.radioButtonExcel = new System.Windows.Forms.RadioButton();
            this.radioButtonHTMLTable = new System.Windows.Forms.RadioButton();
            this.radioButtonXML = new System.Windows.Forms.RadioButton();
            this.radioButtonText = new System.Windows.Forms.RadioButton();
            this.comboBoxSeries = new System.Windows.Forms.ComboBox();
            this.labelSeries = new System.Windows.Forms.Label();
            this.tabPageNative = new System.Windows.Forms.TabPage();
            this.labelSize = new System.Windows.Forms.Label();
            this.comboBoxFormat = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxFileSize = new System.Windows.Forms.CheckBox();
            this.checkBoxIncSerData = new System.Windows.Forms.CheckBox();
            this.buttonCopy = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonSend = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.saveExportDialog = new System.Windows.Forms.SaveFileDialog();
            this.tabControlExportDialog.SuspendLayout();
            this.tabPagePicture.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageOptions.SuspendLayout();
            this.tabPageSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).BeginInit();
            this.groupBoxFormat.SuspendLayout();
            this.tabPageData.SuspendLayout();
            this.groupBoxInclude.SuspendLayout();
            this.groupBoxDataFormat.SuspendLayout();
            this.tabPageNative.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlExportDialog
            // 
            this.tabControlExportDialog.Controls.Add(this.tabPagePicture);
            this.tabControlExportDialog.Controls.Add(this.tabPageData);
            this.tabControlExportDialog.Location = new System.Drawing.Point(1, 1);
            this.tabControlExportDialog.Name = "tabControlExportDialog";
            this.tabControlExportDialog.SelectedIndex = 0;
            this.tabControlExportDialog.Size = new System.Drawing.Size(380, 202);
            this.tabControlExportDialog.TabIndex = 0;
            //
            // tabPagePicture
            //
            this.tabPagePicture.Controls.Add(this.tabControl1);
            this.tabPagePicture.Controls.Add(this.groupBoxFormat);
            this.tabPagePicture.Location = new System.Drawing.Point(4, 22);
            this.tabPagePicture.Name = "tabPagePicture";
            this.tabPagePicture.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePicture.Size = new System.Drawing.Size(372, 176);
            this.tabPagePicture.TabIndex = 0;
            this.tabPagePicture.Text = "Picture";
            this.tabPagePicture.UseVisualStyleBackColor = true;
            //
            // tabControl1
            //
            this.tabControl1.Controls.Add(this.tabPageOptions);
            this.tabControl1.Controls.Add(this.tabPageSize);
            this.tabControl1.Location = new System.Drawing.Point(150, 6);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(219, 168);
            this.tabControl1.TabIndex = 1;
            //
            // tabPageOptions
            //
            this.tabPageOptions.Controls.Add(this.checkBoxEnhanced);
            this.tabPageOptions.Controls.Add(this.checkBoxMonochrome);
            this.tabPageOptions.Controls.Add(this.comboBoxColor);
            this.tabPageOptions.Controls.Add(this.labelColors);
            this.tabPageOptions.Location = new System.Drawing.Point(4, 22);
            this.tabPageOptions.Name = "tabPageOptions";
            this.tabPageOptions.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOptions.Size = new System.Drawing.Size(211, 142);
            this.tabPageOptions.TabIndex = 0;
            this.tabPageOptions.Text = "Options";
            this.tabPageOptions.UseVisualStyleBackColor = true;
            //
            // checkBoxEnhanced
            //
            this.checkBoxEnhanced.AutoSize = true;
            this.checkBoxEnhanced.Checked = true;
            this.checkBoxEnhanced.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxEnhanced.Location = new System.Drawing.Point(20, 26);
            this.checkBoxEnhanced.Name = "checkBoxEnhanced";
            this.checkBoxEnhanced.Size = new System.Drawing.Size(84, 17);
            this.checkBoxEnhanced.TabIndex = 3;
            this.checkBoxEnhanced.Text = "Enhanced +";
            this.checkBoxEnhanced.UseVisualStyleBackColor = true;
            this.checkBoxEnhanced.Visible = false;
            //
            // checkBoxMonochrome
            //
            this.checkBoxMonochrome.AutoSize = true;
            this.checkBoxMonochrome.Location = new System.Drawing.Point(78, 49);
            this.checkBoxMonochrome.Name = "checkBoxMonochrome";
            this.checkBoxMonochrome.Size = new System.Drawing.Size(88, 17);
            this.checkBoxMonochrome.TabIndex = 2;
            this.checkBoxMonochrome.Text = "Monochrome";
            this.checkBoxMonochrome.UseVisualStyleBackColor = true;
            this.checkBoxMonochrome.CheckedChanged += new System.EventHandler(this.checkBoxMonochrome_CheckedChanged);
            //
            // comboBoxColor
            //
            this.comboBoxColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColor.DropDownWidth = 90;
            this.comboBoxColor.FormattingEnabled = true;
            this.comboBoxColor.ItemHeight = 13;
            this.comboBoxColor.Items.AddRange(new object[] {
            "Default",
            "2 (1 bit)",
            "16 (4 bit)",
            "256 (8 bit)",
            "32768 (15 bit)",
            "65536 (16 bit)",
            "16M (24 bit)",
            "16M (32 bit)"});
            this.comboBoxColor.Location = new System.Drawing.Point(78, 16);
            this.comboBoxColor.Name = "comboBoxColor";
            this.comboBoxColor.Size = new System.Drawing.Size(90, 21);
            this.comboBoxColor.TabIndex = 1;
            //
            // labelColors
            //
            this.labelColors.AutoSize = true;
            this.labelColors.Location = new System.Drawing.Point(32, 21);
            this.labelColors.Name = "labelColors";
            this.labelColors.Size = new System.Drawing.Size(39, 13);
            this.labelColors.TabIndex = 0;
            this.labelColors.Text = "Colors:";
            //
            // tabPageSize
            //
            this.tabPageSize.Controls.Add(this.numericUpDownHeight);
            this.tabPageSize.Controls.Add(this.numericUpDownWidth);
            this.tabPageSize.Controls.Add(this.checkBoxRatio);
            this.tabPageSize.Controls.Add(this.labelHeight);
            this.tabPageSize.Controls.Add(this.labelWidth);
            this.tabPageSize.Location = new System.Drawing.Point(4, 22);
            this.tabPageSize.Name = "tabPageSize";
            this.tabPageSize.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSize.Size = new System.Drawing.Size(211, 142);
            this.tabPageSize.TabIndex = 1;
            this.tabPageSize.Text = "Size";
            this.tabPageSize.UseVisualStyleBackColor = true;
            //
            // numericUpDownHeight
            //
            this.numericUpDownHeight.Location = new System.Drawing.Point(64, 39);
            this.numericUpDownHeight.Maximum = new decimal(new int[] {
            1316134911,
            2328,
            0,
            0});
            this.numericUpDownHeight.Name = "numericUpDownHeight";
            this.numericUpDownHeight.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownHeight.TabIndex = 4;
            this.numericUpDownHeight.TextChanged += new System.EventHandler(this.numericUpDownHeight_TextChanged);
            //
            // numericUpDownWidth
            //
            this.numericUpDownWidth.Location = new System.Drawing.Point(64, 12);
            this.numericUpDownWidth.Maximum = new decimal(new int[] {
            1316134911,
            2328,
            0,
            0});
            this.numericUpDownWidth.Name = "numericUpDownWidth";
            this.numericUpDownWidth.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownWidth.TabIndex = 3;
            this.numericUpDownWidth.TextChanged += new System.EventHandler(this.numericUpDownWidth_TextChanged);
            //
            // checkBoxRatio
            //
            this.checkBoxRatio.AutoSize = true;
            this.checkBoxRatio.Location = new System.Drawing.Point(23, 74);
            this.checkBoxRatio.Name = "checkBoxRatio";
            this.checkBoxRatio.Size = new System.Drawing.Size(109, 17);
            this.checkBoxRatio.TabIndex = 2;
            this.checkBoxRatio.Text = "Keep aspect ratio";
            this.checkBoxRatio.UseVisualStyleBackColor = true;
            this.checkBoxRatio.CheckedChanged += new System.EventHandler(this.checkBoxRatio_CheckedChanged);
            //
            // labelHeight
            //
            this.labelHeight.AutoSize = true;
            this.labelHeight.Location = new System.Drawing.Point(20, 43);
            this.labelHeight.Name = "labelHeight";
            this.labelHeight.Size = new System.Drawing.Size(41, 13);
            this.labelHeight.TabIndex = 1;
            this.labelHeight.Text = "Height:";
            //
            // labelWidth
            //
            this.labelWidth.AutoSize = true;
            this.labelWidth.Location = new System.Drawing.Point(23, 16);
            this.labelWidth.Name = "labelWidth";
            this.labelWidth.Size = new System.Drawing.Size(38, 13);
            this.labelWidth.TabIndex = 0;
            this.labelWidth.Text = "Width:";
            //
            // groupBoxFormat
            //
            this.groupBoxFormat.Controls.Add(this.listBoxFormat);
            this.groupBoxFormat.Location = new System.Drawing.Point(4, 1);
            this.groupBoxFormat.Name = "groupBoxFormat";
            this.groupBoxFormat.Size = new System.Drawing.Size(140, 172);
            this.groupBoxFormat.TabIndex = 0;
            this.groupBoxFormat.TabStop = false;
            this.groupBoxFormat.Text = "Format";
            //
            // listBoxFormat
            //
            this.listBoxFormat.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBoxFormat.FormattingEnabled = true;
            this.listBoxFormat.Items.AddRange(new object[] {
            "as Bitmap",
            "as Metafile"});
            this.listBoxFormat.Location = new System.Drawing.Point(2, 14);
            this.listBoxFormat.Name = "listBoxFormat";
            this.listBoxFormat.Size = new System.Drawing.Size(136, 156);
            this.listBoxFormat.TabIndex = 0;
            this.listBoxFormat.SelectedIndexChanged += new System.EventHandler(this.listBoxFormat_SelectedIndexChanged);
            //
            // tabPageData
            //
            this.tabPageData.Controls.Add(this.labelTextQuotes);
            this.tabPageData.Controls.Add(this.textBox2);
            this.tabPageData.Controls.Add(this.textBox1);
            this.tabPageData.Controls.Add(this.comboBoxDelimiter);
            this.tabPageData.Controls.Add(this.labelDelimiter);
            this.tabPageData.Controls.Add(this.groupBoxInclude);
            this.tabPageData.Controls.Add(this.groupBoxDataFormat);
            this.tabPageData.Controls.Add(this.comboBoxSeries);
            this.tabPageData.Controls.Add(this.labelSeries);
            this.tabPageData.Location = new System.Drawing.Point(4, 22);
            this.tabPageData.Name = "tabPageData";
            this.tabPageData.Size = new System.Drawing.Size(372, 176);
            this.tabPageData.TabIndex = 2;
            this.tabPageData.Text = "Data";
            this.tabPageData.UseVisualStyleBackColor = true;
            //
            // labelTextQuotes
            //
            this.labelTextQuotes.AutoSize = true;
            this.labelTextQuotes.Location = new System.Drawing.Point(203, 156);
            this.labelTextQuotes.Name = "labelTextQuotes";
            this.labelTextQuotes.Size = new System.Drawing.Size(68, 13);
            this.labelTextQuotes.TabIndex = 8;
            this.labelTextQuotes.Text = "Text Quotes:";
            //
            // textBox2
            //
            this.textBox2.Location = new System.Drawing.Point(277, 153);
            this.textBox2.MaxLength = 1;
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(49, 20);
            this.textBox2.TabIndex = 7;
            //
            // textBox1
            //
            this.textBox1.Location = new System.Drawing.Point(277, 127);
            this.textBox1.MaxLength = 1;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(49, 20);
            this.textBox1.TabIndex = 6;
            //
            // comboBoxDelimiter
            //
            this.comboBoxDelimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDelimiter.FormattingEnabled = true;
            this.comboBoxDelimiter.Items.AddRange(new object[] {
            "Space",
            "Tab",
            "Comma",
            "Colon",
            "Custom"});
            this.comboBoxDelimiter.Location = new System.Drawing.Point(166, 126);
            this.comboBoxDelimiter.Name = "comboBoxDelimiter";
            this.comboBoxDelimiter.Size = new System.Drawing.Size(105, 21);
            this.comboBoxDelimiter.TabIndex = 5;
            this.comboBoxDelimiter.SelectedIndexChanged += new System.EventHandler(this.comboBoxDelimiter_SelectedIndexChanged);
            //
            // labelDelimiter
            //
            this.labelDelimiter.AutoSize = true;
            this.labelDelimiter.Location = new System.Drawing.Point(163, 110);
            this.labelDelimiter.Name = "labelDelimiter";
            this.labelDelimiter.Size = new System.Drawing.Size(50, 13);
            this.labelDelimiter.TabIndex = 4;
            this.labelDelimiter.Text = "Delimiter:";
            //
            // groupBoxInclude
            //
            this.groupBoxInclude.Controls.Add(this.checkBoxPointColors);
            this.groupBoxInclude.Controls.Add(this.checkBoxHeader);
            this.groupBoxInclude.Controls.Add(this.checkBoxPointLabels);
            this.groupBoxInclude.Controls.Add(this.checkBoxPointIndex);
            this.groupBoxInclude.Location = new System.Drawing.Point(166, 11);
            this.groupBoxInclude.Name = "groupBoxInclude";
            this.groupBoxInclude.Size = new System.Drawing.Size(160, 96);
            this.groupBoxInclude.TabIndex = 3;
            this.groupBoxInclude.TabStop = false;
            this.groupBoxInclude.Text = "Include:";
            //
            // checkBoxPointColors
            //
            this.checkBoxPointColors.AutoSize = true;
            this.checkBoxPointColors.Enabled = false;
            this.checkBoxPointColors.Location = new System.Drawing.Point(6, 76);
            this.checkBoxPointColors.Name = "checkBoxPointColors";
            this.checkBoxPointColors.Size = new System.Drawing.Size(82, 17);
            this.checkBoxPointColors.TabIndex = 3;
            this.checkBoxPointColors.Text = "Point Colors";
            this.checkBoxPointColors.UseVisualStyleBackColor = true;
            //
            // checkBoxHeader
            //
            this.checkBoxHeader.AutoSize = true;
            this.checkBoxHeader.Location = new System.Drawing.Point(6, 56);
            this.checkBoxHeader.Name = "checkBoxHeader";
            this.checkBoxHeader.Size = new System.Drawing.Size(61, 17);
            this.checkBoxHeader.TabIndex = 2;
            this.checkBoxHeader.Text = "Header";
            this.checkBoxHeader.UseVisualStyleBackColor = true;
            //
            // checkBoxPointLabels
            //
            this.checkBoxPointLabels.AutoSize = true;
            this.checkBoxPointLabels.Enabled = false;
            this.checkBoxPointLabels.Location = new System.Drawing.Point(6, 36);
            this.checkBoxPointLabels.Name = "checkBoxPointLabels";
            this.checkBoxPointLabels.Size = new System.Drawing.Size(84, 17);
            this.checkBoxPointLabels.TabIndex = 1;
            this.checkBoxPointLabels.Text = "Point Labels";
            this.checkBoxPointLabels.UseVisualStyleBackColor = true;
            //
            // checkBoxPointIndex
            //
            this.checkBoxPointIndex.AutoSize = true;
            this.checkBoxPointIndex.Location = new System.Drawing.Point(6, 16);
            this.checkBoxPointIndex.Name = "checkBoxPointIndex";
            this.checkBoxPointIndex.Size = new System.Drawing.Size(79, 17);
            this.checkBoxPointIndex.TabIndex = 0;
            this.checkBoxPointIndex.Text = "Point Index";
            this.checkBoxPointIndex.UseVisualStyleBackColor = true;
            //
            // groupBoxDataFormat
            //
            this.groupBoxDataFormat.Controls.Add(this.radioButtonExcel);
            this.groupBoxDataFormat.Controls.Add(this.radioButtonHTMLTable);
            this.groupBoxDataFormat.Controls.Add(this.radioButtonXML);
            this.groupBoxDataFormat.Controls.Add(this.radioButtonText);
            this.groupBoxDataFormat.Location = new System.Drawing.Point(10, 38);
            this.groupBoxDataFormat.Name = "groupBoxDataFormat";
            this.groupBoxDataFormat.Size = new System.Drawing.Size(143, 92);
            this.groupBoxDataFormat.TabIndex = 2;
            this.groupBoxDataFormat.TabStop = false;
            this.groupBoxDataFormat.Text = "Format:";
            //
            // radioButtonExcel
            //
            this.radioButtonExcel.AutoSize = true;
            this.radioButtonExcel.Location = new System.Drawing.Point(5, 71);
            this.radioButtonExcel.Name = "radioButtonExcel";
            this.radioButtonExcel.Size = new System.Drawing.Size(51, 17);
            this.radioButtonExcel.TabIndex = 3;
            this.radioButtonExcel.Text = "Excel";
            this.radioButtonExcel.UseVisualStyleBackColor = true;
            this.radioButtonExcel.CheckedChanged += new System.EventHandler(this.radioButtonExcel_CheckedChanged);
            //
            // radioButtonHTMLTable
            //
            this.radioButtonHTMLTable.AutoSize = true;
            this.radioButtonHTMLTable.Location = new System.Drawing.Point(5, 52);
            this.radioButtonHTMLTable.Name = "radioButtonHTMLTable";
            this.radioButtonHTMLTable.Size = new System.Drawing.Size(85, 17);
            this.radioButtonHTMLTable.TabIndex = 2;
            this.radioButtonHTMLTable.Text = "HTML Table";
            this.radioButtonHTMLTable.UseVisualStyleBackColor = true;
            this.radioButtonHTMLTable.CheckedChanged += new System.EventHandler(this.radioButtonHTMLTable_CheckedChanged);
            //
            // radioButtonXML
            //
            this.radioButtonXML.AutoSize = true;
            this.radioButtonXML.Location = new System.Drawing.Point(5, 33);
            this.radioButtonXML.Name = "radioButtonXML";
            this.radioButtonXML.Size = new System.Drawing.Size(47, 17);
            this.radioButtonXML.TabIndex = 1;
            this.radioButtonXML.Text = "XML";
            this.radioButtonXML.UseVisualStyleBackColor = true;
            this.radioButtonXML.CheckedChanged += new System.EventHandler(this.radioButtonXML_CheckedChanged);
            //
            // radioButtonText
            //
            this.radioButtonText.AutoSize = true;
            this.radioButtonText.Checked = true;
            this.radioButtonText.Location = new System.Drawing.Point(5, 14);
            this.radioButtonText.Name = "radioButtonText";
            this.radioButtonText.Size = new System.Drawing.Size(46, 17);
            this.radioButtonText.TabIndex = 0;
            this.radioButtonText.TabStop = true;
            this.radioButtonText.Text = "Text";
            this.radioButtonText.UseVisualStyleBackColor = true;
            this.radioButtonText.CheckedChanged += new System.EventHandler(this.radioButtonText_CheckedChanged);
            //
            // comboBoxSeries
            //
            this.comboBoxSeries.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSeries.FormattingEnabled = true;
            this.comboBoxSeries.Items.AddRange(new object[] {
            "(all)"});
            this.comboBoxSeries.Location = new System.Drawing.Point(52, 11);
            this.comboBoxSeries.Name = "comboBoxSeries";
            this.comboBoxSeries.Size = new System.Drawing.Size(101, 21);
            this.comboBoxSeries.TabIndex = 1;
            //
            // labelSeries
            //
            this.labelSeries.AutoSize = true;
            this.labelSeries.Location = new System.Drawing.Point(7, 15);
            this.labelSeries.Name = "labelSeries";
            this.labelSeries.Size = new System.Drawing.Size(39, 13);
            this.labelSeries.TabIndex = 0;
            this.labelSeries.Text = "Series:";
            //
            // tabPageNative
            //
            this.tabPageNative.Controls.Add(this.labelSize);
            this.tabPageNative.Controls.Add(this.comboBoxFormat);
            this.tabPageNative.Controls.Add(this.label2);
            this.tabPageNative.Controls.Add(this.checkBoxFileSize);
            this.tabPageNative.Controls.Add(this.checkBoxIncSerData);
            this.tabPageNative.Location = new System.Drawing.Point(4, 22);
            this.tabPageNative.Name = "tabPageNative";
            this.tabPageNative.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageNative.Size = new System.Drawing.Size(372, 176);
            this.tabPageNative.TabIndex = 1;
            this.tabPageNative.Text = "Native";
            this.tabPageNative.UseVisualStyleBackColor = true;
            //
            // labelSize
            //
            this.labelSize.AutoSize = true;
            this.labelSize.Location = new System.Drawing.Point(118, 46);
            this.labelSize.Name = "labelSize";
            this.labelSize.Size = new System.Drawing.Size(13, 13);
            this.labelSize.TabIndex = 4;
            this.labelSize.Text = "?";
            //
            // comboBoxFormat
            //
            this.comboBoxFormat.FormattingEnabled = true;
            this.comboBoxFormat.Items.AddRange(new object[] {
            "Binary",
            "Text"});
            this.comboBoxFormat.Location = new System.Drawing.Point(17, 91);
            this.comboBoxFormat.Name = "comboBoxFormat";
            this.comboBoxFormat.Size = new System.Drawing.Size(117, 21);
            this.comboBoxFormat.TabIndex = 3;
            this.comboBoxFormat.Text = "Binary";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(42, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Format:";
            //
            // checkBoxFileSize
            //
            this.checkBoxFileSize.AutoSize = true;
            this.checkBoxFileSize.Location = new System.Drawing.Point(17, 42);
            this.checkBoxFileSize.Name = "checkBoxFileSize";
            this.checkBoxFileSize.Size = new System.Drawing.Size(66, 17);
            this.checkBoxFileSize.TabIndex = 1;
            this.checkBoxFileSize.Text = "File size:";
            this.checkBoxFileSize.UseVisualStyleBackColor = true;
            //
            // checkBoxIncSerData
            //
            this.checkBoxIncSerData.AutoSize = true;
            this.checkBoxIncSerData.Location = new System.Drawing.Point(17, 17);
            this.checkBoxIncSerData.Name = "checkBoxIncSerData";
            this.checkBoxIncSerData.Size = new System.Drawing.Size(117, 17);
            this.checkBoxIncSerData.TabIndex = 0;
            this.checkBoxIncSerData.Text = "Include Series data";
            this.checkBoxIncSerData.UseVisualStyleBackColor = true;
            //
            // buttonCopy
            //
            this.buttonCopy.Location = new System.Drawing.Point(5, 210);
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Size = new System.Drawing.Size(70, 23);
            this.buttonCopy.TabIndex = 1;
            this.buttonCopy.Text = "Copy";
            this.buttonCopy.UseVisualStyleBackColor = true;
            this.buttonCopy.Click += new System.EventHandler(this.buttonCopy_Click);
            //
            // buttonSave
            //
            this.buttonSave.Location = new System.Drawing.Point(88, 210);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(70, 23);
            this.buttonSave.TabIndex = 2;
            this.buttonSave.Text = "Save...";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            //
            // buttonSend
            //
            this.buttonSend.Location = new System.Drawing.Point(171, 210);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(70, 23);
            this.buttonSend.TabIndex = 3;
            this.buttonSend.Text = "Send...";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            //
            // buttonClose
            //
            this.buttonClose.Location = new System.Drawing.Point(297, 210);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(70, 23);
            this.buttonClose.TabIndex = 4;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            //
            // saveExportDialog
            //
            this.saveExportDialog.Title = "Save As...";
            //
            // ExportDialog
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 239);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCopy);
            this.Controls.Add(this.tabControlExportDialog);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(386, 271);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(386, 271);
            this.Name = "ExportDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Dialog";
            this.Load += new System.EventHandler(this.ExportDialog_Load);
            this.tabControlExportDialog.ResumeLayout(false);
            this.tabPagePicture.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageOptions.ResumeLayout(false);
            this.tabPageOptions.PerformLayout();
            this.tabPageSize.ResumeLayout(false);
            this.tabPageSize.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownWidth)).EndInit();
            this.groupBoxFormat.ResumeLayout(false);
            this.tabPageData.ResumeLayout(false);
            this.tabPageData.PerformLayout();
            this.groupBoxInclude.ResumeLayout(false);
            this.groupBoxInclude.PerformLayout();
            this.groupBoxDataFormat.ResumeLayout(false);
            this.groupBoxDataFormat.PerformLayout();
            this.tabPageNative.ResumeLayout(false);
            this.tabPageNative.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion
        /// <summary>
        /// Each button handler passes control to a method that branches on the active tab.
        /// </summary>
        private void buttonCopy_Click(object sender, System.EventArgs e)
        {
            CopyButton();
        }
        private void buttonSave_Click(object sender, System.EventArgs e)
        {
            SaveButton();
        }
        private void buttonSend_Click(object sender, System.EventArgs e)
        {
            SendButton();
        }
        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            CloseButton();
        }
        /// <summary>
        /// With "Keep aspect ratio" checked, height becomes width / ratio, truncated to int. For
        /// example, with ratio 1.5, width 600 gives height 400, and width 601 gives 400 (from
        /// 400.67).
        /// </summary>
        private void ProcessWidth()
        {
            if (this.checkBoxRatio.Checked)
            {
                // The height handler is detached while height is set, so its TextChanged does not
                // call ProcessHeight and write width back. That round trip would feed truncation
                // errors into the value the user is editing.
                numericUpDownHeight.TextChanged -= new System.EventHandler(this.numericUpDownHeight_TextChanged);
                numericUpDownHeight.Value = (int)((double)numericUpDownWidth.Value / ratio);
                numericUpDownHeight.TextChanged += new System.EventHandler(this.numericUpDownHeight_TextChanged);
            }

        }
        /// <summary>
        /// The mirror of ProcessWidth: width becomes height * ratio, truncated. For example, height
        /// 400 with ratio 1.5 gives width 600. The width handler is detached for the same feedback
        /// reason.
        /// </summary>
        private void ProcessHeight()
        {
            if (this.checkBoxRatio.Checked)
            {
                numericUpDownWidth.TextChanged -= new System.EventHandler(this.numericUpDownWidth_TextChanged);
                numericUpDownWidth.Value = (int)((double)numericUpDownHeight.Value * ratio);
                numericUpDownWidth.TextChanged += new System.EventHandler(this.numericUpDownWidth_TextChanged);
            }
        }
        /// <summary>
        /// Width edits drive the height, and height edits drive the width, through the two Process
        /// methods.
        /// </summary>
        private void numericUpDownWidth_TextChanged(object sender, System.EventArgs e)
        {
            ProcessWidth();
        }
        private void numericUpDownHeight_TextChanged(object sender, System.EventArgs e)
        {
            ProcessHeight();
        }

        /// <summary>
        /// Sets the starting size fields and derives ratio from the chart's own dimensions, not
        /// from the arguments; for example, a chart of 800x400 gives ratio 2.0. SetChart must have
        /// run first, because chart.Width is read. Values outside a field's Minimum..Maximum make
        /// the NumericUpDown setter throw.
        /// </summary>
        public void SetWidthHeight(int width, int height)
        {
            numericUpDownWidth.Value = width;
            numericUpDownHeight.Value = height;
            ratio = System.Convert.ToDouble(chart.Width) / System.Convert.ToDouble(chart.Height);
        }

        /// <summary>
        /// Selects bitmap when no format is selected. That raises
        /// listBoxFormat_SelectedIndexChanged, which sets which options are visible. DelimiterView
        /// then sets whether the custom delimiter box is enabled.
        /// </summary>
        private void ExportDialog_Load(object sender, System.EventArgs e)
        {
            if (listBoxFormat.SelectedIndex == -1)
                listBoxFormat.SelectedIndex = 0;
            DelimiterView();

        }

        /// <summary>
        /// Checking the box immediately fits the height to the current width. Unchecking leaves
        /// both values as they are, because ProcessWidth does nothing then.
        /// </summary>
        private void checkBoxRatio_CheckedChanged(object sender, System.EventArgs e)
        {
            ProcessWidth();
        }

        /// <summary>
        /// SaveToBitmap ignores the colour depth when monochrome is set, so the colour combo box is
        /// disabled to match.
        /// </summary>
        private void checkBoxMonochrome_CheckedChanged(object sender, System.EventArgs e)
        {
            if (checkBoxMonochrome.Checked)
                comboBoxColor.Enabled = false;
            else
                comboBoxColor.Enabled = true;
        }

        /// <summary>
        /// Text is the only format that uses delimiter, quote, index and header. EnableDelimiter
        /// turns the custom box on without condition, so DelimiterView runs after it to turn the
        /// box off again unless "Custom" is selected.
        /// </summary>
        private void radioButtonText_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableDelimiter();
            buttonCopy.Enabled = true;
            DelimiterView();
        }

        /// <summary>
        /// XML output ignores the delimiter, quote, index and header settings, so those controls
        /// are disabled. Copy stays available because CopyData has an XML branch.
        /// </summary>
        private void radioButtonXML_CheckedChanged(object sender, System.EventArgs e)
        {
            DisableDelimiter();
            buttonCopy.Enabled = true;
        }

        /// <summary>
        /// HTML output, like XML, ignores the text-only settings, and CopyData can copy it.
        /// </summary>
        private void radioButtonHTMLTable_CheckedChanged(object sender, System.EventArgs e)
        {
            DisableDelimiter();
            buttonCopy.Enabled = true;
        }

        /// <summary>
        /// Copy is disabled here because CopyData has no Excel branch. Excel output is written
        /// straight to a file by SaveEXCEL.
        /// </summary>
        private void radioButtonExcel_CheckedChanged(object sender, System.EventArgs e)
        {
            DisableDelimiter();
            buttonCopy.Enabled = false;
        }
        /// <summary>
        /// Enables the custom delimiter box only when the last combo item ("Custom") is selected.
        /// This depends on Custom staying last in the list, which GetSaveDataParams also assumes at
        /// index 4.
        /// </summary>
        private void DelimiterView()
        {
            if (comboBoxDelimiter.SelectedIndex == comboBoxDelimiter.Items.Count - 1)
                textBox1.Enabled = true;
            else
                textBox1.Enabled = false;
        }

        private void comboBoxDelimiter_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DelimiterView();
        }
        /// <summary>
        /// Enables every text-only control together. DisableDelimiter below is its exact inverse.
        /// </summary>
        private void EnableDelimiter()
        {
            comboBoxDelimiter.Enabled = true;
            textBox1.Enabled = true;
            checkBoxPointIndex.Enabled = true;
            checkBoxHeader.Enabled = true;
            textBox2.Enabled = true;
        }
        private void DisableDelimiter()
        {
            comboBoxDelimiter.Enabled = false;
            textBox1.Enabled = false;
            checkBoxPointIndex.Enabled = false;
            checkBoxHeader.Enabled = false;
            textBox2.Enabled = false;
        }

        /// <summary>
        /// Must be called before SetWidthHeight or any picture export, because both read or draw
        /// this chart.
        /// </summary>
        public void SetChart(Chart.Chart chart)
        {
            this.chart = chart;
        }

        /// <summary>
        /// The log supplies the CollectedData (dt rows and dtX values) that every data export reads
        /// through GetCollData.
        /// </summary>
        public void SetLog(Log logSystem)
        {
            this.logSystem = logSystem;
        }


        /// <summary>
        /// Needed by InitSeriesData and by every data export, for index tables, variable names and
        /// colours.
        /// </summary>
        public void SetGVarStruct(ConfigData g_VarStruct)
        {
            this.g_VarStruct = g_VarStruct;
        }


        /// <summary>
        /// Index 0 is Picture and index 1 is Data. Any other value, including -1, falls back to
        /// PICTURE.
        /// </summary>
        public TabMode GetTabMode()
        {
            if (tabControlExportDialog.SelectedIndex == 0)
                return TabMode.PICTURE;
            else if (tabControlExportDialog.SelectedIndex == 1)
                return TabMode.DATA;
            else
                return TabMode.PICTURE;
        }
        /// <summary>
        /// Index 0 is bitmap and index 1 is metafile. Any other value, including no selection, is
        /// treated as bitmap.
        /// </summary>
        private PictureFormat GetPictureFormat()
        {
            if (listBoxFormat.SelectedIndex == 0)
                return PictureFormat.BITMAP;
            else if (listBoxFormat.SelectedIndex == 1)
                return PictureFormat.METAFILE;
            else
                return PictureFormat.BITMAP;
        }
        /// <summary>
        /// Rebuilds the series list: "(all)" at index 0, then variable names in index-table order.
        /// The list stops at the first -1 or after 32 entries, so the table must hold 32 entries or
        /// a -1 before its end. For example, a table {3, 0, -1, ...} gives "(all)", the name of var
        /// 3, then the name of var 0. GetSaveDataParams depends on "(all)" being first and on each
        /// later name resolving through GetIndexByName.
        /// </summary>
        public void InitSeriesData()
        {
            //------- links to series -------
            comboBoxSeries.Items.Clear();
            comboBoxSeries.Items.Add("(all)");
            int[] indexTable = null;
            g_VarStruct.GetIndexTable(ref indexTable);
            for (int i = 0; i < 32; i++)
            {
                if (indexTable[i] == -1) break;
                comboBoxSeries.Items.Add(g_VarStruct.VarSettings[indexTable[i]].VariableName);
            }
            // Resets the selection to "(all)", so a fresh dialog exports every series.
            comboBoxSeries.SelectedIndex = 0;
            //---------------------------------
        }

        /// <summary>
        /// GetTabMode returns only PICTURE or DATA, so these switches need no other case. The Save
        /// and Send dispatchers follow the same pattern.
        /// </summary>
        private void CopyButton()
        {
            switch (GetTabMode())
            {
                case TabMode.PICTURE:
                    CopyPicture();
                    break;
                case TabMode.DATA:
                    CopyData();
                    break;
            }
        }
        private void SaveButton()
        {
            switch (GetTabMode())
            {
                case TabMode.PICTURE:
                    SavePicture();
                    break;
                case TabMode.DATA:
                    SaveData();
                    break;
            }
        }
        private void SendButton()
        {
            switch (GetTabMode())
            {
                case TabMode.PICTURE:
                    SendPicture();
                    break;
                case TabMode.DATA:
                    SendData();
                    break;
            }
        }
        private void CloseButton()
        {
            this.Close();
        }

        //---------copy to clipboard-------------
        private void CopyPicture()
        {
            // Options are read once and shared by both branches. For a bitmap, the colour depth
            // and monochrome flags apply; for a metafile, only the enhanced flag applies.
            PictureParams pp = GetPictureParams();
            Bitmap bmp;
            switch (GetPictureFormat())
            {
                case PictureFormat.BITMAP:
                    bmp = SaveToBitmap(pp);
                    Clipboard.SetImage(bmp);
                    break;
                case PictureFormat.METAFILE:
                    Metafile mf = SaveToMetafile(pp);
                    // The metafile goes to the clipboard through ClipboardMetafileHelper, using
                    // this form's window handle, rather than through Clipboard.SetImage.
                    ClipboardMetafileHelper.PutEnhMetafileOnClipboard(this.Handle, mf);
                    break;
                // GetPictureFormat returns only BITMAP or METAFILE, so this branch repeats the
                // bitmap case.
                default:
                    bmp = SaveToBitmap(pp);
                    Clipboard.SetImage(bmp);
                    break;
            }            
        }
        /// <summary>
        /// Builds the export string for text, XML or HTML and places it on the clipboard as text.
        /// The wait cursor is turned on, and DoEvents lets it repaint before the potentially long
        /// build; it is turned off after the clipboard call.
        /// </summary>
        private void CopyData()
        {
            string str = "";
            Params = GetSaveDataParams();
            switch (GetDataFormat())
            {
                case DataFormat.TEXT:
                    Application.UseWaitCursor = true;
                    Application.DoEvents();
                    SaveText(out str, logSystem.GetCollData(), g_VarStruct, Params);
                    break;
                case DataFormat.XML:
                    Application.UseWaitCursor = true;
                    Application.DoEvents();
                    SaveXML(out str, logSystem.GetCollData(), g_VarStruct, Params);
                    break;
                case DataFormat.HTML:
                    Application.UseWaitCursor = true;
                    Application.DoEvents();
                    SaveHTML(out str, logSystem.GetCollData(), g_VarStruct, Params);
                    break;
                case DataFormat.NONE:
                    break;
            }
            Clipboard.SetText(str);
            Application.UseWaitCursor = false;
        }

        /// <summary>
        /// Copies the size fields and flags into the shared bmpParams and maps the colour combo
        /// index to a PixelFormat. Index 0 "Default" maps to Canonical, which SaveToBitmap leaves
        /// unconverted. For example, index 3 "256 (8 bit)" maps to Format8bppIndexed and then to
        /// Get8BppBitmap. The field itself is returned, not a copy.
        /// </summary>
        private PictureParams GetPictureParams()
        {
            bmpParams.width = (int)numericUpDownWidth.Value;
            bmpParams.height = (int)numericUpDownHeight.Value;
            bmpParams.fMonochrome = checkBoxMonochrome.Checked;
            bmpParams.fEnhanced = checkBoxEnhanced.Checked;

            //--pixel format
            switch (comboBoxColor.SelectedIndex)
            {
                case 0:
                    bmpParams.pixelFormat = PixelFormat.Canonical;
                    break;//canonical
                case 1:
                    bmpParams.pixelFormat = PixelFormat.Format1bppIndexed;
                    break; //indexed (2)
                case 2:
                    bmpParams.pixelFormat = PixelFormat.Format4bppIndexed;
                    break; //indexed (16)
                case 3:
                    bmpParams.pixelFormat = PixelFormat.Format8bppIndexed;
                    break; //indexed (256)
                case 4:
                    bmpParams.pixelFormat = PixelFormat.Format16bppRgb555;
                    break; //32768
                case 5:
                    bmpParams.pixelFormat = PixelFormat.Format16bppRgb565;
                    break;  //16-bpp RGB color (65536)--
                case 6:
                    bmpParams.pixelFormat = PixelFormat.Format24bppRgb;
                    break;  //24-bpp RGB color (16 M)--
                case 7:
                    bmpParams.pixelFormat = PixelFormat.Format32bppArgb;
                    break;
                default:
                    bmpParams.pixelFormat = PixelFormat.Canonical;
                    break;
            }
            return bmpParams;
        }
        /// <summary>
        /// Renders the chart at the requested size, then either makes an 8 bpp grayscale copy (when
        /// monochrome) or renders again and converts it to the chosen depth. A Canonical or
        /// unlisted format keeps the rendering as drawn. The caller owns the returned bitmap.
        /// </summary>
        private Bitmap SaveToBitmap(PictureParams bmpParams)
        {
            Bitmap bmp = new Bitmap(1, 1);
            chart.DrawToBitmap(bmpParams.width, bmpParams.height, ref bmp);
            // Keeps a reference to the first rendering so it can be released if a conversion
            // returns a different object.
            Bitmap rendered = bmp;

            if (bmpParams.fMonochrome)
            {
                bmp = bmpConverter.Get8BppBitmapGS(bmp);
            }
            else
            {
                chart.DrawToBitmap(bmpParams.width, bmpParams.height, ref bmp);
                switch (bmpParams.pixelFormat)
                {
                    case PixelFormat.Format1bppIndexed:
                        bmp = bmpConverter.Get1BppBitmap(bmp);
                        break;
                    case PixelFormat.Format4bppIndexed:
                        bmp = bmpConverter.Get4BppBitmap(bmp);
                        break;
                    case PixelFormat.Format8bppIndexed:
                        bmp = bmpConverter.Get8BppBitmap(bmp);
                        break;
                    case PixelFormat.Format16bppRgb555:
                        bmp = bmpConverter.Get15BppBitmap(bmp);
                        break;
                    case PixelFormat.Format16bppRgb565:
                        bmp = bmpConverter.Get16BppBitmap(bmp);
                        break;
                    case PixelFormat.Format24bppRgb:
                        bmp = bmpConverter.Get24BppBitmap(bmp);
                        break;
                    case PixelFormat.Format32bppArgb:
                        bmp = bmpConverter.Get32BppBitmap(bmp);
                        break;
                    default:
                        break;
                }
            }
            // Disposes the first rendering only when it is not the object being returned, so the
            // caller does not receive a disposed bitmap.
            if (bmp != rendered)
                rendered.Dispose();
            return bmp;
        }
        /// <summary>
        /// EmfPlusDual stores both GDI+ and classic GDI records, while EmfOnly stores only GDI
        /// records. The chart fills mf by reference, and the caller owns the result.
        /// </summary>
        private Metafile SaveToMetafile(PictureParams wmfParams)
        {
            Metafile mf = null;
            EmfType emfType = wmfParams.fEnhanced ? EmfType.EmfPlusDual : EmfType.EmfOnly;
            chart.DrawToMetafile(wmfParams.width, wmfParams.height, emfType, ref mf);
            return mf;
        }

        //--------save to file------------------------------------------------
        private void SavePicture()
        {
            string filter;
            string FileName;
            // The file name is requested before anything is rendered, so cancelling the dialog
            // skips rendering entirely. A bitmap is saved in BMP form at whatever depth
            // SaveToBitmap produced.
            switch (GetPictureFormat())
            {
                case PictureFormat.BITMAP:
                    filter = "Bitmaps (*.bmp)|*.bmp";
                    if (ShowSaveDialog(filter, out FileName))
                    {
                        Bitmap bmp = SaveToBitmap(GetPictureParams());
                        bmp.Save(FileName, ImageFormat.Bmp);
                        bmp.Dispose();
                    }
                    break;
                case PictureFormat.METAFILE:
                    filter = "Enhanced/Enhanced+ Windows Metafiles (*.emf)|*.emf";
                    if (ShowSaveDialog(filter, out FileName))
                    {
                        SaveEmfToFile(FileName);
                    }
                    break;
            }            
        }
        /// <summary>
        /// GetHenhmetafile hands the native handle over to the caller and leaves the Metafile
        /// unusable. CopyEnhMetaFile writes that handle to fileName and returns a handle to the
        /// copy, which is released at once. The original handle is then deleted, because the
        /// Metafile no longer owns it.
        /// </summary>
        private void SaveEmfToFile(string fileName, PictureParams emfParams)
        {
            Metafile mf = SaveToMetafile(emfParams);
            IntPtr mfHandle = mf.GetHenhmetafile();
            IntPtr enhMetafile = CopyEnhMetaFile(mfHandle, fileName);
            DeleteEnhMetaFile(enhMetafile);
            DeleteEnhMetaFile(mfHandle);
            mf.Dispose();
        }
        /// <summary>
        /// Uses the dialog's current picture settings for the size and the enhanced flag.
        /// </summary>
        private void SaveEmfToFile(string fileName)
        {
            SaveEmfToFile(fileName, GetPictureParams());
        }
        /// <summary>
        /// Lets outside callers save an EMF with an explicit type and size, while the remaining
        /// settings come from the dialog. pp is the shared bmpParams, but the next GetPictureParams
        /// rewrites every field, so these overrides do not carry into later exports.
        /// </summary>
        public void SaveEmfToFile(string fileName, EmfType emfType, int width, int height)
        {
            PictureParams pp = GetPictureParams();
            pp.fEnhanced = emfType == EmfType.EmfPlusDual;
            pp.width = width;
            pp.height = height;
            SaveEmfToFile(fileName, pp);
        }
        /// <summary>
        /// The StreamWriter replaces any existing file, and the using block flushes and closes it
        /// even if Write throws.
        /// </summary>
        private void SaveToTextFile(string FileName, string str)
        {
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(FileName))
            {
                sw.Write(str);
            }
        }
        /// <summary>
        /// Takes the default extension from the text after the last '.' in the filter. "Bitmaps
        /// (*.bmp)|*.bmp" gives "bmp", and the two-entry HTML filter gives "html". The previous
        /// file name is kept and only its extension is swapped, so the name carries over between
        /// exports. FileName is set only on OK; otherwise it stays "" and false is returned.
        /// </summary>
        private bool ShowSaveDialog(string filter, out string FileName)
        {
            FileName = "";
            string Ext = filter.Substring(filter.LastIndexOf('.') + 1);
            saveExportDialog.Filter = filter;
            saveExportDialog.FileName = System.IO.Path.ChangeExtension(saveExportDialog.FileName, Ext);
            if (saveExportDialog.ShowDialog() == DialogResult.OK)
            {
                FileName = saveExportDialog.FileName;
                return true;
            }
            else
                return false;
        }
        //-------------------------------------------------------------------------------------------
        private void SaveData()
        {
            string str = "";
            string FileName = "";
            string filter = "";
            // Options are refreshed before the filter is built, because the text filter names the
            // delimiter; for example, "Comma delimited text file (*.txt)|*.txt". Each branch asks
            // for the file first and generates output only on OK.
            Params = GetSaveDataParams();
            switch (GetDataFormat())
            {
                case DataFormat.TEXT:
                    filter = Params.DelimiterName + " delimited text file (*.txt)|*.txt";
                    if (ShowSaveDialog(filter, out FileName))
                    {
                        Application.UseWaitCursor = true;
                        Application.DoEvents();
                        SaveText(out str, logSystem.GetCollData(), g_VarStruct, Params);
                        SaveToTextFile(FileName, str);
                    }
                    break;
                case DataFormat.XML:
                    filter = "XML files (*.xml)|*.xml";
                    if (ShowSaveDialog(filter, out FileName))
                    {
                        Application.UseWaitCursor = true;
                        Application.DoEvents();
                        SaveXML(out str, logSystem.GetCollData(), g_VarStruct, Params);
                        SaveToTextFile(saveExportDialog.FileName, str);
                    }
                    break;
                case DataFormat.HTML:
                    filter = "HTML files (*.htm)|*.htm|HTML files (*.html)|*.html";//don't add blank after pipe!
                    if (ShowSaveDialog(filter, out FileName))
                    {
                        Application.UseWaitCursor = true;
                        Application.DoEvents();
                        SaveHTML(out str, logSystem.GetCollData(), g_VarStruct, Params);
                        SaveToTextFile(saveExportDialog.FileName, str);
                    }
                    break;
                // SaveEXCEL writes the workbook itself to the chosen path, so str is not used
                // afterwards.
                case DataFormat.EXCEL:
                    filter = "EXCEL files (*.xls)|*.xls";
                    if (ShowSaveDialog(filter, out FileName))
                    {
                        Application.UseWaitCursor = true;
                        Application.DoEvents();
                        SaveEXCEL(out str, logSystem.GetCollData(), g_VarStruct,
                                  Params, saveExportDialog.FileName);
                    }
                    break;
                case DataFormat.NONE:
                    break;
            }
            // Reached on every path, including a cancelled dialog, so the wait cursor does not
            // stay on.
            Application.UseWaitCursor = false;
        }

        /// <summary>
        /// Turns the delimiter character into a string. For "Custom" with an empty box, Delimiter
        /// is '\0', and the result is "" rather than a NUL character, so fields are joined with no
        /// separator. For example, Comma gives ",".
        /// </summary>
        private string GetDelimiter(SaveParams Params)
        {
            string r = "";
            r = Params.Delimiter.ToString();
            if (comboBoxDelimiter.SelectedIndex == comboBoxDelimiter.Items.Count - 1)
            {
                if(Params.Delimiter == '\x0000')
                    r = "";
                else
                    r = Params.Delimiter.ToString();
            }
            return r;
        }
        /// <summary>
        /// Builds delimited text. When Header is set and at least one series is chosen, an optional
        /// "Index" column, "X" and the series names come first, each wrapped in the quote
        /// character. Each row follows on a new line with the optional row number, the X value and
        /// each series value. Data values are not quoted. Example with index on, Comma and quote
        /// '"': the header "Index","X","A", then 0,&lt;x0&gt;,&lt;a0&gt;.
        /// </summary>
        private void SaveText(out string str, CollectedData collData, ConfigData g_VarStruct, SaveParams Params)
        {
            str = "";
            // sb is shared across calls, so it is emptied before this build.
            sb.Remove(0, sb.Length);
            string quotes = "";
            if (Params.Quote != '\x0000') quotes = Params.Quote.ToString();
            string del = GetDelimiter(Params);

            int[] aux = null;
            g_VarStruct.GetAuxIndexTable(ref aux);
            if (Params.Header && Params.indexes.Length != 0)
            {
                if (Params.pointIndex)
                    str = quotes + "Index" + quotes + del + quotes + "X" + quotes;
                else
                    str = quotes + "X" + quotes;
                for (int i = 0; i < Params.indexes.Length; i++)
                {
                    str += del + quotes + g_VarStruct.VarSettings[Params.indexes[i]].VariableName + quotes;
                }
                sb.Append(str);
            }
            for (int j = 0; j < collData.dt.Rows.Count; j++)
            {
                string sNewLine;
                // With no header, the first row must not begin with a newline. Every other row is
                // preceded by one, so the text has no trailing newline.
                if (!Params.Header && (j == 0))
                    sNewLine = "";
                else
                    sNewLine = Environment.NewLine;
                if (Params.pointIndex)
                {
                    sb.Append(sNewLine);
                    sb.Append(j.ToString());
                }
                else
                {
                    sb.Append(sNewLine);
                }
                if (Params.pointIndex)
                {
                    sb.Append(del);
                    sb.Append(collData.dtX[j].ToString());
                }
                else
                {
                    sb.Append(collData.dtX[j].ToString());
                }
                for (int i = 0; i < Params.indexes.Length; i++)
                {
                    // aux maps a variable index to its position in the collected data. The cell is
                    // read from column aux[k] + 1 of the row.
                    int k = Params.indexes[i];
                    int l = aux[k] + 1;
                    sb.Append(del);
                    sb.Append(collData.dt.Rows[j][l].ToString());
                }
            }
            str = sb.ToString();
        }
        /// <summary>
        /// Builds an XML declaration and a chart root. The root holds one series element with title
        /// and colour per selected index, and each series holds a points element with a count and
        /// one point (X, Y) per row that has a value. Because the declaration is child 0, the root
        /// is ChildNodes[1], and nodes are reached by position in the order they were appended.
        /// </summary>
        private void SaveXML(out string str, CollectedData collData, ConfigData g_VarStruct, SaveParams Params)
        {
            str = "";
            int index, indexAux;
            int[] aux = null;
            int n = 0;
            g_VarStruct.GetAuxIndexTable(ref aux);
            ColorConverter cc = new System.Drawing.ColorConverter();

            XmlDocument xmlDoc = new XmlDocument();
            XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
            xmlDoc.AppendChild(docNode);
            xmlDoc.AppendChild(xmlDoc.CreateElement("", "chart", ""));
            for (int i = 0; i < Params.indexes.Length; i++)
            {
                xmlDoc.ChildNodes[1].AppendChild(xmlDoc.CreateElement("", "series", ""));
                xmlDoc.ChildNodes[1].ChildNodes[i].Attributes.Append(xmlDoc.CreateAttribute("title"));
                xmlDoc.ChildNodes[1].ChildNodes[i].Attributes[0].Value = g_VarStruct.VarSettings[Params.indexes[i]].VariableName;
                xmlDoc.ChildNodes[1].ChildNodes[i].Attributes.Append(xmlDoc.CreateAttribute("color"));
                // The stored colour string is parsed by ColorConverter and written as "#RRGGBB" in
                // upper-case hex without alpha. Each byte is padded to two digits; for example,
                // red gives R=255 "FF", G=0 "0" padded to "00", and so "#FF0000".
                Color cTemp = (Color)cc.ConvertFromString(g_VarStruct.VarSettings[Params.indexes[i]].Color);
                string c = "";
                c = "#" + cTemp.R.ToString("X").PadLeft(2,'0') +
                    cTemp.G.ToString("X").PadLeft(2, '0') +
                    cTemp.B.ToString("X").PadLeft(2, '0');
                xmlDoc.ChildNodes[1].ChildNodes[i].Attributes[1].Value = c;

                xmlDoc.ChildNodes[1].ChildNodes[i].AppendChild(xmlDoc.CreateElement("", "points", ""));
                xmlDoc.ChildNodes[1].ChildNodes[i].ChildNodes[0].Attributes.Append(xmlDoc.CreateAttribute("count"));
                index = Params.indexes[i];
                indexAux = aux[index] + 1; //GetIndex in CollectedData
                n = 0;
                string y;
                for (int j = 0; j < collData.dt.Rows.Count; j++)
                {
                    y = collData.dt.Rows[j][indexAux].ToString();
                    // Rows where this series has no value are skipped. n counts only the written
                    // points, so it both addresses the new point and becomes the count, and counts
                    // can differ between series.
                    if (y == "")
                        continue;
                    xmlDoc.ChildNodes[1].ChildNodes[i].ChildNodes[0].AppendChild(xmlDoc.CreateElement("", "point", ""));
                    
                    xmlDoc.ChildNodes[1].ChildNodes[i].ChildNodes[0].ChildNodes[n].Attributes.Append(xmlDoc.CreateAttribute("X"));
                    xmlDoc.ChildNodes[1].ChildNodes[i].ChildNodes[0].ChildNodes[n].Attributes[0].Value = collData.dtX[j].ToString();
                    xmlDoc.ChildNodes[1].ChildNodes[i].ChildNodes[0].ChildNodes[n].Attributes.Append(xmlDoc.CreateAttribute("Y"));
                    xmlDoc.ChildNodes[1].ChildNodes[i].ChildNodes[0].ChildNodes[n].Attributes[1].Value = y;
                    n++;
                }
                xmlDoc.ChildNodes[1].ChildNodes[i].ChildNodes[0].Attributes[0].Value = n.ToString();
            }
            str = xmlDoc.OuterXml;
        }
        /// <summary>
        /// Builds a bare table element with border="1" and no document wrapper. The first row holds
        /// "X" and the series names. Each data row holds X and one cell per selected series,
        /// including empty values, unlike the XML export. Rows are addressed as ChildNodes[j + 1]
        /// because row 0 is the header, and InnerText escapes markup characters.
        /// </summary>
        private void SaveHTML(out string str, CollectedData collData, ConfigData g_VarStruct, SaveParams Params)
        {
            str = "";
            XmlDocument xmlDoc;
            int[] aux = null;
            g_VarStruct.GetAuxIndexTable(ref aux);
            //HTML table
            xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateElement("", "table", ""));
            xmlDoc.ChildNodes[0].Attributes.Append(xmlDoc.CreateAttribute("border"));
            xmlDoc.ChildNodes[0].Attributes[0].Value = "1";
            xmlDoc.ChildNodes[0].AppendChild(xmlDoc.CreateElement("", "tr", ""));
            xmlDoc.ChildNodes[0].ChildNodes[0].AppendChild(xmlDoc.CreateElement("", "td", ""));
            xmlDoc.ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText = "X";
            for (int i = 0; i < Params.indexes.Length; i++)
            {
                int index = Params.indexes[i];
                int indexAux = aux[index] + 1; //GetIndex in CollectedData
                xmlDoc.ChildNodes[0].ChildNodes[0].AppendChild(xmlDoc.CreateElement("", "td", ""));
                xmlDoc.ChildNodes[0].ChildNodes[0].ChildNodes[i + 1].InnerText = g_VarStruct.VarSettings[Params.indexes[i]].VariableName;
            }
            for (int j = 0; j < collData.dt.Rows.Count; j++)
            {
                xmlDoc.ChildNodes[0].AppendChild(xmlDoc.CreateElement("", "tr", ""));
                xmlDoc.ChildNodes[0].ChildNodes[j + 1].AppendChild(xmlDoc.CreateElement("", "td", ""));
                xmlDoc.ChildNodes[0].ChildNodes[j + 1].ChildNodes[0].InnerText = collData.dtX[j].ToString();
                for (int i = 0; i < Params.indexes.Length; i++)
                {
                    int index = Params.indexes[i];
                    int indexAux = aux[index] + 1; //GetIndex in CollectedData

                    xmlDoc.ChildNodes[0].ChildNodes[j + 1].AppendChild(xmlDoc.CreateElement("", "td", ""));
                    xmlDoc.ChildNodes[0].ChildNodes[j + 1].ChildNodes[i + 1].InnerText = collData.dt.Rows[j][indexAux].ToString();
                }
            }
            str = xmlDoc.OuterXml;
        }
        /// <summary>
        /// Opens Excel through ExcelWrapper, which the using block disposes. If no instance can be
        /// created, it shows an error and returns without writing. Row 1 holds "X" in column 1 and
        /// the names from column 2 onward, and data starts at row 2. X is written as its own
        /// object, while series values are written as strings.
        /// </summary>
        private void SaveEXCEL(out string str, CollectedData collData, ConfigData g_VarStruct, SaveParams Params, string FileName)
        {
            str = "";

            int[] aux = null;
            g_VarStruct.GetAuxIndexTable(ref aux);
            using (ExcelWrapper xl = new ExcelWrapper())
            {
                if (!xl.IsExcelActive())
                {
                    MessageBox.Show("Can't create Excel instance. Save terminated!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                object wbs = xl.GetWorkBooks();
                object wb = xl.AddWorkBook(wbs);
                object sheet1 = xl.GetActiveSheet(wb);
                xl.Cell(sheet1, 1, 1, "X");
                for (int i = 0; i < Params.indexes.Length; i++)
                {
                    xl.Cell(sheet1, 1, i + 2, g_VarStruct.VarSettings[Params.indexes[i]].VariableName);
                }
                int index;
                int indexAux = 0;
                for (int j = 0; j < collData.dt.Rows.Count; j++)
                {
                    xl.Cell(sheet1, j + 2, 1, collData.dtX[j]);
                    
                    for (int i = 0; i < Params.indexes.Length; i++)
                    {
                        index = Params.indexes[i];
                        indexAux = aux[index] + 1; //GetIndex in CollectedData

                        string s = collData.dt.Rows[j][indexAux].ToString();
                        // Data columns follow aux[index] + 2, not the loop position. When exactly
                        // one series is exported, the column is forced to 2 so its values sit
                        // under its only header. For example, aux 4 would give column 6, but it
                        // becomes column 2.
                        if (Params.indexes.Length == 1)
                            indexAux = 1;

                        xl.Cell(sheet1, j + 2, indexAux + 1, s);
                    }
                }
                // Any existing file is deleted first, so SaveAs writes to a path that does not
                // exist.
                if (System.IO.File.Exists(FileName))
                    System.IO.File.Delete(FileName);
                xl.SaveAs(wb, FileName);
                xl.Close(wb);
            }
        }

        /////------------------Send e-mail-----
        private void SendPicture()
        {
            // Writes to a fixed "Chart.bmp" or "Chart.emf" in the user folder, replacing any
            // earlier one, and then mails that file. The folder path is joined by plain
            // concatenation, so it must end in a separator for the file to land inside the folder.
            PictureParams bmpParams = GetPictureParams();
            string path = PersistantData.GetCurrentUserPath() + "Chart.";
            switch (GetPictureFormat())
            {
                case PictureFormat.BITMAP:
                    Bitmap bmp = SaveToBitmap(bmpParams);
                    path += "bmp";
                    bmp.Save(path, ImageFormat.Bmp);
                    bmp.Dispose();
                    break;
                case PictureFormat.METAFILE:
                    path += "emf";
                    SaveEmfToFile(path, bmpParams);
                    break;
            }
            SendMail(path);
        }
        private void SendData()
        {
            string str = "";
            // As in SendPicture, the fixed file name is appended directly to the user path, and
            // each format overwrites its own Chart.* file before SendMail attaches it.
            string path = PersistantData.GetCurrentUserPath();
            Params = GetSaveDataParams();
            switch (GetDataFormat())
            {
                case DataFormat.TEXT:
                    Application.UseWaitCursor = true;
                    Application.DoEvents();
                    SaveText(out str, logSystem.GetCollData(), g_VarStruct, Params);
                    path += "Chart.txt";
                    SaveToTextFile(path, str);
                    break;
                case DataFormat.XML:
                    Application.UseWaitCursor = true;
                    Application.DoEvents();
                    SaveXML(out str, logSystem.GetCollData(), g_VarStruct, Params);
                    path += "Chart.xml";
                    SaveToTextFile(path, str);
                    break;
                case DataFormat.HTML:
                    Application.UseWaitCursor = true;
                    Application.DoEvents();
                    SaveHTML(out str, logSystem.GetCollData(), g_VarStruct, Params);
                    path += "Chart.html";
                    SaveToTextFile(path, str);
                    break;
                case DataFormat.EXCEL:
                    Application.UseWaitCursor = true;
                    Application.DoEvents();
                    path += "Chart.xls";
                    SaveEXCEL(out str, logSystem.GetCollData(), g_VarStruct,
                                    Params, path);
                    break;
                case DataFormat.NONE:
                    break;
            }
            SendMail(path);
            Application.UseWaitCursor = false;
        }
        /// <summary>
        /// Sends the file with a fixed subject and a one-space body. An error box is shown when
        /// EmailController reports failure.
        /// </summary>
        private void SendMail(string path)
        {
            if (!EmailController.SendMail(path, "Collected Data by USB2IIC GUI", " "))
                MessageBox.Show("Can't send the mail!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        //---------------------------------------------
        private SaveParams GetSaveDataParams()
        {
            // Refreshes the shared Params from the Data tab controls. The quote comes from
            // textBox2, whose MaxLength of 1 keeps typed input to the single character that
            // Convert.ToChar needs. An empty box leaves the quote at '\0'.
            Params.pointIndex = checkBoxPointIndex.Checked;
            Params.Header = checkBoxHeader.Checked;
            char delimiter ='\x0000';
            Params.Quote = delimiter;
            if (textBox2.Text != "")
            {
                delimiter = Convert.ToChar(textBox2.Text);
                Params.Quote = delimiter;
            }
            //------delimiter
            Params.DelimiterName = comboBoxDelimiter.Text;
            delimiter = '\x0000';
            // Indices 0 to 3 map to space, tab, comma and colon. Index 4 ("Custom") reads
            // textBox1, or leaves '\0' when it is empty, which GetDelimiter turns into no
            // separator.
            switch (comboBoxDelimiter.SelectedIndex)
            {
                case (0):
                    delimiter = ' ';
                    break;
                case (1):
                    delimiter = '\t';
                    break;
                case (2):
                    delimiter = ',';
                    break;
                case (3):
                    delimiter = ':';
                    break;
                case (4):
                    if (textBox1.Text != "")
                        delimiter = Convert.ToChar(textBox1.Text);
                    break;
                default:
                    delimiter = '\x0000';
                    break;
            }
            Params.Delimiter = delimiter;

            //------- links to series -------
            int[] indexTable = null;
            g_VarStruct.GetIndexTable(ref indexTable);
            // A single selected series gives a one-element array. "(all)" rebuilds the array from
            // every later combo item, growing it by one per name; Array.Resize also handles the
            // initial null. For example, the items "(all)", "A", "B" give [index(A), index(B)].
            if (comboBoxSeries.SelectedIndex != 0)
            {
                Array.Resize<int>(ref Params.indexes, 1);
                Params.indexes[Params.indexes.Length - 1] = g_VarStruct.GetIndexByName(comboBoxSeries.Items[comboBoxSeries.SelectedIndex].ToString());
            }
            else
            {
                Array.Resize<int>(ref Params.indexes, 0);
                for (int i = 1; i < comboBoxSeries.Items.Count; i++)
                {
                    Array.Resize<int>(ref Params.indexes, i);
                    Params.indexes[Params.indexes.Length - 1] = g_VarStruct.GetIndexByName(comboBoxSeries.Items[i].ToString());
                }
            }
            //---------------------------------
            return Params;
        }
        /// <summary>
        /// Radio buttons are checked in a fixed order (Text, XML, HTML, Excel), and the first
        /// checked one decides. Radio grouping normally leaves exactly one checked.
        /// </summary>
        private DataFormat GetDataFormat()
        {
            if (radioButtonText.Checked)
                return DataFormat.TEXT;
            else if (radioButtonXML.Checked)
                return DataFormat.XML;
            else if (radioButtonHTMLTable.Checked)
                return DataFormat.HTML;
            else if (radioButtonExcel.Checked)
                return DataFormat.EXCEL;
            else
                return DataFormat.NONE;
        }

        //------------------ END ----------
	}
}
