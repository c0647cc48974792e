/*
 * Contract for the TexClassify lookup that Dept.TexClassifyId points to: create and update each
 * return a long, and one can be fetched by id.
 */
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Services
{
    /// <summary>
    /// 纳税人分类服务
    /// </summary>
    public interface ITexClassifyService : IEntityService<TexClassify>
    {
        long CreateTexClassify(TexClassify texClassify);

        long UpdateTexClassify(TexClassify texClassify);

        TexClassify GetTexClassifyById(long id);

        /// <summary>
        /// 删除未被使用的，返回删除的个数
        /// </summary>
        int DelTexClassifys(long[] texClassifyIds);
    }
}
