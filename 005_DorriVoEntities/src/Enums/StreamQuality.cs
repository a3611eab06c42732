namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Requested stream quality.
    /// </summary>
    public enum StreamQuality
    {
        High,
        Low,
        STREAM_QUALITY_HIGH = High,
        STREAM_QUALITY_LOW = Low
    }
}
