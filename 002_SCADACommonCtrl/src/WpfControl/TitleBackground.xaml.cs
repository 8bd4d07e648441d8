/*
 * Shows a title image loaded from a file path and, when the running Application implements IApp, a
 * QR code encoding a web address that carries a client identifier and version. Init does both; it
 * runs from either constructor and again whenever the title image is clicked.
 */
using SCADA.CommonLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SCADA.CommonCtrl.WpfControl
{
  /// <summary>
  /// TitleBackground.xaml 的交互逻辑
  /// </summary>
  public partial class TitleBackground : UserControl
  {
    /// <summary>
    /// Default image under the application base directory, used by the parameterless constructor.
    /// </summary>
    private string path = AppDomain.CurrentDomain.BaseDirectory + @"Content\Img\SCADA2.png";

    public TitleBackground()
    {
      InitializeComponent();
      Init(path);
    }

    public TitleBackground(string imagePath)
    {

      InitializeComponent();
      path = imagePath;

      Init(path);
    }

    private void Init(string imagePath)
    {
      // A null path falls back to that same default image.
      var path = imagePath ?? AppDomain.CurrentDomain.BaseDirectory + @"Content\Img\SCADA2.png";
      var imgSource = WpfHelper.VisualHelper.ImageToImageSource(path);
      // If conversion gives null, the existing Source is left in place.
      if (imgSource != null)
      {
        this.Img_Title.Source = imgSource;
      }
      this.Img_Title.Visibility = Visibility.Visible;

      #region 二维码



      var app = Application.Current as IApp;

      if (app != null)
      {
        // Id is the MD5 of the computer id and product id joined by "|"; the whole object is
        // serialized to JSON and appended as the id query value.
        var clientInfo = new
        {
          Id = SCADA.CommonLib.Helper.MD5Helper.ToMD5(CtrlEnv.ComputerId.Value + "|" + app.ProductId),
          Version = app.UidVersion
        };

        string value = "http://" + CtrlEnv.WebServerAddress.Value + "/AppManage/ClientInfo?id=" + SCADA.CommonLib.Helper.JsonHelper.JsonSerialize(clientInfo);

        Img_ServiceCode.Source = WpfHelper.VisualHelper.ImageToImageSource(
          BarCode.GetQRImage(value)
        );
      }

      #endregion

    }


    /// <summary>
    /// Clicking the title reruns Init, reloading the image and rebuilding the QR code.
    /// </summary>
    private void Img_Title_MouseDown(object sender, MouseButtonEventArgs e)
    {
      Init(path);
    }
  }
}
