/*
 * Base for the tab-separated NXT commands, which are framed by STX and ETX. The constructor sets
 * CommandName to the runtime class name, which NXTHostInteface relies on to find a class for a
 * frame and its _ACK reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SCADA.SMT.NXT
{
    /// <summary>
    /// 上位机接口
    /// </summary>
    public class HostInterfaceCommand : BaseCmd
    {
        protected HostInterfaceCommand()
        {
            CommandName = GetType().Name;
        }        

        public string CommandName { get; set; }

        public int SeqID { get; set; }

        /// <summary>
        /// 命令名\t序号\t本类各属性(按声明顺序, 与解析顺序一致), 以STX/ETX包裹
        /// </summary>
        public override List<byte> Encoding()
        {
            // DeclaredOnly takes only properties declared on the concrete class, so CommandName
            // and SeqID, declared here, are written just once, in front.
            var vals = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Select(p => p.GetValue(this))
                .Select(v => v is bool b ? b.BoolToResult() : v is DateTime t ? t.ToString("yyyyMMddHHmmss") : Convert.ToString(v));
            SendByte = string.Join("\t", new[] { CommandName, SeqID.ToString() }.Concat(vals)).CommandWarp();
            return SendByte;
        }
    }
}
