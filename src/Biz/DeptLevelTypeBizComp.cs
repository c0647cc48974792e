/*
 * Lists, creates and updates department levels through the entity base, deletes them under
 * DeptTypeBizComp's in-use rules, and sets their stop flag in bulk.
 */
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz.Query;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 部门级别服务
    /// </summary>
    public class DeptLevelTypeBizComp : DeptTypeBizComp<DeptLevelType>, IDeptLevelTypeService
    {
        public DeptLevelType[] GetAllLevels()
        {
            return GetEntityList(new Criteria()).ToArray();
        }

        public long CreateDeptLevelType(DeptLevelType levelType)
        {
            return Insert(levelType);
        }

        public long UpdateDeptLevelType(DeptLevelType levelType)
        {
            return Update(levelType);
        }

        public string DelDelLevelType(long levelTypeId, bool flag)
        {
            // Returns a deleted row count as text, or a message naming the level and how many
            // departments use it.
            return DeleteType(levelTypeId, flag, "部门级别");
        }

        public string DelDelLevelTypes(long[] levelTypeIds)
        {
            return string.Join(",", DeleteUnusedTypes(levelTypeIds));
        }

        public int ChangeLevelState(long[] levelIds, bool stopeFlag)
        {
            // Sets F_IS_STOP to stopeFlag on every listed level and returns the number of rows
            // changed; departments referring to those levels are not touched.
            return Execute("UPDATE T_ORG_DEPT_LEVEL_TYPE SET F_IS_STOP = @p0 WHERE F_LEVEL_TYPE_ID IN (@p1)", stopeFlag, levelIds);
        }
    }
}
