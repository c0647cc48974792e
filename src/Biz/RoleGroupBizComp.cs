/*
 * Maintains the role group tree, where F_PARENT_ID links a group to its parent and root groups
 * have parent 0. SubGroups walks the tree recursively and is also used by RoleBizComp to page
 * roles across descendant groups. Deleting a group removes its whole subtree together with the
 * roles, member rows and cache rows under it.
 */
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 角色组服务
    /// </summary>
    public class RoleGroupBizComp : EntityService<RoleGroup>, IRoleGroupService
    {
        /// <summary>
        /// 角色组 @p0 及其全部下级角色组
        /// </summary>
        internal const string SubGroups = "WITH RECURSIVE g(id) AS (SELECT @p0 UNION SELECT c.F_ROLE_GROUP_ID FROM T_ORG_ROLE_GROUP c JOIN g ON c.F_PARENT_ID = g.id)"
            + " SELECT * FROM T_ORG_ROLE_GROUP WHERE F_ROLE_GROUP_ID IN g";

        /// <summary>
        /// 名称包含关键字 @p0（为空时不过滤）且满足条件的角色组
        /// </summary>
        private const string ByKey = "SELECT * FROM T_ORG_ROLE_GROUP WHERE (IFNULL(@p0, '') = '' OR F_NAME LIKE '%' || @p0 || '%')";

        public RoleGroup GetRoleGroupById(long roleGroupId)
        {
            return Query<RoleGroup>("SELECT * FROM T_ORG_ROLE_GROUP WHERE F_ROLE_GROUP_ID = @p0", roleGroupId).FirstOrDefault();
        }

        public RoleGroup AddRoleGroup(RoleGroup roleGroup)
        {
            Insert(roleGroup);
            // Returns the same instance passed in, after Insert has run on it.
            return roleGroup;
        }

        public RoleGroup UpdateRoleGroup(RoleGroup roleGroup)
        {
            Update(roleGroup);
            return roleGroup;
        }

        public int DeleteRoleGroup(long roleGroupId, bool flag)
        {
            // ids holds the group itself plus every descendant; e.g. group 5 with children 7 and 9
            // gives [5, 7, 9].
            long[] ids = Query<RoleGroup>(SubGroups, roleGroupId).Select(g => g.RoleGroupId).ToArray();
            // Without flag, deletion is refused and 0 returned when the group has subgroups or
            // roles directly in it.
            if (!flag && (ids.Length > 1 || Query<Role>("SELECT * FROM T_ORG_ROLE WHERE F_ROLE_GROUP_ID = @p0", roleGroupId).Count > 0))
            {
                return 0;
            }
            // Roles go first, so the following statements find member and cache rows whose role no
            // longer exists and remove them.
            Execute("DELETE FROM T_ORG_ROLE WHERE F_ROLE_GROUP_ID IN (@p0); DELETE FROM T_ORG_ROLE_MEMBER WHERE F_ROLE_ID NOT IN (SELECT F_ROLE_ID FROM T_ORG_ROLE);"
                + " DELETE FROM T_ORG_ROLE_CACHE_USER WHERE F_ROLE_ID NOT IN (SELECT F_ROLE_ID FROM T_ORG_ROLE)", ids);
            // Returns the number of groups removed, 3 in the example above.
            return Execute("DELETE FROM T_ORG_ROLE_GROUP WHERE F_ROLE_GROUP_ID IN (@p0)", ids);
        }

        public RoleGroup[] GetRoleGroups(string strKey)
        {
            return Query<RoleGroup>(ByKey + " ORDER BY F_ROLE_GROUP_ID", strKey).ToArray();
        }

        public RoleGroup[] GetRoleRootGroups(string strKey)
        {
            // Root groups are those whose F_PARENT_ID is 0.
            return GetChildGroups(strKey, 0);
        }

        public RoleGroup[] GetChildGroups(string strKey, long parentRoleGroupId)
        {
            return Query<RoleGroup>(ByKey + " AND F_PARENT_ID = @p1 ORDER BY F_ROLE_GROUP_ID", strKey, parentRoleGroupId).ToArray();
        }

        public PagedList<RoleGroup> GetRoleGroupsByPage(string strkey, int pageSize, int pageIndex, bool isCount)
        {
            // QueryPage receives pageIndex before pageSize, the reverse of this method's parameter
            // order.
            return QueryPage<RoleGroup>(ByKey + " ORDER BY F_ROLE_GROUP_ID", pageIndex, pageSize, isCount, strkey);
        }
    }
}
