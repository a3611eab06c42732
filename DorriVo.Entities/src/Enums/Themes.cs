/*
 * Theme choices, each with a resource path in its Description attribute; SCIAssets holds a folder
 * path fragment rather than a XAML file.
 */
namespace DorriVo.Entities.Enums
{
    public enum Themes
    {
        [System.ComponentModel.Description("Styles/Themes/DefaultTheme.xaml")]
        Default,

        [System.ComponentModel.Description("Styles/Themes/SCITheme.xaml")]
        SCI,

        [System.ComponentModel.Description(";component/Assets/Themes/SCI/")]
        SCIAssets
    }
}
