/*
 * Reply carrying a single flag: whether the checked user has isOTT set.
 */
namespace DorriVo.Entities.ResponseModels
{
    public class OttUserCheckResponseModel
    {
        public bool isOTT { get; set; }
    }
}
