/*
 * Holds one SourceURL string; nothing here checks its format.
 */
namespace DorriVo.Entities.Ui.Login
{
    public class SamlViewDto
    {
        public string SourceURL { get; set; }
    }
}
