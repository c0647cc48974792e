/*
 * Passes role operations through to IRoleService: lookups by id, key text or group, creation,
 * update, single and batch removal, paged queries, refresh of cached role members, member text,
 * direct members and the list of role conditions. No method here checks permissions or alters the
 * data; string ids are parsed to long before the call, and paged results are wrapped by GetPager.
 */
using System;
using System.Web;
using VALRELIO.Org.Biz;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Biz.Query;
using System.Linq.Expressions;
using VALRELIO.Runtime.Common;

namespace VALRELIO.Org.Action
{
    public class RoleService:ActionBase
    {
       public RoleService()
           : base(new EntityServiceAdapter<IRoleService>())
        {

        }
        /// <summary>
        /// 获取角色的信息
        /// </summary>
        /// <param name="RoleId"></param>
        /// <returns></returns>
        public Role GetRoleById(string RoleId)
        {
            // long.Parse throws for a null, non-numeric or out-of-range RoleId, so the service is
            // only reached with a valid number.
            return this.getService<IRoleService>().GetRoleById(long.Parse(RoleId));
        }

        public Role[] GetRoles(string strKey)
        {
            // The key string is forwarded unparsed; how it matches roles is decided by
            // GetRolesByStr.
            return this.getService<IRoleService>().GetRolesByStr(strKey);
        }

        /// <summary>
        /// create role
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public Role CreateRole(Role role)
        {
            return this.getService<IRoleService>().CreateRole(role);
        }

        public Role UpdateRole(Role role)
        {
            return this.getService<IRoleService>().UpdateRole(role);
        }

        public int RemoveRole(string roleid, bool flag)
        {
            // Only the role id is parsed here; the flag goes to the service unchanged and the int
            // result is returned as is.
            return this.getService<IRoleService>().RemoveRole(long.Parse(roleid), flag);
        }

        public int RemoveRoles(long[] ids)
        {
            return this.getService<IRoleService>().RemoveRoles(ids);
        }

        public Role[] GetChildRoles(string roleGroupId)
        {
            var roles= this.getService<IRoleService>().GetChildRoles(long.Parse(roleGroupId));              
            return roles;
        }

        public Role[] GetRoleByGRoupId(string strKey, string groupId)
        {
            // strKey goes through as text while groupId is parsed with long.Parse, so only the
            // group id can make this method throw before the service call.
            var roles = this.getService<IRoleService>().GetRoleByGRoupId(strKey, long.Parse(groupId));
            return roles;
        }

        /// <summary>
        /// 获取分页查询信息
        /// </summary>
        /// <param name="strkey">关键字</param>
        /// <param name="groupId">父Id</param>
        /// <param name="includeChild">包含子角色</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="isCount">是否统计总数</param>
        /// <returns>角色数组</returns>
        public Runtime.WebUI.Controllers.IWebUIPager GetRolesPage(string strkey,
            long groupId,
            bool includeChild,
            int pageIndex,
            int pageSize,
            bool isCount)
        {
            // Arguments are forwarded in the order received; here pageIndex precedes pageSize,
            // while the user paging methods in UserRelService and UserService take pageSize first.
            var pagelist = this.getService<IRoleService>().GetRolesPage(strkey, groupId, includeChild, pageIndex, pageSize, isCount);

            return GetPager(pagelist);
        }

        /// <summary>
        /// update role member cache
        /// </summary>
        /// <param name="roleIds">role ids</param>
        /// <returns></returns>
        public int UpdateRoleCacheMemberByRoleIds(long[] roleIds)
        {
            // All role ids go to the service in one call, and the int it returns is passed back
            // unchanged.
            var result= this.getService<IRoleService>().UpdateRoleCacheMemberByRoleIds(roleIds);
            return result;
        }

        /// <summary>
        /// get role member text by roleid
        /// </summary>
        /// <param name="roleId">role id</param>
        /// <returns></returns>
        public string GetRoleMemberTextByRoleId(long roleId)
        {
            var result = this.getService<IRoleService>().GetRoleMemberTextByRoleId(roleId);          
            return result;
        }

        /// <summary>
        /// 获取角色条件列表
        /// </summary>
        /// <returns></returns>
        public RoleConditions GetRoleConditions()
        {
            return this.getService<IRoleService>().GetRoleConditions();
        }

        /// <summary>
        /// 获取角色的直接成员
        /// </summary>
        /// <param name="roleId">角色ID</param>
        /// <returns>直接成员列表</returns>
        public CommonOrgObject[] GetRoleDirectMembers(long roleId)
        {
            return this.getService<IRoleService>().GetRoleDirectMembers(roleId);
        }

        
    }
}
