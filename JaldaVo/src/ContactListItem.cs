using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldaVo
{
    /// <summary>
    /// One line of the UserContactsPopup list: the contact text and, while selected, an image
    /// named "Del" that deletes the contact on a click.
    /// </summary>
    public class ContactListItem : StackPanel
    {
        private TextBlock m_txt;
        private Image m_imgDel;

        public ContactListItem(string sMailContact)
        {
            Orientation = Orientation.Horizontal;
            VerticalAlignment = VerticalAlignment.Top;
            Background = null;
            m_txt = new TextBlock();
            m_txt.Text = sMailContact;
            m_txt.Margin = new Thickness(8, 1, 0, 1);

            // a small cross, drawn so that no image file is needed
            GeometryDrawing cross = new GeometryDrawing(null, new Pen(Brushes.DimGray, 1.5), Geometry.Parse("M0,0 L8,8 M0,8 L8,0"));
            m_imgDel = new Image();
            m_imgDel.Name = "Del";
            m_imgDel.Source = new DrawingImage(cross);
            m_imgDel.Width = 8;
            m_imgDel.Height = 8;
            m_imgDel.Margin = new Thickness(8, 1, 4, 1);
            m_imgDel.VerticalAlignment = VerticalAlignment.Center;
            m_imgDel.Visibility = Visibility.Hidden;

            Children.Add(m_txt);
            Children.Add(m_imgDel);
        }

        /// <summary>
        /// Highlights the item; the delete image shows only when the contact can be deleted.
        /// </summary>
        public void SelectItem(bool bCanDelete)
        {
            Background = new SolidColorBrush(Color.FromRgb(221, 221, 221));
            m_imgDel.Visibility = bCanDelete ? Visibility.Visible : Visibility.Hidden;
        }

        public void DeselectItem()
        {
            Background = null;
            m_imgDel.Visibility = Visibility.Hidden;
        }

        public string GetMailContact()
        {
            string sMailContact = m_txt.Text;
            if (string.IsNullOrEmpty(sMailContact))
            {
                sMailContact = "";
            }
            return sMailContact;
        }
    }
}
