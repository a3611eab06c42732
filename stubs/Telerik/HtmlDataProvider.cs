// Stand-in for Telerik UI for WPF: the data provider that binds a rich text box's content, as
// HTML, to a string property. Edits in the box are exported to Html; a new Html value from the
// binding is imported into the box.
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Documents.FormatProviders.Html
{
    public class HtmlDataProvider : FrameworkElement
    {
        public static readonly DependencyProperty RichTextBoxProperty = DependencyProperty.Register(
            nameof(RichTextBox), typeof(RadRichTextBox), typeof(HtmlDataProvider), new PropertyMetadata(null, OnRichTextBoxChanged));

        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register(
            nameof(Html), typeof(string), typeof(HtmlDataProvider),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHtmlChanged));

        public static readonly DependencyProperty FormatProviderProperty = DependencyProperty.Register(
            nameof(FormatProvider), typeof(HtmlFormatProvider), typeof(HtmlDataProvider), new PropertyMetadata(null));

        private bool _exporting;

        public RadRichTextBox RichTextBox
        {
            get => (RadRichTextBox)GetValue(RichTextBoxProperty);
            set => SetValue(RichTextBoxProperty, value);
        }

        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        public HtmlFormatProvider FormatProvider
        {
            get => (HtmlFormatProvider)GetValue(FormatProviderProperty);
            set => SetValue(FormatProviderProperty, value);
        }

        private HtmlFormatProvider Provider => FormatProvider ?? new HtmlFormatProvider();

        private static void OnRichTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var provider = (HtmlDataProvider)d;
            if (e.OldValue is RadRichTextBox old)
            {
                old.TextChanged -= provider.OnTextChanged;
            }
            if (e.NewValue is RadRichTextBox box)
            {
                box.TextChanged += provider.OnTextChanged;
                provider.Import();
            }
        }

        private static void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var provider = (HtmlDataProvider)d;
            if (!provider._exporting)
            {
                provider.Import();
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _exporting = true;
            try
            {
                Html = Provider.Export(RichTextBox.Document);
            }
            finally
            {
                _exporting = false;
            }
        }

        private void Import()
        {
            if (RichTextBox == null)
            {
                return;
            }
            RichTextBox.TextChanged -= OnTextChanged;
            RichTextBox.Document = Provider.Import(Html ?? string.Empty);
            RichTextBox.TextChanged += OnTextChanged;
        }
    }
}
