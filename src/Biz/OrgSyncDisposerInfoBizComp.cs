/*
 * Reads and changes each organization sync disposer's row in T_ORG_SYNC_DISPOSER; a manual batch
 * marks it running and counts the run, while stop and reset change only state fields.
 */
using System;
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 组织同步处理器服务：State 0 空闲 1 运行 2 停止
    /// </summary>
    public class OrgSyncDisposerInfoBizComp : EntityService<OrgSyncDisposerInfo>, IOrgSyncDisposerInfoService
    {
        public OrgSyncDisposerInfo[] GetOrgSyncDisposerInfoList()
        {
            return GetEntityList(new Criteria()).ToArray();
        }

        public int ManualBatchOrgSyncDisposerInfo(long disposerId)
        {
            // Sets state 1, stamps the local time and adds one to the batch count; returns the
            // number of rows changed, 0 for an unknown ID.
            return Execute("UPDATE T_ORG_SYNC_DISPOSER SET F_STATE = 1, F_LAST_BATCH_TIME = @p1, F_BATCH_COUNT = F_BATCH_COUNT + 1 WHERE F_DISPOSER_ID = @p0",
                disposerId, DateTime.Now);
        }

        public int StopSyncDisposerInfoByDisposerId(long disposerId)
        {
            return Execute("UPDATE T_ORG_SYNC_DISPOSER SET F_STATE = 2 WHERE F_DISPOSER_ID = @p0", disposerId);
        }

        public int ResetSyncDisposerInfoByDisposerId(long disposerId)
        {
            // Reset goes back to idle and zeroes the count but keeps the last batch time.
            return Execute("UPDATE T_ORG_SYNC_DISPOSER SET F_STATE = 0, F_BATCH_COUNT = 0 WHERE F_DISPOSER_ID = @p0", disposerId);
        }
    }
}
