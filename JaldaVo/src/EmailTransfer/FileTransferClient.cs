namespace JaldaVo.EmailTransfer {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class FileTransferClient : ClientBase<IFileTransfer>, IFileTransfer {
        public FileTransferClient() {
        }

        public FileTransferClient(string endpointConfigurationName) : base(endpointConfigurationName) {
        }

        public FileTransferClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public FileTransferClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress) {
        }

        public FileTransferClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public string StartUploadImg(string strUserToken, long lMCImgID, long FileLength) {
            return Channel.StartUploadImg(strUserToken, lMCImgID, FileLength);
        }

        public Task<string> StartUploadImgAsync(string strUserToken, long lMCImgID, long FileLength) {
            return Channel.StartUploadImgAsync(strUserToken, lMCImgID, FileLength);
        }

        public bool UploadImgPart(string id, byte[] bytes, long length) {
            return Channel.UploadImgPart(id, bytes, length);
        }

        public Task<bool> UploadImgPartAsync(string id, byte[] bytes, long length) {
            return Channel.UploadImgPartAsync(id, bytes, length);
        }

        public string FinsishUploadImg(string id) {
            return Channel.FinsishUploadImg(id);
        }

        public Task<string> FinsishUploadImgAsync(string id) {
            return Channel.FinsishUploadImgAsync(id);
        }

        public int CompareVideoInfo(long Id, string xml) {
            return Channel.CompareVideoInfo(Id, xml);
        }

        public Task<int> CompareVideoInfoAsync(long Id, string xml) {
            return Channel.CompareVideoInfoAsync(Id, xml);
        }

        public Conversation[] GetConveration(string sMailFrom, string sPrefixTo, bool bIncludeBounces) {
            return Channel.GetConveration(sMailFrom, sPrefixTo, bIncludeBounces);
        }

        public Task<Conversation[]> GetConverationAsync(string sMailFrom, string sPrefixTo, bool bIncludeBounces) {
            return Channel.GetConverationAsync(sMailFrom, sPrefixTo, bIncludeBounces);
        }

        public bool HideConveration(string sMailFrom, string sMailTo) {
            return Channel.HideConveration(sMailFrom, sMailTo);
        }

        public Task<bool> HideConverationAsync(string sMailFrom, string sMailTo) {
            return Channel.HideConverationAsync(sMailFrom, sMailTo);
        }

        public string GetSystemAntivirStatus() {
            return Channel.GetSystemAntivirStatus();
        }

        public Task<string> GetSystemAntivirStatusAsync() {
            return Channel.GetSystemAntivirStatusAsync();
        }

        public Dictionary<string, long> GetLocalFileSizes(string[] files) {
            return Channel.GetLocalFileSizes(files);
        }

        public Task<Dictionary<string, long>> GetLocalFileSizesAsync(string[] files) {
            return Channel.GetLocalFileSizesAsync(files);
        }

        public long GetMCUserFromSerialNumber(long nSerialNumber) {
            return Channel.GetMCUserFromSerialNumber(nSerialNumber);
        }

        public Task<long> GetMCUserFromSerialNumberAsync(long nSerialNumber) {
            return Channel.GetMCUserFromSerialNumberAsync(nSerialNumber);
        }

        public string GetMCUserFromSerialNumberTok(long nSerialNumber) {
            return Channel.GetMCUserFromSerialNumberTok(nSerialNumber);
        }

        public Task<string> GetMCUserFromSerialNumberTokAsync(long nSerialNumber) {
            return Channel.GetMCUserFromSerialNumberTokAsync(nSerialNumber);
        }

        public long GetMaxUploadSizeFromSerialNumber(long nSerialNumber) {
            return Channel.GetMaxUploadSizeFromSerialNumber(nSerialNumber);
        }

        public Task<long> GetMaxUploadSizeFromSerialNumberAsync(long nSerialNumber) {
            return Channel.GetMaxUploadSizeFromSerialNumberAsync(nSerialNumber);
        }

        public long GetMaxUploadSizeFromUserTok(string tok) {
            return Channel.GetMaxUploadSizeFromUserTok(tok);
        }

        public Task<long> GetMaxUploadSizeFromUserTokAsync(string tok) {
            return Channel.GetMaxUploadSizeFromUserTokAsync(tok);
        }

        public long GetMaxUploadSizeFromMailAddress(string MailAddress) {
            return Channel.GetMaxUploadSizeFromMailAddress(MailAddress);
        }

        public Task<long> GetMaxUploadSizeFromMailAddressAsync(string MailAddress) {
            return Channel.GetMaxUploadSizeFromMailAddressAsync(MailAddress);
        }

        public KeyValuePair<string, string> GetNameAndMailaddress(string tok) {
            return Channel.GetNameAndMailaddress(tok);
        }

        public Task<KeyValuePair<string, string>> GetNameAndMailaddressAsync(string tok) {
            return Channel.GetNameAndMailaddressAsync(tok);
        }

        public ContactAutocomplete[] GetContactAutocomplete(string tok, string search, bool includeGroups) {
            return Channel.GetContactAutocomplete(tok, search, includeGroups);
        }

        public Task<ContactAutocomplete[]> GetContactAutocompleteAsync(string tok, string search, bool includeGroups) {
            return Channel.GetContactAutocompleteAsync(tok, search, includeGroups);
        }

        public string StartUpload(long mcUserID, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions) {
            return Channel.StartUpload(mcUserID, Name, MailAddress, Language, FileSize, FileExtensions);
        }

        public Task<string> StartUploadAsync(long mcUserID, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions) {
            return Channel.StartUploadAsync(mcUserID, Name, MailAddress, Language, FileSize, FileExtensions);
        }

        public string StartUploadTok(string tok, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions) {
            return Channel.StartUploadTok(tok, Name, MailAddress, Language, FileSize, FileExtensions);
        }

        public Task<string> StartUploadTokAsync(string tok, string Name, string MailAddress, string Language, long FileSize, string[] FileExtensions) {
            return Channel.StartUploadTokAsync(tok, Name, MailAddress, Language, FileSize, FileExtensions);
        }

        public bool ContinueUpload(string Token) {
            return Channel.ContinueUpload(Token);
        }

        public Task<bool> ContinueUploadAsync(string Token) {
            return Channel.ContinueUploadAsync(Token);
        }

        public int Upload(byte[] Content, string Token, long Index) {
            return Channel.Upload(Content, Token, Index);
        }

        public Task<int> UploadAsync(byte[] Content, string Token, long Index) {
            return Channel.UploadAsync(Content, Token, Index);
        }

        public UploadedFiles FinalizeUpload(string Token, string[] mailTo, string mailMsg, string mailLanguage, string fileName, string[] fileContentNames, string Background) {
            return Channel.FinalizeUpload(Token, mailTo, mailMsg, mailLanguage, fileName, fileContentNames, Background);
        }

        public Task<UploadedFiles> FinalizeUploadAsync(string Token, string[] mailTo, string mailMsg, string mailLanguage, string fileName, string[] fileContentNames, string Background) {
            return Channel.FinalizeUploadAsync(Token, mailTo, mailMsg, mailLanguage, fileName, fileContentNames, Background);
        }

        public UploadedFiles FinalizeUploadWithSubject(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background) {
            return Channel.FinalizeUploadWithSubject(Token, mailTo, mailMsg, mailSubject, mailLanguage, fileName, fileContentNames, Background);
        }

        public Task<UploadedFiles> FinalizeUploadWithSubjectAsync(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background) {
            return Channel.FinalizeUploadWithSubjectAsync(Token, mailTo, mailMsg, mailSubject, mailLanguage, fileName, fileContentNames, Background);
        }

        public UploadedFiles FinalizeUploadSL(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background, string Expiry, string Pwd, int PreviewOnly) {
            return Channel.FinalizeUploadSL(Token, mailTo, mailMsg, mailSubject, mailLanguage, fileName, fileContentNames, Background, Expiry, Pwd, PreviewOnly);
        }

        public Task<UploadedFiles> FinalizeUploadSLAsync(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string[] fileContentNames, string Background, string Expiry, string Pwd, int PreviewOnly) {
            return Channel.FinalizeUploadSLAsync(Token, mailTo, mailMsg, mailSubject, mailLanguage, fileName, fileContentNames, Background, Expiry, Pwd, PreviewOnly);
        }

        public UploadedFiles FinalizeUploadSL5(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash) {
            return Channel.FinalizeUploadSL5(Token, mailTo, mailMsg, mailSubject, mailLanguage, fileName, Background, Expiry, Pwd, MaxDownloads, EncryptHash);
        }

        public Task<UploadedFiles> FinalizeUploadSL5Async(string Token, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash) {
            return Channel.FinalizeUploadSL5Async(Token, mailTo, mailMsg, mailSubject, mailLanguage, fileName, Background, Expiry, Pwd, MaxDownloads, EncryptHash);
        }

        public UploadedFiles StartFinalizeUploadSL5(string Token, int NumChunks, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash) {
            return Channel.StartFinalizeUploadSL5(Token, NumChunks, mailTo, mailMsg, mailSubject, mailLanguage, fileName, Background, Expiry, Pwd, MaxDownloads, EncryptHash);
        }

        public Task<UploadedFiles> StartFinalizeUploadSL5Async(string Token, int NumChunks, string[] mailTo, string mailMsg, string mailSubject, string mailLanguage, string fileName, string Background, string Expiry, string Pwd, int MaxDownloads, byte[] EncryptHash) {
            return Channel.StartFinalizeUploadSL5Async(Token, NumChunks, mailTo, mailMsg, mailSubject, mailLanguage, fileName, Background, Expiry, Pwd, MaxDownloads, EncryptHash);
        }

        public int GetDownloadStatus(string Token) {
            return Channel.GetDownloadStatus(Token);
        }

        public Task<int> GetDownloadStatusAsync(string Token) {
            return Channel.GetDownloadStatusAsync(Token);
        }

        public string GetDownloadStatusInfo(string Token) {
            return Channel.GetDownloadStatusInfo(Token);
        }

        public Task<string> GetDownloadStatusInfoAsync(string Token) {
            return Channel.GetDownloadStatusInfoAsync(Token);
        }

        public string GetFinalizeStatus(string Token) {
            return Channel.GetFinalizeStatus(Token);
        }

        public Task<string> GetFinalizeStatusAsync(string Token) {
            return Channel.GetFinalizeStatusAsync(Token);
        }

        public string InitializeUploadMC(string ipUpload, long mcUserID, string mcUploadName, string SenderName, string MailAddress, string Language) {
            return Channel.InitializeUploadMC(ipUpload, mcUserID, mcUploadName, SenderName, MailAddress, Language);
        }

        public Task<string> InitializeUploadMCAsync(string ipUpload, long mcUserID, string mcUploadName, string SenderName, string MailAddress, string Language) {
            return Channel.InitializeUploadMCAsync(ipUpload, mcUserID, mcUploadName, SenderName, MailAddress, Language);
        }

        public string StartUploadMC(long mcUserID, string mcUploadName, string ipUpload) {
            return Channel.StartUploadMC(mcUserID, mcUploadName, ipUpload);
        }

        public Task<string> StartUploadMCAsync(long mcUserID, string mcUploadName, string ipUpload) {
            return Channel.StartUploadMCAsync(mcUserID, mcUploadName, ipUpload);
        }

        public UploadedFiles FinalizeUploadMC(long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage, DateTime? dateExpiry) {
            return Channel.FinalizeUploadMC(mcUserID, mcUploadName, mailTo, mailSubject, mailMsg, mailLanguage, dateExpiry);
        }

        public Task<UploadedFiles> FinalizeUploadMCAsync(long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage, DateTime? dateExpiry) {
            return Channel.FinalizeUploadMCAsync(mcUserID, mcUploadName, mailTo, mailSubject, mailMsg, mailLanguage, dateExpiry);
        }

        public UploadedFiles SendDownloadMail(string ipSender, long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage) {
            return Channel.SendDownloadMail(ipSender, mcUserID, mcUploadName, mailTo, mailSubject, mailMsg, mailLanguage);
        }

        public Task<UploadedFiles> SendDownloadMailAsync(string ipSender, long mcUserID, string mcUploadName, string[] mailTo, string mailSubject, string mailMsg, string mailLanguage) {
            return Channel.SendDownloadMailAsync(ipSender, mcUserID, mcUploadName, mailTo, mailSubject, mailMsg, mailLanguage);
        }

        public bool SetExpiryDate(long mcUserID, string mcUploadName, DateTime? dateExpiry) {
            return Channel.SetExpiryDate(mcUserID, mcUploadName, dateExpiry);
        }

        public Task<bool> SetExpiryDateAsync(long mcUserID, string mcUploadName, DateTime? dateExpiry) {
            return Channel.SetExpiryDateAsync(mcUserID, mcUploadName, dateExpiry);
        }

        public bool SetPassword(long mcUserID, string mcUploadName, string password) {
            return Channel.SetPassword(mcUserID, mcUploadName, password);
        }

        public Task<bool> SetPasswordAsync(long mcUserID, string mcUploadName, string password) {
            return Channel.SetPasswordAsync(mcUserID, mcUploadName, password);
        }

        public bool SetPreviewOnly(long mcUserID, string mcUploadName, bool previewOnly) {
            return Channel.SetPreviewOnly(mcUserID, mcUploadName, previewOnly);
        }

        public Task<bool> SetPreviewOnlyAsync(long mcUserID, string mcUploadName, bool previewOnly) {
            return Channel.SetPreviewOnlyAsync(mcUserID, mcUploadName, previewOnly);
        }

        public bool SetMaxDownloads(long mcUserID, string mcUploadName, int maxDownloads) {
            return Channel.SetMaxDownloads(mcUserID, mcUploadName, maxDownloads);
        }

        public Task<bool> SetMaxDownloadsAsync(long mcUserID, string mcUploadName, int maxDownloads) {
            return Channel.SetMaxDownloadsAsync(mcUserID, mcUploadName, maxDownloads);
        }

        public KeyValuePair<int, int> GetMaxDownloads(string Token, string Hash) {
            return Channel.GetMaxDownloads(Token, Hash);
        }

        public Task<KeyValuePair<int, int>> GetMaxDownloadsAsync(string Token, string Hash) {
            return Channel.GetMaxDownloadsAsync(Token, Hash);
        }

        public bool RemoveUpload(long mcUserID, string mcUploadName) {
            return Channel.RemoveUpload(mcUserID, mcUploadName);
        }

        public Task<bool> RemoveUploadAsync(long mcUserID, string mcUploadName) {
            return Channel.RemoveUploadAsync(mcUserID, mcUploadName);
        }

        public void MCUserDeleted(long mcUserID, bool bExpireNow) {
            Channel.MCUserDeleted(mcUserID, bExpireNow);
        }

        public Task MCUserDeletedAsync(long mcUserID, bool bExpireNow) {
            return Channel.MCUserDeletedAsync(mcUserID, bExpireNow);
        }

        public string GetDownloadFileName(string Token, string Hash) {
            return Channel.GetDownloadFileName(Token, Hash);
        }

        public Task<string> GetDownloadFileNameAsync(string Token, string Hash) {
            return Channel.GetDownloadFileNameAsync(Token, Hash);
        }

        public long GetDownloadItemSize(string Token, string Hash, int[] Index) {
            return Channel.GetDownloadItemSize(Token, Hash, Index);
        }

        public Task<long> GetDownloadItemSizeAsync(string Token, string Hash, int[] Index) {
            return Channel.GetDownloadItemSizeAsync(Token, Hash, Index);
        }

        public string PrepareSelectiveDownload(string Token, string Hash, int[] Items) {
            return Channel.PrepareSelectiveDownload(Token, Hash, Items);
        }

        public Task<string> PrepareSelectiveDownloadAsync(string Token, string Hash, int[] Items) {
            return Channel.PrepareSelectiveDownloadAsync(Token, Hash, Items);
        }

        public UploadedFiles GetUploadInfo(long mcUserID, string mcUploadName) {
            return Channel.GetUploadInfo(mcUserID, mcUploadName);
        }

        public Task<UploadedFiles> GetUploadInfoAsync(long mcUserID, string mcUploadName) {
            return Channel.GetUploadInfoAsync(mcUserID, mcUploadName);
        }

        public UploadedFilesInfo GetUploadedFilesInfo(long mcUserID, string mcUploadName) {
            return Channel.GetUploadedFilesInfo(mcUserID, mcUploadName);
        }

        public Task<UploadedFilesInfo> GetUploadedFilesInfoAsync(long mcUserID, string mcUploadName) {
            return Channel.GetUploadedFilesInfoAsync(mcUserID, mcUploadName);
        }

        public UploadedFiles GetDownloadInfo(string Token, string Hash) {
            return Channel.GetDownloadInfo(Token, Hash);
        }

        public Task<UploadedFiles> GetDownloadInfoAsync(string Token, string Hash) {
            return Channel.GetDownloadInfoAsync(Token, Hash);
        }

        public string[] GetDownloadAdditionalInfo(string Token, string Hash) {
            return Channel.GetDownloadAdditionalInfo(Token, Hash);
        }

        public Task<string[]> GetDownloadAdditionalInfoAsync(string Token, string Hash) {
            return Channel.GetDownloadAdditionalInfoAsync(Token, Hash);
        }

        public string GetDownloadShareNotifyKey(string Token, string Hash, bool CreateIfNess) {
            return Channel.GetDownloadShareNotifyKey(Token, Hash, CreateIfNess);
        }

        public Task<string> GetDownloadShareNotifyKeyAsync(string Token, string Hash, bool CreateIfNess) {
            return Channel.GetDownloadShareNotifyKeyAsync(Token, Hash, CreateIfNess);
        }

        public VirusCheck GetDownloadVirusInfo(string Token, string Hash) {
            return Channel.GetDownloadVirusInfo(Token, Hash);
        }

        public Task<VirusCheck> GetDownloadVirusInfoAsync(string Token, string Hash) {
            return Channel.GetDownloadVirusInfoAsync(Token, Hash);
        }

        public bool DownloadPreviewsPending(string Token, string Hash) {
            return Channel.DownloadPreviewsPending(Token, Hash);
        }

        public Task<bool> DownloadPreviewsPendingAsync(string Token, string Hash) {
            return Channel.DownloadPreviewsPendingAsync(Token, Hash);
        }

        public Preview[] GetDownloadPreviews(string Token, string Hash) {
            return Channel.GetDownloadPreviews(Token, Hash);
        }

        public Task<Preview[]> GetDownloadPreviewsAsync(string Token, string Hash) {
            return Channel.GetDownloadPreviewsAsync(Token, Hash);
        }

        public string GetDownloadPath(string Token, string Hash, string RecipientKey, string Part, int[] SelectedItems, string ipDownload) {
            return Channel.GetDownloadPath(Token, Hash, RecipientKey, Part, SelectedItems, ipDownload);
        }

        public Task<string> GetDownloadPathAsync(string Token, string Hash, string RecipientKey, string Part, int[] SelectedItems, string ipDownload) {
            return Channel.GetDownloadPathAsync(Token, Hash, RecipientKey, Part, SelectedItems, ipDownload);
        }

        public string GetDownloadSender(string Token, string Hash) {
            return Channel.GetDownloadSender(Token, Hash);
        }

        public Task<string> GetDownloadSenderAsync(string Token, string Hash) {
            return Channel.GetDownloadSenderAsync(Token, Hash);
        }

        public string GetDownloadSubject(string Token, string Hash, string RecipientKey) {
            return Channel.GetDownloadSubject(Token, Hash, RecipientKey);
        }

        public Task<string> GetDownloadSubjectAsync(string Token, string Hash, string RecipientKey) {
            return Channel.GetDownloadSubjectAsync(Token, Hash, RecipientKey);
        }

        public string GetDownloadMessage(string Token, string Hash, string RecipientKey) {
            return Channel.GetDownloadMessage(Token, Hash, RecipientKey);
        }

        public Task<string> GetDownloadMessageAsync(string Token, string Hash, string RecipientKey) {
            return Channel.GetDownloadMessageAsync(Token, Hash, RecipientKey);
        }

        public DateTime[] GetMailsSent(string Token, string Hash) {
            return Channel.GetMailsSent(Token, Hash);
        }

        public Task<DateTime[]> GetMailsSentAsync(string Token, string Hash) {
            return Channel.GetMailsSentAsync(Token, Hash);
        }

        public string GetDownloadPreviewFileName(string Token, string Hash, int Index, long Width, long Height, bool Cropped) {
            return Channel.GetDownloadPreviewFileName(Token, Hash, Index, Width, Height, Cropped);
        }

        public Task<string> GetDownloadPreviewFileNameAsync(string Token, string Hash, int Index, long Width, long Height, bool Cropped) {
            return Channel.GetDownloadPreviewFileNameAsync(Token, Hash, Index, Width, Height, Cropped);
        }

        public byte[] GetDownloadPreview(string Token, string Hash, int Index, long Width, long Height, bool Cropped) {
            return Channel.GetDownloadPreview(Token, Hash, Index, Width, Height, Cropped);
        }

        public Task<byte[]> GetDownloadPreviewAsync(string Token, string Hash, int Index, long Width, long Height, bool Cropped) {
            return Channel.GetDownloadPreviewAsync(Token, Hash, Index, Width, Height, Cropped);
        }

        public KeyValuePair<long, int> GetDownloadPreviewSize(string Token, string Hash, int Index, long Width, long Height, bool Cropped) {
            return Channel.GetDownloadPreviewSize(Token, Hash, Index, Width, Height, Cropped);
        }

        public Task<KeyValuePair<long, int>> GetDownloadPreviewSizeAsync(string Token, string Hash, int Index, long Width, long Height, bool Cropped) {
            return Channel.GetDownloadPreviewSizeAsync(Token, Hash, Index, Width, Height, Cropped);
        }

        public long GetDownloadBackground(string Token, string Hash) {
            return Channel.GetDownloadBackground(Token, Hash);
        }

        public Task<long> GetDownloadBackgroundAsync(string Token, string Hash) {
            return Channel.GetDownloadBackgroundAsync(Token, Hash);
        }

        public bool SetDownloadBackground(long MCUser, string UploadName, string BackgroundName) {
            return Channel.SetDownloadBackground(MCUser, UploadName, BackgroundName);
        }

        public Task<bool> SetDownloadBackgroundAsync(long MCUser, string UploadName, string BackgroundName) {
            return Channel.SetDownloadBackgroundAsync(MCUser, UploadName, BackgroundName);
        }

        public UploadedFiles[] GetUploadsByUser(long MCUser, bool bFinalizedOnly) {
            return Channel.GetUploadsByUser(MCUser, bFinalizedOnly);
        }

        public Task<UploadedFiles[]> GetUploadsByUserAsync(long MCUser, bool bFinalizedOnly) {
            return Channel.GetUploadsByUserAsync(MCUser, bFinalizedOnly);
        }

        public KeyValuePair<UploadedFiles, UploadedFilesInfo>[] GetUploadsByUserEx(long MCUser, bool bFinalizedOnly, bool bAddShareNotifyKeys) {
            return Channel.GetUploadsByUserEx(MCUser, bFinalizedOnly, bAddShareNotifyKeys);
        }

        public Task<KeyValuePair<UploadedFiles, UploadedFilesInfo>[]> GetUploadsByUserExAsync(long MCUser, bool bFinalizedOnly, bool bAddShareNotifyKeys) {
            return Channel.GetUploadsByUserExAsync(MCUser, bFinalizedOnly, bAddShareNotifyKeys);
        }

        public long CountUploadsByUser(long MCUser, bool bFinalizedOnly) {
            return Channel.CountUploadsByUser(MCUser, bFinalizedOnly);
        }

        public Task<long> CountUploadsByUserAsync(long MCUser, bool bFinalizedOnly) {
            return Channel.CountUploadsByUserAsync(MCUser, bFinalizedOnly);
        }

        public string PrepareDownloadToMC(string Token, string Hash, string MCUser, long MCDir) {
            return Channel.PrepareDownloadToMC(Token, Hash, MCUser, MCDir);
        }

        public Task<string> PrepareDownloadToMCAsync(string Token, string Hash, string MCUser, long MCDir) {
            return Channel.PrepareDownloadToMCAsync(Token, Hash, MCUser, MCDir);
        }

        public string SaveDownloadToMC(string Token, string Hash, string RecipientKey, string UploadAccessGUID, int[] Items, string PassPhrase) {
            return Channel.SaveDownloadToMC(Token, Hash, RecipientKey, UploadAccessGUID, Items, PassPhrase);
        }

        public Task<string> SaveDownloadToMCAsync(string Token, string Hash, string RecipientKey, string UploadAccessGUID, int[] Items, string PassPhrase) {
            return Channel.SaveDownloadToMCAsync(Token, Hash, RecipientKey, UploadAccessGUID, Items, PassPhrase);
        }

        public bool CancelDownloadToMC(string Token, string Hash, string RecipientKey, string UploadAccessGUID) {
            return Channel.CancelDownloadToMC(Token, Hash, RecipientKey, UploadAccessGUID);
        }

        public Task<bool> CancelDownloadToMCAsync(string Token, string Hash, string RecipientKey, string UploadAccessGUID) {
            return Channel.CancelDownloadToMCAsync(Token, Hash, RecipientKey, UploadAccessGUID);
        }

        public long IncreaseDownloadCounter(string Token, string Hash, string RecipientKey, int[] SelectedItems, string ipDownload) {
            return Channel.IncreaseDownloadCounter(Token, Hash, RecipientKey, SelectedItems, ipDownload);
        }

        public Task<long> IncreaseDownloadCounterAsync(string Token, string Hash, string RecipientKey, int[] SelectedItems, string ipDownload) {
            return Channel.IncreaseDownloadCounterAsync(Token, Hash, RecipientKey, SelectedItems, ipDownload);
        }

        public long IncreasePreviewCounter(string Token, string Hash) {
            return Channel.IncreasePreviewCounter(Token, Hash);
        }

        public Task<long> IncreasePreviewCounterAsync(string Token, string Hash) {
            return Channel.IncreasePreviewCounterAsync(Token, Hash);
        }

        public void RefreshPreviewCaches(string Token, string Hash) {
            Channel.RefreshPreviewCaches(Token, Hash);
        }

        public Task RefreshPreviewCachesAsync(string Token, string Hash) {
            return Channel.RefreshPreviewCachesAsync(Token, Hash);
        }

        public bool ValidatePassword(string Token, string Hash, string Pwd) {
            return Channel.ValidatePassword(Token, Hash, Pwd);
        }

        public Task<bool> ValidatePasswordAsync(string Token, string Hash, string Pwd) {
            return Channel.ValidatePasswordAsync(Token, Hash, Pwd);
        }

        public byte[] IsEncrypted(string Token, string Hash) {
            return Channel.IsEncrypted(Token, Hash);
        }

        public Task<byte[]> IsEncryptedAsync(string Token, string Hash) {
            return Channel.IsEncryptedAsync(Token, Hash);
        }

        public bool IsMCUpload(string Token, string Hash, string ActionKey) {
            return Channel.IsMCUpload(Token, Hash, ActionKey);
        }

        public Task<bool> IsMCUploadAsync(string Token, string Hash, string ActionKey) {
            return Channel.IsMCUploadAsync(Token, Hash, ActionKey);
        }

        public bool MuteDownloadNotifications(string Token, string Hash, string ActionKey) {
            return Channel.MuteDownloadNotifications(Token, Hash, ActionKey);
        }

        public Task<bool> MuteDownloadNotificationsAsync(string Token, string Hash, string ActionKey) {
            return Channel.MuteDownloadNotificationsAsync(Token, Hash, ActionKey);
        }

        public bool ExtendDownloadAvailability(string Token, string Hash, string ActionKey, DateTime dateExpiry) {
            return Channel.ExtendDownloadAvailability(Token, Hash, ActionKey, dateExpiry);
        }

        public Task<bool> ExtendDownloadAvailabilityAsync(string Token, string Hash, string ActionKey, DateTime dateExpiry) {
            return Channel.ExtendDownloadAvailabilityAsync(Token, Hash, ActionKey, dateExpiry);
        }

        public bool ApproveMailAddress(string Token, string Hash, string ActionKey, string MailLanguage) {
            return Channel.ApproveMailAddress(Token, Hash, ActionKey, MailLanguage);
        }

        public Task<bool> ApproveMailAddressAsync(string Token, string Hash, string ActionKey, string MailLanguage) {
            return Channel.ApproveMailAddressAsync(Token, Hash, ActionKey, MailLanguage);
        }

        public bool CancelDownloadAvailability(string Token, string Hash, string ActionKey) {
            return Channel.CancelDownloadAvailability(Token, Hash, ActionKey);
        }

        public Task<bool> CancelDownloadAvailabilityAsync(string Token, string Hash, string ActionKey) {
            return Channel.CancelDownloadAvailabilityAsync(Token, Hash, ActionKey);
        }

        public long CreateBackground(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured) {
            return Channel.CreateBackground(lMCUserID, sName, sLink, sTitle, sBackColor, sDialogColor, sSocialLink, bSocialLinkColoured);
        }

        public Task<long> CreateBackgroundAsync(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured) {
            return Channel.CreateBackgroundAsync(lMCUserID, sName, sLink, sTitle, sBackColor, sDialogColor, sSocialLink, bSocialLinkColoured);
        }

        public bool RenameBackground(long lMCUserID, string sNameOld, string sNameNew) {
            return Channel.RenameBackground(lMCUserID, sNameOld, sNameNew);
        }

        public Task<bool> RenameBackgroundAsync(long lMCUserID, string sNameOld, string sNameNew) {
            return Channel.RenameBackgroundAsync(lMCUserID, sNameOld, sNameNew);
        }

        public bool UpdateBackground(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured) {
            return Channel.UpdateBackground(lMCUserID, sName, sLink, sTitle, sBackColor, sDialogColor, sSocialLink, bSocialLinkColoured);
        }

        public Task<bool> UpdateBackgroundAsync(long lMCUserID, string sName, string sLink, string sTitle, string sBackColor, string sDialogColor, string sSocialLink, bool bSocialLinkColoured) {
            return Channel.UpdateBackgroundAsync(lMCUserID, sName, sLink, sTitle, sBackColor, sDialogColor, sSocialLink, bSocialLinkColoured);
        }

        public bool UpdateBackgroundImages(long lMCUserID, string sName, CustomBackgroundImagePath[] arImages, bool DeleteSrcImages) {
            return Channel.UpdateBackgroundImages(lMCUserID, sName, arImages, DeleteSrcImages);
        }

        public Task<bool> UpdateBackgroundImagesAsync(long lMCUserID, string sName, CustomBackgroundImagePath[] arImages, bool DeleteSrcImages) {
            return Channel.UpdateBackgroundImagesAsync(lMCUserID, sName, arImages, DeleteSrcImages);
        }

        public bool RemoveBackground(long lMCUserID, string sName) {
            return Channel.RemoveBackground(lMCUserID, sName);
        }

        public Task<bool> RemoveBackgroundAsync(long lMCUserID, string sName) {
            return Channel.RemoveBackgroundAsync(lMCUserID, sName);
        }

        public CustomBackground GetBackgroundInfo(long BackID) {
            return Channel.GetBackgroundInfo(BackID);
        }

        public Task<CustomBackground> GetBackgroundInfoAsync(long BackID) {
            return Channel.GetBackgroundInfoAsync(BackID);
        }

        public string GetBackgroundPath(long BackID, int ImageIndex, int SizeIndex) {
            return Channel.GetBackgroundPath(BackID, ImageIndex, SizeIndex);
        }

        public Task<string> GetBackgroundPathAsync(long BackID, int ImageIndex, int SizeIndex) {
            return Channel.GetBackgroundPathAsync(BackID, ImageIndex, SizeIndex);
        }

        public string GetBackgrounds(string sUserToken) {
            return Channel.GetBackgrounds(sUserToken);
        }

        public Task<string> GetBackgroundsAsync(string sUserToken) {
            return Channel.GetBackgroundsAsync(sUserToken);
        }

        public CustomBackground[] GetBackgroundsByUser(long MCUser) {
            return Channel.GetBackgroundsByUser(MCUser);
        }

        public Task<CustomBackground[]> GetBackgroundsByUserAsync(long MCUser) {
            return Channel.GetBackgroundsByUserAsync(MCUser);
        }

        public long CheckExpiredDownloads() {
            return Channel.CheckExpiredDownloads();
        }

        public Task<long> CheckExpiredDownloadsAsync() {
            return Channel.CheckExpiredDownloadsAsync();
        }

        public void SendServiceMails() {
            Channel.SendServiceMails();
        }

        public Task SendServiceMailsAsync() {
            return Channel.SendServiceMailsAsync();
        }

        public bool SendTestMails(string Token, string Hash, string MailTo, string Type) {
            return Channel.SendTestMails(Token, Hash, MailTo, Type);
        }

        public Task<bool> SendTestMailsAsync(string Token, string Hash, string MailTo, string Type) {
            return Channel.SendTestMailsAsync(Token, Hash, MailTo, Type);
        }

        public string Login(string User, string pw) {
            return Channel.Login(User, pw);
        }

        public Task<string> LoginAsync(string User, string pw) {
            return Channel.LoginAsync(User, pw);
        }

        public bool IsValidToken(string sToken) {
            return Channel.IsValidToken(sToken);
        }

        public Task<bool> IsValidTokenAsync(string sToken) {
            return Channel.IsValidTokenAsync(sToken);
        }

        public string GetMCImageURL(long MCId) {
            return Channel.GetMCImageURL(MCId);
        }

        public Task<string> GetMCImageURLAsync(long MCId) {
            return Channel.GetMCImageURLAsync(MCId);
        }

        public string GetMCIds(string strUserTok, string SLGuids) {
            return Channel.GetMCIds(strUserTok, SLGuids);
        }

        public Task<string> GetMCIdsAsync(string strUserTok, string SLGuids) {
            return Channel.GetMCIdsAsync(strUserTok, SLGuids);
        }

        public string GetImageVars(long lMCImgID) {
            return Channel.GetImageVars(lMCImgID);
        }

        public Task<string> GetImageVarsAsync(long lMCImgID) {
            return Channel.GetImageVarsAsync(lMCImgID);
        }

        public string UpdateImageVars(string strUserToken, long lMCImgID, string xml) {
            return Channel.UpdateImageVars(strUserToken, lMCImgID, xml);
        }

        public Task<string> UpdateImageVarsAsync(string strUserToken, long lMCImgID, string xml) {
            return Channel.UpdateImageVarsAsync(strUserToken, lMCImgID, xml);
        }
    }
}
