/*
 * Request to delete one stored object by key, with the owner id, a request hash and the current
 * time.
 */
namespace DorriVo.Entities
{
    public class FileDeleteModel
    {
        public string ObjectKey { get; set; }
        public string DorriVoId { get; set; }
        public string RequestHash { get; set; }
        public long CurrentTime { get; set; }
    }
}
