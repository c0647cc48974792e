/*
 * Links departments to platforms as trust organizations, each with a data status and a publish
 * time. Queries share ByKey, which joins the department name and filters on the key in @p0, so
 * extra conditions use @p1.
 */
using System;
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 信任机构服务
    /// </summary>
    public class TrustOrgBizComp : EntityService<TrustOrgQuery>, ITrustOrgService
    {
        /// <summary>
        /// 部门名称或编码包含关键字 @p0（为空时不过滤）的信任机构
        /// </summary>
        private static readonly string ByKey = "SELECT t.*, d.F_NAME AS F_DEPT_NAME FROM T_ORG_TRUST_ORG t LEFT JOIN T_ORG_DEPT d ON d.F_DEPT_ID = t.F_DEPT_ID WHERE 1 = 1"
            + OrgUtils.KeyFilter("d", "@p0");

        /// <summary>
        /// Appends a condition after the key filter; callers without a key pass null as the first
        /// value.
        /// </summary>
        private TrustOrgQuery[] Trusts(string where, params object[] values)
        {
            return Query<TrustOrgQuery>(ByKey + where + " ORDER BY t.F_TRUST_ID", values).ToArray();
        }

        public TrustOrgQuery AddTrustOrg(long deptId, long platformId)
        {
            // The insert and last_insert_rowid run as one scalar command, so the new F_TRUST_ID
            // comes back on the same connection; new rows start with data status 1.
            object trustId = GSqlDataAccess.ExecuteScalar(DataSourceName, "INSERT INTO T_ORG_TRUST_ORG (F_DEPT_ID, F_PLATFORM_ID, F_DATA_STATUS) VALUES (@p0, @p1, 1);"
                + " SELECT last_insert_rowid()", deptId, platformId);
            // Re-reads the new row with a null key so the result includes the department name.
            return Trusts(" AND t.F_TRUST_ID = @p1", null, trustId).FirstOrDefault();
        }

        public int DelTrustOrg(long trustId)
        {
            return Execute("DELETE FROM T_ORG_TRUST_ORG WHERE F_TRUST_ID = @p0", trustId);
        }

        public int DelTrustOrgByTrustId(long trustOrgId)
        {
            // Same as DelTrustOrg; the argument is a trust id.
            return DelTrustOrg(trustOrgId);
        }

        public TrustOrgQuery[] GetTrustOrgList(string strKey)
        {
            return Trusts("", strKey);
        }

        public PagedList<TrustOrgQuery> GetTrustOrgListPage(string strKey, int pageIndex, int pageSize, bool isCount)
        {
            return QueryPage<TrustOrgQuery>(ByKey + " ORDER BY t.F_TRUST_ID", pageIndex, pageSize, isCount, strKey);
        }

        public TrustOrgQuery[] GetTrustOrgListByPlatformId(long platformId)
        {
            return Trusts(" AND t.F_PLATFORM_ID = @p1", null, platformId);
        }

        public int SetTrustDataStatus(long id, int status)
        {
            // Returns the number of rows updated, 0 for an unknown id.
            return Execute("UPDATE T_ORG_TRUST_ORG SET F_DATA_STATUS = @p1 WHERE F_TRUST_ID = @p0", id, status);
        }

        public int PublishTrustData()
        {
            // Stamps the current time on every row whose data status is 1, the status AddTrustOrg
            // gives new rows.
            return Execute("UPDATE T_ORG_TRUST_ORG SET F_PUBLISH_TIME = @p0 WHERE F_DATA_STATUS = 1", DateTime.Now);
        }
    }
}
