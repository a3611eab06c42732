using Connector.Listeners;
using Connector.Model;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Common;
using System;
using DorriVo.MediaEngine.ListenerInterface;
using System.Windows;
using DorriVo.Entities.Enums;
using static DorriVo.Constant.GAConstants;

namespace DorriVo.MediaEngine.Listeners
{
    /// <summary>
    /// Passes local window-share events to the conference view model on the UI thread.
    /// </summary>
    public class DorriVoLocalWindowShareListener : ListenerBase, IDorriVoLocalWindowListener
    {
        private static IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "DorriVoLocalWindowShareListener" };
        public DorriVoLocalWindowShareListener(IConferenceViewModel viewModel) : base(viewModel)
        {
        }

        /// <summary>
        /// Called when the list of local windows has subsequent items to add, typically triggered by hardware events.
        /// The listener implementation will typically want to update the applicationís local windows list,
        /// but should avoid directly inspecting the list passed to OnLocalWindowShareAdded
        /// </summary>
        /// <param name="localWindowShare"></param>
        public void OnLocalWindowShareAdded(IDorriVoLocalWindow localWindowShare)
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Null windows and windows with an empty name are both skipped.
                    if (!string.IsNullOrEmpty(localWindowShare?.GetName()))
                        ViewModel.AddLocalWindow(new LocalWindowModel(localWindowShare));
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(OnLocalWindowShareAdded));
                }
            }));
        }

        public void OnLocalWindowsClearAll()
        {
            // Invoke is synchronous, unlike the other handlers. The engine thread blocks until the
            // window list has been cleared.
            Application.Current?.Dispatcher.Invoke(new Action(() =>
            {
                ViewModel.ClearLocalWindows();
            }));
        }
    }
}
