/*
 * Contract for per-platform sync status rows: add rows for missing platforms, list them, and sync
 * organisation data for a given set of rows.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 关联平台数据状态服务
    /// </summary>
    public interface ITrustDataStatusService : IStronglyTypedService
    {
        /// <summary>
        /// 为当前平台尚未记录的关联平台添加状态行，返回添加的个数
        /// </summary>
        int SysTrustPlantformInfo();

        TrustDataStatusQuery[] GetTrustPlantformList();

        int SysTrustOrgData(TrustDataStatusQuery[] trustQuery);
    }
}
