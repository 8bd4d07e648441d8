/*
 * Pairs an event name with whether it needs a reply. ToString gives the line SETEV sends, e.g.
 * PRODCOMPLETED No ACK.
 */
namespace SCADA.SMT.NXT
{
    public class NXTEvent
    {
        /// <summary>
        /// 状态值栏
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// 是否需要回复
        /// </summary>
        public bool NeedAck { get; set; } = true;

        public override string ToString()
        {
            return EventName + " " + (NeedAck ? "ACK" : "No ACK");
        }
    }
}
