namespace DorriVo.ModelLayer.Chat
{
    /// <summary>
    /// Names of the preview windows a FilePreviewModel asks for; the chat view model switches on
    /// these names (FilePreviewModel.PreviewType is a string).
    /// </summary>
    public enum PreviewType
    {
        OpenImagePreview,
        OpenDocumentPreview,
        OpenVideoPreview,
        ShowAttachmentFileInfoDetails
    }
}
