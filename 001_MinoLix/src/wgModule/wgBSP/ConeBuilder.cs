/*
 * Holds cone brush settings in a struct with sequential layout. The struct is handed by reference
 * to the base Builder's ApplyData and InitData, together with the native model and brush pointers.
 */
using System;

namespace wgModule.wgBSP
{
    using PritaDex.Utility;
    using System.Runtime.InteropServices;

    public class ConeBuilder : Builder
    {

        #region Brush Attributes
        /// <summary>
        /// Fields are laid out in declaration order, so reordering or inserting a field changes the
        /// layout seen across the call. Each flag is marshaled as an 8-byte unsigned value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AttributeData
        {
            public float Z;
            public float CapZ;
            public float OuterRadius;
            public float InnerRadius;
            public Int32 Sides;
            [MarshalAs(UnmanagedType.U8)]
            public UInt32 AlignToSide;
            [MarshalAs(UnmanagedType.U8)]
            public UInt32 Hollow;
            [MarshalAs(UnmanagedType.U8)]
            public UInt32 Pyramid;
        }
        private AttributeData m_Attribute;
        #endregion

        public ConeBuilder() : base(BuilderType.Cone) { }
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
