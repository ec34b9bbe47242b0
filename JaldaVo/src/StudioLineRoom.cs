namespace JaldaVo
{
    /// <summary>
    /// The host's rooms; the host passes them as int (MainView.Room). The order counts: rooms 0 to 3
    /// and PrintCollage keep their bar layout (MainView.IsRoom), and the three rooms after Archive
    /// are the web rooms (RightTabs_SelectionChanged).
    /// </summary>
    public enum StudioLineRoom
    {
        ImageBank,
        Gallery,
        Design,
        SlideShow,
        Archive,
        WebCreator,
        LayoutTemplate,
        TextTemplate,
        PrintCollage
    }
}
