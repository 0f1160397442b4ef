namespace Custom
{
    /// <summary>
    /// Единица измерения значения в описаниях (см. MyMeasure.GetText).
    /// </summary>
    public enum MeasureType
    {
        Unit,
        Percent,
        Seconds
    }
}
