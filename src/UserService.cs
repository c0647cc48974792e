/*
 * Exposes user lookups by id, code, department and post, password reset and change, and a paged
 * user search, each forwarded to IUserService through getService with the EntityServiceAdapter
 * given to ActionBase. Only ResetUserPassWord checks permissions here, and it refuses outright
 * instead of falling back to a narrower check.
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
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public class UserService:ActionBase
    {
        public UserService()
            : base(new EntityServiceAdapter<IUserService>())
        {

        }

        /// <summary>
        /// get user by id
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public User GetUserByUserId(long UserId)
        {
            User user = this.getService<IUserService>().GetUserByUserId(UserId);
            return user;
        }

        /// <summary>
        /// get user by code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public User GetUserByCode(string code)
        {
            User user = this.getService<IUserService>().GetUserByCode(code);
            return user;
        }

        /// <summary>
        /// get user by deptid
        /// </summary>
        /// <param name="deptid"></param>
        /// <returns></returns>
        public User[] GetUsersByDeptId(long deptid)
        {
            // The department id is already a long, so unlike UserRelService.GetUsersByDeptId no
            // parsing happens, and the result is User objects rather than QueryUser rows.
            var users = this.getService<IUserService>().GetUsersByDeptId(deptid);           
            return users;
        }




        /// <summary>
        /// get user by postid
        /// </summary>
        /// <param name="postid"></param>
        /// <returns></returns>
        public User[] GetUsersByPostId(long postid)
        {
            var users = this.getService<IUserService>().GetUsersByPostId(postid);      
            return users;
        }

        /// <summary>
        /// 重置用户密码
        /// </summary>
        /// <param name="userIds">用于Id集合</param>
        public int ResetUserPassWord(long[] userIds)
        {
            new ActionBase();
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                // Without UpdateUser the reset is refused with HAS_NO_DATA_PERMISSION and the
                // current session's user name; there is no department-level fallback as in
                // UserRelService.
                throw new OrgOptException(OrgOptException.HAS_NO_DATA_PERMISSION,
               DataContextManager.SessionContext.UserName);
            }
         // All ids are reset in one service call, and its int result is returned unchanged.
         int result= this.getService<IUserService>().ResetPassWord(userIds);
            return result;

        }
        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="oldPass">旧密码</param>
        /// <param name="newPass">新密码</param>
        public int ChangeUserPassWord(string oldPass, string newPass,string userCode)
        {
            // No permission check is made here; the old and new passwords and the user code are
            // forwarded together and the int result is returned as is.
            var result= this.getService<IUserService>().ChangeUserPassWord(oldPass, newPass, userCode);
            return result;
        }

        public Runtime.WebUI.Controllers.IWebUIPager GetUsersPageList(string strKey,
            int pageSize,
            int pageIndex,
            bool isCount)
        {
            // pageSize precedes pageIndex in both this method and the service call, matching
            // UserRelService and unlike RoleService paging.
            var pagelist = this.getService<IUserService>().GetUsersPageList(strKey, pageSize, pageIndex, isCount);
            return GetPager(pagelist);
        }
    }
}
