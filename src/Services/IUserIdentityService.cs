/*
 * Contract for looking up a user's certificate device identity by user id.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 用户身份服务
    /// </summary>
    public interface IUserIdentityService : IStronglyTypedService
    {
        UserIdentity GetUserIdentityByUserId(long userId);
    }
}
