// Stand-in for MahApps.Metro's dialogs: the custom dialog element the client's views hold, and the
// dialog coordinator service the client registers in its IoC container.
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// A dialog whose content the view supplies; until it is given content it shows nothing.
    /// </summary>
    public class CustomDialog : ContentControl
    {
    }

    /// <summary>
    /// The service through which view models show and hide dialogs.
    /// </summary>
    public interface IDialogCoordinator
    {
    }

    public class DialogCoordinator : IDialogCoordinator
    {
    }
}
