/*
 * One node of MyTreeView: its name, icon, check and expand state, children, and the command run
 * when it is clicked. Setting FilterString hides the nodes whose name and children's names do not
 * contain it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// Each state setter below calls OnPropertyChanged, so bound views follow those changes. Name,
    /// Icon, Tag, the two commands and Children are plain auto-properties, so changing them after
    /// binding is not announced.
    /// </summary>
    public class MyTreeModel : ObservableObject
    {
        private bool isChecked, isExpanded, isFocused, isEnable = true, canChecked = true;
        private Visibility visibility = Visibility.Visible;
        private string filterString;

        public string Name { get; set; }
        public object Icon { get; set; }
        public object Tag { get; set; }
        public ICommand ClickCommand { get; set; }
        public ICommand DoubleClickCommand { get; set; }
        public List<MyTreeModel> Children { get; set; } = new List<MyTreeModel>();

        public bool IsChecked { get => isChecked; set { isChecked = value; OnPropertyChanged(); } }
        public bool CanChecked { get => canChecked; set { canChecked = value; OnPropertyChanged(); } }
        public bool IsExpanded { get => isExpanded; set { isExpanded = value; OnPropertyChanged(); } }
        public bool IsFocused { get => isFocused; set { isFocused = value; OnPropertyChanged(); } }
        public bool IsEnable { get => isEnable; set { isEnable = value; OnPropertyChanged(); } }
        public Visibility Visibility { get => visibility; set { visibility = value; OnPropertyChanged(); } }

        public string FilterString
        {
            get => filterString;
            // Children are filtered first, so their Visibility is current when the Any test runs.
            // For example, with filter "ab", a node "root" whose child is "xab" stays visible
            // through that child, even though its own name lacks "ab".
            set
            {
                filterString = value;
                foreach (var child in Children)
                    child.FilterString = value;
                // A null or empty filter shows every node. string.Contains is ordinal and
                // case-sensitive, so "AB" does not match "ab"; a null Name is treated as "".
                bool match = string.IsNullOrEmpty(value) || (Name ?? "").Contains(value) || Children.Any(c => c.Visibility == Visibility.Visible);
                Visibility = match ? Visibility.Visible : Visibility.Collapsed;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Recurses through the whole subtree but leaves this node's own IsChecked untouched.
        /// CanChecked is not consulted, so nodes marked unchangeable are set too.
        /// </summary>
        public void SetChildrenChecked(bool isChecked)
        {
            foreach (var child in Children)
            {
                child.IsChecked = isChecked;
                child.SetChildrenChecked(isChecked);
            }
        }

        /// <summary>
        /// As with SetChildrenChecked, the whole subtree changes but this node keeps its own
        /// IsExpanded.
        /// </summary>
        public void SetChildrenExpanded(bool isExpanded)
        {
            foreach (var child in Children)
            {
                child.IsExpanded = isExpanded;
                child.SetChildrenExpanded(isExpanded);
            }
        }
    }
}
