#region Namespace
using System.Windows.Controls;
using NORVITRO.Core;
using DorriVo.Entities;
using MahApps.Metro.Controls.Dialogs;

#endregion

namespace NORVITRO.Views
{
    /// <summary>
    /// Interaction logic for IncomingView.xaml
    /// </summary>
    public partial class IncomingView : UserControl, IView
    {
        #region Instance

        /// <summary>
        /// Controls Constructor
        /// </summary>
        public IncomingView()
        {
            // Builds the XAML tree and named fields such as PulseBox2; nothing may use them before
            // this.
            InitializeComponent();
        }

        #endregion
    }
}
