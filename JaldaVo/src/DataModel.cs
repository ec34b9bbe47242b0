namespace JaldaVo
{
    /// <summary>
    /// The size of the content shown in the image viewer's ZoomAndPanControl (ShowPicture sets it
    /// when it is loaded), one instance for the application.
    /// </summary>
    public class DataModel
    {
        public static readonly DataModel Instance = new DataModel();

        public double ContentWidth { get; set; }
        public double ContentHeight { get; set; }
    }
}
