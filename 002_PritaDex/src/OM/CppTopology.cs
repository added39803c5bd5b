/*
 * Wraps native ring and segment objects from the VisionAPI library. Each C# instance holds an
 * opaque handle and forwards every query to a Cdecl export. The array getters share one pattern:
 * ask the native side for the element count, prepare an unmanaged buffer sized from a managed
 * array of that length, let the native call fill it, copy it into a new managed array, then free
 * the buffer with Marshal.FreeHGlobal. Rings expose vertex and segment ID lists and a polygon
 * converted through the GPC wrapper. Segments expose 2D points and related ring IDs, and both
 * types let callers read and clear a native dirty flag.
 */
using System;
using System.Runtime.InteropServices;
using PritaDex.OM.GPCWrapper;
using UnityEngine;
using PritaDex.Exporter;
using PritaDex.Utility;

namespace PritaDex.OM
{
    /// <summary>
    /// Managed view of one native ring; it only borrows the handle it is given and contains no code
    /// that releases it.
    /// </summary>
    public class CppRing
    {
        /// <summary>
        /// Opaque native pointer used for identity, hashing and every native call.
        /// </summary>
        private IntPtr m_inst;

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingID(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingVertexIDArrayNum(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetRingVertexIDArray(IntPtr inst, IntPtr buffer);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRingSegmentIDsNum(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetRingSegmentIDs(IntPtr inst, IntPtr buffer);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetRingGpcPolygon(IntPtr inst, IntPtr polygon);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsRingDeleted(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsRingDirty(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ResetRingDirty(IntPtr inst);

        /// <summary>
        /// The handle is stored unchecked, so callers must pass a live native ring, since every
        /// later method hands it straight to VisionAPI.
        /// </summary>
        public CppRing(IntPtr inst)
        {
            m_inst = inst;
        }

        /// <summary>
        /// Equality is by native handle, so two wrappers made for the same pointer compare equal
        /// and share one entry in a hash set or dictionary; a null or non-ring argument gives
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            CppRing targetObj = obj as CppRing;
            if (targetObj == null) return false;
            return this.m_inst == targetObj.m_inst;
        }

        public override int GetHashCode()
        {
            return m_inst.GetHashCode();
        }

        public IntPtr GetInst() { return m_inst; }

        public int GetID()
        {
            return GetRingID(m_inst);
        }


        /// <summary>
        /// Uses two native calls, count then fill. For example, a ring with 4 vertices gets a 4-int
        /// buffer that is filled natively and copied into a fresh int[4]. The zero-filled array
        /// only fixes the buffer size, and its contents are replaced by the read-back.
        /// </summary>
        public int[] GetVertexIDArray()
        {
            int tempNum = GetRingVertexIDArrayNum(m_inst);
            var temp = new int[tempNum];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref ptr, temp);
            GetRingVertexIDArray(m_inst, ptr);
            temp = StaticFuncs.ReadPtrToObjectsArray<int>(ptr, tempNum);
            // The unmanaged buffer is released after the copy, so the returned array does not
            // point into native memory.
            Marshal.FreeHGlobal(ptr);
            return temp;
        }

        /// <summary>
        /// Follows the same count-then-fill pattern as GetVertexIDArray, returning this ring's
        /// segment IDs.
        /// </summary>
        public int[] GetSegmentIDs()
        {
            int tempNum = GetRingSegmentIDsNum(m_inst);
            var temp = new int[tempNum];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref ptr, temp);
            GetRingSegmentIDs(m_inst, ptr);
            temp = StaticFuncs.ReadPtrToObjectsArray<int>(ptr, tempNum);
            Marshal.FreeHGlobal(ptr);
            return temp;
        }

        /// <summary>
        /// A default gpc_polygon is marshalled to unmanaged memory for the native call to fill,
        /// read back into a struct, then turned into the project's Polygon by
        /// GpcWrapper.gpc_polygon_ToPolygon.
        /// </summary>
        public Polygon GetPolygon()
        {
            GpcWrapper.gpc_polygon temp = new GpcWrapper.gpc_polygon();
            IntPtr tempPtr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStruct(ref tempPtr,temp);
            GetRingGpcPolygon(m_inst,tempPtr);
            if (tempPtr != IntPtr.Zero)
            {
                temp = Marshal.PtrToStructure<GpcWrapper.gpc_polygon>(tempPtr);
                // The buffer is freed before conversion because the struct copy in temp is what
                // gets converted.
                Marshal.FreeHGlobal(tempPtr);
                return GpcWrapper.gpc_polygon_ToPolygon(temp);
            }
            // Null is returned when no buffer pointer was prepared.
            return null;
        }

        public bool IsDeleted()
        {
            return IsRingDeleted(m_inst);
        }

        /// <summary>
        /// The dirty state lives on the native side and stays set until ResetDirty clears it; this
        /// wrapper keeps no copy.
        /// </summary>
        public bool IsDirty()
        {
            return IsRingDirty(m_inst);
        }

        public void ResetDirty()
        {
            ResetRingDirty(m_inst);
        }

    }

    /// <summary>
    /// Managed view of one native segment, built the same way as CppRing; the handle is protected
    /// so subclasses can reach it.
    /// </summary>
    public class CppSegment
    {
        protected IntPtr m_inst;

        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentID(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentPointsNum(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetSegmentPoints(IntPtr inst, IntPtr buffer);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSegmentReleatedRingsCount(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetSegmentReleatedRingIDs(IntPtr inst, IntPtr buffer);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsSegmentDeleted(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern bool IsSegmentDirty(IntPtr inst);
        [DllImport("VisionAPI", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void ResetSegmentDirty(IntPtr inst);

        public CppSegment(IntPtr inst)
        {
            m_inst = inst;
        }

        /// <summary>
        /// Handle-based equality, matching GetHashCode below.
        /// </summary>
        public override bool Equals(object obj)
        {
            CppSegment targetObj = obj as CppSegment;
            if (targetObj == null) return false;
            return this.m_inst == targetObj.m_inst;
        }

        public override int GetHashCode()
        {
            return m_inst.GetHashCode();
        }

        public IntPtr GetInst() { return m_inst; }

        public int GetID()
        {
            return GetSegmentID(m_inst);
        }

        /// <summary>
        /// Points are copied as FVector2D structs, so that type's memory layout must match the
        /// native point layout for the read-back to be correct.
        /// </summary>
        public FVector2D[] GetPoints()
        {
            int num = GetSegmentPointsNum(m_inst);
            FVector2D[] array = new FVector2D[num];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref ptr, array);
            GetSegmentPoints(m_inst, ptr);
            array = StaticFuncs.ReadPtrToObjectsArray<FVector2D>(ptr, num);
            Marshal.FreeHGlobal(ptr);
            return array;
        }

        public int GetReleatedRingsCount()
        {
            return GetSegmentReleatedRingsCount(m_inst);
        }

        /// <summary>
        /// Takes its count from GetReleatedRingsCount; a count of 2 gives a two-element array of
        /// ring IDs.
        /// </summary>
        public int[] GetReleatedRingIDs()
        {
            int releatedRingIDsNum = GetReleatedRingsCount();
            var temp = new int[releatedRingIDsNum];
            IntPtr ptr = IntPtr.Zero;
            StaticFuncs.InitIntPtrFromStructArray(ref ptr, temp);
            GetSegmentReleatedRingIDs(m_inst, ptr);
            temp = StaticFuncs.ReadPtrToObjectsArray<int>(ptr, releatedRingIDsNum);
            Marshal.FreeHGlobal(ptr);
            return temp;
        }

        public bool IsDeleted()
        {
            return IsSegmentDeleted(m_inst);
        }

        public bool IsDirty()
        {
            return IsSegmentDirty(m_inst);
        }

        /// <summary>
        /// Clears the native flag that IsDirty reads.
        /// </summary>
        public void ResetDirty()
        {
            ResetSegmentDirty(m_inst);
        }
    }
}
