/*
 * Contract for the role group tree: get, add, update and delete groups, and find them by key text
 * as a flat list, as roots, as children of one group or as pages.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 角色组服务
    /// </summary>
    public interface IRoleGroupService : IStronglyTypedService
    {
        RoleGroup GetRoleGroupById(long roleGroupId);

        RoleGroup AddRoleGroup(RoleGroup roleGroup);

        RoleGroup UpdateRoleGroup(RoleGroup roleGroup);

        /// <summary>
        /// 删除；有子角色组或角色且 flag 为 false 时不删除，返回0
        /// </summary>
        int DeleteRoleGroup(long roleGroupId, bool flag);

        RoleGroup[] GetRoleGroups(string strKey);

        RoleGroup[] GetRoleRootGroups(string strKey);

        RoleGroup[] GetChildGroups(string strKey, long parentRoleGroupId);

        /// <summary>
        /// Takes pageSize before pageIndex, the reverse of IRoleService.GetRolesPage.
        /// </summary>
        PagedList<RoleGroup> GetRoleGroupsByPage(string strkey, int pageSize, int pageIndex, bool isCount);
    }
}
