using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;

namespace MinoLix.Game
{
    /// <summary>
    /// The one group that holds a multi-selection (and the pieces of a group being loaded or
    /// created): its members are attached to it while selected, so they move together, and
    /// Instantiate turns them into a real ObjectGroup. The house does not keep it as a group of
    /// its own.
    /// </summary>
    public class ObjectGroupTemplate : ObjectGroup
    {
        static ObjectGroupTemplate s_Instance;

        /// <summary>
        /// The template, spawned on first use (again after a destroy).
        /// </summary>
        public static ObjectGroupTemplate Instance
        {
            get
            {
                if (s_Instance == null || s_Instance.IsGONull())
                {
                    s_Instance = Spawn<ObjectGroupTemplate>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, null, PlaceType.Floor);
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// True when obj is a member of a real group (not of the multi-selection).
        /// </summary>
        public static bool IsObjectGroupItem(Object3D obj)
        {
            if (obj == null)
                return false;
            Object3D attached = obj.GetAttached();
            return attached is ObjectGroup && !(attached is ObjectGroupTemplate);
        }

        /// <summary>
        /// Makes objs the template's only members, the template placed at their common pivot;
        /// gives the template.
        /// </summary>
        public static ObjectGroupTemplate QuickInstance(List<Object3D> objs)
        {
            ObjectGroupTemplate template = Instance;
            template.Unpack();
            template.UpdateMembers(objs);
            return template;
        }

        /// <summary>
        /// Moves the template's members and data info into a new ObjectGroup spawned at their
        /// pivot, and empties the template. Null when the template has no members.
        /// </summary>
        public static ObjectGroup Instantiate()
        {
            ObjectGroupTemplate template = Instance;
            List<Object3D> members = new List<Object3D>(template.Children);
            template.Unpack();
            if (members.Count == 0)
                return null;

            Vector3 vSize;
            Vector3 vPos;
            Quaternion qRot;
            PlaceType eType;
            LogicObject owner;
            CaculateSpawnInfo(members, out vSize, out vPos, out qRot, out eType, out owner);
            if (members.Count == 1)
            {
                vPos = members[0].GetPosition();
                eType = members[0].GetSpawnInfo().GetPlaceType();
                owner = members[0].GetOwner<LogicObject>();
            }
            ObjectGroup group = Spawn<ObjectGroup>(owner, "", vSize, vPos, qRot, Vector3.one, members, eType);
            if (group != null)
            {
                group.DataInfo = template.DataInfo;
                template.DataInfo = null;
            }
            return group;
        }

        /// <summary>
        /// Makes members the template's whole membership (SelectionManager hands it the selection
        /// with one object taken out or added); the template is moved to the members' pivot
        /// before they are attached, so they keep their places, and takes the main member's owner
        /// and place type.
        /// </summary>
        public override void UpdateMembers(List<Object3D> members)
        {
            if (members == null)
                return;
            List<Object3D> all = new List<Object3D>();
            foreach (Object3D obj in members)
            {
                if (obj != null && obj != this && !all.Contains(obj))
                    all.Add(obj);
            }
            if (all.Count > 0)
            {
                Vector3 vSize;
                Vector3 vPos;
                Quaternion qRot;
                PlaceType eType;
                LogicObject owner;
                DetachAll();
                m_lstChildren.Clear();
                CaculateSpawnInfo(all, out vSize, out vPos, out qRot, out eType, out owner);
                if (all.Count == 1)
                {
                    vPos = all[0].GetPosition();
                    eType = all[0].GetSpawnInfo().GetPlaceType();
                    owner = all[0].GetOwner<LogicObject>();
                }
                bool bNotify = IsNotifyAction;
                IsNotifyAction = false;
                m_SpawnInfo.SetPlaceType(eType);
                m_SpawnInfo.SetSize(vSize);
                SetPosition(vPos);
                SetRotation(qRot);
                SetOwner(owner);
                IsNotifyAction = bNotify;
            }
            base.UpdateMembers(all);
        }

        /// <summary>
        /// Reads a saved group (what ObjectGroup.SerializeOut wrote): its data info, and each
        /// "Member" node as a furniture of its type, loaded as it was saved, made a member of the
        /// template; false when no member could be read.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            List<Object3D> members = new List<Object3D>();
            foreach (XmlNode node in parent.SelectNodes("Member"))
            {
                XmlAttribute typeAttr = node.Attributes["type"];
                Furniture fur = Furniture.Create(typeAttr != null ? typeAttr.Value : "Furniture");
                if (fur == null)
                    continue;
                XmlAttribute nameAttr = node.Attributes["name"];
                if (nameAttr != null)
                    fur.SetName(nameAttr.Value);
                if (fur.SerializeIn(doc, node))
                    members.Add(fur);
                else
                    fur.DeleteMe();
            }
            return TakeSerialized(members, ObjGroupDataInfo.FromJsonString(XmlWrapper.GetNodeValue(parent, "DataInfo"), null));
        }

        /// <summary>
        /// Reads a saved light group: each "Member" node is a light of the type it names; false
        /// when no light could be read.
        /// </summary>
        public bool LigthObjGroupSerializeIn(XmlDocument doc, XmlNode parent)
        {
            List<Object3D> members = new List<Object3D>();
            foreach (XmlNode node in parent.SelectNodes("Member"))
            {
                int nType;
                if (!int.TryParse(XmlWrapper.GetNodeValue(node, "Type"), out nType) || nType < 0 || nType > (int)LightType.Area)
                {
                    Debug.LogWarning("[ObjectGroupTemplate.LigthObjGroupSerializeIn] Invalid light type found.");
                    continue;
                }
                EmLight light = Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo((LightType)nType));
                if (light == null)
                    continue;
                if (light.SerializeIn(doc, node))
                    members.Add(light);
                else
                    light.DeleteMe();
            }
            return TakeSerialized(members, ObjGroupDataInfo.HSLightFromJsonString(XmlWrapper.GetNodeValue(parent, "DataInfo")));
        }

        bool TakeSerialized(List<Object3D> members, ObjGroupDataInfo info)
        {
            if (members.Count == 0)
                return false;
            QuickInstance(members);
            DataInfo = info;
            return true;
        }
    }
}
