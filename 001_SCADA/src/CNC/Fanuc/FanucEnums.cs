namespace SCADA.CNC.Fanuc
{
    /// <summary>
    /// FOCAS 报警类型 (cnc_rdalmmsg2 的 type)
    /// </summary>
    public enum FanucAlarmType
    {
        SW = 0, PW = 1, IO = 2, PS = 3, OT = 4, OH = 5, SV = 6, SR = 7, MC = 8, SP = 9, DS = 10, IE = 11, BG = 12, SN = 13, EX = 15, PC = 19
    }

    /// <summary>
    /// 运行模式 (ODBST.aut)
    /// </summary>
    public enum FanucRunMode
    {
        MDI, MEMory, NoSelection, EDIT, HaNDle, JOG, TeachInJOG, TeachInHaNDle, INCfeed, REFerence, ReMoTe
    }

    /// <summary>
    /// 运行状态 (ODBST.run)
    /// </summary>
    public enum FanucStatus
    {
        RESET, STOP, HOLD, STaRT, MSTR
    }
}
