/*
 * Contract for roles within role groups. It covers create, update and remove, lookups by text or
 * group, and paged lists. It also gives a role's member text, its direct members and the
 * conditions for choosing roles, and rebuilds the cached role-to-user rows.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 角色服务
    /// </summary>
    public interface IRoleService : IStronglyTypedService
    {
        Role GetRoleById(long roleId);

        Role[] GetRolesByStr(string strKey);

        Role CreateRole(Role role);

        Role UpdateRole(Role role);

        /// <summary>
        /// 删除；有成员且 flag 为 false 时不删除，返回0
        /// </summary>
        int RemoveRole(long roleId, bool flag);

        /// <summary>
        /// RemoveRoles takes no flag, unlike RemoveRole.
        /// </summary>
        int RemoveRoles(long[] ids);

        Role[] GetChildRoles(long roleGroupId);

        Role[] GetRoleByGRoupId(string strKey, long groupId);

        /// <summary>
        /// pageIndex comes before pageSize here.
        /// </summary>
        PagedList<Role> GetRolesPage(string strkey, long groupId, bool includeChild, int pageIndex, int pageSize, bool isCount);

        /// <summary>
        /// 按成员重建角色人员缓存，返回写入的行数
        /// </summary>
        int UpdateRoleCacheMemberByRoleIds(long[] roleIds);

        string GetRoleMemberTextByRoleId(long roleId);

        RoleConditions GetRoleConditions();

        CommonOrgObject[] GetRoleDirectMembers(long roleId);
    }
}
