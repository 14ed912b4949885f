/*
 * Implements the main form's menu and toolbar actions. Clipboard and clear actions work on
 * whichever rich text box is active. Other actions build read-command lines from the active
 * variable settings, edit those settings in a dialog, start the bootloader dialog depending on
 * detected power, and copy or clear the chart and logs. After settings are accepted, the shared
 * g_VarStruct has its index table rebuilt before actLoadVars rebuilds the log records, chart,
 * series and flag indexes, and then everything is reprocessed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Chart;
 
namespace USBtoI2C
{
    public partial class MainForm : System.Windows.Forms.Form, IActions, ICache, IMessageFilter
    {
       public void actCopy()
        {
            RichTextBox theTextBox = GetActiveTextBox();
            // With no active box the selection counts as empty, so nothing is copied; an empty
            // selection is also skipped because Clipboard.SetText throws on an empty string.
            string SelectedText = theTextBox != null ? theTextBox.SelectedText : "";
            
            if (theTextBox != null && SelectedText != "")
                Clipboard.SetText(SelectedText);
        }
        public void actPaste()
        {
            RichTextBox theTextBox = GetActiveTextBox();
            if (theTextBox != null)
            {
                // Only the plain text format is requested, so formatted clipboard content is
                // pasted as text.
                theTextBox.Paste(DataFormats.GetFormat(DataFormats.Text));
            }
        }

        public void actClearMemo()
        {
            RichTextBox theTextBox = GetActiveTextBox();
            if (theTextBox != null)
            {
                // For the output box, the log kept by logSystem is emptied along with the visible
                // text.
                if (theTextBox == richTextBoxOutput)
                    logSystem.clOutput.ClearLog();

                theTextBox.Clear();
            }
        }

        public void actInsertCommand()
        {
           
            string PreCMD_To_Insert = "r 00";
            string Commands = "";            
            string lineBreak = "";

            SetInsertCmdLine(true);

            // Moving the caret to the end and scrolling keeps the appended command line in view.
            richTextBoxInput.SelectionStart = richTextBoxInput.TextLength;
            richTextBoxInput.ScrollToCaret();

            // A line break is added only when the last line holds text: input "w 10" gets "\r\nr
            // 00 ...", while an empty box or one ending in a newline gets the command directly.
            if (richTextBoxInput.Lines.Length != 0)
                if (richTextBoxInput.Lines[richTextBoxInput.Lines.Length - 1] != "")
                    lineBreak = "\r\n";

            // Each active variable adds one space-separated token built from its type and index;
            // with variables 0 and 2 active the line becomes "r 00 <cmd0> <cmd2>".
            for (int i = 0; i < g_VarStruct.VarSettings.Count; i++)
            {
                if (!g_VarStruct.VarSettings[i].Active)
                    continue;

                Commands += " " + GetVarCommandByType(g_VarStruct.VarSettings[i].Type, i);
            }

            richTextBoxInput.AppendText(lineBreak + PreCMD_To_Insert+Commands);
                
        }

        public void actDataSettings()
        {
            // The dialog receives the shared struct by reference, this form's actions and the
            // cached paths before it is shown.
            theVarSettingsForm.SetGlobalVarStruct(ref g_VarStruct);
            theVarSettingsForm.SetIActions(this);
            theVarSettingsForm.LoadStructToForm(g_VarStruct);
            theVarSettingsForm.SetLoadSavePath(GetOpenVarSettingsPath(), GetSaveVarSettingsPath());
     
            if (theVarSettingsForm.ShowDialog() == DialogResult.OK)
            {
                // The index table is rebuilt before actLoadVars so that the chart and flags are
                // built from the new settings.
                theVarSettingsForm.SaveFormToStruct(ref g_VarStruct);
                g_VarStruct.CreateIndexTable();
                
                actLoadVars();

                TurnOffTextChanged();
                Process("all");
                TurnOnTextChanged();
            }

            string open_path;
            string saved_path;

            // The paths are cached whether the dialog was accepted or cancelled.
            theVarSettingsForm.GetLoadSavePath(out open_path, out saved_path);

            CacheOpenVarSettingsPath(open_path);
            CacheSaveVarSettingsPath(saved_path);
        }

        public void actBootloader()
        {
            int power_res = 0;
            int retCode = pp.GetPower(out power_res, out m_sLastError);

             // If the returned code is not a success, the action ends with no dialog, and the
             // error text stays in m_sLastError.
             if (!SUCCEEDED(retCode))
                 return;

            if (power_res != (int)PP_COM_Wrapper.enumPower.NO_POWER)
            {
                I2CBootLoaderForm.ShowDialog();
            }
            else
            {
                // Without detected power, the external-power flag is cleared first and set only if
                // the user confirms; cancelling shows no bootloader dialog.
                I2CBootLoaderForm.SetExternalPower(false);
                DialogResult result = MessageBox.Show("Power is not detected on the active port."+"\r\n"
                    + "If power will be supplied externaly press continue, else cancel.", "Warning!",
                                                       MessageBoxButtons.OKCancel,
                                                       MessageBoxIcon.Warning);

                if (result == DialogResult.OK)
                {
                    I2CBootLoaderForm.SetExternalPower(true);
                    if (I2CBootLoaderForm.ShowDialog() == DialogResult.OK)
                    {
                    }
                }

            }
        }
   
        public void actSaveOther()
        {
            
        }

        public void actSaveWaveForm()
        {
           
        }

        public void actCopyWaveForm()
        {
            int image_width = 0;
            int image_height = 0;
            
            GetChartSize(out image_width, out image_height);

            Bitmap image = null;
            // The image starts as null and is passed by reference, sized to the chart dimensions
            // read just before.
            chart.DrawToBitmap(image_width, image_height, ref image);
            Clipboard.SetImage(image);
        }

        public void actClearWaveForm()
        {
            this.logSystem.ClearTableLog();
            this.logSystem.ClearChartLog();
        }
 
        public void actExit()
        {
            Close();
        }

        public void actAbout()
        {
            theAboutBox.ShowDialog();
        }

        public void actHelp()
        {
            string path;
            
            System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
            string dirPath = System.IO.Path.GetDirectoryName(entryAssembly.Location);            
            // The help file is looked for beside the entry assembly, not in the current working
            // directory.
            path = dirPath+"\\HelpFile.chm";

            Help.ShowHelp(this.ct, path);
        }

        public void actLoadVars()
        {
            logSystem.addRecords();
            InitChart();
            InitSeriesData();                        
            InitFlagsIndexes();
        }

        public void actSetBustFileName()
        {
            // The label shows only the file name from the cached save path, and the tooltip
            // carries the same text.
            labelFName.Text = GetFileName(GetSaveBustFileNamePath());
            toolTip.SetToolTip(labelFName, labelFName.Text);           
        }

        public void actHightQuality()
        {
            // Smoothing is on for high quality and off for normal quality.
            chart.Smoothing = true;
        }

        public void actNormalQuality()
        {
            chart.Smoothing = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
