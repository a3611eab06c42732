/*
 * Code-behind that only loads its XAML through InitializeComponent; beyond being typed as IView,
 * the view adds no logic of its own.
 */
#region

using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DorriVo.Common;
using DorriVo.Constant;
using DorriVo.Entities;
using DorriVo.MediaEngine;
using DorriVo.Services;
using NORVITRO.Core;
using Telerik.Windows.Controls;

#endregion

namespace NORVITRO.Views.Webinar
{
    /// <summary>
    ///     Interaction logic for EventRecordingListView.xaml
    /// </summary>
    public partial class EventRecordingListView : IView
    {
        public EventRecordingListView()
        {
            InitializeComponent();
        }
    }
}
