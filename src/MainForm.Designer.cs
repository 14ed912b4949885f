using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using USBtoI2C.Properties;

namespace USBtoI2C
{
    public partial class MainForm : Form, IActions, ICache, IMessageFilter
    {
       private void InitializeComponent()
       {
          components = new Container();
          DataGridViewCellStyle columnHeaderStyle = new DataGridViewCellStyle();
          DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
          DataGridViewCellStyle rowHeaderStyle = new DataGridViewCellStyle();
          ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
          menuStrip = new MenuStrip();
          fileToolStripMenuItem = new ToolStripMenuItem();
          openI2CBLFileToolStripMenuItem = new ToolStripMenuItem();
          openFileToolStripMenuItem = new ToolStripMenuItem();
          saveSendDataAsToolStripMenuItem = new ToolStripMenuItem();
          saveReceivedDataAsToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator1 = new ToolStripSeparator();
          exitToolStripMenuItem = new ToolStripMenuItem();
          editorToolStripMenuItem = new ToolStripMenuItem();
          selectAllToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator2 = new ToolStripSeparator();
          cutToolStripMenuItem = new ToolStripMenuItem();
          copyToolStripMenuItem = new ToolStripMenuItem();
          pasteToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator3 = new ToolStripSeparator();
          clearMemoToolStripMenuItem = new ToolStripMenuItem();
          chartToolStripMenuItem = new ToolStripMenuItem();
          dataSettingsToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator4 = new ToolStripSeparator();
          saveOtherToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator5 = new ToolStripSeparator();
          saveWaveformToolStripMenuItem = new ToolStripMenuItem();
          copyWaveformToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator6 = new ToolStripSeparator();
          clearWaveformToolStripMenuItem = new ToolStripMenuItem();
          executeToolStripMenuItem = new ToolStripMenuItem();
          sendToolStripMenuItem = new ToolStripMenuItem();
          sendRepeatToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator7 = new ToolStripSeparator();
          listToolStripMenuItem = new ToolStripMenuItem();
          toolStripSeparator8 = new ToolStripSeparator();
          stopToolStripMenuItem = new ToolStripMenuItem();
          resetToolStripMenuItem = new ToolStripMenuItem();
          toolsToolStripMenuItem = new ToolStripMenuItem();
          IICSpeed400KToolStripMenuItem = new ToolStripMenuItem();
          IICSpeed100KToolStripMenuItem = new ToolStripMenuItem();
          IICSpeed50KToolStripMenuItem = new ToolStripMenuItem();
          toolStripMenuItem3 = new ToolStripSeparator();
          i2CBootLoaderToolStripMenuItem = new ToolStripMenuItem();
          helpToolStripMenuItem = new ToolStripMenuItem();
          helpContentsToolStripMenuItem = new ToolStripMenuItem();
          aboutToolStripMenuItem = new ToolStripMenuItem();
          toolStrip = new ToolStrip();
          toolStripButtonOpen = new ToolStripButton();
          toolStripButtonSaveAs = new ToolStripButton();
          toolStripButtonSaveStatusWindow = new ToolStripButton();
          toolStripSeparator10 = new ToolStripSeparator();
          toolStripButtonSelectAll = new ToolStripButton();
          toolStripButtonCopy = new ToolStripButton();
          toolStripButtonPaste = new ToolStripButton();
          toolStripSeparator11 = new ToolStripSeparator();
          toolStripButtonClearStatusWindow = new ToolStripButton();
          toolStripButtonClearCollectedData = new ToolStripButton();
          toolStripSeparator12 = new ToolStripSeparator();
          toolStripButtonDefineVariables = new ToolStripButton();
          toolStripButtonExportCollectedData = new ToolStripButton();
          statusStrip = new StatusStrip();
          toolStripStatusLabelPos = new ToolStripStatusLabel();
          toolStripStatusLabelSyntax = new ToolStripStatusLabel();
          toolStripStatusLabelInfo = new ToolStripStatusLabel();
          toolStripStatusLabelBridgeNumber = new ToolStripStatusLabel();
          toolStripStatusLabelPower = new ToolStripStatusLabel();
          tsBuildPrBar = new ToolStripProgressBar();
          tsStatusLable = new ToolStripStatusLabel();
          tableLayoutPanel = new TableLayoutPanel();
          tabControl = new TabControl();
          tabPageEditor = new TabPage();
          splitContainer = new SplitContainer();
          richTextBoxInput = new RichTextBox();
          inputWindowMenuStrip = new ContextMenuStrip(components);
          insertCommandToolStripMenu = new ToolStripMenuItem();
          clearWindowToolStripMenu = new ToolStripMenuItem();
          toolStripMenuItem1 = new ToolStripSeparator();
          selectAllToolStripMenu = new ToolStripMenuItem();
          richTextBoxOutput = new RichTextBox();
          outputWindowtMenuStrip = new ContextMenuStrip(components);
          clearWindowOutToolStripMenuItem = new ToolStripMenuItem();
          toolStripMenuItem2 = new ToolStripSeparator();
          selectAllOutToolStripMenu = new ToolStripMenuItem();
          tabPageChart = new TabPage();
          panelCSet = new Panel();
          gbFlags = new GroupBox();
          labelFV = new Label();
          labelFlags = new Label();
          gbChartQuality = new GroupBox();
          rbNormal = new RadioButton();
          rbHight = new RadioButton();
          tabPageTable = new TabPage();
          dgvCollector = new DataGridView();
          tabPageFile = new TabPage();
          rtbDataCollector = new RichTextBox();
          panel1 = new Panel();
          labelFName = new Label();
          buttonFName = new Button();
          panel = new Panel();
          buttonToggle = new Button();
          imageList1 = new ImageList(components);
          buttonConnect = new Button();
          labelConnectedBridges = new Label();
          listBoxBridges = new ListBox();
          groupBoxPower = new GroupBox();
          radioButton18V = new RadioButton();
          radioButton33V = new RadioButton();
          radioButton5V = new RadioButton();
          radioButton25V = new RadioButton();
          numericUpDownRepeatCount = new NumericUpDown();
          numericUpDownScanPeriod = new NumericUpDown();
          labelScanPeriod = new Label();
          labelRepeatCount = new Label();
          checkBoxSendAllStrings = new CheckBox();
          buttonToFile = new Button();
          imageList = new ImageList(components);
          buttonRepeat = new Button();
          imageListButton = new ImageList(components);
          buttonStop = new Button();
          buttonSend = new Button();
          buttonList = new Button();
          buttonReset = new Button();
          toolTip = new ToolTip(components);
          openScriptFileDialog = new OpenFileDialog();
          openBLfileDialog = new OpenFileDialog();
          saveInputScriptFileDialog = new SaveFileDialog();
          saveOutputScriptFileDialog = new SaveFileDialog();
          saveBurstFileNameDialog = new SaveFileDialog();
          saveWaveDialog = new SaveFileDialog();
          chart = new Chart.Chart();
          menuStrip.SuspendLayout();
          toolStrip.SuspendLayout();
          statusStrip.SuspendLayout();
          tableLayoutPanel.SuspendLayout();
          tabControl.SuspendLayout();
          tabPageEditor.SuspendLayout();
          splitContainer.Panel1.SuspendLayout();
          splitContainer.Panel2.SuspendLayout();
          splitContainer.SuspendLayout();
          inputWindowMenuStrip.SuspendLayout();
          outputWindowtMenuStrip.SuspendLayout();
          tabPageChart.SuspendLayout();
          panelCSet.SuspendLayout();
          gbFlags.SuspendLayout();
          gbChartQuality.SuspendLayout();
          tabPageTable.SuspendLayout();
          ((ISupportInitialize)dgvCollector).BeginInit();
          tabPageFile.SuspendLayout();
          panel1.SuspendLayout();
          panel.SuspendLayout();
          groupBoxPower.SuspendLayout();
          ((ISupportInitialize)numericUpDownRepeatCount).BeginInit();
          ((ISupportInitialize)numericUpDownScanPeriod).BeginInit();
          SuspendLayout();
          //
          // menuStrip
          //
          menuStrip.Items.AddRange(new ToolStripItem[] {
             fileToolStripMenuItem,
             editorToolStripMenuItem,
             chartToolStripMenuItem,
             executeToolStripMenuItem,
             toolsToolStripMenuItem,
             helpToolStripMenuItem});
          menuStrip.Location = new Point(0, 0);
          menuStrip.Name = "menuStrip";
          menuStrip.Size = new Size(789, 24);
          menuStrip.TabIndex = 0;
          menuStrip.Text = "menuStrip1";
          //
          // fileToolStripMenuItem
          //
          fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
             openI2CBLFileToolStripMenuItem,
             openFileToolStripMenuItem,
             saveSendDataAsToolStripMenuItem,
             saveReceivedDataAsToolStripMenuItem,
             toolStripSeparator1,
             exitToolStripMenuItem});
          fileToolStripMenuItem.Name = "fileToolStripMenuItem";
          fileToolStripMenuItem.Size = new Size(35, 20);
          fileToolStripMenuItem.Text = "File";
          //
          // openI2CBLFileToolStripMenuItem
          //
          openI2CBLFileToolStripMenuItem.Image = Resources.LoadFile;
          openI2CBLFileToolStripMenuItem.ImageTransparentColor = Color.Gray;
          openI2CBLFileToolStripMenuItem.Name = "openI2CBLFileToolStripMenuItem";
          openI2CBLFileToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+B";
          openI2CBLFileToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.B;
          openI2CBLFileToolStripMenuItem.Size = new Size(242, 22);
          openI2CBLFileToolStripMenuItem.Text = "Open I2C BL File...";
          openI2CBLFileToolStripMenuItem.Click += new EventHandler(openI2CBLFileToolStripMenuItem_Click);
          //
          // openFileToolStripMenuItem
          //
          openFileToolStripMenuItem.Image = Resources.LoadFile;
          openFileToolStripMenuItem.ImageTransparentColor = Color.Gray;
          openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
          openFileToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+O";
          openFileToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.O;
          openFileToolStripMenuItem.Size = new Size(242, 22);
          openFileToolStripMenuItem.Text = "Open File...";
          openFileToolStripMenuItem.Click += new EventHandler(openFileToolStripMenuItem_Click);
          //
          // saveSendDataAsToolStripMenuItem
          //
          saveSendDataAsToolStripMenuItem.Image = Resources.SaveFile;
          saveSendDataAsToolStripMenuItem.ImageTransparentColor = Color.Gray;
          saveSendDataAsToolStripMenuItem.Name = "saveSendDataAsToolStripMenuItem";
          saveSendDataAsToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+S";
          saveSendDataAsToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
          saveSendDataAsToolStripMenuItem.Size = new Size(242, 22);
          saveSendDataAsToolStripMenuItem.Text = "Save Send Data As...";
          saveSendDataAsToolStripMenuItem.Click += new EventHandler(saveSendDataAsToolStripMenuItem_Click);
          //
          // saveReceivedDataAsToolStripMenuItem
          //
          saveReceivedDataAsToolStripMenuItem.Image = Resources.SaveFileReseive;
          saveReceivedDataAsToolStripMenuItem.ImageTransparentColor = Color.Gray;
          saveReceivedDataAsToolStripMenuItem.Name = "saveReceivedDataAsToolStripMenuItem";
          saveReceivedDataAsToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+R";
          saveReceivedDataAsToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.R;
          saveReceivedDataAsToolStripMenuItem.Size = new Size(242, 22);
          saveReceivedDataAsToolStripMenuItem.Text = "Save Receive Data As...";
          saveReceivedDataAsToolStripMenuItem.Click += new EventHandler(saveReceivedDataAsToolStripMenuItem_Click);
          //
          // toolStripSeparator1
          //
          toolStripSeparator1.Name = "toolStripSeparator1";
          toolStripSeparator1.Size = new Size(239, 6);
          //
          // exitToolStripMenuItem
          //
          exitToolStripMenuItem.Image = Resources.Exit;
          exitToolStripMenuItem.ImageTransparentColor = Color.White;
          exitToolStripMenuItem.Name = "exitToolStripMenuItem";
          exitToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+Q";
          exitToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Q;
          exitToolStripMenuItem.Size = new Size(242, 22);
          exitToolStripMenuItem.Text = "Exit";
          exitToolStripMenuItem.Click += new EventHandler(exitToolStripMenuItem_Click);
          //
          // editorToolStripMenuItem
          //
          editorToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
             selectAllToolStripMenuItem,
             toolStripSeparator2,
             cutToolStripMenuItem,
             copyToolStripMenuItem,
             pasteToolStripMenuItem,
             toolStripSeparator3,
             clearMemoToolStripMenuItem});
          editorToolStripMenuItem.Name = "editorToolStripMenuItem";
          editorToolStripMenuItem.ShortcutKeyDisplayString = "";
          editorToolStripMenuItem.Size = new Size(47, 20);
          editorToolStripMenuItem.Text = "Editor";
          //
          // selectAllToolStripMenuItem
          //
          selectAllToolStripMenuItem.Image = Resources.SelectAll;
          selectAllToolStripMenuItem.ImageTransparentColor = Color.Red;
          selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
          selectAllToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+A";
          selectAllToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
          selectAllToolStripMenuItem.Size = new Size(167, 22);
          selectAllToolStripMenuItem.Text = "Select All";
          selectAllToolStripMenuItem.Click += new EventHandler(selectAllToolStripMenuItem_Click);
          //
          // toolStripSeparator2
          //
          toolStripSeparator2.Name = "toolStripSeparator2";
          toolStripSeparator2.Size = new Size(164, 6);
          //
          // cutToolStripMenuItem
          //
          cutToolStripMenuItem.Image = Resources.Cut;
          cutToolStripMenuItem.ImageTransparentColor = Color.White;
          cutToolStripMenuItem.Name = "cutToolStripMenuItem";
          cutToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+X";
          cutToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.X;
          cutToolStripMenuItem.Size = new Size(167, 22);
          cutToolStripMenuItem.Text = "Cut";
          cutToolStripMenuItem.Click += new EventHandler(cutToolStripMenuItem_Click);
          //
          // copyToolStripMenuItem
          //
          copyToolStripMenuItem.Image = Resources.Copy;
          copyToolStripMenuItem.ImageTransparentColor = Color.Red;
          copyToolStripMenuItem.Name = "copyToolStripMenuItem";
          copyToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
          copyToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.C;
          copyToolStripMenuItem.Size = new Size(167, 22);
          copyToolStripMenuItem.Text = "Copy";
          copyToolStripMenuItem.Click += new EventHandler(copyToolStripMenuItem_Click);
          //
          // pasteToolStripMenuItem
          //
          pasteToolStripMenuItem.Image = Resources.Pass;
          pasteToolStripMenuItem.ImageTransparentColor = Color.Red;
          pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
          pasteToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
          pasteToolStripMenuItem.Size = new Size(167, 22);
          pasteToolStripMenuItem.Text = "Paste";
          pasteToolStripMenuItem.Click += new EventHandler(pasteToolStripMenuItem_Click);
          //
          // toolStripSeparator3
          //
          toolStripSeparator3.Name = "toolStripSeparator3";
          toolStripSeparator3.Size = new Size(164, 6);
          //
          // clearMemoToolStripMenuItem
          //
          clearMemoToolStripMenuItem.Image = Resources.Clear;
          clearMemoToolStripMenuItem.ImageTransparentColor = Color.Red;
          clearMemoToolStripMenuItem.Name = "clearMemoToolStripMenuItem";
          clearMemoToolStripMenuItem.Size = new Size(167, 22);
          clearMemoToolStripMenuItem.Text = "Clear Memo";
          clearMemoToolStripMenuItem.Click += new EventHandler(clearMemoToolStripMenuItem_Click);
          //
          // chartToolStripMenuItem
          //
          chartToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
             dataSettingsToolStripMenuItem,
             toolStripSeparator4,
             saveOtherToolStripMenuItem,
             toolStripSeparator5,
             saveWaveformToolStripMenuItem,
             copyWaveformToolStripMenuItem,
             toolStripSeparator6,
             clearWaveformToolStripMenuItem});
          chartToolStripMenuItem.Name = "chartToolStripMenuItem";
          chartToolStripMenuItem.Size = new Size(46, 20);
          chartToolStripMenuItem.Text = "Chart";
          //
          // dataSettingsToolStripMenuItem
          //
          dataSettingsToolStripMenuItem.Image = Resources.DataSettings;
          dataSettingsToolStripMenuItem.ImageTransparentColor = Color.White;
          dataSettingsToolStripMenuItem.Name = "dataSettingsToolStripMenuItem";
          dataSettingsToolStripMenuItem.Size = new Size(163, 22);
          dataSettingsToolStripMenuItem.Text = "Data Settings";
          dataSettingsToolStripMenuItem.Click += new EventHandler(dataSettingsToolStripMenuItem_Click);
          //
          // toolStripSeparator4
          //
          toolStripSeparator4.Name = "toolStripSeparator4";
          toolStripSeparator4.Size = new Size(160, 6);
          //
          // saveOtherToolStripMenuItem
          //
          saveOtherToolStripMenuItem.Image = Resources.SaveOther;
          saveOtherToolStripMenuItem.ImageTransparentColor = Color.White;
          saveOtherToolStripMenuItem.Name = "saveOtherToolStripMenuItem";
          saveOtherToolStripMenuItem.Size = new Size(163, 22);
          saveOtherToolStripMenuItem.Text = "Save Other";
          saveOtherToolStripMenuItem.Click += new EventHandler(saveOtherToolStripMenuItem_Click);
          //
          // toolStripSeparator5
          //
          toolStripSeparator5.Name = "toolStripSeparator5";
          toolStripSeparator5.Size = new Size(160, 6);
          //
          // saveWaveformToolStripMenuItem
          //
          saveWaveformToolStripMenuItem.Image = Resources.SaveWaveform;
          saveWaveformToolStripMenuItem.ImageTransparentColor = Color.White;
          saveWaveformToolStripMenuItem.Name = "saveWaveformToolStripMenuItem";
          saveWaveformToolStripMenuItem.Size = new Size(163, 22);
          saveWaveformToolStripMenuItem.Text = "Save Waveform";
          saveWaveformToolStripMenuItem.Click += new EventHandler(saveWaveformToolStripMenuItem_Click);
          //
          // copyWaveformToolStripMenuItem
          //
          copyWaveformToolStripMenuItem.Image = Resources.CopyWaveform;
          copyWaveformToolStripMenuItem.ImageTransparentColor = Color.White;
          copyWaveformToolStripMenuItem.Name = "copyWaveformToolStripMenuItem";
          copyWaveformToolStripMenuItem.Size = new Size(163, 22);
          copyWaveformToolStripMenuItem.Text = "Copy Waveform";
          copyWaveformToolStripMenuItem.Click += new EventHandler(copyWaveformToolStripMenuItem_Click);
          //
          // toolStripSeparator6
          //
          toolStripSeparator6.Name = "toolStripSeparator6";
          toolStripSeparator6.Size = new Size(160, 6);
          //
          // clearWaveformToolStripMenuItem
          //
          clearWaveformToolStripMenuItem.Image = Resources.ClearWaveform;
          clearWaveformToolStripMenuItem.ImageTransparentColor = Color.White;
          clearWaveformToolStripMenuItem.Name = "clearWaveformToolStripMenuItem";
          clearWaveformToolStripMenuItem.Size = new Size(163, 22);
          clearWaveformToolStripMenuItem.Text = "Clear Waveform";
          clearWaveformToolStripMenuItem.Click += new EventHandler(clearWaveformToolStripMenuItem_Click);
          //
          // executeToolStripMenuItem
          //
          executeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
             sendToolStripMenuItem,
             sendRepeatToolStripMenuItem,
             toolStripSeparator7,
             listToolStripMenuItem,
             toolStripSeparator8,
             stopToolStripMenuItem,
             resetToolStripMenuItem});
          executeToolStripMenuItem.Name = "executeToolStripMenuItem";
          executeToolStripMenuItem.Size = new Size(58, 20);
          executeToolStripMenuItem.Text = "Execute";
          //
          // sendToolStripMenuItem
          //
          sendToolStripMenuItem.Image = Resources.Send;
          sendToolStripMenuItem.ImageTransparentColor = Color.White;
          sendToolStripMenuItem.Name = "sendToolStripMenuItem";
          sendToolStripMenuItem.Size = new Size(147, 22);
          sendToolStripMenuItem.Text = "Send";
          sendToolStripMenuItem.Click += new EventHandler(sendToolStripMenuItem_Click);
          //
          // sendRepeatToolStripMenuItem
          //
          sendRepeatToolStripMenuItem.Image = Resources.SendRepeat;
          sendRepeatToolStripMenuItem.ImageTransparentColor = Color.White;
          sendRepeatToolStripMenuItem.Name = "sendRepeatToolStripMenuItem";
          sendRepeatToolStripMenuItem.Size = new Size(147, 22);
          sendRepeatToolStripMenuItem.Text = "Send Repeat";
          sendRepeatToolStripMenuItem.Click += new EventHandler(sendRepeatToolStripMenuItem_Click);
          //
          // toolStripSeparator7
          //
          toolStripSeparator7.Name = "toolStripSeparator7";
          toolStripSeparator7.Size = new Size(144, 6);
          //
          // listToolStripMenuItem
          //
          listToolStripMenuItem.Image = Resources.List;
          listToolStripMenuItem.ImageTransparentColor = Color.White;
          listToolStripMenuItem.Name = "listToolStripMenuItem";
          listToolStripMenuItem.Size = new Size(147, 22);
          listToolStripMenuItem.Text = "List";
          listToolStripMenuItem.Click += new EventHandler(listToolStripMenuItem_Click);
          //
          // toolStripSeparator8
          //
          toolStripSeparator8.Name = "toolStripSeparator8";
          toolStripSeparator8.Size = new Size(144, 6);
          //
          // stopToolStripMenuItem
          //
          stopToolStripMenuItem.Image = Resources.Stop;
          stopToolStripMenuItem.ImageTransparentColor = Color.White;
          stopToolStripMenuItem.Name = "stopToolStripMenuItem";
          stopToolStripMenuItem.Size = new Size(147, 22);
          stopToolStripMenuItem.Text = "Stop";
          stopToolStripMenuItem.Click += new EventHandler(stopToolStripMenuItem_Click);
          //
          // resetToolStripMenuItem
          //
          resetToolStripMenuItem.Image = Resources.Reset;
          resetToolStripMenuItem.ImageTransparentColor = Color.White;
          resetToolStripMenuItem.Name = "resetToolStripMenuItem";
          resetToolStripMenuItem.Size = new Size(147, 22);
          resetToolStripMenuItem.Text = "Reset";
          resetToolStripMenuItem.Click += new EventHandler(resetToolStripMenuItem_Click);
          //
          // toolsToolStripMenuItem
          //
          toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
             IICSpeed400KToolStripMenuItem,
             IICSpeed100KToolStripMenuItem,
             IICSpeed50KToolStripMenuItem,
             toolStripMenuItem3,
             i2CBootLoaderToolStripMenuItem});
          toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
          toolsToolStripMenuItem.Size = new Size(44, 20);
          toolsToolStripMenuItem.Text = "Tools";
          //
          // IICSpeed400KToolStripMenuItem
          //
          IICSpeed400KToolStripMenuItem.Name = "IICSpeed400KToolStripMenuItem";
          IICSpeed400KToolStripMenuItem.Size = new Size(176, 22);
          IICSpeed400KToolStripMenuItem.Text = "IIC Speed - 400K";
          IICSpeed400KToolStripMenuItem.Click += new EventHandler(IICSpeed400KToolStripMenuItem_Click);
          //
          // IICSpeed100KToolStripMenuItem
          //
          IICSpeed100KToolStripMenuItem.Checked = true;
          IICSpeed100KToolStripMenuItem.CheckState = CheckState.Checked;
          IICSpeed100KToolStripMenuItem.Name = "IICSpeed100KToolStripMenuItem";
          IICSpeed100KToolStripMenuItem.Size = new Size(176, 22);
          IICSpeed100KToolStripMenuItem.Text = "IIC Speed - 100K";
          IICSpeed100KToolStripMenuItem.Click += new EventHandler(IICSpeed100KToolStripMenuItem_Click);
          //
          // IICSpeed50KToolStripMenuItem
          //
          IICSpeed50KToolStripMenuItem.Name = "IICSpeed50KToolStripMenuItem";
          IICSpeed50KToolStripMenuItem.Size = new Size(176, 22);
          IICSpeed50KToolStripMenuItem.Text = "IIC Speed - 50K";
          IICSpeed50KToolStripMenuItem.Click += new EventHandler(IICSpeed50KToolStripMenuItem_Click);
          //
          // toolStripMenuItem3
          //
          toolStripMenuItem3.Name = "toolStripMenuItem3";
          toolStripMenuItem3.Size = new Size(173, 6);
          //
          // i2CBootLoaderToolStripMenuItem
          //
          i2CBootLoaderToolStripMenuItem.Name = "i2CBootLoaderToolStripMenuItem";
          i2CBootLoaderToolStripMenuItem.ShortcutKeys = Keys.F3;
          i2CBootLoaderToolStripMenuItem.Size = new Size(176, 22);
          i2CBootLoaderToolStripMenuItem.Text = "I2C Bootloader";
          i2CBootLoaderToolStripMenuItem.Click += new EventHandler(i2CBootLoaderToolStripMenuItem_Click);
          //
          // helpToolStripMenuItem
          //
          helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
             helpContentsToolStripMenuItem,
             aboutToolStripMenuItem});
          helpToolStripMenuItem.Name = "helpToolStripMenuItem";
          helpToolStripMenuItem.Size = new Size(40, 20);
          helpToolStripMenuItem.Text = "Help";
          //
          // helpContentsToolStripMenuItem
          //
          helpContentsToolStripMenuItem.Name = "helpContentsToolStripMenuItem";
          helpContentsToolStripMenuItem.Size = new Size(153, 22);
          helpContentsToolStripMenuItem.Text = "Help Contents";
          helpContentsToolStripMenuItem.Click += new EventHandler(helpContentsToolStripMenuItem_Click);
          //
          // aboutToolStripMenuItem
          //
          aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
          aboutToolStripMenuItem.Size = new Size(153, 22);
          aboutToolStripMenuItem.Text = "About...";
          aboutToolStripMenuItem.Click += new EventHandler(aboutToolStripMenuItem_Click);
          //
          // toolStrip
          //
          toolStrip.GripStyle = ToolStripGripStyle.Hidden;
          toolStrip.Items.AddRange(new ToolStripItem[] {
             toolStripButtonOpen,
             toolStripButtonSaveAs,
             toolStripButtonSaveStatusWindow,
             toolStripSeparator10,
             toolStripButtonSelectAll,
             toolStripButtonCopy,
             toolStripButtonPaste,
             toolStripSeparator11,
             toolStripButtonClearStatusWindow,
             toolStripButtonClearCollectedData,
             toolStripSeparator12,
             toolStripButtonDefineVariables,
             toolStripButtonExportCollectedData});
          toolStrip.Location = new Point(0, 24);
          toolStrip.Name = "toolStrip";
          toolStrip.Padding = new Padding(5, 0, 1, 0);
          toolStrip.Size = new Size(789, 27);
          toolStrip.TabIndex = 1;
          toolStrip.Text = "toolStrip1";
          //
          // toolStripButtonOpen
          //
          toolStripButtonOpen.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonOpen.Image = Resources.LoadFile;
          toolStripButtonOpen.ImageTransparentColor = Color.Gray;
          toolStripButtonOpen.Name = "toolStripButtonOpen";
          toolStripButtonOpen.Size = new Size(23, 24);
          toolStripButtonOpen.Text = "Open commands file (Ctrl+O)";
          toolStripButtonOpen.Click += new EventHandler(toolStripButtonOpen_Click);
          //
          // toolStripButtonSaveAs
          //
          toolStripButtonSaveAs.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonSaveAs.Image = Resources.SaveFile;
          toolStripButtonSaveAs.ImageTransparentColor = Color.Gray;
          toolStripButtonSaveAs.Name = "toolStripButtonSaveAs";
          toolStripButtonSaveAs.Size = new Size(23, 24);
          toolStripButtonSaveAs.Text = "Save Content in Editor Window (Ctrl+S)";
          toolStripButtonSaveAs.Click += new EventHandler(toolStripButtonSaveAs_Click);
          //
          // toolStripButtonSaveStatusWindow
          //
          toolStripButtonSaveStatusWindow.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonSaveStatusWindow.Image = Resources.SaveFileReseive;
          toolStripButtonSaveStatusWindow.ImageTransparentColor = Color.Gray;
          toolStripButtonSaveStatusWindow.Name = "toolStripButtonSaveStatusWindow";
          toolStripButtonSaveStatusWindow.Size = new Size(23, 24);
          toolStripButtonSaveStatusWindow.Text = "Save Content in Status Window (Ctrl+R)";
          toolStripButtonSaveStatusWindow.Click += new EventHandler(toolStripButtonSaveStatusWindow_Click);
          //
          // toolStripSeparator10
          //
          toolStripSeparator10.Name = "toolStripSeparator10";
          toolStripSeparator10.Size = new Size(6, 27);
          //
          // toolStripButtonSelectAll
          //
          toolStripButtonSelectAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonSelectAll.Image = Resources.SelectAll;
          toolStripButtonSelectAll.ImageTransparentColor = Color.Red;
          toolStripButtonSelectAll.Name = "toolStripButtonSelectAll";
          toolStripButtonSelectAll.Size = new Size(23, 24);
          toolStripButtonSelectAll.Text = "Select all content in Editor Window (Ctrl+A)";
          toolStripButtonSelectAll.Click += new EventHandler(toolStripButtonSelectAll_Click);
          //
          // toolStripButtonCopy
          //
          toolStripButtonCopy.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonCopy.Image = Resources.Copy;
          toolStripButtonCopy.ImageTransparentColor = Color.Red;
          toolStripButtonCopy.Name = "toolStripButtonCopy";
          toolStripButtonCopy.Size = new Size(23, 24);
          toolStripButtonCopy.Text = "Copy highlighted text (Ctrl+C)";
          toolStripButtonCopy.Click += new EventHandler(toolStripButtonCopy_Click);
          //
          // toolStripButtonPaste
          //
          toolStripButtonPaste.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonPaste.Image = Resources.Pass;
          toolStripButtonPaste.ImageTransparentColor = Color.Red;
          toolStripButtonPaste.Name = "toolStripButtonPaste";
          toolStripButtonPaste.Size = new Size(23, 24);
          toolStripButtonPaste.Text = "Paste Content (Ctrl+V)";
          toolStripButtonPaste.Click += new EventHandler(toolStripButtonPaste_Click);
          //
          // toolStripSeparator11
          //
          toolStripSeparator11.Name = "toolStripSeparator11";
          toolStripSeparator11.Size = new Size(6, 27);
          //
          // toolStripButtonClearStatusWindow
          //
          toolStripButtonClearStatusWindow.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonClearStatusWindow.Image = Resources.Clear;
          toolStripButtonClearStatusWindow.ImageTransparentColor = Color.Red;
          toolStripButtonClearStatusWindow.Name = "toolStripButtonClearStatusWindow";
          toolStripButtonClearStatusWindow.Padding = new Padding(2);
          toolStripButtonClearStatusWindow.Size = new Size(24, 24);
          toolStripButtonClearStatusWindow.Text = "Clear Content in Status Window";
          toolStripButtonClearStatusWindow.Click += new EventHandler(toolStripButtonClearStatusWindow_Click);
          //
          // toolStripButtonClearCollectedData
          //
          toolStripButtonClearCollectedData.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonClearCollectedData.Image = Resources.ClearWaveform;
          toolStripButtonClearCollectedData.ImageTransparentColor = Color.White;
          toolStripButtonClearCollectedData.Name = "toolStripButtonClearCollectedData";
          toolStripButtonClearCollectedData.Size = new Size(23, 24);
          toolStripButtonClearCollectedData.Text = "Clear Collected Data";
          toolStripButtonClearCollectedData.Click += new EventHandler(toolStripButtonClearCollectedData_Click);
          //
          // toolStripSeparator12
          //
          toolStripSeparator12.Name = "toolStripSeparator12";
          toolStripSeparator12.Size = new Size(6, 27);
          //
          // toolStripButtonDefineVariables
          //
          toolStripButtonDefineVariables.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonDefineVariables.Image = Resources.DataSettings;
          toolStripButtonDefineVariables.ImageTransparentColor = Color.White;
          toolStripButtonDefineVariables.Name = "toolStripButtonDefineVariables";
          toolStripButtonDefineVariables.Size = new Size(23, 24);
          toolStripButtonDefineVariables.Text = "Define Variables";
          toolStripButtonDefineVariables.Click += new EventHandler(toolStripButtonDefineVariables_Click);
          //
          // toolStripButtonExportCollectedData
          //
          toolStripButtonExportCollectedData.DisplayStyle = ToolStripItemDisplayStyle.Image;
          toolStripButtonExportCollectedData.Image = Resources.SaveOther;
          toolStripButtonExportCollectedData.ImageTransparentColor = Color.White;
          toolStripButtonExportCollectedData.Name = "toolStripButtonExportCollectedData";
          toolStripButtonExportCollectedData.Size = new Size(23, 24);
          toolStripButtonExportCollectedData.Text = "Export Collected Data";
          toolStripButtonExportCollectedData.Click += new EventHandler(toolStripButtonExportCollectedData_Click);
          //
          // statusStrip
          //
          statusStrip.Items.AddRange(new ToolStripItem[] {
             toolStripStatusLabelPos,
             toolStripStatusLabelSyntax,
             toolStripStatusLabelInfo,
             toolStripStatusLabelBridgeNumber,
             toolStripStatusLabelPower,
             tsBuildPrBar,
             tsStatusLable});
          statusStrip.Location = new Point(0, 596);
          statusStrip.Name = "statusStrip";
          statusStrip.Size = new Size(789, 22);
          statusStrip.TabIndex = 2;
          statusStrip.Text = "statusStrip";
          //
          // toolStripStatusLabelPos
          //
          toolStripStatusLabelPos.AutoSize = false;
          toolStripStatusLabelPos.BorderSides = ToolStripStatusLabelBorderSides.All;
          toolStripStatusLabelPos.BorderStyle = Border3DStyle.Sunken;
          toolStripStatusLabelPos.DisplayStyle = ToolStripItemDisplayStyle.Text;
          toolStripStatusLabelPos.Margin = new Padding(0, 3, 0, 1);
          toolStripStatusLabelPos.Name = "toolStripStatusLabelPos";
          toolStripStatusLabelPos.Size = new Size(60, 18);
          toolStripStatusLabelPos.Text = "1 : 0";
          //
          // toolStripStatusLabelSyntax
          //
          toolStripStatusLabelSyntax.AutoSize = false;
          toolStripStatusLabelSyntax.BorderSides = ToolStripStatusLabelBorderSides.All;
          toolStripStatusLabelSyntax.BorderStyle = Border3DStyle.Sunken;
          toolStripStatusLabelSyntax.Margin = new Padding(0, 3, 0, 1);
          toolStripStatusLabelSyntax.Name = "toolStripStatusLabelSyntax";
          toolStripStatusLabelSyntax.Size = new Size(160, 18);
          toolStripStatusLabelSyntax.TextAlign = ContentAlignment.MiddleLeft;
          //
          // toolStripStatusLabelInfo
          //
          toolStripStatusLabelInfo.AutoSize = false;
          toolStripStatusLabelInfo.BorderSides = ToolStripStatusLabelBorderSides.All;
          toolStripStatusLabelInfo.BorderStyle = Border3DStyle.Sunken;
          toolStripStatusLabelInfo.Margin = new Padding(0, 3, 0, 1);
          toolStripStatusLabelInfo.Name = "toolStripStatusLabelInfo";
          toolStripStatusLabelInfo.Size = new Size(160, 18);
          toolStripStatusLabelInfo.TextAlign = ContentAlignment.MiddleLeft;
          //
          // toolStripStatusLabelBridgeNumber
          //
          toolStripStatusLabelBridgeNumber.AutoSize = false;
          toolStripStatusLabelBridgeNumber.BackColor = SystemColors.Control;
          toolStripStatusLabelBridgeNumber.BorderSides = ToolStripStatusLabelBorderSides.All;
          toolStripStatusLabelBridgeNumber.BorderStyle = Border3DStyle.Sunken;
          toolStripStatusLabelBridgeNumber.Margin = new Padding(0, 3, 1, 2);
          toolStripStatusLabelBridgeNumber.Name = "toolStripStatusLabelBridgeNumber";
          toolStripStatusLabelBridgeNumber.Size = new Size(100, 17);
          //
          // toolStripStatusLabelPower
          //
          toolStripStatusLabelPower.AutoSize = false;
          toolStripStatusLabelPower.BackColor = SystemColors.Control;
          toolStripStatusLabelPower.BorderSides = ToolStripStatusLabelBorderSides.All;
          toolStripStatusLabelPower.BorderStyle = Border3DStyle.Sunken;
          toolStripStatusLabelPower.LinkColor = Color.Blue;
          toolStripStatusLabelPower.Margin = new Padding(0, 3, 1, 2);
          toolStripStatusLabelPower.Name = "toolStripStatusLabelPower";
          toolStripStatusLabelPower.Size = new Size(100, 17);
          //
          // tsBuildPrBar
          //
          tsBuildPrBar.Name = "tsBuildPrBar";
          tsBuildPrBar.Size = new Size(100, 16);
          tsBuildPrBar.Visible = false;
          //
          // tsStatusLable
          //
          tsStatusLable.Name = "tsStatusLable";
          tsStatusLable.Size = new Size(0, 17);
          //
          // tableLayoutPanel
          //
          tableLayoutPanel.ColumnCount = 1;
          tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
          tableLayoutPanel.Controls.Add(tabControl, 0, 0);
          tableLayoutPanel.Controls.Add(panel, 0, 1);
          tableLayoutPanel.Dock = DockStyle.Fill;
          tableLayoutPanel.Location = new Point(0, 51);
          tableLayoutPanel.Name = "tableLayoutPanel";
          tableLayoutPanel.RowCount = 2;
          tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
          tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 82F));
          tableLayoutPanel.Size = new Size(789, 545);
          tableLayoutPanel.TabIndex = 3;
          //
          // tabControl
          //
          tabControl.Controls.Add(tabPageEditor);
          tabControl.Controls.Add(tabPageChart);
          tabControl.Controls.Add(tabPageTable);
          tabControl.Controls.Add(tabPageFile);
          tabControl.Dock = DockStyle.Fill;
          tabControl.Location = new Point(0, 0);
          tabControl.Margin = new Padding(0);
          tabControl.Name = "tabControl";
          tabControl.SelectedIndex = 0;
          tabControl.Size = new Size(789, 463);
          tabControl.TabIndex = 0;
          toolTip.SetToolTip(tabControl, "Tabs...");
          //
          // tabPageEditor
          //
          tabPageEditor.Controls.Add(splitContainer);
          tabPageEditor.Location = new Point(4, 22);
          tabPageEditor.Name = "tabPageEditor";
          tabPageEditor.Padding = new Padding(3);
          tabPageEditor.Size = new Size(781, 437);
          tabPageEditor.TabIndex = 0;
          tabPageEditor.Text = "Editor";
          tabPageEditor.UseVisualStyleBackColor = true;
          //
          // splitContainer
          //
          splitContainer.Dock = DockStyle.Fill;
          splitContainer.Location = new Point(3, 3);
          splitContainer.Name = "splitContainer";
          splitContainer.Orientation = Orientation.Horizontal;
          splitContainer.Panel1.Controls.Add(richTextBoxInput);
          splitContainer.Panel1MinSize = 40;
          splitContainer.Panel2.Controls.Add(richTextBoxOutput);
          splitContainer.Panel2MinSize = 40;
          splitContainer.Size = new Size(775, 431);
          splitContainer.SplitterDistance = 285;
          splitContainer.TabIndex = 0;
          //
          // richTextBoxInput
          //
          richTextBoxInput.ContextMenuStrip = inputWindowMenuStrip;
          richTextBoxInput.Dock = DockStyle.Fill;
          richTextBoxInput.Location = new Point(0, 0);
          richTextBoxInput.Name = "richTextBoxInput";
          richTextBoxInput.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
          richTextBoxInput.Size = new Size(775, 285);
          richTextBoxInput.TabIndex = 0;
          richTextBoxInput.Text = "";
          toolTip.SetToolTip(richTextBoxInput, "This is a commands window - User must enter command here");
          richTextBoxInput.WordWrap = false;
          richTextBoxInput.KeyDown += new KeyEventHandler(richTextBoxInput_KeyDown);
          richTextBoxInput.MouseClick += new MouseEventHandler(richTextBoxInput_MouseClick);
          richTextBoxInput.MouseDown += new MouseEventHandler(richTextBoxInput_MouseDown);
          richTextBoxInput.KeyUp += new KeyEventHandler(richTextBoxInput_KeyUp);
          richTextBoxInput.TextChanged += new EventHandler(richTextBoxInput_TextChanged);
          richTextBoxInput.Click += new EventHandler(richTextBoxInput_Click);
          //
          // inputWindowMenuStrip
          //
          inputWindowMenuStrip.Items.AddRange(new ToolStripItem[] {
             insertCommandToolStripMenu,
             clearWindowToolStripMenu,
             toolStripMenuItem1,
             selectAllToolStripMenu});
          inputWindowMenuStrip.Name = "inputWindowMenuStrip";
          inputWindowMenuStrip.Size = new Size(187, 76);
          //
          // insertCommandToolStripMenu
          //
          insertCommandToolStripMenu.Name = "insertCommandToolStripMenu";
          insertCommandToolStripMenu.Size = new Size(186, 22);
          insertCommandToolStripMenu.Text = "Insert Command Line";
          insertCommandToolStripMenu.Click += new EventHandler(insertCommandToolStripMenu_Click);
          //
          // clearWindowToolStripMenu
          //
          clearWindowToolStripMenu.Name = "clearWindowToolStripMenu";
          clearWindowToolStripMenu.Size = new Size(186, 22);
          clearWindowToolStripMenu.Text = "Clear Window";
          clearWindowToolStripMenu.Click += new EventHandler(commandLineToolStripMenuItem_Click);
          //
          // toolStripMenuItem1
          //
          toolStripMenuItem1.Name = "toolStripMenuItem1";
          toolStripMenuItem1.Size = new Size(183, 6);
          //
          // selectAllToolStripMenu
          //
          selectAllToolStripMenu.Name = "selectAllToolStripMenu";
          selectAllToolStripMenu.Size = new Size(186, 22);
          selectAllToolStripMenu.Text = "Select All";
          selectAllToolStripMenu.Click += new EventHandler(selectAllToolStripMenuItem1_Click);
          //
          // richTextBoxOutput
          //
          richTextBoxOutput.BackColor = Color.White;
          richTextBoxOutput.ContextMenuStrip = outputWindowtMenuStrip;
          richTextBoxOutput.Dock = DockStyle.Fill;
          richTextBoxOutput.Location = new Point(0, 0);
          richTextBoxOutput.Name = "richTextBoxOutput";
          richTextBoxOutput.ReadOnly = true;
          richTextBoxOutput.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
          richTextBoxOutput.Size = new Size(775, 142);
          richTextBoxOutput.TabIndex = 0;
          richTextBoxOutput.Text = "";
          toolTip.SetToolTip(richTextBoxOutput, "This window shows status of performed commands and reseived data");
          richTextBoxOutput.WordWrap = false;
          richTextBoxOutput.MouseDown += new MouseEventHandler(richTextBoxOutput_MouseDown);
          //
          // outputWindowtMenuStrip
          //
          outputWindowtMenuStrip.Items.AddRange(new ToolStripItem[] {
             clearWindowOutToolStripMenuItem,
             toolStripMenuItem2,
             selectAllOutToolStripMenu});
          outputWindowtMenuStrip.Name = "outputWindowtMenuStrip";
          outputWindowtMenuStrip.Size = new Size(152, 54);
          //
          // clearWindowOutToolStripMenuItem
          //
          clearWindowOutToolStripMenuItem.Name = "clearWindowOutToolStripMenuItem";
          clearWindowOutToolStripMenuItem.Size = new Size(151, 22);
          clearWindowOutToolStripMenuItem.Text = "Clear Window";
          clearWindowOutToolStripMenuItem.Click += new EventHandler(clearWindowToolStripMenuItem_Click);
          //
          // toolStripMenuItem2
          //
          toolStripMenuItem2.Name = "toolStripMenuItem2";
          toolStripMenuItem2.Size = new Size(148, 6);
          //
          // selectAllOutToolStripMenu
          //
          selectAllOutToolStripMenu.Name = "selectAllOutToolStripMenu";
          selectAllOutToolStripMenu.Size = new Size(151, 22);
          selectAllOutToolStripMenu.Text = "Select All";
          selectAllOutToolStripMenu.Click += new EventHandler(selectAllToolStripMenuItem2_Click);
          //
          // tabPageChart
          //
          tabPageChart.Controls.Add(chart);
          tabPageChart.Controls.Add(panelCSet);
          tabPageChart.Location = new Point(4, 22);
          tabPageChart.Name = "tabPageChart";
          tabPageChart.Padding = new Padding(3);
          tabPageChart.Size = new Size(781, 437);
          tabPageChart.TabIndex = 1;
          tabPageChart.Text = "Chart";
          tabPageChart.UseVisualStyleBackColor = true;
          //
          // panelCSet
          //
          panelCSet.BackColor = Color.Transparent;
          panelCSet.Controls.Add(gbFlags);
          panelCSet.Controls.Add(gbChartQuality);
          panelCSet.Dock = DockStyle.Bottom;
          panelCSet.Location = new Point(3, 388);
          panelCSet.Name = "panelCSet";
          panelCSet.Size = new Size(775, 46);
          panelCSet.TabIndex = 2;
          //
          // gbFlags
          //
          gbFlags.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
          gbFlags.Controls.Add(labelFV);
          gbFlags.Controls.Add(labelFlags);
          gbFlags.Location = new Point(0, 0);
          gbFlags.Name = "gbFlags";
          gbFlags.Size = new Size(642, 46);
          gbFlags.TabIndex = 3;
          gbFlags.TabStop = false;
          gbFlags.Text = "Flags";
          //
          // labelFV
          //
          labelFV.AutoSize = true;
          labelFV.BackColor = Color.Transparent;
          labelFV.Font = new Font("Courier New", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 204);
          labelFV.ForeColor = Color.FromArgb(192, 0, 0);
          labelFV.Location = new Point(7, 27);
          labelFV.Name = "labelFV";
          labelFV.Size = new Size(0, 16);
          labelFV.TabIndex = 2;
          //
          // labelFlags
          //
          labelFlags.AutoSize = true;
          labelFlags.BackColor = Color.Transparent;
          labelFlags.Font = new Font("Courier New", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 204);
          labelFlags.Location = new Point(6, 12);
          labelFlags.Name = "labelFlags";
          labelFlags.Size = new Size(632, 16);
          labelFlags.TabIndex = 1;
          labelFlags.Text = "fl0  fl1  fl2  fl3  fl4  fl5  fl6  fl7  fl8  fl9  f10  f11  f12  f13  f14  f15";
          //
          // gbChartQuality
          //
          gbChartQuality.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
          gbChartQuality.Controls.Add(rbNormal);
          gbChartQuality.Controls.Add(rbHight);
          gbChartQuality.Location = new Point(645, 0);
          gbChartQuality.Name = "gbChartQuality";
          gbChartQuality.Size = new Size(130, 46);
          gbChartQuality.TabIndex = 2;
          gbChartQuality.TabStop = false;
          gbChartQuality.Text = "Chart Quality";
          //
          // rbNormal
          //
          rbNormal.AutoSize = true;
          rbNormal.Checked = true;
          rbNormal.Location = new Point(68, 19);
          rbNormal.Name = "rbNormal";
          rbNormal.Size = new Size(58, 17);
          rbNormal.TabIndex = 1;
          rbNormal.TabStop = true;
          rbNormal.Text = "Normal";
          rbNormal.UseVisualStyleBackColor = true;
          rbNormal.CheckedChanged += new EventHandler(rbNormal_CheckedChanged);
          //
          // rbHight
          //
          rbHight.AutoSize = true;
          rbHight.Location = new Point(10, 19);
          rbHight.Name = "rbHight";
          rbHight.Size = new Size(47, 17);
          rbHight.TabIndex = 0;
          rbHight.Text = "High";
          rbHight.UseVisualStyleBackColor = true;
          rbHight.CheckedChanged += new EventHandler(rbHight_CheckedChanged);
          //
          // tabPageTable
          //
          tabPageTable.Controls.Add(dgvCollector);
          tabPageTable.Location = new Point(4, 22);
          tabPageTable.Name = "tabPageTable";
          tabPageTable.Padding = new Padding(3);
          tabPageTable.Size = new Size(781, 437);
          tabPageTable.TabIndex = 2;
          tabPageTable.Text = "Table";
          tabPageTable.UseVisualStyleBackColor = true;
          //
          // dgvCollector
          //
          dgvCollector.AllowUserToResizeRows = false;
          dgvCollector.BackgroundColor = Color.White;
          columnHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
          columnHeaderStyle.BackColor = SystemColors.Control;
          columnHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
          columnHeaderStyle.ForeColor = SystemColors.WindowText;
          columnHeaderStyle.SelectionBackColor = SystemColors.Highlight;
          columnHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
          columnHeaderStyle.WrapMode = DataGridViewTriState.True;
          dgvCollector.ColumnHeadersDefaultCellStyle = columnHeaderStyle;
          dgvCollector.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
          cellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
          cellStyle.BackColor = SystemColors.Window;
          cellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
          cellStyle.ForeColor = SystemColors.ControlText;
          cellStyle.SelectionBackColor = SystemColors.Highlight;
          cellStyle.SelectionForeColor = SystemColors.HighlightText;
          cellStyle.WrapMode = DataGridViewTriState.False;
          dgvCollector.DefaultCellStyle = cellStyle;
          dgvCollector.Dock = DockStyle.Fill;
          dgvCollector.Location = new Point(3, 3);
          dgvCollector.MultiSelect = false;
          dgvCollector.Name = "dgvCollector";
          dgvCollector.ReadOnly = true;
          rowHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
          rowHeaderStyle.BackColor = SystemColors.Control;
          rowHeaderStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
          rowHeaderStyle.ForeColor = SystemColors.WindowText;
          rowHeaderStyle.SelectionBackColor = SystemColors.Highlight;
          rowHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
          rowHeaderStyle.WrapMode = DataGridViewTriState.True;
          dgvCollector.RowHeadersDefaultCellStyle = rowHeaderStyle;
          dgvCollector.RowHeadersVisible = false;
          dgvCollector.Size = new Size(775, 431);
          dgvCollector.TabIndex = 0;
          dgvCollector.SelectionChanged += new EventHandler(dgvCollector_SelectionChanged);
          //
          // tabPageFile
          //
          tabPageFile.Controls.Add(rtbDataCollector);
          tabPageFile.Controls.Add(panel1);
          tabPageFile.Location = new Point(4, 22);
          tabPageFile.Name = "tabPageFile";
          tabPageFile.Padding = new Padding(3);
          tabPageFile.Size = new Size(781, 437);
          tabPageFile.TabIndex = 3;
          tabPageFile.Text = "File";
          tabPageFile.UseVisualStyleBackColor = true;
          //
          // rtbDataCollector
          //
          rtbDataCollector.BackColor = Color.White;
          rtbDataCollector.ContextMenuStrip = outputWindowtMenuStrip;
          rtbDataCollector.Dock = DockStyle.Fill;
          rtbDataCollector.Font = new Font("Courier New", 12F, FontStyle.Bold, GraphicsUnit.Point, 204);
          rtbDataCollector.Location = new Point(3, 3);
          rtbDataCollector.Name = "rtbDataCollector";
          rtbDataCollector.ReadOnly = true;
          rtbDataCollector.ScrollBars = RichTextBoxScrollBars.ForcedBoth;
          rtbDataCollector.Size = new Size(775, 394);
          rtbDataCollector.TabIndex = 0;
          rtbDataCollector.Text = "";
          rtbDataCollector.WordWrap = false;
          rtbDataCollector.MouseDown += new MouseEventHandler(rtbDataCollector_MouseDown);
          //
          // panel1
          //
          panel1.Controls.Add(labelFName);
          panel1.Controls.Add(buttonFName);
          panel1.Dock = DockStyle.Bottom;
          panel1.Location = new Point(3, 397);
          panel1.Name = "panel1";
          panel1.Size = new Size(775, 37);
          panel1.TabIndex = 1;
          //
          // labelFName
          //
          labelFName.AutoSize = true;
          labelFName.Location = new Point(81, 13);
          labelFName.Name = "labelFName";
          labelFName.Size = new Size(0, 13);
          labelFName.TabIndex = 1;
          toolTip.SetToolTip(labelFName, "hello");
          //
          // buttonFName
          //
          buttonFName.Location = new Point(0, 8);
          buttonFName.Name = "buttonFName";
          buttonFName.Size = new Size(75, 23);
          buttonFName.TabIndex = 0;
          buttonFName.Text = "File Name";
          buttonFName.UseVisualStyleBackColor = true;
          buttonFName.Click += new EventHandler(buttonFName_Click);
          //
          // panel
          //
          panel.Controls.Add(buttonToggle);
          panel.Controls.Add(buttonConnect);
          panel.Controls.Add(labelConnectedBridges);
          panel.Controls.Add(listBoxBridges);
          panel.Controls.Add(groupBoxPower);
          panel.Controls.Add(numericUpDownRepeatCount);
          panel.Controls.Add(numericUpDownScanPeriod);
          panel.Controls.Add(labelScanPeriod);
          panel.Controls.Add(labelRepeatCount);
          panel.Controls.Add(checkBoxSendAllStrings);
          panel.Controls.Add(buttonToFile);
          panel.Controls.Add(buttonRepeat);
          panel.Controls.Add(buttonStop);
          panel.Controls.Add(buttonSend);
          panel.Controls.Add(buttonList);
          panel.Controls.Add(buttonReset);
          panel.Dock = DockStyle.Fill;
          panel.Location = new Point(0, 463);
          panel.Margin = new Padding(0);
          panel.Name = "panel";
          panel.Size = new Size(789, 82);
          panel.TabIndex = 1;
          //
          // buttonToggle
          //
          buttonToggle.ImageIndex = 2;
          buttonToggle.ImageList = imageList1;
          buttonToggle.Location = new Point(622, 28);
          buttonToggle.Name = "buttonToggle";
          buttonToggle.Size = new Size(70, 35);
          buttonToggle.TabIndex = 17;
          buttonToggle.UseVisualStyleBackColor = true;
          buttonToggle.Click += new EventHandler(buttonToggle_Click);
          //
          // imageList1
          //
          imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
          imageList1.TransparentColor = Color.Fuchsia;
          imageList1.Images.SetKeyName(0, "disconnect32.bmp");
          imageList1.Images.SetKeyName(1, "connect32.bmp");
          imageList1.Images.SetKeyName(2, "togglepower_off32.bmp");
          imageList1.Images.SetKeyName(3, "togglepower_on32.bmp");
          //
          // buttonConnect
          //
          buttonConnect.ImageIndex = 1;
          buttonConnect.ImageList = imageList1;
          buttonConnect.Location = new Point(546, 28);
          buttonConnect.Name = "buttonConnect";
          buttonConnect.Size = new Size(70, 35);
          buttonConnect.TabIndex = 15;
          buttonConnect.UseVisualStyleBackColor = true;
          buttonConnect.Click += new EventHandler(buttonConnect_Click);
          //
          // labelConnectedBridges
          //
          labelConnectedBridges.AutoSize = true;
          labelConnectedBridges.Location = new Point(377, 7);
          labelConnectedBridges.Name = "labelConnectedBridges";
          labelConnectedBridges.Size = new Size(159, 13);
          labelConnectedBridges.TabIndex = 14;
          labelConnectedBridges.Text = "Connected I2C-USB converters:";
          //
          // listBoxBridges
          //
          listBoxBridges.FormattingEnabled = true;
          listBoxBridges.HorizontalScrollbar = true;
          listBoxBridges.Location = new Point(375, 25);
          listBoxBridges.Name = "listBoxBridges";
          listBoxBridges.Size = new Size(164, 43);
          listBoxBridges.TabIndex = 13;
          toolTip.SetToolTip(listBoxBridges, "Detected USB-I2C bridges. Choose appropriate bridge here");
          listBoxBridges.Click += new EventHandler(listBoxBridges_Click);
          //
          // groupBoxPower
          //
          groupBoxPower.Controls.Add(radioButton18V);
          groupBoxPower.Controls.Add(radioButton33V);
          groupBoxPower.Controls.Add(radioButton5V);
          groupBoxPower.Controls.Add(radioButton25V);
          groupBoxPower.ForeColor = Color.Black;
          groupBoxPower.Location = new Point(699, 1);
          groupBoxPower.Name = "groupBoxPower";
          groupBoxPower.Size = new Size(80, 78);
          groupBoxPower.TabIndex = 12;
          groupBoxPower.TabStop = false;
          groupBoxPower.Text = "Power";
          //
          // radioButton18V
          //
          radioButton18V.AutoSize = true;
          radioButton18V.Location = new Point(7, 59);
          radioButton18V.Name = "radioButton18V";
          radioButton18V.Size = new Size(46, 17);
          radioButton18V.TabIndex = 3;
          radioButton18V.TabStop = true;
          radioButton18V.Text = "+1.8";
          radioButton18V.UseVisualStyleBackColor = true;
          radioButton18V.Click += new EventHandler(radioButton18V_Click);
          //
          // radioButton33V
          //
          radioButton33V.AutoSize = true;
          radioButton33V.Location = new Point(7, 27);
          radioButton33V.Name = "radioButton33V";
          radioButton33V.Size = new Size(53, 17);
          radioButton33V.TabIndex = 2;
          radioButton33V.Text = "+3.3V";
          radioButton33V.UseVisualStyleBackColor = true;
          radioButton33V.Click += new EventHandler(radioButton33V_Click);
          //
          // radioButton5V
          //
          radioButton5V.AutoSize = true;
          radioButton5V.Checked = true;
          radioButton5V.Location = new Point(7, 11);
          radioButton5V.Name = "radioButton5V";
          radioButton5V.Size = new Size(44, 17);
          radioButton5V.TabIndex = 1;
          radioButton5V.TabStop = true;
          radioButton5V.Text = "+5V";
          radioButton5V.UseVisualStyleBackColor = true;
          radioButton5V.Click += new EventHandler(radioButton5V_Click);
          //
          // radioButton25V
          //
          radioButton25V.AutoSize = true;
          radioButton25V.Location = new Point(7, 43);
          radioButton25V.Name = "radioButton25V";
          radioButton25V.Size = new Size(46, 17);
          radioButton25V.TabIndex = 0;
          radioButton25V.Text = "+2.5";
          radioButton25V.UseVisualStyleBackColor = true;
          radioButton25V.Click += new EventHandler(radioButton25V_Click);
          //
          // numericUpDownRepeatCount
          //
          numericUpDownRepeatCount.Location = new Point(307, 25);
          numericUpDownRepeatCount.Maximum = new decimal(new int[] { 99999999, 0, 0, 0 });
          numericUpDownRepeatCount.Name = "numericUpDownRepeatCount";
          numericUpDownRepeatCount.Size = new Size(62, 20);
          numericUpDownRepeatCount.TabIndex = 11;
          numericUpDownRepeatCount.TextAlign = HorizontalAlignment.Right;
          toolTip.SetToolTip(numericUpDownRepeatCount, "Quantity of Repeat transactions. 0-continuously");
          //
          // numericUpDownScanPeriod
          //
          numericUpDownScanPeriod.Location = new Point(307, 48);
          numericUpDownScanPeriod.Maximum = new decimal(new int[] { 99999, 0, 0, 0 });
          numericUpDownScanPeriod.Name = "numericUpDownScanPeriod";
          numericUpDownScanPeriod.Size = new Size(62, 20);
          numericUpDownScanPeriod.TabIndex = 10;
          numericUpDownScanPeriod.TextAlign = HorizontalAlignment.Right;
          toolTip.SetToolTip(numericUpDownScanPeriod, "Pause between commands packet, when \"Repeat\" mode activated");
          //
          // labelScanPeriod
          //
          labelScanPeriod.AutoSize = true;
          labelScanPeriod.Location = new Point(221, 49);
          labelScanPeriod.Name = "labelScanPeriod";
          labelScanPeriod.Size = new Size(86, 13);
          labelScanPeriod.TabIndex = 9;
          labelScanPeriod.Text = "Scan period, ms:";
          //
          // labelRepeatCount
          //
          labelRepeatCount.AutoSize = true;
          labelRepeatCount.Location = new Point(221, 27);
          labelRepeatCount.Name = "labelRepeatCount";
          labelRepeatCount.Size = new Size(75, 13);
          labelRepeatCount.TabIndex = 8;
          labelRepeatCount.Text = "Repeat count:";
          toolTip.SetToolTip(labelRepeatCount, "Quantity of Repeat transactions. 0-continuously");
          //
          // checkBoxSendAllStrings
          //
          checkBoxSendAllStrings.AutoSize = true;
          checkBoxSendAllStrings.CheckAlign = ContentAlignment.MiddleRight;
          checkBoxSendAllStrings.Location = new Point(221, 7);
          checkBoxSendAllStrings.Name = "checkBoxSendAllStrings";
          checkBoxSendAllStrings.Size = new Size(100, 17);
          checkBoxSendAllStrings.TabIndex = 6;
          checkBoxSendAllStrings.Text = "Send all strings:";
          toolTip.SetToolTip(checkBoxSendAllStrings, "Send all command, which present into Commands Window when \"Send\" button pressed");
          checkBoxSendAllStrings.UseVisualStyleBackColor = true;
          //
          // buttonToFile
          //
          buttonToFile.ImageAlign = ContentAlignment.MiddleLeft;
          buttonToFile.ImageKey = "ToFile.bmp";
          buttonToFile.ImageList = imageList;
          buttonToFile.Location = new Point(145, 36);
          buttonToFile.Name = "buttonToFile";
          buttonToFile.Padding = new Padding(8, 0, 0, 0);
          buttonToFile.Size = new Size(70, 25);
          buttonToFile.TabIndex = 5;
          buttonToFile.Text = "  To file";
          toolTip.SetToolTip(buttonToFile, "Start to collect data and save this data to the file");
          buttonToFile.UseVisualStyleBackColor = true;
          buttonToFile.Click += new EventHandler(buttonToFile_Click);
          //
          // imageList
          //
          imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
          imageList.TransparentColor = Color.Blue;
          imageList.Images.SetKeyName(0, "ToFile.bmp");
          //
          // buttonRepeat
          //
          buttonRepeat.ImageAlign = ContentAlignment.MiddleLeft;
          buttonRepeat.ImageIndex = 4;
          buttonRepeat.ImageList = imageListButton;
          buttonRepeat.Location = new Point(76, 36);
          buttonRepeat.Name = "buttonRepeat";
          buttonRepeat.Padding = new Padding(5, 0, 0, 0);
          buttonRepeat.Size = new Size(70, 25);
          buttonRepeat.TabIndex = 4;
          buttonRepeat.Text = "   Repeat";
          toolTip.SetToolTip(buttonRepeat, "Continuously perform commands. Use for data collecting");
          buttonRepeat.UseVisualStyleBackColor = true;
          buttonRepeat.Click += new EventHandler(buttonRepeat_Click);
          //
          // imageListButton
          //
          imageListButton.ImageStream = (ImageListStreamer)resources.GetObject("imageListButton.ImageStream");
          imageListButton.TransparentColor = Color.White;
          imageListButton.Images.SetKeyName(0, "Reset.bmp");
          imageListButton.Images.SetKeyName(1, "List.bmp");
          imageListButton.Images.SetKeyName(2, "Send.bmp");
          imageListButton.Images.SetKeyName(3, "Stop.bmp");
          imageListButton.Images.SetKeyName(4, "SendRepeat.bmp");
          //
          // buttonStop
          //
          buttonStop.ImageAlign = ContentAlignment.MiddleLeft;
          buttonStop.ImageIndex = 3;
          buttonStop.ImageList = imageListButton;
          buttonStop.Location = new Point(7, 36);
          buttonStop.Name = "buttonStop";
          buttonStop.Padding = new Padding(10, 0, 0, 0);
          buttonStop.Size = new Size(70, 25);
          buttonStop.TabIndex = 3;
          buttonStop.Text = "  Stop";
          toolTip.SetToolTip(buttonStop, "Stop \"Repeat\" mode. End of data collecting.");
          buttonStop.UseVisualStyleBackColor = true;
          buttonStop.Click += new EventHandler(buttonStop_Click);
          //
          // buttonSend
          //
          buttonSend.ImageAlign = ContentAlignment.MiddleLeft;
          buttonSend.ImageIndex = 2;
          buttonSend.ImageList = imageListButton;
          buttonSend.Location = new Point(145, 12);
          buttonSend.Name = "buttonSend";
          buttonSend.Padding = new Padding(10, 0, 0, 0);
          buttonSend.Size = new Size(70, 25);
          buttonSend.TabIndex = 2;
          buttonSend.Text = "Send";
          toolTip.SetToolTip(buttonSend, "Send commands once");
          buttonSend.UseVisualStyleBackColor = true;
          buttonSend.Click += new EventHandler(buttonSend_Click);
          //
          // buttonList
          //
          buttonList.ImageAlign = ContentAlignment.MiddleLeft;
          buttonList.ImageIndex = 1;
          buttonList.ImageList = imageListButton;
          buttonList.Location = new Point(76, 12);
          buttonList.Name = "buttonList";
          buttonList.Padding = new Padding(10, 0, 0, 0);
          buttonList.Size = new Size(70, 25);
          buttonList.TabIndex = 1;
          buttonList.Text = "List";
          toolTip.SetToolTip(buttonList, "Find devices,  which connected to current bridge");
          buttonList.UseVisualStyleBackColor = true;
          buttonList.Click += new EventHandler(buttonList_Click);
          //
          // buttonReset
          //
          buttonReset.ImageAlign = ContentAlignment.MiddleLeft;
          buttonReset.ImageIndex = 0;
          buttonReset.ImageList = imageListButton;
          buttonReset.Location = new Point(7, 12);
          buttonReset.Name = "buttonReset";
          buttonReset.Padding = new Padding(5, 0, 0, 0);
          buttonReset.Size = new Size(70, 25);
          buttonReset.TabIndex = 0;
          buttonReset.Text = "   Reset";
          toolTip.SetToolTip(buttonReset, "Break current operation. Initialize USB-I2C bridge.");
          buttonReset.UseVisualStyleBackColor = true;
          buttonReset.Click += new EventHandler(buttonReset_Click);
          //
          // toolTip
          //
          toolTip.AutomaticDelay = 1000;
          //
          // openScriptFileDialog
          //
          openScriptFileDialog.Filter = "IIC Files (*.iic)|*.iic|Text Files (*.txt)|*.txt";
          openScriptFileDialog.Title = "Open Script File...";
          //
          // openBLfileDialog
          //
          openBLfileDialog.Filter = "Text Files (*.txt)|*.txt|DLD Files (*.dld)|*.dld";
          openBLfileDialog.Title = "Open I2C BootLoader File...";
          //
          // saveInputScriptFileDialog
          //
          saveInputScriptFileDialog.Filter = "IIC Files (*.iic)|*.iic|Text Files (*.txt)|*.txt";
          saveInputScriptFileDialog.Title = "Save Script File As...";
          //
          // saveOutputScriptFileDialog
          //
          saveOutputScriptFileDialog.Filter = "Text Files (*.txt)|*.txt";
          saveOutputScriptFileDialog.Title = "Save Receive Script File As...";
          //
          // saveBurstFileNameDialog
          //
          saveBurstFileNameDialog.Filter = "IIC Files (*.iic)|*.iic|Data Files (*.dat)|*.dat";
          saveBurstFileNameDialog.Title = "Save As...";
          //
          // saveWaveDialog
          //
          saveWaveDialog.Filter = "Bitmaps (*.bmp)|*.bmp|Enhanced Metafiles (*.emf)|*.emf|Enhanced+ Metafiles (*.emf)|*.emf";
          saveWaveDialog.Title = "Save";
          //
          // chart
          //
          chart.AutoRepaint = true;
          chart.AxisX = true;
          chart.AxisXUnits = " ";
          chart.AxisYAutoRange = true;
          chart.AxisYScale = true;
          chart.BackColor = SystemColors.InactiveCaptionText;
          chart.Dock = DockStyle.Fill;
          chart.Inscription = "Graph Builder";
          chart.Location = new Point(3, 3);
          chart.Max = 0;
          chart.MaxTime = 0;
          chart.Min = 0;
          chart.Name = "chart";
          chart.Size = new Size(775, 385);
          chart.Smoothing = false;
          chart.TabIndex = 0;
          chart.Text = "chart";
          //
          // MainForm
          //
          AutoScaleDimensions = new SizeF(6F, 13F);
          AutoScaleMode = AutoScaleMode.Font;
          ClientSize = new Size(789, 618);
          Controls.Add(tableLayoutPanel);
          Controls.Add(statusStrip);
          Controls.Add(toolStrip);
          Controls.Add(menuStrip);
          Icon = (Icon)resources.GetObject("$this.Icon");
          MainMenuStrip = menuStrip;
          MinimumSize = new Size(797, 647);
          Name = "MainForm";
          Text = "Bridge Control Panel";
          Load += new EventHandler(MainForm_Load);
          FormClosed += new FormClosedEventHandler(MainForm_FormClosed);
          menuStrip.ResumeLayout(false);
          menuStrip.PerformLayout();
          toolStrip.ResumeLayout(false);
          toolStrip.PerformLayout();
          statusStrip.ResumeLayout(false);
          statusStrip.PerformLayout();
          tableLayoutPanel.ResumeLayout(false);
          tabControl.ResumeLayout(false);
          tabPageEditor.ResumeLayout(false);
          splitContainer.Panel1.ResumeLayout(false);
          splitContainer.Panel2.ResumeLayout(false);
          splitContainer.ResumeLayout(false);
          inputWindowMenuStrip.ResumeLayout(false);
          outputWindowtMenuStrip.ResumeLayout(false);
          tabPageChart.ResumeLayout(false);
          panelCSet.ResumeLayout(false);
          gbFlags.ResumeLayout(false);
          gbFlags.PerformLayout();
          gbChartQuality.ResumeLayout(false);
          gbChartQuality.PerformLayout();
          tabPageTable.ResumeLayout(false);
          ((ISupportInitialize)dgvCollector).EndInit();
          tabPageFile.ResumeLayout(false);
          panel1.ResumeLayout(false);
          panel1.PerformLayout();
          panel.ResumeLayout(false);
          panel.PerformLayout();
          groupBoxPower.ResumeLayout(false);
          groupBoxPower.PerformLayout();
          ((ISupportInitialize)numericUpDownRepeatCount).EndInit();
          ((ISupportInitialize)numericUpDownScanPeriod).EndInit();
          ResumeLayout(false);
          PerformLayout();
       }
   }
}
