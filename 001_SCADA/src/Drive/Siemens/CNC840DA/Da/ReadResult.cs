namespace SCADA.Drive.Siemens.CNC840DA.Da
{
    /// <summary>
    /// Read result
    /// </summary>
    public class ReadResult
    {
    }
}
