/*
 * Send routines for the binary Modbus variants. RTU frames are exchanged as encoded. TCP frames
 * lose their CRC and gain an MBAP header, and the TCP reply is turned back into RTU form with a
 * recomputed CRC, so both paths produce a ModbusRtuMessage. Both routines lock the comm object for
 * the exchange, pause for its MinInterval, and return the command's earlier ResponseMessage when
 * the new reply bytes match it exactly.
 */
using System.Collections.Generic;
using System.Linq;
using SCADA;
using SCADA.Attr;
using SCADA.Comm;
using System;

namespace SCADA.Drive.Modbus
{
    internal static class ModbusHelper
    {

        /// <summary>
        /// ModbusRTU 
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        internal static BaseMessage ModbusRtuSendCmd(BaseProtocol protocol, IComm comm, BaseCmd cmd)
        {
            var message = new ModbusRtuMessage(protocol, cmd.RegArea);

            lock (comm)
            {

                // After the 3 header bytes, an exception reply (function byte 0x80 or above) needs
                // 2 more bytes for the CRC, a read needs the byte count in data[2] plus 2 CRC
                // bytes, and a write needs 5 more; a read with byte count 8 therefore takes 3 + 10
                // = 13 bytes.
                var ret = comm.ReadBytes(cmd.Encoding(), new ResponseInfo(ResponseType.LengthAndUnknownLength)
                {
                    Length = 3,
                    ComputeLengthFromData = data => data[1] >= 0x80 ? 2 : cmd.DataDirect == DataDirect.Read ? data[2] + 2 : 5
                });



                if (ret?.Count >= 3)
                {
                    var ret2 = ret.ToList();
                    // An identical reply returns the earlier message, whose decoded ChildRegs the
                    // reader can reuse.
                    if (cmd.ResponseMessage != null && ret2.ByteListEquals(cmd.ResponseMessage.MessageBody))
                    {
                        return cmd.ResponseMessage;
                    }
                    message.MessageBody = ret2;
                }
                else
                {
                    message.ErrorMsg = $"数据包头部最少需要有3个字节,收到的数据包头部长度为 {ret?.Count}";
                }
                if (comm.MinInterval > 0) System.Threading.Thread.Sleep(comm.MinInterval);
            }
            return message;
        }

        /// <summary>
        /// modbus TCP
        /// </summary>
        internal static BaseMessage ModbusTcpSendCmd(BaseProtocol protocol, IComm comm, BaseCmd cmd, ref int cmdIndex)
        {
            var message = new ModbusRtuMessage(protocol, cmd.RegArea);
            try
            {
                //去掉尾部CRC
                var sendBytes = cmd.Encoding().ToList();
                sendBytes.RemoveRange(sendBytes.Count - 2, 2);
                // The MBAP header is the transaction id (big-endian), two zero protocol bytes and
                // the remaining length; an 8-byte RTU read frame shrinks to 6 bytes and gets the
                // length bytes 0x00 0x06.
                sendBytes.InsertRange(0, new List<byte>
                {
                    (byte)((cmdIndex >> 8) & 255),
                    (byte)((cmdIndex) & 255),
                    0,
                    0,
                    (byte)((sendBytes.Count >> 8)),
                    (byte)(sendBytes.Count & 255),
                });
                // cmdIndex is owned by the caller and advanced per request; only its low 16 bits
                // reach the header.
                cmdIndex++;


                List<byte> ret;
                lock (comm)
                {

                    ret = comm.ReadBytes(sendBytes, new ResponseInfo(ResponseType.LengthAndUnknownLength)
                    {
                        Length = 6,
                        ComputeLengthFromData = data => (data[4] << 8) + data[5]
                    });
                }

                if (ret?.Count >= 6)
                {
                    var ret2 = ret.Skip(6).ToList();
                    //头尾部CRC
                    ret2.AddRange(BitConverter.GetBytes(Convert.ToUInt16(ret2.CheckCRC(0xFFFF))));
                    if (cmd.ResponseMessage != null && ret2.ByteListEquals(cmd.ResponseMessage.MessageBody))
                    {
                        return cmd.ResponseMessage;
                    }
                    message.MessageBody = ret2;
                }
                else
                {
                    message.ErrorMsg = "ModbusTcp的消息头没有收到";
                }

            }
            catch (Exception e)
            {
                // Any exception during encoding or the exchange is caught and stored in ErrorMsg
                // instead of being thrown.
                e.Print();
                message.ErrorMsg = e.Message;

            }
            if (comm.MinInterval > 0) System.Threading.Thread.Sleep(comm.MinInterval);
            // The message is kept on the command so that the next identical reply can return it.
            cmd.ResponseMessage = message;
            return message;
        }
    }
}
