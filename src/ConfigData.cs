using System;
using System.Collections.Generic;
using System.Data;

namespace USBtoI2C
{
    /// <summary>
    /// Settings of one script variable (a row of the Variables tab of the settings dialog).
    /// </summary>
    public class VariableSettings
    {
        public int Number;
        public bool Active;
        public string VariableName = "";
        /// <summary>"byte", "int" (2 bytes), "long int" (4 bytes) or "float" (4 bytes).</summary>
        public string Type = "int";
        public bool Sign;
        public double Scale = 1;
        public double Offset;
        /// <summary>A colour name the chart's ColorConverter reads.</summary>
        public string Color = "Black";
        /// <summary>Indexes of the active flags bound to this variable.</summary>
        public List<int> f_indexes = new List<int>();
    }

    /// <summary>
    /// The variables (32), the flags (16) and the chart settings, with the tables that map the active
    /// variables to the columns of the data table and the series of the chart, and the received values.
    /// </summary>
    public class ConfigData
    {
        /// <summary>
        /// Sizes the index tables and varBytes; callers of GetIndexTable read exactly this many
        /// entries.
        /// </summary>
        private const int VarsCount = 32;
        private const int FlagsCount = 16;

        public List<VariableSettings> VarSettings;
        public List<FlagSettings> FlagsSettings;
        public ChartSettings ChartSettingsStruct;

        /// <summary>
        /// Maps a position among the active variables to a variable index. Entries past the active
        /// ones hold -1.
        /// </summary>
        private int[] indexTable = new int[VarsCount];
        /// <summary>
        /// Maps a variable index to its position among the active variables, or -1 when it is
        /// inactive. The export code reads the variable's data table column as this value plus 1.
        /// </summary>
        private int[] auxIndexTable = new int[VarsCount];
        private int activeVarsCount;
        /// <summary>
        /// Holds four received bytes per variable, byte 0 lowest. They are kept between calls until
        /// overwritten.
        /// </summary>
        private byte[,] varBytes = new byte[VarsCount, 4];

        /// <summary>
        /// Creates the settings the settings dialog shows by default: key1..key7, Var8..Var32 of type int,
        /// scale 1, offset 0, colour Black, all inactive; flags gf0..gfF with mask 00000000; chart packet 1,
        /// scroll 0, axis X a count, auto range of axis Y, 0..1000.
        /// </summary>
        public ConfigData()
        {
            VarSettings = new List<VariableSettings>(VarsCount);
            FlagsSettings = new List<FlagSettings>(FlagsCount);
            for (int i = 0; i < VarsCount; i++)
                VarSettings.Add(DefaultVariable(i));
            for (int i = 0; i < FlagsCount; i++)
                FlagsSettings.Add(DefaultFlag(i));
            ChartSettingsStruct = DefaultChart();
            // All the defaults are inactive, so this leaves no active variables and sets every
            // table entry to -1.
            CreateIndexTable();
        }

        internal static VariableSettings DefaultVariable(int index)
        {
            VariableSettings var = new VariableSettings();
            var.Number = index + 1;
            // Index 0 gives "key1", index 6 gives "key7" and index 7 gives "Var8".
            var.VariableName = (index < 7 ? "key" : "Var") + (index + 1).ToString();
            return var;
        }

        internal static FlagSettings DefaultFlag(int index)
        {
            FlagSettings flag = new FlagSettings();
            flag.Number = index + 1;
            flag.VariableName = "";
            // The index is written in upper-case hex, so index 10 gives "gfA" and index 15 gives
            // "gfF".
            flag.FlagName = "gf" + Convert.ToString(index, 16).ToUpper();
            flag.BitMask = "00000000";
            return flag;
        }

        internal static ChartSettings DefaultChart()
        {
            ChartSettings chart = new ChartSettings();
            chart.Packet = 1;
            chart.Scroll = 0;
            chart.AxisX_Type = I2C_ScriptEngine.enumAxisXUnits.Count;
            chart.AutoRangeAxisY = true;
            chart.AxisYMin = 0;
            chart.AxisYMax = 1000;
            return chart;
        }

        /// <summary>
        /// Rebuilds the index tables from the Active flags; call it after the variables change.
        /// </summary>
        public void CreateIndexTable()
        {
            activeVarsCount = 0;
            for (int i = 0; i < VarsCount; i++)
            {
                // Both tables are reset first, so no mapping from an earlier call survives for a
                // variable that has gone inactive.
                indexTable[i] = -1;
                auxIndexTable[i] = -1;
            }
            // The loop is also bounded by VarsCount, so a list longer than 32 cannot run past the
            // tables. Any extra entries are never mapped.
            for (int i = 0; i < VarSettings.Count && i < VarsCount; i++)
            {
                if (!VarSettings[i].Active)
                    continue;
                // Example: with only variables 2 and 5 active, indexTable starts 2, 5, -1,
                // auxIndexTable[2] is 0 and auxIndexTable[5] is 1.
                indexTable[activeVarsCount] = i;
                auxIndexTable[i] = activeVarsCount;
                activeVarsCount++;
            }
        }

        /// <summary>
        /// Gives the indexes of the active variables in order, then -1 up to 32 entries.
        /// </summary>
        public void GetIndexTable(ref int[] table)
        {
            // This hands out a copy, so callers cannot change the table. Whatever the ref argument
            // held before is replaced.
            table = (int[])indexTable.Clone();
        }

        /// <summary>
        /// Gives, for each variable index, its column among the active variables (-1 when inactive).
        /// </summary>
        public void GetAuxIndexTable(ref int[] table)
        {
            table = (int[])auxIndexTable.Clone();
        }

        public int GetActiveVarsCount()
        {
            return activeVarsCount;
        }

        /// <summary>
        /// Gives the index of the variable of that name, -1 if there is none.
        /// </summary>
        public int GetIndexByName(string name)
        {
            for (int i = 0; i < VarSettings.Count; i++)
            {
                // The match is ordinal and case-sensitive. With duplicate names, the first one
                // wins.
                if (VarSettings[i].VariableName == name)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Stores a received byte of a variable; byte 0 is the low byte (<c>@0name</c>).
        /// </summary>
        public void SetVariable(int var, int byteIndex, byte value)
        {
            // var must be 0..31 and byteIndex 0..3; any other value makes the array access throw.
            varBytes[var, byteIndex] = value;
        }

        /// <summary>
        /// Gives the value of a variable from its received bytes (low byte first), read as its Type,
        /// signed if Sign, then times Scale plus Offset: a float for "float", a double otherwise.
        /// </summary>
        public object GetValue(int var)
        {
            VariableSettings settings = VarSettings[var];
            // The int OR goes negative when byte 3 is 0x80 or more; the cast to uint keeps the
            // same 32 bits. Example: bytes 34 12 00 00 give 0x1234 (4660).
            uint raw = (uint)(varBytes[var, 0] | (varBytes[var, 1] << 8) | (varBytes[var, 2] << 16) | (varBytes[var, 3] << 24));
            double value;

            // The name is upper-cased, so the type matches in any case. An unknown name falls
            // through to the "int" branch.
            switch (settings.Type.ToUpper())
            {
                case "BYTE":
                    // Only the low byte counts: 0xFF reads as -1 when signed and 255 when
                    // unsigned.
                    value = settings.Sign ? unchecked((sbyte)raw) : (double)(raw & 0xFF);
                    break;
                case "LONG INT":
                    // All 32 bits count: 0xFFFFFFFF reads as -1 when signed and 4294967295 when
                    // unsigned.
                    value = settings.Sign ? unchecked((int)raw) : (double)raw;
                    break;
                case "FLOAT":
                    // The bits are reinterpreted as an IEEE single. GetBytes and ToSingle use the
                    // same byte order, so the bit pattern survives the round trip. Sign is not
                    // used for floats.
                    float f = BitConverter.ToSingle(BitConverter.GetBytes(raw), 0);
                    return (float)(f * settings.Scale + settings.Offset);
                default: // "int"
                    // Only the low 16 bits count: 0xFFFF reads as -1 when signed and 65535 when
                    // unsigned.
                    value = settings.Sign ? unchecked((short)raw) : (double)(raw & 0xFFFF);
                    break;
            }
            // Example: a raw value of 100 with Scale 0.5 and Offset 10 gives 60.
            return value * settings.Scale + settings.Offset;
        }

        public bool GetFlagValue(int index)
        {
            return FlagsSettings[index].fValue;
        }

        public void SetFlagValue(int index, bool value)
        {
            // If FlagSettings is a struct, the indexer returns a copy, and only the write back
            // stores the change.
            FlagSettings flag = FlagsSettings[index];
            flag.fValue = value;
            FlagsSettings[index] = flag;
        }
    }

    /// <summary>
    /// The data shown in the table and the chart: one row per sample, X values beside.
    /// </summary>
    public class CollectedData
    {
        public DataTable dt = new DataTable();
        /// <summary>
        /// Holds one X value per row of dt, at the same index.
        /// </summary>
        public List<long> dtX = new List<long>();
    }

    /// <summary>
    /// The samples collected by the "to file" mode: the command, and its read bytes and time per sample.
    /// </summary>
    public class ToFileMode
    {
        public I2C_ScriptEngine.CmdInfo cmdInfo;
        /// <summary>
        /// data[i] and timeStamp[i] belong to the same sample.
        /// </summary>
        public List<byte[]> data = new List<byte[]>();
        public List<long> timeStamp = new List<long>();
    }

    /// <summary>
    /// State of the main window's controls, compared with the previous one to repaint on change.
    /// </summary>
    public struct GUI_Status
    {
        public Busy Busy;
        public Connection Connection;
        public Power Power;
        public TextEdit TextEdit;
        public string PortName;
        public byte[] programmerCaps;

        public void CopyTo(ref GUI_Status dest)
        {
            dest.Busy = this.Busy;
            dest.Connection = this.Connection;
            dest.Power = this.Power;
            dest.TextEdit = this.TextEdit;
            dest.PortName = this.PortName;
            // The array is cloned, so a later in-place change to the live array still shows up as
            // a difference from this copy.
            dest.programmerCaps = this.programmerCaps == null ? null : (byte[])this.programmerCaps.Clone();
        }
    }
}
