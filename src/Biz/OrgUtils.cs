/*
 * Helpers shared by the organization services: a keyword SQL fragment and a lookup of departments
 * related to a user. GetCurrentUserLevelXDept picks a query by level, in some cases finding the
 * user's leaders first. It then filters the rows against a unit through T_ORG_DEPT_REL.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 组织工具
    /// </summary>
    public static class OrgUtils
    {
        /// <summary>
        /// 关键字条件：表别名 alias 的名称或编码包含参数 p，参数为空时不过滤
        /// </summary>
        internal static string KeyFilter(string alias, string p)
        {
            // Alias and parameter name are pasted into the SQL while the keyword stays a
            // parameter. KeyFilter("d", "@p1") matches d.F_NAME or d.F_CODE containing @p1, and a
            // null or empty @p1 matches every row.
            return " AND (IFNULL(" + p + ", '') = '' OR " + alias + ".F_NAME LIKE '%' || " + p + " || '%' OR " + alias + ".F_CODE LIKE '%' || " + p + " || '%')";
        }

        /// <summary>
        /// 当前用户某层级的部门：部门ID -> 名称；unitId 大于0时只保留该单位及其下级中的部门
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="level">CurrentUserLevel</param>
        /// <param name="unitId">单位ID</param>
        public static Dictionary<string, string> GetCurrentUserLevelXDept(long userId, int level, long unitId)
        {
            // All queries run on the department service's data source.
            string dataSource = ServiceFactory.GetService<IDeptService>().DataSourceName;
            // For each listed user's active main department, returns the type-1 ancestor-or-self
            // with the highest level, i.e. the nearest one.
            const string unitSql = "SELECT d.F_DEPT_ID, d.F_NAME FROM T_ORG_DEPT_REL r JOIN T_ORG_DEPT d ON d.F_DEPT_ID = r.F_PARENT_ID"
                + " JOIN T_ORG_USER_REL u ON u.F_DEPT_ID = r.F_DEPT_ID AND u.F_IS_MAIN_REL = 1 AND u.F_STATE = 0"
                + " WHERE u.F_USER_ID IN (@p0) AND d.F_DEPT_TYPE = 1"
                + " AND d.F_NODE_LEVEL = (SELECT MAX(d2.F_NODE_LEVEL) FROM T_ORG_DEPT_REL r2 JOIN T_ORG_DEPT d2 ON d2.F_DEPT_ID = r2.F_PARENT_ID"
                + " WHERE r2.F_DEPT_ID = r.F_DEPT_ID AND d2.F_DEPT_TYPE = 1)";
            // Ends in "l.F_DEPT_ID = ", so the column appended later selects active leaders of
            // either the user's main department or its parent.
            const string leaderSql = "SELECT l.F_USER_ID FROM T_ORG_USER_REL l JOIN T_ORG_USER_REL u ON u.F_USER_ID = @p0 AND u.F_IS_MAIN_REL = 1 AND u.F_STATE = 0"
                + " JOIN T_ORG_DEPT d ON d.F_DEPT_ID = u.F_DEPT_ID WHERE l.F_IS_LEADER = 1 AND l.F_STATE = 0 AND l.F_DEPT_ID = ";
            DataTable depts;
            switch ((CurrentUserLevel)level)
            {
                case CurrentUserLevel.当前用户所在部门:
                    // Every active relation, main and part-time, yields a department.
                    depts = GSqlDataAccess.SelectDataSet(dataSource, "SELECT d.F_DEPT_ID, d.F_NAME FROM T_ORG_USER_REL u JOIN T_ORG_DEPT d ON d.F_DEPT_ID = u.F_DEPT_ID"
                        + " WHERE u.F_USER_ID = @p0 AND u.F_STATE = 0", userId).Tables[0];
                    break;
                case CurrentUserLevel.当前用户所在单位:
                    depts = GSqlDataAccess.SelectDataSet(dataSource, unitSql, new[] { userId }).Tables[0];
                    break;
                default:
                    // One specific level value compares against the parent department's ID; every
                    // other unmatched value uses the main department's own ID.
                    string leaderDept = level == (int)CurrentUserLevel.当前用户的领导所得单位 ? "d.F_PARENT_ID" : "d.F_DEPT_ID";
                    long[] leaders = GSqlDataAccess.SelectDataSet(dataSource, leaderSql + leaderDept, userId).Tables[0].Rows
                        .Cast<DataRow>().Select(row => System.Convert.ToInt64(row["F_USER_ID"])).ToArray();
                    // The units returned are those of the leaders, not of the user.
                    depts = GSqlDataAccess.SelectDataSet(dataSource, unitSql, leaders).Tables[0];
                    break;
            }
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (DataRow row in depts.Rows)
            {
                // IDs become string keys, so a department reached twice keeps a single entry.
                string deptId = row["F_DEPT_ID"].ToString();
                // A unitId of 0 or below keeps every row; otherwise the department must be unitId
                // or have it as an ancestor.
                if (unitId <= 0 || GSqlDataAccess.ExecuteScalar(dataSource, "SELECT 1 FROM T_ORG_DEPT_REL WHERE F_DEPT_ID = @p0 AND F_PARENT_ID = @p1", deptId, unitId) != null)
                {
                    result[deptId] = row["F_NAME"].ToString();
                }
            }
            return result;
        }
    }
}
