using System;
using System.IO;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.DataService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALRELIO.Org.Tests
{
    /// <summary>
    /// Each test gets its own VALRELIO_DATA folder with the schema, and a stubs.json of its own
    /// that grants user "0" everything; tests run one at a time as user "0".
    /// </summary>
    public abstract class OrgTestBase : IDisposable
    {
        protected const string AllGrants = @"{
          ""VALRELIO.Org.DeptBizComp.Query"": { ""Permission"": true, ""DataState"": ""全部数据授权"" },
          ""VALRELIO.Org.DeptBizComp.UpdateDept"": { ""Permission"": true, ""DataState"": ""全部数据授权"" },
          ""VALRELIO.Org.UserBizForm.Query"": { ""Permission"": true, ""DataState"": ""全部数据授权"" },
          ""VALRELIO.Org.UserBizForm.UpdateUser"": { ""Permission"": true, ""DataState"": ""全部数据授权"" } }";

        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "valrelio-test-" + Guid.NewGuid().ToString("N"));

        protected OrgTestBase()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("VALRELIO_DATA", Folder);
            Environment.SetEnvironmentVariable("VALRELIO_STUBS", Path.Combine(Folder, "stubs.json"));
            Stubs(@"""auth"": { ""0"": " + AllGrants + " }");
            Sql(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
            As("0");
        }

        /// <summary>
        /// Writes the test's stubs.json from the given top-level parts.
        /// </summary>
        protected void Stubs(string parts)
        {
            File.WriteAllText(Path.Combine(Folder, "stubs.json"), "{" + parts + "}");
        }

        protected static void As(string userId)
        {
            DataContextManager.SessionContextAdapter = new OrgContextAdapter { UserID = userId };
        }

        protected static object Sql(string sql, params object[] values)
        {
            return GSqlDataAccess.ExecuteScalar("valrelio-default", sql, values);
        }

        /// <summary>
        /// Adds a dept through DeptService: a root when parentId is 0.
        /// </summary>
        protected static long Dept(string name, long parentId = 0, DeptType type = DeptType.部门)
        {
            Dept dept = new Dept { Name = name, Code = name, ParentNodeId = parentId, DeptType = type, ViewTypeId = 1 };
            return (parentId == 0 ? new DeptService().CreateDeptRoot(dept) : new DeptService().AddChildDept(dept)).DeptId;
        }

        /// <summary>
        /// The ids that a query answers, joined with ",".
        /// </summary>
        protected static string Ids(string sql, params object[] values)
        {
            System.Data.DataTable table = GSqlDataAccess.SelectDataSet("valrelio-default", sql, values).Tables[0];
            return string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<System.Data.DataRow>(table.Rows), r => r[0]));
        }

        public void Dispose()
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }
}
