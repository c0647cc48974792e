/*
 * Base controller for organization actions. It turns the session user's grants under one
 * permission code into sets of department IDs and tests requested departments against them.
 * GetUserPermissonItems fills a CommonAuthItem from AuthOptService: DeptIds holds directly granted
 * departments, and DeptIdOnlyInCludeChilds holds departments whose descendants are granted, with
 * variable conditions resolved through OrgUtils. IsHavePremission and IsHavePremissions test
 * departments against those two lists and expand the descendant list with a T_ORG_DEPT_REL query.
 * The Check methods throw OrgOptException when that test fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Auth.Service;
using System.IO;

using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.DataService;
using VALRELIO.Runtime.Biz.Service;

using System.Data;


namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 组织模块业务操作基类
    /// </summary>
    public class ActionBase : PageUIController
    {
        /// <summary>
        /// Set only by the adapter-taking constructor. getService dereferences it, so instances
        /// built with the parameterless constructor cannot use getService.
        /// </summary>
        protected ServiceAdapter serviceAdapter;
        public ActionBase(ServiceAdapter adapter)
        {
            serviceAdapter = adapter;
        }

        public ActionBase()
        {
        }

        /// <summary>
        /// Typed service lookup goes through the adapter supplied at construction.
        /// </summary>
        protected T getService<T>()
        {
            return serviceAdapter.getService<T>();

        }


        /// <summary>
        /// 检查当前用户是否具有指定权限
        /// </summary>
        /// <param name="AuthItemCode">权限代码</param>
        /// <returns></returns>
        public bool CheckPermisson(string AuthItemCode)
        {
            // Each call builds a new AuthOptService for the "valrelio_org" scope and asks whether
            // the session user holds the operation permission. Nothing is cached between calls.
            AuthOptService authOptService = new AuthOptService("valrelio_org");
            bool result = authOptService.GetUserOptPermission(DataContextManager.SessionContext.UserID, AuthItemCode);
            return result;
        }


        /// <summary>
        /// Builds the department scope for one permission code. A null grant, a denied permission
        /// or the no-data state all return the initial item: limited, with empty lists. Later
        /// checks treat that item as access to no department.
        /// </summary>
        public CommonAuthItem GetUserPermissonItems(string AuthItemCode)
        {
            CommonAuthItem comItem = new CommonAuthItem();
            // Starts out limited so that every early return denies by default. Only the full-data
            // state clears this flag.
            comItem.IsLimited = true;
            AuthOptService authOptService = new AuthOptService("valrelio_org");
            AuthorizeInfo authorizeInfo = authOptService.GetAuthItems(DataContextManager.SessionContext.UserID.ToString(), AuthItemCode);

            if (authorizeInfo == null)
            {
                return comItem;
            }
            if (authorizeInfo.Permission)
            {
                // The state decides the outcome: the any-condition state collects IDs, the no-data
                // state leaves the item empty and limited, and the full-data state lifts the limit
                // without listing any IDs.
                switch (authorizeInfo.DataState)
                {
                    case AuthorizeDataState.满足任一条件的数据授权:
                        foreach (AuthorizeInstanceCondition item in authorizeInfo.InstanceConditions)
                        {
                            // Variable conditions are resolved to concrete departments relative to
                            // a user. Fixed conditions use their Values as given.
                            if (item.IsVariableCondition)
                            {
                                GetVariableItems(comItem, item);
                            }
                            else
                            {
                                string[] values = item.Values;
                                // IncludeChild is tested first, so it wins if both flags are set.
                                // IncludeChild puts an ID in both lists, OnlyChild puts it only in
                                // the descendant list, and neither puts it only in DeptIds.
                                // Example: Values ["10"] with IncludeChild gives DeptIds [10] and
                                // DeptIdOnlyInCludeChilds [10].
                                if (item.IncludeChild)
                                {
                                    foreach (string value in values)
                                    {
                                        comItem.DeptIdOnlyInCludeChilds.Add(value);
                                        comItem.DeptIds.Add(value);
                                    }
                                }
                                else if (item.OnlyChild)
                                {
                                    foreach (string value in values)
                                    {
                                        comItem.DeptIdOnlyInCludeChilds.Add(value);
                                    }
                                }
                                else
                                {
                                    foreach (string value in values)
                                    {
                                        comItem.DeptIds.Add(value);
                                    }
                                }
                            }
                        }

                        break;
                    case AuthorizeDataState.无任何数据授权:
                        break;
                    case AuthorizeDataState.全部数据授权:

                        // When IsLimited is false, callers skip every department check, so the
                        // empty ID lists do not matter.
                        comItem.IsLimited = false;
                        break;
                }

            }
            return comItem;
        }

        /// <summary>
        /// Resolves a variable condition into department IDs. The user ID is parsed from
        /// OptRuleInfo.ObjectId, and each value's unit ID is the text after its first colon. With
        /// no colon, IndexOf returns -1 and the whole value is parsed. Example: "x:25" gives unitId
        /// 25. Non-numeric text makes long.Parse throw FormatException.
        /// </summary>
        private void GetVariableItems(CommonAuthItem comItem, AuthorizeInstanceCondition item)
        {
            IDeptService deptService = VALRELIO.Runtime.Biz.Service.ServiceFactory.GetService<IDeptService>();
            // 根据变量，获取到变量对应的部门信息


            long loginUserId = long.Parse(item.OptRuleInfo.ObjectId);

            string[] values = item.Values;
            foreach (string value in values)
            {
                //裁剪掉前面部分
                long unitId = long.Parse(value.Substring(value.IndexOf(':') + 1));
                string[] deptIds = null;
                // The object type selects the CurrentUserLevel passed to
                // OrgUtils.GetCurrentUserLevelXDept, and only the keys of the returned map are
                // used as department IDs. Any other object type leaves deptIds null, so that value
                // adds nothing.
                switch (item.OptRuleInfo.ObjectType)
                {
                    case VALRELIO.Auth.Entity.AuthorizationObjectType.当前登录用户的同事:
                        deptIds = OrgUtils.GetCurrentUserLevelXDept(loginUserId, (int)CurrentUserLevel.当前用户所在部门, unitId).Keys.ToArray();
                        break;
                    case VALRELIO.Auth.Entity.AuthorizationObjectType.当前登录用户所在的单位:
                        deptIds = OrgUtils.GetCurrentUserLevelXDept(loginUserId, (int)CurrentUserLevel.当前用户所在单位, unitId).Keys.ToArray();
                        break;
                    case VALRELIO.Auth.Entity.AuthorizationObjectType.当前登录用户的领导的单位:
                        deptIds = OrgUtils.GetCurrentUserLevelXDept(loginUserId, (int)CurrentUserLevel.当前用户的领导所得单位, unitId).Keys.ToArray();
                        break;
                    case VALRELIO.Auth.Entity.AuthorizationObjectType.当前登录用户的直接领导的单位:
                        deptIds = OrgUtils.GetCurrentUserLevelXDept(loginUserId, (int)CurrentUserLevel.当前用户的直接领导所得单位, unitId).Keys.ToArray();
                        break;
                }

                //如果返回的部门id不为空，就需要判断
                if (deptIds != null && deptIds.Length > 0)
                {

                    // Uses the same flag routing as fixed conditions in GetUserPermissonItems:
                    // IncludeChild puts an ID in both lists, OnlyChild only in the descendant
                    // list, and neither only in DeptIds.
                    foreach (var item2 in deptIds)
                    {
                        if (item.IncludeChild)
                        {
                            //要考虑到包含子和只包含子的关系
                            comItem.DeptIdOnlyInCludeChilds.Add(item2);
                            comItem.DeptIds.Add(item2.ToString());
                        }
                        else if (item.OnlyChild)
                        {
                            //要考虑到包含子和只包含子的关系
                            comItem.DeptIdOnlyInCludeChilds.Add(item2);
                        }
                        else
                        {
                            comItem.DeptIds.Add(item2);
                        }

                    }

                }

            }

        }


        /// <summary>
        /// 拼接数字部门ID，忽略非数字项
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        protected static string JoinNumericIds(IEnumerable<string> ids)
        {
            // Keeps the IDs that parse as long, in input order, and joins them with commas.
            // Example: ["3","x","7"] becomes "3,7". Empty or all non-numeric input yields an empty
            // string.
            return string.Join(",", ids.Where(id =>
            {
                long value;
                return long.TryParse(id, out value);
            }));
        }


        /// <summary>
        /// 判断是否有权限
        /// </summary>
        /// <param name="DeptId"></param>
        /// <param name="DeptList"></param>
        /// <param name="ListIncludeChild"></param>
        /// <returns></returns>

        public bool IsHavePremission(string DeptId, List<string> DeptList, List<string> ListIncludeChild)
        {
            // A direct grant returns true with no database access. Otherwise the department passes
            // only if it is a strict descendant of some ID in ListIncludeChild. F_DEPT_ID !=
            // F_PARENT_ID drops self rows, so a department that appears only in the descendant
            // list is not itself authorized.
            if (DeptList.Contains(DeptId))
            {
                return true;
            }
            string sql = string.Empty, relids = string.Empty;
            DataTable dt = null;

            // A null or empty descendant list, or one with no numeric IDs, runs no query and
            // returns false.
            if (ListIncludeChild != null && ListIncludeChild.Count > 0)
            {
                relids = JoinNumericIds(ListIncludeChild);
                if (!string.IsNullOrEmpty(relids))
                {
                    sql = "SELECT DISTINCT  F_DEPT_ID FROM T_ORG_DEPT_REL where F_PARENT_ID in(" + relids + ") and F_DEPT_ID !=F_PARENT_ID ";
                    // The query uses the data source of the IDeptService obtained from
                    // ServiceFactory, not the one obtained through serviceAdapter.
                    dt = GSqlDataAccess.SelectDataSet(ServiceFactory.GetService<VALRELIO.Org.Services.IDeptService>().DataSourceName, sql).Tables[0];

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow item in dt.Rows)
                        {
                            // IDs are compared as strings, so the text must match exactly. For
                            // example, "010" would not match a row value of 10.
                            if (item["F_DEPT_ID"].ToString().Equals(DeptId))
                            {
                                return true;

                            }
                        }
                    }

                }
            }
            return false;
        }


        /// <summary>
        /// 判断多个部门是否有操作权限
        /// </summary>
        /// <param name="DeptIds"></param>
        /// <param name="DeptList"></param>
        /// <param name="ListIncludeChild"></param>
        /// <returns></returns>

        public bool IsHavePremissions(string[] DeptIds, List<string> DeptList, List<string> ListIncludeChild)
        {
            //先判断哪些部门同时包含在两个集合
            int i = 0;
            // First counts the directly granted departments; if all are granted, true is returned
            // without a query. An empty DeptIds array gives 0 == 0 and also returns true.
            foreach (var DeptId in DeptIds)
            {
                if (DeptList.Contains(DeptId))
                {
                    i++;
                }
            }
            if (i == DeptIds.Length)
            {
                return true;
            }
            string sql = string.Empty, relids = string.Empty;
            DataTable dt = null;

            if (ListIncludeChild != null && ListIncludeChild.Count > 0)
            {
                relids = JoinNumericIds(ListIncludeChild);

                if (!string.IsNullOrEmpty(relids))
                {
                    sql = "SELECT DISTINCT  F_DEPT_ID FROM T_ORG_DEPT_REL where F_PARENT_ID in(" + relids + ") and F_DEPT_ID !=F_PARENT_ID";
                    dt = GSqlDataAccess.SelectDataSet(ServiceFactory.GetService<VALRELIO.Org.Services.IDeptService>().DataSourceName, sql).Tables[0];

                    if (dt != null && dt.Rows.Count > 0)
                    {
                        foreach (DataRow item in dt.Rows)
                        {
                            // Adds one for each requested department that equals this descendant
                            // row and was not already counted as direct. DISTINCT makes each
                            // department match at most one row. The count reaches DeptIds.Length
                            // only if every department is direct or a strict descendant. Example:
                            // DeptIds [5,8], DeptList [5], descendants {8,9}: the direct count is
                            // 1, row 8 adds 1, the total is 2, and the result is true.
                            foreach (var DeptId in DeptIds)
                            {

                                //直接授权的部门已计入，只加上仅作为子部门授权的部门
                                if (!DeptList.Contains(DeptId) && item["F_DEPT_ID"].ToString().Equals(DeptId))
                                {
                                    i++;

                                }

                            }

                        }
                        if (i == DeptIds.Length)
                        {
                            return true;
                        }
                    }

                }
            }
            return false;
        }




        /// <summary>
        /// 检查是否有权限，没有权限抛出异常
        /// </summary>
        /// <param name="orgId"></param>
        public void CheckDeptPremission(string orgId)
        {

            // Always checks the department update permission code, whatever the calling operation
            // is. An unlimited grant skips the test. Otherwise an out-of-scope department throws
            // HAS_NO_DATA_PERMISSION with the session user name.
            CommonAuthItem commonAuthItem = GetUserPermissonItems("VALRELIO.Org.DeptBizComp.UpdateDept");
            if (commonAuthItem.IsLimited)
            {
                bool isPremission = IsHavePremission(orgId, commonAuthItem.DeptIds.ToList<string>(), commonAuthItem.DeptIdOnlyInCludeChilds.ToList<string>());
                if (!isPremission)
                {

                    throw new OrgOptException(OrgOptException.HAS_NO_DATA_PERMISSION,
                                                    DataContextManager.SessionContext.UserName
                                                );
                }
            }
        }

        /// <summary>
        /// 判断是否有某权限
        /// </summary>
        /// <param name="orgId"></param>
        /// <param name="AuthItemCode"></param>
        /// <returns></returns>

        public bool IsHaveDeptPremission(string orgId, string AuthItemCode)
        {

            // Non-throwing variant that takes the permission code as an argument and returns false
            // instead of raising an exception.
            CommonAuthItem commonAuthItem = GetUserPermissonItems(AuthItemCode);

            //判断是否受限
            if (!commonAuthItem.IsLimited)
            {
                return true;
            }
            return IsHavePremission(orgId, commonAuthItem.DeptIds.ToList<string>(), commonAuthItem.DeptIdOnlyInCludeChilds.ToList<string>());



        }




        /// <summary>
        /// 检查多个部门是否有权限，没有权限抛出异常
        /// </summary>
        /// <param name="userids"></param>
        /// <param name="isUser">1需修改的人员关系ID 2关联人员ID</param>
        /// 
        public void CheckUserArrPremission(long[] userids, int isUser)
        {
            // If the user lookup finds no departments, it throws the same no-permission exception
            // before any grant is read.
            string[] deptids = GetDeptIdsByUserIds(userids, isUser);

            CheckdeptArrPremission(deptids);
        }


        /// <summary>
        /// 检查多个部门是否有权限，没有权限抛出异常
        /// </summary>
        /// <param name="deptids"></param>
        /// 
        public void CheckdeptArrPremission(string[] deptids)
        {

            // The whole batch must be in scope; one out-of-scope department fails all of them.
            CommonAuthItem commonAuthItem = GetUserPermissonItems("VALRELIO.Org.DeptBizComp.UpdateDept");
            if (commonAuthItem.IsLimited)
            {
                bool isPremission = IsHavePremissions(deptids, commonAuthItem.DeptIds.ToList<string>(), commonAuthItem.DeptIdOnlyInCludeChilds.ToList<string>());
                if (!isPremission)
                {

                    throw new OrgOptException(OrgOptException.HAS_NO_DATA_PERMISSION,
                                                    DataContextManager.SessionContext.UserName
                                                );
                }

            }
        }

        /// <summary>
        /// 通过人员Id或关系Id获取多个部门信息
        /// </summary>
        /// <param name="UserRelids"></param>
        /// <param name="isUser">1需修改的人员关系ID 2关联人员ID</param>
        /// <returns></returns>
        public string[] GetDeptIdsByUserIds(long[] UserRelids, int isUser)
        {
            // isUser 2 matches user IDs and keeps only main relations (F_IS_MAIN_REL=1). isUser 1
            // matches relation IDs whatever their main flag. Both require F_STATE=0. Example:
            // [4,9] becomes the IN list "4,9".
            string relids = string.Join<long>(",", UserRelids);

            string sql = string.Empty;
            if (isUser == 2)
            {
                sql = "SELECT distinct F_DEPT_ID FROM T_ORG_USER_REL where F_USER_ID in(" + relids + ") and F_STATE=0 and F_IS_MAIN_REL=1";
            }
            else if (isUser == 1)
            {

                sql = "SELECT distinct F_DEPT_ID FROM T_ORG_USER_REL where F_USER_REL_ID in(" + relids + ") and F_STATE=0";
            }
            DataTable dt = GSqlDataAccess.SelectDataSet(ServiceFactory.GetService<VALRELIO.Org.Services.IDeptService>().DataSourceName, sql).Tables[0];
            // No matching rows is treated as lack of permission and throws, so a returned array is
            // never empty.
            if (dt != null && dt.Rows.Count > 0)
            {
                List<string> ListDeptIds = new List<string>();
                foreach (DataRow item in dt.Rows)
                {
                    ListDeptIds.Add(item["F_DEPT_ID"].ToString());
                }
                return ListDeptIds.ToArray();
            }
            else
            {

                throw new OrgOptException(OrgOptException.HAS_NO_DATA_PERMISSION,
                                        DataContextManager.SessionContext.UserName
                                     );
            }


        }
        /// <summary>
        /// 获取本地文件路径
        /// </summary>
        /// <returns></returns>
        public string getFileSrc(string fileSrc)
        {
            // Prefers FileStorage/DataFiles/Temp under the application base directory. If that
            // folder is missing, it falls back to data/valrelio-default/FileStorage/DataFiles/Temp
            // three levels above the base directory. No folder is created. fileSrc is combined as
            // given, and a rooted fileSrc makes Path.Combine return it unchanged.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileStorage", "DataFiles", "Temp");
            if (!Directory.Exists(path))
            {
                string parentPath = string.Empty;
                try
                {
                    parentPath = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Parent.Parent.FullName;
                }
                catch (Exception)
                {
                    // An exception from walking three parents up, such as on a base directory that
                    // is too shallow, is rethrown unchanged.
                    throw;
                }
                path = Path.Combine(parentPath, "data", "valrelio-default", "FileStorage", "DataFiles", "Temp");
            }
            string tempFile = Path.Combine(path, fileSrc);

            return tempFile;

        }

    }
}
