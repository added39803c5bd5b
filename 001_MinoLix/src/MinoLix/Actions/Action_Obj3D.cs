/*
 * Records enough before and after state to undo and redo the editor's edits on 3D objects: moving,
 * rotating, scaling, swapping a pillar's model, and resetting materials. Each action captures
 * starting state in OnInstantiate. Move, rotate and scale capture ending state in OnEnd, and their
 * Execute only reports whether anything changed. Pillar replacement and material reset do their
 * work in Execute. Undo and Redo replay the stored values by index into the same object list, so
 * OnEnd must have filled the end lists before Redo runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.Main;
using MinoLix.Tool;
using MinoLix.HUD;

namespace MinoLix.Actions
{
	/// <summary>
	/// 某物体移动的Action
	/// </summary>
	public class Obj3DMoveAction : ActionBase
	{
		/// <summary>
		/// ObjectGroupTemplate is tested before Object3D because a template is itself an Object3D.
		/// Its children are moved together, and it is the only case that sets bIsMultiSelect.
		/// </summary>
		override public void OnInstantiate(object obj, params object[] args)
		{
			if (obj is ObjectGroupTemplate)
			{
				bIsMultiSelect = true;
				m_lstObjMoving.AddRange((obj as ObjectGroupTemplate).Children);
			}
			else if (obj is List<Object3D>)
			{
				m_lstObjMoving.AddRange(obj as List<Object3D>);
			}
			else if (obj is Object3D)
			{
				m_lstObjMoving.Add(obj as Object3D);
			}
			else if (obj is ObjectGroup)
			{
				m_lstObjMoving.Add(obj as ObjectGroup);
			}

			// m_vLstInitPos is index-aligned with m_lstObjMoving; Execute, Undo and Redo all read
			// both with the same i.
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				m_vLstInitPos.Add(m_lstObjMoving[i].GetPosition());
			}

			// Attachment targets are only recorded for a single object or a plain list, not for a
			// template's children.
			if (!bIsMultiSelect)
			{
				for (int i = 0; i < m_lstObjMoving.Count; ++i)
				{
					m_InitAttachOn.Add(m_lstObjMoving[i].GetAttached());
				}
			}
		}

		/// <summary>
		/// Snapshots positions and attachments after the drag, in the same order as the start
		/// snapshots, for Redo to restore.
		/// </summary>
		override public void OnEnd()
		{
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				m_vLstEndPos.Add(m_lstObjMoving[i].GetPosition());
			}

			if (!bIsMultiSelect)
			{
				for (int i = 0; i < m_lstObjMoving.Count; ++i)
				{
					m_EndAttachOn.Add(m_lstObjMoving[i].GetAttached());
				}
			}
		}
		/// <summary>
		/// Moves nothing itself, since the objects were moved during the drag. It returns true when
		/// any object's offset from its start exceeds 1E-4 on the zero-vector test, so a click with
		/// no real movement yields false.
		/// </summary>
		override public bool Execute()
		{
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				if (!CGMath.IsZeroVector((m_lstObjMoving[i].GetPosition() - m_vLstInitPos[i]), 1E-4f))
				{
					return true;
				}

			}
			return false;
		}
		override public void Undo()
		{
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				m_lstObjMoving[i].SetPosition(m_vLstInitPos[i]);
			}

			// A single object is re-attached to whatever it sat on at the start (possibly null).
			// For a template's children the selection is cleared instead.
			if (!bIsMultiSelect)
			{
				for (int i = 0; i < m_lstObjMoving.Count; ++i)
				{
					m_lstObjMoving[i].TryAttach(m_InitAttachOn[i]);
				}
			}
            else
            {
                Sington<SelectionManager>.Instance().Clear();
            }
		}
		override public void Redo()
		{
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				m_lstObjMoving[i].SetPosition(m_vLstEndPos[i]);
			}

			if (!bIsMultiSelect)
			{
				for (int i = 0; i < m_lstObjMoving.Count; ++i)
				{
					m_lstObjMoving[i].TryAttach(m_EndAttachOn[i]);
				}
			}
            else
            {
                Sington<SelectionManager>.Instance().Clear();
            }
		}

		#region Private Parts
		/// <summary>
		/// True only when the action was built from an ObjectGroupTemplate.
		/// </summary>
		private bool bIsMultiSelect;
		protected List<Object3D> m_lstObjMoving = new List<Object3D>();
		private List<Vector3> m_vLstInitPos = new List<Vector3>();
		private List<Vector3> m_vLstEndPos = new List<Vector3>();
		/// <summary>
		/// Parallel to m_lstObjMoving; filled only when bIsMultiSelect is false.
		/// </summary>
		List<Object3D> m_InitAttachOn = new List<Object3D>();
		List<Object3D> m_EndAttachOn = new List<Object3D>();
		#endregion
	}

	/// <summary>
	/// 某物体旋转的Action
	/// </summary>
	public class Obj3DRotateAction : ActionBase
	{
		/// <summary>
		/// Non-Object3D input leaves the list empty, so Execute returns false and Undo/Redo do
		/// nothing.
		/// </summary>
		override public void OnInstantiate(object obj, params object[] args)
		{
			Object3D objClicked = obj as Object3D;
			if (objClicked != null)
			{
				if (objClicked is ObjectGroupTemplate)
				{
					m_lstObjMoving = (objClicked as ObjectGroupTemplate).Children;
					bIsMultiSelect = true;
				}
				else
				{
					m_lstObjMoving.Add(objClicked);
				}
				// Positions are stored as well as rotations, because rotating a template's
				// children can also move them around the group.
				for (int i = 0; i < m_lstObjMoving.Count; ++i)
				{
					Object3D objMoving = m_lstObjMoving[i];
					m_vLstInitRot.Add(objMoving.GetRotation());
					m_vLstInitPos.Add(objMoving.GetPosition());
				}
			}
		}

		override public void OnEnd()
		{
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				Object3D objMoving = m_lstObjMoving[i];
				m_vLstEndRot.Add(objMoving.GetRotation());
				m_vLstEndPos.Add(objMoving.GetPosition());
			}
		}
		/// <summary>
		/// Only rotation is checked. For unit quaternions, Dot is 1 when they are identical, so for
		/// an unchanged object fAngle = 1 - 1 = 0, which passes the 1E-4 zero test, and the action
		/// reports no change.
		/// </summary>
		override public bool Execute()
		{
			if (m_lstObjMoving.Count > 0)
			{
				for (int i = 0; i < m_lstObjMoving.Count; ++i)
				{
					float fAngle = Quaternion.Dot(m_lstObjMoving[i].GetRotation(), m_vLstInitRot[i]) - 1;
					if (!CGMath.IsZeroFloat(fAngle, 1E-4f))
					{
						return true;
					}
				}
			}
			return false;
		}
		override public void Undo()
		{
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				Object3D objMoving = m_lstObjMoving[i];
				objMoving.SetRotation(m_vLstInitRot[i]);

				// The position is written back only when it differs from the stored one by more
				// than 1E-4, so an unmoved object's position is left untouched.
				if (!CGMath.IsZeroVector(objMoving.GetPosition() - m_vLstInitPos[i], 1E-4f))
				{
					objMoving.SetPosition(m_vLstInitPos[i]);
				}
			}

            if (bIsMultiSelect)
            {
                Sington<SelectionManager>.Instance().Clear();
            }
		}
		override public void Redo()
		{
			for (int i = 0; i < m_lstObjMoving.Count; ++i)
			{
				Object3D objMoving = m_lstObjMoving[i];
				objMoving.SetRotation(m_vLstEndRot[i]);

				if (!CGMath.IsZeroVector(objMoving.GetPosition() - m_vLstEndPos[i], 1E-4f))
				{
					objMoving.SetPosition(m_vLstEndPos[i]);
				}
			}
            if(bIsMultiSelect)
            {
                Sington<SelectionManager>.Instance().Clear();
            }
        }

        #region Private Parts
        private bool bIsMultiSelect;
        private List<Vector3> m_vLstInitPos = new List<Vector3>();
		private List<Vector3> m_vLstEndPos = new List<Vector3>();
		private List<Object3D> m_lstObjMoving = new List<Object3D>();		
		private List<Quaternion> m_vLstInitRot = new List<Quaternion>();
		private List<Quaternion> m_vLstEndRot = new List<Quaternion>();
		#endregion
    }

	/// <summary>
	/// 某物体缩放的Action
	/// </summary>
	public class Obj3DScaleAction : ActionBase
	{
		/// <summary>
		/// Also captures the Axis3D gizmo's per-drag scale value, so undoing restores the gizmo's
		/// readout together with the object.
		/// </summary>
		override public void OnInstantiate(object obj, params object[] args)
		{
			m_objScaling = obj as Object3D;
			if (m_objScaling != null)
			{
				m_InitScale = m_objScaling.GetScale();
				m_OldScaleInOnceDrag = Sington<Axis3D>.Instance().ScaleInOnceDrag;
			}
		}
		override public void OnEnd()
		{
			if (m_objScaling != null)
			{
				m_EndScale = m_objScaling.GetScale();
				m_NewScaleInOnceDrag = Sington<Axis3D>.Instance().ScaleInOnceDrag;
			}
		}
		/// <summary>
		/// Returns true only when the object exists and its scale has moved beyond 1E-4 from the
		/// value captured at the start.
		/// </summary>
		override public bool Execute()
		{
			return m_objScaling != null && !CGMath.IsZeroVector(m_objScaling.GetScale() - m_InitScale, 1E-4f);
		}

		override public void Undo()
		{
			if (m_objScaling != null)
			{
				m_objScaling.SetScale(m_InitScale);
				// The gizmo value is only restored if the gizmo is still on this object, so
				// undoing does not overwrite another object's drag state.
				if (Sington<Axis3D>.Instance().GetCurrentAxisObj() == m_objScaling)
				{
					Sington<Axis3D>.Instance().ScaleInOnceDrag = m_OldScaleInOnceDrag;
				}
			}
		}
		override public void Redo()
		{
			if (m_objScaling != null)
			{
				m_objScaling.SetScale(m_EndScale);
				if (Sington<Axis3D>.Instance().GetCurrentAxisObj() == m_objScaling)
				{
					Sington<Axis3D>.Instance().ScaleInOnceDrag = m_NewScaleInOnceDrag;
				}
			}
		}

		#region Private Parts
		/// <summary>
		/// Defaults of one keep Undo/Redo at unit scale if OnEnd never ran.
		/// </summary>
		private Vector3 m_InitScale = Vector3.one;
        private Vector3 m_EndScale = Vector3.one;

        private Vector3 m_OldScaleInOnceDrag = Vector3.one;
        private Vector3 m_NewScaleInOnceDrag = Vector3.one;

        private Object3D m_objScaling;
        #endregion
    }

    /// <summary>
    /// 替换柱子、板的Action
    /// </summary>
    class Obj3DReplacePillarAction : ActionBase
    {
        /// <summary>
        /// Expects a Pillar and, optionally, exactly one argument: the Resource to swap in. The
        /// spawn info and the material overrides are copied now so Undo can rebuild the current
        /// model.
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Instance = obj as Pillar;
            if (m_Instance == null)
                return;
            m_OldSpawnInfo = new SpawnInfo(m_Instance.GetSpawnInfo());
            if (args.Length == 1)
            {
                m_Res = args[0] as Resource;
            }
            m_OldDictChangeMaterialInfo = m_Instance.GetDictChangeMaterialInfosCopy();
        }

        public override bool Execute()
        {
            if (m_Res == null || m_Instance == null)
                return false;
            // Choosing the asset that is already in use counts as no change, so nothing is
            // recorded.
            if(m_OldSpawnInfo.GetAssetPath() == m_Res.AssetPath)
            {
                return false;
            }
            // Material overrides are dropped before the swap. The current width, height and length
            // are passed to ReplaceModel so the new model takes the pillar's existing dimensions.
            m_Instance.ClearDictChangeMaterialInfos();
            var height = m_Instance.GetHeight();
            var width = m_Instance.GetWidth();
            var length = m_Instance.GetLength();
            if (Sington<SpawnManager>.Instance().ReplaceModel(m_Instance, m_Res.AssetPath, m_Res.GetSize(),
                new Vector3(width, height, length)))
            {
                Sington<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                // The new spawn info is captured only after a successful replace; Redo reads its
                // asset path and size.
                m_NewSpawnInfo = new SpawnInfo(m_Instance.GetSpawnInfo());
                m_OldRes = m_Instance.ResInfo;
                m_Instance.ResInfo = m_Res;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Rebuilds the old model from the copied spawn info and restores the saved material
        /// overrides. ResInfo is reverted only if ReplaceModel succeeds.
        /// </summary>
        public override void Undo()
        {
            string strAssetPath = m_OldSpawnInfo.GetAssetPath();
            Vector3 vSize = m_OldSpawnInfo.GetSize();
            m_Instance.SetDictChangeMaterialInfos(m_OldDictChangeMaterialInfo);
            var height = m_Instance.GetHeight();
            var width = m_Instance.GetWidth();
            var length = m_Instance.GetLength();
            if (Sington<SpawnManager>.Instance().ReplaceModel(m_Instance, strAssetPath, vSize,
                new Vector3(width, height, length)))
            {
                Sington<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                m_Instance.ResInfo = m_OldRes;
            }
        }
        /// <summary>
        /// Repeats Execute's replace using the stored new spawn info, without comparing asset paths
        /// again.
        /// </summary>
        public override void Redo()
        {
            string strAssetPath = m_NewSpawnInfo.GetAssetPath();
            Vector3 vSize = m_NewSpawnInfo.GetSize();
            m_Instance.ClearDictChangeMaterialInfos();
            var height = m_Instance.GetHeight();
            var width = m_Instance.GetWidth();
            var length = m_Instance.GetLength();
            if (Sington<SpawnManager>.Instance().ReplaceModel(m_Instance, strAssetPath, vSize,
                new Vector3(width, height, length)))
            {
                Sington<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                m_OldRes = m_Instance.ResInfo;
                m_Instance.ResInfo = m_Res;
            }
        }

        protected Dictionary<int, Object3DMaterialInfo> m_OldDictChangeMaterialInfo = new Dictionary<int, Object3DMaterialInfo>();
        protected Pillar m_Instance;
        protected SpawnInfo m_OldSpawnInfo;
        protected SpawnInfo m_NewSpawnInfo;
        protected Resource m_Res;
        protected Resource m_OldRes;
    }


    class Obj3DMatResetAction : ActionBase
    {
        /// <summary>
        /// Snapshots each changed part's current material before Execute resets them, pairing each
        /// snapshot with its Object3DMaterialChange entry.
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_obj3D = obj as Object3D;
            if (m_obj3D != null)
            {
                m_ChangeParts = m_obj3D.GetObject3DMaterialChange();
                // One old material per part, null for a part without one, so the indices match
                // m_ChangeParts and Undo skips the nulls.
                for (int i = 0; i < m_ChangeParts.Count; ++i)
                {
                    Object3DMaterialChange ChangePart = m_ChangeParts[i];
                    EmMaterial m_OldMaterial = null;
                    if (ChangePart.Owner != null)
                    {
                        m_OldMaterial = ChangePart.Owner.GetPartMaterial(ChangePart.Index);
                    }
                    m_OldMaterials.Add(m_OldMaterial);
                }
            }
        }
        public override bool Execute()
        {
            if (m_obj3D != null)
            {
                m_obj3D.ResetMaterial();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reapplies each saved material through its change entry; entries or materials that are
        /// null are skipped.
        /// </summary>
        public override void Undo()
        {
            for (int i = 0; i < m_ChangeParts.Count; ++i)
            {
                if ((m_ChangeParts[i] != null) && (m_OldMaterials[i] != null))
                {
                    m_ChangeParts[i].ChangeObj3DMaterial(m_OldMaterials[i]);
                }
            }
        }
        /// <summary>
        /// Resetting is repeatable, so Redo simply runs Execute again.
        /// </summary>
        public override void Redo()
        {
            Execute();
        }

        #region Private Parts
        private List<Object3DMaterialChange> m_ChangeParts = new List<Object3DMaterialChange>();
        private List<EmMaterial> m_OldMaterials = new List<EmMaterial>();
        private Object3D m_obj3D;
        #endregion
    }
}
