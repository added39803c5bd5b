/*
 * Records one structural edit of a floor as a single undoable step by snapshotting the floor
 * twice. OnInstantiate stores a deep copy of the floor's operation layer along with its rooms,
 * walls, draggable 2D items, pillars and flues, and OnEnd stores the same set after the edit.
 * Geometry is not stored per object: each room keeps the index of its ring, and each wall or item
 * keeps the index of its segment within the layer, while pillars, flues and items also keep 2D
 * positions. Undo and Redo delete one snapshot's objects, install a fresh copy of the other layer,
 * rebind the other snapshot's objects by index, then rebuild rooms and refresh the UI.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.OM;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Actions
{
    public class FloorBaseStructureChangeAction : ActionBase
    {
        //操作楼层
        private Floor m_floor;

        //开始
        List<Room>             m_StartRoomLst             = new List<Room>();
        /// <summary>
        /// Parallel to m_StartRoomLst: entry i is the position of room i's ring in the start layer,
        /// read while that layer was the live one.
        /// </summary>
        List<int>              m_StartRoomRingIdxLst      = new List<int>();
        List<Wall>             m_StartWallLst             = new List<Wall>();
        /// <summary>
        /// Entry i is the segment index of wall i in the start layer, so the wall can be rebound to
        /// the matching segment of a restored layer copy.
        /// </summary>
        List<int>              m_StartWallSegIdxLst       = new List<int>();
        List<Draggable2DItem>  m_StartDraggable2DItemLst  = new List<Draggable2DItem>();
        /// <summary>
        /// Index of the segment each draggable item is attached to, paired by position with the
        /// item position list below.
        /// </summary>
        List<int>              m_StartDraggable2DItemSegIdxLst = new List<int>();
        List<Vector2>          m_StartDraggable2DItemPosLst = new List<Vector2>();
        List<Pillar>           m_StartPillarLst  = new List<Pillar>();
        List<Vector2>          m_StartPillarPosLst = new List<Vector2>();
        List<Flue>             m_StartFlueLst = new List<Flue>();
        List<Vector2>          m_StartFluePosLst = new List<Vector2>();

        /// <summary>
        /// Deep copy of the operation layer taken before the edit. Undo installs another copy of it
        /// instead of the snapshot itself, so this snapshot stays unchanged across repeated undo
        /// and redo.
        /// </summary>
        OperationLayer         m_StartLayer;
        Draw2D.TurnOverType    m_StartTurnOverType = Draw2D.TurnOverType.None;

        //结束
        List<Room>              m_EndRoomLst              = new List<Room>();
        /// <summary>
        /// The end-state lists mirror the start lists and are filled by OnEnd under the same index
        /// and position rules.
        /// </summary>
        List<int>               m_EndRoomRingIdxLst       = new List<int>();
        List<Wall>              m_EndWallLst              = new List<Wall>();
        List<int>               m_EndWallSegIdxLst        = new List<int>();
        List<Draggable2DItem>   m_EndDraggable2DItemLst   = new List<Draggable2DItem>();
        List<int>               m_EndDraggable2DItemSegIdxLst = new List<int>();
        List<Vector2>           m_EndDraggable2DItemPosLst = new List<Vector2>();
        List<Pillar>            m_EndPillarLst            = new List<Pillar>();
        List<Vector2>           m_EndPillarPosLst = new List<Vector2>();
        List<Flue>              m_EndFlueLst = new List<Flue>();
        List<Vector2>           m_EndFluePosLst = new List<Vector2>();

        OperationLayer          m_EndLayer;
        Draw2D.TurnOverType     m_EndTurnOverType = Draw2D.TurnOverType.None;
        
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_floor = obj as Floor;

            // The layer is copied before any index is read, and every index below is taken from
            // the live layer that this copy duplicates.
            m_StartLayer = OperationLayer.DeepCopy(m_floor.OpLayer);
            
            m_StartRoomLst = m_floor.GetRooms();
            m_StartWallLst = m_floor.GetWalls();
            m_StartDraggable2DItemLst = m_floor.GetAllDraggable2DItems();
            m_StartPillarLst = m_floor.GetPillars();
            m_StartFlueLst = m_floor.GetFlues();

            // The index and position lists are built after the object lists because entry i is
            // read from object i. The lists stay parallel so the Recover methods can pair object i
            // with index or position i.
            InitRoomRingIdxLst(ref m_StartRoomRingIdxLst, m_StartRoomLst);
            InitWallSegIdxLst(ref m_StartWallSegIdxLst, m_StartWallLst);
            InitDraggable2DItemSegIdxLst(ref m_StartDraggable2DItemSegIdxLst, m_StartDraggable2DItemLst);
            InitDraggable2DItemPosLst(ref m_StartDraggable2DItemPosLst, m_StartDraggable2DItemLst);
            InitPillarPosLst(ref m_StartPillarPosLst, m_StartPillarLst);
            InitFluePosLst(ref m_StartFluePosLst, m_StartFlueLst);

            // The turn-over state is saved alongside the geometry and is put back near the end of
            // Undo and Redo.
            m_StartTurnOverType = m_floor.TurnOverType;
        }

        public override void OnEnd()
        {
            // Captures the floor after the edit with the same steps as OnInstantiate, so the end
            // lists line up with the end layer copy.
            m_EndLayer = OperationLayer.DeepCopy(m_floor.OpLayer);

            m_EndRoomLst = m_floor.GetRooms();
            m_EndWallLst = m_floor.GetWalls();
            m_EndDraggable2DItemLst = m_floor.GetAllDraggable2DItems();
            m_EndPillarLst = m_floor.GetPillars();
            m_EndFlueLst = m_floor.GetFlues();
                        
            InitRoomRingIdxLst(ref m_EndRoomRingIdxLst, m_EndRoomLst);
            InitWallSegIdxLst(ref m_EndWallSegIdxLst, m_EndWallLst);
            InitDraggable2DItemSegIdxLst(ref m_EndDraggable2DItemSegIdxLst, m_EndDraggable2DItemLst);
            InitDraggable2DItemPosLst(ref m_EndDraggable2DItemPosLst, m_EndDraggable2DItemLst);
            InitPillarPosLst(ref m_EndPillarPosLst, m_EndPillarLst);
            InitFluePosLst(ref m_EndFluePosLst, m_EndFlueLst);
            
            m_EndTurnOverType = m_floor.TurnOverType;

            UpdateHouseAreaInfo();
        }

        public override bool Execute()
        {
            // True whenever a floor was supplied. Start and end states are not compared, so an
            // edit that changed nothing still returns true.
            return m_floor != null;
        }

        public override void Undo()
        {
            // Everything the edit produced is removed before the layer those objects were bound to
            // is replaced.
            DeleteRooms(m_EndRoomLst);
            DeleteWalls(m_EndWallLst);
            DeleteDraggable2DItems(m_EndDraggable2DItemLst);
            DeleteFlues(m_EndFlueLst);
            DeletePillars(m_EndPillarLst);

            // A fresh deep copy is installed so that later edits to the live layer cannot alter
            // m_StartLayer. PostChanged(null) then signals the change before any objects are
            // rebound.
            m_floor.OpLayer = OperationLayer.DeepCopy(m_StartLayer);
            m_floor.OpLayer.PostChanged(null);

            // Rebinding must follow the layer swap because the stored indices address the restored
            // layer's ring and segment lists. For example, a room whose ring was at index 2 when
            // captured is given layerRings[2] of the new copy.
            RecoverRooms(m_StartRoomLst, m_StartRoomRingIdxLst);
            RecoverWalls(m_StartWallLst, m_StartWallSegIdxLst);
            RecoverDraggable2DItems(m_StartDraggable2DItemLst, m_StartDraggable2DItemSegIdxLst, m_StartDraggable2DItemPosLst);
            RecoverFlues(m_StartFlueLst, m_StartFluePosLst);
            RecoverPillars(m_StartPillarLst, m_StartPillarPosLst);

            // With all objects back, rooms are re-split and regions are rebuilt from the restored
            // geometry.
            RefreshRoom();

            m_floor.TurnOverType = m_StartTurnOverType;
            UpdateHouseAreaInfo();
        }

        public override void Redo()
        {
            // Mirror of Undo with the roles swapped: the start-state objects are deleted, then the
            // end snapshot is installed and rebound.
            DeleteRooms(m_StartRoomLst);
            DeleteWalls(m_StartWallLst);
            DeleteDraggable2DItems(m_StartDraggable2DItemLst);
            DeleteFlues(m_StartFlueLst);
            DeletePillars(m_StartPillarLst);

            m_floor.OpLayer = OperationLayer.DeepCopy(m_EndLayer);
            m_floor.OpLayer.PostChanged(null);

            RecoverRooms(m_EndRoomLst, m_EndRoomRingIdxLst);
            RecoverWalls(m_EndWallLst, m_EndWallSegIdxLst);
            RecoverDraggable2DItems(m_EndDraggable2DItemLst, m_EndDraggable2DItemSegIdxLst, m_EndDraggable2DItemPosLst);
            RecoverFlues(m_EndFlueLst, m_EndFluePosLst);
            RecoverPillars(m_EndPillarLst, m_EndPillarPosLst);

            RefreshRoom();

            m_floor.TurnOverType = m_EndTurnOverType;
            UpdateHouseAreaInfo();
        }

        /// <summary>
        /// Fills ringIdxLst, in room order, with the index the current layer reports for each
        /// room's ring. The list is cleared first, so a second call replaces the entries instead of
        /// appending to them.
        /// </summary>
        void InitRoomRingIdxLst(ref List<int> ringIdxLst, List<Room> roomLst)
        {
            ringIdxLst.Clear();
            for (int i=0; i<roomLst.Count; ++i)
            {
                Ring ring = roomLst[i].GetRing();
                int index = m_floor.OpLayer.GetRingIndex(ring);
                ringIdxLst.Add(index);
            }
        }

        /// <summary>
        /// Same scheme for walls, using the index of each wall's segment.
        /// </summary>
        void InitWallSegIdxLst(ref List<int> wallSegIdxLst, List<Wall> wallLst)
        {
            wallSegIdxLst.Clear();
            for (int i=0; i<wallLst.Count; ++i)
            {
                Segment seg= wallLst[i].GetSegment();
                int index = m_floor.OpLayer.GetSegmentIndex(seg);
                wallSegIdxLst.Add(index);
            }
        }

        /// <summary>
        /// Records, for each draggable item, the index of the segment its drag info is attached to.
        /// </summary>
        void InitDraggable2DItemSegIdxLst(ref List<int> itemSegIdxLst, List<Draggable2DItem> itemLst)
        {
            itemSegIdxLst.Clear();
            for (int i=0; i<itemLst.Count; ++i)
            {
                Segment seg = itemLst[i].GetDragInfo().GetAttachSeg();
                int index = m_floor.OpLayer.GetSegmentIndex(seg);
                itemSegIdxLst.Add(index);
            }
        }

        /// <summary>
        /// Records each draggable item's position from its drag info, in the same order as the
        /// segment indices.
        /// </summary>
        void InitDraggable2DItemPosLst(ref List<Vector2> itemPosLst, List<Draggable2DItem> itemLst)
        {
            itemPosLst.Clear();
            for (int i = 0; i < itemLst.Count; ++i)
            {
                Vector2 pos = itemLst[i].GetDragInfo().GetvPos();
                itemPosLst.Add(pos);
            }
        }

        /// <summary>
        /// Records each pillar's 2D position so RecoverPillars can place it again.
        /// </summary>
        void InitPillarPosLst(ref List<Vector2> itemPosLst, List<Pillar> itemLst)
        {
            itemPosLst.Clear();
            for (int i = 0; i < itemLst.Count; ++i)
            {
                Vector2 pos = itemLst[i].Get2DPos();
                itemPosLst.Add(pos);
            }
        }

        /// <summary>
        /// Same as InitPillarPosLst, but for flues.
        /// </summary>
        void InitFluePosLst(ref List<Vector2> itemPosLst, List<Flue> itemLst)
        {
            itemPosLst.Clear();
            for (int i = 0; i < itemLst.Count; ++i)
            {
                Vector2 pos = itemLst[i].Get2DPos();
                itemPosLst.Add(pos);
            }
        }

        void DeleteWalls(List<Wall> walls)
        {
            for (int i = 0; i < walls.Count; ++i)
            {
                m_floor.DeleteWall(walls[i]);
            }
        }

        void DeleteRooms(List<Room> rooms)
        {
            for (int i = 0; i < rooms.Count; ++i)
            {
                m_floor.DeleteRoom(rooms[i]);
            }
        }

        /// <summary>
        /// Draggable items are removed through the WinDoorOperation singleton, not through the
        /// floor.
        /// </summary>
        void DeleteDraggable2DItems(List<Draggable2DItem> items)
        {
            for (int i=0; i< items.Count; ++i)
            {
                Sington<WinDoorOperation>.Instance().DeleteDragItem(items[i]);
            }
        }

        void DeletePillars(List<Pillar> pillars)
        {
            for (int i = 0; i < pillars.Count; ++i)
            {
                Sington<PillarOperation>.Instance().DeletePillar(pillars[i]);
            }
        }

        void DeleteFlues(List<Flue> flues)
        {
            for (int i = 0; i < flues.Count; ++i)
            {
                Sington<FlueOperation>.Instance().DeleteFlue(flues[i]);
            }
        }

        /// <summary>
        /// For each room, calls Recover, binds the room to the ring at its stored index in the
        /// current layer's closed-ring list, and adds it back to the floor. ringIdxLst needs at
        /// least rooms.Count entries, and each entry must fall within the ring list.
        /// </summary>
        void RecoverRooms(List<Room> rooms, List<int> ringIdxLst)
        {
            List<Ring> layerRings = m_floor.OpLayer.GetLayerClosedRingList();
            for (int i=0; i<rooms.Count; ++i)
            {
                Room room = rooms[i];
                room.Recover();
                Ring ring = layerRings[ringIdxLst[i]];
                room.Init(ring);
                m_floor.AddRoom(room);
            }
        }

        /// <summary>
        /// Rebinds walls to segments by stored index in the same way as rooms, and keeps the wall
        /// edit view in step with the result.
        /// </summary>
        void RecoverWalls(List<Wall> walls, List<int> wallSegIdxLst)
        {
            List<Segment> layerSegs = m_floor.OpLayer.GetLayerSegmentList();
            bool bSelectedWallExist = false;
            for (int i = 0; i < walls.Count; ++i)
            {
                Wall wall = walls[i];
                wall.Recover();
                Segment seg = layerSegs[wallSegIdxLst[i]];
                wall.Init(seg);
                m_floor.AddWall(wall);

                // If the wall edit view's selected wall is one of the recovered walls, the view's
                // data is reset. If none of them matches, the edit box is hidden after the loop.
                if (Sington<UIController>.Instance().GetView<Draw2D.WallEditView>().SeledtedWall == wall)
                {
                    bSelectedWallExist = true;
                    Sington<UIController>.Instance().GetView<Draw2D.WallEditView>().ResetData();
                }
            }

            if (!bSelectedWallExist)
            {
                Sington<UIHelper>.Instance().ShowWallEditBox(false);
            }
        }

        /// <summary>
        /// Each pillar is added back to the floor returned by its own GetOwner, which need not be
        /// m_floor, and is positioned only after it has been added.
        /// </summary>
        void RecoverPillars(List<Pillar> pillars, List<Vector2> pillarPosLst)
        {
            for (int i = 0; i < pillars.Count; ++i)
            {
                Pillar pillar = pillars[i];
                pillar.Recover();
                pillar.GetOwner<Floor>().AddPillar(pillar);
                pillar.SetPos(pillarPosLst[i]);
            }
        }

        /// <summary>
        /// Same as RecoverPillars, but for flues, placing each one with SetvPos.
        /// </summary>
        void RecoverFlues(List<Flue> flues, List<Vector2> FluePosLst)
        {
            for (int i = 0; i < flues.Count; ++i)
            {
                Flue flue = flues[i];
                flue.Recover();
                flue.GetOwner<Floor>().AddFlue(flue);
                flue.SetvPos(FluePosLst[i]);
            }
        }

        /// <summary>
        /// Each item is recovered through its LogicObject base and reattached, with its stored
        /// position, to the segment at its stored index in the current layer. It is then updated
        /// from that drag info and registered again with WinDoorOperation.
        /// </summary>
        void RecoverDraggable2DItems(List<Draggable2DItem> items, List<int> itemsSegIdxLst, List<Vector2> itemPosLst)
        {
            List<Segment> layerSegs = m_floor.OpLayer.GetLayerSegmentList();
            for (int i = 0; i < items.Count; ++i)
            {
                Draggable2DItem item = items[i];
                ((object)item as LogicObject).Recover();

                Drag2DInfo dragInfo = item.GetDragInfo();
                Segment attachSeg = layerSegs[itemsSegIdxLst[i]];
                // The stored Vector2 widens to a Vector3 with z set to 0 through Unity's implicit
                // conversion.
                Vector3 pos = itemPosLst[i];
                dragInfo.AttachSegmentPure(attachSeg, pos);

                item.UpdateWithDragInfo();

                Sington<WinDoorOperation>.Instance().AddDragItem(item);
            }
        }

        /// <summary>
        /// Splits rooms, updates the floor's regions, then updates room regions, in that order.
        /// </summary>
        void RefreshRoom()
        {
            m_floor.SplitRooms();
            m_floor.UpdateRegions();
            m_floor.UpdateRoomRegion(true);
        }

        /// <summary>
        /// Destroys through SpawnManager each item that is an Object3D already marked deleted, then
        /// empties the list whatever it held.
        /// </summary>
        void ClearDraggable2DItemLst(List<Draggable2DItem> items)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                Object3D obj = items[i] as Object3D;
                if (obj != null && obj.IsDeleted())
                {
                    Sington<SpawnManager>.Instance().Destroy(obj);
                }
            }

            items.Clear();
        }

        /// <summary>
        /// Same as ClearDraggable2DItemLst, but for pillars.
        /// </summary>
        void ClearPillarLst(List<Pillar> objs)
        {
            for (int i = 0; i < objs.Count; ++i)
            {
                Pillar obj = objs[i] as Pillar;
                if (obj != null && obj.IsDeleted())
                {
                    Sington<SpawnManager>.Instance().Destroy(obj);
                }
            }

            objs.Clear();
        }

        /// <summary>
        /// Asks the global 2D view to redraw the house information. OnEnd, Undo and Redo each call
        /// this as their last step.
        /// </summary>
        void UpdateHouseAreaInfo()
        {
            Sington<UIController>.Instance().GetView<Draw2D.Draw2DGlobalView>().RefreshHouseInfoShow();
        }

        /// <summary>
        /// Opens this action on the 2D action manager with the floor as its target. Structural
        /// edits to the floor belong between this call and End.
        /// </summary>
        public static void Begin(Floor floor)
        {
            ActionManager.Get(ActionType.AMT_2D).Begin<FloorBaseStructureChangeAction>(floor);
        }

        /// <summary>
        /// Closes the open 2D action, passing bDiscard through and handing over the 2D view's
        /// undo/redo refresh as the callback.
        /// </summary>
        public static void End(bool bDiscard = false)
        {
            ActionManager.Get(ActionType.AMT_2D).End(bDiscard, Sington<UIController>.Instance().GetView<Draw2D.Draw2DView>().UpdateUndoRedo);
        }
    }
}
