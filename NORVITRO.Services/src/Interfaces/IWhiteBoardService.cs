/*
 * Declares starting a whiteboard for a participant URI and reading its details, both returning
 * WhiteBoardResponse results.
 */
using System.Threading.Tasks;
using DorriVo.Entities.ResponseModels;
using NORVITRO.Services.Models;

namespace NORVITRO.Services.Interfaces
{
    public interface IWhiteBoardService
    {
        Task<ServiceResult<WhiteBoardResponse>> Start(string participantUri);

        Task<ServiceResult<WhiteBoardResponse>> GetDetails();
    }
}
