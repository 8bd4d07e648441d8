/*
 * Sends the event table to the machine: a header of name, sequence and machine, then the event
 * count and one line per event, separated by carriage returns. For example, two events give SETEV,
 * 1, M1 and 2, then A ACK and B No ACK on two lines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{
    public class SETEV : HostInterfaceCommand
    {
        public SETEV()
        {
            CommandName = nameof(SETEV);
        }

        /// <summary>
        /// The base constructor still runs and sets CommandName to SETEV.
        /// </summary>
        public SETEV(string machineName)
        {
            MachineName = machineName;
        }

        /// <summary>
        /// 机台号
        /// </summary>
        public string MachineName { get; set; }

        /// <summary>
        /// 事件
        /// </summary>
        public List<NXTEvent> Events { get; set; } = new List<NXTEvent>();



        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"{CommandName}\t{SeqID}\t{MachineName}\t");

            // The count ends the header line, so the machine knows how many event lines follow.
            sb.Append($"{Events.Count}\r");
            // With no events the frame ends right after 0 and the carriage return.
            sb.Append(string.Join("\r", Events.Select(t => t.ToString())));

            string str = sb.ToString();
            SendByte = str.CommandWarp();
            return SendByte;
        }

    }


}
