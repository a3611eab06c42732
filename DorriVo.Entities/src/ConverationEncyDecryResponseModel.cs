/*
 * Holds two strings, text and mode, with no logic or defaults.
 */
namespace DorriVo.Entities
{
    public class ConverationEncyDecryResponseModel
    {
        public string text { get; set; }
        public string mode { get; set; }
    }
}
