namespace DorriVo.Entities
{
    /// <summary>
    /// Two fields only, the dorrivoId and pin.
    /// </summary>
    public class IsWebinarDataModel
    {
        public string dorrivoId { get; set; }
        public string pin { get; set; }
    }
}
