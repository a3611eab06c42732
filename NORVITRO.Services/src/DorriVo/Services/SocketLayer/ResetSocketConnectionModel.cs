/*
 * Wraps one ISocketService, fixed at construction and exposed read-only as NewSocketService.
 */
using NORVITRO.Services.Interfaces;

namespace DorriVo.Services.SocketLayer
{
    public class ResetSocketConnectionModel
    {
        public ISocketService NewSocketService { get; }

        public ResetSocketConnectionModel(ISocketService socketService)
        {
            NewSocketService = socketService;
        }
    }
}
