/*
 * Provides the main window of a USB-to-I2C bridge tool. It asks the pp wrapper for ports,
 * capabilities, power, voltage and I2C speed. It opens a chosen port and writes results to the
 * output log. It cuts script text out of richTextBoxInput for the script engine and blocks user
 * input while a build runs. A timer folds text-selection, engine and device state into
 * guiStatusNow, which IsGuiStatusChanged compares with guiStatusPrev. Shared state lives in
 * g_VarStruct (32 variable slots and 16 flag slots), programmerCaps and m_sLastError.
 * Load_UI_Settings restores the port, variables, chart quality, window placement and dialog paths,
 * and Save_UI_Settings writes the same set back.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using I2C_ScriptEngine;
using Chart;
using PP_COM_Wrapper;


namespace USBtoI2C
{
    public partial class MainForm : System.Windows.Forms.Form, IActions, ICache, IMessageFilter
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Capability bytes reported by the programmer; IsI2Csupported tests byte index 4, and both
        /// IsI2Csupported and OpenPort replace this array with the one the wrapper returns.
        /// </summary>
        private byte[] programmerCaps = new byte[6];
        /// <summary>
        /// OpenPort compares the requested port with this name to decide whether a reconnect to the
        /// same device needs a pause.
        /// </summary>
        private string lastConnectedDevice = "";
        private List<string> lines = new List<string>();
        private AboutBox theAboutBox = new AboutBox();
        private ExportDialog theExportDialog = new ExportDialog();
        private Color colorTL = Color.FromArgb(172, 168, 153);
        private Color colorRB = Color.White;
        private ConfigData g_VarStruct = new ConfigData();
        private System.Windows.Forms.Control ct = new System.Windows.Forms.Control();

        private List<Lexem> List = new List<Lexem>();
        private int LinesSize = 0;
        private bool TextPasted = false;
        public bool Check_CTRL_ENTER = false;
        public bool Check_DEL_BACKSPACE = false;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends 32 VariableSettings and, during the first 16 passes, one FlagSettings each; it
        /// appends rather than resets, so a second call doubles both lists. The 32 matches the loop
        /// limit in InitFlagsIndexes and InitChart.
        /// </summary>
        private void InitStruct(ref ConfigData varStruct)
        {
            for (int i = 0; i < 32; i++)
            {
                varStruct.VarSettings.Add(new VariableSettings());
                if (i < 16)
                    varStruct.FlagsSettings.Add(new FlagSettings());
            }
        }

        /// <summary>
        /// HRESULT convention: any non-negative code counts as success, including informational
        /// codes above zero, and only negative codes are failures.
        /// </summary>
        private static Boolean SUCCEEDED(Int32 hr)
        {
            return (hr >= 0);
        }

        /// <summary>
        /// Checks the three boxes in a fixed order and returns the first focused one; it returns
        /// null when none has focus, so callers must test for null.
        /// </summary>
        private System.Windows.Forms.RichTextBox GetActiveTextBox()
        {
            if (richTextBoxInput.Focused) return richTextBoxInput;
            else if (richTextBoxOutput.Focused) return richTextBoxOutput;
            else if (rtbDataCollector.Focused) return rtbDataCollector;
            else return null;
        }

        private string GetVarCommand(int size, string varName)
        {
            String s = "";
            if (size == 1) return "@" + varName;
            else
            {
                for (int i = (size - 1); i >= 0; i--)
                    s += "@" + i + varName + " ";

                return s.Substring(0, s.Length - 1);
            }
        }

        /// <summary>
        /// Maps the type name case-insensitively to a byte count: BYTE is 1, INT is 2, and LONG INT
        /// or FLOAT is 4. Any other type returns an empty string, and index must lie within
        /// VarSettings.
        /// </summary>
        private string GetVarCommandByType(string type, int index)
        {
            string s = "";
            string name = g_VarStruct.VarSettings[index].VariableName;
            if (type.ToUpper() == "BYTE") s = GetVarCommand(1, name);
            else if (type.ToUpper() == "INT") s = GetVarCommand(2, name);
            else if (type.ToUpper() == "LONG INT" || type.ToUpper() == "FLOAT") s = GetVarCommand(4, name);
            return s;
        }

        /// <summary>
        /// Reads the capabilities of a port by name and tests the I2C bit in byte 4. A failed call
        /// returns false, and each successful call overwrites the programmerCaps field as a side
        /// effect.
        /// </summary>
        private Boolean IsI2Csupported(string portName)
        {
            Int32 retCode;

            retCode = pp.GetProgrammerCapsByName(portName, out object capsArray, out m_sLastError);
            if (SUCCEEDED(retCode))
            {
                programmerCaps = capsArray as byte[];
                if ((programmerCaps[4] & (byte)enumProgrammerCaps.I2C) != 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Adds every port whose capabilities include I2C to listBoxBridges without clearing the
        /// list first, so calling it twice lists ports twice. Afterwards programmerCaps holds the
        /// caps of the last port that was read successfully.
        /// </summary>
        private void SearchI2CDevices(string[] ports)
        {
            string portName = "";
            for (int i = 0; i < ports.Length; i++)
            {
                portName = ports[i];
                if (IsI2Csupported(portName))
                    listBoxBridges.Items.Add(portName);
            }
        }

        /// <summary>
        /// The return code of IsPortOpen is ignored, and any result other than _false is treated as
        /// an open port.
        /// </summary>
        private Boolean IsPortOpened()
        {
            int result;
            pp.IsPortOpen(out result, out m_sLastError);

            if (result == (int)enumBooleans._false)
                return false;
            else
                return true;
        }

        /// <summary>
        /// A failed GetPower call counts as unpowered; otherwise any state other than NO_POWER
        /// counts as powered.
        /// </summary>
        private Boolean IsPowered()
        {
            Int32 retCode, isPower;

            retCode = pp.GetPower(out isPower, out m_sLastError);
            if (SUCCEEDED(retCode))
            {
                if (isPower != (Int32)enumPower.NO_POWER)
                    return true;
                else
                    return false;
            }
            else return false;
        }

        /// <summary>
        /// Linear search by display text; returns the index of the first match, or -1 when no item
        /// matches.
        /// </summary>
        private Int32 GetSelectedIndexByName(string name)
        {
            for (int i = 0; i < listBoxBridges.Items.Count; i++)
            {
                if (listBoxBridges.Items[i].ToString() == name) return i;
            }
            return -1;
        }

        /// <summary>
        /// Result -2 returns false silently and leaves the build UI as it is. Any other negative
        /// result reports the error and calls BuildRunningShow(false), which restores the cursor
        /// and removes the input filter. The engine row is relative to the generated fragment, so
        /// StartIndex is added back: RowPos 3 with StartIndex 10 reports Line=13.
        /// </summary>
        Boolean CheckScriptError(RunResult r, Int32 StartIndex)
        {
            if (r.result == -2) return false;
            else if (r.result < 0)
            {
                Int32 Row = r.RowPos + StartIndex;
                Int32 Col = r.ColPos;
                System.Windows.Forms.MessageBox.Show("Script has syntax error!\r\nFirst error: [Line=" + Row.ToString() + ":Position=" + Col.ToString() + "]", "Error !", MessageBoxButtons.OK, MessageBoxIcon.Error);
                BuildRunningShow(false);
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Selects from the first character of line UpIndex to the end of line DownIndex and reads
        /// SelectedText, then puts the caret and selection back. For lines "ab" and "cde" with
        /// indexes 0 and 1: start is 0, end is 3 + 3 = 6, and the result is "ab\ncde".
        /// Lines[DownIndex] is read before the negative check, so DownIndex must be a valid line;
        /// the check catches a bad UpIndex.
        /// </summary>
        private string GenerateScript(Int32 UpIndex, Int32 DownIndex)
        {
            int _start = 0, _length = 0;
            StoreCurrent(ref _start, ref _length);

            string s = "";

            if (richTextBoxInput.Lines.Length == 0)
                return "";

            // Remembers whether anything was selected, so the temporary selection can be collapsed
            // again when there was none before.
            int prevLength = richTextBoxInput.SelectionLength;

            int end = richTextBoxInput.GetFirstCharIndexFromLine(DownIndex) + richTextBoxInput.Lines[DownIndex].Length;
            int start = richTextBoxInput.GetFirstCharIndexFromLine(UpIndex);
            int length = end - start;
            if (end < 0 || start < 0) return "";
            richTextBoxInput.SelectionStart = start;
            richTextBoxInput.SelectionLength = length;
            s = richTextBoxInput.SelectedText;

            if (prevLength == 0) richTextBoxInput.SelectionLength = 0;
            RestoreCurrent(_start, _length);

            return s;
        }

        /// <summary>
        /// Sets the status to busy, connected and powered without asking the device.
        /// </summary>
        private void SetRepeatMode()
        {
            guiStatusNow.Busy = Busy.BUSY;
            guiStatusNow.Connection = Connection.CONNECTED;
            guiStatusNow.Power = Power.POWERED;
        }

        /// <summary>
        /// True when the Read bit of enumMode is set in mode.
        /// </summary>
        private Boolean CheckReadByte(Int32 mode)
        {
            if ((mode & (Int32)enumMode.Read) != 0) return true;
            else return false;
        }

        /// <summary>
        /// Returns Yes at once when powered; otherwise the user chooses Yes or No.
        /// </summary>
        private DialogResult ShowWarningPrompt()
        {
            DialogResult dr = DialogResult.Yes;

            if (guiStatusNow.Power != Power.POWERED)
            {
                dr = MessageBox.Show("Power is not detected. Do you want to continue?", "Warning !!!", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                return dr;
            }
            else
                return dr;
        }

        /// <summary>
        /// The return value means "power missing": true after logging the warning, false when
        /// powered.
        /// </summary>
        private Boolean ShowOutputPrompt()
        {
            if (guiStatusNow.Power != Power.POWERED)
            {
                logSystem.AppendTextToLog("Power is not detected.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the status to idle, connected and powered without asking the device.
        /// </summary>
        private void SetStopMode()
        {
            guiStatusNow.Busy = Busy.IDLE;
            guiStatusNow.Connection = Connection.CONNECTED;
            guiStatusNow.Power = Power.POWERED;
        }

        /// <summary>
        /// Ensures the next appended text starts on a new line by adding CRLF when the output does
        /// not already end in "\n". An empty box is left alone.
        /// </summary>
        private void CheckEnterInOutRtb()
        {
            if (richTextBoxOutput.Text.Length != 0)
                if (richTextBoxOutput.Text[richTextBoxOutput.Text.Length - 1].ToString() != "\n")
                    richTextBoxOutput.Text += "\r\n";
        }

        private void ClearStatusStripInfo()
        {
            toolStripStatusLabelInfo.Text = "";
        }

        /// <summary>
        /// Only the success or failure of the reset is logged; the message text returned by the
        /// wrapper is discarded.
        /// </summary>
        public void ResetBus()
        {
            Int32 retCode;
            string s = "", comment = "";

            retCode = pp.I2C_ResetBus(out s);
            if (SUCCEEDED(retCode))
                comment = "RESET device";
            else
                comment = "Can't reset device";
            logSystem.AppendTextToLog(comment);
        }

        /// <summary>
        /// EM_LINEINDEX with -1 returns the first character index of the caret's line, so col is
        /// the offset within that line. Both values are shown 1-based: a caret at index 12 on the
        /// third line, which starts at index 10, shows "3 : 3".
        /// </summary>
        private void UpdateCaretPos()
        {
            Int32 row, col;

            Int32 index = richTextBoxInput.SelectionStart;

            row = richTextBoxInput.GetLineFromCharIndex(index);
            col = index - (Int32)Win32.SendMessage(richTextBoxInput.Handle, Win32.EM_LINEINDEX, -1, (IntPtr)0);

            toolStripStatusLabelPos.Text = (row += 1) + " : " + (col += 1);
        }

        public string GetLastError()
        {
            return m_sLastError;
        }

        /// <summary>
        /// The return code is ignored, and any voltage string outside the four known values falls
        /// back to V5_0.
        /// </summary>
        private enumVoltages ReadCurrentVoltageSource()
        {
            string curVoltage, arrVoltages;

            pp.GetPowerVoltage(out curVoltage, out arrVoltages);

            switch (curVoltage)
            {
                case "5.0":
                    return enumVoltages.V5_0;

                case "3.3":
                    return enumVoltages.V3_3;

                case "2.5":
                    return enumVoltages.V2_5;

                case "1.8":
                    return enumVoltages.V1_8;
            }

            return enumVoltages.V5_0;
        }

        /// <summary>
        /// Falls back to 100 kHz when the speed cannot be read.
        /// </summary>
        private enumI2Cspeed ReadCurrentI2Cspeed()
        {
            string s;
            enumI2Cspeed speed;

            Int32 retCode = pp.I2C_GetSpeed(out speed, out s);
            if (!SUCCEEDED(retCode))
                speed = enumI2Cspeed.I2C_100K;
            return speed;
        }

        /// <summary>
        /// Delegates built from the same method on the same instance compare equal, so
        /// TurnOffTextChanged removes one subscription; calling this twice subscribes twice and
        /// fires the handler twice.
        /// </summary>
        private void TurnOnTextChanged()
        {
            richTextBoxInput.TextChanged += new EventHandler(richTextBoxInput_TextChanged);

        }

        private void TurnOffTextChanged()
        {
            richTextBoxInput.TextChanged -= new EventHandler(richTextBoxInput_TextChanged);
        }

        /// <summary>
        /// Empty input gives an empty string rather than going through Path.GetDirectoryName.
        /// </summary>
        private string GetPath(string path)
        {
            if (path == "")
                return "";
            else
            {
                path = Path.GetDirectoryName(path);
                return path;
            }
        }

        /// <summary>
        /// Empty input gives an empty string; otherwise only the name part of the path is kept.
        /// </summary>
        private string GetFileName(string path)
        {
            if (path == "")
                return "";
            else
            {
                path = Path.GetFileName(path);
                return path;
            }
        }

        private void InitSeriesData()
        {
            theExportDialog.InitSeriesData();
        }

        /// <summary>
        /// Rebuilds, for each active variable, the list of active flags bound to it by name, stored
        /// as zero-based positions (flag Number minus 1). It then clears every flag value and
        /// rebuilds the flag header label.
        /// </summary>
        private void InitFlagsIndexes()
        {
            int[] indexes = null;
            Int32 i = 0;

            g_VarStruct.GetIndexTable(ref indexes);

            // The index table ends at the first -1 or after 32 entries, whichever comes first.
            while (i != 32 && indexes[i] != -1)
            {
                g_VarStruct.VarSettings[indexes[i]].f_indexes.Clear();
                for (int j = 0; j < g_VarStruct.FlagsSettings.Count; j++)
                {
                    if (g_VarStruct.VarSettings[indexes[i]].VariableName == g_VarStruct.FlagsSettings[j].VariableName && g_VarStruct.FlagsSettings[j].Active)
                        g_VarStruct.VarSettings[indexes[i]].f_indexes.Add(g_VarStruct.FlagsSettings[j].Number - 1);
                }
                i++;
            }

            labelFlags.Text = "";

            string spaces = "  ";

            for (int k = 0; k < g_VarStruct.FlagsSettings.Count; k++)
            {

                g_VarStruct.SetFlagValue(k, false);

                // Names are forced to three characters and separated by two spaces, with none
                // after the last. For example, flags "A" and "Ready" give "A    Rea".
                if (k == g_VarStruct.FlagsSettings.Count - 1) spaces = "";

                string s = g_VarStruct.FlagsSettings[k].FlagName;

                if (s.Length < 3) s = s.PadRight(3, ' ');
                else s = s.Substring(0, 3);

                labelFlags.Text += s + spaces;
            }

        }

        /// <summary>
        /// Writes directly into richTextBoxOutput, then asks logSystem to move the caret to the
        /// end.
        /// </summary>
        private void AppendTextToLog(string message)
        {
            richTextBoxOutput.AppendText((message + "\r\n"));
            logSystem.MoveCaret();
        }

        /// <summary>
        /// Returns 0 when the port ends up open, even if it opened with warnings, and -1 otherwise.
        /// The port must appear in the wrapper's current port list; if it does not, any open port
        /// is closed first. The final capability read stores one array in both programmerCaps and
        /// guiStatusNow.programmerCaps, so afterwards the two names refer to the same array.
        /// </summary>
        private Int32 OpenPort(string portName)
        {
            Int32 retCode;

            retCode = pp.GetPorts(out object portsArray, out m_sLastError);
            if (!SUCCEEDED(retCode)) return -1;

            string[] device_list = portsArray as string[];
            Boolean specifiedDeviceFound = false;
            // Uses the array's own bounds, so the loop works whatever lower bound the returned
            // array has.
            for (int index = device_list.GetLowerBound(0); index <= device_list.GetUpperBound(0); index++)
            {
                if (portName == device_list[index])
                {
                    specifiedDeviceFound = true;
                    break;
                }
            }

            if (!specifiedDeviceFound)
            { //COM is wrong or absent 
                pp.ClosePort(out m_sLastError);
                logSystem.AppendTextToLog("Select Port in the PortList, then try to connect");
                return -1;
            }

            //COM opening
            string portStatusStr = "";

            logSystem.AppendTextToLog("Opening Port");

            this.Cursor = Cursors.WaitCursor;
            // Lets the wait cursor and the log line paint before the blocking open call.
            System.Windows.Forms.Application.DoEvents();

            // When reconnecting to the device used last and its port is now closed, waits 2.5 s
            // before opening it again. The connected flag is cleared in either case.
            if (fConnected && portName == lastConnectedDevice)
            {
                Int32 isOpenPort;
                pp.IsPortOpen(out isOpenPort, out m_sLastError);
                if (isOpenPort == (Int32)enumBooleans._false)
                    Thread.Sleep(2500);
                fConnected = false;
            }

            retCode = pp.OpenPort(portName, out m_sLastError);

            this.Cursor = Cursors.Arrow;

            if (SUCCEEDED(retCode))
            {
                // Just to get port fw version. It is not mandatory.
                retCode = pp.GetProgrammerVersion(out portStatusStr, out m_sLastError);
                if (!SUCCEEDED(retCode)) portStatusStr = "Can not read programmer version";
                logSystem.AppendTextToLog("Successfully Connected to " + portName + "\r\n" + portStatusStr);

            }
            else
            {
                // Captures the open error before the next wrapper call overwrites m_sLastError.
                portStatusStr = GetLastError();
                retCode = pp.IsPortOpen(out Int32 isOpenPort, out m_sLastError);
                if (isOpenPort != (Int32)enumBooleans._false)
                {
                    logSystem.AppendTextToLog("Port Opened with Warnings! " + portStatusStr);
                }
                else
                {
                    logSystem.AppendTextToLog("Failed Connect to " + portName + " " + portStatusStr);
                    pp.ClosePort(out m_sLastError);
                    actSetActivePort("");
                }
            }

            pp.IsPortOpen(out Int32 isPortOpened, out m_sLastError);
            if (isPortOpened != (Int32)enumBooleans._false)
            {
                retCode = pp.GetProgrammerCapabilities(out object capsArray, out m_sLastError);
                if (SUCCEEDED(retCode))
                {
                    programmerCaps = capsArray as byte[];
                    guiStatusNow.programmerCaps = programmerCaps;
                }

                return 0; //else return code of COM (= -1)
            }
            else return -1;
        }

        /// <summary>
        /// Refresh repaints the strip at once, so the text shows even while the UI thread stays
        /// busy with the build.
        /// </summary>
        private void UpdateBuildingStatusStrip(string text)
        {
            tsStatusLable.Text = text;
            statusStrip.Refresh();
        }

        /// <summary>
        /// Creates one chart series per active variable, parsing its color string with
        /// ColorConverter (a name such as "Red" or a hex form such as "#FF0000"). The array is
        /// sized from GetActiveVarsCount and filled in index-table order, so that count must equal
        /// the number of table entries before the -1 terminator. Then it applies the X-axis units
        /// and the Y-axis range.
        /// </summary>
        private void InitChart()
        {
            ColorConverter converter = new ColorConverter();

            int[] indexes = null;
            Int32 i = 0;

            g_VarStruct.GetIndexTable(ref indexes);

            chart.RemoveAllSeries();
            int ActiveVarsCount = g_VarStruct.GetActiveVarsCount();
            CSeries[] ListSeries = new CSeries[ActiveVarsCount];

            while (i != 32 && indexes[i] != -1)
            {
                string vname = g_VarStruct.VarSettings[indexes[i]].VariableName;
                Color vcolor = (Color)converter.ConvertFromString(g_VarStruct.VarSettings[indexes[i]].Color);
                ListSeries[i] = new CSeries();

                ListSeries[i].Name = vname;
                ListSeries[i].cl = vcolor;

                i++;
            }
            if (ListSeries.Length != 0)
                chart.CreateSeries(ListSeries);

            if (g_VarStruct.ChartSettingsStruct.AxisX_Type == enumAxisXUnits.Count)
                chart.AxisXUnits = "cnts";
            else chart.AxisXUnits = "ms";
            chart.AxisYAutoRange = g_VarStruct.ChartSettingsStruct.AutoRangeAxisY;
            chart.Min = g_VarStruct.ChartSettingsStruct.AxisYMin;
            chart.Max = g_VarStruct.ChartSettingsStruct.AxisYMax;
        }

        /// <summary>
        /// Takes the selected tab's size, subtracts tabPageChart's padding and the settings panel
        /// height, and returns the space left for the chart.
        /// </summary>
        private void GetChartSize(out int w, out int h)
        {
            w = tabControl.SelectedTab.Width - tabPageChart.Padding.Left - tabPageChart.Padding.Right;
            h = tabControl.SelectedTab.Height - tabPageChart.Padding.Top - tabPageChart.Padding.Bottom - panelCSet.Height;
        }

        private void SetTextBoxStyle()
        {
            richTextBoxInput.Font = new Font("Courier New", 12, System.Drawing.FontStyle.Bold);
            richTextBoxInput.ForeColor = System.Drawing.Color.Black;

            richTextBoxOutput.Font = new Font("Courier New", 12, System.Drawing.FontStyle.Bold);
            richTextBoxOutput.ForeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// While registered, this swallows Win32 mouse messages (0x200–0x20D) and keyboard messages
        /// (0x100–0x108), which blocks user input; every other message passes through.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg >= 0x200 && m.Msg <= 0x20D)
            {
                return true;
            }
            else if (m.Msg >= 0x100 && m.Msg <= 0x108)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every true call must be matched by a false call, or mouse and keyboard input stay
        /// blocked by PreFilterMessage. DoEvents runs before the filter is added so the cursor
        /// change is painted first.
        /// </summary>
        private void BuildRunningShow(Boolean state)
        {
            if (state)
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                System.Windows.Forms.Application.DoEvents();
                System.Windows.Forms.Application.AddMessageFilter(this);
                tsBuildPrBar.Visible = true;
                UpdateBuildingStatusStrip("Building...");
            }
            else
            {
                this.Cursor = System.Windows.Forms.Cursors.Arrow;
                System.Windows.Forms.Application.RemoveMessageFilter(this);
                tsBuildPrBar.Visible = false;
                UpdateBuildingStatusStrip("");
            }
        }

        /// <summary>
        /// Keeps one cached delegate so that removal matches what was added; removing before adding
        /// keeps at most one subscription however often this is called with true.
        /// </summary>
        private void BuildProgressShow(Boolean state)
        {
            if (eventLineCompiled == null)
                eventLineCompiled = ScriptEngine_LineCompiled;

            if (state)
            {
                ScriptEngine.OnLineCompiled -= eventLineCompiled;
                ScriptEngine.OnLineCompiled += eventLineCompiled;
            }
            else
                ScriptEngine.OnLineCompiled -= eventLineCompiled;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Turns on double-buffered, user-drawn painting before the rest of the load work runs.
            this.SetStyle(
               ControlStyles.UserPaint |
               ControlStyles.AllPaintingInWmPaint |
               ControlStyles.DoubleBuffer, true);

            actLoadMainForm();
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            actCloseMainform();
        }

        /// <summary>
        /// The script cache file is named by plain concatenation onto the user path. If the file is
        /// missing, the input box is left unchanged.
        /// </summary>
        private void LoadLastScript()
        {
            string cacheFileName = "usb2iic.cmd";
            string cacheFullPath = PersistantData.GetCurrentUserPath() + cacheFileName;

            if (File.Exists(cacheFullPath))
            {
                richTextBoxInput.LoadFile(cacheFullPath, RichTextBoxStreamType.PlainText);
            }
        }

        /// <summary>
        /// CreateDirectory does nothing when the folder already exists. SaveFile then writes the
        /// input box as plain text, replacing the cached file.
        /// </summary>
        private void SaveLastScript()
        {
            string cacheFileName = "usb2iic.cmd";
            string cachePath = PersistantData.GetCurrentUserPath();
            string cacheFullPath = cachePath + cacheFileName;

            // Check to see if the root directory of our application exists yet.
            // If not, create it.
            if (!Directory.Exists(cacheFullPath))
                Directory.CreateDirectory(cachePath);

            richTextBoxInput.SaveFile(cacheFullPath, RichTextBoxStreamType.PlainText);
        }

        /// <summary>
        /// Starts from the live placement and overwrites the normal bounds and show state with
        /// stored values. The first value that is missing aborts the restore and leaves the window
        /// as it is. The show state is 3 (maximized) or 1 (normal), as written by
        /// SaveWindowPlacement.
        /// </summary>
        private void LoadWindowPlacement()
        {
            Win32.WINDOWPLACEMENT wp;
            // Bring the form off the bleeding edge.
            wp = new Win32.WINDOWPLACEMENT();
            wp.length = Marshal.SizeOf(wp);
            // Fetch its current placement.
            Win32.GetWindowPlacement(Handle, ref wp);
            // bail if we don't get at least one size.
            bool GotSize = PersistantData.GetTop(out wp.normalPosition.Top);

            if (!GotSize)
                return;

            // okay, we got something. grab the rest.  The last one to grab is the
            // maximized state, because when we start setting the form sizes, it
            // will resize itself in the maximized environment.
            GotSize = PersistantData.GetLeft(out wp.normalPosition.Left);

            if (!GotSize)
                return;

            GotSize = PersistantData.GetBottom(out wp.normalPosition.Bottom);

            if (!GotSize)
                return;

            GotSize = PersistantData.GetRight(out wp.normalPosition.Right);

            if (!GotSize)
                return;

            GotSize = PersistantData.GetMaximized(out wp.showCmd);

            if (!GotSize)
                return;

            // SetWindowPlacement requires the length field to hold the structure size.
            wp.length = Marshal.SizeOf(typeof(Win32.WINDOWPLACEMENT));
            Win32.SetWindowPlacement(Handle, ref wp);

        }

        /// <summary>
        /// normalPosition holds the restored bounds even while the window is maximized or
        /// minimized. A window minimized from maximized is saved as maximized (3); every other
        /// state, including plain minimized, is saved as normal (1).
        /// </summary>
        private void SaveWindowPlacement()
        {
            Win32.WINDOWPLACEMENT wp;

            // Bring the form off the bleeding edge.
            wp = new Win32.WINDOWPLACEMENT();
            wp.length = Marshal.SizeOf(wp);

            // Fetch its current placement.
            Win32.GetWindowPlacement(Handle, ref wp);

            PersistantData.SetTop(wp.normalPosition.Top);
            PersistantData.SetLeft(wp.normalPosition.Left);
            PersistantData.SetBottom(wp.normalPosition.Bottom);
            PersistantData.SetRight(wp.normalPosition.Right);

            if (wp.showCmd == 3 || (wp.flags & Win32.WPF_RESTORETOMAXIMIZED) != 0)
                PersistantData.SetMaximized(3);
            else
                PersistantData.SetMaximized(1);
        }

        /// <summary>
        /// Restores the port, then loads the variable file and builds its index table before
        /// actLoadVars runs. It then restores chart quality (only the exact string "true" selects
        /// high quality), window placement, the splitter position (0 means none stored) and the
        /// cached dialog paths.
        /// </summary>
        private void Load_UI_Settings()
        {
            string s = "";
            PersistantData.GetPort(out s);
            CachePortName(s);
            actSetActivePort(s);

            VariablesPersistantData.LoadFileToStruct(ref g_VarStruct, VariablesPersistantData.GetVarsIniFileName());
            g_VarStruct.CreateIndexTable();

            actLoadVars();
            s = "";
            PersistantData.GetChartQuality(out s);
            if (s == "true")
            {
                actHightQuality();
                rbHight.Checked = true;
            }
            else
            {
                actNormalQuality();
                rbNormal.Checked = true;
            }

            LoadWindowPlacement();

            int ivalue = 0;
            PersistantData.GetSplitterDistance(out ivalue);
            if (ivalue != 0)
                splitContainer.SplitterDistance = ivalue;

            string spath = openScriptFileDialog.FileName;
            PersistantData.GetOpenScriptFilePath(out spath);
            CacheOpenScriptFilePath(spath);

            spath = openBLfileDialog.FileName;
            PersistantData.GetOpenBLScriptFilePath(out spath);
            CacheOpenBLScriptFilePath(spath);

            spath = saveInputScriptFileDialog.FileName;
            PersistantData.GetSaveScriptFileAsPath(out spath);
            CacheSaveScriptFileAsPath(spath);

            spath = saveOutputScriptFileDialog.FileName;
            PersistantData.GetSaveReceiveScriptFileAsPath(out spath);
            CacheSaveReceiveScriptFileAsPath(spath);

            spath = "";
            PersistantData.GetOpenVarSettingsPath(out spath);
            CacheOpenVarSettingsPath(spath);

            spath = "";
            PersistantData.GetSaveVarSettingsPath(out spath);
            CacheSaveVarSettingsPath(spath);

            spath = "";
            PersistantData.GetSaveBustFileNamePath(out spath);
            CacheSaveBustFileNamePath(spath);

            actSetBustFileName();
        }
        
        /// <summary>
        /// Writes the same settings that Load_UI_Settings reads: port, placement, splitter, dialog
        /// paths, variable file and chart quality.
        /// </summary>
        private void Save_UI_Settings()
        {
            PersistantData.SetPort(GetPortName());
            SaveWindowPlacement();

            PersistantData.SetSplitterDistance(splitContainer.SplitterDistance);

            PersistantData.SetOpenScriptFilePath(GetOpenScriptFilePath());
            PersistantData.SetOpenBLScriptFilePath(GetOpenBLScriptFilePath());
            PersistantData.SetSaveScriptFileAsPath(GetSaveScriptFileAsPath());
            PersistantData.SetSaveReceiveScriptFileAsPath(GetSaveReceiveScriptFileAsPath());
            PersistantData.SetOpenVarSettingsPath(GetOpenVarSettingsPath());
            PersistantData.SetSaveVarSettingsPath(GetSaveVarSettingsPath());
            PersistantData.SetSaveBustFileNamePath(GetSaveBustFileNamePath());

            VariablesPersistantData.SaveStructToFile(g_VarStruct, VariablesPersistantData.GetVarsIniFileName());

            string chartSet = "";
            if (rbHight.Checked) chartSet = "true";
            else chartSet = "false";
            PersistantData.SetChartQuality(chartSet);
        }

        /// <summary>
        /// Re-parses only the line that holds the caret and shows its verdict in the status strip.
        /// </summary>
        private void ShowError()
        {
            Int32 CurLine = richTextBoxInput.GetLineFromCharIndex(richTextBoxInput.SelectionStart);

            GetCommand(CurLine);
            UpdateTable();
            CSyntaxA.AnalizeCommand();

            CheckAndShow();
        }

        /// <summary>
        /// Shows ERROR only when verification fails and both positions are known; a failure with a
        /// -1 position still shows OK.
        /// </summary>
        private void CheckAndShow()
        {
            Int32 lindex = 0, sindex = 0;
            if (!VerifyCommand(out lindex, out sindex))
            {
                if (lindex != -1 && sindex != -1)
                    toolStripStatusLabelSyntax.Text = "  Syntax : ERROR [ " + lindex.ToString() + " : " + sindex.ToString() + " ]";
                else toolStripStatusLabelSyntax.Text = "  Syntax : OK";
            }
            else toolStripStatusLabelSyntax.Text = "  Syntax : OK";
        }

        /// <summary>
        /// Timer tick that collects the text-edit flags from the focused box and the clipboard,
        /// then polls the device only while the script engine is idle. The &amp; operators bind
        /// tighter than ||, so each box's focus test is paired with its own length test.
        /// </summary>
        private void TimerUpdateStatus(object sender, EventArgs e)
        {
            TextEdit textEditStatus = TextEdit.NONE;
            if (richTextBoxInput.Focused & richTextBoxInput.SelectionLength > 0 ||
                richTextBoxOutput.Focused & richTextBoxOutput.SelectionLength > 0 ||
                rtbDataCollector.Focused & rtbDataCollector.SelectionLength > 0)
                textEditStatus |= TextEdit.SELECTED;
            if (richTextBoxInput.Focused) textEditStatus |= TextEdit.TEXT_EDITABLE;
            if (richTextBoxInput.Focused & richTextBoxInput.Text.Length > 0 ||
                richTextBoxOutput.Focused & richTextBoxOutput.Text.Length > 0 ||
                rtbDataCollector.Focused & rtbDataCollector.Text.Length > 0)
                textEditStatus |= TextEdit.TEXT_NOT_EMPTY;
            if (Clipboard.ContainsText()) textEditStatus |= TextEdit.BUFFER_NOT_EMPTY;
            UpdateStatus(textEditStatus);

            // UpdateStatus(Busy) also sets Connection and Power to connected and powered. A busy
            // engine therefore reports both, while in the idle branch the calls that follow
            // overwrite them with the polled values.
            if (ScriptEngine.IsBusy())
                UpdateStatus(Busy.BUSY);
            else
            {
                UpdateStatus(Busy.IDLE);
                if (IsPortOpened())
                {
                    UpdateStatus(Connection.CONNECTED);
                    if (IsPowered())
                        UpdateStatus(Power.POWERED);
                    else
                        UpdateStatus(Power.NOT_POWERED);
                }
                else
                {
                    UpdateStatus(Connection.NOT_CONNECTED);
                    UpdateStatus(Power.DISABLE);
                }
            }
            UpdateControls();
        }

        private void UpdateStatus(Busy State)
        {
            guiStatusNow.Busy = State;
            guiStatusNow.Connection = Connection.CONNECTED;
            guiStatusNow.Power = Power.POWERED;
        }
        private void UpdateStatus(Connection State)
        {
            guiStatusNow.Connection = State;
        }
        private void UpdateStatus(Power State)
        {
            guiStatusNow.Power = State;
        }
        private void UpdateStatus(TextEdit State)
        {
            guiStatusNow.TextEdit = State;
        }
        /// <summary>
        /// Copies element by element into the existing status array, bounded by the length of
        /// this.programmerCaps. The source array must be at least that long.
        /// </summary>
        private void UpdateStatus(string PortName, byte[] programmerCaps)
        {
            guiStatusNow.PortName = PortName;
            for (int i = 0; i < this.programmerCaps.Length; i++)
                guiStatusNow.programmerCaps[i] = programmerCaps[i];
        }
        /// <summary>
        /// True when any of the four status enums differs from the previous snapshot, or when a
        /// capability byte differs. If the current caps array is null the caps are treated as
        /// unchanged, and the previous caps array must be at least as long as the current one.
        /// </summary>
        Boolean IsGuiStatusChanged()
        {
            if (guiStatusNow.Busy != guiStatusPrev.Busy ||
                guiStatusNow.Connection != guiStatusPrev.Connection ||
                guiStatusNow.Power != guiStatusPrev.Power ||
                guiStatusNow.TextEdit != guiStatusPrev.TextEdit)
                return true;
            else
            {
                if (guiStatusNow.programmerCaps == null) return false;
                for (int i = 0; i < guiStatusNow.programmerCaps.Length; i++)
                    if (guiStatusNow.programmerCaps[i] != guiStatusPrev.programmerCaps[i]) return true;
            }
            return false;
        }
    }
}
