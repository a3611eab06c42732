namespace DorriVo.Entities.Enums
{
    /// <summary>
    /// Kinds of element placed in a layout.
    /// </summary>
    public enum LayoutElementType
    {
        Participant,
        NextPageButton,
        PreviousPageButton,
        SpeakingLabel,
        OutCallProfile
    }
}
