/*
 * Checks that an NPM LNB command carrying a list of Verification objects encodes to UTF-8 XML and
 * decodes back to the same class and field values. The encoded bytes are parsed once as XML to
 * check the header, and then handed to NPMMessage.Decoding, which fills NPMCommand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SCADA.SMT.NPM;
using Xunit;

namespace SCADA.Tests.SecsSmt
{
    public class NpmMessageTests
    {
        [Fact]
        public void LnbCommandEncodesToXmlThatDecodesToTheSameClassAndValues()
        {
            // The second object sets a different subset of fields, with Operator present and no
            // Date or Parts, so decoding must cope with fields that are absent.
            var sent = new List<object>
            {
                new Verification { TransactionID = 5, Date = "20240102", MCNo = 2, FAdd = 10, Parts = "R0402", ReelID = "RL1", ChipRemain = 900 },
                new Verification { TransactionID = 6, MCNo = 3, Operator = "op" },
            };
            var bytes = new NPMLNBCommand { CommandName = nameof(Verification), SeqID = 9, NPMCommand = sent }.Encoding();
            // SeqID 9 is written into the XML as the text of Header/SessionId.
            Assert.Equal("9", XDocument.Parse(System.Text.Encoding.UTF8.GetString(bytes.ToArray())).Root.Element("Header").Element("SessionId").Value);

            var msg = new NPMMessage();
            msg.Decoding(bytes);

            // Cast throws if any decoded element is not a Verification, so this line also checks
            // the decoded class.
            var got = msg.NPMCommand.Cast<Verification>().ToList();
            Assert.Equal(2, got.Count);
            Assert.Equal((5, "20240102", 2, 10, "R0402", "RL1", 900), (got[0].TransactionID, got[0].Date, got[0].MCNo, got[0].FAdd, got[0].Parts, got[0].ReelID, got[0].ChipRemain));
            Assert.Equal((6, 3, "op"), (got[1].TransactionID, got[1].MCNo, got[1].Operator));
        }
    }
}
