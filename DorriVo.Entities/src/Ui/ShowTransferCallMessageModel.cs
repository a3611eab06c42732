namespace DorriVo.Entities.Ui
{
    /// <summary>
    /// Carries whether a call transfer is shown and the dorrivoId it concerns.
    /// </summary>
    public class ShowTransferCallMessageModel
    {
        public bool IsTransfer { get; set; }

        public string dorrivoId { get; set; }
        /// <summary>
        /// Defaults give a non-transfer message with an empty id, never a null id.
        /// </summary>
        public ShowTransferCallMessageModel(bool isTransfer = false, string dorrivoId = "")
        {
            IsTransfer = isTransfer;
            this.dorrivoId = dorrivoId;
        } 
    }
}
