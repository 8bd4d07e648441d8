using SCADA.Comm;
using System.Collections.Generic;

namespace SCADA.SMT.NXT
{
    /// <summary>
    ///NXT上位机接口协议
    /// </summary>
    public class NXTHostInteface : BaseDevice
    {
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }

        public override bool OnBeforeScan(List<string> regNames)
        {
            Comm.ResponseInfos = new List<ResponseInfo>()
            {
                new ResponseInfo(ResponseType.EndFlag){EndFlags=new byte[]{3}}
            };
            Comm.DataReceived -= Comm_DataReceived;
            Comm.DataReceived += Comm_DataReceived;
            return true;
        }

        /// <summary>
        /// 收到数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
        }


        public override void Dispose()
        {
            if (Comm != null)
            {

                Comm.DataReceived -= Comm_DataReceived;
            }
            base.Dispose();
        }

    }
}
