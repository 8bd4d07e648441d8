/*
 * SCADA.CommonLib data access that 002 calls: a database (BaseDB) per engine over ADO.NET, a table
 * over it (ITable) that SmartGrid reads, updates and deletes through, and the query-model base.
 * Every value goes in as a parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SCADA.CommonLib.Data.DAL;

namespace SCADA.CommonLib.Data.QueryEntity
{
    /// <summary>
    /// EnumHelper's display dictionaries show each member by its EnumDisplay text, so these strings
    /// are what a user picks from. Default is member 0, so an operator that was never set reads as
    /// Default.
    /// </summary>
    public enum QueryOperator
    {
        [EnumDisplay("默认")] Default,
        [EnumDisplay("包含")] Contain,
        [EnumDisplay("大于")] Bigger,
        [EnumDisplay("小于")] Little,
        [EnumDisplay("等于")] Equal,
        [EnumDisplay("不等于")] UnEqual,
        [EnumDisplay("为空")] IsNull,
        [EnumDisplay("不为空")] IsNotNull,
    }
}

namespace SCADA.CommonLib.Data.DAL
{
    /// <summary>column = value, for a SET list.</summary>
    public class UpdateItem
    {
        /// <summary>
        /// CreateCommand sends a null Value as DBNull.Value, so a null here sets the column to SQL
        /// NULL.
        /// </summary>
        public UpdateItem(string name, object value) { Name = name; Value = value; }
        public string Name { get; set; }
        public object Value { get; set; }
    }

    /// <summary>column = value, for a WHERE clause.</summary>
    public class SelectFilterItem
    {
        /// <summary>
        /// DBTable.Update joins the filters of one row with AND, each as an equality on a generated
        /// parameter.
        /// </summary>
        public SelectFilterItem(string name, object value) { Name = name; Value = value; }
        public string Name { get; set; }
        public object Value { get; set; }
    }
}

namespace SCADA.CommonLib.Data.DIL
{
    /// <summary>The signed-in user whose name goes into modify-user columns.</summary>
    public class DBUser
    {
        public string UserName { get; set; }
    }

    /// <summary>Connections and parameter names of one database.</summary>
    public class SqlOperator
    {
        /// <summary>
        /// Back-reference to the owning database, whose Factory, ConnectionString and
        /// ParameterPrefix are read on every call, not copied.
        /// </summary>
        private readonly BaseDB db;
        internal SqlOperator(BaseDB db) { this.db = db; }

        public DbConnection GetConnection()
        {
            // Returns a new, unopened connection on each call. The caller owns it and must open
            // and dispose it.
            var conn = db.Factory.CreateConnection();
            conn.ConnectionString = db.ConnectionString;
            return conn;
        }

        public string GetParameterName(string name) => db.ParameterPrefix + name;
    }

    public abstract class BaseDB
    {
        /// <summary>
        /// SqlOperator only stores this reference, so passing this before a derived constructor has
        /// set its connection string is harmless. The string is first read when GetConnection runs.
        /// </summary>
        protected BaseDB() { SO = new SqlOperator(this); }

        public SqlOperator SO { get; }
        public DBUser User { get; set; }
        protected internal abstract DbProviderFactory Factory { get; }
        protected internal abstract string ConnectionString { get; }
        /// <summary>
        /// The parameter names built by SO.GetParameterName carry this prefix, so SQL text and the
        /// parameter dictionary keys agree.
        /// </summary>
        protected internal virtual string ParameterPrefix => "@";
        /// <summary>SELECT that gives the database's current time.</summary>
        protected abstract string NowSql { get; }

        /// <summary>
        /// Tables made here are keyed by a column named "ID"; use the other overload for a
        /// different key column.
        /// </summary>
        public ITable CreateTable(string tableName) => new DBTable(this, "ID", tableName);

        public ITable CreateTable(string id, string tableName) => new DBTable(this, id, tableName);

        /// <summary>Runs the command with its parameters (name → value) and returns the rows it changed.</summary>
        public int ExecuteNonQuery(string sql, IDictionary<string, object> parameters = null, DbConnection conn = null, DbTransaction tran = null)
        {
            // own is null when the caller passes a connection. A using on null is allowed, so only
            // a connection created here is disposed, and a caller's connection stays open for its
            // transaction.
            using (var own = conn == null ? SO.GetConnection() : null)
            {
                var c = conn ?? own;
                // Opens only when needed, so the already open connection of InTransaction is
                // reused as is.
                if (c.State != ConnectionState.Open) c.Open();
                using (var cmd = CreateCommand(c, sql, parameters))
                {
                    // tran is null for a standalone call. Inside InTransaction every command must
                    // carry the transaction of its connection.
                    cmd.Transaction = tran;
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        public DataTable GetDataTable(string sql, IDictionary<string, object> parameters = null)
        {
            using (var conn = SO.GetConnection())
            {
                conn.Open();
                using (var cmd = CreateCommand(conn, sql, parameters))
                using (var reader = cmd.ExecuteReader())
                {
                    var dt = new DataTable();
                    // Load reads every row before the reader and connection are disposed, so the
                    // returned table no longer depends on the connection.
                    dt.Load(reader);
                    return dt;
                }
            }
        }

        public object ExecuteScalar(string sql, IDictionary<string, object> parameters = null)
        {
            using (var conn = SO.GetConnection())
            {
                conn.Open();
                using (var cmd = CreateCommand(conn, sql, parameters))
                    return cmd.ExecuteScalar();
            }
        }

        private DbCommand CreateCommand(DbConnection conn, string sql, IDictionary<string, object> parameters)
        {
            var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            // A null dictionary is treated as no parameters.
            foreach (var p in parameters ?? new Dictionary<string, object>())
            {
                var para = cmd.CreateParameter();
                para.ParameterName = p.Key;
                // ADO.NET needs DBNull.Value, not null, to send SQL NULL.
                para.Value = p.Value ?? DBNull.Value;
                cmd.Parameters.Add(para);
            }
            return cmd;
        }

        /// <summary>The database's current time, or null when it cannot be read.</summary>
        public DateTime? GetDate()
        {
            // Any failure, whether connecting, running NowSql or converting, yields null instead
            // of an exception.
            try { return Convert.ToDateTime(ExecuteScalar(NowSql)); }
            catch { return null; }
        }

        /// <summary>Deletes, in one transaction, the rows whose <paramref name="column"/> is one of the values.</summary>
        public ExecuteResult BatchDelete(IEnumerable values, string tableName, string column)
        {
            // Each value runs its own DELETE with the same parameter name in a fresh dictionary.
            // If one throws, Commit is skipped, disposing the transaction rolls back the earlier
            // deletes, and the result reports failure. An empty sequence commits nothing and
            // succeeds.
            return InTransaction((conn, tran) =>
            {
                foreach (var v in values)
                    ExecuteNonQuery($"DELETE FROM {tableName} WHERE {column}={SO.GetParameterName("p0")}",
                        new Dictionary<string, object> { { SO.GetParameterName("p0"), v } }, conn, tran);
            });
        }

        /// <summary>Inserts the model into its table ([Table] name, else the type name), leaving out <paramref name="ignoreColumn"/>.
        /// A List of models binds here too (T = List&lt;T2&gt; beats IEnumerable&lt;T2&gt;), so a collection inserts each item.</summary>
        public ExecuteResult Insert<T>(T model, string ignoreColumn = null)
            => InTransaction((conn, tran) => { foreach (var m in model as IEnumerable ?? new object[] { model }) InsertOne(m, ignoreColumn, conn, tran); });

        /// <summary>
        /// The whole sequence goes in one transaction, so one failing row keeps none of the others.
        /// </summary>
        public ExecuteResult Insert<T>(IEnumerable<T> models, string ignoreColumn = null)
            => InTransaction((conn, tran) => { foreach (var m in models) InsertOne(m, ignoreColumn, conn, tran); });

        private void InsertOne(object model, string ignoreColumn, DbConnection conn, DbTransaction tran)
        {
            // The runtime type is used, so a derived model maps by its own [Table] and properties.
            var type = model.GetType();
            string table = type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;
            var values = new Dictionary<string, object>();
            // Only readable, non-indexed properties of scalar types become columns. Collections,
            // tables and nested objects are skipped.
            foreach (var p in type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && IsColumnType(p.PropertyType)))
            {
                string col = p.GetCustomAttribute<ColumnAttribute>()?.Name ?? p.Name;
                // The match ignores case: ignoreColumn "id" drops a property mapped to "ID",
                // letting the database fill it.
                if (!string.Equals(col, ignoreColumn, StringComparison.OrdinalIgnoreCase))
                    values[col] = p.GetValue(model);
            }
            var names = values.Keys.ToList();
            // Parameters are numbered by position: columns Name and Value give "INSERT INTO T
            // (Name,Value) VALUES (@p0,@p1)".
            var parameters = names.Select((n, i) => new { k = SO.GetParameterName("p" + i), v = values[n] }).ToDictionary(t => t.k, t => t.v);
            ExecuteNonQuery($"INSERT INTO {table} ({string.Join(",", names)}) VALUES ({string.Join(",", parameters.Keys)})", parameters, conn, tran);
        }

        private static bool IsColumnType(Type t)
        {
            // Unwraps Nullable so int? or DateTime? count like int or DateTime.
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid) || t == typeof(byte[]);
        }

        /// <summary>
        /// Every multi-statement write here goes through this method. work gets an open connection
        /// and its transaction. Any exception, including one from Open, becomes IsSucceed false
        /// with its message instead of propagating.
        /// </summary>
        internal ExecuteResult InTransaction(Action<DbConnection, DbTransaction> work)
        {
            try
            {
                using (var conn = SO.GetConnection())
                {
                    conn.Open();
                    using (var tran = conn.BeginTransaction())
                    {
                        work(conn, tran);
                        // Reached only when work returns normally. If work throws, Commit is
                        // skipped and disposing the transaction rolls it back.
                        tran.Commit();
                    }
                }
                return new ExecuteResult { IsSucceed = true };
            }
            catch (Exception ex)
            {
                return new ExecuteResult { IsSucceed = false, ErrorMessage = ex.Message };
            }
        }
    }

    /// <summary>One table of a database, keyed by its ID column.</summary>
    public interface ITable
    {
        BaseDB DataBase { get; }
        string ID { get; }
        string TableName { get; }
        DataTable GetData();
        DataTable GetData(string where, Dictionary<string, object> parameters);
        int GetCount();
        bool Delete(string column, object value);
        bool Update(string filterColumn, object filterValue, params UpdateItem[] items);
        bool Update(List<SelectFilterItem[]> filters, List<UpdateItem[]> items);
    }

    internal class DBTable : ITable
    {
        public DBTable(BaseDB db, string id, string tableName) { DataBase = db; ID = id; TableName = tableName; }

        public BaseDB DataBase { get; }
        public string ID { get; }
        public string TableName { get; }

        public DataTable GetData() => GetData(null, null);

        /// <summary>Rows that match <paramref name="where"/>, whose values come as parameters.</summary>
        public DataTable GetData(string where, Dictionary<string, object> parameters)
        {
            // A null or empty where reads the whole table. Placeholders in where must be names
            // from SO.GetParameterName so they match the prefix and the dictionary keys.
            var dt = DataBase.GetDataTable($"SELECT * FROM {TableName}" + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where), parameters);
            // Names the result after the table so consumers of the DataTable can tell its source.
            dt.TableName = TableName;
            return dt;
        }

        /// <summary>
        /// Counts the whole table; no filter applies.
        /// </summary>
        public int GetCount() => Convert.ToInt32(DataBase.ExecuteScalar($"SELECT COUNT(*) FROM {TableName}"));

        public bool Delete(string column, object value)
        {
            string p = DataBase.SO.GetParameterName("p0");
            // True only when at least one row was deleted: a value that matches nothing gives
            // false.
            return DataBase.ExecuteNonQuery($"DELETE FROM {TableName} WHERE {column}={p}", new Dictionary<string, object> { { p, value } }) > 0;
        }

        /// <summary>
        /// The single-row case wrapped as one filter row with one SET list.
        /// </summary>
        public bool Update(string filterColumn, object filterValue, params UpdateItem[] items)
            => Update(new List<SelectFilterItem[]> { new[] { new SelectFilterItem(filterColumn, filterValue) } }, new List<UpdateItem[]> { items });

        /// <summary>Row i of the filters gets the SET list i; all in one transaction.</summary>
        public bool Update(List<SelectFilterItem[]> filters, List<UpdateItem[]> items)
        {
            return DataBase.InTransaction((conn, tran) =>
            {
                // filters.Count drives the loop, so items needs at least as many entries, in the
                // same order.
                for (int i = 0; i < filters.Count; i++)
                {
                    var parameters = new Dictionary<string, object>();
                    // Parameters are numbered from the dictionary's size, so SET and WHERE share
                    // one sequence. For items Name and Age filtered by ID, this gives "SET
                    // Name=@p0,Age=@p1 WHERE ID=@p2". The next row starts again at p0.
                    string Para(object v) { string n = DataBase.SO.GetParameterName("p" + parameters.Count); parameters[n] = v; return n; }
                    string set = string.Join(",", items[i].Select(u => u.Name + "=" + Para(u.Value)));
                    string where = string.Join(" AND ", filters[i].Select(f => f.Name + "=" + Para(f.Value)));
                    DataBase.ExecuteNonQuery($"UPDATE {TableName} SET {set} WHERE {where}", parameters, conn, tran);
                }
            });
        }
    }
}

namespace SCADA.CommonLib.Data.DIL.Sqlite
{
    public class SQLiteDB : BaseDB
    {
        private readonly string connectionString;

        public SQLiteDB(string directory, string fileName, string user, string password)
        {
            // A null directory makes the path just fileName, resolved against the current
            // directory.
            var builder = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { DataSource = System.IO.Path.Combine(directory ?? "", fileName) };
            // Password is added only when given, so an empty one leaves the connection string
            // without it.
            if (!string.IsNullOrEmpty(password))
                builder.Password = password;
            connectionString = builder.ConnectionString;
        }

        protected internal override DbProviderFactory Factory => Microsoft.Data.Sqlite.SqliteFactory.Instance;
        protected internal override string ConnectionString => connectionString;
        protected override string NowSql => "SELECT datetime('now','localtime')";
    }
}

namespace SCADA.CommonLib.Data.DIL.MSSql
{
    public class SQLDB : BaseDB
    {
        private readonly string connectionString;

        public SQLDB(string server, string database, string user, string password)
        {
            // A null user or password becomes an empty string before it reaches the builder.
            connectionString = new System.Data.SqlClient.SqlConnectionStringBuilder
            { DataSource = server, InitialCatalog = database, UserID = user ?? "", Password = password ?? "" }.ConnectionString;
        }

        protected internal override DbProviderFactory Factory => System.Data.SqlClient.SqlClientFactory.Instance;
        protected internal override string ConnectionString => connectionString;
        protected override string NowSql => "SELECT GETDATE()";
    }
}

namespace SCADA.CommonLib.Data.DIL.MySql
{
    /// <summary>Uses the MySQL ADO.NET provider registered on the machine (MySql.Data.MySqlClient).</summary>
    public class MySQLDB : BaseDB
    {
        private readonly string connectionString;

        public MySQLDB(string server, string database, string user, string password)
        {
            // The generic builder only joins key=value pairs, so these keys must be ones the MySQL
            // provider understands.
            connectionString = new DbConnectionStringBuilder { { "Server", server }, { "Database", database }, { "Uid", user ?? "" }, { "Pwd", password ?? "" } }.ConnectionString;
        }

        /// <summary>
        /// The factory is looked up by invariant name each time Factory is read. The lookup fails
        /// when the provider is not registered.
        /// </summary>
        protected internal override DbProviderFactory Factory => DbProviderFactories.GetFactory("MySql.Data.MySqlClient");
        protected internal override string ConnectionString => connectionString;
        protected override string NowSql => "SELECT NOW()";
    }
}

namespace SCADA.CommonLib.Data.DIL.Oracle
{
    /// <summary>Uses the Oracle ADO.NET provider registered on the machine (Oracle.ManagedDataAccess.Client).</summary>
    public class OracleDB : BaseDB
    {
        private readonly string connectionString;

        public OracleDB(string server, string database, string user, string password)
        {
            // Server and database are joined with a slash, e.g. "dbhost" and "ORCL" give
            // "dbhost/ORCL".
            connectionString = new DbConnectionStringBuilder { { "Data Source", server + "/" + database }, { "User Id", user ?? "" }, { "Password", password ?? "" } }.ConnectionString;
        }

        protected internal override DbProviderFactory Factory => DbProviderFactories.GetFactory("Oracle.ManagedDataAccess.Client");
        protected internal override string ConnectionString => connectionString;
        /// <summary>
        /// Oracle binds parameters with a colon, so "p0" becomes ":p0".
        /// </summary>
        protected internal override string ParameterPrefix => ":";
        /// <summary>
        /// Oracle needs a FROM clause, hence DUAL.
        /// </summary>
        protected override string NowSql => "SELECT SYSDATE FROM DUAL";
    }
}

namespace SCADA.CommonLib.CommonModel
{
    using SCADA.CommonLib.Data.DIL;

    /// <summary>Base of the query models: the table it reads and how many of the latest rows to keep (0: all).</summary>
    public class BaseQuery : ObservableObject
    {
        /// <summary>
        /// Zero or a negative value keeps every row.
        /// </summary>
        public int TopN { get; set; }
        public ITable SourceTable { get; set; }

        /// <summary>The table's rows (the last TopN when TopN &gt; 0), as a DataTable.</summary>
        public virtual Task<object> Query()
        {
            // Runs on the thread pool so the caller, typically the UI, does not block. The
            // DataTable comes back boxed as object.
            return Task.Run<object>(() =>
            {
                var dt = SourceTable.GetData();
                // Rows are removed from the front, keeping the last TopN in GetData's order: 10
                // rows with TopN 3 drop rows 1–7 and keep 8–10.
                while (TopN > 0 && dt.Rows.Count > TopN)
                    dt.Rows.RemoveAt(0);
                return dt;
            });
        }

        /// <summary>
        /// Counts the whole table, not limited by TopN.
        /// </summary>
        public virtual Task<int> GetCount() => Task.Run(() => SourceTable.GetCount());
    }

    /// <summary>Paging state of a SmartGrid.</summary>
    public class SmartGridPageConfig : ObservableObject
    {
        /// <summary>
        /// Pages are numbered from 1, so both values start there.
        /// </summary>
        private int currentPage = 1;
        private int totalPage = 1;

        /// <summary>
        /// Each set raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public int CurrentPage { get => currentPage; set { currentPage = value; OnPropertyChanged(); } }
        public int TotalPage { get => totalPage; set { totalPage = value; OnPropertyChanged(); } }
    }
}
