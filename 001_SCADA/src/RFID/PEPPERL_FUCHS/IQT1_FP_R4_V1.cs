/*
 * Drives a reader over a text command protocol. IQT1_X_R4_V1Cmd encodes a command mnemonic, an
 * optional hex device address, an optional hex start address and length, any write data, a
 * checksum and a 0x03 terminator. SendCmd sends the frame under a lock on the shared Comm and
 * picks the reply framing: fixed length for reads, end flag 0x03 for writes. The reply is wrapped
 * in IQT1_FP_R4_V1Message, whose Decoding turns the leading status byte into data or an error
 * text. ReadID, both ReadNReg overloads and WriteReg build their commands and go through SendCmd,
 * which also updates ConnectState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SCADA;
using SCADA.Comm;
using SCADA.Drive;
using SCADA.RFID;
using System.Text.RegularExpressions;

namespace SCADA.RFID.PEPPERL_FUCHS
{
    /// <summary>
    /// 倍加福长距离RFID通信
    /// </summary>
    public class IQT1_X_R4_V1 : BaseRFID
    {
        /// <summary>
        /// A null or empty address means device address 0; other text must parse as an integer.
        /// </summary>
        public IQT1_X_R4_V1(IComm comm, string address) : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address))
        {
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="commway"></param>
        /// <param name="address"></param>
        public IQT1_X_R4_V1(IComm commway, int address) : base(commway, address)
        {
        }

        /// <summary>
        /// 协议是否包含地址
        /// </summary>
        public bool ContainAddress { get; set; }
        public override T ReadParameter<T>()
        {
            throw new NotImplementedException();
        }

        public override T ReadVersion<T>()
        {
            try
            {
                // ReadVersion sends the VE command without parameters and reads until the 0x03 end
                // byte.
                IQT1_X_R4_V1Cmd cmd = new IQT1_X_R4_V1Cmd() { CommandType = CommandType.VE, ContainAddress = ContainAddress, DeviceAddress = DeviceAddress };
                var bytes = Comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x03 } });
                // The last two bytes are dropped so the trailing frame bytes do not stay in the
                // last field. A reply shorter than two bytes, or a null one, raises an exception,
                // which the catch turns into default(T).
                bytes.RemoveRange(bytes.Count - 2, 2);
                string[] datas = Regex.Split(bytes.ListToString(), "\r\n");
                // The reply must split on CRLF into exactly five fields, which go in order into
                // Status, TypeCode, PartNo, SWNo and Date; any other count yields default(T).
                if (datas.Length == 5)
                {
                    // Convert.ChangeType only succeeds when T is IQT1_X_R4_V1Version, because that
                    // class is not IConvertible. For any other T the cast throws and the catch
                    // returns default(T).
                    return (T)Convert.ChangeType(new IQT1_X_R4_V1Version()
                    {
                        Status = datas[0],
                        TypeCode = datas[1],
                        PartNo = datas[2],
                        SWNo = datas[3],
                        Date = datas[4]
                    }, typeof(T));
                }
                else
                {
                    return default(T);
                }
            }
            catch (Exception ex)
            {
                ex.Print();
                return default(T);
            }
        }

        public override string ReadID()
        {
            // Reading "ID" never returns null, but it returns an empty dictionary when the read
            // fails.
            var idRegData = ReadNReg("ID");
            if (idRegData != null && idRegData.Count > 0)
            {
                // Each decoded value is narrowed to a byte and rendered as hex, with spaces
                // removed, so the ID comes back as one continuous hex string.
                return idRegData.Values.Select(t => (byte)t.Value).ToList().ByteToHexStr().Replace(" ", "");
            }
            else
            {
                return string.Empty;
            }
        }

        public override ExecuteResult<bool> SetBit(string regName)
        {
            throw new NotImplementedException();
        }

        public override ExecuteResult<bool> ResetBit(string regName)
        {
            throw new NotImplementedException();
        }

        public override ExecuteResult<bool> WriteReg(string startAddress, params int[] @params)
        {
            // Only the first number in startAddress is used as the start; the number of words sent
            // is the count of params. For example, "100" with three values gives Address 100 and
            // DataLength 3.
            RegRange regRange = startAddress.RFIDAddrPrase();
            IQT1_X_R4_V1Cmd dataCmd = new IQT1_X_R4_V1Cmd()
            {
                CommandType = CommandType.SW,
                ContainAddress = ContainAddress,
                DeviceAddress = DeviceAddress,
                ContainParameter = true,
                Address = regRange.Min,
                DataLength = @params.Length,
                DataDirect = DataDirect.Write,
            };

            dataCmd.WriteParams = @params.Select(t => t).ToList();
            // Success means the reply left ErrorMsg null or empty.
            if (string.IsNullOrEmpty(SendCmd(dataCmd)?.ErrorMsg))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 尝试读取一组位,或者一组数据
        /// </summary>
        /// <param name="startAddress"></param>
        /// <returns></returns>
        public Dictionary<string, RegInfo> ReadNReg(string startAddress)
        {
            Dictionary<string, RegInfo> task = new Dictionary<string, RegInfo>();
            // "ID" is matched case-insensitively and selects the SF command on the ID area. Any
            // other text is taken as a numeric user-data range.
            if (startAddress.ToUpper() == "ID")
            {
                IQT1_X_R4_V1Cmd dataCmd = new IQT1_X_R4_V1Cmd()
                {
                    ContainAddress = ContainAddress,
                    DeviceAddress = DeviceAddress,
                    CommandType = CommandType.SF,
                    RegArea = RegAreas.Where(t => t.AreaName == "ID").First(),
                    DataDirect = DataDirect.Read,
                };

                var data = SendCmd(dataCmd);
                // On error the dictionary is returned empty. Otherwise each decoded item is keyed
                // "bit0", "bit1" and so on.
                if (string.IsNullOrEmpty(data.ErrorMsg))
                {
                    for (int i = 0; i < data.Data.Count; i++)
                    {
                        task.Add($"bit{i}", new RegInfo() { Value = data.Data[i] });
                    }
                }
                return task;
            }
            else
            {
                // A user-data read starts at the range minimum, and its length comes from the
                // RegRange.
                RegRange regRange = startAddress.RFIDAddrPrase();
                IQT1_X_R4_V1Cmd cmd = new IQT1_X_R4_V1Cmd()
                {
                    ContainAddress = ContainAddress,
                    DeviceAddress = DeviceAddress,
                    CommandType = CommandType.SR,
                    ContainParameter = true,
                    Address = regRange.Min,
                    RegArea = RegAreas.Where(t => t.AreaName == "UserData").First(),
                    DataLength = regRange.RangeLength,
                    DataDirect = DataDirect.Read,
                };
                var data1 = SendCmd(cmd);
                // In this branch, success requires ErrorMsg to be exactly null, and failure
                // returns null instead of an empty dictionary.
                if (data1?.ErrorMsg == null)
                {
                    // Entries are capped at the requested length and keyed by their decimal
                    // address: Min 10 gives "10", "11" and so on.
                    for (int i = 0; i < Math.Min(data1.Data.Count, regRange.RangeLength); i++)
                    {
                        task.Add($"{regRange.Min + i}", new RegInfo() { RegName = $"{regRange.Min + i}", Value = data1.Data[i] });
                    }
                    return task;
                }
                else
                {
                    return null;
                }
            }
        }

        public override Dictionary<string, RegInfo> ReadNReg(string startAddress, int length = 1)
        {
            // Turns a numeric start and a count into range text: "10" with length 4 becomes
            // "10~13". Non-numeric text such as "ID" makes int.Parse throw here.
            var addr = int.Parse(startAddress);
            var end = addr + length - 1;
            return ReadNReg($"{addr}~{end}");
        }

        protected new BaseMessage SendCmd(BaseCmd cmd)
        {
            // The message is bound to this device and to the command's register area, which
            // Decoding uses to interpret the data.
            IQT1_FP_R4_V1Message baseMessage = new IQT1_FP_R4_V1Message(this, cmd.RegArea);
            // The lock keeps each request and its reply paired on the shared channel when several
            // callers use the same Comm.
            lock (Comm)
            {
                try
                {
                    ResponseInfo info;
                    if (cmd.DataDirect == DataDirect.Read)
                    {
                        // A read command must set RegArea, or this line throws and the catch
                        // records the error. An ID reply is a fixed 0x0B (11) bytes. A user-data
                        // reply is 4 bytes per word plus 3 framing bytes: 2 words give 11 bytes.
                        if (cmd.RegArea.AreaName == "ID")
                        {
                            info = new ResponseInfo(ResponseType.Length) { Length = 0x0B };
                        }
                        else
                        {
                            info = new ResponseInfo(ResponseType.Length) { Length = cmd.DataLength * 4 + 3 };
                        }
                    }
                    else
                    {
                        // Writes have no fixed reply size, so the read ends at the 0x03
                        // terminator.
                        info = new ResponseInfo(ResponseType.EndFlag) { EndFlags = new byte[] { 0x03 } };
                    }
                    baseMessage.MessageBody = this.Comm.ReadBytes(cmd.Encoding(), info);
                    // Only an error text ending in the empty-data marker marks the device
                    // disconnected; any other outcome, including other errors, marks it connected.
                    // An exception leaves ConnectState unchanged.
                    if (baseMessage.ErrorMsg != null && baseMessage.ErrorMsg.EndsWith("收到的数据为空"))
                    {
                        ConnectState = ConnectStates.UnConnect;
                    }
                    else
                    {
                        ConnectState = ConnectStates.Connected;
                    }
                }
                catch (Exception ex)
                {
                    ex.Print();
                    // The exception text becomes ErrorMsg, so callers see a failed message instead
                    // of an exception.
                    baseMessage.ErrorMsg = ex.Message;
                }
            }
            return baseMessage;
        }
    }

    internal class IQT1_FP_R4_V1Message : BaseMessage
    {
        public IQT1_FP_R4_V1Message(BaseDevice baseProtocol, RegArea regArea) : base(baseProtocol, regArea)
        {
        }

        /// <summary>
        /// A reply needs at least three bytes. Status byte 0x30 means success: exactly three bytes
        /// is a bare acknowledgement, and a longer reply has its data bytes, picked by SubBody(1,
        /// Count-2), decoded for the register area.
        /// </summary>
        public override void Decoding(List<byte> responseMsg)
        {
            if (responseMsg?.Count >= 3)
            {
                if (responseMsg[0] == 0x30)
                {
                    if (responseMsg.Count == 3)
                    {
                        return;
                    }
                    else
                    {
                        this.DataBody = responseMsg.SubBody(1, responseMsg.Count - 2);
                        this.Data = this.DataBody.Decoding(this.Protocol, this.RegArea);
                    }
                    return;
                }
                // Status bytes 0x32, 0x34, 0x35 and 0x36 map to fixed error texts. Any other
                // status byte sets no ErrorMsg and no data.
                if (responseMsg[0] == 0x32)
                {
                    this.ErrorMsg = this.GetType().Name + ":Switch-on message";
                }
                if (responseMsg[0] == 0x34)
                {
                    this.ErrorMsg = this.GetType().Name + ":Syntax error in command";
                }
                if (responseMsg[0] == 0x35)
                {
                    this.ErrorMsg = this.GetType().Name + ":No read/write tag in detection range";
                }
                if (responseMsg[0] == 0x36)
                {
                    this.ErrorMsg = this.GetType().Name + ":Hardware error";
                }
            }
            else
            {
                // This branch covers a null reply as well as one shorter than three bytes.
                this.ErrorMsg = this.GetType().Name + " 接收到的长度不正确";
            }
        }
    }


    internal class IQT1_X_R4_V1Cmd : BaseCmd
    {
        /// <summary>
        /// 命令类型
        /// </summary>
        public CommandType CommandType { get; set; }
        /// <summary>
        /// 协议是否包含地址
        /// </summary>
        public bool ContainAddress { get; set; }
        /// <summary>
        /// 是否含有参数
        /// </summary>
        public bool ContainParameter { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public IQT1_X_R4_V1Cmd() : base()
        {
        }
        /// <summary>
        /// 编码
        /// </summary>
        /// <returns></returns>
        public override List<byte> Encoding()
        {
            // Example: SR with ContainAddress, DeviceAddress 1, Address 16 and DataLength 2 gives
            // "SR" + "01" + "0010" + "02". That text is then converted by ToByteList and followed
            // by the checksum and 0x03.
            string cmdStr = CommandType.ToString();
            if (ContainAddress)
            {
                cmdStr += DeviceAddress.ToString("X2");
            }
            if (ContainParameter)
            {
                cmdStr += Address.ToString("X4");
                cmdStr += DataLength.ToString("X2");
            }
            List<byte> readCmdBytes = cmdStr.ToByteList();
            // Each written int adds four bytes from BitConverter in machine byte order, matching
            // the 4 bytes per word expected on reads.
            if (DataDirect == DataDirect.Write)
            {
                // 追加四个字节数据。
                WriteParams.ForEach(t => readCmdBytes.AddRange(BitConverter.GetBytes(t)));
            }
            //计算校验值。
            readCmdBytes.Add(readCmdBytes.CheckSum());
            //结束符。
            readCmdBytes.Add(0x03);
            // SendByte keeps the last encoded frame.
            SendByte = readCmdBytes;
            return readCmdBytes;
        }
    }

    /// <summary>
    /// 版本信息
    /// </summary>
    public class IQT1_X_R4_V1Version
    {
        /// <summary>
        /// Properties are filled in reply order by ReadVersion.
        /// </summary>
        public IQT1_X_R4_V1Version()
        {

        }

        /// <summary>
        /// 指示询问标签状态的好坏信息
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// RFID的型号信息
        /// </summary>
        public string TypeCode { get; set; }
        /// <summary>
        /// 芯片型号
        /// </summary>
        public string PartNo { get; set; }
        /// <summary>
        /// 读头中软件等级
        /// </summary>
        public string SWNo { get; set; }
        /// <summary>
        /// 读头中软件的发布日期
        /// </summary>
        public string Date { get; set; }

       
    }
}
