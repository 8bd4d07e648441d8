// Stand-in for FANUC's FOCAS library: the vendor's Focas1 class (P/Invoke wrapper of the native
// Fwlib32.dll) and the CNC behind it. Only the calls and struct fields FanucFocas uses; each call
// answers from an in-memory CNC that a test or the example registers in Machines by "ip:port".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public static class Focas1
{
    public enum focas_ret : short { EW_SOCKET = -16, EW_HANDLE = -8, EW_OK = 0, EW_NUMBER = 3, EW_DATA = 5, EW_BUFFER = 10 }

    /// <summary>The CNC: what the calls read and write.</summary>
    public class Cnc
    {
        public string CncType = "31", MtType = "M", Series = "G421", Version = "0013";
        public short MaxAxes = 8, Axes = 3;
        /// <summary>ODBST.aut (0 MDI, 1 MEM ...), run (0 reset, 1 stop, 2 hold, 3 start), emergency</summary>
        public short Aut, Run, Emergency;
        public int Feed, Speed;
        public short SpindleLoad;
        public string Program = "O0001";
        /// <summary>Macro variables by number (#3901 parts, #3902 required parts, #4120 tool).</summary>
        public Dictionary<short, double> Macros = new Dictionary<short, double>();
        /// <summary>Current alarms: FOCAS alarm type, number, message.</summary>
        public List<(short Type, int No, string Msg)> Alarms = new List<(short, int, string)>();
        /// <summary>Programs in memory by name ("O0001"), text from '%' to '%'.</summary>
        public Dictionary<string, string> Programs = new Dictionary<string, string>();
    }

    public static readonly Dictionary<string, Cnc> Machines = new Dictionary<string, Cnc>();
    static readonly Dictionary<ushort, Cnc> handles = new Dictionary<ushort, Cnc>();
    static readonly Dictionary<ushort, string> transfers = new Dictionary<ushort, string>();
    static ushort lastHandle;

    static short On(ushort h, Action<Cnc> act)
    {
        lock (handles)
        {
            if (!handles.TryGetValue(h, out var cnc)) return (short)focas_ret.EW_HANDLE;
            act(cnc);
            return (short)focas_ret.EW_OK;
        }
    }

    /// <summary>
    /// The timeout argument is ignored and no connection is made: a handle is only a lookup of
    /// "ip:port" in Machines. The real library opens an Ethernet connection and waits up to timeout
    /// seconds.
    /// </summary>
    public static short cnc_allclibhndl3(string ip, ushort port, int timeout, out ushort FlibHndl)
    {
        lock (handles)
        {
            FlibHndl = 0;
            if (!Machines.TryGetValue($"{ip}:{port}", out var cnc)) return (short)focas_ret.EW_SOCKET;
            handles[FlibHndl = ++lastHandle] = cnc;
            return (short)focas_ret.EW_OK;
        }
    }

    public static short cnc_freelibhndl(ushort FlibHndl)
    {
        lock (handles) return (short)(handles.Remove(FlibHndl) ? focas_ret.EW_OK : focas_ret.EW_HANDLE);
    }

    /// <summary>
    /// ToCharArray replaces each preset array with one as long as the string, so a longer Series or
    /// Version changes the array length. The real call fills fixed-size fields instead.
    /// </summary>
    public static short cnc_sysinfo(ushort FlibHndl, ODBSYS a) => On(FlibHndl, c =>
    {
        a.max_axis = c.MaxAxes;
        a.cnc_type = c.CncType.ToCharArray();
        a.mt_type = c.MtType.ToCharArray();
        a.series = c.Series.ToCharArray();
        a.version = c.Version.ToCharArray();
        a.axes = c.Axes.ToString("00").ToCharArray();
    });

    public static short cnc_statinfo(ushort FlibHndl, ODBST a) => On(FlibHndl, c =>
    {
        a.aut = c.Aut;
        a.run = c.Run;
        a.emergency = c.Emergency;
        a.alarm = (short)(c.Alarms.Count > 0 ? 1 : 0);
    });

    public static short cnc_actf(ushort FlibHndl, ODBACT a) => On(FlibHndl, c => a.data = c.Feed);

    public static short cnc_acts(ushort FlibHndl, ODBACT a) => On(FlibHndl, c => a.data = c.Speed);

    /// <summary>
    /// sp_no is ignored and only data[0] is filled. The real call reads the spindle that sp_no
    /// names, or all spindles for -1.
    /// </summary>
    public static short cnc_rdspload(ushort FlibHndl, short sp_no, ODBSPN a) => On(FlibHndl, c => a.data[0] = c.SpindleLoad);

    public static short cnc_exeprgname(ushort FlibHndl, ODBEXEPRG a) => On(FlibHndl, c => a.name = c.Program.ToCharArray());

    /// <summary>
    /// length is ignored here, unlike the real call, which takes the size of ODBM. The value is
    /// scaled by 1000 with dec_val 3, so a stored 12.5 gives mcr_val 12500.
    /// </summary>
    public static short cnc_rdmacro(ushort FlibHndl, short number, short length, ODBM a)
    {
        double v = 0;
        bool found = false;
        var ret = On(FlibHndl, c => found = c.Macros.TryGetValue(number, out v));
        if (ret != 0 || !found) return ret != 0 ? ret : (short)focas_ret.EW_NUMBER;
        a.mcr_val = (int)Math.Round(v * 1000);
        a.dec_val = 3;
        return 0;
    }

    /// <summary>Reads up to num (at most 10) current alarms of the type (-1: all); num becomes the count read.</summary>
    public static short cnc_rdalmmsg2(ushort FlibHndl, short type, ref short num, ODBALMMSG2 a)
    {
        short max = num, n = 0;
        var ret = On(FlibHndl, c =>
        {
            var slots = new[] { a.msg1, a.msg2, a.msg3, a.msg4, a.msg5, a.msg6, a.msg7, a.msg8, a.msg9, a.msg10 };
            foreach (var al in c.Alarms.Where(t => type == -1 || t.Type == type).Take(Math.Min((int)max, 10)))
            {
                var s = slots[n++];
                s.type = al.Type;
                s.alm_no = al.No;
                s.alm_msg = al.Msg;
            }
        });
        num = n;
        return ret;
    }

    /// <summary>Cycle start: the CNC runs (ODBST.run 3).</summary>
    public static short cnc_start(ushort FlibHndl) => On(FlibHndl, c => c.Run = 3);

    /// <summary>
    /// type is ignored, so only texts from Programs can be uploaded. In the real library, type
    /// selects the kind of data, with 0 meaning an NC program.
    /// </summary>
    public static short cnc_upstart4(ushort FlibHndl, short type, string prgname)
    {
        string text = null;
        var ret = On(FlibHndl, c => c.Programs.TryGetValue(prgname, out text));
        if (ret != 0) return ret;
        if (text == null) return (short)focas_ret.EW_DATA;
        lock (handles) transfers[FlibHndl] = text;
        return 0;
    }

    /// <summary>Gives the next at most length bytes of the program being uploaded.</summary>
    public static short cnc_upload4(ushort FlibHndl, ref int length, byte[] data)
    {
        lock (handles)
        {
            if (!transfers.TryGetValue(FlibHndl, out var rest) || rest.Length == 0) return (short)focas_ret.EW_DATA;
            var part = rest.Substring(0, Math.Min(length, rest.Length));
            length = System.Text.Encoding.ASCII.GetBytes(part, 0, part.Length, data, 0);
            transfers[FlibHndl] = rest.Substring(part.Length);
            return 0;
        }
    }

    public static short cnc_upend4(ushort FlibHndl)
    {
        lock (handles) return (short)(transfers.Remove(FlibHndl) ? focas_ret.EW_OK : focas_ret.EW_HANDLE);
    }

    /// <summary>
    /// type is ignored here as well, and every download is treated as program text that cnc_dwnend3
    /// stores.
    /// </summary>
    public static short cnc_dwnstart3(ushort FlibHndl, short type)
    {
        var ret = On(FlibHndl, c => { });
        if (ret == 0) lock (handles) transfers[FlibHndl] = "";
        return ret;
    }

    public static short cnc_download3(ushort FlibHndl, ref int length, string data)
    {
        lock (handles)
        {
            if (!transfers.ContainsKey(FlibHndl)) return (short)focas_ret.EW_HANDLE;
            transfers[FlibHndl] += data.Substring(0, length);
            return 0;
        }
    }

    /// <summary>Ends the download: the program is stored under its O-number.</summary>
    public static short cnc_dwnend3(ushort FlibHndl)
    {
        lock (handles)
        {
            if (!transfers.TryGetValue(FlibHndl, out var text) || !handles.TryGetValue(FlibHndl, out var cnc)) return (short)focas_ret.EW_HANDLE;
            transfers.Remove(FlibHndl);
            var name = Regex.Match(text, @"O\d+");
            if (!name.Success || !text.TrimEnd().EndsWith("%")) return (short)focas_ret.EW_DATA;
            cnc.Programs[name.Value] = text;
            return 0;
        }
    }

    public class ODBSYS
    {
        public short max_axis;
        public char[] cnc_type = new char[2], mt_type = new char[2], series = new char[4], version = new char[4], axes = new char[2];
    }

    public class ODBST
    {
        public short aut, run, emergency, alarm;
    }

    public class ODBACT
    {
        public int data;
    }

    public class ODBSPN
    {
        public short[] data = new short[4];
    }

    public class ODBEXEPRG
    {
        public char[] name = new char[36];
    }

    public class ODBM
    {
        public int mcr_val;
        public short dec_val;
    }

    public class ODBALMMSG2_data
    {
        public int alm_no;
        public short type;
        public string alm_msg = "";
    }

    public class ODBALMMSG2
    {
        public ODBALMMSG2_data msg1 = new ODBALMMSG2_data(), msg2 = new ODBALMMSG2_data(), msg3 = new ODBALMMSG2_data(),
            msg4 = new ODBALMMSG2_data(), msg5 = new ODBALMMSG2_data(), msg6 = new ODBALMMSG2_data(), msg7 = new ODBALMMSG2_data(),
            msg8 = new ODBALMMSG2_data(), msg9 = new ODBALMMSG2_data(), msg10 = new ODBALMMSG2_data();
    }
}
