/*
 * Exposes taxpayer classification listing, creation, update, lookup and deletion, each forwarded
 * unchanged to the ITexClassifyService returned by getService. The constructor supplies the base
 * class with an adapter typed for that service.
 */
using System;
using System.Linq;
using VALRELIO.Org.Services;
using VALRELIO.Org.Entities;
using VALRELIO.Runtime.Biz.Query;
using VALRELIO.Runtime.Biz.Service;

namespace VALRELIO.Org.Action
{
    /// <summary>
    /// 纳税人分类管理
    /// </summary>
    public class TexClassifyService :ActionBase
    {
        public TexClassifyService()
            : base(new EntityServiceAdapter<ITexClassifyService>())
        { }

        public TexClassify[] GetTexClassifyList()
        {
            // Passes a newly constructed Criteria with nothing set, then copies the returned
            // sequence into an array with LINQ ToArray, which throws if the service returns null.
            return getService<ITexClassifyService>().GetEntityList(new Criteria()).ToArray();
        }

        public long CreateTexClassify(TexClassify texClassify)
        {
            return getService<ITexClassifyService>().CreateTexClassify(texClassify);
        }

        /// <summary>
        /// 更新纳税人分类
        /// </summary>
        /// <param name="texClassify"></param>
        /// <returns></returns>
        public long UpdateTexClassify(TexClassify texClassify)
        {
            return getService<ITexClassifyService>().UpdateTexClassify(texClassify);
        }

        public TexClassify GetTexClassifyById(long Id)
        {
            return getService<ITexClassifyService>().GetTexClassifyById(Id);
        }

        public int DelTexClassifys(long[] texClassifyIds)
        {
            return getService<ITexClassifyService>().DelTexClassifys(texClassifyIds);
        }
    }
}
