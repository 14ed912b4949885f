/*
 * Drives the main window through MainFormHarness on a connected, powered bridge. It checks the
 * output echo, the collector table and chart, the burst file and the refusal messages. Send
 * returns only the text the output box gained during one Send click. Idle reads the form's private
 * script engine, so tests can poll for the end of a Repeat or ToFile run before checking results.
 */
using System.IO;
using System.Windows.Forms;
using I2C_ScriptEngine;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    /// <summary>
    /// Send, Repeat and To file, through the main window on the stand-in bridge (slaves 08 and 50).
    /// </summary>
    [Collection("MainForm")]
    public class ScriptJobTests
    {
        private static string Send(MainFormHarness app, string script)
        {
            app.TypeScript(script);
            app.Input.Select(0, 0);
            // Only the text after this length is returned, so echoes of earlier sends in the same
            // window are left out.
            int before = app.Output.TextLength;
            app.Answer(() => app.Click("buttonSend_Click"));
            return app.Output.Text.Substring(before);
        }

        private static bool Idle(MainFormHarness app)
        {
            return !app.Get<CScriptEngine>("ScriptEngine").IsBusy();
        }

        private static void ActivateVar8(MainFormHarness app)
        {
            ConfigData vars = app.Get<ConfigData>("g_VarStruct");
            vars.VarSettings[7].Active = true;
            // The index table is rebuilt after the change, and actLoadVars makes the form take up
            // the new set, so the @Var8 references in the next script compile.
            vars.CreateIndexTable();
            app.Form.actLoadVars();
        }

        [Fact]
        public void SendWritesReadsWithARepeatedStartAndShowsANack()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                // In the echo, + follows a byte the slave acknowledged; slave 50 acknowledges each
                // byte.
                Assert.Contains("w 50+ 00+ 11+ 22+ p", Send(app, "w 50 00 11 22 p"));
                // The read shows 11 and 22, which the previous send wrote at pointer 00.
                Assert.Contains("w 50+ 00+ r 50+ 11+ 22+ p", Send(app, "w 50 00 r 50 x x p"));
                // 33 is neither 08 nor 50, so both of its bytes are marked with -.
                Assert.Contains("w 33- 00- p", Send(app, "w 33 00 p"));
            }
        }

        [Fact]
        public void SendRunsBracketCommandsAndMovesTheirControls()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                string echo = Send(app, "[delay=5] [speed=400K] [vcc=3.3]");
                // Bracket commands are echoed in upper case, and the voltage gains its V.
                Assert.Contains("[DELAY=5][SPEED=400K][VCC=3.3V]", echo);
                Assert.True(app.Get<ToolStripMenuItem>("IICSpeed400KToolStripMenuItem").Checked);
                Assert.True(app.Get<RadioButton>("radioButton33V").Checked);
            }
        }

        [Fact]
        public void SendReportsTheFirstSyntaxErrorWithItsLineAndPosition()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                app.TypeScript("; first line\nw 50 zz p");
                app.Input.SelectAll();
                app.Answer(() => app.Click("buttonSend_Click"));
                Assert.Equal(new[] { "Script has syntax error!\r\nFirst error: [Line=2:Position=6]" }, app.Messages);
            }
        }

        [Fact]
        public void RepeatAddsARowAndAPointPerPassAndCountZeroRunsUntilStop()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                ActivateVar8(app);
                // Puts 12 34 at pointer 00, so reading Var8 high byte then low byte gives 0x1234.
                Send(app, "w 50 00 12 34 p");
                app.Get<NumericUpDown>("numericUpDownRepeatCount").Value = 5;
                app.TypeScript("w 50 00 p r 50 @1Var8 @0Var8 p");
                app.Answer(() => app.Click("buttonRepeat_Click"));
                Assert.True(app.WaitUntil(() => Idle(app)));
                // Pumping messages for 300 ms gives the form time to show the last pass before the
                // checks.
                app.Pump(300);

                DataGridView table = app.Get<DataGridView>("dgvCollector");
                Assert.Equal(5, table.Rows.Count);
                // Cells[1] is the Var8 column, and 0x1234 is 4660 in decimal; row 4 is the fifth
                // pass.
                Assert.Equal("4660", table.Rows[4].Cells[1].Value.ToString());
                Assert.Equal(5, app.Get<Chart.Chart>("chart").GetPointCountMax());
                Assert.StartsWith("Ct=10 Rate=", app.Status("toolStripStatusLabelInfo"));

                app.Get<NumericUpDown>("numericUpDownRepeatCount").Value = 0;
                // Count 0 repeats until Stop, so the engine must still be busy after 500 ms.
                app.Answer(() => app.Click("buttonRepeat_Click"));
                app.Pump(500);
                Assert.False(Idle(app));
                app.Click("buttonStop_Click");
                Assert.True(app.WaitUntil(() => Idle(app)));
                // The open-ended run added points beyond the five from the first Repeat.
                Assert.True(app.Get<Chart.Chart>("chart").GetPointCountMax() > 5);
            }
        }

        [Fact]
        public void ToFileCollectsTheReadsIntoTheBurstFileUntilStop()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                // Writes 01 02 03 04 at pointer 00; the next send sets the pointer back to 00 for
                // the ToFile read.
                Send(app, "w 50 00 01 02 03 04 p");
                Send(app, "w 50 00 p");
                string burst = MainFormHarness.TempFile("burst.txt");
                app.AnswerFileDialog(app.Get<SaveFileDialog>("saveBurstFileNameDialog"), burst, () => app.Click("buttonFName_Click"));

                app.TypeScript("w 50 00 p r 50 x x x x p");
                app.Input.SelectAll();
                app.Answer(() => app.Click("buttonToFile_Click"));
                app.Pump(500);
                app.Click("buttonStop_Click");
                Assert.True(app.WaitUntil(() => Idle(app)));
                app.Pump(300);

                string[] lines = File.ReadAllLines(burst);
                Assert.NotEmpty(lines);
                // Each burst line is the slave address followed by the bytes read.
                Assert.Equal("50 01 02 03 04", lines[0]);
                Assert.Contains("01 02 03 04", app.Get<RichTextBox>("rtbDataCollector").Text);
            }
        }

        [Fact]
        public void ToFileWithoutAReadCommandRefusesToStart()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                app.TypeScript("w 50 00 p");
                app.Answer(() => app.Click("buttonToFile_Click"));
                // The script has no read, so ToFile shows this message instead of starting.
                Assert.Equal(new[] { "Can't start ToFile mode!\r\nIt should be single read command." }, app.Messages);
            }
        }
    }
}
