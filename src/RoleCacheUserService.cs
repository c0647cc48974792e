/*
 * Reads role and user membership through IRoleCacheUserService: the users of a role, the roles of
 * a user, and paged lists of a role's cached users, a department's roles and a user's roles. The
 * paged methods take pageIndex before pageSize and hand the service's paged list to GetPager,
 * which wraps it as the IWebUIPager returned to the web layer.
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
   public class RoleCacheUserService:ActionBase
    {
       public RoleCacheUserService()
           : base(new EntityServiceAdapter<IRoleCacheUserService>())
        {

        }

        public User[] GetUsersByRoleId(string roleId)
        {
            // Ids arrive as strings here and are converted with long.Parse, so invalid text throws
            // before the service call; the paged methods below take long ids directly.
            var users= this.getService<IRoleCacheUserService>().GetUsersByRoleId(long.Parse(roleId));       
            return users;
        }
        public Role[] GetRolesByUserId(string userId)
        {
            var users = this.getService<IRoleCacheUserService>().GetRolesByUserId(long.Parse(userId));
            return users;
        }

        public Runtime.WebUI.Controllers.IWebUIPager GetCacheUserQueryByRoleIdPage(long roleid,
            int pageIndex,
            int pageSize,
            bool isCount)
        {
            var pagelist = this.getService<IRoleCacheUserService>().GetCacheUserQueryByRoleIdPage(roleid, pageIndex, pageSize, isCount);
            return GetPager(pagelist);
        }

        public Runtime.WebUI.Controllers.IWebUIPager GetRolesByDeptIdPage(long deptId,
          int pageIndex,
          int pageSize,
          bool isCount)
        {
            var pagelist = this.getService<IRoleCacheUserService>().GetRolesByDeptIdPage(deptId, pageIndex, pageSize, isCount);
            return GetPager(pagelist);
        }

        public Runtime.WebUI.Controllers.IWebUIPager GetRolesByUserIdPage(long userId,
                int pageIndex,
                int pageSize,
                bool isCount)
        {
            var pagelist = this.getService<IRoleCacheUserService>().GetRolesByUserIdPage(userId, pageIndex, pageSize, isCount);
            return GetPager(pagelist);
        }
    }
}
