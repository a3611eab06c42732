namespace NORVITRO.ModelLayer.Interfaces
{
    using DorriVo.Entities;
    using DorriVo.Entities.DTOs;
    using NORVITRO.Services.Models;
    using System.Threading.Tasks;
    /// <summary>
    /// FavouriteModel Instance
    /// </summary>
    public interface IFavouriteModel
    {
        /// <summary>
        /// LoadFavouriteList
        /// </summary>
        /// <returns></returns>
        Task LoadFavouriteList();

        /// <summary>
        /// CreateFavourite
        /// </summary>
        /// <param name="selectedFavouriteId"></param>
        /// <param name="resourceType"></param>
        /// <param name="eventCategory"></param>
        /// <param name="eventAction"></param>
        /// <returns></returns>
        Task<ServiceResult<FavouriteDto>> CreateFavourite(string selectedFavouriteId, string resourceType, string eventCategory, string eventAction);

        /// <summary>
        /// RemoveFavourite
        /// </summary>
        /// <param name="model"></param>
        /// <param name="eventCategory"></param>
        /// <param name="eventAction"></param>
        /// <returns></returns>
        Task<ServiceResult<bool>> RemoveFavourite(FavouriteDto model, string eventCategory, string eventAction);

        /// <summary>
        /// GetResourceType
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        FavouritesResourceType GetResourceType(FavouriteDto model);

        /// <summary>
        /// Convert Group To Favourite ViewModel
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        FavouriteDto ConvertGroupToFavouriteViewModel(UserGroupModel group);


        /// <summary>
        /// Convert Contact To Favourite ViewModel
        /// </summary>
        /// <param name="contact"></param>
        /// <returns></returns>
        FavouriteDto ConvertContactToFavouriteViewModel(UserNodeModel contact);

        /// <summary>
        /// Convert VC To Favourite ViewModel
        /// </summary>
        /// <param name="vc"></param>
        /// <returns></returns>
        FavouriteDto ConvertVCToFavouriteViewModel(VCRoomNodesModel vc);

        /// <summary>
        /// Starts the favourites load without awaiting it; LoadFavouriteList is the awaitable form
        /// of the same work.
        /// </summary>
        void LoadFavouriteInBackground();
    }
}
