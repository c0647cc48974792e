/*
 * Contract for user accounts: lookups by id, code, department or post, password reset and change,
 * and a paged list.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public interface IUserService : IStronglyTypedService
    {
        User GetUserByUserId(long userId);

        User GetUserByCode(string code);

        User[] GetUsersByDeptId(long deptid);

        User[] GetUsersByPostId(long postid);

        /// <summary>
        /// 重置为默认密码
        /// </summary>
        int ResetPassWord(long[] userIds);

        /// <summary>
        /// 旧密码正确时修改并返回1，否则返回0
        /// </summary>
        int ChangeUserPassWord(string oldPass, string newPass, string userCode);

        /// <summary>
        /// pageSize comes before pageIndex here.
        /// </summary>
        PagedList<User> GetUsersPageList(string strKey, int pageSize, int pageIndex, bool isCount);
    }
}
