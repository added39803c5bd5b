using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// Everything that makes up one tile: its pieces, gaps, sides, material slots, pave type and
    /// size. XScale and YScale are the laid tile's length and width in meters; InitWidth and
    /// InitLength are the size the tile came with.
    /// </summary>
    public class TileData
    {
        public MatData MatData { get; set; } = new MatData();

        public ComposeData ComposeData { get; set; } = new ComposeData();

        public GapData GapData { get; set; } = new GapData();

        public SideData SideData { get; set; } = new SideData();

        public TileParamsData TileParamsData { get; set; } = new TileParamsData();

        public float XScale { get; set; } = 1f;

        public float YScale { get; set; } = 1f;

        public float InitWidth { get; set; }

        public float InitLength { get; set; }

        /// <summary>
        /// A deep copy; only the material objects of the slots are shared.
        /// </summary>
        public TileData Copy()
        {
            TileData data = (TileData)MemberwiseClone();
            data.MatData = MatData != null ? MatData.Copy() : null;
            data.ComposeData = ComposeData != null ? ComposeData.Copy() : null;
            data.GapData = GapData != null ? GapData.Copy() : null;
            data.SideData = SideData != null ? SideData.Copy() : null;
            data.TileParamsData = TileParamsData != null ? TileParamsData.Copy() : null;
            return data;
        }

        /// <summary>
        /// The data as JSON on a single line (material objects are left out, their ids kept).
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, JsonSettings);
        }

        /// <summary>
        /// The data a Serialize text holds; null (with an error logged) for text that is not such
        /// JSON.
        /// </summary>
        public static TileData DeSerialize(string strText)
        {
            try
            {
                return JsonConvert.DeserializeObject<TileData>(strText, JsonSettings);
            }
            catch (Exception e)
            {
                Debug.LogError("TileData.DeSerialize: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Settings of the tile JSON: single line, vectors and colours as their plain components.
        /// </summary>
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            Converters = { new UnityValueConverter() },
        };

        /// <summary>
        /// Writes Vector2 as {"x","y"} and Color as {"r","g","b","a"}, and reads them back (the
        /// components may also be strings, as an XML import gives them).
        /// </summary>
        private class UnityValueConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Vector2) || objectType == typeof(Color);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                JObject obj = new JObject();
                if (value is Vector2)
                {
                    Vector2 v = (Vector2)value;
                    obj["x"] = v.x;
                    obj["y"] = v.y;
                }
                else
                {
                    Color c = (Color)value;
                    obj["r"] = c.r;
                    obj["g"] = c.g;
                    obj["b"] = c.b;
                    obj["a"] = c.a;
                }
                obj.WriteTo(writer);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject obj = JObject.Load(reader);
                if (objectType == typeof(Vector2))
                {
                    return new Vector2(ReadFloat(obj, "x", 0f), ReadFloat(obj, "y", 0f));
                }
                return new Color(ReadFloat(obj, "r", 0f), ReadFloat(obj, "g", 0f), ReadFloat(obj, "b", 0f), ReadFloat(obj, "a", 1f));
            }

            private static float ReadFloat(JObject obj, string strKey, float fDefault)
            {
                JToken token = obj[strKey];
                return token != null ? token.ToObject<float>() : fDefault;
            }
        }
    }
}
