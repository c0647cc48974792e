using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 视图类型服务
    /// </summary>
    public interface IViewTypeService : IEntityService<ViewType>
    {
        long CreateViewType(ViewType viewType);

        long UpdateViewType(ViewType viewType);

        /// <summary>
        /// 删除；被部门使用且 delFlag 为 false 时不删除，返回说明
        /// </summary>
        string DelViewType(long viewTypeId, bool delFlag);

        /// <summary>
        /// 删除未被使用的，返回未删除的名称
        /// </summary>
        string DelViewTypes(long[] viewTypeIds);
    }
}
