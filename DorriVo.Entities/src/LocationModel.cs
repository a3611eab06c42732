/*
 * Place name and coordinates, all as strings; the file upload and share models use it for location
 * metadata.
 */
namespace DorriVo.Entities
{
    public class LocationModel
    {
        public string location { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string altitude { get; set; }
    }
}
