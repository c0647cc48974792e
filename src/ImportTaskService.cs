/*
 * Exposes organisation import and export operations to the web layer, with each method forwarding
 * to an IImportTaskService obtained through getService from the adapter passed to the base
 * constructor. Methods that take a file path first pass it through getFileSrc, so the service only
 * ever sees the converted path. Paged user queries are wrapped by GetPager into an IWebUIPager.
 * The permission check reads the session context directly and does not consult the service.
 */
using System;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Common.Context;
using VALRELIO.Runtime.WebUI.Controllers;

namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 组织机构人员数据导入任务
    /// </summary>
    public class ImportTaskService : ActionBase
    {
        /// <summary>
        /// 人员数据导入
        /// </summary>
        public ImportTaskService()
            : base(new EntityServiceAdapter<IImportTaskService>())
        {

        }

        /// <summary>
        /// 添加导入组织用户数据任务
        /// </summary>
        /// <returns></returns>
        public int AddImportTast(string fillPath, string ExpType, int importFlag)
        {
            // The caller's path is overwritten with getFileSrc's result before the task is added,
            // so the raw argument never reaches the service.
            fillPath = getFileSrc(fillPath);
            return getService<IImportTaskService>().AddImportTast(fillPath, ExpType, importFlag);
        }

        /// <summary>
        /// 校验导入人员数据
        /// </summary>
        /// <returns></returns>
        public string CheckUserImportData()
        {
            // The service's string is returned unchanged, so any check messages it builds pass
            // straight through.
            return getService<IImportTaskService>().CheckUserImportData();
        }

        /// <summary>
        /// 删除导入数据.
        /// </summary>
        /// <returns></returns>
        public int DelImportData()
        {
            // Departments are deleted first and that count is discarded, so the returned number
            // comes only from DelImportData.
            getService<IImportTaskService>().DelImportDept();
            return getService<IImportTaskService>().DelImportData();
        }

        /// <summary>
        /// 获取导入用户数据结果.
        /// </summary>
        /// <returns></returns>
        public ImportTaskData[] GetImportUserData()
        {
            // The argument is always 0 here, so callers of this method cannot choose a different
            // value.
            return getService<IImportTaskService>().GetImportUserData(0);
        }

        /// <summary>
        /// 获取导入部门数据结果.
        /// </summary>
        /// <returns></returns>
        public ImportTaskData[] GetImportDeptData()
        {
            // As with the user results, 0 is always passed and the caller has no way to change it.
            return getService<IImportTaskService>().GetImportDeptData(0);
        }

        /// <summary>
        /// 创建临时部门.
        /// </summary>
        /// <param name="importDeptArr"></param>
        /// <returns></returns>
        public int CreateImportDept(ImportDept importDeptArr)
        {
            return getService<IImportTaskService>().CreateImportDept(importDeptArr);
        }

        /// <summary>
        /// 创建临时用户.
        /// </summary>
        /// <param name="importUserArr"></param>
        /// <returns></returns>
        public int CreateImportUser(ImportUser importUserArr)
        {
            return getService<IImportTaskService>().CreateImportUser(importUserArr);
        }

        /// <summary>
        /// 获取临时表中部门信息根节点.
        /// </summary>
        /// <returns></returns>
        public ImportDept[] GetRootImportDept()
        {
            return getService<IImportTaskService>().GetRootImportDept();
        }

        /// <summary>
        /// 获取临时表中部门的子节点.
        /// </summary>
        /// <returns></returns>
        public ImportDept[] GetChildImportDept(string parentName, long deptid)
        {
            // Both the parent name and the department id are forwarded, so the service receives
            // both values for the lookup.
            return getService<IImportTaskService>().GetChildImportDept(parentName, deptid);
        }

        /// <summary>
        /// 获取导入用户数据.
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public IWebUIPager GetAllImportUserPage(string strKey, int pageSize, int pageIndex, bool isCount)
        {
            // pageSize, pageIndex and isCount pass through unchanged, and GetPager turns the
            // service result into the pager returned to the web layer.
            return GetPager(getService<IImportTaskService>().GetAllImportUserPage(strKey, pageSize, pageIndex, isCount));
        }

        /// <summary>
        /// 根据部门全称 获取人员.
        /// </summary>
        /// <param name="deptFullName"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="isCount"></param>
        /// <returns></returns>
        public IWebUIPager GetImportUserByDeptFullNamePage(string deptFullName, int pageSize, int pageIndex, bool isCount)
        {
            // This uses the same paging pattern as GetAllImportUserPage but filters by the full
            // department name rather than a search key.
            return GetPager(getService<IImportTaskService>().GetImportUserByDeptFullNamePage(deptFullName, pageSize, pageIndex, isCount));
        }

        /// <summary>
        /// 根据Id删除导入部门.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DelImportDeptById(Int64 id)
        {
            // The id is passed as is, and the service's integer result is returned without any
            // check.
            return getService<IImportTaskService>().DelImportDeptById(id);
        }

        /// <summary>
        /// 根据Id删除导入用户.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DelImportUserById(Int64 id)
        {
            return getService<IImportTaskService>().DelImportUserById(id);
        }

        /// <summary>
        /// 删除部门.
        /// </summary>
        /// <returns></returns>
        public int DelImportDept()
        {
            // Unlike DelImportData, this deletes departments alone and returns that count.
            return getService<IImportTaskService>().DelImportDept();
        }

        /// <summary>
        /// 删除人员.
        /// </summary>
        /// <returns></returns>
        public int DelImportUser()
        {
            // This deletes users alone; DelImportData is the call that also clears departments
            // before the rest of the data.
            return getService<IImportTaskService>().DelImportUser();
        }

        /// <summary>
        /// 创建临时数据.
        /// </summary>
        /// <param name="ImportDeptArr"></param>
        /// <param name="importUserArr"></param>
        /// <returns></returns>
        public int CreateTempOrgData(ImportDept ImportDeptArr, ImportUser importUserArr)
        {
            // One department object and one user object are sent together in a single service
            // call.
            return getService<IImportTaskService>().CreateTempOrgData(ImportDeptArr, importUserArr);
        }

        /// <summary>
        /// 保存组织机构人员调整数据.
        /// </summary>
        /// <returns></returns>
        public string SaveImportOrg(int userFlag)
        {
            // userFlag is forwarded untouched, and the string the service produces is returned.
            return getService<IImportTaskService>().SaveImportOrg(userFlag);
        }

        /// <summary>
        /// 导出组织信息.
        /// </summary>
        /// <param name="deptid"></param>
        public void ExportOrg(long deptid)
        {
            // Nothing is returned, so the caller cannot see the service's outcome from this call.
            getService<IImportTaskService>().ExportOrg(deptid);
        }

        /// <summary>
        /// 当前用户是否有组织数据文件权限
        /// </summary>
        public bool HaveOrgDataFilePremission()
        {
            // The result is true only when the session's UserID equals the string "0", and false
            // for every other user.
            if (DataContextManager.SessionContext.UserID.Equals("0"))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 返回人员额外数据.
        /// </summary>
        /// <param name="fillPath"></param>
        /// <param name="expType"></param>
        /// <returns></returns>
        public OrgUnit[] ImportUserExtraData(string fillPath, string expType)
        {
            // As in AddImportTast, the path is converted by getFileSrc before the service reads
            // it.
            fillPath = getFileSrc(fillPath);
            return getService<IImportTaskService>().ImportUserExtraData(fillPath, expType);
        }
    }
}
