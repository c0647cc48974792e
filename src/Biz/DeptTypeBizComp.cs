/*
 * Shared deletion rules for the type tables that departments refer to, generic over the entity
 * type T. Table name, key property and key column are read once per T from its Table, Key and
 * Column attributes. The key column name is also the name of the referencing column in T_ORG_DEPT.
 * Subclasses call DeleteType for one ID and DeleteUnusedTypes for a list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 部门所引用的类型（业务类型、级别、视图类型、纳税人分类）的公共删除规则：
    /// 部门表中引用它的列与类型表的主键列同名
    /// </summary>
    public abstract class DeptTypeBizComp<T> : EntityService<T> where T : new()
    {
        /// <summary>
        /// These static fields exist once per closed generic type. A T without Table, with zero or
        /// several Key properties, or with a key lacking Column fails as soon as the type is first
        /// used.
        /// </summary>
        private static readonly string table = typeof(T).GetCustomAttribute<TableAttribute>().Name;
        private static readonly PropertyInfo key = typeof(T).GetProperties().Single(p => p.IsDefined(typeof(KeyAttribute)));
        private static readonly string keyColumn = key.GetCustomAttribute<ColumnAttribute>().Name;

        protected T GetById(long id)
        {
            return Query<T>("SELECT * FROM " + table + " WHERE " + keyColumn + " = @p0", id).FirstOrDefault();
        }

        /// <summary>
        /// 删除一个类型；被部门使用且 flag 为 false 时不删除并说明，flag 为 true 时先清除部门的引用。
        /// 返回删除的行数或说明
        /// </summary>
        protected string DeleteType(long id, bool flag, string typeName)
        {
            // Counts the departments whose column of the same name holds this ID.
            long used = Scalar("SELECT COUNT(*) FROM T_ORG_DEPT WHERE " + keyColumn + " = @p0", id);
            if (used > 0)
            {
                if (!flag)
                {
                    return typeName + "[" + Name(GetById(id)) + "]已被" + used + "个部门使用";
                }
                // With flag true, departments using the type have the column reset to 0 before the
                // type row is deleted.
                Execute("UPDATE T_ORG_DEPT SET " + keyColumn + " = 0 WHERE " + keyColumn + " = @p0", id);
            }
            // The result is the deleted row count as text, so "0" means the ID was not found.
            return Execute("DELETE FROM " + table + " WHERE " + keyColumn + " = @p0", id).ToString();
        }

        /// <summary>
        /// 删除未被部门使用的类型，返回被使用而未删除的类型名称
        /// </summary>
        protected List<string> DeleteUnusedTypes(long[] ids)
        {
            // Names of the listed types still used by some department; these are the ones the
            // delete below leaves in place.
            List<string> used = Query<T>("SELECT * FROM " + table + " WHERE " + keyColumn + " IN (@p0) AND " + keyColumn
                + " IN (SELECT " + keyColumn + " FROM T_ORG_DEPT)", ids).Select(Name).ToList();
            Execute("DELETE FROM " + table + " WHERE " + keyColumn + " IN (@p0) AND " + keyColumn + " NOT IN (SELECT " + keyColumn + " FROM T_ORG_DEPT)", ids);
            return used;
        }

        private static string Name(T entity)
        {
            // T must have a Name property holding a string.
            return (string)typeof(T).GetProperty("Name").GetValue(entity);
        }
    }
}
