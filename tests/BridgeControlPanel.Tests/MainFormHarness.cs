using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    /// <summary>
    /// Tests that start the main window share one display connection: they run one after another.
    /// </summary>
    [CollectionDefinition("MainForm")]
    public class MainFormCollection
    {
    }

    /// <summary>
    /// Starts the main window on a bus file of its own (the stand-in bridge, which keeps watching the
    /// file after the window is gone: the file stays as it is), as Program.Main does,
    /// pumps its messages, reaches its controls and answers the modal dialogs it opens.
    /// </summary>
    public sealed class MainFormHarness : IDisposable
    {
        /// <summary>
        /// Has to match the bridge line of the bus file, which is also how the bridge list names
        /// it.
        /// </summary>
        public const string Bridge = "Test/1";
        public readonly string BusFile;
        public readonly MainForm Form;
        public readonly List<string> Messages = new List<string>();

        /// <summary>
        /// Slave 50 is the address the scripts in these tests write to.
        /// </summary>
        public MainFormHarness(string bus = "bridge " + Bridge + "\nslave 08\nslave 50\n")
        {
            // Each harness has its own file because the bus file outlives the window.
            BusFile = Path.Combine(Path.GetTempPath(), "bus-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(BusFile, bus);
            // Set before the window is created. The variable is process-wide, which is one more
            // reason these tests run one at a time.
            Environment.SetEnvironmentVariable("BRIDGE_BUS_FILE", BusFile);
            Form = new MainForm();
            Form.Show();
            // Startup work runs only as messages are pumped.
            Pump(400);
        }

        public static string TempFile(string name, string text = null)
        {
            // A fresh directory per file, so files written beside it, such as "sent.iic", never
            // collide.
            string dir = Path.Combine(Path.GetTempPath(), "bcp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            if (text != null)
                File.WriteAllText(path, text);
            return path;
        }

        public T Get<T>(string field)
        {
            return Field<T>(Form, field);
        }

        /// <summary>
        /// A private field of a window or dialog.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            // GetField with NonPublic does not find private fields declared on base classes, and
            // an unknown name gives null, which fails here.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Runs a Click handler of a window or dialog, as its control does.
        /// </summary>
        public static void Click(object owner, string handler)
        {
            // The window itself is passed as the sender, not the control.
            owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { owner, EventArgs.Empty });
        }

        /// <summary>
        /// Clicks a button, menu item or list as the user does (its Click handler).
        /// </summary>
        public void Click(string handler)
        {
            Click(Form, handler);
            // Gives the work the handler queued a chance to run.
            Pump(100);
        }

        public RichTextBox Input { get { return Get<RichTextBox>("richTextBoxInput"); } }
        public RichTextBox Output { get { return Get<RichTextBox>("richTextBoxOutput"); } }
        public string Status(string label) { return Get<ToolStripStatusLabel>(label).Text; }

        public void Pump(int milliseconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // DoEvents runs the queued messages and timer ticks on this thread. The sleep keeps
            // the loop from spinning.
            while (sw.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A timeout returns false rather than throwing, so callers assert on the result.
        /// </summary>
        public bool WaitUntil(Func<bool> condition, int milliseconds = 5000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Connects the bridge as a click in the bridge list does, and powers the target.
        /// </summary>
        public void ConnectAndPower()
        {
            ListBox list = Get<ListBox>("listBoxBridges");
            // If the bridge is not listed, IndexOf gives -1, which clears the selection.
            list.SelectedIndex = list.Items.IndexOf(Bridge);
            Click("listBoxBridges_Click");
            Click("buttonToggle_Click");
            Pump(400);
        }

        public void TypeScript(string text)
        {
            Input.Focus();
            // Setting Text is a single text change for the whole script, unlike Type.
            Input.Text = text;
            Pump(50);
        }

        /// <summary>
        /// Runs an action that opens modal dialogs: each message box is read into Messages and answered
        /// with its first button; other dialogs go to the handler, which closes them.
        /// </summary>
        public void Answer(Action action, Action<Form> handler = null)
        {
            // A Windows Forms timer ticks on the UI thread, inside a modal dialog's own message
            // loop, so it can close dialogs while action() is blocked in ShowDialog.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // A copy, because closing a dialog changes OpenForms while it is walked.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (open == Form || !open.Visible || !open.Modal)
                        continue;
                    // A form with a private "msgbox_text" field is taken as a message box.
                    FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null)
                    {
                        Messages.Add((string)text.GetValue(open));
                        Button[] buttons = (Button[])open.GetType().GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(open);
                        buttons[0].PerformClick();
                    }
                    else if (handler != null)
                        handler(open);
                }
            };
            timer.Start();
            try
            {
                action();
                Pump(100);
            }
            finally
            {
                // The timer is stopped even when the action throws, so it cannot answer dialogs of
                // later steps.
                timer.Stop();
                timer.Dispose();
            }
        }

        /// <summary>
        /// Answers a file dialog with a path, as if typed and confirmed; other dialogs go to the handler
        /// first (it tells whether it took the form). Mono's file dialog fills its view from a worker thread
        /// that fails if the dialog is gone before it ends: the answer waits a little.
        /// </summary>
        public void AnswerFileDialog(FileDialog dialog, string path, Action action, Func<Form, bool> other = null)
        {
            Stopwatch shown = null;
            Answer(action, open =>
            {
                if (other != null && other(open))
                    return;
                // The delay runs from the first tick that sees a dialog.
                if (shown == null)
                    shown = Stopwatch.StartNew();
                if (shown.ElapsedMilliseconds < 300)
                    return;
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(dialog)).Text = path;
                ((Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(dialog)).PerformClick();
            });
        }

        /// <summary>
        /// Closes the window (it keeps its settings, as at every close), then forgets what it kept, so that
        /// the next window starts afresh.
        /// </summary>
        public void Dispose()
        {
            // Close can open message boxes, so it runs under Answer.
            Answer(() => Form.Close());
            Form.Dispose();
            Pump(50);
            // false: a missing key is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\BridgeControlPanel", false);
            // The window saves these at close. Deleting them lets the next window start from
            // defaults.
            File.Delete(VariablesPersistantData.GetVarsIniFileName());
            File.Delete(PersistantData.GetCurrentUserPath() + "usb2iic.cmd");
        }
    }
}
