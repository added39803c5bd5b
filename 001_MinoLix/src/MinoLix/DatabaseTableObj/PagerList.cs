using System;
using System.Collections.Generic;
using System.Linq;

namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// One page of a list with its place in the whole: built either from a page the server sent
    /// (with the server's total) or from a whole local list, which is then cut into pages by
    /// CurrentPageIndex (1-based).
    /// </summary>
    public class PagerList<T>
    {
        private IList<T> m_lstPage;
        private IList<T> m_lstAll;

        /// <summary>
        /// A page the server sent: pageItems are the items of page pageIndex out of total items.
        /// </summary>
        public PagerList(IList<T> pageItems, int total, int pageIndex, int pageSize, string categoryId)
        {
            m_lstPage = pageItems;
            TotalItemCount = total;
            CurrentPageIndex = pageIndex;
            PageSize = pageSize;
            CategoryId = categoryId;
        }

        /// <summary>
        /// A whole local list shown page by page.
        /// </summary>
        public PagerList(IList<T> allItems, int pageIndex, int pageSize, string categoryId)
        {
            m_lstAll = allItems;
            TotalItemCount = allItems.Count;
            CurrentPageIndex = pageIndex;
            PageSize = pageSize;
            CategoryId = categoryId;
        }

        public int TotalItemCount { get; set; }

        public int CurrentPageIndex { get; set; }

        public int PageSize { get; set; }

        public string CategoryId { get; set; }

        public int CategoryLevel { get; set; }

        /// <summary>
        /// Number of pages; 0 for an empty list or a page size of 0.
        /// </summary>
        public int TotalPageCount
        {
            get { return PageSize > 0 ? (TotalItemCount + PageSize - 1) / PageSize : 0; }
        }

        public bool HasPageUp
        {
            get { return CurrentPageIndex > 1; }
        }

        public bool HasPageDn
        {
            get { return CurrentPageIndex < TotalPageCount; }
        }

        /// <summary>
        /// The items of the current page; setting it replaces the page with one the server sent.
        /// </summary>
        public IList<T> GetPageList
        {
            get
            {
                if (m_lstAll != null)
                {
                    return m_lstAll.Skip(System.Math.Max(CurrentPageIndex - 1, 0) * PageSize).Take(PageSize).ToList();
                }
                return m_lstPage;
            }
            set
            {
                m_lstAll = null;
                m_lstPage = value;
            }
        }
    }
}
