/*
 * Holds paging state for a list and works out the page count and the navigation flags from the
 * item count and the page size each time they are read.
 */
using System;

namespace TelroNor.Model
{
    /// <summary>
    /// 分页
    /// </summary>
    public class Pager
    {
        public int CurrentPageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalItemCount { get; set; }

        /// <summary>
        /// 总页码
        /// </summary>
        public int TotalPageCount
        {
            get
            {
                // The page count rounds up: 45 items at page size 20 gives 2.25, then 3; 0 items
                // gives 0, so IsShow is false.
                double s = Convert.ToDouble(TotalItemCount) / Convert.ToDouble(PageSize);
                s = Math.Ceiling(s);
                return (int)s;
            }
        }

        /// <summary>
        /// 当前页码
        /// </summary>
        /// <param name="currentPageIndex"></param>
        /// <param name="totalItemCount"></param>
        /// <param name="pagesize"></param>
        public Pager(int currentPageIndex, int totalItemCount, int pagesize = 20)
        {
            TotalItemCount = totalItemCount;
            PageSize = pagesize;
            // Set after both counts because TotalPageCount reads them; an index past the last page
            // falls back to 1, e.g. index 5 with 3 pages becomes 1.
            CurrentPageIndex = currentPageIndex > TotalPageCount ? 1 : currentPageIndex;
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow
        {
            get
            {
                if (TotalPageCount > 0) return true;
                return false;
            }
        }

        /// <summary>
        /// 是否有上一页
        /// </summary>
        public bool HasPreviousPage
        {
            get { return (CurrentPageIndex > 1); }
        }

        /// <summary>
        /// 是否有下一页
        /// </summary>
        public bool HasNextPage
        {
            get { return (CurrentPageIndex < TotalPageCount); }
        }
    }
}
