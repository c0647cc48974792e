/*
 * Checks how DeptService turns the per-user grants in stubs.json into CommonAuthItem limits. It
 * also checks how DeptService, UserRelService and UserService refuse edits outside the granted
 * depts. Grant rewrites stubs.json so that user "0" keeps every grant and the given user gets one
 * item, then switches the session to that user. A condition either names a fixed dept id with
 * IncludeChild and OnlyChild flags, or is a variable rule resolved against the current user's rows
 * in T_ORG_USER_REL.
 */
using System.Linq;
using VALRELIO.Auth.Entity;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class PermissionTests : OrgTestBase
    {
        /// <summary>
        /// The grant item read both by the auth-item checks and by the edit checks.
        /// </summary>
        private const string Update = "VALRELIO.Org.DeptBizComp.UpdateDept";

        private static string Condition(object deptId, bool includeChild = false, bool onlyChild = false)
        {
            // The two flags are written as lowercase JSON booleans.
            return "{ \"Values\": [\"" + deptId + "\"], \"IncludeChild\": " + includeChild.ToString().ToLower() + ", \"OnlyChild\": " + onlyChild.ToString().ToLower() + " }";
        }

        private static string Variable(AuthorizationObjectType type, string unit = "0")
        {
            // The value is "unit:" followed by the unit id, and the rule type is the enum member's
            // name; unit defaults to 0.
            return "{ \"Values\": [\"unit:" + unit + "\"], \"IsVariableCondition\": true, \"IncludeChild\": true, \"OptRuleInfo\": { \"ObjectId\": \"3\", \"ObjectType\": \"" + type + "\" } }";
        }

        /// <summary>
        /// Grants user "0" everything and user userId the item by the given conditions.
        /// </summary>
        private void Grant(string userId, string item, params string[] conditions)
        {
            // With no conditions the item gets DataState 无任何数据授权; otherwise it gets 满足任一条件的数据授权
            // with the conditions as InstanceConditions.
            Stubs(@"""auth"": { ""0"": " + AllGrants + ", \"" + userId + "\": { \"" + item + "\": { \"Permission\": true, \"DataState\": \""
                + (conditions.Length == 0 ? "无任何数据授权" : "满足任一条件的数据授权") + "\", \"InstanceConditions\": [" + string.Join(",", conditions) + "] } } }");
            As(userId);
        }

        private static string Items(CommonAuthItem item)
        {
            // Renders IsLimited, DeptIds and DeptIdOnlyInCludeChilds as "limited|ids|ids" so each
            // case fits a single assert.
            return item.IsLimited + "|" + string.Join(",", item.DeptIds) + "|" + string.Join(",", item.DeptIdOnlyInCludeChilds);
        }

        [Fact]
        public void GrantsBecomeAuthItems()
        {
            long unit = Dept("总部", 0, DeptType.单位), finance = Dept("财务部", unit), account = Dept("会计科", finance);
            long unit2 = Dept("分公司", 0, DeptType.单位), branch = Dept("营业部", unit2), unit3 = Dept("子公司", 0, DeptType.单位);
            // User 3 is in 会计科 as main. User 4 is in 营业部 as main and leads 财务部. User 5 is in 子公司
            // as main and leads 会计科.
            Sql("INSERT INTO T_ORG_USER_REL (F_USER_ID, F_DEPT_ID, F_IS_MAIN_REL, F_IS_LEADER) VALUES (3, @p0, 1, 0), (4, @p1, 1, 0), (4, @p2, 0, 1),"
                + " (5, @p3, 1, 0), (5, @p0, 0, 1)", account, branch, finance, unit3);
            DeptService service = new DeptService();

            // User "0" holds 全部数据授权 for the item, so nothing is limited.
            Assert.Equal("False||", Items(service.GetUserAuthItems()));
            Grant("2", "other");
            // Holding only an unrelated item still marks the user as limited, with no dept ids.
            Assert.Equal("True||", Items(service.GetUserAuthItems()));
            Grant("2", Update);
            Assert.Equal("True||", Items(service.GetUserAuthItems()));
            Grant("2", Update, Condition(7), Condition(8, true), Condition(9, false, true));
            // Condition(7) lands only in DeptIds. Condition(8, true) lands in both lists.
            // Condition(9, false, true) lands only in the child list. Result: 7,8 | 8,9.
            Assert.Equal("True|7,8|8,9", Items(service.GetUserAuthItems()));

            Grant("3", Update, Variable(AuthorizationObjectType.当前登录用户的同事), Variable(AuthorizationObjectType.当前登录用户所在的单位));
            // For user 3 in 会计科, the colleague rule yields 会计科 and the unit rule yields 总部.
            // Variable conditions set IncludeChild, so both ids appear in both lists.
            Assert.Equal("True|" + account + "," + unit + "|" + account + "," + unit, Items(service.GetUserAuthItems()));
            Grant("3", Update, Variable(AuthorizationObjectType.当前登录用户的领导的单位), Variable(AuthorizationObjectType.当前登录用户的直接领导的单位));
            // User 3's leaders are user 5, who leads 会计科, and user 4, who leads 财务部. Their main
            // units 子公司 and 分公司 come out as unit2,unit3.
            Assert.Equal("True|" + unit2 + "," + unit3 + "|" + unit2 + "," + unit3, Items(service.GetUserAuthItems()));
            Grant("3", Update, Variable(AuthorizationObjectType.当前登录用户的领导的单位, unit.ToString()));
            // With a unit id other than 0 in the value, the same leader rule yields no depts.
            Assert.Equal("True||", Items(service.GetUserAuthItems()));

            Grant("2", "VALRELIO.Org.DeptBizComp.Query", Condition(account, false, true));
            CommonAuthItem visible = service.GetOrgCommonPermissonItems("VALRELIO.Org.DeptBizComp.Query");
            Assert.True(visible.IsReadLimited);
            Assert.Equal(new[] { account.ToString() }, visible.DeptVisableOnlyChilds);
            // OnlyChild on 会计科 makes reading limited and lists 会计科 as visible only-children. Its
            // ancestors 总部 and 财务部, plus itself, are exposed as visible parents.
            Assert.Equal(new[] { unit, finance, account }.Select(i => i.ToString()), visible.DeptVisableParentlds.OrderBy(i => long.Parse(i)));
            Assert.True(service.GetOrgPermissonItems().IsReadLimited);
            As("0");
            // Back as user "0", the general items are not limited.
            Assert.False(service.GetOrgPermissonItems().IsLimited);
        }

        [Fact]
        public void EditsOutsideTheGrantedDeptsAreRefused()
        {
            long root = Dept("总部", 0, DeptType.单位), finance = Dept("财务部", root), account = Dept("会计科", finance), other = Dept("分公司");
            Sql("INSERT INTO T_ORG_USER_REL (F_USER_ID, F_DEPT_ID) VALUES (99, @p0)", other);
            QueryUser inside = new UserRelService().CreateUser(new UserRel { User = new User { Code = "u1" }, Dept = new Dept { DeptId = account } });
            QueryUser outside = new UserRelService().CreateUser(new UserRel { User = new User { Code = "u2" }, Dept = new Dept { DeptId = other } });
            DeptService service = new DeptService();
            UserRelService rels = new UserRelService();
            // User 2 may edit 财务部 and its children. That covers 会计科 but neither 总部 nor 分公司.
            Grant("2", Update, Condition(finance, true));

            Assert.Equal(account, service.AddChildDept(new Dept { Name = "出纳", ParentNodeId = account }).ParentNodeId);
            Assert.Equal("财务中心", service.UpdateChildDept(new Dept { DeptId = finance, Name = "财务中心" }).Name);
            OrgOptException refused = Assert.Throws<OrgOptException>(() => service.AddChildDept(new Dept { Name = "x", ParentNodeId = other }));
            // The refusal message carries the acting user id in brackets.
            Assert.Equal("用户[2]没有该数据的操作权限", refused.Message);
            // A new root lies outside the granted subtree, so it is refused.
            Assert.Throws<OrgOptException>(() => service.CreateDeptRoot(new Dept { Name = "x" }));
            Assert.Throws<OrgOptException>(() => service.RemoveDept(other, false));
            // Moving is refused when either the moved dept or the new parent lies outside the
            // grant.
            Assert.Throws<OrgOptException>(() => service.ChangeParentDept(account, other));
            Assert.Throws<OrgOptException>(() => service.ChangeParentDept(other, finance));
            Assert.Throws<OrgOptException>(() => service.MovePriorTo(other, account));
            Assert.Throws<OrgOptException>(() => service.CopyDepts(other, finance, new Dept { Name = "x" }, false, false, false));
            // Reading an ungranted dept gives a dept with DeptId -1 rather than an error.
            Assert.Equal(-1, service.GetDeptByDeptId(other).DeptId);
            Assert.Equal(account, service.GetDeptByDeptId(account).DeptId);

            Assert.Equal(1, rels.SetUserRelIsLeader(new[] { inside.UserRelId }, true));
            Assert.Throws<OrgOptException>(() => rels.SetUserRelIsLeader(new[] { outside.UserRelId }, true));
            Assert.Throws<OrgOptException>(() => rels.SetUserRelMainDept(new[] { outside.UserRelId }));
            Assert.Equal(1, rels.RemoveUsersFromPost(new[] { inside.UserRelId }));
            Assert.Throws<OrgOptException>(() => rels.RemoveUsersFromPost(new[] { outside.UserRelId }));
            Assert.Throws<OrgOptException>(() => rels.RemoveUserRel(new[] { outside.UserRelId }, false));
            // The whole call is refused because one id lies outside; the inside user survives, as
            // the later removal returning 1 shows.
            Assert.Throws<OrgOptException>(() => rels.RemoveUser(new[] { inside.UserId, outside.UserId }));
            // Adding relations is refused when any target dept is outside the grant.
            Assert.Throws<OrgOptException>(() => rels.AddUserRelsToDepts(new[] { inside.UserId }, new[] { account, other }));
            Assert.Equal(1, rels.AddUserRelsToDepts(new[] { outside.UserId }, new[] { account }));
            // The user from 分公司 can still join granted depts; this call returns 1 for 财务部 plus the
            // 会计科 already joined.
            Assert.Equal(1, rels.AddUserRelsToDepts(new[] { outside.UserId }, new[] { finance, account }));
            Assert.Equal(1, rels.RemoveUser(new[] { inside.UserId }));
            Assert.Throws<OrgOptException>(() => new UserService().ResetUserPassWord(new[] { outside.UserId }));
            // All-user listing gives none here. A listing of 分公司 gives none, and 会计科 gives the one
            // user added to it.
            Assert.Equal(0, rels.GetQueryUsersPage("", 10, 1, true, false).Total);
            Assert.Equal(0, rels.GetQueryUserByDeptIdPage(other, 10, 1, true, 0, false).Total);
            Assert.Equal(1, rels.GetQueryUserByDeptIdPage(account, 10, 1, true, 0, false).Total);
        }
    }
}
