/*
 * Receives monitor-list callbacks from the media engine and forwards them to the conference view
 * model on the WPF UI thread. Each call is queued with BeginInvoke, so the engine's thread returns
 * at once and the view model sees changes in dispatch order.
 */
using Connector.Listeners;
using Connector.Model;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.Common;
using DorriVo.MediaEngine.ListenerInterface;
using System;
using System.Windows;
using static DorriVo.Constant.GAConstants;

namespace DorriVo.MediaEngine.Listeners
{
    internal class DorriVoLocalMonitorListener : ListenerBase, IDorriVoLocalMonitorListener
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = "DorriVoLocalMonitorListener" };
        public DorriVoLocalMonitorListener(IConferenceViewModel viewModel) : base(viewModel)
        {
        }

        public void OnLocalMonitorAdded(IDorriVoLocalMonitor localMonitor)
        {
            // If Application.Current is null, nothing is queued and the event is dropped.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Monitors with a null or empty name are skipped and never reach the view
                    // model's list.
                    if (!(string.IsNullOrEmpty(localMonitor.GetName())))
                        ViewModel.AddLocalMonitor(new LocalMonitorModel(localMonitor));
                }
                catch (Exception exception)
                {
                    Logger.Instance.Error(_entityIdentification, exception, nameof(OnLocalMonitorAdded));
                }
            }));
        }

        /// <summary>
        /// Clearing goes through the same dispatcher queue as additions, so it takes effect after
        /// any adds queued before it.
        /// </summary>
        public void OnLocalMonitorsClearAll()
        {
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModel.ClearLocalMonitors();
            }));
        }
    }
}
