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
using DorriVo.Common.Extensions;
using DorriVo.Common.Properties;
using DorriVo.Common.Settings;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.Enums;
using DorriVo.Entities.Messages;
using DorriVo.Entities.RequestModels.Conference;
using DorriVo.Entities.ResponseModels;
using DorriVo.Entities.Ui;
using DorriVo.Entities.Ui.Conference;
using DorriVo.Entities.Ui.Dialogs.Conference;
using DorriVo.Entities.Ui.Scheduling;
using DorriVo.MediaEngine;
using DorriVo.MediaEngine.Interfaces;
using DorriVo.MediaEngine.Models;
using DorriVo.ModelLayer;
using DorriVo.Services;
using NORVITRO.Core.Audios;
using NORVITRO.Core.BizWrappers;
using NORVITRO.Core.CalendarBotLogic;
using NORVITRO.Core.Interfaces;
using NORVITRO.Core.Webview;
using NORVITRO.Services;
using NORVITRO.Services.CommunicationService;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Services.WSEngine;
using NORVITRO.Services.WSEngine.WSModels.Messaging;
using NORVITRO.Services.WSEngine.WSParticipants;
using NORVITRO.Views;
using NORVITRO.Views.Conference;
using NORVITRO.Views.Conference.HostControls;
using NORVITRO.Views.Conference.SubControls;
using NORVITRO.Views.Conference.SubControls.FileUpload;
using NORVITRO.Views.Conference.Whiteboard;
using NORVITRO.Views.Dialogs;
using Telerik.Windows.Controls;
using static DorriVo.Entities.Enums.EnumMethods;
using TaltalixCalendar;
using BugSplatDotNet;
using DorriVo.Services.ShareViewer;
using DorriVo.Common.KeyValueStorage;
using NORVITRO.Helpers.TaltalixEngageFeature;
using AxWMPLib;
using DorriVo.Common.ScreenSharing;
using DorriVo.Entities.Models.TaltalixEngage.Polls;

namespace NORVITRO.ViewModels
{
    public partial class ConferenceViewModel : Core.BaseViewModel, IConferenceViewModel
    {
        /// <summary>
        /// After a reconnect the local sharer republishes its own whiteboard through a message,
        /// while any other participant restarts remote viewing.
        /// </summary>
        private async Task RefreshWhiteBoardShare(ServiceResult<DorriVoParticipants> serviceResult)
        {
            // A null list or no sharer yields a null id, which only matches when
            // CurrentParticipantId is also null.
            var sharingParticipantId = serviceResult.Data?.participants?.FirstOrDefault(x => x.isSharingScreen)?.participantId;

            if (sharingParticipantId == CurrentParticipantId)
            {
                Messenger.Default.Send(new WhiteboardRefreshModel() { IsReconneting = true });
            }
            else
            {
                await StartRemoteWhiteBoardShare(string.Empty);
            }
        }
    }
}
