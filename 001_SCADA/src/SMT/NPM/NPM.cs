/*
 * Plain data classes for the XML messages: each class name is a command name, and each property
 * becomes a child element of an Element node. NPMLNBCommand writes a Header and then a command
 * element named by Header.CommandName, with one Element per body object. NPMMessage reads the
 * Header first and uses its CommandName to find the class with that exact name in this namespace,
 * then deserializes each Element into it. So a class name must match the command text exactly, and
 * renaming one breaks decoding for that command.
 */
using System.Xml.Serialization;

namespace SCADA.SMT.NPM
{
    /// <summary>
    /// The root name Element is the same name NPMLNBCommand passes when it serializes each body
    /// object and NPMMessage passes when it reads one back.
    /// </summary>
    [XmlRoot("Element")]
    public class Cancel
    {
        public string TransactionID { get; set; }

        public string Date { get; set; }

        public int MCNo { get; set; }

        public int TableSide { get; set; }
    }

    /// <summary>
    /// EventCode here is a string, while MachineEvent.EventCode is an int.
    /// </summary>
    public class EventFilter
    {
        public string EventCode { get; set; }

        public string EventSubCode { get; set; }
    }


    /// <summary>
    /// With no name given, the root element takes the class name, Header, which is the child
    /// NPMMessage reads before the command body.
    /// </summary>
    [XmlRoot]
    public class Header
    {
        /// <summary>
        /// NPMLNBCommand fills this from its SeqID.
        /// </summary>
        [XmlElement]
        public int SessionId { get; set; }


        /// <summary>
        /// Names both the XML element that holds the command body and, on receipt, the class in
        /// this namespace that NPMMessage deserializes the body into.
        /// </summary>
        [XmlElement]
        public string CommandName { get; set; }

        /// <summary>
        /// Nullable, so a header read without a ResultCode element gives null rather than 0;
        /// NPMLNBCommand sets 0 on every header it builds.
        /// </summary>
        [XmlElement]
        public int? ResultCode { get; set; }

        /// <summary>
        /// NPMLNBCommand sets neither this nor SystemVersion, so outgoing headers carry these
        /// initial values.
        /// </summary>
        [XmlElement]
        public string SystemName { get; set; } = "OTHERSYSTEM";

        [XmlElement]
        public string SystemVersion { get; set; } = "1.00";

    }

    /// <summary>
    /// Like the other body classes, its name is the command name, because NPMMessage picks the
    /// class by that name.
    /// </summary>
    public class Interlock
    {
        public int MCNo { get; set; }
    }

    public class InterlockRelease
    {
        public int MCNo { get; set; }
    }

    /// <summary>
    /// InterlockReply and InterlockReleaseReply have the same two fields but stay separate, since
    /// the command name alone decides which one a message becomes.
    /// </summary>
    public class InterlockReleaseReply
    {
        public int MCNo { get; set; }
        public int Result { get; set; }
    }

    public class InterlockReply
    {
        public int MCNo { get; set; }
        public int Result { get; set; }
    }
    /// <summary>
    /// Date is kept as a string, so no date format is imposed when this element is read or written.
    /// </summary>
    public class MachineEvent
    {
        public string Date { get; set; }

        public int MCNo { get; set; }

        public int MDLN { get; set; }

        public int EvnetSerial { get; set; }

        public int EventCode { get; set; }

        public int EventDetailCode { get; set; }

        public string PcbID { get; set; }


        public string PCBSerial { get; set; }


        public int Stage { get; set; }


        public int IncidentPlace { get; set; }


        public string Lane { get; set; }


        public int AxisNumber { get; set; }


        public int AxisErrorCause { get; set; }


        public int HeadNumber { get; set; }


        public int NozzlePosition { get; set; }


        public int NozzleNumber { get; set; }


        public int FeederAddress { get; set; }


        public int FeederSubAddress { get; set; }


        public string ExhaustCode { get; set; }


        public string BadHeadNozzleIncidentCode { get; set; }


        public int BoardNumber { get; set; }


        public int WiringComErrorCode { get; set; }


        public int ConveryingErrorPlace { get; set; }


        public int ConveryingErrorCode { get; set; }


        public string VacuumSensorErrorCode { get; set; }


        public string VacuumSensorErrorMeasurement { get; set; }


        public string VacuumSensorErrorBorder { get; set; }


        public int CurrentPcbPosition { get; set; }


        public int PreviousPcbPosition { get; set; }


        public string SplicingDetectionCode { get; set; }
    }

    /// <summary>
    /// 换盘
    /// </summary>
    public class MountExchangeReel
    {
        public int MCNo { get; set; }

        public int Stage { get; set; }

        public int Lane { get; set; }

        public string Code { get; set; }

        public string BLKCode { get; set; }

        public string BLKSerial { get; set; }

        public int FAdd { get; set; }

        public int FSAdd { get; set; }

        public int Use { get; set; }

        public int PEStatus { get; set; }

        public int PCStatus { get; set; }

        public int Remain { get; set; }

        public int Init { get; set; }

        public string Parts { get; set; }

        public string Lot { get; set; }

        public string Vendor { get; set; }

        public string Custom { get; set; }

        public string Operator { get; set; }

        public string ReelID { get; set; }
    }

    /// <summary>
    /// Holds the same fields as MountExchangeReel, minus Stage, Lane and Code.
    /// </summary>
    public class MountLatestReel
    {
        public int MCNo { get; set; }

        public string BLKCode { get; set; }

        public string BLKSerial { get; set; }

        public int FAdd { get; set; }

        public int FSAdd { get; set; }

        public int Use { get; set; }

        public int PEStatus { get; set; }

        public int PCStatus { get; set; }

        public int Remain { get; set; }

        public int Init { get; set; }

        public string Parts { get; set; }

        public string Lot { get; set; }

        public string Vendor { get; set; }

        public string Custom { get; set; }

        public string Operator { get; set; }

        public string ReelID { get; set; }
    }

    public class PartsEvent
    {
        public string Date { get; set; }

        public int Type { get; set; }

        public int MCNo { get; set; }

        public int FAdd { get; set; }

        public int FSAdd { get; set; }

        public string Operator { get; set; }

        public string Parts { get; set; }

        public string Lot { get; set; }

        public string Vendor { get; set; }

        public string ReelID { get; set; }

        public int Chiplni { get; set; }

        public int ChipRemain { get; set; }

        public string FeederSerial { get; set; }
    }

    public class ProductDataRequest
    {
        public string Date { get; set; }

        public int MCNo { get; set; }
    }

    public class ProductDataSend
    {
        public string Date { get; set; }

        public int MCNo { get; set; }

        public int Lane { get; set; }

        public string MjsFileName { get; set; }

        public string MjsGroupName { get; set; }

        public string LotName { get; set; }

        /// <summary>
        /// FAdd and FSAdd are strings here but ints in the other classes, so their text is kept
        /// exactly as received.
        /// </summary>
        public string FAdd { get; set; }

        public string FSAdd { get; set; }

        public string PartsName { get; set; }

        public int Chiplni { get; set; }

        public int FdrType { get; set; }

        public int FdrWidth { get; set; }

        public int FdrPitch { get; set; }
    }

    public class ProductionStartOK
    {
        public int MCNo { get; set; }

        public int Lane { get; set; }
    }

    /// <summary>
    /// SetupAuditModeReply repeats these six fields and adds FAdd and FSAdd.
    /// </summary>
    public class SetupAuditMode
    {
        public string TransactionID { get; set; }

        public string Date { get; set; }

        public int Mode { get; set; }

        public int Recovery { get; set; }

        public int MCNo { get; set; }

        public int TableSide { get; set; }
    }

    public class SetupAuditModeReply
    {
        public string TransactionID { get; set; }

        public string Date { get; set; }

        public int Mode { get; set; }

        public int Recovery { get; set; }

        public int MCNo { get; set; }

        public int TableSide { get; set; }

        public int FAdd { get; set; }

        public int FSAdd { get; set; }
    }

    public class SetupCompletion
    {
        public int MCNo { get; set; }
    }

    /// <summary>
    /// TransactionID is an int here and in VerificationReply, but a string in Cancel and in the
    /// SetupAudit classes.
    /// </summary>
    public class Verification
    {
        public int TransactionID { get; set; }

        public string Date { get; set; }

        public int Mode { get; set; }

        public int WriteArea { get; set; }

        public int MCNo { get; set; }

        public int TableSide { get; set; }

        public int FAdd { get; set; }

        public int FSAdd { get; set; }

        public string Operator { get; set; }

        public string Parts { get; set; }

        public string Lot { get; set; }

        public string Vendor { get; set; }

        public string ReelID { get; set; }

        public int ChipLni { get; set; }

        public int ChipRemain { get; set; }
    }

    /// <summary>
    /// Shares its first eight fields with Verification, then adds FeederSerial and Result.
    /// </summary>
    public class VerificationReply
    {
        public int TransactionID { get; set; }

        public string Date { get; set; }

        public int Mode { get; set; }

        public int WriteArea { get; set; }

        public int MCNo { get; set; }

        public int TableSide { get; set; }

        public int FAdd { get; set; }

        public int FSAdd { get; set; }

        public string FeederSerial { get; set; }

        public int Result { get; set; }
    }
}
