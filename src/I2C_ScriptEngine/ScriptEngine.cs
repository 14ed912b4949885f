/*
 * Turns script text into a list of CmdInfo commands and plays them on a background thread through
 * the bridge object. GetPreparsedInfo runs Compile, which feeds each line to the lexer, groups
 * lines into commands and has CompileGroup build I2C, voltage, speed and delay commands.
 * RunCommands then starts Run, which executes the list pass after pass and hands each command and
 * the final code to the ILog. The compiling and active flags, guarded by sync, allow one compile
 * and one run at a time. stopEvent is the shared signal through which Stop ends passes, pauses and
 * delays.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PP_COM_Wrapper;
using USBtoI2C;

namespace I2C_ScriptEngine
{
    /// <summary>
    /// Compiles scripts with the editor's lexer and syntax analyser into commands and runs them on a
    /// worker thread through the bridge, reporting each executed command and the end of the run to an ILog.
    /// </summary>
    public class CScriptEngine
    {
        /// <summary>ExecutionDone's code for a run ended by Stop.</summary>
        private const int STOPPED = -100;

        /// <summary>
        /// Execute and ExecuteI2C use it on the worker thread without a null check, so SetPPCOM
        /// must come before running any command that touches the bridge.
        /// </summary>
        private PSoCProgrammerCOM_ObjectClass pp;
        /// <summary>
        /// Called for each executed command and at the end of each run, from the worker thread,
        /// without a null check; it must be set before RunCommands.
        /// </summary>
        private ILog log;
        private ConfigData variables;
        /// <summary>
        /// Read on the worker thread for each executed command, so a change during a run applies
        /// from the next command on.
        /// </summary>
        private enumAxisXUnits axisXType = enumAxisXUnits.Count;

        /// <summary>
        /// Guards only the compiling and active flags; the compile and the run happen outside the
        /// lock, so IsBusy and Stop never wait on them.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Set by Stop and reset by RunCommands. Run polls it between commands and passes, and
        /// pauses and delays wait on it, so Stop ends them at once.
        /// </summary>
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        private bool compiling;
        private bool active;
        private int lastResult;

        public event LineCompiledHandler OnLineCompiled;

        public void SetPPCOM(PSoCProgrammerCOM_ObjectClass pp)
        {
            this.pp = pp;
        }

        public void SetLog(ILog log)
        {
            this.log = log;
        }

        /// <summary>
        /// The variables @name refers to (only the active ones).
        /// </summary>
        public void SetVariables(ConfigData variables)
        {
            this.variables = variables;
        }

        public void SetAxisXType(enumAxisXUnits type)
        {
            axisXType = type;
        }

        /// <summary>
        /// A script is being compiled or run.
        /// </summary>
        public bool IsBusy()
        {
            lock (sync)
                return compiling || active;
        }

        /// <summary>
        /// A run has started and has not yet returned from ExecutionDone.
        /// </summary>
        public bool IsActive()
        {
            lock (sync)
                return active;
        }

        public int GetLastResult()
        {
            return lastResult;
        }

        public void SetLastResult(int hr)
        {
            lastResult = hr;
        }

        /// <summary>
        /// Ends the run going on: it stops before its next command (or wait) and reports -100.
        /// </summary>
        public void Stop()
        {
            lock (sync)
            {
                if (active)
                    stopEvent.Set();
            }
        }

        /// <summary>
        /// Compiles the script and runs it repeat times (0: until Stop), pausing period ms between passes.
        /// Returns the compile result (see RunResult); -2 also when a script is already running.
        /// </summary>
        public RunResult RunScript(string script, int repeat, int period)
        {
            List<CmdInfo> commands = null;
            RunResult rr = GetPreparsedInfo(script, ref commands);
            // A compile error or an empty script skips the run. If another run is active, the
            // commands are dropped and -2 replaces the compile result, with RowPos and ColPos left
            // at 0.
            if (rr.result >= 0 && !RunCommands(commands, repeat, period))
                rr.result = -2;
            return rr;
        }

        /// <summary>
        /// Compiles the script into commands without running it (-2 while another compile is going on).
        /// </summary>
        public RunResult GetPreparsedInfo(string script, ref List<CmdInfo> commands)
        {
            lock (sync)
            {
                // The compile is claimed under the lock but runs outside it, so other threads see
                // IsBusy true without blocking.
                if (compiling)
                    return new RunResult { result = -2 };
                compiling = true;
            }
            try
            {
                commands = new List<CmdInfo>();
                // A null script is compiled as empty; commands is replaced by a new list even when
                // the compile fails.
                return Compile(script ?? "", commands);
            }
            finally
            {
                // In finally, so an exception from the lexer or analyser still frees the compiler.
                lock (sync)
                    compiling = false;
            }
        }

        /// <summary>
        /// Runs compiled commands repeat times (0: until Stop), pausing period ms between passes;
        /// false when a run is already going on.
        /// </summary>
        public bool RunCommands(List<CmdInfo> commands, int repeat, int period)
        {
            lock (sync)
            {
                // The flag and the reset of stopEvent change together under the lock before the
                // thread starts, so a Stop called right after RunCommands returns already reaches
                // the new run.
                if (active)
                    return false;
                active = true;
                stopEvent.Reset();
            }
            // The worker writes timeStamp, m_hr and dataOut into these same command objects, and
            // the log receives the same objects on every pass.
            Thread worker = new Thread(() => Run(commands, repeat, period));
            worker.IsBackground = true;
            worker.Start();
            return true;
        }

        #region Compiling

        private RunResult Compile(string script, List<CmdInfo> commands)
        {
            string[] lines = script.Split('\n');
            CLexemTable table = new CLexemTable();
            CLexemAnalizer lexer = new CLexemAnalizer(table);
            CSyntaxAnalizer syntax = new CSyntaxAnalizer(table);
            List<int> firstLines = new List<int>();
            List<int> lastLines = new List<int>();
            Lexem error = null;

            for (int i = 0; i < lines.Length && error == null; i++)
            {
                RaiseLineCompiled(lines.Length, i);

                int before = table.LexemTable.Count;
                // i is the 0-based line number the lexems carry; the '\r' of CRLF text is trimmed
                // here because the split is on '\n' only.
                lexer.SetCommandLine(lines[i].TrimEnd('\r'), i);
                lexer.StripCommand(variables);
                // Lexems pile up in the table across lines until a group is compiled, so the count
                // before and after the line shows what this line added.
                int added = table.LexemTable.Count - before;

                // Lines are grouped into commands as the editor does: a command runs on to the next line
                // while its last lexem (but a comment after it) is a message; a blank or comment line ends it.
                if (before > 0 && (added == 0 || (added == 1 && table.LexemTable[before].LexType == LexemType.SCRIPT_COMMENT)))
                {
                    // The trailing comment lexem is dropped so the group ends with the last line
                    // of the command.
                    if (added == 1)
                        table.RemoveAt(table.LexemTable.Count - 1);
                    error = CompileGroup(table, syntax, commands, firstLines, lastLines);
                }
                else if (added > 0 && !table.RunsOn())
                    error = CompileGroup(table, syntax, commands, firstLines, lastLines);
            }
            // Compiles the last group when the script ends while a command still runs on.
            if (error == null && table.LexemTable.Count > 0)
                error = CompileGroup(table, syntax, commands, firstLines, lastLines);
            // A final call with lineNumber equal to totalCount marks the end of the compile.
            RaiseLineCompiled(lines.Length, lines.Length);

            RunResult rr = new RunResult();
            if (error != null)
            {
                rr.result = -1;
                rr.RowPos = error.LNumber + 1;
                rr.ColPos = error.St_Pos + 1;
                // An error discards the commands already built from earlier groups, so nothing of
                // a faulty script runs.
                commands.Clear();
            }
            else if (commands.Count == 0)
                rr.result = -2;

            for (int i = 0; i < commands.Count; i++)
                commands[i].NewLine = i == commands.Count - 1 || firstLines[i + 1] > lastLines[i];
            return rr;
        }

        private void RaiseLineCompiled(int total, int line)
        {
            // Copied to a local so the handler cannot become null between the check and the call;
            // fCancel is always passed as false.
            LineCompiledHandler handler = OnLineCompiled;
            if (handler != null)
                handler(total, line, false);
        }

        /// <summary>
        /// Checks the lexems of one group of lines and turns them into commands; gives the first lexem
        /// in error, or null. Clears the table.
        /// </summary>
        private static Lexem CompileGroup(CLexemTable table, CSyntaxAnalizer syntax, List<CmdInfo> commands,
            List<int> firstLines, List<int> lastLines)
        {
            syntax.AnalizeCommand();
            // The first lexem that the analyser left with Syntax_Status SCRIPT_KEY_WORD is the one
            // reported as the error.
            Lexem error = table.LexemTable.Find(l => l.Syntax_Status == LexemType.SCRIPT_KEY_WORD);
            if (error != null)
                return error;

            // open is the I2C transfer still taking bytes; needAddress makes the next message its
            // address; read then holds for all its bytes.
            CommandInfoI2C open = null;
            bool needAddress = false;
            bool read = false;
            foreach (Lexem lexem in table.LexemTable)
            {
                string name = lexem.LexName.ToLowerInvariant();
                if (lexem.LexType == LexemType.SCRIPT_COMMENT)
                    continue;

                if (lexem.LexType == LexemType.SCRIPT_MSG)
                {
                    if (needAddress)
                    {
                        // For s the message is the 8-bit address: 0x41 gives Address 0x20 and a
                        // read, and 0x40 gives the same address and a write.
                        open.Address = open.Mode == "s" ? lexem.Value >> 1 : lexem.Value;
                        read = open.Mode == "r" || (open.Mode == "s" && (lexem.Value & 1) != 0);
                        needAddress = false;
                    }
                    else
                        AddByte(open, lexem, read);
                }
                else if (name == "p")
                {
                    Close(open, read, true);
                    open = null;
                }
                else
                {
                    // A new keyword while a transfer is open closes that transfer without the stop
                    // bit.
                    if (open != null)
                        Close(open, read, false);
                    open = null;
                    // Bracketed commands stand alone; any other keyword is taken as w, r or s and
                    // opens a new transfer that waits for its address.
                    CmdInfo command = BracketCommand(lexem);
                    if (command == null)
                    {
                        open = new CommandInfoI2C();
                        open.Mode = name;
                        needAddress = true;
                        command = open;
                    }
                    commands.Add(command);
                    firstLines.Add(lexem.LNumber);
                    lastLines.Add(lexem.LNumber);
                }
                // Every non-comment lexem moves the line the current command ends on, so bytes and
                // p on later lines extend it.
                lastLines[lastLines.Count - 1] = lexem.LNumber;
            }
            if (open != null)
                Close(open, read, false);
            table.Clear();
            return null;
        }

        private static CmdInfo BracketCommand(Lexem lexem)
        {
            if (!lexem.LexName.StartsWith("["))
                return null;
            // Any bracket command other than delay and vcc becomes a speed command; Value is cast
            // straight into the enum's order.
            switch (lexem.Command)
            {
                case enumCmdType.CMD_DELAY:
                    return new CommandInfoDelay { delay = lexem.Value };
                case enumCmdType.CMD_VCC:
                    return new CommandInfoVcc { vcc = (enumVcc)lexem.Value };
                default:
                    return new CommandInfoSpeed { speed = (enumSpeed)lexem.Value };
            }
        }

        private static void AddByte(CommandInfoI2C command, Lexem lexem, bool read)
        {
            dataInSettings data = new dataInSettings();
            // A read byte keeps a 0 placeholder so that DataLength counts it as a byte to read.
            data.dataIn = new byte[] { read ? (byte)0 : (byte)lexem.Value };
            data.mode = read ? (int)enumMode.Read : 0;
            command.dataIn.Add(data);
            if (lexem.VarIndex >= 0)
            {
                VarParams varParams = new VarParams();
                varParams.VarIndex = lexem.VarIndex;
                varParams.ByteIndex = lexem.ByteIndex;
                // VarPos is the count after adding, so it is 1-based, matching dataOut, whose
                // index 0 holds the address ACK: in "r 20 @0x @1x p" the two bytes get VarPos 1
                // and 2.
                varParams.VarPos = command.dataIn.Count;
                command.VarParams.Add(varParams);
                if (!command.ListOfActiveVars.Contains(lexem.VarIndex))
                    command.ListOfActiveVars.Add(lexem.VarIndex);
            }
        }

        /// <summary>
        /// Ends a transfer: the first byte carries the start, the last the stop (if p ended it);
        /// a transfer without bytes gets an empty one for these bits.
        /// </summary>
        private static void Close(CommandInfoI2C command, bool read, bool stop)
        {
            // Makes sure dataIn[0] exists to carry the start bit and, for p, the stop bit; its
            // empty dataIn adds no byte.
            if (command.dataIn.Count == 0)
            {
                dataInSettings empty = new dataInSettings();
                empty.mode = read ? (int)enumMode.Read : 0;
                command.dataIn.Add(empty);
            }
            command.dataIn[0].mode |= (int)enumMode.Start;
            if (stop)
                command.dataIn[command.dataIn.Count - 1].mode |= (int)enumMode.Stop;
            // One slot for the address ACK plus one per byte: "w 20 01 02 p" gives a dataOut of 3
            // bytes.
            command.dataOut = new byte[1 + DataLength(command)];
        }

        private static int DataLength(CommandInfoI2C command)
        {
            int length = 0;
            foreach (dataInSettings data in command.dataIn)
                length += data.dataIn.Length;
            return length;
        }

        #endregion

        #region Running

        private bool Stopping()
        {
            return stopEvent.WaitOne(0);
        }

        private void Run(List<CmdInfo> commands, int repeat, int period)
        {
            int hr = 0;
            string error = "";
            Stopwatch clock = Stopwatch.StartNew();
            try
            {
                // A repeat of 0 or less runs until Stop or an error. Any negative hr ends the
                // passes, and pass, counted from 1, is the timeStamp in Count mode.
                for (long pass = 1; hr >= 0 && !Stopping() && (repeat <= 0 || pass <= repeat); pass++)
                {
                    foreach (CmdInfo command in commands)
                    {
                        if (Stopping())
                            break;
                        hr = Execute(command, out error);
                        // A failed command is neither stamped nor logged; its code and error text
                        // end the run.
                        if (hr < 0)
                            break;
                        command.timeStamp = axisXType == enumAxisXUnits.Time ? clock.ElapsedMilliseconds : pass;
                        log.AppendCommand(command);
                    }
                    // There is no pause after the last pass or after an error, and the wait ends
                    // early when Stop sets the event. Example: repeat 3 with period 100 pauses
                    // after passes 1 and 2 only.
                    if (hr >= 0 && period > 0 && (repeat <= 0 || pass < repeat))
                        stopEvent.WaitOne(period);
                }
                // A stop replaces any earlier code, errors included, with -100.
                if (Stopping())
                {
                    hr = STOPPED;
                    error = "Stopped";
                }
                lastResult = hr;
                log.ExecutionDone(hr, hr < 0 ? error : "");
            }
            finally
            {
                // active drops only after ExecutionDone returns, or after the log throws, so
                // IsBusy stays true while the log handles the end.
                lock (sync)
                    active = false;
            }
        }

        private int Execute(CmdInfo command, out string error)
        {
            int hr = 0;
            error = "";
            switch (command.GetCmdType())
            {
                case enumCmdType.CMD_I2C:
                    hr = ExecuteI2C((CommandInfoI2C)command, out error);
                    break;

                case enumCmdType.CMD_VCC:
                    enumVcc vcc = ((CommandInfoVcc)command).vcc;
                    if (vcc == enumVcc.VCC_0_0)
                        hr = pp.PowerOff(out error);
                    else
                    {
                        // Indexes follow the order of enumVcc, VCC_5_0 to VCC_1_8; VCC_0_0 is
                        // handled above.
                        string[] volts = { "5.0", "3.3", "2.5", "1.8" };
                        hr = pp.SetPowerVoltage(volts[(int)vcc], out error);
                        if (hr >= 0)
                            hr = pp.PowerOn(out error);
                    }
                    break;

                case enumCmdType.CMD_SPEED:
                    enumSpeed speed = ((CommandInfoSpeed)command).speed;
                    // Any speed other than 400K and 50K maps to 100K.
                    hr = pp.I2C_SetSpeed(speed == enumSpeed.SPEED_400K ? enumI2Cspeed.I2C_400K :
                        speed == enumSpeed.SPEED_50K ? enumI2Cspeed.I2C_50K : enumI2Cspeed.I2C_100K, out error);
                    break;

                case enumCmdType.CMD_DELAY:
                    // Waits on stopEvent, so Stop cuts the delay short; hr stays 0 and Run then
                    // sees the stop.
                    stopEvent.WaitOne(((CommandInfoDelay)command).delay);
                    break;
            }
            command.m_hr = hr;
            return hr;
        }

        /// <summary>
        /// One transfer, read or write as the read bit of its last byte says, with a stop if its stop bit is set.
        /// </summary>
        private int ExecuteI2C(CommandInfoI2C command, out string error)
        {
            // Close leaves the read bit on every byte of a reading transfer and the stop bit on
            // the last entry, so the last entry decides both.
            int last = command.dataIn[command.dataIn.Count - 1].mode;
            bool stop = (last & (int)enumMode.Stop) != 0;
            object result;
            int hr;

            // The read count is the number of placeholder bytes, so a transfer without bytes reads
            // zero.
            if ((last & (int)enumMode.Read) != 0)
                hr = pp.I2C_ReadData((byte)command.Address, DataLength(command), stop, out result, out error);
            else
            {
                List<byte> data = new List<byte>();
                foreach (dataInSettings d in command.dataIn)
                    data.AddRange(d.dataIn);
                hr = pp.I2C_SendData((byte)command.Address, data.ToArray(), stop, out result, out error);
            }
            // On failure dataOut keeps its previous contents.
            if (hr >= 0)
                command.dataOut = (byte[])result;
            return hr;
        }

        #endregion
    }
}
