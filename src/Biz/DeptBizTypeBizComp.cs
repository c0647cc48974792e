/*
 * Creates, updates and deletes department business types, with deletion going through the in-use
 * rules of DeptTypeBizComp.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 部门业务类型服务
    /// </summary>
    public class DeptBizTypeBizComp : DeptTypeBizComp<DeptBizType>, IDeptBizTypeService
    {
        public long CreateDeptBizType(DeptBizType bizType)
        {
            return Insert(bizType);
        }

        public long UpdateDeptBizType(DeptBizType bizType)
        {
            return Update(bizType);
        }

        public string DelDeptBizType(long bizTypeId, bool flag)
        {
            return DeleteType(bizTypeId, flag, "业务类型");
        }

        /// <summary>
        /// Returns the comma-joined names of types kept because departments still use them; an
        /// empty string means every listed type was deleted.
        /// </summary>
        public string DelDeptBizTypes(long[] bizTypeIds)
        {
            return string.Join(",", DeleteUnusedTypes(bizTypeIds));
        }
    }
}
