// Stand-in for Telerik UI for WPF: the rich text editor of the chat box (a WPF RichTextBox whose
// content reads and writes as a RadDocument), its right-click menu, the command hook, the composition
// catalog setting, the UI layers builder and the default bulleted list style the client trims.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.RichTextBoxUI;
using Telerik.Windows.Controls.RichTextBoxUI.Menus;
using Telerik.Windows.Documents.Lists;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.RichTextBoxCommands;
using Telerik.Windows.Documents.UI.Extensibility;
using Telerik.Windows.Documents.UI.Layers;
using WpfParagraph = System.Windows.Documents.Paragraph;
using WpfSpan = System.Windows.Documents.Span;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Only stored in this stub: the editor draws the same whatever builder is set, whereas in
    /// Telerik a custom UILayersBuilder changes the layers the editor draws.
    /// </summary>
    public class RadRichTextBox : System.Windows.Controls.RichTextBox
    {
        public RadRichTextBox()
        {
            ContextMenu = new RichTextBoxUI.ContextMenu();
            CommandManager.AddPreviewExecutedHandler(this, OnPreviewCommandExecuted);
        }

        /// <summary>Raised before the editor runs a command; a handler that sets Cancel stops it.</summary>
        public event EventHandler<CommandExecutingEventArgs> CommandExecuting;

        public UILayersBuilder UILayersBuilder { get; set; }

        /// <summary>The menu shown on right-click instead of the standard one; null shows none.</summary>
        public new IContextMenu ContextMenu { get; set; }

        /// <summary>The editor's content as a document: paragraphs, bullets, bold, italic, underline.</summary>
        public new RadDocument Document
        {
            // Builds a new RadDocument from the WPF blocks on every read, so changes made to the
            // returned paragraphs or spans never reach the editor, whereas Telerik's Document is
            // the model the editor itself shows.
            get
            {
                var document = new RadDocument();
                ReadBlocks(base.Document.Blocks, document, false);
                return document;
            }
            set
            {
                var flowDocument = new FlowDocument();
                List list = null;
                foreach (Documents.Model.Paragraph paragraph in value.Paragraphs)
                {
                    WpfParagraph block = CreateParagraph(paragraph);
                    if (!paragraph.IsBulleted)
                    {
                        list = null;
                        flowDocument.Blocks.Add(block);
                        continue;
                    }
                    if (list == null)
                    {
                        list = new List { MarkerStyle = TextMarkerStyle.Disc };
                        flowDocument.Blocks.Add(list);
                    }
                    list.ListItems.Add(new ListItem(block));
                }
                base.Document = flowDocument;
            }
        }

        protected override void OnContextMenuOpening(System.Windows.Controls.ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);
            ContextMenu?.Show(this);
            e.Handled = true;
        }

        private void OnPreviewCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var args = new CommandExecutingEventArgs(e.Command, e.Parameter);
            CommandExecuting?.Invoke(this, args);
            e.Handled |= args.Cancel;
        }

        private static void ReadBlocks(IEnumerable<Block> blocks, RadDocument document, bool bulleted)
        {
            foreach (Block block in blocks)
            {
                if (block is WpfParagraph wpfParagraph)
                {
                    var paragraph = new Documents.Model.Paragraph { IsBulleted = bulleted };
                    ReadInlines(wpfParagraph.Inlines, paragraph, false);
                    document.Paragraphs.Add(paragraph);
                }
                else if (block is List list)
                {
                    foreach (ListItem item in list.ListItems)
                    {
                        ReadBlocks(item.Blocks, document, true);
                    }
                }
                else if (block is Section section)
                {
                    ReadBlocks(section.Blocks, document, bulleted);
                }
            }
        }

        private static void ReadInlines(InlineCollection inlines, Documents.Model.Paragraph paragraph, bool underlined)
        {
            foreach (Inline inline in inlines)
            {
                bool underline = underlined || inline.TextDecorations.Any(decoration => decoration.Location == TextDecorationLocation.Underline);
                if (inline is Run run)
                {
                    paragraph.Spans.Add(new Documents.Model.Span(run.Text)
                    {
                        IsBold = run.FontWeight.ToOpenTypeWeight() >= FontWeights.SemiBold.ToOpenTypeWeight(),
                        IsItalic = run.FontStyle != FontStyles.Normal,
                        IsUnderlined = underline
                    });
                }
                else if (inline is LineBreak)
                {
                    paragraph.Spans.Add(new Documents.Model.Span("\n"));
                }
                else if (inline is WpfSpan span)
                {
                    ReadInlines(span.Inlines, paragraph, underline);
                }
            }
        }

        private static WpfParagraph CreateParagraph(Documents.Model.Paragraph paragraph)
        {
            var block = new WpfParagraph();
            foreach (Documents.Model.Span span in paragraph.Spans)
            {
                string[] lines = span.Text.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                    {
                        block.Inlines.Add(new LineBreak());
                    }
                    if (lines[i].Length == 0)
                    {
                        continue;
                    }
                    var run = new Run(lines[i]);
                    if (span.IsBold)
                    {
                        run.FontWeight = FontWeights.Bold;
                    }
                    if (span.IsItalic)
                    {
                        run.FontStyle = FontStyles.Italic;
                    }
                    if (span.IsUnderlined)
                    {
                        run.TextDecorations = TextDecorations.Underline;
                    }
                    block.Inlines.Add(run);
                }
            }
            return block;
        }
    }

    /// <summary>
    /// Catalog is only stored and nothing in this stub reads it, whereas Telerik composes the
    /// editors' format providers and UI parts from the catalog that is set.
    /// </summary>
    public static class RadCompositionInitializer
    {
        /// <summary>The parts (format providers, menus) the editors may be composed of.</summary>
        public static ComposablePartCatalog Catalog { get; set; }
    }
}

namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    public class CommandExecutingEventArgs : EventArgs
    {
        public CommandExecutingEventArgs(ICommand command, object commandParameter)
        {
            Command = command;
            CommandParameter = commandParameter;
        }

        public ICommand Command { get; }

        public object CommandParameter { get; }

        public bool Cancel { get; set; }
    }
}

namespace Telerik.Windows.Documents.UI.Extensibility
{
    /// <summary>A menu the rich text box shows on right-click.</summary>
    public interface IContextMenu
    {
        void Show(Telerik.Windows.Controls.RadRichTextBox owner);
    }
}

namespace Telerik.Windows.Documents.UI.Layers
{
    /// <summary>Builds the layers the editor draws its content in; the stand-in editor draws as a WPF RichTextBox.</summary>
    public class UILayersBuilder
    {
    }
}

namespace Telerik.Windows.Documents.Lists
{
    /// <summary>
    /// Carries no bullet, indent or formatting settings, unlike Telerik's ListLevelStyle, which
    /// defines them for its level.
    /// </summary>
    public class ListLevelStyle
    {
    }

    public class ListStyle
    {
        public List<ListLevelStyle> Levels { get; } = new List<ListLevelStyle>();
    }

    public static class DefaultListStyles
    {
        /// <summary>The bulleted list style, one level per indent step (nine).</summary>
        public static ListStyle Bulleted { get; } = CreateBulleted();

        private static ListStyle CreateBulleted()
        {
            var style = new ListStyle();
            for (int level = 0; level < 9; level++)
            {
                style.Levels.Add(new ListLevelStyle());
            }
            return style;
        }
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    /// <summary>
    /// The rich text box's right-click menu: clipboard commands and text editing commands, in groups.
    /// Showing lets handlers remove groups before the menu opens.
    /// </summary>
    public class ContextMenu : IContextMenu
    {
        public event EventHandler<ContextMenuEventArgs> Showing;

        /// <summary>
        /// Builds only cut, copy, paste and select all, in two groups, whereas Telerik's menu also
        /// offers groups such as spell checking, hyperlink and table commands.
        /// </summary>
        public void Show(RadRichTextBox owner)
        {
            var groups = new ContextMenuGroupCollection
            {
                CreateGroup(ContextMenuGroupType.ClipboardCommands, owner, ApplicationCommands.Cut, ApplicationCommands.Copy, ApplicationCommands.Paste),
                CreateGroup(ContextMenuGroupType.TextEditCommands, owner, ApplicationCommands.SelectAll)
            };
            Showing?.Invoke(this, new ContextMenuEventArgs(groups));

            var menu = new System.Windows.Controls.ContextMenu { PlacementTarget = owner };
            foreach (ContextMenuGroup group in groups)
            {
                if (menu.Items.Count > 0)
                {
                    menu.Items.Add(new System.Windows.Controls.Separator());
                }
                foreach (System.Windows.Controls.MenuItem item in group)
                {
                    menu.Items.Add(item);
                }
            }
            menu.IsOpen = menu.Items.Count > 0;
        }

        private static ContextMenuGroup CreateGroup(ContextMenuGroupType type, RadRichTextBox owner, params RoutedUICommand[] commands)
        {
            var group = new ContextMenuGroup(type);
            foreach (RoutedUICommand command in commands)
            {
                group.Add(new System.Windows.Controls.MenuItem { Command = command, CommandTarget = owner, Header = command.Text });
            }
            return group;
        }
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI.Menus
{
    public enum ContextMenuGroupType
    {
        ClipboardCommands,
        TextEditCommands
    }

    public class ContextMenuGroup : Collection<System.Windows.Controls.MenuItem>
    {
        public ContextMenuGroup(ContextMenuGroupType type)
        {
            Type = type;
        }

        public ContextMenuGroupType Type { get; }
    }

    public class ContextMenuGroupCollection : Collection<ContextMenuGroup>
    {
    }

    public class ContextMenuEventArgs : EventArgs
    {
        public ContextMenuEventArgs(ContextMenuGroupCollection contextMenuGroupCollection)
        {
            ContextMenuGroupCollection = contextMenuGroupCollection;
        }

        public ContextMenuGroupCollection ContextMenuGroupCollection { get; }
    }
}

namespace Telerik.Windows.Controls.RichTextBoxUI
{
    public class StylePropertyChangedEventArgs<T> : EventArgs
    {
        public StylePropertyChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; }
    }
}
