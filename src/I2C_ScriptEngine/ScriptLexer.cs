using System;
using System.Collections.Generic;
using System.Globalization;
using USBtoI2C;

namespace I2C_ScriptEngine
{
    /// <summary>
    /// Kind of a lexem; SCRIPT_KEY_WORD as a Syntax_Status marks the first lexem in error.
    /// </summary>
    public enum LexemType
    {
        SCRIPT_NONE,
        SCRIPT_KEY_WORD,
        SCRIPT_MSG,
        SCRIPT_COMMENT,
        SCRIPT_ERROR
    }

    /// <summary>
    /// A word of a script line. St_Pos is its first character in the line, End_Pos the one after it.
    /// </summary>
    public class Lexem
    {
        /// <summary>
        /// The line index given to SetCommandLine, 0-based.
        /// </summary>
        public int LNumber;
        public int St_Pos;
        public int End_Pos;
        public string LexName;
        public LexemType LexType;
        public LexemType Syntax_Status;

        // What the lexer resolved: a hex byte's value; a bracket command's kind and value
        // (milliseconds, enumVcc or enumSpeed); a variable's index and byte index.
        internal int Value;
        internal enumCmdType Command;
        /// <summary>
        /// -1: the lexem is not a variable.
        /// </summary>
        internal int VarIndex = -1;
        internal int ByteIndex;
    }

    /// <summary>
    /// The lexems of the script lines of one command (or of a whole script).
    /// </summary>
    public class CLexemTable
    {
        public List<Lexem> LexemTable = new List<Lexem>();

        public void Clear()
        {
            LexemTable.Clear();
        }

        public void RemoveAt(int index)
        {
            LexemTable.RemoveAt(index);
        }

        /// <summary>
        /// Gives the line numbers of the first and the last lexem; false when the table is empty.
        /// </summary>
        public bool GetCurrentLinePos(ref int startLine, ref int endLine)
        {
            if (LexemTable.Count == 0)
                return false;
            startLine = LexemTable[0].LNumber;
            endLine = LexemTable[LexemTable.Count - 1].LNumber;
            return true;
        }

        /// <summary>
        /// True when the table ends with a message (address, data, x, variable), or with one and a comment
        /// on its line: the command runs on to the next line.
        /// </summary>
        public bool RunsOn()
        {
            int n = LexemTable.Count;
            if (n > 0 && LexemTable[n - 1].LexType == LexemType.SCRIPT_MSG)
                return true;
            // A comment counts only on the message's own line.
            return n >= 2 && LexemTable[n - 1].LexType == LexemType.SCRIPT_COMMENT
                && LexemTable[n - 2].LexType == LexemType.SCRIPT_MSG && LexemTable[n - 2].LNumber == LexemTable[n - 1].LNumber;
        }
    }

    /// <summary>
    /// Splits a script line into lexems appended to a table. Blanks and commas separate words.
    /// Key words: w r s p, and a bracket command [delay=N] [vcc=5.0|3.3|2.5|1.8|0.0] [speed=400K|100K|50K]
    /// (case and blanks inside free, the unit V or K optional). Messages: a hex byte of one or two digits,
    /// x, @name and @Nname (byte N of an active variable, N below its size). ';' starts a comment to the
    /// end of the line. Anything else, a malformed bracket command or an unknown variable is an error.
    /// </summary>
    public class CLexemAnalizer
    {
        private CLexemTable table;
        private string line = "";
        private int lineNumber;

        public CLexemAnalizer(CLexemTable table)
        {
            this.table = table;
        }

        public void SetCommandLine(string line, int lineNumber)
        {
            // A null line is taken as empty.
            this.line = line ?? "";
            this.lineNumber = lineNumber;
        }

        /// <summary>
        /// Appends the lexems of the line set by SetCommandLine; variables are looked up in cfg (none if null).
        /// </summary>
        public void StripCommand(ConfigData cfg)
        {
            int i = 0;
            while (i < line.Length)
            {
                char c = line[i];
                // Commas separate like blanks: "50,01" is two bytes.
                if (char.IsWhiteSpace(c) || c == ',')
                {
                    i++;
                    continue;
                }

                int end;
                Lexem lexem;
                if (c == ';')
                {
                    end = line.Length;
                    lexem = NewLexem(i, end, LexemType.SCRIPT_COMMENT);
                }
                else if (c == '[' && line.IndexOf(']', i) >= 0 && (line.IndexOf(';', i) < 0 || line.IndexOf(';', i) > line.IndexOf(']', i)))
                {
                    // '[' opens a bracket command only when ']' follows on the line before any
                    // ';'; otherwise it is read as an ordinary word and ends up an error. End_Pos
                    // is one past ']'.
                    end = line.IndexOf(']', i) + 1;
                    // Stays an error unless ParseBracket accepts it.
                    lexem = NewLexem(i, end, LexemType.SCRIPT_ERROR);
                    if (ParseBracket(lexem))
                        lexem.LexType = LexemType.SCRIPT_KEY_WORD;
                }
                else
                {
                    end = i + 1;
                    // A word also ends at ';' or '[': "01;c" gives 01 and a comment.
                    while (end < line.Length && !char.IsWhiteSpace(line[end]) && line[end] != ',' && line[end] != ';' && line[end] != '[')
                        end++;
                    lexem = NewLexem(i, end, LexemType.SCRIPT_ERROR);
                    Classify(lexem, cfg);
                }
                table.LexemTable.Add(lexem);
                i = end;
            }
        }

        private Lexem NewLexem(int start, int end, LexemType type)
        {
            Lexem lexem = new Lexem();
            lexem.LNumber = lineNumber;
            lexem.St_Pos = start;
            lexem.End_Pos = end;
            lexem.LexName = line.Substring(start, end - start);
            lexem.LexType = type;
            lexem.Syntax_Status = LexemType.SCRIPT_NONE;
            return lexem;
        }

        private static void Classify(Lexem lexem, ConfigData cfg)
        {
            string name = lexem.LexName.ToLowerInvariant();
            int value;
            if (name == "w" || name == "r" || name == "s" || name == "p")
                lexem.LexType = LexemType.SCRIPT_KEY_WORD;
            else if (name == "x")
                lexem.LexType = LexemType.SCRIPT_MSG;
            else if (name.Length <= 2 && int.TryParse(name, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                // One or two hex digits, 00 to FF; "100" or "0x" is an error.
                lexem.Value = value;
                lexem.LexType = LexemType.SCRIPT_MSG;
            }
            else if (name.StartsWith("@") && ResolveVariable(lexem, cfg))
                lexem.LexType = LexemType.SCRIPT_MSG;
        }

        private static bool ResolveVariable(Lexem lexem, ConfigData cfg)
        {
            // A name not resolved here leaves the lexem SCRIPT_ERROR.
            string name = lexem.LexName.Substring(1);
            int byteIndex = 0;
            if (cfg == null || name.Length == 0)
                return false;
            // One leading digit is the byte index, 0 to 9: @1temp is byte 1 of temp.
            if (char.IsDigit(name[0]))
            {
                byteIndex = name[0] - '0';
                name = name.Substring(1);
            }
            int index = cfg.GetIndexByName(name);
            // The byte index must be below the size: @2v of a 2-byte variable is an error.
            if (index < 0 || !cfg.VarSettings[index].Active || byteIndex >= VariableSize(cfg.VarSettings[index].Type))
                return false;
            lexem.VarIndex = index;
            lexem.ByteIndex = byteIndex;
            return true;
        }

        private static int VariableSize(string type)
        {
            // A null or unknown type counts as 2 bytes.
            switch ((type ?? "").ToUpperInvariant())
            {
                case "BYTE":
                    return 1;
                case "LONG INT":
                case "FLOAT":
                    return 4;
                default:
                    return 2;
            }
        }

        private static bool ParseBracket(Lexem lexem)
        {
            // Here the lexem always starts with '[' and ends with ']'.
            string inner = lexem.LexName.Substring(1, lexem.LexName.Length - 2).ToLowerInvariant();
            // A null separator splits on white space, so this drops every blank: "[ delay = 10 ]"
            // reads as delay=10.
            inner = string.Concat(inner.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            int eq = inner.IndexOf('=');
            if (eq < 0)
                return false;
            string key = inner.Substring(0, eq);
            string value = inner.Substring(eq + 1);

            switch (key)
            {
                case "delay":
                    int ms;
                    // Digits only, no sign; a value past int.MaxValue fails to parse and makes the
                    // command an error.
                    if (value.Length == 0 || !char.IsDigit(value[0]) || !int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out ms))
                        return false;
                    lexem.Command = enumCmdType.CMD_DELAY;
                    lexem.Value = ms;
                    return true;

                case "vcc":
                    // TrimEnd removes every trailing v, so the length check keeps it to one:
                    // "5.0vv" is rejected.
                    int vcc = Array.IndexOf(new string[] { "5.0", "3.3", "2.5", "1.8", "0.0" }, value.TrimEnd('v'));
                    if (vcc < 0 || value.Length > 4)
                        return false;
                    lexem.Command = enumCmdType.CMD_VCC;
                    // Value keeps the enum as int; BracketCommand casts it back.
                    lexem.Value = (int)new enumVcc[] { enumVcc.VCC_5_0, enumVcc.VCC_3_3, enumVcc.VCC_2_5, enumVcc.VCC_1_8, enumVcc.VCC_0_0 }[vcc];
                    return true;

                case "speed":
                    // One trailing k is optional: "400" and "400k" are the same.
                    int speed = Array.IndexOf(new string[] { "400", "100", "50" }, value.EndsWith("k") ? value.Substring(0, value.Length - 1) : value);
                    if (speed < 0)
                        return false;
                    lexem.Command = enumCmdType.CMD_SPEED;
                    lexem.Value = (int)new enumSpeed[] { enumSpeed.SPEED_400K, enumSpeed.SPEED_100K, enumSpeed.SPEED_50K }[speed];
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Checks the lexems of a table as a run of commands. A command: w or r and a 7-bit address, or s and
    /// an 8-bit address (low bit 1 reads); then for a write hex bytes, for a read x or variables; then
    /// optionally p (stop). A command not ended by p ends at the next key word (w r s: a repeated start;
    /// a bracket command) or at the end of the table. The first lexem in error gets Syntax_Status
    /// SCRIPT_KEY_WORD, the others SCRIPT_NONE.
    /// </summary>
    public class CSyntaxAnalizer
    {
        private CLexemTable table;

        public CSyntaxAnalizer(CLexemTable table)
        {
            this.table = table;
        }

        public void AnalizeCommand()
        {
            // Marks from an earlier check are reset first.
            foreach (Lexem lexem in table.LexemTable)
                lexem.Syntax_Status = LexemType.SCRIPT_NONE;
            Lexem error = FindError(table.LexemTable);
            if (error != null)
                error.Syntax_Status = LexemType.SCRIPT_KEY_WORD;
        }

        private static Lexem FindError(List<Lexem> lexems)
        {
            Lexem command = null;       // the w, r or s of the open command
            bool addressSeen = false;
            bool read = false;

            foreach (Lexem lexem in lexems)
            {
                string name = lexem.LexName.ToLowerInvariant();
                switch (lexem.LexType)
                {
                    case LexemType.SCRIPT_COMMENT:
                        continue;

                    case LexemType.SCRIPT_ERROR:
                        return lexem;

                    case LexemType.SCRIPT_KEY_WORD:
                        // A key word right after w, r or s, before any address, is the error.
                        if (command != null && !addressSeen)
                            return lexem;
                        if (name == "p")
                        {
                            if (command == null)
                                return lexem;
                            command = null;
                        }
                        else if (name == "w" || name == "r" || name == "s")
                        {
                            command = lexem;
                            addressSeen = false;
                        }
                        else
                            command = null;
                        break;

                    case LexemType.SCRIPT_MSG:
                        // After the address a read takes only x or variables and a write only hex
                        // bytes.
                        bool hex = name != "x" && !name.StartsWith("@");
                        // A message outside a transfer.
                        if (command == null)
                            return lexem;
                        string kind = command.LexName.ToLowerInvariant();
                        if (!addressSeen)
                        {
                            // The address must be a hex byte, at most 7F for w and r; s takes any
                            // byte.
                            if (!hex || (kind != "s" && lexem.Value > 0x7F))
                                return lexem;
                            addressSeen = true;
                            read = kind == "r" || (kind == "s" && (lexem.Value & 1) != 0);
                        }
                        else if (hex == read)
                            return lexem;
                        break;
                }
            }
            // A transfer left without an address is reported at its w, r or s.
            if (command != null && !addressSeen)
                return command;
            return null;
        }
    }
}
