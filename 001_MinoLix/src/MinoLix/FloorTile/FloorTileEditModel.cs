/*
 * Holds the view state of the floor-tile editor. This state is the world point at the screen
 * centre, a zoom factor that scales the base pixels-per-metre, the vertex, line and area under the
 * cursor, the left- and right-selected areas and the selected room. It also keeps id-to-name maps
 * for brand and style filters. SetCenter calls PostChanged after storing the centre, and
 * ClipRoomAreas runs area clipping on every tile of the selected room.
 */
using UnityEngine;
using MinoLix.UIMgr;
using MinoLix.Game.HouseManager;

using System.Collections.Generic;
using MinoLix.OM;
using System.Linq;
using MinoLix.Game.AreaOpe;
using MinoLix.TileSpace;

namespace MinoLix.FloorTile
{

    public class FloorTileEditModel : UIModel
    {
        /// <summary>
        /// Lower bound for the zoom factor: ScalePixel refuses a result that CGMath.IsZeroFloat
        /// treats as zero with this tolerance.
        /// </summary>
        private const float MIN_PIXEL_SCALE = 0.1f;

        ///屏幕中心的世界坐标
        private Vector2 m_vCenter = Vector2.zero;
        private float m_fPixelPerMeter = Game.DefaultProperty.PIXEL_PER_METER;
        /// <summary>
        /// Multiplies m_fPixelPerMeter in GetPixelPerMeter, and starts at 1 so the base resolution
        /// applies until ScalePixel changes it.
        /// </summary>
        private float m_fPixelScale = 1.0f;         ///场景的缩放比例

        //显示的过滤存储
        private Dictionary<string, string> m_dicBrand = new Dictionary<string, string>();
        /// <summary>
        /// Both filter maps are keyed by id with the display name as value, and names are turned
        /// back into ids by a linear scan.
        /// </summary>
        private Dictionary<string, string> m_dicStyle = new Dictionary<string, string>();

        private OperationVertex m_HoverPoint;
        private OperationVertex m_HoverAreaLinePoint;
        private Line m_HoverAreaLine;
        private Area m_HoverArea;
        private Area m_SelectedArea;
        private Area m_RightSelectedArea;

        private Room m_SelectedRoom;
        public Room SelectedRoom
        {
            get { return m_SelectedRoom; }
            set { m_SelectedRoom = value; }
        }

        public OperationVertex HoverPoint
        {
            get { return m_HoverPoint; }
            set { m_HoverPoint = value; }
        }
        public OperationVertex HoverAreaLinePoint
        {
            get { return m_HoverAreaLinePoint; }
            set { m_HoverAreaLinePoint = value; }
        }
        public Line HoverAreaLine
        {
            get { return m_HoverAreaLine; }
            set { m_HoverAreaLine = value; }
        }
        public Area HoverArea
        {
            get { return m_HoverArea; }
            set { m_HoverArea = value; }
        }
        public Area SelectedArea
        {
            get { return m_SelectedArea; }
            set { m_SelectedArea = value; }
        }
        public Area RightSelectedArea
        {
            get { return m_RightSelectedArea; }
            set { m_RightSelectedArea = value; }
        }

        public void SetCenter(Vector2 vCenter)
        {
            m_vCenter = vCenter;

            PostChanged();
        }
        /// <summary>
        /// Adds fScale to the current factor rather than multiplying it, and keeps the old factor
        /// when the sum is negative or counts as zero. For example, 1.0 with -0.5 gives 0.5, while
        /// 0.5 with -1.0 gives -0.5 and is refused.
        /// </summary>
        public void ScalePixel(float fScale)
        {
            float fTest = m_fPixelScale + fScale;
            if (CGMath.IsZeroFloat(fTest, MIN_PIXEL_SCALE) || fTest < 0)
                return;

            m_fPixelScale = fTest;
        }

        ///单位米
        public float GetPixelPerMeter()
        {
            // Effective resolution: with a factor of 1.5 this is 1.5 times the base value.
            return m_fPixelPerMeter * m_fPixelScale;
        }

        public float GetPixelScale()
        {
            return m_fPixelScale;
        }

        public Vector2 GetCenter()
        {
            return m_vCenter;
        }

        /// <summary>
        /// Resets all four hover references, and leaves the selected areas and the selected room as
        /// they are.
        /// </summary>
        public void ClearHover()
        {
            m_HoverPoint = null;
            m_HoverArea = null;
            m_HoverAreaLine = null;
            m_HoverAreaLinePoint = null;
        }

        /// <summary>
        /// Inserts or overwrites, so a repeated id keeps only the latest name.
        /// </summary>
        public void AddBrandData(string id, string name)
        {
            if (m_dicBrand.ContainsKey(id))
            {
                m_dicBrand[id] = name;
            }
            else
            {
                m_dicBrand.Add(id, name);
            }

           
        }
        public List<string> GetBrandList()
        {
            // Builds a new list on each call, in the dictionary's enumeration order.
            return m_dicBrand.Values.ToList();
        }
        /// <summary>
        /// Reverse lookup from a display name to its id by scanning every entry. With duplicate
        /// names the first entry enumerated wins, and with no match the id it started with is
        /// returned unchanged.
        /// </summary>
        public string GetBrandId(string value)
        {
            string id = "";
            foreach (var item in m_dicBrand)
            {
                if (item.Value.Equals(value))
                {
                    id = item.Key;
                    break;
                }
            }
            return id;
        }

        public void AddStyleData(string id, string name)
        {
            if (m_dicStyle.ContainsKey(id))
            {
                m_dicStyle[id] = name;
            }
            else
            {
                m_dicStyle.Add(id, name);
            }

        }
        public List<string> GetStyleList()
        {
            return m_dicStyle.Values.ToList();
        }
        /// <summary>
        /// Same reverse lookup as GetBrandId, over the style map.
        /// </summary>
        public string GetStyleId(string value)
        {
            string id = "";
            foreach (var item in m_dicStyle)
            {
                if (item.Value.Equals(value))
                {
                    id = item.Key;
                    break;
                }
            }
            return id;
        }

        /// <summary>
        /// Needs SelectedRoom to be set. Each tile of the room is passed in turn to
        /// AreaOperation.ClipAreas together with the room and false.
        /// </summary>
        public void ClipRoomAreas()
        {
            List<TileArea> lstTiles = SelectedRoom.GetAllTile(); 
            for (int i = 0; i < lstTiles.Count; i++)
            {
                Sington<AreaOperation>.Instance().ClipAreas(SelectedRoom, lstTiles[i], false);
            }
        }
    }


    /// <summary>
    /// Groups tile data, its material data and a list of material ids for tile-style settings.
    /// </summary>
    public class TileStyleSettingData
    {
        public TileData TileData;
        public MatData MatData;
        public List<string> LstMatId;
    }
}
