namespace SCADA.CommonCtrl.WpfControl
{
    public enum ProgressRatePannelFillModel
    {
        ButtomToTop,//从下到上
        TopToButtom,//从上到下
        LeftToRight,//从左到右
        RightToLeft//从右到左
    }
}
