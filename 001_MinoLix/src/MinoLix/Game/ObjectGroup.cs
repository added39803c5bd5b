using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;

namespace MinoLix.Game
{
    /// <summary>
    /// Several placed objects packed into one: the members are attached to the group (its
    /// Children) and move, turn and get deleted with it. The group has no model of its own; its
    /// root sits at the pivot CaculateSpawnInfo derives from the members.
    /// </summary>
    [Selection(SelectMask.ObjGroup)]
    public class ObjectGroup : MovableObject
    {
        ObjGroupDataInfo m_DataInfo = new ObjGroupDataInfo();

        /// <summary>
        /// The group's description (server id, name, classification, members) as it is uploaded
        /// and loaded; never null (setting null gives an empty one).
        /// </summary>
        public ObjGroupDataInfo DataInfo
        {
            get { return m_DataInfo; }
            set { m_DataInfo = value != null ? value : new ObjGroupDataInfo(); }
        }

        public int ChildrenCount
        {
            get { return Children.Count; }
        }

        /// <summary>
        /// True for a fixture group of lights (every member is a light), which the floor keeps
        /// with its lights; false for an empty group.
        /// </summary>
        public bool IsHSLightObjectGroup()
        {
            return Children.Count > 0 && Children.TrueForAll(child => child is EmLight);
        }

        /// <summary>
        /// Makes the root, takes the members handed in as spawn user data (List of Object3D) and
        /// reports the group ready, as a loaded model would.
        /// </summary>
        public override void OnInstantiated()
        {
            base.OnInstantiated();
            List<Object3D> members = m_SpawnInfo.GetUserData() as List<Object3D>;
            if (members != null)
            {
                UpdateMembers(members);
            }
            OnMeshInited(null);
        }

        /// <summary>
        /// Makes the listed objects the members: each one leaves the group it was in and is
        /// attached to this one. Members not in the list stay.
        /// </summary>
        public virtual void UpdateMembers(List<Object3D> members)
        {
            if (members == null)
                return;
            foreach (Object3D obj in members)
            {
                if (obj == null || obj == this)
                    continue;
                obj.TryAttach(this);
            }
        }

        /// <summary>
        /// Frees every member; they stay in the scene where they are.
        /// </summary>
        public void Unpack()
        {
            DetachAll();
        }

        /// <summary>
        /// Members are deleted with the group only through the group: they stay attached, so
        /// Recover brings the whole group back.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            foreach (Object3D child in Children.ToArray())
            {
                child.SelectMe(false);
            }
        }

        /// <summary>
        /// Point the 2D/top views draw the group's handle at: the centre of the members' box.
        /// </summary>
        public Vector3 GetHandle3DPos()
        {
            if (Children.Count == 0)
                return GetPosition();
            Bounds bounds = Children[0].GetBounds();
            for (int i = 1; i < Children.Count; i++)
            {
                bounds.Encapsulate(Children[i].GetBounds());
            }
            return bounds.center;
        }

        /// <summary>
        /// Size, pivot, rotation, place type and owner a group of objs gets, worked out as for a
        /// goods group (Main.Group.CaculateSpawnInfo); fewer than two objects give the defaults.
        /// </summary>
        public static void CaculateSpawnInfo(List<Object3D> objs,
            out Vector3 vSize, out Vector3 vPosition, out Quaternion rotation, out PlaceType eType, out LogicObject owner,
            int nMainIndex = -1)
        {
            Main.Group.CaculateSpawnInfo(objs, out vSize, out vPosition, out rotation, out eType, out owner, nMainIndex);
        }

        /// <summary>
        /// A new group at the same place holding copies of src's members (each copied through the
        /// SpawnManager with the same model, transform and user data). Null for a null src.
        /// </summary>
        public static ObjectGroup CopyObjectGroup(ObjectGroup src)
        {
            if (src == null)
                return null;
            List<Object3D> copies = new List<Object3D>();
            foreach (Object3D child in src.Children)
            {
                Object3D copy = CopyObject(child);
                if (copy != null)
                    copies.Add(copy);
            }
            SpawnInfo info = src.GetSpawnInfo();
            return Sington<SpawnManager>.Instance().Spawn<ObjectGroup>(src.GetOwner<LogicObject>(), "", info.GetSize(),
                src.GetPosition(), src.GetRotation(), Vector3.one, copies, info.GetPlaceType());
        }

        static Object3D CopyObject(Object3D src)
        {
            SpawnInfo info = src.GetSpawnInfo();
            var spawn = typeof(Object3D).GetMethod("Spawn").MakeGenericMethod(src.GetType());
            Object3D copy = spawn.Invoke(null, new object[] { src.GetOwner<LogicObject>(), info.GetAssetPath(), info.GetSize(),
                src.GetPosition(), src.GetRotation(), src.GetScale(), info.GetUserData(), info.GetPlaceType() }) as Object3D;
            if (copy != null)
            {
                copy.SetDictChangeMaterialInfos(src.GetDictChangeMaterialInfosCopy());
            }
            return copy;
        }

        /// <summary>
        /// Writes the group's transform and data info (as JSON), then each member's own node
        /// ("Member").
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateAttribute(doc, parent, "type", GetType().Name);
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName);
            XmlWrapper.CreateNode(doc, parent, "PlaceType", ((int)m_SpawnInfo.GetPlaceType()).ToString());
            XmlWrapper.CreateVector3Node(doc, parent, "Location", GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", GetRotation());
            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_SpawnInfo.GetSize());
            XmlWrapper.CreateNode(doc, parent, "DataInfo", m_DataInfo.ToJson());
            foreach (Object3D child in Children)
            {
                XmlNode node = XmlWrapper.CreateSubNode(doc, parent, "Member");
                child.SerializeOut(doc, node);
            }
        }
    }
}
