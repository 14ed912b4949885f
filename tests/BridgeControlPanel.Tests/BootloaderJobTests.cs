using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using I2C_ScriptEngine;
using PP_COM_Wrapper;
using USBtoI2C;
using Xunit;
using static BridgeControlPanel.Tests.MainFormHarness;

namespace BridgeControlPanel.Tests
{
    /// <summary>
    /// Bootloader files, the I2C Bootloader dialog, About and Help, through the main window on the stand-in bridge.
    /// </summary>
    [Collection("MainForm")]
    public class BootloaderJobTests
    {
        /// <summary>
        /// Used only to read the Form field shown_raised in the help test.
        /// </summary>
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Each record is FF38, then its index as four hex digits, then 0102. For records = 2 the
        /// lines are FF3800000102 and FF3800010102. Because each record carries its index, the
        /// abort test can read back which record was written last.
        /// </summary>
        private static string Dld(int records)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < records; i++)
                sb.Append("FF38").Append(i.ToString("X4")).Append("0102\r\n");
            return MainFormHarness.TempFile("boot.dld", sb.ToString());
        }

        /// <summary>
        /// Opens Tools > I2C Bootloader, picks the .dld through its File Name dialog, runs the steps on the
        /// dialog and closes it. Message boxes are answered, their texts land in app.Messages.
        /// </summary>
        private static void Bootloader(MainFormHarness app, string dld, Action<I2CBLForm> steps)
        {
            // Answer's handler can run for every form that opens. done makes sure only the first
            // I2CBLForm is handled, and the assertion after Answer fails if that dialog never
            // opened.
            bool done = false;
            app.Answer(() => app.Click("i2CBootLoaderToolStripMenuItem_Click"), open =>
            {
                I2CBLForm dialog = open as I2CBLForm;
                if (dialog == null || done)
                    return;
                done = true;
                // The bootloader file dialog is answered with the .dld path while the File Name
                // button's handler has it open.
                app.AnswerFileDialog(Field<OpenFileDialog>(dialog, "openBootloaderDialog"), dld,
                    () => Click(dialog, "buttonFName_Click"), form => form == dialog);
                try
                {
                    steps(dialog);
                }
                finally
                {
                    // Closing in finally ends the dialog's modal loop even when an assertion in
                    // steps throws, so Answer returns and the failure surfaces.
                    dialog.Close();
                }
            });
            Assert.True(done);
        }

        /// <summary>
        /// Clicks Download and waits for the end; the handler sees the dialog meanwhile.
        /// </summary>
        private static void Download(MainFormHarness app, I2CBLForm dialog, Action<Form> meanwhile = null)
        {
            // When meanwhile is null, forms that open during the download are not handled. Waiting
            // on enumSB, not on the label text, shows the run has ended.
            app.Answer(() => Click(dialog, "bDownload_Click"), meanwhile);
            Assert.True(app.WaitUntil(() => Field<enumStatusBar>(dialog, "enumSB") != enumStatusBar.BUSY));
        }

        private static string Status(I2CBLForm dialog)
        {
            // The result reads, for example, "SUCCEEDED PASS" or "Stopped FAIL".
            return Field<ToolStripStatusLabel>(dialog, "tsLabel").Text + " " + Field<enumStatusBar>(dialog, "enumSB");
        }

        [Fact]
        public void OpenBLFileLoadsATextScriptAndADldConvertedForTheAddressPicked()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                // One open dialog serves both kinds of file. A .txt is loaded verbatim, while a
                // .dld first asks for an address in an AddressForm and is then converted.
                OpenFileDialog files = app.Get<OpenFileDialog>("openBLfileDialog");
                app.AnswerFileDialog(files, MainFormHarness.TempFile("boot.txt", "w 50 00 01 p\nr 50 x p"),
                    () => app.Click("openI2CBLFileToolStripMenuItem_Click"));
                Assert.Equal("w 50 00 01 p\nr 50 x p", app.Input.Text);

                // Picks index 0x50 in the address list. The expected output shows this becomes
                // slave address 50 in each write. It returns true only for the AddressForm it
                // answered.
                Func<Form, bool> address50 = open =>
                {
                    if (!(open is AddressForm))
                        return false;
                    Field<ComboBox>(open, "cbAddress").SelectedIndex = 0x50;
                    Field<Button>(open, "buttonOk").PerformClick();
                    return true;
                };
                // The lowercase record ff3a02 comes out as "FF 3A 02", so bytes are split in pairs
                // and upper-cased.
                app.AnswerFileDialog(files, MainFormHarness.TempFile("boot.dld", "FF380001\r\nff3a02\r\n"),
                    () => app.Click("openI2CBLFileToolStripMenuItem_Click"), address50);
                Assert.Equal(new[] { "w 50 FF 38 00 01 p", "w 50 FF 3A 02 p" }, app.Input.Lines);
                // Selecting the first character checks that the loaded script is coloured.
                app.Input.Select(0, 1);
                Assert.Equal(Color.Blue.ToArgb(), app.Input.SelectionColor.ToArgb());
                Assert.Empty(app.Messages);

                app.AnswerFileDialog(files, MainFormHarness.TempFile("bad.dld", "FF38\r\nFF3G\r\n"),
                    () => app.Click("openI2CBLFileToolStripMenuItem_Click"), address50);
                Assert.Single(app.Messages);
                Assert.StartsWith("Line 2 ", app.Messages[0]);
                Assert.Equal(new[] { "w 50 FF 38 00 01 p", "w 50 FF 3A 02 p" }, app.Input.Lines);
            }
        }

        [Fact]
        public void BootloaderDownloadsEveryRecordToTheOneSlaveFoundAndPasses()
        {
            // With a single slave on the bus, Download picks it without asking.
            using (MainFormHarness app = new MainFormHarness("bridge " + MainFormHarness.Bridge + "\nslave 50\n"))
            {
                app.ConnectAndPower();
                Bootloader(app, Dld(20), dialog =>
                {
                    Download(app, dialog);
                    ProgressBar progress = Field<ProgressBar>(dialog, "pbDownload");
                    // The progress bar counts records, so 20 records give Maximum 20 and, at the
                    // end, Value 20.
                    Assert.Equal(20, progress.Maximum);
                    Assert.Equal(20, progress.Value);
                    Assert.Equal("SUCCEEDED PASS", Status(dialog));
                });
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void BootloaderAsksToChooseAmongTwoSlavesAndAnAbsentFixedAddressFails()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                Bootloader(app, Dld(3), dialog =>
                {
                    ComboBox address = Field<ComboBox>(dialog, "cbAddress");
                    // The default bus holds slaves 08 and 50. This first click only warns and
                    // fills the list, so no download starts and Download's wait is not used.
                    app.Answer(() => Click(dialog, "bDownload_Click"));
                    Assert.Equal(new[] { "More then one devices found!\r\nChoose device from the list." }, app.Messages);
                    Assert.Equal(new object[] { "08", "50" }, address.Items.Cast<object>());
                    address.SelectedIndex = 1;
                    Download(app, dialog);
                    Assert.Equal("SUCCEEDED PASS", Status(dialog));

                    // With rbOff checked, the index picked, 0x33, is used as the address. No slave
                    // answers there, so the run fails before any record counts.
                    Field<RadioButton>(dialog, "rbOff").Checked = true;
                    address.SelectedIndex = 0x33;
                    Download(app, dialog);
                    Assert.Equal("Device NACKed address byte FAIL", Status(dialog));
                    Assert.Equal(0, Field<ProgressBar>(dialog, "pbDownload").Value);
                });
            }
        }

        [Fact]
        public void AbortStopsADownload()
        {
            using (MainFormHarness app = new MainFormHarness("bridge " + MainFormHarness.Bridge + "\nslave 50\n"))
            {
                app.ConnectAndPower();
                // 2000 records keep the download running long enough for the handler to see
                // progress and press Abort mid-run.
                Bootloader(app, Dld(2000), dialog =>
                {
                    ProgressBar progress = Field<ProgressBar>(dialog, "pbDownload");
                    bool aborted = false;
                    Download(app, dialog, open =>
                    {
                        // aborted limits this to a single click, made once at least one record has
                        // been sent. During a run the Download button reads Abort.
                        if (open == dialog && !aborted && progress.Value > 0)
                        {
                            aborted = true;
                            Assert.Equal("Abort", Field<Button>(dialog, "bDownload").Text);
                            Click(dialog, "bDownload_Click");
                        }
                    });
                    Assert.True(aborted);
                    // Ending strictly between 1 and 1999 records shows the run neither finished
                    // nor stopped before it started.
                    Assert.InRange(progress.Value, 1, 1999);
                    Assert.NotEqual("SUCCEEDED", Field<ToolStripStatusLabel>(dialog, "tsLabel").Text);
                });
            }
        }

        [Fact]
        public void AbortBetweenTwoRecordsEndsStoppedWithTheRecordsSentSoFar()
        {
            using (MainFormHarness app = new MainFormHarness("bridge " + MainFormHarness.Bridge + "\nslave 50\n"))
            {
                app.ConnectAndPower();
                Bootloader(app, Dld(2000), dialog =>
                {
                    ProgressBar progress = Field<ProgressBar>(dialog, "pbDownload");
                    CScriptEngine engine = Field<CScriptEngine>(dialog, "ScriptEngine");
                    // -1 means abort is not scheduled yet, 0 means it is scheduled, and otherwise
                    // the value is the progress count at the click.
                    int records = -1;
                    // Abort is pressed once a record has ended: in the dialog's end of its run (the engine is
                    // past its last stop check) or after the run, before the next record starts.
                    Action abort = null;
                    abort = () =>
                    {
                        // While a record is still running outside _ExecutionDone, abort re-posts
                        // itself to the dialog's message queue. This repeats until it runs at a
                        // record boundary, so the count it records matches what was sent.
                        if (engine.IsActive() && !new System.Diagnostics.StackTrace().ToString().Contains("_ExecutionDone"))
                            dialog.BeginInvoke(abort);
                        else
                        {
                            records = progress.Value;
                            Click(dialog, "bDownload_Click");
                        }
                    };
                    Download(app, dialog, open =>
                    {
                        if (open == dialog && records == -1 && progress.Value > 0)
                        {
                            records = 0;
                            dialog.BeginInvoke(abort);
                        }
                    });
                    Assert.Equal("Stopped FAIL", Status(dialog));
                    Assert.InRange(records, 1, 1999);
                    // Progress equal to the count at the click means no record went out after
                    // Abort.
                    Assert.Equal(records, progress.Value);
                    PSoCProgrammerCOM_ObjectClass pp = Field<PSoCProgrammerCOM_ObjectClass>(dialog, "pp");
                    object data;
                    string error;
                    // Writes 0 and then reads from slave 0x50 through the dialog's own pp. The
                    // reply must hold 1 followed by the high and low bytes of records - 1, the
                    // index of the last record sent.
                    pp.I2C_SendData(0x50, new byte[] { 0 }, false, out data, out error);
                    pp.I2C_ReadData(0x50, 2, true, out data, out error);
                    Assert.Equal(new byte[] { 1, (byte)((records - 1) >> 8), (byte)(records - 1) }, data);
                });
            }
        }

        [Fact]
        public void AboutShowsTheBoxAndHelpContentsHandsTheHelpFileBesideTheProgramToTheViewer()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                string about = null;
                // The handler records the title of the box that opens and closes it, so Answer
                // returns.
                app.Answer(() => app.Click("aboutToolStripMenuItem_Click"), open =>
                {
                    about = open.Text;
                    open.Close();
                });
                Assert.Equal("About Bridge Control Panel", about);
            }

            // Help finds its file beside the entry assembly: here the program is started by its Main, as
            // a user starts it, and the viewer ($MONO_HELP_VIEWER) is a script that records its argument.
            string args = MainFormHarness.TempFile("viewer.args");
            // The viewer script writes the arguments it gets into the args file.
            string viewer = MainFormHarness.TempFile("viewer.sh", "#!/bin/sh\necho \"$@\" > '" + args + "'\n");
            // The script must be executable before it can run as the viewer.
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            // The timer ticks on the UI thread inside the message loop of ExecuteAssembly. Once
            // the main window has raised Shown, the timer stops, clicks Help Contents and closes
            // the window, which ends Main.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // the window once loaded (Mono raises Shown after Load)
                MainForm main = Application.OpenForms.OfType<MainForm>().FirstOrDefault(form =>
                    (bool)typeof(Form).GetField("shown_raised", Private).GetValue(form));
                if (main == null)
                    return;
                timer.Stop();
                Click(main, "helpContentsToolStripMenuItem_Click");
                main.Close();
            };
            try
            {
                timer.Start();
                // Blocks until the program's main window closes.
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(MainForm).Assembly.Location);
            }
            finally
            {
                timer.Dispose();
                // Cleared in finally so later tests do not start this viewer.
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
            }
            // The viewer runs as its own process, so this waits up to 100 × 20 ms = 2 s for its
            // file to appear.
            for (int i = 0; i < 100 && !File.Exists(args); i++)
                System.Threading.Thread.Sleep(20);
            // The path the viewer must receive is HelpFile.chm in the program's own folder, and
            // that file must exist.
            string help = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "HelpFile.chm");
            Assert.Equal(help, File.ReadAllText(args).Trim());
            Assert.True(File.Exists(help));
        }
    }
}
