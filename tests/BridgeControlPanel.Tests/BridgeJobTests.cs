using System.IO;
using System.Linq;
using System.Windows.Forms;
using PP_COM_Wrapper;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    /// <summary>
    /// The bridge jobs, through the main window on the stand-in bridge.
    /// </summary>
    [Collection("MainForm")]
    public class BridgeJobTests
    {
        private static Connection ConnectionShown(MainFormHarness app)
        {
            app.Pump(400);
            return app.Get<GUI_Status>("guiStatusNow").Connection;
        }

        [Fact]
        public void StartListsTheBridgeAndAClickConnectsAndDisconnectsIt()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                ListBox list = app.Get<ListBox>("listBoxBridges");
                // The default bus holds exactly one bridge.
                Assert.Equal(new object[] { MainFormHarness.Bridge }, list.Items.Cast<object>());

                list.SelectedIndex = 0;
                app.Click("listBoxBridges_Click");
                Assert.Equal(Connection.CONNECTED, ConnectionShown(app));
                Assert.Contains("Successfully Connected to " + MainFormHarness.Bridge, app.Output.Text);

                app.Click("buttonConnect_Click");
                Assert.Equal(Connection.NOT_CONNECTED, ConnectionShown(app));
            }
        }

        [Fact]
        public void ABridgePluggedInJoinsTheListAndOnePulledOutLeavesItAndDisconnects()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                ListBox list = app.Get<ListBox>("listBoxBridges");

                // Adding a second bridge line to the bus file simulates plugging it in.
                File.WriteAllText(app.BusFile, "bridge " + MainFormHarness.Bridge + "\nslave 50\nbridge Test/2\n");
                Assert.True(app.WaitUntil(() => list.Items.Contains("Test/2")));

                // The connected bridge disappears from the file, so it must leave the list and the
                // connection must drop.
                File.WriteAllText(app.BusFile, "bridge Test/2\n");
                Assert.True(app.WaitUntil(() => !list.Items.Contains(MainFormHarness.Bridge)));
                Assert.Equal(Connection.NOT_CONNECTED, ConnectionShown(app));
            }
        }

        [Fact]
        public void PowerTogglesAndTheVoltageAndSpeedChosenReadBackAfterAReconnect()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                Assert.Equal(Power.POWERED, app.Get<GUI_Status>("guiStatusNow").Power);

                app.Click("radioButton25V_Click");
                app.Click("IICSpeed400KToolStripMenuItem_Click");
                app.Click("buttonConnect_Click");
                Assert.Equal(Connection.NOT_CONNECTED, ConnectionShown(app));
                // 5 V is checked before reconnecting. After the reconnect the window must show the
                // 2.5 V and 400 kHz stored on the bridge, not what the UI had.
                app.Get<RadioButton>("radioButton5V").Checked = true;
                app.Click("buttonConnect_Click");
                Assert.True(app.Get<RadioButton>("radioButton25V").Checked);
                Assert.True(app.Get<ToolStripMenuItem>("IICSpeed400KToolStripMenuItem").Checked);
                Assert.False(app.Get<ToolStripMenuItem>("IICSpeed100KToolStripMenuItem").Checked);

                app.Click("buttonToggle_Click");
                app.Pump(400);
                Assert.Equal(Power.NOT_POWERED, app.Get<GUI_Status>("guiStatusNow").Power);
            }
        }

        [Fact]
        public void ListShowsEachSlaveWithItsAddressesAndResetSaysSo()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                app.Answer(() => app.Click("buttonList_Click"));
                // Each 8-bit address is the 7-bit one shifted left: 08 gives 10 and 50 gives A0.
                Assert.Contains("Devices list:  8bit  7bit\r\n     address:  10    08\r\n     address:  A0    50", app.Output.Text);

                app.Click("buttonReset_Click");
                Assert.EndsWith("RESET device", app.Output.Text.TrimEnd());
            }
        }

        [Fact]
        public void ListOnAnEmptyBusSaysNoDevicesFound()
        {
            // A bus with the bridge but no slave line.
            using (MainFormHarness app = new MainFormHarness("bridge " + MainFormHarness.Bridge + "\n"))
            {
                app.ConnectAndPower();
                app.Click("listToolStripMenuItem_Click");
                Assert.EndsWith("No devices found", app.Output.Text.TrimEnd());
            }
        }
    }
}
