using NORVITRO.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views
{
    /// <summary>
    /// This is class is used for displaying overlay info on an overlay  window.
    /// </summary>
    public partial class OverlayWindow : MahApps.Metro.Controls.MetroWindow, IDisposable
    {
        #region Private Members
        private bool _disposed;

        #endregion

        #region Constructor
        /// <summary>
        /// Instantiates an overlay window.
        /// </summary>
        public OverlayWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Members
        /// <summary>
        /// Exposes the overalyWindow's associated windowId.
        /// </summary>
        public ulong WindowID { get; internal set; }

        #endregion

        #region IDisposable
        /// <summary>
        /// Finaliser for the OverlayWindow.
        /// </summary>
        ~OverlayWindow()
        {
            Dispose(false);
        }

        /// <summary>
        /// Calls the overridden virtual methods of the same.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppresses the finaliser, whose Dispose(false) call would do nothing after this
            // anyway.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overridable method that Dispose Method calls to perform cleanup for overlayWindow.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            // Only the explicit Dispose path clears the grid; the finaliser path returns without
            // touching managed fields, and a repeated call is a no-op.
            if (_disposed || !dispose)
            {
                return;
            }

            _disposed = true;
            grdOverlay = null; // release window overlay resource 
        }

        #endregion
    }
}
