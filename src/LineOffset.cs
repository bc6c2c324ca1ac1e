namespace BMCommon
{
    /// <summary>
    /// Where a line of some width lies against the path it follows.
    /// </summary>
    public enum LineOffset
    {
        Inside,
        Centered,
        Outside
    }
}
