/*
 * Tests three areas: role groups as a tree whose delete needs a force flag, roles whose members
 * are expanded into a per-user cache, and the dept level and business types offered as role
 * conditions. A member's ObjectType is 0 for a user, 1 for a dept and 2 for a post, as the member
 * texts confirm. The RoleCacheUserService lookups read what UpdateRoleCacheMemberByRoleIds wrote,
 * so that call comes before them.
 */
using System.Linq;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.WebUI.Controllers;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class RoleServiceTests : OrgTestBase
    {
        private readonly RoleService roles = new RoleService();
        private readonly RoleGroupService groups = new RoleGroupService();

        private static string Names(IWebUIPager page)
        {
            // Renders "total:names", naming Role and RoleGroup rows by Name and any other row as a
            // QueryUser by UserCode.
            return page.Total + ":" + string.Join(",", page.Rows.Cast<object>().Select(r => r is Role ? ((Role)r).Name : r is RoleGroup ? ((RoleGroup)r).Name : ((QueryUser)r).UserCode));
        }

        private Role Role(string name, long groupId, long objectId, int objectType)
        {
            // Uses name as both code and name, and gives the role a single member.
            return roles.CreateRole(new Role { Code = name, Name = name, RoleGroupId = groupId, Members = new[] { new CommonOrgObject { ObjectId = objectId, ObjectType = objectType } } });
        }

        [Fact]
        public void RoleGroupsAreATreeDeletedOnlyWhenForced()
        {
            long system = groups.AddRoleGroup(new RoleGroup { Name = "系统角色" }).RoleGroupId;
            long business = groups.AddRoleGroup(new RoleGroup { Name = "业务角色", ParentId = system }).RoleGroupId;
            // Renames 业务角色 to 业务组; the assertions below rely on the new name.
            groups.UpdateRoleGroup(new RoleGroup { RoleGroupId = business, Name = "业务组", ParentId = system });

            Assert.Equal("业务组", groups.GetRoleGroupById(business.ToString()).Name);
            Assert.Equal("系统角色", groups.GetRoleRootGroups(null).Single().Name);
            // Child lookup filters by name within the parent: "业务" matches 业务组, and "系统" matches
            // no child.
            Assert.Equal("业务组", groups.GetChildGroups("业务", system.ToString()).Single().Name);
            Assert.Empty(groups.GetChildGroups("系统", system.ToString()));
            Assert.Equal(2, groups.GetRoleGroups("").Length);
            // Total counts both groups, while the returned page holds only 业务组.
            Assert.Equal("2:业务组", Names(groups.GetRoleGroupsByPage("", 1, 2, true)));

            Role("财务", business, 1, 0);
            // While a role sits in the child group, unforced deletes return 0 for both parent and
            // child.
            Assert.Equal(0, groups.DeleteRoleGroup(system.ToString(), false));
            Assert.Equal(0, groups.DeleteRoleGroup(business.ToString(), false));
            // A forced delete removes both groups, and their roles and role members go with them.
            Assert.Equal(2, groups.DeleteRoleGroup(system.ToString(), true));
            Assert.Empty(roles.GetRoles(null));
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM T_ORG_ROLE_MEMBER"));
        }

        [Fact]
        public void RoleMembersFillTheUserCache()
        {
            long root = Dept("总部"), finance = Dept("财务部", root), account = Dept("会计科", finance), post = Dept("出纳岗", finance, DeptType.岗位);
            // User 1 is in 总部 without a main flag. User 2 is main in 会计科. User 3 is main in 财务部 on
            // the 出纳岗 post.
            Sql("INSERT INTO T_ORG_USER (F_USER_ID, F_CODE, F_NAME) VALUES (1, 'u1', '张三'), (2, 'u2', '李四'), (3, 'u3', '王五');"
                + " INSERT INTO T_ORG_USER_REL (F_USER_ID, F_DEPT_ID, F_POST_ID, F_IS_MAIN_REL) VALUES (1, @p0, 0, 0), (2, @p1, 0, 1), (3, @p2, @p3, 1)", root, account, finance, post);
            long group = groups.AddRoleGroup(new RoleGroup { Name = "系统" }).RoleGroupId, child = groups.AddRoleGroup(new RoleGroup { Name = "子组", ParentId = group }).RoleGroupId;
            Role admin = Role("管理员", group, 1, 0), finances = Role("财务", child, finance, 1), cashier = Role("出纳", child, post, 2);

            // Four cache rows result: u1 for 管理员, u2 (in 会计科 under 财务部) and u3 for 财务, and u3 for
            // 出纳.
            Assert.Equal(4, roles.UpdateRoleCacheMemberByRoleIds(new[] { admin.RoleId, finances.RoleId, cashier.RoleId }));
            RoleCacheUserService cache = new RoleCacheUserService();
            Assert.Equal("u2,u3", string.Join(",", cache.GetUsersByRoleId(finances.RoleId.ToString()).Select(u => u.Code)));
            // User 3 reaches 财务 through 财务部 and 出纳 through 出纳岗.
            Assert.Equal("财务,出纳", string.Join(",", cache.GetRolesByUserId("3").Select(r => r.Name)));
            Assert.Equal("2:出纳", Names(cache.GetRolesByUserIdPage(3, 2, 1, true)));
            Assert.Equal("1:财务", Names(cache.GetRolesByDeptIdPage(finance, 1, 10, true)));
            Assert.Equal("2:u2", Names(cache.GetCacheUserQueryByRoleIdPage(finances.RoleId, 1, 1, true)));
            Assert.Equal(1, ((QueryUser)cache.GetCacheUserQueryByRoleIdPage(admin.RoleId, 1, 1, false).Rows[0]).UserId);

            Assert.Equal("出纳岗", roles.GetRoleMemberTextByRoleId(cashier.RoleId));
            admin.Members = new[] { new CommonOrgObject { ObjectId = 1, ObjectType = 0 }, new CommonOrgObject { ObjectId = account, ObjectType = 1 } };
            admin.Name = "系统管理员";
            // The update replaces the members, and the member text joins their names in member
            // order: user 张三, then dept 会计科.
            Assert.Equal("张三,会计科", roles.GetRoleMemberTextByRoleId(roles.UpdateRole(admin).RoleId));
            Assert.Equal(2, roles.GetRoleDirectMembers(admin.RoleId).Length);
            Assert.Equal("系统管理员", roles.GetRoleById(admin.RoleId.ToString()).Name);
            Assert.Equal("出纳", roles.GetRoles("出").Single().Name);
            Assert.Equal(2, roles.GetChildRoles(child.ToString()).Length);
            Assert.Equal("财务", roles.GetRoleByGRoupId("财", child.ToString()).Single().Name);
            Assert.Equal("1:系统管理员", Names(roles.GetRolesPage("", group, false, 1, 10, true)));
            // The flag adds roles of child groups: 1 role without it, 3 with the two roles of 子组.
            Assert.Equal("3:系统管理员,财务,出纳", Names(roles.GetRolesPage("", group, true, 1, 10, true)));

            // A role with cache entries is removed only when forced.
            Assert.Equal(0, roles.RemoveRole(cashier.RoleId.ToString(), false));
            Assert.Equal(1, roles.RemoveRole(cashier.RoleId.ToString(), true));
            // RemoveRoles returns 0 for 财务 and leaves it, so user 3 keeps 财务 after 出纳 is gone.
            Assert.Equal(0, roles.RemoveRoles(new[] { finances.RoleId }));
            Assert.Equal("财务", cache.GetRolesByUserId("3").Single().Name);
        }

        [Fact]
        public void RoleConditionsLeaveOutStoppedLevels()
        {
            // The level type with F_IS_STOP 1 must be left out of the conditions.
            Sql("INSERT INTO T_ORG_DEPT_LEVEL_TYPE (F_NAME, F_IS_STOP) VALUES ('一级', 0), ('二级', 1); INSERT INTO T_ORG_DEPT_BIZ_TYPE (F_NAME) VALUES ('财务')");
            RoleConditions conditions = roles.GetRoleConditions();
            Assert.Equal("一级", conditions.LevelTypes.Single().Name);
            Assert.Equal("财务", conditions.BizTypes.Single().Name);
        }
    }
}
