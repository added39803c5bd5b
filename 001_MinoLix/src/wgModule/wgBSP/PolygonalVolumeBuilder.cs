/*
 * Builder for a volume defined by a polygon and a height. The vertex list and height are kept as
 * managed, serializable fields. For each ApplyData or InitData call they are converted into a
 * temporary struct. RegisterCached exposes both fields as getter and setter pairs, each with an
 * equality test.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace wgModule.wgBSP
{
    using UnityEngine;
    using PritaDex.Utility;
    using System.Runtime.InteropServices;

    [Serializable]
    public class PolygonalVolumeBuilder : Builder
    {
        #region Brush Attributes

        public List<Vector3> Vertices = new List<Vector3>();
        public float Height = 1f;

        #endregion

        public PolygonalVolumeBuilder() : base(BuilderType.PolygonalVolume) { }

        public override void ApplyData(IntPtr modelData, IntPtr brushData)
        {
            var attribute = new AttributeData();
            attribute.Height = Height;
            attribute.Count= (uint)Vertices.Count;
            // The vertex array is placed behind attribute.Polygon and released with FreeHGlobal
            // once ApplyData returns, so the pointer is valid only during that call.
            StaticFuncs.InitIntPtrFromStructArray(ref attribute.Polygon, Vertices.ToArray());
            ApplyData(modelData, brushData, ref attribute);
            Marshal.FreeHGlobal(attribute.Polygon);
        }
        public override void InitData(IntPtr modelData)
        {
            var attribute = new AttributeData();
            InitData(modelData, ref attribute);
            Height = attribute.Height;
            // Count is read back from the struct, so the new list holds exactly as many vertices
            // as the call reported.
            Vertices=StaticFuncs.ReadPtrToObjects<Vector3>(attribute.Polygon, (int)attribute.Count);
        }
        public override void RegisterCached()
        {
            cachedDatas.Clear();
            // Height
            cachedDatas.Add(new CachedData<float>(
                getter: () => Height,
                setter: (value) =>
                {
                    Height = value;
                },
                equals: CachedData.DefaultEquals<float>()));
            // Vertices
            cachedDatas.Add(new CachedData<List<Vector3>>(
                getter: () => new List<Vector3>(Vertices),
                setter: (value) =>
                {
                    // The getter returns a copy and the setter copies again, so a cached value and
                    // Vertices never share one list.
                    Vertices = new List<Vector3>(value);
                },
                equals: (left,right)=>
                {
                    if (left.Count != right.Count) return false;
                    for (int i = 0; i < left.Count; i++)
                    {
                        // Vector3.Equals compares components exactly, and lists of different
                        // length differ at once.
                        if (!left[i].Equals(right[i])) return false;
                    }
                    return true;
                }));
        }
        public struct AttributeData
        {
            public IntPtr Polygon;
            public UInt32 Count;
            public float Height;
        }
    }
}
