/*
 * Wraps IUserRelService for user and user-relation work: queries by user, department or post,
 * create and update, main department and leader flags, removal, part-time assignment to
 * departments, moving users between departments and paged searches. Write methods log a debug
 * trace through the shared static logger, then apply a two-step permission rule: holding
 * VALRELIO.Org.UserBizForm.UpdateUser skips further checks, otherwise an inherited
 * department-level or user-level check is called for the affected data. Paged reads without
 * sufficient permission return an empty pager instead of calling the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using System.Linq.Expressions;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Org.Action
{
    public class UserRelService : ActionBase
    {
        /// <summary>
        /// Static, so a single logger instance is shared by every UserRelService object.
        /// </summary>
        static IGTPLog logger = VALRELIOLogManager.GetLogger<UserRelService>();

        public UserRelService()
            : base(new EntityServiceAdapter<IUserRelService>())
        {

        }

        /// <summary>
        /// 根据用户Id查询用户关系数据
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public UserRel GetUserRelById(long UserId)
        {
            // Read methods such as this one forward straight to the service without any permission
            // check; only the write methods and the paged queries below check permissions.
            return this.getService<IUserRelService>().GetUserRelById(UserId);
        }

        public UserRel GetUserRelInCludePost(long userId, long deptId)
        {
            return this.getService<IUserRelService>().GetUserRelInCludePost(userId, deptId);
        }

        /// <summary>
        ///  根据部门Id获取UserRelUse
        /// </summary>
        /// <param name="deptid"></param>
        /// <returns></returns>
        public QueryUser[] GetUsersByDeptId(string deptid)
        {
            // The department id is parsed with long.Parse, so invalid text throws before the
            // service call; this variant calls GetUserRelsByDeptId, while GetDeptUsersByDeptId
            // below calls the service's GetUsersByDeptId.
            var dept = this.getService<IUserRelService>().GetUserRelsByDeptId(long.Parse(deptid));
            return dept;
        }

        /// <summary>
        /// 根据部门Id获取UserRelUse
        /// </summary>
        /// <param name="deptid"></param>
        /// <returns></returns>
        public QueryUser[] GetDeptUsersByDeptId(string deptid)
        {
            var dept = this.getService<IUserRelService>().GetUsersByDeptId(long.Parse(deptid));
            return dept;
        }

        /// <summary>
        /// 根据岗位Id获取UserRelUse
        /// </summary>
        /// <param name="postid"></param>
        /// <returns></returns>
        public QueryUser[] GetUsersByPostId(string postid)
        {
            var users = this.getService<IUserRelService>().GetUserRelsByPostId(long.Parse(postid));
            return users;
        }



        /// <summary>
        /// 新建用户
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public QueryUser CreateUser(UserRel user)
        {
            // user.User is dereferenced for the log line before any check, so a relation without a
            // User object fails here; user.Dept must also be set for the department check.
            logger.WriteTraceLog(LogLevel.Debug, "新建用户：" + user.User.Name);
            // Without the global UpdateUser permission, the caller is checked against the
            // department the new relation belongs to.
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                CheckDeptPremission(user.Dept.DeptId.ToString());
            }
            if (!String.IsNullOrEmpty(user.User.UserImageSrc))
            {
                // Only a non-empty image source is rewritten through getFileSrc; null or empty
                // values are stored as received.
                user.User.UserImageSrc = getFileSrc(user.User.UserImageSrc);
            }
            return this.getService<IUserRelService>().AddUserRel(user, 1);
        }


        /// <summary>
        /// No trace is written here, unlike the other write methods in this class.
        /// </summary>
        public int SetUserRelMainDept(long[] userRelId)
        {
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                // The per-relation check receives RequestType.Remove, as in SetUserRelIsLeader,
                // RemoveUserRel and RemoveUsersFromPost; only RemoveUser uses RequestType.Delete.
                CheckUserArrPremission(userRelId, RequestType.Remove.ConvertToInt());
            }
            return this.getService<IUserRelService>().SetUserRelMainDept(userRelId);
        }

        public int SetUserRelIsLeader(long[] userRelId, bool isLeader)
        {
            // String.Join lists every relation id in the trace, so for example the ids {4, 9} are
            // logged as 4,9.
            logger.WriteTraceLog(LogLevel.Debug, "设为负责人：" + String.Join(",", userRelId));
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                CheckUserArrPremission(userRelId, RequestType.Remove.ConvertToInt());
            }
            return this.getService<IUserRelService>().SetUserRelIsLeader(userRelId, isLeader);
        }

        public QueryUser UpdateUser(UserRel userRel)
        {
            logger.WriteTraceLog(LogLevel.Debug, "修改用户：" + userRel.User.Name);
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                CheckDeptPremission(userRel.Dept.DeptId.ToString());
            }
            if (!String.IsNullOrEmpty(userRel.User.UserImageSrc))
            {
                userRel.User.UserImageSrc = getFileSrc(userRel.User.UserImageSrc);
            }
            return this.getService<IUserRelService>().UpdateUserRel(userRel);
        }

        /// <summary>
        /// UpdateUser and UpdateDeptUserRel share the same log, permission and image steps and
        /// differ only in which service method stores the relation.
        /// </summary>
        public QueryUser UpdateDeptUserRel(UserRel userRel)
        {
            logger.WriteTraceLog(LogLevel.Debug, "修改用户：" + userRel.User.Name);
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                CheckDeptPremission(userRel.Dept.DeptId.ToString());
            }
            if (!String.IsNullOrEmpty(userRel.User.UserImageSrc))
            {
                userRel.User.UserImageSrc = getFileSrc(userRel.User.UserImageSrc);
            }
            return this.getService<IUserRelService>().UpdateDeptUserRel(userRel);
        }

        public QueryUser[] GetQuerUserByUserId(long userId)
        {
            return this.getService<IUserRelService>().GetQueryUserByUserId(userId);
        }

        public User[] GetUsers(string strKye)
        {
            return this.getService<IUserRelService>().GetUsers(strKye);
        }

        /// <summary>
        /// 获取分页
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public IWebUIPager GetQueryUsersPage(string strKey,
          int pageSize,
          int pageIndex,
          bool isCount,
          bool isMainRel)
        {
            // The query runs when the caller holds either UpdateUser or Query on the user form;
            // lacking both, responsible becomes false.
            bool responsible = true;
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser") && !CheckPermisson("VALRELIO.Org.UserBizForm.Query"))
            {
                responsible = false;
            }

            if (!responsible)
            {
                IList<QueryUser> userList = new List<QueryUser>();
                // Without permission an empty PagedList is built with 0 and the caller's page size
                // and index, so the client receives an empty page rather than an error.
                return GetPager(new PagedList<QueryUser>(userList, 0, pageSize, pageIndex));

            }
            else
            {
                // The service takes pageSize before pageIndex, matching this method's parameter
                // order.
                var pagelist = this.getService<IUserRelService>().GetQueryUsersPage(strKey, pageSize, pageIndex, isCount, isMainRel);
                return GetPager(pagelist);
            }
        }

        /// <summary>
        /// 根据部门Id,获取用户分页查询对象
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public IWebUIPager GetQueryUserByDeptIdPage(long deptId,
            int pageSize,
            int pageIndex,
            bool isCount,
            int orgUserType,
            bool includeChildUsers)
        {
            bool responsible = true;
            // Access is granted by any of four permissions: UpdateUser or Query on the user form,
            // or UpdateDept or Query on this department. For example, a caller holding only
            // department Query on deptId 5 gets data for department 5 but an empty page for a
            // department where none of the four is held.
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser") && !CheckPermisson("VALRELIO.Org.UserBizForm.Query"))
            {
                // Only the given deptId is checked, also when includeChildUsers asks for users of
                // its child departments.
                if (!IsHaveDeptPremission(deptId.ToString(), "VALRELIO.Org.DeptBizComp.UpdateDept")
                    && !IsHaveDeptPremission(deptId.ToString(), "VALRELIO.Org.DeptBizComp.Query"))
                {
                    responsible = false;
                }

            }

            if (!responsible)
            {
                IList<QueryUser> userList = new List<QueryUser>();
                return GetPager(new PagedList<QueryUser>(userList, 0, pageSize, pageIndex));
            }
            else
            {
                var pagelist = this.getService<IUserRelService>().GetQueryUserByDeptIdPage(deptId, pageSize, pageIndex, isCount, orgUserType, includeChildUsers);
                return GetPager(pagelist);
            }
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="userRelIds">用户关系Id</param>
        /// <param name="onlyDelPost">仅仅移除当前部门的兼职/岗位</param>
        /// <returns></returns>
        public int RemoveUserRel(long[] userRelIds, bool onlyDelPost)
        {
            logger.WriteTraceLog(LogLevel.Debug, "删除关系：" + String.Join(",", userRelIds));
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                // onlyDelPost does not affect the permission check and is passed to the service
                // unchanged.
                CheckUserArrPremission(userRelIds, RequestType.Remove.ConvertToInt());
            }
            return this.getService<IUserRelService>().RemoveUserRel(userRelIds, onlyDelPost);
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="userIds">用户Id</param>
        /// <returns></returns>
        public int RemoveUser(long[] userIds)
        {
            logger.WriteTraceLog(LogLevel.Debug, "删除用户：" + String.Join(",", userIds));
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                // Unlike the relation-level removals, this check is given RequestType.Delete, and
                // it receives user ids rather than relation ids.
                CheckUserArrPremission(userIds, RequestType.Delete.ConvertToInt());
            }
            return this.getService<IUserRelService>().RemoveUsers(userIds);
        }

        /// <summary>
        /// 添加用户兼职
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="deptIds"></param>
        /// <returns></returns>
        public int AddUserRelsToDepts(long[] userIds, long[] deptIds)
        {
            logger.WriteTraceLog(LogLevel.Debug, "添加兼职：" + String.Join(",", userIds));
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                // The long department ids are turned into strings by joining and splitting; for
                // example {3, 7} becomes "3,7" and then the array {"3", "7"} passed to the
                // department check.
                CheckdeptArrPremission(String.Join(",", deptIds).Split(','));
            }
            return this.getService<IUserRelService>().AddUserRelsToDepts(userIds, deptIds);
        }

        /// <summary>
        /// 获取新建用户最大序列号
        /// </summary>
        public int GetMaxUserOrder()
        {
            // GetMaxUserOrder and IsContainsUserCode apply no permission check of their own.
            return this.getService<IUserRelService>().GetMaxUserOrder();
        }

        /// <summary>
        /// 判断关联部门下是否有重复编号
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <param name="userCode">用户编码</param>
        public int IsContainsUserCode(long userId, string userCode)
        {
            return this.getService<IUserRelService>().IsContainsUserCode(userId, userCode);

        }

        /// <summary>
        /// 移动或复制用户到主部门
        /// </summary>
        /// <param name="userRelIds">userRelIds</param>
        /// <param name="deptId">部门Id</param>
        /// <returns>主部门下的最大用户序列</returns>
        public int ChangeUsersMainDept(long[] userRelIds, long deptId)
        {
            logger.WriteTraceLog(LogLevel.Debug, "修改主部门：" + String.Join(",", userRelIds));
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                // Only the target department is checked; the departments the users currently
                // belong to are not part of this check.
                CheckDeptPremission(deptId.ToString());
            }
            return this.getService<IUserRelService>().ChangeUsersMainDept(userRelIds, deptId);
        }

        /// <summary>
        /// 移动属性查询对象到主部门（如果存在部门属性查询对象则修改，如果不存在则新增）
        /// </summary>
        /// <param name="queryUsers">属性查询对象</param>
        /// <param name="deptId">部门ID</param>
        /// <returns></returns>
        public int ChangeDeptByDeptIdAndUserId(QueryUser[] queryUsers, long deptId)
        {

            // The log lists the users' names through Select, so a null queryUsers array throws
            // ArgumentNullException before any check.
            logger.WriteTraceLog(LogLevel.Debug, "修改主部门：" + String.Join(",", queryUsers.Select(user => user.UserName)));
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                CheckDeptPremission(deptId.ToString());
            }
            return this.getService<IUserRelService>().ChangeDeptByDeptIdAndUserId(queryUsers, deptId);
        }

        /// <summary>
        /// 根据用户Id获取用户信息
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <returns></returns>
        public UserRel GetUserRelByUserId(long userId)
        {
            return this.getService<IUserRelService>().GetUserRelByUserId(userId);
        }

        /// <summary>
        /// 将用户移除岗位
        /// </summary>
        /// <param name="userRelIds">用户关系Id</param>
        /// <returns></returns>
        public int RemoveUsersFromPost(long[] userRelIds)
        {
            logger.WriteTraceLog(LogLevel.Debug, "从岗位删除：" + String.Join(",", userRelIds));
            // Removing from a post is checked per relation as a removal, unless UpdateUser is
            // held.
            if (!CheckPermisson("VALRELIO.Org.UserBizForm.UpdateUser"))
            {
                CheckUserArrPremission(userRelIds, RequestType.Remove.ConvertToInt());
            }
            return this.getService<IUserRelService>().RemoveUsersFromPost(userRelIds);
        }
        /// <summary>
        /// 根据用户、部门ID获取用户关系
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public UserRel GetUserRelByUserIdAndDeptId(long userId, long deptId)
        {
            return this.getService<IUserRelService>().GetUserRelByUserIdAndDeptId(userId, deptId);
        }
    }
}
