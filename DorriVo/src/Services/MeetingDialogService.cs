using NORVITRO.Core;
using NORVITRO.Services.Interfaces;

namespace NORVITRO.Services
{
    /// <summary>
    /// Meeting Dialog Service
    /// </summary>
    public class MeetingDialogService : DialogService, IMeetingDialogService
    {
    }
}
