namespace JaldaVo
{
    /// <summary>
    /// Commands that SLAction.DoAction carries to the host in SLCommandArgs.m_eEventCmd.
    /// </summary>
    public enum SLRoutedEventCommands
    {
        IsAllowedFeature,
        GetUserFlags,
        IsSEVersion,
        GetTempDir,
        GetImageInfo,
        GetImageIndex,
        GetThumbnailsCount,
        SetImageVars,
        GetSelectionCount,
        GetExportSizes,
        GetStudioLineBuild,
        IsFilteredImagesDisplay,
        GetNewFolderInfo,
        GetWatermarkSettingsList,
        GetExportDescriptors,
        OpenWatermarkDialog,
        GetSLParameterW,
        SetSLParameterW,
        IAGetFolderInfo,
        Perform,
        RenderImage,
        GetPositionInSelection,
        GetCurrentImageID,
        GetImageIDAtIndex,
        DnD,
        GetConnectionString,
        GetTableNameForQuery,
        AllocEventHandler,
        GetLocalized,
        SendSLMessageBox,
        GetSLUserName,
        VariableSelectedCallback
    }

    /// <summary>
    /// Installed by the host; SLAction.DoAction invokes it with the SLCommandArgs to answer.
    /// </summary>
    public delegate void SLActionHandler(SLCommandArgs args);
}
