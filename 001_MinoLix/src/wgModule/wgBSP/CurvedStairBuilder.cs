/*
 * Keeps curved-stair brush settings in a sequentially laid out struct and passes it by reference
 * to the base Builder when applying or initializing data.
 */
using System;

namespace wgModule.wgBSP
{
    using PritaDex.Utility;
    using System.Runtime.InteropServices;

    public class CurvedStairBuilder : Builder
    {
        #region Brush Attributes
        /// <summary>
        /// Field order defines the marshaled layout, and CounterClockwise goes across as an 8-byte
        /// unsigned value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AttributeData
        {
            float InnerRadius;
            float StepHeight;
            float StepWidth;
            float AngleOfCurve;
            float AddToFirstStep;
            Int32 NumSteps;
            [MarshalAs(UnmanagedType.U8)]
            uint CounterClockwise;
        }
        private AttributeData m_Attribute;
        #endregion

        public CurvedStairBuilder() : base(BuilderType.CurvedStair) { }

        public override void ApplyData(IntPtr modelData, IntPtr brushData)
        {
            ApplyData(modelData, brushData, ref m_Attribute);
        }
        /// <summary>
        /// The struct goes by ref, so the call can fill m_Attribute.
        /// </summary>
        public override void InitData(IntPtr modelData)
        {
            InitData(modelData, ref m_Attribute);
        }
    }
}
