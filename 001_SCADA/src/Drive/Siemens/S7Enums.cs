/*
 * Lists the supported S7 PLC models and the byte codes used in S7 and NCK requests. The area names
 * for bit, byte, word and double-word access share the code of their area, so the code alone does
 * not give the access width. Because values repeat, Enum.Parse accepts every name, but ToString on
 * a value may return any name bound to it.
 */
namespace SCADA.Drive.Siemens
{
    /// <summary>
    /// S7 PLC 型号
    /// </summary>
    public enum S7Type
    {
        S7_200,
        S7_200Smart,
        S7_300,
        S7_400,
        S7_1200,
        S7_1500
    }

    /// <summary>
    /// S7 存储区代码
    /// </summary>
    public enum S7AddressType : byte
    {
        /// <summary>
        /// S and SM with their B, W and D forms each collapse to one area code.
        /// </summary>
        S = 0x04, SB = 0x04, SW = 0x04, SD = 0x04,
        SM = 0x05, SMB = 0x05, SMW = 0x05, SMD = 0x05,
        AI = 0x06, AIW = 0x06,
        AQ = 0x07, AQW = 0x07,
        C = 0x1E,
        T = 0x1F,
        I = 0x81, IB = 0x81, IW = 0x81, ID = 0x81,
        Q = 0x82, QB = 0x82, QW = 0x82, QD = 0x82,
        M = 0x83, MB = 0x83, MW = 0x83, MD = 0x83,
        V = 0x84, VB = 0x84, VW = 0x84, VD = 0x84,
        /// <summary>
        /// V and all the data block names, including STRING and DTL, share 0x84, so the block
        /// number has to be carried separately from this code.
        /// </summary>
        DBX = 0x84, DBB = 0x84, DBW = 0x84, DBD = 0x84, STRING = 0x84, DTL = 0x84,
        L = 0x86, LB = 0x86, LW = 0x86, LD = 0x86
    }

    /// <summary>
    /// COTP PDU 类型
    /// </summary>
    public enum PDUType : byte
    {
        CR = 0xE0
    }

    /// <summary>
    /// 变量寻址语法标识
    /// </summary>
    public enum SyntaxID : byte
    {
        /// <summary>
        /// S7ANY is the syntax ID for PLC memory addresses; NCK selects the NC variable addressing
        /// used with NckArea and NCKModule.
        /// </summary>
        S7ANY = 0x10,
        NCK = 0x82
    }

    public enum FunctionCode : byte
    {
        Read = 0x04,
        Write = 0x05
    }

    /// <summary>
    /// NCK 区域
    /// </summary>
    public enum NckArea : byte
    {
        N = 0,
        C = 2
    }

    /// <summary>
    /// NCK 模块代码
    /// </summary>
    public enum NCKModule : byte
    {
        M = 0x1A,
        DIAGN = 0x3B,
        SEGA = 0x70,
        SSP = 0x72,
        SMA = 0x74,
        SPARPP = 0x7A
    }
}
