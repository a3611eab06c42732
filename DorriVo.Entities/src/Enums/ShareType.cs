namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Kinds of share.
    /// </summary>
    public enum ShareType
    {
        Share,
        AudioShare,
        /// <summary>The screen share under the name ObreNex's window checks before reporting it started.</summary>
        METRICS = Share
    }
}
