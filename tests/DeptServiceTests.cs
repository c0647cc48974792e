/*
 * xUnit tests that drive DeptService against the database prepared by OrgTestBase. Each test
 * builds a small department tree with the base class's Dept helper and can seed rows directly with
 * Sql. It then checks results two ways: through the service's own read methods, and through raw
 * SQL on the department, closure, user-relation and map tables via Ids. The assertions count only
 * the rows each test creates, for example GetAllDepts returning exactly five.
 */
using System.Linq;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.WebUI.Controllers;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class DeptServiceTests : OrgTestBase
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for each fact, so no test shares this
        /// service object with another.
        /// </summary>
        private readonly DeptService service = new DeptService();

        /// <summary>
        /// Names keeps the order the service returned, so assertions on it also check sibling
        /// order; an empty array gives "".
        /// </summary>
        private static string Names(Dept[] depts)
        {
            return string.Join(",", depts.Select(d => d.Name));
        }

        [Fact]
        public void TreeIsEditedWithLevelsOrdersAndClosureRows()
        {
            // root and other are top-level departments at level 0; finance and hr sit at level 1
            // under root; account is at level 2.
            long root = Dept("总部"), other = Dept("分公司");
            long finance = Dept("财务部", root), hr = Dept("人事部", root), account = Dept("会计科", finance);
            // hr is root's second child, so its Order is 2.
            Assert.Equal(2, service.GetDeptByDeptId(account).NodeLevel);
            Assert.Equal(2, service.GetDeptByDeptId(hr).Order);
            // T_ORG_DEPT_REL holds one row per ancestor plus one for the department itself, so
            // account has three rows; ORDER BY 1 sorts them by ID, and the IDs rise in creation
            // order.
            Assert.Equal(root + "," + finance + "," + account, Ids("SELECT F_PARENT_ID FROM T_ORG_DEPT_REL WHERE F_DEPT_ID = @p0 ORDER BY 1", account));

            // Only the name and code are set here. The expected "财务中心:1:1" shows that the update
            // keeps finance's level and order rather than taking the zero defaults of the passed
            // Dept.
            service.UpdateChildDept(new Dept { DeptId = finance, Name = "财务中心", Code = "F" });
            Assert.Equal("财务中心:1:1", string.Join(":", new[] { service.GetDeptByDeptId(finance) }.Select(d => d.Name + ":" + d.NodeLevel + ":" + d.Order)));

            // After the move, account's root row is gone and other replaces it. Its level stays 2
            // because other, like root, is at level 0.
            Assert.Equal(1, service.ChangeParentDept(finance, other));
            Assert.Equal(other + "," + finance + "," + account, Ids("SELECT F_PARENT_ID FROM T_ORG_DEPT_REL WHERE F_DEPT_ID = @p0 ORDER BY 1", account));
            Assert.Equal(2, service.GetDeptByDeptId(account).NodeLevel);

            // hr moves under finance's parent, other, and is placed ahead of finance; its level
            // stays 1.
            service.MovePriorTo(hr, finance);
            Assert.Equal("人事部,财务中心", Names(service.GetChildDepts(other, false, false)));
            Assert.Equal(1, service.GetDeptByDeptId(hr).NodeLevel);

            // User 1's main relation is to hr. User 2's main relation is to root, with a secondary
            // relation to account.
            Sql("INSERT INTO T_ORG_USER (F_USER_ID, F_NAME) VALUES (1, 'a'), (2, 'b'); INSERT INTO T_ORG_USER_REL (F_USER_ID, F_DEPT_ID, F_IS_MAIN_REL)"
                + " VALUES (1, @p0, 1), (2, @p1, 1), (2, @p2, 0)", hr, root, account);
            // Both removals return "2", the size of the subtree at that moment: finance with
            // account, then other with hr. With the flag false, every user row survives.
            Assert.Equal("2", service.RemoveDept(finance, false));
            Assert.Equal("1,2", Ids("SELECT F_USER_ID FROM T_ORG_USER"));
            // With the flag true, user 1 is deleted because its main department hr was removed.
            // User 2 stays because its main department is root.
            Assert.Equal("2", service.RemoveDept(other, true));
            Assert.Equal("2", Ids("SELECT F_USER_ID FROM T_ORG_USER"));
            // User 2's relation to account went with finance's subtree, so only its root relation
            // is left.
            Assert.Equal("2:" + root, Ids("SELECT F_USER_ID || ':' || F_DEPT_ID FROM T_ORG_USER_REL"));
            Assert.Equal(root.ToString(), Ids("SELECT DISTINCT F_DEPT_ID FROM T_ORG_DEPT_REL"));
            Assert.Null(service.GetDeptByDeptId(999));
        }

        [Fact]
        public void TreeIsBrowsedSearchedAndPaged()
        {
            // root is a 单位 and unit is a second 单位 nested under finance. post is a 岗位 under
            // account, so GetUnitDeptsByDeptId(post) has two unit ancestors to find.
            long root = Dept("总部", 0, DeptType.单位), finance = Dept("财务部", root), unit = Dept("华东公司", finance, DeptType.单位);
            long account = Dept("会计科", unit), post = Dept("会计岗", account, DeptType.岗位);
            // unit is marked dummy and given level type 1, and a level type with code L1 is
            // inserted for the lookup at the end of the test.
            Sql("UPDATE T_ORG_DEPT SET F_IS_DUMMY = 1, F_LEVEL_TYPE_ID = 1 WHERE F_DEPT_ID = @p0; INSERT INTO T_ORG_DEPT_LEVEL_TYPE (F_CODE) VALUES ('L1')", unit);

            // finance's only child is unit, the dummy 单位. It is listed only when the second flag
            // is true.
            Assert.Equal("", Names(service.GetChildDepts(finance, false, false)));
            Assert.Equal("华东公司", Names(service.GetChildDepts(finance, true, false)));
            // With the third flag true, account's 岗位 child is listed.
            Assert.Equal("会计岗", Names(service.GetChildDepts(account, false, true)));
            Assert.Equal("会计岗", string.Join(",", service.GetChildPostByPostTypeId(account).Select(d => d.Name)));
            Assert.Equal(5, service.GetAllDepts().Length);
            Assert.Equal("会计科,会计岗", Names(service.GetDeptsByStr("会计", true, "1")));
            Assert.Equal("总部", Names(service.GetDeptsByNodeLevel("0", true, "总")));
            Assert.Equal("总部", Names(service.GetRootDepts("1", "")));
            Assert.Equal("总部", service.GetRootDeptList(1, "", false).Single().Name);
            Assert.Equal("财务部", service.GetdeptByOrgId(finance).Name);
            // The unit ancestors come nearest first: 华东公司 above post, then 总部 at the top.
            Assert.Equal("华东公司,总部", string.Join(",", service.GetUnitDeptsByDeptId(post).Select(d => d.Name)));

            // Both numeric arguments are 2, and the rows are the third and fourth of the five
            // (华东公司, 会计科), so pages count from 1. Total still counts all five.
            IWebUIPager page = service.GetAllDeptsPage("", "", 2, 2, true, true, true);
            Assert.Equal(5, page.Total);
            Assert.Equal("华东公司,会计科", string.Join(",", page.Rows.Cast<Dept>().Select(d => d.Name)));
            // With all three flags false, no department is counted at all.
            Assert.Equal(0, service.GetAllDeptsPage("", "", 1, 2, false, false, false).Total);

            // unit carries level type 1, which matches L1. ParentDeptIds holds unit's ancestors
            // and unit itself, and they are sorted before comparing because the test does not rely
            // on their order.
            CommOrgItem found = service.GetQueryDeptsByLevelOrBizType("L1", 0, null);
            Assert.Equal(new[] { unit }, found.DeptIds);
            Assert.Equal(new[] { root, finance, unit }, found.ParentDeptIds.OrderBy(i => i));
        }

        [Fact]
        public void LockIsRefusedWhileAnotherUserHoldsIt()
        {
            long root = Dept("总部");
            // Lock results are strings. A second user is refused while 7 holds the lock, and user
            // 8 cannot release it either. Only after 7 unlocks can 8 lock.
            Assert.Equal("True", service.LockOn(root, "7"));
            Assert.Equal("False", service.LockOn(root, "8"));
            Assert.Equal("False", service.DoUnlock(root, 8));
            Assert.Equal("True", service.DoUnlock(root, 7));
            Assert.Equal("True", service.LockOn(root, "8"));
        }

        [Fact]
        public void DeptsAreCopiedMergedAndSplit()
        {
            long root = Dept("总部"), finance = Dept("财务部", root), account = Dept("会计科", finance), hr = Dept("人事部", root);
            // User 1's main relation is to account and user 2's is to hr. hr is given view type 2,
            // which the copy test expects to see on the copies.
            Sql("INSERT INTO T_ORG_USER_REL (F_USER_ID, F_DEPT_ID, F_IS_MAIN_REL) VALUES (1, @p0, 1), (2, @p1, 1);"
                + " UPDATE T_ORG_DEPT SET F_VIEW_TYPE_ID = 2 WHERE F_DEPT_ID = @p1", account, hr);

            // finance is copied under hr, together with its child and its user relations.
            long copy = service.CopyDepts(finance, hr, new Dept { Name = "财务部副本" }, true, true, true);
            Assert.Equal("会计科", Names(service.GetChildDepts(copy, true, true)));
            // The copied user relation for account's copy is not a main relation (F_IS_MAIN_REL
            // 0), so user 1 keeps account as its main department.
            Assert.Equal("1:0", Ids("SELECT F_USER_ID || ':' || F_IS_MAIN_REL FROM T_ORG_USER_REL WHERE F_DEPT_ID IN (SELECT F_DEPT_ID FROM T_ORG_DEPT WHERE F_PARENT_ID = @p0)", copy));
            // The copy records finance as its source in T_ORG_DEPT_MAP.
            Assert.Equal(finance + ":" + copy, Ids("SELECT F_SOURCE_ID || ':' || F_TARGET_ID FROM T_ORG_DEPT_MAP"));
            // Both copies, the copy and its child, take hr's view type 2 rather than finance's.
            Assert.Equal("2,2", Ids("SELECT F_VIEW_TYPE_ID FROM T_ORG_DEPT WHERE F_DEPT_ID IN (SELECT F_DEPT_ID FROM T_ORG_DEPT_REL WHERE F_PARENT_ID = @p0)", copy));

            Dept merged = service.GetDeptBeforeMerger(new[] { account, finance, hr });
            // The proposed name joins the source names with 、 in the order the IDs were passed.
            Assert.Equal("会计科、财务部、人事部", merged.Name);
            long mergedId = service.DeptsMerger(merged, new[] { account, finance, hr }).DeptId;
            // The copy that sat under hr now hangs under the merged department; account was merged
            // itself, so it is not listed as a child.
            Assert.Equal("财务部副本", Names(service.GetChildDepts(mergedId, true, true)));
            // The merged department sits under root and gathers the user relations of all three
            // sources, users 1 and 2.
            Assert.Equal(root + ":1,2", service.GetDeptByDeptId(mergedId).ParentNodeId + ":" + Ids("SELECT F_USER_ID FROM T_ORG_USER_REL WHERE F_DEPT_ID = @p0 ORDER BY 1", mergedId));
            Assert.Null(service.GetDeptByDeptId(hr));

            long rel = (long)Sql("SELECT F_USER_REL_ID FROM T_ORG_USER_REL WHERE F_DEPT_ID = @p0", mergedId);
            // The chosen user relation moves to a new department, 拆分, created under root; the call
            // returns 1.
            Assert.Equal(1, service.DeptSplit(new[] { new ObjectDept { Dept = new Dept { Name = "拆分", ParentNodeId = root }, UserRelIds = new[] { rel } } }));
            Assert.Equal("拆分", Ids("SELECT d.F_NAME FROM T_ORG_USER_REL r JOIN T_ORG_DEPT d ON d.F_DEPT_ID = r.F_DEPT_ID WHERE r.F_USER_REL_ID = @p0", rel));
        }

        [Fact]
        public void MappedDeptsShowUnderTheirTarget()
        {
            long root = Dept("总部"), other = Dept("分公司");
            // The mapping shows other under root in view type 1.
            Assert.Equal(1, service.CreateDeptMaping(other, root, 1));
            DeptQuery[] roots = service.GetRootDeptList(1, "总部", true);
            // Listing with the last flag true appends the mapped department flagged IsMap after
            // the real root. Once the mapping is deleted, only 总部 remains.
            Assert.Equal("总部:False,分公司:True", string.Join(",", roots.Select(d => d.Name + ":" + d.IsMap)));
            Assert.Equal(1, service.DeleteDeptMapingsByDeptIds(new[] { other }));
            Assert.Single(service.GetRootDeptList(1, "总部", true));
        }
    }
}
