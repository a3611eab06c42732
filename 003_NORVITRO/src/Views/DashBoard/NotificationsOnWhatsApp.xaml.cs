using System.Windows.Controls;

namespace NORVITRO.Views.DashBoard
{
    public partial class NotificationsOnWhatsApp : NORVITRO.Core.IView
    {
        /// <summary>
        /// No DataContext is set; the view is entirely its XAML.
        /// </summary>
        public NotificationsOnWhatsApp()
        {
            InitializeComponent();
        }
    }
}
