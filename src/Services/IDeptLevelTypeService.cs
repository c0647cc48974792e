using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 部门级别服务
    /// </summary>
    public interface IDeptLevelTypeService : IEntityService<DeptLevelType>
    {
        DeptLevelType[] GetAllLevels();

        long CreateDeptLevelType(DeptLevelType levelType);

        long UpdateDeptLevelType(DeptLevelType levelType);

        /// <summary>
        /// 删除；被部门使用且 flag 为 false 时不删除，返回说明
        /// </summary>
        string DelDelLevelType(long levelTypeId, bool flag);

        /// <summary>
        /// 删除未被使用的，返回未删除的名称
        /// </summary>
        string DelDelLevelTypes(long[] levelTypeIds);

        /// <summary>
        /// 停用（true）或启用，返回更改的行数
        /// </summary>
        int ChangeLevelState(long[] levelIds, bool stopeFlag);
    }
}
