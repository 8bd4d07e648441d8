/*
 * Hosts a query form: a templated control that builds an AutoView from a query model into its
 * PART_Query slot, and on Return or Query() runs that model's query and puts the DataTable into a
 * SmartGrid placed as the control's Content. The view is built when the template is applied and
 * again each time QueryModel changes. An optional list of property names selects which AutoView
 * constructor is used. SourceTable is passed on to the same SmartGrid. Until the template is
 * applied no view is built, because the PART_Query slot has not been found yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonLib;
using SCADA.CommonLib.CommonModel;
using SCADA.CommonLib.Data;
using SCADA.CommonLib.Data.DIL;
using System.Windows.Threading;
using System.Windows.Documents;
using Xceed.Wpf.Toolkit;

namespace SCADA.CommonCtrl.WpfControl
{
    public class QueryFrm : BaseUserControl
    {
        /// <summary>
        /// Receives the generated AutoView; stays null until OnApplyTemplate finds it, and
        /// LoadQueryView does nothing while it is null.
        /// </summary>
        ContentControl _partQuery;
        BaseQuery _QueryModel;
        ITable _SourceTable;


        static QueryFrm()
        {
            // Makes the control use the default style keyed by QueryFrm, whose template has to
            // contain a ContentControl named PART_Query.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QueryFrm), new FrameworkPropertyMetadata(typeof(QueryFrm)));
        }

        /// <summary>
        /// Passed to AutoView as its inner orientation; a new value only takes effect the next time
        /// the view is rebuilt.
        /// </summary>
        Orientation _InnerOrientation = Orientation.Vertical;


        public QueryFrm()
        {

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _partQuery = this.Template.FindName("PART_Query", this) as ContentControl;

            // A model set before the template existed could not be shown then, so the view is
            // built here.
            this.LoadQueryView();
        }

        public static readonly DependencyProperty ChildControlProperty =
           DependencyProperty.Register("ChildControl", typeof(System.Windows.FrameworkElement), typeof(QueryFrm), new PropertyMetadata(null));
        public System.Windows.FrameworkElement ChildControl
        {
            get { return (System.Windows.FrameworkElement)GetValue(ChildControlProperty); }
            set { SetValue(ChildControlProperty, value); }
        }


        public void SetQueryModel(BaseQuery model, List<string> filterPropertys)
        {

            // Setting the model rebuilds the view right away, so filterPropertys is updated
            // first and the new filter shows in that rebuild.
            if (filterPropertys != null)
            {
                // Copies the list, so later changes to the caller's list do not alter the filter;
                // a null list keeps the previous filter.
                this.filterPropertys = filterPropertys.ToList();
            }
            this.QueryModel = model;
        }

        public void ClearQueryModel()
        {
            this.QueryModel = null;
            _partQuery.Content = null;
            filterPropertys = new List<string>();
        }

        /// <summary>
        /// Starts null, which LoadQueryView treats the same as an empty list.
        /// </summary>
        List<string> filterPropertys { get; set; }

        #region Property

        public BaseQuery QueryModel
        {
            get { return _QueryModel; }
            set
            {
                // Assigning the instance already held does nothing: no notification and no
                // rebuild.
                if (value != _QueryModel)
                {
                    _QueryModel = value;
                    OnPropertyChanged("QueryModel");

                    this.LoadQueryView();
                }
            }
        }

        public ITable SourceTable
        {
            get { return _SourceTable; }
            set
            {
                if (value != _SourceTable)
                {
                    _SourceTable = value;

                    // The value reaches the grid only when Content is a SmartGrid; otherwise it is
                    // just stored.
                    if (this.Content is SmartGrid grid)
                    {
                        grid.SourceTable = value;
                    }

                    OnPropertyChanged("SourceTable");
                }
            }
        }



        public Orientation InnerOrientation
        {
            get { return this._InnerOrientation; }
            set
            {
                if (value != this._InnerOrientation)
                {
                    this._InnerOrientation = value;
                    this.OnPropertyChanged("InnerOrientation");

                }
            }
        }
        #endregion

        private void LoadQueryView()
        {
            if (_partQuery != null)
            {

                // ?.Count > 0 is false for both a null and an empty list, so both take the
                // unfiltered constructor below.
                if (this.filterPropertys?.Count > 0)
                {
                    // Both branches set the same layout, no grid lines and a title width cap of
                    // 120; only the property filter differs.
                    QueryView = new AutoView(this.QueryModel, this.filterPropertys, 1, Orientation.Vertical,
                        InnerOrientation, AutoViewElementKind.Labeld)
                    {
                        ShowGridLines = false,
                        MaxTitleWidth = 120
                    };
                }
                else
                {
                    QueryView = new AutoView(this.QueryModel, 1, Orientation.Vertical,
                        InnerOrientation, AutoViewElementKind.Labeld)
                    {
                        ShowGridLines = false,
                        MaxTitleWidth = 120
                    };
                }


                _partQuery.Content = QueryView;


            }


        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // KeyDown bubbles, so Return pressed in a query field reaches this handler and starts
            // the query unless a child has marked it handled.
            if (e.Key == Key.Return)
            {
                this.Query();
            }
        }


        public AutoView QueryView { get; private set; }

        /// <summary>
        /// As async void it cannot be awaited by callers, so every exception is caught and logged
        /// here.
        /// </summary>
        public async void Query()
        {

            BaseUctFrm parent = null;
            try
            {

                // The loading animation belongs to the nearest BaseUctFrm ancestor; without one,
                // the query runs with no indicator.
                parent = VisualHelper.GetParentObject<BaseUctFrm>(this);
                if (parent != null)
                {
                    parent.AnimationConfig.Show();
                    parent.AnimationConfig.MsgContent = "努力加载中,请稍后......";
                }

                if (this.Content is SmartGrid dataGrid)
                {
                    // The result is cast to DataTable. A result of another type, or a null
                    // QueryModel, throws; the exception is logged and the grid keeps its old data.
                    dataGrid.DataSource = (DataTable)await this.QueryModel.Query();

                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                // Runs after both success and failure, so the animation is hidden either way.
                parent?.AnimationConfig.Hide();
            }

        }




    }
}
