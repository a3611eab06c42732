/*
 * Base WPF user control with shared handlers for tooltip placement, button-driven context menus
 * and a text length warning. The click and mouse-down handlers all end in OpenContextMenu, which
 * anchors the element's context menu on it, may take a placement from the menu's Tag, opens or
 * closes it and records the outcome in IsOpenContext. The close and uncheck handlers reset that
 * flag, so the next press opens the menu again. Failures in tooltip and menu handling are logged,
 * not thrown. The IView DataContext maps directly onto the WPF DataContext.
 */
#nullable enable
using DorriVo.Common;
using DorriVo.Common.Properties;
using NORVITRO.Core;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NORVITRO.ViewModels
{
    public class UIBaseControl : UserControl, IView
    {
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification() { EntityName = nameof(UIBaseControl) };

        /// <summary>
        /// Whether this control's menu was last left open; the mouse-down handler uses it to
        /// toggle.
        /// </summary>
        protected bool IsOpenContext;

        public void ToolTipOpenedHandler(object? sender, RoutedEventArgs? e)
        {
            try
            {
                if (sender is ToolTip toolTip)
                {
                    UIElement uiElement = toolTip.PlacementTarget;
                    // A point 5 pixels right of the target's origin, in tooltip coordinates; a
                    // positive Y means the target sits below the tooltip's top, so the placement
                    // is switched to Top.
                    Point point = uiElement.TranslatePoint(new Point(5, 0), toolTip);
                    if (point.Y > 0)
                    {
                        toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                    }
                    // Tag carries the horizontal offset for the tooltip's style to read, e.g. X =
                    // 40 gives Thickness(40, -1.5, 0, -1.5).
                    toolTip.Tag = new Thickness(point.X, -1.5, 0, -1.5);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError(_entityIdentification, ex.ToString(), nameof(ToolTipOpenedHandler));
            }
        }

        public virtual void OnContextMenuClick(object? sender, MouseButtonEventArgs? e)
        {
            // Only the left button opens the menu; marking the event handled stops it routing
            // further.
            if (e?.ChangedButton == MouseButton.Left)
            {
                OnButtonMenuClick(sender);
                e.Handled = true;
            }
        }

        public virtual void OnClick(object? sender, RoutedEventArgs? e)
        {
            OnButtonMenuClick(sender);
        }

        private void OnButtonMenuClick(object? sender)
        {
            OpenContextMenu(sender as FrameworkElement, true);
        }

        public System.Windows.Controls.Primitives.PlacementMode GetEnumValue(string enumString)
        {
            try
            {
                // Enum.Parse needs a member name with exact casing, such as "Bottom"; numeric
                // strings also parse.
                return (System.Windows.Controls.Primitives.PlacementMode)Enum.Parse(typeof(System.Windows.Controls.Primitives.PlacementMode), enumString);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "Failed to read MenuDropAlignment registry", ex, nameof(GetEnumValue));
            }

            // Reached only after a parse failure, giving MousePoint as the fallback placement.
            return System.Windows.Controls.Primitives.PlacementMode.MousePoint;
        }

        protected virtual void OnContextMenuClosed(object? sender, RoutedEventArgs? e)
        {
            IsOpenContext = false;
        }
        protected virtual void OnPreviewMouseDownContextMenu(object? sender, MouseButtonEventArgs? e)
        {
            if (e?.ChangedButton == MouseButton.Left)
            {
                // Passing the inverse of the flag makes repeated left presses alternate between
                // opening and closing.
                OpenContextMenu(sender as FrameworkElement, !IsOpenContext);
                e.Handled = true;
            }
        }
       
        protected void OnToggleButtonUnchecked(object? sender, RoutedEventArgs? e)
        {
            IsOpenContext = false;
        }
        private void OpenContextMenu(FrameworkElement? frameworkElement, bool isOpen)
        {
            try
            {
                // A null element or a missing ContextMenu raises here and ends in the log entry
                // below.
                frameworkElement.ContextMenu.PlacementTarget = frameworkElement;

                // The Tag placement applies only when MenuPositionValue is 1; otherwise the menu
                // keeps the Placement it already has.
                if (BaseGlobalVariables.Instance.MenuPositionValue == 1 && frameworkElement.ContextMenu.Tag != null)
                {
                    frameworkElement.ContextMenu.Placement = GetEnumValue(frameworkElement.ContextMenu.Tag.ToString());
                }
                frameworkElement.ContextMenu.IsOpen = isOpen;
                // Reads IsOpen back rather than using isOpen, so the flag follows the menu's real
                // state.
                IsOpenContext = frameworkElement.ContextMenu.IsOpen;
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(_entityIdentification, "OpenContextMenu", ex, nameof(OpenContextMenu));
            }
        }

        public void OnTextInputValidation(object? sender, TextCompositionEventArgs? e)
        {
            if (DataContext is RootViewModel rootViewModel)
            {
                if (e?.Source is TextBox textBox)
                {
                    // Warns when the box is already full, e.g. MaxLength 10 with 10 characters
                    // typed; a MaxLength of 0 means no limit and is skipped.
                    if (textBox.MaxLength > 0 && textBox.Text?.Length == textBox.MaxLength)
                    {
                        rootViewModel.DialogService.ShowOkDialog(string.Format(DorriVo.Common.Properties.Resources.msgMaxLengthLimit, textBox.MaxLength), DorriVo.Common.Properties.Resources.GeneralErrorMessage, true, "");
                    }
                }
            }
        }

        /// <summary>
        /// Explicit implementation so callers holding an IView reach the WPF DataContext.
        /// </summary>
        object? IView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }
    }
}
