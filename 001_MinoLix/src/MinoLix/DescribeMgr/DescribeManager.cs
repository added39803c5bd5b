/*
 * Keeps the registry of on-screen annotation objects for the floor plan: room describes keyed by
 * room or area, wall segment describes keyed by wall, and lists of segment describes keyed by drop
 * ceiling. Other code registers a describe with an Add method and then drives it through this
 * singleton by logic object. Every per-object call does nothing when that object has no entry.
 * Removal and the clear methods call OnDestroy on each describe before dropping it, so describes
 * are torn down here. A wall segment describe gets its extension distance from the wall thickness
 * for the chosen line type, set before the matching show mode.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.OM;
using PritaDex.OM.GPCWrapper;
using MinoLix.Actions;
using MinoLix.DropCeilings;
using MinoLix.UIMgr;

namespace MinoLix.DescribeMgr
{
    internal class DescribeManager : Sington<DescribeManager>
    {
        /// <summary>
        /// 墙段id    内部房间边线对应的逻辑对象id
        /// </summary>
        private Dictionary<int, List<int>> m_segmentObjMap = new Dictionary<int, List<int>>();
        /// <summary>
        /// Exposes the map object itself, and the setter replaces it wholesale rather than merging
        /// entries.
        /// </summary>
        public Dictionary<int, List<int>> SegmentObjMap
        {
            get { return m_segmentObjMap; }
            set { m_segmentObjMap = value; }
        }
        #region RoomDescirbe
        /// <summary>
        /// Each logic object maps to at most one room describe; for Room keys, OnHideRoomEdits also
        /// reads and clears the room's bEditName flag.
        /// </summary>
        private Dictionary<LogicObject, RoomDescribe> m_dicObjRoomDescribe = new Dictionary<LogicObject, RoomDescribe>();
        /// <summary>
        /// Segment describes keyed by logic object; Wall keys also supply the thickness that the
        /// bulk show methods turn into an extension distance.
        /// </summary>
        private Dictionary<LogicObject, WallSegmentDescribe> m_dicObjSegDescribe = new Dictionary<LogicObject, WallSegmentDescribe>();
        /// <summary>
        /// Destroys every room and segment describe, then empties both maps. Reading through the
        /// indexer inside each foreach is allowed because neither map changes until its loop has
        /// ended. Drop ceiling describes are not touched here; ClearDropCeilingDescribe handles
        /// those.
        /// </summary>
        public void OnClear()
        {
            foreach (var item in m_dicObjRoomDescribe)
            {
                m_dicObjRoomDescribe[item.Key].OnDestroy();
            }
            m_dicObjRoomDescribe.Clear();

            foreach (var item in m_dicObjSegDescribe)
            {
                m_dicObjSegDescribe[item.Key].OnDestroy();
            }
            m_dicObjSegDescribe.Clear();
        }
        #endregion

        #region 天花板底线显示
        /// <summary>
        /// Per drop ceiling, the segment describes drawn along its outline. Lists are stored as
        /// passed in, so removal clears the caller's list object too.
        /// </summary>
        private Dictionary<LogicObject, List<WallSegmentDescribe>> m_dicDropCeilSegDes =
            new Dictionary<LogicObject, List<WallSegmentDescribe>>();

        /// <summary>
        /// Destroys and empties each list before clearing the map; enumerating Keys is allowed
        /// because the map itself is only changed after the loop.
        /// </summary>
        public void ClearDropCeilingDescribe()
        {
            foreach (var key in m_dicDropCeilSegDes.Keys)
            {
                List<WallSegmentDescribe> segDes = m_dicDropCeilSegDes[key];
                for (var i = 0; i < segDes.Count; i++)
                {
                    segDes[i].OnDestroy();
                }
                segDes.Clear();
            }
            m_dicDropCeilSegDes.Clear();
        }
        #endregion

        #region RoomDescribe Interface
        /// <summary>
        /// Inserts or replaces; a replaced describe is only dropped from the map, and OnDestroy is
        /// not called on it.
        /// </summary>
        public void AddRoomDescribe(LogicObject obj, RoomDescribe des)
        {
            if (!m_dicObjRoomDescribe.ContainsKey(obj))
            {
                m_dicObjRoomDescribe.Add(obj, des);
            }
            else
            {
                m_dicObjRoomDescribe[obj] = des;
            }
        }

        /// <summary>
        /// Calls OnDestroy before removing the entry so the describe's display is torn down; an
        /// unknown object is ignored.
        /// </summary>
        public void RemoveRoomDescribe(LogicObject obj)
        {
            if (m_dicObjRoomDescribe.ContainsKey(obj))
            {
                m_dicObjRoomDescribe[obj].OnDestroy();
                m_dicObjRoomDescribe.Remove(obj);
            }
        }

        public void OnShowRoomDescribe()
        {
            ShowRoomDescribe(true);
        }
        public void OnHideRoomDescribe()
        {
            ShowRoomDescribe(false);
        }
        /// <summary>
        /// Applies to every registered room describe; the overload below targets a single object.
        /// </summary>
        public void ShowRoomDescribe(bool bShow)
        {
            foreach (var item in m_dicObjRoomDescribe)
            {
                item.Value.OnShow(bShow);
            }
        }

        public void ShowRoomDescribe(LogicObject obj, bool bShow)
        {
            if (CheckRoomDescribe(obj))
            {
                m_dicObjRoomDescribe[obj].OnShow(bShow);
            }
        }

        /// <summary>
        /// Goes through OnShowRoomName for each key, which always finds a describe here because the
        /// keys come from the same map.
        /// </summary>
        public void OnShowRoomNames()
        {
            foreach (var item in m_dicObjRoomDescribe)
            {
                OnShowRoomName(item.Key);
            }
        }

        public void OnShowRoomName(LogicObject obj)
        {
            ShowRoomName(obj, true);
        }

        /// <summary>
        /// Forces every input field closed before hiding the names, so no edit box stays open over
        /// a room whose name is hidden.
        /// </summary>
        public void OnHideRoomNames()
        {
            OnHideRoomEdits(true);
            foreach (var item in m_dicObjRoomDescribe)
            {
                OnHideRoomName(item.Key);
            }
        }

        public void OnHideRoomName(LogicObject obj)
        {
            ShowRoomName(obj, false);
        }

        public void ShowRoomName(LogicObject obj, bool bShow)
        {
            if (m_dicObjRoomDescribe.ContainsKey(obj))
            {
                m_dicObjRoomDescribe[obj].ShowTextName(bShow);
            }
        }

        public void OnShowRoomAcreages()
        {
            foreach (var item in m_dicObjRoomDescribe)
            {
                OnShowRoomAcreage(item.Key);
            }
        }

        public void OnShowRoomAcreage(LogicObject obj)
        {
            ShowRoomAcreage(obj, true);
        }

        public void OnHideRoomAcreages()
        {
            foreach (var item in m_dicObjRoomDescribe)
            {
                OnHideRoomAcreage(item.Key);
            }
        }

        public void OnHideRoomAcreage(LogicObject obj)
        {
            ShowRoomAcreage(obj, false);
        }

        /// <summary>
        /// Routes through the per-object helpers, so every registered describe is updated.
        /// </summary>
        public void ShowRoomAcreages(bool bShow)
        {
            if (bShow)
            {
                OnShowRoomAcreages();
            }
            else
            {
                OnHideRoomAcreages();
            }
        }

        public void ShowRoomAcreage(LogicObject obj, bool bShow)
        {
            if (m_dicObjRoomDescribe.ContainsKey(obj))
            {
                m_dicObjRoomDescribe[obj].ShowAcreage(bShow);
            }
        }

        public void OnShowInputField(LogicObject obj)
        {
            ShowInputField(obj, true);
        }
        public void OnHideInputField(LogicObject obj)
        {
            ShowInputField(obj, false);
        }
        /// <summary>
        /// Private; reached only through OnShowInputField and OnHideInputField.
        /// </summary>
        private void ShowInputField(LogicObject obj, bool bShow)
        {
            if (CheckRoomDescribe(obj))
            {
                m_dicObjRoomDescribe[obj].ShowInputField(bShow);
            }
        }
        public void SetRoomName(LogicObject obj, string name)
        {
            if (CheckRoomDescribe(obj))
            {
                m_dicObjRoomDescribe[obj].SetTextName(name);
            }
        }
        public void SetRoomAcreage(LogicObject obj, string acreage)
        {
            if (CheckRoomDescribe(obj))
            {
                m_dicObjRoomDescribe[obj].SetAcreage(acreage);
            }
        }

        public void SetPosition(LogicObject obj, Vector2 pos)
        {
            if (CheckRoomDescribe(obj))
            {
                m_dicObjRoomDescribe[obj].RefreshPosition(pos);
            }
        }

        public void SetInputFieldText(LogicObject obj, string text)
        {
            if (CheckRoomDescribe(obj))
            {
                m_dicObjRoomDescribe[obj].SetInputFieldText(text);
            }
        }

        /// <summary>
        /// Returns null rather than throwing when obj has no room describe.
        /// </summary>
        public RoomDescribe GetRoomDescribe(LogicObject obj)
        {
            if (CheckRoomDescribe(obj))
            {
                return m_dicObjRoomDescribe[obj];
            }
            return null;
        }

        public bool CheckRoomDescribe(LogicObject obj)
        {
            return m_dicObjRoomDescribe.ContainsKey(obj);
        }
        /// <summary>
        /// With bForce every input field is hidden. Otherwise a Room whose bEditName is set only
        /// has that flag cleared and keeps its field open this time, so the next call hides it. An
        /// Area's field is always hidden, and keys that are neither Room nor Area are left alone.
        /// </summary>
        public void OnHideRoomEdits(bool bForce)
        {
            foreach (var item in m_dicObjRoomDescribe)
            {
                if (bForce)
                {
                    item.Value.ShowInputField(false);
                }
                else
                {
                    Room room = item.Key as Room;
                    if (null != room)
                    {
                        if (false != room.bEditName)
                        {
                            room.bEditName = false;
                        }
                        else
                        {
                            item.Value.ShowInputField(false);
                        }
                    }
                    
                    Area area = item.Key as Area;
                    if(area != null)
                    {
                        item.Value.ShowInputField(false);
                    }
                }
            }
        }
        #endregion

        #region WallSegmentDescribe Interface

        /// <summary>
        /// Same insert-or-replace rule as AddRoomDescribe: the previous segment describe is not
        /// destroyed.
        /// </summary>
        public void AddSegmentDescribe(LogicObject obj, WallSegmentDescribe des)
        {
            if (!m_dicObjSegDescribe.ContainsKey(obj))
            {
                m_dicObjSegDescribe.Add(obj, des);
            }
            else
            {
                m_dicObjSegDescribe[obj] = des;
            }
        }
        public WallSegmentDescribe GetSegmentDescribe(LogicObject obj)
        {
            if (m_dicObjSegDescribe.ContainsKey(obj))
            {
                return m_dicObjSegDescribe[obj];
            }
            return null;
        }

        /// <summary>
        /// Sets the extension distance from the wall thickness: half for Center and the full
        /// thickness for Inter, so a 0.24 wall gives 0.12 or 0.24. Any other line type, a non-Wall
        /// object or an object without a describe leaves it unchanged.
        /// </summary>
        public void UpdateSegmentDescribeWithThickness(LogicObject obj, WallDesLineType lineType)
        {
            WallSegmentDescribe des = GetSegmentDescribe(obj);
            if (des != null)
            {
                Wall wall = obj as Wall;
                if (wall != null)
                {
                    float t = wall.GetThickness();
                    switch (lineType)
                    {
                        case WallDesLineType.Center:
                            des.SetExtDis(t * 0.5f);
                            break;
                        case WallDesLineType.Inter:
                            des.SetExtDis(t);
                            break;
                    }
                }
            }
        }

        public void RemoveSegmentDescribe(LogicObject obj)
        {
            if (m_dicObjSegDescribe.ContainsKey(obj))
            {
                m_dicObjSegDescribe[obj].OnDestroy();
                m_dicObjSegDescribe.Remove(obj);
            }
        }

        public void OnShowSegDescribe()
        {
            ShowSegDescribe(true);
        }
        public void OnHideSegDescribe()
        {
            ShowSegDescribe(false);
        }
        public void ShowSegDescribe(bool bShow)
        {
            foreach (var item in m_dicObjSegDescribe)
            {
                item.Value.OnShow(bShow);
            }
        }
        /// <summary>
        /// Moves an existing describe to the new endpoints; no-op when obj is not registered.
        /// </summary>
        public void OnResetSegDesPosition(LogicObject obj, Vector2 vStart, Vector2 vEnd)
        {
            if (CheckSegDescribe(obj))
            {
                m_dicObjSegDescribe[obj].Reset(vStart, vEnd);
            }
        }

        /// <summary>
        /// Copies the describe's array into a new list, so callers may change the result freely;
        /// null means obj has no segment describe.
        /// </summary>
        public List<ColorSegment2D> GetColorSegment2D(LogicObject obj)
        {
            if (CheckSegDescribe(obj))
            {
                List<ColorSegment2D> list = new List<ColorSegment2D>();
                var segs = m_dicObjSegDescribe[obj].GetColorSegment2D();
                for (int i = 0; i < segs.Length; i++)
                {
                    list.Add(segs[i]);
                }
                return list;
            }
            return null;
        }
        public bool CheckSegDescribe(LogicObject obj)
        {
            return m_dicObjSegDescribe.ContainsKey(obj);
        }

        /// <summary>
        /// Asks every registered segment describe to re-render its text.
        /// </summary>
        public void OnRefreshSegDesUnit()
        {
            foreach (var item in m_dicObjSegDescribe)
            {
                item.Value.OnRefreshText();
            }
        }
        public void UpdateSegDes(LogicObject obj, Vector2 start, Vector2 end)
        {
            if (CheckSegDescribe(obj))
            {
                m_dicObjSegDescribe[obj].OnRefresh();
            }
        }

        /// <summary>
        /// Only stores the two endpoints on the describe; nothing here redraws it.
        /// </summary>
        public void SetSegDesInter(LogicObject obj, Vector2 start, Vector2 end)
        {
            if (CheckSegDescribe(obj))
            {
                m_dicObjSegDescribe[obj].InterStart = start;
                m_dicObjSegDescribe[obj].InterEnd = end;
            }
        }

        public void OnShowSegInterDescribe(LogicObject obj)
        {
            if (CheckSegDescribe(obj))
            {
                m_dicObjSegDescribe[obj].OnShowInter();
            }
        }
        /// <summary>
        /// Every Wall key gets its full thickness as extension distance before switching to the
        /// inner display; non-wall keys switch mode with their distance unchanged.
        /// </summary>
        private void OnShowSegInterDescribe()
        {
            foreach (var item in m_dicObjSegDescribe)
            {
                Wall wall = item.Key as Wall;
                if (wall != null)
                {
                    item.Value.SetExtDis(wall.GetThickness());
                }
                item.Value.OnShowInter();
            }
        }

        public void OnShowCenterDescribe(LogicObject obj)
        {
            if (CheckSegDescribe(obj))
            {
                m_dicObjSegDescribe[obj].OnShowCenter();
            }
        }
        /// <summary>
        /// Same pattern as the inner variant but with half the wall thickness, so 0.2 becomes 0.1.
        /// </summary>
        private void OnShowSegCenterDescribe()
        {
            foreach (var item in m_dicObjSegDescribe)
            {
                Wall wall = item.Key as Wall;
                if (wall != null)
                {
                    item.Value.SetExtDis(wall.GetThickness() * 0.5f);
                }
                item.Value.OnShowCenter();
            }
        }

        /// <summary>
        /// Uses the same half-thickness offset as the center mode but switches each describe to the
        /// divide display.
        /// </summary>
        private void OnShowSegDivideDescribe()
        {
            foreach (var item in m_dicObjSegDescribe)
            {
                Wall wall = item.Key as Wall;
                if (wall != null)
                {
                    item.Value.SetExtDis(wall.GetThickness() * 0.5f);
                }
                item.Value.OnShowDivide();
            }
        }

        /// <summary>
        /// Dispatches to one of the private bulk methods through the singleton instance; any type
        /// other than Center, Inter or Divide changes nothing.
        /// </summary>
        public void UpdateSegDesByType(WallDesLineType type)
        {
            if (type == WallDesLineType.Center)
            {
                Instance().OnShowSegCenterDescribe();
            }
            else if (type == WallDesLineType.Inter)
            {
                Instance().OnShowSegInterDescribe();
            }
            else if(type == WallDesLineType.Divide)
            {
                Instance().OnShowSegDivideDescribe();
            }
        }

        /// <summary>
        /// Same copy as GetColorSegment2D, with null for an unregistered object.
        /// </summary>
        public List<ColorSegment2D> GetSegDescript(LogicObject obj)
        {
            if (CheckSegDescribe(obj))
            {
                List<ColorSegment2D> list = new List<ColorSegment2D>();
                var segs = m_dicObjSegDescribe[obj].GetColorSegment2D();
                for (int i = 0; i < segs.Length; i++)
                {
                    list.Add(segs[i]);
                }
                return list;
            }
            return null;
        }

        public void SetSegment(LogicObject obj, OM.Segment seg)
        {
            if (CheckSegDescribe(obj))
            {
                m_dicObjSegDescribe[obj].SetSegment(seg);
            }
        }
        #endregion

        #region 天花板注释接口

        /// <summary>
        /// Destroys and drops any existing list for obj first, so the key is always absent
        /// afterwards and the new list takes its place.
        /// </summary>
        public void AddDropCeilsDescribe(LogicObject obj, List<WallSegmentDescribe> des)
        {
            RemoveDropCeilsDescribe(obj);
            if (!m_dicDropCeilSegDes.ContainsKey(obj))
            {
                m_dicDropCeilSegDes.Add(obj, des);
            }
        }
        /// <summary>
        /// Calls OnDestroy on each describe and clears the list before removing the key.
        /// </summary>
        public void RemoveDropCeilsDescribe(LogicObject obj)
        {
            if (CheckDropCeilsDescribe(obj))
            {
                List<WallSegmentDescribe> dropCeilDes = m_dicDropCeilSegDes[obj];
                for (var i = 0; i < dropCeilDes.Count; i++)
                {
                    dropCeilDes[i].OnDestroy();
                }
                dropCeilDes.Clear();

                m_dicDropCeilSegDes.Remove(obj);
            }
        }

        /// <summary>
        /// Copies the keys first because entries are removed inside the loop, and removing while
        /// enumerating the dictionary itself would throw.
        /// </summary>
        public void RemoveAllDropCeilsDescribe()
        {
            List<LogicObject> logicObjlist = new List<LogicObject>(m_dicDropCeilSegDes.Keys);
            for (var i = 0; i < logicObjlist.Count; i++)
            {
                List<WallSegmentDescribe> dropCeilDes = m_dicDropCeilSegDes[logicObjlist[i]];
                for (var j = 0; j < dropCeilDes.Count; j++)
                {
                    dropCeilDes[j].OnDestroy();
                }
                dropCeilDes.Clear();

                m_dicDropCeilSegDes.Remove(logicObjlist[i]);
            }
        }

        /// <summary>
        /// Logs and returns null when the drop ceiling has no entry, so callers must check for
        /// null.
        /// </summary>
        public List<WallSegmentDescribe> GetDropCeiliDescribeWithDropCeil(LogicObject obj)
        {
            if (m_dicDropCeilSegDes.ContainsKey(obj))
            {
                return m_dicDropCeilSegDes[obj];
            }
            Debug.Log("Has none WallSegmentDescribe in DescribeManager ");
            return null;
        }

        public bool CheckDropCeilsDescribe(LogicObject obj)
        {
            return m_dicDropCeilSegDes.ContainsKey(obj);
        }

        /// <summary>
        /// Calls the parameterless OnShow on each describe registered for this ceiling; an
        /// unregistered ceiling is ignored.
        /// </summary>
        public void ShowDropCeilDescribe(LogicObject obj)
        {
            if (CheckDropCeilsDescribe(obj))
            {
                var dropCeilDes = m_dicDropCeilSegDes[obj];
                for (var i = 0; i < dropCeilDes.Count; i++)
                {
                    dropCeilDes[i].OnShow();
                }
            }
        }

        /// <summary>
        /// Flattens the color segments of all describes for the ceiling into one new list in list
        /// order: describes with 2 and 3 segments give 5 entries. Null means no entry, while an
        /// empty list means the entry holds no segments.
        /// </summary>
        public List<ColorSegment2D> GetDropCeilsSegDescript(LogicObject obj)
        {
            if (!CheckDropCeilsDescribe(obj))
            {
                return null;
            }

            var dropCeilDes = m_dicDropCeilSegDes[obj];
            List<ColorSegment2D> list = new List<ColorSegment2D>();
            for (var i = 0; i < dropCeilDes.Count; i++)
            {
                var color2DSegments = dropCeilDes[i].GetColorSegment2D();
                for (int j = 0; j < color2DSegments.Length; j++)
                {
                    list.Add(color2DSegments[j]);
                }
            }
            return list;
        }

        #endregion

    }
}
