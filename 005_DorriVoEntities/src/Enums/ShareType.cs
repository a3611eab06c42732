namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Kinds of share.
    /// </summary>
    public enum ShareType
    {
        Share,
        AudioShare,
        METRICS
    }
}
