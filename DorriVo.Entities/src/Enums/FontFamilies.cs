/*
 * Font choices, each tagged with a XAML resource dictionary path in its Description attribute.
 */
namespace DorriVo.Entities.Enums
{
    public enum FontFamilies
    {
        [System.ComponentModel.Description("Styles/Fonts/DefaultFonts/DefaultFonts.xaml")]
        DefaultFont,

        [System.ComponentModel.Description("Styles/Fonts/GujaratiFonts/GujaratiFonts.xaml")]
        GujaratiFont
    }
}
