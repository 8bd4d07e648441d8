/*
 * Exposes one bindable Simulated flag for device configuration views; its setter stores and
 * notifies only when the incoming value differs.
 */
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.SCADAUI
{
    public class DeviceConfigUpdateModel : ObservableObject
    {
        private bool _Simulated;
        [AutoViewProperty("模拟", Icon = "Material.CheckboxMarkedOutline")]
        public bool Simulated { set { if (value != _Simulated) { _Simulated = value; OnPropertyChanged(); } } get => _Simulated; }
    }
}
