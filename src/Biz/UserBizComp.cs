/*
 * Reads and updates user records and passwords; department and post lookups go through active
 * relations in T_ORG_USER_REL.
 */
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 用户服务
    /// </summary>
    public class UserBizComp : EntityService<User>, IUserService
    {
        /// <summary>
        /// 默认密码
        /// </summary>
        public const string DefaultPassWord = "123456";

        /// <summary>
        /// Left open: callers append one condition and the closing parenthesis, and only relations
        /// with F_STATE = 0 count.
        /// </summary>
        private const string InRels = "SELECT u.* FROM T_ORG_USER u WHERE u.F_USER_ID IN (SELECT F_USER_ID FROM T_ORG_USER_REL WHERE F_STATE = 0 AND ";

        public User GetUserByUserId(long userId)
        {
            return Query<User>("SELECT * FROM T_ORG_USER WHERE F_USER_ID = @p0", userId).FirstOrDefault();
        }

        public User GetUserByCode(string code)
        {
            return Query<User>("SELECT * FROM T_ORG_USER WHERE F_CODE = @p0", code).FirstOrDefault();
        }

        /// <summary>
        /// A user with several active relations in the department is still returned once, since
        /// relation rows are only used inside IN.
        /// </summary>
        public User[] GetUsersByDeptId(long deptid)
        {
            return Query<User>(InRels + "F_DEPT_ID = @p0)", deptid).ToArray();
        }

        public User[] GetUsersByPostId(long postid)
        {
            return Query<User>(InRels + "F_POST_ID = @p0)", postid).ToArray();
        }

        public int ResetPassWord(long[] userIds)
        {
            // Sets every listed user back to DefaultPassWord; returns rows updated.
            return Execute("UPDATE T_ORG_USER SET F_PASSWORD = @p1 WHERE F_USER_ID IN (@p0)", userIds, DefaultPassWord);
        }

        public int ChangeUserPassWord(string oldPass, string newPass, string userCode)
        {
            // Updates only when both the code and the old password match, so 0 means nothing
            // changed.
            return Execute("UPDATE T_ORG_USER SET F_PASSWORD = @p1 WHERE F_CODE = @p2 AND F_PASSWORD = @p0", oldPass, newPass, userCode);
        }

        public PagedList<User> GetUsersPageList(string strKey, int pageSize, int pageIndex, bool isCount)
        {
            // QueryPage gets pageIndex before pageSize, the reverse of this method's parameter
            // order.
            return QueryPage<User>("SELECT u.* FROM T_ORG_USER u WHERE 1 = 1" + OrgUtils.KeyFilter("u", "@p0") + " ORDER BY u.F_USER_ID", pageIndex, pageSize, isCount, strKey);
        }
    }
}
