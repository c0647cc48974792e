/*
 * Contract for organisation sync processors: list them, and by DisposerId run a batch by hand,
 * stop one or reset one, each action returning an int.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 组织同步处理器服务
    /// </summary>
    public interface IOrgSyncDisposerInfoService : IStronglyTypedService
    {
        OrgSyncDisposerInfo[] GetOrgSyncDisposerInfoList();

        int ManualBatchOrgSyncDisposerInfo(long disposerId);

        int StopSyncDisposerInfoByDisposerId(long disposerId);

        int ResetSyncDisposerInfoByDisposerId(long disposerId);
    }
}
