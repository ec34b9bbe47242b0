namespace JaldaVo.EmailTransfer {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UploadedFiles", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class UploadedFiles : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] AdditionalInfoField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FilenameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private UploadKeys[] KeysField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MailMsgField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] MailToField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderNameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] AdditionalInfo {
            get {
                return this.AdditionalInfoField;
            }
            set {
                if ((object.ReferenceEquals(this.AdditionalInfoField, value) != true)) {
                    this.AdditionalInfoField = value;
                    this.RaisePropertyChanged("AdditionalInfo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Filename {
            get {
                return this.FilenameField;
            }
            set {
                if ((object.ReferenceEquals(this.FilenameField, value) != true)) {
                    this.FilenameField = value;
                    this.RaisePropertyChanged("Filename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UploadKeys[] Keys {
            get {
                return this.KeysField;
            }
            set {
                if ((object.ReferenceEquals(this.KeysField, value) != true)) {
                    this.KeysField = value;
                    this.RaisePropertyChanged("Keys");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MailMsg {
            get {
                return this.MailMsgField;
            }
            set {
                if ((object.ReferenceEquals(this.MailMsgField, value) != true)) {
                    this.MailMsgField = value;
                    this.RaisePropertyChanged("MailMsg");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] MailTo {
            get {
                return this.MailToField;
            }
            set {
                if ((object.ReferenceEquals(this.MailToField, value) != true)) {
                    this.MailToField = value;
                    this.RaisePropertyChanged("MailTo");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderName {
            get {
                return this.SenderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderNameField, value) != true)) {
                    this.SenderNameField = value;
                    this.RaisePropertyChanged("SenderName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UploadKeys", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class UploadKeys : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MailAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string UploadAccessGUIDField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MailAddress {
            get {
                return this.MailAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.MailAddressField, value) != true)) {
                    this.MailAddressField = value;
                    this.RaisePropertyChanged("MailAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UploadAccessGUID {
            get {
                return this.UploadAccessGUIDField;
            }
            set {
                if ((object.ReferenceEquals(this.UploadAccessGUIDField, value) != true)) {
                    this.UploadAccessGUIDField = value;
                    this.RaisePropertyChanged("UploadAccessGUID");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UploadedFilesInfo", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class UploadedFilesInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsEncryptedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int MaxDownloadsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> dExpiryField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEncrypted {
            get {
                return this.IsEncryptedField;
            }
            set {
                if ((this.IsEncryptedField.Equals(value) != true)) {
                    this.IsEncryptedField = value;
                    this.RaisePropertyChanged("IsEncrypted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxDownloads {
            get {
                return this.MaxDownloadsField;
            }
            set {
                if ((this.MaxDownloadsField.Equals(value) != true)) {
                    this.MaxDownloadsField = value;
                    this.RaisePropertyChanged("MaxDownloads");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dExpiry {
            get {
                return this.dExpiryField;
            }
            set {
                if ((this.dExpiryField.Equals(value) != true)) {
                    this.dExpiryField = value;
                    this.RaisePropertyChanged("dExpiry");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="VirusCheck", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class VirusCheck : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string[] ItemsField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int StatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> dLastCheckTimeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> dLastDownloadTimeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string[] Items {
            get {
                return this.ItemsField;
            }
            set {
                if ((object.ReferenceEquals(this.ItemsField, value) != true)) {
                    this.ItemsField = value;
                    this.RaisePropertyChanged("Items");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Status {
            get {
                return this.StatusField;
            }
            set {
                if ((this.StatusField.Equals(value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dLastCheckTime {
            get {
                return this.dLastCheckTimeField;
            }
            set {
                if ((this.dLastCheckTimeField.Equals(value) != true)) {
                    this.dLastCheckTimeField = value;
                    this.RaisePropertyChanged("dLastCheckTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dLastDownloadTime {
            get {
                return this.dLastDownloadTimeField;
            }
            set {
                if ((this.dLastDownloadTimeField.Equals(value) != true)) {
                    this.dLastDownloadTimeField = value;
                    this.RaisePropertyChanged("dLastDownloadTime");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Preview", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class Preview : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool bPreviewCreatedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FilenameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long SizeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool bPreviewCreated {
            get {
                return this.bPreviewCreatedField;
            }
            set {
                if ((this.bPreviewCreatedField.Equals(value) != true)) {
                    this.bPreviewCreatedField = value;
                    this.RaisePropertyChanged("bPreviewCreated");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Filename {
            get {
                return this.FilenameField;
            }
            set {
                if ((object.ReferenceEquals(this.FilenameField, value) != true)) {
                    this.FilenameField = value;
                    this.RaisePropertyChanged("Filename");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Path {
            get {
                return this.PathField;
            }
            set {
                if ((object.ReferenceEquals(this.PathField, value) != true)) {
                    this.PathField = value;
                    this.RaisePropertyChanged("Path");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long Size {
            get {
                return this.SizeField;
            }
            set {
                if ((this.SizeField.Equals(value) != true)) {
                    this.SizeField = value;
                    this.RaisePropertyChanged("Size");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Conversation", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class Conversation : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool? ProcessedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReadStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReplyStatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SenderTokenField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string StatusField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private System.Nullable<System.DateTime> dLastMailDateField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool? Processed {
            get {
                return this.ProcessedField;
            }
            set {
                if ((this.ProcessedField.Equals(value) != true)) {
                    this.ProcessedField = value;
                    this.RaisePropertyChanged("Processed");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReadStatus {
            get {
                return this.ReadStatusField;
            }
            set {
                if ((object.ReferenceEquals(this.ReadStatusField, value) != true)) {
                    this.ReadStatusField = value;
                    this.RaisePropertyChanged("ReadStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReplyStatus {
            get {
                return this.ReplyStatusField;
            }
            set {
                if ((object.ReferenceEquals(this.ReplyStatusField, value) != true)) {
                    this.ReplyStatusField = value;
                    this.RaisePropertyChanged("ReplyStatus");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderAddress {
            get {
                return this.SenderAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderAddressField, value) != true)) {
                    this.SenderAddressField = value;
                    this.RaisePropertyChanged("SenderAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderName {
            get {
                return this.SenderNameField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderNameField, value) != true)) {
                    this.SenderNameField = value;
                    this.RaisePropertyChanged("SenderName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SenderToken {
            get {
                return this.SenderTokenField;
            }
            set {
                if ((object.ReferenceEquals(this.SenderTokenField, value) != true)) {
                    this.SenderTokenField = value;
                    this.RaisePropertyChanged("SenderToken");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Status {
            get {
                return this.StatusField;
            }
            set {
                if ((object.ReferenceEquals(this.StatusField, value) != true)) {
                    this.StatusField = value;
                    this.RaisePropertyChanged("Status");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> dLastMailDate {
            get {
                return this.dLastMailDateField;
            }
            set {
                if ((this.dLastMailDateField.Equals(value) != true)) {
                    this.dLastMailDateField = value;
                    this.RaisePropertyChanged("dLastMailDate");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ContactAutocomplete", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class ContactAutocomplete : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompaniesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EmailadressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FirstnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long IDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsGroupoidField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LastnameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SLGuidField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Companies {
            get {
                return this.CompaniesField;
            }
            set {
                if ((object.ReferenceEquals(this.CompaniesField, value) != true)) {
                    this.CompaniesField = value;
                    this.RaisePropertyChanged("Companies");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Emailadress {
            get {
                return this.EmailadressField;
            }
            set {
                if ((object.ReferenceEquals(this.EmailadressField, value) != true)) {
                    this.EmailadressField = value;
                    this.RaisePropertyChanged("Emailadress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Firstname {
            get {
                return this.FirstnameField;
            }
            set {
                if ((object.ReferenceEquals(this.FirstnameField, value) != true)) {
                    this.FirstnameField = value;
                    this.RaisePropertyChanged("Firstname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ID {
            get {
                return this.IDField;
            }
            set {
                if ((this.IDField.Equals(value) != true)) {
                    this.IDField = value;
                    this.RaisePropertyChanged("ID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsGroupoid {
            get {
                return this.IsGroupoidField;
            }
            set {
                if ((this.IsGroupoidField.Equals(value) != true)) {
                    this.IsGroupoidField = value;
                    this.RaisePropertyChanged("IsGroupoid");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Lastname {
            get {
                return this.LastnameField;
            }
            set {
                if ((object.ReferenceEquals(this.LastnameField, value) != true)) {
                    this.LastnameField = value;
                    this.RaisePropertyChanged("Lastname");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SLGuid {
            get {
                return this.SLGuidField;
            }
            set {
                if ((object.ReferenceEquals(this.SLGuidField, value) != true)) {
                    this.SLGuidField = value;
                    this.RaisePropertyChanged("SLGuid");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CustomBackground", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class CustomBackground : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string BackColorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DialogColorField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long IDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LinkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private long MCUserField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string NameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SocialLinkColouredField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SocialLinkField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TitleField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string BackColor {
            get {
                return this.BackColorField;
            }
            set {
                if ((object.ReferenceEquals(this.BackColorField, value) != true)) {
                    this.BackColorField = value;
                    this.RaisePropertyChanged("BackColor");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DialogColor {
            get {
                return this.DialogColorField;
            }
            set {
                if ((object.ReferenceEquals(this.DialogColorField, value) != true)) {
                    this.DialogColorField = value;
                    this.RaisePropertyChanged("DialogColor");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ID {
            get {
                return this.IDField;
            }
            set {
                if ((this.IDField.Equals(value) != true)) {
                    this.IDField = value;
                    this.RaisePropertyChanged("ID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Link {
            get {
                return this.LinkField;
            }
            set {
                if ((object.ReferenceEquals(this.LinkField, value) != true)) {
                    this.LinkField = value;
                    this.RaisePropertyChanged("Link");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long MCUser {
            get {
                return this.MCUserField;
            }
            set {
                if ((this.MCUserField.Equals(value) != true)) {
                    this.MCUserField = value;
                    this.RaisePropertyChanged("MCUser");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                if ((object.ReferenceEquals(this.NameField, value) != true)) {
                    this.NameField = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SocialLinkColoured {
            get {
                return this.SocialLinkColouredField;
            }
            set {
                if ((this.SocialLinkColouredField.Equals(value) != true)) {
                    this.SocialLinkColouredField = value;
                    this.RaisePropertyChanged("SocialLinkColoured");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SocialLink {
            get {
                return this.SocialLinkField;
            }
            set {
                if ((object.ReferenceEquals(this.SocialLinkField, value) != true)) {
                    this.SocialLinkField = value;
                    this.RaisePropertyChanged("SocialLink");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Title {
            get {
                return this.TitleField;
            }
            set {
                if ((object.ReferenceEquals(this.TitleField, value) != true)) {
                    this.TitleField = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CustomBackgroundImagePath", Namespace="http://schemas.datacontract.org/2004/07/EmailTransfer")]
    [System.SerializableAttribute()]
    public partial class CustomBackgroundImagePath : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FullPathField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int IndexField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int[] VersionsField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FullPath {
            get {
                return this.FullPathField;
            }
            set {
                if ((object.ReferenceEquals(this.FullPathField, value) != true)) {
                    this.FullPathField = value;
                    this.RaisePropertyChanged("FullPath");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Index {
            get {
                return this.IndexField;
            }
            set {
                if ((this.IndexField.Equals(value) != true)) {
                    this.IndexField = value;
                    this.RaisePropertyChanged("Index");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int[] Versions {
            get {
                return this.VersionsField;
            }
            set {
                if ((object.ReferenceEquals(this.VersionsField, value) != true)) {
                    this.VersionsField = value;
                    this.RaisePropertyChanged("Versions");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EmailTransfer.IFileTransfer")]
    public interface IFileTransfer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUploadImg", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadImgResponse")]
        string StartUploadImg(string strUserToken, long lMCImgID, long FileLength);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUploadImg", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadImgResponse")]
        System.Threading.Tasks.Task<string> StartUploadImgAsync(string strUserToken, long lMCImgID, long FileLength);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UploadImgPart", ReplyAction="http://tempuri.org/IFileTransfer/UploadImgPartResponse")]
        bool UploadImgPart(string id, byte[] bytes, long length);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UploadImgPart", ReplyAction="http://tempuri.org/IFileTransfer/UploadImgPartResponse")]
        System.Threading.Tasks.Task<bool> UploadImgPartAsync(string id, byte[] bytes, long length);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinsishUploadImg", ReplyAction="http://tempuri.org/IFileTransfer/FinsishUploadImgResponse")]
        string FinsishUploadImg(string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinsishUploadImg", ReplyAction="http://tempuri.org/IFileTransfer/FinsishUploadImgResponse")]
        System.Threading.Tasks.Task<string> FinsishUploadImgAsync(string id);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CompareVideoInfo", ReplyAction="http://tempuri.org/IFileTransfer/CompareVideoInfoResponse")]
        int CompareVideoInfo(long Id, string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CompareVideoInfo", ReplyAction="http://tempuri.org/IFileTransfer/CompareVideoInfoResponse")]
        System.Threading.Tasks.Task<int> CompareVideoInfoAsync(long Id, string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetConveration", ReplyAction="http://tempuri.org/IFileTransfer/GetConverationResponse")]
        Conversation[] GetConveration(string sMailFrom, string sPrefixTo, bool bIncludeBounces);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetConveration", ReplyAction="http://tempuri.org/IFileTransfer/GetConverationResponse")]
        System.Threading.Tasks.Task<Conversation[]> GetConverationAsync(string sMailFrom, string sPrefixTo, bool bIncludeBounces);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/HideConveration", ReplyAction="http://tempuri.org/IFileTransfer/HideConverationResponse")]
        bool HideConveration(string sMailFrom, string sMailTo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/HideConveration", ReplyAction="http://tempuri.org/IFileTransfer/HideConverationResponse")]
        System.Threading.Tasks.Task<bool> HideConverationAsync(string sMailFrom, string sMailTo);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetSystemAntivirStatus", ReplyAction="http://tempuri.org/IFileTransfer/GetSystemAntivirStatusResponse")]
        string GetSystemAntivirStatus();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetSystemAntivirStatus", ReplyAction="http://tempuri.org/IFileTransfer/GetSystemAntivirStatusResponse")]
        System.Threading.Tasks.Task<string> GetSystemAntivirStatusAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetLocalFileSizes", ReplyAction="http://tempuri.org/IFileTransfer/GetLocalFileSizesResponse")]
        System.Collections.Generic.Dictionary<string, long> GetLocalFileSizes(string[] files);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetLocalFileSizes", ReplyAction="http://tempuri.org/IFileTransfer/GetLocalFileSizesResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.Dictionary<string, long>> GetLocalFileSizesAsync(string[] files);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumber", ReplyAction="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumberResponse")]
        long GetMCUserFromSerialNumber(long nSerialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumber", ReplyAction="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumberResponse")]
        System.Threading.Tasks.Task<long> GetMCUserFromSerialNumberAsync(long nSerialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumberTok", ReplyAction="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumberTokResponse")]
        string GetMCUserFromSerialNumberTok(long nSerialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumberTok", ReplyAction="http://tempuri.org/IFileTransfer/GetMCUserFromSerialNumberTokResponse")]
        System.Threading.Tasks.Task<string> GetMCUserFromSerialNumberTokAsync(long nSerialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromSerialNumber", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromSerialNumberResponse")]
        long GetMaxUploadSizeFromSerialNumber(long nSerialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromSerialNumber", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromSerialNumberResponse")]
        System.Threading.Tasks.Task<long> GetMaxUploadSizeFromSerialNumberAsync(long nSerialNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromUserTok", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromUserTokResponse")]
        long GetMaxUploadSizeFromUserTok(string tok);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromUserTok", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromUserTokResponse")]
        System.Threading.Tasks.Task<long> GetMaxUploadSizeFromUserTokAsync(string tok);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromMailAddress", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromMailAddressResponse")]
        long GetMaxUploadSizeFromMailAddress(string MailAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromMailAddress", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxUploadSizeFromMailAddressResponse")]
        System.Threading.Tasks.Task<long> GetMaxUploadSizeFromMailAddressAsync(string MailAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetNameAndMailaddress", ReplyAction="http://tempuri.org/IFileTransfer/GetNameAndMailaddressResponse")]
        System.Collections.Generic.KeyValuePair<string, string> GetNameAndMailaddress(string tok);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetNameAndMailaddress", ReplyAction="http://tempuri.org/IFileTransfer/GetNameAndMailaddressResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.KeyValuePair<string, string>> GetNameAndMailaddressAsync(string tok);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetContactAutocomplete", ReplyAction="http://tempuri.org/IFileTransfer/GetContactAutocompleteResponse")]
        ContactAutocomplete[] GetContactAutocomplete(string tok, string search, bool includeGroups);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetContactAutocomplete", ReplyAction="http://tempuri.org/IFileTransfer/GetContactAutocompleteResponse")]
        System.Threading.Tasks.Task<ContactAutocomplete[]> GetContactAutocompleteAsync(string tok, string search, bool includeGroups);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUpload", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadResponse")]
        string StartUpload(long mcUserID, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUpload", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadResponse")]
        System.Threading.Tasks.Task<string> StartUploadAsync(long mcUserID, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUploadTok", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadTokResponse")]
        string StartUploadTok(string tok, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUploadTok", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadTokResponse")]
        System.Threading.Tasks.Task<string> StartUploadTokAsync(string tok, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ContinueUpload", ReplyAction="http://tempuri.org/IFileTransfer/ContinueUploadResponse")]
        bool ContinueUpload(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ContinueUpload", ReplyAction="http://tempuri.org/IFileTransfer/ContinueUploadResponse")]
        System.Threading.Tasks.Task<bool> ContinueUploadAsync(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/Upload", ReplyAction="http://tempuri.org/IFileTransfer/UploadResponse")]
        int Upload(byte[] Content, string Token, long Index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/Upload", ReplyAction="http://tempuri.org/IFileTransfer/UploadResponse")]
        System.Threading.Tasks.Task<int> UploadAsync(byte[] Content, string Token, long Index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUpload", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadResponse")]
        UploadedFiles FinalizeUpload(string Token, string[] mailTo, string mailMsg, string mailLanguage, string fileName, string[] fileContentNames, string Background);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUpload", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadResponse")]
        System.Threading.Tasks.Task<UploadedFiles> FinalizeUploadAsync(string Token, string[] mailTo, string mailMsg, string mailLanguage, string fileName, string[] fileContentNames, string Background);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadWithSubject", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadWithSubjectResponse")]
        UploadedFiles FinalizeUploadWithSubject(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadWithSubject", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadWithSubjectResponse")]
        System.Threading.Tasks.Task<UploadedFiles> FinalizeUploadWithSubjectAsync(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadSL", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadSLResponse")]
        UploadedFiles FinalizeUploadSL(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background, string Expiry, string Pwd, int PreviewOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadSL", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadSLResponse")]
        System.Threading.Tasks.Task<UploadedFiles> FinalizeUploadSLAsync(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background, string Expiry, string Pwd, int PreviewOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadSL5", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadSL5Response")]
        UploadedFiles FinalizeUploadSL5(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadSL5", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadSL5Response")]
        System.Threading.Tasks.Task<UploadedFiles> FinalizeUploadSL5Async(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartFinalizeUploadSL5", ReplyAction="http://tempuri.org/IFileTransfer/StartFinalizeUploadSL5Response")]
        UploadedFiles StartFinalizeUploadSL5(string Token, int NumChunks, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartFinalizeUploadSL5", ReplyAction="http://tempuri.org/IFileTransfer/StartFinalizeUploadSL5Response")]
        System.Threading.Tasks.Task<UploadedFiles> StartFinalizeUploadSL5Async(string Token, int NumChunks, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadStatus", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadStatusResponse")]
        int GetDownloadStatus(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadStatus", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadStatusResponse")]
        System.Threading.Tasks.Task<int> GetDownloadStatusAsync(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadStatusInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadStatusInfoResponse")]
        string GetDownloadStatusInfo(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadStatusInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadStatusInfoResponse")]
        System.Threading.Tasks.Task<string> GetDownloadStatusInfoAsync(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetFinalizeStatus", ReplyAction="http://tempuri.org/IFileTransfer/GetFinalizeStatusResponse")]
        string GetFinalizeStatus(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetFinalizeStatus", ReplyAction="http://tempuri.org/IFileTransfer/GetFinalizeStatusResponse")]
        System.Threading.Tasks.Task<string> GetFinalizeStatusAsync(string Token);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/InitializeUploadMC", ReplyAction="http://tempuri.org/IFileTransfer/InitializeUploadMCResponse")]
        string InitializeUploadMC(string ipUpload, long mcUserID, string mcUploadName, string SenderName, string MailAddress, string Language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/InitializeUploadMC", ReplyAction="http://tempuri.org/IFileTransfer/InitializeUploadMCResponse")]
        System.Threading.Tasks.Task<string> InitializeUploadMCAsync(string ipUpload, long mcUserID, string mcUploadName, string SenderName, string MailAddress, string Language);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUploadMC", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadMCResponse")]
        string StartUploadMC(long mcUserID, string mcUploadName, string ipUpload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/StartUploadMC", ReplyAction="http://tempuri.org/IFileTransfer/StartUploadMCResponse")]
        System.Threading.Tasks.Task<string> StartUploadMCAsync(long mcUserID, string mcUploadName, string ipUpload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadMC", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadMCResponse")]
        UploadedFiles FinalizeUploadMC(long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage, System.Nullable<System.DateTime> dateExpiry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/FinalizeUploadMC", ReplyAction="http://tempuri.org/IFileTransfer/FinalizeUploadMCResponse")]
        System.Threading.Tasks.Task<UploadedFiles> FinalizeUploadMCAsync(long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage, System.Nullable<System.DateTime> dateExpiry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SendDownloadMail", ReplyAction="http://tempuri.org/IFileTransfer/SendDownloadMailResponse")]
        UploadedFiles SendDownloadMail(string ipSender, long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SendDownloadMail", ReplyAction="http://tempuri.org/IFileTransfer/SendDownloadMailResponse")]
        System.Threading.Tasks.Task<UploadedFiles> SendDownloadMailAsync(string ipSender, long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetExpiryDate", ReplyAction="http://tempuri.org/IFileTransfer/SetExpiryDateResponse")]
        bool SetExpiryDate(long mcUserID, string mcUploadName, System.Nullable<System.DateTime> dateExpiry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetExpiryDate", ReplyAction="http://tempuri.org/IFileTransfer/SetExpiryDateResponse")]
        System.Threading.Tasks.Task<bool> SetExpiryDateAsync(long mcUserID, string mcUploadName, System.Nullable<System.DateTime> dateExpiry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetPassword", ReplyAction="http://tempuri.org/IFileTransfer/SetPasswordResponse")]
        bool SetPassword(long mcUserID, string mcUploadName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetPassword", ReplyAction="http://tempuri.org/IFileTransfer/SetPasswordResponse")]
        System.Threading.Tasks.Task<bool> SetPasswordAsync(long mcUserID, string mcUploadName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetPreviewOnly", ReplyAction="http://tempuri.org/IFileTransfer/SetPreviewOnlyResponse")]
        bool SetPreviewOnly(long mcUserID, string mcUploadName, bool previewOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetPreviewOnly", ReplyAction="http://tempuri.org/IFileTransfer/SetPreviewOnlyResponse")]
        System.Threading.Tasks.Task<bool> SetPreviewOnlyAsync(long mcUserID, string mcUploadName, bool previewOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetMaxDownloads", ReplyAction="http://tempuri.org/IFileTransfer/SetMaxDownloadsResponse")]
        bool SetMaxDownloads(long mcUserID, string mcUploadName, int maxDownloads);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetMaxDownloads", ReplyAction="http://tempuri.org/IFileTransfer/SetMaxDownloadsResponse")]
        System.Threading.Tasks.Task<bool> SetMaxDownloadsAsync(long mcUserID, string mcUploadName, int maxDownloads);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxDownloads", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxDownloadsResponse")]
        System.Collections.Generic.KeyValuePair<int, int> GetMaxDownloads(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMaxDownloads", ReplyAction="http://tempuri.org/IFileTransfer/GetMaxDownloadsResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.KeyValuePair<int, int>> GetMaxDownloadsAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RemoveUpload", ReplyAction="http://tempuri.org/IFileTransfer/RemoveUploadResponse")]
        bool RemoveUpload(long mcUserID, string mcUploadName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RemoveUpload", ReplyAction="http://tempuri.org/IFileTransfer/RemoveUploadResponse")]
        System.Threading.Tasks.Task<bool> RemoveUploadAsync(long mcUserID, string mcUploadName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/MCUserDeleted", ReplyAction="http://tempuri.org/IFileTransfer/MCUserDeletedResponse")]
        void MCUserDeleted(long mcUserID, bool bExpireNow);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/MCUserDeleted", ReplyAction="http://tempuri.org/IFileTransfer/MCUserDeletedResponse")]
        System.Threading.Tasks.Task MCUserDeletedAsync(long mcUserID, bool bExpireNow);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadFileName", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadFileNameResponse")]
        string GetDownloadFileName(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadFileName", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadFileNameResponse")]
        System.Threading.Tasks.Task<string> GetDownloadFileNameAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadItemSize", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadItemSizeResponse")]
        long GetDownloadItemSize(string Token, string Hash, int[] Index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadItemSize", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadItemSizeResponse")]
        System.Threading.Tasks.Task<long> GetDownloadItemSizeAsync(string Token, string Hash, int[] Index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/PrepareSelectiveDownload", ReplyAction="http://tempuri.org/IFileTransfer/PrepareSelectiveDownloadResponse")]
        string PrepareSelectiveDownload(string Token, string Hash, int[] Items);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/PrepareSelectiveDownload", ReplyAction="http://tempuri.org/IFileTransfer/PrepareSelectiveDownloadResponse")]
        System.Threading.Tasks.Task<string> PrepareSelectiveDownloadAsync(string Token, string Hash, int[] Items);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadInfoResponse")]
        UploadedFiles GetUploadInfo(long mcUserID, string mcUploadName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadInfoResponse")]
        System.Threading.Tasks.Task<UploadedFiles> GetUploadInfoAsync(long mcUserID, string mcUploadName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadedFilesInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadedFilesInfoResponse")]
        UploadedFilesInfo GetUploadedFilesInfo(long mcUserID, string mcUploadName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadedFilesInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadedFilesInfoResponse")]
        System.Threading.Tasks.Task<UploadedFilesInfo> GetUploadedFilesInfoAsync(long mcUserID, string mcUploadName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadInfoResponse")]
        UploadedFiles GetDownloadInfo(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadInfoResponse")]
        System.Threading.Tasks.Task<UploadedFiles> GetDownloadInfoAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadAdditionalInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadAdditionalInfoResponse")]
        string[] GetDownloadAdditionalInfo(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadAdditionalInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadAdditionalInfoResponse")]
        System.Threading.Tasks.Task<string[]> GetDownloadAdditionalInfoAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadShareNotifyKey", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadShareNotifyKeyResponse")]
        string GetDownloadShareNotifyKey(string Token, string Hash, bool CreateIfNess);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadShareNotifyKey", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadShareNotifyKeyResponse")]
        System.Threading.Tasks.Task<string> GetDownloadShareNotifyKeyAsync(string Token, string Hash, bool CreateIfNess);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadVirusInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadVirusInfoResponse")]
        VirusCheck GetDownloadVirusInfo(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadVirusInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadVirusInfoResponse")]
        System.Threading.Tasks.Task<VirusCheck> GetDownloadVirusInfoAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/DownloadPreviewsPending", ReplyAction="http://tempuri.org/IFileTransfer/DownloadPreviewsPendingResponse")]
        bool DownloadPreviewsPending(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/DownloadPreviewsPending", ReplyAction="http://tempuri.org/IFileTransfer/DownloadPreviewsPendingResponse")]
        System.Threading.Tasks.Task<bool> DownloadPreviewsPendingAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreviews", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewsResponse")]
        Preview[] GetDownloadPreviews(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreviews", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewsResponse")]
        System.Threading.Tasks.Task<Preview[]> GetDownloadPreviewsAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPath", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPathResponse")]
        string GetDownloadPath(string Token, string Hash, string RecipientKey, string Part, int[] SelectedItems, string ipDownload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPath", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPathResponse")]
        System.Threading.Tasks.Task<string> GetDownloadPathAsync(string Token, string Hash, string RecipientKey, string Part, int[] SelectedItems, string ipDownload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadSender", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadSenderResponse")]
        string GetDownloadSender(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadSender", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadSenderResponse")]
        System.Threading.Tasks.Task<string> GetDownloadSenderAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadSubject", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadSubjectResponse")]
        string GetDownloadSubject(string Token, string Hash, string RecipientKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadSubject", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadSubjectResponse")]
        System.Threading.Tasks.Task<string> GetDownloadSubjectAsync(string Token, string Hash, string RecipientKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadMessage", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadMessageResponse")]
        string GetDownloadMessage(string Token, string Hash, string RecipientKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadMessage", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadMessageResponse")]
        System.Threading.Tasks.Task<string> GetDownloadMessageAsync(string Token, string Hash, string RecipientKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMailsSent", ReplyAction="http://tempuri.org/IFileTransfer/GetMailsSentResponse")]
        System.DateTime[] GetMailsSent(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMailsSent", ReplyAction="http://tempuri.org/IFileTransfer/GetMailsSentResponse")]
        System.Threading.Tasks.Task<System.DateTime[]> GetMailsSentAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreviewFileName", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewFileNameResponse")]
        string GetDownloadPreviewFileName(string Token, string Hash, int Index, long Width, long Height, bool Cropped);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreviewFileName", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewFileNameResponse")]
        System.Threading.Tasks.Task<string> GetDownloadPreviewFileNameAsync(string Token, string Hash, int Index, long Width, long Height, bool Cropped);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreview", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewResponse")]
        byte[] GetDownloadPreview(string Token, string Hash, int Index, long Width, long Height, bool Cropped);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreview", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewResponse")]
        System.Threading.Tasks.Task<byte[]> GetDownloadPreviewAsync(string Token, string Hash, int Index, long Width, long Height, bool Cropped);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreviewSize", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewSizeResponse")]
        System.Collections.Generic.KeyValuePair<long, int> GetDownloadPreviewSize(string Token, string Hash, int Index, long Width, long Height, bool Cropped);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadPreviewSize", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadPreviewSizeResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.KeyValuePair<long, int>> GetDownloadPreviewSizeAsync(string Token, string Hash, int Index, long Width, long Height, bool Cropped);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadBackground", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadBackgroundResponse")]
        long GetDownloadBackground(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetDownloadBackground", ReplyAction="http://tempuri.org/IFileTransfer/GetDownloadBackgroundResponse")]
        System.Threading.Tasks.Task<long> GetDownloadBackgroundAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetDownloadBackground", ReplyAction="http://tempuri.org/IFileTransfer/SetDownloadBackgroundResponse")]
        bool SetDownloadBackground(long MCUser, string UploadName, string BackgroundName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SetDownloadBackground", ReplyAction="http://tempuri.org/IFileTransfer/SetDownloadBackgroundResponse")]
        System.Threading.Tasks.Task<bool> SetDownloadBackgroundAsync(long MCUser, string UploadName, string BackgroundName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadsByUser", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadsByUserResponse")]
        UploadedFiles[] GetUploadsByUser(long MCUser, bool bFinalizedOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadsByUser", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadsByUserResponse")]
        System.Threading.Tasks.Task<UploadedFiles[]> GetUploadsByUserAsync(long MCUser, bool bFinalizedOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadsByUserEx", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadsByUserExResponse")]
        System.Collections.Generic.KeyValuePair<UploadedFiles, UploadedFilesInfo>[] GetUploadsByUserEx(long MCUser, bool bFinalizedOnly, bool bAddShareNotifyKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetUploadsByUserEx", ReplyAction="http://tempuri.org/IFileTransfer/GetUploadsByUserExResponse")]
        System.Threading.Tasks.Task<System.Collections.Generic.KeyValuePair<UploadedFiles, UploadedFilesInfo>[]> GetUploadsByUserExAsync(long MCUser, bool bFinalizedOnly, bool bAddShareNotifyKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CountUploadsByUser", ReplyAction="http://tempuri.org/IFileTransfer/CountUploadsByUserResponse")]
        long CountUploadsByUser(long MCUser, bool bFinalizedOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CountUploadsByUser", ReplyAction="http://tempuri.org/IFileTransfer/CountUploadsByUserResponse")]
        System.Threading.Tasks.Task<long> CountUploadsByUserAsync(long MCUser, bool bFinalizedOnly);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/PrepareDownloadToMC", ReplyAction="http://tempuri.org/IFileTransfer/PrepareDownloadToMCResponse")]
        string PrepareDownloadToMC(string Token, string Hash, string MCUser, long MCDir);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/PrepareDownloadToMC", ReplyAction="http://tempuri.org/IFileTransfer/PrepareDownloadToMCResponse")]
        System.Threading.Tasks.Task<string> PrepareDownloadToMCAsync(string Token, string Hash, string MCUser, long MCDir);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SaveDownloadToMC", ReplyAction="http://tempuri.org/IFileTransfer/SaveDownloadToMCResponse")]
        string SaveDownloadToMC(string Token, string Hash, string RecipientKey, string UploadAccessGUID, int[] Items, string PassPhrase);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SaveDownloadToMC", ReplyAction="http://tempuri.org/IFileTransfer/SaveDownloadToMCResponse")]
        System.Threading.Tasks.Task<string> SaveDownloadToMCAsync(string Token, string Hash, string RecipientKey, string UploadAccessGUID, int[] Items, string PassPhrase);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CancelDownloadToMC", ReplyAction="http://tempuri.org/IFileTransfer/CancelDownloadToMCResponse")]
        bool CancelDownloadToMC(string Token, string Hash, string RecipientKey, string UploadAccessGUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CancelDownloadToMC", ReplyAction="http://tempuri.org/IFileTransfer/CancelDownloadToMCResponse")]
        System.Threading.Tasks.Task<bool> CancelDownloadToMCAsync(string Token, string Hash, string RecipientKey, string UploadAccessGUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IncreaseDownloadCounter", ReplyAction="http://tempuri.org/IFileTransfer/IncreaseDownloadCounterResponse")]
        long IncreaseDownloadCounter(string Token, string Hash, string RecipientKey, int[] SelectedItems, string ipDownload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IncreaseDownloadCounter", ReplyAction="http://tempuri.org/IFileTransfer/IncreaseDownloadCounterResponse")]
        System.Threading.Tasks.Task<long> IncreaseDownloadCounterAsync(string Token, string Hash, string RecipientKey, int[] SelectedItems, string ipDownload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IncreasePreviewCounter", ReplyAction="http://tempuri.org/IFileTransfer/IncreasePreviewCounterResponse")]
        long IncreasePreviewCounter(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IncreasePreviewCounter", ReplyAction="http://tempuri.org/IFileTransfer/IncreasePreviewCounterResponse")]
        System.Threading.Tasks.Task<long> IncreasePreviewCounterAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RefreshPreviewCaches", ReplyAction="http://tempuri.org/IFileTransfer/RefreshPreviewCachesResponse")]
        void RefreshPreviewCaches(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RefreshPreviewCaches", ReplyAction="http://tempuri.org/IFileTransfer/RefreshPreviewCachesResponse")]
        System.Threading.Tasks.Task RefreshPreviewCachesAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ValidatePassword", ReplyAction="http://tempuri.org/IFileTransfer/ValidatePasswordResponse")]
        bool ValidatePassword(string Token, string Hash, string Pwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ValidatePassword", ReplyAction="http://tempuri.org/IFileTransfer/ValidatePasswordResponse")]
        System.Threading.Tasks.Task<bool> ValidatePasswordAsync(string Token, string Hash, string Pwd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IsEncrypted", ReplyAction="http://tempuri.org/IFileTransfer/IsEncryptedResponse")]
        byte[] IsEncrypted(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IsEncrypted", ReplyAction="http://tempuri.org/IFileTransfer/IsEncryptedResponse")]
        System.Threading.Tasks.Task<byte[]> IsEncryptedAsync(string Token, string Hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IsMCUpload", ReplyAction="http://tempuri.org/IFileTransfer/IsMCUploadResponse")]
        bool IsMCUpload(string Token, string Hash, string ActionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IsMCUpload", ReplyAction="http://tempuri.org/IFileTransfer/IsMCUploadResponse")]
        System.Threading.Tasks.Task<bool> IsMCUploadAsync(string Token, string Hash, string ActionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/MuteDownloadNotifications", ReplyAction="http://tempuri.org/IFileTransfer/MuteDownloadNotificationsResponse")]
        bool MuteDownloadNotifications(string Token, string Hash, string ActionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/MuteDownloadNotifications", ReplyAction="http://tempuri.org/IFileTransfer/MuteDownloadNotificationsResponse")]
        System.Threading.Tasks.Task<bool> MuteDownloadNotificationsAsync(string Token, string Hash, string ActionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ExtendDownloadAvailability", ReplyAction="http://tempuri.org/IFileTransfer/ExtendDownloadAvailabilityResponse")]
        bool ExtendDownloadAvailability(string Token, string Hash, string ActionKey, System.DateTime dateExpiry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ExtendDownloadAvailability", ReplyAction="http://tempuri.org/IFileTransfer/ExtendDownloadAvailabilityResponse")]
        System.Threading.Tasks.Task<bool> ExtendDownloadAvailabilityAsync(string Token, string Hash, string ActionKey, System.DateTime dateExpiry);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ApproveMailAddress", ReplyAction="http://tempuri.org/IFileTransfer/ApproveMailAddressResponse")]
        bool ApproveMailAddress(string Token, string Hash, string ActionKey, string MailLanguage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/ApproveMailAddress", ReplyAction="http://tempuri.org/IFileTransfer/ApproveMailAddressResponse")]
        System.Threading.Tasks.Task<bool> ApproveMailAddressAsync(string Token, string Hash, string ActionKey, string MailLanguage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CancelDownloadAvailability", ReplyAction="http://tempuri.org/IFileTransfer/CancelDownloadAvailabilityResponse")]
        bool CancelDownloadAvailability(string Token, string Hash, string ActionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CancelDownloadAvailability", ReplyAction="http://tempuri.org/IFileTransfer/CancelDownloadAvailabilityResponse")]
        System.Threading.Tasks.Task<bool> CancelDownloadAvailabilityAsync(string Token, string Hash, string ActionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CreateBackground", ReplyAction="http://tempuri.org/IFileTransfer/CreateBackgroundResponse")]
        long CreateBackground(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CreateBackground", ReplyAction="http://tempuri.org/IFileTransfer/CreateBackgroundResponse")]
        System.Threading.Tasks.Task<long> CreateBackgroundAsync(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RenameBackground", ReplyAction="http://tempuri.org/IFileTransfer/RenameBackgroundResponse")]
        bool RenameBackground(long lMCUserID, string sNameOld, string sNameNew);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RenameBackground", ReplyAction="http://tempuri.org/IFileTransfer/RenameBackgroundResponse")]
        System.Threading.Tasks.Task<bool> RenameBackgroundAsync(long lMCUserID, string sNameOld, string sNameNew);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UpdateBackground", ReplyAction="http://tempuri.org/IFileTransfer/UpdateBackgroundResponse")]
        bool UpdateBackground(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UpdateBackground", ReplyAction="http://tempuri.org/IFileTransfer/UpdateBackgroundResponse")]
        System.Threading.Tasks.Task<bool> UpdateBackgroundAsync(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UpdateBackgroundImages", ReplyAction="http://tempuri.org/IFileTransfer/UpdateBackgroundImagesResponse")]
        bool UpdateBackgroundImages(long lMCUserID, string sName, CustomBackgroundImagePath[] arImages, bool DeleteSrcImages);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UpdateBackgroundImages", ReplyAction="http://tempuri.org/IFileTransfer/UpdateBackgroundImagesResponse")]
        System.Threading.Tasks.Task<bool> UpdateBackgroundImagesAsync(long lMCUserID, string sName, CustomBackgroundImagePath[] arImages, bool DeleteSrcImages);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RemoveBackground", ReplyAction="http://tempuri.org/IFileTransfer/RemoveBackgroundResponse")]
        bool RemoveBackground(long lMCUserID, string sName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/RemoveBackground", ReplyAction="http://tempuri.org/IFileTransfer/RemoveBackgroundResponse")]
        System.Threading.Tasks.Task<bool> RemoveBackgroundAsync(long lMCUserID, string sName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgroundInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundInfoResponse")]
        CustomBackground GetBackgroundInfo(long BackID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgroundInfo", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundInfoResponse")]
        System.Threading.Tasks.Task<CustomBackground> GetBackgroundInfoAsync(long BackID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgroundPath", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundPathResponse")]
        string GetBackgroundPath(long BackID, int ImageIndex, int SizeIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgroundPath", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundPathResponse")]
        System.Threading.Tasks.Task<string> GetBackgroundPathAsync(long BackID, int ImageIndex, int SizeIndex);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgrounds", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundsResponse")]
        string GetBackgrounds(string sUserToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgrounds", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundsResponse")]
        System.Threading.Tasks.Task<string> GetBackgroundsAsync(string sUserToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgroundsByUser", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundsByUserResponse")]
        CustomBackground[] GetBackgroundsByUser(long MCUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetBackgroundsByUser", ReplyAction="http://tempuri.org/IFileTransfer/GetBackgroundsByUserResponse")]
        System.Threading.Tasks.Task<CustomBackground[]> GetBackgroundsByUserAsync(long MCUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CheckExpiredDownloads", ReplyAction="http://tempuri.org/IFileTransfer/CheckExpiredDownloadsResponse")]
        long CheckExpiredDownloads();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/CheckExpiredDownloads", ReplyAction="http://tempuri.org/IFileTransfer/CheckExpiredDownloadsResponse")]
        System.Threading.Tasks.Task<long> CheckExpiredDownloadsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SendServiceMails", ReplyAction="http://tempuri.org/IFileTransfer/SendServiceMailsResponse")]
        void SendServiceMails();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SendServiceMails", ReplyAction="http://tempuri.org/IFileTransfer/SendServiceMailsResponse")]
        System.Threading.Tasks.Task SendServiceMailsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SendTestMails", ReplyAction="http://tempuri.org/IFileTransfer/SendTestMailsResponse")]
        bool SendTestMails(string Token, string Hash, string MailTo, string Type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/SendTestMails", ReplyAction="http://tempuri.org/IFileTransfer/SendTestMailsResponse")]
        System.Threading.Tasks.Task<bool> SendTestMailsAsync(string Token, string Hash, string MailTo, string Type);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/Login", ReplyAction="http://tempuri.org/IFileTransfer/LoginResponse")]
        string Login(string User, string pw);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/Login", ReplyAction="http://tempuri.org/IFileTransfer/LoginResponse")]
        System.Threading.Tasks.Task<string> LoginAsync(string User, string pw);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IsValidToken", ReplyAction="http://tempuri.org/IFileTransfer/IsValidTokenResponse")]
        bool IsValidToken(string sToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/IsValidToken", ReplyAction="http://tempuri.org/IFileTransfer/IsValidTokenResponse")]
        System.Threading.Tasks.Task<bool> IsValidTokenAsync(string sToken);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCImageURL", ReplyAction="http://tempuri.org/IFileTransfer/GetMCImageURLResponse")]
        string GetMCImageURL(long MCId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCImageURL", ReplyAction="http://tempuri.org/IFileTransfer/GetMCImageURLResponse")]
        System.Threading.Tasks.Task<string> GetMCImageURLAsync(long MCId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCIds", ReplyAction="http://tempuri.org/IFileTransfer/GetMCIdsResponse")]
        string GetMCIds(string strUserTok, string SLGuids);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetMCIds", ReplyAction="http://tempuri.org/IFileTransfer/GetMCIdsResponse")]
        System.Threading.Tasks.Task<string> GetMCIdsAsync(string strUserTok, string SLGuids);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetImageVars", ReplyAction="http://tempuri.org/IFileTransfer/GetImageVarsResponse")]
        string GetImageVars(long lMCImgID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/GetImageVars", ReplyAction="http://tempuri.org/IFileTransfer/GetImageVarsResponse")]
        System.Threading.Tasks.Task<string> GetImageVarsAsync(long lMCImgID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UpdateImageVars", ReplyAction="http://tempuri.org/IFileTransfer/UpdateImageVarsResponse")]
        string UpdateImageVars(string strUserToken, long lMCImgID, string xml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransfer/UpdateImageVars", ReplyAction="http://tempuri.org/IFileTransfer/UpdateImageVarsResponse")]
        System.Threading.Tasks.Task<string> UpdateImageVarsAsync(string strUserToken, long lMCImgID, string xml);
    }
}
