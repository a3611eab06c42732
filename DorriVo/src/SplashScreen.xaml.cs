using System.Windows;
using NORVITRO.Utilities;

namespace NORVITRO
{
    /// <summary>
    /// Splash Screen
    /// </summary>
    public partial class SplashScreen : Window
    {
        #region Constructor

        /// <summary>
        /// Splash Screen Constructor
        /// </summary>
        public SplashScreen()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// On splash screen window loaded
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // BeginInvoke sets the text after the Loaded handler returns. If App.Current is null,
            // the version label is never filled.
            App.Current?.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                AppVersionTxt.Text = string.Format(DorriVo.Common.Properties.Resources.CurrentVersionLabel, UiUtility.GetAppVersion());
            }));
        }

        #endregion
    }
}
