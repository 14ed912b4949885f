/*
 * Tests the I2C script engine from lexing through to a threaded run on a bridge. Engine() wires a
 * fresh CScriptEngine to a variable set where only Var8 is active, a RecordingLog and an optional
 * bridge. GetPreparsedInfo compiles a script into CmdInfo records and gives back its result
 * straight away. RunScript reports each executed command through AppendCommand and the end of the
 * run through ExecutionDone, which sets the log's Done event. Tests that run a script wait on Done
 * before checking what was recorded, and reset it before a second run on the same log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using I2C_ScriptEngine;
using PP_COM_Wrapper;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    public class ScriptEngineTests
    {
        /// <summary>
        /// Collects what a run reports; can stop the engine from inside AppendCommand.
        /// </summary>
        private class RecordingLog : ILog
        {
            public readonly List<CmdInfo> Commands = new List<CmdInfo>();
            /// <summary>
            /// Set by ExecutionDone at the end of a run; tests wait on it with a 5000 ms limit
            /// rather than trusting RunScript's return.
            /// </summary>
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            /// <summary>
            /// Starts at 1, a code no finished run here reports (they end with 0 or a negative
            /// value), so a check for 0 cannot pass before ExecutionDone has set it.
            /// </summary>
            public int Hr = 1;
            public string Error;
            /// <summary>
            /// Called after the command is added to Commands, so a callback can count recorded
            /// commands and call Stop at a chosen one.
            /// </summary>
            public Action<RecordingLog> OnCommand;

            public void AppendCommand(CmdInfo cmdInfo)
            {
                CmdInfo copy = null;
                cmdInfo.Clone(ref copy);
                Commands.Add(copy);
                if (OnCommand != null)
                    OnCommand(this);
            }

            public void AppendError(int hr, string str)
            {
            }

            public void ExecutionDone(int hr, string strError)
            {
                Hr = hr;
                Error = strError;
                Done.Set();
            }
        }

        private static ConfigData Variables()
        {
            ConfigData cfg = new ConfigData();
            cfg.VarSettings[7].Active = true;       // Var8, an int
            return cfg;
        }

        /// <summary>
        /// Compile-only tests leave pp null; the run tests pass the bridge built by Bridge().
        /// </summary>
        private static CScriptEngine Engine(RecordingLog log, PSoCProgrammerCOM_ObjectClass pp = null)
        {
            CScriptEngine engine = new CScriptEngine();
            engine.SetVariables(Variables());
            engine.SetLog(log);
            engine.SetPPCOM(pp);
            return engine;
        }

        /// <summary>
        /// A stand-in bridge with slave 50 on its bus, port open, power on.
        /// </summary>
        private static PSoCProgrammerCOM_ObjectClass Bridge()
        {
            // A unique name per call keeps tests that build bridges from sharing one bus file.
            string bus = Path.Combine(Path.GetTempPath(), "engine-bus-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(bus, "bridge Test/1\nslave 50\n");
            // The variable is set only around the constructor and then put back to its previous
            // value, possibly null, for the rest of the process.
            string previous = Environment.GetEnvironmentVariable("BRIDGE_BUS_FILE");
            Environment.SetEnvironmentVariable("BRIDGE_BUS_FILE", bus);
            PSoCProgrammerCOM_ObjectClass pp = new PSoCProgrammerCOM_ObjectClass();
            Environment.SetEnvironmentVariable("BRIDGE_BUS_FILE", previous);
            string error;
            // Both calls return a negative code on failure, so a bridge that did not open fails
            // the test here rather than inside a later run.
            Assert.True(pp.OpenPort("Test/1", out error) >= 0);
            Assert.True(pp.PowerOn(out error) >= 0);
            return pp;
        }

        [Fact]
        public void LexerClassifiesEachTokenAndSyntaxMarksTheFirstError()
        {
            CLexemTable table = new CLexemTable();
            CLexemAnalizer lexer = new CLexemAnalizer(table);
            // The 3 becomes every lexem's LNumber. The comma splits 0A from x as a space does,
            // while the spaces inside [Delay = 5] stay within one bracket lexem.
            lexer.SetCommandLine("W 50 0A,x @Var8 @1Var8 @2Var8 @nope zz 0g1 [Delay = 5] [vcc=3.3V] [speed=50k] [delay=x] [foo ; c", 3);
            lexer.StripCommand(Variables());

            // Hex bytes, x and references to an active variable come back as messages; @2Var8, an
            // unknown name, bad hex and malformed brackets are errors; everything from ; onward is
            // one comment lexem.
            LexemType K = LexemType.SCRIPT_KEY_WORD, M = LexemType.SCRIPT_MSG, E = LexemType.SCRIPT_ERROR;
            Assert.Equal(new[] { "W", "50", "0A", "x", "@Var8", "@1Var8", "@2Var8", "@nope", "zz", "0g1",
                "[Delay = 5]", "[vcc=3.3V]", "[speed=50k]", "[delay=x]", "[foo", "; c" }, table.LexemTable.Select(l => l.LexName));
            Assert.Equal(new[] { K, M, M, M, M, M, E, E, E, E, K, K, K, E, E, LexemType.SCRIPT_COMMENT },
                table.LexemTable.Select(l => l.LexType).ToArray());
            Lexem bracket = table.LexemTable[10];
            // Positions are zero-based within the line with an exclusive end: [Delay = 5] starts
            // at 43 and is 11 characters long, so it ends at 54.
            Assert.Equal(new[] { 3, 43, 54 }, new[] { bracket.LNumber, bracket.St_Pos, bracket.End_Pos });

            new CSyntaxAnalizer(table).AnalizeCommand();
            // x after a write address is the first error (@2Var8, past an int's two bytes, would be the next)
            Assert.Equal(new[] { "x" }, table.LexemTable.Where(l => l.Syntax_Status == K).Select(l => l.LexName));
            int start = 0, end = 0;
            // Both values are the line number 3 passed to SetCommandLine.
            Assert.True(table.GetCurrentLinePos(ref start, ref end));
            Assert.Equal(new[] { 3, 3 }, new[] { start, end });
        }

        [Theory]
        [InlineData("w 50 zz p", 1, 6)]                     // bad hex
        [InlineData("; head\nw 50 00\n 11 0g1 p", 3, 5)]    // in the second line of a command
        [InlineData("r 50 @nope p", 1, 6)]                  // not an active variable
        [InlineData("[delay=10]\n[speed=10K]", 2, 1)]       // bad bracket command
        [InlineData("r 50 00 p", 1, 6)]                     // a hex byte in a read
        [InlineData("w 80 00 p", 1, 3)]                     // not a 7-bit address
        [InlineData("w 50 00\n; note\n11 p", 3, 1)]        // a comment line ends the command
        [InlineData("w p", 1, 3)]                           // no address
        public void SyntaxErrorGivesTheFirstBadLexem(string script, int row, int col)
        {
            List<CmdInfo> commands = null;
            RunResult rr = Engine(new RecordingLog()).GetPreparsedInfo(script, ref commands);
            // -2 means there is nothing to run (see the comment-only script below), so a syntax
            // error has to give some other negative code.
            Assert.True(rr.result < 0 && rr.result != -2);
            // RowPos and ColPos are one-based: in w 50 zz p, zz starts at index 5, so it is column
            // 6.
            Assert.Equal(new[] { row, col }, new[] { rr.RowPos, rr.ColPos });
        }

        [Fact]
        public void CompileBuildsTheRecordsAndReportsEachLine()
        {
            CScriptEngine engine = Engine(new RecordingLog());
            List<int> lines = new List<int>();
            engine.OnLineCompiled += (total, line, cancel) => lines.Add(total * 100 + line);
            List<CmdInfo> commands = null;

            // The first write continues onto the second line until p. The third line holds a write
            // with no p followed by a read. The fourth holds an s command and then a bracket
            // delay.
            RunResult rr = engine.GetPreparsedInfo("w 50 00 ; set pointer\n 11 22 p\nw 50 00 r 50 @1Var8 @0Var8 p\ns A1 x [delay=5]\r\n", ref commands);

            Assert.Equal(0, rr.result);
            Assert.Equal(new[] { 500, 501, 502, 503, 504, 505 }, lines);
            Assert.Equal(new[] { "w", "w", "r", "s" }, commands.Take(4).Select(c => ((CommandInfoI2C)c).Mode));
            Assert.Equal(new[] { 0x50, 0x50, 0x50, 0x50 }, commands.Take(4).Select(c => ((CommandInfoI2C)c).Address));
            // start on the first byte, stop on the last; 1 is the read bit; a command without p has no stop
            Assert.Equal(new[] { 2, 0, 8 }, ((CommandInfoI2C)commands[0]).dataIn.Select(d => d.mode));
            // dataIn holds only the bytes after the address; the address itself is kept in
            // Address.
            Assert.Equal(new byte[] { 0, 0x11, 0x22 }, ((CommandInfoI2C)commands[0]).dataIn.SelectMany(d => d.dataIn));
            // The write w 50 00 has no p, so its single entry is marked start only, 2.
            Assert.Equal(new[] { 2 }, ((CommandInfoI2C)commands[1]).dataIn.Select(d => d.mode));
            // With 1 as the read bit, the read's two entries are 3, start plus read, and 9, stop
            // plus read.
            Assert.Equal(new[] { 3, 9 }, ((CommandInfoI2C)commands[2]).dataIn.Select(d => d.mode));
            Assert.Equal(new[] { 3 }, ((CommandInfoI2C)commands[3]).dataIn.Select(d => d.mode));
            CommandInfoI2C read = (CommandInfoI2C)commands[2];
            // Each reference records the variable index (7 for Var8), the byte chosen by the digit
            // after @, and its position, 1 and 2 here.
            Assert.Equal(new[] { "7:1@1", "7:0@2" }, read.VarParams.Select(v => v.VarIndex + ":" + v.ByteIndex + "@" + v.VarPos));
            Assert.Equal(new[] { 7 }, read.ListOfActiveVars);
            // dataOut has one entry more than the two bytes read; in the run test below, that
            // first entry answers the address.
            Assert.Equal(3, read.dataOut.Length);
            Assert.Equal(5, ((CommandInfoDelay)commands[4]).delay);
            Assert.Equal(new[] { true, false, true, false, true }, commands.Select(c => c.NewLine));

            // A script of only comments and blank lines compiles to nothing and returns -2.
            Assert.Equal(-2, engine.GetPreparsedInfo("  ; only a comment\n\n", ref commands).result);
        }

        [Fact]
        public void RunReportsWhatTheBusAnswered()
        {
            PSoCProgrammerCOM_ObjectClass pp = Bridge();
            RecordingLog log = new RecordingLog();
            CScriptEngine engine = Engine(log, pp);

            // Repeat count 1 runs the script once. The third line addresses 33, which is not among
            // the bridge's slaves.
            RunResult rr = engine.RunScript("[speed=400K] w 50 00 11 22 p\nw 50 00 r 50 x x p\nw 33 00 p", 1, 0);

            Assert.Equal(0, rr.result);
            Assert.True(log.Done.WaitOne(5000));
            Assert.Equal(0, log.Hr);
            List<byte[]> outs = log.Commands.OfType<CommandInfoI2C>().Select(c => c.dataOut).ToList();
            // There is one entry per byte sent, address first. All four bytes of w 50 00 11 22 are
            // answered with 1.
            Assert.Equal(new byte[] { 1, 1, 1, 1 }, outs[0]);
            Assert.Equal(new byte[] { 1, 1 }, outs[1]);
            // The read gets 1 for the address, then 11 and 22, which the first command wrote at
            // pointer 00.
            Assert.Equal(new byte[] { 1, 0x11, 0x22 }, outs[2]);
            // Slave 33 is absent, so neither of its bytes is answered, giving 0 for each.
            Assert.Equal(new byte[] { 0, 0 }, outs[3]);
            Assert.Equal(new[] { false, true, false, true, true }, log.Commands.Select(c => c.NewLine));
            enumI2Cspeed speed;
            string error;
            pp.I2C_GetSpeed(out speed, out error);
            Assert.Equal(enumI2Cspeed.I2C_400K, speed);

            // a bridge failure ends the run with its error text
            pp.ClosePort(out error);
            // Done is a manual-reset event still set from the first run; without this Reset,
            // WaitOne would return at once.
            log.Done.Reset();
            engine.RunScript("w 50 00 p", 1, 0);
            Assert.True(log.Done.WaitOne(5000));
            // -100 belongs to Stop, so a failure inside the bridge must end with a different
            // negative code and put its text in Error.
            Assert.True(log.Hr < 0 && log.Hr != -100);
            Assert.Equal("No port is open", log.Error);
        }

        [Fact]
        public void StopEndsTheRunWithMinus100()
        {
            PSoCProgrammerCOM_ObjectClass pp = Bridge();
            RecordingLog log = new RecordingLog();
            CScriptEngine engine = Engine(log, pp);

            // repeat 0 runs until Stop; a second run is refused meanwhile; a pass count is the time stamp
            log.OnCommand = l => { if (l.Commands.Count == 3) engine.Stop(); };
            // Repeat 0 keeps making passes; the callback set just above calls Stop when the third
            // command has been recorded.
            Assert.Equal(0, engine.RunScript("r 50 x p", 0, 20).result);
            // While the first run is busy, RunCommands refuses a second list and returns false.
            Assert.False(engine.RunCommands(new List<CmdInfo>(), 1, 0));
            Assert.True(log.Done.WaitOne(5000));
            Assert.Equal(-100, log.Hr);
            Assert.Equal(new long[] { 1, 2, 3 }, log.Commands.Select(c => c.timeStamp));

            // a Stop from inside AppendCommand of the last command still ends with -100
            log.Commands.Clear();
            log.Done.Reset();
            // Stop is called while the only command of a single pass is reported, so no pass is
            // left to skip, yet the end code is still -100.
            log.OnCommand = l => engine.Stop();
            engine.RunScript("w 50 00 p", 1, 0);
            Assert.True(log.Done.WaitOne(5000));
            Assert.Equal(-100, log.Hr);
            Assert.Single(log.Commands);
        }
    }
}
