/*
 * Hosts a Telerik rich text box (textChat) for chat input and narrows what it offers. The
 * constructor first limits the composition catalog and format providers to HTML and plain text,
 * then builds the XAML, then replaces the UI layer builder, hooks the context menu and cuts the
 * default bulleted list style down to one level. The context menu handler keeps only clipboard
 * groups. The other handlers push editor state into the ChatBaseViewModel held in DataContext: the
 * bullet toggle sets IsBullets, and typed text closes the participant drop-down.
 */
#region Using Directives

using DorriVo.Common;
using NORVITRO.Core;
using NORVITRO.ViewModels.Chat;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders;
using Telerik.Windows.Documents.FormatProviders.Html;
using Telerik.Windows.Documents.FormatProviders.Txt;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Documents.UI.Extensibility;

#endregion

namespace NORVITRO.Views.Shared
{
    /// <summary>
    /// Interaction logic for DorriVoTextFormatter.xaml
    /// </summary>
    public partial class DorriVoTextFormatter : UserControl, IView
    {
        private static IEntityIdentification _entityIdentification = new EntityIdentification()
        {
            EntityName = "DorriVoTextFormatter"
        };

        #region Constructor

        public DorriVoTextFormatter()
        {
            // PreInit runs before InitializeComponent so the catalog and format providers it sets
            // are already in place when the XAML creates textChat.
            PreInit();
            InitializeComponent();
            this.Init();
            
        }

        private void Init()
        {
            // Any failure here is logged and swallowed, so the control is still built but may keep
            // the default menu or list levels.
            try
            {
                this.textChat.UILayersBuilder = new Telerik.Windows.Documents.UI.Layers.UILayersBuilder();

                // The cast below throws if the menu is of another type, and the catch turns that
                // into a log entry. When it succeeds, the Showing handler trims the menu groups
                // each time the menu opens.
                if (this.textChat.ContextMenu != null)
                {
                    var contextMenu = (Telerik.Windows.Controls.RichTextBoxUI.ContextMenu)this.textChat.ContextMenu;
                    contextMenu.Showing += OnContextMenuShowing;
                }
                SetListStyleLevels();
            }
            catch (Exception Ex)
            {
                DorriVo.Common.Logger.Instance.Error(_entityIdentification, Ex, "Init");
            }
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        /// <summary>
        /// Removes levels from the last index down to index 1, leaving only level 0. Walking
        /// backwards keeps the remaining indexes valid while items are removed. With 9 levels, the
        /// loop removes indexes 8 to 1 and one level is left. A style with zero or one level is
        /// left as it is.
        /// </summary>
        private void SetListStyleLevels()
        {
            var listStyle = Telerik.Windows.Documents.Lists.DefaultListStyles.Bulleted;
            if (listStyle != null && listStyle.Levels != null && listStyle.Levels.Count > 0)
            {
                var levelsCount = listStyle.Levels.Count;
                if (levelsCount > 1)
                {
                    for (int i = levelsCount - 1; i > 0; i--)
                    {
                        listStyle.Levels.RemoveAt(i);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Keeps only the ClipboardCommands groups. Groups to drop are first gathered into a
        /// separate collection and removed afterwards, because removing from
        /// e.ContextMenuGroupCollection while enumerating it is not allowed.
        /// </summary>
        private void OnContextMenuShowing(object sender, Telerik.Windows.Controls.RichTextBoxUI.Menus.ContextMenuEventArgs e)
        {
            if (e.ContextMenuGroupCollection != null && e.ContextMenuGroupCollection.Count > 0)
            {
                var contextMenuItemsToRemove = new Telerik.Windows.Controls.RichTextBoxUI.Menus.ContextMenuGroupCollection();

                foreach (var contextMenuGroup in e.ContextMenuGroupCollection)
                {
                    if (contextMenuGroup.Type != Telerik.Windows.Controls.RichTextBoxUI.Menus.ContextMenuGroupType.ClipboardCommands)
                    {
                        contextMenuItemsToRemove.Add(contextMenuGroup);
                    }
                }

                if (contextMenuItemsToRemove.Count > 0)
                {
                    foreach (var contextMenuGroup in contextMenuItemsToRemove)
                    {
                        e.ContextMenuGroupCollection.Remove(contextMenuGroup);
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// The TypeCatalog limits Telerik's composition to the HTML and text providers and the
        /// context menu. Turning off automatic loading means the format providers come from the two
        /// explicit registrations below rather than from discovery.
        /// </summary>
        private void PreInit()
        {
            RadCompositionInitializer.Catalog = new TypeCatalog(typeof(HtmlFormatProvider), typeof(TxtFormatProvider), typeof(Telerik.Windows.Controls.RichTextBoxUI.ContextMenu));

            DocumentFormatProvidersManager.AutomaticallyLoadFormatProviders = false;
            DocumentFormatProvidersManager.RegisterFormatProvider(new HtmlFormatProvider());
            DocumentFormatProvidersManager.RegisterFormatProvider(new TxtFormatProvider());
        }

        /// <summary>
        /// Copies the toggle's new value into the view model's IsBullets. Nothing happens when
        /// DataContext is not a ChatBaseViewModel or has no DorriVoTextFormatterViewModel.
        /// </summary>
        private void OnTextToggleStateChanged(object sender, StylePropertyChangedEventArgs<bool> e)
        {
            if (this.DataContext is ChatBaseViewModel)
            {

                ChatBaseViewModel chatBaseViewModel = this.DataContext as ChatBaseViewModel;

                if (chatBaseViewModel != null && chatBaseViewModel.DorriVoTextFormatterViewModel != null)
                {
                    chatBaseViewModel.DorriVoTextFormatterViewModel.IsBullets = e.NewValue;
                }
            }

        }

        #endregion

        #region UI Element Events

        private void OnDropMethod(object sender, DragEventArgs e)
        {
            bool isFile = e.Data.GetDataPresent(DataFormats.FileDrop);
        }

        /// <summary>
        /// Any typed text closes the participant drop-down before the input is passed on to the
        /// base UserControl handling.
        /// </summary>
        private void OnChatPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var chatBaseViewmodel = this.DataContext as ChatBaseViewModel;
            if (chatBaseViewmodel != null)
            {
                chatBaseViewmodel.IsParticipantDropDownOpen = false;
            }
            base.OnPreviewTextInput(e);
        }

        #endregion

        #region IView

        /// <summary>
        /// Explicit IView implementation that forwards to the control's own DataContext, so a value
        /// set through IView reaches the bindings and the handlers above.
        /// </summary>
        object IView.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }

        #endregion
    }
}
