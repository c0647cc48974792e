/*
 * Exposes create, read, update and delete operations on department business types by forwarding
 * each call to the IDeptBizTypeService returned by getService. The service comes through the
 * EntityServiceAdapter handed to ActionBase in the constructor. No method adds checks or state of
 * its own, and results and exceptions from the service pass straight back to the caller.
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
    /// 部门业务类型服务
    /// </summary>
    public class DeptBizTypeService : ActionBase
    {
        public DeptBizTypeService()
            : base(new EntityServiceAdapter<IDeptBizTypeService>())
        {

        }

        /// <summary>
        /// 获取部门业务类型数组
        /// </summary>
        /// <returns></returns>
        public DeptBizType[] GetDeptBizTypes()
        {
            // An empty Criteria places no filter, so every business type the service returns is
            // listed, copied into an array for the caller.
            var bizTypeList = this.getService<IDeptBizTypeService>().GetEntityList(new Criteria()).ToArray();
            return bizTypeList;
        }

        /// <summary>
        /// 创建部门业务类型
        /// </summary>
        /// <param name="bizType"></param>
        /// <returns></returns>
        public long CreatBizType(DeptBizType bizType)
        {
            return this.getService<IDeptBizTypeService>().CreateDeptBizType(bizType);
        }

        /// <summary>
        /// 更新部门业务类型
        /// </summary>
        /// <param name="bizType"></param>
        /// <returns></returns>
        public long UpdateBizType(DeptBizType bizType)
        {
            return this.getService<IDeptBizTypeService>().UpdateDeptBizType(bizType);
        }

        /// <summary>
        /// 删除部门业务类型
        /// </summary>
        /// <param name="key"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public string DelBizType(string key, bool flag)
        {
            // The key arrives as text; long.Parse throws FormatException for non-numeric text,
            // OverflowException outside the long range and ArgumentNullException for null, all
            // before the service is reached.
            return this.getService<IDeptBizTypeService>().DelDeptBizType(long.Parse(key), flag);
        }

        /// <summary>
        /// 批量删除部门业务类型
        /// </summary>
        /// <param name="biztypeIds"></param>
        /// <returns></returns>
        public string DelBizTypes(long[] biztypeIds)
        {
            return this.getService<IDeptBizTypeService>().DelDeptBizTypes(biztypeIds);
        }
    }
}
