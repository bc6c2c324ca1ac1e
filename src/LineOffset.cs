namespace BMCommon
{
    /// <summary>
    /// Where a line of some width lies against the path it follows: centred on it.
    /// </summary>
    public enum LineOffset
    {
        Centered
    }
}
