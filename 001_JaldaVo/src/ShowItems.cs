namespace JaldaVo
{
    /// <summary>
    /// Which entries of the media-center transfer list are shown (the Tag of the MCBrowse
    /// ShowWhat items: "All", "Transfer", "Unfinished", "Finished").
    /// </summary>
    public enum ShowItems
    {
        ShowAll,
        Unfinished,
        TransferOnly,
        Finished
    }
}
