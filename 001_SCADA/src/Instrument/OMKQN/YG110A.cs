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
            comm.EFs = new System.Collections.Generic.List<CommEndFlag> { new CommEndFlag { FixedLength = 8 } };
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
                        var hole = Encoding.ASCII.GetString(e.ReceivedData.Skip(2).ToArray());
                        resultResponse.Resutl = hole == "-OPEN-" ? MeasureResult.NG : MeasureResult.OK;
                        resultResponse.CoilNumber = int.Parse(hole);
                    }
                    else
                    {
                        resultResponse.ErrorMsg = $"结尾代码不正确,正确的结尾是 0x55,0xaa 收到的结尾是 {e.ReceivedData[0xFD]:X2},{e.ReceivedData[0xFE]:X2}";
                    }

                }
                else
                {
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
