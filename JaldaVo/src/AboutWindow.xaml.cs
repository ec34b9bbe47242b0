/*
 * Fills the About dialog from several sources. The product edition reported by MainView picks a
 * background image and a translated product name. An SLAction command supplies the build number.
 * The window then shows either the demo expiry date or the license keys. The grid background drags
 * the borderless window, and the three license handlers each open a LicenseWindow and close this
 * dialog. FontSizeC is the DataContext of AboutScr and supplies pixel-based font sizes converted
 * to points.
 */
using BjSTools.Media.FFmpeg;
using JaldaVo.Resources;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace JaldaVo {
  /// <summary>
  /// Interaction logic for AboutWindow.xaml
  /// </summary>
  public partial class AboutWindow {

    public AboutWindow(string sDatapath = "") {
      InitializeComponent();

      SLAction action = new SLAction();
      // The data field initializer runs before the constructor body, so the DataContext is never
      // null here.
      AboutScr.DataContext = data;

      string sProduct = "";
      ImageBrush imgTheme = null;

      // An edition not listed here leaves imgTheme null and sProduct empty, so the background is
      // not replaced and the product text stays blank.
      switch (MainView.GetProduct()) {
        case MainView.Product.StudioLinePhotoBasic:
          imgTheme = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/About-Basic.png")));
          sProduct = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoBasic").ToString() + " 5";
          break;
        case MainView.Product.StudioLinePhotoClassic:
          // Only the Classic edition checks the SE flag, which switches both the image and the "5
          // SE" suffix.
          if (action.GetBoolValue(SLRoutedEventCommands.IsSEVersion)) {
            imgTheme = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/About-ClassicSE.png")));
            sProduct = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoClassic").ToString() + " 5 SE";
          } else {
            imgTheme = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/About-Classic.png")));
            sProduct = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoClassic").ToString() + " 5";
          }
          break;
        case MainView.Product.StudioLinePhotoPro:
          imgTheme = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/About-Pro.png")));
          sProduct = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductPhotoPro").ToString() + " 5";
          break;
        case MainView.Product.StudioLineWeb:
          imgTheme = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/JaldaVo;component/Images/About-Web.png")));
          sProduct = TranslationByMarkupExtension.TranslationManager.Instance.Translate("Common.ProductWeb").ToString() + " 5";
          break;
      }
      if (imgTheme != null) {
        imgTheme.AlignmentY = AlignmentY.Top;
        imgTheme.Stretch = Stretch.None;
        imgTheme.TileMode = TileMode.None;
        gridDialog.Background = imgTheme;
      }
      gridDialog.MouseLeftButtonDown += gridDialog_MouseLeftButtonDown;

      string sBuild = "";
      // The build string is returned through the command arguments: DoAction is expected to put it
      // into m_EventObject, which is read back after the call.
      SLCommandArgs slCommandArgs = new SLCommandArgs(SLRoutedEventCommands.GetStudioLineBuild, sBuild);
      action.DoAction(slCommandArgs);
      sBuild = (string)slCommandArgs.m_EventObject;
      // Removes one trailing ".0", so "5.2.0" becomes "5.2" and "5.0.0" becomes "5.0".
      if (sBuild.EndsWith(".0")) {
        sBuild = sBuild.Substring(0, sBuild.Length - 2);
      }

      textProduct.Text = sProduct;
      textVersion.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("About.Version").ToString(), sBuild);
      textDatapath.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("About.Datapath").ToString(), sDatapath);

      textSL.Text = sProduct + " / ";

      // Demo builds show the expiry date as year, month and day format arguments, shrink the key
      // list to 20 by 1 and hide it, then return before any keys are read.
      if (MainView.IsDemo()) {
        DateTime dt = MainView.GetDemoExpiryDate();
        textKey.Text = string.Format(TranslationByMarkupExtension.TranslationManager.Instance.Translate("About.DemoExpires").ToString(), dt.Year,
          dt.Month, dt.Day);
        listKeys.Width = 20;
        listKeys.Height = 1;
        listKeys.Visibility = Visibility.Hidden;
        return;
      }
      string sKeys = MainView.GetKeys();
      // A key string with no newline is shown inline after the label, and the list is hidden as in
      // the demo case.
      if (sKeys.IndexOf('\n') < 0) {
        textKey.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("About.Keys").ToString() + " " + sKeys;
        listKeys.Width = 20;
        listKeys.Height = 1;
        listKeys.Visibility = Visibility.Hidden;
        return;
      } else {
        textKey.Text = TranslationByMarkupExtension.TranslationManager.Instance.Translate("About.Keys").ToString();
        // Splits the keys on '\n' and skips blank segments, so "A\n\nB" adds "A" and "B". The last
        // segment is added whole because the loop condition has already rejected whitespace-only
        // text.
        while (!string.IsNullOrWhiteSpace(sKeys)) {
          int nPos = sKeys.IndexOf('\n');
          if (nPos < 0) {
            listKeys.Items.Add(sKeys);
            sKeys = "";
            continue;
          } else {
            string sKey = sKeys.Substring(0, nPos);
            if (!string.IsNullOrWhiteSpace(sKey)) {
              listKeys.Items.Add(sKey);
            }
            sKeys = sKeys.Substring(nPos + 1);
          }
        }
      }
    }

    /// <summary>
    /// DragMove lets the dialog be moved by pressing on its background grid; marking the event
    /// handled stops further handling of the press.
    /// </summary>
    private void gridDialog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      DragMove();
      e.Handled = true;
    }

    private void btnClose_Click(object sender, RoutedEventArgs e) {
      Close();
    }

    private void ShowSLLicense(object sender, MouseButtonEventArgs e) {
      // Puts the shown product name in place of the fixed name in the terms text, or "StudioLine"
      // when no product name was set.
      string sTerms = JaldaVo.Resources.Resources.AcceptTerms.Replace("StudioLine Photo Classic 5", string.IsNullOrEmpty(textProduct.Text) ? "StudioLine" : textProduct.Text);
      MemoryStream strmLicense = new MemoryStream(Encoding.Default.GetBytes(sTerms));
      LicenseWindow dlg = new LicenseWindow(strmLicense, false);
      dlg.Show();
      Close();
    }

    private void ShowMCLicense(object sender, MouseButtonEventArgs e) {
      MemoryStream strmLicense = new MemoryStream(Encoding.Default.GetBytes(JaldaVo.Resources.Resources.TermsOfUse));
      LicenseWindow dlg = new LicenseWindow(strmLicense, false);
      dlg.Show();
      Close();
    }

    private void ShowGeoLicense(object sender, MouseButtonEventArgs e) {
      // This LicenseWindow overload takes a URL string instead of a text stream.
      LicenseWindow dlg = new LicenseWindow("http://creativecommons.org/licenses/by/3.0/legalcode");
      dlg.Show();
      Close();
    }

    /// <summary>
    ///  Fontsizes for AboutWimdow
    /// </summary>
    private class FontSizeC {
      /// <summary>
      /// Each property creates a new converter and turns a fixed pixel count into points along the
      /// vertical direction, for use in bindings through the DataContext.
      /// </summary>
      public FontSizeC() {
      }
      public double Thirteen {
        get {
          var twc = new PointsToPixConverter();
          return twc.PixelsToPoints(13, PointsToPixConverter.LengthDirection.Vertical);
        }
      }
      public double Twentyeight {
        get {
          var twc = new PointsToPixConverter();
          return twc.PixelsToPoints(28, PointsToPixConverter.LengthDirection.Vertical);
        }
      }


    }

    /// <summary>
    ///  Fontsizes for AboutWimdow
    /// </summary>
    private FontSizeC data = new FontSizeC();

  }
}
