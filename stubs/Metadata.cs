// Stand-in for the runtime's metadata service (VALRELIO.Runtime.Metadata): entity and enum
// descriptions read by reflection from the classes and their data annotations.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using VALRELIO.Runtime.Metadata;
using VALRELIO.Runtime.Metadata.Model.Enums;

namespace VALRELIO.Runtime.Metadata
{
    /// <summary>
    /// 属性的数据类型
    /// </summary>
    public class DataTypeInfo
    {
        /// <summary>
        /// VALRELIOEnum for an enum, else the CLR type name
        /// </summary>
        public string BasicType { get; set; }
        public string BasicRuntimeTypeName { get; set; }
    }
}

namespace VALRELIO.Runtime.Metadata.Model.Entity
{
    public class PersistentPropertyInfo
    {
        public string Name { get; set; }
        public bool IsKey { get; set; }
        public int Length { get; set; }
        public string Alias { get; set; }
        public DataTypeInfo DataType { get; set; }
        public Dictionary<string, string> ExtData { get; set; }
    }

    public class PersistentEntityInfo
    {
        public PersistentPropertyInfo[] Properties { get; set; }

        public PersistentPropertyInfo[] GetAllProperties()
        {
            return Properties;
        }
    }

    public class MetadataHelper
    {
        public static readonly MetadataHelper Instance = new MetadataHelper();

        /// <summary>
        /// 实体的持久化属性（带 [Column] 的属性）
        /// </summary>
        public PersistentEntityInfo GetPersistentEntityInfo(string fullName)
        {
            return new PersistentEntityInfo
            {
                Properties = FindType(fullName).GetProperties().Where(p => p.IsDefined(typeof(ColumnAttribute))).Select(p =>
                {
                    Type type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    Dictionary<string, string> extData = new Dictionary<string, string>();
                    RangeAttribute range = p.GetCustomAttribute<RangeAttribute>();
                    if (range != null)
                    {
                        extData["MinValue"] = range.Minimum.ToString();
                    }
                    BrowsableAttribute browsable = p.GetCustomAttribute<BrowsableAttribute>();
                    if (browsable != null)
                    {
                        extData["PropretyVisable"] = browsable.Browsable.ToString();
                    }
                    StringLengthAttribute length = p.GetCustomAttribute<StringLengthAttribute>();
                    return new PersistentPropertyInfo
                    {
                        Name = p.Name,
                        IsKey = p.IsDefined(typeof(KeyAttribute)),
                        Length = length == null ? 0 : length.MaximumLength,
                        Alias = Alias(p),
                        DataType = new DataTypeInfo { BasicType = type.IsEnum ? "VALRELIOEnum" : type.Name, BasicRuntimeTypeName = type.FullName },
                        ExtData = extData
                    };
                }).ToArray()
            };
        }

        public EnumInfo GetEnumInfo(string fullName)
        {
            return new EnumInfo
            {
                Items = FindType(fullName).GetFields(BindingFlags.Public | BindingFlags.Static)
                    .Select(f => new EnumItemInfo { Name = f.Name, Alias = Alias(f) }).ToArray()
            };
        }

        private static string Alias(MemberInfo member)
        {
            DisplayAttribute display = member.GetCustomAttribute<DisplayAttribute>();
            return display == null || display.Name == null ? member.Name : display.Name;
        }

        private static Type FindType(string fullName)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            if (type == null)
            {
                throw new ArgumentException("Unknown type: " + fullName);
            }
            return type;
        }
    }
}

namespace VALRELIO.Runtime.Metadata.Model.Enums
{
    public class EnumItemInfo
    {
        public string Name { get; set; }
        public string Alias { get; set; }
    }

    public class EnumInfo
    {
        public EnumItemInfo[] Items { get; set; }
    }
}
