namespace JaldaVo
{
    /// <summary>
    /// The host's rooms; the host passes them as int (MainView.Room).
    /// </summary>
    public enum StudioLineRoom
    {
        LayoutTemplate,
        Design,
        PrintCollage,
        Gallery,
        ImageBank,
        SlideShow,
        Archive,
        WebCreator,
        TextTemplate
    }
}
