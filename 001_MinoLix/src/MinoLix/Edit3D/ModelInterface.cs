/*
 * One method receives a page of goods for a category, with the total count, page index and page
 * size; by default it is page 1 of 18 items.
 */
using System.Collections;
using System.Collections.Generic;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.Edit3D;

namespace MinoLix.Edit3D
{
    public interface ModelInterface
    {
        void GoodsPager(System.Collections.Generic.IList<GoodsItem> lists, string categoryId, int total, int pageIndex = 1, int pageSize = 18);
    }
}
