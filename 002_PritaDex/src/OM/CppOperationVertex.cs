using PritaDex.Exporter;
using PritaDex.Utility;
using System;
using System.Runtime.InteropServices;

namespace PritaDex.OM
{
#if UNITY_2013 || UNITY_2014 || UNITY_5 || UNITY_2019 || UNITY_2018 || UNITY_2017 || UNITY_2016 || UNITY_2015
    using cfloat = System.Single;
    using cint = System.Int32;
    using cuint = System.UInt32;
    using cbool = System.Byte;
    using cchar = System.Char;
    using cdouble = System.Double;
    using clong = System.Int64;
    using cshort = System.Int16;
#else
    using cfloat = System.Single;
    using cint = System.Int32;
    using cuint = System.UInt32;
    using cbool = System.Boolean;
    using cchar = System.Char;
    using cdouble = System.Double;
    using clong = System.Int64;
    using cshort = System.Int16;
#endif

    public class CppOperationVertex {
        private System.IntPtr m_inst;

        #region CXPI
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern cint GetVertexID(System.IntPtr inst); 
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetVertexVector(System.IntPtr inst, System.IntPtr size); 
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern cint GetVertexLinkedVerticesCount(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetVertexLinkedVertices(System.IntPtr inst, System.IntPtr buffer);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern cint GetVertexLinkedIndex(System.IntPtr inst, System.IntPtr linkedVertexPtr);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetVertexPreLinked(System.IntPtr inst, cint nIndex);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetVertexNextLinked(System.IntPtr inst, cint nIndex);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsCtrlVertex(System.IntPtr inst);
        #endregion

        public CppOperationVertex(System.IntPtr inst) {
            m_inst = inst;
        }

        public override bool Equals(object obj) {
            CppOperationVertex cs_vertex = obj as CppOperationVertex;
            return cs_vertex != null && m_inst == cs_vertex.m_inst;
        }

        public override int GetHashCode() {
            return m_inst.GetHashCode();
        }

        public System.IntPtr GetInst() {
            return m_inst;
        }

        public int GetID() {
            return GetVertexID(m_inst);
        }

        public FVector2D GetVector() {
            FVector2D size = new FVector2D();
            System.IntPtr sizePtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref sizePtr, size);
            GetVertexVector(m_inst, sizePtr);
            size = Marshal.PtrToStructure<FVector2D>(sizePtr);
            return size;
        }

        public int GetLinkedVerticesCount() {
            return GetVertexLinkedVerticesCount(m_inst);
        }

        public CppOperationVertex[] GetLinkedVertices() {
            int linkedVerticesCount = GetLinkedVerticesCount();
            System.IntPtr[] bufferArray = new System.IntPtr[linkedVerticesCount];
            System.IntPtr bufferArrayPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<System.IntPtr>(ref bufferArrayPtr, bufferArray);
            GetVertexLinkedVertices(m_inst, bufferArrayPtr);
            bufferArray = StaticFuncs.ReadPtrToObjectsArray<System.IntPtr>(bufferArrayPtr, linkedVerticesCount);
            CppOperationVertex[] vertices = new CppOperationVertex[bufferArray.Length];
            for (int i=0;i < bufferArray.Length;i++) {
                vertices[i] = new CppOperationVertex(bufferArray[i]);
            }
            return vertices;
        }

        public int GetLinkedIndex(CppOperationVertex vertex) {
            return GetVertexLinkedIndex(m_inst, vertex.GetInst());
        }

        public CppOperationVertex GetPreLinked(int index) {
            System.IntPtr prevertex = GetVertexPreLinked(m_inst, index);
            if (prevertex != System.IntPtr.Zero) {
                return new CppOperationVertex(prevertex);
            }
            return null;
        }

        public CppOperationVertex GetNextLinked(int index) {
            System.IntPtr prevertex = GetVertexNextLinked(m_inst, index);
            if (prevertex != System.IntPtr.Zero) {
                return new CppOperationVertex(prevertex);
            }
            return null;
        }

        public bool IsCtrlVertex() {
            return IsCtrlVertex(m_inst);
        }
    }

    public class CppOpVertexManager {
        public enum EOpType { NONE = 0, E_LINE_FIRST, E_LINE_SECOND, E_RECT_FIRST, E_RECT_SECOND, E_TURN_TO_CIRCLE_CURVE, E_DRAGGING_POINT, E_DRAGGING_SEGMENT };
        public enum OpeLayerEvent { LE_PointRemove = 0x01, 
            LE_SegmentRemove = 0x02, LE_RingRemove = 0x08, LE_PointAdd = 0x10,
            LE_SegmentAdd = 0x20, LE_RingAdd = 0x80, LE_PointMove = 0x100, LE_SegmentMove = 0x200,
            LE_RingMove = 0x800, lE_CurveUpdate = 0x1000
        }

        private System.IntPtr m_inst;

        #region CXPI
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr CreateOpVertexManagerInstance(System.IntPtr layer);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DestroyOpVertexManagerInstance(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern cint GetOpMode(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetDrawFirstPoint(System.IntPtr inst, System.IntPtr size);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetDrawSecondPoint(System.IntPtr inst, System.IntPtr size);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetClosestVertex(System.IntPtr inst, System.IntPtr point, cfloat fTolerance);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetClosestSegment(System.IntPtr inst, System.IntPtr point,
               System.IntPtr closestPoint, cfloat fTolerance);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void BeginDrawLine(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void BeginDrawRect(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ConfirmDrawingPoint(System.IntPtr inst, System.IntPtr point);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void EndDrawOperation(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void BeginTurn2CircleCurve(System.IntPtr inst, System.IntPtr segment);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr GetTurnToCurveSegment(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern cint GetDefaultCircleCurveSidesNum();
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetTurningCircleCurvePoints(System.IntPtr inst, System.IntPtr ctrl, System.IntPtr center, System.IntPtr ppPoints);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern cint GetTurningCircleCurvePointsNum(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void EndTurn2CircleCurve(System.IntPtr inst, System.IntPtr ctrlPoint);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DragPoint(System.IntPtr inst, System.IntPtr dragVertex, System.IntPtr destPoint);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DragSegment(System.IntPtr inst, System.IntPtr dragSegment, System.IntPtr destPoint);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void EndDrag(System.IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeletePoint(System.IntPtr inst, System.IntPtr deletedVertex);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteSegment(System.IntPtr inst, System.IntPtr deletedSeg);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteRing(System.IntPtr inst, System.IntPtr deletedRing);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool SplitSegmentWithPoint(System.IntPtr inst, System.IntPtr seg, System.IntPtr point);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UpdateCircleCurveSidesNum(System.IntPtr inst, System.IntPtr circleCurve, cint sidesNum);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void TurnOverHorizontal(System.IntPtr inst, System.IntPtr center);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void TurnOverVertical(System.IntPtr inst, System.IntPtr center);
        #endregion

        public CppOpVertexManager(CppOperationLayer layer) {
            m_inst = CreateOpVertexManagerInstance(layer.GetInst());
        }

        public System.IntPtr GetInst() {
            return m_inst;
        }

        public void Destory() {
            DestroyOpVertexManagerInstance(m_inst);
        }

        public EOpType GetOpMode() {
            return (EOpType)GetOpMode(m_inst);
        }

        public FVector2D GetDrawFirstPoint() {
            FVector2D size = new FVector2D();
            System.IntPtr sizePtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref sizePtr, size);
            GetDrawFirstPoint(m_inst, sizePtr);
            size = Marshal.PtrToStructure<FVector2D>(sizePtr);
            return size;
        }

        public FVector2D GetDrawSecondPoint() {
            FVector2D size = new FVector2D();
            System.IntPtr sizePtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref sizePtr, size);
            GetDrawSecondPoint(m_inst, sizePtr);
            size = Marshal.PtrToStructure<FVector2D>(sizePtr);
            return size;
        }

        public CppOperationVertex GetClosestVertex(FVector2D point, cfloat fTolerance) {
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref pointPtr, point);
            System.IntPtr prevertex = GetClosestVertex(m_inst, pointPtr, fTolerance);
            if (prevertex != System.IntPtr.Zero) {
                return new CppOperationVertex(prevertex);
            }
            return null;
        }

        public CppSegment GetClosestSegment(FVector2D point, cfloat fTolerance, out FVector2D closestPoint) {
            closestPoint = new FVector2D(0.0f, 0.0f);
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref pointPtr, point);
            System.IntPtr closestPointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref closestPointPtr, closestPoint);
            System.IntPtr preseg = GetClosestSegment(m_inst, pointPtr, closestPointPtr, fTolerance);
            if (preseg != System.IntPtr.Zero) {
                closestPoint = Marshal.PtrToStructure<FVector2D>(closestPointPtr);
                return new CppSegment(preseg);
            }
            return null;
        }

        public void BeginDrawLine() {
            BeginDrawLine(m_inst);
        }

        public void BeginDrawRect() {
            BeginDrawRect(m_inst);
        }

        public void ConfirmDrawingPoint(FVector2D point) {
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref pointPtr, point);
            ConfirmDrawingPoint(m_inst, pointPtr);
        }
        
        public void EndDrawOperation() {
            EndDrawOperation(m_inst);
        }

        public void BeginTurn2CircleCurve(CppSegment segment) {
            BeginTurn2CircleCurve(m_inst, segment.GetInst());
        }
        
        public CppSegment GetTurnToCurveSegment() {
            System.IntPtr preseg = GetTurnToCurveSegment(m_inst);
            if (preseg != System.IntPtr.Zero) {
                return new CppSegment(preseg);
            }
            return null;
        }

        public FVector2D[] GetTurningCircleCurvePoints(FVector2D ctrl, out FVector2D center) { 
            System.IntPtr ctrlPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref ctrlPtr, ctrl);
            center = new FVector2D();
            System.IntPtr centerPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref centerPtr, center);
            cint pointsNum = GetDefaultCircleCurveSidesNum() + 1;
            System.IntPtr[] bufferArray = new System.IntPtr[pointsNum];
            System.IntPtr bufferArrayPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray<System.IntPtr>(ref bufferArrayPtr, bufferArray);
            GetTurningCircleCurvePoints(m_inst, ctrlPtr, centerPtr, bufferArrayPtr);
            center = Marshal.PtrToStructure<FVector2D>(centerPtr);
            pointsNum = GetTurningCircleCurvePointsNum(m_inst);
            return StaticFuncs.ReadPtrToObjectsArray<FVector2D>(bufferArrayPtr, pointsNum);
        }

        public void EndTurn2CircleCurve(FVector2D ctrlPoint) {
            System.IntPtr ctrlPointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref ctrlPointPtr, ctrlPoint);
            EndTurn2CircleCurve(m_inst, ctrlPointPtr);
        }
        
        public void DragPoint(CppOperationVertex dragVertex, FVector2D destPoint) {
            System.IntPtr destPointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref destPointPtr, destPoint);
            DragPoint(m_inst, dragVertex.GetInst(), destPointPtr);
        }

        public void DragSegment(CppSegment dragSegment, FVector2D destPoint) {
            System.IntPtr destPointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref destPointPtr, destPoint);
            DragSegment(m_inst, dragSegment.GetInst(), destPointPtr);
        }

        public void EndDrag() {
            EndDrag(m_inst);
        }

        public void DeletePoint(CppOperationVertex vertex) {
            DeletePoint(m_inst, vertex.GetInst());
        }

        public void DeleteSegment(CppSegment seg) {
            DeleteSegment(m_inst, seg.GetInst());
        }

        public void DeleteRing(CppRing ring) {
            DeleteRing(m_inst, ring.GetInst());
        }

        public bool SplitSegmentWithPoint(CppSegment segment, FVector2D point) {
            System.IntPtr pointPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref pointPtr, point);
            return SplitSegmentWithPoint(m_inst, segment.GetInst(), pointPtr);
        }

        public void UpdateCircleCurveSidesNum(CppSegment circleCurve, int sidesNum) {
            UpdateCircleCurveSidesNum(m_inst, circleCurve.GetInst(), sidesNum);
        }

        public void TurnOverHorizontal(FVector2D center) {
            System.IntPtr centerPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref centerPtr, center);
            TurnOverHorizontal(m_inst, centerPtr);
        }

        public void TurnOverVertical(FVector2D center) {
            System.IntPtr centerPtr = System.IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct<FVector2D>(ref centerPtr, center);
            TurnOverVertical(m_inst, centerPtr);
        }
    }
}
