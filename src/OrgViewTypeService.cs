/*
 * Forwards view type operations to IViewTypeService: listing all view types, creating, updating,
 * and deleting one or several. Each call goes through getService with the EntityServiceAdapter
 * passed to ActionBase, and results come back from the service unchanged.
 */
using System;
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

namespace VALRELIO.Org.Action
{
    /// <summary>
    /// ViewType
    /// </summary>
    public class OrgViewTypeService:ActionBase
    {
        public OrgViewTypeService()
            : base(new EntityServiceAdapter<IViewTypeService>())
        {

        }

        /// <summary>
        /// 获取所有问域类型数组
        /// </summary>
        /// <returns></returns>
        public ViewType[] GetOrgViewTypes()
        {
            // An empty Criteria applies no filter, so the array holds every view type the service
            // returns.
            var viewTypeList = this.getService<IViewTypeService>().GetEntityList(new Criteria()).ToArray();
            return viewTypeList;
        }

        /// <summary>
        /// 创建问域类型
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public long CreatViewType(ViewType viewType)
        {
            return this.getService<IViewTypeService>().CreateViewType(viewType);
        }

        /// <summary>
        /// 修改问域类型
        /// </summary>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public long UpdateViewType(ViewType viewType)
        {
            return this.getService<IViewTypeService>().UpdateViewType(viewType);
        }

        /// <summary>
        /// 删除问域类型
        /// </summary>
        /// <param name="key"></param>
        /// <param name="delFlag"></param>
        /// <returns></returns>
        public string DelViewType(string key, bool delFlag)
        {
            // The string key is converted with long.Parse first, so null, non-numeric or
            // out-of-range text throws before the service sees the request; delFlag is handed on
            // as given.
            var result= this.getService<IViewTypeService>().DelViewType(long.Parse(key), delFlag);
            return result;
        }

        /// <summary>
        /// 批量删除问域类型
        /// </summary>
        /// <param name="viewIds"></param>
        /// <returns></returns>
        public string DelViewTypes(long[] viewIds)
        {
           // The id array is passed as one batch, and the service's string result is returned as
           // is.
           var result= this.getService<IViewTypeService>().DelViewTypes(viewIds);
           return result;
        }
    }
}
