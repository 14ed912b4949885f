using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using I2C_ScriptEngine;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using USBtoI2C;
using Xunit;
using static BridgeControlPanel.Tests.MainFormHarness;

namespace BridgeControlPanel.Tests
{
    /// <summary>
    /// The chart and the export dialog, through the main window, on data a Repeat collected from the stand-in bus.
    /// </summary>
    [Collection("MainForm")]
    public class ChartExportJobTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Makes Var8 (red) and Var9 (blue) active as the settings dialog does, writes a saw-tooth into slave 50
        /// and repeats `r 50 @1Var8 @0Var8 @1Var9 @0Var9 p` the given number of passes. The values of pass n
        /// (from 1) are Var8 = (b0 << 8) + b1 and Var9 = (b2 << 8) + b3, byte k being 37 k mod 256 (k = 4 n - 4 ..).
        /// </summary>
        private static void Collect(MainFormHarness app, int passes, int scroll = 0)
        {
            // VarSettings is 0-based, so entries 7 and 8 are Var8 and Var9.
            ConfigData vars = app.Get<ConfigData>("g_VarStruct");
            vars.VarSettings[7].Active = true;
            vars.VarSettings[7].Color = "Red";
            vars.VarSettings[8].Active = true;
            vars.VarSettings[8].Color = "Blue";
            vars.ChartSettingsStruct.Scroll = scroll;
            // The index table is rebuilt after the Active flags change and before the window loads
            // the settings.
            vars.CreateIndexTable();
            app.Form.actLoadVars();
            app.ConnectAndPower();
            CScriptEngine engine = app.Get<CScriptEngine>("ScriptEngine");
            // Writes the 4 × passes saw-tooth bytes from offset 00. For 3 passes that is 12 bytes:
            // 00 25 4A 6F and so on, 37 being 0x25.
            app.TypeScript("w 50 00 " + string.Join(" ", Enumerable.Range(0, 4 * passes).Select(k => (k * 37 % 256).ToString("X2"))) + " p");
            app.Click("buttonSend_Click");
            Assert.True(app.WaitUntil(() => !engine.IsBusy()));
            // Points the slave back at offset 00. The repeated read then starts at byte 0, and
            // each pass goes on where the last one stopped.
            app.TypeScript("w 50 00 p");
            app.Click("buttonSend_Click");
            Assert.True(app.WaitUntil(() => !engine.IsBusy()));
            app.TypeScript("r 50 @1Var8 @0Var8 @1Var9 @0Var9 p");
            app.Get<NumericUpDown>("numericUpDownRepeatCount").Value = passes;
            app.Answer(() => app.Click("buttonRepeat_Click"));
            Assert.True(app.WaitUntil(() => !engine.IsBusy()));
            // Gives the chart and table time to take in the last pass.
            app.Pump(100);
        }

        /// <summary>
        /// Opens the export dialog by the main window's handler, runs work in it (from its message loop, so
        /// that the dialogs it opens are answered), then closes it; rethrows what work threw.
        /// </summary>
        private static void InExportDialog(MainFormHarness app, string opener, Action<ExportDialog> work)
        {
            bool started = false;
            Exception error = null;
            app.Answer(() => app.Click(opener), open =>
            {
                ExportDialog dialog = open as ExportDialog;
                if (dialog == null || started)
                    return;
                started = true;
                // Posted rather than run here, so work runs from the dialog's own message loop and
                // the dialogs it opens reach the handler too.
                dialog.BeginInvoke((Action)delegate
                {
                    try { work(dialog); }
                    catch (Exception e) { error = e is TargetInvocationException ? e.InnerException : e; }
                    // The dialog is closed even when work failed, so the opener returns. The error
                    // is then rethrown with its own stack trace.
                    dialog.Close();
                });
            });
            Assert.True(started);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Runs press, which opens the file dialog files, and answers it with a file of that name in a new
        /// folder, which the dialog is made to show. Under Mono the dialog can deadlock when it closes while it
        /// makes thumbnails of the pictures in the folder it shows, and its folder listing thread fails
        /// (BeginInvoke on a window gone) when it closes too soon or moves to the typed file's folder.
        /// </summary>
        private static string SaveAs(MainFormHarness app, FileDialog files, string name, Action press)
        {
            string path = MainFormHarness.TempFile(name);
            // The name and folder are set before the dialog opens, so it shows the new folder and
            // not the previous one.
            files.FileName = path;
            files.InitialDirectory = Path.GetDirectoryName(path);
            bool clicked = false;
            app.Answer(press, open =>
            {
                // Only the first form other than the export dialog is answered, as the file
                // dialog.
                if (open is ExportDialog || clicked)
                    return;
                clicked = true;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(files)).Text = path;
                Button save = (Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(files);
                // Posted so the click runs from the file dialog's loop once it is showing.
                open.BeginInvoke((Action)save.PerformClick);
            });
            return path;
        }

        private static string SaveAs(MainFormHarness app, ExportDialog dialog, string name)
        {
            return SaveAs(app, Field<SaveFileDialog>(dialog, "saveExportDialog"), name, () => Click(dialog, "buttonSave_Click"));
        }

        /// <summary>Reads a saved picture and deletes it (no picture is left for a file dialog to show).</summary>
        private static Bitmap ReadPicture(string path)
        {
            // Loaded from a copy in memory, so the file is not held open and can be deleted at
            // once.
            Bitmap bmp = new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
            File.Delete(path);
            return bmp;
        }

        private static int Shades(Chart.Chart chart)
        {
            Bitmap bmp = null;
            chart.DrawToBitmap(300, 150, ref bmp);
            // Counts the distinct colours over the 300 × 150 rendering.
            return Enumerable.Range(0, 300 * 150).Select(i => bmp.GetPixel(i % 300, i / 300).ToArgb()).Distinct().Count();
        }

        private static bool HasColour(Bitmap bmp, Color color)
        {
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                        return true;
            return false;
        }

        [Fact]
        public void ChartShowsTheLastPointsSmoothsSavesCopiesAndClearsTheWaveform()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                Collect(app, 15, scroll: 10);
                Chart.Chart chart = app.Get<Chart.Chart>("chart");
                DataGridView table = app.Get<DataGridView>("dgvCollector");
                // Scroll 10 keeps only the last 10 of the 15 passes.
                Assert.Equal(10, chart.GetPointCountMax());
                Assert.Equal(10, table.Rows.Count);
                // Pass 15 reads bytes 56 and 57. 2072 mod 256 = 24 and 2109 mod 256 = 61, giving
                // 24 × 256 + 61 = 6205.
                Assert.Equal("6205", table.Rows[9].Cells[1].Value.ToString()); // Var8 of pass 15

                // High quality draws anti-aliased: more shades
                app.Get<RadioButton>("rbHight").Checked = true;
                int smooth = Shades(chart);
                app.Get<RadioButton>("rbNormal").Checked = true;
                Assert.True(smooth > 2 * Shades(chart));

                // the .emf choice runs; the Windows API stand-in writes no metafile
                SaveFileDialog saveWave = app.Get<SaveFileDialog>("saveWaveDialog");
                // FilterIndex is 1-based: 3 picks .emf, and the 1 below picks .bmp.
                saveWave.FilterIndex = 3;
                SaveAs(app, saveWave, "wave.emf", () => app.Click("saveWaveformToolStripMenuItem_Click"));
                saveWave.FilterIndex = 1;
                using (Bitmap saved = ReadPicture(SaveAs(app, saveWave, "wave.bmp", () => app.Click("saveWaveformToolStripMenuItem_Click"))))
                {
                    Assert.Equal(chart.Size, saved.Size);
                    // Both series colours must reach the saved picture.
                    Assert.True(HasColour(saved, Color.Red) && HasColour(saved, Color.Blue));
                }

                // Mono announces the image on the clipboard but does not hand it back (GetImage is null)
                Clipboard.Clear();
                app.Click("copyWaveformToolStripMenuItem_Click");
                Assert.True(Clipboard.ContainsImage());

                app.Click("clearWaveformToolStripMenuItem_Click");
                // Clear empties both the chart and the table.
                Assert.Equal(0, chart.GetPointCountMax());
                Assert.Equal(0, table.Rows.Count);
            }
        }

        [Fact]
        public void ExportDialogSavesThePictureAndTheDataAndSendsThem()
        {
            // Send leaves its mail as a mail-*.txt file in this folder, which is read below.
            string outbox = Path.GetDirectoryName(MainFormHarness.TempFile("mail"));
            Environment.SetEnvironmentVariable("BRIDGE_MAIL_OUTBOX", outbox);
            using (MainFormHarness app = new MainFormHarness())
            {
                Collect(app, 3);
                string chartBmp = null, smallBmp = null, greyBmp = null, text = null, excel = null;
                // Chart > Save Other opens the dialog at the chart's size, as the tool bar button does
                InExportDialog(app, "saveOtherToolStripMenuItem_Click", dialog =>
                {
                    // The first save is at the size the dialog opens with, the chart's.
                    chartBmp = SaveAs(app, dialog, "chart.bmp");
                    Field<ComboBox>(dialog, "comboBoxColor").SelectedIndex = 2;
                    // 400 × 200 with colour choice 2; the file is checked for 4bpp below.
                    Field<NumericUpDown>(dialog, "numericUpDownWidth").Value = 400;
                    Field<NumericUpDown>(dialog, "numericUpDownHeight").Value = 200;
                    smallBmp = SaveAs(app, dialog, "small.bmp");
                    // Monochrome gives an 8bpp palette of greys only.
                    Field<CheckBox>(dialog, "checkBoxMonochrome").Checked = true;
                    greyBmp = SaveAs(app, dialog, "grey.bmp");
                    Clipboard.Clear();
                    Click(dialog, "buttonCopy_Click");
                    Assert.True(Clipboard.ContainsImage());

                    Field<TabControl>(dialog, "tabControlExportDialog").SelectedIndex = 1;
                    Field<CheckBox>(dialog, "checkBoxHeader").Checked = true;
                    text = SaveAs(app, dialog, "data.txt");
                    // Send writes the data to Chart.txt in the user path and attaches it.
                    Click(dialog, "buttonSend_Click");
                    Field<RadioButton>(dialog, "radioButtonExcel").Checked = true;
                    excel = SaveAs(app, dialog, "data.xls");
                });

                using (Bitmap bmp = ReadPicture(chartBmp))
                    Assert.Equal(app.Get<Chart.Chart>("chart").Size, bmp.Size);
                using (Bitmap bmp = ReadPicture(smallBmp))
                    Assert.Equal(Tuple.Create(new Size(400, 200), PixelFormat.Format4bppIndexed), Tuple.Create(bmp.Size, bmp.PixelFormat));
                using (Bitmap bmp = ReadPicture(greyBmp))
                    Assert.True(bmp.PixelFormat == PixelFormat.Format8bppIndexed && bmp.Palette.Entries.All(c => c.R == c.G && c.G == c.B));

                // Pass 1 reads bytes 0..3 = 0, 37, 74, 111, so Var8 = 37 and Var9 = 74 × 256 + 111
                // = 19055. Pass 3 reads 40, 77, 114, 151, so Var8 = 40 × 256 + 77 = 10317.
                string table = "X Var8 Var9\n1 37 19055\n2 38073 56835\n3 10317 29335".Replace("\n", Environment.NewLine);
                Assert.Equal(table, File.ReadAllText(text));
                string attachment = PersistantData.GetCurrentUserPath() + "Chart.txt";
                Assert.Equal(table, File.ReadAllText(attachment));
                Assert.Contains("Attachment: " + attachment + "\n", File.ReadAllText(Directory.GetFiles(outbox, "mail-*.txt").Single()));

                using (FileStream fs = File.OpenRead(excel))
                {
                    ISheet sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                    Assert.Equal(new[] { "X", "Var8", "Var9" }, sheet.GetRow(0).Cells.Select(c => c.StringCellValue));
                    // Row 0 is the header, so row 3 is pass 3.
                    Assert.Equal(new double[] { 3, 10317, 29335 }, sheet.GetRow(3).Cells.Select(c => c.NumericCellValue));
                }
            }
        }

        [Fact]
        public void DataIsCopiedWithTheDelimiterQuotesHeaderIndexAndSeriesChosenAsTextXmlOrHtml()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                Collect(app, 2);
                // delimiter: Space, Tab, Comma, Colon, Custom (its character in Custom); series 0 is (all)
                var cases = new[]
                {
                    new { Format = "Text", Delimiter = 0, Custom = "", Quote = "", Header = false, Index = false, Series = 0, Copied = "1 37 19055\n2 38073 56835" },
                    new { Format = "Text", Delimiter = 1, Custom = "", Quote = "", Header = true, Index = true, Series = 0, Copied = "Index\tX\tVar8\tVar9\n0\t1\t37\t19055\n1\t2\t38073\t56835" },
                    new { Format = "Text", Delimiter = 2, Custom = "", Quote = "'", Header = true, Index = false, Series = 0, Copied = "'X','Var8','Var9'\n1,37,19055\n2,38073,56835" },
                    new { Format = "Text", Delimiter = 4, Custom = "|", Quote = "", Header = false, Index = true, Series = 2, Copied = "0|1|19055\n1|2|56835" },
                    new { Format = "XML", Delimiter = 0, Custom = "", Quote = "", Header = false, Index = false, Series = 0, Copied =
                        "<?xml version=\"1.0\"?><chart>" +
                        "<series title=\"Var8\" color=\"#FF0000\"><points count=\"2\"><point X=\"1\" Y=\"37\" /><point X=\"2\" Y=\"38073\" /></points></series>" +
                        "<series title=\"Var9\" color=\"#0000FF\"><points count=\"2\"><point X=\"1\" Y=\"19055\" /><point X=\"2\" Y=\"56835\" /></points></series></chart>" },
                    new { Format = "HTMLTable", Delimiter = 0, Custom = "", Quote = "", Header = false, Index = false, Series = 2, Copied =
                        "<table border=\"1\"><tr><td>X</td><td>Var9</td></tr><tr><td>1</td><td>19055</td></tr><tr><td>2</td><td>56835</td></tr></table>" },
                };
                // Series 2 is Var9 alone. Index counts from 0 while X counts passes from 1. The
                // XML colours are the Red and Blue set in Collect.
                InExportDialog(app, "toolStripButtonExportCollectedData_Click", dialog =>
                {
                    Field<TabControl>(dialog, "tabControlExportDialog").SelectedIndex = 1;
                    foreach (var c in cases)
                    {
                        Field<RadioButton>(dialog, "radioButton" + c.Format).Checked = true;
                        Field<ComboBox>(dialog, "comboBoxDelimiter").SelectedIndex = c.Delimiter;
                        // The custom delimiter and quote are set on every round, so a case never
                        // inherits them from the one before.
                        Field<TextBox>(dialog, "textBox1").Text = c.Custom;
                        Field<TextBox>(dialog, "textBox2").Text = c.Quote;
                        Field<CheckBox>(dialog, "checkBoxHeader").Checked = c.Header;
                        Field<CheckBox>(dialog, "checkBoxPointIndex").Checked = c.Index;
                        Field<ComboBox>(dialog, "comboBoxSeries").SelectedIndex = c.Series;
                        Click(dialog, "buttonCopy_Click");
                        // The copied text uses the platform newline.
                        Assert.Equal(c.Copied.Replace("\n", Environment.NewLine), Clipboard.GetText());
                    }
                });
            }
        }
    }
}
