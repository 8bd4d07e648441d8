/*
 * Maps each MicroLogix data file letter to its one-byte PCCC file type code.
 */
namespace SCADA.Drive.AllenBradley
{
    /// <summary>
    /// MicroLogix 数据文件类型(PCCC 文件类型码)
    /// </summary>
    public enum MicroLogixRegTypes : byte
    {
        O = 0x8B,
        I = 0x8C,
        S = 0x84,
        B = 0x85,
        T = 0x86,
        C = 0x87,
        R = 0x88,
        N = 0x89,
        F = 0x8A
    }
}
