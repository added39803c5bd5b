/*
 * Keeps spiral-stair settings in a sequentially laid out struct. It hands the struct by reference,
 * with the model and brush pointers, to the base Builder's ApplyData and InitData.
 */
using System;

namespace wgModule.wgBSP
{
    using PritaDex.Utility;
    using System.Runtime.InteropServices;

    public class SpiralStairBuilder : Builder
    {
        #region Brush Attributes
        /// <summary>
        /// Declaration order fixes the marshaled layout. The three flags at the end are declared
        /// Int32 but are each marshaled as 8-byte unsigned values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AttributeData
        {
            float InnerRadius;
            float StepWidth;
            float StepHeight;
            float StepThickness;
            Int32 NumStepsPer360;
            Int32 NumSteps;
            [MarshalAs(UnmanagedType.U8)]
            Int32 SlopedCeiling;
            [MarshalAs(UnmanagedType.U8)]
            Int32 SlopedFloor;
            [MarshalAs(UnmanagedType.U8)]
            Int32 CounterClockwise;
        }
        private AttributeData m_Attribute;
        #endregion

        public SpiralStairBuilder() : base(BuilderType.SpiralStair) { }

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
