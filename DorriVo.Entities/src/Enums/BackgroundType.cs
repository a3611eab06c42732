/*
 * Background choices: none, a blur, or an image.
 */
namespace DorriVo.Entities.Enums
{
    public enum BackgroundType
    {
        None,
        Blur,
        Image
    }
}
