// Stand-in for the enums of the PSoC Programmer COM interop assembly (PP_COM_Wrapper):
// the members the Bridge Control Panel uses, aliases of one value sharing that value.

namespace PP_COM_Wrapper
{
    /// <summary>
    /// Target voltages. Each group of aliases is one bit of the capabilities byte 5; OFF is none.
    /// </summary>
    public enum enumVoltages
    {
        OFF = 0,
        V5_0 = 0x01, VOLTAGE_5V = V5_0, V_5_0 = V5_0, VOLTAGE_5_0 = V5_0,
        V3_3 = 0x02, VOLTAGE_3_3V = V3_3, V_3_3 = V3_3, VOLTAGE_3_3 = V3_3,
        V2_5 = 0x04, VOLTAGE_2_5V = V2_5, V_2_5 = V2_5, VOLTAGE_2_5 = V2_5,
        V1_8 = 0x08, VOLTAGE_1_8V = V1_8, V_1_8 = V1_8, VOLTAGE_1_8 = V1_8
    }

    /// <summary>
    /// I2C clock of the bridge, in kHz.
    /// </summary>
    public enum enumI2Cspeed
    {
        I2C_400K = 400, I2C_speed_400K = I2C_400K, I2C_SPEED_400 = I2C_400K,
        I2C_100K = 100, I2C_speed_100K = I2C_100K, I2C_SPEED_100 = I2C_100K, kHz_100 = I2C_100K,
        I2C_50K = 50, I2C_speed_50K = I2C_50K, I2C_SPEED_50 = I2C_50K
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
