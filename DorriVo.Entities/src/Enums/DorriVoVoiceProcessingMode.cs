/*
 * Voice processing modes numbered 0 to 2, with Default at 0.
 */
namespace DorriVo.Entities.Enums
{
    public enum DorriVoVoiceProcessingMode
    {
        DorriVoVoiceprocessingmodeDefault = 0,
        DorriVoVoiceprocessingmodeVidyo,
        DorriVoVoiceprocessingmodePlatform
    }
}
