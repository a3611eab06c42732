/*
 * Sends one ElkLogs record to a logging server; there is nothing to await.
 */
using DorriVo.Entities.Messages;

namespace NORVITRO.Services.Interfaces
{
    public interface IElkLoggingService
    {
        void SendLoggingDataToServer(ElkLogs elkLogData);
    }
}
