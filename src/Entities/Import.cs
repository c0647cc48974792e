/*
 * Staging types for importing an organisation from a file. OrgUnit is one line of the file, and
 * ImportDept and ImportUser are rows of two staging tables whose State goes from 0 to 1 once
 * saved. ImportTaskData has no table of its own; its columns cover both staging tables, so results
 * from either fit it. Staged users carry only a department full name, with no department id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VALRELIO.Org.Entities
{
    /// <summary>
    /// 导入部门，State 0 待保存 1 已保存
    /// </summary>
    [Table("T_ORG_IMPORT_DEPT")]
    public class ImportDept
    {
        [Key, Column("F_ID")]
        public long Id { get; set; }

        [Column("F_NAME")]
        public string Name { get; set; }

        [Column("F_PARENT_NAME")]
        public string ParentName { get; set; }

        /// <summary>
        /// The parent is kept both as a name and as an id; IImportTaskService.GetChildImportDept
        /// likewise takes both a parent name and an id.
        /// </summary>
        [Column("F_PARENT_ID")]
        public long ParentId { get; set; }

        /// <summary>
        /// ImportUser and OrgUnit refer to a department only through a full-name string, so this
        /// text, not Id, is what such a reference can match.
        /// </summary>
        [Column("F_FULL_NAME")]
        public string FullName { get; set; }

        /// <summary>
        /// GetImportDeptData and GetImportUserData take this number as their state argument.
        /// </summary>
        [Column("F_STATE")]
        public int State { get; set; }

        [Column("F_MESSAGE")]
        public string Message { get; set; }
    }

    /// <summary>
    /// 导入用户，State 0 待保存 1 已保存
    /// </summary>
    [Table("T_ORG_IMPORT_USER")]
    public class ImportUser
    {
        [Key, Column("F_ID")]
        public long Id { get; set; }

        [Column("F_CODE")]
        public string Code { get; set; }

        [Column("F_NAME")]
        public string Name { get; set; }

        [Column("F_DEPT_FULL_NAME")]
        public string DeptFullName { get; set; }

        [Column("F_STATE")]
        public int State { get; set; }

        [Column("F_MESSAGE")]
        public string Message { get; set; }
    }

    /// <summary>
    /// 导入结果行
    /// </summary>
    public class ImportTaskData
    {
        /// <summary>
        /// ImportDept has no F_CODE column, so a department row gets a Code only if the query
        /// supplies one.
        /// </summary>
        [Column("F_ID")]
        public long Id { get; set; }

        [Column("F_CODE")]
        public string Code { get; set; }

        [Column("F_NAME")]
        public string Name { get; set; }

        [Column("F_FULL_NAME")]
        public string FullName { get; set; }

        [Column("F_STATE")]
        public int State { get; set; }

        [Column("F_MESSAGE")]
        public string Message { get; set; }
    }

    /// <summary>
    /// 导入文件中的一行
    /// </summary>
    public class OrgUnit
    {
        /// <summary>
        /// A single line names a department by full name and a user by code and name, and none of
        /// these properties carries a column mapping.
        /// </summary>
        public string DeptFullName { get; set; }
        public string UserCode { get; set; }
        public string UserName { get; set; }
    }
}
