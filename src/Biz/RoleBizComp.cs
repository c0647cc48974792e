/*
 * Manages roles, their direct member rows and the role-to-user cache. Create and update write the
 * role, replace its member rows through SaveMembers, then reload it through GetRoleById, so the
 * returned role carries members read back from the database. Deletion removes only roles that have
 * no member rows, so RemoveRole clears members first when forced. Both deletion paths purge cache
 * rows whose role is gone. Saving members does not refresh the cache;
 * UpdateRoleCacheMemberByRoleIds expands member rows into concrete users and has to be called
 * separately.
 */
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 角色服务。成员 ObjectType：0 用户 1 部门 2 岗位
    /// </summary>
    public class RoleBizComp : EntityService<Role>, IRoleService
    {
        /// <summary>
        /// Base role query; the trailing 1 = 1 lets callers append filters that all start with AND.
        /// </summary>
        private const string ByKey = "SELECT r.* FROM T_ORG_ROLE r WHERE 1 = 1";

        private Role[] Roles(string where, params object[] values)
        {
            return Query<Role>(ByKey + OrgUtils.KeyFilter("r", "@p0") + where + " ORDER BY r.F_ROLE_ID", values).ToArray();
        }

        private void SaveMembers(Role role)
        {
            // Replaces rather than merges: every existing member row is deleted first, so the
            // array on the role is the complete new membership.
            Execute("DELETE FROM T_ORG_ROLE_MEMBER WHERE F_ROLE_ID = @p0", role.RoleId);
            // A null Members array clears the role's membership.
            foreach (CommonOrgObject member in role.Members ?? new CommonOrgObject[0])
            {
                // OR IGNORE skips a row that a table constraint rejects instead of failing the
                // save.
                Execute("INSERT OR IGNORE INTO T_ORG_ROLE_MEMBER (F_ROLE_ID, F_OBJECT_ID, F_OBJECT_TYPE) VALUES (@p0, @p1, @p2)", role.RoleId, member.ObjectId, member.ObjectType);
            }
        }

        public Role GetRoleById(long roleId)
        {
            Role role = Query<Role>("SELECT * FROM T_ORG_ROLE WHERE F_ROLE_ID = @p0", roleId).FirstOrDefault();
            if (role != null)
            {
                // Members are loaded only when the role exists; a missing id yields null.
                role.Members = GetRoleDirectMembers(roleId);
            }
            return role;
        }

        public Role[] GetRolesByStr(string strKey)
        {
            return Roles("", strKey);
        }

        public Role CreateRole(Role role)
        {
            Insert(role);
            SaveMembers(role);
            // Reloads by role.RoleId, so the id must be populated by the time SaveMembers and this
            // call run.
            return GetRoleById(role.RoleId);
        }

        public Role UpdateRole(Role role)
        {
            Update(role);
            SaveMembers(role);
            return GetRoleById(role.RoleId);
        }

        public int RemoveRole(long roleId, bool flag)
        {
            // With flag false, a role that still has members is left in place and 0 is returned;
            // with flag true its member rows are removed first so RemoveRoles will accept it.
            if (GetRoleDirectMembers(roleId).Length > 0)
            {
                if (!flag)
                {
                    return 0;
                }
                Execute("DELETE FROM T_ORG_ROLE_MEMBER WHERE F_ROLE_ID = @p0", roleId);
            }
            return RemoveRoles(new[] { roleId });
        }

        /// <summary>
        /// 删除没有成员的角色，返回删除的个数
        /// </summary>
        public int RemoveRoles(long[] ids)
        {
            // The NOT IN guard skips any id that still has member rows, so the count can be lower
            // than ids.Length; e.g. ids [1, 2] where role 2 has a member deletes one row and
            // returns 1.
            int count = Execute("DELETE FROM T_ORG_ROLE WHERE F_ROLE_ID IN (@p0) AND F_ROLE_ID NOT IN (SELECT F_ROLE_ID FROM T_ORG_ROLE_MEMBER)", ids);
            // Drops cache entries for every role that no longer exists, not only the ids passed.
            Execute("DELETE FROM T_ORG_ROLE_CACHE_USER WHERE F_ROLE_ID NOT IN (SELECT F_ROLE_ID FROM T_ORG_ROLE)");
            return count;
        }

        public Role[] GetChildRoles(long roleGroupId)
        {
            // Passes null as the key text and the group id as @p1.
            return GetRoleByGRoupId(null, roleGroupId);
        }

        public Role[] GetRoleByGRoupId(string strKey, long groupId)
        {
            return Roles(" AND r.F_ROLE_GROUP_ID = @p1", strKey, groupId);
        }

        public PagedList<Role> GetRolesPage(string strkey, long groupId, bool includeChild, int pageIndex, int pageSize, bool isCount)
        {
            // With includeChild the recursive SubGroups query yields the group and all its
            // descendants; otherwise only the given group is searched.
            long[] groupIds = includeChild ? Query<RoleGroup>(RoleGroupBizComp.SubGroups, groupId).Select(g => g.RoleGroupId).ToArray() : new[] { groupId };
            return QueryPage<Role>(ByKey + OrgUtils.KeyFilter("r", "@p0") + " AND r.F_ROLE_GROUP_ID IN (@p1) ORDER BY r.F_ROLE_ID", pageIndex, pageSize, isCount, strkey, groupIds);
        }

        public int UpdateRoleCacheMemberByRoleIds(long[] roleIds)
        {
            Execute("DELETE FROM T_ORG_ROLE_CACHE_USER WHERE F_ROLE_ID IN (@p0)", roleIds);
            // Rebuilds cache rows for the given roles only, deleting their old rows first. Type 0
            // joins T_ORG_USER, so members pointing at missing users are dropped. Type 1 takes
            // users with active relations (F_STATE = 0) in every department that T_ORG_DEPT_REL
            // lists under the member department. Type 2 takes users with active relations on the
            // post. UNION removes duplicates, so a user reached through several members gets one
            // row per role.
            return Execute("INSERT INTO T_ORG_ROLE_CACHE_USER (F_ROLE_ID, F_USER_ID)"
                + " SELECT m.F_ROLE_ID, u.F_USER_ID FROM T_ORG_ROLE_MEMBER m JOIN T_ORG_USER u ON u.F_USER_ID = m.F_OBJECT_ID WHERE m.F_OBJECT_TYPE = 0 AND m.F_ROLE_ID IN (@p0)"
                + " UNION SELECT m.F_ROLE_ID, r.F_USER_ID FROM T_ORG_ROLE_MEMBER m JOIN T_ORG_DEPT_REL d ON d.F_PARENT_ID = m.F_OBJECT_ID"
                + " JOIN T_ORG_USER_REL r ON r.F_DEPT_ID = d.F_DEPT_ID AND r.F_STATE = 0 WHERE m.F_OBJECT_TYPE = 1 AND m.F_ROLE_ID IN (@p0)"
                + " UNION SELECT m.F_ROLE_ID, r.F_USER_ID FROM T_ORG_ROLE_MEMBER m JOIN T_ORG_USER_REL r ON r.F_POST_ID = m.F_OBJECT_ID AND r.F_STATE = 0"
                + " WHERE m.F_OBJECT_TYPE = 2 AND m.F_ROLE_ID IN (@p0)", roleIds);
        }

        public string GetRoleMemberTextByRoleId(long roleId)
        {
            // Comma-joined member names in GetRoleDirectMembers order; an empty string for a role
            // with no members.
            return string.Join(",", GetRoleDirectMembers(roleId).Select(m => m.Name));
        }

        public RoleConditions GetRoleConditions()
        {
            // Level types are limited to rows with F_IS_STOP = 0; business types come from the
            // department business type service with an empty Criteria.
            return new RoleConditions
            {
                LevelTypes = Query<DeptLevelType>("SELECT * FROM T_ORG_DEPT_LEVEL_TYPE WHERE F_IS_STOP = 0").ToArray(),
                BizTypes = ServiceFactory.GetService<IDeptBizTypeService>().GetEntityList(new Criteria()).ToArray()
            };
        }

        public CommonOrgObject[] GetRoleDirectMembers(long roleId)
        {
            // Names come from T_ORG_USER for type 0 and from T_ORG_DEPT for every other type; rows
            // are ordered by type, then object id.
            return Query<CommonOrgObject>("SELECT m.F_OBJECT_ID, m.F_OBJECT_TYPE, CASE m.F_OBJECT_TYPE WHEN 0 THEN u.F_NAME ELSE d.F_NAME END AS F_NAME"
                + " FROM T_ORG_ROLE_MEMBER m LEFT JOIN T_ORG_USER u ON u.F_USER_ID = m.F_OBJECT_ID LEFT JOIN T_ORG_DEPT d ON d.F_DEPT_ID = m.F_OBJECT_ID"
                + " WHERE m.F_ROLE_ID = @p0 ORDER BY m.F_OBJECT_TYPE, m.F_OBJECT_ID", roleId).ToArray();
        }
    }
}
