/*
 * Describes one COM server found on a host: its host name, class id, program ids with and without
 * a version, and a readable description, all as plain settable properties.
 */
#region Using directives
using System;
using System.Runtime.InteropServices;
using System.Security;
#endregion

#region OpcRcw
namespace SCADA.Drive.Siemens.CNC840DA.OpcRcw
{
    #region Structure de ServerDescription
    public class ServerDescription
    {
        public string HostName { get; set; }

        public Guid Clsid { get; set; }

        public string ProgId { get; set; }

        public string VersionIndependentProgId { get; set; }

        public string Description { get; set; }
    }
    #endregion
}
#endregion
