/*
 * Declares shared types: state enums for busy, connection, power, status bar and logging, the
 * IActions command set, the ILogCustom output sink, settings structs and the path cache. There is
 * no logic here, so behavior comes entirely from whatever implements IActions, ILogCustom and
 * ICache. The structs are value types, so each assignment or argument pass copies every field.
 */
namespace USBtoI2C
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Members are distinct single bits (1, 2, 4, 8), so several states combine with bitwise OR.
    /// For example, SELECTED | TEXT_EDITABLE is 9, and NONE (0) means no bit is set.
    /// </summary>
    public enum TextEdit
    {
        NONE = 0x00,
        SELECTED =   1 << 0,
        BUFFER_NOT_EMPTY = 1 << 1,
        TEXT_NOT_EMPTY = 1 << 2,
        TEXT_EDITABLE = 1 << 3
    }

    /// <summary>
    /// These enums have no explicit values, so members are numbered from zero. A
    /// default-initialized Busy, Connection or Power field therefore holds BUSY, CONNECTED or
    /// POWERED, not the idle or off state.
    /// </summary>
    public enum Busy { BUSY, IDLE }
    public enum Connection { CONNECTED, NOT_CONNECTED }
    /// <summary>
    /// Power has a third state, DISABLE, beside on and off, so a switch over it needs three
    /// branches.
    /// </summary>
    public enum Power { POWERED, NOT_POWERED, DISABLE }

    public enum enumStatusBar { DISABLED, PASS, FAIL, BUSY }

    public enum Mode { REPEAT, TOFILE }

    /// <summary>
    /// LogMode repeats REPEAT and TOFILE from Mode but numbers them differently: REPEAT is 0 in
    /// Mode and 1 here, TOFILE is 1 in Mode and 2 here. A numeric cast between the two types does
    /// not keep the member name.
    /// </summary>
    public enum LogMode { SINGLE, REPEAT, TOFILE, NONE }

    /// <summary>
    /// ComVisible(false) keeps the type out of COM exposure. In this interface only actGetI2CSpeed
    /// returns a value; every other member is void.
    /// </summary>
    [ComVisible(false)]
    public interface IActions
    {
        void actReset();
        void actStop();
        void actList();
        void actRepeat();
        void actSend();
        void actToFile();
        void actFileName();
        void actTogglePower();
        void actSetActivePort(string port);
        void actSetVoltageSource(PP_COM_Wrapper.enumVoltages source);
        void actSetI2CSpeed(PP_COM_Wrapper.enumI2Cspeed speed);
        PP_COM_Wrapper.enumI2Cspeed actGetI2CSpeed();
        void actLoadPortList();
        void actAddDeviceToList(string progID);
        void actRemoveDeviceFromList(string progID);
        void actOpenFile();     
        void actSaveSendDataAs();
        void actSaveReceiveDataAs();
        void actSelectAll();
        void actCut();
        void actCopy();
        void actPaste();
        void actClearMemo();
        void actInsertCommand();
        void actDataSettings();
        void actSaveOther();
        void actSaveWaveForm();
        void actCopyWaveForm();
        void actClearWaveForm();
        void actBootloader();
        void actAbout();
        void actHelp();
        void actLoadVars();
        void actSetBustFileName();
        void actHightQuality();
        void actNormalQuality();
    }

    /// <summary>
    /// The Set members hand the log the controls and objects it writes to. The remaining members
    /// append, clear, show and collect data, and report mode and sizes back.
    /// </summary>
    [ComVisible(false)]
    public interface ILogCustom
    {
        void SetSyncObject(System.Windows.Forms.Control syncObj);

        void SetTextLog(System.Windows.Forms.RichTextBox rtbOutput);

        void SetFileLog(System.Windows.Forms.RichTextBox rtbDataCollector);

        void SetTableLog(System.Windows.Forms.DataGridView dgvTable);

        void SetChartLog(Chart.Chart tChart);

        void SetStatusInfo(System.Windows.Forms.StatusStrip tsslInfo);

        void SetGVarStruct(ConfigData g_VarStruct);

        void SetBLForm(I2CBLForm i2CBLForm);

        void SetLFlags(System.Windows.Forms.Label lFlags);

        void SetIActions(IActions actions);

        System.Windows.Forms.Control GetSender();

        int GetTableRowsCount();

        void AppendTextToLog(string text);

        void AppendTextToLine(string text);

        void UpdateStatusStripInfo(string text);

        void SetMode(LogMode mode);

        LogMode GetMode();

        void ClearTextLog();

        void ClearFileLog();

        void ClearTableLog();

        void ClearChartLog();

        void ShowFileData();

        void ShowRepeatData(I2C_ScriptEngine.CmdInfo cmdInfo, bool AddRowMode);

        void SetCmdInfo(I2C_ScriptEngine.CmdInfo cmdInfo);

        I2C_ScriptEngine.CmdInfo GetCmdInfo();

        void ClearCollectedData();
        
        void CollectData(I2C_ScriptEngine.CmdInfo cmdInfo);

        void MoveCaret();

        int GetCollectedDataSize();

        void SetAuxTableCount(int count);

        ToFileMode GetCollectedData();

        CollectedData GetCollData();

        void ShowCollectedData();
    }

    /// <summary>
    /// The Y-axis limits are whole numbers. A default ChartSettings has AutoRangeAxisY false and
    /// both AxisYMin and AxisYMax at 0.
    /// </summary>
    public struct ChartSettings
    {
        public int Packet;
        public int Scroll;
        public I2C_ScriptEngine.enumAxisXUnits AxisX_Type;
        public bool AutoRangeAxisY;
        public int AxisYMin;
        public int AxisYMax;
    }

    /// <summary>
    /// BitMask is held as a string, so it has to be parsed into a number before it can be applied
    /// as a mask.
    /// </summary>
    public struct FlagSettings
    {
        public int Number;
        public bool Active;
        public string VariableName;
        public string FlagName;
        public string BitMask;
        public bool Inversion;
        public bool fValue;
    }


    /// <summary>
    /// Every field is a string, so a default Cache value holds null in each.
    /// </summary>
    [ComVisible(false)]
    internal struct Cache
    {
        public string m_sPort;
        public string m_OpenScriptFilePath;
        public string m_OpenBootLoaderFilePath;
        public string m_SaveScriptFileAsPath;
        public string m_SaveReceiveScriptFileAsPath;
        public string m_OpenVarSettingsPath;
        public string m_SaveVarSettingsPath;
        public string m_SaveBustFileNamePath;
    }

    /// <summary>
    /// With no access modifier this interface is internal, like Cache. Its eight Get/Cache pairs
    /// match Cache's eight fields by name, for example GetOpenBLScriptFilePath with
    /// m_OpenBootLoaderFilePath.
    /// </summary>
    interface ICache
    {
        string GetPortName();
        void CachePortName(string portName);
        string GetOpenScriptFilePath();
        void CacheOpenScriptFilePath(string scriptPath);
        string GetOpenBLScriptFilePath();
        void CacheOpenBLScriptFilePath(string scriptPath);
        string GetSaveScriptFileAsPath();
        void CacheSaveScriptFileAsPath(string scriptPath);
        string GetSaveReceiveScriptFileAsPath();
        void CacheSaveReceiveScriptFileAsPath(string scriptPath);
        string GetOpenVarSettingsPath();
        void CacheOpenVarSettingsPath(string scriptPath);
        string GetSaveVarSettingsPath();
        void CacheSaveVarSettingsPath(string scriptPath);
        string GetSaveBustFileNamePath();
        void CacheSaveBustFileNamePath(string path);
    }
}
