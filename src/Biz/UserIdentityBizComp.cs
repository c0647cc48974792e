/*
 * Looks up a user's identity record by user id, returning null when none exists and the first row
 * when several match.
 */
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 用户身份服务
    /// </summary>
    public class UserIdentityBizComp : EntityService<UserIdentity>, IUserIdentityService
    {
        public UserIdentity GetUserIdentityByUserId(long userId)
        {
            return Query<UserIdentity>("SELECT * FROM T_ORG_USER_IDENTITY WHERE F_USER_ID = @p0", userId).FirstOrDefault();
        }
    }
}
