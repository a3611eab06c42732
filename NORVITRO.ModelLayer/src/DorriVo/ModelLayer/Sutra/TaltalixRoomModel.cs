using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.InterProcess;
using DorriVo.Common.InterProcess.DTO;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Meetings;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.Ui.Meetings;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.Services.Interfaces;
using DialogResult = DorriVo.Entities.Enums.DialogResult;

namespace DorriVo.ModelLayer.Sutra
{
    public class TaltalixRoomModel : ITaltalixRoomModel
    {
        /// <summary>
        /// Identifies this class as the source of every log entry it writes.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = "TaltalixRoomModel" };
        private IGlobalSearchModel _globalSearchModel;
        private IDirectCallingModel _directCallingModel;
        private IDialogService _dialogService;
        private IJoinMeetingModel _joinMeetingModel;
        private IScheduleModel _scheduleModel;
        /// <summary>
        /// Dashboard meeting count at the last meetings reply, 0 before the first reply.
        /// UpdateIsRefreshMeeting compares it with the current count.
        /// </summary>
        private int _meetingCounter = 0;
        /// <summary>
        /// Each instance registers its own handlers, so every live instance receives and answers
        /// each of these messages.
        /// </summary>
        public TaltalixRoomModel()
        {
            Messenger.Default.Register<TaltalixRoomRefreshModel>(this, RefreshSutraClient);
            Messenger.Default.Register<TaltalixRoomEndCallCommandModel>(this, EndCallCommand);
            Messenger.Default.Register<MeetingDetail>(this, async (o) => await JoinMeetingCommand(o));
            Messenger.Default.Register<SutraToDorriVo>(this, async (o) => await DirectCallCommand(o));
            Messenger.Default.Register<TaltalixRoomGetMeetingModelModel>(this, (o) => GetMeetingsCommand());
        }

        /// <summary>
        /// Always replaces the global wire with a new connection, then resolves any services still
        /// missing.
        /// </summary>
        private void RefreshSutraClient(TaltalixRoomRefreshModel taltalixRoomRefreshModel)
        {
            BaseGlobalVariables.Instance.SutraClientWire = new SutraClientWire("127.0.0.1");
            InitializeServices();
        }

        /// <summary>
        /// Each service is resolved only while its field is null, so repeated refreshes keep the
        /// same instances. If one resolution throws, the ones after it stay null and the error is
        /// only logged.
        /// </summary>
        private void InitializeServices()
        {
            try
            {
                if (_globalSearchModel == null)
                {
                    _globalSearchModel = SimpleIoc.Default.GetInstance<IGlobalSearchModel>();
                }
                if (_directCallingModel == null)
                {
                    _directCallingModel = SimpleIoc.Default.GetInstance<IDirectCallingModel>();
                }
                if (_dialogService == null)
                {
                    _dialogService = SimpleIoc.Default.GetInstance<IDialogService>();
                }
                if (_joinMeetingModel == null)
                {
                    _joinMeetingModel = SimpleIoc.Default.GetInstance<IJoinMeetingModel>();
                }
                // The wire is also recreated when it exists but has no TcpClient.
                if (BaseGlobalVariables.Instance.SutraClientWire?.TcpClient == null)
                {
                    BaseGlobalVariables.Instance.SutraClientWire = new SutraClientWire("127.0.0.1");
                }
                if (_scheduleModel == null)
                {
                    _scheduleModel = SimpleIoc.Default.GetInstance<IScheduleModel>();
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error( _entityIdentification ,e, "InitializeServices");
            }
        }

        #region Direct Call

        /// <summary>
        /// Call searches for the input text. CallInitiated uses an entry the client already picked,
        /// so no search runs. The flags are checked as contact, then group, then VCS, and the first
        /// true one wins. If none is set, or the command type is another value, no reply is sent.
        /// </summary>
        public async Task DirectCallCommand(SutraToDorriVo sutraToDorriVo)
        {
            switch (sutraToDorriVo.CommandType)
            {
                case DorriVoCommandType.Call:
                    await GetDirectCallCommandDetails(sutraToDorriVo);
                    return;
                case DorriVoCommandType.CallInitiated:
                    var searchResult = new ObservableCollection<SearchResult>();
                    searchResult.Add(sutraToDorriVo.calluser);
                    if (sutraToDorriVo.calluser.IsContact)
                    {
                        InitiatedOneToOneCall(searchResult);
                    }
                    else if (sutraToDorriVo.calluser.IsGroup)
                    {
                        // Only the Id is copied here, so InitiatedGroupCall adds a second entry
                        // holding just this Id after calluser.
                        var searchNode = new GlobalSearchDisplayDto { Id = sutraToDorriVo.calluser.Id };
                        await InitiatedGroupCall(searchResult, searchNode);
                    }
                    else if (sutraToDorriVo.calluser.IsVcs)
                    {
                        var selectedVcs = new VcRoomNodesDto
                        {
                            Id = sutraToDorriVo.calluser.Id,
                            Name = sutraToDorriVo.calluser.Name,
                            Ipaddress = sutraToDorriVo.calluser.IPAddress,
                            TenantId = sutraToDorriVo.calluser.TenantId
                        };
                        await InitiatedVcsCall(selectedVcs);
                    }
                    break;
            }
        }

        #endregion
        #region Join Meeting

        private async Task JoinMeetingCommand(MeetingDetail meetingDetail)
        {
            try
            {
                // Matching is by meeting ID when one matches, otherwise by case-insensitive
                // topic, where with duplicate topics the first dashboard entry wins. The
                // null-conditional covers meetingDetail but not MeetingTitle, so a null title
                // throws and only the catch logs it, with no reply sent.
                var selectedMeeting = BaseGlobalVariables.Instance.DashBoardMeetingDetails.FirstOrDefault(x => meetingDetail?.MeetingID != null && x._id == meetingDetail.MeetingID)
                    ?? BaseGlobalVariables.Instance.DashBoardMeetingDetails.FirstOrDefault(x => x.topic?.ToLower() == meetingDetail?.MeetingTitle.ToLower());
                // The reply is OK only when the matched ID is also in the prepared list. When
                // nothing matched, selectedMeeting?._id is null, so this branch runs only if a
                // prepared item has a null Id.
                var meetingCollection = _joinMeetingModel.PrepareMeetingList(BaseGlobalVariables.Instance.DashBoardMeetingDetails, true);
                if (meetingCollection != null && meetingCollection.Any(x => x.Id == selectedMeeting?._id))
                {
                    var meeting = meetingCollection?.FirstOrDefault(x => x.Id == selectedMeeting._id);
                    // Joins with audio and video on and no transfer.
                    var requestList = new RequestNewJoinMeeting
                    {
                        selectedMeetingItem = meeting,
                        audio = true,
                        video = true,
                        isOnAddTransferScreen = false,
                        transferCall = false
                    };
                    // If the join throws, the catch only logs it and no reply is sent.
                    await _joinMeetingModel.JoinMeetingMethod(requestList);
                    var response = new GenericResponse
                    {
                        StatusCode = ErrorCode.OK,
                        Message = "JoinCall Success"
                    };
                    BaseGlobalVariables.Instance.SutraClientWire.ResponseGenricCommand(response);
                }
                else
                {
                    var response = new GenericResponse
                    {
                        StatusCode = ErrorCode.No_Results_Found,
                        Message = "No result found"
                    };
                    BaseGlobalVariables.Instance.SutraClientWire.ResponseGenricCommand(response);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error( _entityIdentification,"JoinMeeting", e, "JoinMeetingCommand");
            }
        }

        #endregion
        #region EndCall

        /// <summary>
        /// Replies OK once the LeaveMeeting notification has been sent, and No_Results_Found when
        /// no call is on.
        /// </summary>
        private void EndCallCommand(TaltalixRoomEndCallCommandModel taltalixRoomEndCallCommandModel)
        {
            try
            {
                GenericResponse response;
                if (BaseGlobalVariables.Instance.CallIsOn)
                {
                    Messenger.Default.Send(new NotificationMessageForConference("LeaveMeeting"));
                    response = new GenericResponse
                    {
                        StatusCode = ErrorCode.OK,
                        Message = "Ending the current call"
                    };
                } else
                {
                    response = new GenericResponse
                    {
                        StatusCode = ErrorCode.No_Results_Found,
                        Message = "No meeting in progress right now."
                    };
                }

                BaseGlobalVariables.Instance.SutraClientWire.ResponseGenricCommand(response);
            }
            catch (Exception e)
            {
                Logger.Instance.Error( _entityIdentification,"EndCallCommand", e, "EndCallCommand");
            }
        }

        #endregion


        #region Functions

        /// <summary>
        /// One search result starts a call, several return a list of choices, and none returns
        /// No_Results_Found with an empty list.
        /// </summary>
        private async Task GetDirectCallCommandDetails(SutraToDorriVo sutraToDorriVo)
        {
            try
            {
                // The users and vcs tags are only searched while NORVITROLogin is set. Without it, room
                // systems cannot be found.
                var searchTags = BaseGlobalVariables.Instance.NORVITROLogin ? "users,contacts,groups,contacts_ex,vcs" : "contacts,groups,contacts_ex";
                var searchResult =
                    await _globalSearchModel.SearchUserNodeMethod(sutraToDorriVo.Input, searchTags);
                if (searchResult != null && searchResult.Count > 0)
                {
                    await ValidateResponce(searchResult);
                }
                else
                {
                    var response = new DorriVoToSutra
                    {
                        StatusCode = ErrorCode.No_Results_Found,
                        Message = "No result found",
                        searchResult = new ObservableCollection<SearchResult>()
                    };
                    BaseGlobalVariables.Instance.SutraClientWire.ResponseDirectCallCommand(response);
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error( _entityIdentification,e, "GetDirectCallCommandDetails");
            }
        }

        /// <summary>
        /// Called only with a non-empty list. With exactly one entry the loop runs once and acts on
        /// that entry's type. An entry with no contact, group or VCS flag gets no reply.
        /// </summary>
        private async Task ValidateResponce(ObservableCollection<GlobalSearchDisplayDto> globalSearchResponse)
        {
            if (globalSearchResponse.Count == 1)
            {
                var searchResult = new ObservableCollection<SearchResult>();
                foreach (var searchNode in globalSearchResponse)
                {
                    if (searchNode.IsContact)
                    {
                        searchResult.Add(new SearchResult
                        {
                            Id = searchNode.Id,
                            Name = searchNode.Name,
                            Profile = searchNode.ProfilePicture,
                            Email = searchNode.Email,
                            PhoneNumer = searchNode.PhoneNo
                        });
                        InitiatedOneToOneCall(searchResult);
                    }
                    else if (searchNode.IsGroup)
                    {
                        await InitiatedGroupCall(searchResult, searchNode);
                    }
                    else if (searchNode.IsVCS)
                    {
                        var selectedVcs = new VcRoomNodesDto
                        {
                            Id = searchNode.Id,
                            Name = searchNode.Name,
                            Ipaddress = searchNode.IpAddress,
                            TenantId = searchNode.TenantId
                        };
                        await InitiatedVcsCall(selectedVcs);
                    }
                }
            }
            else
            {
                UpdateResponseMoreThenOne(globalSearchResponse);
            }
        }

        /// <summary>
        /// Replaces the global VCListSelected with a one-room list, then starts the conference. A
        /// true result replies OK; false or an exception replies with the general error.
        /// </summary>
        private async Task InitiatedVcsCall(VcRoomNodesDto selectedVcs)
        {
            try
            {
                BaseGlobalVariables.Instance.VCListSelected = new List<VcRoomNodesDto>();
                BaseGlobalVariables.Instance.VCListSelected.Add(selectedVcs);
                if (await _directCallingModel.StartConferenceMethod(_dialogService, true, "Contacts"))
                {
                    UpdateSuccessResponse();
                }
                else
                {
                    UpdateGenralError();
                }
            }
            catch (Exception e)
            {
                UpdateGenralError();
                Logger.Instance.Error( _entityIdentification,e, "InitiatedVcsCall");
            }
        }

        /// <summary>
        /// The group is looked up by Id in AllUsersGroupModelList. When the list is null or has no
        /// match, null is passed on. The reply is OK whenever InitiateGroupCallAsync returns
        /// without throwing, and it echoes the search entries.
        /// </summary>
        private async Task InitiatedGroupCall(ObservableCollection<SearchResult> searchResult,
            GlobalSearchDisplayDto searchNode)
        {
            try
            {
                searchResult.Add(new SearchResult
                {
                    Id = searchNode.Id,
                    Name = searchNode.Name,
                    Profile = searchNode.ProfilePicture,
                    Email = searchNode.Email,
                    PhoneNumer = searchNode.PhoneNo
                });
                var groupInfo = BaseGlobalVariables.Instance.AllUsersGroupModelList?.FirstOrDefault(x => x.Id == searchNode.Id);
                await _directCallingModel.InitiateGroupCallAsync(_dialogService, groupInfo, false);
                var response = new DorriVoToSutra
                {
                    StatusCode = ErrorCode.OK,
                    Message = string.Empty,
                    searchResult = searchResult
                };
                BaseGlobalVariables.Instance.SutraClientWire.ResponseDirectCallCommand(response);
            }
            catch (Exception e)
            {
                UpdateGenralError();
                Logger.Instance.Error( _entityIdentification,e, "InitiatedGroupCall");
            }
        }

        /// <summary>
        /// Starts the conference on the UI thread and replies once the start has finished, with
        /// success or, if it fails or no application is running, an error.
        /// </summary>
        private void InitiatedOneToOneCall(ObservableCollection<SearchResult> responce)
        {
            try
            {
                // Rebuilds the shared selection, leaving out the signed-in user and any Id
                // containing "gu-". If every entry is left out, the list is empty and the start is
                // still attempted.
                BaseGlobalVariables.Instance.UserNodeListSelected = new List<UserNodeDto>();
                foreach (var searchNode in responce.Where(x => x.Id != BaseGlobalVariables.Instance.UserProfile?._id && !x.Id.Contains("gu-")).ToList())
                {
                    BaseGlobalVariables.Instance.UserNodeListSelected.Add(new UserNodeDto
                    {
                        Id = searchNode.Id,
                        Name = searchNode.Name,
                        ProfilePicture = searchNode.Profile,
                        UserId = searchNode.Id
                    });
                }

                // Dispatcher.Invoke returns at the first await inside StartConferenceMethod, so
                // the reply is sent from within the lambda once the start completes. Without a
                // current Application, nothing is started and an error is sent.
                var application = System.Windows.Application.Current;
                if (application == null)
                {
                    UpdateGenralError();
                    return;
                }
                application.Dispatcher.Invoke(async () =>
                {
                    try
                    {
                        if (await _directCallingModel.StartConferenceMethod(_dialogService, true, "Contacts"))
                        {
                            UpdateSuccessResponse();
                        }
                        else
                        {
                            UpdateGenralError();
                        }
                    }
                    catch (Exception ex)
                    {
                        UpdateGenralError();
                        Logger.Instance.Error( _entityIdentification,ex, "InitiatedOneToOneCall");
                    }
                });
            }
            catch (Exception e)
            {
                // Covers failures while building the selection, before the dispatcher call.
                UpdateGenralError();
                Logger.Instance.Error( _entityIdentification,e, "InitiatedOneToOneCall");
            }
        }

        /// <summary>
        /// Returns at most the first four results. The count keeps rising past four, but later
        /// entries are skipped. Each name is followed by " ,", so "Ann" and "Bob" give "Ann ,Bob
        /// ,". Each entry carries the IsContact, IsGroup, IsVcs, IPAddress and TenantId fields that
        /// the CallInitiated branch reads from calluser.
        /// </summary>
        private static void UpdateResponseMoreThenOne(ObservableCollection<GlobalSearchDisplayDto> responce)
        {
            try
            {
                var message = new System.Text.StringBuilder();
                var searchResult = new ObservableCollection<SearchResult>();
                int count = 0;
                foreach (var searchNode in responce)
                {
                    count += 1;
                    if (count <= 4)
                    {
                        message.Append(searchNode.Name + " ,");
                        searchResult.Add(new SearchResult
                        {
                            Id = searchNode.Id,
                            Name = searchNode.Name,
                            Profile = searchNode.ProfilePicture,
                            Email = searchNode.Email,
                            PhoneNumer = searchNode.PhoneNo,
                            IsContact = searchNode.IsContact,
                            IsGroup = searchNode.IsGroup,
                            IsVcs = searchNode.IsVCS,
                            IPAddress = searchNode.IpAddress,
                            TenantId = searchNode.TenantId
                        });
                    }
                }
                var response = new DorriVoToSutra
                {
                    StatusCode = ErrorCode.Multiple_Results_Found,
                    Message = message.ToString(),
                    searchResult = searchResult
                };
                BaseGlobalVariables.Instance.SutraClientWire.ResponseDirectCallCommand(response);
            }
            catch (Exception e)
            {
               Logger.Instance.Error( _entityIdentification,e, "UpdateResponseMoreThenOne");
            }
        }

        /// <summary>
        /// Shared failure reply with an empty result list.
        /// </summary>
        private void UpdateGenralError()
        {
            var response = new DorriVoToSutra
            {
                StatusCode = ErrorCode.Genral_Error,
                Message = "Opps something went wrong",
                searchResult = new ObservableCollection<SearchResult>()
            };
            BaseGlobalVariables.Instance.SutraClientWire.ResponseDirectCallCommand(response);
        }

        /// <summary>
        /// Shared success reply with an empty result list.
        /// </summary>
        private void UpdateSuccessResponse()
        {
            var response = new DorriVoToSutra
            {
                StatusCode = ErrorCode.OK,
                Message = string.Empty,
                searchResult = new ObservableCollection<SearchResult>()
            };
            BaseGlobalVariables.Instance.SutraClientWire.ResponseDirectCallCommand(response);
        }


        /// <summary>
        /// Replies at once with the current meetings, then subscribes so each later load sends the
        /// list again. If _scheduleModel is still null, the first reply goes out and the
        /// subscription throws and is logged.
        /// </summary>
        private void GetMeetingsCommand()
        {
            try
            {
                MeetingLoaded();
                // The handler is removed before it is added, so it is attached only once however
                // many GetMeetings commands arrive.
                _scheduleModel.OnMeetingLoaded -= MeetingLoaded;
                _scheduleModel.OnMeetingLoaded += MeetingLoaded;
            }
            catch (Exception e)
            {
                Logger.Instance.Error( _entityIdentification,"GetMeetingCommand", e, "GetMeetingsCommand");
            }
        }

        /// <summary>
        /// Sends no reply while the dashboard list is null. Only meetings passing IsPastMeeting
        /// with a non-empty topic are listed.
        /// </summary>
        private void MeetingLoaded()
        {
            if (BaseGlobalVariables.Instance.DashBoardMeetingDetails == null) return;
            var response = new MeetingCommandResponse();
            // IsRefresh is worked out before _meetingCounter is updated below, so it compares the
            // previous count with the current one.
            UpdateIsRefreshMeeting(response);
            response.MeetingDetail = new List<MeetingDetail>();
            var meetings = BaseGlobalVariables.Instance.DashBoardMeetingDetails.ToList();
            foreach (var meeting in meetings)
            {
                if (IsPastMeeting(meeting) && !string.IsNullOrEmpty(meeting.topic))
                {
                    var meetingDetail = new MeetingDetail { MeetingID = meeting._id, MeetingTitle = meeting.topic };
                    response.MeetingDetail.Add(meetingDetail);
                }
            }

            _meetingCounter = BaseGlobalVariables.Instance.DashBoardMeetingDetails.Count;
            BaseGlobalVariables.Instance.SutraClientWire.ResponseMeetingsCommand(response);
        }

        /// <summary>
        /// True when the end time, converted to local time, is still in the future. It is also true
        /// for a "call" whose start and end have the same time-of-day text, whatever their dates.
        /// For example, a meeting ending in an hour returns true, and one that ended yesterday
        /// returns false unless it is such a call.
        /// </summary>
        private bool IsPastMeeting(DashboardMeeting meeting)
        {
            if (meeting.endTime.ToLocalTime() > DateTime.Now)
            {
                return true;
            }
            if (meeting.type == "call" && meeting.startTime.ToLongTimeString() == meeting.endTime.ToLongTimeString())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// IsRefresh is true only when an earlier reply saw a non-zero count and the count has
        /// changed since. For example, 5 then 6 gives true, and 5 then 5, or a first reply after 0,
        /// gives false.
        /// </summary>
        private void UpdateIsRefreshMeeting(MeetingCommandResponse meetingResponse)
        {
            if (_meetingCounter == 0)
            {
                meetingResponse.IsRefresh = false;
            }
            else if (_meetingCounter == BaseGlobalVariables.Instance.DashBoardMeetingDetails.Count)
            {
                meetingResponse.IsRefresh = false;
            }
            else
            {
                meetingResponse.IsRefresh = true;
            }
        }
		#endregion
    }
}
