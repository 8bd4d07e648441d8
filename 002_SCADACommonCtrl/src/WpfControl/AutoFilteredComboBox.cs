/*
 * An editable combo box that filters its items as the user types and selects an item once the
 * typed text exactly matches it. For collection views that can filter, a predicate compares each
 * item with FilterString, which RefreshFilter sets and uppercases before refreshing the view. For
 * a DataView source, RefreshFilter selects a row by exact match through DataTable.Select and
 * otherwise narrows the view with a LIKE RowFilter, escaping the typed text. RefreshFilter runs
 * after every text change and every time the drop-down opens, and reopens the drop-down while the
 * text box has focus.
 */
using SCADA.CommonLib.Helper;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
namespace SCADA.CommonCtrl.WpfControl
{
    public class AutoFilteredComboBox : ComboBox
    {
        /// <summary>
        /// A one-shot timer: AutoReset is set to false in OnApplyTemplate, and its Elapsed handler
        /// runs RefreshFilter on the UI thread.
        /// </summary>
        System.Timers.Timer refreshTm = new System.Timers.Timer(200);
        public AutoFilteredComboBox()
        {
            RegisterIsCaseSensitiveChangeNotification();
            // Editing must be on for the template to provide PART_EditableTextBox, which
            // OnApplyTemplate casts and hooks.
            this.IsEditable = true;
            // The style is a resource reference, so "MetroComboBox" is resolved from the resources
            // in scope and follows later changes to them.
            this.SetResourceReference(FrameworkElement.StyleProperty, "MetroComboBox");
        }


        [Description("The way the combo box treats the case sensitivity of typed text."),
        Category("AutoFiltered ComboBox"), DefaultValue(true)]
        public bool IsCaseSensitive
        {
            get { return (bool)this.GetValue(IsCaseSensitiveProperty); }
            set { this.SetValue(IsCaseSensitiveProperty, value); }
        }
        /// <summary>
        /// 过滤后的字符
        /// </summary>
        public string FilterString { get; set; }
        protected virtual void OnIsCaseSensitiveChanged(object sender, EventArgs e)
        {
            // Turns off the built-in TextSearch so it does not auto-complete the typed text, then
            // refilters.
            if (IsCaseSensitive)
                IsTextSearchEnabled = false;
            this.RefreshFilter();
        }
        /// <summary>
        /// Defaults to false. The dependency property has no change callback, so changes are
        /// observed through the descriptor below.
        /// </summary>
        public static readonly DependencyProperty IsCaseSensitiveProperty = DependencyProperty.Register("IsCaseSensitive", typeof(bool), typeof(AutoFilteredComboBox), new UIPropertyMetadata(false));

        private void RegisterIsCaseSensitiveChangeNotification()
        {
            DependencyPropertyDescriptor dpDescriptor = DependencyPropertyDescriptor.FromProperty(IsCaseSensitiveProperty, typeof(AutoFilteredComboBox));
            // Subscribes this instance to value changes of IsCaseSensitive, which calls
            // OnIsCaseSensitiveChanged on every change.
            dpDescriptor.AddValueChanged(this, new EventHandler(OnIsCaseSensitiveChanged));
            this.Unloaded += (s, e) => dpDescriptor.RemoveValueChanged(this, new EventHandler(OnIsCaseSensitiveChanged));
            this.Loaded += (s, e) =>
            {
                dpDescriptor.RemoveValueChanged(this, new EventHandler(OnIsCaseSensitiveChanged));
                dpDescriptor.AddValueChanged(this, new EventHandler(OnIsCaseSensitiveChanged));
            };
        }	// Sets how the combo box behaves with regards to its Focus.

        [Description("The way the combo box behaves when it receives focus."),
        Category("AutoFiltered ComboBox"), DefaultValue(true)]
        public bool DropDownOnFocus
        {
            get { return (bool)this.GetValue(DropDownOnFocusProperty); }
            set { this.SetValue(DropDownOnFocusProperty, value); }
        }
        /// <summary>
        /// Defaults to true, which makes OnGotFocus open the list whenever ItemsSource is set.
        /// </summary>
        public static readonly DependencyProperty DropDownOnFocusProperty = DependencyProperty.Register("DropDownOnFocus", typeof(bool), typeof(AutoFilteredComboBox), new UIPropertyMetadata(true));
        /// <summary>
        /// 当控件应用模版后
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            EditableTextBox = (TextBox)this.Template.FindName("PART_EditableTextBox", this);
            // The text box from the template drives filtering; OnApplyTemplate throws if the
            // template lacks PART_EditableTextBox.
            EditableTextBox.TextChanged += new TextChangedEventHandler(EditableTextBox_TextChanged);
            refreshTm.AutoReset = false;
            refreshTm.Elapsed += RefreshTm_Elapsed;
            EditableTextBox.PreviewKeyDown += EditableTextBox_KeyDown;
            this.DropDownOpened += AutoFilteredComboBox_DropDownOpened;
        }

        private void AutoFilteredComboBox_DropDownOpened(object sender, EventArgs e)
        {
            RefreshFilter();
        }

        /// <summary>
        /// 当输入框按下按键时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditableTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                // Backspace drops the current selection before the key edits the text, so matching
                // starts again from the shortened text.
                this.SelectedIndex = -1;
            }
        }

        private void RefreshTm_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, and RefreshFilter
            // touches selection and items, so it is marshalled to the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                RefreshFilter();
            });
        }

        private void EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshFilter();
        }


        protected TextBox EditableTextBox { get; set; }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);	// Check to see if the ItemsSource has items and that configuration is set to DropDown on Focus.
            if (this.ItemsSource != null && DropDownOnFocus)
            {
                IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// The filterString argument is not read. The text box's current Text is always used.
        /// </summary>
        private void RefreshFilter(string filterString = null)
        {
            // For a DataView source this raw text is used as-is; only the filterable-view branch
            // uppercases it.
            FilterString = Text;
            if (this.ItemsSource == null) return;
            var collectionView = CollectionViewSource.GetDefaultView(this.ItemsSource);
            if (collectionView.CanFilter)
            {
                object selectItem = null;
                // Probes for a first item only, so an empty source skips the exact-match scan but
                // still refreshes.
                foreach (var r in this.ItemsSource)
                {
                    selectItem = r;
                    break;
                }
                if (selectItem != null)
                {
                    FilterString = FilterString.ToUpper();
                    foreach (var r in this.ItemsSource)
                    {
                        // Display and value texts are read through GetValueByPath. Both are
                        // compared after uppercasing, so "pump1" matches an item shown as "PUMP1"
                        // or keyed "Pump1".
                        var v = $"{r.GetValueByPath(this.DisplayMemberPath)}";
                        var key = $"{r.GetValueByPath(this.SelectedValuePath)}";
                        if (v.ToUpper() == FilterString || key.ToUpper() == FilterString)
                        {
                            // After an exact match, FilterString is emptied and the item selected.
                            // With items "PUMP1" and "PUMP2", typing "pump1" selects PUMP1 and
                            // shows the full list, while typing "pu" finds no match and shows the
                            // items that contain "PU".
                            FilterString = "";
                            this.SelectedItem = r;
                            break;
                        }
                    }
                }
                collectionView.Refresh();
            }
            else
            {
                // A DataView's default view does not report CanFilter, so filtering is done here
                // through the view's own RowFilter.
                if (this.ItemsSource is System.Data.DataView)
                {
                    System.Data.DataView dv = ((System.Data.DataView)this.ItemsSource);
                    bool isSelect = false;
                    // Exact-match selection runs only when the display column holds strings. The
                    // value column is also matched when it is a string column; otherwise only the
                    // display column is compared.
                    if (dv.Table.Columns[this.DisplayMemberPath]?.DataType == typeof(string))
                    {
                        System.Data.DataRow[] drs;
                        if (dv.Table.Columns[this.SelectedValuePath]?.DataType == typeof(string))
                        {
                            // Table.Select searches the whole table regardless of the current
                            // RowFilter; a typed "ab'c" becomes the literal 'ab''c'.
                            drs = dv.Table.Select(this.DisplayMemberPath + "='" + EscapeFilterValue(FilterString, false) + "' or " + this.SelectedValuePath + " ='" + EscapeFilterValue(FilterString, false) + "'");
                        }
                        else
                        {
                            drs = dv.Table.Select(this.DisplayMemberPath + " = '" + EscapeFilterValue(FilterString, false) + "'");

                        }
                        isSelect = drs.Length > 0;
                        if (drs.Length > 0)
                        {
                            // The first matching row is selected.
                            this.SelectedItem = dv.Cast<System.Data.DataRowView>().FirstOrDefault(t => t.Row == drs[0]);
                        }
                    }
                    // The filter is lifted entirely when a row matched or when no value path is
                    // set; otherwise the rows are narrowed to those containing the typed text.
                    if (string.IsNullOrEmpty(this.SelectedValuePath) || isSelect)
                    {
                        ((System.Data.DataView)this.ItemsSource).RowFilter = "1=1";
                    }
                    else
                    {
                        if (dv.Table.Columns[this.SelectedValuePath]?.DataType == typeof(string))
                        {
                            ((System.Data.DataView)this.ItemsSource).RowFilter = this.DisplayMemberPath + " like '%" + EscapeFilterValue(FilterString, true) + "%' or " + this.SelectedValuePath + " like '%" + EscapeFilterValue(FilterString, true) + "%'";
                        }
                        else
                        {
                            ((System.Data.DataView)this.ItemsSource).RowFilter = this.DisplayMemberPath + " like '%" + EscapeFilterValue(FilterString, true) + "%'";

                        }
                    }
                }
            }
            // Keeps the list open while the user is typing so the filtered results stay visible.
            if (EditableTextBox.IsFocused)
                IsDropDownOpen = true;
        }

        /// <summary>
        /// 转义过滤表达式中的值
        /// </summary>
        private static string EscapeFilterValue(string value, bool forLike)
        {
            // Null and empty values are returned unchanged, so a cleared box produces '' or '%%'
            // in the expressions.
            if (string.IsNullOrEmpty(value)) return value;
            // Doubling single quotes keeps the value inside its quoted literal in both the Select
            // and RowFilter expressions.
            var escaped = value.Replace("'", "''");
            if (!forLike) return escaped;
            var sb = new System.Text.StringBuilder();
            foreach (var c in escaped)
            {
                // In LIKE patterns the wildcard and bracket characters are wrapped in brackets to
                // match literally; "50%[a]" becomes "50[%][[]a[]]".
                if (c == '[' || c == ']' || c == '*' || c == '%')
                    sb.Append('[').Append(c).Append(']');
                else
                    sb.Append(c);
            }
            return sb.ToString();
        } // Sets the filter predicate for collection view.

        private bool FilterPredicate(object value)
        {	// If the combo box is empty, show the entire collection.
            // Null items are always hidden. An empty box shows every other item.
            if (value == null)
                return false;
            else if (this.Text.Length == 0)
                return true;	// Get the filter text.
            string searchString = FilterString;	// Without filter text, show nothing.
            if (searchString == null)
                return false;	// Look for the text if the configuration is no display member path is set.
            // An empty DisplayMemberPath, or a path the item type has no property for, finds no
            // property, so the item's ToString is searched instead.
            if (this.DisplayMemberPath == null || value.GetType().GetProperty(this.DisplayMemberPath) == null)
            {	// Convert the item to upper case and look for our filter string.
                return value.ToString().ToUpper().Contains(searchString.ToUpper());
            }
            else
            {	// Try to find the property in our item and get the value of it. It will be the thing to search in.
                try
                {
                    // Reads the display property by reflection and uppercases it. Any exception
                    // while reading hides the item rather than failing the refresh.
                    string propertyText = Convert.ToString(value.GetType().GetProperty(this.DisplayMemberPath).GetValue(value, null)).ToUpper();
                    if (!propertyText.Contains(searchString.ToUpper()))
                    {
                        return false;
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }	// Sets the filter.

        /// <summary>
        /// The predicate is attached to the new source's shared default view and detached from the
        /// old one. This keeps a view that other controls may share from still filtering by this
        /// box after the source changes.
        /// </summary>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            if (newValue != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(newValue);
                if (collectionView.CanFilter)
                {
                    collectionView.Filter += FilterPredicate;
                }
            }
            if (oldValue != null)
            {
                var collectionView = CollectionViewSource.GetDefaultView(oldValue);
                if (collectionView.CanFilter)
                {
                    collectionView.Filter -= FilterPredicate;
                }
            }
            base.OnItemsSourceChanged(oldValue, newValue);
        }
    }
}
