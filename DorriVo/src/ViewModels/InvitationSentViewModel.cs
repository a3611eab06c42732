/*
 * View model that holds the invited email address and raises a change notification whenever it is
 * set.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DorriVo.Entities.Messages;
using NORVITRO.ModelLayer.Interfaces;
using NORVITRO.ViewModels.Contacts;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using NORVITRO.Core;
using DorriVo.Common.Properties;
using DorriVo.Common;
using System.Windows;
using DorriVo.Entities;
using DorriVo.Constant;

namespace NORVITRO.ViewModels
{
    public class InvitationSentViewModel : RootViewModel
    {
        private string _inviteEmail;
        public string InviteEmail
        {
            get { return _inviteEmail; }
            set { _inviteEmail = value; RaisePropertyChanged("InviteEmail"); }
        }

        /// <summary>
        /// Only forwards the dialog service to RootViewModel; nothing else is initialised.
        /// </summary>
        public InvitationSentViewModel(IDialogService dialogService) : base(dialogService)
        {
        }
    }
}
