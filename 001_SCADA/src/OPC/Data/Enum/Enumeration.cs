/*
 * Enumerations passed through the OPC DA COM interfaces, where they are marshalled as plain
 * integers, so their numeric values must match what servers send.
 */
namespace OPC.Data.Enum
{
    using System;

    /// <summary>
    /// Combine as flags: OPC_READABLE | OPC_WRITEABLE equals 3.
    /// </summary>
    [Flags]
    public enum OPCACCESSRIGHTS
    {
        OPC_READABLE = 1,
        OPC_WRITEABLE = 2
    }

    public enum OPCBROWSEDIRECTION
    {
        OPC_BROWSE_UP = 1,
        OPC_BROWSE_DOWN = 2,
        OPC_BROWSE_TO = 3
    }

    public enum OPCBROWSETYPE
    {
        OPC_BRANCH = 1,
        OPC_LEAF = 2,
        OPC_FLAT = 3
    }

    public enum OPCDATASOURCE
    {
        OPC_DS_CACHE = 1,
        OPC_DS_DEVICE = 2
    }

    public enum OPCENUMSCOPE
    {
        OPC_ENUM_PRIVATE_CONNECTIONS = 1,
        OPC_ENUM_PUBLIC_CONNECTIONS = 2,
        OPC_ENUM_ALL_CONNECTIONS = 3,
        OPC_ENUM_PRIVATE = 4,
        OPC_ENUM_PUBLIC = 5,
        OPC_ENUM_ALL = 6
    }

    public enum OPCEUTYPE
    {
        OPC_NOENUM,
        OPC_ANALOG,
        OPC_ENUMERATED
    }

    public enum OPCNAMESPACETYPE
    {
        OPC_NS_HIERARCHIAL = 1,
        OPC_NS_FLAT = 2
    }

    /// <summary>
    /// Unknown = 0 sits below every state a server reports.
    /// </summary>
    public enum OPCSERVERSTATE
    {
        Unknown = 0,
        OPC_STATUS_RUNNING = 1,
        OPC_STATUS_FAILED = 2,
        OPC_STATUS_NOCONFIG = 3,
        OPC_STATUS_SUSPENDED = 4,
        OPC_STATUS_TEST = 5
    }

    /// <summary>
    /// These are the low two bits of a quality word. LIMIT_CONST equals LOW | HIGH, so compare with
    /// equality after masking rather than with HasFlag.
    /// </summary>
    [Flags]
    public enum OPC_QUALITY_LIMIT
    {
        LIMIT_OK = 0,
        LIMIT_LOW = 1,
        LIMIT_HIGH = 2,
        LIMIT_CONST = 3
    }

    /// <summary>
    /// Masks that split a 16-bit quality word. With quality 0xC1, &amp; MASTER_MASK gives 0xC0
    /// (good), &amp; STATUS_MASK gives 0xC0 (OK) and &amp; LIMIT_MASK gives 1 (low).
    /// </summary>
    [Flags]
    public enum OPC_QUALITY_MASKS : short
    {
        LIMIT_MASK = 3,
        STATUS_MASK = 0xfc,
        MASTER_MASK = 0xc0
    }

    [Flags]
    public enum OPC_QUALITY_MASTER : short
    {
        QUALITY_BAD = 0,
        QUALITY_UNCERTAIN = 0x40,
        ERROR_QUALITY_VALUE = 0x80,
        QUALITY_GOOD = 0xc0
    }

    /// <summary>
    /// Status values include the master bits, so compare them with the quality masked by
    /// STATUS_MASK. For example, LOCAL_OVERRIDE 0xD8 &amp; MASTER_MASK is 0xC0 (good), while
    /// SENSOR_CAL 80 (0x50) gives 0x40 (uncertain).
    /// </summary>
    [Flags]
    public enum OPC_QUALITY_STATUS : short
    {
        BAD = 0,
        CONFIG_ERROR = 4,
        NOT_CONNECTED = 8,
        DEVICE_FAILURE = 12,
        SENSOR_FAILURE = 16,
        LAST_KNOWN = 20,
        COMM_FAILURE = 24,
        OUT_OF_SERVICE = 28,
        UNCERTAIN = 0x40,
        LAST_USABLE = 0x44,
        SENSOR_CAL = 80,
        EGU_EXCEEDED = 84,
        SUB_NORMAL = 88,
        OK = 0xc0,
        LOCAL_OVERRIDE = 0xd8
    }
}
