/*
 * Code-behind that hands the WebCamPreview element to the ConferenceViewModel taken from
 * DataContext once the view loads. Which view model method receives it depends on whether the
 * hosting window is an InCallVirtualBackground. It also shows an image-restrictions tooltip on
 * carousel items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorriVo.Common;
using DorriVo.Entities.Ui;
using NORVITRO.Core;
using NORVITRO.ViewModels;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for InCallVBView.xaml
    /// </summary>
    public partial class InCallVBView : UserControl, IView
    {
        public InCallVBView()
        {
            InitializeComponent();
        }

        private ConferenceViewModel _viewModel => DataContext as ConferenceViewModel;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // In the picture-in-picture background window the preview panel is the one the view
            // model shows while in that mode.
            if (Window.GetWindow(this) is InCallVirtualBackground)
                _viewModel.WebCamPreviewInVBWindow(WebCamPreview);
            else
                _viewModel.WebCamPreviewLoaded(WebCamPreview);
        }

        private void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (sender is Border carousel)
            {
                var tag = carousel.DataContext as BackgroundImageProperties;
                // Only items whose Action equals "Custom" get the restrictions tooltip, and other
                // borders keep whatever tooltip they already had.
                if (tag != null && tag.Action.Equals("Custom"))
                {
                    carousel.ToolTip = DorriVo.Common.Properties.Resources.ImageRestrictionsMsg;
                }
            }

        }
    }
}
