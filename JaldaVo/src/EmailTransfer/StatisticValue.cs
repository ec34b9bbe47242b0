namespace JaldaVo.EmailTransfer {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="StatisticValue", Namespace="http://schemas.datacontract.org/2004/07/MCTransferService")]
    public enum StatisticValue : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadWebBytesTotal = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadWebBytesNew = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadWebClientsTotal = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadWebClientsUnique = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadWebClientsNew = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadMCBytesTotal = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadMCBytesNew = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadMCClientsTotal = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadMCClientsUnique = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadMCClientsNew = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadSLBytesTotal = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadSLBytesNew = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadSLClientsTotal = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadSLClientsUnique = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UploadSLClientsNew = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadWebBytesTotal = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadWebBytesNew = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadWebClientsTotal = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadWebClientsUnique = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadWebClientsNew = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadMCBytesTotal = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadMCBytesNew = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadMCClientsTotal = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadMCClientsUnique = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DownloadMCClientsNew = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActiveFilesBytes = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ActiveFilesCount = 26,
    }

}
