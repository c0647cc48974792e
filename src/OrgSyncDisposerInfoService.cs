/*
 * Exposes organisation sync disposer operations to the web layer by forwarding each call to an
 * IOrgSyncDisposerInfoService from the adapter given to the base constructor. Each method returns
 * the service's result unchanged.
 */
using System;
using VALRELIO.Org.Services;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.WebUI.Controllers;

namespace VALRELIO.Org.Action
{
    public class OrgSyncDisposerInfoService : ActionBase
    {
        public OrgSyncDisposerInfoService()
            : base(new EntityServiceAdapter<IOrgSyncDisposerInfoService>())
        {

        }

        public OrgSyncDisposerInfo[] GetOrgSyncDisposerInfoList()
        {
            return getService<IOrgSyncDisposerInfoService>().GetOrgSyncDisposerInfoList();
        }

        /// <summary>
        /// The disposerId passes through as is, and the same holds for the stop and reset calls.
        /// </summary>
        public int ManualBatchOrgSyncDisposerInfo(Int64 disposerId)
        {
            return getService<IOrgSyncDisposerInfoService>().ManualBatchOrgSyncDisposerInfo(disposerId);
        }

        public int StopSyncDisposerInfoByDisposerId(Int64 disposerId)
        {
            return getService<IOrgSyncDisposerInfoService>().StopSyncDisposerInfoByDisposerId(disposerId);
        }

        public int ResetSyncDisposerInfoByDisposerId(Int64 disposerId)
        {
            return getService<IOrgSyncDisposerInfoService>().ResetSyncDisposerInfoByDisposerId(disposerId);
        }
    }
}
