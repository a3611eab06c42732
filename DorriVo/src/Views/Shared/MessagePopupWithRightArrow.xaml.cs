/*
 * Shows a message popup whose text and content width come from two dependency properties. Each
 * change callback copies a non-empty new value into a named child element. Null or empty values
 * are ignored, so the child keeps what it last showed.
 */
using DorriVo.Constant;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NORVITRO.Views.Shared
{
    /// <summary>
    /// Interaction logic for MessagePopupWithRightArrow.xaml
    /// </summary>
    public partial class MessagePopupWithRightArrow : UserControl
    {
        /// <summary>
        /// XAML sets this property through its registered name, ErrorMessageDownArrow, not through
        /// the field name.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty =
          DependencyProperty.Register("ErrorMessageDownArrow", typeof(string), typeof(MessagePopupWithRightArrow),
              new PropertyMetadata(ErrorMessagePropertyChangedCallback));

        public static readonly DependencyProperty GridWidthProperty =
         DependencyProperty.Register("GridWidthDownArrow", typeof(string), typeof(MessagePopupWithRightArrow),
             new PropertyMetadata(GridWidthPropertyChangedCallback));

        public MessagePopupWithRightArrow()
        {
            InitializeComponent();
        }

        public string ErrorMessageDownArrow
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        public string GridWidthDownArrow
        {
            get => (string)GetValue(GridWidthProperty);
            set => SetValue(GridWidthProperty, value);
        }

        private static void GridWidthPropertyChangedCallback
            (DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as MessagePopupWithRightArrow;
            if (control == null) return;
            // A null value returns here before the cast, and an empty string is skipped a line
            // later, so neither clears the width already applied.
            if (eventArgs.NewValue == null) return;
            var newText = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(newText))
            {
                control.SetWidth(newText);
                return;
            }

        }


        private static void ErrorMessagePropertyChangedCallback
            (DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = sender as MessagePopupWithRightArrow;
            if (control == null) return;
            if (eventArgs.NewValue == null) return;
            var newText = (string)eventArgs.NewValue;
            if (!string.IsNullOrEmpty(newText))
            {
                control.SetMessage(newText);
                return;
            }

        }


        internal void SetMessage(string title)
        {
            txtErrorMsg.Text = title;
        }

        private void SetWidth(string width)
        {
            MessageGrid.Width = Convert.ToDouble(width);
        }
    }
}
