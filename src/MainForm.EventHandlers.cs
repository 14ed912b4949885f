/*
 * Drives the main window: it enables controls from the current connection, busy and editor state,
 * paints the two status-bar indicators, routes menu, toolbar and key events to the act* actions,
 * and colours the script editor as the user types. Edits flow through richTextBoxInput_TextChanged
 * into Process, which either re-lexes every line (after a paste, a Ctrl+Enter or a change in line
 * count) or only the command under the caret. Both paths fill the shared lexem table CLexemT
 * through CLexemA, let CSyntaxA mark the first error, and then RedrawCommand colours key words
 * blue, comments green, and everything from the first error to the command's end red. linesRtb
 * holds the snapshot of editor lines that the line-based helpers index into, so it must be
 * refreshed before they run.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Pictures = USBtoI2C.Properties.Resources;
using System.IO;
using System.Drawing.Imaging;
using Microsoft.Win32;
using I2C_ScriptEngine;
using PP_COM_Wrapper;

namespace USBtoI2C
{
    //**************************************************************************
    // Main Form
    //**************************************************************************
    /// <summary>
    /// Main Form
    /// </summary>
    public partial class MainForm : Form, IActions, ICache, IMessageFilter
    {
		//---------------------------[ private ]--------------------------------
        private Font boldFont = new Font("Courier New", 12, FontStyle.Bold);
        /// <summary>
        /// Comments are drawn in this italic font; every other lexem, and the reset text before
        /// colouring, use the bold one above.
        /// </summary>
        private Font italicFont = new Font("Courier New", 12, FontStyle.Italic);

        //================ Control's Repainting ==================================
        #region Control update

        //----------------------------------------
        /// <summary>
        /// Update all controls
        /// </summary>
        private void UpdateControls()
        {
            bool fEnable;
			int idx = -1;

            // Returns before touching any control when IsGuiStatusChanged reports no change;
            // guiStatusPrev is updated only at the very end, after every control has been set from
            // guiStatusNow.
            if (!IsGuiStatusChanged()) return;  //No changes in any GUI component interface

			//NOTE: for Bridge Connected/Not Connected icon only
			if (guiStatusNow.Connection == Connection.CONNECTED) idx = 0;
			else idx = 1;
			// Image 0 of the connect button's image list is shown while connected, and image 1
			// otherwise.
			buttonConnect.ImageIndex = idx;

            //----- Main -----
            fEnable = (guiStatusNow.Connection == Connection.CONNECTED) && (guiStatusNow.Busy == Busy.IDLE);
            // Repeat needs a connected bridge that is idle and Stop a connected bridge that is
            // busy, so at most one of the two is enabled at a time.
            buttonRepeat.Enabled = fEnable;
			sendRepeatToolStripMenuItem.Enabled = fEnable;

            fEnable = (guiStatusNow.Connection == Connection.CONNECTED) && (guiStatusNow.Busy == Busy.BUSY);
            buttonStop.Enabled = fEnable;
			stopToolStripMenuItem.Enabled = fEnable;

            fEnable = (guiStatusNow.Connection == Connection.CONNECTED);
            // Reset depends only on the connection, so it stays usable while a transfer is
            // running.
            buttonReset.Enabled = fEnable;
			resetToolStripMenuItem.Enabled = fEnable;

            fEnable = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
            buttonList.Enabled = fEnable;
			listToolStripMenuItem.Enabled =fEnable;

            fEnable = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
            buttonSend.Enabled = fEnable;
			sendToolStripMenuItem.Enabled = fEnable;

            buttonToFile.Enabled = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
            buttonFName.Enabled = guiStatusNow.Busy == Busy.IDLE;
                
            checkBoxSendAllStrings.Enabled = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
            numericUpDownRepeatCount.Enabled = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
            numericUpDownScanPeriod.Enabled = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);

			labelRepeatCount.Enabled = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
			labelScanPeriod.Enabled = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);

            listBoxBridges.Enabled = (guiStatusNow.Busy == Busy.IDLE);
            buttonConnect.Enabled = (guiStatusNow.Busy == Busy.IDLE);

            // Toggling power also needs bit 0 of capability byte 1; programmerCaps must hold at
            // least six bytes for this and for the voltage checks below.
            buttonToggle.Enabled = (guiStatusNow.Busy == Busy.IDLE) 
                                && ((programmerCaps[1] & 0x01) != 0)
                                && (guiStatusNow.Connection == Connection.CONNECTED);

            //----- Power -----
			groupBoxPower.Enabled = (guiStatusNow.Connection == Connection.CONNECTED) && (guiStatusNow.Busy == Busy.IDLE);
			// The voltage buttons follow only the bits of capability byte 5; connection and busy
			// state reach them through groupBoxPower, whose disabled state makes its buttons
			// unusable as well.
			radioButton5V.Enabled = ((programmerCaps[5] & (int)enumVoltages.V5_0) != 0);
			radioButton33V.Enabled = ((programmerCaps[5] & (int)enumVoltages.V3_3) != 0);
			radioButton25V.Enabled = ((programmerCaps[5] & (int)enumVoltages.V2_5) != 0);
			radioButton18V.Enabled = ((programmerCaps[5] & (int)enumVoltages.V1_8) != 0);

            //----- File menu -----
			fEnable = (guiStatusNow.Busy == Busy.IDLE);
			// File commands are blocked only while busy, so scripts and data can be opened and
			// saved without a bridge.
			openI2CBLFileToolStripMenuItem.Enabled = fEnable;
			openFileToolStripMenuItem.Enabled = fEnable;
			toolStripButtonOpen.Enabled = guiStatusNow.Busy == Busy.IDLE;

			fEnable = (guiStatusNow.Busy == Busy.IDLE);
			saveSendDataAsToolStripMenuItem.Enabled = fEnable;
			toolStripButtonSaveAs.Enabled = fEnable;

			fEnable = (guiStatusNow.Busy == Busy.IDLE);
			saveReceivedDataAsToolStripMenuItem.Enabled = fEnable;
			toolStripButtonSaveStatusWindow.Enabled = fEnable;

			fEnable = (guiStatusNow.Busy == Busy.IDLE);
			dataSettingsToolStripMenuItem.Enabled = fEnable;
			toolStripButtonDefineVariables.Enabled = fEnable;

			fEnable = (guiStatusNow.Busy == Busy.IDLE);
			toolStripButtonExportCollectedData.Enabled = fEnable;
			saveOtherToolStripMenuItem.Enabled = fEnable;

			fEnable = (guiStatusNow.Busy == Busy.IDLE);
			saveWaveformToolStripMenuItem.Enabled = fEnable;

			fEnable = (guiStatusNow.Busy == Busy.IDLE);
			copyWaveformToolStripMenuItem.Enabled = fEnable;

            //-----  Tools -----
            fEnable = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
			IICSpeed400KToolStripMenuItem.Enabled = fEnable;

            fEnable = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
			IICSpeed100KToolStripMenuItem.Enabled = fEnable;
			
			fEnable = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
			IICSpeed50KToolStripMenuItem.Enabled = fEnable;

			fEnable = (guiStatusNow.Busy == Busy.IDLE) && (guiStatusNow.Connection == Connection.CONNECTED);
			i2CBootLoaderToolStripMenuItem.Enabled = fEnable;

			// Invalidate makes the two owner-drawn status labels repaint with the new connection
			// and power state.
			toolStripStatusLabelBridgeNumber.Invalidate();
			toolStripStatusLabelPower.Invalidate();

			//--- Editor's commands --- 
			fEnable = ((guiStatusNow.TextEdit & TextEdit.SELECTED)==TextEdit.SELECTED)
					&&((guiStatusNow.TextEdit & TextEdit.TEXT_EDITABLE)==TextEdit.TEXT_EDITABLE)
                    && guiStatusNow.Busy==Busy.IDLE;
			// Cut needs a selection in an editable box and no running transfer; Copy, below, needs
			// only a selection and no running transfer.
			cutToolStripMenuItem.Enabled = fEnable;	//Cut

			fEnable = ((guiStatusNow.TextEdit & TextEdit.SELECTED)==TextEdit.SELECTED)
                    && guiStatusNow.Busy==Busy.IDLE;
			copyToolStripMenuItem.Enabled = fEnable;//Copy
			toolStripButtonCopy.Enabled = fEnable;	//Copy

			fEnable = ((guiStatusNow.TextEdit & TextEdit.BUFFER_NOT_EMPTY)==TextEdit.BUFFER_NOT_EMPTY)
					&&((guiStatusNow.TextEdit & TextEdit.TEXT_EDITABLE)==TextEdit.TEXT_EDITABLE)
                    && guiStatusNow.Busy==Busy.IDLE;
			toolStripButtonPaste.Enabled = fEnable;	//Paste
			pasteToolStripMenuItem.Enabled = fEnable;	//Paste

			fEnable = ((guiStatusNow.TextEdit & TextEdit.TEXT_NOT_EMPTY)==TextEdit.TEXT_NOT_EMPTY)
                    && guiStatusNow.Busy==Busy.IDLE;
			selectAllToolStripMenuItem.Enabled = fEnable;//SelectAll (Edit menu)
			toolStripButtonSelectAll.Enabled = fEnable;//SelectAll (ToolStrip)
			selectAllToolStripMenu.Enabled = fEnable;//SelectAll (Command menu)
			selectAllOutToolStripMenu.Enabled = fEnable;//SelectAll (Out menu)

			fEnable = ((guiStatusNow.TextEdit & TextEdit.TEXT_NOT_EMPTY)==TextEdit.TEXT_NOT_EMPTY) 
					&& !((guiStatusNow.TextEdit & TextEdit.TEXT_EDITABLE)==TextEdit.TEXT_EDITABLE);
			// These two clear commands are offered only when TEXT_NOT_EMPTY is set and
			// TEXT_EDITABLE is not; unlike most editor commands they ignore the busy state.
			clearMemoToolStripMenuItem.Enabled = fEnable;	//Clear IN (Edit menu)
			toolStripButtonClearStatusWindow.Enabled = fEnable;	//Clear IN (ToolStrip)

			insertCommandToolStripMenu.Enabled = guiStatusNow.Busy == Busy.IDLE; //Commands list

			fEnable = ((guiStatusNow.TextEdit & TextEdit.TEXT_NOT_EMPTY)==TextEdit.TEXT_NOT_EMPTY)
				&& guiStatusNow.Busy==Busy.IDLE;
			clearWindowToolStripMenu.Enabled = fEnable; //Clear IN (Command menu)

			fEnable = ((guiStatusNow.TextEdit & TextEdit.TEXT_NOT_EMPTY) == TextEdit.TEXT_NOT_EMPTY);
			// The Out menu's clear depends on text alone, so it stays enabled while busy.
			clearWindowOutToolStripMenuItem.Enabled = fEnable;			//Clear out (Out menu)

			// The script editor is read-only during a transfer, so a running script cannot be
			// edited.
			richTextBoxInput.ReadOnly = guiStatusNow.Busy==Busy.BUSY;

            guiStatusNow.CopyTo(ref guiStatusPrev);
        }
        //----------------------------------------
        #endregion

        //================ SB button PAINTING ====================================
        #region PBN
        private Rectangle GetRepaintRectangleOfSB(object sender, Rectangle clipRect)
        {
            Rectangle res = new Rectangle();
            // A ToolStripStatusLabel sender gives a rectangle of the label's full size at its own
            // origin, so the whole label is repainted, not just the clip area. For any other
            // sender the as-cast yields null, and the resulting exception falls back to the clip
            // rectangle.
            try
            {
                int width = (sender as ToolStripStatusLabel).Size.Width;
                int height = (sender as ToolStripStatusLabel).Size.Height;
                
                res.Size = new Size(width, height);
                res.Location = new Point(0, 0);
            }
            catch
            {
                res = clipRect;
            }

            return res;
        }
        private void DrawStatusBarButton(Graphics g, Rectangle r, Color c, Font f, String text)
        {
            // Fills the background and centres the text in black, then draws a bevel: colorTL on
            // the top and left edges, colorRB on the bottom and right edges, one pixel inside the
            // right and bottom border.
            SolidBrush brush = new SolidBrush(c);
            g.FillRectangle(brush, 0, 0, r.Right, r.Bottom);
            SolidBrush brushText = new SolidBrush(Color.Black);
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            g.DrawString(text, f, brushText, r, stringFormat);

            Pen pen = new Pen(colorTL);
            g.DrawLine(pen, 0, 0, r.Right, 0);
            g.DrawLine(pen, 0, 0, 0, r.Bottom);
            pen.Dispose();
            pen = new Pen(colorRB);
            g.DrawLine(pen, r.Right - 1, r.Bottom - 1, 0, r.Bottom - 1);
            g.DrawLine(pen, r.Right - 1, r.Bottom - 1, r.Right - 1, 0);
            pen.Dispose();
            // Every GDI object created here is disposed before returning, since this runs on each
            // repaint of a label.
            stringFormat.Dispose();
            brushText.Dispose();
            brush.Dispose();
        }
        protected void toolStripStatusLabelBridgeNumber_Paint(object sender, PaintEventArgs e)
        {
            Color c;
            string NodeText;
            // The colour and text come from guiStatusNow, and UpdateControls invalidates this
            // label so that it repaints after a state change.
            if (guiStatusNow.Connection == Connection.CONNECTED)
            {
                c = Color.Lime;
                NodeText = "Connected";
            }
            else
            {
                c = Color.Red;
                NodeText = "Not Connected";
            }
            Rectangle r = GetRepaintRectangleOfSB(sender, e.ClipRectangle);
            DrawStatusBarButton(e.Graphics, r, c, toolStripStatusLabelBridgeNumber.Font, NodeText);
        }
        protected void toolStripStatusLabelPower_Paint(object sender, PaintEventArgs e)
        {
            Color c;
            string PowerText;

            // Three states: POWERED is green, DISABLE is white with a row of dashes, and any other
            // value is drawn red as Not Powered.
            if (guiStatusNow.Power == Power.POWERED)
            {
                c = Color.Lime;
                PowerText = "Powered";
            }
            else if (guiStatusNow.Power == Power.DISABLE)
            {
                c = Color.White;
                PowerText = "----------------";
            }
            else
            {
                c = Color.Red;
                PowerText = "Not Powered";
            }
            Rectangle r = GetRepaintRectangleOfSB(sender, e.ClipRectangle);
            DrawStatusBarButton(e.Graphics, r, c, toolStripStatusLabelPower.Font, PowerText);
        }
        #endregion

        //================ HELP menu event handler ===============================
        #region Help menu event handler
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actAbout();
        }
        //---------------------------------------- 
        #endregion

        //================ Checking for DataDaefinition ==========================
        #region Checking for DataDaefinition

        private void toolStripButtonDefineVariables_Click(object sender, EventArgs e)
        {
            actDataSettings();
        }

        private void dataSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actDataSettings();
        }

        private void toolStripButtonExportCollectedData_Click(object sender, EventArgs e)
        {
            int width = 0;
            int height = 0;

            // The chart's current size is handed to the export dialog before it opens, so the
            // dialog starts from that size.
            GetChartSize(out width, out height);
            theExportDialog.SetWidthHeight(width, height);

            theExportDialog.ShowDialog();
        }

        private void saveOtherToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item shares the toolbar button's handler, and with it the same sizing step.
            toolStripButtonExportCollectedData_Click(sender, e);
        }

        #endregion

        //================ Power block event handlers ==================
        private void buttonToggle_Click(object sender, EventArgs e)
        {
            actTogglePower();
        }

        //================ Command page event handlers   
        private void richTextBoxInput_TextChanged(object sender, EventArgs e)
        {
            // Each edit first recolours the script through Process, then updates the caret
            // position and then the error display, in that order.
            Process();
            UpdateCaretPos();
            ShowError();
        }
        private void buttonRepeat_Click(object sender, EventArgs e)
        {
            actRepeat();
        }
        private void buttonStop_Click(object sender, EventArgs e)
        {
            actStop();
        }
        private void buttonSend_Click(object sender, EventArgs e)
        {
            actSend();
        }

        //================ Event Handling ========================
        #region Event Handling
        private delegate void DelegateProgID(string progID);

        private int StartCOMObject()
        {
            try
            {
                // Only the creation of the COM object is guarded. A failure returns -1 and
                // attaches no event handlers; 0 means both events are subscribed.
                pp = new PSoCProgrammerCOM_ObjectClass();
            }
            catch (Exception)
            {
                return -1;
            }
            pp.Connected += OnProgrammerConnected;
            pp.Disconnected += OnProgrammerDisconnected;
            return 0;
        }

        private void OnProgrammerConnected(string progID)
        {
            // The programmer's events can arrive off the UI thread. Invoke runs the list update on
            // the form's thread and waits for it to finish; a call already on that thread runs it
            // directly. The Disconnected handler below follows the same pattern.
            if (this.InvokeRequired)
            {
                DelegateProgID del = new DelegateProgID(actAddDeviceToList);
                Invoke(del, new object[] { progID });
            }
            else
                actAddDeviceToList(progID);
        }
        private void OnProgrammerDisconnected(string progID)
        {
            if (this.InvokeRequired)
            {
                DelegateProgID del = new DelegateProgID(actRemoveDeviceFromList);
                Invoke(del, new object[] { progID });
            }
            else
                actRemoveDeviceFromList(progID);
        }
        //----------------------------------------
        #endregion
        //----------------------------------------

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            // While not connected, the cached port is activated; otherwise an empty port name is
            // passed to actSetActivePort.
            if (guiStatusNow.Connection == Connection.NOT_CONNECTED)
                actSetActivePort(cache.m_sPort);
            else
                actSetActivePort("");
        }

        private void toolStripButtonClearStatusWindow_Click(object sender, EventArgs e)
        {
            actClearMemo();
        }

        private void buttonReset_Click(object sender, EventArgs e)
        {
            actReset();
        }

        private void buttonToFile_Click(object sender, EventArgs e)
        {
            actToFile();
        }

        private void buttonList_Click(object sender, EventArgs e)
        {
            // The list action runs only after the user answers Yes to the warning prompt; the menu
            // item below does the same.
            if(ShowWarningPrompt() == DialogResult.Yes)
                actList();
        }

        private void richTextBoxInput_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            UpdateCaretPos();

            // Arrow keys move the caret without changing text, so they raise no TextChanged; the
            // error display is refreshed here for them instead.
            if (e.KeyData == Keys.Down ||  e.KeyData == Keys.Up ||
                e.KeyData == Keys.Left || e.KeyData == Keys.Right)
            {
                ShowError();
            }
        }

        private void richTextBoxInput_Click(object sender, EventArgs e)
        {
            UpdateCaretPos();
        }

        private void sendToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actSend();
        }

        private void sendRepeatToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actRepeat();
        }

        private void listToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if(ShowWarningPrompt() == DialogResult.Yes)
                actList();
        }

        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actStop();
        }

        private void resetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actReset();
        }

        private void commandLineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actClearMemo();
        }

        private void clearMemoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actClearMemo();
        }
        
        private void insertCommandToolStripMenu_Click(object sender, EventArgs e)
        {
            actInsertCommand();
        }

        private void clearWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actClearMemo();
        }

        private void selectAllToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            actSelectAll();
        }

        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actSelectAll();
        }

        private void selectAllToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            actSelectAll();
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actCut();
        }
        
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actCopy();
        }

        private void pasteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actPaste();
        }

        private void toolStripButtonPaste_Click(object sender, EventArgs e)
        {
            actPaste();
        }

        private void toolStripButtonCopy_Click(object sender, EventArgs e)
        {
            actCopy();
        }

        private void toolStripButtonSelectAll_Click(object sender, EventArgs e)
        {
            actSelectAll();
        }

        private void radioButton5V_Click(object sender, EventArgs e)
        {
            actSetVoltageSource(enumVoltages.V5_0);
        }

        private void radioButton33V_Click(object sender, EventArgs e)
        {
            actSetVoltageSource(enumVoltages.V3_3);
        }

        private void radioButton25V_Click(object sender, EventArgs e)
        {
            actSetVoltageSource(enumVoltages.V2_5);
        }

        private void radioButton18V_Click(object sender, EventArgs e)
        {
            actSetVoltageSource(enumVoltages.V1_8);
        }

        private void IICSpeed400KToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actSetI2CSpeed(enumI2Cspeed.I2C_400K);
        }

        private void IICSpeed100KToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actSetI2CSpeed(enumI2Cspeed.I2C_100K);
        }

        private void IICSpeed50KToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actSetI2CSpeed(enumI2Cspeed.I2C_50K);
        }

        private void listBoxBridges_Click(object sender, EventArgs e)
        {
            string sSelectedPort;
            int i = listBoxBridges.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, and an empty port name is passed in
            // that case.
            if (i == -1) sSelectedPort = "";
            else sSelectedPort = (string)listBoxBridges.Items[i];

            actSetActivePort(sSelectedPort);
        }

        private void toolStripButtonOpen_Click(object sender, EventArgs e)
        {
            actOpenFile();
        }

        private void openFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actOpenFile();
        }

        private void openI2CBLFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actOpenBLfile();
        }

        private void saveSendDataAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actSaveSendDataAs();
        }

        private void toolStripButtonSaveAs_Click(object sender, EventArgs e)
        {
            actSaveSendDataAs();
        }

        private void toolStripButtonSaveStatusWindow_Click(object sender, EventArgs e)
        {
            actSaveReceiveDataAs();
        }

        private void saveReceivedDataAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actSaveReceiveDataAs();
        }


        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actExit();
        }

        private void richTextBoxInput_MouseDown(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Right:
                    // A right click moves focus to the box; left clicks are left to the control's
                    // own handling. The two handlers below do the same for their boxes.
                    richTextBoxInput.Focus();
                    break;
                case MouseButtons.Left:
                    break;
            }
        }

        private void richTextBoxOutput_MouseDown(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
				case MouseButtons.Right:
                    richTextBoxOutput.Focus();
                    break;
                case MouseButtons.Left:
                    break;
            }
        }

		private void rtbDataCollector_MouseDown(object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Right:
					rtbDataCollector.Focus();
					break;
				case MouseButtons.Left:
					break;
			}
		}

        private void clearWaveformToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actClearWaveForm();
        }
        
        private void toolStripButtonClearCollectedData_Click(object sender, EventArgs e)
        {
            actClearWaveForm();
        }

        private void dgvCollector_SelectionChanged(object sender, EventArgs e)
        {
            // Clearing on every selection change keeps the grid from ever showing a selection.
            dgvCollector.ClearSelection();
        }

		private void helpContentsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			actHelp();
		}

        private void buttonFName_Click(object sender, EventArgs e)
        {
            actFileName();
        }

        private void copyWaveformToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actCopyWaveForm();
        }

        private void saveWaveformToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int width;
            int height;
            Bitmap ChartBM = null;

            // The file name is reset so the dialog opens with an empty name rather than the last
            // one chosen.
            saveWaveDialog.FileName = "";
            if (saveWaveDialog.ShowDialog() == DialogResult.OK)
            {
                GetChartSize(out width, out height);
                string fileName = saveWaveDialog.FileName;
                // The format follows the extension, compared in upper case. For .BMP,
                // chart.DrawToBitmap creates a bitmap through the ref argument, which is saved and
                // then disposed. For .EMF, the export dialog writes the file. Any other extension
                // saves nothing.
                string ext = Path.GetExtension(fileName).ToUpper();
                switch (ext)
                {
                    case ".BMP":
                        chart.DrawToBitmap(width, height, ref ChartBM);
                        ChartBM.Save(fileName, ImageFormat.Bmp);
                        ChartBM.Dispose();
                        break;
                    case ".EMF":
                        // FilterIndex counts from 1. Filter 2 writes a plain EMF and filter 3 an
                        // EMF+ dual file; an .EMF name chosen under any other filter saves
                        // nothing.
                        if (saveWaveDialog.FilterIndex == 2)
                            theExportDialog.SaveEmfToFile(fileName, EmfType.EmfOnly, width, height);
                        else if (saveWaveDialog.FilterIndex == 3)
                            theExportDialog.SaveEmfToFile(fileName, EmfType.EmfPlusDual, width, height);
                        break;
                }
            }
        }

        private void i2CBootLoaderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            actBootloader();
        }
        #region Command editor
        private void richTextBoxInput_KeyDown(object sender, KeyEventArgs e)
        {
            // Cleared on every key, and set again below for Delete, Backspace and Shift+Delete.
            Check_DEL_BACKSPACE = false;
            if (e.KeyData == (Keys.Control | Keys.V) || e.KeyData == (Keys.Shift | Keys.Insert))  //Ctrl+V, Shift+Ins
            {
                // Before a paste, the clipboard is reduced to plain text: without text it is
                // emptied, and with text it is replaced by that text alone, which drops any other
                // formats. TextPasted then makes the next TextChanged recolour the whole script.
                if (!Clipboard.ContainsText()) Clipboard.Clear();
                string str = Clipboard.GetText();
                if (str != "") Clipboard.SetText(str); 
                Check_DEL_BACKSPACE = false;
                TextPasted = true;
            }
            if (e.KeyData == Keys.Delete || e.KeyData == Keys.Back || e.KeyData == (Keys.Shift | Keys.Delete))  //Shift+Del
                Check_DEL_BACKSPACE = true;

            if (e.KeyData == (Keys.Control | Keys.Enter))
            {
                // Ctrl+Enter is tested before plain Enter because its KeyCode is also Return. Text
                // typed after it takes black bold, and Check_CTRL_ENTER forces a full recolour on
                // the next TextChanged.
                Check_CTRL_ENTER = true;
                richTextBoxInput.SelectionColor = Color.Black;
                richTextBoxInput.SelectionFont = boldFont;
            }
            else if (e.KeyCode == Keys.Return)
            {
                // Enter with any other modifiers sends the script, but only when pp reports an
                // open port; the status strip shows wait... during actSend. The key is marked
                // handled whether or not anything was sent. pp must already exist, since
                // StartCOMObject is what creates it.
                string strError = "";
                int is_connected = 0;

                pp.IsPortOpen(out is_connected, out strError);
                if (is_connected != (int)enumBooleans._false)
                {
                    logSystem.UpdateStatusStripInfo("wait...");
                    actSend();
                    logSystem.UpdateStatusStripInfo("ok");
                }
                e.Handled = true;
            }
        }

        private void rbHight_CheckedChanged(object sender, EventArgs e)
        {
            actHightQuality();
        }

        private void rbNormal_CheckedChanged(object sender, EventArgs e)
        {
            actNormalQuality();
        }

        private void ScriptEngine_LineCompiled(int totalCount, int lineNumber, bool fCancel)
        {
            if (lineNumber == 0) BuildRunningShow(true);
            tsBuildPrBar.Minimum = 0;
            // Maximum is set before Value because Value must lie between Minimum and Maximum.
            tsBuildPrBar.Maximum = totalCount;
            tsBuildPrBar.Value = lineNumber;
            // DoEvents lets the bar repaint while the compile loop keeps the UI thread busy.
            Application.DoEvents();

            // The indicator is hidden at the last line or when there are no lines at all; for
            // example, with totalCount 10 it is hidden when lineNumber reaches 10.
            if (tsBuildPrBar.Value == totalCount || tsBuildPrBar.Maximum == 0) BuildRunningShow(false);
        }

        private void richTextBoxInput_MouseClick(object sender, MouseEventArgs e)
        {
            ShowError();
        }

        //*****************

        private unsafe Win32.POINT GetScrollPos()
        {
            // p lives on the stack, so its address stays valid during the synchronous SendMessage,
            // which fills it with the editor's scroll offset.
            Win32.POINT p = new Win32.POINT();
            IntPtr ptrPoint = new IntPtr(&p);
            Win32.SendMessage(richTextBoxInput.Handle, Win32.EM_GETSCROLLPOS, 0, ptrPoint);
            return p;
        }

        private unsafe void SetScrollPos(Win32.POINT point)
        {
            IntPtr ptrPoint = new IntPtr(&point);
            Win32.SendMessage(richTextBoxInput.Handle, Win32.EM_SETSCROLLPOS, 0, ptrPoint);
        }

        private void StoreCurrent(ref int CurrentSelectionStart, ref int CurrentSelectionLength)
        {
            CurrentSelectionStart = richTextBoxInput.SelectionStart;
            CurrentSelectionLength = richTextBoxInput.SelectionLength;
        }

        private void RestoreCurrent(int CurrentSelectionStart, int CurrentSelectionLength)
        {
            // A negative start leaves the current selection as it is.
            if (CurrentSelectionStart >= 0)
                richTextBoxInput.Select(CurrentSelectionStart, CurrentSelectionLength);
        }

        private void RedrawCommand()
        {
            int StartIndLine = 0;
            int EndIndLine = 0;
            // There is nothing to draw for an empty table. Lexems are stored in line order, so a
            // single index, indx, walks the whole table while the outer loop goes line by line.
            if (!CLexemT.GetCurrentLinePos(ref StartIndLine, ref EndIndLine)) return;
            int FirstChIndex = 0;
            int indx = 0;
            int end_index = 0;
            for (int i = StartIndLine; i <= EndIndLine; i++)
            {
                FirstChIndex = richTextBoxInput.GetFirstCharIndexFromLine(i);

                richTextBoxInput.Select(FirstChIndex, 0);
                // end_index is the length from the first character of the command's first line to
                // the end of its last line, and cu_start is where that first line starts. Both
                // stay the same on every pass of the loop.
                end_index = richTextBoxInput.GetFirstCharIndexFromLine(EndIndLine) + linesRtb[EndIndLine].Length - richTextBoxInput.GetFirstCharIndexFromLine(StartIndLine);
                int cu_start = richTextBoxInput.GetFirstCharIndexFromLine(StartIndLine);
                while (indx != CLexemT.LexemTable.Count && i == CLexemT.LexemTable[indx].LNumber)
                {
                    string name = CLexemT.LexemTable[indx].LexName;
                    LexemType lt = CLexemT.LexemTable[indx].LexType;
                    int st = CLexemT.LexemTable[indx].St_Pos;
                    LexemType lSyntax = CLexemT.LexemTable[indx].Syntax_Status;

                    // St_Pos is relative to its own line, so adding FirstChIndex turns it into an
                    // editor position; the lexem's text length gives the span.
                    richTextBoxInput.Select(FirstChIndex + st, name.Length);

                    // Each lexem is set to black first and then recoloured by its kind, so
                    // messages stay black.
                    if (richTextBoxInput.SelectionColor != Color.Black)
                        richTextBoxInput.SelectionColor = Color.Black;

                    // Key words take this branch before any error check, so a key word is drawn
                    // bold blue whatever its Syntax_Status.
                    if (lt == LexemType.SCRIPT_KEY_WORD)//  Blue
                    {
                        richTextBoxInput.SelectionFont = boldFont;
                        richTextBoxInput.SelectionColor = Color.Blue;
                    }
                    else
                    {
                        if (lt == LexemType.SCRIPT_COMMENT && lSyntax != LexemType.SCRIPT_KEY_WORD)
                        {
                            richTextBoxInput.SelectionColor = Color.Green;
                            richTextBoxInput.SelectionFont = italicFont;
                        }
                        else if (lSyntax == LexemType.SCRIPT_KEY_WORD)
                        {
                            // The first lexem in error and all text after it, up to the end of the
                            // command's last line, turn red, and drawing stops. The length is
                            // end_index minus the lexem's offset from cu_start: with the command
                            // starting at 100 and end_index 30, an error at 112 gets length 18 and
                            // so ends at 130.
                            richTextBoxInput.SelectionLength = end_index - (richTextBoxInput.SelectionStart - cu_start);
                            richTextBoxInput.SelectionFont = boldFont;
                            richTextBoxInput.SelectionColor = Color.Red;
                            return;
                        }
                    }
                    indx++;
                }
            }
        }
        
        public void ProcessAllCommands()
        {
            // The wait cursor is shown, and DoEvents lets it appear before the long pass over all
            // lines.
            System.Windows.Forms.Application.UseWaitCursor = true;
            Application.DoEvents();

            int FirstIndex = 0; 
            int NumOfLines = richTextBoxInput.Lines.Length;
            int flushIndex = 0;
            bool fOneMoreLine = false;

			// linesRtb is the snapshot that RedrawCommand and the line helpers index into; it is
			// taken once for the whole pass.
			linesRtb = richTextBoxInput.Lines;
						
            CLexemT.Clear();            

            for (int i = 0; i < NumOfLines; i++)
            {
                // StripCommand appends, so CLexemT collects the lexems of every line of the
                // command being built until it is flushed.
                CLexemA.SetCommandLine(linesRtb[i], i);
                CLexemA.StripCommand(g_VarStruct);
                // The line added no lexems (it is blank). An empty table is simply skipped, while
                // a pending command that ran on into this line is checked and drawn here.
                if (flushIndex == CLexemT.LexemTable.Count)
                {
                    if (CLexemT.LexemTable.Count == 0) 
                        continue;
                    if (flushIndex == 0) 
                        FirstIndex = richTextBoxInput.GetFirstCharIndexFromLine(i);
                    CSyntaxA.AnalizeCommand();
                    RedrawCommand();
                    flushIndex = CLexemT.LexemTable.Count;
                    CLexemT.Clear();
                    continue;
                }
                else
                {
                    if (flushIndex == 0) 
                        FirstIndex = richTextBoxInput.GetFirstCharIndexFromLine(i);
                    flushIndex = CLexemT.LexemTable.Count;
                    // A single message keeps the command open into the next line; fOneMoreLine
                    // records that this happened on the last line, so the command is still flushed
                    // after the loop.
                    if (CLexemT.LexemTable.Count == 1)
                    {
                        if (CLexemT.LexemTable[CLexemT.LexemTable.Count - 1].LexType == LexemType.SCRIPT_MSG)
                        {
                            if (i == NumOfLines - 1) fOneMoreLine = true;
                            continue;
                        }
                    }
                    if (CLexemT.LexemTable.Count >= 2)
                    {
                        if (CLexemT.LexemTable.Count == 1 && CLexemT.LexemTable[CLexemT.LexemTable.Count - 1].LexType == LexemType.SCRIPT_MSG)
                            continue;
						// This is the same run-on rule as RunsOn: the table ends with a message,
						// or with a message followed by a comment on that message's line.
						if (CLexemT.LexemTable[CLexemT.LexemTable.Count - 1].LexType == LexemType.SCRIPT_MSG
							||
							(CLexemT.LexemTable[CLexemT.LexemTable.Count - 1].LexType == LexemType.SCRIPT_COMMENT &&
							CLexemT.LexemTable[CLexemT.LexemTable.Count - 2].LexType == LexemType.SCRIPT_MSG &&
							CLexemT.LexemTable[CLexemT.LexemTable.Count - 1].LNumber==CLexemT.LexemTable[CLexemT.LexemTable.Count - 2].LNumber))
                        {
                            if (i == NumOfLines - 1) fOneMoreLine = true;
                            continue;
                        }
                        // A comment on a later line than the lexem before it does not belong to
                        // this command. It is removed and i is stepped back, so that line is lexed
                        // again as its own command once this one is drawn. Example: 'w 50 01'
                        // followed by '; note' draws the write first, then the comment alone in
                        // green.
                        if (CLexemT.LexemTable[CLexemT.LexemTable.Count - 1].LexType == LexemType.SCRIPT_COMMENT
							&& CLexemT.LexemTable[CLexemT.LexemTable.Count - 1].LNumber
								!= CLexemT.LexemTable[CLexemT.LexemTable.Count - 2].LNumber)
                        {
                            CLexemT.RemoveAt(CLexemT.LexemTable.Count - 1);
                            i--;
                        }
                    }
                    // Whatever does not run on is a finished command, so it is analysed, coloured
                    // and cleared.
                    CSyntaxA.AnalizeCommand();
                    RedrawCommand();
                    CLexemT.Clear();
                    flushIndex = CLexemT.LexemTable.Count;
                }
            }
            // A command still open at the last line is flushed here.
            if (fOneMoreLine == true)
            {
                CSyntaxA.AnalizeCommand();
                RedrawCommand();
                CLexemT.Clear();
                flushIndex = CLexemT.LexemTable.Count;
            }
            // LinesSize is the value that Process compares the line count against when deciding on
            // a full pass.
            LinesSize = richTextBoxInput.Lines.Length;
            System.Windows.Forms.Application.UseWaitCursor = false;
        }
        
        public void ProcessCurrentCommand()
        {
            // The selection is saved around ProcessCommand because its Select calls move the
            // selection lexem by lexem.
            int CurrentLineNumber = richTextBoxInput.GetLineFromCharIndex(richTextBoxInput.SelectionStart);
            int CurrentSelectionStart=0, CurrentSelectionLength=0;

            StoreCurrent(ref CurrentSelectionStart, ref CurrentSelectionLength);    // Store the Current Selection

            ProcessCommand(CurrentLineNumber);                                      // Process command

            RestoreCurrent(CurrentSelectionStart, CurrentSelectionLength);          // Restore the Current Selection
        }

        private void ProcessCommand(int CurrentLineNumber)
        {
            // The order matters: GetCommand fills CLexemT, UpdateTable drops a trailing comment
            // that stands on its own line, and DrawCommand analyses and colours what is left.
            GetCommand(CurrentLineNumber);
            UpdateTable();
            DrawCommand(CurrentLineNumber);
        }
        
        private void DrawSeparators(int LineNumber)
        {
            int FirstCharIndex = richTextBoxInput.GetFirstCharIndexFromLine(LineNumber);
            int curLineNumber = 0;
            int index = FirstCharIndex;
            int commaIndex = 0;
            // Find searches to the end of the text, so each comma found must be checked to lie on
            // this line; finding none, or one on a later line, ends the loop. Each pass resumes
            // just after the last comma.
            for (int i = index; i < richTextBoxInput.Lines[LineNumber].Length + index; i = commaIndex + 1)
            {
                commaIndex = richTextBoxInput.Find(",", i, RichTextBoxFinds.NoHighlight);
                curLineNumber = richTextBoxInput.GetLineFromCharIndex(commaIndex);

                if (commaIndex >= 0 && curLineNumber == LineNumber)
                {
                    richTextBoxInput.SelectionStart = commaIndex;
                    richTextBoxInput.SelectionLength = 1;
                    richTextBoxInput.SelectionColor = Color.Black;
                    richTextBoxInput.SelectionFont = boldFont;
                }
                else return;
            }
        }

        private void Process()
        {
            // A whole-script pass is needed after a paste, after Ctrl+Enter, or when the line
            // count differs from the last full pass, and both flags are cleared first. Any other
            // edit recolours only the command at the caret.
            if (TextPasted || Check_CTRL_ENTER || LinesSize != richTextBoxInput.Lines.Length)
            {
                TextPasted = false;
                Check_CTRL_ENTER = false;
                Process("all");
            }
            else
                ProcessCurrentCommand();
        }

        private void Process(string range)
        {
            int CurrentSelectionStart = 0, CurrentSelectionLength = 0;
            Win32.POINT scroll = GetScrollPos();
            StoreCurrent(ref CurrentSelectionStart, ref CurrentSelectionLength);

            // All text is reset to black bold first, so colours from earlier passes do not linger
            // on text whose lexems have changed.
            richTextBoxInput.SelectAll();
            richTextBoxInput.SelectionColor = Color.Black;
            richTextBoxInput.SelectionFont = boldFont;
            ProcessAllCommands();

            // The selection is restored first and the scroll position after it, so the view ends
            // where it was whatever the selection change did to it.
            RestoreCurrent(CurrentSelectionStart, CurrentSelectionLength);
            SetScrollPos(scroll);
        }

        /// <summary>
        /// True when the command on this line runs on to the next line (its last lexem is a message)
        /// </summary>
        private bool IsCommandContinued(int LineNumber)
        {
            // A separate table, CLexemIT, and a separate analyzer are used so the command being
            // collected in CLexemT is not disturbed. linesRtb must be current; GetCommand
            // refreshes it before calling here.
            CLexemIT.Clear();
            CLexemAnalizer lineAnalizer = new CLexemAnalizer(CLexemIT);
            lineAnalizer.SetCommandLine(linesRtb[LineNumber], LineNumber);
            lineAnalizer.StripCommand(g_VarStruct);
            return CLexemIT.RunsOn();
        }

        /// <summary>
        /// Fills the lexem table with the command that the line belongs to
        /// </summary>
        private void GetCommand(int LineNumber)
        {
            linesRtb = richTextBoxInput.Lines;
            CLexemT.Clear();
            // A line index past the end of the text leaves the table empty.
            if (LineNumber >= linesRtb.Length) return;

            // Walks back while the previous line runs on, to reach the command's first line, then
            // lexes forward and stops at the first line at or after LineNumber that does not run
            // on. Example: 'w 50', '01 02', 'p' with the caret on 'p': both earlier lines end in
            // messages, so all three lines are collected.
            int first = LineNumber;
            while (first > 0 && IsCommandContinued(first - 1)) first--;

            for (int i = first; i < linesRtb.Length; i++)
            {
                CLexemA.SetCommandLine(linesRtb[i], i);
                CLexemA.StripCommand(g_VarStruct);
                if (i >= LineNumber && !IsCommandContinued(i)) break;
            }
        }

        /// <summary>
        /// Drops a comment that stands on a line of its own after the command
        /// </summary>
        private void UpdateTable()
        {
            int n = CLexemT.LexemTable.Count;
            // This is the same comment drop that ProcessAllCommands performs, but here the comment
            // line is not lexed again.
            if (n >= 2 && CLexemT.LexemTable[n - 1].LexType == LexemType.SCRIPT_COMMENT
                && CLexemT.LexemTable[n - 1].LNumber != CLexemT.LexemTable[n - 2].LNumber)
                CLexemT.RemoveAt(n - 1);
        }

        private void DrawCommand(int LineNumber)
        {
            // If the table is empty, GetCurrentLinePos leaves both lines at LineNumber. The span
            // is reset to black bold before RedrawCommand colours it.
            int StartLine = LineNumber, EndLine = LineNumber;
            CSyntaxA.AnalizeCommand();
            CLexemT.GetCurrentLinePos(ref StartLine, ref EndLine);
            // An end line beyond the linesRtb snapshot is not drawn.
            if (EndLine >= linesRtb.Length) return;

            int start = richTextBoxInput.GetFirstCharIndexFromLine(StartLine);
            richTextBoxInput.Select(start, richTextBoxInput.GetFirstCharIndexFromLine(EndLine) + linesRtb[EndLine].Length - start);
            richTextBoxInput.SelectionColor = Color.Black;
            richTextBoxInput.SelectionFont = boldFont;
            RedrawCommand();
        }

        /// <summary>
        /// Finds the first lexem in error: its line and position, from 1
        /// </summary>
        private bool VerifyCommand(out int LineIndex, out int PosIndex)
        {
            // Reads the marks left by the last AnalizeCommand on CLexemT. With no error it returns
            // true and -1 for both outputs.
            foreach (Lexem lexem in CLexemT.LexemTable)
            {
                if (lexem.Syntax_Status == LexemType.SCRIPT_KEY_WORD)
                {
                    LineIndex = lexem.LNumber + 1;
                    PosIndex = lexem.St_Pos + 1;
                    return false;
                }
            }
            LineIndex = -1;
            PosIndex = -1;
            return true;
        }

        /// <summary>
        /// The first and last line of the command under the caret
        /// </summary>
        private void GetCurrentCmdRange(ref int StartLine, ref int EndLine)
        {
            int CurrentLine = richTextBoxInput.GetLineFromCharIndex(richTextBoxInput.SelectionStart);
            GetCommand(CurrentLine);
            UpdateTable();
            // A caret on a blank line gives an empty table, and the range is then the caret line
            // alone.
            if (!CLexemT.GetCurrentLinePos(ref StartLine, ref EndLine))
                StartLine = EndLine = CurrentLine;
        }

        private void SetInsertCmdLine(bool state)
        {
            InsertCmdLine = state;
        }
        #endregion
    }
}
