using System.Windows;
using System.Windows.Media;
using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// A window of its own holding a crop panel (MainView.ShowCropWindow).
    /// </summary>
    public class CropContainerWnd : Window
    {
        public CropContainerWnd()
        {
            Title = TranslationManager.Instance.Translate("CropToolHeadLine").ToString();
            Width = 800;
            Height = 600;
            Background = Brushes.Black;
            ZoomPanAndCrop.CropDialog crop = new ZoomPanAndCrop.CropDialog();
            crop.SetWindowMode(true);
            Content = crop;
        }
    }
}
