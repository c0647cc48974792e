using System;
using System.Collections.Generic;

namespace VALRELIO.Org.Entities
{
    /// <summary>
    /// 用户在某授权项上的数据权限
    /// </summary>
    public class CommonAuthItem
    {
        /// <summary>
        /// 是否受限（非全部数据授权）
        /// </summary>
        public bool IsLimited { get; set; }

        /// <summary>
        /// 查看是否受限
        /// </summary>
        public bool IsReadLimited { get; set; }

        /// <summary>
        /// 授权的部门
        /// </summary>
        public List<string> DeptIds { get; set; } = new List<string>();

        /// <summary>
        /// 授权其下级的部门
        /// </summary>
        public List<string> DeptIdOnlyInCludeChilds { get; set; } = new List<string>();

        /// <summary>
        /// 只可见其下级的部门
        /// </summary>
        public List<string> DeptVisableOnlyChilds { get; set; } = new List<string>();

        /// <summary>
        /// 授权部门及其上级部门（用于显示树）
        /// </summary>
        public List<string> DeptVisableParentlds { get; set; } = new List<string>();
    }

    /// <summary>
    /// 查询到的部门及其上级部门
    /// </summary>
    public class CommOrgItem
    {
        public List<long> DeptIds { get; set; }
        public List<long> ParentDeptIds { get; set; }
    }

    /// <summary>
    /// 实体属性的编辑控件
    /// </summary>
    public class ComEntityView
    {
        public string name;
        public string text;
        public string type;
        public int max;
        public int min;
        public bool isVisable = true;
        public Comvalue[] comvalue;
    }

    /// <summary>
    /// 枚举项：key 显示名，value 名称
    /// </summary>
    public class Comvalue
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// 当前用户的部门层级（数据权限变量）
    /// </summary>
    public enum CurrentUserLevel
    {
        当前用户所在部门,
        当前用户所在单位,
        当前用户的领导所得单位,
        当前用户的直接领导所得单位
    }

    /// <summary>
    /// 人员权限检查的请求类型：Remove 按人员关系ID，Delete 按人员ID
    /// </summary>
    public enum RequestType
    {
        Remove = 1,
        Delete = 2
    }

    /// <summary>
    /// 组织操作异常
    /// </summary>
    public class OrgOptException : Exception
    {
        /// <summary>
        /// 没有数据权限
        /// </summary>
        public const string HAS_NO_DATA_PERMISSION = "用户[{0}]没有该数据的操作权限";

        public OrgOptException(string code, string userName)
            : base(string.Format(code, userName))
        {
        }
    }
}
