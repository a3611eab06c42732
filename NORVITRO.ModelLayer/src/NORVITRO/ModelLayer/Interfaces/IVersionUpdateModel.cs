/*
 * Declares the version update contract: checking the version, beginning or cancelling an update,
 * and reporting update availability and completed installation through read-only flags.
 */
namespace NORVITRO.ModelLayer.Interfaces
{
    /// <summary>
    /// OnUpdateCheckCompleted Delegate
    /// </summary>
    public delegate void OnUpdateCheckCompleted();

    /// <summary>
    /// OnUpdateProgressChanged Delegate
    /// </summary>
    public delegate void OnUpdateProgressChanged();

    /// <summary>
    /// VersionUpdateModel Instance
    /// </summary>
    public interface IVersionUpdateModel
    {
        event OnUpdateCheckCompleted OnUpdateCheckCompleted;

        bool UpdateAvailable { get; }
        /// <summary>
        /// updateRequired defaults to true, so a call with no argument passes true.
        /// </summary>
        void VersionCheck(bool updateRequired = true);
        void BeginUpdate();
        void CancelUpdate();
        bool InstallationCompleted { get; }
    }
}
