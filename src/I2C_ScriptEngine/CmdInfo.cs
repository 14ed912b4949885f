using System.Collections.Generic;

namespace I2C_ScriptEngine
{
    /// <summary>
    /// Kind of a compiled script command.
    /// </summary>
    public enum enumCmdType
    {
        CMD_I2C,
        CMD_VCC,
        CMD_SPEED,
        CMD_DELAY
    }

    /// <summary>
    /// Target voltage of the [vcc=..] command; VCC_0_0 switches the power off.
    /// </summary>
    public enum enumVcc
    {
        VCC_5_0,
        VCC_3_3,
        VCC_2_5,
        VCC_1_8,
        VCC_0_0
    }

    /// <summary>
    /// I2C clock of the [speed=..] command.
    /// </summary>
    public enum enumSpeed
    {
        SPEED_100K,
        SPEED_400K,
        SPEED_50K
    }

    /// <summary>
    /// What CmdInfo.timeStamp counts: passes of the script, or milliseconds since the run started.
    /// </summary>
    public enum enumAxisXUnits
    {
        Count,
        Time
    }

    /// <summary>
    /// Bits of dataInSettings.mode.
    /// </summary>
    public enum enumMode
    {
        /// <summary>The byte is read from the slave.</summary>
        Read = 0x1,
        /// <summary>A (repeated) start with the address goes before the byte.</summary>
        Start = 0x2,
        /// <summary>A stop follows the byte (after a read, the byte is NACKed).</summary>
        Stop = 0x8
    }

    /// <summary>
    /// Receives the results of a run, from the worker thread of the script engine.
    /// </summary>
    public interface ILog
    {
        /// <summary>One executed command, with its results.</summary>
        void AppendCommand(CmdInfo cmdInfo);

        void AppendError(int hr, string str);

        /// <summary>End of the run: 0 done, -100 stopped, another negative with the bridge's error text.</summary>
        void ExecutionDone(int hr, string strError);
    }

    /// <summary>
    /// Raised per script line while a script is compiled, lineNumber from 0 up to totalCount.
    /// </summary>
    public delegate void LineCompiledHandler(int totalCount, int lineNumber, bool fCancel);

    /// <summary>
    /// Result of compiling a script: result -2 nothing to run, another negative a syntax error whose first
    /// bad lexem is at RowPos (line, 1-based within the script) and ColPos (character, 1-based).
    /// </summary>
    public class RunResult
    {
        public int result;
        public int RowPos;
        public int ColPos;
    }

    /// <summary>
    /// One byte of an I2C command: mode bits of enumMode, the byte written (a placeholder for a read).
    /// A command without bytes holds one entry with an empty dataIn, for its mode bits.
    /// </summary>
    public class dataInSettings
    {
        public int mode;
        /// <summary>
        /// Starts empty, not null. CommandInfoI2C.Clone copies it without a null check.
        /// </summary>
        public byte[] dataIn = new byte[0];
        public int delay;
    }

    /// <summary>
    /// A byte read into a variable: dataOut[VarPos] is byte ByteIndex (0 the low byte) of variable VarIndex.
    /// </summary>
    public class VarParams
    {
        public int ByteIndex;
        public int VarIndex;
        /// <summary>
        /// For example, VarIndex 2, ByteIndex 1, VarPos 3 means dataOut[3] holds bits 8 to 15 of
        /// variable 2.
        /// </summary>
        public int VarPos;
    }

    /// <summary>
    /// A compiled script command and, once executed, its results.
    /// </summary>
    public abstract class CmdInfo
    {
        /// <summary>The command is the last one of its script line.</summary>
        public bool NewLine;
        /// <summary>Pass number (from 1) or milliseconds since the run started, as SetAxisXType says.</summary>
        public long timeStamp;
        /// <summary>Result code of the bridge call that executed the command.</summary>
        public int m_hr;

        public abstract enumCmdType GetCmdType();

        /// <summary>
        /// Puts a deep copy of this command into copy.
        /// </summary>
        public virtual void Clone(ref CmdInfo copy)
        {
            // A member-wise copy is deep enough only for commands with value fields alone.
            // Commands holding arrays or lists override this.
            copy = (CmdInfo)MemberwiseClone();
        }
    }

    /// <summary>
    /// A transfer: w (write), r (read) or s (8-bit address, its low bit the read bit) to Address (7-bit).
    /// dataOut: [0] the address ACK (1 ACK), then per byte the byte read or its ACK.
    /// </summary>
    public class CommandInfoI2C : CmdInfo
    {
        /// <summary>
        /// All collections start non-null, because Clone and IsNACKED index into them without
        /// checks.
        /// </summary>
        public List<dataInSettings> dataIn = new List<dataInSettings>();
        public byte[] dataOut = new byte[0];
        public List<VarParams> VarParams = new List<VarParams>();
        /// <summary>Indexes of the variables the command reads, each once.</summary>
        public List<int> ListOfActiveVars = new List<int>();
        /// <summary>
        /// For "s", the wire byte is Address shifted left by one plus the read bit. For example,
        /// 0x50 gives 0xA0 for a write and 0xA1 for a read.
        /// </summary>
        public int Address;
        /// <summary>"w", "r" or "s".</summary>
        public string Mode = "";

        public override enumCmdType GetCmdType()
        {
            return enumCmdType.CMD_I2C;
        }

        public override void Clone(ref CmdInfo copy)
        {
            CommandInfoI2C c = (CommandInfoI2C)MemberwiseClone();
            // Each list and array is copied, so later changes to the copy's bytes, results or
            // variables never reach the original, and the reverse also holds.
            c.dataIn = dataIn.ConvertAll(d => new dataInSettings { mode = d.mode, dataIn = (byte[])d.dataIn.Clone(), delay = d.delay });
            c.dataOut = (byte[])dataOut.Clone();
            c.VarParams = VarParams.ConvertAll(v => new VarParams { ByteIndex = v.ByteIndex, VarIndex = v.VarIndex, VarPos = v.VarPos });
            c.ListOfActiveVars = new List<int>(ListOfActiveVars);
            copy = c;
        }
    }

    /// <summary>
    /// [vcc=..]: sets the target voltage and switches the power on, or off for 0.0.
    /// </summary>
    public class CommandInfoVcc : CmdInfo
    {
        public enumVcc vcc;

        public override enumCmdType GetCmdType()
        {
            return enumCmdType.CMD_VCC;
        }
    }

    /// <summary>
    /// [speed=..]: sets the I2C clock of the bridge.
    /// </summary>
    public class CommandInfoSpeed : CmdInfo
    {
        public enumSpeed speed;

        public override enumCmdType GetCmdType()
        {
            return enumCmdType.CMD_SPEED;
        }
    }

    /// <summary>
    /// [delay=N]: waits N milliseconds.
    /// </summary>
    public class CommandInfoDelay : CmdInfo
    {
        public int delay;

        public override enumCmdType GetCmdType()
        {
            return enumCmdType.CMD_DELAY;
        }
    }
}
