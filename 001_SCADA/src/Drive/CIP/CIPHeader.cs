using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SCADA.Drive.CIP
{
    class CIPHeader
    {
        public CIPHeader() { }
        public CIPHeader(List<byte> headerBytes)
        {
            CIPCmd = (CIPCmdType)headerBytes[0];
            Length = BitConverter.ToUInt16(headerBytes.ToArray(), 2);
            SessionID = BitConverter.ToUInt32(headerBytes.ToArray(), 4);
            Status = BitConverter.ToUInt32(headerBytes.ToArray(), 8);
            Desc = BitConverter.ToInt64(headerBytes.ToArray(), 12);
            Option = BitConverter.ToUInt32(headerBytes.ToArray(), 20);
        }
        public CIPCmdType CIPCmd { get; set; }
        public ushort Length { get; private set; }
        public uint SessionID { get; set; }
        public uint Status { get; set; }
        public long Desc { get; set; }
        public uint Option { get; set; }

        public List<byte> CommandSpecificData { get; set; } = new List<byte>();
        public List<byte> Encoding()
        {
            Length = (ushort)CommandSpecificData.Count;
            var byteArray = new List<byte>();
            byteArray.AddRange(BitConverter.GetBytes((short)CIPCmd));
            byteArray.AddRange(BitConverter.GetBytes(Length));
            byteArray.AddRange(BitConverter.GetBytes(SessionID));
            byteArray.AddRange(BitConverter.GetBytes(Status));
            byteArray.AddRange(BitConverter.GetBytes(Desc));
            byteArray.AddRange(BitConverter.GetBytes(Option));
            byteArray.AddRange(CommandSpecificData);
            return byteArray;
        }
    }
}
