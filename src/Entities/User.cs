/*
 * Users and their place in the organisation. User holds identity and credentials. UserRel links a
 * user to a department, and optionally to a post, with flags for main department and leader.
 * QueryUser widens a relation with the user's and department's names for listing. UserIdentity
 * records certificate device types under the same UserId, and RoleAttr is a loose attribute and
 * value pair.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VALRELIO.Org.Entities
{
    /// <summary>
    /// 用户
    /// </summary>
    [Table("T_ORG_USER")]
    public class User
    {
        [Key, Column("F_USER_ID")]
        public long UserId { get; set; }

        [Column("F_CODE"), StringLength(50), Display(Name = "用户编码")]
        public string Code { get; set; }

        [Column("F_NAME"), StringLength(100), Display(Name = "用户名称")]
        public string Name { get; set; }

        [Column("F_PASSWORD"), StringLength(100)]
        public string PassWord { get; set; }

        [Column("F_IMAGE_SRC"), StringLength(500)]
        public string UserImageSrc { get; set; }
    }

    /// <summary>
    /// 用户与部门（岗位）的关系
    /// </summary>
    [Table("T_ORG_USER_REL")]
    public class UserRel
    {
        [Key, Column("F_USER_REL_ID")]
        public long UserRelId { get; set; }

        /// <summary>
        /// UserRel has its own key apart from UserId, so one user can hold several relations, one
        /// per department, with IsMainRel marking the main one.
        /// </summary>
        [Column("F_USER_ID")]
        public long UserId { get; set; }

        [Column("F_DEPT_ID")]
        public long DeptId { get; set; }

        /// <summary>
        /// 岗位ID，0为无
        /// </summary>
        [Column("F_POST_ID")]
        public long PostId { get; set; }

        /// <summary>
        /// IUserRelService.SetUserRelMainDept and ChangeUsersMainDept set this flag, addressing
        /// relations by UserRelId.
        /// </summary>
        [Column("F_IS_MAIN_REL")]
        public bool IsMainRel { get; set; }

        [Column("F_IS_LEADER")]
        public bool IsLeader { get; set; }

        [Column("F_ORDER")]
        public int Order { get; set; }

        /// <summary>
        /// 状态，0为有效
        /// </summary>
        [Column("F_STATE")]
        public int State { get; set; }

        /// <summary>
        /// User and Dept have no [Column], so they are not columns of T_ORG_USER_REL and stay null
        /// unless set after loading.
        /// </summary>
        public User User { get; set; }

        public Dept Dept { get; set; }
    }

    /// <summary>
    /// 人员关系查询结果：关系、用户编码和名称、部门名称
    /// </summary>
    public class QueryUser : UserRel
    {
        /// <summary>
        /// These names come from the joined user and department rows, so a list can show them
        /// without loading User or Dept objects.
        /// </summary>
        [Column("F_USER_CODE")]
        public string UserCode { get; set; }

        [Column("F_USER_NAME")]
        public string UserName { get; set; }

        [Column("F_DEPT_NAME")]
        public string DeptName { get; set; }
    }

    /// <summary>
    /// 用户身份（证书设备）
    /// </summary>
    [Table("T_ORG_USER_IDENTITY")]
    public class UserIdentity
    {
        /// <summary>
        /// The key is the UserId itself, so a user has at most one identity row.
        /// </summary>
        [Key, Column("F_USER_ID")]
        public long UserId { get; set; }

        [Column("F_SIGN_CERT_DEVICE_TYPE")]
        public string SignCertDeviceType { get; set; }

        [Column("F_ENC_CERT_DEVICE_TYPE")]
        public string EncCertDeviceType { get; set; }

        /// <summary>
        /// The two readable device type names have no [Column], so they are not stored and must be
        /// filled in after the row is read.
        /// </summary>
        public string SignCertDeviceTypeName { get; set; }

        public string EncCertDeviceTypeName { get; set; }
    }

    /// <summary>
    /// 属性与值
    /// </summary>
    public class RoleAttr
    {
        public string Attr { get; set; }
        public string Value { get; set; }
    }
}
