namespace JaldaVo.EmailTransfer {
    
    
    /// <summary>
    /// Preview types
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PreviewType", Namespace="http://schemas.datacontract.org/2004/07/MCTransferService")]
    public enum PreviewType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Image = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Video = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sound = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Document = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Sidecar = 5,
    }
    
    /// <summary>
    /// Results of virus check
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="VirusCheckResult", Namespace="http://schemas.datacontract.org/2004/07/MCTransferService")]
    public enum VirusCheckResult : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Infected = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EncryptedArchive = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LimitsExceeded = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExecutableFile = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CommandFile = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PotentiallyUnwantedApps = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 8,
    }
}
