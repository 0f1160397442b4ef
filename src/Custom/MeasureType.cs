namespace Custom
{
    /// <summary>
    /// The unit of a value in descriptions (see MyMeasure.GetText).
    /// </summary>
    public enum MeasureType
    {
        /// <summary>
        /// A plain amount.
        /// </summary>
        Unit,
        Percent,
        Seconds
    }
}
