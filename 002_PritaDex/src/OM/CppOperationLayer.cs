/*
 * Wraps a native operation-layer instance from the VisionAPI library in managed methods, keeping
 * its handle in one field that every call passes back. A layer is either created with a
 * break-segments flag and then given a default rule built from a point tolerance, or made as a
 * native copy of another handle. The bulk getters first ask native code for a count and size a
 * pointer buffer to it. Native code then fills the buffer, and each returned pointer is wrapped in
 * a managed object. Segment handles are checked for circle curves so that callers get the more
 * specific wrapper type.
 */
using System.Runtime.InteropServices;
using PritaDex.Utility;
using System;
namespace PritaDex.OM
{
    public class CppOperationLayer
    {
        #region For Internal Use
        /// <summary>
        /// Signature of the observer callback that native code invokes after an operation finishes,
        /// passing an event id.
        /// </summary>
        public delegate void CbOnFinishOperation(int eventID);
        
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CreateOperationLayerInstance(bool bBreakSegs);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern void DestroyOperationLayerInstance(IntPtr inst);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CopyOperationLayer(IntPtr inst);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern void ClearLayerData(IntPtr inst);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern void InitLayerDefaultOperationRule(IntPtr inst, float fPointTolerance);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern void AddLayerObserverCallback(IntPtr inst, IntPtr onFinishOperation);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLayerVerticesNum(IntPtr inst);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern void GetLayerVertices(IntPtr inst, IntPtr buffer);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLayerSegmentsNum(IntPtr inst);    
        
        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern void GetLayerSegments(IntPtr inst, IntPtr ppSegments);   

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetLayerRingsNum(IntPtr inst);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern void GetLayerRings(IntPtr inst, IntPtr ppRings);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetLayerSegmentByID(IntPtr inst, int segID);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetLayerSegmentStart(IntPtr inst, IntPtr segment);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr GetLayerSegmentEnd(IntPtr inst, IntPtr segment);

        [DllImport("VisionAPI", CallingConvention = CallingConvention.Cdecl)]
        static extern bool SegmentIsCircleCurve(IntPtr inst);

        #endregion

        /// <summary>
        /// Native handle for this layer. It stays Zero until a constructor assigns it, and every
        /// method forwards it unchanged.
        /// </summary>
        IntPtr m_inst = System.IntPtr.Zero;
        public CppOperationLayer(float fPointTolerance, bool bBreakSegs = true)
        {
            // Creation has to come first because the rule setup on the next line needs the
            // returned handle.
            m_inst = CreateOperationLayerInstance(bBreakSegs);
            InitLayerDefaultOperationRule(m_inst, fPointTolerance);
        }

        /// <summary>
        /// Takes a raw native handle, not a CppOperationLayer. No tolerance rule is applied here,
        /// so the copy has only what the native copy carries.
        /// </summary>
        public CppOperationLayer(IntPtr otherLayerId)
        {
            m_inst = CopyOperationLayer(otherLayerId);
        }

        public IntPtr GetInst()
        {
            return m_inst;
        }

        /// <summary>
        /// Releases the native instance behind m_inst. Nothing in this class calls it on its own,
        /// so the owner has to call it.
        /// </summary>
        public void Destory()
        {
            DestroyOperationLayerInstance(m_inst);
        }

        public void Clear()
        {
            ClearLayerData(m_inst);
        }

        public void AddObserverCallback(CbOnFinishOperation callback)
        {
            // The marshaled function pointer works only while the delegate object stays reachable.
            // This method keeps no reference to it, so the caller has to hold one for as long as
            // native code may call back.
            AddLayerObserverCallback(m_inst, Marshal.GetFunctionPointerForDelegate(callback));
        }

        public CppOperationVertex[] GetPoints()
        {
            // The count is read first because the buffer below is sized by it. With a count of
            // zero the arrays are empty and the loop creates no wrappers.
            int nVerticesNum = GetLayerVerticesNum(m_inst);
            IntPtr[] verticesPointers = new IntPtr[nVerticesNum];
            IntPtr vecIntPtrPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref vecIntPtrPtr, verticesPointers);
            // Native code writes one vertex pointer into each slot of the buffer prepared above.
            GetLayerVertices(m_inst, vecIntPtrPtr);

            // Reads nVerticesNum pointers back from the filled buffer, replacing the placeholder
            // array allocated earlier.
            verticesPointers = StaticFuncs.ReadPtrToObjectsArray<IntPtr>(vecIntPtrPtr, nVerticesNum);
            CppOperationVertex[] resultVertices = new CppOperationVertex[verticesPointers.Length];
            for (int i = 0; i < verticesPointers.Length; ++i)
            {
                resultVertices[i] = new CppOperationVertex(verticesPointers[i]);
            }
            return resultVertices;
        }

        public CppSegment[] GetSegments()
        {
            // Uses the same count, buffer, fill and read-back sequence as GetPoints, here for
            // segment pointers.
            int nSegmentsNum = GetLayerSegmentsNum(m_inst);
            IntPtr[] segmentPointers = new IntPtr[nSegmentsNum];

            IntPtr segPtrs = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref segPtrs, segmentPointers);
            GetLayerSegments(m_inst, segPtrs);

            segmentPointers = StaticFuncs.ReadPtrToObjectsArray<IntPtr>(segPtrs, nSegmentsNum);
            CppSegment[] resultSegments = new CppSegment[segmentPointers.Length];
            for (int i = 0; i < segmentPointers.Length; ++i)
            {
                IntPtr segInst = segmentPointers[i];
                // The check runs on each segment handle, not on the layer handle. A true result
                // yields CppCircleCurve, which the array's element type shows is a subtype of
                // CppSegment.
                if (SegmentIsCircleCurve(segInst))
                {
                    resultSegments[i] = new CppCircleCurve(segInst);
                }
                else
                {
                    resultSegments[i] = new CppSegment(segInst);
                }
            }

            return resultSegments;
        }

        public CppRing[] GetRings()
        {
            // Uses the same pattern again for rings. Each pointer becomes a plain CppRing, with no
            // subtype check.
            int nRingsNum = GetLayerRingsNum(m_inst);
            IntPtr[] ringsPointers = new IntPtr[nRingsNum];
            IntPtr intPtrs = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref intPtrs, ringsPointers);
            GetLayerRings(m_inst, intPtrs);

            ringsPointers = StaticFuncs.ReadPtrToObjectsArray<IntPtr>(intPtrs, nRingsNum);
            CppRing[] resultSegments = new CppRing[ringsPointers.Length];
            for (int i = 0; i < ringsPointers.Length; ++i)
            {
                resultSegments[i] = new CppRing(ringsPointers[i]);
            }

            return resultSegments;
        }

        public CppSegment GetSegmentByID(int id)
        {
            // A zero pointer from native code means there is no segment with this id, so the
            // method returns null instead of wrapping it.
            IntPtr segInst = GetLayerSegmentByID(m_inst, id);
            if (segInst != IntPtr.Zero)
            {
                if (SegmentIsCircleCurve(segInst))
                    return new CppCircleCurve(segInst);
                else
                    return new CppSegment(segInst);
            }
            return null;
        }

        public CppOperationVertex GetSegmentStart(CppSegment seg)
        {
            // seg must not be null, because its handle is read before the native call. A zero
            // result from native code becomes null.
            var pointInst = GetLayerSegmentStart(m_inst, seg.GetInst());
            if (pointInst != IntPtr.Zero)
            {
                return new CppOperationVertex(pointInst);
            }
            return null;
        }

        public CppOperationVertex GetSegmentEnd(CppSegment seg)
        {
            // Mirrors GetSegmentStart for the end vertex, with the same null rules for both the
            // argument and the result.
            var pointInst = GetLayerSegmentEnd(m_inst, seg.GetInst());
            if (pointInst != IntPtr.Zero)
            {
                return new CppOperationVertex(pointInst);
            }
            return null;
        }
    }
}
