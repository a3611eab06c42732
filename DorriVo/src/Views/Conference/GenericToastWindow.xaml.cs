using System.Windows;

namespace NORVITRO.Views.Conference;

/// <summary>
/// Interaction logic for GenericToastWindow.xaml
/// </summary>
public partial class GenericToastWindow : Window
{
    public GenericToastWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Can be assigned only from within this assembly.
    /// </summary>
    public ulong WindowID { get; internal set; }
}
