/*
 * A view typed as IView that exposes three styling dependency properties: a border brush, a button
 * brush and a border thickness. Each has a default and no change callback, so a new value affects
 * the display only where the markup reads it.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DorriVo.Common;
using DorriVo.Constant;
using NORVITRO.Core;

#endregion


namespace NORVITRO.Views.Webinar
{
    /// <summary>
    ///     Interaction logic for ThemeView.xaml
    /// </summary>
    public partial class ThemeView : IView
    {
        public ThemeView()
        {
            InitializeComponent();
        }

        #region Dependency Properties

        public static readonly DependencyProperty BorderBackgroundProperty =
            DependencyProperty.Register(
                $"{nameof(BorderBackground)}",
                typeof(SolidColorBrush),
                typeof(ThemeView),
                new PropertyMetadata(new SolidColorBrush(Colors.LightBlue))
            );
        
        public static readonly DependencyProperty ButtonBackgroundProperty =
            DependencyProperty.Register(
                $"{nameof(ButtonBackground)}",
                typeof(SolidColorBrush),
                typeof(ThemeView),
                new PropertyMetadata(new SolidColorBrush(Colors.LightPink))
            );
        
        public static readonly DependencyProperty CustomBorderThicknessProperty =
            DependencyProperty.Register(
                $"{nameof(CustomBorderThickness)}",
                typeof(Thickness),
                typeof(ThemeView),
            new PropertyMetadata(new Thickness(15,10,15,10))
            );

        #endregion Dependency Properties

        /// <summary>
        /// Typed as SolidColorBrush, so gradient or other brush kinds cannot be assigned.
        /// </summary>
        public SolidColorBrush BorderBackground
        {
            get => (SolidColorBrush)GetValue(BorderBackgroundProperty);
            set => SetValue(BorderBackgroundProperty, value);
        }

        public SolidColorBrush ButtonBackground
        {
            get => (SolidColorBrush)GetValue(ButtonBackgroundProperty);
            set => SetValue(ButtonBackgroundProperty, value);
        }

        public Thickness CustomBorderThickness
        {
            get => (Thickness)GetValue(CustomBorderThicknessProperty);
            set => SetValue(CustomBorderThicknessProperty, value);
        }
    }
}
