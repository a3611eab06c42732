/*
 * Adds, removes and lists favourites.
 */
using DorriVo.Entities.DTOs;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IFavouriteService
    {
        Task<ServiceResult<bool>> RemoveFavourite(FavouriteDto model, string eventCategory, string eventAction);

        Task<ServiceResult<AllFavouritesResponceViewModel>> GetAllFavouriteDetails(string eventCategory, string eventAction);

        Task<ServiceResult<FavouriteDto>> CreateFavouriteAPI(string selectedFavouriteId, string resourceType, string eventCategory, string eventAction);

        /// <summary>
        /// The only synchronous member; it takes the same FavouriteDto that RemoveFavourite uses.
        /// </summary>
        string GetResourceType(FavouriteDto model);
    }
}
