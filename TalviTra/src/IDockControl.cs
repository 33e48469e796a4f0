namespace TalviTra
{
    /// <summary>
    /// A side panel that is docked in the main window or popped out into a window of its own.
    /// </summary>
    public interface IDockControl
    {
        string ClassName { get; }

        bool IsDocked { get; set; }
    }
}
