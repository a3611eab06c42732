/*
 * Runs the screen-share and whiteboard-share lifecycle for the conference view model: starting and
 * stopping shares, reacting to share-state callbacks from _screenShareModel, and resetting the
 * sharing flags the UI binds to. Callbacks enter through ScreenShareInfo, which stops the watchdog
 * timer and dispatches the state to a handler in _screenShareHandler, so
 * InitializescreenShareActions must run before the first callback. StartScreenShareTimer arms that
 * watchdog; if no callback stops it first, its tick stops the share and reports ShareFailed
 * through the same path. Ownership of a whiteboard is decided by comparing ShareParticipantId with
 * CurrentParticipantURI, and several handlers move their work onto the WPF dispatcher when called
 * off the UI thread.
 */
using DorriVo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Connector.Model;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Entities.Ui;
using NORVITRO.Services.Interfaces;
using NORVITRO.ViewModels.Conference;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using GalaSoft.MvvmLight.Views;
using NORVITRO.Core;
using DorriVo.MediaEngine.Conference;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.ModelLayer.Conference;
using DorriVo.ModelLayer.Conference.Interfaces;
using DorriVo.Entities.Messages;
using DorriVo.Entities.ResponseModels;
using DorriVo.Common.Properties;
using NORVITRO.Utilities;
using Telerik.Windows.Controls;
using System.Net;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Web;
using DorriVo.Constant;
using System.Drawing.Imaging;
using static System.Net.WebRequestMethods;
using DorriVo.Services;
using System.Web.UI;
using ContentControl = System.Windows.Controls.ContentControl;
using DorriVo.Entities.RequestModels.Conference;
using LocalWindowModel = Connector.Model.LocalWindowModel;

namespace NORVITRO.ViewModels
{
	public partial class ConferenceViewModel : BaseViewModel, IConferenceViewModel
	{
		private async Task ShowStopShareToast(bool isWhiteboard, bool isScreen, IDorriVoParticipant? hostParticipant = null)
		{
			// The toast appears only when a host participant is passed, override mode is off and
			// the stopped share was a whiteboard or a screen; otherwise the method returns at once
			// without delay.
			if (hostParticipant != null && !IsOverride && (isWhiteboard || isScreen))
			{
				await Task.Delay(1000);
				// The lowercased label goes into the message body, while the title uses the label
				// as stored in resources.
				var name = isWhiteboard ? Resources.strWhiteBoard.ToLower() : Resources.ShareScreenLabel.ToLower();
				var title = isWhiteboard ? string.Format(Resources.lblScreenShareStopped, Resources.strWhiteBoard) : string.Format(Resources.lblScreenShareStopped, Resources.ShareScreenLabel);
				DisplayToastMessage(title, string.Format(Resources.msgHostStoppedShare, hostParticipant.GetName(), name));
			}
		}

		private void StartScreenShareTimer()
		{
			// Stopping any existing timer first also unsubscribes its Tick handler, so repeated
			// starts never leave two watchdogs firing; when AppConfig is null the interval falls
			// back to 20 seconds.
			StopScreenShareTimer();
			_screenShareTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(GlobalInstance.AppConfig?.ScreenShareLoaderInterval ?? 20) };
			_screenShareTimer.Tick += OnScreenShareTimerTick;
			_screenShareTimer.Start();
		}

		private void OnScreenShareTimerTick(Object sender, EventArgs e)
		{
			Logger.Instance.Info(_entityIdentification,"No callback received and screen share timer elapsed");
			StopScreenShareTimer();
			// The stop call is not awaited, and ShareFailed is reported right away;
			// ScreenShareInfo calls StopScreenShareTimer again, which does nothing because the
			// field is already null.
			_ = _screenShareModel.StopScreenShare();
			ScreenShareInfo(ScreenShareState.ShareFailed);
		}
		private void StopScreenShareTimer()
		{
			if (_screenShareTimer != null)
			{
				// Detaching the handler before dropping the reference keeps a stopped timer from
				// calling OnScreenShareTimerTick again.
				_screenShareTimer.Tick -= OnScreenShareTimerTick;
				_screenShareTimer.Stop();
				_screenShareTimer = null;
			}
		}

		private async Task StartWhiteBoardShare()
		{
			// On the UI thread the share starts directly; otherwise it is marshalled with
			// Dispatcher.Invoke, and when App.Current is null neither branch runs anything.
			if (App.Current?.Dispatcher.CheckAccess() ?? false)
			{
				await StartWhiteBoardShareUI();
				return;
			}
			App.Current?.Dispatcher.Invoke(async () =>
			{
				await StartWhiteBoardShareUI();
			});
		}

		private async Task StartWhiteBoardShareUI()
		{
			Logger.Instance.Info(_entityIdentification,"Whiteboard share started.");
			// When another participant is sharing, a group chat message ending in @OVERRIDE is
			// sent with that sharer's ShareParticipantId before this whiteboard starts.
			if (IsRemoteSharingOn())
				SendVidyoGroupChatMessage("KJHEGUYGTUYGJHGBMABJIHJKJANMB@OVERRIDE", DisplayName, ShareParticipantId);
			// A whiteboard owned by someone else is also told to stop through the messenger.
			if (IsWhiteBoardShared && ShareParticipantId != CurrentParticipantURI) MessengerInstance.Send(new NotificationMessageForConference("StopWhiteBoard"));
			// The preparing loader is shown before the share model is asked to start.
			await HandleUIForScreenShare(Resources.PreparingYourWhiteBoard, true);
			await _screenShareModel.StartWhiteBoardShare(CurrentParticipantURI);
			Logger.Instance.Info(_entityIdentification,"Whiteboard share completed.");
		}

		private bool IsRemoteSharingOn()
		{
			// True when the global flag reports remote sharing or when the current whiteboard
			// belongs to another participant.
			return GlobalInstance.RemoteSharingOn || (IsWhiteBoardShared && ShareParticipantId != CurrentParticipantURI);
		}

		private bool IsLocalSharingOn()
		{
			// True for this user's own screen share or this user's own whiteboard.
			return IsScreenShared || (IsWhiteBoardShared && CurrentParticipantURI == ShareParticipantId);
		}

		private async Task StopWhiteBoardShare()
		{
			try
			{
				_screenShareModel.CurrentParticipantUri = CurrentParticipantURI;
				// Only the whiteboard owner calls the stop API; any other participant just runs
				// the WBStopShareSuccess handler locally.
				if (string.Equals(CurrentParticipantURI, ShareParticipantId))
				{
					await _screenShareModel.ShareScreenCheckAPI(ScreenShareCheckAction.Stop,new StopRequestModel()
					{
						IsWhiteBoard = true
					});
				}
				else
				{
					ScreenShareInfo(ScreenShareState.WBStopShareSuccess);
				}
				
			}
			catch (Exception ex)
			{
				// Failures are tracked and logged but not rethrown, so callers always see the task
				// complete.
				GAUtility.TrackGAEvent(GetTrackingWindow, GAConstants.GA_WhiteBoardStop, GAConstants.GA_Failure);
				Logger.Instance.Error(_cvmEntityIdentification, ex);
			}
		}

		public async Task StartRemoteWhiteBoardShare(string participantName = "")
		{
			try
			{
				UiUtility.EdgeBrowserInstalled();
				// Remote whiteboard sharing goes ahead only when GlobalInstance.EdgeBetaAvailable
				// is set; otherwise the Edge installation popup is shown instead.
				if (GlobalInstance.EdgeBetaAvailable)
				{
					ParticipantInfo participantInfo = new()
					{
						ParticipantName = participantName
					};
					await _screenShareModel.StartRemoteWhiteBoardShare(participantInfo);
					Logger.Instance.Info(_entityIdentification,$"Whiteboard share started for user: {participantName}");
					return;
				}

				ShowEdgeInstallationPopup();
			}
			catch (Exception ex)
			{
				Logger.Instance.Error(_entityIdentification, ex);
			}
		}

		private async Task SendStopShareMessage(bool isHostStop, IDorriVoParticipant hostParticipant, bool isSelfStop)
		{
			// The model needs the current URI before ShareScreenCheckAPI runs.
			_screenShareModel.CurrentParticipantUri = CurrentParticipantURI;
			var shareParticipantUri = GetShareParticipantUri();
			if (IsWhiteBoardShared)
			{
				// For the owner of the whiteboard, the host and self-stop details travel in the
				// stop request; a non-owner instead sends a private chat message ending in
				// @STOP_SHARE to the sharer's URI.
				if (string.Equals(CurrentParticipantURI, ShareParticipantId))
				{
                     await _screenShareModel.ShareScreenCheckAPI(ScreenShareCheckAction.Stop,new StopRequestModel
                     { 
						HostName = hostParticipant?.GetName(),
						IsHostStop = isHostStop,
						IsSelfStop = isSelfStop,
						IsWhiteBoard = true
                     });
                }
				else
				{
					SendPrivateChatMessage("KJHEGUYGTUYGJHGBMABJIHJKJANMB@STOP_SHARE", GlobalInstance.UserProfile?._id, shareParticipantUri, null);
				}
				Logger.Instance.Info(_entityIdentification,$"StopWhiteBoardShare - ShareParticipantId: {shareParticipantUri}");
			}
			else
			{
				// A screen share is stopped locally with the override flag and the sharer is also
				// sent the @STOP_SHARE private message.
				await _screenShareModel.StopScreenShare(IsOverride);
				SendPrivateChatMessage("KJHEGUYGTUYGJHGBMABJIHJKJANMB@STOP_SHARE", GlobalInstance.UserProfile?._id, shareParticipantUri, null);
				Logger.Instance.Info(_entityIdentification,$"StopScreenShare - ShareParticipantId: {shareParticipantUri}");
			}
		}

		private string GetShareParticipantUri()
		{
			// Prefers the participantUri of the participant ParticipantMap reports as sharing, and
			// falls back to ShareParticipantId when that lookup yields null.
			return ((DorriVoParticipant?)ParticipantMap.GetSharingScreen().Value)?.participantUri ?? ShareParticipantId;
		}

		private void ClearSelection()
		{
			// Null or empty collections are skipped; the lists are copied with ToList before their
			// items are cleared.
			if (LocalWindows?.Any() ?? false)
				LocalWindows.ToList().ForEach(x => x.IsSelected = false);
			if (LocalMonitors?.Any() ?? false)
				LocalMonitors.ToList().ForEach(x => x.IsSelected = false);
		}
		public void CleanSharingRelated()
		{
			UpdateShareFlag(false, false);
			IsOverride = false;
			ShareScreen = false;
			IsScreenShared = false;
			SmallPipBottomBar = false;
			IsShareStopVisible = false;
			// The model may be null here, so Reset is called conditionally.
			_screenShareModel?.Reset();
			IsShareLabelVisible = false;
			GlobalInstance.SharingOn = false;
			ShareParticipantId = string.Empty;
			ShareParticipantName = string.Empty;
			StopWhiteboardDisplayCallback();
			// Raised last so bindings on IsSharing read the state after every flag has been
			// cleared.
			RaisePropertyChanged(nameof(IsSharing));
		}
		public void InitializescreenShareActions()
		{
			// A state with no entry in this map is only logged by ScreenShareInfo.
			_screenShareHandler = new Dictionary<ScreenShareState, Action<object?>>
			{
				{ ScreenShareState.ShareStopped, ResetOnScreenShareStopped }, { ScreenShareState.ShareSuccess, ScreenShareStateSuccess },
				{ ScreenShareState.ShareFailed, ScreenShareStateFailed }, { ScreenShareState.ShareVideoError, ScreenShareStateVideoError },
				{ ScreenShareState.ShareRejoin, ScreenShareStateShareRejoin }, { ScreenShareState.WBStartShareSuccess, ScreenShareWBStartShareSuccess },
				{ ScreenShareState.WBStopShareSuccess, ScreenShareWBStopShareSuccess }, { ScreenShareState.WBStartShareFailed, ScreenShareWBStartShareFailed },
				{ ScreenShareState.WBStopShareFailed, ScreenShareWBStopShareFailed }
			};
		}
		private void ScreenShareInfo(ScreenShareState screenShareState, dynamic? data = null)
		{
			StopScreenShareTimer();
			Logger.Instance.Info(_entityIdentification,$"Received callback of {screenShareState} from share model");
			if (_screenShareHandler.ContainsKey(screenShareState))
			{
				_screenShareHandler[screenShareState](data);
			}

			// The intermediate flag is true only after ShareVideoError and is cleared by every
			// other state.
			_intermediateShare = screenShareState == ScreenShareState.ShareVideoError;
			RaisePropertyChanged(nameof(IsSharing));
		}
		public void ResetOnScreenShareStopped(object? data)
		{
			// BeginInvoke queues the parameterless async reset and returns without waiting for it.
			App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
			{
				await ResetOnScreenShareStopped();
			}));
		}
		public void ScreenShareStateSuccess(dynamic? data)
		{
			IsScreenShared = true;
			HandleLoader(string.Empty);
			if (App.Current?.Dispatcher.CheckAccess() ?? false)
			{
				SetPipWindow();
			}
			else
			{
				App.Current?.Dispatcher.Invoke(() =>
				{
					SetPipWindow();
				});
			}
			// Other participants learn of the new share through a group chat message ending in
			// @START_SHARE.
			SendVidyoGroupChatMessage("KJHEGUYGTUYGJHGBMABJIHJKJANMB@START_SHARE", DisplayName);
			ParticipantsVM.RefreshParticipantsTimer(true);
			IsWhiteBoardShared = false;
			SetVideoSizeParams();
			DisplayToastMessage(string.Empty, Resources.StartedScreenShare, ToastType.Good);
			// The data object must carry IsScreenShare, which picks between the full-screen and
			// particular-app analytics events.
			GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, data.IsScreenShare ? GAConstants.GA_ShareScreen : GAConstants.GA_ShareScreenParticularApp, GetGASuccessLable);
		}
		public void ScreenShareStateFailed(object? data)
		{
			HandleLoader(string.Empty);
			// A failed start clears all sharing state before the error toast appears.
			CleanSharingRelated();
			ParticipantsVM.RefreshParticipantsTimer(true);
			IsWhiteBoardShared = false;
			SetVideoSizeParams();
            ShareOverrideMessage = Resources.GeneralShareError;
			DisplayToastMessage(string.Empty, ShareOverrideMessage, ToastType.Failure);
		}
		public void ScreenShareStateVideoError(dynamic? data)
		{
			// An ErrorType of 0 leaves the loader and the screen untouched, although
			// ScreenShareInfo still marks the share as intermediate.
			if (data.ErrorType != 0)
			{
				HandleLoader(string.Empty);
				DisplayVideoError(data.ErrorType);
			}
		}
		public void ScreenShareStateShareRejoin(object? data)
		{
			IsWhiteBoardShared = false;
			// A rejoin only rebroadcasts the start message, with no loader, toast or timer
			// changes.
			SendVidyoGroupChatMessage("KJHEGUYGTUYGJHGBMABJIHJKJANMB@START_SHARE", DisplayName);
		}

		public void ScreenShareWBStartShareSuccess(dynamic? data)
		{
			// Same pattern as StartWhiteBoardShare: run inline on the UI thread, otherwise through
			// Dispatcher.Invoke.
			if (App.Current?.Dispatcher.CheckAccess() ?? false)
			{
				HandleWhiteBoardStarted(data);
				return;
			}
			App.Current?.Dispatcher.Invoke(() =>
			{
				HandleWhiteBoardStarted(data);
			});

		}

		public void ScreenShareWBStopShareSuccess(dynamic? data)
		{
			if (App.Current?.Dispatcher.CheckAccess() ?? false)
			{
				HandleWhiteBoardStopped(data!);
				return;
			}
			App.Current?.Dispatcher.Invoke(() =>
			{
				HandleWhiteBoardStopped(data!);
			});
		}

		public void ScreenShareWBStartShareFailed(object? data)
		{
			HandleLoader(string.Empty);
			// Unlike ScreenShareStateFailed, this clears only the share flags through
			// UpdateShareFlag rather than running the full CleanSharingRelated reset.
			UpdateShareFlag(false, false);
			ParticipantsVM.RefreshParticipantsTimer(true);
			DisplayToastMessage(string.Empty, Resources.GeneralWhiteboardShareError, ToastType.Failure);
			GAUtility.TrackGAEvent(GAConstants.GA_InsideCall, GAConstants.GA_ShareWhiteboard, GAConstants.GA_Failure);
		}

		public void ScreenShareWBStopShareFailed(object? data)
		{
			// A failed whiteboard stop queues another StopWhiteBoardShare attempt on the
			// dispatcher without waiting for it.
			App.Current?.Dispatcher.BeginInvoke(new Action(async () =>
			{
				await StopWhiteBoardShare();
			}));
		}
	}
}
