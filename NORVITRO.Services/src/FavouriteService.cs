/*
 * Manages a user's favourites on a remote API through IRestClient by listing them all, adding one
 * and removing one. Each endpoint is Constants.BaseEndPoint plus Constants.FavouriteEndPoint,
 * followed by either the list endpoint or a resource-type segment. RemoveFavourite derives that
 * segment itself with GetResourceType from the DTO's flags, while CreateFavouriteAPI takes it from
 * the caller. Results come back as ServiceResult values, with failures and caught exceptions
 * flagged through HasError and logged through the shared Logger singleton.
 */
using DorriVo.Common;
using DorriVo.Common.Properties;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.Entities.DTOs;
using DorriVo.Entities.RequestModels;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Interfaces;
using NORVITRO.Services.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace NORVITRO.Services
{
    public class FavouriteService : IFavouriteService
    {
        /// <summary>
        /// rest client
        /// </summary>
        protected readonly IRestClient client;

        /// <summary>
        /// Entity Identification
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification
        {
            EntityName = nameof(FavouriteService)
        };


        /// <summary>
        /// The client is stored as given and used by all three request methods.
        /// </summary>
        public FavouriteService(IRestClient restClient)
        {
            this.client = restClient;
        }
        
        /// <summary>
        /// All Fav Lists
        /// </summary>
        public async Task<ServiceResult<AllFavouritesResponceViewModel>> GetAllFavouriteDetails(string eventCategory, string eventAction)
        {
            // Data stays at its default until an OK response is deserialized, so a failed call
            // returns no data.
            var serviceResult = new ServiceResult<AllFavouritesResponceViewModel>();
            Logger.Instance.Info(entityIdentification, "Started", false, nameof(GetAllFavouriteDetails));
            string uri = string.Empty;
            try
            {
                uri = Constants.BaseEndPoint + Constants.FavouriteEndPoint + Constants.GetAllFavouritesEndPoint;
                // Fixed event name strings are sent here instead of eventCategory and eventAction;
                // those two parameters reach only the error log in the catch block.
                var response = await client.GetAsync(uri, "GetFavouriteDetailsFromNodeAPI", "GetFavouriteDetailsFromNodeAPI");
                // Success requires a non-null response that is both a success code and exactly 200
                // OK.
                if (response != null && (response?.IsSuccessStatusCode ?? false) && response?.StatusCode == HttpStatusCode.OK)
                {
                    var responseString = JsonConvert.DeserializeObject<AllFavouritesResponceViewModel>(await response.Content?.ReadAsStringAsync());
                    serviceResult.Data = responseString;
                }
                else
                {
                    var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    serviceResult.HasError = true;
                    serviceResult.Message = errorMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification,eventCategory,eventAction,ex,uri,nameof(GetAllFavouriteDetails));
                serviceResult.HasError = true;
                serviceResult.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(entityIdentification, "Ended", false, nameof(GetAllFavouriteDetails));
            return serviceResult;
        }
        
        /// <summary>
        /// Remove Fav.
        /// </summary>
        public async Task<ServiceResult<bool>> RemoveFavourite(FavouriteDto model, string eventCategory, string eventAction)
        {

            var serviceResult = new ServiceResult<bool>
            {
                Data = true
            };
            Logger.Instance.Info(entityIdentification, "Start", false, nameof(RemoveFavourite));
            try
            {
                // The favourite is identified by the DTO's FabId, sent as resourceId in the DELETE
                // body. A null model throws here, and the catch block handles it.
                JObject requestObject = new JObject(new JProperty("resourceId", model.FabId));
                // The resource type becomes the last URI segment, so the DELETE goes to a
                // type-specific path.
                var resourceType = GetResourceType(model);
                string uri = Constants.BaseEndPoint + Constants.FavouriteEndPoint + resourceType;
                var removeFavouriteJsonContent = new StringContent(requestObject.ToString(), Encoding.UTF8, "application/json");
                // The JSON is passed both as a string and as content so that the DELETE request
                // carries a body.
                var response = await client.DeleteAsync(uri, requestObject.ToString(), eventCategory, eventAction, removeFavouriteJsonContent);
                if (response != null && (response?.IsSuccessStatusCode ?? false) && response?.StatusCode == HttpStatusCode.OK)
                {
                    serviceResult.Data = true;
                }
                else
                {
                    // A non-OK response only sets HasError; unlike the other methods, no error
                    // message is read from the body.
                    serviceResult.HasError = true;
                }
                Logger.Instance.Info(entityIdentification, "End", false, nameof(RemoveFavourite));
                // This method returns from inside both try and catch, so its End log entry is
                // written only on the non-exception path.
                return serviceResult;
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(entityIdentification, "Error", false, nameof(RemoveFavourite));
                Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, null, nameof(RemoveFavourite));
                serviceResult.HasError = true;
                serviceResult.Message = Resources.GeneralErrorMsg;
                return serviceResult;
            }
        }

        /// <summary>
        /// Checks the flags in a fixed order and returns the first match as a lower-cased enum
        /// name, with SingleCall winning over IsVCRoom, which wins over IsGroupCall. A model with
        /// both IsVCRoom and IsGroupCall set yields "vcroom", and one with no flag set yields
        /// "unknown".
        /// </summary>
        public string GetResourceType(FavouriteDto model)
        {
            if (model.SingleCall)
            {
                return FavouritesResourceType.singleCall.ToString().ToLower();
            }
            if (model.IsVCRoom)
            {
                return FavouritesResourceType.vcRoom.ToString().ToLower();
            }
            if (model.IsGroupCall)
            {
                return FavouritesResourceType.groupCall.ToString().ToLower();
            }
            else
            {
                return FavouritesResourceType.unKnown.ToString().ToLower();
            }
        }

        /// <summary>
        /// Create Fav. calls
        /// </summary>
        public async Task<ServiceResult<FavouriteDto>> CreateFavouriteAPI(string selectedFavouriteId, string resourceType,string eventCategory, string eventAction)
        {
            // Data starts as an empty FavouriteDto and is replaced only by the deserialized body
            // of a 200 response.
            var serviceResult = new ServiceResult<FavouriteDto>
            {
                Data = new FavouriteDto()
            };
            try
            {
                Logger.Instance.Info(entityIdentification, "FavouriteService  CreateFavouriteAPI Start", false, nameof(CreateFavouriteAPI));
                // The new favourite's id is sent as resourceId, the same body shape that
                // RemoveFavourite sends.
                JObject requestObject = new JObject(new JProperty("resourceId", selectedFavouriteId));

                var addFav = new StringContent(requestObject.ToString(), Encoding.UTF8, "application/json");
                // resourceType is appended to the favourite path as given, the same path shape
                // that RemoveFavourite builds from GetResourceType.
                var response = await client.PostAsync(uri: Constants.BaseEndPoint + Constants.FavouriteEndPoint + resourceType, stringContent: addFav, requestData: requestObject.ToString(), eventCategory: eventCategory, eventAction: eventAction);
                // Only status 200 counts as success; any other code, including other 2xx codes,
                // takes the error branch.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    var responesBody = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<FavouriteDto>(responesBody);

                    serviceResult.Data = result;
                }
                else
                {
                    var errorMessage = CommonUtility.GetErrorMessage(response != null ? await response?.Content?.ReadAsStringAsync() : string.Empty);
                    serviceResult.HasError = true;
                    serviceResult.Message = errorMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Info(entityIdentification, "FavouriteService  CreateFavouriteAPI Error", false, nameof(CreateFavouriteAPI));
                Logger.Instance.Error(entityIdentification, eventCategory, eventAction, ex, null, nameof(CreateFavouriteAPI));
                serviceResult.HasError = true;
                serviceResult.Message = Resources.GeneralErrorMsg;
            }
            Logger.Instance.Info(entityIdentification, "FavouriteService  CreateFavouriteAPI End", false, nameof(CreateFavouriteAPI));
            return serviceResult;
        }
    }
}
