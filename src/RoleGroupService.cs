/*
 * Gives the web UI layer role-group lookup, create, update, delete and paging by forwarding each
 * call to an IRoleGroupService fetched with getService. String IDs from the caller are parsed into
 * 64-bit integers before forwarding, while entities, keys and flags pass through unchanged. The
 * paged query's service result is handed to GetPager before being returned.
 */
using System;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Metadata;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Org.Action
{
    public class RoleGroupService : ActionBase
    {
        /// <summary>
        /// The adapter given to the base class here is typed to IRoleGroupService, the same
        /// interface every method below asks getService for.
        /// </summary>
        public RoleGroupService() : base(new EntityServiceAdapter<IRoleGroupService>())
        {
        }
        /// <summary>
        /// 通过角色组ID查询该角色组
        /// </summary>
        /// <param name="RoleId"></param>
        /// <returns></returns>
        public RoleGroup GetRoleGroupById(string RoleId)
        {
            // Int64.Parse accepts only plain integer text such as "42", which becomes 42L; null,
            // non-numeric text or a value outside the long range throws, and this method does not
            // catch it.
            return this.getService<IRoleGroupService>().GetRoleGroupById(Int64.Parse(RoleId));
        }

        /// <summary>
        /// 添加角色组
        /// </summary>
        /// <param name="roleGroup"></param>
        /// <returns></returns>
        public RoleGroup AddRoleGroup(RoleGroup roleGroup)
        {
            return this.getService<IRoleGroupService>().AddRoleGroup(roleGroup);
        }

        /// <summary>
        /// 更新角色组
        /// </summary>
        /// <param name="roleGroup"></param>
        /// <returns></returns>
        public RoleGroup UpdateRoleGroup(RoleGroup roleGroup)
        {
            return this.getService<IRoleGroupService>().UpdateRoleGroup(roleGroup);
        }

        /// <summary>
        /// 删除角色组
        /// </summary>
        /// <param name="roleGroupid"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public int DeleteRoleGroup(String roleGroupid, bool flag)
        {
            // The ID is parsed the same way as in GetRoleGroupById, and the flag and the returned
            // count pass straight through from the service.
            return this.getService<IRoleGroupService>().DeleteRoleGroup(long.Parse(roleGroupid), flag);
        }

        /// <summary>
        /// 获取所有角色组信息
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public RoleGroup[] GetRoleGroups(string strKey)
        {
            return this.getService<IRoleGroupService>().GetRoleGroups(strKey);
        }

        /// <summary>
        /// 获取所有根角色组
        /// </summary>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public RoleGroup[] GetRoleRootGroups(string strKey)
        {
            return this.getService<IRoleGroupService>().GetRoleRootGroups(strKey);
        }

        /// <summary>
        /// 获取角色组下的所有子角色组
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="parentroleGroupId">父角色ID</param>
        /// <returns></returns>
        public RoleGroup[] GetChildGroups(string strKey, string parentroleGroupId)
        {
            // Only the parent ID is converted; "7" becomes 7L, while strKey reaches the service
            // exactly as given.
            return this.getService<IRoleGroupService>().GetChildGroups(strKey, long.Parse(parentroleGroupId));
        }

        /// <summary>
        /// 获取角色组信息，带分页
        /// </summary>
        /// <param name="strkey"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="isCount"></param>
        public IWebUIPager GetRoleGroupsByPage(string strkey, int pageSize, int pageIndex, bool isCount)
        {
            // The paging arguments go to the service untouched, and GetPager turns its result into
            // the IWebUIPager returned here.
            return GetPager(this.getService<IRoleGroupService>().GetRoleGroupsByPage(strkey, pageSize, pageIndex, isCount));
        }
    }
}
