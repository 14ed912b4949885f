/*
 * Keeps the program's per-user settings between runs in two stores. PersistantData reads and
 * writes single registry values under one current-user key, opening the key anew for each call.
 * Its typed getters report false, with a default, when a value is absent or of the wrong kind.
 * VariablesPersistantData parses an .ini file into case-insensitive section and key dictionaries.
 * It lays those values over the defaults from ConfigData and writes them back in the same section
 * and key layout that ReadIni reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace USBtoI2C
{
    /// <summary>
    /// What the program keeps for the current user between runs: the port, the window placement, the
    /// splitter position, the chart quality and the last used paths, in the registry under
    /// HKEY_CURRENT_USER\Software\BridgeControlPanel; and the user folder for the program's files.
    /// Each getter returns false, and "" or 0, when nothing is stored.
    /// </summary>
    public static class PersistantData
    {
        /// <summary>
        /// Registry path relative to HKEY_CURRENT_USER, shared by GetValue and SetValue.
        /// </summary>
        private const string KeyName = @"Software\BridgeControlPanel";
        private const string FolderName = "BridgeControlPanel";

        /// <summary>
        /// Gives the program's folder under the user's application data folder, created if missing,
        /// ending in a directory separator.
        /// </summary>
        public static string GetCurrentUserPath()
        {
            // ApplicationData is the user's roaming application data folder.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FolderName);
            // CreateDirectory does nothing when the folder already exists, so callers can write
            // files straight into the returned path.
            Directory.CreateDirectory(path);
            // The trailing separator lets callers append a file name by plain concatenation, as
            // GetVarsIniFileName does.
            return path + Path.DirectorySeparatorChar;
        }

        private static object GetValue(string name)
        {
            // OpenSubKey opens read-only and gives null when the key has never been created, for
            // instance before the first save, and that case reads as no value.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        private static void SetValue(string name, object value)
        {
            // CreateSubKey opens the key for writing, creating it if needed, and it is disposed
            // after each single write.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
            {
                key.SetValue(name, value);
            }
        }

        private static bool GetString(string name, out string value)
        {
            // The "as" cast gives null both for a missing value and for a value stored as another
            // kind, such as a DWORD, and both count as not stored.
            value = GetValue(name) as string;
            if (value != null)
                return true;
            value = "";
            return false;
        }

        private static bool GetInt(string name, out int value)
        {
            object stored = GetValue(name);
            // An int passed to SetValue is stored as a DWORD and comes back as a boxed int. A
            // string value such as "5" fails this check and gives 0 and false.
            if (stored is int)
            {
                value = (int)stored;
                return true;
            }
            value = 0;
            return false;
        }

        private static void SetString(string name, string value)
        {
            // RegistryKey.SetValue does not accept null, so null is stored as an empty string,
            // which GetString later returns with true.
            SetValue(name, value ?? "");
        }

        public static bool GetPort(out string port) { return GetString("Port", out port); }
        public static void SetPort(string port) { SetString("Port", port); }

        /// <summary>
        /// The window bounds are kept as four separate DWORD values, one per edge.
        /// </summary>
        public static bool GetTop(out int value) { return GetInt("Top", out value); }
        public static void SetTop(int value) { SetValue("Top", value); }
        public static bool GetLeft(out int value) { return GetInt("Left", out value); }
        public static void SetLeft(int value) { SetValue("Left", value); }
        public static bool GetBottom(out int value) { return GetInt("Bottom", out value); }
        public static void SetBottom(int value) { SetValue("Bottom", value); }
        public static bool GetRight(out int value) { return GetInt("Right", out value); }
        public static void SetRight(int value) { SetValue("Right", value); }

        /// <summary>The window's show command (3 maximized, 1 normal).</summary>
        public static bool GetMaximized(out int showCmd) { return GetInt("Maximized", out showCmd); }
        public static void SetMaximized(int showCmd) { SetValue("Maximized", showCmd); }

        public static bool GetSplitterDistance(out int value) { return GetInt("SplitterDistance", out value); }
        public static void SetSplitterDistance(int value) { SetValue("SplitterDistance", value); }

        /// <summary>"true" for the high quality chart, "false" for the normal one.</summary>
        public static bool GetChartQuality(out string value) { return GetString("ChartQuality", out value); }
        public static void SetChartQuality(string value) { SetString("ChartQuality", value); }

        public static bool GetOpenScriptFilePath(out string path) { return GetString("OpenScriptFilePath", out path); }
        public static void SetOpenScriptFilePath(string path) { SetString("OpenScriptFilePath", path); }
        public static bool GetOpenBLScriptFilePath(out string path) { return GetString("OpenBLScriptFilePath", out path); }
        public static void SetOpenBLScriptFilePath(string path) { SetString("OpenBLScriptFilePath", path); }
        public static bool GetSaveScriptFileAsPath(out string path) { return GetString("SaveScriptFileAsPath", out path); }
        public static void SetSaveScriptFileAsPath(string path) { SetString("SaveScriptFileAsPath", path); }
        public static bool GetSaveReceiveScriptFileAsPath(out string path) { return GetString("SaveReceiveScriptFileAsPath", out path); }
        public static void SetSaveReceiveScriptFileAsPath(string path) { SetString("SaveReceiveScriptFileAsPath", path); }
        public static bool GetOpenVarSettingsPath(out string path) { return GetString("OpenVarSettingsPath", out path); }
        public static void SetOpenVarSettingsPath(string path) { SetString("OpenVarSettingsPath", path); }
        public static bool GetSaveVarSettingsPath(out string path) { return GetString("SaveVarSettingsPath", out path); }
        public static void SetSaveVarSettingsPath(string path) { SetString("SaveVarSettingsPath", path); }
        public static bool GetSaveBustFileNamePath(out string path) { return GetString("SaveBustFileNamePath", out path); }
        public static void SetSaveBustFileNamePath(string path) { SetString("SaveBustFileNamePath", path); }
    }

    /// <summary>
    /// Reads and writes the variables, flags and chart settings as an .ini file: sections [Chart],
    /// [Var1]..[Var32] and [Flag1]..[Flag16] of key=value lines. A missing file, section or key, or a
    /// value that does not parse, gives the default of <see cref="ConfigData"/> when new.
    /// </summary>
    public static class VariablesPersistantData
    {
        private const string IniFileName = "usb2iic.ini";

        /// <summary>The variables file kept in the user folder.</summary>
        public static string GetVarsIniFileName()
        {
            // This works because GetCurrentUserPath ends in a separator; it also creates the
            // folder before the file is used.
            return PersistantData.GetCurrentUserPath() + IniFileName;
        }

        /// <summary>
        /// Fills the 32 variables, 16 flags and the chart settings of <paramref name="data"/> (in place,
        /// since others hold it) from the file, and rebuilds its index tables.
        /// </summary>
        public static void LoadFileToStruct(ref ConfigData data, string fileName)
        {
            // A missing file gives an empty table, so every field below keeps its default.
            Dictionary<string, Dictionary<string, string>> ini = ReadIni(fileName);

            // A missing section gives an empty dictionary, so each lookup falls back to the
            // default passed in.
            Dictionary<string, string> section = GetSection(ini, "Chart");
            ChartSettings chart = ConfigData.DefaultChart();
            chart.Packet = GetInt(section, "Packet", chart.Packet);
            chart.Scroll = GetInt(section, "Scroll", chart.Scroll);
            // Only the text "Time", in any case, changes the axis type. Any other value keeps
            // whatever DefaultChart set.
            if (GetString(section, "AxisX", "Count").Equals("Time", StringComparison.OrdinalIgnoreCase))
                chart.AxisX_Type = I2C_ScriptEngine.enumAxisXUnits.Time;
            chart.AutoRangeAxisY = GetBool(section, "AutoRangeAxisY", chart.AutoRangeAxisY);
            chart.AxisYMin = GetInt(section, "AxisYMin", chart.AxisYMin);
            chart.AxisYMax = GetInt(section, "AxisYMax", chart.AxisYMax);
            // The filled settings are stored back on data as a whole.
            data.ChartSettingsStruct = chart;

            // The list is cleared and refilled with exactly 32 entries whatever the file holds.
            // Entry i comes from section "Var" + (i + 1), so [Var1] fills index 0.
            data.VarSettings.Clear();
            for (int i = 0; i < 32; i++)
            {
                section = GetSection(ini, "Var" + (i + 1));
                VariableSettings var = ConfigData.DefaultVariable(i);
                var.Active = GetBool(section, "Active", var.Active);
                var.VariableName = GetString(section, "Name", var.VariableName);
                var.Type = GetString(section, "Type", var.Type);
                var.Sign = GetBool(section, "Sign", var.Sign);
                var.Scale = GetDouble(section, "Scale", var.Scale);
                var.Offset = GetDouble(section, "Offset", var.Offset);
                var.Color = GetString(section, "Color", var.Color);
                data.VarSettings.Add(var);
            }

            // Likewise exactly 16 flags, with entry i read from section "Flag" + (i + 1).
            data.FlagsSettings.Clear();
            for (int i = 0; i < 16; i++)
            {
                section = GetSection(ini, "Flag" + (i + 1));
                FlagSettings flag = ConfigData.DefaultFlag(i);
                flag.Active = GetBool(section, "Active", flag.Active);
                // An absent or empty Variable key gives an empty name rather than a value from
                // DefaultFlag.
                flag.VariableName = GetString(section, "Variable", "");
                flag.FlagName = GetString(section, "Name", flag.FlagName);
                string mask = GetString(section, "BitMask", flag.BitMask);
                int maskValue;
                // The stored mask text is kept only if it parses as plain hex digits. "FF" is
                // accepted, but "0x01" fails because AllowHexSpecifier takes no prefix, and then
                // the default mask stays.
                if (int.TryParse(mask, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out maskValue))
                    flag.BitMask = mask;
                flag.Inversion = GetBool(section, "Inversion", flag.Inversion);
                data.FlagsSettings.Add(flag);
            }

            // The index tables are rebuilt because both lists were just replaced.
            data.CreateIndexTable();
        }

        /// <summary>
        /// Writes the variables, flags and chart settings of <paramref name="data"/> to the file.
        /// </summary>
        public static void SaveStructToFile(ConfigData data, string fileName)
        {
            // StreamWriter(path) overwrites any existing file and writes UTF-8.
            using (StreamWriter sw = new StreamWriter(fileName))
            {
                ChartSettings chart = data.ChartSettingsStruct;
                sw.WriteLine("[Chart]");
                sw.WriteLine("Packet=" + chart.Packet.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("Scroll=" + chart.Scroll.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("AxisX=" + (chart.AxisX_Type == I2C_ScriptEngine.enumAxisXUnits.Time ? "Time" : "Count"));
                // Concatenating a bool gives "True" or "False", which bool.TryParse in GetBool
                // reads back regardless of case.
                sw.WriteLine("AutoRangeAxisY=" + chart.AutoRangeAxisY);
                sw.WriteLine("AxisYMin=" + chart.AxisYMin.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("AxisYMax=" + chart.AxisYMax.ToString(CultureInfo.InvariantCulture));

                // One section is written per list entry. On load, sections beyond Var32 are
                // ignored and missing ones take defaults.
                for (int i = 0; i < data.VarSettings.Count; i++)
                {
                    VariableSettings var = data.VarSettings[i];
                    sw.WriteLine();
                    sw.WriteLine("[Var" + (i + 1) + "]");
                    sw.WriteLine("Active=" + var.Active);
                    // Text is written as is. ReadIni trims it on load, and an empty name comes
                    // back as the default name, since GetString treats empty as missing.
                    sw.WriteLine("Name=" + var.VariableName);
                    sw.WriteLine("Type=" + var.Type);
                    sw.WriteLine("Sign=" + var.Sign);
                    // The "R" format with the invariant culture writes a value that GetDouble
                    // parses back to the same double on any locale, for instance 0.1 rather than a
                    // locale-dependent "0,1".
                    sw.WriteLine("Scale=" + var.Scale.ToString("R", CultureInfo.InvariantCulture));
                    sw.WriteLine("Offset=" + var.Offset.ToString("R", CultureInfo.InvariantCulture));
                    sw.WriteLine("Color=" + var.Color);
                }

                for (int i = 0; i < data.FlagsSettings.Count; i++)
                {
                    FlagSettings flag = data.FlagsSettings[i];
                    sw.WriteLine();
                    sw.WriteLine("[Flag" + (i + 1) + "]");
                    sw.WriteLine("Active=" + flag.Active);
                    sw.WriteLine("Variable=" + flag.VariableName);
                    sw.WriteLine("Name=" + flag.FlagName);
                    sw.WriteLine("BitMask=" + flag.BitMask);
                    sw.WriteLine("Inversion=" + flag.Inversion);
                }
            }
        }

        /// <summary>
        /// Reads "[Section]" and "key=value" lines (";" starts a comment line); no file gives no sections.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ReadIni(string fileName)
        {
            // Case-insensitive section names let "[chart]" match a lookup of "Chart".
            Dictionary<string, Dictionary<string, string>> ini =
                new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(fileName))
                return ini;

            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(fileName))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';')
                    continue;
                // A line counts as a header only if it both starts with '[' and ends with ']'.
                // Repeating a header reopens the existing section, so its keys merge and a later
                // duplicate key overwrites an earlier one.
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!ini.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        ini[name] = section;
                    }
                    continue;
                }
                // The line is split at the first '=', so a value may itself contain '='. "eq > 0"
                // drops lines with an empty key, and key lines before any header are dropped
                // because section is still null.
                int eq = line.IndexOf('=');
                if (section != null && eq > 0)
                    section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return ini;
        }

        private static Dictionary<string, string> GetSection(Dictionary<string, Dictionary<string, string>> ini, string name)
        {
            Dictionary<string, string> section;
            if (!ini.TryGetValue(name, out section))
                section = new Dictionary<string, string>();
            return section;
        }

        private static string GetString(Dictionary<string, string> section, string key, string defaultValue)
        {
            string value;
            // A key with an empty value is treated the same as a missing key.
            if (section.TryGetValue(key, out value) && value.Length != 0)
                return value;
            return defaultValue;
        }

        private static int GetInt(Dictionary<string, string> section, string key, int defaultValue)
        {
            int value;
            // A missing key yields "", which fails to parse and returns the default. "Packet= 100"
            // reaches here as "100" because ReadIni trimmed it.
            if (int.TryParse(GetString(section, key, ""), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return defaultValue;
        }

        private static double GetDouble(Dictionary<string, string> section, string key, double defaultValue)
        {
            double value;
            // NumberStyles.Float also accepts exponent forms such as "1E-05", which the "R" format
            // can write.
            if (double.TryParse(GetString(section, key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return defaultValue;
        }

        private static bool GetBool(Dictionary<string, string> section, string key, bool defaultValue)
        {
            bool value;
            // bool.TryParse accepts only "true" or "false", in any case and with surrounding
            // spaces, so "1" falls back to the default.
            if (bool.TryParse(GetString(section, key, ""), out value))
                return value;
            return defaultValue;
        }
    }
}
