/*
 * Exposes the main window's height and width as settable double properties.
 */
namespace NORVITRO.Services.Interfaces
{
    public interface IMainViewModel
    {
        #region Properties

        double MainWindowHeight { get; set; }
        double MainWindowWidth { get; set; }

        #endregion
    }
}
