using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Text.RegularExpressions;

namespace SCADA.Drive.CIP
{
    public abstract class BaseCIP : BaseProtocol
    {
        public int CmdIndex;
        internal uint SessionID { get; set; }
        internal uint OriginatorSerialNumber { get; set; }
        internal uint ConnectedID { get; set; }
        internal ProductAttribute ProductAttribute { get; set; }
        public BaseCIP(IComm comm, int address) : base(comm, address)
        {
            Thread.Sleep(1000);
        }
        internal bool Handshake()
        {
            if (ConnectState != ConnectStates.Connected)
            {
                var ret = false;
                var reqRegister = new CIPHeader
                {
                    CIPCmd = CIPCmdType.RequestRegister,
                    CommandSpecificData = new List<byte> { 1, 0, 0, 0 }
                }.Encoding();
                lock (Comm)
                {
                    try
                    {
                        OriginatorSerialNumber = (uint)Math.Abs(Guid.NewGuid().GetHashCode());
                        var resBytes = SendCmd(reqRegister);
                        if (resBytes != null && resBytes.Length >= 24)
                        {
                            SessionID = BitConverter.ToUInt32(resBytes, 4);
                            ProductAttribute = GetProductAttribute();
                            if (ProductAttribute != null)
                                ScadaExtersion.PrintDebugLine($"{DeviceID} 详细信息。IP='{Comm.CommInfo}',供应商 ID = {ProductAttribute.VendorID},设备类型 = {ProductAttribute.DeviceType}, 产品代码 = {ProductAttribute.ProductCode} 修订版本 ={ProductAttribute.Revision},产品名称 = '{ProductAttribute.ProductName},产品序列号 = {ProductAttribute.SerialNumber}。");
                            var assignConn = new CIPHeader
                            {
                                CIPCmd = CIPCmdType.RequestOpen,
                                SessionID = SessionID
                            };
                            var byteArray = new List<Byte>() { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0xB2, 0x00, 0x2E, 0x00, 0x54, 0x02, 0x20, 0x06, 0x24, 0x01, 0x00, 0x00, 0x02, 0x00, 0x00, 0x80, 0x01, 0x00, 0xFE, 0x80, 0x02, 0x00, 0x1B, 0x05, (byte)OriginatorSerialNumber, (byte)(OriginatorSerialNumber >> 8), (byte)(OriginatorSerialNumber >> 16), (byte)(OriginatorSerialNumber >> 24), 0x02, 0x00, 0x00, 0x00, 0x80, 0x84, 0x1E, 0x00, 0x02, 0x43, 0x80, 0x84, 0x1E, 0x00, 0x02, 0x43, 0xA3, 0x02, 0x20, 0x02, 0x24, 0x01 };
                            assignConn.CommandSpecificData = byteArray;
                            resBytes = SendCmd(assignConn.Encoding());
                            if (resBytes != null && resBytes.Length >= 70)
                            {
                                ConnectedID = BitConverter.ToUInt32(resBytes, 44);
                                OriginatorSerialNumber = BitConverter.ToUInt32(resBytes, 58);
                                ret = true;
                            }
                            else ScadaExtersion.PrintDebugLine($"{GetType().Name} 在连接管理请求时收到的数据头部不正确,长度不等于{70}");
                        }
                        else ScadaExtersion.PrintDebugLine($"{GetType().Name} 在握手时收到的数据长度小于{reqRegister.Count}");
                    }
                    catch (Exception ex) { ScadaExtersion.Print(ex); }
                }
                ConnectState = ret ? ConnectStates.Connected : ConnectStates.Disconnect;
                return ret;
            }
            return true;
        }
        byte[] SendCmd(List<byte> sendBytes) => Comm.ReadBytes(sendBytes, new ResponseInfo(ResponseType.LengthAndUnknownLength)
        {
            Length = 24,
            ComputeLengthFromData = data => BitConverter.ToUInt16(data, 2)
        })?.ToArray();
        ProductAttribute GetProductAttribute()
        {
            try
            {
                var byteArray = new List<Byte>() { 0x6F, 0x00, 0x16, 0x00 };
                byteArray.AddRange(BitConverter.GetBytes(SessionID));
                byteArray.AddRange(new List<Byte>() { 0x00, 0x00, 0x00, 0x00, 0x40, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0xB2, 0x00, 0x06, 0x00, 0x01, 0x02, 0x20, 0x01, 0x24, 0x01 });
                var resBytes = SendCmd(byteArray);
                if (resBytes != null && resBytes.Length >= 24)
                {
                    return new ProductAttribute
                    {
                        VendorID = BitConverter.ToInt16(resBytes, 44),
                        DeviceType = BitConverter.ToInt16(resBytes, 46),
                        ProductCode = BitConverter.ToInt16(resBytes, 48),
                        Revision = BitConverter.ToInt16(resBytes, 50),
                        Status = BitConverter.ToInt16(resBytes, 52),
                        SerialNumber = BitConverter.ToInt32(resBytes, 54),
                        ProductName = ScadaExtersion.ListToString(resBytes, 58)
                    };
                }
                else
                {
                    ScadaExtersion.PrintDebugLine($"{GetType().Name} 在获取设备属性时收到的头部数据长度不正确,应该收到的长度为{24}");
                    return null;
                }
            }
            catch (Exception ex) { ScadaExtersion.Print(ex); return null; }
        }
        public override void BeginListen(string regNames, int pollTime = 500) => BeginListen(Regex.Split(Regex.Replace(Regex.Replace(Regex.Replace(regNames, "[;|；]{1,}", ";"), "^;", ""), ";$", ""), ";").ToList(), pollTime);
        protected abstract BaseCmd CreateCmd(RegArea regArea, int startAddress, int length, int slot, DataDirect dataDirect);
        internal override Dictionary<string, RegInfo> GetRegistersByRangeName(string regNameRange)
        {
            if (string.IsNullOrEmpty(regNameRange)) return new Dictionary<string, RegInfo>();
            return new Dictionary<string, RegInfo> { { regNameRange, new RegInfo(this, regNameRange, new RegArea(), 0) } };
        }
    }
}
