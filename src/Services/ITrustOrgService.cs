/*
 * Contract for departments trusted to other platforms: add one by department and platform, delete,
 * list or page them, list by platform, set a row's DataStatus, and publish.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 信任机构服务
    /// </summary>
    public interface ITrustOrgService : IStronglyTypedService
    {
        TrustOrgQuery AddTrustOrg(long deptId, long platformId);

        /// <summary>
        /// DelTrustOrg and DelTrustOrgByTrustId both take a trust id.
        /// </summary>
        int DelTrustOrg(long trustId);

        TrustOrgQuery[] GetTrustOrgList(string strKey);

        PagedList<TrustOrgQuery> GetTrustOrgListPage(string strKey, int pageIndex, int pageSize, bool isCount);

        int DelTrustOrgByTrustId(long trustOrgId);

        TrustOrgQuery[] GetTrustOrgListByPlatformId(long platformId);

        int SetTrustDataStatus(long id, int status);

        /// <summary>
        /// 给启用的信任机构打上发布时间，返回个数
        /// </summary>
        int PublishTrustData();
    }
}
