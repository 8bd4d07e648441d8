/*
 * Generic query screen control that builds its own template in code: a border around a grid
 * holding a toolbar presenter, a query frame that hosts the main data grid, and a loading overlay.
 * Once the template is applied, OnApplyTemplate finds the query frame and main grid, binds the
 * grid's permissions to this control, picks its source table, and adds one tabbed child grid for
 * each child-table property of the query type. Selecting a row in the main grid reloads every
 * child grid, filtered by foreign-key values read from that row. Query hands the query model to
 * the query frame and warns when more rows match than TopN allows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SCADA.CommonCtrl.Converter;
using SCADA.CommonCtrl.Wpf;
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonLib;
using SCADA.CommonLib.CommonModel;
using TableAttribute = SCADA.CommonLib.TableAttribute;
using ColumnAttribute = SCADA.CommonLib.ColumnAttribute;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// T1 is the query model; its ChildTableAttribute properties decide which child tabs exist. T2
    /// is the row model; its TableAttribute and properties give the main table name and the column
    /// header mapping.
    /// </summary>
    public abstract class CommonQueryFrm<T1, T2>
         : BaseUctFrm<T1, T2> where T1 : BaseQuery, new() where T2 : ObservableObject, new()
    {
        #region   Propery

        /// <summary>
        /// Defaults to true and is bound onto the main grid's IsAutoUpdate in OnApplyTemplate, so
        /// later changes reach the grid only after the template has been applied.
        /// </summary>
        public static readonly DependencyProperty IsAutoUpdateProperty = DependencyProperty.Register(
            "IsAutoUpdate", typeof(bool), typeof(CommonQueryFrm<T1, T2>), new PropertyMetadata(true));

        public bool IsAutoUpdate
        {
            get { return (bool)GetValue(IsAutoUpdateProperty); }
            set { this.SetValue(IsAutoUpdateProperty, value); }
        }

        /// <summary>
        /// Query frame
        /// </summary>
        public static readonly DependencyProperty QueryFrmProperty = DependencyProperty.Register(
           "QueryFrm", typeof(QueryFrm), typeof(CommonQueryFrm<T1, T2>), new PropertyMetadata(null));

        /// <summary>
        /// Assigned from the template in OnApplyTemplate, so it stays null until then and Query
        /// depends on the template having been applied first.
        /// </summary>
        public QueryFrm QueryFrm
        {
            get { return (QueryFrm)GetValue(QueryFrmProperty); }
            set { this.SetValue(QueryFrmProperty, value); }
        }

        /// <summary>
        /// 主数据网格
        /// </summary>
        public SmartGrid MainDataGrid { get; set; }

        /// <summary>
        /// 子集表格
        /// </summary>
        public Dictionary<string, SmartGrid> ChildDataGrids { get; set; } = new Dictionary<string, SmartGrid>();
        /// <summary>
        /// Maps each child grid to the T1 property it was built from; DataGrid_CurrentItemChanged
        /// reads that property's type to find the foreign-key columns, while ChildDataGrids exposes
        /// the same grids by property name.
        /// </summary>
        private Dictionary<SmartGrid, PropertyInfo> _childDataGrids { get; set; } = new Dictionary<SmartGrid, PropertyInfo>();

        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register(
        "Child", typeof(FrameworkElement), typeof(CommonQueryFrm<T1, T2>), new PropertyMetadata(null));

        /// <summary>
        /// Bound to the main grid's ChildContent; OnApplyTemplate sets it to the tab control of
        /// child grids, but only when T1 has child-table properties.
        /// </summary>
        public FrameworkElement Child
        {
            get { return (FrameworkElement)GetValue(ChildProperty); }
            set { this.SetValue(ChildProperty, value); }
        }

        #endregion
        /// <summary>
        /// The element names given to the factories below ("CommonQueryFrm", "MainGrid") are the
        /// keys OnApplyTemplate passes to FindName, so renaming one breaks that lookup. The logger
        /// is only created outside design mode.
        /// </summary>
        public CommonQueryFrm()
        {
            var tpl = new ControlTemplate();
            tpl.TargetType = typeof(CommonQueryFrm<T1, T2>);
            if (!IsInDesignMode)
                Log = log4net.LogManager.GetLogger(this.GetType().Name);
            var mainBorderFactory = new FrameworkElementFactory(typeof(Border), "border");
            mainBorderFactory.SetBinding(Border.BorderBrushProperty, new System.Windows.Data.Binding("BorderBrush")
            {
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent)
            });
            mainBorderFactory.SetBinding(Border.BorderThicknessProperty, new System.Windows.Data.Binding("BorderThickness")
            {
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent)
            });
            mainBorderFactory.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding("Background")
            {
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent)
            });
            mainBorderFactory.SetBinding(Border.PaddingProperty, new System.Windows.Data.Binding("Padding")
            {
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent)
            });

            // Row 0 takes the remaining height and row 1 sizes to its content; the toolbar goes in
            // row 0 and the query frame in row 1.
            var gridFactory = new FrameworkElementFactory(typeof(Grid), "grid");
            var rowDefinitionFactory = new FrameworkElementFactory(typeof(RowDefinition));
            rowDefinitionFactory.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));
            var rowDefinitionFactory1 = new FrameworkElementFactory(typeof(RowDefinition));
            rowDefinitionFactory1.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Auto));
            gridFactory.AppendChild(rowDefinitionFactory);
            gridFactory.AppendChild(rowDefinitionFactory1);

            var contentPresenterFactory = new FrameworkElementFactory(typeof(ContentPresenter), "toolBarContent");
            contentPresenterFactory.SetValue(Grid.RowProperty, 0);
            contentPresenterFactory.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("ToolBar")
            {
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent)
            });
            gridFactory.AppendChild(contentPresenterFactory);
            var queryFrmFactory = new FrameworkElementFactory(typeof(QueryFrm), "CommonQueryFrm");
            queryFrmFactory.SetValue(Grid.RowProperty, 1);
            gridFactory.AppendChild(queryFrmFactory);

            // Appending the grid to the query frame factory makes the main grid the query frame's
            // content rather than a direct child of the layout grid.
            var dataGridFactory = new FrameworkElementFactory(typeof(SmartGrid), "MainGrid");
            queryFrmFactory.AppendChild(dataGridFactory);
            // The dialog grid and loading presenter span both rows, and because they are appended
            // after the other children they render on top of them as an overlay.
            var loadingDiaglogGridFactory = new FrameworkElementFactory(typeof(Grid), "PART_DiaglogGrid");
            loadingDiaglogGridFactory.SetValue(Grid.RowProperty, 0);
            loadingDiaglogGridFactory.SetValue(Grid.RowSpanProperty, 2);
            gridFactory.AppendChild(loadingDiaglogGridFactory);
            var loadingContentPresenterFactory = new FrameworkElementFactory(typeof(ContentPresenter), "loadingContent");
            loadingContentPresenterFactory.SetValue(Grid.RowProperty, 0);
            loadingContentPresenterFactory.SetValue(Grid.RowSpanProperty, 2);
            loadingContentPresenterFactory.SetValue(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("AnimationConfig.Content")
            {
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent)
            });
            // The loading content shows or hides from the templated parent's
            // AnimationConfig.IsShown, converted from bool to Visibility.
            loadingContentPresenterFactory.SetValue(ContentPresenter.VisibilityProperty, new System.Windows.Data.Binding("AnimationConfig.IsShown")
            {
                Converter = new BoolToVisibilityConverter(),
                RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.TemplatedParent)
            });
            gridFactory.AppendChild(loadingContentPresenterFactory);
            mainBorderFactory.AppendChild(gridFactory);
            tpl.VisualTree = mainBorderFactory;
            this.Template = tpl;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName gives null when no element with that name exists in the template, and the
            // casts and member calls below would then fail.
            this.QueryFrm = ((QueryFrm)this.Template.FindName("CommonQueryFrm", this));
            var mainGrid = (SmartGrid)this.Template.FindName("MainGrid", this);
            MainDataGrid = mainGrid;
            mainGrid.SetBinding(SmartGrid.ChildContentProperty, new System.Windows.Data.Binding("Child")
            {
                Source = this
            });
            // IsAdmin drives both row deletion and, further down, AllowDrop, so only admin users
            // can delete rows or drop files to import.
            mainGrid.SetBinding(SmartGrid.CanUserDeleteRowsProperty, new System.Windows.Data.Binding("IsAdmin")
            {
                Source = this
            });
            mainGrid.SetBinding(SmartGrid.IsReadOnlyProperty, new System.Windows.Data.Binding("IsReadOnly")
            {
                Source = this
            });
            mainGrid.SetBinding(SmartGrid.IsAutoUpdateProperty, new System.Windows.Data.Binding("IsAutoUpdate")
            {
                Source = this
            });
            mainGrid.SetBinding(SmartGrid.AllowDropProperty, new System.Windows.Data.Binding("IsAdmin")
            {
                Source = this
            });
            mainGrid.AutoGenerateColumns = true;
            mainGrid.DataTableColumnLables = SmartGridHeaderMapping.CreateMapping<T2>();
            // The query frame works on the same query model instance as this control; Query
            // repeats this assignment in case QueryModel was replaced.
            this.QueryFrm.QueryModel = this.QueryModel;
            // A TableAttribute on T2 names the table directly; without one, the grid reuses the
            // query model's own SourceTable.
            var tableatt = typeof(T2).GetCustomAttribute<TableAttribute>();
            if (tableatt != null)
            {
                mainGrid.SourceTable = DAL.CreateTable(tableatt.Name);
            }
            else
            {
                mainGrid.SourceTable = this.QueryModel.SourceTable;
            }
            // The menu name on the concrete screen class becomes both the export file name and the
            // sheet name; the sheet name is also passed to ImportFile when a file is dropped.
            var att = this.GetType().GetCustomAttribute<UctMenuAttribute>();
            if (att != null)
            {
                mainGrid.ExportFileName = att.MenuName;
                mainGrid.ExportSheetName = att.MenuName;
            }
            mainGrid.CurrentItemChanged += DataGrid_CurrentItemChanged;
            mainGrid.FileDragDrop += DataGrid_FileDragDrop;
            //处理子集表
            var props = typeof(T1).GetProperties();
            var childprops = props.Where(t => t.GetCustomAttribute<ChildTableAttribute>() != null).ToList();
            if (childprops.Count > 0)
            {
                MyTabControl myTabControl = new MyTabControl();
                foreach (var item in childprops)
                {
                    var childAt = item.GetCustomAttribute<ChildTableAttribute>();
                    // CanClosed is false, so child tabs stay open for the life of the control.
                    CloseTabItem closeTabItem = new CloseTabItem()
                    {
                        CanClosed = false
                    };
                    var childDataGrid = new SmartGrid()
                    {
                        DataTableColumnLables = SmartGridHeaderMapping.CreateMapping(item.PropertyType),
                        AutoGenerateColumns = true
                    };
                    // The tab header is bound to CurrentItem plus TitleBindingPath on the main
                    // grid, so the title follows the selected main row and is formatted with
                    // TitleStringFormat.
                    closeTabItem.SetBinding(HeaderedContentControl.HeaderProperty, new System.Windows.Data.Binding("CurrentItem." + childAt.TitleBindingPath)
                    {
                        Source = mainGrid
                    });
                    closeTabItem.HeaderStringFormat = childAt.TitleStringFormat;
                    closeTabItem.Icon = ((NormalIcon)string.Format("{0}", childAt.Icon)).Icon;
                    // Child grids take delete and read-only rights from the main grid, which in
                    // turn gets them from this control, so the permissions flow down in one chain.
                    childDataGrid.SetBinding(SmartGrid.CanUserDeleteRowsProperty, new System.Windows.Data.Binding("CanUserDeleteRows")
                    {
                        Source = mainGrid
                    });
                    childDataGrid.SetBinding(SmartGrid.IsReadOnlyProperty, new System.Windows.Data.Binding("IsReadOnly")
                    {
                        Source = mainGrid
                    });
                    // The child table name comes from the element type's TableAttribute, or else
                    // the type name: a property typed Detail without that attribute reads table
                    // "Detail".
                    var childTableAtt = item.PropertyType.GetCustomAttribute<TableAttribute>()?.Name;
                    if (string.IsNullOrEmpty(childTableAtt))
                    {
                        childTableAtt = item.PropertyType.Name;
                    }
                    childDataGrid.SourceTable = DAL.CreateTable("ID", childTableAtt);
                    // Tag keeps the child-table attribute so the grid's configuration can be read
                    // back from the grid alone.
                    childDataGrid.Tag = childAt;
                    _childDataGrids.Add(childDataGrid, item);
                    ChildDataGrids.Add(item.Name, childDataGrid);
                    closeTabItem.Content = childDataGrid;
                    myTabControl.Items.Add(closeTabItem);
                }
                Child = myTabControl;
            }
        }
        /// <summary>
        /// async void because it is an event handler; the sheet name is null when the sender is not
        /// a SmartGrid.
        /// </summary>
        private async void DataGrid_FileDragDrop(object sender, FileDragEventArgs e)
        {
            await ImportFile(e.FileName, (sender as SmartGrid)?.ExportSheetName);
        }
        private void DataGrid_CurrentItemChanged(object sender, DataGridCurrentItemChanged e)
        {
            // Only real DataRowView rows trigger a reload; any other current item leaves the child
            // grids showing what they had.
            if (e.CurrentItem is DataRowView drv)
            {
                foreach (var item in _childDataGrids)
                {
                    // Each child row property whose ForeignKeyAttribute has a non-empty name
                    // becomes one filter term; the attribute's name is the main row column to
                    // read.
                    var pros = item.Value.PropertyType.GetProperties().Where(t => !string.IsNullOrEmpty(t.GetCustomAttribute<ForeignKeyAttribute>()?.Name));
                    var conditions = new List<string>();
                    var parameter = new Dictionary<string, object>();

                    foreach (var pro in pros)
                    {
                        // The filter column is the ColumnAttribute name, or the property name. For
                        // example, a property ParentId with [Column("PID")][ForeignKey("ID")] adds
                        // "PID=" plus the provider's parameter name for PID, with the value
                        // drv["ID"].
                        var field = pro.GetCustomAttribute<ColumnAttribute>()?.Name;
                        if (field == null)
                            field = pro.Name;
                        var key = pro.GetCustomAttribute<ForeignKeyAttribute>().Name;
                        var paraName = item.Key.SourceTable.DataBase.SO.GetParameterName(field);
                        conditions.Add(field + "=" + paraName);
                        // The DataRowView indexer throws when the main row has no column with that
                        // foreign-key name.
                        parameter.Add(paraName, drv[key]);
                    }
                    // With no foreign-key properties the child grid loads its whole table
                    // unfiltered; otherwise all terms must match, joined with AND.
                    if (parameter.Count > 0)
                    {
                        item.Key.DataSource = item.Key.SourceTable.GetData(string.Join(" AND ", conditions), parameter);
                    }
                    else
                    {
                        item.Key.DataSource = item.Key.SourceTable.GetData();
                    }
                }
            }
        }

        /// <summary>
        /// async void override: the awaits below run after Query has returned to its caller, so the
        /// message box can show up after the query frame has already started its own query.
        /// </summary>
        protected override async void Query()
        {
            this.QueryFrm.QueryModel = this.QueryModel;
            this.QueryFrm.Query();
            // The count check only runs when TopN is positive; zero or a negative value means no
            // limit and no warning.
            if (QueryModel.TopN > 0)
            {
                // Waits 100 ms before requesting the total count, which is then compared with
                // TopN.
                await Task.Delay(100);
                var cnt = await QueryModel.GetCount();
                if (cnt > QueryModel.TopN)
                {
                    // The message box is owned by the main window and reports the full match count
                    // and the TopN limit, asking the user to narrow the search.
                    MessageBox.Show(Application.Current.MainWindow, $"在当前条件下数据查询量为:{cnt},只能显示最近:{QueryModel.TopN}行,请缩小检索范围");
                }
            }
        }
    }
}
