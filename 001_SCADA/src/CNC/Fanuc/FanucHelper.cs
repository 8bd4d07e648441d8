/*
 * Maps Fanuc alarm types to short English descriptions, with an extension overload that accepts
 * the raw short type code.
 */
using System.Collections.Generic;

namespace SCADA.CNC.Fanuc
{
    public static class FanucHelper
    {
        private static readonly Dictionary<FanucAlarmType, string> FanucAlarmDesc = new Dictionary<FanucAlarmType, string>() {
            { FanucAlarmType.SW,"Parameter switch on" },
            { FanucAlarmType.PW,"Power off parameter set" },
            { FanucAlarmType.IO,"I/O error" },
             { FanucAlarmType.PS,"Foreground P/S" },
              { FanucAlarmType.OT,"Overtravel,External data" },
               { FanucAlarmType.OH,"Overheat alarm" },
                { FanucAlarmType.SV,"Servo alarm" },
                 { FanucAlarmType.SR,"Data I/O error" },
                  { FanucAlarmType.MC,"Macro alarm" },
                   { FanucAlarmType.SP,"Spindle alarm" },
                    { FanucAlarmType.DS,"Other alarm(DS)" },
                     { FanucAlarmType.IE,"Alarm concerning Malfunction prevent functions" },
                      { FanucAlarmType.BG,"Background P/S" },
                       { FanucAlarmType.SN,"Syncronized error" },
                        { FanucAlarmType.EX,"Extended alarm" },
                         { FanucAlarmType.PC,"PMC error" },
        };

        public static string FanucAlarmTypeToDesc(this short val)
        {
            // Casts the short to the enum and reuses the enum overload, so a code that is not
            // listed throws the same way.
            return FanucAlarmTypeToDesc((FanucAlarmType)(int)val);
        }
        public static string FanucAlarmTypeToDesc(this FanucAlarmType val)
        {
            // The Dictionary indexer throws KeyNotFoundException for any type missing from the
            // table above.
            return FanucAlarmDesc[val];
        }
    }
}
