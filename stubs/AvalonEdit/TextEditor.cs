// Stand-in for AvalonEdit (ICSharpCode.AvalonEdit): a text editor control over a TextDocument, with
// the highlighting, folding and search entry points that 002_SCADACommonCtrl calls. It keeps the
// text and the settings, and shows and edits the text in a plain TextBox (Themes/Generic.xaml); it
// draws no highlighting, folds nothing and shows no search panel.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace ICSharpCode.AvalonEdit
{
    /// <summary>Its template's TextBox binds to Text, which is announced on every change of the document.</summary>
    public class TextEditor : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Unlike AvalonEdit, Document here is get-only, so a document cannot be swapped in.
        /// </summary>
        public static readonly DependencyProperty ShowLineNumbersProperty =
            DependencyProperty.Register("ShowLineNumbers", typeof(bool), typeof(TextEditor), new PropertyMetadata(false));
        public static readonly DependencyProperty WordWrapProperty =
            DependencyProperty.Register("WordWrap", typeof(bool), typeof(TextEditor), new PropertyMetadata(false));
        public static readonly DependencyProperty SyntaxHighlightingProperty =
            DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));

        static TextEditor() { DefaultStyleKeyProperty.OverrideMetadata(typeof(TextEditor), new FrameworkPropertyMetadata(typeof(TextEditor))); }

        public TextEditor()
        {
            TextArea = new TextArea { Document = Document };
            Document.TextChanged += (s, e) => { OnTextChanged(e); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text))); };
        }

        public TextDocument Document { get; } = new TextDocument();
        public TextArea TextArea { get; }
        public TextEditorOptions Options { get; set; } = new TextEditorOptions();

        public bool ShowLineNumbers { get => (bool)GetValue(ShowLineNumbersProperty); set => SetValue(ShowLineNumbersProperty, value); }
        public bool WordWrap { get => (bool)GetValue(WordWrapProperty); set => SetValue(WordWrapProperty, value); }
        public IHighlightingDefinition SyntaxHighlighting { get => (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); set => SetValue(SyntaxHighlightingProperty, value); }

        public string Text { get => Document.Text; set => Document.Text = value; }
        public int LineCount => Document.LineCount;

        public event EventHandler TextChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public void AppendText(string textData) => Document.Text += textData;

        protected virtual void OnTextChanged(EventArgs e) => TextChanged?.Invoke(this, e);
    }

    public class TextEditorOptions
    {
        public bool ShowSpaces { get; set; }
        public int ColumnRulerPosition { get; set; } = 80;
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    public class TextArea : Control
    {
        public TextDocument Document { get; set; }
    }
}

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        private string text = "";

        public string Text
        {
            get => text;
            // Null becomes an empty text here, whereas AvalonEdit's TextDocument throws
            // ArgumentNullException.
            set { text = value ?? ""; TextChanged?.Invoke(this, EventArgs.Empty); }
        }

        public int TextLength => text.Length;
        /// <summary>
        /// Only '\n' separates lines here, so text using bare '\r' counts as one line. AvalonEdit
        /// also treats "\r" and "\r\n" as line breaks.
        /// </summary>
        public int LineCount => text.Split('\n').Length;
        public char GetCharAt(int offset) => text[offset];

        public event EventHandler TextChanged;
    }
}

namespace ICSharpCode.AvalonEdit.Folding
{
    public class NewFolding
    {
        public NewFolding(int start, int end) { StartOffset = start; EndOffset = end; }
        public int StartOffset { get; set; }
        public int EndOffset { get; set; }
    }

    public class FoldingManager
    {
        public List<NewFolding> Foldings { get; } = new List<NewFolding>();

        /// <summary>
        /// The text area is ignored and nothing is drawn, unlike AvalonEdit, which attaches folding
        /// to the given area.
        /// </summary>
        public static FoldingManager Install(TextArea textArea) => new FoldingManager();

        /// <summary>
        /// firstErrorOffset is ignored and the list is replaced without AvalonEdit's check that
        /// foldings are sorted by start offset.
        /// </summary>
        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            Foldings.Clear();
            Foldings.AddRange(newFoldings);
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> byName = new Dictionary<string, IHighlightingDefinition>();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
            => name != null && byName.TryGetValue(name, out var d) ? d : null;

        /// <summary>
        /// The extensions are ignored here, so only lookup by name works, unlike AvalonEdit, which
        /// also maps them.
        /// </summary>
        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting)
            => byName[name] = highlighting;
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        private class Definition : IHighlightingDefinition
        {
            public string Name { get; set; }
        }

        /// <summary>Reads the name of an .xshd definition; its rules are not kept.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            reader.MoveToContent();
            return new Definition { Name = reader.GetAttribute("name") };
        }
    }
}

namespace ICSharpCode.AvalonEdit.Search
{
    public class SearchPanel : Control
    {
        public static SearchPanel Install(TextEditor editor) => new SearchPanel();
    }
}
