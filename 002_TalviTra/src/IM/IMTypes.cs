namespace TalviTra.IM
{
    /// <summary>
    /// Empty type with no members; it adds no state or behavior.
    /// </summary>
    class IMTypes
    {
    }
}
