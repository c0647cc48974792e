/*
 * Manages user-to-department and user-to-post relations in T_ORG_USER_REL, each with
 * main-relation, leader, order and state flags. Listing queries share QuerySql, which adds user
 * code, user name and department name and keeps only relations with F_STATE = 0. FullRel reads a
 * single relation of any state and attaches User and Dept objects through other services. Add and
 * update return the relation re-read through GetQueryUser. SetUserRelMainDept clears the main flag
 * on all of a user's relations before setting it on the chosen ones.
 */
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 人员关系服务
    /// </summary>
    public class UserRelBizComp : EntityService<UserRel>, IUserRelService
    {
        /// <summary>
        /// The user must exist (inner join), while the department may be missing (left join);
        /// ordering is added by QueryUsers.
        /// </summary>
        private const string QuerySql = "SELECT r.*, u.F_CODE AS F_USER_CODE, u.F_NAME AS F_USER_NAME, d.F_NAME AS F_DEPT_NAME FROM T_ORG_USER_REL r"
            + " JOIN T_ORG_USER u ON u.F_USER_ID = r.F_USER_ID LEFT JOIN T_ORG_DEPT d ON d.F_DEPT_ID = r.F_DEPT_ID WHERE r.F_STATE = 0";

        private QueryUser[] QueryUsers(string where, params object[] values)
        {
            // Sorted by F_ORDER, with ties broken by relation id.
            return Query<QueryUser>(QuerySql + where + " ORDER BY r.F_ORDER, r.F_USER_REL_ID", values).ToArray();
        }

        /// <summary>
        /// 满足条件的第一个关系，带用户和部门
        /// </summary>
        private UserRel FullRel(string where, params object[] values)
        {
            // Descending F_IS_MAIN_REL makes the main relation win when several match; state is
            // not filtered here.
            UserRel rel = Query<UserRel>("SELECT * FROM T_ORG_USER_REL WHERE " + where + " ORDER BY F_IS_MAIN_REL DESC", values).FirstOrDefault();
            if (rel != null)
            {
                rel.User = ServiceFactory.GetService<IUserService>().GetUserByUserId(rel.UserId);
                rel.Dept = ServiceFactory.GetService<IDeptService>().GetDeptByDeptId(rel.DeptId);
            }
            return rel;
        }

        private QueryUser GetQueryUser(long userRelId)
        {
            // Returns null when the relation's state is not 0, because QuerySql filters it out.
            return QueryUsers(" AND r.F_USER_REL_ID = @p0", userRelId).FirstOrDefault();
        }

        public UserRel GetUserRelById(long userRelId)
        {
            return FullRel("F_USER_REL_ID = @p0", userRelId);
        }

        public UserRel GetUserRelInCludePost(long userId, long deptId)
        {
            // deptId is matched against both the department and the post column.
            return FullRel("F_USER_ID = @p0 AND (F_DEPT_ID = @p1 OR F_POST_ID = @p1)", userId, deptId);
        }

        public UserRel GetUserRelByUserIdAndDeptId(long userId, long deptId)
        {
            return FullRel("F_USER_ID = @p0 AND F_DEPT_ID = @p1", userId, deptId);
        }

        public UserRel GetUserRelByUserId(long userId)
        {
            return FullRel("F_USER_ID = @p0", userId);
        }

        public QueryUser[] GetUserRelsByDeptId(long deptId)
        {
            return QueryUsers(" AND r.F_DEPT_ID = @p0", deptId);
        }

        /// <summary>
        /// 部门中不在岗位上的人员
        /// </summary>
        public QueryUser[] GetUsersByDeptId(long deptId)
        {
            // A post id of 0 marks a relation with no post.
            return QueryUsers(" AND r.F_DEPT_ID = @p0 AND r.F_POST_ID = 0", deptId);
        }

        public QueryUser[] GetUserRelsByPostId(long postId)
        {
            return QueryUsers(" AND r.F_POST_ID = @p0", postId);
        }

        public QueryUser[] GetQueryUserByUserId(long userId)
        {
            return QueryUsers(" AND r.F_USER_ID = @p0", userId);
        }

        public QueryUser AddUserRel(UserRel userRel, int isMainRel)
        {
            // UserId 0 means a new user: userRel.User must be set, gets DefaultPassWord when it
            // has no password, and the id from Insert links the relation.
            if (userRel.UserId == 0)
            {
                userRel.User.PassWord = userRel.User.PassWord ?? UserBizComp.DefaultPassWord;
                userRel.UserId = Insert(userRel.User);
            }
            // A Dept object, when present, overrides DeptId.
            userRel.DeptId = userRel.Dept == null ? userRel.DeptId : userRel.Dept.DeptId;
            userRel.IsMainRel = isMainRel == 1;
            // An order of 0 is replaced with the next free order, one above the current maximum.
            userRel.Order = userRel.Order == 0 ? GetMaxUserOrder() : userRel.Order;
            return GetQueryUser(Insert(userRel));
        }

        public int SetUserRelMainDept(long[] userRelIds)
        {
            // First clears the main flag on every relation of the affected users, then sets it on
            // the listed ones; reversing the two would wipe the new flags. Returns the number of
            // relations flagged.
            Execute("UPDATE T_ORG_USER_REL SET F_IS_MAIN_REL = 0 WHERE F_USER_ID IN (SELECT F_USER_ID FROM T_ORG_USER_REL WHERE F_USER_REL_ID IN (@p0))", userRelIds);
            return Execute("UPDATE T_ORG_USER_REL SET F_IS_MAIN_REL = 1 WHERE F_USER_REL_ID IN (@p0)", userRelIds);
        }

        public int SetUserRelIsLeader(long[] userRelIds, bool isLeader)
        {
            return Execute("UPDATE T_ORG_USER_REL SET F_IS_LEADER = @p1 WHERE F_USER_REL_ID IN (@p0)", userRelIds, isLeader);
        }

        public QueryUser UpdateUserRel(UserRel userRel)
        {
            // Writes the user's code, name and image before the relation update that follows.
            Execute("UPDATE T_ORG_USER SET F_CODE = @p1, F_NAME = @p2, F_IMAGE_SRC = @p3 WHERE F_USER_ID = @p0",
                userRel.UserId, userRel.User.Code, userRel.User.Name, userRel.User.UserImageSrc);
            return UpdateDeptUserRel(userRel);
        }

        public QueryUser UpdateDeptUserRel(UserRel userRel)
        {
            userRel.DeptId = userRel.Dept == null ? userRel.DeptId : userRel.Dept.DeptId;
            Update(userRel);
            return GetQueryUser(userRel.UserRelId);
        }

        public User[] GetUsers(string strKey)
        {
            return Query<User>("SELECT u.* FROM T_ORG_USER u WHERE 1 = 1" + OrgUtils.KeyFilter("u", "@p0") + " ORDER BY u.F_USER_ID", strKey).ToArray();
        }

        public PagedList<QueryUser> GetQueryUsersPage(string strKey, int pageSize, int pageIndex, bool isCount, bool isMainRel)
        {
            // When @p1 is false, NOT @p1 is true and every relation passes; when it is true, only
            // main relations pass.
            return QueryPage<QueryUser>(QuerySql + " AND (r.F_IS_MAIN_REL = 1 OR NOT @p1)" + OrgUtils.KeyFilter("u", "@p0") + " ORDER BY r.F_ORDER, r.F_USER_REL_ID",
                pageIndex, pageSize, isCount, strKey, isMainRel);
        }

        public PagedList<QueryUser> GetQueryUserByDeptIdPage(long deptId, int pageSize, int pageIndex, bool isCount, int orgUserType, bool includeChildUsers)
        {
            // includeChildUsers takes departments listed under deptId in T_ORG_DEPT_REL;
            // orgUserType 1 keeps main relations, 2 keeps non-main ones, and any other value keeps
            // both.
            return QueryPage<QueryUser>(QuerySql + (includeChildUsers ? " AND r.F_DEPT_ID IN (SELECT F_DEPT_ID FROM T_ORG_DEPT_REL WHERE F_PARENT_ID = @p0)" : " AND r.F_DEPT_ID = @p0")
                + (orgUserType == 1 ? " AND r.F_IS_MAIN_REL = 1" : orgUserType == 2 ? " AND r.F_IS_MAIN_REL = 0" : "") + " ORDER BY r.F_ORDER, r.F_USER_REL_ID",
                pageIndex, pageSize, isCount, deptId);
        }

        public int RemoveUserRel(long[] userRelIds, bool onlyDelPost)
        {
            // With onlyDelPost the relation stays and only its post is cleared to 0.
            return Execute((onlyDelPost ? "UPDATE T_ORG_USER_REL SET F_POST_ID = 0" : "DELETE FROM T_ORG_USER_REL") + " WHERE F_USER_REL_ID IN (@p0)", userRelIds);
        }

        public int RemoveUsersFromPost(long[] userRelIds)
        {
            return RemoveUserRel(userRelIds, true);
        }

        public int RemoveUsers(long[] userIds)
        {
            // Relations go before the users they point at; returns the number of users deleted.
            Execute("DELETE FROM T_ORG_USER_REL WHERE F_USER_ID IN (@p0)", userIds);
            return Execute("DELETE FROM T_ORG_USER WHERE F_USER_ID IN (@p0)", userIds);
        }

        public int AddUserRelsToDepts(long[] userIds, long[] deptIds)
        {
            // Cross-joins the listed users and departments and skips pairs that already have a
            // relation; every new row is non-main and shares one order value read before the
            // insert. E.g. 2 users and 3 departments with one existing pair insert 5 rows.
            return Execute("INSERT INTO T_ORG_USER_REL (F_USER_ID, F_DEPT_ID, F_IS_MAIN_REL, F_ORDER) SELECT u.F_USER_ID, d.F_DEPT_ID, 0, @p2"
                + " FROM T_ORG_USER u, T_ORG_DEPT d WHERE u.F_USER_ID IN (@p0) AND d.F_DEPT_ID IN (@p1)"
                + " AND NOT EXISTS (SELECT 1 FROM T_ORG_USER_REL r WHERE r.F_USER_ID = u.F_USER_ID AND r.F_DEPT_ID = d.F_DEPT_ID)", userIds, deptIds, GetMaxUserOrder());
        }

        public int GetMaxUserOrder()
        {
            // 1 when the table is empty, otherwise the maximum order plus 1.
            return (int)Scalar("SELECT IFNULL(MAX(F_ORDER), 0) + 1 FROM T_ORG_USER_REL");
        }

        public int IsContainsUserCode(long userId, string userCode)
        {
            // Counts other users with this code; 0 means the code is free for userId.
            return (int)Scalar("SELECT COUNT(*) FROM T_ORG_USER WHERE F_CODE = @p1 AND F_USER_ID <> @p0", userId, userCode);
        }

        public int ChangeUsersMainDept(long[] userRelIds, long deptId)
        {
            // Each listed relation moves to deptId with its post cleared and takes the highest
            // main flag among itself and the same user's relations already in deptId. The delete
            // then drops those other relations in deptId. E.g. rel 10 (main 0) moves to a
            // department where rel 11 of the same user is main: rel 10 becomes main there and rel
            // 11 is removed.
            Execute("UPDATE T_ORG_USER_REL SET F_IS_MAIN_REL = (SELECT MAX(o.F_IS_MAIN_REL) FROM T_ORG_USER_REL o WHERE o.F_USER_ID = T_ORG_USER_REL.F_USER_ID"
                + " AND (o.F_DEPT_ID = @p1 OR o.F_USER_REL_ID = T_ORG_USER_REL.F_USER_REL_ID)), F_DEPT_ID = @p1, F_POST_ID = 0 WHERE F_USER_REL_ID IN (@p0);"
                + " DELETE FROM T_ORG_USER_REL WHERE F_DEPT_ID = @p1 AND F_USER_REL_ID NOT IN (@p0)"
                + " AND F_USER_ID IN (SELECT F_USER_ID FROM T_ORG_USER_REL WHERE F_USER_REL_ID IN (@p0))", userRelIds, deptId);
            // Returns the highest order in deptId, or 0 when it has no relations, not the number
            // of rows moved.
            return (int)Scalar("SELECT IFNULL(MAX(F_ORDER), 0) FROM T_ORG_USER_REL WHERE F_DEPT_ID = @p0", deptId);
        }

        public int ChangeDeptByDeptIdAndUserId(QueryUser[] queryUsers, long deptId)
        {
            foreach (QueryUser queryUser in queryUsers)
            {
                UserRel rel = GetUserRelByUserIdAndDeptId(queryUser.UserId, deptId);
                queryUser.DeptId = deptId;
                // Clearing Dept keeps AddUserRel and the update from replacing DeptId with the
                // object's id.
                queryUser.Dept = null;
                if (rel == null)
                {
                    // The user has no relation in the target department yet, so a new one is
                    // added.
                    AddUserRel(queryUser, queryUser.IsMainRel ? 1 : 0);
                }
                else
                {
                    // Reuses the existing relation's id so the update overwrites it instead of
                    // adding a duplicate.
                    queryUser.UserRelId = rel.UserRelId;
                    Update<UserRel>(queryUser);
                }
                if (queryUser.IsMainRel)
                {
                    SetUserRelMainDept(new[] { queryUser.UserRelId });
                }
            }
            // Returns the input count, not the number of rows changed.
            return queryUsers.Length;
        }
    }
}
