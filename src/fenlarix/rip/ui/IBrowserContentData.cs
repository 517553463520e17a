namespace fenlarix.rip.ui
{
    /// <summary>
    /// Content a menu item shows in the browser's right-hand pane. A marker: each IBrowserContent
    /// casts it to the data type it knows.
    /// </summary>
    public interface IBrowserContentData
    {
    }
}
