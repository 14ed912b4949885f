/*
 * Drives the main window's settings through MainFormHarness. Values stored for the user before the
 * harness builds the form must reappear in its controls at start. Exit must write the port,
 * script, variables, splitter and chart quality back. The Data Settings dialog must apply, save,
 * load and refuse edits. Select, Type and DataSettings act on the grids and the modal dialog as a
 * user would. DataSettings runs its steps while the dialog is open, so values from the dialog are
 * captured into locals inside the steps and asserted only after it closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using USBtoI2C;
using Xunit;
using static BridgeControlPanel.Tests.MainFormHarness;

namespace BridgeControlPanel.Tests
{
    /// <summary>
    /// The settings jobs through the main window: what comes back at a start, what Exit keeps, and the
    /// Data Settings dialog. Each test starts with nothing kept for the user (see MainFormHarness.Dispose).
    /// </summary>
    [Collection("MainForm")]
    public class SettingsJobTests
    {
        /// <summary>Moves to a cell, which starts editing it (Mono's grid at times drops the first move).</summary>
        private static void Select(DataGridView grid, string column, int row)
        {
            // At most two tries; the loop stops as soon as CurrentCell is the wanted cell.
            for (int i = 0; i < 2 && grid.CurrentCell != grid.Rows[row].Cells[column]; i++)
                grid.CurrentCell = grid.Rows[row].Cells[column];
        }

        /// <summary>Types a cell's text and leaves the cell, as the user does.</summary>
        private static void Type(DataGridView grid, string column, int row, string text)
        {
            Select(grid, column, row);
            // BeginEdit(true) selects the cell's text, so the assignment replaces it. EndEdit then
            // commits it and runs the dialog's check, which may show a refusal.
            grid.BeginEdit(true);
            grid.EditingControl.Text = text;
            grid.EndEdit();
        }

        /// <summary>Opens Chart > Data Settings and runs the steps on the dialog once; they close it.</summary>
        private static void DataSettings(MainFormHarness app, Action<Form> steps)
        {
            bool done = false;
            app.Answer(() => app.Click("dataSettingsToolStripMenuItem_Click"), dialog =>
            {
                // The flag lets the steps run only on the first call of the handler; any later
                // call returns at once.
                if (done)
                    return;
                done = true;
                steps(dialog);
            });
        }

        [Fact]
        public void StartBringsBackThePortScriptVariablesSplitterAndChartQuality()
        {
            // Everything the form reads at start is stored before the harness builds the form.
            PersistantData.SetPort(MainFormHarness.Bridge);
            PersistantData.SetSplitterDistance(150);
            PersistantData.SetChartQuality("true");
            ConfigData vars = new ConfigData();
            vars.VarSettings[7].Active = true;
            vars.VarSettings[7].VariableName = "temp";
            vars.VarSettings[7].Color = "Red";
            // Var8 is stored renamed to temp and coloured Red, and the saved script refers to it
            // by the new name.
            VariablesPersistantData.SaveStructToFile(vars, VariablesPersistantData.GetVarsIniFileName());
            File.WriteAllText(PersistantData.GetCurrentUserPath() + "usb2iic.cmd", "r 08 @1temp @0temp p");

            using (MainFormHarness app = new MainFormHarness())
            {
                // The stored port makes the form connect at start without ConnectAndPower.
                Assert.Equal(Connection.CONNECTED, app.Get<GUI_Status>("guiStatusNow").Connection);
                Assert.Equal(MainFormHarness.Bridge, app.Get<ListBox>("listBoxBridges").SelectedItem);
                Assert.Equal("r 08 @1temp @0temp p", app.Input.Text);
                Assert.Equal("temp", app.Get<DataGridView>("dgvCollector").Columns[1].HeaderText);
                Assert.Equal(Color.Red.ToArgb(), Field<List<Chart.CSeries>>(app.Get<Chart.Chart>("chart"), "series").Single().cl.ToArgb());
                Assert.Equal(150, app.Get<SplitContainer>("splitContainer").SplitterDistance);
                // A stored chart quality of "true" selects the high-quality button and turns on
                // chart smoothing.
                Assert.True(app.Get<RadioButton>("rbHight").Checked);
                Assert.True(app.Get<Chart.Chart>("chart").Smoothing);
            }
        }

        [Fact]
        public void ExitKeepsThePortScriptVariablesSplitterAndChartQuality()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                app.TypeScript("w 08 00 01 p");
                app.Get<ConfigData>("g_VarStruct").VarSettings[7].Active = true;
                app.Get<SplitContainer>("splitContainer").SplitterDistance = 150;
                app.Get<RadioButton>("rbHight").PerformClick();
                // Exit stores the settings and disposes the form; the checks below read the stored
                // values back through fresh calls.
                app.Click("exitToolStripMenuItem_Click");
                Assert.True(app.Form.IsDisposed);

                string port, quality;
                int splitter;
                // A single & instead of && makes all three reads happen even when one of them
                // returns false.
                Assert.True(PersistantData.GetPort(out port) & PersistantData.GetSplitterDistance(out splitter) & PersistantData.GetChartQuality(out quality));
                Assert.Equal(new object[] { MainFormHarness.Bridge, 150, "true" }, new object[] { port, splitter, quality });
                Assert.Equal("w 08 00 01 p", File.ReadAllText(PersistantData.GetCurrentUserPath() + "usb2iic.cmd"));
                ConfigData vars = new ConfigData();
                VariablesPersistantData.LoadFileToStruct(ref vars, VariablesPersistantData.GetVarsIniFileName());
                Assert.True(vars.VarSettings[7].Active);
                // Only Var8 was made active, so the saved set has exactly one active variable.
                Assert.Equal(1, vars.GetActiveVarsCount());
            }
        }

        [Fact]
        public void DataSettingsMakesVar8ARedIntColumnAndSeriesAndSavesAndLoadsAnIni()
        {
            string ini = MainFormHarness.TempFile("vars.ini");
            using (MainFormHarness app = new MainFormHarness())
            {
                int[] rows = null;
                object loadedRow = null;
                DataSettings(app, dialog =>
                {
                    DataGridView vars = Field<DataGridView>(dialog, "dataGridViewVariables");
                    // Row counts are taken before any change: 32 variable rows and 16 flag rows.
                    rows = new[] { vars.RowCount, Field<DataGridView>(dialog, "dataGridViewFlags").RowCount };
                    vars.Rows[7].Cells["ColActive"].Value = true;
                    Select(vars, "ColColor", 7);
                    // Pumping lets the combo box editor appear before an item is chosen in it.
                    app.Pump(50);
                    ((ComboBox)vars.EditingControl).SelectedItem = "Red";
                    vars.EndEdit();
                    Field<TabControl>(dialog, "tabControl").SelectedIndex = 1;
                    // Flag 0 is turned on; the assertions below show it bound to Var8 as gf0 and
                    // listed in Var8's f_indexes.
                    Field<DataGridView>(dialog, "dataGridViewFlags").Rows[0].Cells["Active"].Value = true;
                    Field<RadioButton>(dialog, "radioButtonTime").Checked = true;
                    // The file is saved with Var8 active and Red. The row is then set to inactive
                    // and Blue, so loading must bring back the saved values.
                    app.AnswerFileDialog(Field<FileDialog>(dialog, "saveVariablesSettingsFileDialog"), ini,
                        () => Field<Button>(dialog, "buttonSave").PerformClick());
                    vars.Rows[7].Cells["ColActive"].Value = false;
                    vars.Rows[7].Cells["ColColor"].Value = "Blue";
                    app.AnswerFileDialog(Field<FileDialog>(dialog, "openVariablesSettingsFileDialog"), ini,
                        () => Field<Button>(dialog, "buttonLoad").PerformClick());
                    loadedRow = string.Join(",", vars.Rows[7].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                    Field<Button>(dialog, "buttonOk").PerformClick();
                });

                Assert.Equal(new[] { 32, 16 }, rows);
                // The loaded row is active and Red again, not the inactive Blue set after the
                // save.
                Assert.Equal("8,True,Var8,int,False,1,0,Red", loadedRow);
                DataGridView table = app.Get<DataGridView>("dgvCollector");
                // With only Var8 active, the table has the row number column plus one, and the
                // chart has one red series.
                Assert.Equal(new[] { "#", "Var8" }, table.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                List<Chart.CSeries> series = Field<List<Chart.CSeries>>(app.Get<Chart.Chart>("chart"), "series");
                Assert.Equal(new[] { "Var8" }, series.Select(s => s.Name));
                Assert.Equal(Color.Red.ToArgb(), series[0].cl.ToArgb());
                // Choosing the time radio button sets the chart's x-axis units to ms.
                Assert.Equal("ms", app.Get<Chart.Chart>("chart").AxisXUnits);
                ConfigData settings = app.Get<ConfigData>("g_VarStruct");
                Assert.Equal(new[] { "Var8", "gf0" }, new[] { settings.FlagsSettings[0].VariableName, settings.FlagsSettings[0].FlagName });
                Assert.Equal(new[] { 0 }, settings.VarSettings[7].f_indexes);

                app.Click("insertCommandToolStripMenu_Click");
                // The inserted command reads Var8's two bytes, high byte first, from address 00.
                Assert.Equal("r 00 @1Var8 @0Var8", app.Input.Text);
            }
        }

        [Fact]
        public void DataSettingsRefusesBadNamesNumbersMasksAndAMinNotBelowMaxWithItsMessages()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                string[] after = null;
                DataSettings(app, dialog =>
                {
                    DataGridView vars = Field<DataGridView>(dialog, "dataGridViewVariables");
                    DataGridView flags = Field<DataGridView>(dialog, "dataGridViewFlags");
                    MaskedTextBox min = Field<MaskedTextBox>(dialog, "maskedTextBoxMin");
                    app.Answer(() =>
                    {
                        // Each edit in this block is refused with a message, in the order listed
                        // in refusals.
                        Type(vars, "ColVarName", 7, "");
                        Type(vars, "ColVarName", 7, "8x");
                        // key1 is refused as a name already in the list.
                        Type(vars, "ColVarName", 7, "key1");
                        // Mono's grid parses a typed text to the type of the cell's value (a double here) and
                        // drops it unseen if it does not parse; Windows' grid keeps the text for the dialog's check.
                        vars[5, 7].Value = "1";
                        vars[6, 7].Value = "0";
                        // Scale and offset must parse as numbers.
                        Type(vars, "ColScale", 7, "abc");
                        Type(vars, "ColOffset", 7, "-x");
                        Field<TabControl>(dialog, "tabControl").SelectedIndex = 1;
                        Type(flags, "FlagName", 1, "");
                        // gf0 is already flag 0's name, as the previous test's FlagsSettings check
                        // shows, so it is refused.
                        Type(flags, "FlagName", 1, "gf0");
                        // Bit masks must be hex, and 123456789 has one digit more than the eight
                        // shown in 00000000.
                        Type(flags, "BitMask", 0, "XYZ");
                        Type(flags, "BitMask", 1, "123456789");
                        // Auto range is turned off so that the min box is checked; 1000 must be
                        // refused as not less than Max.
                        Field<CheckBox>(dialog, "checkBoxAutoRange").Checked = false;
                        min.Text = "1000";
                        // OnKeyDown is protected, so it is called through reflection to deliver
                        // Enter as if typed into the box.
                        typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(min, new object[] { new KeyEventArgs(Keys.Enter) });
                    });
                    // Every edited value is read back after the refusals, to show that none of
                    // them was kept.
                    after = new[] { vars[2, 7].Value, vars[5, 7].Value, vars[6, 7].Value, flags[3, 1].Value, flags[4, 0].Value, flags[4, 1].Value, min.Text }
                        .Select(v => v.ToString()).ToArray();
                    Field<Button>(dialog, "buttoncCancel").PerformClick();
                });

                string[] refusals =
                {
                    "Not correct syntax of variable: \r\nValue is empty!",
                    "Not correct syntax of variable: \r\nFirst character is not valid!",
                    "Such variable already exists in the list!",
                    "Not correct syntax!\r\nIt must be numeric formatted value.",
                    "Not correct syntax!\r\nIt must be numeric formatted value.",
                    "Not correct syntax of variable: \r\nValue is empty!",
                    "Such variable already exists in the list!",
                    "Not correct syntax!\r\nIt must be hex formatted value.",
                    "Too long BitMask value!",
                    "Min value must be less than Max!",
                };
                // A message that starts with its expected text is replaced by that text, so
                // trailing text is ignored. A missing, extra or out-of-order message still fails
                // the comparison.
                Assert.Equal(refusals, app.Messages.Select((m, i) => i < refusals.Length && m.StartsWith(refusals[i]) ? refusals[i] : m));
                // Every refused edit was undone: the name stays Var8, scale and offset 1 and 0,
                // flag name gf1, both masks 00000000 and min 0.
                Assert.Equal(new[] { "Var8", "1", "0", "gf1", "00000000", "00000000", "0" }, after);
            }
        }
    }
}
