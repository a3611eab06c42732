namespace NORVITRO.Services.Interfaces
{
    /// <summary>
    /// Writes log batches sent as LogCollection messages; it works through the messenger, so it has no members.
    /// </summary>
    public interface IBulkLoggingService
    {
    }
}
