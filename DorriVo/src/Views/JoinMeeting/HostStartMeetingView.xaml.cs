/*
 * Code-behind that links the WaitingRoomPreview element to the HostStartMeetingViewModel's webcam
 * preview. It attaches the preview on Loaded and detaches it on Unloaded. Each size change of the
 * host attaches it again and passes the new size. Every handler catches and logs exceptions so
 * that they do not escape the WPF event.
 */
using NORVITRO.Core;
using NORVITRO.ViewModels.JoinMeeting;
using DorriVo.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System;

namespace NORVITRO.Views.JoinMeeting;

/// <summary>
/// Interaction logic for HostStartMeetingView.xaml
/// </summary>
public partial class HostStartMeetingView : UserControl, IView
{
    /// <summary>
    /// One static identity shared by all instances, used only to label this view's log entries.
    /// </summary>
    private static IEntityIdentification _entityIdentification = new EntityIdentification { EntityName = nameof(HostStartMeetingView) };
    private HostStartMeetingViewModel _viewModel => DataContext as HostStartMeetingViewModel;

    public HostStartMeetingView()
    {
        InitializeComponent();

    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            _viewModel.WebCamPreviewLoadedMethod(WaitingRoomPreview);
        }
        catch (Exception ex)
        {
            Logger.Instance.Error(_entityIdentification, ex);
        }

    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        try
        {
            _viewModel.WebCamPreviewUnloadedMethod(this);
        }
        catch (Exception ex)
        {
            Logger.Instance.Error(_entityIdentification, ex);
        }


    }

    private void OnWfHostSizeChanged(object sender, SizeChangedEventArgs e)
    {
        try
        {
            _viewModel.WebCamPreviewLoadedMethod(WaitingRoomPreview);
            // The size is truncated to whole pixels, so 640.7 by 360.2 becomes 640 by 360.
            _viewModel.MaximizeMethod((int)webCamHost.ActualWidth, (int)webCamHost.ActualHeight, true);
        }
        catch (Exception ex)
        {
            Logger.Instance.Error(_entityIdentification, ex);
        }



    }
}
