using System.Drawing;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    /// <summary>
    /// The script editor jobs, through the main window: colouring and syntax status, edit commands, files.
    /// </summary>
    [Collection("MainForm")]
    public class EditorJobTests
    {
        /// <summary>
        /// The colour of a run of text. (Mono's RichTextBox reads the last character of the text back
        /// as black whatever it shows: the scripts below end with a comment.)
        /// </summary>
        private static Color ColourAt(RichTextBox box, int start, int length)
        {
            // This moves the selection, so a caller that types afterwards has to place the caret
            // again.
            box.Select(start, length);
            return box.SelectionColor;
        }

        /// <summary>
        /// Types at the caret as a user does: one character at a time, each one a text change.
        /// </summary>
        private static void Type(MainFormHarness app, string text)
        {
            // Setting SelectedText replaces the selection, so each character is a separate text
            // change, as a keystroke is.
            foreach (char c in text)
                app.Input.SelectedText = c.ToString();
            app.Pump(50);
        }

        /// <summary>
        /// Focuses a box as a click in it does (the focus moves once messages are pumped).
        /// </summary>
        private static void Focus(MainFormHarness app, RichTextBox box)
        {
            // Focus takes effect only once messages are pumped.
            box.Focus();
            app.Pump(50);
        }

        [Fact]
        public void TypingColoursKeywordsAndCommentsAndTheStatusBarShowsSyntaxAndCaret()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                // The box is emptied so that typing starts at position 0.
                app.TypeScript("");
                Type(app, "w 50 00 p ; note");
                Assert.Equal("  Syntax : OK", app.Status("toolStripStatusLabelSyntax"));
                // The caret is shown as line : column, 1-based. After 16 characters the column is
                // 17.
                Assert.Equal("1 : 17", app.Status("toolStripStatusLabelPos"));

                // line 2 from 17: "w 50 0g1 p ; x"
                Type(app, "\nw 50 0g1 p ; x");
                Assert.Equal("  Syntax : ERROR [ 2 : 6 ]", app.Status("toolStripStatusLabelSyntax"));
                RichTextBox input = app.Input;
                Assert.Equal(Color.Blue, ColourAt(input, 0, 1));
                Assert.Equal(Color.Black, ColourAt(input, 2, 5));
                Assert.Equal(Color.Blue, ColourAt(input, 8, 1));
                Assert.Equal(Color.Green, ColourAt(input, 10, 6));
                Assert.True(input.SelectionFont.Italic);
                Assert.Equal(Color.Blue, ColourAt(input, 17, 1));
                Assert.Equal(Color.Black, ColourAt(input, 19, 2));
                // From the bad byte to the end of its line everything is red, the comment
                // included.
                Assert.Equal(Color.Red, ColourAt(input, 22, 8));

                // mending the byte clears the error
                input.Select(22, 3);
                Type(app, "01");
                Assert.Equal("  Syntax : OK", app.Status("toolStripStatusLabelSyntax"));
                Assert.Equal(Color.Black, ColourAt(input, 22, 2));
                Assert.Equal(Color.Blue, ColourAt(input, 25, 1));
                Assert.Equal(Color.Green, ColourAt(input, 27, 2));
            }
        }

        [Fact]
        public void SendWithTheCaretOnTheSecondLineRunsTheWholeCommand()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                app.ConnectAndPower();
                // a comment after a message: the command goes on (line 2 from 18)
                app.TypeScript("w 50 00 ; pointer\n11 22 p\nw 50 00 r 50 x x p");
                app.Input.Select(20, 0);
                app.Click("buttonSend_Click");
                Assert.True(app.WaitUntil(() => app.Output.Text.Contains("22+ p")));
                Assert.Equal("w 50+ 00+ 11+ 22+ p", app.Output.Lines.Last(l => l != "").Trim());
                Assert.DoesNotContain("r 50", app.Output.Text);
            }
        }

        [Fact]
        public void EditCommandsWorkOnTheFocusedBoxAndInsertAddsAReadOfTheActiveVariables()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                ConfigData vars = app.Get<ConfigData>("g_VarStruct");
                // Insert reads the Active flags when it is clicked, so the flag is only needed for
                // that click.
                vars.VarSettings[7].Active = true;      // Var8, an int
                app.TypeScript("w 50 00 p");
                app.Click("insertCommandToolStripMenu_Click");
                vars.VarSettings[7].Active = false;
                // An int variable is read as two bytes, @1 then @0.
                string[] script = { "w 50 00 p", "r 00 @1Var8 @0Var8" };
                Assert.Equal(script, app.Input.Lines);
                // Inserted text is coloured as typed text is: the 'r' is a keyword.
                Assert.Equal(Color.Blue, ColourAt(app.Input, app.Input.GetFirstCharIndexFromLine(1), 1));

                // Edit commands act on whichever box has focus.
                Focus(app, app.Input);
                app.Click("selectAllToolStripMenuItem_Click");
                app.Click("cutToolStripMenuItem_Click");
                Assert.Equal("", app.Input.Text);
                app.Click("pasteToolStripMenuItem_Click");
                Assert.Equal(script, app.Input.Lines);

                // the output box: a dragged selection (Mono's SelectAll selects nothing on every other
                // call when the text ends with a line break, as the output's always does)
                Focus(app, app.Output);
                string line = app.Output.Lines[0];
                app.Output.Select(0, line.Length);
                // The copied line stays on the clipboard after the output is cleared and is pasted
                // back below.
                app.Click("copyToolStripMenuItem_Click");
                app.Click("clearWindowToolStripMenuItem_Click");
                Assert.Equal("", app.Output.Text);

                Focus(app, app.Input);
                app.Click("clearMemoToolStripMenuItem_Click");
                Assert.Equal("", app.Input.Text);
                app.Click("toolStripButtonPaste_Click");
                Assert.Equal(line, app.Input.Text);
            }
        }

        [Fact]
        public void OpenColoursTheWholeScriptAndSaveAsWritesEachBox()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                // A command continued on a second line, a delay directive, and a bad byte "zz" on
                // the last line.
                string[] script = { "w 50 00", " 11 22 p ; a", "[delay=5]", "r 50 zz p ; b" };
                string open = MainFormHarness.TempFile("script.iic", string.Join("\n", script));
                app.AnswerFileDialog(app.Get<FileDialog>("openScriptFileDialog"), open, () => app.Click("openFileToolStripMenuItem_Click"));
                RichTextBox input = app.Input;
                Assert.Equal(script, input.Lines);
                Assert.Equal(Color.Blue, ColourAt(input, 0, 1));
                Assert.Equal(Color.Green, ColourAt(input, 17, 3));
                // "[delay=5]" is 21..29 and is coloured as a keyword.
                Assert.Equal(Color.Blue, ColourAt(input, 21, 9));
                Assert.Equal(Color.Red, ColourAt(input, 36, 6));

                string send = Path.Combine(Path.GetDirectoryName(open), "sent.iic");
                app.AnswerFileDialog(app.Get<FileDialog>("saveInputScriptFileDialog"), send, () => app.Click("saveSendDataAsToolStripMenuItem_Click"));
                Assert.Equal(script, File.ReadAllLines(send));

                string receive = Path.Combine(Path.GetDirectoryName(open), "received.txt");
                app.AnswerFileDialog(app.Get<FileDialog>("saveOutputScriptFileDialog"), receive, () => app.Click("toolStripButtonSaveStatusWindow_Click"));
                // The output is saved with "\n" between lines, so splitting on it gives the lines
                // back.
                Assert.Equal(app.Output.Lines, File.ReadAllText(receive).Split('\n'));
            }
        }

        [Fact]
        public void AnErrorOnTheSecondLineOfACommandIsRedToItsEndOnly()
        {
            using (MainFormHarness app = new MainFormHarness())
            {
                // once a blank is typed at 7, the lines start at 0, 9, 17 and 23 (the next command)
                app.TypeScript("w 50 00\n 11 0g1\n 22 p\nw 50 00 p ; ok");
                app.Input.Select(7, 0);
                Type(app, " ");
                Assert.Equal("  Syntax : ERROR [ 2 : 5 ]", app.Status("toolStripStatusLabelSyntax"));
                Assert.Equal(Color.Black, ColourAt(app.Input, 10, 2));
                Assert.Equal(Color.Red, ColourAt(app.Input, 13, 9));
                Assert.Equal(Color.Blue, ColourAt(app.Input, 23, 1));
                Assert.Equal(Color.Black, ColourAt(app.Input, 24, 7));
            }
        }
    }
}
