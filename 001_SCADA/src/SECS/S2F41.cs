/*
 * Models a remote command: a command name and a list of name/value parameters. Decoding reads the
 * base-parsed body as [RCMD, [[CPNAME, CPVAL]...]] into RCMD and Parameters. When no body is set,
 * Encoding builds the same tree from those properties, choosing each leaf's format code from its
 * runtime type. Parameter is the pair that both directions use.
 */
using System.Collections.Generic;
using System.Linq;

namespace SCADA.SECS
{
    /// <summary>
    /// 主机远程控制指令(RCMD、(CPNAME、CPVAL))
    /// </summary>
    public class S2F41 : BaseSxFx
    {
        /// <summary>
        /// 远程控制指令
        /// </summary>
        public string RCMD { get; set; }
        /// <summary>
        /// 命令参数列表
        /// </summary>
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
        /// <summary>
        /// 构造函数
        /// </summary>
        public S2F41() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bytes"></param>
        public S2F41(List<byte> bytes) : base(bytes)
        {
            // RCMD is a string, so the first item's decoded value must convert to string at
            // runtime.
            RCMD = MessageBody.SubMessageBody[0].Message;
            // Each parameter sub-list must have at least two items, and extra items are ignored. A
            // body with an empty parameter list gives an empty Parameters.
            Parameters = MessageBody.SubMessageBody[1].SubMessageBody.Select(t => new Parameter
            {
                CPNAME = t.SubMessageBody[0].Message,
                CPVAL = t.SubMessageBody[1].Message
            }).ToList();
        }

        public override List<byte> Encoding()
        {
            if (this.MessageBody == null)
            {
                this.MessageBody = new MessageBody
                {
                    SubMessageBody = new List<MessageBody>() {
                         new MessageBody
                         {
                             // RCMD must be non-null because GetType is called on it.
                             FormatCode = SECSEx.TypeToFormatCode(RCMD.GetType()),
                             Message= RCMD
                         },
                         new MessageBody
                         {
                             SubMessageBody=Parameters.Select(t=>new MessageBody
                             {
                                 SubMessageBody=new List<MessageBody>
                                 {
                                     new MessageBody
                                     {
                                         // CPNAME and CPVAL are dynamic, so each is coded from its
                                         // own runtime type, and both must be non-null.
                                         FormatCode=SECSEx.TypeToFormatCode(t.CPNAME.GetType()),
                                         Message=t.CPNAME
                                     },
                                     new MessageBody
                                     {
                                         FormatCode=SECSEx.TypeToFormatCode(t.CPVAL.GetType()),
                                         Message = t.CPVAL
                                     }
                                 }
                             }).ToList()
                         }
                      }
                };
            }
            return base.Encoding();
        }
    }
    /// <summary>
    /// 参数
    /// </summary>
    public class Parameter
    {
        public dynamic CPNAME { get; set; }
        public dynamic CPVAL { get; set; }
    }
}
