namespace wgModule.wgBSP
{
	using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using UnityEngine;

    /// <summary>
    /// 브러쉬의 생성자의 상위 클래스
    /// 브러쉬의 Mesh 구성 및 서피스 특성을 표현함
    /// </summary>
    [Serializable]
    public abstract class Builder
    {
        public BuilderType builderType { get; set; }

        /// <summary>
        /// Holds the snapshots registered by RegisterCached; isDirty is true when any of them fails
        /// Test.
        /// </summary>
        protected List<CachedData> cachedDatas = new List<CachedData>();

        public bool isDirty
        {
            get
            {
                bool result = false;

                // Every entry is tested without stopping at the first change, so each Test call
                // runs.
                for (int i = 0;i < this.cachedDatas.Count;i ++)
                {
                    result |= !this.cachedDatas[i].Test();
                }

                return result;
            }
        }

        /// <summary>
        /// 생성자의 값들을 C++ 쪽으로 보낼 준비
        /// 준비되는 필드는 cachedDatas 안에 담기며, 값이 변경되면 isDirty 쪽으로 알림
        /// </summary>
        public virtual void RegisterCached()
        {
        }

        /// <summary>
        /// 원본 타입에 대한 초기화
        /// C# -> C++ : 이전에 작업의 초기화
        /// </summary>
        /// <param name="modelData"> 브러시 그룹 </param>
        /// <param name="attr"> 초기화에 쓰일 데이터 </param>
        protected void InitData<T>(IntPtr modelData, ref T attr)
        {
            {
                // The struct is marshalled into unmanaged memory that is freed here; the engine
                // may only use the pointer during the call.
                IntPtr ptr = new IntPtr();
				PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref ptr, attr);

                BSPStatic.BuilderApplyDefault(modelData, (int)builderType, ptr);
                // The engine may write defaults into the buffer; they are read back into attr.
                attr = Marshal.PtrToStructure<T>(ptr);
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// 원본 타입에 대한 데이터 배치
        /// C# -> C++ : 이전에 작업에 반영
        /// </summary>
        /// <param name="modelData"> 브러시 그룹 </param>
        /// <param name="brushData"> 브러시 데이터 </param>
        /// <param name="attr"> 설정 데이터 </param>
        protected void ApplyData<T>(IntPtr modelData, IntPtr brushData, ref T attr)
        {
			IntPtr ptr = new IntPtr();
			// attr is passed by ref but only read; engine changes to the buffer are freed with it
			// and are not copied back.
			PritaDex.Utility.StaticFuncs.InitIntPtrFromStruct(ref ptr, attr);

            BSPStatic.BuilderApplyData(modelData, brushData, ptr);
            Marshal.FreeHGlobal(ptr);
        }

        /// <summary>
        /// 원본 타입에 대한 초기화와 데이터 배치
        /// </summary>
        /// <param name="modelData"> 브러시 그룹 </param>
        /// <param name="brushData"> 브러시 데이터 </param>
        public abstract void InitData(IntPtr modelData);
        public abstract void ApplyData(IntPtr modelData, IntPtr brushData);

        public Builder(BuilderType type)
        {
            builderType = type;
        }
    }

	/// <summary>
	/// 큐브 제작자
	/// 정점 8개로 구성
	/// </summary>
	[Serializable]
	public class CubeBuilder : Builder
	{
        /// <summary>
        /// Marshalled by value to the engine; Hollow and Tessellated each fill an 8-byte native
        /// field (value plus zero padding), so field order and marshal types must match the native layout.
        /// </summary>
        [Serializable]
		public struct AttributeData
		{
            public Vector3 Size;
            public float WallThickness;
            [MarshalAs(UnmanagedType.I4)]
            public int Hollow;
            [NonSerialized]
            private int HollowHigh;
            [MarshalAs(UnmanagedType.I4)]
            public int Tessellated;
            [NonSerialized]
            private int TessellatedHigh;
		};

        [SerializeField]
		private AttributeData m_Attribute;

		public CubeBuilder()
			: base(BuilderType.Cube)
        {
        }

        public override void InitData(System.IntPtr modelData)
        {
            // Sends the serialized attributes as the starting point for the engine's defaults.
            InitData(modelData, ref m_Attribute);
        }
        public override void ApplyData(System.IntPtr modelData, System.IntPtr brushData)
        {
            ApplyData(modelData, brushData, ref m_Attribute);
        }
	}
}
