/*
 * Duplicates a furniture item or a light as an undoable step. Execute picks the path by source
 * type. A light is spawned and configured at once. Furniture is copied in a coroutine that waits
 * for the mesh, copies materials, then notifies the current state. Copied returns null until that
 * coroutine finishes, and InstanceCorutine lets a caller wait for it. Undo deletes the copy and
 * Redo recovers it.
 */
using MinoLix.Game;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using System.Collections;
using UnityEngine;

namespace MinoLix.Actions
{
    /// <summary>
    /// 对象拷贝操作
    /// </summary>
    class Obj3DCopyAction : ActionBase
    {
        /// <summary>
        /// Taken from args[0]. Only the furniture path reads it, negating the copy's scale on the
        /// chosen axis.
        /// </summary>
        public enum MirrorType
        {
            Mirror_None = 0,
            Mirror_X,
            Mirror_Z
        }

        private Object3D m_CopySrc;
        private Object3D m_CopiedInst;
        private MirrorType m_MirrorType;

        public Object3D Copied
        {
            get { return m_CopiedInst; }
        }

        /// <summary>
        /// If args is empty, m_MirrorType keeps the enum default Mirror_None (0). Otherwise args[0]
        /// must be a boxed MirrorType, or the unboxing cast throws.
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_CopySrc = obj as Object3D;
            if (args.Length != 0)
            {
                m_MirrorType = (MirrorType)args[0];
            }
        }

        /// <summary>
        /// Kept so that InstanceCorutine can yield on the running copy coroutine.
        /// </summary>
        private Coroutine m_InstanceCoroutine;

        /// <summary>
        /// Returns false for a null source or a type that is neither Furniture nor EmLight. For
        /// furniture, true only means the coroutine has started, not that the copy exists yet.
        /// </summary>
        public override bool Execute()
        {
            if (m_CopySrc == null)
            {
                return false;
            }

            if (m_CopySrc is Furniture)
            {
                // 使用协程
                return CopyFurniture();
            }
            else if (m_CopySrc is EmLight)
            {
                return CopyLight();
            }

            return false;
        }

        /// <summary>
        /// Spawns a new light with the source's owner, asset path, size, position, rotation, scale,
        /// user data and place type, so it appears in the same spot. It then copies shape values by
        /// light type (width and height for Rectangle, range for Point, range, spot angle and IES
        /// for Spot), followed by the settings shared by every type.
        /// </summary>
        private bool CopyLight()
        {
            if (m_CopySrc == null) return false;
              
            EmLight temp = m_CopySrc as EmLight;
            Vector3 vPos = temp.GetPosition();
            LogicObject owner = temp.GetOwner<LogicObject>();
            PlaceType eType = temp.GetSpawnInfo().GetPlaceType();
            string path = temp.GetSpawnInfo().GetAssetPath();
            Vector3 size = temp.GetSpawnInfo().GetSize();
            Quaternion rot = temp.GetRotation();
            Vector3 scale = temp.GetScale();
            object data = temp.GetSpawnInfo().GetUserData();
            EmLight newLight = Object3D.Spawn<EmLight>(owner, path, size, vPos, rot, scale, data, eType);
            LightType type = temp.GetLightType();
            if (type == LightType.Rectangle)
            {
                newLight.SetWidth(temp.GetWidth());
                newLight.SetHeight(temp.GetHeight());
            }
            else if (type == LightType.Point)
            {
                newLight.SetRange(temp.GetRange());
            }
            else if (type == LightType.Spot)
            {
                newLight.SetRange(temp.GetRange());
                newLight.SetSpotAngle(temp.GetSpotAngle());
                newLight.SetIES(temp.GetIES());
            }
            newLight.SetIntensity(temp.GetIntensity());

            newLight.SetColor(temp.GetColor());

            newLight.Temperature = temp.Temperature;
            newLight.ShadowBias = temp.ShadowBias;
            newLight.Cutoff = temp.Cutoff;
            newLight.Subdivs = temp.Subdivs;
            newLight.Units = temp.Units;
            newLight.ColorMode = temp.ColorMode;
            newLight.IsCastShadows = temp.IsCastShadows;
            newLight.IsDoubleSided = temp.IsDoubleSided;
            newLight.IsInvisible = temp.IsInvisible;
            newLight.IsNoDecay = temp.IsNoDecay;
            newLight.IsSkylightPortal = temp.IsSkylightPortal;
            newLight.IsStoreWithIrradianceMap = temp.IsStoreWithIrradianceMap;
            newLight.IsAffectDiffuse = temp.IsAffectDiffuse;
            newLight.IsAffectSpecular = temp.IsAffectSpecular;
            newLight.IsAffectReflections = temp.IsAffectReflections;
            newLight.IntensityAt = temp.IntensityAt;
            newLight.EmitLength = temp.EmitLength;
            newLight.EmitWidth = temp.EmitWidth;
            newLight.EmitRadius = temp.EmitRadius;
            newLight.Contrast = temp.Contrast;
            newLight.SoftenDiffuseEdge = temp.SoftenDiffuseEdge;
            newLight.ShadowGenerator = temp.ShadowGenerator;
            newLight.IntensityType = temp.IntensityType;
            newLight.EmitLightType = temp.EmitLightType;
            newLight.IsAmbientOnly = temp.IsAmbientOnly;
            newLight.ExecludeNameList = temp.ExecludeNameList;
            // The exclude list is passed as a new List, so later edits to one light's list do not
            // change the other's.
            newLight.SetExcludeList(new System.Collections.Generic.List<int>(temp.GetExcludeList()));
            m_CopiedInst = newLight;
            // True when Spawn returned an instance.
            return m_CopiedInst != null;
        }

        private bool CopyFurniture()
        {
            if (m_CopySrc == null)
            {
                return false;
            }

            // The coroutine is started on the SystemManager component, and true is returned right
            // away while the copy finishes over later frames.
            m_InstanceCoroutine = SingtonWithComponent<SystemManager>.Instance().StartCoroutine(OnObejcte3DCopied(m_CopySrc, m_MirrorType));
            return true;
        }

        /// <summary>
        /// Waits frames as needed, so m_CopiedInst and OnCopySuccess come after Execute has
        /// returned.
        /// </summary>
        private IEnumerator OnObejcte3DCopied(Object3D srcObj, MirrorType mirrorType)
        {
            if (srcObj == null)
            {
                yield break;
            }

            // 如果正在被选中，则取消选中
            if (srcObj.IsSelected)
            {
                // The source is deselected, then the coroutine waits one frame (yield return 0)
                // before reading its transform.
                srcObj.SelectMe(false);
                yield return 0;
            }

            Vector3 vPos = srcObj.GetPosition();
            PlaceType eType = srcObj.GetSpawnInfo().GetPlaceType();
            LogicObject owner = srcObj.GetOwner<LogicObject>();
            string path = srcObj.GetSpawnInfo().GetAssetPath();
            Vector3 size = srcObj.GetSpawnInfo().GetSize();
            Quaternion rot = srcObj.GetRotation();
            Vector3 scale = srcObj.GetScale();
            object data = srcObj.GetSpawnInfo().GetUserData();
            // Example: a scale of (1, 1, 1) with Mirror_X becomes (-1, 1, 1). Mirror_None leaves
            // the scale unchanged.
            switch (mirrorType)
            {
                case MirrorType.Mirror_X:
                    scale.x *= -1;
                    break;
                case MirrorType.Mirror_Z:
                    scale.z *= -1;
                    break;
            }

            // 创建新目标
            Object3D destObj = Object3D.Spawn<Furniture>(owner, path, size, vPos, rot, scale, data, eType);

            // Polls once a frame until the mesh is initialised. It also stops if the new object is
            // deleted meanwhile, so the loop cannot wait forever on a removed object.
            while (!destObj.IsDeleted() && !destObj.IsMeshInited)
            {
                yield return 0;
            }

            // copy材质
            if (destObj.GetRoot() != null)
            {
                // Works on a clone of the source's material dictionary. The keys are copied into a
                // list first, then each material is applied to the copy at the same index.
                System.Collections.Generic.Dictionary<int, EmMaterial> dictMat = srcObj.GetHSMaterialDictClone();
                System.Collections.Generic.List<int> foundIndex = new System.Collections.Generic.List<int>(dictMat.Keys); //获取目标序列号
                for (int i = 0; i < foundIndex.Count; i++)
                {
                    int curIdx = foundIndex[i];
                    EmMaterial newMeshMat = dictMat[curIdx];
                    destObj.ChangeMaterial(newMeshMat, curIdx);
                }
            }
            // Set and reported even when the root was null and no materials were copied.
            m_CopiedInst = destObj;
            OnCopySuccess(m_CopiedInst);
        }

        public override void Undo()
        {
            if (m_CopiedInst != null)
            {
                m_CopiedInst.DeleteMe();
            }
        }

        public override void Redo()
        {
            if (m_CopiedInst != null)
            {
                m_CopiedInst.Recover();
            }
        }

        /// <summary>
        /// Yields the stored Coroutine so a calling coroutine resumes once the copy finishes. For
        /// lights this field is null, and yielding null waits one frame.
        /// </summary>
        public IEnumerator InstanceCorutine()
        {
            yield return m_InstanceCoroutine;
        }

        /// <summary>
        /// Notifies a ThreeDState if that is the current state, otherwise a
        /// DropCeilingPreview3DState. Does nothing for any other state or a null object.
        /// </summary>
        protected void OnCopySuccess(Object3D obj)
        {
            ThreeDState threeDState = Sington<StateMgr>.Instance().GetCurState() as ThreeDState;
            if (threeDState != null && obj != null)
            {
                threeDState.AfterCopyObj(obj);
                return;
            }

            DropCeilingPreview3DState preview = Sington<StateMgr>.Instance().GetCurState() as DropCeilingPreview3DState;
            if (preview != null && obj != null)
            {
                preview.AfterCopyObj(obj);
            }
        }
    }
}
