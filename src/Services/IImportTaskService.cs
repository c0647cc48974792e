/*
 * Contract for the import workflow over the staging tables. It reads a file into staging rows,
 * checks staged users, and lists staged rows by State. It adds and deletes staged departments and
 * users, either one by id or all at once, and saves staged data into the organisation. It also
 * exports a department and reads extra user data from a file.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 组织人员数据导入服务
    /// </summary>
    public interface IImportTaskService : IStronglyTypedService
    {
        /// <summary>
        /// 读取导入文件到导入表，返回读到的人员数
        /// </summary>
        int AddImportTast(string fillPath, string expType, int importFlag);

        string CheckUserImportData();

        int DelImportData();

        /// <summary>
        /// state is the staging State value, 0 or 1.
        /// </summary>
        ImportTaskData[] GetImportUserData(int state);

        ImportTaskData[] GetImportDeptData(int state);

        int CreateImportDept(ImportDept importDept);

        int CreateImportUser(ImportUser importUser);

        ImportDept[] GetRootImportDept();

        ImportDept[] GetChildImportDept(string parentName, long deptid);

        PagedList<ImportUser> GetAllImportUserPage(string strKey, int pageSize, int pageIndex, bool isCount);

        PagedList<ImportUser> GetImportUserByDeptFullNamePage(string deptFullName, int pageSize, int pageIndex, bool isCount);

        int DelImportDeptById(long id);

        int DelImportUserById(long id);

        int DelImportDept();

        int DelImportUser();

        int CreateTempOrgData(ImportDept importDept, ImportUser importUser);

        string SaveImportOrg(int userFlag);

        void ExportOrg(long deptid);

        /// <summary>
        /// Returns the lines read as OrgUnit values, whereas AddImportTast returns only a count.
        /// </summary>
        OrgUnit[] ImportUserExtraData(string fillPath, string expType);
    }
}
