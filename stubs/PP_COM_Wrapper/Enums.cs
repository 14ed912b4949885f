// Stand-in for the enums of the PSoC Programmer COM interop assembly (PP_COM_Wrapper):
// the members the Bridge Control Panel uses.

namespace PP_COM_Wrapper
{
    /// <summary>
    /// Target voltages. Each is one bit of the capabilities byte 5; OFF is none.
    /// </summary>
    public enum enumVoltages
    {
        OFF = 0,
        V5_0 = 0x01,
        V3_3 = 0x02,
        V2_5 = 0x04,
        V1_8 = 0x08
    }

    /// <summary>
    /// I2C clock of the bridge, in kHz.
    /// </summary>
    public enum enumI2Cspeed
    {
        I2C_400K = 400,
        I2C_100K = 100,
        I2C_50K = 50
    }

    public enum enumBooleans
    {
        _false = 0,
        _true = 1
    }

    /// <summary>
    /// Target power as GetPower reports it.
    /// </summary>
    public enum enumPower
    {
        NO_POWER = 0,
        POWER_ON = 1
    }

    /// <summary>
    /// Bits of the capabilities byte 4 (interfaces the bridge offers).
    /// </summary>
    public enum enumProgrammerCaps
    {
        I2C = 0x01
    }

    /// <summary>
    /// Protocols SetProtocol selects.
    /// </summary>
    public enum enumInterfaces
    {
        I2C = 1
    }
}
