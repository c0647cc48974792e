/*
 * Department controller that passes IDeptService operations through to the web UI. Writes are
 * guarded by the department-scope checks inherited from ActionBase. The constructor binds an
 * entity adapter for IDeptService and tags the request context, so every getService call resolves
 * to that service. Add, update, remove, move, copy and reparent actions call CheckDeptPremission
 * before delegating; the other operations delegate with no scope check. GetDeptByDeptId filters
 * reads by permission, and the permission-item methods merge grants into visibility sets using
 * T_ORG_DEPT_REL parent lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.WebUI.Controllers;
using VALRELIO.Runtime.Common.Logging;
using VALRELIO.Runtime.Common.Context;

using VALRELIO.Runtime.Biz.Service;




using VALRELIO.Runtime.DataService;

using System.Data;

namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 组织机构
    /// </summary>
    public class DeptService : ActionBase
    {
        /// <summary>
        /// Shared by all instances. It writes INFO trace entries for department changes.
        /// </summary>
        static IGTPLog logger = VALRELIOLogManager.GetLogger<DeptService>();

        /// <summary>
        /// 部门查询权限
        /// </summary>
        public const string AuthitemDeptQueryCode = "VALRELIO.Org.DeptBizComp.Query";
        /// <summary>
        /// 部门修改权限
        /// </summary>
        public const string AuthitemDeptUpdateCode = "VALRELIO.Org.DeptBizComp.UpdateDept";
        /// <summary>
        /// 用户信息查询权限
        /// </summary>
        public const string AuthitemUserQueryCode = "VALRELIO.Org.UserBizForm.Query";
        /// <summary>
        /// 用户信息修改权限
        /// </summary>
        public const string AuthitemUserUpdateCode = "VALRELIO.Org.UserBizForm.UpdateUser";

        /// <summary>
        /// Every construction sets BizComponentName on the current request context, before any
        /// action runs on this instance.
        /// </summary>
        public DeptService()
            : base(new EntityServiceAdapter<IDeptService>())
        {
            DataContextManager.RequestContext.BizComponentName = "VALRELIO.Org.DeptBizComp";
        }

        /// <summary>
        /// 根据部门ID取得部门信息，无编辑和查看权限时返回DeptId为-1的部门
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public Dept GetDeptByDeptId(long deptId)
        {
            // The department is hidden only when neither the update scope nor the query scope
            // covers it. In that case callers receive a placeholder with DeptId -1 rather than
            // null or an exception. The query check runs only when the update check fails, and
            // each check reads the grants from AuthOptService again.
            if (!IsHaveDeptPremission(deptId.ToString(), AuthitemDeptUpdateCode) && !IsHaveDeptPremission(deptId.ToString(), AuthitemDeptQueryCode))
            {
                return new Dept { DeptId = -1 };
            }
            // The lookup itself runs only after a permission check succeeds.
            return getService<IDeptService>().GetDeptByDeptId(deptId);
        }

        /// <summary>
        /// 取得直接子部门
        /// </summary>
        /// <param name="parentDeptid"></param>
        /// <param name="incDummyDept"></param>
        /// <param name="includePost">是否查询其下虚拟岗位（人员岗位）</param>
        /// <returns></returns>
        public Dept[] GetChildDepts(long parentDeptid, bool incDummyDept, bool includePost)
        {
            // No permission filter is applied, and the fourth service argument is fixed to false.
            return this.getService<IDeptService>().GetChildDepts(parentDeptid, incDummyDept, includePost, false);
        }


        /// <summary>
        /// 新增子部门
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public Dept AddChildDept(Dept entity)
        {
            // The log line is written before the permission check, so refused attempts are logged
            // too. A null entity throws here.
            logger.WriteTraceLog(LogLevel.INFO, "新建子部门：" + entity.Name);
            // Scope is checked on the parent node, not on the entity being added.
            CheckDeptPremission(entity.ParentNodeId.ToString());

            // Reached only when the parent is in update scope or the user's scope is unlimited.
            return this.getService<IDeptService>().AddChildDept(entity);
        }
        /// <summary>
        /// 修改部门
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public Dept UpdateChildDept(Dept entity)
        {
            // As in AddChildDept, the log entry precedes the check.
            logger.WriteTraceLog(LogLevel.INFO, "修改了部门：" + entity.Name);
            // Only the department being changed is checked; its parent is not.
            CheckDeptPremission(entity.DeptId.ToString());
            return this.getService<IDeptService>().UpdateChildDept(entity);
        }

        /// <summary>
        /// 根据ID删除部门时，指示包含的所有人员账号是否同时删除
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="IsDeleteUser"></param>
        /// <returns></returns>
        public string RemoveDept(long deptId, bool IsDeleteUser)
        {
            logger.WriteTraceLog(LogLevel.INFO, "删除了部门：" + deptId);
            CheckDeptPremission(deptId.ToString());
            // The service result is returned in its string form.
            return this.getService<IDeptService>().RemoveChildDept(deptId, IsDeleteUser).ToString();
        }

        /// <summary>
        /// 加锁
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="lockUser"></param>
        /// <returns></returns>
        public string LockOn(long deptId, string lockUser)
        {
            // lockUser arrives as text and is parsed to long, so non-numeric text throws
            // FormatException. Locking applies no scope check.
            return this.getService<IDeptService>().LockOn(deptId, long.Parse(lockUser)).ToString();
        }

        /// <summary>
        /// 解锁
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="lockUser"></param>
        /// <returns></returns>
        public string DoUnlock(long deptId, long lockUser)
        {
            // Unlike LockOn, the lock user already arrives as a long, and the service result is
            // returned as a string.
            return this.getService<IDeptService>().Unlock(deptId, lockUser).ToString();
        }


        /// <summary>
        /// 根据ID拖拽部门条目时使用
        /// </summary>
        /// <param name="SourceEntityId"></param>
        /// <param name="TargetEntityId"></param>
        /// <returns></returns>
        public string MovePriorTo(long SourceEntityId, long TargetEntityId)
        {
            // Only the dragged source department is checked; the target passes unchecked.
            CheckDeptPremission(SourceEntityId.ToString());
            return this.getService<IDeptService>().MovePriorTo(SourceEntityId, TargetEntityId).ToString();
        }



        /// <summary>
        /// 根据单位ID获取部门
        /// </summary>
        /// <param name="orgUnitId"></param>
        /// <returns></returns>
        public Dept GetdeptByOrgId(long orgUnitId)
        {
            // Delegates directly with no scope check.
            return this.getService<IDeptService>().GetdeptByOrgId(orgUnitId);
        }



        /// <summary>
        /// 根据单位ID和视图类型获取部门
        /// </summary>
        /// <param name="viewType"></param>
        /// <param name="incDummyDept"></param>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public Dept[] GetDeptsByOrgViewType(string viewType, bool incDummyDept, string strKey)
        {
            // Also reached from GetDeptsByNodeLevel for any level argument other than "-1" or "0".
            return this.getService<IDeptService>().GetDeptsByOrgViewType(viewType, incDummyDept, strKey);
        }


        /// <summary>
        /// 获取所有部门
        /// </summary>
        /// <returns></returns>
        public Dept[] GetAllDepts()
        {
            // Returns every department without any scope filtering.
            return this.getService<IDeptService>().GetAllDepts();
        }

        /// <summary>
        /// 根据关键字查询
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="incDummyDept"></param>
        /// <returns></returns>
        public Dept[] GetDeptsByStr(string strKey, bool incDummyDept, string viewTypeId)
        {
            // Passes the key, dummy flag and view type unchanged to the service.
            return this.getService<IDeptService>().GetDeptsByStr(strKey, incDummyDept, viewTypeId);
        }

        /// <summary>
        /// 根据节点级别获取单位结构
        /// </summary>
        /// <param name="args"></param>
        /// <param name="incDummyDept"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public Dept[] GetDeptsByNodeLevel(string args, bool incDummyDept, string str)
        {
            // "-1" and "0" both request level 0 from the service. Any other value is treated as an
            // org view type and routed to GetDeptsByOrgViewType. A null args throws
            // NullReferenceException.
            if (args.Equals("-1") || args.Equals("0"))
            {
                return this.getService<IDeptService>().GetDeptsByNodeLevel(0, incDummyDept, str);
            }
            else
            {
                return GetDeptsByOrgViewType(args, incDummyDept, str);
            }
        }


        /// <summary>
        /// 新建根部门
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public Dept CreateDeptRoot(Dept entity)
        {
            logger.WriteTraceLog(LogLevel.INFO, "新增了根部门：" + entity.Name);
            // Creating a root requires unlimited update scope. Any limited grant is refused,
            // however many departments it covers.
            CommonAuthItem commonAuthItem = GetUserPermissonItems(DeptService.AuthitemDeptUpdateCode);
            if (commonAuthItem.IsLimited)
            {
                throw new OrgOptException(OrgOptException.HAS_NO_DATA_PERMISSION,
                                                    DataContextManager.SessionContext.UserName
                                                );
            }
            // Reached only when the update grant is unlimited.
            return this.getService<IDeptService>().CreateDeptRoot(entity);
        }
        /// <summary>
        /// 加载所有部门(用于配置授权页面选择部)
        /// </summary>
        /// <param name="viewtype"></param>
        /// <param name="strkey"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="isCount"></param>
        /// <param name="incDummyDept"></param>
        /// <param name="includePost">是否查询其下虚拟岗位（人员岗位）</param>
        /// <returns></returns>
        public IWebUIPager GetAllDeptsPage(string viewtype, string strkey, int pageIndex, int pageSize, bool isCount, bool incDummyDept, bool includePost)
        {
            // Paging and filter arguments pass through unchanged.
            var fileData = this.getService<IDeptService>().GetAllDeptsPage(viewtype, strkey, pageIndex, pageSize, isCount, incDummyDept, includePost);

            // GetPager, inherited from the base controller, wraps the service result for the UI.
            return GetPager(fileData);
        }


        /// <summary>
        /// 根据视图获取根部门
        /// </summary>
        /// <param name="orgViewType"></param>
        /// <param name="strKey"></param>
        /// <returns></returns>
        public Dept[] GetRootDepts(string orgViewType, string strKey)
        {
            // Delegates directly; no permission filter is applied to the roots.
            return this.getService<IDeptService>().GetRootDepts(orgViewType, strKey);
        }


        /// <summary>
        /// 根据视图获取根部门
        /// </summary>
        /// <param name="orgTypeId"></param>
        /// <param name="strKey"></param>
        /// <param name="includeMapOrg"></param>
        /// <returns></returns>
        public DeptQuery[] GetRootDeptList(long orgTypeId, string strKey, bool includeMapOrg)
        {
            // Passes includeMapOrg through unchanged.
            return this.getService<IDeptService>().GetRootDeptList(orgTypeId, strKey, includeMapOrg);
        }


        /// <summary>
        /// 更改父部门
        /// </summary>
        /// <param name="deptId"></param>
        /// <param name="newParentId"></param>
        /// <returns></returns>
        public int ChangeParentDept(long deptId, long newParentId)
        {
            logger.WriteTraceLog(LogLevel.INFO, "更改了父部门：" + deptId);
            // Both the moved department and its new parent must be in update scope. The first
            // failing check throws before the service is called.
            CheckDeptPremission(deptId.ToString());
            CheckDeptPremission(newParentId.ToString());
            return this.getService<IDeptService>().ChangeParentDept(deptId, newParentId);
        }

        /// <summary>
        /// 根据部门得到虚拟单位列表
        /// </summary>
        /// <param name="deptId"></param>
        /// <returns></returns>
        public DeptQuery[] GetUnitDeptsByDeptId(long deptId)
        {
            // Delegates directly with no scope check.
            return this.getService<IDeptService>().GetUnitDeptsByDeptId(deptId);
        }


        /// <summary>
        /// 建立部门之间的映射--与源部门的节点路径做点乘
        /// </summary>
        /// <param name="sourceDeptId"></param>
        /// <param name="targetDeptId"></param>
        /// <param name="mapingFlag"></param>
        /// <returns></returns>
        public int CreateDeptMaping(long sourceDeptId, long targetDeptId, int mapingFlag)
        {
            // Mapping applies no scope check on either the source or the target department.
            return this.getService<IDeptService>().CreateDeptMaping(sourceDeptId, targetDeptId, mapingFlag);


        }

        /// <summary>
        /// 取消部门之间的映射
        /// </summary>
        /// <param name="deptIds"></param>
        /// <returns></returns>
        public int DeleteDeptMapingsByDeptIds(long[] deptIds)
        {
            // The service's integer result is returned unchanged.
            var i = this.getService<IDeptService>().DeleteDeptMapingsByDeptIds(deptIds);

            return i;
        }

        /// <summary>
        /// 部门复制
        /// </summary>
        /// <param name="sourceDeptId"></param>
        /// <param name="newParnetNodeId"></param>
        /// <param name="newDept"></param>
        /// <param name="InCludeChild"></param>
        /// <param name="isCopyUser"></param>
        /// <param name="isCreateMap"></param>
        /// <returns></returns>
        public long CopyDepts(long sourceDeptId, long newParnetNodeId, Dept newDept
            , bool InCludeChild, bool isCopyUser, bool isCreateMap)
        {
            /*检查源操作*/
            CheckDeptPremission(sourceDeptId.ToString());
            // Only the source is checked; newParnetNodeId reaches the service without a scope
            // check.
            return this.getService<IDeptService>().CopyDepts(sourceDeptId, newParnetNodeId, newDept, InCludeChild
                    , isCopyUser, isCreateMap);
        }

        /// <summary>
        /// 部门合并(不包括人员的合并，人员合并由部门合并后再处理)
        /// </summary>
        /// <param name="deptIds"></param>
        /// <returns></returns>
        public Dept GetDeptBeforeMerger(long[] deptIds)
        {
            // Delegates directly, with no scope check on the listed departments.
            return this.getService<IDeptService>().GetDeptBeforeMerger(deptIds);
        }

        /// <summary>
        /// 部门包含父部门和子部门合并和人员合并
        /// </summary>
        /// <param name="dept"></param>
        /// <param name="deptIds"></param>
        /// <returns></returns>
        public Dept DeptsMerger(Dept dept, long[] deptIds)
        {
            // Delegates directly; neither dept nor deptIds is checked against the user's scope.
            return this.getService<IDeptService>().DeptsMerger(dept, deptIds);
        }

        /// <summary>
        /// 部门拆分
        /// </summary>
        /// <param name="objdepts"></param>
        /// <returns></returns>
        public int DeptSplit(ObjectDept[] objdepts)
        {
            // Passes the split descriptions to the service without a scope check.
            return this.getService<IDeptService>().DeptSplit(objdepts);
        }
        /// <summary>
        /// 获得编辑授权
        /// </summary>
        /// <returns></returns>
        public CommonAuthItem GetUserAuthItems()
        {
            // Returns the raw update-permission scope, without the visibility sets added by
            // GetOrgPermissonItems.
            return this.GetUserPermissonItems(AuthitemDeptUpdateCode);
        }
        /// <summary>
        /// 通过层级获取查询的部门
        /// </summary>
        /// <param name="strCode"></param>
        /// <param name="type">0=所属管理层级，1=所属单位类型，2=所属业务分工</param>
        /// <param name="strKye"></param>
        /// <returns></returns>
        public CommOrgItem GetQueryDeptsByLevelOrBizType(string strCode, int type, string strKye)
        {
            // type decides which of the first three service arguments receives strCode; the other
            // two get null.
            IDeptService deptService = this.getService<IDeptService>();
            CommOrgItem comOrgItem = new CommOrgItem();
            comOrgItem.ParentDeptIds = new List<long>();
            // A type other than 0, 1 or 2 leaves DeptIds unset, so the parent query is skipped and
            // ParentDeptIds stays empty.
            if (type == 0)
            {
                comOrgItem.DeptIds = deptService.GetQueryDeptsByLevelOrBizType(strCode, null, null, strKye).Select(dept => dept.DeptId).ToList();
            }
            else if (type == 1)
            {
                comOrgItem.DeptIds = deptService.GetQueryDeptsByLevelOrBizType(null, strCode, null, strKye).Select(dept => dept.DeptId).ToList();
            }
            else if (type == 2)
            {
                comOrgItem.DeptIds = deptService.GetQueryDeptsByLevelOrBizType(null, null, strCode, strKye).Select(dept => dept.DeptId).ToList();
            }

            if (comOrgItem.DeptIds != null && comOrgItem.DeptIds.Count > 0)
            {
                // Finds the distinct parents of the matched departments. DeptIds holds longs, so
                // the IN list is numeric. ParentDeptIds was initialized above, so it is non-null
                // even when nothing matches.
                string sql = "SELECT DISTINCT F_PARENT_ID  FROM T_ORG_DEPT_REL where F_DEPT_ID  in(" + string.Join(",", comOrgItem.DeptIds) + ")";
                DataTable dt = GSqlDataAccess.SelectDataSet(deptService.DataSourceName, sql).Tables[0];

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        // Parents are stored as long, unlike the string IDs in CommonAuthItem.
                        comOrgItem.ParentDeptIds.Add(Convert.ToInt64(item["F_PARENT_ID"]));
                    }
                }

            }
            return comOrgItem;
        }

        /// <summary>
        /// 获取编辑权限及查看权限
        /// </summary>
        /// <returns></returns>
        public CommonAuthItem GetOrgPermissonItems()
        {
            // An unlimited edit scope returns at once, leaving IsReadLimited and the visibility
            // sets at their defaults.
            List<string> DepIds = new List<string>();
            CommonAuthItem commonAuthItem = GetUserPermissonItems(AuthitemDeptUpdateCode);
            if (!commonAuthItem.IsLimited)
            {
                return commonAuthItem;//编辑权限没配置
            }

            // Read scope comes from the query permission, and IsReadLimited reports whether that
            // second grant is limited.
            CommonAuthItem commonAuthItem2 = GetUserPermissonItems(AuthitemDeptQueryCode);
            if (!commonAuthItem2.IsLimited)
            {
                commonAuthItem.IsReadLimited = false;//编辑权限同时查看没配置
            }
            else
            {
                commonAuthItem.IsReadLimited = true;
            }


            // DepIds gathers all IDs from both grants, without duplicates. Example: edit DeptIds
            // [3] and query DeptIds [3,7] give DepIds [3,7].
            if (commonAuthItem.DeptIds != null && commonAuthItem.DeptIds.Count > 0)
            {
                DepIds = DepIds.Concat(commonAuthItem.DeptIds).Distinct().ToList();
            }
            if (commonAuthItem.DeptIdOnlyInCludeChilds != null && commonAuthItem.DeptIdOnlyInCludeChilds.Count > 0)
            {
                DepIds = DepIds.Concat(commonAuthItem.DeptIdOnlyInCludeChilds).Distinct().ToList();
            }
            if (commonAuthItem2.DeptIds != null && commonAuthItem2.DeptIds.Count > 0)
            {
                DepIds = DepIds.Concat(commonAuthItem2.DeptIds).Distinct().ToList();
            }
            if (commonAuthItem2.DeptIdOnlyInCludeChilds != null && commonAuthItem2.DeptIdOnlyInCludeChilds.Count > 0)
            {
                DepIds = DepIds.Concat(commonAuthItem2.DeptIdOnlyInCludeChilds).Distinct().ToList();

                // Only the query grant's descendant-only IDs are copied to DeptVisableOnlyChilds;
                // the edit grant's are not.
                foreach (var deptId in commonAuthItem2.DeptIdOnlyInCludeChilds)
                {
                    commonAuthItem.DeptVisableOnlyChilds.Add(deptId);
                }
            }
            if (DepIds.Count > 0)
            {
                // Parents of all gathered departments are added to DeptVisableParentlds as
                // strings. JoinNumericIds drops non-numeric IDs from the IN list.
                string sql = "SELECT DISTINCT F_PARENT_ID  FROM T_ORG_DEPT_REL where F_DEPT_ID  in(" + JoinNumericIds(DepIds) + ")";
                DataTable dt = GSqlDataAccess.SelectDataSet(this.getService<IDeptService>().DataSourceName, sql).Tables[0];

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        commonAuthItem.DeptVisableParentlds.Add(item["F_PARENT_ID"].ToString());
                    }

                }

            }

            return commonAuthItem;
        }


        /// <summary>
        /// 获取页面控件
        /// </summary>
        /// <returns></returns>
        public CommonAuthItem GetOrgCommonPermissonItems(string AuthCode)
        {
            List<string> DepIds = new List<string>();
            // Single-code variant of GetOrgPermissonItems that never returns early; IsReadLimited
            // simply mirrors IsLimited. An unlimited grant has empty ID lists, so it runs no
            // parent query.
            CommonAuthItem commonAuthItem = GetUserPermissonItems(AuthCode);
            if (!commonAuthItem.IsLimited)
            {
                //当前权限没有配置
                commonAuthItem.IsReadLimited = false;
            }
            else
            {
                commonAuthItem.IsReadLimited = true;
            }

            if (commonAuthItem.DeptIds != null && commonAuthItem.DeptIds.Count > 0)
            {
                DepIds = DepIds.Concat(commonAuthItem.DeptIds).Distinct().ToList();
            }
            if (commonAuthItem.DeptIdOnlyInCludeChilds != null && commonAuthItem.DeptIdOnlyInCludeChilds.Count > 0)
            {
                DepIds = DepIds.Concat(commonAuthItem.DeptIdOnlyInCludeChilds).Distinct().ToList();

                // Here the grant's own descendant-only IDs become DeptVisableOnlyChilds, since no
                // second grant is involved.
                foreach (var deptId in commonAuthItem.DeptIdOnlyInCludeChilds)
                {
                    commonAuthItem.DeptVisableOnlyChilds.Add(deptId);
                }
            }


            if (DepIds.Count > 0)
            {
                // Parent lookup as in GetOrgPermissonItems, over this single grant's IDs.
                string sql = "SELECT DISTINCT F_PARENT_ID  FROM T_ORG_DEPT_REL where F_DEPT_ID  in(" + JoinNumericIds(DepIds) + ")";


                DataTable dt = GSqlDataAccess.SelectDataSet(this.getService<IDeptService>().DataSourceName, sql).Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow item in dt.Rows)
                    {
                        commonAuthItem.DeptVisableParentlds.Add(item["F_PARENT_ID"].ToString());
                    }

                }
            }

            return commonAuthItem;
        }


        /// <summary>
        /// 根据岗位类型Id获取子节点
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public DeptQuery[] GetChildPostByPostTypeId(long parentId)
        {
            // The second service argument is fixed at -1.
            return this.getService<IDeptService>().GetChildPostByPostTypeId(parentId, -1);
        }



    }
}
