using System;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;
using MinoLix.Game.Main;

namespace MinoLix.Game
{
    /// <summary>
    /// A goods model placed in a room (sofa, bed, lamp…): movable, its model loaded from the
    /// goods library by GUID or from a file path, saved with its transform, size and part
    /// materials.
    /// </summary>
    [Selection(SelectMask.Furniture)]
    public class Furniture : MovableObject
    {
        /// <summary>
        /// A new furniture of the named class (the "type" a saved house names: Furniture or one of
        /// its subclasses), spawned without a model so SerializeIn can load it; null when no such
        /// class derives from Furniture.
        /// </summary>
        public static Furniture Create(string strType)
        {
            if (string.IsNullOrEmpty(strType))
                return null;
            Type type = typeof(Furniture).Assembly.GetType(typeof(Furniture).Namespace + "." + strType);
            if (type == null || !typeof(Furniture).IsAssignableFrom(type) || type.IsAbstract)
                return null;
            var spawn = typeof(Object3D).GetMethod("Spawn").MakeGenericMethod(type);
            return spawn.Invoke(null, new object[] { null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, null, PlaceType.Floor }) as Furniture;
        }

        /// <summary>
        /// Real size of the model: native size times scale.
        /// </summary>
        public Vector3 GetRealSize()
        {
            return m_SpawnInfo.GetRealSize();
        }

        /// <summary>
        /// The furniture as a member of goods data: its model's GUID and native size, its place
        /// relative to the group it belongs to (to the world when free), with ten decimals, and
        /// its part materials.
        /// </summary>
        public SingleDetailInfo GetDataInfo()
        {
            SingleDetailInfo info = new SingleDetailInfo();
            MinoLix.DatabaseTableObj.Resource res = m_SpawnInfo.GetUserData() as MinoLix.DatabaseTableObj.Resource;
            info.m_GUID = res != null ? res.Guid : "";
            info.m_strSize = m_SpawnInfo.GetSize().ToString("f10");
            Transform t = GetTransform();
            if (t != null)
            {
                info.m_strRelativePosition = t.localPosition.ToString("f10");
                info.m_strRelativeRotation = t.localRotation.ToString("f10");
                info.m_strRelativeScale = t.localScale.ToString("f10");
            }
            else
            {
                info.m_strRelativePosition = m_SpawnInfo.GetPosition().ToString("f10");
                info.m_strRelativeRotation = m_SpawnInfo.GetRotation().ToString("f10");
                info.m_strRelativeScale = m_SpawnInfo.GetScale().ToString("f10");
            }
            info.m_lstMats = GetMatPartsInfoList();
            info.m_lstMatCount = info.m_lstMats.Count.ToString();
            return info;
        }

        /// <summary>
        /// Takes the part materials of goods data (a part with a negative or repeated id is
        /// skipped with a warning); they show once the model is loaded.
        /// </summary>
        public void LoadMatRes(SingleDetailInfo singleInfo)
        {
            if (singleInfo == null || singleInfo.m_lstMats == null)
                return;
            foreach (MatPartInfo part in singleInfo.m_lstMats)
            {
                int nKey;
                int nSubId;
                if (!int.TryParse(part.ID, out nKey) || !int.TryParse(part.SubID, out nSubId) || nKey < 0 || nSubId < 0
                    || m_dictChangeMaterialInfo.ContainsKey(nKey))
                {
                    Debug.LogWarning("[Furniture.LoadMatRes] Invalid change material info: " + m_strName);
                    continue;
                }
                EmMaterial mat = new EmMaterial(part.AssetId, part.Name, part.Bussiness);
                m_dictChangeMaterialInfo.Add(nKey, new Object3DMaterialInfo(null, mat, part.PartName, nSubId, this));
            }
            if (m_bMeshInited)
                BindMaterialParts();
        }

        /// <summary>
        /// Writes type, name, owner room, transform, native size, the model's GUID or path and
        /// the part materials.
        /// </summary>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            XmlWrapper.CreateAttribute(doc, parent, "type", GetType().Name);
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName);
            HouseManager.Room owner = GetOwner<HouseManager.Room>();
            XmlWrapper.CreateNode(doc, parent, "owner", owner != null ? owner.GetName() : "");
            XmlWrapper.CreateNode(doc, parent, "PlaceType", ((int)m_SpawnInfo.GetPlaceType()).ToString());
            XmlWrapper.CreateVector3Node(doc, parent, "Location", GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", GetRotation());
            XmlWrapper.CreateVector3Node(doc, parent, "Scale", GetScale());
            XmlWrapper.CreateVector3Node(doc, parent, "Size", m_SpawnInfo.GetSize());

            MinoLix.DatabaseTableObj.Resource res = m_SpawnInfo.GetUserData() as MinoLix.DatabaseTableObj.Resource;
            XmlWrapper.CreateNode(doc, parent, "AssetID", res != null ? res.Guid : "");
            XmlWrapper.CreateNode(doc, parent, "Path", m_SpawnInfo.GetAssetPath());

            XmlNode nodeMaterial = XmlWrapper.CreateSubNode(doc, parent, "Resource");
            MaterialSerializeOut(doc, nodeMaterial);
        }

        /// <summary>
        /// Reads what SerializeOut wrote and starts loading the model: by GUID through the goods
        /// library, else from the path. False, and nothing spawned, without a location.
        /// </summary>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            Vector3 vPos;
            if (!XmlWrapper.GetVector3(parent, "Location", out vPos))
            {
                Debug.LogWarning("[Furniture.SerializeIn] Invalid location!");
                return false;
            }
            Quaternion qRot;
            if (!XmlWrapper.GetRotation(parent, "Rotation", out qRot))
                qRot = Quaternion.identity;
            Vector3 vScale;
            if (!XmlWrapper.GetVector3(parent, "Scale", out vScale))
                vScale = Vector3.one;
            Vector3 vSize;
            XmlWrapper.GetVector3(parent, "Size", out vSize);
            int nPlaceType;
            PlaceType eType = XmlWrapper.GetInt(parent, "PlaceType", out nPlaceType) ? (PlaceType)nPlaceType : PlaceType.Floor;

            m_SpawnInfo.SetPlaceType(eType);
            m_SpawnInfo.SetSize(vSize);
            m_SpawnInfo.SetLocationInfo(vPos, qRot, vScale);
            MaterialSerializeIn(parent.SelectSingleNode("Resource"));

            ApplySpawnTransform();

            string strGuid = XmlWrapper.GetNodeValue(parent, "AssetID");
            if (!string.IsNullOrEmpty(strGuid))
            {
                MinoLix.DatabaseTableObj.Resource res = new MinoLix.DatabaseTableObj.Resource();
                res.Guid = strGuid;
                m_SpawnInfo.SetUserData(res);
                StartLoading(vSize, eType);
                Sington<SpawnManager>.Instance().StartToInitModelAsync(this, res, null);
            }
            else
            {
                string strPath = XmlWrapper.GetNodeValue(parent, "Path");
                if (!string.IsNullOrEmpty(strPath))
                {
                    Sington<SpawnManager>.Instance().ReplaceModel(this, strPath, vSize, null);
                }
            }
            return true;
        }
    }
}
