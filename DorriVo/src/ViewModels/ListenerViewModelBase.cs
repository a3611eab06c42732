/*
 * Base for helpers that act on a typed view model and need the call connector's state, which reads
 * as CONNECTOR_NOT_INITIALISED while no call wrapper instance exists.
 */
using DorriVo.Entities.Enums;
using DorriVo.MediaEngine.Conference;
using NORVITRO.Core;

namespace NORVITRO.ViewModels
{
    public class ListenerViewModelBase<T> where T : BaseViewModel
    {
        protected readonly T ViewModel;

        public ListenerViewModelBase(T viewModel)
        {
            ViewModel = viewModel;
        }

        protected TaltalixConnectorState GetConnectorState()
        {
            return TaltalixCallWrapper.GetInstance()?.GetState() ?? TaltalixConnectorState.CONNECTOR_NOT_INITIALISED;
        }
    }
}
