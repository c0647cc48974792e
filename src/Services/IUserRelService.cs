/*
 * Contract for placing users in departments and posts. It reads relations by id, user, department
 * or post, adds and updates them, and sets the main department and leader flags. It also moves
 * users between departments, pages through users, and removes relations or users. Most reads
 * return QueryUser, so names come with each relation. Bulk changes mostly take UserRel ids;
 * RemoveUsers and AddUserRelsToDepts take user ids instead.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 人员关系服务
    /// </summary>
    public interface IUserRelService : IStronglyTypedService
    {
        UserRel GetUserRelById(long userRelId);

        UserRel GetUserRelInCludePost(long userId, long deptId);

        QueryUser[] GetUserRelsByDeptId(long deptId);

        QueryUser[] GetUsersByDeptId(long deptId);

        QueryUser[] GetUserRelsByPostId(long postId);

        /// <summary>
        /// 添加关系；UserId 为0时先创建用户
        /// </summary>
        QueryUser AddUserRel(UserRel userRel, int isMainRel);

        int SetUserRelMainDept(long[] userRelIds);

        int SetUserRelIsLeader(long[] userRelIds, bool isLeader);

        QueryUser UpdateUserRel(UserRel userRel);

        QueryUser UpdateDeptUserRel(UserRel userRel);

        QueryUser[] GetQueryUserByUserId(long userId);

        User[] GetUsers(string strKey);

        /// <summary>
        /// pageSize comes before pageIndex here.
        /// </summary>
        PagedList<QueryUser> GetQueryUsersPage(string strKey, int pageSize, int pageIndex, bool isCount, bool isMainRel);

        /// <summary>
        /// orgUserType 0 全部 1 主部门 2 兼职
        /// </summary>
        PagedList<QueryUser> GetQueryUserByDeptIdPage(long deptId, int pageSize, int pageIndex, bool isCount, int orgUserType, bool includeChildUsers);

        int RemoveUserRel(long[] userRelIds, bool onlyDelPost);

        int RemoveUsers(long[] userIds);

        int AddUserRelsToDepts(long[] userIds, long[] deptIds);

        int GetMaxUserOrder();

        int IsContainsUserCode(long userId, string userCode);

        int ChangeUsersMainDept(long[] userRelIds, long deptId);

        /// <summary>
        /// Takes whole QueryUser rows rather than ids.
        /// </summary>
        int ChangeDeptByDeptIdAndUserId(QueryUser[] queryUsers, long deptId);

        UserRel GetUserRelByUserId(long userId);

        int RemoveUsersFromPost(long[] userRelIds);

        UserRel GetUserRelByUserIdAndDeptId(long userId, long deptId);
    }
}
