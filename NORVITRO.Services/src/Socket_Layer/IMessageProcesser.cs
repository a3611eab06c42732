/*
 * Declares processing a raw string message and broadcasting a list of user presence statuses.
 */
using System.Collections.Generic;
using DorriVo.Entities.ResponseModels;

namespace NORVITRO.Services.Socket_Layer
{
    public interface IMessageProcesser
    {
        void Process(string message);
        void BroadcastPresenceStatus(List<ResponseUserStatus> userStatuses);
    }
}
