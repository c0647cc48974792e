// Stand-in for the runtime's service layer (VALRELIO.Runtime.Biz.Service): the service factory
// and the entity service base that maps entities by their [Table], [Column] and [Key] attributes.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.DataService;

namespace VALRELIO.Runtime.Biz.Service
{
    public interface IStronglyTypedService
    {
        string DataSourceName { get; }
    }

    public interface IEntityService<T> : IStronglyTypedService
    {
        IList<T> GetEntityList(Criteria criteria);
    }

    /// <summary>
    /// 服务工厂：接口所在程序集中唯一实现该接口的类，只创建一次
    /// </summary>
    public static class ServiceFactory
    {
        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        public static T GetService<T>()
        {
            return (T)services.GetOrAdd(typeof(T), type =>
            {
                Type[] found = type.Assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsInterface && type.IsAssignableFrom(t)).ToArray();
                if (found.Length != 1)
                {
                    throw new InvalidOperationException(found.Length + " implementations of " + type.FullName);
                }
                return Activator.CreateInstance(found[0]);
            });
        }
    }

    /// <summary>
    /// 实体服务基类
    /// </summary>
    public class EntityService<T> : IEntityService<T> where T : new()
    {
        public string DataSourceName
        {
            get { return "valrelio-default"; }
        }

        public IList<T> GetEntityList(Criteria criteria)
        {
            return Query<T>("SELECT * FROM " + typeof(T).GetCustomAttribute<TableAttribute>().Name);
        }

        /// <summary>
        /// 执行查询，按列名（[Column]）填充实体
        /// </summary>
        protected List<E> Query<E>(string sql, params object[] values) where E : new()
        {
            DataTable table = GSqlDataAccess.SelectDataSet(DataSourceName, sql, values).Tables[0];
            List<E> result = new List<E>();
            foreach (DataRow row in table.Rows)
            {
                E entity = new E();
                foreach (PropertyInfo property in typeof(E).GetProperties())
                {
                    ColumnAttribute column = property.GetCustomAttribute<ColumnAttribute>();
                    if (column != null && table.Columns.Contains(column.Name) && row[column.Name] != DBNull.Value)
                    {
                        property.SetValue(entity, ToType(row[column.Name], property.PropertyType));
                    }
                }
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// 分页查询：pageIndex 从1开始，isCount 时统计总数，否则总数为0
        /// </summary>
        protected PagedList<E> QueryPage<E>(string sql, int pageIndex, int pageSize, bool isCount, params object[] values) where E : new()
        {
            int total = isCount ? (int)Scalar("SELECT COUNT(*) FROM (" + sql + ")", values) : 0;
            List<E> rows = Query<E>(sql + " LIMIT @p" + values.Length + " OFFSET @p" + (values.Length + 1),
                values.Concat(new object[] { pageSize, (pageIndex - 1) * pageSize }).ToArray());
            return new PagedList<E>(rows, total, pageSize, pageIndex);
        }

        /// <summary>
        /// 插入实体，设置并返回新主键
        /// </summary>
        protected long Insert<E>(E entity)
        {
            PropertyInfo key = typeof(E).GetProperties().Single(p => p.IsDefined(typeof(KeyAttribute)));
            PropertyInfo[] columns = Columns<E>().Where(p => p != key).ToArray();
            string sql = "INSERT INTO " + typeof(E).GetCustomAttribute<TableAttribute>().Name + " ("
                + string.Join(",", columns.Select(p => p.GetCustomAttribute<ColumnAttribute>().Name)) + ") VALUES ("
                + string.Join(",", columns.Select((p, i) => "@p" + i)) + "); SELECT last_insert_rowid()";
            long id = Convert.ToInt64(GSqlDataAccess.ExecuteScalar(DataSourceName, sql, columns.Select(p => p.GetValue(entity)).ToArray()));
            key.SetValue(entity, ToType(id, key.PropertyType));
            return id;
        }

        /// <summary>
        /// 按主键更新实体，返回更新行数
        /// </summary>
        protected int Update<E>(E entity)
        {
            PropertyInfo key = typeof(E).GetProperties().Single(p => p.IsDefined(typeof(KeyAttribute)));
            PropertyInfo[] columns = Columns<E>().Where(p => p != key).ToArray();
            string sql = "UPDATE " + typeof(E).GetCustomAttribute<TableAttribute>().Name + " SET "
                + string.Join(",", columns.Select((p, i) => p.GetCustomAttribute<ColumnAttribute>().Name + "=@p" + i))
                + " WHERE " + key.GetCustomAttribute<ColumnAttribute>().Name + "=@p" + columns.Length;
            return GSqlDataAccess.ExecuteNonQuery(DataSourceName, sql, columns.Select(p => p.GetValue(entity)).Concat(new[] { key.GetValue(entity) }).ToArray());
        }

        /// <summary>
        /// 执行查询，返回第一行第一列的整数值
        /// </summary>
        protected long Scalar(string sql, params object[] values)
        {
            return Convert.ToInt64(GSqlDataAccess.ExecuteScalar(DataSourceName, sql, values));
        }

        protected int Execute(string sql, params object[] values)
        {
            return GSqlDataAccess.ExecuteNonQuery(DataSourceName, sql, values);
        }

        private static IEnumerable<PropertyInfo> Columns<E>()
        {
            return typeof(E).GetProperties().Where(p => p.IsDefined(typeof(ColumnAttribute)));
        }

        private static object ToType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value));
            }
            return Convert.ChangeType(value, type);
        }
    }
}
