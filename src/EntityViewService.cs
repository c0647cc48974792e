/*
 * Builds editor descriptions for the properties of a persistent entity from the runtime metadata,
 * producing one ComEntityView per property with its name, alias, length, basic type, optional
 * minimum and visibility. Enum-typed properties also receive their option list through
 * getComvalueArray. The class passes null as its service adapter and reads only
 * MetadataHelper.Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using VALRELIO.Org.Biz;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Service;
using VALRELIO.Runtime.Biz.Query;
using System.Linq.Expressions;
using VALRELIO.Runtime.Common;
using VALRELIO.Runtime.Metadata.Model.Entity;
using VALRELIO.Runtime.Metadata.Model.Enums;
namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 实体值集
    /// </summary>
    public class EntityViewService : ActionBase
    {
        public EntityViewService()
            : base(null)
        {

        }
        /// <summary>
        /// 根据实体类名称获取实体对应的编辑控件集合
        /// </summary>
        /// <param name="typeFullName">实体类全称</param>
        /// <returns>实体对应的编辑控件集合</returns>
        public ComEntityView[] getEntityByFullName(string typeFullName)
        {
            List<ComEntityView> comEntityViewArray = new List<ComEntityView>();
            // typeFullName must name a persistent entity known to the metadata, and each returned
            // property is treated as a PersistentPropertyInfo so its Length can fill max.
            var entityAllProeprty = MetadataHelper.Instance.GetPersistentEntityInfo(typeFullName).GetAllProperties();
            foreach (var property in entityAllProeprty)
            {
                ComEntityView comEntityView = new ComEntityView();
                comEntityView.name = property.Name;
                var preProeprty = property as PersistentPropertyInfo;
                comEntityView.max = preProeprty.Length;
                comEntityView.type = property.DataType.BasicType.ToString();
                if (property.IsKey)
                {
                    // Key properties start hidden, but this runs before the ExtData loop, so a
                    // PropretyVisable entry can still make them visible again.
                    comEntityView.isVisable = false;
                }
                if (comEntityView.type.Equals("VALRELIOEnum"))
                {
                    comEntityView.comvalue = getComvalueArray(property.DataType.BasicRuntimeTypeName);
                }
                comEntityView.text = property.Alias.ToString();
                var extData = property.ExtData;
                foreach (var item in extData)
                {
                    if (item.Key == "MinValue")
                    {
                        // int.Parse throws on a non-numeric MinValue; for example an entry value
                        // "5" sets min to 5.
                        comEntityView.min = int.Parse(item.Value);
                    }
                    if (item.Key == "PropretyVisable")
                    {
                        comEntityView.isVisable = bool.Parse(item.Value);
                    }
                }
                comEntityViewArray.Add(comEntityView);
            }
            return comEntityViewArray.ToArray();
        }

        /// <summary>
        /// Turns an enum's metadata items into option pairs in item order, with the item alias as
        /// key and the item name as value.
        /// </summary>
        private Comvalue[] getComvalueArray(string typeFullName)
        {
            List<Comvalue> comvalues = new List<Comvalue>();
            var enumPropertyConllection = MetadataHelper.Instance.GetEnumInfo(typeFullName).Items;
            foreach (var item in enumPropertyConllection)
            {
                Comvalue comvalue = new Comvalue();
                comvalue.key=item.Alias.ToString();
                comvalue.value = item.Name;
                comvalues.Add(comvalue);
            }
            return comvalues.ToArray();
        }

    }
}
