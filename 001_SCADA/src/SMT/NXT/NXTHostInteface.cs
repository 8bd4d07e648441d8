/*
 * Device driver for the NXT host protocol, which only listens and answers. OnBeforeScan must run
 * first: it sets the ETX end flag for framing and attaches the receive handler. Each frame is
 * matched by its first field to a class of the same name in this namespace, raised through
 * CommandReceived, and answered with the class of that name plus _ACK. The reply copies matching
 * fields and sets its result to OK, unless Events marks that event as needing no reply.
 */
using SCADA.Comm;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SCADA.SMT.NXT
{
    /// <summary>
    ///NXT上位机接口协议
    /// </summary>
    public class NXTHostInteface : BaseDevice
    {
        public NXTHostInteface(IComm comm, int addr)
        {
            Comm = comm;
            DeviceAddress = addr;
        }

        /// <summary>
        /// 事件及是否回复(未列出的事件默认回复)
        /// </summary>
        public List<NXTEvent> Events { get; set; } = new List<NXTEvent>();

        /// <summary>
        /// 收到设备的命令
        /// </summary>
        public event EventHandler<HostInterfaceCommand> CommandReceived;

        /// <summary>
        /// Writes are not supported, so this returns false for any register.
        /// </summary>
        public override ExecuteResult<bool> WriteReg(string regName, params int[] @params)
        {
            return false;
        }

        public override bool OnBeforeScan(List<string> regNames)
        {
            // The end flag 3 matches the ETX byte that CommandWarp puts at the end of every frame.
            Comm.ResponseInfos = new List<ResponseInfo>()
            {
                new ResponseInfo(ResponseType.EndFlag){EndFlags=new byte[]{3}}
            };
            // Removing the handler before adding it keeps repeated scans from subscribing twice
            // and so replying twice to each frame.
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
            // STX 命令名\t... ETX: 按命令名解析为同名类; 需要回复时回复同名 _ACK(同名属性照抄, 结果OK); 解析不了的命令不回复
            try
            {
                // Trim removes STX and ETX from both ends, leaving the text that starts with the
                // command name.
                var str = System.Text.Encoding.ASCII.GetString(e.ReceivedData.ToArray()).Trim('\x02', '\x03');
                var name = str.Split('\t')[0];
                // A name with no matching class in this namespace yields null, and the frame is
                // dropped without a reply.
                var type = Type.GetType($"{GetType().Namespace}.{name}");
                if (type == null) return;
                // The class needs a constructor that takes the frame string; if it lacks one, the
                // exception is caught below and nothing is sent.
                var cmd = (HostInterfaceCommand)Activator.CreateInstance(type, str);
                CommandReceived?.Invoke(this, cmd);
                // The reply class is the command name plus _ACK, e.g. PRODCOMPLETED maps to
                // PRODCOMPLETED_ACK.
                var ackType = Type.GetType($"{type.FullName}_ACK");
                // For an unlisted event the lookup gives null, null == false is false, and so a
                // reply is still sent.
                if (ackType == null || Events.FirstOrDefault(t => t.EventName == name)?.NeedAck == false) return;
                var ack = (HostInterfaceCommand)Activator.CreateInstance(ackType);
                // Copies each same-named, same-typed property, SeqID included, so the reply echoes
                // the sequence number. Properties declared on BaseCmd and CommandName are skipped.
                foreach (var p in ackType.GetProperties().Where(p => p.DeclaringType != typeof(BaseCmd) && p.Name != nameof(ack.CommandName)))
                {
                    var src = type.GetProperty(p.Name);
                    if (src?.PropertyType == p.PropertyType) p.SetValue(ack, src.GetValue(cmd));
                }
                // The null-conditional skips reply classes without a Result property, such as
                // UNLOADCOMP_ACK.
                ackType.GetProperty("Result")?.SetValue(ack, true);
                Comm.SendBytes(ack.Encoding());
            }
            catch (Exception ex)
            {
                // Any failure in parsing, building or sending is only traced, so a bad frame gets
                // no reply.
                Trace.WriteLine(ex.ToString());
            }
        }


        public override void Dispose()
        {
            if (Comm != null)
            {

                // Detaching stops the disposed device from answering frames still arriving on a
                // shared channel.
                Comm.DataReceived -= Comm_DataReceived;
            }
            base.Dispose();
        }

    }
}
