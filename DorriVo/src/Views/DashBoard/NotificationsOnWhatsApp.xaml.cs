using System.Windows.Controls;

namespace NORVITRO.Views.DashBoard
{
    public partial class NotificationsOnWhatsApp : NORVITRO.Core.IView
    {
        /// <summary>
        /// No DataContext is set; it takes the home page's (HomeViewModel), which hosts it.
        /// </summary>
        public NotificationsOnWhatsApp()
        {
            InitializeComponent();
        }
    }
}
