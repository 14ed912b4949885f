/*
 * Collects the results of I2C script commands and shows them as text, a data table, a chart and a
 * flags label, either one command at a time or in batches. Callers on any thread pass a command to
 * AppendCommand, which clones it and marshals it to the UI thread through Sender. In SINGLE mode
 * the command is formatted and appended at once. In REPEAT and TOFILE modes it is queued, and a
 * 100 ms WinForms timer drains the queue: REPEAT formats text into a 30000-line ring buffer and
 * updates variables, chart and flags, while TOFILE stores raw response bytes for later rendering.
 * When execution ends, ExecutionDone shows the collected data, reports the sample rate and resets
 * the mode to NONE.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using Chart;
using System.Drawing;
using System.Runtime.InteropServices;
using PP_COM_Wrapper;
using I2C_ScriptEngine;
using System.Globalization;
using System.Data;

namespace USBtoI2C
{
    [ComVisible(false)]
    public partial class Log : ILogCustom, I2C_ScriptEngine.ILog
    {
        /// <summary>
        /// Native tick sources. GetTickCount gives milliseconds since boot; the performance counter
        /// pair gives high-resolution ticks and ticks per second, which ScanningRate uses to turn
        /// sample counts into samples per second.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool QueryPerformanceCounter(ref Int64 lPerformanceCounter);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool QueryPerformanceFrequency(out long frequency);

        /// <summary>
        /// Signatures used to marshal calls onto the UI thread through Sender.Invoke or
        /// BeginInvoke, each matching an underscore-prefixed worker method.
        /// </summary>
        private delegate void UpdateFormDelegate(CmdInfo cmdInfo);
        private delegate void ShowDataInTableDelegate(LogMode lMode);
        private delegate void ExecutionDoneDelegate(int hr, string strError);
        private delegate void ShowFileDataDelegate();
        private delegate void UpdateDequeueQueueDelegate();
        private delegate void UpdateStatusStrip(string text);
        private delegate void UpdateTextToLog(string text);
        private delegate void MoveCaretDelegate();
        private delegate void ShowRepeatDataDelegate(CmdInfo cmdInfo, bool AddRowMode);

        /// <summary>
        /// Sample-rate meter driven by the queue pumps: counts are added per pump, and rates are
        /// samples times tick frequency divided by elapsed ticks.
        /// </summary>
        private class ScanningRate
        {
            /// <summary>
            /// Samples since the last GetCurrentRate call; reset by each such call.
            /// </summary>
            public uint samples;
            /// <summary>
            /// Number of RateMeterUpdateCount calls since the last current-rate read; the timer
            /// reports a rate once this reaches 20.
            /// </summary>
            public uint timeCount;
            /// <summary>
            /// Samples since InitRateMeter; never reset by GetCurrentRate, so it feeds the average
            /// rate and the "Ct=" status text.
            /// </summary>
            public uint totalSamples;
            /// <summary>
            /// Performance-counter value at the start of the current measuring window.
            /// </summary>
            public long startTick;
            public long tickFrequency;
            /// <summary>
            /// Performance-counter value at InitRateMeter, the start of the whole run.
            /// </summary>
            public long StartUpTick;

            public ScanningRate()
            {
                this.samples = 0;
                this.timeCount = 0;
                this.totalSamples = 0;
                this.startTick = 0;
                this.StartUpTick = 0;
            }

            /// <summary>
            /// Rate over the whole run. Example: 50000 total samples, frequency 10000000 ticks/s,
            /// 25000000 ticks elapsed gives 50000 * 10000000 / 25000000 = 20000 samples/s.
            /// </summary>
            public long GetAverageRate()
            {
                long currentTick = 0;
                Log.QueryPerformanceCounter(ref currentTick);

                // totalSamples (uint) is widened to long before the multiply, so the product of
                // count and frequency does not wrap at 32 bits.
                long rate = totalSamples * tickFrequency / (currentTick - StartUpTick);
                return rate;
            }

            /// <summary>
            /// Rate over the window since the last call, then starts a new window. Example: 500
            /// samples over 5000000 ticks at 10000000 ticks/s gives 1000 samples/s.
            /// </summary>
            public long GetCurrentRate()
            {
                long currentTick = 0;
                Log.QueryPerformanceCounter(ref currentTick);

                long rate = samples * tickFrequency / (currentTick - startTick);
                // Resetting the window counters and start tick here means consecutive calls
                // measure disjoint intervals.
                timeCount = 0;
                samples = 0;
                Log.QueryPerformanceCounter(ref startTick);
                return rate;
            }

            /// <summary>
            /// Must run before any rate is read, since tickFrequency stays 0 until this call.
            /// SetMode calls it on every mode change.
            /// </summary>
            public void InitRateMeter()
            {
                this.samples = 0;
                this.timeCount = 0;
                this.totalSamples = 0;
                QueryPerformanceCounter(ref startTick);
                QueryPerformanceFrequency(out tickFrequency);
                StartUpTick = startTick;
            }

            /// <summary>
            /// Called once per pump with the number of queued items, which may be 0 when a pump
            /// finds an empty queue.
            /// </summary>
            public void RateMeterUpdateCount(uint Count)
            {
                timeCount++;
                samples += Count;
                totalSamples += Count;
            }
        }

        public partial class CLogOutput
        {
            /// <summary>
            /// Ring buffer of output lines; lastActiveLine indexes the newest line and fFull marks
            /// that writing has wrapped, so older lines start just after lastActiveLine.
            /// </summary>
            public string[] strLog = new string[30000];
            private bool fFull = false;
            private int lastActiveLine = 0;
            private bool CurrentNewLine = false;

            /// <summary>
            /// Empties the buffer logically without clearing the array: -1 makes the next written
            /// line land at index 0 and makes the line-reading methods return empty arrays.
            /// </summary>
            public void ClearLog()
            {
                fFull = false;
                lastActiveLine = -1;
                CurrentNewLine = true;
            }

            public void InitLog(string[] lines)
            {
                ClearLog();
                int minIndex = lines.Length - strLog.Length;

                if (minIndex < 0)
                    minIndex = 0;

                for (int i = minIndex; i < lines.Length; i++)
                    AppendLine(lines[i], true);
            }

            /// <summary>
            /// Returns every stored line in chronological order. When wrapped, the oldest line is
            /// at lastActiveLine + 1, so that tail is copied first, then 0..lastActiveLine.
            /// Example: full buffer with lastActiveLine 9 yields slots 10..29999 followed by 0..9.
            /// </summary>
            public void GetAllLines(out string[] lines)
            {
                lines = null;

                int size = 0;
                if (fFull)
                    size = strLog.Length;
                else
                    size = lastActiveLine + 1;

                lines = new string[size];

                int j = 0;
                if (fFull)
                {
                    for (int i = lastActiveLine + 1; i < strLog.Length; i++, j++)
                        lines[j] = strLog[i];
                }

                for (int i = 0; i <= lastActiveLine; i++, j++)
                    lines[j] = strLog[i];
            }

            /// <summary>
            /// Returns up to count newest lines, oldest first. Example: count 100, not wrapped,
            /// lastActiveLine 39 gives size 40 holding slots 0..39; when wrapped, walking back past
            /// slot 0 continues from slot 29999.
            /// </summary>
            public void GetLastLines(int count, out string[] lines)
            {
                lines = null;
                int size = 0;

                // Clamps the request to the buffer capacity so the backward walk never revisits a
                // slot.
                if (count > strLog.Length)
                    count = strLog.Length;

                if (fFull)
                    size = count;
                else
                    if ((lastActiveLine + 1 - count) < 0)
                        size = lastActiveLine + 1;
                    else
                        size = count;

                // Fills the result from its end while walking the ring backward from the newest
                // slot, so the result ends up in chronological order.
                int ln = size - 1;
                int st = lastActiveLine;
                lines = new string[size];

                while (ln >= 0)
                {
                    lines[ln] = strLog[st];
                    st--;
                    if (st < 0)
                        st = strLog.Length - 1;
                    ln--;
                }
            }
        }

        /// <summary>
        /// Line history for REPEAT mode; the text box shows only a window of it, and the full
        /// history is restored from it when the run ends.
        /// </summary>
        public CLogOutput clOutput = new CLogOutput();

        /// <summary>
        /// UI control used to marshal calls onto its thread; SaveDataToFile also casts it to ICache
        /// to get the output path.
        /// </summary>
        private Control Sender;
        private RichTextBox rtbOutput;
        private RichTextBox rtbDataCollector;
        private DataGridView dgvCollector;
        private Chart.Chart tChart;
        private I2CBLForm i2CBLForm;
        private StatusStrip sslInfo;
        /// <summary>
        /// TOFILE state: a template command plus the response bytes and time stamps of every
        /// collected sample, kept at matching indices.
        /// </summary>
        private ToFileMode FileModeData;
        private ConfigData g_VarStruct;
        private LogMode logMode;
        /// <summary>
        /// Counts variable-carrying I2C commands until a packet of ChartSettingsStruct.Packet
        /// commands is complete.
        /// </summary>
        private int cmdCount = 0;
        private int AuxTableCount;
        /// <summary>
        /// Reused buffer for the flags label text, rebuilt after each completed packet.
        /// </summary>
        private StringBuilder sb = new StringBuilder("");
        private Label labelFV;
        /// <summary>
        /// Table data: dt holds one row per sample and dtX the matching time stamps, so rows and
        /// stamps are trimmed together.
        /// </summary>
        CollectedData collData = new CollectedData();
        private IActions actions;
        private ScanningRate rateMeter = new ScanningRate();
        private System.Windows.Forms.Timer TimerUpdateLogs;
        /// <summary>
        /// Commands waiting for the timer in REPEAT and TOFILE modes. Items are enqueued and
        /// dequeued on the UI thread only, because _AppendCommand runs there.
        /// </summary>
        private Queue<I2C_ScriptEngine.CmdInfo> queueCommands;
        private DataTable dTable = new DataTable();
        /// <summary>
        /// Sequential time stamp assigned to packets when Packet &gt; 1, reset by SetMode.
        /// </summary>
        private uint counter = 0;

        /// <summary>
        /// Starts with no mode and a running 100 ms WinForms timer, whose Tick runs on the UI
        /// thread, so the queue is drained without locking.
        /// </summary>
        public Log()
        {
            FileModeData = new ToFileMode();
            logMode = LogMode.NONE;
            TimerUpdateLogs = new Timer();
            queueCommands = new Queue<I2C_ScriptEngine.CmdInfo>();
            TimerUpdateLogs.Enabled = true;
            TimerUpdateLogs.Interval = 100;
            TimerUpdateLogs.Tick += new EventHandler(TimerUpdateLogsOutput);
        }

        /// <summary>
        /// Timer handler: drains the queue each tick and, in REPEAT or TOFILE mode, posts the
        /// current rate to the status strip after every 20 pumps. In other modes PumpingQueue does
        /// nothing, so queued items wait.
        /// </summary>
        void TimerUpdateLogsOutput(object sender, EventArgs e)
        {
            if (logMode == LogMode.REPEAT || logMode == LogMode.TOFILE)
            {
                PumpingQueue();
                if (rateMeter.timeCount >= 20)
                {
                    long rate = rateMeter.GetCurrentRate();
                    UpdateStatusStripInfo("Ct=" + rateMeter.totalSamples + " Rate=" + rate + " smp/s");
                }
            }
            else
                PumpingQueue();
        }

        /// <summary>
        /// Timer-side pump: skips an empty queue and dispatches by the current mode; SINGLE and
        /// NONE leave the queue untouched.
        /// </summary>
        void PumpingQueue()
        {
            if (queueCommands.Count > 0)
            {
                if (logMode == LogMode.TOFILE)
                    PumpingQueueToFile();
                if (logMode == LogMode.REPEAT)
                    ProcessQueue();
            }
        }

        /// <summary>
        /// Pump called from display paths. The REPEAT branch tests the argument, while the TOFILE
        /// branch tests the current mode field, so passing TOFILE drains only when the log is
        /// actually in TOFILE mode. There is no empty-queue check, so the rate meter's update count
        /// still advances.
        /// </summary>
        public void PumpingQueue(LogMode lMode)
        {
            if (lMode == LogMode.REPEAT)
                ProcessQueue();
            if (logMode == LogMode.TOFILE)
                PumpingQueueToFile();
        }

        /// <summary>
        /// TOFILE drain: counts the whole batch for the rate meter before dequeuing, then stores
        /// each I2C response through CollectData.
        /// </summary>
        public void PumpingQueueToFile()
        {
            rateMeter.RateMeterUpdateCount((uint)queueCommands.Count);
            while (queueCommands.Count > 0)
            {
                CmdInfo info = queueCommands.Dequeue();

                // A non-I2C command ends this pump; that command is dropped and any items behind
                // it wait for the next pump.
                if (info.GetCmdType() != enumCmdType.CMD_I2C)
                {
                    return;
                }

                // The first response byte is the acknowledge of the address byte, 0x1 meaning
                // acknowledged. Any other value writes a NACK message and discards the rest of the
                // batch.
                if (((CommandInfoI2C)info).dataOut[0] != 0x1)
                {
                    _AppendTextToLine("Device NACKs address byte \r\n");
                    queueCommands.Clear();
                    _MoveCaret();
                    return;
                }

                CollectData(info);
            }
        }

        /// <summary>
        /// REPEAT drain: formats each queued command, groups the text into lines in clOutput, feeds
        /// acknowledged I2C results to the variables and chart, then refreshes the flags label and
        /// shows the newest 100 lines.
        /// </summary>
        void ProcessQueue()
        {
            rateMeter.RateMeterUpdateCount((uint)queueCommands.Count);
            string temp = "";
            string strResult = "";
            string strLogResult="";
            bool done = false;
            // Chart repainting is held off while a batch may add many points, then done once by
            // Invalidate after the loop.
            tChart.AutoRepaint = false;
            CmdInfo info;

            while (queueCommands.Count > 0)
            {
                info = queueCommands.Dequeue();
                // done is the acknowledge result for I2C commands and the HRESULT success for the
                // others; formatting VCC and SPEED commands also applies the setting through
                // actions.
                done = GetCmdResult(info, out strResult);
                temp += strResult;
                // Text accumulates across commands until one has NewLine set; then it becomes one
                // line in clOutput.
                strLogResult += strResult;
                if (info.NewLine)
                {
                    temp += "\r\n";
                    clOutput.AppendLine(strLogResult, info.NewLine);
                    strLogResult = "";
                }                
                // When the batch ends in the middle of a line, the partial text is still passed to
                // clOutput with NewLine false, so nothing is lost between timer ticks.
                if (queueCommands.Count == 0 && info.NewLine == false)
                    clOutput.AppendLine(strLogResult, info.NewLine);
                if (info.GetCmdType() != enumCmdType.CMD_I2C)
                {
                    continue;
                }
                // Only I2C commands whose address byte was acknowledged reach variables and chart.
                if (!done) continue;
                ProcessI2CCommand((CommandInfoI2C)info, ref sb);
            }

            tChart.AutoRepaint = true;
            tChart.Invalidate();

            labelFV.Text = sb.ToString();

            string[] lines;
            clOutput.GetLastLines(100, out lines);

            // Showing only the last 100 lines keeps the RichTextBox update cheap during a run; the
            // full history is restored in ShowCollectedData.
            rtbOutput.Lines = lines;
            ScrollToCaret();
        }

        /// <summary>
        /// Packet handling: counts commands that carry variables and, on the last command of each
        /// packet, loads the variables from its response bytes, adds a table row and chart points,
        /// trims the chart and rebuilds the flags text.
        /// </summary>
        void ProcessI2CCommand(CommandInfoI2C cmdInfo, ref StringBuilder sb)
        {
            if (cmdInfo.VarParams.Count != 0)
                cmdCount++;

            // With Packet 1 every variable-carrying command completes a packet; with Packet 3 only
            // every third one does, and only that command's bytes are loaded.
            if ((cmdCount == g_VarStruct.ChartSettingsStruct.Packet || g_VarStruct.ChartSettingsStruct.Packet == 1) && cmdInfo.VarParams.Count != 0)
            {
                int i = 0;
                // Each VarParams entry copies response byte VarPos into byte ByteIndex of variable
                // VarIndex.
                for (; i < cmdInfo.VarParams.Count; i++)
                    g_VarStruct.SetVariable(cmdInfo.VarParams[i].VarIndex, cmdInfo.VarParams[i].ByteIndex, cmdInfo.dataOut[cmdInfo.VarParams[i].VarPos]);
                // With packets larger than one, the X value is a running packet number instead of
                // the command's own time stamp.
                if (g_VarStruct.ChartSettingsStruct.Packet > 1)
                {
                    counter++;
                    cmdInfo.timeStamp = counter;
                }
                _ShowInTableAndChart(cmdInfo, true);
                // Keeps at most Scroll points when Scroll is non-zero. Example: 1050 points with
                // Scroll 1000 passes 50 to DelAllSeries.
                int MaxPointCount = tChart.GetPointCountMax();
                if (MaxPointCount > g_VarStruct.ChartSettingsStruct.Scroll && g_VarStruct.ChartSettingsStruct.Scroll != 0)
                    tChart.DelAllSeries(MaxPointCount - g_VarStruct.ChartSettingsStruct.Scroll);

                int index = 0;

                sb.Remove(0, sb.Length);
                // A 78-space template; flag i is marked at column i*5+1, so flag 0 is at 1 and
                // flag 15 at 76.
                sb.Append("                                                                              ");

                for (i = 0; i < g_VarStruct.FlagsSettings.Count; i++)
                {
                    index = i * 5 + 1;
                    if (g_VarStruct.GetFlagValue(i))
                        sb[index] = 'X';
                    else
                        sb[index] = ' ';
                }
                // Reset only when a packet completes, so partial packets keep counting across
                // timer ticks.
                cmdCount = 0;
            }
        }

        /// <summary>
        /// Moving the selection to the end before ScrollToCaret makes the box show the newest text.
        /// </summary>
        void ScrollToCaret()
        {
            rtbOutput.SelectionStart = rtbOutput.TextLength;
            rtbOutput.ScrollToCaret();
        }

        public void SetSyncObject(Control Sender)
        {
            this.Sender = Sender;
        }

        public void SetTextLog(RichTextBox rtbOutput)
        {
            this.rtbOutput = rtbOutput;
        }

        public void SetFileLog(RichTextBox rtbDataCollector)
        {
            this.rtbDataCollector = rtbDataCollector;
        }

        public void SetTableLog(DataGridView dgvCollector)
        {
            this.dgvCollector = dgvCollector;
        }

        public void SetChartLog(Chart.Chart tChart)
        {
            this.tChart = tChart;
        }

        public void SetStatusInfo(StatusStrip sslInfo)
        {
            this.sslInfo = sslInfo;
        }

        public void SetGVarStruct(ConfigData g_VarStruct)
        {
            this.g_VarStruct = g_VarStruct;
        }

        public void SetBLForm(I2CBLForm i2CBLForm)
        {
            this.i2CBLForm = i2CBLForm;
        }

        public void SetLFlags(Label labelFV)
        {
            this.labelFV = labelFV;
        }

        public void SetIActions(IActions actions)
        {
            this.actions = actions;
        }

        public Control GetSender()
        {
            return Sender;
        }

        /// <summary>
        /// Row count of the grid, which after ShowDataInTable reflects the bound DataTable.
        /// </summary>
        public int GetTableRowsCount()
        {
            return dgvCollector.Rows.Count;
        }

        public int GetDataTableRowsCount()
        {
            return collData.dt.Rows.Count;
        }

        /// <summary>
        /// Parses a hex byte and reports its lowest bit. Example: "A1" gives 1 and "A0" gives 0;
        /// text that is not a hex value fitting in a byte makes byte.Parse throw.
        /// </summary>
        int CheckAddressBit(string address)
        {
            int bit = 0;
            byte toCheck = 0x1;
            byte a = byte.Parse(address, NumberStyles.AllowHexSpecifier);
            byte b = (byte)(a | toCheck);
            if (a == b)
                bit = 0x1;
            else
                bit = 0x0;
            return bit;
        }

        /// <summary>
        /// True when the mode bit set contains the Stop flag.
        /// </summary>
        bool CheckStopByte(int mode)
        {
            if ((mode & (int)enumMode.Stop) != 0)
                return true;

            return false;
        }

        /// <summary>
        /// True when the mode bit set contains the Read flag.
        /// </summary>
        bool CheckReadByte(int mode)
        {
            if ((mode & (int)enumMode.Read) != 0)
                return true;

            return false;
        }

        /// <summary>
        /// Flattens the bytes of all dataIn segments into one array in segment order. Example:
        /// segments of 2 and 3 bytes give a 5-byte array.
        /// </summary>
        byte[] CreateDataIn(CmdInfo cmdInfo)
        {
            int lenData = 0;
            int indexData = -1;
            byte[] dataIN = null;

            for (int i = 0; i < ((CommandInfoI2C)cmdInfo).dataIn.Count; i++)
            {
                lenData += ((CommandInfoI2C)cmdInfo).dataIn[i].dataIn.Length;
            }

            dataIN = new byte[lenData];

            for (int i = 0; i < ((CommandInfoI2C)cmdInfo).dataIn.Count; i++)
            {
                for (int j = 0; j < ((CommandInfoI2C)cmdInfo).dataIn[i].dataIn.Length; j++)
                {
                    indexData++;
                    dataIN[indexData] = ((CommandInfoI2C)cmdInfo).dataIn[i].dataIn[j];
                }
            }

            return dataIN;
        }
        /// <summary>
        /// Formats one I2C transaction as text, e.g. "S A1+ 3C+ 07+ p ", and returns whether the
        /// address byte was acknowledged. Byte 0 of dataOut is the address acknowledge; the later
        /// bytes are read data or per-byte write acknowledges.
        /// </summary>
        private bool GetCmdResultI2C(CommandInfoI2C cmdInfo, out string strResult)
        {
            string dataPrefix = "-";
            string ST = "";
            string addressHex = "";
            int address = 0;
            bool read = false;
            bool fAcknowledge = false;
            strResult = "";

            address = cmdInfo.Address;
            ST = cmdInfo.Mode;
            // In "S" mode the 7-bit address is shown in 8-bit form with the direction bit taken
            // from the last segment. Example: address 0x50 gives "A1" when reading and "A0" when
            // writing; other modes show the address as given.
            if (ST.ToUpper() == "S")
            {
                if (CheckReadByte(cmdInfo.dataIn[cmdInfo.dataIn.Count - 1].mode))
                {
                    addressHex = Convert.ToString((address << 1) + 0x01, 16);

                    read = true;
                }
                else
                {
                    addressHex = Convert.ToString(address << 1, 16);
                    read = false;
                }


            }
            else
                addressHex = Convert.ToString(address, 16);

            // Capacity is only a starting size hint; the builder grows if the text is longer.
            StringBuilder output = new StringBuilder(1 + (4 * cmdInfo.dataOut.Length) + 3);

            // Read branch: every byte gets the same suffix, "+" when the address was acknowledged
            // and "-" otherwise.
            if ((ST.ToUpper() == "S" && read) || ST.ToUpper() == "R")
            {
                string dataHex = "";
                if (cmdInfo.dataOut[0] == 0x1)
                {
                    dataPrefix = "+";
                    fAcknowledge = true;
                }

                for (int i = 0; i < cmdInfo.dataOut.Length; i++)
                {
                    if (i == 0)
                    {
                        output.Append(ST);
                        output.Append(" ");
                        output.Append(addressHex.PadLeft(2, '0').ToUpper());
                        output.Append(dataPrefix);
                    }
                    else
                    {
                        // Without an address acknowledge the read data is shown as "FF" for every
                        // byte.
                        if (dataPrefix == "-")
                            dataHex = "FF";
                        else
                            dataHex = Convert.ToString(cmdInfo.dataOut[i], 16).PadLeft(2, '0').ToUpper();

                        output.Append(" ");
                        output.Append(dataHex);
                        output.Append(dataPrefix);
                    }
                }

                // The stop marker " p " depends on the Stop flag of the last segment; without it a
                // single space separates this transaction from the next.
                if (CheckStopByte(cmdInfo.dataIn[cmdInfo.dataIn.Count - 1].mode))
                {
                    output.Append(" p ");
                }
                else
                {
                    output.Append(" ");
                }
                strResult = output.ToString();
                return fAcknowledge;
            }
            else
                if ((ST.ToUpper() == "S" && !read) || ST.ToUpper() == "W")
                {
                    byte[] dataIN = CreateDataIn(cmdInfo);
                    bool stop = false;

                    if (cmdInfo.dataOut[0] == 0x1)
                        fAcknowledge = true;

                    for (int i = 0; i < cmdInfo.dataOut.Length; i++)
                    {
                        // Once any byte is not acknowledged, it and every later byte get "-".
                        // Example: dataOut {1,1,0,1} with data {0x10,0x20,0x30} gives "S A0+ 10+
                        // 20- 30-".
                        if (cmdInfo.dataOut[i] == 0x1 && stop == false)
                            dataPrefix = "+";
                        else
                        {
                            dataPrefix = "-";
                            stop = true;
                        }

                        if (i == 0)
                        {
                            output.Append(ST);
                            output.Append(" ");
                            output.Append(addressHex.PadLeft(2, '0').ToUpper());
                            output.Append(dataPrefix);
                        }
                        else
                        {
                            output.Append(" ");
                            output.Append(Convert.ToString(dataIN[i - 1], 16).PadLeft(2, '0').ToUpper());
                            output.Append(dataPrefix);
                        }

                    }

                    if (CheckStopByte(cmdInfo.dataIn[cmdInfo.dataIn.Count - 1].mode))
                    {
                        output.Append(" p ");
                    }
                    else
                    {
                        output.Append(" ");
                    }
                    strResult = output.ToString();

                    return fAcknowledge;
                }
                else
                    return fAcknowledge;

        }

        /// <summary>
        /// Formats a supply-voltage command and applies it through actions. The 0.0 V case and
        /// unknown values only produce text; the return reflects the command's stored HRESULT, not
        /// the action.
        /// </summary>
        bool GetCmdResultVcc(CommandInfoVcc cmdInfo, out string strResult)
        {
            strResult = "";
            switch (cmdInfo.vcc)
            {
                case enumVcc.VCC_5_0:
                    strResult = "[VCC=5.0V]";
                    actions.actSetVoltageSource(enumVoltages.V5_0);
                    break;
                case enumVcc.VCC_3_3:
                    strResult = "[VCC=3.3V]";
                    actions.actSetVoltageSource(enumVoltages.V3_3);
                    break;
                case enumVcc.VCC_2_5:
                    strResult = "[VCC=2.5V]";
                    actions.actSetVoltageSource(enumVoltages.V2_5);
                    break;
                case enumVcc.VCC_1_8:
                    strResult = "[VCC=1.8V]";
                    actions.actSetVoltageSource(enumVoltages.V1_8);
                    break;
                case enumVcc.VCC_0_0:
                    strResult = "[VCC=0.0V]";
                    break;
                default:
                    strResult = "Unknown Power Source";
                    break;
            }

            return SUCCEEDED(cmdInfo.m_hr);
        }

        /// <summary>
        /// Formats an I2C speed command and applies it through actions; an unknown speed only
        /// produces text. Success is the stored HRESULT.
        /// </summary>
        bool GetCmdResultSpeed(CommandInfoSpeed cmdInfo, out string strResult)
        {
            switch (cmdInfo.speed)
            {
                case enumSpeed.SPEED_100K:
                    strResult = "[SPEED=100K]";
                    actions.actSetI2CSpeed(enumI2Cspeed.I2C_100K);
                    break;
                case enumSpeed.SPEED_400K:
                    strResult = "[SPEED=400K]";
                    actions.actSetI2CSpeed(enumI2Cspeed.I2C_400K);
                    break;
                case enumSpeed.SPEED_50K:
                    strResult = "[SPEED=50K]";
                    actions.actSetI2CSpeed(enumI2Cspeed.I2C_50K);
                    break;
                default:
                    strResult = "Unknown Speed Source";
                    break;
            }

            return SUCCEEDED(cmdInfo.m_hr);
        }

        /// <summary>
        /// Formats a delay command; nothing is applied here, and success is the stored HRESULT.
        /// </summary>
        bool GetCmdResultDelay(CommandInfoDelay cmdInfo, out string strResult)
        {
            strResult = string.Format("[DELAY={0:D}]", cmdInfo.delay);
            return SUCCEEDED(cmdInfo.m_hr);
        }

        /// <summary>
        /// Dispatches on command type to the matching formatter; unknown types give fixed text and
        /// false.
        /// </summary>
        bool GetCmdResult(CmdInfo cmdInfo, out string strResult)
        {
            bool done = false;
            switch (cmdInfo.GetCmdType())
            {
                case enumCmdType.CMD_I2C:
                    done = GetCmdResultI2C((CommandInfoI2C)cmdInfo, out strResult);
                    break;
                case enumCmdType.CMD_VCC:
                    done = GetCmdResultVcc((CommandInfoVcc)cmdInfo, out strResult);
                    break;
                case enumCmdType.CMD_SPEED:
                    done = GetCmdResultSpeed((CommandInfoSpeed)cmdInfo, out strResult);
                    break;
                case enumCmdType.CMD_DELAY:
                    done = GetCmdResultDelay((CommandInfoDelay)cmdInfo, out strResult);
                    break;
                default:
                    done = false;
                    strResult = "Unknown command!";
                    break;
            }
            return done;
        }

        /// <summary>
        /// Rebuilds the grid columns and the DataTable schema from the active variables: a "#"
        /// column plus one column per active variable, or one blank column when none are active.
        /// </summary>
        public void addRecords()
        {
            int[] v_arr = null;
            int cols = g_VarStruct.GetActiveVarsCount();
            g_VarStruct.GetIndexTable(ref v_arr);
            bool defaultDG = false;

            // With no active variables, one placeholder column keeps the grid from being empty.
            if (cols == 0)
            {
                cols = 1;
                defaultDG = true;
            }

            dgvCollector.Columns.Clear();
            // Unbinding before adding columns stops the previous DataTable from regenerating its
            // own columns.
            dgvCollector.DataSource = null;

            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();

            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = SystemColors.Control;
            dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
            dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
            dataGridViewCellStyle1.Padding = new Padding(1, 1, 1, 1);
            dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            dgvCollector.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;

            dgvCollector.AllowUserToAddRows = false;
            dgvCollector.Columns.Add(new DataGridViewTextBoxColumn());
            dgvCollector.Columns[0].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            dgvCollector.Columns[0].Name = "ColNumber";
            dgvCollector.Columns[0].HeaderText = "#";
            dgvCollector.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
            dgvCollector.Columns[0].Width = 40;
            dgvCollector.Columns[0].MinimumWidth = 30;
            dgvCollector.Columns[0].DefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ECE9D8");

            collData.dt.Columns.Clear();
            collData.dt.Rows.Clear();

            // The "#" column numbers rows automatically from 0 in steps of 1, so callers add rows
            // without setting it.
            collData.dt.Columns.Add(new DataColumn("#", System.Type.GetType("System.Int32")));
            collData.dt.Columns[0].AutoIncrement = true;
            collData.dt.Columns[0].AutoIncrementSeed = 0;
            collData.dt.Columns[0].AutoIncrementStep = 1;

            for (int i = 1; i <= cols; i++)
            {
                dgvCollector.Columns.Add(new DataGridViewTextBoxColumn());
                dgvCollector.Columns[i].CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgvCollector.Columns[i].Name = "Col" + i;
                if (cols == 1 && defaultDG)
                {
                    dgvCollector.Columns[i].HeaderText = "";
                    dgvCollector.Columns[i].Width = 70;
                }
                else
                {
                    // v_arr maps grid column i to a variable index, so column names follow the
                    // order of the index table.
                    dgvCollector.Columns[i].HeaderText = g_VarStruct.VarSettings[v_arr[(i - 1)]].VariableName;
                    dgvCollector.Columns[i].Width = 80;
                }
                dgvCollector.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                dgvCollector.Columns[i].MinimumWidth = 30;
                // When the first index-table entry is -1, only the "#" column is added to the
                // DataTable, even though the grid gets its placeholder column.
                if (v_arr[0] == -1)
                    continue;
                collData.dt.Columns.Add(g_VarStruct.VarSettings[v_arr[(i - 1)]].VariableName);
            }
        }

        /// <summary>
        /// SINGLE-mode output: formats the command and writes it to the text box, ending the line
        /// only when NewLine is set, then scrolls to the end.
        /// </summary>
        void _AppendCmd(CmdInfo cmdInfo)
        {
            string strResult = "";
            GetCmdResult(cmdInfo, out strResult);


            if (cmdInfo.NewLine)
                _AppendTextToLog(strResult);
            else
                _AppendTextToLine(strResult);


            rtbOutput.SelectionStart = rtbOutput.TextLength;
            rtbOutput.ScrollToCaret();
        }

        /// <summary>
        /// Runs on the UI thread: SINGLE writes immediately, REPEAT and TOFILE queue for the timer,
        /// and NONE drops the command.
        /// </summary>
        void _AppendCommand(CmdInfo cmdInfo)
        {
            if (logMode == LogMode.SINGLE)
                _AppendCmd(cmdInfo);
            else
                if (logMode == LogMode.REPEAT || logMode == LogMode.TOFILE)
                    queueCommands.Enqueue(cmdInfo);
        }

        /// <summary>
        /// Builds an independent copy of an I2C command by copying every segment, byte array,
        /// variable list and scalar field, so the stored template cannot change when the caller
        /// reuses the original. The input must be a CommandInfoI2C.
        /// </summary>
        CmdInfo GetCopyCommand(CmdInfo cmdInfo)
        {
            CmdInfo _cmdInfo = new CommandInfoI2C();
            CommandInfoI2C writeI2C = _cmdInfo as CommandInfoI2C;
            for (int i = 0; i < ((CommandInfoI2C)cmdInfo).dataIn.Count; i++)
            {
                writeI2C.dataIn.Add(new dataInSettings());
                writeI2C.dataIn[writeI2C.dataIn.Count - 1].delay = ((CommandInfoI2C)cmdInfo).dataIn[i].delay;
                writeI2C.dataIn[writeI2C.dataIn.Count - 1].mode = ((CommandInfoI2C)cmdInfo).dataIn[i].mode;
                writeI2C.dataIn[writeI2C.dataIn.Count - 1].dataIn = new byte[((CommandInfoI2C)cmdInfo).dataIn[i].dataIn.Length];
                for (int j = 0; j < ((CommandInfoI2C)cmdInfo).dataIn[i].dataIn.Length; j++)
                    writeI2C.dataIn[writeI2C.dataIn.Count - 1].dataIn[j] = ((CommandInfoI2C)cmdInfo).dataIn[i].dataIn[j];
            }

            for (int i = 0; i < ((CommandInfoI2C)cmdInfo).ListOfActiveVars.Count; i++)
                writeI2C.ListOfActiveVars.Add(((CommandInfoI2C)cmdInfo).ListOfActiveVars[i]);

            writeI2C.dataOut = new byte[((CommandInfoI2C)cmdInfo).dataOut.Length];

            for (int i = 0; i < ((CommandInfoI2C)cmdInfo).dataOut.Length; i++)
            {
                writeI2C.dataOut[i] = ((CommandInfoI2C)cmdInfo).dataOut[i];
            }

            for (int i = 0; i < ((CommandInfoI2C)cmdInfo).VarParams.Count; i++)
            {
                writeI2C.VarParams.Add(new VarParams());
                writeI2C.VarParams[writeI2C.VarParams.Count - 1].ByteIndex = ((CommandInfoI2C)cmdInfo).VarParams[i].ByteIndex;
                writeI2C.VarParams[writeI2C.VarParams.Count - 1].VarIndex = ((CommandInfoI2C)cmdInfo).VarParams[i].VarIndex;
                writeI2C.VarParams[writeI2C.VarParams.Count - 1].VarPos = ((CommandInfoI2C)cmdInfo).VarParams[i].VarPos;
            }

            writeI2C.Address = ((CommandInfoI2C)cmdInfo).Address;
            writeI2C.Mode = ((CommandInfoI2C)cmdInfo).Mode;
            _cmdInfo.NewLine = cmdInfo.NewLine;
            _cmdInfo.timeStamp = cmdInfo.timeStamp;

            return (_cmdInfo);
        }

        /// <summary>
        /// Entry point for each executed command. The clone is what gets displayed or queued. In
        /// SINGLE mode Invoke waits until the UI thread has appended the text; in other modes
        /// BeginInvoke posts it and returns at once.
        /// </summary>
        public void AppendCommand(CmdInfo cmdInfo)
        {
            CmdInfo copyCmd = null;
            cmdInfo.Clone(ref copyCmd);
            if (Sender.InvokeRequired)
            {
                UpdateFormDelegate del = new UpdateFormDelegate(_AppendCommand);
                if (logMode == LogMode.SINGLE)
                    Sender.Invoke(del, new object[] { copyCmd });
                else
                    Sender.BeginInvoke(del, new object[] { copyCmd });
            }
            else
                _AppendCommand(copyCmd);
        }

        /// <summary>
        /// Thread-safe status text update; waits for the UI thread.
        /// </summary>
        public void UpdateStatusStripInfo(string text)
        {
            if (Sender.InvokeRequired)
            {
                UpdateStatusStrip del = new UpdateStatusStrip(_UpdateStatusStripInfo);

                Sender.Invoke(del, new object[] { text });
            }
            else
                _UpdateStatusStripInfo(text);
        }
        /// <summary>
        /// Writes to the third status-strip item, so the strip must hold at least three items;
        /// Refresh repaints it at once instead of at the next paint.
        /// </summary>
        private void _UpdateStatusStripInfo(string text)
        {
            sslInfo.Items[2].Text = text;
            sslInfo.Refresh();
        }

        /// <summary>
        /// Drains any queued commands first so queued output lands before this text, then appends
        /// it as a whole line.
        /// </summary>
        private void _AppendTextToLog(string text)
        {
            PumpingQueue(logMode);
            rtbOutput.AppendText(text + "\r\n");
            _MoveCaret();
        }

        private void _AppendTextToLine(string text)
        {
            rtbOutput.AppendText(text);
        }

        public void AppendTextToLog(string text)
        {
            if (Sender.InvokeRequired)
            {
                UpdateTextToLog del = new UpdateTextToLog(_AppendTextToLog);

                Sender.Invoke(del, new object[] { text });
            }
            else
                _AppendTextToLog(text);
        }

        public void AppendTextToLine(string text)
        {
        }

        public void ClearTextLog()
        {
            this.rtbOutput.Clear();
        }

        /// <summary>
        /// Clearing the template makes the next CollectData capture a fresh one.
        /// </summary>
        public void ClearFileLog()
        {
            FileModeData.cmdInfo = null;
            this.rtbDataCollector.Clear();
        }

        /// <summary>
        /// Rebuilds the table schema, which also drops all rows, and clears the matching time
        /// stamps.
        /// </summary>
        public void ClearTableLog()
        {
            addRecords();
            collData.dtX.Clear();
        }

        public void ClearChartLog()
        {
            tChart.ClearAllSeries();
        }

        /// <summary>
        /// Every mode change restarts the rate meter and the packet and time-stamp counters.
        /// </summary>
        public void SetMode(LogMode mode)
        {
            this.logMode = mode;
            rateMeter.InitRateMeter();
            cmdCount = 0;
            counter = 0;
        }

        public LogMode GetMode()
        {
            return this.logMode;
        }

        /// <summary>
        /// Drains queued responses, then renders every collected sample to text, file, table and
        /// chart.
        /// </summary>
        public void ShowFileData()
        {
            PumpingQueue(LogMode.TOFILE);
            _ShowFileData();
        }

        /// <summary>
        /// Byte helpers read little-endian values from the start of the array. Example: {0x34,
        /// 0x12} gives 0x1234 = 4660; {0xFF, 0xFF} gives -1 as Int16 and 65535 as UInt16.
        /// </summary>
        private byte GetByte(byte[] val_arr)
        {
            return val_arr[0];
        }
        private sbyte GetSByte(byte[] val_arr)
        {
            sbyte temp = 0;
            temp = (sbyte)val_arr[0];
            return temp;
        }
        private Int16 GetInt(byte[] val_arr)
        {
            int temp = 0;
            Int16 temp2 = 0;

            temp = val_arr[1];
            temp = temp << 8;

            temp2 = (Int16)(val_arr[0] | temp);

            return temp2;
        }
        private UInt16 GetUInt(byte[] val_arr)
        {
            int temp = 0;
            UInt16 temp2 = 0;

            temp = val_arr[1];
            temp = temp << 8;

            temp2 = (UInt16)(val_arr[0] | temp);

            return temp2;
        }
        /// <summary>
        /// Assembles four bytes with byte 3 as most significant. Example: {0x78, 0x56, 0x34, 0x12}
        /// gives 0x12345678.
        /// </summary>
        private int GetLongInt(byte[] val_arr)
        {
            int temp = 0;

            temp = val_arr[3];
            temp = temp << 8;
            temp = val_arr[2] | temp;
            temp = temp << 8;
            temp = val_arr[1] | temp;
            temp = temp << 8;
            temp = val_arr[0] | temp;

            return temp;
        }
        private UInt32 GetULongInt(byte[] val_arr)
        {
            UInt32 temp = 0;

            temp = val_arr[3];
            temp = temp << 8;
            temp = (UInt32)val_arr[2] | temp;
            temp = temp << 8;
            temp = (UInt32)val_arr[1] | temp;
            temp = temp << 8;
            temp = (UInt32)val_arr[0] | temp;

            return temp;
        }

        private void ShowInTableAndChart(CmdInfo cmdInfo, byte[] data, bool AddRowMode)
        {
            // Writes the received data to the data variables
            for (int i = 0; i < ((CommandInfoI2C)cmdInfo).VarParams.Count; i++)
                g_VarStruct.SetVariable(((CommandInfoI2C)cmdInfo).VarParams[i].VarIndex, ((CommandInfoI2C)cmdInfo).VarParams[i].ByteIndex, data[((CommandInfoI2C)cmdInfo).VarParams[i].VarPos]);
            // Updates the DataGrid and Chart
            _ShowInTableAndChart(cmdInfo, AddRowMode);
        }

        /// <summary>
        /// Writes the current values of the command's active variables into the newest table row
        /// and the chart, then recomputes the flags bound to each variable. Commands without
        /// VarParams are ignored.
        /// </summary>
        private void _ShowInTableAndChart(CmdInfo cmdInfo, bool AddRowMode)
        {
            if (((CommandInfoI2C)cmdInfo).VarParams.Count != 0)
            {
                int[] table = null;
                int[] data = new int[1];
                Chart.Point[] p = new Chart.Point[1];
                p[0] = new Chart.Point();
                int active_index = 0;
                object value;
                int flagData = 0;

                // The aux index table gives each variable's column position; +1 skips the "#"
                // column in the DataTable, while the chart series index is the position itself.
                g_VarStruct.GetAuxIndexTable(ref table);

                // With AddRowMode false the values overwrite the last existing row, so a row must
                // already exist.
                if (AddRowMode)//Updates the DataGrid and Chart in the once mode - row added...
                {
                    collData.dt.Rows.Add();
                }
                // A time stamp is recorded for every call, even when no row is added.
                collData.dtX.Add(cmdInfo.timeStamp);

                for (int i = 0; i < ((CommandInfoI2C)cmdInfo).ListOfActiveVars.Count; i++)
                {
                    active_index = ((CommandInfoI2C)cmdInfo).ListOfActiveVars[i];
                    int offset = table[active_index] + 1;

                    value = g_VarStruct.GetValue(active_index);
                    collData.dt.Rows[collData.dt.Rows.Count - 1][offset] = value;
                    // Convert.ToInt32 throws when the value is not numeric or does not fit in an
                    // int.
                    flagData = Convert.ToInt32(value);

                    p[0].X = (int)cmdInfo.timeStamp;
                    p[0].Y = flagData;

                    tChart.Add(offset - 1, p);
                    if (g_VarStruct.VarSettings[active_index].f_indexes.Count == 0)
                        continue;

                    for (int ii = 0; ii < g_VarStruct.VarSettings[active_index].f_indexes.Count; ii++)
                    {
                        int index = g_VarStruct.VarSettings[active_index].f_indexes[ii];
                        // A flag is set when every bit of its hex mask is set in the value, or in
                        // the inverted value when Inversion is on. Example: value 0x06 with mask
                        // "04" sets the flag; inverted, ~0x06 & 0x04 is 0, so it is cleared. A
                        // zero mask always clears the flag.
                        int BitMask = int.Parse(g_VarStruct.FlagsSettings[index].BitMask, NumberStyles.AllowHexSpecifier);
                        int flagValue = flagData;

                        if (g_VarStruct.FlagsSettings[index].Inversion == true)
                        {
                            flagValue = ~flagData;
                        }

                        if ((flagValue & BitMask) == BitMask && BitMask != 0)
                            g_VarStruct.SetFlagValue(index, true);
                        else
                            g_VarStruct.SetFlagValue(index, false);
                    }
                }
            }
        }

        /// <summary>
        /// Reapplies widths, sort mode and "#" styling after binding, because binding regenerates
        /// the grid columns.
        /// </summary>
        void SetDGVStyle()
        {

            for (int c = 0; c < dgvCollector.Columns.Count; c++)
            {
                dgvCollector.Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
                if (c == 0) continue;
                dgvCollector.Columns[c].Width = 80;
                dgvCollector.Columns[c].MinimumWidth = 30;
            }
            if (dgvCollector.Columns.Count > 0)
            {
                dgvCollector.Columns[0].Width = 40;
                dgvCollector.Columns[0].MinimumWidth = 30;
                dgvCollector.Columns[0].DefaultCellStyle.BackColor = ColorTranslator.FromHtml("#ECE9D8");
                dgvCollector.Columns[0].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgvCollector.AllowUserToAddRows = false;
            }
        }

        public void ShowDataInTable(LogMode lMode)
        {
            _ShowDataInTable(lMode);
        }

        /// <summary>
        /// Drains the queue, trims old rows to the chart Scroll limit and binds the DataTable to
        /// the grid. TOFILE keeps all rows.
        /// </summary>
        private void _ShowDataInTable(LogMode lMode)
        {
            PumpingQueue(lMode);

            int scroll = g_VarStruct.ChartSettingsStruct.Scroll;

            if (lMode == LogMode.TOFILE)
                scroll = 0;

            int count = collData.dt.Rows.Count;

            // Clearing columns first lets the new binding generate columns from the DataTable
            // schema.
            dgvCollector.Columns.Clear();
            // Removes the oldest rows from both dt and dtX so rows and time stamps stay aligned.
            // Example: 1200 rows with Scroll 1000 removes 200; fewer rows than Scroll removes
            // none.
            if (scroll != 0)
            {
                for (int i = 0; i < (count - scroll); i++)
                {
                    collData.dt.Rows.RemoveAt(0);
                    collData.dtX.RemoveAt(0);

                }
            }

            collData.dt.BeginLoadData();
            dgvCollector.DataSource = collData.dt;
            collData.dt.EndLoadData();

            SetDGVStyle();
        }

        /// <summary>
        /// TOFILE rendering: formats each stored sample as one hex text line led by the address,
        /// loads each sample into the variables, table and chart, writes the text to the chosen
        /// file, then shows it and the table.
        /// </summary>
        private void _ShowFileData()
        {
            if (FileModeData.cmdInfo == null)
                return;

            string addressHex = "";
            int address = ((CommandInfoI2C)(FileModeData.cmdInfo)).Address;
            CmdInfo _cmdInfo = FileModeData.cmdInfo;

            // In "S" mode the address is always shown in 8-bit read form, e.g. 0x50 gives "A1".
            if (((CommandInfoI2C)(FileModeData.cmdInfo)).Mode.ToUpper() == "S")
            {
                addressHex = Convert.ToString((address << 1) + 0x01, 16);
            }
            else
                addressHex = Convert.ToString(address, 16);

            addressHex = addressHex.PadLeft(2, '0').ToUpper();



            int dataLen;

            // The line layout is sized from the first sample, so each sample is expected to have
            // that length; 16 is used when nothing was collected.
            if (FileModeData.data.Count > 0)
                dataLen = FileModeData.data[0].Length;
            else
                dataLen = 16;

            // Capacity per line: 2 address characters, 3 characters (" XX") per data byte and 2
            // for CRLF. Example: 16 bytes give 2 + 45 + 2 = 49.
            int outLen = (2 + 3 * (dataLen - 1) + 2) * FileModeData.data.Count;

            StringBuilder sb = new StringBuilder(outLen);
            // Builds a format such as "{0} {1:X2} {2:X2}\r\n" for 3 bytes, which prints e.g. "A1
            // 3C 07".
            string StringFormat = "{0}";
            for (int i = 1; i < dataLen; i++)
                StringFormat = StringFormat + " {" + i + ":X2}";
            StringFormat += "\r\n";
            // AppendFormat(string, object[]) is called through reflection with param2 as the
            // argument list, so param is passed as the object array of values.
            Type classType = System.Type.GetType("System.Text.StringBuilder");
            System.Reflection.MethodInfo AppendFormatInfo =
                classType.GetMethod("AppendFormat",
                new Type[] { typeof(String), typeof(object[]) });
            object[] param = new object[dataLen];
            param[0] = addressHex;
            object[] param2 = new object[2];
            param2[0] = StringFormat;
            param2[1] = param;

            for (int i = 0; i < FileModeData.data.Count; i++)
            {
                // Byte 0 of each sample is the address acknowledge; it is not printed because slot
                // 0 holds the address text. The param array is reused for every line.
                for (int j = 1; j < FileModeData.data[i].Length; j++)
                {
                    param[j] = FileModeData.data[i][j];
                }
                AppendFormatInfo.Invoke(sb, param2);
                // The shared template gets each sample's time stamp before its bytes are loaded,
                // so every table row and chart point carries its own X value.
                _cmdInfo.timeStamp = FileModeData.timeStamp[i];
                ShowInTableAndChart(_cmdInfo, FileModeData.data[i], true);
            }

            SaveDataToFile(sb);

            rtbDataCollector.AppendText(sb.ToString());
            ShowDataInTable(LogMode.TOFILE);
        }

        /// <summary>
        /// The path comes from Sender through ICache; an empty path skips saving.
        /// StreamWriter(path) creates or overwrites the file.
        /// </summary>
        private void SaveDataToFile(StringBuilder sb)
        {
            ICache HandlerCache = Sender as ICache;
            string path = HandlerCache.GetSaveBustFileNamePath();
            if (path == "")
                return;
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path))
            {
                sw.Write(sb.ToString());
            }
        }

        /// <summary>
        /// Returns the directory part of a path, or the empty string unchanged. Example:
        /// "logs\\run.txt" gives "logs".
        /// </summary>
        private string GetPath(string path)
        {
            if (path == "")
                return path;

            path = System.IO.Path.GetDirectoryName(path);
            return path;
        }

        /// <summary>
        /// Thread-safe table and chart update for one command; waits for the UI thread.
        /// </summary>
        public void ShowRepeatData(CmdInfo cmdInfo, bool AddRowMode)
        {
            if (Sender.InvokeRequired)
            {
                ShowRepeatDataDelegate del = new ShowRepeatDataDelegate(_ShowRepeatData);

                Sender.Invoke(del, new Object[] { cmdInfo, AddRowMode });
            }
            else
                _ShowRepeatData(cmdInfo, AddRowMode);
        }

        private void _ShowRepeatData(CmdInfo cmdInfo, bool AddRowMode)
        {
            _ShowInTableAndChart(cmdInfo, AddRowMode);
        }

        /// <summary>
        /// Stores the template used for TOFILE rendering and rewrites its segment mode values; with
        /// more than one segment the last segment also gets the Stop flag added.
        /// </summary>
        public void SetCmdInfo(CmdInfo cmdInfo)
        {
            FileModeData.cmdInfo = cmdInfo;
            if (((CommandInfoI2C)FileModeData.cmdInfo).dataIn.Count == 1)
                ((CommandInfoI2C)FileModeData.cmdInfo).dataIn[0].mode = 11;
            else
            {
                ((CommandInfoI2C)FileModeData.cmdInfo).dataIn[0].mode = 3;
                ((CommandInfoI2C)FileModeData.cmdInfo).dataIn[((CommandInfoI2C)FileModeData.cmdInfo).dataIn.Count - 1].mode |= (int)enumMode.Stop;
            }
        }

        public CmdInfo GetCmdInfo()
        {
            return this.FileModeData.cmdInfo;
        }

        /// <summary>
        /// Drops collected samples but keeps the template, so the next run's lines use the same
        /// address.
        /// </summary>
        public void ClearCollectedData()
        {
            if (FileModeData.data != null)
                FileModeData.data.Clear();
            if (FileModeData.timeStamp != null)
                FileModeData.timeStamp.Clear();
        }

        /// <summary>
        /// Records one TOFILE sample. The first sample's command is deep-copied as the template;
        /// each sample's time stamp and a copy of its response bytes are appended at the same
        /// index.
        /// </summary>
        public void CollectData(CmdInfo cmdInfo)
        {
            if (FileModeData.cmdInfo == null)
                FileModeData.cmdInfo = GetCopyCommand(cmdInfo);

            FileModeData.timeStamp.Add(cmdInfo.timeStamp);
            FileModeData.data.Add(new byte[((CommandInfoI2C)cmdInfo).dataOut.Length]);
            ((CommandInfoI2C)cmdInfo).dataOut.CopyTo(FileModeData.data[FileModeData.data.Count - 1], 0);
        }

        public void MoveCaret()
        {
            if (Sender.InvokeRequired)
            {
                MoveCaretDelegate del = new MoveCaretDelegate(_MoveCaret);

                Sender.Invoke(del);
            }
            else
                _MoveCaret();
        }

        private void _MoveCaret()
        {
            rtbOutput.SelectionStart = rtbOutput.TextLength;
            rtbOutput.ScrollToCaret();
        }

        public int GetCollectedDataSize()
        {

            return FileModeData.data.Count;
        }

        public void SetAuxTableCount(int count)
        {
            AuxTableCount = count;
        }

        public ToFileMode GetCollectedData()
        {
            return FileModeData;
        }

        public CollectedData GetCollData()
        {
            return collData;
        }

        /// <summary>
        /// Called when a script run ends; marshals synchronously to the UI thread.
        /// </summary>
        public void ExecutionDone(int hr, string strError)
        {
            if (Sender.InvokeRequired)
            {
                ExecutionDoneDelegate del = new ExecutionDoneDelegate(_ExecutionDone);
                Sender.Invoke(del, new Object[] { hr, strError });
            }
            else
                _ExecutionDone(hr, strError);
        }

        /// <summary>
        /// HRESULT convention: zero and positive values are success, negative values are failure.
        /// </summary>
        public static bool SUCCEEDED(int hr)
        {
            return (hr >= 0);
        }
        /// <summary>
        /// End of run. A failure (any negative hr except -100) drains the queue and shows the
        /// error; success, and -100, show the collected data in REPEAT and TOFILE modes. The error
        /// branch leaves the mode unchanged.
        /// </summary>
        private void _ExecutionDone(int hr, string strError)
        {

            if (!SUCCEEDED(hr) && hr != -100)
            {
                PumpingQueue();
                if (this.GetMode() == LogMode.REPEAT)
                {
                    // Replaces the 100-line window with the full ring-buffer history before
                    // appending the error text.
                    string[] lines;
                    clOutput.GetAllLines(out lines);

                    rtbOutput.Lines = lines;
                    rtbOutput.Text += "\r\n" + strError + "\r\n";
                    ScrollToCaret();
                }
                else
                    AppendTextToLog(strError);
            }
            else
                if (this.GetMode() == LogMode.REPEAT || this.GetMode() == LogMode.TOFILE)
                    ShowCollectedData();
        }

        /// <summary>
        /// The HRESULT is ignored; only the text is logged.
        /// </summary>
        public void AppendError(int hr, string str)
        {
            this.AppendTextToLog(str);
        }

        /// <summary>
        /// Final display for REPEAT and TOFILE runs, then returns to NONE mode.
        /// </summary>
        public void ShowCollectedData()
        {

            Cursor.Current = Cursors.WaitCursor;
            // Lets the wait cursor appear and pending messages, including timer ticks, run before
            // the long rendering.
            Application.DoEvents();
            if (GetMode() == LogMode.TOFILE)
            {
                this.ShowFileData();
                // Status is built before SetMode below, which restarts the rate meter and would
                // zero totalSamples.
                UpdateStatusStripInfo("Ct=" + rateMeter.totalSamples + " Rate=" + rateMeter.GetAverageRate().ToString() + " smp/s");
            }
            if (this.GetMode() == LogMode.REPEAT)
            {
                this.ShowDataInTable(LogMode.REPEAT);
                UpdateStatusStripInfo("Ct=" + rateMeter.totalSamples + " Rate=" + rateMeter.GetAverageRate().ToString() + " smp/s");

                string[] lines;
                clOutput.GetAllLines(out lines);

                // The full history replaces the 100-line window shown during the run.
                rtbOutput.Lines = lines;
                rtbOutput.Text += "\r\n";
                ScrollToCaret();
            }
            Cursor.Current = Cursors.Default;
            // Returning to NONE stops the timer from pumping and resets the counters for the next
            // run.
            SetMode(LogMode.NONE);
        }
    }
}
