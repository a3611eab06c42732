/*
 * Code-behind for the reconnecting popup; it loads its XAML and exposes its DataContext through
 * IView.
 */
using NORVITRO.Core;
using System.Windows.Controls;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for ReconnectingPopup.xaml
    /// </summary>
    public partial class ReconnectingPopup : UserControl, IView
    {
        public ReconnectingPopup()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Explicit implementation, reachable only through an IView reference; get and set go
        /// straight to the control's own DataContext.
        /// </summary>
        object IView.DataContext
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }
        #endregion
    }
}
