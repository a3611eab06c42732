using System.Windows;

namespace ObreNex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Startup is driven entirely by MainWindow through StartupUri.
        /// </summary>
        public App()
        {
        }
    }
}
