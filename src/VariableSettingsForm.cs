/*
 * Dialog that edits chart display settings. It has a grid of variable rows (active flag, name,
 * numeric type, sign, scale, offset, plot color), a grid of flag rows that each take a bit mask
 * from one of the active variables, and chart options such as packet print interval, scroll,
 * X-axis unit and a fixed or automatic Y range. A caller fills the controls from a ConfigData with
 * LoadStructToForm and reads them back with SaveFormToStruct, which pair grid row i with list
 * entry i. Each cell edit is checked on CellEndEdit; if the new text is rejected, the value
 * captured on CellBeginEdit is written back. The Load... and Save... buttons move settings between
 * the grids and an .ini file through the form's own ConfigData, l_VarStruct.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using PP_COM_Wrapper;

using I2C_ScriptEngine;

namespace USBtoI2C
{
    public class VarSettingsForm : Form
    {
        /// <summary>
        /// Container passed to both ImageLists when they are created, so Dispose releases them
        /// through it.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Holds the ConfigData handed in by SetGlobalVarStruct.
        /// </summary>
        private ConfigData g_VarStruct;
        /// <summary>
        /// Working settings used by the Load... and Save... buttons; the Load event replaces its
        /// lists with 32 variable and 16 flag entries.
        /// </summary>
        private ConfigData l_VarStruct = new ConfigData();

        /// <summary>
        /// Set through SetIActions and stored.
        /// </summary>
        private IActions actions;

        private TabControl tabControl;
        private TabPage tabPageVariables;
        private TabPage tabPageFlags;
        private Panel panel;
        private Button buttonLoad;
        private Button buttonSave;
        private Button buttonOk;
        private Button buttoncCancel;
        private Label labelPrintPacket;
        private NumericUpDown numericUpDownScroll;
        private NumericUpDown numericUpDownPrintPacket;
        private Label labelScroll;
        private RadioButton radioButtonTime;
        private RadioButton radioButtonCount;
        private CheckBox checkBoxAutoRange;
        private Label labelMax;
        private Label labelMin;
        private MaskedTextBox maskedTextBoxMax;
        private MaskedTextBox maskedTextBoxMin;

        /// <summary>
        /// Last accepted Y-axis minimum and maximum. They are seeded by SetMinMaxValues when the
        /// form loads and written back into both boxes whenever a Min/Max check fails.
        /// </summary>
        private int mtbMin;
        private int mtbMax;

        /// <summary>
        /// Cell text captured in CellBeginEdit for the name, scale and offset columns, and restored
        /// by the validators if the edited value is rejected.
        /// </summary>
        private string previousVariableValue = "";
        private string previousScaleValue = "";
        private string previousOffsetValue = "";

        /// <summary>
        /// Same for the Flags grid's FlagName and BitMask cells; an invalid mask is replaced by
        /// previousBitMaskValue.
        /// </summary>
        private string previousFlagValue = "";
        private string previousBitMaskValue = "";

        private ImageList imageListButtons;
        private DataGridView dataGridViewVariables;
        private ImageList imageListColors;
        private DataGridView dataGridViewFlags;
        private DataGridViewTextBoxColumn N;
        private DataGridViewCheckBoxColumn Active;
        private DataGridViewComboBoxColumn VariableName;
        private DataGridViewTextBoxColumn FlagName;
        private DataGridViewTextBoxColumn BitMask;
        private DataGridViewCheckBoxColumn Inversion;
        private DataGridViewTextBoxColumn ColNumber;
        private DataGridViewCheckBoxColumn ColActive;
        private DataGridViewTextBoxColumn ColVarName;
        private DataGridViewComboBoxColumn ColType;
        private DataGridViewCheckBoxColumn ColSign;
        private DataGridViewTextBoxColumn ColScale;
        private DataGridViewTextBoxColumn ColOffset;
        private DataGridViewComboBoxColumn ColColor;
        /// <summary>
        /// Editing ComboBox of the Color column, kept so cb_DrawItem can read its items; the grid
        /// hands the same control to later combo edits, including the Type column.
        /// </summary>
        private ComboBox cb;

        private OpenFileDialog openVariablesSettingsFileDialog;
        private SaveFileDialog saveVariablesSettingsFileDialog;

        /// <summary>
        /// components owns the image lists, so disposing it releases them along with the form.
        /// </summary>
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
        /// Builds both grids and the chart-options panel, with several settings that other methods
        /// rely on. Neither grid lets users add or delete rows, so rows come only from code and no
        /// empty new-row sits at the end. Cells enter edit mode on focus, and the check box columns
        /// use the strings "True" and "False". The Min/Max boxes start disabled because Auto Range
        /// starts checked, and their int ValidatingType is what raises TypeValidationCompleted.
        /// ColColor gets no items here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VarSettingsForm));
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageVariables = new System.Windows.Forms.TabPage();
            this.dataGridViewVariables = new System.Windows.Forms.DataGridView();
            this.ColNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColActive = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColVarName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColType = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.ColSign = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ColScale = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColOffset = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColColor = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.tabPageFlags = new System.Windows.Forms.TabPage();
            this.dataGridViewFlags = new System.Windows.Forms.DataGridView();
            this.N = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Active = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.VariableName = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.FlagName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BitMask = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Inversion = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.panel = new System.Windows.Forms.Panel();
            this.labelMax = new System.Windows.Forms.Label();
            this.labelMin = new System.Windows.Forms.Label();
            this.maskedTextBoxMax = new System.Windows.Forms.MaskedTextBox();
            this.maskedTextBoxMin = new System.Windows.Forms.MaskedTextBox();
            this.checkBoxAutoRange = new System.Windows.Forms.CheckBox();
            this.radioButtonTime = new System.Windows.Forms.RadioButton();
            this.radioButtonCount = new System.Windows.Forms.RadioButton();
            this.labelScroll = new System.Windows.Forms.Label();
            this.labelPrintPacket = new System.Windows.Forms.Label();
            this.numericUpDownScroll = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPrintPacket = new System.Windows.Forms.NumericUpDown();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.imageListButtons = new System.Windows.Forms.ImageList(this.components);
            this.imageListColors = new System.Windows.Forms.ImageList(this.components);
            this.buttoncCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.openVariablesSettingsFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveVariablesSettingsFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.tabControl.SuspendLayout();
            this.tabPageVariables.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVariables)).BeginInit();
            this.tabPageFlags.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFlags)).BeginInit();
            this.panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownScroll)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPrintPacket)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageVariables);
            this.tabControl.Controls.Add(this.tabPageFlags);
            this.tabControl.Location = new System.Drawing.Point(1, 1);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(515, 224);
            this.tabControl.TabIndex = 1;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageVariables
            // 
            this.tabPageVariables.Controls.Add(this.dataGridViewVariables);
            this.tabPageVariables.Location = new System.Drawing.Point(4, 22);
            this.tabPageVariables.Name = "tabPageVariables";
            this.tabPageVariables.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVariables.Size = new System.Drawing.Size(507, 198);
            this.tabPageVariables.TabIndex = 0;
            this.tabPageVariables.Text = "Variables";
            this.tabPageVariables.UseVisualStyleBackColor = true;
            // 
            // dataGridViewVariables
            // 
            this.dataGridViewVariables.AllowUserToAddRows = false;
            this.dataGridViewVariables.AllowUserToDeleteRows = false;
            this.dataGridViewVariables.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewVariables.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewVariables.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewVariables.ColumnHeadersHeight = 21;
            this.dataGridViewVariables.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewVariables.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColNumber,
            this.ColActive,
            this.ColVarName,
            this.ColType,
            this.ColSign,
            this.ColScale,
            this.ColOffset,
            this.ColColor});
            this.dataGridViewVariables.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridViewVariables.GridColor = System.Drawing.SystemColors.ButtonFace;
            this.dataGridViewVariables.Location = new System.Drawing.Point(3, 3);
            this.dataGridViewVariables.Margin = new System.Windows.Forms.Padding(0);
            this.dataGridViewVariables.Name = "dataGridViewVariables";
            this.dataGridViewVariables.RowHeadersVisible = false;
            this.dataGridViewVariables.Size = new System.Drawing.Size(501, 192);
            this.dataGridViewVariables.TabIndex = 0;
            this.dataGridViewVariables.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridViewVariables_CellBeginEdit);
            this.dataGridViewVariables.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewVariables_CellEndEdit);
            this.dataGridViewVariables.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridViewVariables_EditingControlShowing);
            this.dataGridViewVariables.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewVariables_DataError);
            // 
            // ColNumber
            // 
            this.ColNumber.FillWeight = 49.39108F;
            this.ColNumber.HeaderText = "N";
            this.ColNumber.Name = "ColNumber";
            this.ColNumber.ReadOnly = true;
            this.ColNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColActive
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.NullValue = false;
            this.ColActive.DefaultCellStyle = dataGridViewCellStyle2;
            this.ColActive.FalseValue = "False";
            this.ColActive.FillWeight = 79.52229F;
            this.ColActive.HeaderText = "Active";
            this.ColActive.IndeterminateValue = "None";
            this.ColActive.Name = "ColActive";
            this.ColActive.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColActive.TrueValue = "True";
            // 
            // ColVarName
            // 
            this.ColVarName.FillWeight = 142.4107F;
            this.ColVarName.HeaderText = "Variable Name";
            this.ColVarName.Name = "ColVarName";
            this.ColVarName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColType
            // 
            this.ColType.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.ColType.FillWeight = 112.6176F;
            this.ColType.HeaderText = "Type";
            this.ColType.Items.AddRange(new object[] {
            "byte",
            "int",
            "long int",
            "float"});
            this.ColType.Name = "ColType";
            this.ColType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // ColSign
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.NullValue = false;
            this.ColSign.DefaultCellStyle = dataGridViewCellStyle3;
            this.ColSign.FalseValue = "False";
            this.ColSign.FillWeight = 52.79189F;
            this.ColSign.HeaderText = "Sign";
            this.ColSign.IndeterminateValue = "None";
            this.ColSign.Name = "ColSign";
            this.ColSign.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ColSign.TrueValue = "True";
            // 
            // ColScale
            // 
            this.ColScale.FillWeight = 121.2565F;
            this.ColScale.HeaderText = "Scale";
            this.ColScale.Name = "ColScale";
            this.ColScale.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColOffset
            // 
            this.ColOffset.FillWeight = 124.7048F;
            this.ColOffset.HeaderText = "Offset";
            this.ColOffset.Name = "ColOffset";
            this.ColOffset.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ColColor
            // 
            this.ColColor.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.ColColor.FillWeight = 117.3052F;
            this.ColColor.HeaderText = "Color";
            this.ColColor.Name = "ColColor";
            this.ColColor.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // tabPageFlags
            // 
            this.tabPageFlags.Controls.Add(this.dataGridViewFlags);
            this.tabPageFlags.Location = new System.Drawing.Point(4, 22);
            this.tabPageFlags.Name = "tabPageFlags";
            this.tabPageFlags.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageFlags.Size = new System.Drawing.Size(507, 198);
            this.tabPageFlags.TabIndex = 1;
            this.tabPageFlags.Text = "Flags";
            this.tabPageFlags.UseVisualStyleBackColor = true;
            // 
            // dataGridViewFlags
            // 
            this.dataGridViewFlags.AllowUserToAddRows = false;
            this.dataGridViewFlags.AllowUserToDeleteRows = false;
            this.dataGridViewFlags.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewFlags.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewFlags.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewFlags.ColumnHeadersHeight = 21;
            this.dataGridViewFlags.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewFlags.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.N,
            this.Active,
            this.VariableName,
            this.FlagName,
            this.BitMask,
            this.Inversion});
            this.dataGridViewFlags.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewFlags.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridViewFlags.GridColor = System.Drawing.SystemColors.ButtonFace;
            this.dataGridViewFlags.Location = new System.Drawing.Point(3, 3);
            this.dataGridViewFlags.Name = "dataGridViewFlags";
            this.dataGridViewFlags.RowHeadersVisible = false;
            this.dataGridViewFlags.Size = new System.Drawing.Size(501, 192);
            this.dataGridViewFlags.TabIndex = 0;
            this.dataGridViewFlags.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridViewFlags_CellBeginEdit);
            this.dataGridViewFlags.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewFlags_CellEndEdit);
            this.dataGridViewFlags.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridViewFlags_DataError);
            // 
            // N
            // 
            this.N.FillWeight = 36.54822F;
            this.N.HeaderText = "N";
            this.N.Name = "N";
            this.N.ReadOnly = true;
            this.N.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Active
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.NullValue = false;
            this.Active.DefaultCellStyle = dataGridViewCellStyle4;
            this.Active.FalseValue = "False";
            this.Active.FillWeight = 52.99649F;
            this.Active.HeaderText = "Active";
            this.Active.IndeterminateValue = "None";
            this.Active.Name = "Active";
            this.Active.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Active.TrueValue = "True";
            // 
            // VariableName
            // 
            this.VariableName.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.Nothing;
            this.VariableName.FillWeight = 150.4667F;
            this.VariableName.HeaderText = "Variable Name";
            this.VariableName.Name = "VariableName";
            this.VariableName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // FlagName
            // 
            this.FlagName.FillWeight = 109.908F;
            this.FlagName.HeaderText = "Flag Name";
            this.FlagName.Name = "FlagName";
            this.FlagName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // BitMask
            // 
            this.BitMask.FillWeight = 140.1726F;
            this.BitMask.HeaderText = "Bit Mask(HEX)";
            this.BitMask.Name = "BitMask";
            this.BitMask.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Inversion
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle5.NullValue = false;
            this.Inversion.DefaultCellStyle = dataGridViewCellStyle5;
            this.Inversion.FalseValue = "False";
            this.Inversion.FillWeight = 109.908F;
            this.Inversion.HeaderText = "Inversion";
            this.Inversion.IndeterminateValue = "None";
            this.Inversion.Name = "Inversion";
            this.Inversion.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Inversion.TrueValue = "True";
            // 
            // panel
            // 
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel.Controls.Add(this.labelMax);
            this.panel.Controls.Add(this.labelMin);
            this.panel.Controls.Add(this.maskedTextBoxMax);
            this.panel.Controls.Add(this.maskedTextBoxMin);
            this.panel.Controls.Add(this.checkBoxAutoRange);
            this.panel.Controls.Add(this.radioButtonTime);
            this.panel.Controls.Add(this.radioButtonCount);
            this.panel.Controls.Add(this.labelScroll);
            this.panel.Controls.Add(this.labelPrintPacket);
            this.panel.Controls.Add(this.numericUpDownScroll);
            this.panel.Controls.Add(this.numericUpDownPrintPacket);
            this.panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.panel.Location = new System.Drawing.Point(-2, 224);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(520, 62);
            this.panel.TabIndex = 1;
            // 
            // labelMax
            // 
            this.labelMax.AutoSize = true;
            this.labelMax.Location = new System.Drawing.Point(404, 33);
            this.labelMax.Name = "labelMax";
            this.labelMax.Size = new System.Drawing.Size(27, 13);
            this.labelMax.TabIndex = 10;
            this.labelMax.Text = "Max";
            // 
            // labelMin
            // 
            this.labelMin.AutoSize = true;
            this.labelMin.Location = new System.Drawing.Point(309, 32);
            this.labelMin.Name = "labelMin";
            this.labelMin.Size = new System.Drawing.Size(24, 13);
            this.labelMin.TabIndex = 9;
            this.labelMin.Text = "Min";
            // 
            // maskedTextBoxMax
            // 
            this.maskedTextBoxMax.Enabled = false;
            this.maskedTextBoxMax.Location = new System.Drawing.Point(432, 30);
            this.maskedTextBoxMax.Name = "maskedTextBoxMax";
            this.maskedTextBoxMax.Size = new System.Drawing.Size(50, 20);
            this.maskedTextBoxMax.TabIndex = 8;
            this.maskedTextBoxMax.Text = "1000";
            this.maskedTextBoxMax.ValidatingType = typeof(int);
            this.maskedTextBoxMax.KeyDown += new System.Windows.Forms.KeyEventHandler(this.maskedTextBoxMax_KeyDown);
            this.maskedTextBoxMax.TypeValidationCompleted += new System.Windows.Forms.TypeValidationEventHandler(this.maskedTextBoxMax_TypeValidationCompleted);
            // 
            // maskedTextBoxMin
            // 
            this.maskedTextBoxMin.Enabled = false;
            this.maskedTextBoxMin.Location = new System.Drawing.Point(335, 29);
            this.maskedTextBoxMin.Name = "maskedTextBoxMin";
            this.maskedTextBoxMin.Size = new System.Drawing.Size(58, 20);
            this.maskedTextBoxMin.TabIndex = 7;
            this.maskedTextBoxMin.Text = "0";
            this.maskedTextBoxMin.ValidatingType = typeof(int);
            this.maskedTextBoxMin.KeyDown += new System.Windows.Forms.KeyEventHandler(this.maskedTextBoxMin_KeyDown);
            this.maskedTextBoxMin.TypeValidationCompleted += new System.Windows.Forms.TypeValidationEventHandler(this.maskedTextBoxMin_TypeValidationCompleted);
            // 
            // checkBoxAutoRange
            // 
            this.checkBoxAutoRange.AutoSize = true;
            this.checkBoxAutoRange.Checked = true;
            this.checkBoxAutoRange.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAutoRange.Location = new System.Drawing.Point(312, 5);
            this.checkBoxAutoRange.Name = "checkBoxAutoRange";
            this.checkBoxAutoRange.Size = new System.Drawing.Size(124, 17);
            this.checkBoxAutoRange.TabIndex = 6;
            this.checkBoxAutoRange.Text = "Auto Range of AxisY";
            this.checkBoxAutoRange.UseVisualStyleBackColor = true;
            this.checkBoxAutoRange.CheckedChanged += new System.EventHandler(this.checkBoxAutoRange_CheckedChanged);
            // 
            // radioButtonTime
            // 
            this.radioButtonTime.AutoSize = true;
            this.radioButtonTime.Location = new System.Drawing.Point(176, 32);
            this.radioButtonTime.Name = "radioButtonTime";
            this.radioButtonTime.Size = new System.Drawing.Size(92, 17);
            this.radioButtonTime.TabIndex = 5;
            this.radioButtonTime.Text = "AxisX is a time";
            this.radioButtonTime.UseVisualStyleBackColor = true;
            // 
            // radioButtonCount
            // 
            this.radioButtonCount.AutoSize = true;
            this.radioButtonCount.Checked = true;
            this.radioButtonCount.Location = new System.Drawing.Point(176, 8);
            this.radioButtonCount.Name = "radioButtonCount";
            this.radioButtonCount.Size = new System.Drawing.Size(100, 17);
            this.radioButtonCount.TabIndex = 4;
            this.radioButtonCount.TabStop = true;
            this.radioButtonCount.Text = "AxisX is a count";
            this.radioButtonCount.UseVisualStyleBackColor = true;
            // 
            // labelScroll
            // 
            this.labelScroll.AutoSize = true;
            this.labelScroll.Location = new System.Drawing.Point(64, 38);
            this.labelScroll.Name = "labelScroll";
            this.labelScroll.Size = new System.Drawing.Size(33, 13);
            this.labelScroll.TabIndex = 3;
            this.labelScroll.Text = "Scroll";
            // 
            // labelPrintPacket
            // 
            this.labelPrintPacket.AutoSize = true;
            this.labelPrintPacket.Location = new System.Drawing.Point(8, 9);
            this.labelPrintPacket.Name = "labelPrintPacket";
            this.labelPrintPacket.Size = new System.Drawing.Size(93, 13);
            this.labelPrintPacket.TabIndex = 2;
            this.labelPrintPacket.Text = "Print packet every";
            // 
            // numericUpDownScroll
            // 
            this.numericUpDownScroll.Location = new System.Drawing.Point(103, 35);
            this.numericUpDownScroll.Maximum = new decimal(new int[] {
            50000,
            0,
            0,
            0});
            this.numericUpDownScroll.Name = "numericUpDownScroll";
            this.numericUpDownScroll.Size = new System.Drawing.Size(48, 20);
            this.numericUpDownScroll.TabIndex = 1;
            // 
            // numericUpDownPrintPacket
            // 
            this.numericUpDownPrintPacket.Location = new System.Drawing.Point(103, 5);
            this.numericUpDownPrintPacket.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownPrintPacket.Name = "numericUpDownPrintPacket";
            this.numericUpDownPrintPacket.Size = new System.Drawing.Size(48, 20);
            this.numericUpDownPrintPacket.TabIndex = 0;
            this.numericUpDownPrintPacket.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // buttonLoad
            // 
            this.buttonLoad.Location = new System.Drawing.Point(12, 307);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(70, 23);
            this.buttonLoad.TabIndex = 2;
            this.buttonLoad.Text = "Load...";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(95, 307);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(70, 23);
            this.buttonSave.TabIndex = 3;
            this.buttonSave.Text = "Save...";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // imageListButtons
            // 
            this.imageListButtons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButtons.ImageStream")));
            this.imageListButtons.TransparentColor = System.Drawing.Color.White;
            this.imageListButtons.Images.SetKeyName(0, "Ok.bmp");
            this.imageListButtons.Images.SetKeyName(1, "Cancel.bmp");
            // 
            // imageListColors
            // 
            this.imageListColors.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListColors.ImageStream")));
            this.imageListColors.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListColors.Images.SetKeyName(0, "Black.bmp");
            this.imageListColors.Images.SetKeyName(1, "Blue.bmp");
            this.imageListColors.Images.SetKeyName(2, "BlueViolet.bmp");
            this.imageListColors.Images.SetKeyName(3, "Chocolate.bmp");
            this.imageListColors.Images.SetKeyName(4, "Gray.bmp");
            this.imageListColors.Images.SetKeyName(5, "Green.bmp");
            this.imageListColors.Images.SetKeyName(6, "Lawngreen.bmp");
            this.imageListColors.Images.SetKeyName(7, "Lime.bmp");
            this.imageListColors.Images.SetKeyName(8, "Magenta.bmp");
            this.imageListColors.Images.SetKeyName(9, "Maroon.bmp");
            this.imageListColors.Images.SetKeyName(10, "MidnighBlue.bmp");
            this.imageListColors.Images.SetKeyName(11, "Olive.bmp");
            this.imageListColors.Images.SetKeyName(12, "Orange.bmp");
            this.imageListColors.Images.SetKeyName(13, "OrangeRed.bmp");
            this.imageListColors.Images.SetKeyName(14, "Purple.bmp");
            this.imageListColors.Images.SetKeyName(15, "Red.bmp");
            this.imageListColors.Images.SetKeyName(16, "SaddleBrown.bmp");
            this.imageListColors.Images.SetKeyName(17, "Seagreen.bmp");
            // 
            // buttoncCancel
            // 
            this.buttoncCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttoncCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttoncCancel.ImageIndex = 1;
            this.buttoncCancel.ImageList = this.imageListButtons;
            this.buttoncCancel.Location = new System.Drawing.Point(260, 307);
            this.buttoncCancel.Name = "buttoncCancel";
            this.buttoncCancel.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.buttoncCancel.Size = new System.Drawing.Size(70, 23);
            this.buttoncCancel.TabIndex = 5;
            this.buttoncCancel.Text = "    Cancel";
            this.buttoncCancel.UseVisualStyleBackColor = true;
            this.buttoncCancel.Click += new System.EventHandler(this.buttoncCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonOk.ImageIndex = 0;
            this.buttonOk.ImageList = this.imageListButtons;
            this.buttonOk.Location = new System.Drawing.Point(177, 307);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Padding = new System.Windows.Forms.Padding(12, 0, 0, 0);
            this.buttonOk.Size = new System.Drawing.Size(70, 23);
            this.buttonOk.TabIndex = 4;
            this.buttonOk.Text = " OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // openVariablesSettingsFileDialog
            // 
            this.openVariablesSettingsFileDialog.Filter = "ini (*.ini)|*.ini";
            this.openVariablesSettingsFileDialog.Title = "Open";
            // 
            // saveVariablesSettingsFileDialog
            // 
            this.saveVariablesSettingsFileDialog.Filter = "ini (*.ini)|*.ini";
            this.saveVariablesSettingsFileDialog.Title = "Save as";
            // 
            // VarSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 381);
            this.Controls.Add(this.buttoncCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.panel);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(523, 413);
            this.MinimumSize = new System.Drawing.Size(523, 413);
            this.Name = "VarSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Variable Settings";
            this.TransparencyKey = System.Drawing.Color.Red;
            this.Load += new System.EventHandler(this.VarSettingsForm_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPageVariables.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewVariables)).EndInit();
            this.tabPageFlags.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewFlags)).EndInit();
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownScroll)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPrintPacket)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Fills the Color column's choices. The names must match the cases in StringToColor, or
        /// their swatches are painted black. The constructor runs this right after
        /// InitializeComponent, so color values set into rows later find a matching item.
        /// </summary>
        private void InitComboBox()
        {
            /* инициализация списка */
            this.ColColor.Items.Add("Black");
            this.ColColor.Items.Add("Blue");
            this.ColColor.Items.Add("BlueViolet");
            this.ColColor.Items.Add("Chocolate");
            this.ColColor.Items.Add("Gray");
            this.ColColor.Items.Add("Green");
            this.ColColor.Items.Add("LawnGreen");
            this.ColColor.Items.Add("Lime");
            this.ColColor.Items.Add("Magenta");
            this.ColColor.Items.Add("Maroon");
            this.ColColor.Items.Add("MidnightBlue");
            this.ColColor.Items.Add("Olive");
            this.ColColor.Items.Add("Orange");
            this.ColColor.Items.Add("OrangeRed");
            this.ColColor.Items.Add("Purple");
            this.ColColor.Items.Add("Red");
            this.ColColor.Items.Add("SaddleBrown");
            this.ColColor.Items.Add("SeaGreen");
        }

        /// <summary>
        /// Maps a color-name item to the Color used for its swatch; unknown or misspelled names
        /// fall back to Black.
        /// </summary>
        private Color StringToColor(string StrColor)
        {
            Color Col = Color.Black;

            switch (StrColor)
            {
                case "Black"        : Col = Color.Black; break;
                case "Blue"         : Col = Color.Blue; break;
                case "BlueViolet"   : Col = Color.BlueViolet; break;
                case "Chocolate"    : Col = Color.Chocolate; break;
                case "Gray"         : Col = Color.Gray; break;
                case "Green"        : Col = Color.Green; break;
                case "LawnGreen"    : Col = Color.LawnGreen; break;
                case "Lime"         : Col = Color.Lime; break;
                case "Magenta"      : Col = Color.Magenta; break;
                case "Maroon"       : Col = Color.Maroon; break;
                case "MidnightBlue" : Col = Color.MidnightBlue; break;
                case "Olive"        : Col = Color.Olive; break;
                case "Orange"       : Col = Color.Orange; break;
                case "OrangeRed"    : Col = Color.OrangeRed; break;
                case "Purple"       : Col = Color.Purple; break;
                // "Red" is built from #ff0001 rather than Color.Red, one step off pure red, which
                // is the form's TransparencyKey. Such a color's Name is its hex text "ffff0001",
                // which cb_DrawItem turns back into "Red".
                case "Red"          : Col = ColorTranslator.FromHtml("#ff0001"); break;
                case "SaddleBrown"  : Col = Color.SaddleBrown; break;
                case "SeaGreen"     : Col = Color.SeaGreen; break;
                default             : Col = Color.Black; break;
            }
            return Col;
        }

        /// <summary>
        /// Fills the Variables grid with 32 default rows: type int, scale 1, offset 0 and the first
        /// color. Because the prefix switches once i passes 7, rows 1 to 7 are named key1 to key7
        /// and rows 8 to 32 are named Var8 to Var32.
        /// </summary>
        private void AddDataGridViewRowsVariable()
        {
            int cell_num = 0;
            string pref_var_name = "key";

            for (int i = 1; i <= 32; i++)
            {
                // Rows.Add returns the new index. With AllowUserToAddRows off there is no trailing
                // new row, so Rows.Count - 1 below yields the same index.
                cell_num = dataGridViewVariables.Rows.Add();
                dataGridViewVariables.Rows[cell_num].Height = 22;
                dataGridViewVariables.Rows[cell_num].Resizable = DataGridViewTriState.False;
                cell_num = dataGridViewVariables.Rows.Count - 1;

                dataGridViewVariables.Rows[cell_num].Cells[0].Value = (i).ToString();
                if (i > 7) pref_var_name = "Var";
                dataGridViewVariables.Rows[cell_num].Cells[2].Value = pref_var_name + i.ToString();
                dataGridViewVariables.Rows[cell_num].Cells[3].Value = "int";
                dataGridViewVariables.Rows[cell_num].Cells[5].Value = "1";
                dataGridViewVariables.Rows[cell_num].Cells[6].Value = "0";
                dataGridViewVariables.Rows[cell_num].Cells[7].Value = ColColor.Items[0].ToString();
            }
        }
        /// <summary>
        /// Fills the Flags grid with 16 default rows, each with an empty variable and mask
        /// 00000000. Flag names come from the zero-based index in upper-case hex: row 1 gets gf0,
        /// row 11 gets gfA and row 16 gets gfF.
        /// </summary>
        private void AddDataGridViewRowsFlags()
        {
            int cell_num = 0;
            for (int i = 1; i <= 16; i++)
            {
                cell_num = dataGridViewFlags.Rows.Add();
                dataGridViewFlags.Rows[cell_num].Height = 22;
                dataGridViewFlags.Rows[cell_num].Resizable = DataGridViewTriState.False;
                cell_num = dataGridViewFlags.Rows.Count - 1;

                dataGridViewFlags.Rows[cell_num].Cells[0].Value = (i).ToString();
                dataGridViewFlags.Rows[cell_num].Cells[2].Value = "";
                dataGridViewFlags.Rows[cell_num].Cells[3].Value = "gf" + Convert.ToString(i-1,16).ToUpper();
                dataGridViewFlags.Rows[cell_num].Cells[4].Value = "00000000";
            }
        }

        /// <summary>
        /// Builds the controls and then the color list; the grids hold no rows until code in this
        /// class adds them.
        /// </summary>
        public VarSettingsForm()
        {
            InitializeComponent();
            InitComboBox();
        }

        /// <summary>
        /// Keeps the caller's ConfigData in g_VarStruct; the ref parameter does not tie the field
        /// to the caller's variable, so a later reassignment of that variable is not seen here.
        /// </summary>
        public void SetGlobalVarStruct(ref ConfigData varStruct)
        {
            g_VarStruct = varStruct;
        }

        public void SetIActions(IActions actions)
        {
            this.actions = actions;
        }

        /// <summary>
        /// Returns the folder part of a chosen file path, or "" when the dialog has no file name
        /// yet.
        /// </summary>
        private string GetPath(string path)
        {
            if (path == "") return "";
            else
            {
                return System.IO.Path.GetDirectoryName(path);
            }
        }
        /// <summary>
        /// Reports the folders of the last opened and last saved files. Each falls back to its
        /// dialog's InitialDirectory when that dialog has no file name. SetLoadSavePath takes the
        /// same pair back.
        /// </summary>
        public void GetLoadSavePath(out string loadPath, out string savePath)
        {
            loadPath = GetPath(openVariablesSettingsFileDialog.FileName);
            savePath = GetPath(saveVariablesSettingsFileDialog.FileName);

            if (loadPath == "") loadPath = openVariablesSettingsFileDialog.InitialDirectory;
            if (savePath == "") savePath = saveVariablesSettingsFileDialog.InitialDirectory;

        }

        public void SetLoadSavePath(string loadPath, string savePath)
        {
            openVariablesSettingsFileDialog.InitialDirectory = loadPath;
            saveVariablesSettingsFileDialog.InitialDirectory = savePath;
        }
        
        #region Load/Save Struct Data to Form
        /// <summary>
        /// Copies a ConfigData into the controls. NumericUpDown throws when set outside its range,
        /// so Packet must lie within 1 to 100 (the print-packet box keeps the default maximum) and
        /// Scroll within 0 to 50000. An AxisX_Type that is neither Count nor Time leaves both radio
        /// buttons clear.
        /// </summary>
        public void LoadStructToForm(ConfigData varStruct)
        {
            numericUpDownPrintPacket.Value = varStruct.ChartSettingsStruct.Packet;
            numericUpDownScroll.Value = varStruct.ChartSettingsStruct.Scroll;

            radioButtonCount.Checked = radioButtonTime.Checked = false;
            if (varStruct.ChartSettingsStruct.AxisX_Type == enumAxisXUnits.Count) radioButtonCount.Checked = true;
            if (varStruct.ChartSettingsStruct.AxisX_Type == enumAxisXUnits.Time)  radioButtonTime.Checked  = true;

            // Setting Checked raises checkBoxAutoRange_CheckedChanged, which enables or disables
            // the Min/Max boxes to match.
            if(varStruct.ChartSettingsStruct.AutoRangeAxisY) checkBoxAutoRange.Checked = true;
            else checkBoxAutoRange.Checked = false;
            
            maskedTextBoxMin.Text = varStruct.ChartSettingsStruct.AxisYMin.ToString();
            maskedTextBoxMax.Text = varStruct.ChartSettingsStruct.AxisYMax.ToString();

            // Variable rows are rebuilt with one row per VarSettings entry, numbered by row
            // position from 1 rather than by the stored Number.
            int cell_num = 0;
            dataGridViewVariables.Rows.Clear();
            VariableName.Items.Clear();
            for (int i = 1; i <= varStruct.VarSettings.Count; i++)
            {
                cell_num = dataGridViewVariables.Rows.Add();
                dataGridViewVariables.Rows[cell_num].Height = 22;
                dataGridViewVariables.Rows[cell_num].Resizable = DataGridViewTriState.False;
                cell_num = dataGridViewVariables.Rows.Count - 1;

                dataGridViewVariables.Rows[cell_num].Cells[0].Value = i.ToString();
                dataGridViewVariables.Rows[cell_num].Cells[1].Value = varStruct.VarSettings[i-1].Active;
                dataGridViewVariables.Rows[cell_num].Cells[2].Value = varStruct.VarSettings[i-1].VariableName;
                dataGridViewVariables.Rows[cell_num].Cells[3].Value = varStruct.VarSettings[i-1].Type;
                dataGridViewVariables.Rows[cell_num].Cells[4].Value = varStruct.VarSettings[i-1].Sign;
                dataGridViewVariables.Rows[cell_num].Cells[5].Value = varStruct.VarSettings[i-1].Scale;
                dataGridViewVariables.Rows[cell_num].Cells[6].Value = varStruct.VarSettings[i-1].Offset;
                dataGridViewVariables.Rows[cell_num].Cells[7].Value = varStruct.VarSettings[i-1].Color;
                if (dataGridViewVariables.Rows[i-1].Cells[1].Value.ToString().ToUpper() == "True".ToUpper())
                        VariableName.Items.Add(dataGridViewVariables.Rows[i-1].Cells[2].Value);
            }
            // The choices are rebuilt from the first 32 rows, so VarSettings must hold at least 32
            // entries with non-null Active values. A row counts as active when its value prints as
            // "true" in any letter case, which covers both a bool true and the string "True".
            VariableName.Items.Clear();
            for (int i = 1; i <= 32; i++)
            {
                if (dataGridViewVariables.Rows[i-1].Cells[1].Value.ToString().ToUpper() == "True".ToUpper())
                    VariableName.Items.Add(dataGridViewVariables.Rows[i-1].Cells[2].Value);
            }

            cell_num = 0;
            dataGridViewFlags.Rows.Clear();
            // Flag rows take their number straight from each FlagSettings entry, unlike the
            // variable rows.
            for (int i = 1; i <= varStruct.FlagsSettings.Count; i++)
            {
                cell_num = dataGridViewFlags.Rows.Add();
                dataGridViewFlags.Rows[cell_num].Height = 22;
                dataGridViewFlags.Rows[cell_num].Resizable = DataGridViewTriState.False;
                cell_num = dataGridViewFlags.Rows.Count - 1;


                dataGridViewFlags.Rows[cell_num].Cells[0].Value = varStruct.FlagsSettings[i-1].Number;
                dataGridViewFlags.Rows[cell_num].Cells[1].Value = varStruct.FlagsSettings[i-1].Active;
                dataGridViewFlags.Rows[cell_num].Cells[2].Value = varStruct.FlagsSettings[i-1].VariableName;
                dataGridViewFlags.Rows[cell_num].Cells[3].Value = varStruct.FlagsSettings[i-1].FlagName;
                dataGridViewFlags.Rows[cell_num].Cells[4].Value = varStruct.FlagsSettings[i-1].BitMask;
                dataGridViewFlags.Rows[cell_num].Cells[5].Value = varStruct.FlagsSettings[i-1].Inversion;

            }


        }

        /// <summary>
        /// Copies the controls back into a ConfigData, reading grid row i-1 for list entry i-1, so
        /// each grid needs at least as many rows as its list has entries. Each entry is read,
        /// changed and stored back into the list, which updates the list whether the entry type is
        /// a class or a struct.
        /// </summary>
        public void SaveFormToStruct(ref ConfigData varStruct)
        {
            varStruct.ChartSettingsStruct.Packet = Convert.ToInt32(numericUpDownPrintPacket.Value);
            varStruct.ChartSettingsStruct.Scroll = Convert.ToInt32(numericUpDownScroll.Value);


            // Count is the result when neither radio button is checked.
            enumAxisXUnits axis_x_type = enumAxisXUnits.Count;
            if (radioButtonCount.Checked) axis_x_type = enumAxisXUnits.Count;
            if (radioButtonTime.Checked) axis_x_type = enumAxisXUnits.Time;
            varStruct.ChartSettingsStruct.AxisX_Type = axis_x_type;


            varStruct.ChartSettingsStruct.AutoRangeAxisY = checkBoxAutoRange.Checked;


            // Convert.ToInt32 throws FormatException on text that is not an integer; the Min/Max
            // checks put the last accepted pair back whenever an edit fails.
            varStruct.ChartSettingsStruct.AxisYMin = Convert.ToInt32(maskedTextBoxMin.Text);
            varStruct.ChartSettingsStruct.AxisYMax = Convert.ToInt32(maskedTextBoxMax.Text);

            int cell_num = 0;

            VariableSettings varSettings;
            for (int i = 1; i <= varStruct.VarSettings.Count; i++)
            {
                varSettings = varStruct.VarSettings[i - 1];
                cell_num = i -1;

                varSettings.Number = Convert.ToInt32(dataGridViewVariables.Rows[cell_num].Cells[0].Value);
                // Convert.ToBoolean accepts both a bool and the strings "True"/"False" that the
                // check box columns use; a null cell converts to false.
                varSettings.Active = Convert.ToBoolean(dataGridViewVariables.Rows[cell_num].Cells[1].Value);
                // Name, type and color cells are read with ToString, so each must be non-null
                // here.
                varSettings.VariableName = dataGridViewVariables.Rows[cell_num].Cells[2].Value.ToString();
                varSettings.Type = dataGridViewVariables.Rows[cell_num].Cells[3].Value.ToString();
                varSettings.Sign = Convert.ToBoolean(dataGridViewVariables.Rows[cell_num].Cells[4].Value);
                varSettings.Scale = Convert.ToDouble(dataGridViewVariables.Rows[cell_num].Cells[5].Value);
                varSettings.Offset = Convert.ToDouble(dataGridViewVariables.Rows[cell_num].Cells[6].Value);
                varSettings.Color = dataGridViewVariables.Rows[cell_num].Cells[7].Value.ToString();

                varStruct.VarSettings[i - 1] = varSettings;
            }

            cell_num = 0;
            for (int i = 1; i <= varStruct.FlagsSettings.Count; i++)
            {
                FlagSettings flagSettings = varStruct.FlagsSettings[i-1];
                cell_num = i - 1;

                flagSettings.Number = Convert.ToInt32(dataGridViewFlags.Rows[cell_num].Cells[0].Value);
                flagSettings.Active = Convert.ToBoolean(dataGridViewFlags.Rows[cell_num].Cells[1].Value);
                flagSettings.VariableName = dataGridViewFlags.Rows[cell_num].Cells[2].Value.ToString();
                flagSettings.FlagName = dataGridViewFlags.Rows[cell_num].Cells[3].Value.ToString();
                flagSettings.BitMask = dataGridViewFlags.Rows[cell_num].Cells[4].Value.ToString();
                flagSettings.Inversion = Convert.ToBoolean(dataGridViewFlags.Rows[cell_num].Cells[5].Value);

                varStruct.FlagsSettings[i-1] = flagSettings;
            }

        }
        #endregion


        /// <summary>
        /// Auto range takes over the Y limits, so the Min/Max boxes are enabled only while the box
        /// is unchecked.
        /// </summary>
        private void checkBoxAutoRange_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxAutoRange.CheckState == CheckState.Checked)
            {
                maskedTextBoxMin.Enabled = false;
                maskedTextBoxMax.Enabled = false;
            }
            else
            {
                maskedTextBoxMin.Enabled = true;
                maskedTextBoxMax.Enabled = true;
            }
        }

        /// <summary>
        /// True when name is one of the Flags grid's current Variable Name choices, compared
        /// exactly and case-sensitively.
        /// </summary>
        private bool CheckVarName(string name)
        {
            for (int i = 0; i < VariableName.Items.Count; i++)
            {
                if (VariableName.Items[i].ToString() == name) return true;
            }
            return false;
        }

        /// <summary>
        /// When user modifies the state of tab control then refreshes VariableName list in Flags
        /// parameters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the Flags tab, index 1, needs the refresh. buttonLoad_Click calls this with
            // null arguments, which are not read.
            if (tabControl.SelectedIndex != 1) return;

            // The choices are the names of the active rows among the first 32 variable rows, so
            // those rows must exist.
            VariableName.Items.Clear();
            // набиваем combobox для воиключения 
            for (int i = 1; i <= 32; i++)
            {
                if (dataGridViewVariables.Rows[i-1].Cells[1].Value.ToString().ToUpper() == "True".ToUpper())
                    VariableName.Items.Add(dataGridViewVariables.Rows[i-1].Cells[2].Value);
            }

            // Each of the 16 flag rows keeps its variable if it is still a choice. Otherwise it
            // moves to the first active variable, or to "" when none is active. Example: if only
            // Var9 is active, a flag set to key3 is switched to Var9.
            for (int i = 1; i <= 16; i++)
            {
                if (VariableName.Items.Count > 0)
                {
                    // `as string` gives null for a non-string value; both that and a null cell
                    // become "" before the lookup.
                    string str_var = dataGridViewFlags.Rows[i-1].Cells[2].Value as string;
                    if (dataGridViewFlags.Rows[i-1].Cells[2].Value == null) str_var = "";
                    if (!CheckVarName(str_var))
                        dataGridViewFlags.Rows[i-1].Cells[2].Value = VariableName.Items[0].ToString();
                }
                else dataGridViewFlags.Rows[i-1].Cells[2].Value = "";
            }
        }

        /// <summary>
        /// Turns the Color column's editor into an owner-drawn combo. The grid hands back the same
        /// ComboBox for later edits, so the DrawMode test skips setup that is already done.
        /// Removing the handler before adding it keeps cb_DrawItem attached only once.
        /// </summary>
        private void dataGridViewVariables_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (dataGridViewVariables.CurrentCell.ColumnIndex == dataGridViewVariables.Columns["ColColor"].Index)
            {
                cb = (ComboBox)e.Control;
                if (cb.DrawMode != DrawMode.OwnerDrawFixed)
                {
                    cb.DrawMode = DrawMode.OwnerDrawFixed;
                    cb.DrawItem -= new DrawItemEventHandler(cb_DrawItem);
                    cb.DrawItem += new DrawItemEventHandler(cb_DrawItem);
                }
                else return;
            }
        }

        /// <summary>
        /// Draws one color item: a square swatch at the left as tall as the item, then the color's
        /// name two pixels past it. If the shared combo is drawing for another column, such as
        /// Type, it is switched back to normal drawing.
        /// </summary>
        private void cb_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is negative when there is no item to draw, so nothing is painted.
            if (e.Index < 0) return;
            if (dataGridViewVariables.CurrentCell.ColumnIndex == dataGridViewVariables.Columns["ColColor"].Index)
            {
                string StrColor = "";
                // рисуем каждый элемент своим цветом и выводим справа рядом цвет
                e.DrawBackground();
                Color col = StringToColor(cb.Items[e.Index].ToString());
                using (SolidBrush brush = new SolidBrush(col))
                    e.Graphics.FillRectangle(brush, e.Bounds.X, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height);
                // Known colors report their own name, e.g. "SeaGreen"; the hex-built red reports
                // "ffff0001" and is shown as "Red".
                StrColor = col.Name;
                if(StrColor == "ffff0001") StrColor = "Red";
                e.Graphics.DrawString(StrColor, e.Font, Brushes.Black, e.Bounds.X + e.Bounds.Height + 2, e.Bounds.Y);
            }

            else cb.DrawMode = DrawMode.Normal;
        }


        #region Set/Check Min-Max TextBox Values

        /// <summary>
        /// Reads both boxes into mtbMin/mtbMax; if Min is not below Max, Max is raised to Min + 1.
        /// Example: Min 50 and Max 20 give Max 51 in both the field and the box. Called from the
        /// Load event, where the boxes still hold 0 and 1000 from InitializeComponent, and after
        /// each successful check.
        /// </summary>
        private void SetMinMaxValues()
        {
            mtbMin = Convert.ToInt32(maskedTextBoxMin.Text);
            mtbMax = Convert.ToInt32(maskedTextBoxMax.Text);

            if (mtbMin >= mtbMax)
            {
                maskedTextBoxMin.Text = mtbMin.ToString();
                mtbMax = mtbMin + 1;
                maskedTextBoxMax.Text = mtbMax.ToString();
            }

        }
        /// <summary>
        /// Validates the pair in the boxes. It returns 0 and stores the pair through
        /// SetMinMaxValues, -1 for text that is not an integer, -2 for a value outside Int32, or -3
        /// when Max is not above Min. Every failure puts the last accepted pair back into both
        /// boxes, so Min 0 and Max 1000 stay in effect after typing Max 0.
        /// </summary>
        private int CheckMinMaxValueValidity()
        {
            int mtbM = 0;
            int mtbm = 0;
            try
            {
                mtbM = Convert.ToInt32(maskedTextBoxMax.Text);
                mtbm = Convert.ToInt32(maskedTextBoxMin.Text);
            }
            catch (FormatException)
            {
                maskedTextBoxMax.Text = mtbMax.ToString();
                maskedTextBoxMin.Text = mtbMin.ToString();
                return -1;
            }
            catch (OverflowException)
            {
                maskedTextBoxMax.Text = mtbMax.ToString();
                maskedTextBoxMin.Text = mtbMin.ToString();
                return -2;
            }

            if (mtbM <= mtbm)
            {
                maskedTextBoxMax.Text = mtbMax.ToString();
                maskedTextBoxMin.Text = mtbMin.ToString();
                return -3;
            }
            else
            {
                SetMinMaxValues();
            }
            return 0;
        }

        /// <summary>
        /// Any mode other than "Min" or "Max" leaves focus where it is.
        /// </summary>
        private void SetTextBoxFocus(string mode)
        {
            if (mode == "Min")maskedTextBoxMin.Focus();
            if (mode == "Max")maskedTextBoxMax.Focus();
        }
        /// <summary>
        /// Turns the code from CheckMinMaxValueValidity into a message box and refocuses the box
        /// named by mode; a result of 0 shows nothing.
        /// </summary>
        private void CheckMinMaxRange(string mode)
        {
            int retVal = CheckMinMaxValueValidity();

            if (retVal == -1)
            {
                MessageBox.Show("Incorrect format of " + mode + " value!", "Wrong format value!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetTextBoxFocus(mode);
            }

            string errorStr;
            if (retVal == -2)
            {
                errorStr = mode + " value out of range!";
                MessageBox.Show(errorStr, "Value overflow!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetTextBoxFocus(mode);
            }
            if (retVal == -3)
            {
                errorStr = "";
                if (mode == "Min") errorStr = "Min value must be less than Max!";
                if (mode == "Max") errorStr = "Max value must be greater than Min!";
                MessageBox.Show(errorStr, "Wrong variable value!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SetTextBoxFocus(mode);
            }

        }

        #endregion

        #region  DataGridVariables Events
        /// <summary>
        /// Checks name syntax. It returns -1 for null or empty, -2 when the first character is not
        /// a letter or underscore, -3 when a later character is not a letter, digit or underscore,
        /// -4 when the name is too long, and 0 when valid. rowIndex is not read, and the value must
        /// be a string for the indexing below.
        /// </summary>
        private int ValidVariable(int rowIndex, object currentValue)
        {

            // EMPTY CHECK
            if (currentValue == null || currentValue.Equals("")) return -1;

            char chr;
            string str = currentValue as string;

            chr = str[0];

            // FIRST NONLETTER CHARACTER CHECK
            if (!Char.IsLetter(chr) && chr != '_') return -2;

            // ONE CHARACTER CHECK
            if (str.Length == 1) return 0;


            // OTHER CHARACTER CHECK
            for (int j = 1, len = 1; j < str.Length; j++, len++)
            {
                chr = str[j];
                if (!Char.IsLetterOrDigit(chr) && chr != '_')
                    return -3;
                // len equals j here, so -4 is returned only on reaching index 32: a 32-character
                // name passes and a 33-character one fails. Each character is tested before the
                // length, so a bad character at index 32 gives -3.
                if (len >= 32) //32 длина переменной с необходимым запасом
                    return -4;
            }

            return 0;
        }
        /// <summary>
        /// True when no other row holds the same name, compared exactly, so names that differ only
        /// in case count as unique. The row being edited is skipped by index, and a null value is
        /// reported as not unique.
        /// </summary>
        private bool CheckUniqueVar(int rowIndex, object currentValue)
        {
            // EMPTY CHECK
            if (currentValue == null) return false;

            string currVarValue = currentValue as string;
            string varValue = "";

            for (int i = 0; i < dataGridViewVariables.RowCount; i++)
            {
                // Every ColVarName cell must be non-null for ToString.
                varValue = dataGridViewVariables.Rows[i].Cells["ColVarName"].Value.ToString();
                if (currVarValue == varValue && rowIndex != i)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same test for the FlagName column of the Flags grid.
        /// </summary>
        private bool CheckUniqueFlag(int rowIndex, object currentValue)
        {
            // EMPTY CHECK
            if (currentValue == null) return false;

            string currVarValue = currentValue as string;
            string varValue = "";

            for (int i = 0; i < dataGridViewFlags.RowCount; i++)
            {
                varValue = dataGridViewFlags.Rows[i].Cells["FlagName"].Value.ToString();
                if (currVarValue == varValue && rowIndex != i)
                    return false;
            }
            return true;
        }

        private void SetPreviousVariableValue(int rowIndex)
        {
            dataGridViewVariables.Rows[rowIndex].Cells["ColVarName"].Value = previousVariableValue;
        }

        private void SetPreviousFlagValue(int rowIndex)
        {
            dataGridViewFlags.Rows[rowIndex].Cells["FlagName"].Value = previousFlagValue;
        }

        /// <summary>
        /// Maps ValidVariable's negative codes to a reason line; any other code gets a generic
        /// message.
        /// </summary>
        private string GetErrorPrompt(int hr)
        {
            string errorStr = "";

            switch (hr)
            {
                case -1:
                    errorStr = "Value is empty!";
                    break;
                case -2:
                    errorStr = "First character is not valid!";
                    break;
                case -3:
                    errorStr = "Illegal symbol typed in the variable name!";
                    break;
                case -4:
                    errorStr = "Too long variable name!";
                    break;
                default:
                    errorStr = "Wrong variable syntax!";
                    break;
            }

            return errorStr;
        }

        /// <summary>
        /// Wraps the reason with the naming rules and shows it; used for both variable and flag
        /// names.
        /// </summary>
        private void ShowError(string errorStr)
        {
            errorStr = "Not correct syntax of variable: \r\n" +
                        errorStr + "\r\n\r\n" +
                        "Syntax rules are following:\r\n"+
                        " 1. Name Length is 32 characters.\r\n"+
                        " 2. First symbol must be underscore or alpha.\r\n"+
                        " 3. Second and other characters alpha, underscore, digit.";

            MessageBox.Show(errorStr, "Wrong variable name !", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

        /// <summary>
        /// Validates the edited name. A syntax error restores the previous name and shows the
        /// rules, a duplicate restores it and shows its own message, and a valid unique name is
        /// kept with no message.
        /// </summary>
        private void ValidVariables(int rowIndex)
        {

            object currentValue = dataGridViewVariables.Rows[rowIndex].Cells["ColVarName"].Value;

            int hr = ValidVariable(rowIndex, currentValue);

            string errorStr = "";

            if (hr < 0)
            {
                errorStr = GetErrorPrompt(hr);
                SetPreviousVariableValue(rowIndex);
            }
            else
            {
                if (!CheckUniqueVar(rowIndex, currentValue))
                {
                    errorStr = "Such variable already exists in the list!\r\nPlease type unique name.";
                    SetPreviousVariableValue(rowIndex);
                    MessageBox.Show(errorStr, "Variable duplicated!", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
                return;
            }

            ShowError(errorStr);
        }
        /// <summary>
        /// Flag names follow the same syntax rules as variable names, with uniqueness checked only
        /// within the Flags grid.
        /// </summary>
        private void ValidFlags(int rowIndex)
        {
            object currentValue = dataGridViewFlags.Rows[rowIndex].Cells["FlagName"].Value;

            int hr = ValidVariable(rowIndex, currentValue);
            string errorStr = "";

            if (hr < 0)
            {
                errorStr = GetErrorPrompt(hr);
                SetPreviousFlagValue(rowIndex);
            }
            else
            {
                if (!CheckUniqueFlag(rowIndex, currentValue))
                {
                    errorStr = "Such variable already exists in the list!\r\nPlease type unique name.";
                    SetPreviousFlagValue(rowIndex);
                    MessageBox.Show(errorStr, "Variable duplicated!", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }
                return;
            }
            ShowError(errorStr);
        }

        private void ValidScale(int rowIndex)
        {
            object currentValue = dataGridViewVariables.Rows[rowIndex].Cells["ColScale"].Value;

            if (currentValue == null)
            {
                dataGridViewVariables.Rows[rowIndex].Cells["ColScale"].Value = previousScaleValue;
                return;
            }

            currentValue = currentValue.ToString();
            try
            {
                // Parsed only to test the text; the result is discarded. Any other exception is
                // ignored and the text stays.
                decimal DecValue = Convert.ToDecimal(currentValue);
            }
            catch (FormatException)
            {
                dataGridViewVariables.Rows[rowIndex].Cells["ColScale"].Value = previousScaleValue;
                MessageBox.Show("Not correct syntax!\r\nIt must be numeric formatted value.",
                "Format error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (OverflowException)
            {
                dataGridViewVariables.Rows[rowIndex].Cells["ColScale"].Value = previousScaleValue;
                MessageBox.Show("Too long Scale value!\r\nIt must be in 16 byte range.",
                    "Long variable value!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {

            }

            return;

        }
        /// <summary>
        /// Same rules as ValidScale, applied to the Offset column with previousOffsetValue.
        /// </summary>
        private void ValidOffset(int rowIndex)
        {
            object currentValue = dataGridViewVariables.Rows[rowIndex].Cells["ColOffset"].Value;

            if (currentValue == null)
            {
                dataGridViewVariables.Rows[rowIndex].Cells["ColOffset"].Value = previousOffsetValue;
                return;
            }

            currentValue = currentValue.ToString();
            try
            {
                decimal DecValue = Convert.ToDecimal(currentValue);
            }
            catch (FormatException)
            {
                dataGridViewVariables.Rows[rowIndex].Cells["ColOffset"].Value = previousOffsetValue;
                MessageBox.Show("Not correct syntax!\r\nIt must be numeric formatted value.",
                "Format error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (OverflowException)
            {
                dataGridViewVariables.Rows[rowIndex].Cells["ColOffset"].Value = previousOffsetValue;
                MessageBox.Show("Too long Offset value!\r\nIt must be in 16 byte range.",
                    "Long variable value!", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception)
            {

            }

            return;
        }

        /// <summary>
        /// True when the text parses as a base-16 Int32. Eight hex digits fit, so FFFFFFFF is
        /// accepted and read as -1, while larger values raise the overflow message. A null cell
        /// returns false without a message.
        /// </summary>
        private bool ValidBitMask(int rowIndex)
        {
            object currentValue = dataGridViewFlags.Rows[rowIndex].Cells["BitMask"].Value;

            if (currentValue == null) return false;

            
            try
            {
                Int32 TestVarInt = Convert.ToInt32(currentValue.ToString(), 16);
            }
            catch (FormatException)
            {
                MessageBox.Show("Not correct syntax!\r\nIt must be hex formatted value.",
                "Format error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (OverflowException)
            {
                MessageBox.Show("Too long BitMask value!\r\nIt must be in 4 byte range.",
                    "Long variable value!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Routes the finished edit to the validator for the name, scale or offset column; edits in
        /// other columns are not checked.
        /// </summary>
        private void dataGridViewVariables_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {

            if (e.ColumnIndex == this.ColVarName.Index)
            {
                ValidVariables(e.RowIndex);
            }
            if (e.ColumnIndex == this.ColScale.Index)
            {
                ValidScale(e.RowIndex);
            }
            if (e.ColumnIndex == this.ColOffset.Index)
            {
                ValidOffset(e.RowIndex);
            }
        }

        /// <summary>
        /// Saves the cell's text before editing so a rejected edit can be undone; the cell must be
        /// non-null.
        /// </summary>
        private void dataGridViewVariables_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.ColumnIndex == this.ColVarName.Index)
                previousVariableValue = dataGridViewVariables.Rows[e.RowIndex].Cells["ColVarName"].Value.ToString();
            else if (e.ColumnIndex == this.ColScale.Index)
                previousScaleValue = dataGridViewVariables.Rows[e.RowIndex].Cells["ColScale"].Value.ToString();
            else if (e.ColumnIndex == this.ColOffset.Index)
                previousOffsetValue = dataGridViewVariables.Rows[e.RowIndex].Cells["ColOffset"].Value.ToString();
        }
        #endregion



        #region  DataGridFlags Events
        /// <summary>
        /// Same capture for the Flags grid's name and mask cells.
        /// </summary>
        private void dataGridViewFlags_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.ColumnIndex == this.FlagName.Index)
                previousFlagValue = dataGridViewFlags.Rows[e.RowIndex].Cells["FlagName"].Value.ToString();
            else if (e.ColumnIndex == this.BitMask.Index)
                previousBitMaskValue = dataGridViewFlags.Rows[e.RowIndex].Cells["BitMask"].Value.ToString();

        }
        private void dataGridViewFlags_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {

            if (e.ColumnIndex == this.FlagName.Index)
            {
                ValidFlags(e.RowIndex);
            }
            else if (e.ColumnIndex == this.BitMask.Index)
            {
                // An invalid mask is replaced by the previous one. Whichever is kept is
                // left-padded with zeros to 8 characters and upper-cased, so "1f" becomes
                // "0000001F".
                string holder;
                if(!ValidBitMask(e.RowIndex))
                    holder = previousBitMaskValue;
                else holder = dataGridViewFlags.Rows[e.RowIndex].Cells["BitMask"].Value.ToString();

                dataGridViewFlags.Rows[e.RowIndex].Cells["BitMask"].Value = holder.PadLeft(8,'0').ToUpper();
            }
        }
        #endregion


        /// <summary>
        /// Close ends the form; the result the caller sees comes from the button's DialogResult.OK
        /// set in InitializeComponent.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            Close();
        }



        /// <summary>
        /// Same as OK, with Cancel as the button's result.
        /// </summary>
        private void buttoncCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loads an .ini file into l_VarStruct and shows it; cancelling the dialog leaves the grids
        /// as they were. The flag refresh runs either way and acts only while the Flags tab is
        /// shown.
        /// </summary>
        private void buttonLoad_Click(object sender, EventArgs e)
        {
            if (openVariablesSettingsFileDialog.ShowDialog() == DialogResult.OK)
            {                
                string FileName = openVariablesSettingsFileDialog.FileName;
                VariablesPersistantData.LoadFileToStruct(ref l_VarStruct, FileName);
                LoadStructToForm(l_VarStruct);
            }
            tabControl_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Appends 32 VariableSettings and 16 FlagSettings entries in one loop; the i &lt; 16 test
        /// stops the flags at 16.
        /// </summary>
        private void InitStruct(ref ConfigData varStruct)
        {
            for (int i = 0; i < 32; i++)
            {
                varStruct.VarSettings.Add(new VariableSettings());
                if(i < 16) varStruct.FlagsSettings.Add(new FlagSettings());
            }
        }
        /// <summary>
        /// Gives l_VarStruct fresh lists sized for 32 and 16 entries and fills them, then takes the
        /// boxes' current Min/Max text as the first accepted pair. The Load... and Save... buttons
        /// rely on these lists.
        /// </summary>
        private void VarSettingsForm_Load(object sender, EventArgs e)
        {
            l_VarStruct.VarSettings = new System.Collections.Generic.List<VariableSettings>(32);
            l_VarStruct.FlagsSettings = new System.Collections.Generic.List<FlagSettings>(16);


            InitStruct(ref l_VarStruct);

            SetMinMaxValues();
        }

        /// <summary>
        /// Copies the grids into l_VarStruct and writes it to the chosen file. SaveFormToStruct
        /// reads as many grid rows as l_VarStruct has entries, 32 and 16.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (saveVariablesSettingsFileDialog.ShowDialog() == DialogResult.OK)
            {
                string FileName = saveVariablesSettingsFileDialog.FileName;
                SaveFormToStruct(ref l_VarStruct);
                VariablesPersistantData.SaveStructToFile(l_VarStruct, FileName);
            }
        }

        /// <summary>
        /// Raised after the box's text is parsed as its int ValidatingType; the range check reads
        /// both boxes rather than e.
        /// </summary>
        private void maskedTextBoxMax_TypeValidationCompleted(object sender, TypeValidationEventArgs e)
        {
            CheckMinMaxRange("Max");
        }

        private void maskedTextBoxMin_TypeValidationCompleted(object sender, TypeValidationEventArgs e)
        {
            CheckMinMaxRange("Min");
        }

        /// <summary>
        /// Enter checks the range and then moves focus to OK.
        /// </summary>
        private void maskedTextBoxMax_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                CheckMinMaxRange("Max");
                buttonOk.Focus();
            }
        }

        private void maskedTextBoxMin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                CheckMinMaxRange("Min");
                buttonOk.Focus();
            }
        }

        /// <summary>
        /// An empty handler still counts as handling the event, so the grid shows no default error
        /// dialog. This covers, for example, a Variable Name cell holding a value missing from its
        /// combo's items.
        /// </summary>
        private void dataGridViewFlags_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        private void dataGridViewVariables_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }



    }


}
