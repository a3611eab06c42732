/*
 * Declares the video conference room contract: loading rooms in the background or by search
 * string, paging more rooms, inviting a room through a dialog service, and resetting state. It
 * also exposes a list-update event, a total count and a more-available flag.
 */
using DorriVo.Common;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.RequestModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace NORVITRO.ModelLayer.Interfaces
{
    /// <summary>
    /// VCModel Instance
    /// </summary>
    public interface IVCModel
    {
        event LoadVcsCompleted VcsListUpdateEvent;
        int AllVcsCount { get; }
        bool IsMoreVcRoomAvailable { get; }

        void LoadVCsInBackground();
        Task<ObservableCollection<VcRoomNodesDto>> LoadVCRooms(string searchString = null);

        Task<bool> InviteVC(VCInviteDtl vCInviteDtl, NORVITRO.Services.Interfaces.IDialogService _dialogService);
        void ResetValues();
        /// <summary>
        /// page defaults to 0. Returns a List, whereas LoadVCRooms returns an ObservableCollection.
        /// </summary>
        Task<List<VcRoomNodesDto>> GetMoreVcRoomFromNodeAPI(int page = 0);
    }
}
