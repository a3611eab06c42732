namespace NORVITRO.Services.Interfaces
{
    /// <summary>
    /// The dialog service used inside a meeting; registered separately so meeting views get their own instance.
    /// </summary>
    public interface IMeetingDialogService : IDialogService
    {
    }
}
