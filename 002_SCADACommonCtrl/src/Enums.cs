/*
 * Enums shared across the controls: how an icon button lays out its content, its preset kinds,
 * and the level of a shown message.
 */
namespace SCADA.CommonCtrl
{
    public enum DisplayModel
    {
        /// <summary>Icon, then the title on its right.</summary>
        ContentLeft,
        /// <summary>The icon only.</summary>
        OnlyContent,
        /// <summary>The title only.</summary>
        OnlyText,
    }

    public enum ButtonKind
    {
        Normal = 0, ImageButton, AddButton, InsertButton, UpLoadButton, DownLoadButton, DeleteButton, CancelButton,
        ExportButton, ImportButton, OkButton, QueryButton, PrintButton, PreviewButton, TrashButton, ResetButton,
        ReloadButton, ClearButton, StopButton, PauseButton, StartButton, SetUpButton, SaveButton, OpenButton,
        PhoneButton, EditButton, LogInButton, LogOffButton, ShopingButton, BullButton, FileButton, MoneyButton,
        GlobalButton, UnDoButton, CopyButton, PasteButton, FolderButton, UpButton, LeftButton, RigthButton,
        DownButton, ComButton, EthernetButton, InfoButton, ChartLineButton, ChartBarButton, ListButton, ExcuteButton,
        Camera,
    }

    public enum MessageLevel { Info, Warning, Error }
}
