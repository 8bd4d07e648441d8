/*
 * One detail row of UNLOADCOMP_ACK. ToString joins the seven fields with tabs in declaration
 * order, the order ToInfo fills them back in.
 */
namespace SCADA.SMT.NXT
{
    class UNLOADCOMPONENT_ACK
    {
        public string StageNo { get; set; }

        public string SlotNO { get; set; }

        public string Result { get; set; }

        public string PartNo { get; set; }

        public string FeederID { get; set; }

        public string ReelID { get; set; }

        public int RemainingTime { get; set; }

        public override string ToString()
        {
            // RemainingTime is written as a plain integer, and null strings become empty fields.
            return $"{StageNo}\t{SlotNO}\t{Result}\t{PartNo}\t{FeederID}\t{ReelID}\t{RemainingTime}";

        }
    }
}
