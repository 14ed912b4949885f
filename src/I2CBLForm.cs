/*
 * Downloads a DLD file to an I2C slave and reports progress. A click on Download checks the port
 * and power, finds the slave address (bus scan or manual choice), converts the file into a script
 * and runs it one line at a time through the script engine, pumping messages until each line
 * finishes. The engine reports back through the ILog methods, which move to the UI thread, count
 * commands, detect NACKs and set the progress bar and status text. A 350 ms timer samples the UI
 * state into blStatusNow and updates the controls only when it differs from blStatusPrev. SetPPCOM
 * must run before the form loads, because Load passes pp to the engine.
 */
using System;
using System.IO;
using System.Xml.XPath;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;

using PP_COM_Wrapper;

namespace USBtoI2C
{
    /// <summary>
    /// Snapshot of the UI state that the timer compares between ticks to decide whether the
    /// controls need updating.
    /// </summary>
    internal struct UI_Status_Params
    {
        public bool FileAvailability;
        public bool AutoDetection;
        public bool Busy;
        /// <summary>
        /// Last engine result. It is not compared or copied, and is read only when the status icon
        /// is chosen.
        /// </summary>
        public int m_hr;

        /// <summary>
        /// Copies just the three flags that IsGuiStatusChanged compares, so blStatusPrev.m_hr keeps
        /// its default.
        /// </summary>
        public void CopyTo(ref UI_Status_Params dest)
        {
            dest.FileAvailability = this.FileAvailability;
            dest.AutoDetection = this.AutoDetection;
            dest.Busy = this.Busy;
        }
    }
    
    
    
    public partial class I2CBLForm : Form, I2C_ScriptEngine.ILog
    {
             
        #region variables
        /// <summary>
        /// Filled by GetUIStatus on every tick. blStatusPrev holds the last state applied to the
        /// controls, and both start with every flag false.
        /// </summary>
        private UI_Status_Params blStatusNow;
        private UI_Status_Params blStatusPrev;
        /// <summary>
        /// System menu Close command ID and EnableMenuItem flags, used to grey the title-bar close
        /// button during a download.
        /// </summary>
        private const int SC_CLOSE = 0xF060;//0x0000F060 
        private const int MF_ENABLED = 0x00000000;
        private const int MF_GRAYED = 0x00000001;

        /// <summary>
        /// Edge colours of the sunken status cell: dark on the top and left, white on the bottom
        /// and right.
        /// </summary>
        Color colorTL = Color.FromArgb(0xAC, 0xA8, 0x99);
        Color colorRB = Color.White;

        /// <summary>
        /// Set by UpdateSBstatusIcon and read by the paint handler. bDownload_Click also reads it
        /// to choose between starting and aborting.
        /// </summary>
        enumStatusBar enumSB;

        /// <summary>
        /// Number of commands logged so far. Only _AppendCommand increments it, and that is what
        /// moves the download loop forward.
        /// </summary>
        private int cmdNo = 0;
        /// <summary>
        /// Number of script lines to run. It shrinks when the engine returns -2 for a line.
        /// </summary>
        private int totalCmdCount = 0;
        /// <summary>
        /// Set when a logged command shows a NACK. It ends the download loop, and its text is shown
        /// when execution ends.
        /// </summary>
        private Boolean NACKED = false;
        private string strNACKedInfo = "";


        /// <summary>
        /// When true, CheckDeviceSettings accepts a port that reports no power.
        /// </summary>
        private Boolean externalPower = false;
        /// <summary>
        /// Set by an Abort click or by a failed execution, and ends the download loop.
        /// </summary>
        private Boolean aborted = false;
        /// <summary>
        /// True for the whole download loop. GetUIStatus ORs it with the engine's own busy state.
        /// </summary>
        private Boolean busy = false;
        /// <summary>
        /// With autodetection on, true means the bus is scanned on each download. It becomes false
        /// after several devices are found, so the next download uses the selected list entry.
        /// </summary>
        private Boolean detectAddress = true;
        /// <summary>
        /// Set to true after a download so the address list stays enabled even in autodetect mode.
        /// </summary>
        private Boolean fChange = false;

        /// <summary>
        /// Manual-mode list index that is remembered across mode switches and form reopenings.
        /// </summary>
        private int cbPrelIndex = 0;

        #endregion
        private I2C_ScriptEngine.CScriptEngine ScriptEngine;
        private PSoCProgrammerCOM_ObjectClass pp;

        #region void

        public I2CBLForm()
        {
            InitializeComponent();
            // The designer checks rbOn, so the list is normally filled later, in Load or when
            // manual mode is selected.
            if(!rbOn.Checked)
                LoadAddresses();
            ScriptEngine = new I2C_ScriptEngine.CScriptEngine();
        }
        
        /// <summary>
        /// Fills 128 entries as two-digit uppercase hex, "00" to "7F", so each entry's index equals
        /// its address. For example, i = 10 gives "A", which is padded to "0A".
        /// </summary>
        private void LoadAddresses()
        {
            cbAddress.Items.Clear();
            for (int i = 0; i <= 127; i++)
            {
                cbAddress.Items.Add(i.ToString("X").PadLeft(2, '0')); 
            }
        }
        
        private void I2CBLForm_Load(object sender, EventArgs e)
        {
            // Shows the dialog's last chosen path, so the selection is shown again when the form
            // is reopened.
            labelFPath.Text = openBootloaderDialog.FileName;
            detectAddress = true;
            fChange = false;
            cbAddress.Items.Clear();
            cbAddress.Enabled = false;

            TimerUpdateStatus.Start();
            // pp must already be set through SetPPCOM, and the form registers itself as the
            // engine's log.
            ScriptEngine.SetPPCOM(pp);
            ScriptEngine.SetLog(this);

            // In manual mode the full list is restored with the remembered selection.
            if (rbOff.Checked)
            {
                cbAddress.Enabled = true;
                LoadAddresses();
                cbAddress.SelectedIndex = cbPrelIndex;
            }
        }

        public void SetPPCOM(PSoCProgrammerCOM_ObjectClass pp)
        {
            this.pp = pp;
        }

        public void SetExternalPower(Boolean externalPower)
        {
            this.externalPower = externalPower;
        }

        private string GetFileName()
        {
            return labelFPath.Text;
        }

        private UI_Status_Params GetUIStatus()
        {
            this.blStatusNow.AutoDetection = rbOn.Checked;
            // Counts as busy if either the engine or the form's own download loop is active.
            this.blStatusNow.Busy = ScriptEngine.IsBusy() || busy;
            // Checks on disk every tick, so a file deleted after selection disables Download.
            this.blStatusNow.FileAvailability = System.IO.File.Exists(GetFileName());
            this.blStatusNow.m_hr = ScriptEngine.GetLastResult();
            return this.blStatusNow;
        }

        private void TimerUpdate_Status(object sender, EventArgs e)
        {
            RefreshControls();
        }

        private void UpdateControls()
        {
            // Skips the update when the three flags are unchanged, so enables set elsewhere (for
            // example by AutoDetection) stay in place until the next change.
            if (!IsGuiStatusChanged())
                return;

            buttonFName.Enabled = !blStatusNow.Busy;
            labelFPresent.Visible = !blStatusNow.FileAvailability;
            rbOn.Enabled = rbOff.Enabled = !this.blStatusNow.Busy;
            // Enabled when idle in manual mode, or after any download because of fChange. For
            // example, autodetect mode, idle, with fChange false gives a disabled list.
            cbAddress.Enabled = !(blStatusNow.Busy || blStatusNow.AutoDetection) || fChange;
            // Stays enabled while busy because the same button then acts as Abort.
            bDownload.Enabled = blStatusNow.FileAvailability;
            if (!blStatusNow.Busy)
                this.bDownload.Text = "Download";
            else
                this.bDownload.Text = "Abort";

            // Greys the system Close command while busy, so the window cannot be closed from the
            // title bar mid-download.
            if (blStatusNow.Busy)
                EnableMenuItem(GetSystemMenu(this.Handle, false), SC_CLOSE, MF_GRAYED);
            else
                EnableMenuItem(GetSystemMenu(this.Handle, false), SC_CLOSE, MF_ENABLED);

            // The icon is recomputed only on busy transitions, so PASS or FAIL reflects m_hr at
            // the moment the download stops being busy.
            if (blStatusNow.Busy != blStatusPrev.Busy)
                UpdateSBstatusIcon(ref blStatusNow);

            blStatusNow.CopyTo(ref blStatusPrev);
        }

        private void UpdateSBstatusIcon(ref UI_Status_Params uiState)
        {
            if (uiState.Busy)
                enumSB = enumStatusBar.BUSY;
            else
            {
                // A negative last result means FAIL. Invalidate then triggers tsLabelStatus_Paint
                // to redraw the cell.
                if (uiState.m_hr < 0)
                    enumSB = enumStatusBar.FAIL;
                else
                    enumSB = enumStatusBar.PASS;
            }
            tsLabelStatus.Invalidate();
        }

        private void UpdateSBstatusText(string status)
        {
            tsLabel.Text = status;
        }


        /// <summary>
        /// m_hr is not compared, so a new result alone never triggers an update.
        /// </summary>
        private bool IsGuiStatusChanged()
        {
            if (blStatusNow.FileAvailability == blStatusPrev.FileAvailability &&
                blStatusNow.AutoDetection == blStatusPrev.AutoDetection &&
                blStatusNow.Busy == blStatusPrev.Busy)
                return false;
            else
                return true;
        }

        private void tsLabelStatus_Paint(object sender, PaintEventArgs e)
        {
            Color c;
            string s;
            if (enumSB == enumStatusBar.PASS)
            {
                c = Color.Lime;
                s = "PASS";
            }
            else if (enumSB == enumStatusBar.BUSY)
            {
                c = Color.Yellow;
                s = "BUSY";
            }
            else if (enumSB == enumStatusBar.FAIL)
            {
                c = Color.Red;
                s = "FAIL";
            }
            else
            {
                // Any value other than PASS, BUSY or FAIL shows dashes on white.
                c = Color.White;
                s = "--------";
            }
            Rectangle r = GetRepaintRectangleOfSB(sender, e.ClipRectangle);

            DrawStatusBarButton(e.Graphics, r, c, this.tsLabelStatus.Font, s);
        }


        /// <summary>
        /// Обход бага обработки ретрактов 
        /// </summary>
        private Rectangle GetRepaintRectangleOfSB(object sender, Rectangle clipRect)
        {
            // Uses the label's full size rather than the clip rectangle, so the whole cell is
            // repainted. If sender is not a ToolStripStatusLabel, the null reference is caught and
            // the clip rectangle is used instead.
            Rectangle reg;
            try
            {
                int width = ((sender as ToolStripStatusLabel).Size.Width);
                int height = ((sender as ToolStripStatusLabel).Size.Height);
                reg = new Rectangle(0, 0, width, height);
            }
            catch
            {
                reg = clipRect;
            }
            return reg;
        }


        /// <summary>
        /// Paints the cell in three steps: background colour, centred black text, then dark top and
        /// left lines and white bottom and right lines for a sunken look. Every GDI object it
        /// creates is disposed at the end.
        /// </summary>
        private void DrawStatusBarButton(Graphics g, Rectangle r, Color c, Font f, string text)
        {
            SolidBrush bgBrush = new SolidBrush(c);
            g.FillRectangle(bgBrush, 0, 0, r.Right, r.Bottom);

            SolidBrush foreColor = new SolidBrush(Color.Black);
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            g.DrawString(text, f, foreColor, r, stringFormat);

            Pen pen = new Pen(colorTL);
            g.DrawLine(pen, 0, 0, r.Right, 0);
            g.DrawLine(pen, 0, 0, 0, r.Bottom);
            pen.Dispose();

            pen = new Pen(colorRB);
            // The bottom and right lines sit at Right-1 and Bottom-1 so they land inside the cell.
            g.DrawLine(pen, r.Right - 1, r.Bottom - 1, 0, r.Bottom - 1);
            g.DrawLine(pen, r.Right - 1, r.Bottom - 1, r.Right - 1, 0);
            pen.Dispose();
            stringFormat.Dispose();
            foreColor.Dispose();
            bgBrush.Dispose();
        }

        #endregion


        #region handlers
        private void buttonFName_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog leaves the current path unchanged.
            if (openBootloaderDialog.ShowDialog() == DialogResult.OK)
               labelFPath.Text = openBootloaderDialog.FileName;
        }

        /// <summary>
        /// Stops the timer and, in manual mode, remembers the selection so Load can restore it next
        /// time.
        /// </summary>
        private void I2CBLForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            TimerUpdateStatus.Stop();
            busy = false;
            if (rbOff.Checked)
                cbPrelIndex = cbAddress.SelectedIndex;
        }

        #endregion

        #region converting methods
        public void SetBusyBLState(Boolean mode)
        {
            busy = mode;
        }

        /// <summary>
        /// Checks that the port is open and then that power is present, showing a message box for
        /// each of those failures. A failed power query returns false without a message.
        /// </summary>
        private Boolean CheckDeviceSettings()
        {
            Int32 hr;
            Int32 nOpen;
            String strError;

            hr = pp.IsPortOpen(out nOpen, out strError);

            if (nOpen == (int)enumBooleans._false)
            {
                MessageBox.Show("Port is not opened!", "Error!",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            
            
            Int32 nPower;

            hr = pp.GetPower(out nPower, out strError);
            if (!SUCCEEDED(hr))
                return false;

            // Missing power is accepted when the device is powered externally.
            if (nPower == (int)enumPower.NO_POWER && !externalPower)
            {
                MessageBox.Show("Power is not detected on the active port!", "Error!",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Splits on LF and turns CR into a space, so CRLF lines keep a trailing space. A trailing
        /// newline gives a final empty entry. For example, "a\r\nb\r\n" becomes "a ", "b ", "".
        /// </summary>
        private List<string> GetCommandsList(string script)
        {
            string[] commands = script.Split('\n');
            List<string> cmdList = new List<string>();

            for (int i = 0; i < commands.Length; ++i)
            {
                cmdList.Add(commands[i].Replace('\r', ' '));
            }
            return cmdList;
        }

        #region devices
        
        private Boolean GetDeviceList(out byte[] devices, out string strError)
        {
            Boolean res;
            devices = null;
            int hr;

            // Shows "Scanning..." during the query and clears it afterwards. devices stays null if
            // the result is not a byte array.
            UpdateStatus("Scanning...");
            object o; 
            
            hr = pp.I2C_GetDeviceList(out o, out strError);
            if (!SUCCEEDED(hr))
                res = false;
            else
            {
                devices = o as byte[];
                res = true;
            }
            UpdateStatus("");

            return res;
        }

        /// <summary>
        /// Return codes: -3 means enumeration failed (a message is already shown), -1 means no
        /// devices, -2 means several devices, 0 means exactly one.
        /// </summary>
        private int ScanningDevices(out byte[] devices)
        {
            devices = null;
            Int32 hr;
            string strError = "";

            if (!GetDeviceList(out devices, out strError))
            {
                MessageBox.Show("Failed to enumerate I2C devices!\r\n" + strError, "Error!",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return -3;
            }

            if (devices == null || devices.Length == 0)
            {
                devices = null;
                hr = -1;
            }
            else if (devices.Length == 1)
                hr = 0;
            else 
                hr = -2;
            return hr;
        }

        /// <summary>
        /// With one device, that device becomes the address and is shown in the list. With several,
        /// the list is filled with the found addresses, enabled for a manual pick, and
        /// detectAddress is cleared. Other failures only show the message, if any.
        /// </summary>
        private int AutoDetection (out byte address)
        {
            address = 0;
            byte[] devices = null;           
            Int32 hr;
            
            hr = ScanningDevices(out devices);
            if (!SUCCEEDED(hr))
            {
                if (hr == -1)
                    MessageBox.Show("No one devices found!", "Error!", 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (hr == -2)
                {
                    MessageBox.Show("More then one devices found!\r\nChoose device from the list.", "Warning!",
                         MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cbAddress.Items.Clear();
                    for (int i = 0; i < devices.Length; i++)
                        cbAddress.Items.Add (((Convert.ToString (devices[i],16)).PadLeft(2,'0')).ToUpper());
                    cbAddress.SelectedIndex = 0;
                    cbAddress.Enabled = true;
                    detectAddress = false;
                }
            }
            else
            {
                address = devices[0];
                cbAddress.Items.Clear();
                for (int i = 0; i < devices.Length; i++)
                    cbAddress.Items.Add (((Convert.ToString (devices[i],16)).PadLeft(2,'0')).ToUpper());
                cbAddress.SelectedIndex = 0;
                hr = 0;
            }
            return hr;
        }
        #endregion


        private void RefreshControls()
        {
            GetUIStatus();
            UpdateControls();
        }
        #endregion



        /// <summary>
        /// Serves both as Download and as Abort, depending on whether the status icon shows BUSY.
        /// Device settings are checked before that test, so an Abort click also returns early when
        /// the port is closed or has no power.
        /// </summary>
        private void bDownload_Click(object sender, EventArgs e)
        {
            fChange = false;
            DLD2IICConverter dc = new DLD2IICConverter();
            if (!CheckDeviceSettings())
                 return;

            if (enumSB != enumStatusBar.BUSY)
            {
                byte addr = 0;
                if (rbOn.Checked)
                {
                    // After a scan has found several devices, the address comes from the list
                    // instead of a new scan.
                    if (!detectAddress)
                        addr = Byte.Parse(cbAddress.Items[cbAddress.SelectedIndex].ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);
                    else
                    {
                        Int32 hrDetect;
                        hrDetect = AutoDetection(out addr);
                        if (!SUCCEEDED(hrDetect))
                            return;
                    }
                }
                else
                    addr = Byte.Parse(cbAddress.Items[cbAddress.SelectedIndex].ToString(), System.Globalization.NumberStyles.AllowHexSpecifier);

                
                tsLabel.Text = "";
                
                string fileName = labelFPath.Text;
                string script = "";
                string strError = "";

                if (!dc.ConvertDLDToIICScript(addr, fileName, out script, out strError))
                {
                    MessageBox.Show(strError, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                List <string> commandsList = GetCommandsList(script);

                // Resets the counters and sizes the progress bar to the number of script lines
                // before the loop starts.
                cmdNo = 0;
                totalCmdCount = commandsList.Count;
                NACKED = false;  
                aborted = false;                          
                pbDownload.Value = 0;
                pbDownload.Minimum = 0;
                pbDownload.Maximum = totalCmdCount;

                SetBusyBLState(true);

                // Refreshes at once so the button turns into Abort without waiting for the timer.
                RefreshControls();

                int hr;
                // Runs one line at a time. On -2, cmdNo and totalCmdCount are both decremented and
                // no wait is done. Otherwise DoEvents is pumped while the engine is active, which
                // lets the logging callbacks, the timer and an Abort click run.
                while (cmdNo < totalCmdCount && !aborted && !NACKED)
                {
                    hr = ScriptEngine.RunScript(commandsList[cmdNo], 1, 0).result;
                    if (hr == -2)
                    {
                        cmdNo--;
                        totalCmdCount--;
                        pbDownload.Maximum = totalCmdCount;
                    }
                    else
                        while (ScriptEngine.IsActive())
                            Application.DoEvents();
                }
                // A user abort while the engine's last result is still a success is reported as
                // "Stopped" through _ExecutionDone with -100.
                if (aborted && SUCCEEDED(ScriptEngine.GetLastResult()))
                    _ExecutionDone(-100, "Stopped");
                SetBusyBLState(false);
            }
            else
            {
                // This click is handled inside the running loop's DoEvents. Setting aborted makes
                // that outer loop exit after the engine stops.
                aborted = true;
                ScriptEngine.Stop();
            }
            // Keeps the address list enabled after a download, even in autodetect mode.
            fChange = true;
            Application.DoEvents();
        }

        
        
        /// <summary>
        /// True when every bit of the Read flag is set in mode.
        /// </summary>
        private Boolean CheckReadByte(int mode)
        {
            if ((mode & (int)I2C_ScriptEngine.enumMode.Read) == (int)I2C_ScriptEngine.enumMode.Read)
                return true;
            else
                return false;
        }

        private Boolean IsNACKED(I2C_ScriptEngine.CmdInfo cmdInfo, out string strNACKedInfo)
        {
            strNACKedInfo = "";
            // Because _AppendCommand increments cmdNo first, the last command of the script is
            // never checked.
            if (totalCmdCount == cmdNo) return false;
            string mode = "";

            string str = "";
            int Addr = 0;
            Boolean isRead = false;

            Addr = (cmdInfo as I2C_ScriptEngine.CommandInfoI2C).Address;  //адрес опрашиваемого устройства
            mode = (cmdInfo as I2C_ScriptEngine.CommandInfoI2C).Mode; //строка режимов

            if (mode.ToUpper() == "S")
            {
				// For a start command, the direction comes from the mode of the last dataIn item.
				if(CheckReadByte((cmdInfo as I2C_ScriptEngine.CommandInfoI2C).dataIn[(cmdInfo as I2C_ScriptEngine.CommandInfoI2C).dataIn.Count - 1].mode) == true)
				{
                   str = Convert.ToString((Addr << 1) + 1, 16);          //запись чтения
                   isRead = true;                                       //режим чтения
				}
				else
				{
                   str = Convert.ToString((Addr << 1), 16);	
                   isRead = false;                                       //режим записи
				}	
            }
            else
            {
               str = Convert.ToString(Addr, 16); //адрес отправляемого устройства
            }

            if ((mode.ToUpper() == "S" && isRead == true) || (mode.ToUpper() == "R")) //чтение
            {
                 // For reads, only the address acknowledge is checked, with zero meaning NACK.
                 if ((cmdInfo as I2C_ScriptEngine.CommandInfoI2C).dataOut[0] == 0) //NACK
                 {
                     strNACKedInfo = "Device NACKed address byte";
                     return true;
                 }
            }

            if ((mode.ToUpper() == "S" && isRead == false) || (mode.ToUpper() == "W")) //запись или старт
            {
                if ((cmdInfo as I2C_ScriptEngine.CommandInfoI2C).dataOut[0] == 0) //NACK
                {
                    strNACKedInfo = "Device NACKed address byte";
                    return true;
                }
                // Any later zero marks a data NACK. For example, dataOut {1, 1, 0} gives "Device
                // NACKed data byte".
                for (int i = 1; i < (cmdInfo as I2C_ScriptEngine.CommandInfoI2C).dataOut.Length; i++)
                {
                    if ((cmdInfo as I2C_ScriptEngine.CommandInfoI2C).dataOut[i] == 0)
                    {
                        strNACKedInfo = "Device NACKed data byte";
                        return true;
                    }
                }
            }
            strNACKedInfo = "";
            return false;
        }

        #region Log_IMPLEMENATION
        public void AppendError(Int32 hr, string str)
        {
        }

        /// <summary>
        /// Marshals to the UI thread with a synchronous Invoke when called from another thread.
        /// </summary>
        public void AppendCommand(I2C_ScriptEngine.CmdInfo cmdInfo)
        {
            if (InvokeRequired)
                this.Invoke(new UpdateFormDelegate(_AppendCommand), new Object[] { cmdInfo }); 
            else
                _AppendCommand(cmdInfo);
        }

        private void _AppendCommand(I2C_ScriptEngine.CmdInfo cmdInfo)
        {
            string strNACKedInfo = "";
            // Counting comes before the NACK check, so the progress bar and the loop move on for
            // every logged command.
            cmdNo++;
            if (IsNACKED(cmdInfo, out strNACKedInfo))
            {
                NACKED = true;
                this.strNACKedInfo = strNACKedInfo;
                // Stops the engine so the loop ends on the NACK. The stored text is shown later by
                // _ExecutionDone.
                ScriptEngine.Stop();
            }
            else
                UpdateProgressBar(cmdNo, totalCmdCount);
        }



        /// <summary>
        /// Marshals to the UI thread the same way as AppendCommand.
        /// </summary>
        public void ExecutionDone(Int32 hr, string strError)
        {
            if (InvokeRequired)
                this.Invoke(new ExecutionDoneDelegate(_ExecutionDone), new Object[]{hr, strError});
            else
                _ExecutionDone(hr, strError);
        }

        private void _ExecutionDone(Int32 hr, string strError)
        {
            Application.DoEvents();
            // Stores hr as the engine's last result, so GetUIStatus and the PASS/FAIL icon reflect
            // it.
            ScriptEngine.SetLastResult(hr);

            if (SUCCEEDED(hr))
            {
                // "SUCCEEDED" is shown only once every script line has been counted.
                if (cmdNo == totalCmdCount) 
                    UpdateStatus("SUCCEEDED");
            }
            else
            {
                // A -100 result after a NACK shows the NACK reason. Every other failure shows the
                // engine's text and sets aborted, which ends the download loop.
                if (hr == (-100) && NACKED)
                    UpdateStatus(strNACKedInfo);
                else if (hr == (-100))
                {
                    UpdateStatus(strError);
                    aborted = true;
                }
                else
                {
                    UpdateStatus(strError);
                    aborted = true;
                }
            }
        }

        #endregion

        private delegate void UpdateFormDelegate(I2C_ScriptEngine.CmdInfo cmdInfo);
        private delegate void ExecutionDoneDelegate(Int32 hr, string strError);
        private void UpdateStatus(string description)
        {
            tsLabel.Text = description;
            // Forces an immediate repaint, since the UI thread stays inside the download loop.
            statusStrip.Refresh();
        }

        private void UpdateProgressBar(int cmdNo, int totalCmdCount)
        {
            // The value stays within range because Maximum is set to the line count before the
            // loop.
            pbDownload.Value = cmdNo;
        }
        

		public static bool SUCCEEDED(int hr)
		{
			// HRESULT convention: zero or positive means success and negative means failure, so
			// -1, -2 and -100 all count as failures.
			return (((hr)) >= 0);
		}

        /// <summary>
        /// Win32 calls used by UpdateControls to grey or enable the system Close command.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetSystemMenu(IntPtr hWnd, Boolean bRevert);
        [DllImport("user32.dll")]
        static extern int EnableMenuItem(IntPtr hMenu, int wIDEnableItem, int wEnable);
        
        
        private void rbOff_CheckedChanged(object sender, EventArgs e)
        {
            // Refills the full address list and restores the remembered manual selection.
            if (rbOff.Checked)
            {
                detectAddress = true;
                LoadAddresses();
                cbAddress.SelectedIndex = cbPrelIndex;
            }
        }

        private void rbOn_CheckedChanged(object sender, EventArgs e)
        {
            if (rbOn.Checked)
            {
                detectAddress = true;
                fChange = false;
                cbAddress.Enabled = false;
                // Saves the manual selection before clearing the list, using 0 when nothing was
                // selected (-1), so the autodetect list starts empty.
                cbPrelIndex = cbAddress.SelectedIndex;
                if(cbPrelIndex == -1)
                   cbPrelIndex = 0;
                cbAddress.Items.Clear();
            }
        }
    }
}
