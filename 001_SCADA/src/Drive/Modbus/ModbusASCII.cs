/*
 * Implements the Modbus ASCII variant. A command is rendered as hexadecimal text with a leading
 * colon, an LRC check byte and a CR LF terminator, then exchanged while holding a lock on the comm
 * object, with the reply read until its CR LF. A read command keeps its encoded bytes for reuse.
 * The message class checks the echoed device address and function code before passing the data
 * characters to the shared decoder or recording the returned exception code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SCADA;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.Modbus
{
    [Company("莫迪康(Modicon)")]
    [DisplayName("ModbusASCII(主站)")]
    [Description("ModebusASCII通信 地址范围:000001~065536、100001~165536、400001~465536、300001~365536、")]
    public class ModbusASCII :
        BaseModbus
    {
        public ModbusASCII(IComm comm, int address)
            : base(comm, address)
        {
            CodeType = CodeType.ASCII;
            TargetDevice = "ModbusASCII";
        }

        /// <summary>
        /// The lock serializes exchanges on one comm object; the MinInterval pause happens inside
        /// the lock, so the next command on that comm cannot start until it has elapsed.
        /// </summary>
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            var message = new ModbusASCIIMessage(this, cmd.RegArea);
            lock (Comm)
            {
                message.MessageBody = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.EndFlag)
                {
                    EndFlags = new byte[] {0x0D, 0x0A}
                });
                if (Comm.MinInterval > 0) System.Threading.Thread.Sleep(Comm.MinInterval);
            }
            return message;
        }

        internal override BaseModbusCmd CreateCmd(string regName, DataDirect dataDirect = DataDirect.Read,
            int dataLength = 1)
        {
            // The register address comes from ModbusAddrParse, and the device address is copied
            // from the protocol at creation time.
            return new ModbusASCIICmd
            {
                DeviceAddress = DeviceAddress,
                RegArea = GetRegArea(regName),
                DataDirect = dataDirect,
                DataLength = dataLength,
                Address = regName.ModbusAddrParse()
            };
        }
    }

    internal class ModbusASCIICmd : BaseModbusCmd
    {
        public override List<byte> Encoding()
        {
            // Once encoded, a read returns the stored SendByte even if fields were changed
            // afterwards; writes are rebuilt from WriteParams on every call.
            if (IsCoded && DataDirect == DataDirect.Read) //属于读取则复用
                return SendByte;
            var sendStr = "";
            //设备地址 2字节
            sendStr += DeviceAddress.ToString("X2");
            //命令 1字节
            sendStr += GetModbusFuctionCode().ToString("X2");
            //寄存器地址 2字节
            sendStr += Address.ToString("X4");
            if (DataDirect == DataDirect.Write)
            {
                if (ModbusCmdCode == ModbusCmdCode.WriteSingleCoil)
                {
                    if (Convert.ToBoolean(WriteParams[0]))
                    {
                        sendStr += "FF00";
                    }
                    else
                    {
                        sendStr += "0000";
                    }
                }
                else if (ModbusCmdCode == ModbusCmdCode.WriteMultipleCoil)
                {
                    // Coils are packed low bit first: values [1, 0, 1] give a quantity of 3, a
                    // byte count of ceil(3 / 8) = 1 and a data byte of 0x05.
                    var byteCnt = (int)Math.Ceiling(DataLength / 8.0);
                    //寄存器长度  2字节
                    sendStr += DataLength.ToString("X4");
                    //数据字节数  1字节
                    sendStr += byteCnt.ToString("X2");
                    var bitArray = new BitArray(WriteParams.Select(x => x != 0).ToArray());
                    var byteData = new byte[byteCnt];
                    for (var i = 0; i < byteData.Length; i++)
                    {
                        byte tempByte = 0;
                        for (var j = 0; j < 8; j++)
                        {
                            if (i * 8 + j >= bitArray.Length) break;
                            tempByte = (byte)(tempByte | ((bitArray[i * 8 + j] ? 1 : 0) << j));
                        }
                        byteData[i] = tempByte;
                    }
                    byteData.ToList().ForEach(t => sendStr += t.ToString("X2"));
                }
                else if (ModbusCmdCode == ModbusCmdCode.WriteMultipleRegister)
                {
                    //寄存器长度 2字节 
                    sendStr += DataLength.ToString("X4");
                    //数据字节数  1字节
                    sendStr += (DataLength * 2).ToString("X2");
                    // Each value keeps only its low 16 bits: -1 is sent as FFFF and 70000
                    // (0x11170) as 1170.
                    WriteParams.ForEach(t => sendStr += (t & 0xFFFF).ToString("X4"));
                }
            }
            else
            {
                //寄存器长度 2字节
                sendStr += DataLength.ToString("X4");
            }
            //LRC 1字节
            var srcByteList = new List<byte>();
            // The hex text is turned back into bytes two characters at a time, so the LRC is
            // computed over the binary values; the colon is added afterwards and so lies outside
            // the check.
            for (var i = 0; i < sendStr.Length; i += 2)
            {
                srcByteList.Add((byte)sendStr.Substring(i, 2).HexToInt());
            }
            sendStr += srcByteList.CheckLRC().ToString("X2");
            //帧头
            sendStr = ":" + sendStr;
            var sendList = sendStr.ToByteList();
            //CR
            //LF
            sendList.AddRange(new List<byte> { 0x0D, 0x0A });
            // SendByte is what the read reuse check at the top returns on later calls.
            SendByte = sendList;
            return sendList;
        }
    }

    internal class ModbusASCIIMessage : BaseMessage
    {
        public ModbusASCIIMessage(BaseProtocol Protocal, RegArea RegArea) : base(Protocal, RegArea)
        {
        }

        public override void Decoding(List<byte> ResponseMsg)
        {
            // MessageStr counts the leading colon as index 0, so the address is in characters 1-2
            // and the function code in characters 3-4.
            if (MessageStr.Substring(1, 2).HexToInt() == Protocol.DeviceAddress)
            {
                var cmdCode = MessageStr.Substring(3, 2).HexToInt();
                // Write replies echo the request and carry no register data, so they leave Data
                // empty and ErrorMsg unset.
                if (cmdCode == 0x5 || cmdCode == 0x6 || cmdCode == 0xF || cmdCode == 0x10)
                {
                    return;
                }
                if (cmdCode == 0x1 || cmdCode == 0x2 || cmdCode == 0x3 || cmdCode == 0x4)
                {
                    // The 7 skips the colon and the two-character address, function code and byte
                    // count; the 4 accounts for the LRC pair and CR LF.
                    DataBody = MessageBody.SubBody(7, MessageBody.Count - 4);
                    Data = DataBody.Decoding(Protocol, RegArea);
                }
                else
                {
                    // The exception code sits in characters 5-6; codes other than 1 to 4 leave
                    // ErrorMsg null.
                    var ex = MessageStr.Substring(5, 2).HexToInt();
                    if (ex == 1) ErrorMsg = GetType().Name+" 非法功能码";
                    if (ex == 2) ErrorMsg = GetType().Name+" 非法数据地址";
                    if (ex == 3) ErrorMsg = GetType().Name+" 非法数据";
                    if (ex == 4)
                    {
                        ErrorMsg = GetType().Name+" 从设备故障";
                        return;
                    }
                }
            }
            else
            {
                ErrorMsg =GetType().Name+" 设备返回的地址不正确";
            }
        }
    }

    internal class ModbusDataBitReg
    {
        public ModbusDataBitReg(int ByteAddr, int BitAddr)
        {
            this.ByteAddr = ByteAddr;
            this.BitAddr = BitAddr;
        }

        public int ByteAddr { get; set; }
        public int BitAddr { get; set; }
        /// <summary>
        /// For example, ByteAddr 3 and BitAddr 5 give bit index 53, and 53 % 16 recovers bit 5.
        /// </summary>
        public int StartAddress => ByteAddr * 16 + BitAddr;
    }
}
