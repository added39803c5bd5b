/*
 * Carries straight-stair brush settings in a sequentially laid out struct. It passes the struct by
 * reference to the base Builder, either to apply it to native data or to read it back.
 */
using System;

namespace wgModule.wgBSP
{
    using PritaDex.Utility;
    using System.Runtime.InteropServices;

    public class LinearStairBuilder : Builder
    {
        #region Brush Attributes
        /// <summary>
        /// All five fields are plain 4-byte values in declaration order, so their order is the
        /// layout the call relies on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AttributeData
        {
            public float StepLength;
            public float StepHeight;
            public float StepWidth;
            public float AddToFirstStep;
            public Int32 NumSteps;
        }
        private AttributeData m_Attribute;
        #endregion

        public LinearStairBuilder() : base(BuilderType.LinearStair) { }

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
