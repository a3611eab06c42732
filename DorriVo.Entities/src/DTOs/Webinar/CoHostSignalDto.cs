/*
 * Carries one co-host flag as a plain auto-property without change notification.
 */
namespace DorriVo.Entities.DTOs.Webinar
{
    public class CoHostSignalDto
    {
        public bool IsCoHost { get; set; }
    }
}
