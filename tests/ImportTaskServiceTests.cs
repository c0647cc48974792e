/*
 * Drives ImportTaskService through a full cycle: a CSV in the temp data folder is loaded into
 * staging rows, checked, edited, saved into the org tables, exported back and saved again. The CSV
 * columns are dept full name, user code and user name. Slash-separated dept paths become a staged
 * tree of depts. All state lives in the staging tables of the per-test database, so the steps of
 * the first test depend on running in the order written. The second test covers reading a file
 * without staging it, the clearing calls and the permission check.
 */
using System;
using System.IO;
using System.Linq;
using VALRELIO.Org.Action;
using VALRELIO.Org.Entities;
using Xunit;

namespace VALRELIO.Org.Tests
{
    public class ImportTaskServiceTests : OrgTestBase
    {
        /// <summary>
        /// One service instance serves every step, because the staged data is held in the database
        /// rather than in the object.
        /// </summary>
        private readonly ImportTaskService service = new ImportTaskService();

        /// <summary>
        /// Writes the file where getFileSrc looks and answers its name.
        /// </summary>
        private string File(string rows)
        {
            // The folder sits under the app base directory, where the service resolves the bare
            // file names it is given.
            string folder = Path.Combine(AppContext.BaseDirectory, "FileStorage", "DataFiles", "Temp");
            Directory.CreateDirectory(folder);
            // A GUID file name keeps files from different tests apart, since this folder is shared
            // and not removed by OrgTestBase.
            string name = Guid.NewGuid() + ".csv";
            System.IO.File.WriteAllText(Path.Combine(folder, name), "部门全称,用户编码,用户名称\n" + rows);
            return name;
        }

        [Fact]
        public void FileIsCheckedSavedExportedAndSavedBack()
        {
            string file = File("总部,u1,张三\n总部/财务部,u2,李四\n总部/财务部/会计科,u3,王五\n总部/财务部/会计科,u4,\n总部/人事部,u1,钱七\n");
            // Five data rows give five staged users.
            Assert.Equal(5, service.AddImportTast(file, "csv", 1));
            // The paths 总部, 总部/财务部, 总部/财务部/会计科 and 总部/人事部 stage a single root dept; its children
            // are found by parent name and root id.
            Assert.Equal("总部", service.GetRootImportDept().Single().Name);
            ImportDept finance = service.GetChildImportDept("总部", service.GetRootImportDept()[0].Id).First();
            Assert.Equal("总部/财务部", finance.FullName);
            // Total counts all five rows even though the requested page is smaller.
            Assert.Equal(5, service.GetAllImportUserPage("", 2, 1, true).Total);
            Assert.Equal(2, service.GetImportUserByDeptFullNamePage("总部/财务部/会计科", 10, 1, true).Total);

            // The check lists each problem user joined by '；' in staged order: both rows with code
            // u1 as duplicates, and u4 because its name is empty.
            Assert.Equal("u1 张三: 编码重复；u4 : 编码或名称为空；u1 钱七: 编码重复", service.CheckUserImportData());
            long unnamed = service.GetImportUserData().Single(u => u.Code == "u4").Id;
            Assert.Equal(1, service.DelImportUserById(unnamed));
            // Deleting the unnamed u4 and re-adding it under a new 法务部 dept returns 2.
            Assert.Equal(2, service.CreateTempOrgData(new ImportDept { Name = "法务部", ParentName = "总部", FullName = "总部/法务部" },
                new ImportUser { Code = "u4", Name = "赵六", DeptFullName = "总部/法务部" }));
            service.CreateImportUser(new ImportUser { Code = "u6", Name = "孙八", DeptFullName = "总部/外部" });
            // Renaming the second u1 to u5 removes the duplicate. That leaves only u6, whose dept
            // path 总部/外部 is not staged.
            Sql("UPDATE T_ORG_IMPORT_USER SET F_CODE = 'u5' WHERE F_NAME = '钱七'");
            Assert.Equal("u6 孙八: 部门不存在", service.CheckUserImportData());

            // Saving creates the five depts 总部, 财务部, 会计科, 人事部 and 法务部, and five users. The failing
            // u6 stays staged, while every saved dept row is cleared from staging.
            Assert.Equal("新建部门5个，新建人员5个，更新人员0个，未保存人员1个", service.SaveImportOrg(0));
            Assert.Equal("u6", service.GetImportUserData().Single().Code);
            Assert.Empty(service.GetImportDeptData());
            DeptService depts = new DeptService();
            long root = depts.GetRootDepts("0", "总部").Single().DeptId;
            Assert.Equal("财务部,人事部,法务部", string.Join(",", depts.GetChildDepts(root, true, true).Select(d => d.Name)));
            Assert.Equal("会计科", new UserRelService().GetQuerUserByUserId(new UserService().GetUserByCode("u3").UserId).Single().DeptName);

            // Exporting the saved tree refills staging with its five depts and five users.
            service.ExportOrg(root);
            Assert.Equal(5, service.GetImportUserData().Length);
            Assert.Equal(5, service.GetImportDeptData().Length);
            Sql("UPDATE T_ORG_IMPORT_USER SET F_NAME = '张三丰' WHERE F_CODE = 'u1'");
            // With mode 0, the exported rows, including the renamed u1, save nothing: all five are
            // reported unsaved.
            Assert.Equal("新建部门0个，新建人员0个，更新人员0个，未保存人员5个", service.SaveImportOrg(0));
            Sql("UPDATE T_ORG_IMPORT_USER SET F_STATE = 0");
            // Once F_STATE is 0 on every staged user, mode 1 updates all five. The new name of u1
            // confirms this.
            Assert.Equal("新建部门0个，新建人员0个，更新人员5个，未保存人员0个", service.SaveImportOrg(1));
            Assert.Equal("张三丰", new UserService().GetUserByCode("u1").Name);
        }

        [Fact]
        public void ImportRowsAreClearedAndFilesReadAlone()
        {
            string file = File("总部/财务部,u1,张三\n");
            // ImportUserExtraData only parses the file into rows; nothing is staged, as the empty
            // root list after it shows.
            Assert.Equal("总部/财务部:u1:张三", string.Join(",", service.ImportUserExtraData(file, "csv").Select(u => u.DeptFullName + ":" + u.UserCode + ":" + u.UserName)));
            Assert.Empty(service.GetRootImportDept());
            // A file name absent from the temp folder raises FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => service.AddImportTast("missing.csv", "csv", 1));

            service.AddImportTast(file, "csv", 0);
            // A second load with mode 0 reports one row but adds to the first load, so two staged
            // users are deleted next.
            Assert.Equal(1, service.AddImportTast(file, "csv", 0));
            Assert.Equal(2, service.DelImportUser());
            // Deleting the root 总部 by id removes one dept and leaves 总部/财务部 for DelImportDept to
            // clear.
            Assert.Equal(1, service.DelImportDeptById(service.GetRootImportDept()[0].Id));
            Assert.Equal(1, service.DelImportDept());
            service.AddImportTast(file, "csv", 1);
            Assert.Equal(1, service.DelImportData());
            Assert.True(service.HaveOrgDataFilePremission());
            As("2");
            // User "2" has no entry in stubs.json, so the file permission check fails for that
            // user.
            Assert.False(service.HaveOrgDataFilePremission());
        }
    }
}
