/*
 * Decodes an XML reply back into objects, reading the Header first so that its CommandName selects
 * both the body element and the class to build.
 */
using SCADA.Drive;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
namespace SCADA.SMT.NPM
{
    /// <summary>
    /// NPMLNB消息
    /// </summary>
    public class NPMMessage : BaseMessage
    {

        public NPMMessage() : base(null, null)
        {

        }

        protected XDocument XmlDocment;

        public List<object> NPMCommand { get; set; }



        public override void Decoding(List<byte> responseMsg)
        {
            using (var sModel = new MemoryStream(responseMsg.ToArray()))
            {

                // The whole buffer must be one well-formed XML document, or Load throws.
                XmlDocment = XDocument.Load(sModel);
                var root = XmlDocment.Element("root");
                var header = root.Element("Header").Deserialize<Header>();
                var types = Assembly.GetExecutingAssembly().GetTypes();
                // Only children named Element under the command element are read; other children
                // are ignored.
                var currentElements = root.Element(header.CommandName).Elements("Element");
                // Searches the executing assembly for a concrete class in Header's namespace whose
                // name equals CommandName; First throws when no class matches, for example for an
                // unknown command.
                var currentType = types.Where(t => t.Namespace == typeof(Header).Namespace && t.IsClass && !t.IsAbstract && t.Name == header.CommandName).First();

                // Each Element becomes one object of that class, in document order.
                NPMCommand = currentElements.Select(p => XmlHelper.Deserialize(p, currentType, "Element")).ToList();
            }
        }
    }
}
