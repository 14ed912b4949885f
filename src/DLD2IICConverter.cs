using System;
using System.IO;
using System.Text;

namespace USBtoI2C
{
    /// <summary>
    /// Converts a bootloader .dld file into an I2C script.
    /// A .dld file is text, one bootloader record a line, written in hex without spaces
    /// (e.g. "FF380001020304050607"). Each record becomes one write to the slave:
    /// "w AA FF 38 00 01 02 03 04 05 06 07 p", one command a line.
    /// </summary>
    public class DLD2IICConverter
    {
        /// <summary>
        /// Reads the .dld file at path and builds the script that writes its records to the
        /// 7-bit address addr. Blank lines are skipped. The script has no empty lines and no
        /// line break after the last command (I2CBLForm runs it line by line).
        /// Returns false, with error set, when the file cannot be read, holds no record,
        /// or has a line that is not whole hex bytes.
        /// </summary>
        public bool ConvertDLDToIICScript(byte addr, string path, out string script, out string error)
        {
            script = "";
            error = "";

            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception ex)
            {
                error = "Cannot read the file \"" + path + "\": " + ex.Message;
                return false;
            }

            // The address becomes two upper-case hex digits, so 0x2A gives "2A". It is written as
            // given, with no shift for a read/write bit.
            string address = addr.ToString("X2");
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                // Trimming keeps surrounding spaces or a stray CR from failing the hex check.
                string record = lines[i].Trim();
                if (record.Length == 0)
                    continue;

                if (!IsHexBytes(record))
                {
                    error = "Line " + (i + 1) + " of the file \"" + path + "\" is not a record of hex bytes: " + record;
                    return false;
                }

                // The separator goes before every record except the first, so the script ends
                // without a line break.
                if (sb.Length > 0)
                    sb.Append("\r\n");
                sb.Append("w ").Append(address);
                // The length is even here because IsHexBytes checked it. Lower-case digits are
                // upper-cased on output.
                for (int j = 0; j < record.Length; j += 2)
                    sb.Append(' ').Append(record.Substring(j, 2).ToUpper());
                sb.Append(" p");
            }

            // Every record appends text, so an empty builder means the file held no record.
            if (sb.Length == 0)
            {
                error = "The file \"" + path + "\" holds no records.";
                return false;
            }

            script = sb.ToString();
            return true;
        }

        private static bool IsHexBytes(string s)
        {
            // An odd count of digits would leave half a byte.
            if (s.Length % 2 != 0)
                return false;
            foreach (char c in s)
            {
                if (!Uri.IsHexDigit(c))
                    return false;
            }
            return true;
        }
    }
}
