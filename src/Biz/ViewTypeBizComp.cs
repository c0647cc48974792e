/*
 * View types built on the shared department-type service; single and bulk deletes go through its
 * DeleteType and DeleteUnusedTypes.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 视图类型服务
    /// </summary>
    public class ViewTypeBizComp : DeptTypeBizComp<ViewType>, IViewTypeService
    {
        public long CreateViewType(ViewType viewType)
        {
            return Insert(viewType);
        }

        public long UpdateViewType(ViewType viewType)
        {
            return Update(viewType);
        }

        public string DelViewType(long viewTypeId, bool delFlag)
        {
            // delFlag and the display label are passed through to DeleteType, whose string result
            // is returned as is.
            return DeleteType(viewTypeId, delFlag, "视图类型");
        }

        public string DelViewTypes(long[] viewTypeIds)
        {
            // Joins the entries DeleteUnusedTypes returns with commas; empty when it returns none.
            return string.Join(",", DeleteUnusedTypes(viewTypeIds));
        }
    }
}
