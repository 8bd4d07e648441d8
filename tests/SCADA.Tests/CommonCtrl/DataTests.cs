/*
 * Runs the data layer against a SQLite file made for each test instance.
 * DataBaseConfigViewModel.GetDB gives the database, the constructor opens a connection and creates
 * a Recipe table with an autoincrement ID, and Dispose deletes the file. The tests cover inserts,
 * BaseQuery's top-N read and count, and ITable's bulk update in a transaction. They also cover
 * single update and delete, parameterized queries and batch delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SCADA.CommonCtrl.WpfControl;
using SCADA.CommonLib;
using SCADA.CommonLib.CommonModel;
using SCADA.CommonLib.Data.DAL;
using SCADA.CommonLib.Data.DIL;
using Xunit;

namespace SCADA.Tests.CommonCtrl
{
    /// <summary>
    /// The attribute maps the class to the table "Recipe"; its property names are the columns the
    /// constructor creates.
    /// </summary>
    [Table("Recipe")]
    public class Recipe : ObservableObject
    {
        public long ID { get; set; }
        public string Name { get; set; }
        public double Temp { get; set; }
    }

    public class DataTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each test instance's database file apart.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "scada-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly BaseDB db;

        public DataTests()
        {
            // the database a host configures in DataBaseConfigViewModel (its connection test opens GetDB's connection)
            var config = new DataBaseConfigViewModel { DBType = DatabaseType.Sqlite, FilePath = file };
            db = config.GetDB();
            using (var conn = db.SO.GetConnection())
                conn.Open();
            // The table is created in the constructor because every instance starts from an empty
            // file.
            db.ExecuteNonQuery("CREATE TABLE Recipe (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Temp REAL)");
        }

        /// <summary>
        /// Deleting the file needs no connection held open by the test.
        /// </summary>
        public void Dispose() => File.Delete(file);

        private static Recipe R(string name, double temp) => new Recipe { Name = name, Temp = temp };

        [Fact]
        public void OnAddInsertsAndBaseQueryKeepsTheLatestTopNRows()
        {
            // BaseUctFrm.OnAdd inserts the new item with its ID left out
            var res = db.Insert(R("A", 20), ignoreColumn: "ID");
            Assert.True(res.IsSucceed, $"{res.ErrorMessage}");
            Assert.True(db.Insert(new[] { R("B", 30), R("C", 40) }, ignoreColumn: "ID").IsSucceed);
            // With TopN 2 over three rows, the two rows kept are the last ones inserted, B and C.
            var query = new BaseQuery { SourceTable = db.CreateTable("Recipe"), TopN = 2 };
            var dt = (DataTable)query.Query().Result;
            Assert.Equal(new[] { "B", "C" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
            // GetCount counts every row in the table, TopN aside: 3.
            Assert.Equal(3, query.GetCount().Result);
            // a failed insert (ID taken) comes back as a result, not an exception
            Assert.False(db.Insert(new Recipe { ID = 1 }).IsSucceed);
        }

        [Fact]
        public void SmartGridEditsAndDeletesGoBackThroughITable()
        {
            // The last name holds a quote and SQL text; the delete below finds that row by its
            // exact name and the table is still there afterwards.
            db.Insert(new[] { R("A", 20), R("B", 30), R("C", 40), R("D'; DROP TABLE Recipe;--", 50) }, "ID");
            // The bulk edit pairs the i-th filter with the i-th SET list: ID 1 gets Temp 21.5, and
            // the row named B becomes B2 with Temp 31.
            ITable table = db.CreateTable("ID", "Recipe");
            // bulk edit: one SET list per filtered row, in one transaction
            Assert.True(table.Update(
                new List<SelectFilterItem[]> { new[] { new SelectFilterItem("ID", 1L) }, new[] { new SelectFilterItem("Name", "B") } },
                new List<UpdateItem[]> { new[] { new UpdateItem("Temp", 21.5) }, new[] { new UpdateItem("Name", "B2"), new UpdateItem("Temp", 31.0) } }));
            // A null value sets the column to NULL.
            Assert.True(table.Update("Name", "C", new UpdateItem("Temp", null)));
            Assert.True(table.Delete("Name", "D'; DROP TABLE Recipe;--"));
            // A delete that matches no row returns false.
            Assert.False(table.Delete("ID", 99L));
            // Parameter names in the condition are bound from the dictionary; A (21.5), B2 (31)
            // and C (NULL) match, in ID order.
            var rows = table.GetData("Temp > @t OR Temp IS NULL", new Dictionary<string, object> { { "@t", 21.0 } });
            Assert.Equal("Recipe", rows.TableName);
            Assert.Equal(new object[] { 21.5, 31.0, DBNull.Value }, rows.Rows.Cast<DataRow>().Select(r => r["Temp"]));
            Assert.Equal("B2", rows.Rows[1]["Name"]);
            // the grid's multi-row delete
            Assert.True(db.BatchDelete(new[] { 1L, 2L }, "Recipe", "ID").IsSucceed);
            // Removing IDs 1 and 2 leaves only C, ID 3.
            Assert.Equal(1, table.GetCount());
            // a bad column rolls the whole bulk edit back
            Assert.False(table.Update(
                new List<SelectFilterItem[]> { new[] { new SelectFilterItem("ID", 3L) }, new[] { new SelectFilterItem("ID", 3L) } },
                new List<UpdateItem[]> { new[] { new UpdateItem("Name", "X") }, new[] { new UpdateItem("NoSuch", 1) } }));
            // The second pair names the missing column NoSuch, so the first pair's rename of ID 3
            // to X is rolled back and the name is still C.
            Assert.Equal("C", table.GetData().Rows[0]["Name"]);
            // GetDate asks the database for its current time.
            Assert.NotNull(db.GetDate());
        }
    }
}
