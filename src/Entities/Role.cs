/*
 * Role model. Roles sit in a tree of RoleGroup rows linked by ParentId, and each Role points to
 * its group by RoleGroupId. A role's direct members are a mixed list of users, departments and
 * posts, each carried as a CommonOrgObject. RoleConditions bundles the level and business types
 * defined in Dept.cs.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VALRELIO.Org.Entities
{
    /// <summary>
    /// 角色组，ParentId 为0时是根
    /// </summary>
    [Table("T_ORG_ROLE_GROUP")]
    public class RoleGroup
    {
        [Key, Column("F_ROLE_GROUP_ID")]
        public long RoleGroupId { get; set; }

        [Column("F_NAME"), StringLength(100)]
        public string Name { get; set; }

        [Column("F_PARENT_ID")]
        public long ParentId { get; set; }
    }

    /// <summary>
    /// 角色
    /// </summary>
    [Table("T_ORG_ROLE")]
    public class Role
    {
        [Key, Column("F_ROLE_ID")]
        public long RoleId { get; set; }

        [Column("F_CODE"), StringLength(50)]
        public string Code { get; set; }

        [Column("F_NAME"), StringLength(100)]
        public string Name { get; set; }

        [Column("F_ROLE_GROUP_ID")]
        public long RoleGroupId { get; set; }

        /// <summary>
        /// 直接成员
        /// </summary>
        public CommonOrgObject[] Members { get; set; }
    }

    /// <summary>
    /// 组织对象：ObjectType 0 用户 1 部门 2 岗位
    /// </summary>
    public class CommonOrgObject
    {
        [Column("F_OBJECT_ID")]
        public long ObjectId { get; set; }

        /// <summary>
        /// 0 user, 1 department, 2 post, unlike DeptType, where 0 is a department and 1 a unit; do
        /// not pass one code for the other.
        /// </summary>
        [Column("F_OBJECT_TYPE")]
        public int ObjectType { get; set; }

        [Column("F_NAME")]
        public string Name { get; set; }
    }

    /// <summary>
    /// 角色条件：未停用的部门级别和部门业务类型
    /// </summary>
    public class RoleConditions
    {
        /// <summary>
        /// Both arrays reuse the lookup entity types, so each element carries its Code and Name,
        /// and level types also carry IsStop.
        /// </summary>
        public DeptLevelType[] LevelTypes { get; set; }
        public DeptBizType[] BizTypes { get; set; }
    }
}
