/*
 * Reads named tags from NJ/NX controllers over TCP using CIP framing. Each read first runs the
 * handshake inherited from the base class to get session and connection IDs. It copies them into a
 * single-tag command and sends that command under the channel lock. The first value of each kind
 * in the reply then becomes one register entry. Listening is split into one package per tag, so
 * every tag is fetched by its own request.
 */
using SCADA.Drive.CIP;

using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace SCADA.Drive.Omron
{
    [DisplayName("欧姆龙NJ/NX(CIP)")]
    [Description("此协议支持欧姆龙NJ/NX系列的PLC通过内置的以太网端口通信,无需配置,默认端口44818")]
    [Attr.DefaultCommWay(typeof(TcpComm), Port = 44818, CanShare = false)]
    public class CIP_NX : BaseCIP
    {
        public CIP_NX(IComm comm, int addr) : base(comm, addr)
        {
        }

        public CIP_NX(IComm comm, string addr) : base(comm, 0)
        {
        }

        /// <summary>
        /// CIP 定制
        /// </summary>
        /// <param name="regNameRange"></param>
        /// <returns></returns>
        public override Dictionary<string, RegInfo> ReadNReg(string regNameRange)
        {
            // Null is returned both when the handshake fails and when the reply carries an error
            // message, so callers must check for null rather than for an empty dictionary.
            if (Handshake())
            {
                var cmd = (CIPCmd)CreateCmd(regNameRange, DataDirect.Read);
                cmd.SessionID = SessionID;
                cmd.ConnectionID = ConnectedID;
                var result = (CIPMessage)SendCmd(cmd);
                if (result.ErrorMsg == null)
                {
                    // Only the first element of each value list is kept; a reply with several
                    // values still gives one entry, keyed by the tag name.
                    RegInfo reg = new RegInfo(this, regNameRange, new RegArea(), 0);
                    var item = result.MessageItems[0];
                    if (item.Data.Count > 0)
                        reg.Value = item.Data[0];
                    if (item.Int32.Count > 0)
                        reg.Int32 = item.Int32[0];
                    if (item.Int64.Count > 0)
                        reg.Int64 = item.Int64[0];
                    return new Dictionary<string, RegInfo> { { regNameRange, reg } };
                }
            }
            return null;
        }

        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var result = new CIPMessage(this, cmd.RegArea);
            if (Comm != null)
            {
                //包含完整的头部 Header 
                lock (Comm)
                {
                    try
                    {

                        // The reply is read in two steps: first the 24-byte header, then as many
                        // more bytes as the length field of that header states.
                        List<byte> recv = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                        {
                            Length = 24,//cip头部长度 
                            ComputeLengthFromData = (byte[] data) =>
                            {
                                //根据头部数据  头部中指定的数据长
                                var header = new CIPHeader(data.ToList());
                                return header.Length;
                            }
                        });
                        if (recv?.Count >= 24)
                        {
                            //判定头部长度
                            var cipHeader = new CIPHeader(recv);
                            // CIPMessage decodes the whole reply, header included.
                            result.MessageBody = recv;
                            return result;
                        }
                        else ///请求返回头部总长度不对
                            result.ErrorMsg = $"{GetType()}头部长度不到46 字节";
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the channel is printed and reported through ErrorMsg
                        // instead of being thrown to the caller.
                        ScadaExtersion.Print(ex);
                        result.ErrorMsg = ex.Message;
                    }
                }
            }
            else
                result.ErrorMsg = "Comm is Null";
            return result;
        }

        public BaseCmd CreateCmd(string tagName, DataDirect dataDirect = DataDirect.Read)
        {
            return new CIPCmd()
            {
                TagName = tagName,
                DataDirect = dataDirect,
                //这里一定要等于1个字节,可以返回该变量的详细信息(除了数组)      
                DataLength = 1
            };
        }

        protected override BaseCmd CreateCmd(RegArea regArea, int startAddress, int length, int slot, DataDirect dataDirect)
        {
            throw new NotImplementedException();
        }

        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            throw new NotImplementedException();
        }

        public override Dictionary<string, RegInfo> ReadNReg(string regName, int length = 1)
        {
            // Delegates to the single-tag read, so each call returns at most one entry.
            return ReadNReg(regName);
        }

        protected override List<ListenPackage> GetRegsRange(Dictionary<string, RegInfo> regs)
        {
            //暂时每个变量都是一个包
            return regs.Values.Select((t) =>
            {
                return new ListenPackage()
                {
                    ReadLength = 1,
                    StartReg = t.RegName,
                    Regs = new List<RegInfo>() { t }
                };
            }).ToList();
        }
    }
}
