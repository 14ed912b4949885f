// Stand-in for the PSoC Programmer COM object (PSoCProgrammerCOM_ObjectClass of the interop assembly
// PP_COM_Wrapper), for the USB-I2C bridges it drives and for the I2C bus behind each bridge.
// The bus is simulated from a text file: its path comes from the environment variable BRIDGE_BUS_FILE,
// by default bridges.txt beside the exe. One item a line, '#' starts a comment:
//     bridge <name>     a bridge plugged in (e.g. "bridge MiniProg3/1234")
//     slave <hex>       a 7-bit slave address on the bus of the bridge named above it
// The file is re-read about once a second: a bridge that appears raises Connected, one that vanishes
// raises Disconnected (and closes the port if it was the open one). A missing file is an empty bus.
// Each slave is a 256-byte register file: the first byte written sets the register pointer, further
// bytes are stored; reads return bytes from the pointer; both auto-increment. Slaves answer only while
// the target power is on; an absent address NACKs. Power, voltage and speed are state of each bridge.
// A transfer takes a millisecond, as a USB round trip to a bridge does.
// Every method returns >= 0 on success and < 0 on failure, with the error text in the last out string.

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PP_COM_Wrapper
{
    public delegate void ProgrammerEventHandler(string progID);

    public class PSoCProgrammerCOM_ObjectClass
    {
        private const int S_OK = 0;
        private const int E_FAIL = -1;
        private const int PollPeriod = 1000;
        private const int TransferTime = 1;
        private static readonly string[] Voltages = { "5.0", "3.3", "2.5", "1.8" };

        private class Slave
        {
            public byte[] Registers = new byte[256];
            public int Pointer;
        }

        private class Bridge
        {
            public string Name;
            public Dictionary<byte, Slave> Slaves = new Dictionary<byte, Slave>();
            public bool Power;
            public string Voltage = "5.0";
            public enumI2Cspeed Speed = enumI2Cspeed.I2C_100K;
        }

        private readonly object sync = new object();
        private readonly string busFile;
        private readonly Timer timer;
        private List<Bridge> bridges;
        private Bridge open;

        /// <summary>
        /// Raised from a timer thread when a bridge appears in the bus file.
        /// </summary>
        public event ProgrammerEventHandler Connected;

        /// <summary>
        /// Raised from a timer thread when a bridge leaves the bus file.
        /// </summary>
        public event ProgrammerEventHandler Disconnected;

        public PSoCProgrammerCOM_ObjectClass()
        {
            busFile = Environment.GetEnvironmentVariable("BRIDGE_BUS_FILE");
            if (string.IsNullOrEmpty(busFile))
                busFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bridges.txt");

            // Bridges present at start are listed by GetPorts, not announced by Connected.
            bridges = ReadBus() ?? new List<Bridge>();
            timer = new Timer(Poll, null, PollPeriod, Timeout.Infinite);
        }

        #region Ports

        public int GetPorts(out object ports, out string strError)
        {
            lock (sync)
            {
                string[] names = new string[bridges.Count];
                for (int i = 0; i < bridges.Count; i++)
                    names[i] = bridges[i].Name;
                ports = names;
                strError = "";
                return S_OK;
            }
        }

        public int OpenPort(string portName, out string strError)
        {
            lock (sync)
            {
                Bridge bridge = bridges.Find(b => b.Name == portName);
                if (bridge == null)
                {
                    strError = "Port " + portName + " not found";
                    return E_FAIL;
                }
                open = bridge;
                strError = "";
                return S_OK;
            }
        }

        public int ClosePort(out string strError)
        {
            lock (sync)
            {
                open = null;
                strError = "";
                return S_OK;
            }
        }

        public int IsPortOpen(out int isOpen, out string strError)
        {
            lock (sync)
            {
                isOpen = (int)(open != null ? enumBooleans._true : enumBooleans._false);
                strError = "";
                return S_OK;
            }
        }

        /// <summary>
        /// Capabilities of a present bridge, open or not (see Capabilities).
        /// </summary>
        public int GetProgrammerCapsByName(string portName, out object caps, out string strError)
        {
            lock (sync)
            {
                caps = null;
                if (bridges.Find(b => b.Name == portName) == null)
                {
                    strError = "Port " + portName + " not found";
                    return E_FAIL;
                }
                caps = Capabilities();
                strError = "";
                return S_OK;
            }
        }

        public int GetProgrammerCapabilities(out object caps, out string strError)
        {
            lock (sync)
            {
                caps = null;
                if (NoPort(out strError))
                    return E_FAIL;
                caps = Capabilities();
                return S_OK;
            }
        }

        public int GetProgrammerVersion(out string version, out string strError)
        {
            lock (sync)
            {
                version = "";
                if (NoPort(out strError))
                    return E_FAIL;
                version = open.Name + ": simulated USB-I2C bridge, bus file " + busFile;
                return S_OK;
            }
        }

        /// <summary>
        /// The bridge speaks I2C only, the one protocol enumInterfaces names.
        /// </summary>
        public int SetProtocol(enumInterfaces protocol, out string strError)
        {
            lock (sync)
            {
                // The protocol argument is ignored, so any value succeeds here; the real object
                // switches the bridge to the interface given.
                return NoPort(out strError) ? E_FAIL : S_OK;
            }
        }

        #endregion

        #region Power

        public int GetPower(out int power, out string strError)
        {
            lock (sync)
            {
                power = (int)enumPower.NO_POWER;
                if (NoPort(out strError))
                    return E_FAIL;
                if (open.Power)
                    power = (int)enumPower.POWER_ON;
                return S_OK;
            }
        }

        public int PowerOn(out string strError)
        {
            return SetPower(true, out strError);
        }

        public int PowerOff(out string strError)
        {
            return SetPower(false, out strError);
        }

        /// <summary>
        /// The voltage set ("5.0", "3.3", "2.5" or "1.8") and, on success, all of them comma separated
        /// in the second string (the error text on failure).
        /// </summary>
        public int GetPowerVoltage(out string voltage, out string voltages)
        {
            lock (sync)
            {
                voltage = "";
                if (NoPort(out voltages))
                    return E_FAIL;
                voltage = open.Voltage;
                voltages = string.Join(",", Voltages);
                return S_OK;
            }
        }

        public int SetPowerVoltage(string voltage, out string strError)
        {
            lock (sync)
            {
                if (NoPort(out strError))
                    return E_FAIL;
                if (Array.IndexOf(Voltages, voltage) < 0)
                {
                    strError = "Voltage " + voltage + " is not supported";
                    return E_FAIL;
                }
                open.Voltage = voltage;
                return S_OK;
            }
        }

        #endregion

        #region I2C

        public int I2C_GetSpeed(out enumI2Cspeed speed, out string strError)
        {
            lock (sync)
            {
                speed = enumI2Cspeed.I2C_100K;
                if (NoPort(out strError))
                    return E_FAIL;
                speed = open.Speed;
                return S_OK;
            }
        }

        public int I2C_SetSpeed(enumI2Cspeed speed, out string strError)
        {
            lock (sync)
            {
                if (NoPort(out strError))
                    return E_FAIL;
                open.Speed = speed;
                return S_OK;
            }
        }

        /// <summary>
        /// Frees the bus: the simulated slaves never hold it, so this only needs an open port.
        /// </summary>
        public int I2C_ResetBus(out string strError)
        {
            lock (sync)
            {
                return NoPort(out strError) ? E_FAIL : S_OK;
            }
        }

        /// <summary>
        /// The 7-bit addresses that ACK (byte[], ascending): none while the power is off.
        /// </summary>
        public int I2C_GetDeviceList(out object devices, out string strError)
        {
            lock (sync)
            {
                devices = null;
                if (NoPort(out strError))
                    return E_FAIL;
                List<byte> list = new List<byte>();
                if (open.Power)
                    list.AddRange(open.Slaves.Keys);
                list.Sort();
                devices = list.ToArray();
                return S_OK;
            }
        }

        /// <summary>
        /// Writes dataIN (byte[]) to a 7-bit address. status (byte[]): [0] the address ACK (1 ACK, 0 NACK),
        /// then one ACK per byte. The first byte sets the register pointer, the others are stored from it.
        /// Without stop the next transfer is a repeated start; the slaves behave the same either way.
        /// </summary>
        public int I2C_SendData(byte deviceAddress, object dataIN, bool stop, out object status, out string strError)
        {
            Thread.Sleep(TransferTime);
            lock (sync)
            {
                status = null;
                if (NoPort(out strError))
                    return E_FAIL;
                byte[] data = (byte[])dataIN;
                byte[] acks = new byte[1 + data.Length];
                Slave slave = Answering(deviceAddress);
                if (slave != null)
                {
                    acks[0] = 1;
                    for (int i = 0; i < data.Length; i++)
                    {
                        if (i == 0)
                            slave.Pointer = data[0];
                        else
                        {
                            slave.Registers[slave.Pointer] = data[i];
                            slave.Pointer = (slave.Pointer + 1) & 0xFF;
                        }
                        acks[1 + i] = 1;
                    }
                }
                status = acks;
                return S_OK;
            }
        }

        /// <summary>
        /// Reads readLen bytes from a 7-bit address. dataOUT (byte[1 + readLen]): [0] the address ACK,
        /// then the bytes read from the register pointer on (0xFF when the address NACKed).
        /// </summary>
        public int I2C_ReadData(byte deviceAddress, int readLen, bool stop, out object dataOUT, out string strError)
        {
            Thread.Sleep(TransferTime);
            lock (sync)
            {
                dataOUT = null;
                if (NoPort(out strError))
                    return E_FAIL;
                byte[] data = new byte[1 + readLen];
                Slave slave = Answering(deviceAddress);
                if (slave != null)
                {
                    data[0] = 1;
                    for (int i = 1; i <= readLen; i++)
                    {
                        data[i] = slave.Registers[slave.Pointer];
                        slave.Pointer = (slave.Pointer + 1) & 0xFF;
                    }
                }
                else
                {
                    for (int i = 1; i <= readLen; i++)
                        data[i] = 0xFF;
                }
                dataOUT = data;
                return S_OK;
            }
        }

        #endregion

        #region Simulation

        /// <summary>
        /// Capabilities bytes: [1] bit 0 target power can be switched, [4] interfaces (enumProgrammerCaps),
        /// [5] voltages offered (enumVoltages bits).
        /// </summary>
        private static byte[] Capabilities()
        {
            byte[] caps = new byte[6];
            caps[1] = 0x01;
            caps[4] = (byte)enumProgrammerCaps.I2C;
            caps[5] = (byte)(enumVoltages.V5_0 | enumVoltages.V3_3 | enumVoltages.V2_5 | enumVoltages.V1_8);
            return caps;
        }

        private bool NoPort(out string strError)
        {
            strError = open == null ? "No port is open" : "";
            return open == null;
        }

        private int SetPower(bool on, out string strError)
        {
            lock (sync)
            {
                if (NoPort(out strError))
                    return E_FAIL;
                open.Power = on;
                return S_OK;
            }
        }

        /// <summary>
        /// The slave at a 7-bit address of the open bridge if it answers (present and powered), else null.
        /// </summary>
        private Slave Answering(byte deviceAddress)
        {
            Slave slave;
            if (open.Power && open.Slaves.TryGetValue(deviceAddress, out slave))
                return slave;
            return null;
        }

        /// <summary>
        /// Parses the bus file: the bridges in file order with fresh slaves; empty when the file is missing,
        /// null when it cannot be read now (being written).
        /// </summary>
        private List<Bridge> ReadBus()
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(busFile);
            }
            catch (FileNotFoundException)
            {
                lines = new string[0];
            }
            catch (DirectoryNotFoundException)
            {
                lines = new string[0];
            }
            catch (IOException)
            {
                return null;
            }

            List<Bridge> found = new List<Bridge>();
            Bridge current = null;
            foreach (string line in lines)
            {
                int comment = line.IndexOf('#');
                string text = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
                string[] words = text.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length != 2)
                    continue;

                string value = words[1].Trim();
                if (words[0] == "bridge")
                {
                    current = found.Find(b => b.Name == value);
                    if (current == null)
                    {
                        current = new Bridge { Name = value };
                        found.Add(current);
                    }
                }
                else if (words[0] == "slave" && current != null)
                {
                    byte address;
                    if (byte.TryParse(value, System.Globalization.NumberStyles.AllowHexSpecifier, null, out address)
                        && address <= 0x7F && !current.Slaves.ContainsKey(address))
                        current.Slaves.Add(address, new Slave());
                }
            }
            return found;
        }

        /// <summary>
        /// Timer callback: re-reads the bus, keeps the state of bridges and slaves still present,
        /// then raises the events outside the lock (handlers call back into this object).
        /// </summary>
        private void Poll(object state)
        {
            List<string> appeared = new List<string>();
            List<string> vanished = new List<string>();
            try
            {
                lock (sync)
                {
                    List<Bridge> found = ReadBus();
                    if (found != null)
                    {
                        foreach (Bridge old in bridges)
                            if (found.Find(b => b.Name == old.Name) == null)
                                vanished.Add(old.Name);

                        for (int i = 0; i < found.Count; i++)
                        {
                            Bridge old = bridges.Find(b => b.Name == found[i].Name);
                            if (old == null)
                            {
                                appeared.Add(found[i].Name);
                                continue;
                            }
                            foreach (byte address in new List<byte>(found[i].Slaves.Keys))
                                if (old.Slaves.ContainsKey(address))
                                    found[i].Slaves[address] = old.Slaves[address];
                            old.Slaves = found[i].Slaves;
                            found[i] = old;
                        }

                        bridges = found;
                        if (open != null && vanished.Contains(open.Name))
                            open = null;
                    }
                }

                foreach (string name in vanished)
                {
                    ProgrammerEventHandler handler = Disconnected;
                    if (handler != null)
                        handler(name);
                }
                foreach (string name in appeared)
                {
                    ProgrammerEventHandler handler = Connected;
                    if (handler != null)
                        handler(name);
                }
            }
            finally
            {
                timer.Change(PollPeriod, Timeout.Infinite);
            }
        }

        #endregion
    }
}
