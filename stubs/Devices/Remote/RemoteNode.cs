// Stand-in for another node of the SCADA system that hosts a device and serves it over the JSON
// line RPC (one {"method","params"} line in, one {"result","error"} line out). It holds the
// device's registers locally and answers GetDeviceInfo, GetNewListenRegValue, ReadNReg, SetBit,
// ResetBit, WriteReg and WriteMulReg for it. Not the real node.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public class RemoteNode : StandInServer
    {
        private readonly Dictionary<string, int> regs = new Dictionary<string, int>();
        private readonly Dictionary<string, DateTime> changed = new Dictionary<string, DateTime>();

        public string DeviceId { get; }

        /// <summary>Whether the hosted device is connected to this node.</summary>
        public bool DeviceConnected { get; set; } = true;

        public RemoteNode(string deviceId, int port = 0) : base(port) { DeviceId = deviceId; }

        public int this[string regName]
        {
            get { lock (this) return regs.TryGetValue(regName, out var v) ? v : 0; }
            set { lock (this) { regs[regName] = value; changed[regName] = DateTime.Now; } }
        }

        protected override byte[] Answer(List<byte> received, out int consumed)
        {
            consumed = received.IndexOf((byte)'\n') + 1;
            if (consumed == 0) return null;
            var request = JObject.Parse(Encoding.UTF8.GetString(received.ToArray(), 0, consumed));
            var p = (JArray)request["params"];
            object result = null, error = null;
            if ((string)p[0] != DeviceId) error = "unknown device " + p[0];
            else
                switch ((string)request["method"])
                {
                    case "GetDeviceInfo":
                        result = new { Device = DeviceId, ConnectState = DeviceConnected ? 1 : 2, CommInfo = "stand-in",
                                       LastValueChangeTime = changed.Values.DefaultIfEmpty(DateTime.MinValue).Max() };
                        break;
                    case "GetNewListenRegValue":
                        result = regs.Keys.Where(k => changed[k] > (DateTime)p[1]).ToDictionary(k => k, Dto);
                        break;
                    case "ReadNReg":
                        var name = (string)p[1];
                        var area = name.TrimEnd("0123456789".ToCharArray());
                        int start = int.Parse(name.Substring(area.Length));
                        result = Enumerable.Range(start, (int)p[2]).Select(i => area + i).ToDictionary(k => k, Dto);
                        break;
                    case "SetBit": this[(string)p[1]] = 1; result = Ok; break;
                    case "ResetBit": this[(string)p[1]] = 0; result = Ok; break;
                    case "WriteReg":
                        var reg = (string)p[1];
                        var a = reg.TrimEnd("0123456789".ToCharArray());
                        int at = int.Parse(reg.Substring(a.Length));
                        foreach (var v in p[2].Values<int>()) this[a + at++] = v;
                        result = Ok;
                        break;
                    case "WriteMulReg":
                        foreach (var kv in (JObject)p[1]) this[kv.Key] = int.Parse((string)kv.Value);
                        result = Ok;
                        break;
                    default: error = "unknown method " + request["method"]; break;
                }
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { result, error }) + "\n");
        }

        private static readonly object Ok = new { IsSucceed = true, ReturnValue = true };

        private object Dto(string regName)
        {
            int value = this[regName];
            return new { RegName = regName, Value = value, Short = (short)value, Int32 = value, Int64 = (long)value,
                         State = DeviceConnected ? 1 : 2,
                         LastValueChangeTime = changed.TryGetValue(regName, out var t) ? t : DateTime.MinValue };
        }
    }
}
