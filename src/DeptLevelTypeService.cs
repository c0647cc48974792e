/*
 * Forwards department level operations to IDeptLevelTypeService: listing, creating, updating,
 * single and batch deletion, and switching levels between enabled and stopped. The service comes
 * from getService through the EntityServiceAdapter given to ActionBase, and each method returns
 * the service's result unchanged.
 */
using System;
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
    /// 部门级别服务
    /// </summary>
   public class DeptLevelTypeService:ActionBase
    {
       public DeptLevelTypeService()
           : base(new EntityServiceAdapter<IDeptLevelTypeService>())
        {

        }

        /// <summary>
        /// 获取部门级别数组
        /// </summary>
        /// <returns></returns>
        public DeptLevelType[] GetDeptLevelTypes()
        {
            // Unlike the business type and view type lists, levels come from the service's
            // GetAllLevels rather than from a criteria query.
            return this.getService<IDeptLevelTypeService>().GetAllLevels();
        }

        /// <summary>
        ///  创建部门级别
        /// </summary>
        /// <param name="levelType"></param>
        /// <returns></returns>
        public long CreatLevelType(DeptLevelType levelType)
        {
            return this.getService<IDeptLevelTypeService>().CreateDeptLevelType(levelType);
        }


        /// <summary>
        ///  更新部门级别
        /// </summary>
        /// <param name="levelType"></param>
        /// <returns></returns>
        public long UpdateLevelType(DeptLevelType levelType)
        {
            return this.getService<IDeptLevelTypeService>().UpdateDeptLevelType(levelType);
        }

        /// <summary>
        /// 删除部门级别
        /// </summary>
        /// <param name="key"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public string DelLevelType(string key, bool flag)
        {
            // long.Parse rejects null, non-numeric or out-of-range keys with an exception before
            // the service call; the flag is passed through as given.
            return this.getService<IDeptLevelTypeService>().DelDelLevelType(long.Parse(key), flag);
        }

        /// <summary>
        /// 批量删除部门级别
        /// </summary>
        /// <param name="levelids"></param>
        /// <returns></returns>
        public string DelLevelTypes(long[] levelids)
        {
            return this.getService<IDeptLevelTypeService>().DelDelLevelTypes(levelids);
        }

        /// <summary>
        /// 状态启用或者停用
        /// </summary>
        /// <param name="levelIds"></param>
        /// <param name="stopeFlag">true 停用 false启用</param>
        /// <returns></returns>
        public int ChangeLevelState(long[] levelIds, bool stopeFlag)
        {
            // The whole id array goes to the service in one call, and the int the service returns
            // for the batch is passed back unchanged.
            return this.getService<IDeptLevelTypeService>().ChangeLevelState(levelIds, stopeFlag);
        }
    }
}
