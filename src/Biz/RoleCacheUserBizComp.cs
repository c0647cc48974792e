/*
 * Reads the role-to-user cache rows, so results reflect the cache as of its last rebuild, not the
 * current member rows. Lookups go either from a role to its cached users or from a user to the
 * roles that cache them; GetRolesByDeptIdPage is the exception and reads T_ORG_ROLE_MEMBER
 * directly.
 */
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 角色人员缓存服务：读取 UpdateRoleCacheMemberByRoleIds 写入的缓存
    /// </summary>
    public class RoleCacheUserBizComp : EntityService<Role>, IRoleCacheUserService
    {
        /// <summary>
        /// Shared by the array and paged versions of the user-to-roles lookup.
        /// </summary>
        private const string RolesOfUser = "SELECT r.* FROM T_ORG_ROLE r WHERE r.F_ROLE_ID IN (SELECT F_ROLE_ID FROM T_ORG_ROLE_CACHE_USER WHERE F_USER_ID = @p0) ORDER BY r.F_ROLE_ID";

        /// <summary>
        /// Each cached user appears with their main relation (F_IS_MAIN_REL = 1); the LEFT JOINs
        /// keep users that have none, with null relation and department columns, and a user with
        /// several main relations appears once per relation.
        /// </summary>
        private const string UsersOfRole = "SELECT r.F_USER_REL_ID, u.F_USER_ID, r.F_DEPT_ID, r.F_POST_ID, r.F_IS_MAIN_REL, r.F_IS_LEADER, r.F_ORDER, r.F_STATE,"
            + " u.F_CODE AS F_USER_CODE, u.F_NAME AS F_USER_NAME, d.F_NAME AS F_DEPT_NAME FROM T_ORG_ROLE_CACHE_USER c"
            + " JOIN T_ORG_USER u ON u.F_USER_ID = c.F_USER_ID LEFT JOIN T_ORG_USER_REL r ON r.F_USER_ID = u.F_USER_ID AND r.F_IS_MAIN_REL = 1"
            + " LEFT JOIN T_ORG_DEPT d ON d.F_DEPT_ID = r.F_DEPT_ID WHERE c.F_ROLE_ID = @p0 ORDER BY u.F_USER_ID";

        public User[] GetUsersByRoleId(long roleId)
        {
            return Query<User>("SELECT u.* FROM T_ORG_USER u JOIN T_ORG_ROLE_CACHE_USER c ON c.F_USER_ID = u.F_USER_ID WHERE c.F_ROLE_ID = @p0 ORDER BY u.F_USER_ID", roleId).ToArray();
        }

        public Role[] GetRolesByUserId(long userId)
        {
            return Query<Role>(RolesOfUser, userId).ToArray();
        }

        public PagedList<QueryUser> GetCacheUserQueryByRoleIdPage(long roleId, int pageIndex, int pageSize, bool isCount)
        {
            return QueryPage<QueryUser>(UsersOfRole, pageIndex, pageSize, isCount, roleId);
        }

        /// <summary>
        /// 以该部门为成员的角色
        /// </summary>
        public PagedList<Role> GetRolesByDeptIdPage(long deptId, int pageIndex, int pageSize, bool isCount)
        {
            // Matches only departments that are direct members (type 1), not departments below
            // them.
            return QueryPage<Role>("SELECT r.* FROM T_ORG_ROLE r WHERE r.F_ROLE_ID IN (SELECT F_ROLE_ID FROM T_ORG_ROLE_MEMBER WHERE F_OBJECT_TYPE = 1 AND F_OBJECT_ID = @p0)"
                + " ORDER BY r.F_ROLE_ID", pageIndex, pageSize, isCount, deptId);
        }

        public PagedList<Role> GetRolesByUserIdPage(long userId, int pageIndex, int pageSize, bool isCount)
        {
            return QueryPage<Role>(RolesOfUser, pageIndex, pageSize, isCount, userId);
        }
    }
}
