/*
 * Reply to UNLOADCOMP, holding one row per unloaded component. NXTHostInteface copies SeqID,
 * MachineName and ModuleNo from the command. The class has no Result property, so no result is
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.SMT.NXT
{

    class UNLOADCOMP_ACK : HostInterfaceCommand
    {
        public UNLOADCOMP_ACK()
        {
        }

        /// <summary>
        /// The frame text is not read, so every field keeps its default after this constructor.
        /// </summary>
        public UNLOADCOMP_ACK(string str)
        {
        }
        /// <summary>
        /// 结果
        /// </summary>
        public List<UNLOADCOMPONENT_ACK> UNLOADCOMPONENT_ACKs { get; set; } = new List<UNLOADCOMPONENT_ACK>();

        public string MachineName { get; set; }

        public int ModuleNo { get; set; }

        public override List<byte> Encoding()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"{CommandName}\t{SeqID}\t{MachineName}\t{ModuleNo}\t");
            // The row count ends the header line, and then each row follows on its own
            // carriage-return line; with no rows the frame ends after 0 and the carriage return.
            sb.Append($"{UNLOADCOMPONENT_ACKs.Count}\r");
            sb.Append(string.Join("\r", UNLOADCOMPONENT_ACKs.Select(t => t.ToString())));

            string str = sb.ToString();
            SendByte = str.CommandWarp();
            return SendByte;
        }
    }

}
