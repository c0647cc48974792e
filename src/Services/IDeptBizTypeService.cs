using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 部门业务类型服务
    /// </summary>
    public interface IDeptBizTypeService : IEntityService<DeptBizType>
    {
        long CreateDeptBizType(DeptBizType bizType);

        long UpdateDeptBizType(DeptBizType bizType);

        /// <summary>
        /// 删除；被部门使用且 flag 为 false 时不删除，返回说明
        /// </summary>
        string DelDeptBizType(long bizTypeId, bool flag);

        /// <summary>
        /// 删除未被使用的，返回未删除的名称
        /// </summary>
        string DelDeptBizTypes(long[] bizTypeIds);
    }
}
