/*
 * Declares listing, removing and creating favourites, as FavouriteService implements them, with
 * outcomes returned as ServiceResult values.
 */
using DorriVo.Entities.DTOs;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IFavouriteService
    {
        Task<ServiceResult<AllFavouritesResponceViewModel>> GetAllFavouriteDetails(string eventCategory, string eventAction);

        /// <summary>
        /// The model's flags choose the resource type used in the removal path.
        /// </summary>
        Task<ServiceResult<bool>> RemoveFavourite(FavouriteDto model, string eventCategory, string eventAction);

        Task<ServiceResult<FavouriteDto>> CreateFavouriteAPI(string selectedFavouriteId, string resourceType, string eventCategory, string eventAction);
    }
}
