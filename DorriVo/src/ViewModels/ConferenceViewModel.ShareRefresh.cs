/*
 * Sets the screen-share banner and re-runs sharing from a participants response after a refresh or
 * reconnect. UpdateShareScreenLabel hides the banner when there is no participant list. Otherwise
 * it resets the share flag and, if an update is needed, restarts the share for the first sharing
 * participant. It then sets the label text, sharer id, layout and banner. RefreshWhiteBoardShare
 * sends a reconnect refresh message when the current user is the sharer, and otherwise restarts
 * the remote whiteboard view.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels.Conference;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Models;
using DorriVo.ModelLayer;
using DorriVo.Services;
using NORVITRO.Services;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Views;
using NORVITRO.Views.Conference;
using Telerik.Windows.Controls;
using TaltalixCalendar;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : Core.BaseViewModel, IConferenceViewModel
    {
        /// <summary>
        /// Exceptions are logged and swallowed, so callers never see a failure from this method.
        /// </summary>
        private async Task UpdateShareScreenLabel(ServiceResult<DorriVoParticipants> serviceResult, bool isReconnect)
        {
            try
            {
                var participants = serviceResult?.Data?.participants;

                if (participants == null)
                {
                    // A null result, null Data or null participants all reach here; the banner is
                    // hidden with stop and label both false and an empty name.
                    ShowShareLabels(new ShareLabel() { stop = false, label = false, userName = string.Empty });
                    Logger.Instance.Info(_entityIdentification, "Participants list is null, disable screen-share label");
                    return;
                }

                // Runs before IsScreenShareUpdateRequired, so that check sees whatever state the
                // reset leaves.
                ResetShareFlagOnReconnect(isReconnect, participants, serviceResult.Data.whiteboardshared);

                if (IsScreenShareUpdateRequired(isReconnect, participants))
                {
                    Logger.Instance.Info(_entityIdentification, $"ParticipantName Empty  {string.IsNullOrEmpty(ShareParticipantName)}");
                    // Only the first sharer is used; when nobody shares this is null, and the
                    // null-conditional accesses below yield a null id and name.
                    var sharingParticipant = participants.FirstOrDefault(x => x.isSharingScreen);
                    await RestartScreenShare(sharingParticipant, isReconnect);
                    // Own URI gives the plain share label; any other gives the formatted view
                    // label with the sharer's name, for example the name "Ann" placed into
                    // ShareViewLabel.
                    ShareLabel = string.Equals(sharingParticipant?.participantUri, CurrentParticipantURI)
                    ? Resources.ShareLabel
                    : string.Format(Resources.ShareViewLabel, sharingParticipant?.participantName);
                    ShareParticipantId = sharingParticipant?.participantId;
                    UpdateLayout(ShareParticipantId, CustomLayoutUpdateType.stopwhiteboardshare);
                    // isWhiteBoard is true only when whiteboardshared is exactly true; false or a
                    // null Data gives false.
                    ShowShareLabels(new ShareLabel() { stop = true, label = true, userName = sharingParticipant?.participantName, isWhiteBoard = serviceResult?.Data?.whiteboardshared == true });
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Error(_entityIdentification, e);
            }
        }

        private async Task RefreshWhiteBoardShare(ServiceResult<DorriVoParticipants> serviceResult)
        {
            // A null Data, null list or no sharer makes this id null.
            var sharingParticipantId = serviceResult.Data?.participants?.FirstOrDefault(x => x.isSharingScreen)?.participantId;

            if (sharingParticipantId == CurrentParticipantId)
            {
                // When the current user is the sharer, a refresh message flagged as reconnecting
                // is broadcast instead of starting a remote view.
                Messenger.Default.Send(new WhiteboardRefreshModel() { IsReconneting = true });
            }
            else
            {
                await StartRemoteWhiteBoardShare(string.Empty);
            }
        }
    }
}
