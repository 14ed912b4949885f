/*
 * Checks how ConfigData decodes the raw bytes of a variable, builds its tables of active
 * variables, and saves and loads its settings through VariablesPersistantData. WithVariable sets
 * one variable's type, sign, scale and offset, then stores its bytes one at a time, so GetValue
 * can be checked against a known decoding. The round trip writes an INI file, edits it to break or
 * drop keys, then deletes it, to check the defaults that loading falls back to.
 */
using System;
using System.IO;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    public class ConfigDataTests
    {
        /// <summary>
        /// The default scale of 1 and offset of 0 leave the decoded value unchanged, so the byte
        /// decoding is checked on its own.
        /// </summary>
        private static ConfigData WithVariable(int index, string type, bool sign, byte[] bytes, double scale = 1, double offset = 0)
        {
            ConfigData data = new ConfigData();
            data.VarSettings[index].Type = type;
            data.VarSettings[index].Sign = sign;
            data.VarSettings[index].Scale = scale;
            data.VarSettings[index].Offset = offset;
            // Byte i goes to position i of the variable, and the tests below expect position 0 to
            // be the low byte.
            for (int i = 0; i < bytes.Length; i++)
                data.SetVariable(index, i, bytes[i]);
            return data;
        }

        [Fact]
        public void IndexTablesFollowTheActiveVariablesInOrder()
        {
            ConfigData data = new ConfigData();
            data.VarSettings[2].Active = true;
            data.VarSettings[7].Active = true;
            data.VarSettings[31].Active = true;
            // The tables are built from the Active flags as they stand at this call, so the flags
            // are set first.
            data.CreateIndexTable();

            int[] table = null, aux = null;
            data.GetIndexTable(ref table);
            data.GetAuxIndexTable(ref aux);

            Assert.Equal(3, data.GetActiveVarsCount());
            // table lists the active indexes in ascending order and is padded with -1 to 32
            // entries. aux maps a variable index to its place in table, and gives -1 for an
            // inactive variable.
            Assert.Equal(32, table.Length);
            Assert.Equal(new[] { 2, 7, 31, -1 }, new[] { table[0], table[1], table[2], table[3] });
            Assert.Equal(-1, table[31]);
            Assert.Equal(new[] { -1, 0, 1, 2 }, new[] { aux[0], aux[2], aux[7], aux[31] });
            // A variable is found by its name, here "Var8" at index 7. An unknown name gives -1.
            Assert.Equal(7, data.GetIndexByName("Var8"));
            Assert.Equal(-1, data.GetIndexByName("nope"));
        }

        [Fact]
        public void ValueIsReadLowByteFirstByType()
        {
            Assert.Equal(200.0, WithVariable(0, "byte", false, new byte[] { 200 }).GetValue(0));
            // Read low byte first, 0x34, 0x12 gives 0x1234 = 4660. The four bytes below give
            // 0x12345678.
            Assert.Equal(0x1234 * 1.0, WithVariable(0, "int", false, new byte[] { 0x34, 0x12 }).GetValue(0));
            Assert.Equal(0x12345678 * 1.0, WithVariable(0, "long int", false, new byte[] { 0x78, 0x56, 0x34, 0x12 }).GetValue(0));
            // The float's four bytes come from BitConverter. 1.5 is exact as a float, so the
            // values are compared exactly.
            byte[] f = BitConverter.GetBytes(1.5f);
            Assert.Equal(1.5f, WithVariable(0, "float", false, f).GetValue(0));
        }

        [Fact]
        public void SignMakesTheTopBitNegative()
        {
            // With Sign set, the top bit counts as negative: 0xFF is -1, 0xFFFE is -2 and
            // 0xFFFFFFFD is -3. Without it, the same bits read as 65534 and 4294967293.
            Assert.Equal(-1.0, WithVariable(0, "byte", true, new byte[] { 0xFF }).GetValue(0));
            Assert.Equal(-2.0, WithVariable(0, "int", true, new byte[] { 0xFE, 0xFF }).GetValue(0));
            Assert.Equal(65534.0, WithVariable(0, "int", false, new byte[] { 0xFE, 0xFF }).GetValue(0));
            Assert.Equal(-3.0, WithVariable(0, "long int", true, new byte[] { 0xFD, 0xFF, 0xFF, 0xFF }).GetValue(0));
            Assert.Equal(4294967293.0, WithVariable(0, "long int", false, new byte[] { 0xFD, 0xFF, 0xFF, 0xFF }).GetValue(0));
        }

        [Fact]
        public void ScaleThenOffsetApply()
        {
            // The scale is applied first, then the offset: 10 * 0.5 - 3 = 2, and 2.5 * 2 + 1 = 6.
            Assert.Equal(10 * 0.5 - 3, WithVariable(4, "int", false, new byte[] { 10, 0 }, 0.5, -3).GetValue(4));
            Assert.Equal(2.5f * 2 + 1, WithVariable(4, "float", false, BitConverter.GetBytes(2.5f), 2, 1).GetValue(4));
        }

        [Fact]
        public void IniRoundTripKeepsSettingsAndMissingKeysGiveDefaults()
        {
            // GetTempFileName creates an empty file, and the finally block removes it even when an
            // assertion fails.
            string path = Path.GetTempFileName();
            try
            {
                ConfigData saved = new ConfigData();
                saved.VarSettings[7].Active = true;
                saved.VarSettings[7].VariableName = "temp";
                saved.VarSettings[7].Type = "long int";
                saved.VarSettings[7].Sign = true;
                saved.VarSettings[7].Scale = 0.125;
                saved.VarSettings[7].Offset = -40;
                saved.VarSettings[7].Color = "Red";
                // Number and FlagName are not set here. Loading is expected to give 4 and "gf3"
                // for index 3, and "gfF" for index 15, so the name carries the index in hex.
                FlagSettings flag = saved.FlagsSettings[3];
                flag.Active = true;
                flag.VariableName = "temp";
                flag.BitMask = "0000FF00";
                flag.Inversion = true;
                saved.FlagsSettings[3] = flag;
                saved.ChartSettingsStruct.AxisX_Type = I2C_ScriptEngine.enumAxisXUnits.Time;
                saved.ChartSettingsStruct.AxisYMax = 500;
                // Saving covers the variable, the flag and the chart settings, and loading into a
                // fresh ConfigData must bring all of them back.
                VariablesPersistantData.SaveStructToFile(saved, path);

                ConfigData loaded = new ConfigData();
                VariablesPersistantData.LoadFileToStruct(ref loaded, path);
                VariableSettings v = loaded.VarSettings[7];
                Assert.Equal(new object[] { true, "temp", "long int", true, 0.125, -40.0, "Red" },
                    new object[] { v.Active, v.VariableName, v.Type, v.Sign, v.Scale, v.Offset, v.Color });
                FlagSettings f = loaded.FlagsSettings[3];
                Assert.Equal(new object[] { 4, true, "temp", "gf3", "0000FF00", true },
                    new object[] { f.Number, f.Active, f.VariableName, f.FlagName, f.BitMask, f.Inversion });
                Assert.Equal(I2C_ScriptEngine.enumAxisXUnits.Time, loaded.ChartSettingsStruct.AxisX_Type);
                Assert.Equal(500, loaded.ChartSettingsStruct.AxisYMax);
                Assert.Equal(1, loaded.GetActiveVarsCount());

                // Drop a variable's name and scale, a bad bit mask, and the whole chart section.
                string text = File.ReadAllText(path)
                    .Replace("Name=temp\r\n", "").Replace("Name=temp\n", "")
                    .Replace("Scale=0.125", "Scale=abc")
                    .Replace("BitMask=0000FF00", "BitMask=XYZ")
                    .Replace("[Chart]", "[Other]");
                File.WriteAllText(path, text);
                // Loading over the same object checks that each bad or missing key takes its
                // default: the name becomes Var8, the unparsable scale becomes 1, the mask becomes
                // 00000000, the X axis becomes Count and AxisYMax becomes 1000. The offset, which
                // is still intact, keeps -40.
                VariablesPersistantData.LoadFileToStruct(ref loaded, path);
                Assert.Equal("Var8", loaded.VarSettings[7].VariableName);
                Assert.Equal(1.0, loaded.VarSettings[7].Scale);
                Assert.Equal(-40.0, loaded.VarSettings[7].Offset);
                Assert.Equal("00000000", loaded.FlagsSettings[3].BitMask);
                Assert.Equal(I2C_ScriptEngine.enumAxisXUnits.Count, loaded.ChartSettingsStruct.AxisX_Type);
                Assert.Equal(1000, loaded.ChartSettingsStruct.AxisYMax);

                // With the file gone, loading is expected to give the full default set: 32
                // variables, 16 flags and none active.
                File.Delete(path);
                VariablesPersistantData.LoadFileToStruct(ref loaded, path);
                Assert.Equal(32, loaded.VarSettings.Count);
                Assert.Equal(16, loaded.FlagsSettings.Count);
                Assert.Equal("key1", loaded.VarSettings[0].VariableName);
                Assert.Equal("gfF", loaded.FlagsSettings[15].FlagName);
                Assert.Equal(0, loaded.GetActiveVarsCount());
            }
            finally
            {
                // File.Delete does not throw for a missing file, so this is harmless after the
                // delete above.
                File.Delete(path);
            }
        }
    }
}
