/*
 * Two generic control bases add querying, adding and importing on top of BaseUctFrm. The
 * one-parameter form keeps a query model and hands it to a QueryFrm content at EndInit. On Query
 * it either delegates to that QueryFrm or fills a SmartGrid from the model's awaited result while
 * a busy animation shows. The two-parameter form adds an OnAdd action that edits a new item in an
 * AutoView child window and inserts it through DAL, plus an Excel drag-and-drop import that bulk
 * inserts rows. After either insert succeeds, Query runs again on the UI thread to refresh the
 * view.
 */
using MahApps.Metro.IconPacks;
using NPOI.SS.Formula.Functions;
using SCADA.CommonLib;
using SCADA.CommonLib.CommonModel;
using SCADA.CommonLib.Data;
using SCADA.CommonLib.Data.DIL;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SCADA.CommonCtrl.WpfControl
{
    public class BaseUctFrm<T1> : BaseUctFrm where T1 : BaseQuery, INotifyPropertyChanged, new()
    {
        /// <summary>
        /// 查询条件
        /// </summary>
        private T1 _queryModel;
        public T1 QueryModel
        {
            // The model is created on first read, so reading after the field is set to null gives
            // a fresh T1 rather than null.
            get { return _queryModel ?? (_queryModel = new T1()); }
            set
            {
                _queryModel = value;
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            // EndInit runs after the content is set, so this is where a QueryFrm content receives
            // this control's query model.
            if(Content is QueryFrm)
            {
                (Content as QueryFrm).QueryModel = QueryModel;
            }
        }

        protected async override void Query()
        {
            // A QueryFrm content runs its own query, a SmartGrid content is filled here, and any
            // other content does nothing.
            if (Content is QueryFrm)
            {
                (Content as QueryFrm).Query();
            }

            else if (Content is SmartGrid)
            {
                try
                {
                    // The animation is hidden in finally, so it also disappears when the query or
                    // the DataTable cast throws.
                    AnimationConfig.Show();
                    var grid = (Content as SmartGrid);
                    // The awaited result is cast to DataTable, so the query model must return one or
                    // this throws and the error is shown.
                    grid.DataSource = (DataTable)await QueryModel.Query();
                }
                catch (Exception e)
                {
                    MessageBox.Show($"{e}");
                }
                finally { AnimationConfig.Hide(); }
            }

        }
    }


    public class BaseUctFrm<T1, T2> : BaseUctFrm<T1> where T1 : BaseQuery, new() where T2 : ObservableObject, new()
    {
        /// <summary>
        /// 新添加的项
        /// </summary>
        public T2 NewItem { get; set; }
        /// <summary>
        /// 数据库访问层
        /// </summary>
        public BaseDB DAL { get; set; }

        public event EventHandler<CancelEventArgs> OnNewItemCreated;
        public event EventHandler<CancelEventArgs> OnBeginAdd;

        public event EventHandler<EventArgs> AddSucceed;
        public event EventHandler<EventArgs> AddFailed;

        public override Action<object> OnAdd
        {
            get => new Action<object>(o =>
            {
                // Each add replaces NewItem with a new T2, and a handler that sets Cancel in
                // OnNewItemCreated stops the add before any window opens.
                NewItem = new T2();
                CancelEventArgs cancel = new CancelEventArgs { Cancel = false };
                OnNewItemCreated?.Invoke(this, cancel);
                if (cancel.Cancel) return;

                AutoView view = new AutoView(NewItem);
                // The callback returns true when an OnBeginAdd handler cancels, and false when no
                // DAL is set or the insert fails.
                ShowChildWindow(view, "添加" + view.Title, () =>
                {
                    CancelEventArgs cancelAdd = new CancelEventArgs { Cancel = false };
                    OnBeginAdd?.Invoke(this, cancelAdd);
                    if (cancelAdd.Cancel) return true;

                    if (DAL == null)
                    {
                        MessageBox.Show("请配置要写入的数据库", "警告");
                        return false;
                    }

                    // The ID column is passed as ignored, so the new item's ID value is not part
                    // of the insert.
                    var res = DAL?.Insert<T2>(NewItem, ignoreColumn: "ID");
                    if (res.IsSucceed)
                    {
                        AddSucceed?.Invoke(this, new EventArgs());
                    }
                    else
                    {
                        AddFailed?.Invoke(this, new EventArgs());
                    }

                    // Query and the message box go through the Dispatcher so they run on the UI
                    // thread.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (res.IsSucceed)
                        {
                            Query();
                        }
                        else
                        {
                            MessageBox.Show($"{ res.ErrorMessage}", "警告");
                        }
                    }));
                    return res.IsSucceed;
                });
            });
            set => base.OnAdd = value;
        }
 
        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async void FileDragDrop(object sender, SCADA.CommonCtrl.Wpf.FileDragEventArgs e)
        {
            // The sheet name comes from the SmartGrid that raised the drop, and it is null for any
            // other sender.
            await ImportFile(e.FileName, (sender as SmartGrid)?.ExportSheetName);
        }

        /// <summary>
        /// 导入文件
        /// </summary>
        /// <param name="fileName"></param>
        protected async Task ImportFile(string fileName, string sheetName)
        {
            try
            {
                AnimationConfig.Show();
                var models = ExcelHelper.GetImportData<T2>(fileName, sheetName);
                // A null result means the user dropped the import, so nothing is inserted, though
                // finally still hides the animation.
                if (models == null)
                {
                    MessageBox.Show("用户放弃操作");
                    return;
                }
                // The bulk insert runs on a worker thread, so the UI stays responsive while the
                // animation shows.
                var res = await Task.Run(() => DAL.Insert(models, ignoreColumn: "ID"));
                Dispatcher.Invoke(new Action(() =>
                {
                    if (res.IsSucceed)
                    {
                        Query();
                    }
                    else
                    {
                        MessageBox.Show($"{ res.ErrorMessage}");
                    }
                })); ;
            }
            catch (Exception e)
            {
                MessageBox.Show($"{e}");
            }
            finally { AnimationConfig.Hide(); }
        }

    }
}
