/*
 * Records a room's drop-ceiling layer, plus each drop ceiling's lamp flag and thickness, before an
 * edit (OnInstantiate) and after it (OnEnd), and restores either state on Undo or Redo. Restoring
 * replaces the room's layer with a copy of the snapshot, has CeilingManager remove the room's
 * ceiling, rebuilds the drop ceilings from the layer, then reapplies thickness and lamp flags
 * matched by ring Guid. Redo reads what OnEnd stored, so OnEnd has to run before Redo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using UnityEngine;
using MinoLix.DropCeilings;

namespace MinoLix.Actions
{
    class DropCeiling2DAction : ActionBase
    {
        /// <summary>
        /// Deep copy of the layer taken in OnInstantiate; m_NewLayer is taken in OnEnd.
        /// </summary>
        private OperationLayer m_OldLayer;              //顶角线图层
        private OperationLayer m_NewLayer;              //顶角线图层
        private List<DropCeiling> m_OldListDropCeiling; //房间中顶角线
        private List<DropCeiling> m_NewListDropCeiling; //房间中顶角线

        /// <summary>
        /// Index i of these lists and of m_OldListDropCeiling describe the same drop ceiling, so an
        /// index from SameDropCeiling is valid for all three.
        /// </summary>
        private List<bool> m_OldListDropCeilingLamp; //房间中所有顶角线是否带灯带
        private List<bool> m_NewListDropCeilingLamp; //房间中所有顶角线是否带灯带

        private List<float> m_OldListDropCeilDesData; //房间中所有顶角线厚度数据
        private List<float> m_NewListDropCeilDesData; //房间中所有顶角线厚度数据


        private Room m_Room;                            //顶角线所在的房间

        /// <summary>
        /// 实例化Tag操作
        /// </summary>
        /// <param name="obj">顶角线所在的房间</param>
        /// <param name="args">参数</param>
        public override void OnInstantiate(object obj, params object[] args)
        {
            // When obj is not a Room, m_Room is null and the next line throws on it.
            m_Room = obj as Room;
            // Deep copied so later edits to the room's live layer leave the snapshot as it was.
            m_OldLayer = OperationLayer.DeepCopyTo(m_Room.GetDropCeilsLayer());

            m_OldListDropCeiling = new List<DropCeiling>();
            m_OldListDropCeilingLamp = new List<bool>();
            m_OldListDropCeilDesData = new List<float>();

            List<DropCeiling> oldDropCeils = m_Room.GetDropCeils();
            for (int i = 0; i < oldDropCeils.Count; i++)
            {
                m_OldListDropCeiling.Add(DropCeiling.CopyDropCeiling(oldDropCeils[i]));
                m_OldListDropCeilingLamp.Add(oldDropCeils[i].IsAttachLamp);
                m_OldListDropCeilDesData.Add(oldDropCeils[i].Data.Thickness);
            }
        }

        /// <summary>
        /// 在点击操作开始时执行
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Changes nothing; it returns false only when no Room was passed to OnInstantiate.
            return m_Room != null;
        }

        /// <summary>
        /// 当操作事件结束时执行
        /// </summary>
        public override void OnEnd()
        {
            m_NewLayer = OperationLayer.DeepCopyTo(m_Room.GetDropCeilsLayer());

            m_NewListDropCeiling = new List<DropCeiling>();
            m_NewListDropCeilingLamp = new List<bool>();
            m_NewListDropCeilDesData = new List<float>();
            List<DropCeiling> newDropCeils = m_Room.GetDropCeils();
            for (int i = 0; i < newDropCeils.Count; i++)
            {
                m_NewListDropCeiling.Add(DropCeiling.CopyDropCeiling(newDropCeils[i]));
                m_NewListDropCeilingLamp.Add(newDropCeils[i].IsAttachLamp);
                m_NewListDropCeilDesData.Add(newDropCeils[i].Data.Thickness);
            }
        }
        /// <summary>
        /// 顶角线Tag操作的撤销
        /// </summary>
        public override void Undo()
        {
            // The current drop ceilings are cleared before the layer is swapped.
            m_Room.ClearDropCeils();

            // The settings are written into the stored snapshot, and the room then gets a fresh
            // deep copy of it, so the snapshot itself is never handed to the room and can serve
            // repeated Undo calls.
            m_OldLayer.SetDefaultExtent(0.01f);
            m_OldLayer.SetPointRadius(0.12f);
            m_OldLayer.PointTolerance = 0.03f;
            m_Room.SetDropCeilsLayer(OperationLayer.DeepCopyTo(m_OldLayer));
            m_Room.GetDropCeilsLayer().PostChanged(null);

            Sington<CeilingManager>.Instance().RemoveCeilingAtRoom(m_Room);
            // The drop ceilings are rebuilt from the restored layer; their thickness and lamp flag
            // are then taken from the snapshot below.
            m_Room.CreateDropCeiling();
            var curList = m_Room.GetDropCeils();

            
            // Values are restored only when the rebuilt count equals the snapshot's: with 3 saved
            // and 3 rebuilt, each rebuilt ceiling is matched by Guid; with 3 saved and 2 rebuilt,
            // none is touched.
            if (curList.Count == m_OldListDropCeiling.Count)
            {
                for (int i = 0; i < curList.Count; i++)
                {
                    int index = SameDropCeiling(curList[i], m_OldListDropCeiling);
                    // -1 means no saved ceiling has this ring's Guid; that ceiling keeps the
                    // values it was rebuilt with.
                    if (index >= 0)
                    {
                        curList[i].Data.Thickness = m_OldListDropCeilDesData[index];
                        curList[i].IsAttachLamp = m_OldListDropCeilingLamp[index];
                    }
                }
            }
        }


        /// <summary>
        /// 顶角线Tag操作的重做
        /// </summary>
        public override void Redo()
        {
            // Same steps as Undo, using the state OnEnd recorded.
            m_Room.ClearDropCeils();

            m_NewLayer.SetDefaultExtent(0.01f);
            m_NewLayer.SetPointRadius(0.12f);
            m_NewLayer.PointTolerance = 0.03f;
            m_Room.SetDropCeilsLayer(OperationLayer.DeepCopyTo(m_NewLayer));
            m_Room.GetDropCeilsLayer().PostChanged(null);

            Sington<CeilingManager>.Instance().RemoveCeilingAtRoom(m_Room);
            m_Room.CreateDropCeiling();

            var curList = m_Room.GetDropCeils();
            if (curList.Count == m_NewListDropCeiling.Count)
            {
                for (int i = 0; i < curList.Count; i++)
                {
                    int index = SameDropCeiling(curList[i] , m_NewListDropCeiling);
                    if (index >= 0)
                    {
                        curList[i].Data.Thickness = m_NewListDropCeilDesData[index];
                        curList[i].IsAttachLamp = m_NewListDropCeilingLamp[index];
                    }
                }
            }
        }

        /// <summary>
        /// 判断重做后得到的顶角线是否是Tag的起始量，按相同的Guid判断
        /// </summary>
        /// <param name="drop">重做后的DropCeiling</param>
        /// <param name="dropCeils">DropCeiling列表</param>
        /// <returns></returns>
        private int SameDropCeiling(DropCeiling drop, List<DropCeiling> dropCeils)
        {
            // Linear search; the first ceiling whose ring has an equal Guid wins.
            for (int i = 0; i < dropCeils.Count; i++)
            {
                if (dropCeils[i].GetRing().GetGuid().Equals(drop.GetRing().GetGuid()))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Writes each segment's ends, each vertex and each closed ring's vertices of the layer to
        /// the Unity log.
        /// </summary>
        private void DebugLayer(OperationLayer layer)
        {
            List<Segment> oldSeg = layer.GetLayerSegmentList();
            for (int i = 0; i < oldSeg.Count; i++)
            {
                Debug.Log("Segment start" + i + oldSeg[i].GetStart().GetVector());
                Debug.Log("Segment End" + i + oldSeg[i].GetEnd().GetVector());
            }
            List<OperationVertex> oldVert = layer.GetLayerVertexList();
            for (int i = 0; i < oldVert.Count; i++)
            {
                Debug.Log("OperationVertex" + i + oldVert[i].GetVector());
            }
            List<Ring> oldDrop = layer.GetLayerClosedRingList();
            for (int i = 0; i < oldDrop.Count; i++)
            {
                List<OperationVertex> vert = oldDrop[i].GetVertexArray();
                for (int j = 0; j < vert.Count; j++)
                {
                    Debug.Log("Ring" + i + vert[j].GetVector());
                }
            }
            Debug.Log("Segment After::::::::::::::::::::::::::::::::::");
        }
    }
}
