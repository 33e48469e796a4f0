namespace TalviTra.Resources.Converter
{
    /// <summary>
    /// One side of a Thickness.
    /// </summary>
    public enum ThicknessSideType
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
