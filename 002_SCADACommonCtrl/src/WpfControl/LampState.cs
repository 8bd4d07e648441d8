/*
 * Five lamp colours, from gray valued 0 up to red valued 4.
 */
namespace SCADA.CommonCtrl.WpfControl
{
    public enum LampState
    {
        Gray,
        Green,
        Blue,
        Yellow,
        Red,
    }
}
