/*
 * Keeps the department tree in T_ORG_DEPT in step with the ancestor table T_ORG_DEPT_REL, so
 * subtree and ancestor lookups are single joins. Every insert goes through Add, which sets level,
 * sibling order and view type and writes the new node's ancestor rows. ChangeParentDept rewrites
 * those rows for a whole subtree when a node moves. Removal, merge and copy are built from these
 * two. Most reads go through Depts, which orders by level, then sibling order. Filters for dummy
 * departments, posts (type 2) and a name/code keyword are appended as SQL fragments, with their
 * values passed as @pN parameters.
 */
using System.Collections.Generic;
using System.Linq;
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;
using VALRELIO.Runtime.Biz;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 部门服务。T_ORG_DEPT_REL 保存每个部门与其每个上级（含自身）的一行
    /// </summary>
    public class DeptBizComp : EntityService<Dept>, IDeptService
    {
        /// <summary>
        /// Selects the given department and every descendant, because each department has a REL row
        /// to itself as well as to each ancestor; it is embedded wherever a whole subtree is meant.
        /// </summary>
        private const string Subtree = "SELECT F_DEPT_ID FROM T_ORG_DEPT_REL WHERE F_PARENT_ID = @p0";

        private static string Key(string p)
        {
            return OrgUtils.KeyFilter("d", p);
        }

        /// <summary>
        /// Appends filters that drop dummy departments and rows of department type 2 unless the
        /// matching flag includes them; both flags true yields an empty string.
        /// </summary>
        private static string Kinds(bool incDummyDept, bool includePost)
        {
            return (incDummyDept ? "" : " AND d.F_IS_DUMMY = 0") + (includePost ? "" : " AND d.F_DEPT_TYPE <> 2");
        }

        /// <summary>
        /// Callers' where clauses must refer to the table by alias d; results come top level first,
        /// then in sibling order.
        /// </summary>
        private Dept[] Depts(string where, params object[] values)
        {
            return Query<Dept>("SELECT d.* FROM T_ORG_DEPT d WHERE " + where + " ORDER BY d.F_NODE_LEVEL, d.F_ORDER", values).ToArray();
        }

        /// <summary>
        /// 插入部门：层级为父部门加一，排在兄弟部门最后，视图类型未给时随父部门，并写入上级关系
        /// </summary>
        private Dept Add(Dept entity)
        {
            // Parent 0 or an unknown parent makes a level-0 node; a parent at level 2 gives level
            // 3.
            Dept parent = GetDeptByDeptId(entity.ParentNodeId);
            entity.NodeLevel = parent == null ? 0 : parent.NodeLevel + 1;
            // View type 0 counts as not given and is taken from the parent; a root keeps the value
            // it was given.
            entity.ViewTypeId = entity.ViewTypeId == 0 && parent != null ? parent.ViewTypeId : entity.ViewTypeId;
            // Appends after existing siblings: orders 1, 2 and 5 give 6, and a parent with no
            // children gives 1.
            entity.Order = (int)Scalar("SELECT IFNULL(MAX(F_ORDER), 0) + 1 FROM T_ORG_DEPT WHERE F_PARENT_ID = @p0", entity.ParentNodeId);
            entity.LockUser = 0;
            // entity.DeptId is read after this call, so the insert must leave the new key on the
            // entity.
            Insert(entity);
            // Copies each ancestor row of the parent, including the parent's own row, onto the new
            // node and adds a self row. For example, parent 4 with rows 4->1 and 4->4 gives new
            // node 9 the rows 9->1, 9->4 and 9->9. A root finds no rows for parent 0, so it gets
            // only its self row.
            Execute("INSERT INTO T_ORG_DEPT_REL (F_DEPT_ID, F_PARENT_ID) SELECT @p0, F_PARENT_ID FROM T_ORG_DEPT_REL WHERE F_DEPT_ID = @p1"
                + " UNION SELECT @p0, @p0", entity.DeptId, entity.ParentNodeId);
            return entity;
        }

        public Dept GetDeptByDeptId(long deptId)
        {
            return Depts("d.F_DEPT_ID = @p0", deptId).FirstOrDefault();
        }

        public Dept[] GetChildDepts(long parentDeptid, bool incDummyDept, bool includePost, bool includeChild)
        {
            // With includeChild the whole subtree except the parent itself is returned; otherwise
            // only direct children are returned.
            return Depts((includeChild ? "d.F_DEPT_ID IN (" + Subtree + ") AND d.F_DEPT_ID <> @p0" : "d.F_PARENT_ID = @p0")
                + Kinds(incDummyDept, includePost), parentDeptid);
        }

        public Dept CreateDeptRoot(Dept entity)
        {
            entity.ParentNodeId = 0;
            return Add(entity);
        }

        public Dept AddChildDept(Dept entity)
        {
            return Add(entity);
        }

        /// <summary>
        /// Only editable fields come from the caller. Parent, level, order and lock are restored
        /// from the stored row, so tree position changes only through ChangeParentDept and
        /// MovePriorTo. Returns null for an unknown ID.
        /// </summary>
        public Dept UpdateChildDept(Dept entity)
        {
            Dept stored = GetDeptByDeptId(entity.DeptId);
            if (stored == null)
            {
                return null;
            }
            entity.ParentNodeId = stored.ParentNodeId;
            entity.NodeLevel = stored.NodeLevel;
            entity.Order = stored.Order;
            entity.LockUser = stored.LockUser;
            Update(entity);
            return entity;
        }

        public int RemoveChildDept(long deptId, bool isDeleteUser)
        {
            // Users whose main relation lies in the subtree are deleted first, then any relation
            // still pointing at a user that no longer exists.
            if (isDeleteUser)
            {
                Execute("DELETE FROM T_ORG_USER WHERE F_USER_ID IN (SELECT F_USER_ID FROM T_ORG_USER_REL WHERE F_IS_MAIN_REL = 1 AND F_DEPT_ID IN (" + Subtree + "));"
                    + " DELETE FROM T_ORG_USER_REL WHERE F_USER_ID NOT IN (SELECT F_USER_ID FROM T_ORG_USER)", deptId);
            }
            // Removes the subtree's user relations, whether by department or by post, and mappings
            // in either direction, before the department rows.
            Execute("DELETE FROM T_ORG_USER_REL WHERE F_DEPT_ID IN (" + Subtree + ") OR F_POST_ID IN (" + Subtree + ");"
                + " DELETE FROM T_ORG_DEPT_MAP WHERE F_SOURCE_ID IN (" + Subtree + ") OR F_TARGET_ID IN (" + Subtree + ")", deptId);
            // The count returned is the number of department rows removed: the node plus its
            // descendants.
            int count = Execute("DELETE FROM T_ORG_DEPT WHERE F_DEPT_ID IN (" + Subtree + ")", deptId);
            // REL rows go last because every statement above finds the subtree through REL;
            // deleting them earlier would leave the later subqueries empty.
            Execute("DELETE FROM T_ORG_DEPT_REL WHERE F_DEPT_ID IN (" + Subtree + ")", deptId);
            return count;
        }

        public bool LockOn(long deptId, long lockUser)
        {
            // Takes the lock when it is free (0) or already held by the same user. False means
            // another user holds it or the department does not exist.
            return Execute("UPDATE T_ORG_DEPT SET F_LOCK_USER = @p1 WHERE F_DEPT_ID = @p0 AND F_LOCK_USER IN (0, @p1)", deptId, lockUser) > 0;
        }

        public bool Unlock(long deptId, long lockUser)
        {
            // Clears the lock when this user holds it; a lock that is already free also counts as
            // success, and a lock held by another user stays.
            return Execute("UPDATE T_ORG_DEPT SET F_LOCK_USER = 0 WHERE F_DEPT_ID = @p0 AND F_LOCK_USER IN (0, @p1)", deptId, lockUser) > 0;
        }

        public int MovePriorTo(long sourceEntityId, long targetEntityId)
        {
            Dept target = GetDeptByDeptId(targetEntityId);
            Dept source = GetDeptByDeptId(sourceEntityId);
            if (target == null || source == null)
            {
                return 0;
            }
            // A source under a different parent is first moved there, which appends it after the
            // target's siblings.
            if (source.ParentNodeId != target.ParentNodeId)
            {
                ChangeParentDept(sourceEntityId, target.ParentNodeId);
            }
            // Siblings A1, T2, S3 with target T become A1, T3, S4 here, and the next update sets S
            // to 2, giving A1, S2, T3.
            Execute("UPDATE T_ORG_DEPT SET F_ORDER = F_ORDER + 1 WHERE F_PARENT_ID = @p0 AND F_ORDER >= @p1", target.ParentNodeId, target.Order);
            return Execute("UPDATE T_ORG_DEPT SET F_ORDER = @p1 WHERE F_DEPT_ID = @p0", sourceEntityId, target.Order);
        }

        /// <summary>
        /// Same lookup as GetDeptByDeptId.
        /// </summary>
        public Dept GetdeptByOrgId(long orgUnitId)
        {
            return GetDeptByDeptId(orgUnitId);
        }

        public Dept[] GetDeptsByOrgViewType(string viewType, bool incDummyDept, string strKey)
        {
            // Root departments (parent 0) of one view type; posts are always kept, and dummy
            // departments depend on incDummyDept.
            return Depts("d.F_PARENT_ID = 0 AND d.F_VIEW_TYPE_ID = @p0" + Kinds(incDummyDept, true) + Key("@p1"), viewType, strKey);
        }

        public Dept[] GetAllDepts()
        {
            return Depts("1 = 1");
        }

        public Dept[] GetDeptsByStr(string strKey, bool incDummyDept, string viewTypeId)
        {
            // A null or empty viewTypeId matches every view type; here @p0 is the keyword and @p1
            // the view type.
            return Depts("(IFNULL(@p1, '') = '' OR d.F_VIEW_TYPE_ID = @p1)" + Kinds(incDummyDept, true) + Key("@p0"), strKey, viewTypeId);
        }

        public Dept[] GetDeptsByNodeLevel(int nodeLevel, bool incDummyDept, string strKey)
        {
            return Depts("d.F_NODE_LEVEL = @p0" + Kinds(incDummyDept, true) + Key("@p1"), nodeLevel, strKey);
        }

        public PagedList<Dept> GetAllDeptsPage(string viewtype, string strkey, int pageIndex, int pageSize, bool isCount, bool incDummyDept, bool includePost)
        {
            // Paging arguments come before the query values, so @p0 is the view type and @p1 the
            // keyword.
            return QueryPage<Dept>("SELECT d.* FROM T_ORG_DEPT d WHERE (IFNULL(@p0, '') = '' OR d.F_VIEW_TYPE_ID = @p0)" + Kinds(incDummyDept, includePost)
                + Key("@p1") + " ORDER BY d.F_NODE_LEVEL, d.F_ORDER", pageIndex, pageSize, isCount, viewtype, strkey);
        }

        public Dept[] GetRootDepts(string orgViewType, string strKey)
        {
            return GetDeptsByOrgViewType(orgViewType, true, strKey);
        }

        public DeptQuery[] GetRootDeptList(long orgTypeId, string strKey, bool includeMapOrg)
        {
            // The first half returns the view type's roots with F_IS_MAP 0. When includeMapOrg is
            // true, the second half adds departments mapped onto such roots, with F_IS_MAP 1.
            // Sorting on F_IS_MAP lists the direct roots first.
            return Query<DeptQuery>("SELECT d.*, 0 AS F_IS_MAP FROM T_ORG_DEPT d WHERE d.F_PARENT_ID = 0 AND d.F_VIEW_TYPE_ID = @p0" + Key("@p1")
                + " UNION ALL SELECT d.*, 1 FROM T_ORG_DEPT_MAP m JOIN T_ORG_DEPT d ON d.F_DEPT_ID = m.F_SOURCE_ID JOIN T_ORG_DEPT t ON t.F_DEPT_ID = m.F_TARGET_ID"
                + " WHERE @p2 AND t.F_PARENT_ID = 0 AND t.F_VIEW_TYPE_ID = @p0 ORDER BY F_IS_MAP, F_ORDER", orgTypeId, strKey, includeMapOrg).ToArray();
        }

        public int ChangeParentDept(long deptId, long newParentId)
        {
            if (GetDeptByDeptId(deptId) == null)
            {
                return 0;
            }
            // Drops each subtree row's links to ancestors outside the subtree, then links every
            // subtree node to every ancestor-or-self of the new parent, and recounts levels. For
            // example, with B under A under R, moving A under C (under R) removes A->R and B->R
            // and adds A->C, A->R, B->C and B->R, so A becomes level 2 and B level 3.
            Execute("DELETE FROM T_ORG_DEPT_REL WHERE F_DEPT_ID IN (" + Subtree + ") AND F_PARENT_ID NOT IN (" + Subtree + ");"
                + " INSERT INTO T_ORG_DEPT_REL (F_DEPT_ID, F_PARENT_ID) SELECT s.F_DEPT_ID, p.F_PARENT_ID FROM T_ORG_DEPT_REL s, T_ORG_DEPT_REL p"
                + " WHERE s.F_PARENT_ID = @p0 AND p.F_DEPT_ID = @p1;"
                + " UPDATE T_ORG_DEPT SET F_NODE_LEVEL = (SELECT COUNT(*) - 1 FROM T_ORG_DEPT_REL r WHERE r.F_DEPT_ID = T_ORG_DEPT.F_DEPT_ID)"
                + " WHERE F_DEPT_ID IN (" + Subtree + ")", deptId, newParentId);
            // The moved node is placed after its new siblings before F_PARENT_ID changes, so it is
            // not counted among them; the result is 1 when the row changed.
            return Execute("UPDATE T_ORG_DEPT SET F_ORDER = (SELECT IFNULL(MAX(F_ORDER), 0) + 1 FROM T_ORG_DEPT WHERE F_PARENT_ID = @p1), F_PARENT_ID = @p1"
                + " WHERE F_DEPT_ID = @p0", deptId, newParentId);
        }

        public DeptQuery[] GetUnitDeptsByDeptId(long deptId)
        {
            // Type-1 ancestors of the department, including itself, nearest first by descending
            // level.
            return Query<DeptQuery>("SELECT d.* FROM T_ORG_DEPT_REL r JOIN T_ORG_DEPT d ON d.F_DEPT_ID = r.F_PARENT_ID WHERE r.F_DEPT_ID = @p0"
                + " AND d.F_DEPT_TYPE = 1 ORDER BY d.F_NODE_LEVEL DESC", deptId).ToArray();
        }

        public int CreateDeptMaping(long sourceDeptId, long targetDeptId, int mapingFlag)
        {
            // INSERT OR REPLACE makes a repeated mapping overwrite the row it conflicts with
            // instead of failing.
            return Execute("INSERT OR REPLACE INTO T_ORG_DEPT_MAP (F_SOURCE_ID, F_TARGET_ID, F_FLAG) VALUES (@p0, @p1, @p2)", sourceDeptId, targetDeptId, mapingFlag);
        }

        public int DeleteDeptMapingsByDeptIds(long[] deptIds)
        {
            return Execute("DELETE FROM T_ORG_DEPT_MAP WHERE F_SOURCE_ID IN (@p0) OR F_TARGET_ID IN (@p0)", deptIds);
        }

        public long CopyDepts(long sourceDeptId, long newParnetNodeId, Dept newDept, bool inCludeChild, bool isCopyUser, bool isCreateMap)
        {
            newDept.ParentNodeId = newParnetNodeId;
            // The copy is inserted first, so its new ID can receive the copied users and child
            // departments.
            Copy(sourceDeptId, Add(newDept).DeptId, inCludeChild, isCopyUser);
            if (isCreateMap)
            {
                // The mapping runs from the original to the copy, with flag 0.
                CreateDeptMaping(sourceDeptId, newDept.DeptId, 0);
            }
            return newDept.DeptId;
        }

        /// <summary>
        /// 把 from 的人员（作为兼职）和下级部门复制到 to 下
        /// </summary>
        private void Copy(long from, long to, bool inCludeChild, bool isCopyUser)
        {
            if (isCopyUser)
            {
                // Users join as non-main relations (main flag 0, post 0, state 0) and keep their
                // leader flag and order; only the source's relations with state 0 are copied.
                Execute("INSERT INTO T_ORG_USER_REL (F_USER_ID, F_DEPT_ID, F_POST_ID, F_IS_MAIN_REL, F_IS_LEADER, F_ORDER, F_STATE)"
                    + " SELECT F_USER_ID, @p1, 0, 0, F_IS_LEADER, F_ORDER, 0 FROM T_ORG_USER_REL WHERE F_DEPT_ID = @p0 AND F_STATE = 0", from, to);
            }
            if (inCludeChild)
            {
                // Children include dummy departments and posts, and each recursive call copies its
                // own children, so the whole subtree is copied.
                foreach (Dept child in GetChildDepts(from, true, true, false))
                {
                    // The original ID is saved before Add, because Add inserts this same object
                    // and the insert gives it the copy's ID.
                    long childId = child.DeptId;
                    child.ParentNodeId = to;
                    // View type 0 makes Add take the view type from the new parent.
                    child.ViewTypeId = 0;
                    Copy(childId, Add(child).DeptId, true, isCopyUser);
                }
            }
        }

        public Dept GetDeptBeforeMerger(long[] deptIds)
        {
            // Rows come back in level and sibling order, not in deptIds order.
            Dept[] depts = Depts("d.F_DEPT_ID IN (@p0)", deptIds);
            Dept first = depts.FirstOrDefault(d => d.DeptId == deptIds[0]);
            if (first != null)
            {
                // Names are joined in deptIds order: IDs [5, 3] named B and A give B、A.
                first.Name = string.Join("、", deptIds.SelectMany(id => depts.Where(d => d.DeptId == id)).Select(d => d.Name));
                // DeptId 0 and the parent of the first row fetched make this an unsaved preview
                // for DeptsMerger; null is returned when deptIds[0] is not found.
                first.DeptId = 0;
                first.ParentNodeId = depts[0].ParentNodeId;
            }
            return first;
        }

        public Dept DeptsMerger(Dept dept, long[] deptIds)
        {
            // The merged department is created first, so children and users have somewhere to go.
            Add(dept);
            // Children that are themselves being merged are left out. The rest move with their
            // subtrees before removal, which would otherwise delete them.
            foreach (Dept child in Depts("d.F_PARENT_ID IN (@p0) AND d.F_DEPT_ID NOT IN (@p0)", deptIds))
            {
                ChangeParentDept(child.DeptId, dept.DeptId);
            }
            // User relations are repointed before removal, since RemoveChildDept deletes the
            // relations inside each subtree; users themselves are kept.
            Execute("UPDATE T_ORG_USER_REL SET F_DEPT_ID = @p1 WHERE F_DEPT_ID IN (@p0)", deptIds, dept.DeptId);
            foreach (long deptId in deptIds)
            {
                RemoveChildDept(deptId, false);
            }
            return GetDeptByDeptId(dept.DeptId);
        }

        public int DeptSplit(ObjectDept[] objdepts)
        {
            foreach (ObjectDept objdept in objdepts)
            {
                Add(objdept.Dept);
                // A null list moves no relations; listed relations move into the new department.
                Execute("UPDATE T_ORG_USER_REL SET F_DEPT_ID = @p1 WHERE F_USER_REL_ID IN (@p0)", objdept.UserRelIds ?? new long[0], objdept.Dept.DeptId);
            }
            return objdepts.Length;
        }

        public Dept[] GetQueryDeptsByLevelOrBizType(string levelTypeCode, string texClassifyCode, string bizTypeCode, string strKey)
        {
            // A null code skips its filter. When a code is given, departments without that type
            // drop out, because the left-joined F_CODE is then null.
            return Query<Dept>("SELECT d.* FROM T_ORG_DEPT d LEFT JOIN T_ORG_DEPT_LEVEL_TYPE l ON l.F_LEVEL_TYPE_ID = d.F_LEVEL_TYPE_ID"
                + " LEFT JOIN T_ORG_TEX_CLASSIFY t ON t.F_TEX_CLASSIFY_ID = d.F_TEX_CLASSIFY_ID LEFT JOIN T_ORG_DEPT_BIZ_TYPE b ON b.F_BIZ_TYPE_ID = d.F_BIZ_TYPE_ID"
                + " WHERE (@p0 IS NULL OR l.F_CODE = @p0) AND (@p1 IS NULL OR t.F_CODE = @p1) AND (@p2 IS NULL OR b.F_CODE = @p2)" + Key("@p3")
                + " ORDER BY d.F_NODE_LEVEL, d.F_ORDER", levelTypeCode, texClassifyCode, bizTypeCode, strKey).ToArray();
        }

        public DeptQuery[] GetChildPostByPostTypeId(long parentId, long postTypeId)
        {
            // Direct children of type 2 under the parent, in sibling order.
            return Query<DeptQuery>("SELECT d.* FROM T_ORG_DEPT d WHERE d.F_PARENT_ID = @p0 AND d.F_DEPT_TYPE = 2 ORDER BY d.F_ORDER", parentId).ToArray();
        }

        public Dept[] GetTexRootDepts(string orgType, string strkey, long plantformId)
        {
            // Root departments of the view type, excluding those listed in T_ORG_TRUST_ORG for the
            // platform given as @p2.
            return Depts("d.F_PARENT_ID = 0 AND d.F_VIEW_TYPE_ID = @p0 AND d.F_DEPT_ID NOT IN (SELECT F_DEPT_ID FROM T_ORG_TRUST_ORG WHERE F_PLATFORM_ID = @p2)"
                + Key("@p1"), orgType, strkey, plantformId);
        }
    }
}
