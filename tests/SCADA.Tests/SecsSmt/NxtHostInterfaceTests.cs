using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SCADA.Comm;
using SCADA.SMT.NXT;
using Xunit;

namespace SCADA.Tests.SecsSmt
{
    public class NxtHostInterfaceTests
    {
        const string T = "20240102030405";

        /// <summary>
        /// The machine is a loopback TcpServer: it sends each message to the connected host device,
        /// waits for one ACK frame, and returns the ACKs and the commands the device parsed.
        /// </summary>
        static (List<string> acks, List<HostInterfaceCommand> cmds) Exchange(List<NXTEvent> events, params string[] messages)
        {
            int port = TestNet.FreePort();
            // DataReceived fires off the test thread, so ACKs are handed over through a
            // BlockingCollection and taken with a timeout.
            var acks = new BlockingCollection<string>();
            var cmds = new List<HostInterfaceCommand>();
            var connected = new ManualResetEventSlim();
            using (var machine = new TcpServer(port, new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 3 } }))
            {
                machine.NewSessionAccepted += (s, e) => connected.Set();
                machine.DataReceived += (s, e) => acks.Add(Encoding.ASCII.GetString(e.ReceivedData.ToArray()));
                using (var host = new NXTHostInteface(new TcpComm("127.0.0.1", port), 0) { Events = events })
                {
                    // CommandReceived can run on another thread, so the list is locked both here
                    // and when the snapshot is returned.
                    host.CommandReceived += (s, c) => { lock (cmds) cmds.Add(c); };
                    host.BeginListen("");
                    Assert.True(connected.Wait(3000));
                    var got = new List<string>();
                    foreach (var m in messages)
                    {
                        machine.Broadcast(Encoding.ASCII.GetBytes("\u0002" + m + "\u0003"));
                        // A message that gets no ACK within 3000 ms adds nothing, so a missing ACK
                        // shows up as a shorter list. When one send holds two frames, only one ACK
                        // is taken.
                        if (acks.TryTake(out var a, 3000)) got.Add(a);
                    }
                    lock (cmds) return (got, cmds.ToList());
                }
            }
        }

        [Fact]
        public void HostParsesMachineMessagesAndAnswersEachWithItsAck()
        {
            var (acks, cmds) = Exchange(new List<NXTEvent>(),
                $"PCBCHECKOUT\t11\t{T}\tL1\tM1\t1\tPG1\tP001\t30\tOK",
                $"MCALARMON\t12\t{T}\tL1\tM1\t3\t0000ABCD\t00000001",
                $"MCSTATECHANGE\t13\t{T}\tL1\tM1\t3\tIDLE\tRUN",
                $"FEEDERUSAGE\t14\t{T}\tL1\tM1\t3\t2\r1\t2\tF01\t10\t0\t0\t0\t0\r1\t3\tF02\t7\t1\t0\t0\t0",
                $"HEADUSAGE\t15\t{T}\tL1\tM1\t3\t0",
                $"NOZZLEUSAGE\t16\t{T}\tL1\tM1\t3\t1\r1\t2\tN01\tNZ\t0\tOK\t5\t0\t0\t0\t0\t0\t0",
                $"PGCHANGE\t17\t{T}\tL1\tM1\t3\tL2\tPG2",
                $"PGCHANGEII\t18\t{T}\tL1\tM1\t3\tL2\tPG3",
                $"UNLOADCOMP\t19\t{T}\tL1\tM1\t3\t0",
                $"AUTOPGCHANGE\t30\t{T}\tL1\tM1\t3\tL2\tSRV\tPG4\t60",
                $"PRODCOMPLETED\t31\t{T}\tL1\tM1\t3\tL2\tNORMAL\tPG4\tP01\t4\t1",
                $"PARTSSUPPLY\t32\t{T}\tL1\tM1\t3\t1\t0\t5\t0\tTP\tPN1\tR1\tY\t1\t0\t0\t0",
                $"RECOVERYUP\t33\t{T}\tL1\tM1\t3\t1\t5\tPN1\tR1\tF1\tOK",
                // a bad date gets no ACK, and the KEEPALIVE after it is answered on the same link
                $"MCALARMON\t20\t2024-13-99\tL1\tM1\t3\t0000ABCD\t00000001\u0003\u0002KEEPALIVE\t25");
            // ACK layouts differ by message. For example, UNLOADCOMP_ACK has no OK field and ends
            // with \r, and AUTOPGCHANGE_ACK and PARTSSUPPLY_ACK end with two empty fields.
            Assert.Equal(new[]
            {
                "\u0002PCBCHECKOUT_ACK\t11\tOK\tM1\t1\tPG1\tP001\u0003",
                "\u0002MCALARMON_ACK\t12\tOK\tM1\t3\u0003",
                "\u0002MCSTATECHANGE_ACK\t13\tOK\tM1\t3\u0003",
                "\u0002FEEDERUSAGE_ACK\t14\tOK\tM1\t3\u0003",
                "\u0002HEADUSAGE_ACK\t15\tOK\tM1\t3\u0003",
                "\u0002NOZZLEUSAGE_ACK\t16\tOK\tM1\t3\u0003",
                "\u0002PGCHANGE_ACK\t17\tOK\tM1\t3\tL2\tPG2\u0003",
                "\u0002PGCHANGEII_ACK\t18\tOK\tM1\t3\tL2\tPG3\u0003",
                "\u0002UNLOADCOMP_ACK\t19\tM1\t3\t0\r\u0003",
                "\u0002AUTOPGCHANGE_ACK\t30\tOK\tL1\tM1\t3\tL2\tPG4\tPG4\t\t\u0003",
                "\u0002PRODCOMPLETED_ACK\t31\tOK\tM1\t3\tL2\tNORMAL\tPG4\tP01\u0003",
                "\u0002PARTSSUPPLY_ACK\t32\tOK\tL1\tM1\t3\t1\t0\t5\t0\tTP\tPN1\tR1\tY\t1\t0\t0\t0\t\t\u0003",
                "\u0002RECOVERYUP_ACK\t33\tOK\tM1\t3\t1\t5\tPN1\tR1\tF1\u0003",
                "\u0002KEEPALIVE_ACK\t25\u0003",
            }, acks);
            // There are 14 names here, against 14 frames sent. The frame with the bad date is
            // missing, so it is neither answered nor raised as a command.
            Assert.Equal(new[] { "PCBCHECKOUT", "MCALARMON", "MCSTATECHANGE", "FEEDERUSAGE", "HEADUSAGE", "NOZZLEUSAGE", "PGCHANGE", "PGCHANGEII", "UNLOADCOMP", "AUTOPGCHANGE", "PRODCOMPLETED", "PARTSSUPPLY", "RECOVERYUP", "KEEPALIVE" }, cmds.Select(c => c.CommandName));
            var checkout = (PCBCHECKOUT)cmds[0];
            // The fields map as follows: the panel id is P001, T becomes the DateTime, 30 is
            // CriticalMslRemainingTime, and OK is PanelStatus.
            Assert.Equal(("P001", new DateTime(2024, 1, 2, 3, 4, 5), 30, "OK"), (checkout.PanelID, checkout.Time, checkout.CriticalMslRemainingTime, checkout.PanelStatus));
            Assert.Equal(new[] { "F01", "F02" }, ((FEEDERUSAGE)cmds[3]).FeederUsageInfos.Select(f => f.FeederID));
            Assert.Equal(4, ((PRODCOMPLETED)cmds[10]).BlockCount);
            // the program changes encode their time as they parse it
            Assert.All(cmds.Skip(6).Take(2), c => Assert.Contains($"\t{T}\t", Encoding.ASCII.GetString(c.Encoding().ToArray())));
        }

        [Fact]
        public void EventSetToNoAckIsParsedButNotAnswered()
        {
            // NeedAck = false for MCALARMON turns off its ACK but not its parsing.
            var (acks, cmds) = Exchange(new List<NXTEvent> { new NXTEvent { EventName = "MCALARMON", NeedAck = false } },
                $"MCALARMON\t21\t{T}\tL1\tM1\t3\t0000ABCD\t00000001\u0003\u0002KEEPALIVE\t22");
            Assert.Equal(new[] { "\u0002KEEPALIVE_ACK\t22\u0003" }, acks);
            // Both frames are raised as commands, and their SeqID is the second field of each
            // frame.
            Assert.Equal(new[] { 21, 22 }, cmds.Select(c => c.SeqID));
        }
    }
}
