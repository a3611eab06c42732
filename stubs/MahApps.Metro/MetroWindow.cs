// Stand-in for MahApps.Metro's MetroWindow: a WPF Window that draws its own title bar (title, right-hand
// window commands), whose height, colour and visibility the client sets, and that can be dragged by it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty ShowTitleBarProperty = DependencyProperty.Register(
            nameof(ShowTitleBar), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty TitleBarHeightProperty = DependencyProperty.Register(
            nameof(TitleBarHeight), typeof(int), typeof(MetroWindow), new PropertyMetadata(30));

        public static readonly DependencyProperty WindowTitleBrushProperty = DependencyProperty.Register(
            nameof(WindowTitleBrush), typeof(Brush), typeof(MetroWindow), new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty IsWindowDraggableProperty = DependencyProperty.Register(
            nameof(IsWindowDraggable), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty RightWindowCommandsProperty = DependencyProperty.Register(
            nameof(RightWindowCommands), typeof(WindowCommands), typeof(MetroWindow), new PropertyMetadata(null));

        public MetroWindow()
        {
            // The template is set here as a local value. In WPF a local value outranks a style
            // setter, so a Style that sets Template has no effect on this stub. In MahApps the
            // template comes from the window's style and can be replaced that way.
            Template = CreateTemplate();
        }

        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        public int TitleBarHeight
        {
            get { return (int)GetValue(TitleBarHeightProperty); }
            set { SetValue(TitleBarHeightProperty, value); }
        }

        public Brush WindowTitleBrush
        {
            get { return (Brush)GetValue(WindowTitleBrushProperty); }
            set { SetValue(WindowTitleBrushProperty, value); }
        }

        public bool IsWindowDraggable
        {
            get { return (bool)GetValue(IsWindowDraggableProperty); }
            set { SetValue(IsWindowDraggableProperty, value); }
        }

        public WindowCommands RightWindowCommands
        {
            get { return (WindowCommands)GetValue(RightWindowCommandsProperty); }
            set { SetValue(RightWindowCommandsProperty, value); }
        }

        /// <summary>
        /// Border (window background and border) around a dock panel: the title bar on top (shown
        /// when ShowTitleBar is true, TitleBarHeight high, WindowTitleBrush behind the title and the
        /// right-hand window commands), the window's content below it.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            border.AppendChild(dock);

            var titleBar = new FrameworkElementFactory(typeof(DockPanel));
            titleBar.Name = "PART_TitleBar";
            titleBar.SetValue(DockPanel.DockProperty, Dock.Top);
            titleBar.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(WindowTitleBrushProperty));
            titleBar.SetBinding(HeightProperty, new Binding(nameof(TitleBarHeight)) { RelativeSource = RelativeSource.TemplatedParent });
            titleBar.SetBinding(VisibilityProperty, new Binding(nameof(ShowTitleBar))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            titleBar.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnTitleBarMouseLeftButtonDown));
            dock.AppendChild(titleBar);

            // Only the RightWindowCommands content goes at the right of this title bar. No
            // minimize, maximize/restore or close buttons are drawn, unlike MahApps, whose
            // MetroWindow shows them in its title bar by default.
            var commands = new FrameworkElementFactory(typeof(ContentPresenter));
            commands.SetValue(DockPanel.DockProperty, Dock.Right);
            commands.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(RightWindowCommandsProperty));
            titleBar.AppendChild(commands);

            var title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(TitleProperty));
            title.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            title.SetValue(MarginProperty, new Thickness(8, 0, 8, 0));
            titleBar.AppendChild(title);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            dock.AppendChild(content);

            return new ControlTemplate(typeof(MetroWindow)) { VisualTree = border };
        }

        private static void OnTitleBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var window = GetWindow((DependencyObject)sender) as MetroWindow;
            if (window != null && window.IsWindowDraggable && e.ButtonState == MouseButtonState.Pressed)
            {
                window.DragMove();
            }
        }
    }
}
