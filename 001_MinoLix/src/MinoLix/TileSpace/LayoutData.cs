using System.Collections.Generic;
using MinoLix.Game.HouseManager;
using Newtonsoft.Json;
using PritaDex.OM.GPCWrapper;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// How tiles are laid over a zone: the pattern, which side of the zone the first full tile is
    /// aligned to, the shift of the pattern in meters and its rotation in degrees, plus the extra
    /// polygons the laid tiles are clipped with (holes of the zone as Difference).
    /// </summary>
    public class LayoutData
    {
        public LayoutWayStyle LayoutWayStyle { get; set; }

        /// <summary>
        /// Center until set.
        /// </summary>
        public AreaAlignment Alignment { get; set; } = AreaAlignment.Center;

        public Vector2 Offset { get; set; }

        public float RotationAngle { get; set; }

        /// <summary>
        /// Polygons applied to the tiles after the zone outline, each with its operation. Not
        /// serialized: callers set them again from the zone's holes.
        /// </summary>
        [JsonIgnore]
        public Dictionary<Polygon, GpcOperation> DicClipPolygon { get; set; } = new Dictionary<Polygon, GpcOperation>();

        /// <summary>
        /// A copy with its own clip dictionary (the polygons in it are shared).
        /// </summary>
        public LayoutData Copy()
        {
            LayoutData data = (LayoutData)MemberwiseClone();
            data.DicClipPolygon = DicClipPolygon != null ? new Dictionary<Polygon, GpcOperation>(DicClipPolygon) : new Dictionary<Polygon, GpcOperation>();
            return data;
        }

        /// <summary>
        /// The layout as JSON on a single line.
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, TileData.JsonSettings);
        }

        /// <summary>
        /// The layout a Serialize text holds; null (with an error logged) for text that is not
        /// such JSON.
        /// </summary>
        public static LayoutData DeSerialize(string strText)
        {
            try
            {
                return JsonConvert.DeserializeObject<LayoutData>(strText, TileData.JsonSettings);
            }
            catch (System.Exception e)
            {
                Debug.LogError("LayoutData.DeSerialize: " + e.Message);
                return null;
            }
        }
    }
}
