/*
 * Tax classification types built on the shared department-type service, with thin create, update
 * and read wrappers and a bulk delete.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Org.Services;

namespace VALRELIO.Org.Biz
{
    /// <summary>
    /// 纳税人分类服务
    /// </summary>
    public class TexClassifyBizComp : DeptTypeBizComp<TexClassify>, ITexClassifyService
    {
        public long CreateTexClassify(TexClassify texClassify)
        {
            return Insert(texClassify);
        }

        public long UpdateTexClassify(TexClassify texClassify)
        {
            return Update(texClassify);
        }

        public TexClassify GetTexClassifyById(long id)
        {
            return GetById(id);
        }

        public int DelTexClassifys(long[] texClassifyIds)
        {
            // Counts the given ids that exist, then subtracts the number of entries
            // DeleteUnusedTypes returns; e.g. 5 found and 2 returned gives 3.
            int count = Query<TexClassify>("SELECT * FROM T_ORG_TEX_CLASSIFY WHERE F_TEX_CLASSIFY_ID IN (@p0)", texClassifyIds).Count;
            return count - DeleteUnusedTypes(texClassifyIds).Count;
        }
    }
}
