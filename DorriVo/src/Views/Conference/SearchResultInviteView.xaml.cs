/*
 * Debounces the invite search box and bolds matching text in participant rows. Each key release
 * restarts a 500 ms Windows Forms timer, and its tick copies the box text into
 * ParticipantsViewModel.UserSearchText, then stops the timer. FindDataGridSearchedItem walks the
 * visual tree, and inside DataGridRows HighlightText rebuilds TextBlocks named tbName so that
 * matches of the search text become bold runs. Preview text input is filtered through
 * CustomValidation before it reaches the box.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DorriVo.Common;
using DorriVo.Common.Properties;
using NORVITRO.ViewModels.Conference;

namespace NORVITRO.Views.Conference
{
    /// <summary>
    /// Interaction logic for SearchResultInviteView.xaml
    /// </summary>
    public partial class SearchResultInviteView : ViewModels.UIBaseControl
    {
        /// <summary>
        /// Identity passed to Logger for errors in this class.
        /// </summary>
        private static IEntityIdentification entityIdentification = new EntityIdentification
        { EntityName = "SearchResultInviteView" };

        /// <summary>
        /// A Windows Forms timer raises Tick through the message loop of the thread that created
        /// it, here the UI thread, so the tick can read controls and DataContext directly.
        /// </summary>
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        public SearchResultInviteView()
        {
            InitializeComponent();
            timer.Interval = (500);
            timer.Tick += new EventHandler(Timer_Tick);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Direct cast; a DataContext of another type throws here, and no try catches it.
            ParticipantsViewModel vm = (ParticipantsViewModel)DataContext;

            // The property is assigned only when the text differs, avoiding redundant setter
            // calls.
            if (vm.UserSearchText != txtInviteSearch.Text)
            {
                vm.UserSearchText = this.txtInviteSearch.Text;
            }
            timer.Stop();
        }

        #region Private
        /// <summary>
        /// Example: typing a, n, n quickly restarts the timer three times, so one tick fires 500 ms
        /// after the last key and sends "ann".
        /// </summary>
        private void OnInviteSearchKeyUp(object sender, KeyEventArgs e)
        {
            timer.Stop();
            timer.Start();
            e.Handled = true;
        }

        public void FindDataGridSearchedItem(DependencyObject obj)
        {
            try
            {
                // Recurses into every child. When obj is a DataGridRow, HighlightText is called on
                // it inside the loop, once per child index.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                {
                    if (obj is DataGridRow)
                    {
                        HighlightText(obj);
                    }
                    FindDataGridSearchedItem(VisualTreeHelper.GetChild(obj, i));

                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex);
            }
        }

        private void HighlightText(object itx)
        {
            try
            {
                if (itx != null)
                {
                    if (itx is TextBlock)
                    {
                        // The capturing group makes Regex.Split keep the matched parts in its
                        // result, and IgnoreCase lets "an" match "An".
                        Regex regex = new Regex("(" + txtInviteSearch.Text + ")",
                                                                RegexOptions.IgnoreCase);

                        TextBlock tb = itx as TextBlock;
                        ParseTextBlockWithValidation(txtInviteSearch, regex, ref tb);
                    }
                    else
                    {
                        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(itx as DependencyObject); i++)
                        {
                            HighlightText(VisualTreeHelper.GetChild(itx as DependencyObject, i));
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(entityIdentification, ex, "HighlightText");
            }
        }

        /// <summary>
        /// Input for which IsValidSearchText returns true is marked handled and so never reaches
        /// the box.
        /// </summary>
        private void OnInviteSearchPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (CustomValidation.IsValidSearchText(e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only TextBlocks named tbName are rewritten. An empty search puts back the text as one
        /// plain inline, dropping earlier bold runs.
        /// </summary>
        private void ParseTextBlockWithValidation(TextBox txtInviteSearch, Regex regex, ref TextBlock tb)
        {
            if (tb.Name == "tbName")
            {
                if (txtInviteSearch.Text.Length == 0)
                {
                    var originalText = tb.Text;
                    tb.Inlines.Clear();
                    tb.Inlines.Add(originalText);
                }
                else
                {
                    var substrings = regex.Split(tb.Text);
                    tb.Inlines.Clear();
                    UpdateTextBlockItem(substrings, regex, ref tb);
                }

            }
        }

        /// <summary>
        /// Example: "Annabel" split on "(an)" gives "", "An" and "nabel". Only "An" matches again,
        /// so it becomes a bold, size 18, black Run, and the other pieces are added as plain text.
        /// </summary>
        private void UpdateTextBlockItem(string[] substrings, Regex regex, ref TextBlock tb)
        {
            foreach (var item in substrings)
            {
                if (regex.Match(item).Success)
                {
                    Run highlightedText = new Run(item);
                    highlightedText.FontWeight = FontWeights.Bold;
                    highlightedText.FontSize = 18;
                    highlightedText.Foreground = Brushes.Black;
                    tb.Inlines.Add(highlightedText);
                }
                else
                {
                    tb.Inlines.Add(item);
                }
            }
        }
        #endregion
    }
}
