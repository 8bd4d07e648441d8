/*
 * Provides an AvalonEdit editor for JSON with the built-in Json highlighting, line numbers, search
 * and code folding. Foldings are rebuilt from the whole document on every text change. The
 * strategy scans each character, pairs opening and closing brackets with a stack, and gives the
 * resulting regions to the folding manager sorted by start offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Search;

namespace SCADA.CommonCtrl.Editor;

///<summary> 增加Json折叠语法高亮 的 TextEditor</summary>
public class JsonEditor : TextEditor
{
    private FoldingManager foldingManager;
    private JsonFoldingStrategy foldingStrategy;

    public JsonEditor()
    {
        this.ShowLineNumbers = true;
        this.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("Json");
        TextEditorOptions options = new TextEditorOptions();
        options.ShowSpaces = false;
        options.ColumnRulerPosition = 14;

        // The folding manager has to be installed on the TextArea before the first UpdateFoldings
        // call, which needs it as its target.
        this.foldingManager = FoldingManager.Install(this.TextArea);
        this.foldingStrategy = new JsonFoldingStrategy();
        this.foldingStrategy.UpdateFoldings(this.foldingManager, this.Document);
        SearchPanel.Install(this);
    }

    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        // The null-conditional skips the update if text changes before the strategy field has been
        // assigned.
        this.foldingStrategy?.UpdateFoldings(this.foldingManager, this.Document);
    }
}



/// <summary>
/// Json的折叠策略
/// </summary>
public class JsonFoldingStrategy
{
    public void UpdateFoldings(FoldingManager manager, TextDocument document)
    {
        IEnumerable<NewFolding> newFoldings = this.CreateNewFoldings(document, out int firstErrorOffset);
        manager.UpdateFoldings(newFoldings, firstErrorOffset);
    }

    /// <summary>
    /// Pairing is by nesting only, so a '{' closed by ']' still forms a fold. Example: for
    /// {"a":[1,2]} the '[' at offset 5 and the ']' at 9 give the fold 5–10, and the outer braces
    /// give 0–11. A closer with an empty stack is ignored, unclosed openers give no fold, and
    /// firstErrorOffset stays -1.
    /// </summary>
    IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
    {
        firstErrorOffset = -1;
        List<NewFolding> newFolds = new List<NewFolding>();
        Stack<int> startOffsets = new Stack<int>();

        for (int i = 0; i < document.TextLength; i++)
        {
            char c = document.GetCharAt(i);
            if (c == '{' || c == '[')  // Json只需匹配大括号和中括号
            {
                startOffsets.Push(i);
            }
            else if (c == '}' || c == ']') 
            {
                if (startOffsets.Count > 0)
                {
                    int startOffset = startOffsets.Pop();
                    if (startOffset < i)
                    {
                        newFolds.Add(new NewFolding(startOffset, i + 1));
                    }
                }
            }
        }

        // Inner folds close, and are added, before the folds that enclose them; the folding
        // manager expects the list ordered by start offset, so it is sorted here.
        return newFolds.OrderBy(f => f.StartOffset);
    }
}
