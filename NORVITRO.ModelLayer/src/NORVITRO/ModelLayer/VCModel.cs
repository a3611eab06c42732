/*
 * Keeps the user's VC rooms in a private list and a shared list in BaseGlobalVariables.
 * LoadVCRooms returns a copy of the shared list when it has entries. Otherwise it fetches page 0,
 * appends the converted rooms and makes the shared list the same object as the private one. A
 * BackgroundWorker runs that load on the UI dispatcher and raises VcsListUpdateEvent when it ends.
 * GetMoreVcRoomFromNodeAPI fetches later pages apart from the cache, InviteVC posts invitations
 * and reports failures in a dialog, and logout empties the shared list so the next load fetches
 * again.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.RequestModels;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace NORVITRO.ModelLayer
{
    public class VCModel : IVCModel
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(VCModel) };
        private static BaseGlobalVariables _globalInstance { get { return BaseGlobalVariables.Instance; } }
        /// <summary>
        /// Changed only by GetMoreVcRoomFromNodeAPI, and only when a page returns a room list.
        /// </summary>
        public bool IsMoreVcRoomAvailable { get; private set; } = true;
        public int AllVcsCount { get; private set; } = 0;

        private readonly IDialogService _dialogService;
        private readonly IGlobalSearchModel _globalSearchModel;
        private readonly IVCService _vCService;
        private readonly IConfigService _configService;
        private readonly IConferenceService _conferenceService;
        private readonly BackgroundWorker _moreVcLoader;
        private readonly IServiceUtility _serviceUtility;
        private List<VcRoomNodesDto> _vcList;

        public event LoadVcsCompleted VcsListUpdateEvent;

        public VCModel(IDialogService dialogService, IGlobalSearchModel globalSearchModel, IVCService vCService, IConfigService configService, IConferenceService conferenceService, IServiceUtility serviceUtility)
        {
            _dialogService = dialogService;
            _globalSearchModel = globalSearchModel;
            _vCService = vCService;
            _configService = configService;
            _conferenceService = conferenceService;
            _serviceUtility = serviceUtility;
            _serviceUtility.OnLogout += new OnLogout(ResetValues);
            // Building the model replaces any shared list with an empty one, so the first
            // LoadVCRooms goes to the network.
            _globalInstance.AllVCsList = new List<VcRoomNodesDto>();
            if (_moreVcLoader == null)
            {
                _moreVcLoader = new BackgroundWorker();
                _moreVcLoader.WorkerSupportsCancellation = true;
                // No completion handler is attached. VcsListUpdateEvent, raised inside DoWork,
                // reports the end of the load instead.
                _moreVcLoader.DoWork += OnVc_DoWork;
            }
        }

        public void LoadVCsInBackground()
        {
            _moreVcLoader.RunWorkerAsync();
        }

        public async Task<ObservableCollection<VcRoomNodesDto>> LoadVCRooms(string searchString = null)
        {
            try
            {
                if (CommonUtility.IsInvalidToken())
                {
                    return null;
                }

                _vcList = _vcList ?? new List<VcRoomNodesDto>();
                if (IsVCListHasItems())
                {
                    // The private list becomes a Clone() of the shared entries and is returned in
                    // stored order. Only the fetch path sorts by Name.
                    _vcList = _globalInstance.AllVCsList.ToList().Clone();
                    return new ObservableCollection<VcRoomNodesDto>(_vcList);
                }

                if (CheckingInternet.IsConnectedToInternet())
                {
                    _globalInstance.AllVCsList = _globalInstance.AllVCsList ?? new List<VcRoomNodesDto>();
                    Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadVCRooms Started", false, "LoadVCRooms");
                    // Only page 0 is requested. When Data is null, nothing is added and
                    // AllVcsCount keeps its old value.
                    var vcRoomsDetails = (await _vCService.GetVCRoomsFromNodeAPI(searchString, 0, GAConstants.GA_Home, GAConstants.GA_VData))?.Data;
                    if (vcRoomsDetails != null)
                    {
                        AddToVcsCollection(vcRoomsDetails);
                        AllVcsCount = GetVcsCount(vcRoomsDetails);
                    }

                    Logger.Instance.Info(_entityIdentification, "BaseContactsListVew LoadVCRooms Ended", false, "LoadVCRooms");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "Chats Loading", ex, methodName: nameof(LoadVCRooms));
            }

            // Returns a Name-sorted copy after a fetch, when offline, or after a logged failure.
            return new ObservableCollection<VcRoomNodesDto>(_vcList.OrderBy(x => x.Name).ToList());
        }

        private bool IsVCListHasItems(bool nextSet = false)
        {
            return (!nextSet && _globalInstance.AllVCsList?.Count > 0);
        }

        private void AddToVcsCollection(AvailableVCListResponseModel vcRoomsDetails)
        {
            // Appends without checking for duplicates. It then points the shared list at _vcList,
            // so both refer to one list until the cache path swaps _vcList for a clone.
            if (vcRoomsDetails.vc != null)
            {
                foreach (var vc in vcRoomsDetails.vc)
                {
                    var vcRoom = _globalSearchModel.ConvertVCToVCRoomViewModel(vc);
                    _vcList.Add(vcRoom);
                }
                _globalInstance.AllVCsList = _vcList;
            }
        }

        private int GetVcsCount(AvailableVCListResponseModel vcRoomsDetails)
        {
            // Uses the server total when it is positive and otherwise counts the returned rooms.
            // totalCount 12 gives 12, totalCount 0 with 7 rooms gives 7, and a null room list
            // gives 0.
            return vcRoomsDetails?.totalCount > 0 ? vcRoomsDetails.totalCount : vcRoomsDetails?.vc?.Count() ?? 0;
        }

        /// <summary>
        /// The parameter shadows the field, so dialogs use the caller's service. Returns true
        /// without a request when there is nothing to invite. Returns false after a dialog when the
        /// response or its Data is missing or the status is not OK.
        /// </summary>
        public async Task<bool> InviteVC(VCInviteDtl vCInviteDtl, IDialogService _dialogService)
        {
            if (vCInviteDtl == null || (vCInviteDtl.vcIds.Count == 0 && vCInviteDtl.manualIps.Count == 0))
            {
                return true;
            }

            JObject jsonData = JObject.FromObject(vCInviteDtl);

            var response = await _conferenceService.InviteVC(jsonData.ToString());

            if (response != null && response.Data != null)
            {
                if (response.Data.StatusCode != HttpStatusCode.OK)
                {
                    // The response body is parsed for a server message, and the general message is
                    // used when none is found.
                    var errorString = await response.Data.Content.ReadAsStringAsync();
                    var errorMessage = CommonUtility.GetErrorMessage(errorString);
                    await _dialogService.ShowOkDialog(errorMessage ?? Resources.GeneralErrorMsg, Resources.GeneralErrorMsg);
                    return false;
                }
            }
            else
            {
                await _dialogService.ShowOkDialog(Resources.GeneralErrorMsg, Resources.GeneralErrorMsg);
                return false;
            }

            return true;
        }

        public void ResetValues()
        {
            if (_moreVcLoader != null)
            {
                _moreVcLoader.CancelAsync();
            }
            _vcList = null;
            // Resets to an empty list rather than null, which IsVCListHasItems also treats as no
            // cache.
            _globalInstance.AllVCsList = new List<VcRoomNodesDto>();
        }

        #region BackGroud VCS
        private void OnVc_DoWork(object sender, DoWorkEventArgs e)
        {
            // The event is raised in finally inside the lambda, so listeners hear of it on the UI
            // thread after the load has finished or failed. With no Application.Current, no load
            // runs and no event is raised.
            Application.Current?.Dispatcher.Invoke(async () =>
            {
                try
                {
                    await LoadVCRooms();
                }
                catch (Exception ex)
                {
                    Logger.Instance.Error(_entityIdentification, GAConstants.GA_Home, "Vc_DoWork", ex, methodName: nameof(OnVc_DoWork));
                }
                finally
                {
                    VcsListUpdateEvent?.Invoke();
                }
            });
        }
        #endregion

        /// <summary>
        /// Rooms from the requested page are returned without entering _vcList or the shared list.
        /// Exceptions from the service call are not caught here.
        /// </summary>
        public async Task<List<VcRoomNodesDto>> GetMoreVcRoomFromNodeAPI(int page = 0)
        {
            var vcRoomList = new List<VcRoomNodesDto>();
            var vcRoomsDetails = (await _vCService.GetVCRoomsFromNodeAPI(null, page))?.Data;
            if (vcRoomsDetails?.vc != null)
            {
                IsMoreVcRoomAvailable = vcRoomsDetails.moreAvailable;
                foreach (var vc in vcRoomsDetails.vc)
                {
                    var vcRoom = _globalSearchModel.ConvertVCToVCRoomViewModel(vc);
                    vcRoomList.Add(vcRoom);
                }
            }
            return vcRoomList;
        }
    }
}
