/*
 * Holds an editable copy of a database connection setting for a form. Values are copied in from a
 * DataBaseConfig on construction and written back only when Save is called. Each property raises
 * change notification only when its value actually differs. Changing the engine type also
 * re-raises the three visibility properties, so the form shows either a file field or the server,
 * database and credential fields. GetDB builds an engine-specific BaseDB from the current values,
 * and the connect-test command uses it to open and close a connection, reporting the outcome in a
 * message box.
 */
using Newtonsoft.Json;
using SCADA.CommonCtrl.Wpf;
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonLib;
using System;
using System.Data.Common;
using System.IO;
using System.Windows;
using SCADA.CommonLib.Data;
using SCADA.CommonLib.Data.DIL.Sqlite;
using SCADA.CommonLib.Data.DIL;
using SCADA.CommonLib.Data.DIL.MSSql;
using SCADA.CommonLib.Data.DIL.MySql;
using SCADA.CommonLib.Data.DIL.Oracle;

namespace SCADA.CommonCtrl.WpfControl
{
    public class DataBaseConfigViewModel : ObservableObject
    {
        /// <summary>
        /// Target that Save writes to when no other config is given; it stays null after the
        /// parameterless constructor, so Save() with no argument then writes nothing.
        /// </summary>
        SCADA.CommonLib.DataBaseConfig _config;
        public DataBaseConfigViewModel()
        {

        }
        /// <summary>
        /// Copies every field, NeedReset included, through the property setters and keeps config as
        /// the Save target; config must not be null because its members are read directly.
        /// </summary>
        public DataBaseConfigViewModel(DataBaseConfig config)
        {
            ResourceName = config.ResourceName;
            DBType = config.DBType;
            FilePath = config.FilePath;
            DatabaseServer = config.DatabaseServer;
            DataBaseName = config.DataBaseName;
            UserName = config.UserName;
            Password = config.Password;
            NeedReset = config.NeedReset;
            this._config = config;
        }

        /// <summary>
        /// Writes the current values into config, or into the constructor's config when config is
        /// null; if both are null nothing happens.
        /// </summary>
        public void Save(DataBaseConfig config = null)
        {
            var v = config ?? _config;
            if (v != null)
            {
                v.ResourceName = this.ResourceName;
                v.DBType = this.DBType;
                v.FilePath = this.FilePath;
                v.DatabaseServer = this.DatabaseServer;
                v.DataBaseName = this.DataBaseName;
                v.UserName = this.UserName;
                v.Password = this.Password;
                v.NeedReset = NeedReset;
            }
        }
        [AutoViewProperty("连接名称", LanguageSourceKey = "DBCfg_ConnectionName", DisplayIndex = 1, Icon = "LinkVariant")]
        public string ResourceName
        {
            get { return _ResourceName; }
            set
            {
                if (value != _ResourceName)
                {
                    _ResourceName = value;
                    OnPropertyChanged("ResourceName");
                }
            }
        }
        string _ResourceName;
        [AutoViewProperty("数据库类型", LanguageSourceKey = "DBCfg_DatabaseType", DisplayIndex = 1, Icon = "DatabaseCogOutline")]
        public DatabaseType DBType
        {
            get { return _DBType; }
            set
            {
                // The visibility properties are computed from DBType and have no backing field, so
                // they must be re-announced here or the form keeps showing the previous engine's
                // fields.
                if (value != _DBType)
                {
                    _DBType = value;
                    OnPropertyChanged("DBType");
                    OnPropertyChanged("UserNameVisibility");
                    OnPropertyChanged("FilePathVisibility");
                    OnPropertyChanged("ServerPathVisibility");
                }
            }
        }
        DatabaseType _DBType;

        [AutoViewProperty("数据库文件", LanguageSourceKey = "DBCfg_DatabaseFile", DisplayIndex = 2, Icon = "File", StringType = StringType.FilePath, VisibilityBinding = "FilePathVisibility")]
        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                if (value != _FilePath)
                {
                    _FilePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }
        string _FilePath;
        /// <summary>
        /// Shown only together with the file path, that is for Sqlite and MSAccess.
        /// </summary>
        [AutoViewProperty("重置数据库", LanguageSourceKey = "DBCfg_DatabaseReset", DisplayIndex = 2, Icon = "File", StringType = StringType.FilePath, VisibilityBinding = "FilePathVisibility")]
        public Boolean NeedReset
        {
            get { return _NeedReset; }
            set
            {
                if (value != _NeedReset)
                {
                    _NeedReset = value;
                    OnPropertyChanged("NeedReset");
                }
            }
        }
        bool _NeedReset;

        [AutoViewProperty("服务器地址", LanguageSourceKey = "DBCfg_DatabaseServer", DisplayIndex = 2, Icon = "ServerNetwork", VisibilityBinding = "ServerPathVisibility")]
        public string DatabaseServer
        {
            get { return _DatabaseServer; }
            set
            {
                if (value != _DatabaseServer)
                {
                    _DatabaseServer = value;
                    OnPropertyChanged("DatabaseServer");
                }
            }
        }
        string _DatabaseServer;
        public Visibility UserNameVisibility
        {
            // Only Sqlite hides user name and password; MSAccess shows them alongside the file
            // path.
            get => DBType != DatabaseType.Sqlite ? Visibility.Visible : Visibility.Collapsed;
        }
        public Visibility FilePathVisibility
        {
            get => DBType == DatabaseType.Sqlite || DBType == DatabaseType.MSAccess ? Visibility.Visible : Visibility.Collapsed;
        }
        public Visibility ServerPathVisibility
        {
            // Exact inverse of FilePathVisibility, so for any engine either the file field or the
            // server and database fields are visible, never both.
            get => DBType == DatabaseType.Sqlite || DBType == DatabaseType.MSAccess ? Visibility.Collapsed : Visibility.Visible;
        }
        [AutoViewProperty("用户名", LanguageSourceKey = "DBCfg_DatabaseUser", DisplayIndex = 4, Icon = "User", VisibilityBinding = "UserNameVisibility")]
        public string UserName
        {
            get { return _UserName; }
            set
            {
                if (value != _UserName)
                {
                    _UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }
        string _UserName;
        /// <summary>
        /// CommandBindingPath names ConnectTestCommand, which places the connection test with the
        /// password field.
        /// </summary>
        [AutoViewProperty("密码", LanguageSourceKey = "DBCfg_DatabasePassword", DisplayIndex = 5, IsPassWord = true, Icon = "Password", VisibilityBinding = "UserNameVisibility", CommandBindingPath = "ConnectTestCommand")]
        public string Password
        {
            get { return _Password; }
            set
            {
                if (value != _Password)
                {
                    _Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }
        string _Password;
        [AutoViewProperty("数据库名称", LanguageSourceKey = "DBCfg_DatabaseName", DisplayIndex = 3, Icon = "DatabaseOutline", VisibilityBinding = "ServerPathVisibility")]
        public string DataBaseName
        {
            get { return _DataBaseName; }
            set
            {
                if (value != _DataBaseName)
                {
                    _DataBaseName = value;
                    OnPropertyChanged("DataBaseName");
                }
            }
        }
        string _DataBaseName;
        DelegateCommand _ConnectTestCommand;
        /// <summary>
        /// Keeps the command out of JSON produced from this object.
        /// </summary>
        [JsonIgnore]
        public DelegateCommand ConnectTestCommand
        {
            get
            {
                // Built lazily on first read and cached, so later reads return the same instance;
                // the can-execute check always returns true.
                return _ConnectTestCommand ?? (_ConnectTestCommand = new DelegateCommand(() =>
                {
                    // For MSAccess GetDB returns null, so conn is null and Open throws, which the
                    // catch reports as a failed connection.
                    BaseDB db = this.GetDB();
                    try
                    {
                        // Disposing right after Open means the test leaves no connection open.
                        using (DbConnection conn = db?.SO.GetConnection()) {
                            conn.Open();
                        }
                        MessageBox.Show("数据库连接成功");
                    }
                    catch (Exception ex)
                    {
                        // The full exception text, stack trace included, is shown to the user.
                        MessageBox.Show($"数据库连接失败\r\n{ex.ToString()}");
                    }
                }, () => true)
                {
                    ToolTip = "连接测试",
                    DisplayModel = DisplayModel.OnlyContent,
                    Icon = ((NormalIcon)"Link").Icon
                });
            }
            set
            {
                if (value != _ConnectTestCommand)
                {
                    _ConnectTestCommand = value;
                    OnPropertyChanged("ConnectTestCommand");
                }
            }
        }
        /// <summary>
        /// Builds the database from the current form values, not from the saved config. For Sqlite,
        /// FilePath "C:\data\plant.db" is split into directory "C:\data" and file name "plant.db",
        /// with no user or password. MSAccess, and any type not listed, returns null.
        /// </summary>
        public BaseDB GetDB()
        {
            BaseDB db = null;
            switch (this.DBType)
            {
                case DatabaseType.Sqlite:
                    db = new SQLiteDB(Path.GetDirectoryName(FilePath), Path.GetFileName(FilePath), null, null);
                    break;
                case DatabaseType.MSSqlServer:
                    db = new SQLDB(this.DatabaseServer, this.DataBaseName, this.UserName, this.Password);
                    break;
                case DatabaseType.MySql:
                    db = new MySQLDB(this.DatabaseServer, this.DataBaseName, this.UserName, this.Password);
                    break;
                case DatabaseType.Oracle:
                    db = new OracleDB(this.DatabaseServer, this.DataBaseName, this.UserName, this.Password);
                    break;
                case DatabaseType.MSAccess:
                    break;
            }
            return db;
        }
        /// <summary>
        /// The copy has no Save target, and because NeedReset is not copied, the clone starts with
        /// it false.
        /// </summary>
        public DataBaseConfigViewModel Clone()
        {
            return new DataBaseConfigViewModel()
            {
                ResourceName = this.ResourceName,
                DBType = this.DBType,
                FilePath = this.FilePath,
                DatabaseServer = this.DatabaseServer,
                DataBaseName = this.DataBaseName,
                UserName = this.UserName,
                Password = this.Password
            };
        }
    }
}
