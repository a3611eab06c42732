/*
 * Pairs a user id with a makeCoHost flag as plain auto-properties.
 */
namespace DorriVo.Entities.DTOs.Conference
{
    public class CoHostDto
    {
        public string userId { get; set; }
        public bool makeCoHost { get; set; }
    }
}
