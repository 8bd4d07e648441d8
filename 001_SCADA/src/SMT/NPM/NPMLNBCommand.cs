/*
 * Builds an outgoing XML message: a root element holding a Header, then an element named
 * CommandName with one Element child per NPMCommand object, stored and returned as UTF-8 bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SCADA.SMT.NPM
{
    public class NPMLNBCommand : BaseCmd
    {
        public string CommandName { get; set; }
        public int SeqID { get; set; }

        public List<object> NPMCommand { get; set; }

        public override List<byte> Encoding()
        {
            XElement na = new XElement("root");
            // The session id carries SeqID, and the result code is set to 0 on every message sent.
            na.Add(new Header { SessionId = SeqID, CommandName = CommandName, ResultCode = 0 }.ToXElement());

            // CommandName must be a valid XML name, or the XElement constructor throws.
            XElement cmd = new XElement(CommandName);
            foreach (var item in NPMCommand)
            {
                cmd.Add(XElement.Parse(item.Serializer("Element")));
            }
            na.Add(cmd);


            SendByte = System.Text.Encoding.UTF8.GetBytes(na.ToString()).ToList();
            return SendByte;
        }
    }
}
