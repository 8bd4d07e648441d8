/*
 * Modbus RTU slave. The comm channel is told how to cut incoming frames, and each frame goes
 * through ExcuteCmd. ExcuteCmd parses it, reads or writes registers in ListenRegGroup, and builds
 * a ModbusResponseCmd whose encoded bytes are sent back. Frames addressed to another device get no
 * reply. SendCmd runs the driver's own commands through the same ExcuteCmd, so they hit the served
 * registers. Until BeginListen has run, every request is answered with exception code 0x02.
 */
using SCADA.Attr;
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SCADA.Drive.Modbus
{
    [Company("莫迪康(Modicon)"), DisplayName("ModbusRtu(从站)"), Description("ModbusRtu通信 地址范围:000001~065536、100001~165536、400001~465536、300001~365536、")]
    public class ModbusSlaveRtu : ModbusSlave
    {
        public ModbusSlaveRtu(IComm comm, int address = 1) : base(comm, address)
        {
            TargetDevice = "ModbusSlaveRtu";
            CodeType = CodeType.Bin;
            if (comm != null)
            {
                //Function Address(2) Cou(2)  CRC
                comm.ResponseInfos = new List<ResponseInfo>()
                {
                    new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        // Eight fixed bytes cover address, function code, start address, quantity
                        // and CRC. Multiple writes add a byte count and data, data[6] + 1 bytes in
                        // all; for example, writing 2 registers gives 8 + 5 = 13 bytes.
                        Length=8,
                        ComputeLengthFromData=(data)=>
                        {
                            if(data[1]==(int)ModbusCmdCode.WriteMultipleRegister||data[1]==(int)ModbusCmdCode.WriteMultipleCoil)//Function Address(2) Count(2) Count(1) Data(n)  CRC(2)
                                return data[6]+1;
                            return 0;
                        }
                    }
                };
                comm.DataReceived += Comm_DataReceived;
            }
        }
        /// <summary>
        /// An empty string gives address 0; any other string goes through int.Parse, which throws
        /// on non-numeric text.
        /// </summary>
        public ModbusSlaveRtu(IComm comm, string address = "1") : this(comm, string.IsNullOrEmpty(address) ? 0 : int.Parse(address)) { }

        /// <summary>
        /// Returns null only when the frame's device address differs from this slave's; otherwise
        /// it always returns a reply, possibly an exception reply.
        /// </summary>
        protected BaseCmd ExcuteCmd(List<byte> bytes)
        {
            var cmd = new ModbusRtuCmd(bytes);
            if (cmd.DeviceAddress != DeviceAddress)
                return null;
            ILookup<int, RegInfo> regArea = null;
            // C is the default, so Ws2812Control falls back to the coil area.
            ModbusAddressType addressType = ModbusAddressType.C;
            switch ((ModbusCmdCode)cmd.GetModbusFuctionCode())
            {
                case ModbusCmdCode.ReadMultipleCoil:
                case ModbusCmdCode.WriteSingleCoil:
                case ModbusCmdCode.WriteMultipleCoil:
                    addressType = ModbusAddressType.C;
                    break;
                case ModbusCmdCode.ReadInputStatus:
                    addressType = ModbusAddressType.DI;
                    break;
                case ModbusCmdCode.ReadMultipleHoldRegister:
                case ModbusCmdCode.WriteSingleRegister:
                case ModbusCmdCode.WriteMultipleRegister:
                    addressType = ModbusAddressType.HR;
                    break;
                case ModbusCmdCode.ReadInputRegister:
                    addressType = ModbusAddressType.IR;
                    break;
                case ModbusCmdCode.Ws2812Control:
                    break;
            }
            // The area is looked up by the area type's name, such as "HR". An area with no
            // listened registers leaves regArea null.
            var lreg = GetRegArea($"{addressType}");
            if (ListenRegGroup?.ContainsKey(lreg) == true)
            {
                regArea = ListenRegGroup[lreg];
                cmd.RegArea = GetRegArea(addressType.ToString());
            }
            ModbusResponseCmd data = new ModbusResponseCmd
            {
                DataDirect = cmd.DataDirect,
                DeviceAddress = cmd.DeviceAddress,
                Address = cmd.Address,
                RegArea = cmd.RegArea,
                DataLength = cmd.DataLength,
                ModbusCmdCode = cmd.ModbusCmdCode,
                WriteParams = cmd.WriteParams,
            };
            // Checks run in order: an unknown area gives 0x02, then a write with fewer values than
            // DataLength gives 0x03. Coil values are padded to multiples of 8, so they pass this
            // check.
            if (regArea == null || regArea.Count <= 0)
                data.ErrorCode = 0x02;//未查找到对应的地址
            else if (cmd.DataDirect == DataDirect.Write && (cmd.WriteParams == null || cmd.WriteParams.Count < cmd.DataLength))
                data.ErrorCode = 0x03;//写入数据个数与字节数不符
            else if (cmd.DataDirect == DataDirect.Read)
            {
                List<int> dataList = new List<int>();
                // For example, Address 10 and DataLength 3 with only 10 and 12 listened returns
                // their values with 0 for address 11.
                for (int i = cmd.Address; i < cmd.Address + cmd.DataLength; i++)
                {
                    if (regArea != null && regArea.Contains(i))
                        dataList.Add(regArea[i].First().Value.Value);
                    else
                        dataList.Add(0);
                }
                data.WriteParams = dataList;
            }
            else
            {
                // Value i comes from WriteParams[i - Address]; addresses with no listened register
                // are skipped.
                if (regArea != null)
                    for (int i = cmd.Address; i < cmd.Address + cmd.DataLength; i++)
                    {
                        if (regArea.Contains(i))
                        {
                            var reg = regArea[i].First();
                            reg.Value = cmd.WriteParams[i - cmd.Address];
                            reg.Short = (short)reg.Value.Value;
                        }
                    }
                //处理Int值
                for (int i = cmd.Address - 3; i < cmd.Address + cmd.DataLength; i++)
                {
                    // The loop starts three addresses below the write so that pairs whose high
                    // word lies before the written range are refreshed too. A register whose
                    // neighbour at i + 1 exists gets Int32 built from its own UShort as high word
                    // and the neighbour's as low word; for example, 0x0001 and 0x0002 give 65538.
                    if (regArea != null && regArea.Contains(i))
                    {
                        var reg = regArea[i].First();
                        if (regArea.Contains(i + 1))
                            reg.Int32 = (reg.UShort << 16) + regArea[i + 1].First().UShort;
                    }
                }

                // Word writes are mirrored into the bit area with the same AreaName, where bit b
                // of word w lives at w * 16 + b. For example, writing 0x0005 to word 2 sets bits
                // 32 and 34 to 1 and any existing bits 33 and 35 to 47 to 0.
                if (cmd.RegArea.RegDataType == RegDataType.Word)
                {
                    var addrbit = RegAreas.Where(t => t.AreaName == cmd.RegArea.AreaName && t.RegDataType == RegDataType.Bit).FirstOrDefault();
                    if (ListenRegGroup.ContainsKey(addrbit))
                    {
                        var regs = ListenRegGroup[addrbit];
                        for (int i = cmd.Address; i < cmd.Address + cmd.DataLength; i++)
                        {
                            for (int bit = 0; bit < 16; bit++)
                            {
                                if (regs.Contains(i * 16 + bit))
                                    regs[i * 16 + bit].First().Value = (cmd.WriteParams[i - cmd.Address] >> bit) & 1;
                            }
                        }
                    }
                }
            }

            // Runs for every request that reaches this point, exception replies included.
            OnScanCompleted();

            return data;
        }

        private void Comm_DataReceived(object sender, DataReceivedEventArg e)
        {
            // A null result means the frame was for another device, so nothing is sent.
            BaseCmd responseCmd = ExcuteCmd(e.ReceivedData);
            if (responseCmd != null)
                Comm?.SendBytes(responseCmd.Encoding());
        }

        protected override bool OnScan()
        {
            // A scan counts as successful while the channel is connected; requests are answered
            // from DataReceived instead.
            return Comm?.ConnectState == ConnectStates.Connected;
        }
        protected override BaseMessage SendCmd(BaseCmd cmd)
        {
            // The command is encoded and executed locally. The reply goes into MessageBody so that
            // ModbusRtuMessage.Decoding can check its address and function code.
            var baseCmd = ExcuteCmd(cmd.Encoding());
            if (baseCmd != null)
            {
                var message = new ModbusRtuMessage(this, cmd.RegArea)
                {
                    MessageBody = baseCmd.Encoding()
                };
                return message;
            }
            return null;
        }
        /// <summary>
        /// Builds the same command as ModbusRtu.CreateCmd, with an area from the name and a
        /// zero-based address.
        /// </summary>
        internal override BaseModbusCmd CreateCmd(string regName, DataDirect dataDirect = DataDirect.Read, int dataLength = 1)
        {
            return new ModbusRtuCmd
            {
                DeviceAddress = DeviceAddress,
                RegArea = GetRegArea(regName),
                DataDirect = dataDirect,
                DataLength = dataLength,
                Address = regName.ModbusAddrParse()
            };
        }
    }
}
