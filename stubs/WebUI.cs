// Stand-in for the web runtime's page controller, paged lists and query criteria
// (VALRELIO.Runtime.WebUI / VALRELIO.Runtime.Biz): only the members that the actions call.
using System.Collections;
using System.Collections.Generic;
using VALRELIO.Runtime.Biz;

namespace VALRELIO.Runtime.WebUI.Controllers
{
    /// <summary>
    /// 分页结果
    /// </summary>
    public interface IWebUIPager
    {
        int Total { get; }
        int PageIndex { get; }
        int PageSize { get; }
        IList Rows { get; }
    }

    /// <summary>
    /// 页面控制器基类
    /// </summary>
    public class PageUIController
    {
        protected IWebUIPager GetPager<T>(PagedList<T> pagedList)
        {
            return new WebUIPager { Total = pagedList.TotalCount, PageIndex = pagedList.PageIndex, PageSize = pagedList.PageSize, Rows = pagedList };
        }

        private class WebUIPager : IWebUIPager
        {
            public int Total { get; set; }
            public int PageIndex { get; set; }
            public int PageSize { get; set; }
            public IList Rows { get; set; }
        }
    }
}

namespace VALRELIO.Runtime.Biz
{
    /// <summary>
    /// 一页数据，附总数
    /// </summary>
    public class PagedList<T> : List<T>
    {
        public PagedList(IList<T> items, int totalCount, int pageSize, int pageIndex) : base(items)
        {
            TotalCount = totalCount;
            PageSize = pageSize;
            PageIndex = pageIndex;
        }

        public int TotalCount { get; private set; }
        public int PageSize { get; private set; }
        public int PageIndex { get; private set; }
    }
}

namespace VALRELIO.Runtime.Biz.Query
{
    /// <summary>
    /// 查询条件；空条件不过滤
    /// </summary>
    public class Criteria
    {
    }
}
