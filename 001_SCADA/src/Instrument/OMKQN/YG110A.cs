/*
 * Parses 8-byte frames from a coil tester and raises OnParaReceived with a YG110AResultResponse.
 * The constructor sets the comm to expect 8-byte responses.
 */
using SCADA.Comm;
using SCADA.Instrument.OMKQN;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace SCADA.Instrument.OMKQN
{
    public class YG110A : BaseInstrument
    {
        public YG110A(IComm comm, int address) : base(comm, address)
        {
            comm.ResponseInfos = new System.Collections.Generic.List<ResponseInfo> { new ResponseInfo(ResponseType.Length) { Length = 8 } };
        }

        protected override void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            YG110AResultResponse resultResponse = new YG110AResultResponse(this);
            try
            {
                if (e.ReceivedData?.Count == 8)
                {
                    if (e.ReceivedData[0] == 0x54)
                    {
                        // Byte 0 must be 0x54, and byte 1 is not read. Bytes 2 to 7 are decoded as
                        // ASCII: "-OPEN-" gives NG with coil number 0, and any other text gives OK
                        // with the text parsed as an int. Non-numeric text throws into the catch,
                        // which sets the error message.
                        var hole = Encoding.ASCII.GetString(e.ReceivedData.Skip(2).ToArray());
                        resultResponse.Resutl = hole == "-OPEN-" ? MeasureResult.NG : MeasureResult.OK;
                        resultResponse.CoilNumber = hole == "-OPEN-" ? 0 : int.Parse(hole);
                    }
                    else
                    {
                        resultResponse.ErrorMsg = $"开头代码不正确,正确的开头是 0x54 收到的开头是 {e.ReceivedData[0]:X2}";
                    }

                }
                else
                {
                    // This branch is also taken when the data is null.
                    resultResponse.ErrorMsg = $"结果不到8字节";
                }
            }
            catch (Exception ex)
            {
                resultResponse.ErrorMsg = ex.Message;
            }

            OnParaReceived(resultResponse);

        }
    }
}
