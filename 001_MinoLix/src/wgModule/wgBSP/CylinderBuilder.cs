/*
 * Stores cylinder brush settings in a sequentially laid out struct. It forwards the struct by
 * reference, with the model and brush pointers, to the base Builder's ApplyData and InitData.
 */
using System;

namespace wgModule.wgBSP
{
    using PritaDex.Utility;
    using System.Runtime.InteropServices;

    public class CylinderBuilder : Builder
    {
        #region Brush Attributes
        /// <summary>
        /// Declaration order is the marshaled order. AlignToSide, Hollow and Prism are each
        /// marshaled as 8-byte unsigned values, not 4-byte ones.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AttributeData
        {
            public float Z;
            public float OuterRadius;
            public float InnerRadius;
            public Int32 Sides;
            [MarshalAs(UnmanagedType.U8)]
            public UInt32 AlignToSide;
            [MarshalAs(UnmanagedType.U8)]
            public UInt32 Hollow;
            [MarshalAs(UnmanagedType.U8)]
            public UInt32 Prism;
        }
        private AttributeData m_Attribute;
        #endregion

        public CylinderBuilder() : base(BuilderType.Cylinder) { }
        public override void ApplyData(IntPtr modelData, IntPtr brushData)
        {
            ApplyData(modelData, brushData, ref m_Attribute);
        }
        public override void InitData(IntPtr modelData)
        {
            InitData(modelData, ref m_Attribute);
        }
    }
}
