/*
 * Moves organization data through two staging tables. AddImportTast parses the CSV into
 * T_ORG_IMPORT_USER and the path-keyed T_ORG_IMPORT_DEPT. CheckUserImportData marks rows that
 * cannot be saved. SaveImportOrg then creates or updates real departments and users from rows in
 * state 0, setting state 1 as each is done. ExportOrg fills the same tables from an existing
 * subtree. Departments are matched by their slash-separated full path: ImportDeptId for staged
 * rows and DeptId for real ones, each adding missing levels on the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 组织人员数据导入。文件为 UTF-8 的 CSV，首行为表头，列依次为部门全称（各级以“/”分隔）、用户编码、用户名称
    /// </summary>
    public class ImportTaskBizComp : EntityService<ImportUser>, IImportTaskService
    {
        /// <summary>
        /// F_DEPT_FULL_NAME is renamed F_FULL_NAME so user rows fill ImportTaskData under the same
        /// column name as staged department rows, which are read with SELECT *.
        /// </summary>
        private const string UserRows = "SELECT F_ID, F_CODE, F_NAME, F_DEPT_FULL_NAME AS F_FULL_NAME, F_STATE, F_MESSAGE FROM T_ORG_IMPORT_USER";

        private static OrgUnit[] ReadFile(string fillPath)
        {
            // The header line and blank lines are skipped; cells are split on every comma, with no
            // quoting.
            return File.ReadAllLines(fillPath, Encoding.UTF8).Skip(1).Where(line => line.Trim().Length > 0).Select(line =>
            {
                // Three empty cells are appended so short rows still have indexes 0 to 2:
                // "Org/Sales,u01" gives user name "". Cells beyond the third are ignored.
                string[] cells = line.Split(',').Select(cell => cell.Trim()).Concat(new[] { "", "", "" }).ToArray();
                return new OrgUnit { DeptFullName = cells[0], UserCode = cells[1], UserName = cells[2] };
            }).ToArray();
        }

        /// <summary>
        /// 导入部门表中该全称的行，不存在时连同各级上级一起添加
        /// </summary>
        private long ImportDeptId(string fullName)
        {
            // An exact full-path match is reused, so each path is staged once.
            ImportDept dept = Query<ImportDept>("SELECT * FROM T_ORG_IMPORT_DEPT WHERE F_FULL_NAME = @p0", fullName).FirstOrDefault();
            if (dept != null)
            {
                return dept.Id;
            }
            // For "Org/Sales/East", the name is East, the parent name is Sales, and the recursive
            // call stages "Org/Sales", which in turn stages "Org" with no parent.
            int split = fullName.LastIndexOf('/');
            dept = new ImportDept { FullName = fullName, Name = fullName.Substring(split + 1) };
            if (split > 0)
            {
                dept.ParentName = fullName.Substring(0, split).Split('/').Last();
                dept.ParentId = ImportDeptId(fullName.Substring(0, split));
            }
            // Parents are inserted by the recursive call before this row; the returned key is the
            // new row's ID.
            return Insert(dept);
        }

        /// <summary>
        /// 按全称逐级找到同名部门，缺少的新建，返回最末一级的部门ID
        /// </summary>
        private long DeptId(string fullName, ref int created)
        {
            IDeptService depts = ServiceFactory.GetService<IDeptService>();
            long parentId = 0;
            // Walks the path from the top: for "Org/Sales" it finds Org under parent 0, then Sales
            // under Org's ID, adding each missing one with AddChildDept and counting it in
            // created.
            foreach (string name in fullName.Split('/'))
            {
                // A null result is treated as no department of that name under the current parent.
                object id = GSqlDataAccess.ExecuteScalar(DataSourceName, "SELECT F_DEPT_ID FROM T_ORG_DEPT WHERE F_PARENT_ID = @p0 AND F_NAME = @p1", parentId, name);
                if (id == null)
                {
                    created++;
                    id = depts.AddChildDept(new Dept { Name = name, ParentNodeId = parentId }).DeptId;
                }
                parentId = Convert.ToInt64(id);
            }
            return parentId;
        }

        public int AddImportTast(string fillPath, string expType, int importFlag)
        {
            OrgUnit[] units = ReadFile(fillPath);
            // Flag 1 clears both staging tables first; any other value appends to what is already
            // staged.
            if (importFlag == 1)
            {
                DelImportData();
            }
            foreach (OrgUnit unit in units)
            {
                // Rows without a department path are staged as users only.
                if (unit.DeptFullName.Length > 0)
                {
                    ImportDeptId(unit.DeptFullName);
                }
                Insert(new ImportUser { Code = unit.UserCode, Name = unit.UserName, DeptFullName = unit.DeptFullName });
            }
            // The count is of parsed rows, with blank lines excluded.
            return units.Length;
        }

        public string CheckUserImportData()
        {
            // Messages are reset for unsaved rows. Each check then fills only rows still without a
            // message, so a row keeps the first problem found: empty code or name, then duplicate
            // code, then a path missing from the staged departments. The duplicate test counts
            // every staged row, saved ones included.
            Execute("UPDATE T_ORG_IMPORT_USER SET F_MESSAGE = NULL WHERE F_STATE = 0;"
                + " UPDATE T_ORG_IMPORT_USER SET F_MESSAGE = '编码或名称为空' WHERE F_STATE = 0 AND (IFNULL(F_CODE, '') = '' OR IFNULL(F_NAME, '') = '');"
                + " UPDATE T_ORG_IMPORT_USER SET F_MESSAGE = '编码重复' WHERE F_STATE = 0 AND F_MESSAGE IS NULL"
                + " AND F_CODE IN (SELECT F_CODE FROM T_ORG_IMPORT_USER GROUP BY F_CODE HAVING COUNT(*) > 1);"
                + " UPDATE T_ORG_IMPORT_USER SET F_MESSAGE = '部门不存在' WHERE F_STATE = 0 AND F_MESSAGE IS NULL"
                + " AND F_DEPT_FULL_NAME NOT IN (SELECT F_FULL_NAME FROM T_ORG_IMPORT_DEPT)");
            // Flagged rows come back as "code name: message" joined by full-width semicolons, or
            // as an empty string when none are flagged.
            return string.Join("；", Query<ImportUser>("SELECT * FROM T_ORG_IMPORT_USER WHERE F_MESSAGE IS NOT NULL ORDER BY F_ID")
                .Select(user => user.Code + " " + user.Name + ": " + user.Message));
        }

        public int DelImportData()
        {
            return Execute("DELETE FROM T_ORG_IMPORT_USER; DELETE FROM T_ORG_IMPORT_DEPT");
        }

        public ImportTaskData[] GetImportUserData(int state)
        {
            return Query<ImportTaskData>(UserRows + " WHERE F_STATE = @p0 ORDER BY F_ID", state).ToArray();
        }

        public ImportTaskData[] GetImportDeptData(int state)
        {
            return Query<ImportTaskData>("SELECT * FROM T_ORG_IMPORT_DEPT WHERE F_STATE = @p0 ORDER BY F_ID", state).ToArray();
        }

        public int CreateImportDept(ImportDept importDept)
        {
            return (int)Insert(importDept);
        }

        public int CreateImportUser(ImportUser importUser)
        {
            return (int)Insert(importUser);
        }

        public ImportDept[] GetRootImportDept()
        {
            return Query<ImportDept>("SELECT * FROM T_ORG_IMPORT_DEPT WHERE F_PARENT_ID = 0 ORDER BY F_ID").ToArray();
        }

        public ImportDept[] GetChildImportDept(string parentName, long deptid)
        {
            return Query<ImportDept>("SELECT * FROM T_ORG_IMPORT_DEPT WHERE F_PARENT_NAME = @p0 AND F_PARENT_ID = @p1 ORDER BY F_ID", parentName, deptid).ToArray();
        }

        public PagedList<ImportUser> GetAllImportUserPage(string strKey, int pageSize, int pageIndex, bool isCount)
        {
            return QueryPage<ImportUser>("SELECT u.* FROM T_ORG_IMPORT_USER u WHERE 1 = 1" + OrgUtils.KeyFilter("u", "@p0") + " ORDER BY u.F_ID", pageIndex, pageSize, isCount, strKey);
        }

        public PagedList<ImportUser> GetImportUserByDeptFullNamePage(string deptFullName, int pageSize, int pageIndex, bool isCount)
        {
            return QueryPage<ImportUser>("SELECT * FROM T_ORG_IMPORT_USER WHERE F_DEPT_FULL_NAME = @p0 ORDER BY F_ID", pageIndex, pageSize, isCount, deptFullName);
        }

        public int DelImportDeptById(long id)
        {
            return Execute("DELETE FROM T_ORG_IMPORT_DEPT WHERE F_ID = @p0", id);
        }

        public int DelImportUserById(long id)
        {
            return Execute("DELETE FROM T_ORG_IMPORT_USER WHERE F_ID = @p0", id);
        }

        public int DelImportDept()
        {
            return Execute("DELETE FROM T_ORG_IMPORT_DEPT");
        }

        public int DelImportUser()
        {
            return Execute("DELETE FROM T_ORG_IMPORT_USER");
        }

        /// <summary>
        /// Each non-null argument is staged, and the result counts them (0 to 2).
        /// </summary>
        public int CreateTempOrgData(ImportDept importDept, ImportUser importUser)
        {
            int count = 0;
            if (importDept != null)
            {
                CreateImportDept(importDept);
                count++;
            }
            if (importUser != null)
            {
                CreateImportUser(importUser);
                count++;
            }
            return count;
        }

        public string SaveImportOrg(int userFlag)
        {
            int depts = 0, created = 0, updated = 0, skipped = 0;
            // Shorter paths come first, so Org is created before Org/Sales. The depts counter also
            // counts departments created in the user loop below.
            foreach (ImportDept dept in Query<ImportDept>("SELECT * FROM T_ORG_IMPORT_DEPT WHERE F_STATE = 0 ORDER BY LENGTH(F_FULL_NAME)"))
            {
                DeptId(dept.FullName, ref depts);
                Execute("UPDATE T_ORG_IMPORT_DEPT SET F_STATE = 1 WHERE F_ID = @p0", dept.Id);
            }
            IUserService users = ServiceFactory.GetService<IUserService>();
            foreach (ImportUser row in Query<ImportUser>("SELECT * FROM T_ORG_IMPORT_USER WHERE F_STATE = 0 ORDER BY F_ID"))
            {
                User user = string.IsNullOrEmpty(row.Code) ? null : users.GetUserByCode(row.Code);
                // A row is skipped when its code, name or path is empty, when a check left a
                // message, or when the code already belongs to a user and userFlag is not 1.
                // Skipped rows stay in state 0, so a later save retries them.
                if (string.IsNullOrEmpty(row.Code) || string.IsNullOrEmpty(row.Name) || string.IsNullOrEmpty(row.DeptFullName) || !string.IsNullOrEmpty(row.Message) || (user != null && userFlag != 1))
                {
                    skipped++;
                    continue;
                }
                long deptId = DeptId(row.DeptFullName, ref depts);
                if (user == null)
                {
                    // A new user gets a main relation in the resolved department through
                    // IUserRelService.
                    ServiceFactory.GetService<IUserRelService>().AddUserRel(new UserRel { User = new User { Code = row.Code, Name = row.Name }, DeptId = deptId }, 1);
                    created++;
                }
                else
                {
                    // An existing user is renamed and its main relation moved to the department;
                    // its other relations stay.
                    Execute("UPDATE T_ORG_USER SET F_NAME = @p1 WHERE F_USER_ID = @p0; UPDATE T_ORG_USER_REL SET F_DEPT_ID = @p2 WHERE F_USER_ID = @p0 AND F_IS_MAIN_REL = 1",
                        user.UserId, row.Name, deptId);
                    updated++;
                }
                Execute("UPDATE T_ORG_IMPORT_USER SET F_STATE = 1 WHERE F_ID = @p0", row.Id);
            }
            return "新建部门" + depts + "个，新建人员" + created + "个，更新人员" + updated + "个，未保存人员" + skipped + "个";
        }

        public void ExportOrg(long deptid)
        {
            // Staging is cleared first, so an export replaces any pending import.
            DelImportData();
            // Departments come from the subtree of deptid, including deptid itself, top level
            // first, so parents are staged before their children.
            foreach (DeptQuery dept in Query<DeptQuery>("SELECT d.* FROM T_ORG_DEPT d JOIN T_ORG_DEPT_REL r ON r.F_DEPT_ID = d.F_DEPT_ID WHERE r.F_PARENT_ID = @p0"
                + " ORDER BY d.F_NODE_LEVEL, d.F_ORDER", deptid))
            {
                // Full paths start at the tree root, not at deptid: ancestor names in level order,
                // e.g. Org/Sales/East.
                string fullName = string.Join("/", Query<Dept>("SELECT d.* FROM T_ORG_DEPT d JOIN T_ORG_DEPT_REL r ON r.F_PARENT_ID = d.F_DEPT_ID WHERE r.F_DEPT_ID = @p0"
                    + " ORDER BY d.F_NODE_LEVEL", dept.DeptId).Select(d => d.Name));
                ImportDeptId(fullName);
                // Only users whose main relation is in this department are staged, in relation
                // order.
                Execute("INSERT INTO T_ORG_IMPORT_USER (F_CODE, F_NAME, F_DEPT_FULL_NAME) SELECT u.F_CODE, u.F_NAME, @p1 FROM T_ORG_USER u JOIN T_ORG_USER_REL r"
                    + " ON r.F_USER_ID = u.F_USER_ID AND r.F_IS_MAIN_REL = 1 WHERE r.F_DEPT_ID = @p0 ORDER BY r.F_ORDER", dept.DeptId, fullName);
            }
        }

        public OrgUnit[] ImportUserExtraData(string fillPath, string expType)
        {
            // Parses the file without staging anything.
            return ReadFile(fillPath);
        }
    }
}
