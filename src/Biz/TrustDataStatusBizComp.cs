/*
 * Keeps one status row per platform related to the current platform. SysTrustPlantformInfo adds
 * rows for newly related platforms without touching existing ones. SysTrustOrgData then updates
 * the status and sync time of rows, matched by platform id.
 */
using System;
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Services.TrustManagement.Entities;
using VALRELIO.Services.TrustManagement.Services;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 关联平台数据状态服务
    /// </summary>
    public class TrustDataStatusBizComp : EntityService<TrustDataStatusQuery>, ITrustDataStatusService
    {
        public int SysTrustPlantformInfo()
        {
            Platform current = PlatformFactory.Current;
            if (current == null || current.PlatRelationList == null)
            {
                // No current platform or no relation list means nothing to add.
                return 0;
            }
            // Platform ids that already have a row; platforms in this list are skipped.
            long[] stored = GetEntityList(new Criteria()).Select(s => s.PlatformId).ToArray();
            Platform[] added = current.PlatRelationList.Where(p => !stored.Contains(p.PlatformId)).ToArray();
            foreach (Platform platform in added)
            {
                Insert(new TrustDataStatusQuery { PlatformId = platform.PlatformId, PlatformName = platform.PlatformName });
            }
            // Returns how many rows were added.
            return added.Length;
        }

        public TrustDataStatusQuery[] GetTrustPlantformList()
        {
            return GetEntityList(new Criteria()).ToArray();
        }

        /// <summary>
        /// 保存各平台的状态和同步时间（未给时为当前时间），返回保存的行数
        /// </summary>
        public int SysTrustOrgData(TrustDataStatusQuery[] trustQuery)
        {
            // Each entry updates the row for its platform; an entry with no matching row adds 0 to
            // the sum.
            return trustQuery.Sum(status => Execute("UPDATE T_ORG_TRUST_DATA_STATUS SET F_STATUS = @p1, F_SYNC_TIME = @p2 WHERE F_PLATFORM_ID = @p0",
                status.PlatformId, status.Status, status.SyncTime ?? DateTime.Now));
        }
    }
}
