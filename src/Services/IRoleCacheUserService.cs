/*
 * Contract for reading role membership resolved to users: users by role, roles by user, and paged
 * forms that also list roles by department.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 角色人员缓存服务
    /// </summary>
    public interface IRoleCacheUserService : IStronglyTypedService
    {
        User[] GetUsersByRoleId(long roleId);

        Role[] GetRolesByUserId(long userId);

        /// <summary>
        /// Page rows are QueryUser, so each user comes with its relation and department name.
        /// </summary>
        PagedList<QueryUser> GetCacheUserQueryByRoleIdPage(long roleId, int pageIndex, int pageSize, bool isCount);

        PagedList<Role> GetRolesByDeptIdPage(long deptId, int pageIndex, int pageSize, bool isCount);

        PagedList<Role> GetRolesByUserIdPage(long userId, int pageIndex, int pageSize, bool isCount);
    }
}
