/*
 * Carries the byte count of one arrival into OnDataReceived.
 */
namespace SCADA.Comm
{
    public class DataArrived
    {
        public int ArrivedDataCount { get; set; }

    }
}
