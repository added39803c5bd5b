/*
 * Holds sphere brush settings in a sequentially laid out struct and passes it by reference to the
 * base Builder on apply and on init.
 */
using System;

namespace wgModule.wgBSP
{
    using PritaDex.Utility;
    using System.Runtime.InteropServices;

    public class SphereBuilder : Builder
    {
        #region Brush Attributes    
        /// <summary>
        /// The TextureMapping field comes after Radius and Sides and is marshaled as an 8-byte
        /// unsigned value, per its MarshalAs.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AttributeData
        {
            float Radius;
            int Sides;
            [MarshalAs(UnmanagedType.U8)]
            TextureMapping TexMapping;
        }
        private AttributeData m_Attribute;
        #endregion

        public SphereBuilder(): base(BuilderType.Sphere) { }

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
