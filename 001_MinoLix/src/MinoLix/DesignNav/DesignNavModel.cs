/*
 * Holds the state behind the house-layout browsing screen. A detail object and an image URL are
 * guarded by a private lock. A list of HouseModelInfo rows and a paging wrapper over them are not
 * locked. Rows come from the "HouseModelInfo" table through the DatabaseHelper singleton: either
 * loaded whole into the list by ForDataFromDatabase, or wrapped straight into a pager by the
 * list-less overload of SetHouseModelInfoPager. Once the list is loaded, GetHouseModelInfoPager
 * replaces any earlier pager on every call.
 */
using System.Collections.Generic;
using MinoLix.DatabaseTableObj;
using MinoLix.UIMgr;
using MinoLix.DatabaseOption;
using MinoLix.Tool;

namespace MinoLix.DesignNav
{
    /// <summary>
    /// 设计导航的model
    /// </summary>
    public class DesignNavModel : UIModel
    {
        /// <summary>
        /// Read and written only under m_objSync, as is m_HouseModelImgUrl.
        /// </summary>
        HouseModelDetails m_HouseModelDetails;
        string m_HouseModelImgUrl;

        IList<HouseModelInfo> m_HouseModelInfoList;
        /// <summary>
        /// 户型列表
        /// </summary>
        public IList<HouseModelInfo> HouseModelInfoList
        {
            get
            {
                return m_HouseModelInfoList;
            }
            set
            {
                m_HouseModelInfoList = value;
            }
        }

        /// <summary>
        /// Replaced or updated by both SetHouseModelInfoPager overloads and by
        /// GetHouseModelInfoPager, with no lock around it, unlike the detail fields.
        /// </summary>
        PagerList<HouseModelInfo> m_HouseModelInfoPager;
        public PagerList<HouseModelInfo> HouseModelInfoPager
        {
            get
            {
                return m_HouseModelInfoPager;
            }
            set
            {
                m_HouseModelInfoPager = value;
            }
        }
        /// <summary>
        /// 设置户型详情对象
        /// </summary>
        /// <param name="details"></param>
        public void SetHouseDetails(HouseModelDetails details)
        {
            // m_objSync is declared last, but as a field initializer it exists before any method
            // runs, so the lock object is never null here.
            lock (m_objSync)
            {
                m_HouseModelDetails = details;
            }
        }
        /// <summary>
        /// 获取户型详情对象
        /// </summary>
        /// <returns></returns>
        public HouseModelDetails GetHouseDetails()
        {
            lock (m_objSync)
            {
                return m_HouseModelDetails;
            }
        }
        /// <summary>
        /// 设置户型详情图片地址
        /// </summary>
        /// <returns></returns>
        public void SetHouseModelImgUrl(string url)
        {
            lock (m_objSync)
            {
                m_HouseModelImgUrl = url;
            }
        }


        /// <summary>
        /// 获取户型详情图片地址
        /// </summary>
        /// <returns></returns>
        public string GetHouseModelImgUrl()
        {
            lock (m_objSync)
            {
                return m_HouseModelImgUrl;
            }
        }
       
        /// <summary>
        /// 创建户型列表数据分页对象
        /// </summary>
        /// <param name="lists"></param>
        /// <param name="total"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        public void SetHouseModelInfoPager(IList<HouseModelInfo> lists, int total, int pageIndex = 1, int pageSize = 12)
        {
            // The first call builds the pager with the given page size. Later calls keep that
            // pager and change only its total, items and current page, so a different pageSize
            // passed later has no effect.
            if (HouseModelInfoPager == null)
            {
                HouseModelInfoPager = new PagerList<HouseModelInfo>(lists, total, pageIndex, pageSize, "");
            }
            else
            {
                HouseModelInfoPager.TotalItemCount = total;
                HouseModelInfoPager.GetPageList = lists;
                HouseModelInfoPager.CurrentPageIndex = pageIndex;
            }
        }
        /// <summary>
        /// 创建户型列表数据分页对象(没有值时调用)
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        public void SetHouseModelInfoPager(int pageIndex = 1, int pageSize = 12)
        {
            // Reads every row of the table; a null result clears the pager instead of leaving old
            // pages in place.
            IList<HouseModelInfo> o = Sington<DatabaseHelper>.Instance().ReadTables<HouseModelInfo>("HouseModelInfo");
            if (o != null)
            {
                HouseModelInfoPager = new PagerList<HouseModelInfo>(o, pageIndex, pageSize, "");
                // A requested page past the last page is rebuilt at page 1 with the same rows and
                // size; e.g. asking for page 5 when TotalPageCount is 2 yields page 1.
                if (pageIndex > HouseModelInfoPager.TotalPageCount)
                {
                    HouseModelInfoPager = new PagerList<HouseModelInfo>(o,  1, pageSize, "");
                }
            }
            else
            {
                HouseModelInfoPager = null;
            }
        }
        /// <summary>
        /// 获取户型信息对象
        /// </summary>
        /// <returns></returns>
        public PagerList<HouseModelInfo> GetHouseModelInfoPager()
        {
            // Every call with a loaded list discards the current pager and returns page 1 at 4
            // items per page, ignoring any index or size set through SetHouseModelInfoPager. With
            // no list it returns whatever pager was last set, possibly null.
            if (m_HouseModelInfoList != null)
            {
                m_HouseModelInfoPager = new PagerList<HouseModelInfo>(m_HouseModelInfoList, 1, 4, "");
            }
            return m_HouseModelInfoPager;
        }
        /// <summary>
        /// 数据库查找数据展示
        /// </summary>
        public void ForDataFromDatabase()
        {
            IList<HouseModelInfo> list = new List<HouseModelInfo>();
            // Each row read back is flagged IsExists before being kept, and the new list replaces
            // the previous one wholesale.
            foreach (var item in Sington<DatabaseHelper>.Instance().ReadTables<HouseModelInfo>("HouseModelInfo"))
            {
                item.IsExists = true;
                list.Add(item);
            }
            m_HouseModelInfoList = list;
        }

        /// <summary>
        /// 获取户型图片地址
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public HouseModelInfo GetHouseModelImgPath(string guid)
        {
            // Looks up a single row whose Guid column equals the argument and returns the whole
            // row.
            Dictionary<string, object> _dicValues = new Dictionary<string, object>();
            _dicValues.Add("Guid", guid);
            return Sington<DatabaseHelper>.Instance().SelectDataOne<HouseModelInfo>("HouseModelInfo", _dicValues);
        }

        object m_objSync = new object();
    }
}
