/*
 * Runs barcode readers against TcpServer peers on free ports. A plain TcpServer pushes unasked
 * codes to a listening BarcodeReader. The Scanner helper answers each framed trigger with the next
 * label; a synchronous reader and a six-panel scanner use it, the scanner parsing size and weight
 * from one line. ResponseInfo cuts frames by end flags or by a fixed length.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SCADA.BarcodeReader;
using SCADA.Comm;
using Xunit;

namespace SCADA.Tests.CoreJobs
{
    public class BarcodeTests
    {
        /// <summary>
        /// Expression-bodied, so each use builds a new ResponseInfo that ends a frame at every line
        /// feed.
        /// </summary>
        static ResponseInfo Lf => new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0A } };

        /// <summary>
        /// A TcpServer peer that answers each trigger frame (framed by <paramref name="trigger"/>)
        /// with the next label from <paramref name="labels"/>.
        /// </summary>
        static TcpServer Scanner(int port, ResponseInfo trigger, params string[] labels)
        {
            int next = 0;
            var server = new TcpServer(port, trigger);
            // next++ % labels.Length cycles through the labels and starts over after the last one.
            server.DataReceived += (s, e) => ((Session)s).SendBytes(Encoding.ASCII.GetBytes(labels[next++ % labels.Length]));
            return server;
        }

        [Fact]
        public void ReaderRaisesUnaskedCodesAndStopsScanningOnDispose()
        {
            int port = TestNet.FreePort();
            using (var server = new TcpServer(port))
            {
                int sessions = 0;
                server.NewSessionAccepted += (s, e) => sessions++;
                var reader = new SCADA.BarcodeReader.BarcodeReader(new TcpComm("127.0.0.1", port, Lf), 1);
                var codes = new List<string>();
                reader.BarCodeReceived += (s, e) => codes.Add(e.Barcode);
                reader.BeginListen("", 20);
                Assert.True(TestNet.WaitUntil(() => sessions == 1));
                // Both codes go out in one send; the reader's line-feed framing splits them into
                // two frames, each keeping its terminator.
                server.Broadcast(Encoding.ASCII.GetBytes("A1\nB2\n"));
                Assert.True(TestNet.WaitUntil(() => codes.Count == 2));
                Assert.Equal(new[] { "A1\n", "B2\n" }, codes);
                Assert.Equal("B2\n", reader.ListenReg["Barcode"].StringValue);
                Assert.Equal(2, reader.ListenReg["Index"].Int32);

                var lastScan = reader.SystemReg[BaseDevice.SystemTag_LastScanTime];
                Assert.True(TestNet.WaitUntil(() => lastScan.StringValue != null));
                reader.Dispose();
                var stamp = lastScan.StringValue;
                Thread.Sleep(200);
                // At a 20 ms period, an unchanged stamp after 200 ms shows that Dispose stopped
                // the scan.
                Assert.Equal(stamp, lastScan.StringValue);
            }
        }

        [Fact]
        public void SyncReaderReadsTheCodeItTriggers()
        {
            int port = TestNet.FreePort();
            // The scanner frames its input at 0x0D, which "LON\r" ends with. The reader's Lf info
            // ends the reply at the \n of "QR-0001\r\n".
            using (Scanner(port, new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x0D } }, "QR-0001\r\n"))
            using (var reader = new SyncBarcodeReader(new TcpComm("127.0.0.1", port), 1))
            {
                Assert.True(TestNet.WaitUntil(() => reader.Comm.ConnectState == ConnectStates.Connected));
                Assert.Equal("QR-0001\r\n", reader.ReadBarcode(Encoding.ASCII.GetBytes("LON\r").ToList(), Lf));
            }
        }

        [Fact]
        public void SixPanelScanTriggersAndParsesSizeWeightAndCode()
        {
            int port = TestNet.FreePort();
            // With Length 1, every byte the scanner receives is a frame and gets the label back.
            using (Scanner(port, new ResponseInfo(ResponseType.Length) { Length = 1 }, "001A:ABC123,300,200,150,1.25\r\n"))
            using (var scan = new HKSixPannelScan(new TcpComm("127.0.0.1", port, Lf), 1))
            {
                string code = null;
                scan.BarCodeReceived += (s, e) => code = e.Barcode;
                scan.BeginListen("", 50);
                Assert.True(TestNet.WaitUntil(() => code != null));
                Assert.Equal("ABC123", code);
                // "001A" is taken as hex, 0x1A = 26. The weight 1.25 is held as 1250, while the
                // size fields stay 300, 200 and 150.
                Assert.Equal(0x1A, scan.ListenReg["Index"].Int32);
                Assert.Equal(new int?[] { 300, 200, 150, 1250 }, new[] { "Length", "Width", "Height", "Weight" }.Select(t => scan.ListenReg[t].Value));
            }
        }
    }
}
