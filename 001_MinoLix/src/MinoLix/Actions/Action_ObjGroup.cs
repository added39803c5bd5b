/*
 * Implements undoable grouping operations on scene objects: packing a selection into an
 * ObjectGroup, unpacking one, spawning a group from a stored group resource, and deleting groups.
 * Each action keeps its ObjectGroup and member list alive after deletion. Undo and Redo toggle it
 * with DeleteMe and Recover rather than creating a new one, with UpdateMembers re-linking the
 * remembered children. Pack and unpack are mirror images: one action's Execute/Redo steps match
 * the other's Undo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game;
using MinoLix.Game.Main;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.DatabaseTableObj;
using MinoLix.DatabaseOption;

namespace MinoLix.Actions
{
    /// <summary>
    /// 打组
    /// </summary>
    class ObjGroupPackAction : ActionBase
    {
        /// <summary>
        /// Null entries are removed so the count check in Execute reflects real objects only.
        /// </summary>
        override public void OnInstantiate(object obj, params object[] args)
        {
            var lstObjPacked = obj as List<Object3D>;
            if (lstObjPacked == null)
                return;
            m_UnpackedObjs.AddRange(lstObjPacked);
            m_UnpackedObjs.RemoveAll((test) => { return test == null; });
        }
        /// <summary>
        /// Fewer than two objects is not a group, so Execute returns false. Selection and the gizmo
        /// are cleared before the new group is spawned and selected.
        /// </summary>
        override public bool Execute()
        {
            if (m_UnpackedObjs.Count < 2)
                return false;
            Sington<SelectionManager>.Instance().Clear();
            Sington<Axis3D>.Instance().HideAxis();
            Vector3 vPosition;
            Vector3 vScale;
            Quaternion qRotation;
            PlaceType placeType;
            LogicObject owner;
            // The group's position, scale, rotation, place type and owner are all derived from the
            // members, so none are passed in.
            ObjectGroup.CaculateSpawnInfo(m_UnpackedObjs, out vPosition, out vScale, out qRotation, out placeType, out owner);
            m_ObjGroup = Sington<SpawnManager>.Instance()
                .Spawn<ObjectGroup>(owner, "", vPosition, vScale, qRotation, Vector3.one, m_UnpackedObjs, placeType);
            m_ObjGroup.SelectMe(true);
            Sington<UIHelper>.Instance().LogMessage("已打组！", MessageColor.Black);
            return m_ObjGroup != null;
        }
        /// <summary>
        /// Unpacks first, so the members are released, then deletes the group shell; Redo reverses
        /// this with Recover then UpdateMembers.
        /// </summary>
        override public void Undo()
        {
            if (m_ObjGroup != null)
            {
                Sington<SelectionManager>.Instance().Clear();
                m_ObjGroup.Unpack();
                m_ObjGroup.DeleteMe();
                Sington<UIHelper>.Instance().LogMessage("已解组！", MessageColor.Black);
            }
        }
        override public void Redo()
        {
            if (m_ObjGroup != null)
            {
                m_ObjGroup.Recover();
                m_ObjGroup.UpdateMembers(m_UnpackedObjs);
                Sington<UIHelper>.Instance().LogMessage("已打组！", MessageColor.Black);
            }
        }

        /// <summary>
        /// True once Execute has produced a group.
        /// </summary>
        public bool IsEndAction()
        {
            return m_ObjGroup != null;
        }
        public ObjectGroup Inst
        {
            get
            {
                return m_ObjGroup;
            }
        }
        #region Private
        private List<Object3D> m_UnpackedObjs = new List<Object3D>();
        ObjectGroup m_ObjGroup;
        #endregion
    }

    /// <summary>
    /// 解组
    /// </summary>
    public class ObjGroupUnpackAction : ActionBase
    {
        /// <summary>
        /// Children are copied at instantiation so Undo can rebuild membership after Execute has
        /// unpacked the group.
        /// </summary>
        override public void OnInstantiate(object obj, params object[] args)
        {
            m_objGroup = obj as ObjectGroup;
            if (m_objGroup != null)
            {
                m_UnpackedObjs.AddRange(m_objGroup.Children);
            }
        }
        /// <summary>
        /// Deselects and hides the gizmo before unpacking, then deletes the emptied group object.
        /// </summary>
        override public bool Execute()
        {
            if (m_objGroup == null)
                return false;
            Sington<Axis3D>.Instance().HideAxis();
            m_objGroup.SelectMe(false);
            m_objGroup.Unpack();
            m_objGroup.DeleteMe();
            Sington<UIHelper>.Instance().LogMessage("已解组！", MessageColor.Black);
            return true;
        }
        override public void Undo()
        {
            if (m_objGroup != null)
            {
                m_objGroup.Recover();
                m_objGroup.UpdateMembers(m_UnpackedObjs);
                Sington<UIHelper>.Instance().LogMessage("已打组！", MessageColor.Black);
            }
        }
        override public void Redo()
        {
            if (m_objGroup != null)
            {
                Sington<SelectionManager>.Instance().Clear();
                m_objGroup.Unpack();
                m_objGroup.DeleteMe();
                Sington<UIHelper>.Instance().LogMessage("已解组！", MessageColor.Black);
            }
        }

        #region Private
        private List<Object3D> m_UnpackedObjs = new List<Object3D>();
        private ObjectGroup m_objGroup;
        #endregion
    }

    /// <summary>
    /// 生成ObjectGroup
    /// </summary>
    public class ObjGroupCreateAction : ActionBase
    {
        /// <summary>
        /// Expects args as ObjGroupResource, Vector3 position, Quaternion rotation. With fewer than
        /// three arguments m_ResInfo stays null and Execute returns false.
        /// </summary>
        override public void OnInstantiate(object obj, params object[] args)
        {
            m_Owner = obj as LogicObject;
            if (args.Length > 2)
            {
                m_ResInfo = args[0] as ObjGroupResource;
                m_vPosition = (Vector3)args[1];
                m_qRotation = (Quaternion)args[2];
            }
        }

        override public bool Execute()
        {
            if (m_ResInfo == null)
                return false;
            // The group description is JSON. A description that fails to parse, or lists fewer
            // than two members, produces no group.
            var dataInfo = ObjGroupDataInfo.FromJsonString(m_ResInfo.ObjGroupDescription, m_ResInfo.Guid);
            if (dataInfo == null || dataInfo.SingleInfos.Count < 2)
                return false;
            List<Object3D> lstSpawnedObjs = new List<Object3D>();
            string strTableName = TableBase.GetTableName<Resource>();
            for (int i = 0; i < dataInfo.SingleInfos.Count; ++i)
            {
                var tmpInfo = dataInfo.SingleInfos[i];
                // Each member's Resource row is looked up by its Guid in the Resource table.
                var dictIndexs = new Dictionary<string, object>() { { "Guid", tmpInfo.m_GUID } };
                var tmpRes = Sington<DatabaseHelper>.Instance().SelectDataOne<Resource>(strTableName, dictIndexs);
                // Relative offsets are rotated by the group rotation and then shifted by the group
                // position. For example, 90 degrees about Y turns relative (1,0,0) into (0,0,-1),
                // which with position (5,0,0) places the member at (5,0,-1). Scale is taken as
                // stored, not combined with anything.
                Quaternion qRotation = m_qRotation * tmpInfo.GetRelativeRotation();
                Vector3 vPosition = m_qRotation * tmpInfo.GetRelativePosition() + m_vPosition;
                Vector3 vScale = tmpInfo.GetRelativeScale();
                var tmpObj3D = Object3D.Spawn<Furniture>(
                    m_Owner, tmpRes.GetAssetPathByLevel(), tmpRes.GetSize(),
                    vPosition, qRotation, vScale,
                    tmpRes.DeepCopy(), (PlaceType)tmpRes.Position);
                // Applies the member's stored material settings to the spawned furniture before it
                // joins the group.
                tmpObj3D.LoadMatRes(tmpInfo);
                lstSpawnedObjs.Add(tmpObj3D);
            }

            // Instantiate takes no arguments, so it must follow QuickInstance, which is given the
            // spawned members.
            ObjectGroupTemplate.QuickInstance(lstSpawnedObjs);
            m_Instance = ObjectGroupTemplate.Instantiate();
            if (m_Instance != null)
            {
                // The new group takes the Guid and Name from the parsed description.
                m_Instance.DataInfo.Guid = dataInfo.Guid;
                m_Instance.DataInfo.Name = dataInfo.Name;
            }
            return m_Instance != null;
        }
        /// <summary>
        /// Undo and Redo hide and restore the same group instance; the members are not spawned
        /// again.
        /// </summary>
        override public void Undo()
        {
            if(m_Instance != null)
            {
                m_Instance.DeleteMe();
            }
        }
        override public void Redo()
        {
            if(m_Instance != null)
            {
                m_Instance.Recover();
            }
        }
        public ObjectGroup Inst
        {
            get
            {
                return m_Instance;
            }
        }

        #region Private
        protected ObjectGroup m_Instance;
        protected LogicObject m_Owner;
        protected ObjGroupResource m_ResInfo;
        protected Vector3 m_vPosition = Vector3.zero;
        protected Quaternion m_qRotation = Quaternion.identity;
        #endregion
    }

    /// <summary>
    /// 删除组
    /// </summary>
    public class ObjGroupDeleteAction : ActionBase
    {
        /// <summary>
        /// Takes a List of ObjectGroup; any other input leaves the list empty, so Execute returns
        /// false.
        /// </summary>
        override public void OnInstantiate(object obj, params object[] args)
        {
            var lstObj3D = obj as List<ObjectGroup>;
            if (lstObj3D != null && lstObj3D.Count > 0)
            {
                m_DeletedObjs.AddRange(lstObj3D);
            }
        }
        /// <summary>
        /// Deselects and deletes each non-null group; reports success only if at least one was
        /// deleted.
        /// </summary>
        override public bool Execute()
        {
            int nCount = 0;
            for (int i = 0; i < m_DeletedObjs.Count; ++i)
            {
                if (m_DeletedObjs[i] != null)
                {
                    m_DeletedObjs[i].SelectMe(false);
                    m_DeletedObjs[i].DeleteMe();
                    nCount++;
                }
            }
            return nCount > 0;
        }
        override public void Undo()
        {
            for (int i = 0; i < m_DeletedObjs.Count; ++i)
            {
                if (m_DeletedObjs[i] != null)
                {
                    m_DeletedObjs[i].Recover();
                }
            }
            // Subscribers are notified after Undo and Redo, but not after the first Execute.
            if (m_ActionCall != null)
                m_ActionCall();
        }
        override public void Redo()
        {
            // Selection is cleared before deleting again so no deleted group stays selected.
            Sington<SelectionManager>.Instance().Clear();
            for (int i = 0; i < m_DeletedObjs.Count; ++i)
            {
                if (m_DeletedObjs[i] != null)
                {
                    m_DeletedObjs[i].DeleteMe();
                }
            }
            if (m_ActionCall != null)
                m_ActionCall();
        }

        #region Private

        /// <summary>
        /// Raised at the end of Undo and Redo.
        /// </summary>
        public event Action m_ActionCall;
        protected List<ObjectGroup> m_DeletedObjs = new List<ObjectGroup>();
        #endregion
    }
}
