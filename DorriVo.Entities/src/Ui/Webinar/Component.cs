/*
 * Pairs a content string with a type string, both null initially.
 */
namespace DorriVo.Entities.Ui.Webinar
{
    public class Component
    {
        public string content { get; set; }
        public string type { get; set; }
    }
}
