/*
 * Contract for the department tree: reading departments and their children, creating roots and
 * children, moving, re-parenting, copying, merging, splitting and mapping departments. It also
 * locks a department for one editor: LockOn and Unlock take the same user id that Dept.LockUser
 * stores, where 0 means unlocked. Results are Dept, or DeptQuery where the mapped flag IsMap is
 * needed. View types are passed as strings in most methods, although Dept.ViewTypeId is a long.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 部门服务
    /// </summary>
    public interface IDeptService : IStronglyTypedService
    {
        Dept GetDeptByDeptId(long deptId);

        /// <summary>
        /// 直接子部门；includeChild 时为全部下级
        /// </summary>
        Dept[] GetChildDepts(long parentDeptid, bool incDummyDept, bool includePost, bool includeChild);

        Dept CreateDeptRoot(Dept entity);

        Dept AddChildDept(Dept entity);

        Dept UpdateChildDept(Dept entity);

        /// <summary>
        /// 删除部门及其下级，返回删除的部门数
        /// </summary>
        int RemoveChildDept(long deptId, bool isDeleteUser);

        /// <summary>
        /// 加锁；其他用户持有锁时返回 false
        /// </summary>
        bool LockOn(long deptId, long lockUser);

        /// <summary>
        /// Pass the same lockUser that was given to LockOn.
        /// </summary>
        bool Unlock(long deptId, long lockUser);

        /// <summary>
        /// 把源部门移到目标部门之前
        /// </summary>
        int MovePriorTo(long sourceEntityId, long targetEntityId);

        Dept GetdeptByOrgId(long orgUnitId);

        Dept[] GetDeptsByOrgViewType(string viewType, bool incDummyDept, string strKey);

        Dept[] GetAllDepts();

        Dept[] GetDeptsByStr(string strKey, bool incDummyDept, string viewTypeId);

        Dept[] GetDeptsByNodeLevel(int nodeLevel, bool incDummyDept, string strKey);

        /// <summary>
        /// pageIndex comes before pageSize here, while several other services take pageSize first;
        /// check each signature.
        /// </summary>
        PagedList<Dept> GetAllDeptsPage(string viewtype, string strkey, int pageIndex, int pageSize, bool isCount, bool incDummyDept, bool includePost);

        Dept[] GetRootDepts(string orgViewType, string strKey);

        /// <summary>
        /// Takes the view type as a long id, unlike GetRootDepts, which takes a string.
        /// </summary>
        DeptQuery[] GetRootDeptList(long orgTypeId, string strKey, bool includeMapOrg);

        int ChangeParentDept(long deptId, long newParentId);

        /// <summary>
        /// 部门及其上级中的单位，近者在前
        /// </summary>
        DeptQuery[] GetUnitDeptsByDeptId(long deptId);

        int CreateDeptMaping(long sourceDeptId, long targetDeptId, int mapingFlag);

        int DeleteDeptMapingsByDeptIds(long[] deptIds);

        long CopyDepts(long sourceDeptId, long newParnetNodeId, Dept newDept, bool inCludeChild, bool isCopyUser, bool isCreateMap);

        Dept GetDeptBeforeMerger(long[] deptIds);

        Dept DeptsMerger(Dept dept, long[] deptIds);

        /// <summary>
        /// Each ObjectDept pairs a new department with the UserRel ids to move into it.
        /// </summary>
        int DeptSplit(ObjectDept[] objdepts);

        /// <summary>
        /// 按管理层级、纳税人分类或业务分工的编码查询部门
        /// </summary>
        Dept[] GetQueryDeptsByLevelOrBizType(string levelTypeCode, string texClassifyCode, string bizTypeCode, string strKey);

        /// <summary>
        /// Returns DeptQuery, so each post also carries IsMap.
        /// </summary>
        DeptQuery[] GetChildPostByPostTypeId(long parentId, long postTypeId);

        /// <summary>
        /// 视图类型的根部门中尚未信任到该平台的
        /// </summary>
        Dept[] GetTexRootDepts(string orgType, string strkey, long plantformId);
    }
}
