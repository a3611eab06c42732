/*
 * A WPF user control that exposes its own DataContext through the IView interface and follows the
 * standard dispose pattern. An explicit Dispose call clears popUpMessage once and suppresses
 * finalization, while the finalizer path does no cleanup.
 */
using System;
using System.Windows.Controls;

namespace NORVITRO.Core
{
    /// <summary>
    /// Interaction logic for MessagePopUpView.xaml
    /// </summary>
    public partial class MessagePopUpView : UserControl, IView, IDisposable
    {
        private bool _disposed;

        public MessagePopUpView()
        {
            InitializeComponent();
        }

        ~MessagePopUpView()
        {
            Dispose(false);
        }

        object IView.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Disposing all objects here.
        /// </summary>
        /// <param name="dispose">flag whether to dispose.</param>
        protected virtual void Dispose(bool dispose)
        {
            // Repeated Dispose calls and the finalizer's Dispose(false) both return here without
            // touching anything.
            if (_disposed || !dispose)
            {
                return;
            }

            _disposed = true;

            popUpMessage = null;
        }

    }
}
