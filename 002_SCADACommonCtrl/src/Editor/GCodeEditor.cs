/*
 * Provides an AvalonEdit text editor set up for G-code. At construction it loads a highlighting
 * definition from an embedded .xshd resource, sets a monospaced font, line numbers and no word
 * wrap, and then installs the search panel. The loading and styling live in an extension method,
 * so any TextEditor can use them. Load failures are shown to the user in an error message box and
 * are not passed on to the caller.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Search;

namespace SCADA.CommonCtrl.Editor
{

    /// <summary>
    /// 增加G代码高亮的TextEditor
    /// </summary>
    public class GCodeEditor : TextEditor
    {
        /// <summary>
        /// In design mode the constructor returns before touching embedded resources, so the
        /// designer shows a plain editor.
        /// </summary>
        public GCodeEditor() : base()
        {
            //不使用XAML SyntaxHighlighting 会设计时报错
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            GCodeHighlightingHelper.ApplyGCodeHighlighting(this); // 应用G代码高亮

            SearchPanel.Install(this); // 安装搜索面板

        }       
    }

    
    public static class GCodeHighlightingHelper
    {
        
        public static void ApplyGCodeHighlighting(this TextEditor editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException(nameof(editor));
            }

            try
            {
                // H1. 定义资源路径（必须与「xshd 文件实际命名空间」一致）
                var assembly = Assembly.GetExecutingAssembly();
                // If this name does not match an embedded resource, GetManifestResourceStream
                // returns null and the FileNotFoundException below is raised; the catch turns it
                // into a message box.
                var resourcePath = "SCADA.CommonCtrl.Editor.GCode.xshd"; 

                // H2. 从嵌入资源读取 xshd 流
                using (var stream = assembly.GetManifestResourceStream(resourcePath))
                {
                    if (stream == null)
                    {
                        throw new FileNotFoundException(
                            $"未找到GCode.xshd资源文件，请检查生成操作是否为“嵌入的资源”", resourcePath);
                    }

                    // H3. 加载高亮定义
                    using (var reader = XmlReader.Create(stream))
                    {
                        var highlighting = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                        editor.SyntaxHighlighting = highlighting;
                    }
                }

                // H4. 基础UI配置
                editor.FontFamily = new FontFamily("Consolas"); // 代码常用等宽字体
                // These settings come after the highlighting load, so a failed load also skips
                // them and leaves the editor with its default font and no line numbers.
                editor.FontSize = 14; // 字体大小
                editor.ShowLineNumbers = true; // 显示行号
                editor.WordWrap = false; // 关掉自动换行
            }
            catch (Exception ex)
            {
                // Every failure ends here, including a missing resource or a malformed XSHD, and
                // the editor is still usable without highlighting.
                MessageBox.Show($"加载G代码高亮失败：{ex.Message}", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
