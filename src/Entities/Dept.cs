/*
 * Entity classes for the organisation tree, with each class mapped to a table and each property to
 * a column through data-annotation attributes. Dept is the central row. It links to its parent by
 * id, records its depth, and points by id to one row each of ViewType, DeptLevelType, DeptBizType
 * and TexClassify, whose key columns carry the same names as its own. DeptQuery extends Dept and
 * ObjectDept wraps it, for query results and for splitting.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace VALRELIO.Org.Entities
{
    /// <summary>
    /// 部门类型
    /// </summary>
    public enum DeptType
    {
        /// <summary>
        /// These explicit numbers are what F_DEPT_TYPE holds, so renumbering or reordering the
        /// members would change the meaning of rows already stored.
        /// </summary>
        部门 = 0,
        单位 = 1,
        /// <summary>
        /// CommonOrgObject.ObjectType numbers differently: there 0 is a user and 1 a department, so
        /// the two codes are not interchangeable.
        /// </summary>
        岗位 = 2
    }

    /// <summary>
    /// 部门
    /// </summary>
    [Table("T_ORG_DEPT")]
    public class Dept
    {
        /// <summary>
        /// Other rows refer to a department through this value, for example ParentNodeId here,
        /// UserRel.DeptId and TrustOrgQuery.DeptId.
        /// </summary>
        [Key, Column("F_DEPT_ID"), Display(Name = "部门ID")]
        public long DeptId { get; set; }

        [Column("F_CODE"), StringLength(50), Display(Name = "部门编码")]
        public string Code { get; set; }

        [Column("F_NAME"), StringLength(100), Display(Name = "部门名称")]
        public string Name { get; set; }

        /// <summary>
        /// 父部门ID，0为根
        /// </summary>
        [Column("F_PARENT_ID"), Display(Name = "上级部门")]
        public long ParentNodeId { get; set; }

        /// <summary>
        /// 节点层级，0为根
        /// </summary>
        [Column("F_NODE_LEVEL"), Display(Name = "层级")]
        public int NodeLevel { get; set; }

        /// <summary>
        /// Departments, units and posts share this class and table, and this field is what tells a
        /// post row from a department or unit row.
        /// </summary>
        [Column("F_DEPT_TYPE"), Display(Name = "部门类型")]
        public DeptType DeptType { get; set; }

        /// <summary>
        /// Dummy departments are marked by this flag rather than by DeptType. Several IDeptService
        /// queries take an incDummyDept argument next to it.
        /// </summary>
        [Column("F_IS_DUMMY"), Display(Name = "虚拟部门")]
        public bool IsDummy { get; set; }

        /// <summary>
        /// Holds a ViewType.ViewTypeId as a plain long with no navigation property, so the view
        /// type's name has to be looked up separately.
        /// </summary>
        [Column("F_VIEW_TYPE_ID"), Display(Name = "视图类型")]
        public long ViewTypeId { get; set; }

        /// <summary>
        /// Holds a DeptLevelType.LevelTypeId; that row can be stopped through its IsStop flag while
        /// departments still point to it.
        /// </summary>
        [Column("F_LEVEL_TYPE_ID"), Display(Name = "管理层级")]
        public long LevelTypeId { get; set; }

        /// <summary>
        /// Holds a DeptBizType.BizTypeId.
        /// </summary>
        [Column("F_BIZ_TYPE_ID"), Display(Name = "业务分工")]
        public long BizTypeId { get; set; }

        /// <summary>
        /// Holds a TexClassify.TexClassifyId.
        /// </summary>
        [Column("F_TEX_CLASSIFY_ID"), Display(Name = "纳税人分类")]
        public long TexClassifyId { get; set; }

        /// <summary>
        /// Range allows only 1 and above, so the default 0 of a new instance fails validation until
        /// an order is set.
        /// </summary>
        [Column("F_ORDER"), Range(1, int.MaxValue), Display(Name = "排序")]
        public int Order { get; set; }

        /// <summary>
        /// 加锁用户，0为未加锁
        /// </summary>
        [Column("F_LOCK_USER"), Browsable(false), Display(Name = "加锁用户")]
        public long LockUser { get; set; }
    }

    /// <summary>
    /// 部门查询结果，IsMap 表示映射到此处的部门
    /// </summary>
    public class DeptQuery : Dept
    {
        /// <summary>
        /// Filled only from a query that returns an F_IS_MAP column; Dept itself has no such
        /// property.
        /// </summary>
        [Column("F_IS_MAP")]
        public bool IsMap { get; set; }
    }

    /// <summary>
    /// 拆分出的部门及移入的人员关系
    /// </summary>
    public class ObjectDept
    {
        public Dept Dept { get; set; }
        /// <summary>
        /// These are UserRel keys (UserRelId), not user ids: they name the existing relations to
        /// move into Dept.
        /// </summary>
        public long[] UserRelIds { get; set; }
    }

    /// <summary>
    /// 部门业务类型
    /// </summary>
    [Table("T_ORG_DEPT_BIZ_TYPE")]
    public class DeptBizType
    {
        /// <summary>
        /// Key that Dept.BizTypeId refers to.
        /// </summary>
        [Key, Column("F_BIZ_TYPE_ID")]
        public long BizTypeId { get; set; }

        [Column("F_CODE"), StringLength(50)]
        public string Code { get; set; }

        [Column("F_NAME"), StringLength(100)]
        public string Name { get; set; }
    }

    /// <summary>
    /// 部门级别
    /// </summary>
    [Table("T_ORG_DEPT_LEVEL_TYPE")]
    public class DeptLevelType
    {
        /// <summary>
        /// Key that Dept.LevelTypeId refers to.
        /// </summary>
        [Key, Column("F_LEVEL_TYPE_ID")]
        public long LevelTypeId { get; set; }

        [Column("F_CODE"), StringLength(50)]
        public string Code { get; set; }

        [Column("F_NAME"), StringLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// 是否停用
        /// </summary>
        [Column("F_IS_STOP")]
        public bool IsStop { get; set; }
    }

    /// <summary>
    /// 视图类型
    /// </summary>
    [Table("T_ORG_VIEW_TYPE")]
    public class ViewType
    {
        /// <summary>
        /// Key that Dept.ViewTypeId refers to; several IDeptService methods take a view type as a
        /// string instead.
        /// </summary>
        [Key, Column("F_VIEW_TYPE_ID")]
        public long ViewTypeId { get; set; }

        [Column("F_CODE"), StringLength(50)]
        public string Code { get; set; }

        [Column("F_NAME"), StringLength(100)]
        public string Name { get; set; }
    }

    /// <summary>
    /// 纳税人分类
    /// </summary>
    [Table("T_ORG_TEX_CLASSIFY")]
    public class TexClassify
    {
        /// <summary>
        /// Key that Dept.TexClassifyId refers to.
        /// </summary>
        [Key, Column("F_TEX_CLASSIFY_ID")]
        public long TexClassifyId { get; set; }

        [Column("F_CODE"), StringLength(50)]
        public string Code { get; set; }

        [Column("F_NAME"), StringLength(100)]
        public string Name { get; set; }
    }
}
