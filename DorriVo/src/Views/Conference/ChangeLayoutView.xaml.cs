/*
 * Code-behind for a user control marked with IView; its constructor only loads the XAML content
 * and adds nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using DorriVo.Common;
using NORVITRO.Core;
using NORVITRO.ViewModels;

namespace NORVITRO.Views.Conference;

/// <summary>
/// Interaction logic for ChangeLayoutView.xaml
/// </summary>
public partial class ChangeLayoutView : UserControl, IView
{
    public ChangeLayoutView()
    {
        InitializeComponent();
    }
}
