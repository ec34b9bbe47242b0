/*
 * Nested types and handlers for a WPF user control. DirRec and RenderFileRes are plain records of
 * a directory and of a rendered file. ImgesToTransfer is a bindable item for one file being
 * transferred: its observable properties go through SetField, which raises PropertyChanged only
 * when a value really changes, and setting Status also updates the translated StatusT text. The
 * remaining handlers react to control events, one of them closing the error popup.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Windows;
using static System.Windows.Forms.LinkLabel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml.Serialization;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using System.Runtime.CompilerServices;
using static System.Net.WebRequestMethods;
using System.ServiceModel.Syndication;
using Lucene.Net;
using System.Windows.Threading;
using BjSTools.Media.FFmpeg;
using System.Net.Http;
using MahApps.Metro.Controls;
using System.Windows.Markup;





namespace JaldaVo
{
    /// <summary>
    /// Interaction logic for MCBrowse.xaml
    /// </summary>
    public partial class MCBrowse : System.Windows.Controls.UserControl
    {

        public class DirRec
        {
            public long id { get; set; }
            public string Name { get; set; }
             
        }

        /// <summary>
        /// DateCreated is held as text, not as a DateTime, so any formatting or parsing happens
        /// wherever this record is filled or read.
        /// </summary>
        public class RenderFileRes
        {
            public string FileName { get;set; }
            public string DateCreated { get;set; }
            public string Name { get; set; }
            public string Description { get; set; }

        }

        struct AllocImgsReturn
        {
            long StudioLineID { get; set; }
            long MCid { get;set; }
            long UserId { get; set; }
            long MCDirID { get; set; }

        }


        public partial class ImgesToTransfer : INotifyPropertyChanged
        {
            BitmapSource _Img;
            Visibility _visible;
            TransStatus _status;
            string _name;
            string _statusT;
            string _description;
            int _transfered;

            public long ID { get; set; }
            public long DirID { get; set; }
            public long MCDir { get; set; }
            public long MCId { get; set; }
            public string RenderOptions { get; set; }

            /// <summary>
            /// Derived on each read from FileName, e.g. "clip.mp4" gives ".mp4"; a name with no
            /// extension gives an empty string.
            /// </summary>
            public string FileExt {  get { return System.IO.Path.GetExtension(FileName); } }
            
            /// <summary>
            /// Status is assigned through its setter, so StatusT is only filled here when
            /// ToAllocate differs from the enum's default value that _status starts with.
            /// </summary>
            public ImgesToTransfer()
            {
                FileSize = 0;
                Status = JaldaVo.MCBrowse.TransStatus.ToAllocate;
            }


            public string FileName { get; set; }
            public string FileNameTmb { get; set; }

            /// <summary>
            /// Bitmaps are kept out of Newtonsoft.Json output, while the other public properties
            /// are serialized by default.
            /// </summary>
            [Newtonsoft.Json.JsonIgnore]
            public BitmapSource Img { get { return _Img; } set { SetField("Img", ref _Img, value); } }
            public string CreationDate { get; set; }
            public long FileSize { get; set; }
            public string AllocToken { get; set; }
            public bool done { get; set; }
            public long FinishedAt { get; set; }
            public long SortOrder { get; set; }
            public string SLGuid { get; set; }
            public Visibility Visible { get { return _visible; } set { SetField("Visible", ref _visible, value); } }
            public TransStatus Status
            {
                get
                {
                    return _status;
                }
                // Assigning the current status does nothing. A new status is shown to bindings
                // through StatusT, which holds the translation looked up by the enum member's
                // name; Status itself raises no PropertyChanged event.
                set
                {
                    if (value != _status) { _status = value; StatusT = TranslationByMarkupExtension.TranslationManager.Instance.Translate((value).ToString()).ToString(); }
                }
            }

            public string Name { get { return _name; } set { SetField("Name", ref _name , value); } }
            public string MCFolderName { get; set; }

            public string StatusT { get { return _statusT; } set { SetField("StatusT", ref _statusT, value); } }

            public string Description { get {  return _description; } set {  SetField("Description", ref _description, value); } }
            public string MediaCenterIds { get; set; }

            public int Transfered { get { return _transfered; }  set { SetField("Transfered", ref _transfered, value); } }
            public int RetrysCount { get; set; }

            /// <summary>
            /// Uses object.Equals, so value types are compared by value, and an unchanged value
            /// raises no event. propertyName must match the property's real name exactly, or bound
            /// controls will not refresh.
            /// </summary>
            protected void SetField<T>(string propertyName, ref T backingField, T value)
            {
                if (Equals(backingField, value))
                    return;

                backingField = value;
                OnPropertyChanged(propertyName);

            }





            public event PropertyChangedEventHandler PropertyChanged;

            void OnPropertyChanged(string propertyname)
            {
                // The null-conditional call lets a change happen with no subscribers attached;
                // handlers run on whichever thread set the property.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
            }
        }
    


        class Ids
        {
            long ID {  get; set; } 
        }


        
     

        
              


        
        private void ClickHideDuplicates(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            // Closing the ErrorsDuringDrop popup is the whole effect of this click.
            this.ErrorsDuringDrop.IsOpen = false;
        }

        private void WrapPanel_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            
        }

        private void ErrView_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
          

        }
    }
}
