/*
 * Connects the window's menu and toolbar actions to the I2C bridge, which is driven through the
 * COM object pp, and to the script engine. It also keeps the last used port and dialog paths in
 * the cache object. actLoadMainForm must run first: it starts pp and creates the lexeme analyzers,
 * the log system, the script engine, the status timer and the helper forms before it looks for
 * devices. Send, Repeat and ToFile each turn a range of editor lines into a script with
 * GenerateScript, set the log mode and then hand the script to the engine. Port actions open a
 * bridge, switch it to I2C and re-apply the stored voltage and speed. actCloseMainform saves the
 * script and settings, then releases pp.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using I2C_ScriptEngine;
using PP_COM_Wrapper;

namespace USBtoI2C
{
	public partial class MainForm : Form, IActions, ICache, IMessageFilter
	{
		/// <summary>
		/// The action methods below read these controls to decide what to send: the voltage radio
		/// buttons, the speed menu items, the repeat and scan-period boxes, the send-all check box
		/// and the bridge list box.
		/// </summary>
		private MenuStrip menuStrip;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem editorToolStripMenuItem;
		private ToolStripMenuItem chartToolStripMenuItem;
		private ToolStripMenuItem executeToolStripMenuItem;
		private ToolStripMenuItem toolsToolStripMenuItem;
		private ToolStripMenuItem helpToolStripMenuItem;
		private ToolStripMenuItem openI2CBLFileToolStripMenuItem;
		private ToolStripMenuItem openFileToolStripMenuItem;
		private ToolStripMenuItem saveSendDataAsToolStripMenuItem;
		private ToolStripMenuItem saveReceivedDataAsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem exitToolStripMenuItem;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem cutToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem clearMemoToolStripMenuItem;
		private ToolStripMenuItem dataSettingsToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem saveOtherToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator5;
		private ToolStripMenuItem saveWaveformToolStripMenuItem;
		private ToolStripMenuItem copyWaveformToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator6;
		private ToolStripMenuItem clearWaveformToolStripMenuItem;
		private ToolStripMenuItem sendToolStripMenuItem;
		private ToolStripMenuItem sendRepeatToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator7;
		private ToolStripMenuItem listToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator8;
		private ToolStripMenuItem stopToolStripMenuItem;
		private ToolStripMenuItem resetToolStripMenuItem;
		private ToolStripMenuItem helpContentsToolStripMenuItem;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripMenuItem IICSpeed400KToolStripMenuItem;
		private ToolStripMenuItem IICSpeed100KToolStripMenuItem;
		private ToolStripMenuItem IICSpeed50KToolStripMenuItem;
		private ToolStrip toolStrip;
		private ToolStripButton toolStripButtonOpen;
		private ToolStripButton toolStripButtonSaveAs;
		private ToolStripButton toolStripButtonSaveStatusWindow;
		private ToolStripSeparator toolStripSeparator10;
		private ToolStripButton toolStripButtonSelectAll;
		private ToolStripButton toolStripButtonCopy;
		private ToolStripButton toolStripButtonPaste;
		private ToolStripSeparator toolStripSeparator11;
		private ToolStripButton toolStripButtonClearStatusWindow;
		private ToolStripButton toolStripButtonClearCollectedData;
		private ToolStripSeparator toolStripSeparator12;
		private ToolStripButton toolStripButtonDefineVariables;
		private ToolStripButton toolStripButtonExportCollectedData;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel toolStripStatusLabelPos;
		private ToolStripStatusLabel toolStripStatusLabelSyntax;
		private ToolStripStatusLabel toolStripStatusLabelInfo;
		private ToolStripStatusLabel toolStripStatusLabelBridgeNumber;
		private ToolStripStatusLabel toolStripStatusLabelPower;
		private TableLayoutPanel tableLayoutPanel;
		private TabControl tabControl;
		private TabPage tabPageEditor;
		private TabPage tabPageChart;
		private Panel panel;
		private TabPage tabPageTable;
		private TabPage tabPageFile;
		private Button buttonSend;
		private Button buttonList;
		private Button buttonReset;
		private Button buttonToFile;
		private Button buttonRepeat;
		private Button buttonStop;
		private CheckBox checkBoxSendAllStrings;
		private Label labelRepeatCount;
		private Label labelScanPeriod;
		private NumericUpDown numericUpDownRepeatCount;
		private NumericUpDown numericUpDownScanPeriod;
		private GroupBox groupBoxPower;
		private RadioButton radioButton33V;
		private RadioButton radioButton5V;
		private RadioButton radioButton25V;
		private ListBox listBoxBridges;
		private Label labelConnectedBridges;
		private SplitContainer splitContainer;
		private RichTextBox richTextBoxOutput;
		private RichTextBox rtbDataCollector;
		private ImageList imageList;
		private ImageList imageListButton;
		private ToolTip toolTip;
		private RadioButton radioButton18V;
		private Button buttonConnect;
		private Button buttonToggle;
		private ImageList imageList1;
		private ContextMenuStrip inputWindowMenuStrip;
		private ToolStripMenuItem insertCommandToolStripMenu;
		private ToolStripMenuItem clearWindowToolStripMenu;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem selectAllToolStripMenu;
		private ContextMenuStrip outputWindowtMenuStrip;
		private ToolStripMenuItem clearWindowOutToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem selectAllOutToolStripMenu;
		private OpenFileDialog openScriptFileDialog;
		private OpenFileDialog openBLfileDialog;
		private SaveFileDialog saveInputScriptFileDialog;
		private SaveFileDialog saveOutputScriptFileDialog;
		private SaveFileDialog saveBurstFileNameDialog;
		private SaveFileDialog saveWaveDialog;
		private RichTextBox richTextBoxInput;
		private DataGridView dgvCollector;
		private Chart.Chart chart;
		private Panel panel1;
		private Button buttonFName;
		private Label labelFName;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem i2CBootLoaderToolStripMenuItem;
		private Label labelFlags;
		private Panel panelCSet;
		private GroupBox gbChartQuality;
		private GroupBox gbFlags;
		private RadioButton rbNormal;
		private RadioButton rbHight;
		private Label labelFV;
		private ToolStripProgressBar tsBuildPrBar;
		private ToolStripStatusLabel tsStatusLable;

		/// <summary>
		/// These Win32 imports are used only by actRepeat to read the output box's window text and
		/// write it back.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern bool SetWindowText(IntPtr hWnd, StringBuilder lpString);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern int GetWindowTextLength(IntPtr hWnd);

		/// <summary>
		/// The COM object that every bridge call here goes through; its calls return an int status
		/// that is tested with SUCCEEDED and give error text through an out string.
		/// </summary>
		private PSoCProgrammerCOM_ObjectClass pp;
		private int serverProcessID;
		/// <summary>
		/// Set to true when a device that supports I2C is added to the bridge list.
		/// </summary>
		private bool fConnected;
		/// <summary>
		/// Holds the active port name and the folders last used by the file dialogs; the ICache
		/// members read and write its fields directly.
		/// </summary>
		private Cache cache;
		/// <summary>
		/// Receives the error text of most pp calls; each call overwrites it, so it holds only the
		/// latest error.
		/// </summary>
		private string m_sLastError;

		/// <summary>
		/// Created in actLoadMainForm; every action that calls Stop, RunScript or RunCommands needs
		/// it to exist.
		/// </summary>
		private CScriptEngine ScriptEngine;
		private I2C_ScriptEngine.LineCompiledHandler eventLineCompiled;

		/// <summary>
		/// Set to an empty array in actLoadMainForm.
		/// </summary>
		private int[] linesIndexes;

		/// <summary>
		/// theVarSettingsForm, addrForm and I2CBootLoaderForm are each created once in
		/// actLoadMainForm and reused after that.
		/// </summary>
		private VarSettingsForm theVarSettingsForm;
		private AddressForm addrForm;
		private I2CBLForm I2CBootLoaderForm;
		/// <summary>
		/// Sends output to the text box, the data collector, the table, the chart and the status
		/// strip, according to the mode set before each run.
		/// </summary>
		private Log logSystem;
		/// <summary>
		/// Ticks every 350 ms and calls TimerUpdateStatus.
		/// </summary>
		private System.Windows.Forms.Timer TimerUpdateRoutine;
		/// <summary>
		/// actSetActivePort writes the active port name, or an empty string after a failed open,
		/// into guiStatusNow.
		/// </summary>
		private GUI_Status guiStatusNow;
		private GUI_Status guiStatusPrev;

		/// <summary>
		/// CLexemT is the table that both CLexemA and CSyntaxA are built on; CLexemIT is a separate
		/// table.
		/// </summary>
		private CLexemTable CLexemT;
		private CLexemTable CLexemIT;
		private CLexemAnalizer CLexemA;
		private CSyntaxAnalizer CSyntaxA;
		private bool InsertCmdLine = false;
		private string[] linesRtb;

		#region  ICache Members

	    /// <summary>
	    /// The ICache members store and return whatever they are given, with no checks, so a null
	    /// or empty path is kept as is.
	    /// </summary>
	    public string GetPortName()
		{
		    return cache.m_sPort;
		}

		public void CachePortName(string portName)
		{
			cache.m_sPort = portName;
		}

		public string GetOpenScriptFilePath()
		{
		    return cache.m_OpenScriptFilePath;
		}

		public void CacheOpenScriptFilePath(string scriptPath)
		{
		    cache.m_OpenScriptFilePath = scriptPath;
		}

		public string GetOpenBLScriptFilePath()
		{
		    return cache.m_OpenBootLoaderFilePath;
		}

		public void CacheOpenBLScriptFilePath(string scriptPath)
		{
		    cache.m_OpenBootLoaderFilePath = scriptPath;
		}

		public string GetSaveScriptFileAsPath()
		{
		    return cache.m_SaveScriptFileAsPath;
		}

		public void CacheSaveScriptFileAsPath(string scriptPath)
		{
		    cache.m_SaveScriptFileAsPath = scriptPath;
		}

        public string GetSaveReceiveScriptFileAsPath()
        {
            return cache.m_SaveReceiveScriptFileAsPath;
        }

        public void CacheSaveReceiveScriptFileAsPath(string scriptPath)
        {
            cache.m_SaveReceiveScriptFileAsPath = scriptPath;
        }

    	public string GetOpenVarSettingsPath()
    	{
    	    return cache.m_OpenVarSettingsPath;
    	}

    	public void CacheOpenVarSettingsPath(string scriptPath)
    	{
    	    cache.m_OpenVarSettingsPath = scriptPath;
    	}

    	public string GetSaveVarSettingsPath()
        {
            return cache.m_SaveVarSettingsPath;
        }

        public void CacheSaveVarSettingsPath(string scriptPath)
        {
            cache.m_SaveVarSettingsPath = scriptPath;
        }

        /// <summary>
        /// The dialog in actFileName sets this path, and that method passes it to
        /// actSetBustFileName.
        /// </summary>
        public void CacheSaveBustFileNamePath(string path)
        {
            cache.m_SaveBustFileNamePath = path;
        }

        public string GetSaveBustFileNamePath()
        {
            return cache.m_SaveBustFileNamePath;
        }

        #endregion

		#region Implemetation of the IActions

		/// <summary>
		/// Stops any running script before the bus reset. DoEvents lets pending window messages be
		/// handled between the stop and the reset.
		/// </summary>
		public void actReset()
		{
			ScriptEngine.Stop();
			Application.DoEvents();

			logSystem.UpdateStatusStripInfo("wait...");
			CheckEnterInOutRtb();
			ResetBus();
			logSystem.UpdateStatusStripInfo("reset device");
		}

		public void actStop()
		{
			ScriptEngine.Stop();
			Application.DoEvents();
		}

		/// <summary>
		/// Asks the bridge for the addresses of I2C devices that respond and logs each one in two
		/// forms. If enumeration fails or finds nothing, the method logs that and returns early, so
		/// the status strip keeps showing "wait..." instead of "ok".
		/// </summary>
		public void actList()
		{
			string lastErr;
			string err = "";
			logSystem.UpdateStatusStripInfo("wait...");
			object devices;

			int res = pp.I2C_GetDeviceList(out devices, out lastErr);

			if (!SUCCEEDED(res))
			{
				err = "Failed to enumerate I2C devices";
				logSystem.AppendTextToLog(err);
				return;
			}
			else
			{
				// The device list comes back as an object and is used as a byte array of 7-bit
				// addresses.
				byte[] devList = devices as byte[];
				if (devList.Length == 0)
				{
					err = "No devices found";
					logSystem.AppendTextToLog(err);
					return;
				}
				else  // List of detected devices
				{
					err = "Devices list:  8bit  7bit";
					// Each 7-bit address is shifted left once to give the 8-bit form; for example,
					// 0x50 is logged as "A0    50", and 0x08 as "10    08" because of the
					// two-digit padding.
					for (int cnt = 0; cnt < devList.Length; cnt++)
						err += ("\r\n     address:  " + Convert.ToString(devList[cnt] << 1, 16).PadLeft(2, '0').ToUpper() + "    " + Convert.ToString(devList[cnt], 16).PadLeft(2, '0').ToUpper());
					logSystem.AppendTextToLog(err);
				}
			}
			logSystem.UpdateStatusStripInfo("ok");
		}

		/// <summary>
		/// Runs the chosen lines many times, with a pause between runs, after the user confirms the
		/// warning prompt. Any answer other than Yes cancels the run.
		/// </summary>
		public void actRepeat()
		{
			if (ShowWarningPrompt() != DialogResult.Yes)
				return;
			
			int lStart = 0;
			int lEnd = 0;

			// With "send all" checked, every editor line is used; for a five-line editor the range
			// is 0 to 4.
			if (checkBoxSendAllStrings.Checked)
			{
				lStart = 0;
				lEnd = richTextBoxInput.Lines.Length - 1;
			}
			else
			{
				int selEnd, selBegin;
				// Опрашивает размер выделенного текста
				if (richTextBoxInput.SelectionLength == 0) // Если выделения нет
					GetCurrentCmdRange(ref lStart, ref lEnd);
				else // Если есть выделение текста, то узнаем с какого  символа выделение и то какой длины
				{
					// selEnd is the index just past the selection. If the selection ends with a
					// line break, GetLineFromCharIndex gives the next line, so lEnd then includes
					// one more line.
					selEnd = richTextBoxInput.SelectionStart + richTextBoxInput.SelectionLength;
					selBegin = richTextBoxInput.SelectionStart;
					lStart = richTextBoxInput.GetLineFromCharIndex(selBegin);
					lEnd = richTextBoxInput.GetLineFromCharIndex(selEnd);
				}
			}

			string Script = GenerateScript(lStart, lEnd);
			logSystem.SetMode(LogMode.REPEAT);

			// When the output text ends in an empty line, its window text is read and written
			// back. nMaxCount includes the terminating null, so passing len copies at most len-1
			// characters, and the rewrite drops the final character of the text.
			if (richTextBoxOutput.Lines.Length > 0)
			if (richTextBoxOutput.Lines[richTextBoxOutput.Lines.Length - 1] == "")
			{
				IntPtr LFHandle = richTextBoxOutput.Handle;
				int len = GetWindowTextLength(LFHandle);
				StringBuilder value = new StringBuilder(len + 1);
				GetWindowText(LFHandle, value, value.Capacity - 1);
				SetWindowText(LFHandle, value);
			}
			// The output log starts from the box's lines as they are after that rewrite.
			logSystem.clOutput.InitLog(this.richTextBoxOutput.Lines);

			// The table and chart are cleared, and the chart's X axis type is set from
			// g_VarStruct, before the repeated run fills them.
			logSystem.ClearTableLog();
			logSystem.ClearChartLog();
			ScriptEngine.SetAxisXType(g_VarStruct.ChartSettingsStruct.AxisX_Type);

			// The repeat count and the scan period are taken from the numeric boxes and cast to
			// int.
			RunResult RR = ScriptEngine.RunScript(Script, (int)numericUpDownRepeatCount.Value, (int)numericUpDownScanPeriod.Value);
			// CheckScriptError also gets lStart, the editor line on which the generated script
			// begins.
			CheckScriptError(RR, lStart);
		}

		/// <summary>
		/// Unlike Repeat and ToFile, Send asks for no confirmation and ignores the "send all" box.
		/// It runs the script once with a zero period and always ends by showing "ok" in the status
		/// strip.
		/// </summary>
		public void actSend()
		{
			ShowOutputPrompt();
			logSystem.UpdateStatusStripInfo("wait...");

			int lStart = 0;
			int lEnd = 0;

			// Опрашивает размер выделенного текста
            if (richTextBoxInput.SelectionLength == 0) // Если выделения нет
                GetCurrentCmdRange(ref lStart, ref lEnd);
		    else // Если есть выделение текста, то узнаем с какого  символа выделение и то какой длины
		    {
                int selEnd = richTextBoxInput.SelectionStart + richTextBoxInput.SelectionLength;
                int selBegin = richTextBoxInput.SelectionStart;
                lStart = richTextBoxInput.GetLineFromCharIndex(selBegin);
                lEnd = richTextBoxInput.GetLineFromCharIndex(selEnd);
		    }

			string Script = GenerateScript(lStart, lEnd);
			logSystem.SetMode(LogMode.SINGLE);

			RunResult RR = ScriptEngine.RunScript(Script, 1, 0);
			CheckScriptError(RR, lStart);
			logSystem.UpdateStatusStripInfo("ok");
		}

		/// <summary>
		/// Sets up a streaming read into the data collector. The script is only pre-parsed, its
		/// first qualifying read command is changed, and that single command is then run.
		/// </summary>
		public void actToFile()
		{
			if (ShowWarningPrompt() != DialogResult.Yes)
				return;
			
			int lStart = 0;
			int lEnd = 0;

			if (checkBoxSendAllStrings.Checked)
			{
				lStart = 0;
				lEnd = richTextBoxInput.Lines.Length - 1;
			}
			else
			{
				int selEnd, selBegin;
				// Опрашивает размер выделенного текста
				if (richTextBoxInput.SelectionLength == 0) // Если выделения нет
					GetCurrentCmdRange(ref lStart, ref lEnd);
				else // Если есть выделение текста, то узнаем с какого  символа выделение и то какой длины
				{
					selEnd = richTextBoxInput.SelectionStart + richTextBoxInput.SelectionLength;
					selBegin = richTextBoxInput.SelectionStart;
					lStart = richTextBoxInput.GetLineFromCharIndex(selBegin);
					lEnd = richTextBoxInput.GetLineFromCharIndex(selEnd);
				}
			}

			string Script = GenerateScript(lStart, lEnd);

			List<CmdInfo> commands = null;
			RunResult RR = ScriptEngine.GetPreparsedInfo(Script, ref commands);
			// A pre-parse error ends the method before any command is run.
			if (!CheckScriptError(RR, lStart)) return;

			CmdInfo readCmd = null;
			// Only the first I2C command whose first input byte passes CheckReadByte is used; any
			// later read commands are ignored.
			for (int i = 0; i < commands.Count; i++)
			{
                if (commands[i].GetCmdType() == enumCmdType.CMD_I2C && CheckReadByte(((CommandInfoI2C)commands[i]).dataIn[0].mode))
				{
					readCmd = commands[i];
					break;
				}
			}

			if (readCmd == null)
				MessageBox.Show("Can't start ToFile mode!\r\nIt should be single read command.", "Error !", MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
			{
				// A one-byte read gets a single mode value. For a longer read, the first byte's
				// mode is replaced and the Stop flag is ORed into the last byte's mode, which
				// keeps its other bits.
				if (((CommandInfoI2C)readCmd).dataIn.Count == 1)	// It has to be the only byte to be read
                    ((CommandInfoI2C)readCmd).dataIn[0].mode = 11;   // to Single Read
				else
				{
                    ((CommandInfoI2C)readCmd).dataIn[0].mode = 3;
                    ((CommandInfoI2C)readCmd).dataIn[((CommandInfoI2C)readCmd).dataIn.Count - 1].mode |= (int)enumMode.Stop;           // Add NACK in the end
				}
                ScriptEngine.SetAxisXType(g_VarStruct.ChartSettingsStruct.AxisX_Type);
				logSystem.SetMode(LogMode.TOFILE);
				// Collected data and every log target are cleared so that the ToFile output starts
				// empty.
				logSystem.ClearCollectedData();
				logSystem.ClearFileLog();
				logSystem.ClearTableLog();
				logSystem.ClearChartLog();

				List<CmdInfo> LSTCI = new List<CmdInfo>();
				LSTCI.Add(readCmd);
				// When RunCommands returns false, the user is told that another script is running;
				// the run is not retried.
				if (!ScriptEngine.RunCommands(LSTCI, 0, 0))
				{
					MessageBox.Show("Can't start execution!" + "\r\n" + "Application is busy now, other script is running.", "Error !", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// The dialog opens in the folder of the cached burst file name, but only when that folder
		/// part is not empty. The name is cached again even when the dialog is cancelled, while
		/// actSetBustFileName runs only on OK.
		/// </summary>
		public void actFileName()
		{
			bool isClicked = false;
			if (GetPath(GetSaveBustFileNamePath()) != "")
				saveBurstFileNameDialog.InitialDirectory = GetPath(GetSaveBustFileNamePath());
			saveBurstFileNameDialog.FileName = GetSaveBustFileNamePath();
			if (saveBurstFileNameDialog.ShowDialog() == DialogResult.OK)
				isClicked = true;
			CacheSaveBustFileNamePath(saveBurstFileNameDialog.FileName);
			if (isClicked)
				actSetBustFileName();
		}

		/// <summary>
		/// If the bridge reports any power, it is switched off; otherwise it is switched on and the
		/// voltage chosen by the radio buttons is applied again. If GetPower fails, nothing
		/// changes.
		/// </summary>
		public void actTogglePower()
		{
			int resultVal, vreg;

			resultVal = pp.GetPower(out vreg, out m_sLastError);

			if (SUCCEEDED(resultVal))
			{
				if (vreg != (int)enumPower.NO_POWER)
					pp.PowerOff(out m_sLastError);
				else
				{
					pp.PowerOn(out m_sLastError);
					actSetVoltageSource(actGetVoltageSource());
				}
			}
		}

		/// <summary>
		/// Devices without I2C support are skipped. A port is opened only when none is open yet, so
		/// the first device becomes the active one and later devices are only listed.
		/// </summary>
		public void actAddDeviceToList(string progID)
		{
			if (!IsI2Csupported(progID)) return;

			fConnected = true;
			lastConnectedDevice = progID;
			listBoxBridges.Items.Add(progID);

			int isOpen = 0;
			pp.IsPortOpen(out isOpen, out m_sLastError);

			if (isOpen == (int)enumBooleans._false)
				actSetActivePort(progID);
		}

		/// <summary>
		/// Looks for the first list entry whose text equals progID. If that device is the cached
		/// active port, actSetActivePort("") runs before the entry is removed.
		/// </summary>
		public void actRemoveDeviceFromList(string progID)
		{
			int position = 0;
			bool isFound = false;
			object devices;

			pp.GetPorts(out devices, out m_sLastError);

			for (int i = 0; i < listBoxBridges.Items.Count; i++)
			{
				if (listBoxBridges.Items[i].ToString() == progID)
				{
					position = i;
					isFound = true;
					break;
				}
			}

			if (isFound)
			{
				if (cache.m_sPort == progID)
					actSetActivePort("");
				listBoxBridges.Items.RemoveAt(GetSelectedIndexByName(progID));
			}
		}

		/// <summary>
		/// When the port opens, the protocol is set to I2C and the stored voltage and speed are
		/// applied again before the port is cached and selected in the list. When it fails, the
		/// list selection is cleared and the GUI status gets an empty name, but cache.m_sPort is
		/// left unchanged.
		/// </summary>
		public void actSetActivePort(string port)
		{
			int res = OpenPort(port);

			if (SUCCEEDED(res))
			{
				string proto;
				pp.SetProtocol(enumInterfaces.I2C, out proto);

				// Get stored parameters
				actSetVoltageSource(ReadCurrentVoltageSource());
				actSetI2CSpeed(ReadCurrentI2Cspeed());

				cache.m_sPort = port;
				listBoxBridges.SelectedIndex = GetSelectedIndexByName(port);
			}
			else
			{
				port = "";
				listBoxBridges.SelectedIndex = -1;
			}
			guiStatusNow.PortName = port;
		}

		/// <summary>
		/// If no voltage radio button is checked, 5.0 V is returned.
		/// </summary>
		public enumVoltages actGetVoltageSource()
		{
			if (radioButton5V.Checked)
				return enumVoltages.V5_0;
			else if (radioButton33V.Checked)
				return enumVoltages.V3_3;
            else if (radioButton25V.Checked)
                return enumVoltages.V2_5;
            else if (radioButton18V.Checked)
                return enumVoltages.V1_8;
			else
				return enumVoltages.V5_0;
		}

		/// <summary>
		/// Sends the voltage as text to the bridge and checks the matching radio button. OFF, and
		/// any value not handled by the switch, changes neither.
		/// </summary>
		public void actSetVoltageSource(enumVoltages source)
		{
			switch (source)
			{
				case enumVoltages.V5_0:
					pp.SetPowerVoltage("5.0", out m_sLastError);
					radioButton5V.Checked = true;
					break;

				case enumVoltages.V3_3:
					pp.SetPowerVoltage("3.3", out m_sLastError);
					radioButton33V.Checked = true;
					break;

                case enumVoltages.V2_5:
                    pp.SetPowerVoltage("2.5", out m_sLastError);
                    radioButton25V.Checked = true;
                    break;

                case enumVoltages.V1_8:
                    pp.SetPowerVoltage("1.8", out m_sLastError);
                    radioButton18V.Checked = true;
                    break;

				case enumVoltages.OFF:
					break;
			}
		}

		// Set I2C master speed 400/100/50 kHz
		public void actSetI2CSpeed(enumI2Cspeed speed)
		{
			// All three speed items are unchecked first so that at most one ends up checked; a
			// speed the switch does not handle leaves none checked and sends nothing to the
			// bridge.
			IICSpeed400KToolStripMenuItem.Checked = false;
			IICSpeed100KToolStripMenuItem.Checked = false;
			IICSpeed50KToolStripMenuItem.Checked = false;

			switch (speed)
			{
				case enumI2Cspeed.I2C_400K:
					pp.I2C_SetSpeed(enumI2Cspeed.I2C_400K, out m_sLastError);
					IICSpeed400KToolStripMenuItem.Checked = true;
					break;

				case enumI2Cspeed.I2C_100K:
					pp.I2C_SetSpeed(enumI2Cspeed.I2C_100K, out m_sLastError);
					IICSpeed100KToolStripMenuItem.Checked = true;
					break;

				case enumI2Cspeed.I2C_50K:
					pp.I2C_SetSpeed(enumI2Cspeed.I2C_50K, out m_sLastError);
					IICSpeed50KToolStripMenuItem.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Returns 100 kHz whatever the menu items show.
		/// </summary>
		public enumI2Cspeed actGetI2CSpeed()
		{
			return enumI2Cspeed.I2C_100K;
		}

		/// <summary>
		/// If GetPorts fails or returns no ports, the method returns without a message; otherwise
		/// the ports are passed to SearchI2CDevices.
		/// </summary>
		public void actLoadPortList()
		{
			int res;
			object devices;

			res = pp.GetPorts(out devices, out m_sLastError);

			if (!SUCCEEDED(res))
				return;

			string[] portList = devices as string[];

			if (portList.Length == 0)
				return; // we have no devices at all...

			SearchI2CDevices(portList);
		}

		/// <summary>
		/// The COM object must start before anything else is built. On failure the FormClosed
		/// handler is detached before Close, so MainForm_FormClosed does not run for a form whose
		/// engine and log were never created.
		/// </summary>
		public void actLoadMainForm()
		{
			int res = StartCOMObject();

			if (!SUCCEEDED(res))
			{
				string msg = "PSoC Programmer COM-object failed to start!\r\n" +
										 "Either the COM-object is not registered or it could not be found on the local machine." + "\r\n" +
										 "The Programmer will now quit!" + "\r\n" +
										 "Try to reinstall this software.";

				MessageBox.Show(msg, "PSoC Programmer COM-object failed to start!", MessageBoxButtons.OK, MessageBoxIcon.Error);
				FormClosed -= new FormClosedEventHandler(MainForm_FormClosed);
				Close();
			}
			else
			{
				linesIndexes = new int[0];
				toolStripStatusLabelBridgeNumber.Paint += toolStripStatusLabelBridgeNumber_Paint;
				toolStripStatusLabelPower.Paint += toolStripStatusLabelPower_Paint;

				CLexemT = new CLexemTable();
				CLexemIT = new CLexemTable();
				CLexemA = new CLexemAnalizer(CLexemT);
				CSyntaxA = new CSyntaxAnalizer(CLexemT);

				SetTextBoxStyle();

				// The log system is fully wired to its controls before the export dialog and the
				// script engine are given it.
				logSystem = new Log();
				logSystem.SetSyncObject(this);
				logSystem.SetTextLog(richTextBoxOutput);
				logSystem.SetFileLog(rtbDataCollector);
				logSystem.SetTableLog(dgvCollector);
				logSystem.SetChartLog(chart);
				logSystem.SetStatusInfo(statusStrip);
				logSystem.SetGVarStruct(g_VarStruct);
				logSystem.SetLFlags(labelFV);
				logSystem.SetIActions(this);
				theExportDialog.SetChart(chart);
				theExportDialog.SetLog(logSystem);
				theExportDialog.SetGVarStruct(g_VarStruct);

				ScriptEngine = new CScriptEngine();
				ScriptEngine.SetPPCOM(pp);
				ScriptEngine.SetLog(logSystem);
				ScriptEngine.SetVariables(g_VarStruct);

				BuildProgressShow(true);
				BuildRunningShow(false);

				// Starts the status timer with a 350 ms interval.
				TimerUpdateRoutine = new System.Windows.Forms.Timer();
				TimerUpdateRoutine.Enabled = true;
				TimerUpdateRoutine.Interval = 350;
				TimerUpdateRoutine.Tick += new EventHandler(TimerUpdateStatus);

				addrForm = new AddressForm();

				// The variable and flag lists are created with capacities of 32 and 16 before
				// InitStruct fills the structure.
				g_VarStruct.VarSettings = new List<VariableSettings>(32);
				g_VarStruct.FlagsSettings = new List<FlagSettings>(16);
				InitStruct(ref g_VarStruct);
				theVarSettingsForm = new VarSettingsForm();
				I2CBootLoaderForm = new I2CBLForm();
				logSystem.SetBLForm(I2CBootLoaderForm);
				I2CBootLoaderForm.SetPPCOM(pp);
				// Ports are searched only after pp has been handed to the engine and to the
				// boot-loader form. UI settings and the last script are loaded last.
				actLoadPortList();
				Load_UI_Settings();
				LoadLastScript();
			}
		}

		/// <summary>
		/// The script and UI settings are saved before the engine and timer are stopped, and pp is
		/// released last. Any exception during the release is caught and ignored.
		/// </summary>
		public void actCloseMainform()
		{
			SaveLastScript();
			Save_UI_Settings();
			ScriptEngine.Stop();
			TimerUpdateRoutine.Stop();
			try
			{
				Marshal.ReleaseComObject(pp);
				pp = null;
				// Passing true makes GetTotalMemory force a garbage collection before it returns.
				GC.GetTotalMemory(true);
			}
			catch (Exception){}
		}

		/// <summary>
		/// Text-change handling is turned off while the file loads, Process("all") runs once over
		/// the whole text, and handling is then turned back on. Only the file's folder is cached.
		/// </summary>
		public void actOpenFile()
		{
			openScriptFileDialog.InitialDirectory = GetOpenScriptFilePath();
			if (openScriptFileDialog.ShowDialog() == DialogResult.OK)
			{
				string FilePath = openScriptFileDialog.FileName;
				TurnOffTextChanged();
				richTextBoxInput.LoadFile(FilePath, RichTextBoxStreamType.PlainText);
				Process("all");
				TurnOnTextChanged();
				CacheOpenScriptFilePath(GetPath(FilePath));
			}
		}

		/// <summary>
		/// A .DLD file, whatever the case of its extension, is converted into a script after the
		/// user gives an address; on a conversion error the editor is left unchanged. Other files
		/// are loaded as plain text without Process. The folder is cached in every case once a file
		/// was chosen, even if the address dialog is cancelled.
		/// </summary>
		public void actOpenBLfile()
		{
			openBLfileDialog.InitialDirectory = GetOpenBLScriptFilePath();
			if (openBLfileDialog.ShowDialog() == DialogResult.OK)
			{
				string sPath = openBLfileDialog.FileName;
				string sExt = Path.GetExtension(sPath);
				if (sExt.ToUpper() == ".DLD") // Converting
				{
					if (addrForm.ShowDialog() == DialogResult.OK)
					{
						DLD2IICConverter conv = new DLD2IICConverter();
						string IICScript = "";
						string errorMessage = "";
						byte adr = addrForm.GetCurrentAddress();
						if (!conv.ConvertDLDToIICScript(adr, sPath, out IICScript, out errorMessage))
							MessageBox.Show(errorMessage, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
						else
						{
							TurnOffTextChanged();
							richTextBoxInput.Text = IICScript;
							Process("all");
							TurnOnTextChanged();
						}
					}
				}
				else	// only txt
					richTextBoxInput.LoadFile(openBLfileDialog.FileName, RichTextBoxStreamType.PlainText);
				CacheOpenBLScriptFilePath(GetPath(sPath));
			}
		}

		/// <summary>
		/// Writes the input editor as plain text and caches the chosen file's folder.
		/// </summary>
		public void actSaveSendDataAs()
		{
			saveInputScriptFileDialog.InitialDirectory = GetSaveScriptFileAsPath();
			if (saveInputScriptFileDialog.ShowDialog() == DialogResult.OK)
			{
				string sSavePath = saveInputScriptFileDialog.FileName;
				richTextBoxInput.SaveFile(saveInputScriptFileDialog.FileName, RichTextBoxStreamType.PlainText);
				CacheSaveScriptFileAsPath(GetPath(sSavePath));
			}
		}

        /// <summary>
        /// Writes the output box as plain text and caches the chosen file's folder.
        /// </summary>
        public void actSaveReceiveDataAs()
        {
            saveOutputScriptFileDialog.InitialDirectory = GetSaveReceiveScriptFileAsPath();
            if (saveOutputScriptFileDialog.ShowDialog() == DialogResult.OK)
            {
            	string sSavePath = saveOutputScriptFileDialog.FileName;
                richTextBoxOutput.SaveFile(saveOutputScriptFileDialog.FileName, RichTextBoxStreamType.PlainText);
				CacheSaveReceiveScriptFileAsPath(GetPath(sSavePath));
            }
        }

		/// <summary>
		/// GetActiveTextBox can return null; the action then does nothing.
		/// </summary>
		public void actSelectAll()
		{
			RichTextBox rtb = GetActiveTextBox();
			if (rtb != null)
				rtb.SelectAll();
		}

		/// <summary>
		/// Does nothing when no text box is active or the selection is empty.
		/// </summary>
		public void actCut()
		{
			RichTextBox rtb = GetActiveTextBox();
			string s = rtb != null ? rtb.SelectedText : "";
			if (rtb != null)
				if (s != "")
				{
					Clipboard.SetText(s);
					rtb.Cut();
				}
		}

		#endregion
	}
}
