using DorriVo.Common;
using DorriVo.MediaEngine.Interfaces;

namespace Connector.Listeners
{
    /// <summary>
    /// Base of the connector listeners that report to the conference view model; logs each
    /// callback under the listener's own name.
    /// </summary>
    public abstract class ListenerBase
    {
        private readonly IEntityIdentification _entityIdentification;

        protected ListenerBase(IConferenceViewModel viewModel)
        {
            ViewModel = viewModel;
            _entityIdentification = new EntityIdentification { EntityName = GetType().Name };
        }

        protected IConferenceViewModel ViewModel { get; }

        protected void LogCallback(string message)
        {
            Logger.Instance.Info(_entityIdentification, message, true, GetType().Name);
        }

        protected void LogErrorCallback(string message)
        {
            Logger.Instance.LogError(_entityIdentification, message, GetType().Name);
        }
    }
}
