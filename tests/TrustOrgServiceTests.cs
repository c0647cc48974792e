/*
 * Tests TrustOrgService records that tie a dept to a platform id, along with their status switch,
 * publishing and deletion. It also covers the related platforms read from the platform section of
 * stubs.json and the per-platform sync status stored from them. Finally it covers
 * OrgSyncDisposerInfoService batch, stop and reset counters on T_ORG_SYNC_DISPOSER rows.
 */
using System.Linq;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class TrustOrgServiceTests : OrgTestBase
    {
        private readonly TrustOrgService service = new TrustOrgService();

        [Fact]
        public void TrustOrgsArePerPlatformSwitchedAndPublished()
        {
            long root = Dept("总部"), branch = Dept("分公司"), sub = Dept("子公司");
            // 总部 and 分公司 are trusted to platform 2, and 子公司 to platform 3.
            Assert.Equal("总部", service.AddTrustOrg(root, 2).DeptName);
            long second = service.AddTrustOrg(branch, 2).TrustId, third = service.AddTrustOrg(sub, 3).TrustId;

            Assert.Equal("分公司,子公司", string.Join(",", service.GetTrustOrgList("公司").Select(t => t.DeptName)));
            Assert.Equal(3, service.GetTrustOrgListPage("", 2, 2, true).Total);
            Assert.Equal(third, service.GetTrustOrgListByPlatformId(3).Single().TrustId);
            // The roots already trusted to platform 2 are left out, leaving 子公司.
            Assert.Equal("子公司", service.GetTexRootDepts("1", "", 2).Single().Name);

            // Status 0 switches 分公司 off, so publishing stamps only the other two records and its
            // PublishTime stays null.
            Assert.Equal(1, service.SetTrustDataStatus(second, 0));
            Assert.Equal(2, service.PublishTrustData());
            Assert.Null(service.GetTrustOrgList("分公司").Single().PublishTime);
            Assert.NotNull(service.GetTrustOrgList("子公司").Single().PublishTime);
            Assert.Equal(1, service.DelTrustOrg(third));
            Assert.Equal(1, service.DelTrustOrgByTrustId(second));
            // Deleting a trust id that is already gone returns 0.
            Assert.Equal(0, service.DelTrustOrgByTrustId(second));
            Assert.Equal("总部", service.GetTrustOrgList(null).Single().DeptName);
        }

        [Fact]
        public void RelatedPlatformsAreSyncedFromTheStandIn()
        {
            // Without a platform section there are no related platforms, and syncing changes
            // nothing.
            Assert.Null(service.GetRelationPlatform());
            Assert.Equal(0, service.SysTrustPlantformInfo());
            Stubs(@"""platform"": { ""PlatformId"": 1, ""PlatRelationList"": [ { ""PlatformId"": 2, ""PlatformName"": ""A"" }, { ""PlatformId"": 3, ""PlatformName"": ""B"" } ] }");
            Assert.Equal(2, service.GetRelationPlatform().Length);
            Assert.Equal("A,B", string.Join(",", service.GetTrustPlantformList().Select(p => p.PlatformName)));
            // Listing two related platforms still leaves sync at 0.
            Assert.Equal(0, service.SysTrustPlantformInfo());

            System.DateTime time = new System.DateTime(2026, 12, 1, 10, 0, 0);
            // The status and sync time are stored on the matching platform, one row for one query.
            Assert.Equal(1, service.SysTrustOrgData(new[] { new TrustDataStatusQuery { PlatformId = 3, Status = 1, SyncTime = time } }));
            TrustDataStatusQuery stored = service.GetTrustPlantformList().Single(p => p.PlatformId == 3);
            Assert.Equal(1 + ":" + time, stored.Status + ":" + stored.SyncTime);
        }

        [Fact]
        public void DisposersAreBatchedStoppedAndReset()
        {
            // Id 1 in the calls below is LDAP, the first row listed.
            Sql("INSERT INTO T_ORG_SYNC_DISPOSER (F_NAME) VALUES ('LDAP'), ('HR')");
            OrgSyncDisposerInfoService disposers = new OrgSyncDisposerInfoService();
            Assert.Equal(1, disposers.ManualBatchOrgSyncDisposerInfo(1));
            Assert.Equal(1, disposers.ManualBatchOrgSyncDisposerInfo(1));
            OrgSyncDisposerInfo ldap = disposers.GetOrgSyncDisposerInfoList()[0];
            // Each manual batch returns 1 and raises BatchCount. After two batches, state is 1,
            // count is 2 and a last batch time is set.
            Assert.Equal("1:2:True", ldap.State + ":" + ldap.BatchCount + ":" + ldap.LastBatchTime.HasValue);
            Assert.Equal(1, disposers.StopSyncDisposerInfoByDisposerId(1));
            // Stopping sets state 2; resetting then brings state and count back to 0.
            Assert.Equal(2, disposers.GetOrgSyncDisposerInfoList()[0].State);
            Assert.Equal(1, disposers.ResetSyncDisposerInfoByDisposerId(1));
            Assert.Equal("0:0", string.Join(",", disposers.GetOrgSyncDisposerInfoList().Take(1).Select(d => d.State + ":" + d.BatchCount)));
            // The unknown id 9 touches no row, so both calls return 0.
            Assert.Equal(0, disposers.ManualBatchOrgSyncDisposerInfo(9));
            Assert.Equal(0, disposers.StopSyncDisposerInfoByDisposerId(9));
        }
    }
}
