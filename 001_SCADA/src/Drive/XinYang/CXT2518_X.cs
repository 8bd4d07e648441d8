/*
 * Driver for a multi-channel resistance meter read through one Modbus function 0x03 request per
 * scan. CXT2518_X creates channel-number, resistance, unit and result registers for each channel
 * in ListenReg at construction, and OnScan fills them from the fixed-length reply. CXT2518_4 only
 * fixes the channel count at 4. Connection state follows the comm's events and each scan's
 * outcome, and writes are not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SCADA.Attr;
using SCADA.Comm;

namespace SCADA.Drive.XinYang
{

    [DisplayName("欣阳电子(CXT2518-4)")]
    [Description("此协议支持欣阳电子 CXT2518-4 电阻仪 ")]
    [DefaultCommWay(typeof(SerialComm), BaudRate = 9600, DataBits = 8, Parity = System.IO.Ports.Parity.None, StopBits = System.IO.Ports.StopBits.Two)]
    public class CXT2518_4 : CXT2518_X
    {
        public CXT2518_4(IComm comm, int addr) : base(comm,addr,4)
        {
        }

        public CXT2518_4(IComm comm, string addr) : this(comm, string.IsNullOrEmpty(addr) ? 0 : int.Parse(addr))
        {
        }
    }
    public abstract class CXT2518_X : BaseDevice
    {
     
        /// <summary>
        /// 通道数量
        /// </summary>
        public int ChannelCount
        {
            get { return _ChannelCount;}
            set
            {
                // The change notification fires only when the count actually changes.
                if (value != _ChannelCount)
                {
                    _ChannelCount = value;
                    OnPropertyChanged("ChannelCount");
                }
            }
        }
        int  _ChannelCount;

        /// <summary>
        /// 字典：用于查看单位的放大倍数，(返回的电阻值单位不固定，也可能没有单位，需要扩大 1,000 或者1,000,000)
        /// </summary>
        public Dictionary<string, double> unitDic { get; set; } =
            new Dictionary<string, double>()
            {
                { "u",  0.000001},
                {"m",0.001 },
                {"O",1 },      //欧无法用用键编辑，所以用英文字母O代替
                {"k",1000 },
                {"M",1000000 },
                {"U",double.PositiveInfinity }
            };
        #region 构造函数
        /// <summary>
        /// Creates four registers per channel, numbered from 1, such as ChannelNo1, Resistance1,
        /// Unit1 and Result1, which OnScan later looks up by these exact names.
        /// </summary>
        protected CXT2518_X(IComm comm, int addr,int channelcount)
        {
            this.Comm = comm;
            this.DeviceAddress = addr;
            this.ChannelCount = channelcount;
            //新增协议解析项
            for (int i = 0; i < (channelcount); i++)
            {
                //通道号
                ListenReg.Add($"ChannelNo{i + 1}", new RegInfo()
                {
                    RegName = $"ChannelNo{i + 1}",
                    Comment = new RegAnnotation()
                    {
                        ViewType = RegViewType.Default,
                        Annotation = $"{i + 1}通道号"
                    }
                });
                //电阻值
                ListenReg.Add($"Resistance{i + 1}", new RegInfo()
                {
                    RegName = $"Resistance{i + 1}",
                    Comment = new RegAnnotation()
                    {
                        ViewType = RegViewType.Double,
                        Annotation = $"{i + 1}通道电阻"
                    }
                });
                //单位
                ListenReg.Add($"Unit{i + 1}", new RegInfo()
                {
                    RegName = $"Unit{i + 1}",
                    Comment = new RegAnnotation()
                    {
                        ViewType = RegViewType.String,
                        Annotation = $"{i + 1}通道单位"
                    }
                });
                //结果
                ListenReg.Add($"Result{i + 1}", new RegInfo()
                {
                    RegName = $"Result{i + 1}",
                    Comment = new RegAnnotation()
                    {
                        ViewType = RegViewType.Default,
                        Annotation = $"{i + 1}通道结果(OK:1,NG:0)"
                    }
                });
            }

            if (comm != null)
            {
                comm.ConnectStateChanged += Comm_ConnectStateChanged;
            }
        }

        private void Comm_ConnectStateChanged(object sender, ConnectStateChangedEventArgs e)
        {
            this.ConnectState = e.ConnectState;
        }

        /// <summary>
        /// This overload passes addr straight to int.Parse, so null or empty text throws here,
        /// unlike CXT2518_4's string overload.
        /// </summary>
        public CXT2518_X(IComm comm, string addr,int channelcount) : this(comm, int.Parse(addr), channelcount)
        {
        }
        #endregion

        protected override bool OnScan()
        {
           
           // Request of device address, function 0x03, start register 1 and ChannelCount*7/2
           // registers; each channel takes 7 bytes, so 4 channels ask for 28/2 = 14 registers.
           var msg = new List<byte>()
           {
               (byte)DeviceAddress,0x03,0x00,0x01, 0x00,(byte)(ChannelCount*7/2),
           };
            var crc =ScadaExtersion.CheckCRC(msg);
            // Appends the first two bytes of the CRC value in the order BitConverter lays them
            // out.
            msg.AddRange(BitConverter.GetBytes(crc).Take(2));

            // The reply length is fixed: 3 header bytes, 7 data bytes per channel and 2 CRC bytes,
            // so 33 bytes for 4 channels.
            var rec = this.Comm.ReadBytes(msg, new ResponseInfo(ResponseType.Length) { Length = (7 * ChannelCount + 5) });
            if (rec != null)
            {
                // After the 3 header bytes each channel's 7 bytes are channel number, a 4-byte
                // single in the platform's byte order, an ASCII unit letter and a result byte.
                var msgs = rec.Skip(3).Take(7 * ChannelCount);
                for (int i = 0; i < ChannelCount; i++)
                {
                    var data = msgs.Skip(i * 7).Take(7).ToArray();
                    ListenReg[$"ChannelNo{i + 1}"].Value = data[0];
                    var unit = System.Text.Encoding.ASCII.GetString(data, 5, 1);
                    ListenReg[$"Unit{i + 1}"].ASCII = unit;
                    //电阻值需要处理一下单位，放大倍数
                    ListenReg[$"Resistance{i + 1}"].Double = BitConverter.ToSingle(data, 1) *unitDic[ unit];
                    // Only the letter P in the last byte gives result 1.
                    ListenReg[$"Result{i + 1}"].Value = data[6] == 'P' ? 1 : 0;
                }
                // A reply marks the device connected and no reply marks it disconnected, in
                // addition to the comm's own state events.
                this.ConnectState = ConnectStates.Connected;
                return true;
            }
            else
            {
                this.ConnectState = ConnectStates.UnConnect;
            }
            return false;
        }
        #region 写寄存器
        /// <summary>
        /// 写寄存器
        /// </summary>
        /// <param name="regName">寄存器名称</param>
        /// <param name="params">除DeviceID和寄存器地址外的必要参数 写比特时参数设置：true、false、1、0等，非0值为真，等于0的值为假，写整数时给出对应范围的整数即可</param>
        /// <returns></returns>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            // Nothing is sent; every call returns false.
            return false;
        }
        #endregion

        #region 获取扫描寄存器
        /// <summary>
        /// 获取扫描寄存器
        /// </summary>
        /// <param name="regNameRange"></param>
        /// <returns></returns>
        public override Dictionary<string, RegInfo> GetRegisters(string regNameRange)
        {
            // Returns the whole ListenReg, whatever range text is passed.
            return ListenReg;
        }
        #endregion
    }
}
