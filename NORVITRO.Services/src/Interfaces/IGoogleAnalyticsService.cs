/*
 * Sends one analytics event; the model defaults to null.
 */
using DorriVo.Entities;

namespace NORVITRO.Services.Interfaces
{
    public interface IGoogleAnalyticsService
    {
        void GoogleAnalytics(AnalyticsModel model = null);
    }
}
