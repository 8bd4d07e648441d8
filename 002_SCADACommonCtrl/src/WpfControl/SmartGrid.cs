/*
 * Extends the WPF DataGrid with a search bar, database write-back, Excel export, printing and
 * metadata-driven column generation. The search bar has a column picker, an operator picker and a
 * filter text box, all taken from the control template. A one-second debounce timer reruns
 * OnFilter after the text or column choice changes. OnFilter filters DataView sources by building
 * a RowFilter expression and other collections through FilterPredicate on the default collection
 * view. When IsAutoUpdate is set, cell edits, batch edits and deletes are also sent to
 * SourceTable, with rows matched by the primary key taken from ParimaryKey. Columns come from
 * DataTableColumnLables, ControlTable rows or property attributes, and every binding-path lookup
 * goes through GetBindingPath and its per-column cache, which OnItemsSourceChanged clears.
 */
using MahApps.Metro.IconPacks;
using Microsoft.VisualBasic;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using SCADA.CommonCtrl.Converter;
using SCADA.CommonCtrl.Wpf;
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonLib;
using SCADA.CommonLib.Data.DAL;
using SCADA.CommonLib.Data.DIL;
using SCADA.CommonLib.Data.QueryEntity;
using SCADA.CommonLib.Helper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Printing;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Expression = System.Linq.Expressions.Expression;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// The control's fields for template parts (cb_ColumnsName, cb_Oprater, searchBar, txt_Filter
    /// and the buttons) stay null until OnApplyTemplate runs. The filter, context-menu and
    /// auto-generation code reads them directly, so those paths assume the template has been
    /// applied.
    /// </summary>
    public class SmartGrid : DataGrid
    {
        private int columnAutoCreateIndex = 0;
        /// <summary>
        /// 过滤字符
        /// </summary>
        private string _filterString;
        /// <summary>
        /// Backing field for DataSource. Its setter also makes this table's DefaultView the
        /// ItemsSource, so the two stay paired unless ItemsSource is assigned directly.
        /// </summary>
        private DataTable _DataSource;
        private const string PLACEHOLDER = "Placeholder";
        /// <summary>
        /// Audit column names. When a DataTable has ModifyTime_Dt or ModifyUser_Str, edits write
        /// the database time and the current user into them. CreateAttachColumn adds read-only
        /// display columns for all four names when they are present.
        /// </summary>
        private const string Col_ModifyTime = "ModifyTime_Dt";
        private const string Col_CreateUser = "CreateUser_Str";
        private const string Col_ModifyUser = "ModifyUser_Str";
        private const string Col_CreateTime = "CreateTime_Dt";
        /// <summary>
        /// Column picker from the template. Its ItemsSource is the list of visible DataGridColumn
        /// objects, so its SelectedItems are the columns the filter text is matched against.
        /// </summary>
        private Xceed.Wpf.Toolkit.CheckComboBox cb_ColumnsName;
        private IconButton ExportButton;
        private IconButton PrintButton;
        /// <summary>
        /// Operator picker from the template. It is filled from the QueryOperator display
        /// dictionary, and a change of selection reruns OnFilter at once, without the debounce
        /// timer.
        /// </summary>
        private ComboBox cb_Oprater;
        private Grid searchBar;
        private ToolBarButton btn_backtop;
        private ToolBarButton btn_tobuttom;
        /// <summary>
        /// Filter text box from the template. FilterDelay_Elapsed gives it the distinct, sorted
        /// values of the selected column as suggestions, but only when exactly one column is
        /// selected.
        /// </summary>
        private SmartTextBox txt_Filter;
        /// <summary>
        /// 复选框列样式
        /// </summary>
        private static Style DataGridCheckColumnStyle { get; set; }
        /// <summary>
        /// 列绑定路径缓存
        /// </summary>
        Dictionary<DataGridColumn, string> columnPathCache { get; set; } = new Dictionary<DataGridColumn, string>();
        /// <summary>
        /// 常字符串过滤表
        /// </summary>
        readonly Dictionary<QueryOperator, string> oprateStrDic = new Dictionary<QueryOperator, string>()
        {
            {QueryOperator.Default,"[{0}] like '%{1}%'"},
            {QueryOperator.Contain,$" [{{0}}] like '%{{1}}%'" },
            {QueryOperator.Bigger,$" [{{0}}] > '{{1}}'" },
            {QueryOperator.Little,$" [{{0}}]< '{{1}}'" },
            {QueryOperator.Equal,$" [{{0}}] = '{{1}}'" },
            {QueryOperator.UnEqual,$" [{{0}}] <> '{{1}}'" },
            {QueryOperator.IsNull,$"({{0}} is null or len({{0}})=0)" },
            {QueryOperator.IsNotNull,$"({{0}} is not null and len({{0}})>0)" }
        };
        /// <summary>
        /// 值过滤表
        /// </summary>
        readonly Dictionary<QueryOperator, string> oprateValDic = new Dictionary<QueryOperator, string>()
        {
            {QueryOperator.Default,"[{0}] = {1} "},
            {QueryOperator.Contain,$" [{{0}}] = {{1}} " },
            {QueryOperator.Bigger,$" [{{0}}] > {{1}} " },
            {QueryOperator.Little,$" [{{0}}]< {{1}} " },
            {QueryOperator.Equal,$" [{{0}}] = {{1}} " },
            {QueryOperator.UnEqual,$" [{{0}}] <> {{1}} " },
            {QueryOperator.IsNull,$"{{0}} is null " },
            {QueryOperator.IsNotNull,$"{{0}} is not null " }
        };
        /// <summary>
        /// 列显示序号
        /// </summary>
        Dictionary<DataGridColumn, int> columnIndex { get; set; } = new Dictionary<DataGridColumn, int>();

        #region functions
        #region GetCompareFunction
        /// <summary>
        /// 创建自定义查询
        /// </summary>
        private void CreateCompareFunc()
        {
            // No delegate is built without the template's column picker, because the selected
            // columns decide which members are compared.
            if (cb_ColumnsName?.SelectedItems == null)
            {
                return;
            }
            // Reset first, so that a build with no usable column leaves null instead of the
            // previous operator's delegate.
            compareFun = null;
            // Only generic collections such as List<T> expose an item type here. DataView and
            // DataTable are not generic, so they never get a delegate.
            if (ItemsSource?.GetType().IsGenericType ?? false)
            {
                // The first type argument is taken as the element type of the collection.
                Type itemType = ItemsSource.GetType().GenericTypeArguments[0];
                if (compareFun == null)
                {
                    List<Expression> expressions = new List<Expression>();
                    // The finished lambda takes the row item x and the filter text v, in that
                    // order.
                    var argV = Expression.Parameter(typeof(string), "v");
                    var argX = Expression.Parameter(itemType, "x");
                    // Looked up by name alone. The call built below passes the member value, the
                    // filter text and StringComparison.OrdinalIgnoreCase to it.
                    var methodInfo = typeof(StringHelper).GetMethod("Contains");

                    foreach (DataGridColumn item in cb_ColumnsName.SelectedItems)
                    {
                        try
                        {
                            // Columns with no binding path, such as template columns, add no term.
                            var valPath = GetBindingPath(item);
                            if (valPath == null)
                            {
                                continue;
                            }
                            // The path must be a direct member name. A dotted path such as A.B
                            // throws here, and the empty catch below drops that column from the
                            // expression.
                            MemberExpression memberInfo = Expression.PropertyOrField(argX, valPath);
                            // The member's parameterless ToString is found so that every
                            // comparison except Contain works on the member's text.
                            var method = memberInfo.Type.GetMethods().FirstOrDefault(t => t.Name == nameof(ToString) && t.GetParameters().Length == 0);
                            var toStringExp = Expression.Call(memberInfo, method);
                            // Default is treated the same as Contain, a case-insensitive substring
                            // test on the member.
                            if (FilterModel == QueryOperator.Contain || FilterModel == QueryOperator.Default)
                            {
                                Expression containsExp = Expression.Call(methodInfo, memberInfo, argV, Expression.Constant(StringComparison.OrdinalIgnoreCase));
                                expressions.Add(containsExp);
                            }
                            else if (FilterModel == QueryOperator.Equal)
                            {
                                Expression expEqual = Expression.Equal(toStringExp, argV);
                                expressions.Add(expEqual);
                            }
                            else if (FilterModel == QueryOperator.Bigger)
                            {
                                Expression expEqual = Expression.GreaterThan(toStringExp, argV);
                                expressions.Add(expEqual);
                            }
                            else if (FilterModel == QueryOperator.Little)
                            {
                                Expression expEqual = Expression.LessThan(toStringExp, argV);
                                expressions.Add(expEqual);
                            }
                            else if (FilterModel == QueryOperator.IsNull)
                            {
                                // IsNull and IsNotNull compare the member's ToString result with a
                                // null constant.
                                Expression expEqual = Expression.Equal(toStringExp, Expression.Constant(null));
                                expressions.Add(expEqual);
                            }
                            else if (FilterModel == QueryOperator.IsNotNull)
                            {
                                Expression expEqual = Expression.NotEqual(toStringExp, Expression.Constant(null));
                                expressions.Add(expEqual);
                            }
                            else if (FilterModel == QueryOperator.UnEqual)
                            {
                                Expression expEqual = Expression.NotEqual(toStringExp, argV);
                                expressions.Add(expEqual);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    // The terms are folded left to right into one expression.
                    Expression expression = null;
                    foreach (Expression item in expressions)
                    {
                        if (expression == null)
                        {
                            expression = item;
                        }
                        else
                        {
                            // UnEqual and IsNotNull require every selected column to pass, so they
                            // combine with And. All other operators pass when any column matches,
                            // so they use Or. OnFilter and FilterPredicate use the same rule.
                            // Expression.And on booleans evaluates both sides.
                            if (FilterModel == QueryOperator.UnEqual || FilterModel == QueryOperator.IsNotNull)
                            {
                                expression = Expression.And(expression, item);
                            }
                            else
                            {
                                expression = Expression.Or(expression, item);
                            }
                        }
                    }
                    // If no column produced a term, compareFun stays null.
                    if (expression != null)
                    {
                        // Compiling with runtime parameter types yields a Func<T,string,bool> for
                        // the element type T. It is stored as object because T is known only at
                        // run time.
                        LambdaExpression expressionExecuted = Expression.Lambda(expression, argX, argV);
                        compareFun = expressionExecuted.Compile();
                    }
                }
            }

        }
        /// <summary>
        /// Holds the compiled delegate from CreateCompareFunc, or null when nothing could be built.
        /// </summary>
        object compareFun;
        #endregion

        #region GetCompareResult
        /// <summary>
        /// 自定义比较函数
        /// </summary>
        private Func<string, string, bool> CompareString;
        #endregion

        #region AutoAddColumn

        /// <summary>
        /// 自动添加列
        /// </summary>
        /// <param name="ModelType"></param>
        /// <param name="DefaultColumn">默认添加的列</param>
        /// <returns></returns>
        internal void AutoAddColumn(Type ModelType, params string[] DefaultColumn)
        {
            // Adds one two-way bound column per property path. Bool properties get a checkbox
            // column and all other types get a text column. Each path must name an existing
            // property, because the PropertyInfo returned for it is used without a null check.
            var type = ModelType;

            foreach (var item in DefaultColumn)
            {
                var pi = GetPropertyType(type, item);
                // This placeholder is always replaced by one of the two branches below.
                DataGridColumn col = new DataGridCheckBoxColumn();
                Binding bind = new Binding(item) { Mode = BindingMode.TwoWay };

                if (pi.PropertyType == typeof(bool))
                {
                    col = new DataGridCheckBoxColumn()
                    {
                        Binding = bind
                    };
                }
                else
                {
                    col = new DataGridTextColumn()
                    {
                        Binding = bind
                    };
                }
                // Read-only state comes from ReadOnlyAttribute. A dotted path is always read-only,
                // because ColumnIsReadOnly inspects only single-segment paths.
                col.IsReadOnly = ColumnIsReadOnly(type, item);
                Columns.Add(col);
            }

        }
        #endregion
        #region Reflection
        /// <summary>
        /// 根据属性路径获取属性信息
        /// </summary>
        private PropertyInfo GetPropertyType(Type type, string propertyPath)
        {
            // Walks a dotted path one segment at a time, recursing with the rest of the path. For
            // "Order.Customer.Name" on List<Row>, it unwraps Row, takes the type of Order,
            // recurses with "Customer.Name", and returns the PropertyInfo of Name. A missing
            // segment gives a null type or property, so the result is null.
            Type itemType = type;
            if (type == null)
            {
                return null;
            }
            // Each level unwraps a generic type to its first argument. A collection type such as
            // ObservableCollection<T> can therefore be passed straight in, and a Nullable<T> or
            // List<T> property continues into T.
            if (type.IsGenericType)
            {
                itemType = type.GetGenericArguments()[0];
            }
            string[] paths = propertyPath.Split('.');
            if (paths.Length > 1)
            {
                string childPath = string.Join(".", paths.Skip(1));
                return GetPropertyType(itemType.GetProperty(paths[0])?.PropertyType, childPath);
            }
            return itemType.GetProperty(paths[0]);
        }
        /// <summary>
        /// 根据 ReadOnly 特性判断列是否只读
        /// </summary>
        private bool ColumnIsReadOnly(Type type, string propertyPath)
        {
            // The type must not be null. Like GetPropertyType, it unwraps one level of generic
            // type to its first argument before looking up the property.
            Type itemType = type;
            if (type.IsGenericType)
            {
                itemType = type.GetGenericArguments()[0];
            }
            string[] paths = propertyPath.Split('.');
            Type currentType = itemType;
            // Only single-segment paths are checked. Any dotted path skips to the final return and
            // counts as read-only.
            if (paths.Length == 1)
            {
                foreach (string path in paths)
                {
                    PropertyInfo prop = currentType.GetProperty(path);
                    // Inherited attributes are included, and the first ReadOnlyAttribute decides
                    // the result.
                    var readOnlyAttributes = (System.ComponentModel.ReadOnlyAttribute[])prop.GetCustomAttributes(typeof(System.ComponentModel.ReadOnlyAttribute), true);
                    if (readOnlyAttributes.Length != 0)
                    {
                        return readOnlyAttributes[0].IsReadOnly;
                    }
                    currentType = prop.PropertyType;
                }
            }
            // A property with no ReadOnlyAttribute is read-only. A column is editable only when
            // its property is marked ReadOnly(false).
            return true;
        }
        #endregion
        #region EditFunction
        /// <summary>
        /// 批量编辑
        /// </summary>
        private void MultiEdit()
        {
            // If the grid sits inside a BaseUctFrm, the edit form opens as that host's child
            // window. Otherwise it opens as a modal AutoView dialog.
            BaseUctFrm parent = WpfHelper.VisualHelper.GetParentObject<BaseUctFrm>(this);

            // Batch editing works only on a cell selection with no whole rows selected, which
            // matches the CanExecute test of MultiEditCommand.
            if (this.SelectedItems.Count == 0)
            {
                if (SelectedCells.Count < 1)
                {
                    return;
                }

                // Groups the selected cells by column. Each editable column becomes one field in
                // the form, seeded with the value of the first selected cell in that column.
                var colCells = SelectedCells.ToLookup(t => t.Column);
                List<AutoViewProperty> editProperty = new List<AutoViewProperty>();
                List<string> bindingPaths = new List<string>();
                // With a DataTable behind the grid, fields are typed from the table's columns.
                // Otherwise they are typed from item properties found by reflection.
                var dt = DataSource;
                if (dt != null)
                {
                    // Read-only columns are left out of the form, so their cells are never
                    // written.
                    foreach (DataGridColumn item in from t in colCells.Select(t => t.Key) where !t.IsReadOnly select t)
                    {
                        if (item is DataGridComboBoxColumn comboxCol)
                        {
                            // The options and the value path are read from the ComboBox generated
                            // for the first selected cell. A cell that is not realized gives no
                            // ComboBox, and that column is skipped.
                            ComboBox ele = item.GetCellContent(colCells[item].FirstOrDefault().Item) as ComboBox;
                            if (ele != null)
                            {
                                // The path of the ComboBox's SelectedValue binding is used as the
                                // DataTable column name for the type, the seed value and the
                                // write-back.
                                var val = ((Binding)ele.GetBindingExpression(ComboBox.SelectedValueProperty).ParentBindingBase).Path.Path;
                                List<object> items = new List<object>();
                                if (ele.ItemsSource != null)
                                {
                                    foreach (var itm in ele.ItemsSource)
                                    {
                                        items.Add(itm);
                                    }
                                }
                                bindingPaths.Add(val);
                                // Tag keeps the column, so the callback can find the cells that
                                // should receive the edited value.
                                editProperty.Add(new AutoViewProperty()
                                {
                                    Tag = item,
                                    StringType = StringType.OptionText,
                                    Type = dt.Columns[val].DataType,
                                    OptionItemsSource = items,
                                    DisplayMemberPath = ele.DisplayMemberPath,
                                    SelectedValuePath = ele.SelectedValuePath,
                                    DisplayName = Convert.ToString(item.Header),
                                    Value = ((DataRowView)colCells[item].FirstOrDefault().Item).Row[val]
                                });
                            }
                        }
                        else
                        {
                            // For non-combo columns, the binding path is used directly as the
                            // DataTable column name.
                            var prop = GetBindingPath(item);
                            bindingPaths.Add(prop);
                            editProperty.Add(new AutoViewProperty()
                            {
                                Tag = item,
                                Type = dt.Columns[prop].DataType,
                                DisplayName = Convert.ToString(item.Header),
                                Value = ((DataRowView)colCells[item].FirstOrDefault().Item).Row[prop]
                            });
                        }
                    }
                    if (parent == null)
                    {
                        // The callback runs only when the dialog returns true, so closing or
                        // cancelling leaves every cell unchanged.
                        var val = new AutoView(editProperty, 1, Orientation.Horizontal) { Title = "批量编辑" }.ShowDialog();
                        if (val == true)
                        {
                            DtMuleditCallback(colCells, editProperty, bindingPaths, dt);
                        }
                    }
                    else
                    {
                        // In the child-window path, the callback is marshalled to the UI thread
                        // through the Dispatcher because it writes DataRow values bound to the
                        // grid.
                        parent.ShowChildWindow(new AutoView(editProperty, 1, Orientation.Horizontal), "批量编辑", () =>
                        {
                            Dispatcher.Invoke(() =>
                            {
                                DtMuleditCallback(colCells, editProperty, bindingPaths, dt);
                            });
                            return true;
                        });
                    }
                    // In the modal path, DtMuleditCallback has already gathered the Modified rows
                    // before this call, so clearing row states here does not hide them from the
                    // database update.
                    dt.AcceptChanges();
                }
                else
                {
                    // Also groups the cells by row item. ObjectMulEditCallBack sends one database
                    // update per item, with that item's selected columns.
                    var dataCells = SelectedCells.ToLookup(t => t.Item);
                    Dictionary<string, PropertyInfo> dicPathPropertys = new Dictionary<string, PropertyInfo>();
                    foreach (DataGridColumn item in from t in colCells.Select(t => t.Key) where !t.IsReadOnly select t)
                    {
                        var val = GetBindingPath(item);
                        if (string.IsNullOrEmpty(val))
                        {
                            continue;
                        }
                        // The property is resolved against the ItemsSource collection type.
                        // GetPropertyType unwraps the element type, so nested paths resolve to the
                        // innermost property.
                        var prop = GetPropertyType(ItemsSource.GetType(), val);
                        bindingPaths.Add(val);
                        dicPathPropertys.Add(val, prop);
                        if (item is DataGridComboBoxColumn)
                        {
                            ComboBox ele = item.GetCellContent(colCells[item].FirstOrDefault().Item) as ComboBox;
                            if (ele != null)
                            {
                                List<object> items = new List<object>();
                                if (ele.ItemsSource != null)
                                {
                                    foreach (object itm in ele.ItemsSource)
                                    {
                                        items.Add(itm);
                                    }
                                }
                                // Combo values are read through the PropertyInfo. The text branch
                                // below uses GetValueByPath instead.
                                editProperty.Add(new AutoViewProperty()
                                {
                                    Tag = item,
                                    StringType = StringType.OptionText,
                                    Type = prop.PropertyType,
                                    OptionItemsSource = items,
                                    DisplayMemberPath = ele.DisplayMemberPath,
                                    SelectedValuePath = ele.SelectedValuePath,
                                    DisplayName = Convert.ToString(item.Header),
                                    Value = prop.GetValue(colCells[item].FirstOrDefault().Item)
                                });
                            }
                        }
                        else
                        {
                            editProperty.Add(new AutoViewProperty()
                            {
                                Tag = item,
                                Type = prop?.PropertyType,
                                DisplayName = Convert.ToString(item.Header),
                                Value = colCells[item].FirstOrDefault().Item.GetValueByPath(val)
                            });
                        }
                    }
                    if (parent == null)
                    {
                        var val = new AutoView(editProperty, 1, Orientation.Horizontal).ShowDialog();
                        if (val == true)
                        {
                            ObjectMulEditCallBack(colCells, editProperty, dataCells, dicPathPropertys);
                        }
                    }
                    else
                    {
                        parent.ShowChildWindow(new AutoView(editProperty, 1, Orientation.Horizontal), "批量编辑", () =>
                        {
                            Dispatcher.Invoke(() => ObjectMulEditCallBack(colCells, editProperty, dataCells, dicPathPropertys));
                            return true;
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Without IsAutoUpdate, the edited values are only written into the items. With it, the
        /// user must confirm first, and declining leaves the items and the database untouched.
        /// After confirmation the values are set, then one update per row is built, filtered by the
        /// row's primary-key value.
        /// </summary>
        private void ObjectMulEditCallBack(ILookup<DataGridColumn, DataGridCellInfo> colCells, List<AutoViewProperty> editProperty, ILookup<object, DataGridCellInfo> dataCells, Dictionary<string, PropertyInfo> dicPathPropertys)
        {
            //先更新界面
            if (IsAutoUpdate)
            {
                //更新数据库
                //取出选择的单元格 的数据行去更新
                var result = MessageBox.Show("数据将被更新到数据库,更新之后不可撤销,是否继续", "警告", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                if (result)
                {
                    //更新界面
                    foreach (AutoViewProperty item in editProperty)
                    {
                        DataGridColumn column = (DataGridColumn)item.Tag;
                        var valPath = GetBindingPath(column);
                        foreach (DataGridCellInfo itm in colCells[column])
                        {
                            // Writes through the PropertyInfo found for this column's binding path
                            // in MultiEdit.
                            dicPathPropertys[valPath].SetValue(itm.Item, item.Value);
                        }
                    }

                    var filters = new List<SelectFilterItem[]>();
                    var propCollections = new List<UpdateItem[]>();
                    foreach (var lo in dataCells)
                    {
                        var d = lo.Key;
                        // Here ParimaryKey is used directly as a property path on the item. The
                        // DataTable paths instead look it up as a column header first.
                        var id = d.GetValueByPath(ParimaryKey);
                        var props = new List<UpdateItem>();
                        foreach (var cell in lo)
                        {
                            var p = GetBindingPath(cell.Column);
                            // A ColumnAttribute on the property supplies the database column name.
                            // Without one, the binding path is sent as the name.
                            var attr = lo.Key.GetPropertyInfoByPath(p)?.GetCustomAttribute<ColumnAttribute>();

                            var name = p;
                            if (attr != null)
                            {
                                name = attr.Name;
                            }
                            // The value is read back from the item after the assignment above, so
                            // it is the edited value.
                            props.Add(new UpdateItem(name, d.GetValueByPath(p)));
                        }

                        filters.Add(new SelectFilterItem[] { new SelectFilterItem(ParimaryKey, id) });
                        propCollections.Add(props.ToArray());
                    }
                    // filters and propCollections hold one entry per row in matching order, so
                    // entry n of each describes the same row.
                    SourceTable.Update(filters, propCollections);
                    WpfHelper.ToastHelper.Success("更新成功");
                }
            }
            else
            {
                foreach (AutoViewProperty item in editProperty)
                {
                    DataGridColumn column = (DataGridColumn)item.Tag;
                    var valPath = GetBindingPath(column);
                    foreach (DataGridCellInfo itm in colCells[column])
                    {
                        itm.Item.SetValueByPath(valPath, item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The values are written into the DataRows first, which puts them in the Modified state.
        /// With IsAutoUpdate and a SourceTable, the user then chooses between sending the Modified
        /// rows to the database and rejecting every pending change in DataSource.
        /// </summary>
        private void DtMuleditCallback(ILookup<DataGridColumn, DataGridCellInfo> colCells, List<AutoViewProperty> editProperty, List<string> bindingPaths, DataTable dt)
        {
            foreach (AutoViewProperty item in editProperty)
            {
                DataGridColumn column = (DataGridColumn)item.Tag;

                var valPath = GetBindingPath(column);

                foreach (DataGridCellInfo itm in colCells[column])
                {
                    ((DataRowView)itm.Item).Row[valPath] = item.Value;
                }
            }
            if (IsAutoUpdate && SourceTable != null)
            {
                var result = MessageBox.Show("数据将被更新到数据库,更新之后不可撤销,是否继续", "警告", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                if (result)
                {
                    bool hasModifyTime = false;
                    bool hasModifyUser = false;
                    if (dt.Columns[Col_ModifyTime] != null)
                    {
                        hasModifyTime = true;
                    }
                    if (dt.Columns[Col_ModifyUser] != null)
                    {
                        hasModifyUser = true;
                    }

                    // The database clock is read once and used for every row in this batch.
                    DateTime? dataBaseTime = SourceTable.DataBase.GetDate();
                    string userName = SourceTable?.DataBase?.User?.UserName;
                    // Select("1=1") returns all rows. Any row still Modified from earlier edits
                    // that were never accepted is also sent, with the same bindingPaths.
                    IEnumerable<DataRow> taskList = dt.Select("1=1").Where(t => t.RowState == DataRowState.Modified);
                    List<SelectFilterItem[]> filters = new List<SelectFilterItem[]>();
                    List<UpdateItem[]> propCollections = new List<UpdateItem[]>();
                    // ParimaryKey is looked up as a column header here. If no column has that
                    // header text, SourceTable.ID is used as the key column.
                    string pK = GetBindingPath(ParimaryKey) ?? SourceTable.ID;
                    foreach (var item in taskList)
                    {
                        filters.Add(new SelectFilterItem[] { new SelectFilterItem(pK, item[pK]) });

                        // Only the columns edited in the form are sent, plus the audit stamps
                        // added below.
                        var props = bindingPaths.Select(t => new UpdateItem(t, item[t])).ToList();
                        if (hasModifyTime)
                        {
                            item[Col_ModifyTime] = dataBaseTime;
                            props.Add(new UpdateItem(Col_ModifyTime, dataBaseTime));
                        }
                        if (hasModifyUser && userName != null)
                        {
                            item[Col_ModifyUser] = userName;
                            props.Add(new UpdateItem(Col_ModifyUser, userName));
                        }
                        propCollections.Add(props.ToArray());
                    }
                    SourceTable.Update(filters, propCollections);
                    WpfHelper.ToastHelper.Success("更新成功");
                }
                else
                {
                    // Declining rolls back all pending changes in DataSource, not only the cells
                    // edited in this batch.
                    DataSource.RejectChanges();
                }

            }
        }
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            MultiEdit();
        }
        #endregion
        #region DelButton
        /// <summary>
        /// A row container is null when virtualization has not created it. The method updates the
        /// layout, scrolls the item into view and asks again, but the result can still be null.
        /// rowIndex must lie inside Items.
        /// </summary>
        private System.Windows.Controls.DataGridRow GetRow(int rowIndex)
        {
            System.Windows.Controls.DataGridRow row = (System.Windows.Controls.DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null)
            {
                this.UpdateLayout();
                this.ScrollIntoView(this.Items[rowIndex]);
                row = (System.Windows.Controls.DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return row;
        }


        private void DelButton_Click(object sender, RoutedEventArgs e)
        {
            Delete();
        }
        #endregion
        #region OpraterComboBox_SelectionChanged
        private void OpraterComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnFilter(FilterString);
        }
        #endregion
        #region FilterString  Filter
        /// <summary>
        /// Stores the text, commits any open row edit, and sets CompareString for the current
        /// operator. For a DataView it then builds a RowFilter expression over the selected
        /// columns. For any other collection it refreshes the default view, so that FilterPredicate
        /// runs again.
        /// </summary>
        private void OnFilter(string filterText)
        {

            _filterString = filterText;

            string filter = "";
            // The open edit is committed before filtering, so the filter runs on committed values.
            CommitEdit(DataGridEditingUnit.Row, true);
            //对过滤方法初始化
            if (FilterModel == QueryOperator.Contain)
            {
                // Contain ignores case. The ordering operators below use culture-sensitive
                // string.Compare on the text, so "10" sorts before "9".
                CompareString = new Func<string, string, bool>((s1, s2) => s1.IndexOf(s2, StringComparison.OrdinalIgnoreCase) >= 0);
            }
            else if (FilterModel == QueryOperator.Bigger)
            {
                CompareString = new Func<string, string, bool>((s1, s2) => string.Compare(s1, s2) > 0);
            }
            else if (FilterModel == QueryOperator.Little)
            {
                CompareString = new Func<string, string, bool>((s1, s2) => string.Compare(s1, s2) < 0);
            }
            else if (FilterModel == QueryOperator.Equal)
            {
                CompareString = new Func<string, string, bool>((s1, s2) => string.Compare(s1, s2) == 0);
            }
            else if (FilterModel == QueryOperator.UnEqual)
            {
                CompareString = new Func<string, string, bool>((s1, s2) => string.Compare(s1, s2) != 0);
            }
            else if (FilterModel == QueryOperator.IsNull)
            {
                CompareString = new Func<string, string, bool>((s1, s2) => s1 == null);
            }
            else if (FilterModel == QueryOperator.IsNotNull)
            {
                CompareString = new Func<string, string, bool>((s1, s2) => s1 != null);
            }
            else
            {
                // Default accepts everything here, so for non-DataView sources every row passes in
                // Default mode. DataView sources in Default mode use the like template instead.
                CompareString = new Func<string, string, bool>((s1, s2) => true);
            }
            if (ItemsSource != null)
            {

                DataView dv;
                if (ItemsSource.GetType() == typeof(DataTable))
                {
                    dv = ((DataTable)DataContext).DefaultView;
                }
                else if (ItemsSource.GetType() == typeof(DataView))
                {

                    dv = (DataView)ItemsSource;
                }
                else
                {
                    // The view's Filter was set to FilterPredicate in OnItemsSourceChanged, and
                    // Refresh makes it run against the current FilterString.
                    CollectionViewSource.GetDefaultView(ItemsSource).Refresh();
                    dv = null;
                }
                bool isNum = StringHelper.IsNumeric(filterText);
                double? indexDigit = null;
                if (isNum)
                {
                    indexDigit = double.Parse(filterText);
                }
                if (dv != null)
                {
                    // An empty table keeps whatever RowFilter it had.
                    if (dv.Table.Rows.Count > 0)
                    {
                        DataTable dt = dv.Table;

                        int count = 0;

                        // Empty text or no selected column removes the filter. This branch returns
                        // before AfterDataSourceFilter is raised.
                        if (string.IsNullOrEmpty(filterText) || cb_ColumnsName.SelectedItems.Count <= 0)
                        {
                            dv.RowFilter = null;
                            return;
                        }
                        foreach (DataGridColumn col in cb_ColumnsName.SelectedItems)
                        {
                            // The exact-type check limits filtering to text and combo columns.
                            // Checkbox columns and subclasses such as DataGridDatePickColumn are
                            // not filtered.
                            if (col.GetType() == typeof(DataGridTextColumn) || col.GetType() == typeof(DataGridComboBoxColumn))
                            {
                                var path = "";
                                if (col.GetType() == typeof(DataGridTextColumn))
                                {
                                    path = GetBindingPath(col);
                                }
                                else
                                {
                                    // For a combo column, the DisplayMemberPath setter of its
                                    // ElementStyle is used as the table column name.
                                    path = GetDataGridComboBoxColumnDisplayPath((DataGridComboBoxColumn)col);
                                }

                                if (path != null)
                                {
                                    string strFilter = null;
                                    // String columns use the quoted templates. Value-type columns
                                    // use the unquoted ones. A column missing from the table gets
                                    // no clause.
                                    if (dt.Columns[path]?.DataType == typeof(string))
                                    {
                                        strFilter = string.Format(oprateStrDic[FilterModel], path, filterText.Replace("'", "''"));
                                    }
                                    else if (dt.Columns[path]?.DataType.IsValueType ?? false)
                                    {
                                        // Non-numeric text against a value-type column gives no
                                        // clause. For example, the text abc on an int column Qty
                                        // is skipped, while IsNull and IsNotNull still apply.
                                        if (StringHelper.IsNumeric(filterText) || FilterModel == QueryOperator.IsNull || FilterModel == QueryOperator.IsNotNull)
                                        {
                                            strFilter = string.Format(oprateValDic[FilterModel], path, filterText);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(strFilter))
                                    {
                                        // Clauses are joined the same way as in CreateCompareFunc:
                                        // AND for IsNotNull and UnEqual, OR for all other
                                        // operators.
                                        if (count > 0)
                                        {
                                            if (FilterModel == QueryOperator.IsNotNull || FilterModel == QueryOperator.UnEqual)
                                            {
                                                filter += " AND " + strFilter;
                                            }
                                            else
                                            {
                                                filter += " Or " + strFilter;
                                            }
                                        }
                                        else
                                        {
                                            filter += strFilter;
                                        }
                                        count++;
                                    }
                                }
                            }

                        }

                        try
                        {
                            // An expression the DataView cannot evaluate throws. The exception is
                            // only written to debug output.
                            dv.RowFilter = filter;

                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex.Message);
                        }
                    }
                }
                AfterDataSourceFilter?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// 非 DataView 数据源的过滤方法
        /// </summary>
        private bool FilterPredicate(object value)
        {
            // Rows are tested in one of two modes. For IsNotNull and UnEqual every column must
            // pass, so the result starts true and is combined with AND. For all other operators
            // any column may match, so it starts false, is combined with OR, and returns at the
            // first match. For example, UnEqual x over Name=a and Code=x gives true, then false.
            bool result = false;
            bool matchAll = FilterModel == QueryOperator.IsNotNull || FilterModel == QueryOperator.UnEqual;
            if (matchAll)
            {
                result = true;
            }
            // Null items never pass.
            if (value == null)
            {
                return false;
            }
            // With no filter text every item passes, whatever the operator.
            if (string.IsNullOrEmpty(FilterString))
            {
                return true;
            }
            string filterText = FilterString;
            foreach (DataGridColumn column in cb_ColumnsName.SelectedItems)
            {
                string path = GetBindingPath(column);
                // Each cell is compared as text, after converting its value read by path.
                string cellText = Convert.ToString(value.GetValueByPath(path));
                if (matchAll)
                {
                    result = result && CompareString(cellText, filterText);
                }
                else
                {
                    result = result || CompareString(cellText, filterText);
                }
                if (result && !matchAll)
                {
                    return result;
                }
            }
            return result;
        }

        private void Cb_ColumnsName_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            // Restarting the timer debounces the filter: it runs one second after the last change.
            // Repeated changes within that second keep postponing it.
            filterDelay.Stop();
            filterDelay.Start();
        }

        /// <summary>
        /// System.Timers raises Elapsed on a thread-pool thread, so all of the work is marshalled
        /// to the UI thread through Dispatcher.Invoke.
        /// </summary>
        private void FilterDelay_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Suggestions are rebuilt only when exactly one column is selected. Otherwise the
                // previous suggestions stay.
                if (cb_ColumnsName.SelectedItems.Count == 1)
                {
                    DataGridColumn column = (DataGridColumn)cb_ColumnsName.SelectedItems[0];
                    List<object> values = new List<object>();
                    string path = GetBindingPath(column);
                    if (ItemsSource is DataView view)
                    {
                        // For a DataView, the values come from every table row, not only the rows
                        // the filter currently shows, and DBNull values are skipped.
                        foreach (DataRow row in view.Table.Rows)
                        {
                            object value = row[path];
                            if (!DBNull.Value.Equals(value))
                            {
                                values.Add(row[path]);
                            }
                        }
                    }
                    else if (ItemsSource != null)
                    {
                        // For other collections, each item's value is read by path, and null
                        // values are kept.
                        foreach (object item in ItemsSource)
                        {
                            values.Add(item.GetValueByPath(path));
                        }
                    }
                    // OrderBy is deferred, so the distinct values are sorted when the text box
                    // enumerates SpareItems.
                    txt_Filter.SpareItems = values.Distinct().OrderBy(t => t);
                }
                // The filter is reapplied after the column choice or the text changed.
                OnFilter(FilterString);
            });
        }
        #endregion
        #region DeleteCurrentRow DeleteSelectedRow
        /// <summary>
        /// 删除当前单元格所在行
        /// </summary>
        public void DeleteCurrentRow()
        {
            // Only acts when IsAutoUpdate is set. It deletes the item of the first selected cell,
            // from the database first and then from the grid.
            try
            {
                if (SelectedCells.Count > 0)
                {
                    if (IsAutoUpdate)
                    {
                        // ParimaryKey is looked up as a column header. If no column has that
                        // header, "ID" is used as the key path.
                        var path = GetBindingPath(ParimaryKey);
                        if (path == null)
                        {
                            path = "ID";
                        }
                        if (SelectedCells[0].Item is DataRowView row)
                        {
                            // The row is deleted locally only after the database delete succeeds.
                            // AcceptChanges then removes it instead of leaving it in the Deleted
                            // state.
                            if (SourceTable.Delete(path, row[path]))
                            {
                                row.Delete();
                                row.Row.Table.AcceptChanges();
                            }
                            else
                            {
                                MessageBox.Show("删除操作失败", "SmartGrid");
                            }
                        }
                        else
                        {
                            var pkValue = SelectedCells[0].Item.GetValueByPath(path);
                            if (!SourceTable.Delete(path, pkValue))
                            {
                                MessageBox.Show("删除操作失败", "SmartGrid");
                            }
                            if (ItemsSource != null)
                            {
                                // Remove is called by name, so the source collection must have a
                                // public Remove(item) method, as List<T> and
                                // ObservableCollection<T> do.
                                ItemsSource.InvokeByPath("Remove", SelectedCells[0].Item);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception from the database or reflection calls is shown to the user instead
                // of being raised.
                MessageBox.Show(ex.Message, "SmartGrid");
            }
        }
        /// <summary>
        /// 删除选中的行
        /// </summary>
        /// <returns>false when the rows could not be deleted</returns>
        public bool DeleteSelectedRow()
        {
            // Returns false when SourceTable is missing, the batch delete fails or an exception
            // occurs. Without IsAutoUpdate only DataView rows are deleted, locally, and other
            // collections are left unchanged.
            try
            {
                if (IsAutoUpdate)//同时处理数据库
                {
                    if (SourceTable == null)
                    {
                        MessageBox.Show("进行数据库删除时sourcetable不能为null");
                        return false;
                    }
                    // The key is resolved as in DeleteCurrentRow: a column header first, then
                    // "ID".
                    var path = GetBindingPath(ParimaryKey);
                    if (path == null)
                    {
                        path = "ID";
                    }
                    var pkValue = new List<object>();
                    List<DataRow> rows = new List<DataRow>();
                    foreach (var item in SelectedItems)
                    {
                        if (item is DataRowView row)
                        {
                            pkValue.Add(row[path]);
                            rows.Add(row.Row);
                        }
                        else
                        {
                            pkValue.Add(item.GetValueByPath(path));
                        }
                    }
                    if (ItemsSource != null && !(ItemsSource is DataView))
                    {
                        var count = SelectedItems.Count;
                        // Walks from the end because each removal can also drop the item from
                        // SelectedItems.
                        for (int i = count - 1; i >= 0; i--)
                        {
                            ItemsSource.InvokeByPath("Remove", SelectedItems[i]);
                        }
                    }
                    //原始数据表
                    var dt = DataSource;



                    // The DataSource setter also sets ItemsSource to null, and
                    // OnItemsSourceChanged returns early for null, so no view is bound while rows
                    // are removed.
                    DataSource = null;
                    if (!SourceTable.DataBase.BatchDelete(pkValue, SourceTable.TableName, path))
                    {
                        // On failure the rows have not been marked deleted yet, so putting the
                        // same table back restores the previous view.
                        DataSource = dt;
                        MessageBox.Show("删除操作失败", "SmartGrid");
                        return false;
                    }
                    //批量删除之前先设置数据原始来源 为null 批量删除之后 会重置DataView 与 DataTable 的关系
                    foreach (var item in rows)
                    {
                        // Delete only marks each row. The AcceptChanges that follows removes them
                        // from the table.
                        item.Delete();
                    }
                    //强行撤销，真正删除
                    dt?.AcceptChanges();

                    // Reassigning runs the DataSource setter again: it reorders columns to match
                    // DataTableColumnLables, accepts pending changes, binds the DefaultView and
                    // reapplies the stored filter text.
                    DataSource = dt;
                }
                else
                {
                    if (ItemsSource is DataView)
                    {
                        DataTable dt = DataSource;

                        // Each pass deletes the first selected row through DefaultView by its
                        // position in Items. The positions match because the DataSource setter
                        // made this DefaultView the ItemsSource.
                        while (SelectedItems.Count > 0)
                        {
                            var row = SelectedItems[0] as DataRowView;
                            dt.DefaultView.Delete(Items.IndexOf(row));
                        }
                        DataSource = dt;
                    }

                }
                return true;
            }
            catch (Exception e)
            {
                Debug.Print(e.Message);
                return false;
            }
        }

        /// <summary>
        /// 删除
        /// 该方法定义为公开方法,用于触发DeleteEvent 事件
        /// </summary>
        public void Delete()
        {
            // Passes null event args, which OnExecutedDelete accepts because it never reads its
            // argument.
            OnExecutedDelete(null);
        }

        /// <summary>
        /// Replaces the DataGrid delete command and never calls the base class, so the grid's
        /// built-in row removal does not run. BeginRowDelete can cancel the delete. A cell
        /// selection deletes one row through DeleteCurrentRow, and a row selection deletes all
        /// selected rows through DeleteSelectedRow.
        /// </summary>
        protected override void OnExecutedDelete(ExecutedRoutedEventArgs e)
        {
            DataGridRowDeletedEventArgsEx args = new DataGridRowDeletedEventArgsEx();
            if (SelectedCells.Count > 0 || this.SelectedItems.Count > 0)
            {
                if (this.SelectedItems.Count == 0)
                {
                    // With only cells selected, the row to delete is the item of the first
                    // selected cell.
                    args.DeletedItem = GetCurrentItem();
                    args.DeletedItems = new List<object>() { GetCurrentItem() };
                }
                else
                {
                    args.DeletedItem = this.SelectedItems[0];
                    // DeletedItems here refers to the live SelectedItems collection, which can
                    // still change while BeginRowDelete handlers run.
                    args.DeletedItems = this.SelectedItems;
                }
                BeginRowDelete?.Invoke(this, args);
                if (!args.Cancel)
                {
                    if (this.SelectedItems.Count == 0)
                    {
                        if (MessageBox.Show("当前行将被删除", "DataGrid", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            DeleteCurrentRow();
                            RowDeleted?.Invoke(this, new DataGridRowDeletedEventArgsEx() { DeletedItem = args.DeletedItem, DeletedItems = args.DeletedItems });
                        }
                    }
                    else
                    {
                        // The selection is copied into a list before deleting, because
                        // SelectedItems empties as the rows go.
                        DataGridRowDeletedEventArgsEx args1 = new DataGridRowDeletedEventArgsEx()
                        {
                            DeletedItem = this.SelectedItems[0],
                            DeletedItems = this.SelectedItems.Cast<object>().ToList()
                        };
                        if (MessageBox.Show($"选中的{SelectedItems.Count} 行将被删除,删除后数据可能无法恢复", "DataGrid", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                        {
                            object tag = null;
                            if (DataSource != null)
                            {
                                DataRow row = DataSource.NewRow();
                                var deleteRow = (GetCurrentItem() as DataRowView).Row;
                                row.ItemArray = deleteRow.ItemArray;
                                tag = row;
                            }

                            // In row mode, RowDeleted is raised only when DeleteSelectedRow
                            // reports success.
                            if (DeleteSelectedRow())
                                RowDeleted?.Invoke(this, args1);
                        }
                    }
                }
            }
            else
            {
                System.Windows.MessageBox.Show("请选择您要删除的行,或点击要删除的单元格");
            }
        }

        /// <summary>
        /// Selecting whole rows also selects their cells, so this condition covers both selection
        /// modes.
        /// </summary>
        protected override void OnCanExecuteDelete(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanUserDeleteRows && SelectedCells.Count > 0;
        }

        #endregion
        #region PutToExcel
        /// <summary>
        /// Raises BeginPutToExcel with null args and calls the subclass hook. With SheetMould set,
        /// it writes into that template sheet and saves the sheet's workbook to filePath. Otherwise
        /// it opens or creates a workbook at filePath. Returns the file path, or null when
        /// MPutToExcel stops early.
        /// </summary>
        public async System.Threading.Tasks.Task<string> PutToExcel(string filePath, string sheetName, bool includeHeader, int startRowIndex = 0, int startColumnIndex = 0)
        {
            BeginPutToExcel?.Invoke(this, null);
            OnBeginingPutToExcel();
            if (SheetMould == null)
            {

                return await MPutToExcel(filePath, sheetName, includeHeader, startRowIndex, startColumnIndex);
            }
            else
            {
                return await PutWorkSheet(filePath, SheetMould, includeHeader, startRowIndex, startColumnIndex);
            }
        }

        /// <summary>
        /// Extension point for subclasses that must prepare data before an export starts.
        /// </summary>
        protected virtual void OnBeginingPutToExcel()
        {
        }

        /// <summary>
        /// When no existing ExportFileName is set, the user is asked for a path, and a null result
        /// cancels the export. An existing file is exported into directly: MPutToExcel opens it and
        /// adds or reuses a sheet.
        /// </summary>
        private async void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ExportFileName) || !File.Exists(ExportFileName))
            {
                string fileAddress = WpfHelper.WpfFileHelper.GetSaveFilePath(ExportFileName, FileType.ExcelWorkBook | FileType.Excel97WorkBook);
                if (fileAddress != null)
                {
                    await PutToExcel(fileAddress, ExportSheetName, true);
                }
            }
            else
            {
                await PutToExcel(ExportFileName, ExportSheetName, true);
            }
        }

        private async Task<string> MPutToExcel(string fileAddress, string sheetName, bool includeHeader, int startRowIndex, int startColumnIndex)
        {
            if (Items == null)
            {
                MessageBox.Show(Application.Current.MainWindow, "当前DataGrid中没有数据!");
                return null;
            }
            IWorkbook xlbook = null;
            // Loading the existing workbook keeps its other sheets. A file that cannot be read is
            // replaced by a new .xlsx workbook, and the save later overwrites the file.
            if (!string.IsNullOrEmpty(fileAddress) && File.Exists(fileAddress))
            {
                try
                {
                    using (FileStream fs = new FileStream(fileAddress, FileMode.Open))
                    {
                        xlbook = WorkbookFactory.Create(fs);
                    }
                }
                catch (Exception)
                {
                    xlbook = null;
                }
            }
            if (xlbook == null)
            {
                xlbook = new XSSFWorkbook();
            }
            ISheet xlsheet = null;
            // A sheetName that is not yet used gets a new sheet. If sheetName already exists,
            // every pass of the loop finds that sheet, so the export writes over its cells. With a
            // null sheetName, the first unused SheetN name is created; for example, Sheet0 and
            // Sheet1 present gives Sheet2.
            if (sheetName != null && xlbook.GetSheet(sheetName) == null)
            {
                xlsheet = xlbook.CreateSheet(sheetName);
            }
            else
            {
                for (int i = 0; i <= 65535; i++)
                {
                    string xlsheetName = sheetName ?? "Sheet" + i;
                    if (xlbook.GetSheet(xlsheetName) == null)
                    {
                        xlsheet = xlbook.CreateSheet(xlsheetName);
                        break;
                    }
                    xlsheet = xlbook.GetSheet(xlsheetName);
                }
            }
            return await PutWorkSheet(fileAddress, xlsheet, includeHeader, startRowIndex, startColumnIndex);
        }

        /// <summary>
        /// Takes a snapshot of the visible columns on the calling thread and shows the host's busy
        /// animation. A background task then writes each column in turn, reading UI elements
        /// through the Dispatcher, and finally adds an auto filter, a frozen header, column
        /// auto-sizing and the file write.
        /// </summary>
        private async Task<string> PutWorkSheet(string fileAddress, ISheet xlsheet, bool includeHeader, int startRowIndex, int startColumnIndex)
        {
            ICellStyle headerStyle = xlsheet.Workbook.CreateCellStyle();
            // ColumnIndex is the column's position in Columns. The combo branch uses it to fetch
            // the column's cell content.
            List<ExportColumnInfo> columnInfo = Columns.Where(t => t.Visibility == Visibility.Visible).Select((t, idx) => new ExportColumnInfo()
            {
                Header = string.Format("{0}", t.Header),
                ColumnIndex = Columns.IndexOf(t),
                BindingPath = GetBindingPath(t),
                IsComboboxColumn = t is DataGridComboBoxColumn
            }).ToList();
            BaseUctFrm parent = WpfHelper.VisualHelper.GetParentObject<BaseUctFrm>(this);
            if (parent != null)
            {
                parent.AnimationConfig.MsgContent = "正在导出数据";
            }
            parent?.AnimationConfig.Show();
            Task<string> exportTask = Task.Run(() =>
            {
                // ItemsSource is a dependency property, so it is read on the UI thread.
                bool isDataView = Dispatcher.Invoke(() => ItemsSource.GetType() == typeof(DataView));
                IFont headerFont = xlsheet.Workbook.CreateFont();
                headerFont.IsBold = true;
                headerStyle.SetFont(headerFont);
                // Without a header, the start row moves up by one, so that the first data row
                // (startRowIndex + r + 1) lands on the requested start row. For example, start 0
                // with no header puts data from row 0.
                if (!includeHeader)
                {
                    startRowIndex--;
                }
                for (int c = 0; c < columnInfo.Count; c++)
                {
                    // DataTableColumnLables supplies the data type, which marks enum columns for
                    // translation to display text.
                    if (columnInfo[c].BindingPath != null && DataTableColumnLables.ContainsKey(columnInfo[c].BindingPath))
                    {
                        columnInfo[c].IsEnum = DataTableColumnLables[columnInfo[c].BindingPath].DataType != null && DataTableColumnLables[columnInfo[c].BindingPath].DataType.IsEnum;
                        columnInfo[c].DataType = DataTableColumnLables[columnInfo[c].BindingPath].DataType;
                    }
                    if (includeHeader)
                    {
                        // The header row is fetched or created once for each column and filled one
                        // cell at a time.
                        IRow headerRow = xlsheet.GetRow(startRowIndex) ?? xlsheet.CreateRow(startRowIndex);
                        ICell headerCell = headerRow.CreateCell(startColumnIndex);
                        headerCell.SetCellValue(columnInfo[c].Header ?? "");
                        headerCell.CellStyle = headerStyle;
                    }
                    string path = columnInfo[c].BindingPath;
                    if (!string.IsNullOrEmpty(path))
                    {
                        try
                        {
                            for (int r = 0; r < Items.Count; r++)
                            {
                                IRow row = xlsheet.GetRow(startRowIndex + r + 1) ?? xlsheet.CreateRow(startRowIndex + r + 1);
                                object value;
                                if (columnInfo[c].IsComboboxColumn && !columnInfo[c].IsEnum)
                                {
                                    // A row that is not drawn has no cell, so its bound value is exported.
                                    value = Dispatcher.Invoke(() => (Columns[columnInfo[c].ColumnIndex].GetCellContent(Items[r]) as ComboBox)?.Text)
                                        ?? (isDataView ? ((DataRowView)Items[r])[path] : Items[r]?.GetValueByPath(path));
                                }
                                else
                                {
                                    if (isDataView)
                                    {
                                        value = ((DataRowView)Items[r])[path];
                                    }
                                    else
                                    {
                                        value = Items[r]?.GetValueByPath(path);
                                    }
                                    if (columnInfo[c].IsEnum)
                                    {
                                        // The enum value is cast to int and used as the key into
                                        // the display dictionary. A value that cannot be cast
                                        // throws, and the catch below stops that column.
                                        value = EnumHelper.GetValueDisplayDictionary(columnInfo[c].DataType)[(int)value];
                                    }
                                }
                                // DateTime values are written as formatted text, bools as booleans
                                // and doubles rounded to two places, so 3.14159 becomes 3.14. All
                                // other values, including int and decimal, are written as text.
                                if (value is DateTime dateTime)
                                {
                                    row.CreateCell(startColumnIndex).SetCellValue(DateTimeHelper.FormatToDateTime(dateTime));
                                }
                                else if (value is bool boolean)
                                {
                                    row.CreateCell(startColumnIndex).SetCellValue(boolean);
                                }
                                else if (value is double number)
                                {
                                    row.CreateCell(startColumnIndex).SetCellValue(Math.Round(number, 2));
                                }
                                else
                                {
                                    row.CreateCell(startColumnIndex).SetCellValue(string.Format("{0}", value));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error stops only the current column. Its remaining rows stay
                            // empty and the export moves on to the next column.
                            Debug.Print(ex.Message);
                        }
                    }
                    // Advances even when a column had no path, so every visible column keeps its
                    // own sheet column.
                    startColumnIndex++;
                    Dispatcher.Invoke(() =>
                    {
                        if (parent != null)
                        {
                            // Progress is startColumnIndex over the column count. With a start
                            // column of 0 and 3 of 4 columns done, 0.75 shows as 75.00%.
                            parent.AnimationConfig.MsgContent = string.Format("正在导出数据:{0:P}", Math.Round(startColumnIndex * 1d / columnInfo.Count, 2));
                        }
                    });
                }
                if (Items?.Count > 0)
                {
                    // The filter range runs from the header row to the last data row and across
                    // the exported columns. For example, start 0 with a header, 10 items and 4
                    // columns gives rows 0–10 and columns 0–3.
                    xlsheet.SetAutoFilter(new NPOI.SS.Util.CellRangeAddress(startRowIndex, startRowIndex + Items.Count, startColumnIndex - columnInfo.Count, startColumnIndex - 1));
                    // Freezes the rows above the first data row, so the header stays in view.
                    xlsheet.CreateFreezePane(0, startRowIndex + 1);
                }
                // Auto-sizes every column from 0, including any columns left of the export's start
                // column.
                for (int i = 0; i < startColumnIndex; i++)
                {
                    xlsheet.AutoSizeColumn(i);
                }
                Dispatcher.Invoke(() =>
                {
                    parent?.AnimationConfig.Hide();
                    try
                    {
                        // FileMode.Create truncates an existing file, so the whole workbook is
                        // rewritten, including any sheets loaded from it.
                        using (FileStream fs = new FileStream(fileAddress, FileMode.Create))
                        {
                            xlsheet.Workbook.Write(fs);
                        }
                        if (AutoOpenExcel)
                        {
                            // Process.Start is given the saved file's path.
                            Process.Start(fileAddress);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Application.Current.MainWindow, ex.Message);
                    }
                });
                // The path is returned even when writing failed; that error has only been shown in
                // a message box.
                return fileAddress;
            });
            return await exportTask;
        }
        #endregion
        #region Print
        /// <summary>
        /// Builds a FlowDocument table from the visible columns, using their current widths and
        /// headers, with rows alternating between two backgrounds. It then opens it in a
        /// print-preview window.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Documents.Table table = new System.Windows.Documents.Table();
            TableRow headerRow = new TableRow() { Background = Brushes.Silver };
            TableRowGroup rowGroup = new TableRowGroup();
            double totalWidth = 0;
            table.RowGroups.Add(rowGroup);
            foreach (DataGridColumn col in Columns)
            {
                if (col.Visibility == Visibility.Visible)
                {
                    table.Columns.Add(new TableColumn() { Width = new GridLength(col.ActualWidth) });
                    totalWidth += col.ActualWidth;
                    Run headerText = new Run() { Text = string.Format("{0}", col.Header) };
                    headerRow.Cells.Add(new TableCell(new Paragraph(headerText)) { TextAlignment = TextAlignment.Center, LineHeight = ColumnHeaderHeight });
                }
            }
            rowGroup.Rows.Add(headerRow);
            for (int i = 0; i < Items.Count; i++)
            {
                TableRow row = new TableRow() { Background = i % 2 == 0 ? Brushes.WhiteSmoke : Brushes.LightGray };
                foreach (DataGridColumn col in Columns)
                {
                    if (col.Visibility == Visibility.Visible)
                    {
                        // Values are read by binding path, so combo columns print their stored
                        // values, not their display text.
                        string path = GetBindingPath(col);
                        object value;
                        if (ItemsSource.GetType() == typeof(DataView))
                        {
                            value = ((DataRowView)Items[i])[path];
                        }
                        else
                        {
                            value = Items[i]?.GetValueByPath(path);
                        }
                        // Dates and doubles are formatted the same way as in the Excel export.
                        if (value is DateTime dateTime)
                        {
                            value = DateTimeHelper.FormatToDateTime(dateTime);
                        }
                        else if (value is double number)
                        {
                            value = Math.Round(number, 2);
                        }
                        TableCell cell = new TableCell(new Paragraph(new Run() { Text = string.Format("{0}", value) }));
                        cell.TextAlignment = TextAlignment.Center;
                        row.Cells.Add(cell);
                    }
                }
                rowGroup.Rows.Add(row);
            }
            FlowDocument document = new FlowDocument() { FontFamily = FontFamily, FontSize = 12 };
            // When the total column width exceeds 816, the page width and height are swapped,
            // giving a wider page.
            if (totalWidth > 816)
            {
                document.PageWidth = 1056;
                document.PageHeight = 816;
            }
            else
            {
                document.PageWidth = 816;
                document.PageHeight = 1056;
            }
            document.Blocks.Add(table);
            // Setting the column width to the page width keeps the document to a single text
            // column per page.
            document.ColumnWidth = document.PageWidth;
            UctPrintDialog printDialog = new UctPrintDialog(document);
            Window window = new Window() { Content = printDialog, Title = "打印 " + ExportSheetName };
            window.ShowDialog();
        }
        #endregion
        #endregion
        #region Propertys
        /// <summary>
        /// 筛选的字段
        /// </summary>
        public QueryOperator FilterModel
        {
            // Defaults to Contain. Setting this property does not rerun the filter by itself; the
            // operator picker, the filter text or the column choice does.
            get { return (QueryOperator)GetValue(FilterModelProperty); }
            set { SetValue(FilterModelProperty, value); }
        }
        /// <summary>
        /// FilterModelProperty
        /// </summary>
        public static readonly DependencyProperty FilterModelProperty =
            DependencyProperty.Register("FilterModel", typeof(QueryOperator), typeof(SmartGrid), new PropertyMetadata(QueryOperator.Contain));
        /// <summary>
        /// 用于保存方案的设置
        /// </summary>
        public static DataTable ControlTable { get; set; }
        /// <summary>
        /// 表格导出时保存文件名称
        /// </summary>
        public string ExportFileName { get; set; } = null;
        /// <summary>
        /// 表格导出到Excel时Sheet名称
        /// </summary>
        public string ExportSheetName { get; set; } = null;
        /// <summary>
        /// 导出到表格中时,使用的EXCEL Sheet 母版
        /// </summary>
        public ISheet SheetMould { get; set; } = null;
        /// <summary>
        /// 主键,用于Filter 数据库
        /// </summary>
        public string ParimaryKey { get; set; } = "ID";
        /// <summary>
        /// 导出到Excel 后自动打开Excel
        /// </summary>
        public bool AutoOpenExcel { get; set; } = true;


        /// <summary>
        /// 是否处于编辑状态
        /// </summary>
        public bool IsEditing
        {
            // Set true by OnBeginningEdit and false by OnCellEditEnding. The drag detection in
            // OnPreviewMouseLeftButtonDown is skipped while it is true.
            get; set;
        }
        /// <summary>
        /// 是否是左键拖动模式
        /// </summary>
        public bool IsDragging { get; set; }
        /// <summary>
        /// 是否显示汇总
        /// </summary>
        public bool ShowFooter
        {
            get
            {
                return Convert.ToBoolean(GetValue(ShowFooterProperty));
            }
            set
            {
                SetValue(ShowFooterProperty, value);
            }
        }

        /// <summary>
        /// ShowFooterProperty
        /// </summary>
        public static readonly DependencyProperty ShowFooterProperty =
            DependencyProperty.Register("ShowFooter", typeof(bool), typeof(SmartGrid), new PropertyMetadata(true));
        /// <summary>
        /// 复选框是否可见
        /// </summary>
        public bool CanMulEdit
        {
            get { return (bool)GetValue(CanMulEditProperty); }
            set { SetValue(CanMulEditProperty, value); }
        }
        /// <summary>
        /// CanMulEditProperty
        /// </summary>
        public static readonly DependencyProperty CanMulEditProperty =
            DependencyProperty.Register("CanMulEdit", typeof(bool), typeof(SmartGrid), new PropertyMetadata(true));
        /// <summary>
        /// 根据FilteringColmnName中的列名以及对应的FilterModel 来过滤DataView
        /// </summary>
        public string FilterString
        {
            // Each change runs OnFileterStringPropertChanged, which restarts the debounce timer.
            // The filter is applied about one second after the last change.
            get { return (string)GetValue(FilterStringProperty); }
            set { SetValue(FilterStringProperty, value); }
        }
        /// <summary>
        /// FilterStringProperty
        /// </summary>
        public static readonly DependencyProperty FilterStringProperty =
            DependencyProperty.Register("FilterString", typeof(string), typeof(SmartGrid), new PropertyMetadata("", OnFileterStringPropertChanged));
        /// <summary>
        /// One-second debounce timer. OnApplyTemplate attaches its Elapsed handler and turns
        /// AutoReset off, so before the template is applied, starting it runs no filter.
        /// </summary>
        private System.Timers.Timer filterDelay = new System.Timers.Timer(1000);
        private static void OnFileterStringPropertChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmartGrid gd = d as SmartGrid;
            if (gd != null)
            {
                // Stop then Start restarts the full interval.
                gd.filterDelay.Stop();
                gd.filterDelay.Start();
            }
        }
        /// <summary>
        /// 子控件
        /// </summary>
        public object ChildContent
        {
            get { return (object)GetValue(ChildContentProperty); }
            set { SetValue(ChildContentProperty, value); }
        }
        /// <summary>
        /// ChildContentProperty
        /// </summary>
        public static readonly DependencyProperty ChildContentProperty =
            DependencyProperty.Register("ChildContent", typeof(object), typeof(SmartGrid), new PropertyMetadata(null));
        /// <summary>
        /// 显示表格头信息
        /// </summary>
        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }
        /// <summary>
        /// ShowHeaderProperty
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty =
            DependencyProperty.Register("ShowHeader", typeof(bool), typeof(SmartGrid), new PropertyMetadata(true));
        /// <summary>
        /// 显示悬浮提示信息
        /// </summary>
        public bool ShowRowTips
        {
            get { return (bool)GetValue(ShowRowTipsProperty); }
            set { SetValue(ShowRowTipsProperty, value); }
        }
        /// <summary>
        /// ShowRowTipsProperty
        /// </summary>
        public static readonly DependencyProperty ShowRowTipsProperty =
            DependencyProperty.Register("ShowRowTips", typeof(bool), typeof(SmartGrid), new PropertyMetadata(true));
        /// <summary>
        /// 显示过滤查找栏
        /// </summary>
        public bool ShowSearchBar
        {
            get { return (bool)GetValue(ShowSearchBarProperty); }
            set { SetValue(ShowSearchBarProperty, value); }
        }
        /// <summary>
        /// ShowSearchBarProperty
        /// </summary>
        public static readonly DependencyProperty ShowSearchBarProperty =
            DependencyProperty.Register("ShowSearchBar", typeof(bool), typeof(SmartGrid), new PropertyMetadata(true));
        /// <summary>
        /// 批量编辑命令
        /// </summary>
        public DelegateCommand MultiEditCommand
        {
            // The constructor assigns a command that runs MultiEdit.
            get { return (DelegateCommand)GetValue(MultiEditCommandProperty); }
            set { SetValue(MultiEditCommandProperty, value); }
        }
        /// <summary>
        /// MultiEditCommandProperty
        /// </summary>
        public static readonly DependencyProperty MultiEditCommandProperty =
            DependencyProperty.Register("MultiEditCommand", typeof(DelegateCommand), typeof(SmartGrid), new PropertyMetadata(null));
        /// <summary>
        /// 添加数据来源路径
        /// </summary>
        public string SourceFileName { get; set; }
        /// <summary>
        /// 是否由手动变动同步
        /// </summary>
        public bool IsAutoUpdate
        {
            // Defaults to false. When true, cell edits, batch edits and deletes are also written
            // to SourceTable.
            get { return (bool)GetValue(IsAutoUpdateProperty); }
            set { SetValue(IsAutoUpdateProperty, value); }
        }
        /// <summary>
        /// IsAutoUpdateProperty
        /// </summary>
        public static readonly DependencyProperty IsAutoUpdateProperty =
            DependencyProperty.Register("IsAutoUpdate", typeof(bool), typeof(SmartGrid), new PropertyMetadata(false));
        /// <summary>
        /// Table gateway used for all database writes. It must be set before IsAutoUpdate edits or
        /// deletes. DeleteSelectedRow and OnCellEditEnding check it and report its absence.
        /// </summary>
        public ITable SourceTable { get; set; }

        /// <summary>
        /// 是否显示表格头下方的控制按钮
        /// </summary>
        public bool IsShowHederButton
        {
            get { return (bool)GetValue(IsShowHederButtonProperty); }
            set { SetValue(IsShowHederButtonProperty, value); }
        }
        /// <summary>
        /// IsShowHederButtonProperty
        /// </summary>
        public static readonly DependencyProperty IsShowHederButtonProperty =
            DependencyProperty.Register("IsShowHederButton", typeof(bool), typeof(SmartGrid), new PropertyMetadata(true));

        public Dictionary<string, SmartGridHeaderMapping> DataTableColumnLables { get; set; } = new Dictionary<string, SmartGridHeaderMapping>();
        #region DataSource
        /// <summary>
        /// 数据源
        /// </summary>
        public DataTable DataSource
        {
            get { return _DataSource; }
            set
            {
                // Assigning the same table again does nothing, so the reordering and filtering
                // below are skipped.
                if (value != _DataSource)
                {
                    _DataSource = value;
                    if (value != null)
                    {
                        if (DataTableColumnLables != null)
                        {
                            int i = 0;
                            // Moves the listed columns to the front in key order. For example,
                            // keys [B, A] over table columns A, B, C give B, A, C.
                            foreach (var item in DataTableColumnLables.Keys.ToList())
                            {
                                if (value.Columns[item] != null)
                                {
                                    value.Columns[item].SetOrdinal(i);
                                    i++;
                                }
                            }
                            // AcceptChanges also clears pending row states. Rows edited before
                            // assignment are no longer Modified, and DtMuleditCallback will not
                            // send them.
                            value.AcceptChanges();
                        }

                    }
                    // A null table clears ItemsSource.
                    ItemsSource = _DataSource?.DefaultView;

                    // _filterString stays null until OnFilter first runs, so a fresh grid does not
                    // filter on assignment.
                    if (_filterString != null)
                    {
                        OnFilter(_filterString);
                    }
                }
            }
        }
        /// <summary>
        /// 数据记录条数
        /// </summary>
        internal int ItemsSourceCount
        {
            // Counted once in OnItemsSourceChanged by enumerating the source. Items added to the
            // collection later do not change it.
            get { return (int)GetValue(ItemsSourceCountProperty); }
            set { SetValue(ItemsSourceCountProperty, value); }
        }

        /// <summary>
        /// ItemsSourceCountProperty
        /// </summary>
        internal static readonly DependencyProperty ItemsSourceCountProperty =
            DependencyProperty.Register("ItemsSourceCount", typeof(int), typeof(SmartGrid), new PropertyMetadata(0));
        /// <summary>
        /// Sum
        /// </summary>
        internal double? Sum
        {
            // Sum, Count and Avg are set by OnSelectedCellsChanged for a multi-cell selection and
            // cleared otherwise.
            get { return (double?)GetValue(SumProperty); }
            set { SetValue(SumProperty, value); }
        }

        /// <summary>
        /// SumProperty
        /// </summary>
        internal static readonly DependencyProperty SumProperty =
            DependencyProperty.Register("Sum", typeof(double?), typeof(SmartGrid), new PropertyMetadata(null));
        /// <summary>
        ///数据集计数
        /// </summary>
        internal int? Count
        {
            get { return (int?)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }

        /// <summary>
        /// CountProperty
        /// </summary>
        internal static readonly DependencyProperty CountProperty =
            DependencyProperty.Register("Count", typeof(int?), typeof(SmartGrid), new PropertyMetadata(null));
        /// <summary>
        /// Avg
        /// </summary>
        internal double? Avg
        {
            get { return (double?)GetValue(AvgProperty); }
            set { SetValue(AvgProperty, value); }
        }

        /// <summary>
        /// AvgProperty
        /// </summary>
        internal static readonly DependencyProperty AvgProperty =
            DependencyProperty.Register("Avg", typeof(double?), typeof(SmartGrid), new PropertyMetadata(null));
        /// <summary>
        /// 在控件被拖动放下之后触发介绍
        /// </summary>
        public Action<string> FileDragDropHander;
        #endregion

        #endregion
        #region Constructors

        static SmartGrid()
        {
            // 这个OverrideMetadata非常重要，
            // 并且一定要在构造函数之前执行 。
            // 在WPF里面，FrameworkElement类有一个DefaultStyleKeyProperty依赖属性，
            // 它定义并实现了一个依赖属性控件类型的元数据标准。
            // 告诉它你需要特定的DefaultStyleKey,你应该type like this:
            // “Tell it that you want the DefaultStyleKeyProperty to have a different metadata with your DefaultStyleKey.”
            // 用DefaultStyleKey代表改变默认依赖属性的样式键
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SmartGrid),
                new FrameworkPropertyMetadata(typeof(SmartGrid)));
        }

        public SmartGrid()
        {
            // The style is loaded by the first instance only. Its dictionary is merged into that
            // instance's resources, and later instances reuse the static style.
            if (DataGridCheckColumnStyle == null)
            {
                Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/SCADA.CommonCtrl;component/WpfControl/SmartGrid/Themes/CheckBoxColumnStyle.xaml", UriKind.Relative) });
                DataGridCheckColumnStyle = Resources["CheckBoxColumnStyle"] as Style;
            }
            Count = 0;
            // The command can execute only for a cell selection with no whole rows selected and at
            // least one editable cell.
            MultiEditCommand = new DelegateCommand(MultiEdit, () => SelectedItems.Count == 0 && SelectedCells.Count >= 1 && SelectedCells.Any(t => !t.Column.IsReadOnly));
            // Keeps the column picker's list in step when columns are added or removed.
            Columns.CollectionChanged += Columns_CollectionChanged;
            AllowDrop = true;
            // The Find command fades the search bar in over 200 ms. The close button wired in
            // OnApplyTemplate fades it out again.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, (s, e) =>
            {
                DoubleAnimation showAnimation = new DoubleAnimation() { To = 1, Duration = new TimeSpan(0, 0, 0, 0, 200) };
                searchBar.BeginAnimation(OpacityProperty, showAnimation);
            }));
        }

        internal SmartGrid(Type ModelType, params string[] DefaultColumn) : this()
        {
            // Runs after the parameterless constructor, so the resources and handlers exist before
            // the columns are added.
            AutoAddColumn(ModelType, DefaultColumn);
        }

        /// <summary>
        /// Raised after a committed cell edit, carrying the column header, binding path and edited
        /// value.
        /// </summary>
        public event EventHandler<DataGridCellEditEndingEventArgsEx> CellValueChange;

        public event EventHandler<FileDragEventArgs> FileDragDrop;

        public event EventHandler<EventArgs> AfterDataSourceFilter;

        public event EventHandler<DataGridCurrentItemChanged> CurrentItemChanged;

        /// <summary>
        /// Raised at the start of PutToExcel with null event args.
        /// </summary>
        public event EventHandler BeginPutToExcel;

        /// <summary>
        /// Handlers can set Cancel to stop the delete before the user is asked to confirm.
        /// </summary>
        public event EventHandler<DataGridRowDeletedEventArgsEx> BeginRowDelete;

        public event EventHandler<DataGridRowDeletedEventArgsEx> RowDeleted;
        protected override void OnPreviewDrop(DragEventArgs e)
        {
            base.OnPreviewDrop(e);
        }
        /// <summary>
        /// Acts only when a subscriber exists. Only dropped spreadsheet files are passed on:
        /// FileDragDrop gets all of them and FileDragDropHander gets the first. A drag with no file
        /// list gives an empty array.
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (FileDragDrop != null || FileDragDropHander != null)
            {
                var fileType = FileType.SpreadSheet | FileType.ExcelWorkBook;
                string[] fileList = (string[])e.Data.GetData(DataFormats.FileDrop) ?? new string[0];
                var files = fileList.Where(t => FileHelper.CheckFileType(t, fileType));
                if (files.Count() > 0)
                {
                    FileDragDrop?.Invoke(this, new FileDragEventArgs()
                    {
                        FileName = files.First(),
                        FileNames = files.ToList(),
                    });
                    FileDragDropHander?.Invoke(files.First());
                }
            }

        }
        /// <summary>
        /// Every drag over the grid is accepted as Copy and marked handled, whatever it carries.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
        #endregion
        #region Template
        /// <summary>
        /// Finds the template parts by name and wires their handlers. A missing part throws, and
        /// the catch only traces it, so every part after the failing one stays unwired.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                base.OnApplyTemplate();
                cb_ColumnsName = (Xceed.Wpf.Toolkit.CheckComboBox)Template.FindName("PART_ColumnNameFilter", this);
                cb_Oprater = (ComboBox)Template.FindName("PART_OpraterFilter", this);
                ExportButton = (IconButton)Template.FindName("PART_SaveBtn", this);
                ExportButton.Click += ExportButton_Click;
                PrintButton = (IconButton)Template.FindName("PART_PrintBtn", this);
                PrintButton.Click += PrintButton_Click;
                searchBar = (Grid)Template.FindName("PART_SearchBar", this);
                Button closeSearchBarButton = (Button)Template.FindName("Btn_CloseSearchBar", this);
                closeSearchBarButton.Click += (s, e) =>
                {
                    DoubleAnimation hideAnimation = new DoubleAnimation() { To = 0, Duration = new TimeSpan(0, 0, 0, 0, 200) };
                    searchBar.BeginAnimation(OpacityProperty, hideAnimation);
                    Focus();
                };
                txt_Filter = (SmartTextBox)Template.FindName("Txt_Filter", this);
                cb_ColumnsName.DisplayMemberPath = "Header";
                // The operator picker lists the QueryOperator display dictionary, with the enum
                // value as the selected value and the display text shown.
                cb_Oprater.ItemsSource = (Dictionary<object, string>)EnumHelper.GetDisplayDictionary(typeof(QueryOperator));
                cb_Oprater.DisplayMemberPath = "Value";
                cb_Oprater.SelectedValuePath = "Key";
                cb_Oprater.SelectionChanged += OpraterComboBox_SelectionChanged;
                // The handler is attached before SelectAll below, so selecting every column here
                // also restarts the debounce timer.
                cb_ColumnsName.ItemSelectionChanged += Cb_ColumnsName_ItemSelectionChanged;
                filterDelay.Elapsed += FilterDelay_Elapsed;
                // With AutoReset off, each start raises Elapsed once.
                filterDelay.AutoReset = false;
                // A snapshot list of the visible columns. All are selected, so by default the
                // filter checks every visible column.
                cb_ColumnsName.ItemsSource = Columns?.Where(t => t.Visibility == Visibility.Visible)?.ToList();
                cb_ColumnsName.SelectAll();
                btn_backtop = (ToolBarButton)Template.FindName("PART_BackToUpBtn", this);
                btn_backtop.Click += Btn_backtop_Click;
                btn_tobuttom = (ToolBarButton)Template.FindName("PART_GoToButtonBtn", this);
                btn_tobuttom.Click += Btn_tobuttom_Click;
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("{0}", ex));
            }
        }

        private void Btn_tobuttom_Click(object sender, RoutedEventArgs e)
        {
            ScrollToEnd();
        }

        private void Btn_backtop_Click(object sender, RoutedEventArgs e)
        {
            // Scroll is null until a ScrollViewer can be found, and then the click does nothing.
            if (Scroll != null)
            {
                Scroll.ScrollToHome();
            }
        }

        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            var visibleColumns = Columns.Where(t => t.Visibility == Visibility.Visible);
            if (cb_ColumnsName != null)
            {
                // A lazy query, re-evaluated when the picker enumerates it. A change of column
                // visibility alone does not raise CollectionChanged, so it does not refresh the
                // list.
                cb_ColumnsName.ItemsSource = visibleColumns;
            }
        }
        #endregion
        #region Set ContextMenu
        // The handlers of the last menu, taken off before a new menu is set.
        private MouseButtonEventHandler columnMenuRightButtonDown;
        private EventHandler<DataGridColumnReorderingEventArgs> columnMenuReordering;
        private EventHandler<DataGridColumnEventArgs> columnMenuReordered;
        /// <summary>
        /// Rebuilt on each ItemsSource change. The menu has a filter toggle for the right-clicked
        /// column, show-all and first-column-only entries, a separator, and one checkable entry per
        /// visible column bound to that column's visibility. Right-clicking a header attaches the
        /// menu to it.
        /// </summary>
        private void SetColumnContextMenu()
        {
            // On the first call these fields are null, and removing a null handler has no effect.
            MouseRightButtonDown -= columnMenuRightButtonDown;
            ColumnReordering -= columnMenuReordering;
            ColumnReordered -= columnMenuReordered;

            ContextMenu cm = new ContextMenu();
            VisibilityToBoolConverter resultConvert = new VisibilityToBoolConverter();
            Thickness thickness = new Thickness(0, 2, 0, 2);
            MenuItem filter = new MenuItem() { Header = "筛选", FontSize = FontSize, Margin = thickness };
            MenuItem showAllColumns = new MenuItem() { Header = "全部显示", FontSize = FontSize, Margin = thickness };
            MenuItem hideAllColumns = new MenuItem() { Header = "仅第一列", FontSize = FontSize, Margin = thickness };
            cm.Items.Add(filter);
            cm.Items.Add(showAllColumns);
            cm.Items.Add(hideAllColumns);
            cm.Items.Add(new Separator());

            // Tag is set to the right-clicked column. Toggling adds or removes that column from
            // the filter's column selection.
            filter.Click += (s, e) =>
            {
                filter.IsChecked = !filter.IsChecked;
                if (filter.IsChecked)
                {
                    cb_ColumnsName.SelectedItems.Add(filter.Tag);
                }
                else
                {
                    cb_ColumnsName.SelectedItems.Remove(filter.Tag);
                }
            };
            showAllColumns.Click += (s, e) =>
            {
                foreach (var item in Columns)
                {
                    item.Visibility = Visibility.Visible;
                }
            };
            // Keeps only the column at position 0 in Columns. This is collection order, not
            // display order.
            hideAllColumns.Click += (s, e) =>
            {
                foreach (var item in Columns)
                {
                    if (Columns.IndexOf(item) != 0)
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            };
            // Only columns visible when the menu is built get an entry. Hidden ones come back only
            // through show-all.
            foreach (var col in Columns)
            {
                if (col.Visibility == Visibility.Visible)
                {
                    MenuItem mi = new MenuItem() { Header = col.Header, FontSize = FontSize, Margin = thickness };
                    Binding filterBinding = new Binding()
                    {
                        Path = new PropertyPath(nameof(DataGridColumn.Visibility)),
                        Source = col,
                        Mode = BindingMode.TwoWay,
                        Converter = resultConvert,
                    };
                    mi.SetBinding(MenuItem.IsCheckedProperty, filterBinding);
                    mi.Click += (s, e) =>
                    {
                        // The item is not made checkable, so the click flips IsChecked itself. The
                        // two-way binding then passes the new state through the converter to the
                        // column's Visibility.
                        mi.IsChecked = !mi.IsChecked;
                    };
                    cm.Items.Add(mi);
                }
            }
            foreach (var item in cm.Items)
            {
                if (item is MenuItem menuItem)
                {
                    // The resource reference replaces the FontSize given above with the
                    // DefaultFontSize resource.
                    menuItem.SetResourceReference(MenuItem.FontSizeProperty, "DefaultFontSize");
                }
            }
            // Walks up the visual tree from the clicked element. Clicks outside a column header
            // leave the menus unchanged.
            MouseRightButtonDown += columnMenuRightButtonDown = (s, e) =>
            {
                DependencyObject dep = e.OriginalSource as DependencyObject;
                // iteratively traverse the visual tree
                while ((dep != null) &&
                        !(dep is DataGridColumnHeader))
                {
                    dep = VisualTreeHelper.GetParent(dep);
                }

                if (dep != null && dep is DataGridColumnHeader)
                {
                    DataGridColumnHeader _ColumnHeader = (DataGridColumnHeader)dep;
                    _ColumnHeader.ContextMenu = cm;
                    MenuItem currentFilteMenu = (MenuItem)cm.Items[0];
                    currentFilteMenu.Tag = _ColumnHeader.Column;
                    // The filter entry is checked only if this column is in the picker's current
                    // selection.
                    currentFilteMenu.IsChecked = false;
                    foreach (var column in cb_ColumnsName.SelectedItems)
                    {
                        if (column == _ColumnHeader.Column)
                        {
                            currentFilteMenu.IsChecked = true;
                            break;
                        }
                    }
                }
            };
            int startColumnIndex = 0;
            int endColumnIndex = 0;
            object tmpMenuItem = null;
            // Takes out the menu entry at the moving column's starting DisplayIndex.
            // ColumnReordered puts that entry back at the new DisplayIndex.
            this.ColumnReordering += columnMenuReordering = (s, e) =>
            {
                startColumnIndex = e.Column.DisplayIndex;
                tmpMenuItem = cm.Items[startColumnIndex];
                cm.Items.RemoveAt(startColumnIndex);
            };
            this.ColumnReordered += columnMenuReordered = (s, e) =>
            {
                endColumnIndex = e.Column.DisplayIndex;
                cm.Items.Insert(endColumnIndex, tmpMenuItem);
            };
        }
        #endregion
        #region OnCellEdieting
        /// <summary>
        /// Handles committed edits only. It reads the edited value from the editing element. With
        /// IsAutoUpdate, it writes that value to SourceTable keyed by the primary key, and a failed
        /// or impossible update cancels the edit. The base call and CellValueChange follow in both
        /// cases.
        /// </summary>
        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            IsEditing = false;
            if (e.EditAction == DataGridEditAction.Commit && !e.Cancel)
            {
                var bindPath = "";
                DataGridCellEditEndingEventArgsEx e1 = new DataGridCellEditEndingEventArgsEx(e.Column, e.Row, e.EditingElement, e.EditAction)
                {
                    HeaderName = Convert.ToString(e.Column.Header)
                };
                var control = e.EditingElement;
                e1.BindingPath = GetBindingPath(e.Column);
                // DataGridComboBoxColumn does not derive from DataGridBoundColumn, so combo edits
                // take the else branch. Template columns and other editors leave Value null.
                if (typeof(DataGridBoundColumn).IsAssignableFrom(e.Column.GetType()))
                {
                    if (control is TextBox txt)
                    {
                        e1.Value = txt.Text;
                    }
                    else if (control is CheckBox cbx)
                    {
                        e1.Value = cbx.IsChecked;
                    }
                    else if (control is Xceed.Wpf.Toolkit.DateTimePicker picker)
                    {
                        e1.Value = picker.Value;
                    }
                }
                else
                {
                    if (e.Column is DataGridComboBoxColumn comboxCol)
                    {
                        e1.Value = ((ComboBox)e.EditingElement).SelectedValue;
                    }
                }

                if (IsAutoUpdate)
                {
                    // The key column is resolved as a header first, then defaults to "ID", as in
                    // the delete methods.
                    var filterColName = GetBindingPath(ParimaryKey);
                    if (filterColName == null)
                    {
                        filterColName = "ID";
                    }
                    // The default database column name is the grid binding path. For object items,
                    // a ColumnAttribute can rename it.
                    bindPath = e1.BindingPath;

                    object filterColValue;
                    if (e.Row.Item.GetType() == typeof(DataRowView))
                    {
                        filterColValue = ((DataRowView)e.Row.Item)[filterColName];
                    }
                    else
                    {
                        filterColValue = e.Row.Item.GetValueByPath(filterColName);
                        var prop = e.Row.Item.GetPropertyInfoByPath(e1.BindingPath);
                        var attr = prop?.GetCustomAttribute<ColumnAttribute>();
                        if (attr != null)
                        {
                            bindPath = attr.Name;
                        }
                    }

                    if (SourceTable != null)
                    {
                        List<UpdateItem> updateItems = new List<UpdateItem>() {
                            new UpdateItem(bindPath, e1.Value) };
                        // Audit stamps are added only for DataView sources that have the audit
                        // columns. They are also written into the row, so the grid shows them.
                        var view = ItemsSource as DataView;
                        if (view != null)
                        {
                            if (view.Table.Columns[Col_ModifyTime] != null)
                            {
                                DateTime? datetime = SourceTable.DataBase.GetDate();
                                updateItems.Add(new UpdateItem(Col_ModifyTime, datetime));
                                ((DataRowView)e.Row.Item)[Col_ModifyTime] = datetime;
                            }
                            if (view.Table.Columns[Col_ModifyUser] != null && SourceTable?.DataBase?.User != null)
                            {
                                string user = SourceTable.DataBase.User?.UserName;
                                updateItems.Add(new UpdateItem(Col_ModifyUser, user));
                                ((DataRowView)e.Row.Item)[Col_ModifyUser] = user;
                            }
                        }

                        // A single-key update. On failure the edit is cancelled and the cell goes
                        // back to its previous value.
                        if (!SourceTable.Update(filterColName, filterColValue, updateItems.ToArray()))
                        {
                            System.Windows.MessageBox.Show("更新失败,详细信息请查看日志", "SmartGrid");
                            e.Cancel = true;
                            CancelEdit();
                        }



                    }
                    else
                    {
                        System.Windows.MessageBox.Show("SourceTable 不能为空", "SmartGrid");
                        e.Cancel = true;
                        CancelEdit();
                    }
                }
                base.OnCellEditEnding(e);
                CellValueChange?.Invoke(this, e1);
            }
        }
        private object OldValue { get; set; }
        /// <summary>
        /// Records OldValue and sets IsEditing. For DataRowView items OldValue is the cell value.
        /// Any exception sets OldValue to null, leaves IsEditing unchanged, and the edit still
        /// begins.
        /// </summary>
        protected override void OnBeginningEdit(DataGridBeginningEditEventArgs e)
        {

            try
            {
                if (e.Row.Item.GetType() == typeof(DataRowView))
                {
                    OldValue = ((DataRowView)e.Row.Item)[GetBindingPath(e.Column)];
                }
                else
                {
                    OldValue = e.Row.Item.GetPropertyInfoByPath(GetBindingPath(e.Column));
                }

                IsEditing = true;
            }
            catch (Exception)
            {
                OldValue = null;
            }
            base.OnBeginningEdit(e);
        }
        #endregion

        #region SelectedCellsChanged
        protected override void OnSelectedCellsChanged(SelectedCellsChangedEventArgs e)
        {
            // Commits any open row edit before the selection is summarised.
            CommitEdit(DataGridEditingUnit.Row, true);
            // Summaries apply only to a selection of more than one cell with no whole rows
            // selected. In that mode the clipboard copy includes headers.
            if (SelectedItems.Count == 0 && SelectedCells.Count > 1)
            {
                ClipboardCopyMode = DataGridClipboardCopyMode.IncludeHeader;
                int count = 0;
                double sum = 0;
                foreach (DataGridCellInfo cell in SelectedCells)
                {
                    // Every selected cell counts, numeric or not, so non-numeric cells lower the
                    // average. For example, cells 2, 4 and x give sum 6, count 3 and average 2.
                    count++;
                    string path = GetBindingPath(cell.Column);
                    if (path != null)
                    {
                        if (cell.Item.GetType() == typeof(DataRowView))
                        {
                            DataRowView rowView = (DataRowView)cell.Item;
                            // Information.IsNumeric also accepts numeric strings, so a text cell
                            // holding 12 adds 12 to the sum.
                            if (rowView.Row.Table.Columns[path] != null && Information.IsNumeric(rowView.Row[path]))
                            {
                                sum += Convert.ToDouble(rowView.Row[path]);
                            }
                        }
                        else
                        {
                            object value = cell.Item?.GetValueByPath(path);
                            if (Information.IsNumeric(value))
                            {
                                sum += Convert.ToDouble(value);
                            }
                        }
                    }
                }
                Sum = sum;
                Count = count;
                if (count != 0)
                {
                    Avg = sum / count;
                }
            }
            else
            {
                ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                Sum = null;
                Count = 0;
                Avg = null;
            }
            base.OnSelectedCellsChanged(e);
        }
        #endregion

        #region OnLoadingRow
        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            // Row headers show a 1-based position, set each time a row container is loaded.
            e.Row.Header = e.Row.GetIndex() + 1;
            base.OnLoadingRow(e);
        }
        #endregion

        #region OnItemsSourceChanged
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // The cache is cleared because the new source can change which columns exist and how
            // they bind.
            columnPathCache.Clear();
            if (newValue == null)
            {
                return;
            }
            ItemsSourceCount = 0;
            // Counts the items by enumerating the whole source once.
            System.Collections.IEnumerator enumerator = ItemsSource.GetEnumerator();
            while (enumerator.MoveNext())
            {
                ItemsSourceCount++;
            }

            // For a DataView with ControlTable set, rows whose TableName_Str matches the table
            // name describe extra columns, in ShowQuence order. Each column is created only when
            // its DataType resolves to a .NET type, either through the embedded language.xml map
            // or directly through Type.GetType.
            if (newValue.GetType() == typeof(DataView))
            {
                if (ControlTable != null)
                {
                    DataTable dt = ((DataView)newValue).Table;
                    var dtcolumns = (from p in ControlTable.AsEnumerable()
                                     where p.Field<string>("TableName_Str") == dt.TableName
                                     select new { TableName = p.Field<string>("TableName_Str"), ColumnName = p.Field<string>("ColumnName_Str"), NormalDisplayName = p.Field<string>("NormalDisplayName_Str"), SpecialDisplayName = p.Field<string>("SpecialDisplayName_Str"), IsShow = p.Field<bool>("IsShow_Bit"), ShowQuence = p.Field<int?>("ShowQuence_Int"), IsReadOnly = p.Field<bool>("IsReadOnly_bit"), IsVisibility = p.Field<bool>("IsVisibility_Bit"), DataType = p.Field<string>("DataType_Str"), DisplayFormat = p.Field<string>("DisplayFormat_Str"), StyleKey = p.Field<string>("StyleKey_Str") })
                                    .OrderBy(p => p.ShowQuence);
                    Assembly assm = typeof(SmartGrid).Assembly;
                    // Without the embedded resource, no configured columns are added.
                    var fs = assm.GetManifestResourceStream("SCADA.CommonLib.Resources.language.xml");

                    if (fs != null)
                    {
                        XElement languageXml = XElement.Load(fs);
                        List<XElement> types = languageXml.Elements("Language").Where(c => c.Attribute("From").Value.Equals("SQL") && c.Attribute("To").Value.Equals("C# System Types")).ToList();

                        foreach (var item in dtcolumns)
                        {

                            // Skips configuration rows whose column is already bound in the grid.
                            if (GetColumn(item.ColumnName) == null)
                            {
                                if (item.IsShow)
                                {
                                    // The SQL type is cut at '(' before the lookup. For example,
                                    // nvarchar(20) is looked up as nvarchar.
                                    var xml = types.Elements("Type").Where(t => t.Attribute("From").Value == item.DataType?.Split('(')[0]).FirstOrDefault();
                                    if (item.DataType != null && (xml != null || Type.GetType(item.DataType) != null))
                                    {
                                        DataGridBoundColumn col = null;
                                        var paraType = xml == null ? Type.GetType(item.DataType) : Type.GetType(xml?.Attribute("To")?.Value);
                                        // DateTime columns get a date-picker column; all other
                                        // types get a text column.
                                        if (paraType == typeof(DateTime))
                                        {
                                            col = new DataGridDatePickColumn();
                                        }
                                        else
                                        {
                                            col = new DataGridTextColumn();
                                        }
                                        col.Binding = new Binding(item.ColumnName) { Mode = BindingMode.TwoWay };
                                        col.IsReadOnly = item.IsReadOnly;

                                        if (!item.IsVisibility)
                                        {
                                            col.Visibility = Visibility.Collapsed;
                                        }

                                        // A non-empty SpecialDisplayName takes precedence over
                                        // NormalDisplayName.
                                        if (!string.IsNullOrEmpty(item.SpecialDisplayName))
                                        {
                                            col.Header = item.SpecialDisplayName;
                                        }
                                        else
                                        {
                                            col.Header = item.NormalDisplayName;
                                        }
                                        if (!string.IsNullOrEmpty(item.DisplayFormat))
                                        {
                                            col.Binding.StringFormat = item.DisplayFormat;
                                        }
                                        if (!string.IsNullOrEmpty(item.StyleKey))
                                        {
                                            col.CellStyle = (Style)Application.Current.Resources[item.StyleKey];
                                        }
                                        // A null or out-of-range ShowQuence appends the column.
                                        // Otherwise the column is inserted at that position. For
                                        // example, with 3 columns, ShowQuence 5 appends and
                                        // ShowQuence 1 inserts at position 1.
                                        if (item.ShowQuence == null || Columns.Count < item.ShowQuence)
                                        {
                                            Columns.Add(col);
                                        }
                                        else
                                        {
                                            Columns.Insert((int)item.ShowQuence, col);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                // Audit columns are considered for every DataView source, with or without
                // ControlTable.
                CreateAttachColumn(newValue);
            }

            foreach (var item in Columns)
            {
                var valuePath = GetBindingPath(item);

                // For object sources, a column without a header takes the property's
                // DisplayNameAttribute.
                if (item.Header == null && !string.IsNullOrEmpty(valuePath) && newValue.GetType() != typeof(DataView))
                {
                    System.ComponentModel.DisplayNameAttribute[] headerName = (System.ComponentModel.DisplayNameAttribute[])GetPropertyType(newValue.GetType(), valuePath).GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false);
                    if (headerName is object && headerName.Length > 0)
                    {
                        item.Header = headerName[0].DisplayName;
                    }
                }

                // Only bindings with no StringFormat get the default DateTime and TimeSpan
                // formats, so explicit formats are kept.
                if (item is DataGridBoundColumn && ((DataGridBoundColumn)item).Binding is object && string.IsNullOrEmpty(((DataGridBoundColumn)item).Binding.StringFormat))
                {
                    if (newValue.GetType() == typeof(DataView))
                    {
                        if (typeof(DateTime).Equals(((DataView)newValue).Table.Columns[valuePath]?.DataType))
                        {
                            ((DataGridBoundColumn)item).Binding.StringFormat = @"yyyy-MM-dd HH:mm:ss";
                        }
                        else if (typeof(TimeSpan).Equals(((DataView)newValue).Table.Columns[valuePath]?.DataType))
                        {
                            ((DataGridBoundColumn)item).Binding.StringFormat = @"{0:g}";
                        }
                    }
                    else
                    {
                        var prop = GetPropertyType(newValue.GetType(), valuePath);
                        if (prop != null)
                        {
                            // Nullable DateTime and TimeSpan properties get the same formats as
                            // the plain types.
                            if (typeof(DateTime).Equals(prop.PropertyType) || typeof(DateTime?).Equals(prop.PropertyType))
                            {
                                ((DataGridBoundColumn)item).Binding.StringFormat = @"yyyy-MM-dd HH:mm:ss";
                            }
                            else if (typeof(TimeSpan).Equals(prop.PropertyType) || typeof(TimeSpan?).Equals(prop.PropertyType))
                            {
                                ((DataGridBoundColumn)item).Binding.StringFormat = @"{0:g}";
                            }
                        }
                    }

                }
                if (item is DataGridCheckBoxColumn col)
                {
                    // The shared checkbox style is applied only when the binding updates on
                    // PropertyChanged.
                    if (col.Binding is Binding bind && bind.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged)
                    {
                        col.ElementStyle = DataGridCheckColumnStyle;
                    }
                }

            }
            // The context menu is rebuilt for the new column set.
            SetColumnContextMenu();

            if (cb_ColumnsName != null)
            {
                // Selecting all columns again discards any narrower filter-column choice and
                // restarts the debounce timer.
                cb_ColumnsName.SelectAll();
            }
            if (newValue != null)
            {
                var dv = CollectionViewSource.GetDefaultView(newValue);
                if (dv != null && dv.CanFilter)
                {
                    // A DataView's default view cannot filter through a predicate, so for DataView
                    // sources this is skipped and OnFilter uses RowFilter instead.
                    dv.Filter = new Predicate<object>(FilterPredicate);
                }
            }
            if (AutoScrollToEnd)
            {
                ScrollToEnd();
            }
        }

        /// <summary>
        /// Adds a read-only text column for each of the four audit fields that the table has,
        /// unless a grid column already binds it or DataTableColumnLables lists it. The dictionary
        /// keys become the headers. A null DataTableColumnLables skips all four.
        /// </summary>
        private void CreateAttachColumn(IEnumerable newValue)
        {
            Dictionary<string, string> dicAttachColumnNameAndProperty = new Dictionary<string, string>()
            {
                { "创建时间",Col_CreateTime},
                { "创建人",Col_CreateUser},
                { "修改时间",Col_ModifyTime},
                { "修改人",Col_ModifyUser},
            };
            foreach (var item in dicAttachColumnNameAndProperty)
            {
                if (DataTableColumnLables == null || DataTableColumnLables.ContainsKey(item.Value))
                {
                    continue;
                }
                if ((newValue as DataView).Table.Columns[item.Value] != null)
                {
                    bool isExist = false;
                    foreach (DataGridColumn itm in Columns)
                    {
                        if (item.Value == GetBindingPath(itm))
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)
                    {
                        Columns.Add(new DataGridTextColumn() { Header = item.Key, Binding = new Binding(item.Value), IsReadOnly = true });
                    }
                }
            }
        }
        #endregion
        #region AutoGeneratingColumn

        /// <summary>
        /// Chooses or rejects each generated column. DataTable columns are kept only when listed in
        /// DataTableColumnLables, which supplies the editor, header and read-only flag. Object
        /// properties need an AutoViewPropertyAttribute or a Description. Columns that duplicate an
        /// existing header and path are dropped, and kept ones get the next DisplayIndex.
        /// </summary>
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);

            System.ComponentModel.PropertyDescriptor pdp = e.PropertyDescriptor as System.ComponentModel.PropertyDescriptor;
            if (pdp != null)
            {
                if (pdp.ComponentType == typeof(DataRowView))
                {
                    if (DataTableColumnLables != null)
                    {
                        if (DataTableColumnLables.ContainsKey(pdp.Name))
                        {
                            var headerMapping = DataTableColumnLables[pdp.Name];
                            // Nullable enums are recognised by a type name containing "Nullable"
                            // and an enum first generic argument.
                            if (headerMapping.DataType != null && (headerMapping.DataType.IsEnum || headerMapping.DataType.Name.Contains("Nullable") && (headerMapping.DataType.GetGenericArguments()[0].IsEnum)))
                            {
                                var dataType = headerMapping.DataType;
                                if (!headerMapping.DataType.IsEnum)
                                {
                                    dataType = headerMapping.DataType.GetGenericArguments()[0];
                                }
                                // The keys are display texts and the values are enum values, so
                                // the combo shows Key and selects by Value.
                                var dic = EnumHelper.GetValueDisplayDictionary(dataType).ToDictionary(t => t.Value, t => (object)t.Key);
                                if (!headerMapping.DataType.IsEnum)
                                {
                                    // Nullable enums get an empty entry first, mapping to null, so
                                    // the value can be cleared.
                                    dic = new Dictionary<string, object>() { { "", null } }.Concat(dic).ToDictionary(t => t.Key, t => t.Value);
                                }
                                e.Column = CreateComboboxColumn(dic, pdp.Name, "Key", "Value");
                                if (headerMapping.DataType == typeof(TestResult))
                                {
                                    // For DataTable columns, the stored column type is passed, so
                                    // an integer column is matched against 1 and 2 in
                                    // SetResultStyle.
                                    SetResultStyle(e.Column, pdp.Name, pdp.PropertyType);
                                }
                            }
                            else if (!typeof(System.Windows.Input.ICommand).IsAssignableFrom(headerMapping.DataType))
                            {
                                if (headerMapping.OptionItems != null)
                                {
                                    e.Column = CreateComboboxColumn(headerMapping.OptionItems, pdp.Name, headerMapping.DisplayMemberPath, headerMapping.SelectedValuePath);
                                }
                                else if (headerMapping.EditCommand != null || headerMapping.ClearCommand != null)
                                {
                                    e.Column = CreateDataGridMultiLineTextBox(pdp.Name, headerMapping.EditCommand, headerMapping.ClearCommand);
                                }
                            }
                            // When no branch above replaced it, e.Column is still the default
                            // generated column, and the style, header and read-only flag are
                            // applied to it.
                            if (headerMapping.CellStyle != null)
                            {
                                e.Column.CellStyle = headerMapping.CellStyle;
                            }
                            // The language key is used only when it resolves to non-empty text.
                            // Otherwise DisplayName is the header.
                            if (!string.IsNullOrEmpty(headerMapping.LanguageSourceKey) && !string.IsNullOrEmpty(LanguageHelper.GetStringByKey(headerMapping.LanguageSourceKey)))
                            {
                                e.Column.Header = LanguageHelper.GetStringByKey(headerMapping.LanguageSourceKey);
                            }
                            else
                            {
                                e.Column.Header = headerMapping.DisplayName;
                            }

                            e.Column.IsReadOnly = headerMapping.IsReadOnly;
                        }
                        else
                        {
                            // DataTable columns not listed in the mapping are not generated.
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                else
                {
                    var attribute = pdp.Attributes.OfType<AutoViewPropertyAttribute>().FirstOrDefault();
                    string headerName = "";
                    if (attribute != null)
                    {

                        headerName = attribute.DisplayName;
                        // The same enum test as the DataTable branch, applied to the property
                        // type.
                        if (pdp.PropertyType.IsEnum || pdp.PropertyType.Name.Contains("Nullable") && (pdp.PropertyType.GetGenericArguments()[0].IsEnum))
                        {
                            var dataType = pdp.PropertyType;
                            if (!pdp.PropertyType.IsEnum)
                            {
                                dataType = pdp.PropertyType.GetGenericArguments()[0];
                            }
                            // EnumHelper's display dictionary is inverted to text → value, the
                            // same shape as the DataTable branch.
                            var dic = ((Dictionary<object, string>)EnumHelper.GetDisplayDictionary(dataType)).ToDictionary(t => t.Value, t => t.Key);
                            if (!pdp.PropertyType.IsEnum)
                            {
                                dic = new Dictionary<string, object>() { { "", null } }.Concat(dic).ToDictionary(t => t.Key, t => t.Value);
                            }
                            e.Column = CreateComboboxColumn(dic, pdp.Name, "Key", "Value");
                            if (attribute != null)
                            {
                                headerName = attribute.DisplayName;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(pdp.Description))
                                {
                                    headerName = pdp.Description;
                                }
                            }
                            if (pdp.PropertyType == typeof(TestResult))
                            {
                                SetResultStyle(e.Column, pdp.Name, pdp.PropertyType);
                            }
                        }
                        else if (typeof(System.Windows.Input.ICommand).IsAssignableFrom(pdp.PropertyType))
                        {
                            var headertxt = "";
                            if (!string.IsNullOrEmpty(attribute.LanguageSourceKey) && !string.IsNullOrEmpty(LanguageHelper.GetStringByKey(attribute.LanguageSourceKey)))
                            {
                                headertxt = LanguageHelper.GetStringByKey(attribute.LanguageSourceKey);
                            }
                            else
                            {
                                headertxt = headerName;
                            }
                            // A property of ICommand type becomes a button column bound to that
                            // command.
                            e.Column = CreateCommandColumn(pdp.Name, attribute.Icon);

                        }
                        else
                        {
                            // OptionText properties get a combo over the attribute's option list.
                            // A CommandBindingPath gives a multi-line text column with no
                            // commands.
                            if (attribute.StringType == StringType.OptionText)
                            {
                                e.Column = CreateComboboxColumn(attribute.OptionItemsSource, e.PropertyName, attribute.DisplayMemberPath, attribute.SelectedValuePath);
                            }
                            else if (attribute.CommandBindingPath != null)
                            {
                                e.Column = CreateDataGridMultiLineTextBox(pdp.Name, null, null);
                            }
                        }

                        e.Column.Visibility = attribute.Visibility;
                        e.Column.IsReadOnly = attribute.IsReadOnly;

                        if (!string.IsNullOrEmpty(attribute.StringFormat))
                        {
                            e.Column.ClipboardContentBinding.StringFormat = attribute.StringFormat;
                        }
                        else
                        {
                            if (e.PropertyType == typeof(DateTime))
                            {
                                e.Column.ClipboardContentBinding.StringFormat = "yyyy-MM-dd HH:mm:ss";
                            }
                        }

                        // The requested position is recorded here and applied by
                        // OnAutoGeneratedColumns once all columns exist.
                        columnIndex[e.Column] = attribute.DisplayIndex;
                    }
                    else
                    {
                        // Without the attribute, a Description keeps the default column under that
                        // header. With neither, the column is dropped.
                        if (!string.IsNullOrEmpty(pdp.Description))
                        {
                            headerName = pdp.Description;
                        }
                        else
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    if (attribute != null && !string.IsNullOrEmpty(attribute.LanguageSourceKey) && !string.IsNullOrEmpty(LanguageHelper.GetStringByKey(attribute.LanguageSourceKey)))
                    {
                        e.Column.Header = LanguageHelper.GetStringByKey(attribute.LanguageSourceKey);
                    }
                    else
                    {
                        e.Column.Header = headerName;
                    }

                }

                string header = string.Format("{0}", e.Column.Header);
                var path = (e.Column.ClipboardContentBinding as Binding)?.Path?.Path;
                // Drops the column if one already has the same header text and clipboard binding
                // path, for example one declared by hand.
                if (Columns.Any(t => string.Format("{0}", t.Header) == header && (t.ClipboardContentBinding as Binding)?.Path?.Path == path))
                {
                    e.Cancel = true;
                }
                else
                {
                    // Turns on all three validation modes for the column's clipboard binding.
                    if (e.Column.ClipboardContentBinding is Binding)
                    {
                        (e.Column.ClipboardContentBinding as Binding).ValidatesOnDataErrors = true;
                        (e.Column.ClipboardContentBinding as Binding).ValidatesOnExceptions = true;
                        (e.Column.ClipboardContentBinding as Binding).ValidatesOnNotifyDataErrors = true;
                    }
                    // Kept columns take consecutive display positions in generation order.
                    e.Column.DisplayIndex = columnAutoCreateIndex;
                    columnAutoCreateIndex++;
                }



            }
        }

        /// <summary>
        /// Adds two data triggers to the combo column's display style: Ok shows green and bold, Ng
        /// shows orange-red and bold. The style must be a combo ElementStyle that can still be
        /// changed, such as the one CreateComboboxColumn builds.
        /// </summary>
        private void SetResultStyle(DataGridColumn column, string path, Type orgStyle)
        {
            var style = ((DataGridComboBoxColumn)column).ElementStyle;
            DataTrigger okTrigger = new DataTrigger()
            {
                Binding = new Binding(path),
                Value = orgStyle == typeof(TestResult) ? TestResult.Ok : (object)1,
            };
            Setter forOkColor = new Setter() { Property = ForegroundProperty, Value = Brushes.ForestGreen };
            Setter forOkFontWeithSetter = new Setter() { Property = FontWeightProperty, Value = FontWeights.Bold, };
            okTrigger.Setters.Add(forOkColor);
            okTrigger.Setters.Add(forOkFontWeithSetter);


            DataTrigger ngTrigger = new DataTrigger()
            {
                Binding = new Binding(path),
                Value = orgStyle == typeof(TestResult) ? TestResult.Ng : (object)2,
            };
            Setter forNgColor = new Setter() { Property = ForegroundProperty, Value = Brushes.OrangeRed };
            Setter forNgFontWeithSetter = new Setter() { Property = FontWeightProperty, Value = FontWeights.Bold, };
            ngTrigger.Setters.Add(forNgColor);
            ngTrigger.Setters.Add(forNgFontWeithSetter);
            style.Triggers.Add(okTrigger);
            style.Triggers.Add(ngTrigger);
        }

        protected override void OnAutoGeneratedColumns(EventArgs e)
        {
            base.OnAutoGeneratedColumns(e);
            // Resets the running index for the next generation pass.
            columnAutoCreateIndex = 0;
            int idx = 0;
            // Requested positions act as a relative order: only positive ones are used, sorted and
            // renumbered from 0. For example, A=3, B=1, C=0 gives B position 0, A position 1, and
            // C keeps its generated index.
            foreach (var item in columnIndex.Where(t => t.Value > 0).OrderBy(t => t.Value))
            {
                item.Key.DisplayIndex = idx;
                idx++;
            }

            columnIndex.Clear();
            // Refills the column picker with the visible columns now that generation is done.
            cb_ColumnsName.ItemsSource = Columns?.Where(t => t.Visibility == Visibility.Visible)?.ToList();
            // The handler is detached around SelectAll, so selecting every column does not restart
            // the debounce timer.
            cb_ColumnsName.ItemSelectionChanged -= Cb_ColumnsName_ItemSelectionChanged;
            cb_ColumnsName.SelectAll();
            cb_ColumnsName.ItemSelectionChanged += Cb_ColumnsName_ItemSelectionChanged;

        }
        #region 创建表格列
        /// <summary>
        /// Options come from a binding on the row, so each row can have its own list. Empty display
        /// or value paths fall back to the value binding path. Only the editing ComboBox is
        /// editable.
        /// </summary>
        private DataGridColumn CreateComboboxColumn(string itemsBinding, string selectedValueBinding, string displayMemberPath, string selectedValuePath)
        {
            DataGridComboBoxColumn col = new DataGridComboBoxColumn();
            if (string.IsNullOrEmpty(displayMemberPath))
                displayMemberPath = selectedValueBinding;
            if (string.IsNullOrEmpty(selectedValuePath))
                selectedValuePath = selectedValueBinding;
            Style editStyle = new Style
            {
                TargetType = typeof(ComboBox),
            };
            editStyle.Setters.Add(new Setter(ComboBox.ItemsSourceProperty, new Binding(itemsBinding)));
            editStyle.Setters.Add(new Setter(ComboBox.DisplayMemberPathProperty, displayMemberPath));
            editStyle.Setters.Add(new Setter(ComboBox.SelectedValuePathProperty, selectedValuePath));
            // The value binding lives in a style setter. GetBindingPath finds the column's path
            // through this setter because SelectedValueBinding is not set.
            editStyle.Setters.Add(new Setter(ComboBox.SelectedValueProperty, new Binding(selectedValueBinding)));
            editStyle.Setters.Add(new Setter(ComboBox.IsEditableProperty, true));
            col.EditingElementStyle = editStyle;

            Style previewStyle = new Style
            {
                TargetType = typeof(ComboBox),
            };
            previewStyle.Setters.Add(new Setter(ComboBox.ItemsSourceProperty, new Binding(itemsBinding)));
            previewStyle.Setters.Add(new Setter(ComboBox.DisplayMemberPathProperty, displayMemberPath));
            previewStyle.Setters.Add(new Setter(ComboBox.SelectedValuePathProperty, selectedValuePath));
            previewStyle.Setters.Add(new Setter(ComboBox.SelectedValueProperty, new Binding(selectedValueBinding)));
            col.ElementStyle = previewStyle;
            return col;
        }
        /// <summary>
        /// The same layout as the string overload, but every row shares one fixed option list, and
        /// the editing ComboBox is not editable.
        /// </summary>
        private DataGridColumn CreateComboboxColumn(IEnumerable itemsSource, string selectedValueBinding, string displayMemberPath, string selectedValuePath)
        {
            DataGridComboBoxColumn col = new DataGridComboBoxColumn();
            if (string.IsNullOrEmpty(displayMemberPath))
                displayMemberPath = selectedValueBinding;
            if (string.IsNullOrEmpty(selectedValuePath))
                selectedValuePath = selectedValueBinding;
            Style editStyle = new Style
            {
                TargetType = typeof(ComboBox),
            };
            editStyle.Setters.Add(new Setter(ComboBox.ItemsSourceProperty, itemsSource));
            editStyle.Setters.Add(new Setter(ComboBox.DisplayMemberPathProperty, displayMemberPath));
            editStyle.Setters.Add(new Setter(ComboBox.SelectedValuePathProperty, selectedValuePath));
            editStyle.Setters.Add(new Setter(ComboBox.SelectedValueProperty, new Binding(selectedValueBinding)));
            col.EditingElementStyle = editStyle;

            Style previewStyle = new Style
            {
                TargetType = typeof(ComboBox),
            };
            previewStyle.Setters.Add(new Setter(ComboBox.ItemsSourceProperty, itemsSource));
            previewStyle.Setters.Add(new Setter(ComboBox.DisplayMemberPathProperty, displayMemberPath));
            previewStyle.Setters.Add(new Setter(ComboBox.SelectedValuePathProperty, selectedValuePath));
            previewStyle.Setters.Add(new Setter(ComboBox.SelectedValueProperty, new Binding(selectedValueBinding)));
            col.ElementStyle = previewStyle;
            return col;
        }
        private DataGridColumn CreateCommandColumn(string bindingPath, object icon)
        {
            var col = new DataGridTemplateColumn();
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(IconButton));
            factory.SetBinding(IconButton.CommandProperty, new Binding(bindingPath));
            // The button also binds to the command's Icon and ButtonKind sub-properties, and its
            // title follows the column header through Source = col.
            factory.SetBinding(BaseIconButton.IconProperty, new Binding(bindingPath + ".Icon"));
            factory.SetBinding(BaseIconButton.ButtonKindProperty, new Binding(bindingPath + ".ButtonKind"));
            factory.SetBinding(BaseIconButton.TitleProperty, new Binding("Header") { Source = col });
            factory.SetValue(IconButton.MarginProperty, new Thickness(4, 2, 4, 2));

            factory.SetResourceReference(IconButton.FontSizeProperty, "SmallFontSize");

            DataTemplate cellTemplate = new DataTemplate();
            cellTemplate.VisualTree = factory;
            col.CellTemplate = cellTemplate;
            return col;
        }

        /// <summary>
        /// Editing and clearing are enabled only when the matching command is given.
        /// </summary>
        private DataGridMultiLineTextBox CreateDataGridMultiLineTextBox(string selectedValuePath, ICommand operateCommand, ICommand clearCommand)
        {
            DataGridMultiLineTextBox col = new DataGridMultiLineTextBox
            {
                Binding = new Binding(selectedValuePath),
                ClearCommand = clearCommand,
                OperateCommand = operateCommand,
                CanExtendEdit = operateCommand != null,
                CanClear = clearCommand != null,
            };
            return col;
        }
        #endregion
        #endregion
        #region MoveUp MoveDown
        /// <summary>
        /// 选中行上移
        /// </summary>
        public void MoveUp()
        {
            // Clears any sort first, so the visual order matches the source order. IndexOf and
            // Move are called by name, so the source needs both, as ObservableCollection<T> has.
            // The first row cannot move up. Selected items each move up one place, in
            // SelectedItems order.
            if (ItemsSource != null && GetCurrentItem() != null)
            {
                CollectionViewSource.GetDefaultView(ItemsSource)?.SortDescriptions?.Clear();
                int index = ItemsSource.InvokeByPath<int>("IndexOf", GetCurrentItem());
                if (index <= 0)
                {
                    return;
                }
                if (SelectedItems.Count > 0 && index > 0)
                {
                    foreach (object item in SelectedItems)
                    {
                        int itemIndex = ItemsSource.InvokeByPath<int>("IndexOf", item);
                        ItemsSource.InvokeByPath("Move", itemIndex, itemIndex - 1);
                    }
                }
                else
                {
                    ItemsSource.InvokeByPath("Move", index, index - 1);
                }
                // Scrolls to five rows above the moved row. For example, index 8 scrolls to 3, and
                // indices up to 5 scroll to the top.
                if (index > 5)
                {
                    ScrollTo(index - 5);
                }
                else
                {
                    ScrollTo(0);
                }
            }
        }
        /// <summary>
        /// 选中行下移
        /// </summary>
        public void MoveDown()
        {
            // Moves in reverse selection order and skips any item already at the end. A lone
            // current item at the end, or missing from the source, is not moved.
            if (ItemsSource != null && GetCurrentItem() != null)
            {
                CollectionViewSource.GetDefaultView(ItemsSource)?.SortDescriptions?.Clear();
                int index = ItemsSource.InvokeByPath<int>("IndexOf", GetCurrentItem());
                if (SelectedItems.Count > 0)
                {
                    for (int i = SelectedItems.Count - 1; i >= 0; i--)
                    {
                        object item = SelectedItems[i];
                        int itemIndex = ItemsSource.InvokeByPath<int>("IndexOf", item);
                        if (itemIndex + 1 < Items.Count)
                        {
                            ItemsSource.InvokeByPath("Move", itemIndex, itemIndex + 1);
                        }
                    }
                }
                else
                {
                    if (index + 1 >= Items.Count || index < 0)
                    {
                        return;
                    }
                    ItemsSource.InvokeByPath("Move", index, index + 1);
                }
                if (index > 5)
                {
                    ScrollTo(index - 5);
                }
                else
                {
                    ScrollTo(0);
                }
            }
        }
        #endregion
        #region ScrollToEnd
        public void ScrollToEnd()
        {
            // The offset is given in items, and ScrollToVerticalOffset clamps it to the maximum,
            // so Items.Count reaches the last row.
            if (Scroll != null && Scroll.VerticalOffset != Items?.Count)
            {
                Scroll?.ScrollToVerticalOffset(Items.Count);
            }
        }
        #endregion

        #region ScrollTo
        public void ScrollTo(object item)
        {
            // The grid's ScrollViewer is reached through its automation scroll pattern.
            DataGridAutomationPeer peer = new DataGridAutomationPeer(this);
            ScrollViewerAutomationPeer scrollPeer = peer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;

            if (scrollPeer != null)
            {
                ScrollViewer sv = (ScrollViewer)scrollPeer.Owner;
                if (sv != null)
                {
                    // The item's index is used as the offset. An item not in Items gives -1, which
                    // is clamped to the top.
                    sv.ScrollToVerticalOffset((int)Items.IndexOf(item));
                }
            }
            
        }

        public void ScrollTo(int index)
        {
            DataGridAutomationPeer peer = new DataGridAutomationPeer(this);
            ScrollViewerAutomationPeer scrollPeer = peer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;

            if (scrollPeer != null)
            {
                ScrollViewer sv = scrollPeer.Owner as ScrollViewer;
                if (sv != null)
                {
                    sv.ScrollToVerticalOffset(index);
                }
            }
        }
        #endregion

        #region Scroll
        /// <summary>
        /// Cached once found. It stays null until the template has produced a ScrollViewer.
        /// </summary>
        private ScrollViewer Scroll
        {
            get
            {
                if (_scroll == null)
                {
                    DataGridAutomationPeer peer = new DataGridAutomationPeer(this);
                    ScrollViewerAutomationPeer scrollPeer = peer.GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer;

                    if (scrollPeer != null)
                    {
                        ScrollViewer sv = (ScrollViewer)scrollPeer.Owner;
                        if (sv != null)
                        {
                            _scroll = sv;
                        }
                    }
                }

                return _scroll;
            }
        }
        private ScrollViewer _scroll;
        #endregion
        #region GetColumnBindingPath
        /// <summary>
        /// Matches columns by header text, and the last match wins when headers repeat. Returns
        /// null when no header matches.
        /// </summary>
        public string GetBindingPath(string columnName)
        {
            DataGridColumn targetCol = null;
            foreach (var col in this.Columns)
            {
                if (Convert.ToString(col.Header) == columnName)
                {
                    targetCol = col;
                }
            }
            if (targetCol == null)
            {
                return null;
            }
            return GetBindingPath(targetCol);
        }
        /// <summary>
        /// Returns the first column whose binding path equals BindingPath, or null if none does.
        /// </summary>
        public DataGridColumn GetColumn(string BindingPath)
        {
            foreach (var col in Columns)
            {
                var path = GetBindingPath(col);
                if (path == BindingPath)
                    return col;
            }
            return null;
        }
        /// <summary>
        /// 获取列绑定的数据值路径
        /// </summary>
        /// <param name="col"></param>
        public string GetBindingPath(DataGridColumn col)
        {
            // Cached results are returned as is, including null. Bound columns use their Binding
            // path. Combo columns use SelectedValueBinding, or else the SelectedValue setter in
            // their ElementStyle. Template columns give null.
            if (columnPathCache.ContainsKey(col))
                return columnPathCache[col];

            string path = null;
            if (col is DataGridBoundColumn colBind)
            {
                path = ((Binding)colBind.Binding)?.Path.Path;
            }
            else if (col is DataGridComboBoxColumn comboCol)
            {
                if (comboCol.SelectedValueBinding != null)
                {
                    path = ((Binding)comboCol.SelectedValueBinding)?.Path.Path;
                }
                else
                {
                    var style = comboCol.ElementStyle;
                    if (style != null)
                    {
                        Setter setter = FindSetter(style, Selector.SelectedValueProperty);
                        if (setter != null)
                            path = Convert.ToString(((Binding)(setter.Value)).Path.Path);
                    }
                }
            }


            columnPathCache[col] = path;
            return path;
        }

        /// <summary>
        /// Searches the style's own Setters, then its BasedOn chain. Setters inside triggers are
        /// not searched.
        /// </summary>
        private Setter FindSetter(Style elemenetStyle, DependencyProperty property)
        {
            SetterBase setter = elemenetStyle.Setters.Where(t => t is Setter && ((Setter)t).Property == property).FirstOrDefault();
            if (setter == null)
            {
                if (elemenetStyle.BasedOn is Style style)
                {
                    return FindSetter(style, property);
                }
                else
                {
                    return null;
                }
            }

            return setter == null ? null : (Setter)setter;
        }
        /// <summary>
        /// Reads DisplayMemberPath only from the ElementStyle setter. A column that sets
        /// DisplayMemberPath directly returns null.
        /// </summary>
        public string GetDataGridComboBoxColumnDisplayPath(DataGridComboBoxColumn comboxCol)
        {
            if (comboxCol.ElementStyle != null)
            {
                Setter setter = FindSetter(comboxCol.ElementStyle, ComboBox.DisplayMemberPathProperty);
                if (setter != null)
                {

                    return Convert.ToString(setter?.Value);
                }
            }
            return null;
        }
        public string GetDataGridComboBoxColumnSelectedValuePath(DataGridComboBoxColumn comboxCol)
        {
            if (comboxCol.ElementStyle != null)
            {
                Setter setter = FindSetter(comboxCol.ElementStyle, ComboBox.SelectedValuePathProperty);
                if (setter != null)
                {

                    return Convert.ToString(setter?.Value);
                }
            }
            return null;
        }
        #endregion
        #region GetCurrentRowFiledValue
        /// <summary>
        /// Reads the field from the row of the first selected cell: by column name for DataRowView,
        /// by property path otherwise. Returns null with no selection.
        /// </summary>
        public object GetCurrentRowFiledValue(string filedName)
        {
            if (SelectedCells.Count > 0)
            {
                if (SelectedCells[0].Item.GetType() == typeof(DataRowView))
                {
                    DataRowView row = (DataRowView)SelectedCells[0].Item;
                    return row[filedName];
                }
                else
                {
                    return SelectedCells[0].Item.GetValueByPath(filedName);
                }
            }
            else
            {
                return null;
            }
        }
        #endregion
        #region SelectItemChanged
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // When whole rows are selected, CurrentItem follows the first selected cell's item.
            if (this.SelectedItem != null && this.SelectedItems.Count > 0)
            {
                CurrentItem = GetCurrentItem();
            }
        }
        #endregion

        #region Drag
        private DateTime lastLeftButtonPressTime { get; set; }
        private bool isLeftButtonPressed { get; set; }
        private IList DraggedItems { get; set; }




        #region Trigger Mouse Down event
        /// <summary>
        /// MouseMove事件用来记录鼠标移动，我们需要在真正的MouseDown和MouseMove事件里面记录
        /// 鼠标拖动状态否则Preview系列的事件会影响到控件的正常使用
        /// .比如我使用OnPreviewMouseLeftButtonDown方法后会导致DataGrid行头第一列无法被点击编辑。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Records the press for the delayed check below. Drag detection is skipped while a
            // cell is being edited.
            isLeftButtonPressed = true;
            lastLeftButtonPressTime = DateTime.Now;
            base.OnPreviewMouseLeftButtonDown(e);
            if (IsEditing) return;
            //PreviewMouseLeftButtonDown 可能会引起问题 如 DataGrid 行头第一列无法被点击编辑。
            Task.Run(() =>
            {
                Thread.Sleep(200);
                DateTime now = DateTime.Now;
                // After 200 ms, a gap of less than 180 ms since the last press means another press
                // came in meanwhile, as in a double-click, and no drag starts. For example, a
                // press at 0 ms checked at 200 ms gives a 200 ms gap, so a held button starts a
                // drag.
                if ((now - lastLeftButtonPressTime).TotalMilliseconds < 180)
                { }
                else
                {
                    if (!isLeftButtonPressed)
                    {
                        return;
                    }
                    this.Dispatcher.Invoke(() =>
                    {
                        IsDragging = true;
                        // Keeps a reference to the live SelectedItems collection, not a copy.
                        DraggedItems = SelectedItems;
                    });
                }
            });

        }




        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // While dragging with the left button held, the cursor becomes a hand.
            if (!IsDragging || e.LeftButton != MouseButtonState.Pressed)
                return;
            if (this.Cursor != Cursors.Hand)
                this.Cursor = Cursors.Hand;
        }


        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            // Releasing the button ends any drag and restores the arrow cursor.
            isLeftButtonPressed = false;
            if (this.Cursor != Cursors.Arrow)
                this.Cursor = Cursors.Arrow;
            IsDragging = false;
        }

        #endregion
        #endregion
        #region HeaderExControl
        public object HeaderExControl
        {
            get { return (object)GetValue(HeaderExControlProperty); }
            set { SetValue(HeaderExControlProperty, value); }
        }

        /// <summary>
        /// HeaderExControlProperty
        /// </summary>
        public static readonly DependencyProperty HeaderExControlProperty =
            DependencyProperty.Register("HeaderExControl", typeof(object), typeof(SmartGrid), new PropertyMetadata(null));

        #endregion

        #region CurrentItem

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            // Mirrors the base class's current item whenever any cell is selected or current.
            if (SelectedCells.Count > 0 || CurrentCell != null)
            {
                CurrentItem = base.CurrentItem;
            }
            else
            {
                CurrentItem = null;
            }
            base.OnCurrentCellChanged(e);
        }
        private object _CurrentItem;
        /// <summary>
        /// Hides the base CurrentItem: it writes through to the base and raises CurrentItemChanged
        /// only when the item changes.
        /// </summary>
        public object CurrentItem
        {
            get
            {
                return _CurrentItem;
            }
            set
            {
                // Null values are ignored, so CurrentItem keeps the last non-null item.
                if (value != _CurrentItem && !(value == null))
                {
                    _CurrentItem = value;
                    base.CurrentItem = value;

                    CurrentItemChanged?.Invoke(this, new DataGridCurrentItemChanged() { CurrentItem = CurrentItem });
                }
            }
        }
        /// <summary>
        /// Returns the item of the first entry in SelectedCells, or null when no cell is selected.
        /// The delete, move and current-item code all use it.
        /// </summary>
        public object GetCurrentItem()
        {
            if (SelectedCells.Count > 0)
            {
                return SelectedCells[0].Item;
            }
            else
                return null;
        }
        #endregion
        #region AutoScrollToEnd
        /// <summary>
        /// 自动滚动到最后一行
        /// </summary>
        public bool AutoScrollToEnd
        {
            // OnItemsSourceChanged reads it and scrolls to the last row after each new source.
            get { return (bool)GetValue(AutoScrollToEndProperty); }
            set { SetValue(AutoScrollToEndProperty, value); }
        }
        /// <summary>.
        /// AutoScrollToEndProperty
        /// </summary>
        public static readonly DependencyProperty AutoScrollToEndProperty =
            DependencyProperty.Register("AutoScrollToEnd", typeof(bool), typeof(SmartGrid), new PropertyMetadata(false));


        #endregion
    }
}
