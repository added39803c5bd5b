/*
 * Provides a singleton transform gizmo that moves, scales or rotates one selected scene object
 * with the mouse, and draws its handles with GLDraw. ShowAxis chooses the target (an Object3D or a
 * plain GameObject) and the mode, and takes a snapshot of the starting scale. While no drag is
 * running, Tick casts the mouse ray against the handles of the current mode and records which axis
 * is hovered. OnLButtonDown then starts a drag on that axis and opens an undo action. OnMouseMove
 * (or OnGameObjectMouseMove) turns raw mouse deltas into an offset, angle or scale. OnLButtonUp
 * closes the action on the same ActionManager. As an observer of the target, the gizmo hides
 * itself when the target is unselected or deleted.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MinoLix;
using MinoLix.Game;
using MinoLix.CameraMgr;
using MinoLix.Game.Main;
using MinoLix.Actions;

namespace MinoLix.Game
{
	public class Axis3D : Sington<Axis3D>, IEventProcessor, IObserver
	{
		/// <summary>
		/// Handle currently under the cursor; Tick sets it only when not dragging, so it stays
		/// fixed for a whole drag.
		/// </summary>
		public enum EHoverType
		{
			None = 0,
			X = 1,
			Y = 2,
			Z = 3,
		}
		
		/// <summary>
		/// Gizmo mode; AT_Null draws nothing, opens no action and is left unchanged by ChangeMode.
		/// </summary>
		public enum EAxisType
		{
			AT_Null = 0,
			AT_Move = 1,
			AT_Scale = 2,
			AT_Rotate = 3,
		}
		
		/// <summary>
		/// Absolute scale of the target when ShowAxis ran; it is the baseline for drag deltas, and
		/// a drag writes absolute values that are later re-signed with m_vOriginSignScale.
		/// </summary>
		private Vector3 m_vOriginAbsScale = new Vector3(1f, 1f, 1f);
		
		/// <summary>
		/// Per-axis sign (+1 or -1) of the scale captured in ShowAxis, reapplied after each scale
		/// drag so mirrored objects stay mirrored.
		/// </summary>
		private Vector3 m_vOriginSignScale = new Vector3(1f, 1f, 1f);
		
		/// <summary>
		/// Fractional change of each scale component against m_vOriginAbsScale; it lengthens the
		/// drawn scale handles and their hover segments.
		/// </summary>
		private Vector3 m_vDScaleInOnceDrag = new Vector3(0f, 0f, 0f);
		
		private Axis3D.EHoverType m_eHoverAxis;
		
		private Axis3D.EAxisType m_AxisType;
		
		private bool m_bDragAxis;
		
		private bool m_bShowAxis;
		
		private Transform m_Transform;
		
		private Object3D m_obj3D;
		
		private GameObject m_gameObj;
		
		/// <summary>
		/// Used both as the cone radius of move arrows and as the cube size of scale handles.
		/// </summary>
		private readonly float LINE_THICKNESS = 0.07f;
		
		/// <summary>
		/// Lower bound for each absolute scale component after a drag, so the scale never reaches
		/// zero or flips sign through the drag.
		/// </summary>
		private readonly float m_fMinScale = 0.05f;
		
		/// <summary>
		/// Passed to ActionManager.End when a drag finishes.
		/// </summary>
		public System.Action UpdateUndoRedo;
		
		/// <summary>
		/// Setting this from outside changes how long the scale handles are drawn and hit-tested
		/// until the next ShowAxis or scale drag overwrites it.
		/// </summary>
		public Vector3 ScaleInOnceDrag
		{
			set
			{
                m_vDScaleInOnceDrag = value;
            }

			get
			{
                return m_vDScaleInOnceDrag;
            }
		}
		
		/// <summary>
		/// Cycles the mode on Space. Area lights and non-light objects go move, scale, rotate, then
		/// back to move. Other lights cycle only between move and rotate. Hover is cleared first so
		/// a handle from the old mode is not dragged before the next Tick.
		/// </summary>
		private void ChangeMode()
		{
			this.m_eHoverAxis = Axis3D.EHoverType.None;
			{
				EmLight light = this.m_obj3D as EmLight;
				if (light != null)
				{
					if (light.GetLightType() == UnityEngine.LightType.Area)
					{
                        switch (this.m_AxisType)
                        {
                            case Axis3D.EAxisType.AT_Move:
                                this.m_AxisType = EAxisType.AT_Scale;
                                break;
                            case Axis3D.EAxisType.AT_Scale:
                                this.m_AxisType = EAxisType.AT_Rotate;
                                break;
                            case Axis3D.EAxisType.AT_Rotate:
                                this.m_AxisType = EAxisType.AT_Move;
                                break;
                        }
                    }
					else
					{
                        switch (this.m_AxisType)
                        {
                            case Axis3D.EAxisType.AT_Move:
                                this.m_AxisType = Axis3D.EAxisType.AT_Rotate;
                                break;
                            case Axis3D.EAxisType.AT_Rotate:
                                this.m_AxisType = Axis3D.EAxisType.AT_Move;
                                break;
                        }
                    }
				}
				else
				{
                    switch (this.m_AxisType)
                    {
                        case Axis3D.EAxisType.AT_Move:
                            this.m_AxisType = Axis3D.EAxisType.AT_Scale;
                            break;
                        case Axis3D.EAxisType.AT_Scale:
                            this.m_AxisType = Axis3D.EAxisType.AT_Rotate;
                            break;
                        case Axis3D.EAxisType.AT_Rotate:
                            this.m_AxisType = Axis3D.EAxisType.AT_Move;
                            break;
                    }
                }
			}
		}
		
		private bool IsMoveState()
		{
			return Axis3D.EAxisType.AT_Move == this.m_AxisType;
		}
		
		private bool IsScaleState()
		{
			return Axis3D.EAxisType.AT_Scale == this.m_AxisType;
		}
		
		private bool IsRotateState()
		{
			return Axis3D.EAxisType.AT_Rotate == this.m_AxisType;
		}
		
		/// <summary>
		/// Hit-tests the Y rotation ring, a full circle of radius 0.5 in the plane normal to the
		/// local up axis. A plane hit counts when its distance from the centre is within 0.1 of
		/// 0.5, so the distance must lie between 0.4 and 0.6. A LinePlaneIntersect result of 0 is
		/// also treated as a hit.
		/// </summary>
		private bool IsHoverOnRotateYGreen(Ray ray)
		{
			Plane plane = new Plane(this.m_Transform.up, this.m_Transform.position);
			Vector3 vector;
			int num = CGMath.LinePlaneIntersect(ray.origin, ray.direction, plane, out vector, 0.1f);
			if (num > 0)
			{
				if (CGMath.IsZeroFloat(CGMath.VectorSize(vector - this.m_Transform.position) - 0.5f, 0.1f))
				{
					return true;
				}
			}
			else if (num == 0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Same ring test in the plane normal to local right, but only the half drawn by
		/// DrawHalfCircle3D counts. Points whose direction from the centre points below local up
		/// are rejected.
		/// </summary>
		private bool IsHoverOnRotateXRed(Ray ray)
		{
			Plane plane = new Plane(this.m_Transform.right, this.m_Transform.position);
			Vector3 vector;
			int num = CGMath.LinePlaneIntersect(ray.origin, ray.direction, plane, out vector, 0.1f);
			if (num > 0)
			{
				Vector3 vector2 = vector - this.m_Transform.position;
				if (CGMath.IsZeroFloat(CGMath.VectorSize(vector2) - 0.5f, 0.1f))
				{
					if (Vector3.Dot(vector2.normalized, this.m_Transform.up) < 0f)
					{
						return false;
					}
					return true;
				}
			}
			else if (num == 0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Z ring counterpart of IsHoverOnRotateXRed: the plane is normal to local forward, and the
		/// lower half is rejected the same way.
		/// </summary>
		private bool IsHoverOnRotateZBlue(Ray ray)
		{
			Plane plane = new Plane(this.m_Transform.forward, this.m_Transform.position);
			Vector3 vector;
			int num = CGMath.LinePlaneIntersect(ray.origin, ray.direction, plane, out vector, 0.1f);
			if (num > 0)
			{
				Vector3 vector2 = vector - this.m_Transform.position;
				if (CGMath.IsZeroFloat(CGMath.VectorSize(vector2) - 0.5f, 0.1f))
				{
					if (Vector3.Dot(vector2.normalized, this.m_Transform.up) < 0f)
					{
						return false;
					}
					return true;
				}
			}
			else if (num == 0)
			{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Move handles use world axes, not the object's local axes, matching DrawMove. A
		/// LineLineIntersection result of 0 with tolerance 0.1 is read as a hit, and it must land
		/// on the 1.2-long segment of shaft plus cone.
		/// </summary>
		private bool IsHoverOnMoveAxisX(Ray ray)
		{
			Vector3 point = Vector3.zero;
			return 0 == CGMath.LineLineIntersection(ray.origin, ray.direction, this.m_Transform.position, Vector3.right, out point, 0.1f) && CGMath.IsPointOnSegment(this.m_Transform.position, this.m_Transform.position + Vector3.right * 1.2f, point, 0.01f);
		}
		
		private bool IsHoverOnMoveAxisY(Ray ray)
		{
			Vector3 point = Vector3.zero;
			return 0 == CGMath.LineLineIntersection(ray.origin, ray.direction, this.m_Transform.position, Vector3.up, out point, 0.1f) && CGMath.IsPointOnSegment(this.m_Transform.position, this.m_Transform.position + Vector3.up * 1.2f, point, 0.01f);
		}
		
		private bool IsHoverOnMoveAxisZ(Ray ray)
		{
			Vector3 point = Vector3.zero;
			return 0 == CGMath.LineLineIntersection(ray.origin, ray.direction, this.m_Transform.position, Vector3.forward, out point, 0.1f) && CGMath.IsPointOnSegment(this.m_Transform.position, this.m_Transform.position + Vector3.forward * 1.2f, point, 0.01f);
		}
		
		/// <summary>
		/// Scale handles follow the object's local axes. The hit segment is 1.2 plus the current
		/// drag delta long, so it grows with the drawn handle. Example: delta x of 0.5 gives a 1.7
		/// segment.
		/// </summary>
		private bool IsHoverOnScaleAxisX(Ray ray)
		{
			Vector3 point = Vector3.zero;
			return 0 == CGMath.LineLineIntersection(ray.origin, ray.direction, this.m_Transform.position, this.m_Transform.right, out point, 0.1f) && CGMath.IsPointOnSegment(this.m_Transform.position, this.m_Transform.position + this.m_Transform.right.normalized * (1.2f + this.m_vDScaleInOnceDrag.x), point, 0.01f);
		}
		
		private bool IsHoverOnScaleAxisY(Ray ray)
		{
			Vector3 point = Vector3.zero;
			return 0 == CGMath.LineLineIntersection(ray.origin, ray.direction, this.m_Transform.position, this.m_Transform.up, out point, 0.1f) && CGMath.IsPointOnSegment(this.m_Transform.position, this.m_Transform.position + this.m_Transform.up.normalized * (1.2f + this.m_vDScaleInOnceDrag.y), point, 0.01f);
		}
		
		private bool IsHoverOnScaleAxisZ(Ray ray)
		{
			Vector3 point = Vector3.zero;
			return 0 == CGMath.LineLineIntersection(ray.origin, ray.direction, this.m_Transform.position, this.m_Transform.forward, out point, 0.1f) && CGMath.IsPointOnSegment(this.m_Transform.position, this.m_Transform.position + this.m_Transform.forward.normalized * (1.2f + this.m_vDScaleInOnceDrag.z), point, 0.01f);
		}
		
		/// <summary>
		/// The nine Is*Enable checks combine the hovered axis with the mode. At most one of them is
		/// true at a time, and that one drives OnMouseMove.
		/// </summary>
		private bool IsRotateYEnable()
		{
			return Axis3D.EHoverType.Y == this.m_eHoverAxis && Axis3D.EAxisType.AT_Rotate == this.m_AxisType;
		}
		
		private bool IsRotateXEnable()
		{
			return Axis3D.EHoverType.X == this.m_eHoverAxis && Axis3D.EAxisType.AT_Rotate == this.m_AxisType;
		}
		
		private bool IsRotateZEnable()
		{
			return Axis3D.EHoverType.Z == this.m_eHoverAxis && Axis3D.EAxisType.AT_Rotate == this.m_AxisType;
		}
		
		private bool IsMoveXEnable()
		{
			return Axis3D.EHoverType.X == this.m_eHoverAxis && Axis3D.EAxisType.AT_Move == this.m_AxisType;
		}
		
		private bool IsMoveYEnable()
		{
			return Axis3D.EHoverType.Y == this.m_eHoverAxis && Axis3D.EAxisType.AT_Move == this.m_AxisType;
		}
		
		private bool IsMoveZEnable()
		{
			return Axis3D.EHoverType.Z == this.m_eHoverAxis && Axis3D.EAxisType.AT_Move == this.m_AxisType;
		}
		
		private bool IsScaleXEnable()
		{
			return Axis3D.EHoverType.X == this.m_eHoverAxis && Axis3D.EAxisType.AT_Scale == this.m_AxisType;
		}
		
		private bool IsScaleYEnable()
		{
			return Axis3D.EHoverType.Y == this.m_eHoverAxis && Axis3D.EAxisType.AT_Scale == this.m_AxisType;
		}
		
		private bool IsScaleZEnable()
		{
			return Axis3D.EHoverType.Z == this.m_eHoverAxis && Axis3D.EAxisType.AT_Scale == this.m_AxisType;
		}
		
		/// <summary>
		/// Each axis gets a shaft of length 1 and a cone from 1 to 1.2 along the world axis. The
		/// hovered axis is drawn yellow instead of its red, green or blue colour.
		/// </summary>
		private void DrawMove()
		{
			Vector3 vPos = this.m_Transform.position;
			Vector3 right = Vector3.right;
			Vector3 up = Vector3.up;
			Vector3 forward = Vector3.forward;
			UnityEngine.Color color = (Axis3D.EHoverType.X == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.red;
			GLDraw.DrawThickLine3D(vPos, vPos + right, color, 32u, 0.01f);
			GLDraw.DrawCircleCone(vPos + right, vPos + right * 1.2f, this.LINE_THICKNESS, color, 100u);
			UnityEngine.Color color2 = (Axis3D.EHoverType.Y == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.green;
			GLDraw.DrawThickLine3D(vPos, vPos + up, color2, 32u, 0.01f);
			GLDraw.DrawCircleCone(vPos + up, vPos + up * 1.2f, this.LINE_THICKNESS, color2, 100u);
			UnityEngine.Color color3 = (Axis3D.EHoverType.Z == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.blue;
			GLDraw.DrawThickLine3D(vPos, vPos + forward, color3, 32u, 0.01f);
			GLDraw.DrawCircleCone(vPos + forward, vPos + forward * 1.2f, this.LINE_THICKNESS, color3, 100u);
		}
		
		/// <summary>
		/// Handle directions come from localToWorldMatrix so they include scale. For x and z, a
		/// negative local scale would flip that column, so transform.right or forward is used
		/// instead. Each cube sits at 1 plus that axis's drag delta from the origin.
		/// </summary>
		private void DrawScale()
		{
			Vector3 vPos = this.m_Transform.position;
			Vector3 item = (this.m_Transform.localScale.x > 0f) ? this.m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(1f, 0f, 0f)).normalized : this.m_Transform.right.normalized;
			Vector3 item2 = this.m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0f, 1f, 0f)).normalized;
			Vector3 item3 = (this.m_Transform.localScale.z > 0f) ? this.m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0f, 0f, 1f)).normalized : this.m_Transform.forward.normalized;
			UnityEngine.Color color = (Axis3D.EHoverType.X == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.red;
			Vector3 vector = item * (1f + this.m_vDScaleInOnceDrag.x) + vPos;
			GLDraw.DrawThickLine3D(vPos, vector, color, 32u, 0.01f);
			GLDraw.DrawCube(vector, item2, item, this.LINE_THICKNESS, color);
			UnityEngine.Color color2 = (Axis3D.EHoverType.Y == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.green;
			Vector3 vector2 = item2 * (1f + this.m_vDScaleInOnceDrag.y) + vPos;
			GLDraw.DrawThickLine3D(vPos, vector2, color2, 32u, 0.01f);
			GLDraw.DrawCube(vector2, item2, item, this.LINE_THICKNESS, color2);
			UnityEngine.Color color3 = (Axis3D.EHoverType.Z == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.blue;
			Vector3 vector3 = item3 * (1f + this.m_vDScaleInOnceDrag.z) + vPos;
			GLDraw.DrawThickLine3D(vPos, vector3, color3, 32u, 0.01f);
			GLDraw.DrawCube(vector3, item2, item3, this.LINE_THICKNESS, color3);
		}
		
		/// <summary>
		/// Rings have radius 0.5, matching the hover tests. Y is a full circle, while X and Z are
		/// half circles, matching the half-ring checks.
		/// </summary>
		private void DrawRotate()
		{
			Vector3 position = this.m_Transform.position;
			Vector3 normalized = this.m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(1f, 0f, 0f)).normalized;
			Vector3 normalized2 = this.m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0f, 1f, 0f)).normalized;
			Vector3 normalized3 = this.m_Transform.localToWorldMatrix.MultiplyVector(new Vector3(0f, 0f, 1f)).normalized;
			GLDraw.DrawCircle3D(position, normalized, normalized3, 0.5f, 100u, (Axis3D.EHoverType.Y == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.green);
			GLDraw.DrawHalfCircle3D(position, normalized3, normalized2, 0.5f, 100u, (Axis3D.EHoverType.X == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.red, false);
			GLDraw.DrawHalfCircle3D(position, normalized, normalized2, 0.5f, 100u, (Axis3D.EHoverType.Z == this.m_eHoverAxis) ? UnityEngine.Color.yellow : UnityEngine.Color.blue, false);
		}
		
		/// <summary>
		/// Snapshots scale here, so a drag's delta is measured from the scale at selection time,
		/// not at drag start. Lights report their scale through GetScaleForAxis. Example: scale
		/// (-2, 1, 1) stores sign (-1, 1, 1) and abs (2, 1, 1). Subscribes as observer so OnNotify
		/// can hide the gizmo.
		/// </summary>
		public void ShowAxis(Object3D obj3D, Axis3D.EAxisType AxisType)
		{
			if (obj3D == null)
			{
				return;
			}
			this.m_obj3D = obj3D;
			this.m_Transform = this.m_obj3D.GetTransform();
			this.m_AxisType = AxisType;
			this.m_bShowAxis = true;
			EmLight light = this.m_obj3D as EmLight;
			Vector3 vSrc = (light != null) ? light.GetScaleForAxis() : this.m_obj3D.GetScale();
			this.m_vOriginSignScale = this.GetSignVector(vSrc);
			this.m_vOriginAbsScale = this.GetAbsVector(vSrc);
			this.m_vDScaleInOnceDrag = new Vector3(0f, 0f, 0f);
			obj3D.AddObserver(this);
		}
		
		/// <summary>
		/// A plain GameObject has no observer and no undo support; only move drags are handled for
		/// it, by OnGameObjectMouseMove. Any previously shown Object3D is cleared here.
		/// </summary>
		public void ShowAxis(GameObject obj, Axis3D.EAxisType AxisType)
		{
			if (null == obj)
			{
				return;
			}
			if (this.m_obj3D != null)
			{
				this.m_obj3D.RemoveObserver(this);
				this.m_obj3D = null;
			}
			this.m_gameObj = obj;
			this.m_Transform = obj.transform;
			this.m_AxisType = AxisType;
			this.m_bShowAxis = true;
		}
		
		/// <summary>
		/// Ends any running drag first so the open undo action is closed before hiding. m_obj3D is
		/// not cleared, so GetCurrentAxisObj still returns the last target.
		/// </summary>
		public void HideAxis()
		{
			if (this.m_bDragAxis)
			{
				this.EndDrag();
			}
			this.m_bShowAxis = false;
			if (this.m_obj3D != null)
			{
				this.m_obj3D.RemoveObserver(this);
			}
		}
		
		public Object3D GetCurrentAxisObj()
		{
			return this.m_obj3D;
		}
		
		/// <summary>
		/// Nothing is drawn until a transform has been set by ShowAxis and the gizmo is shown.
		/// </summary>
		public void OnRender()
		{
			if (this.m_Transform == null || !this.m_bShowAxis)
			{
				return;
			}
            switch (this.m_AxisType)
            {
                case Axis3D.EAxisType.AT_Move:
                    this.DrawMove();
                    break;
                case Axis3D.EAxisType.AT_Rotate:
                    this.DrawRotate();
                    break;
                case Axis3D.EAxisType.AT_Scale:
                    this.DrawScale();
                    break;
            }
        }
		
		/// <summary>
		/// The flag is set before AddAction so later mouse moves are treated as drag steps.
		/// AddAction opens the action before any change is applied by OnMouseMove.
		/// </summary>
		private void BeginDrag()
		{
			this.m_bDragAxis = true;
			this.AddAction();
		}
		
		/// <summary>
		/// Must close on the same ActionManager that AddAction opened on. An object group whose
		/// first child is a light ends on AMT_Light2D, and a cupboard item ends on AMT_Cupboard.
		/// </summary>
		private void EndDrag()
		{
			// With an Object3D target the flag is cleared and the matching manager's action is
			// ended.
			if (this.m_obj3D != null)
			{
				this.m_bDragAxis = false;
				ObjectGroup objectGroup = this.m_obj3D as ObjectGroup;
				if (this.m_obj3D is EmLight || (objectGroup != null && objectGroup.ChildrenCount > 0 && objectGroup.Children[0] is EmLight))
				{
					ActionManager.Get(ActionType.AMT_Light2D).End(this.UpdateUndoRedo);
					return;
				}
				if (this.m_obj3D is CupboardItem)
				{
					ActionManager.Get(ActionType.AMT_Cupboard).End(this.UpdateUndoRedo);
					return;
				}
				ActionManager.Get(ActionType.AMT_3D).End(this.UpdateUndoRedo);
				return;
			}
			else
			{
				// A plain GameObject target has no action to end, so only the flag is cleared.
				if (this.m_gameObj != null)
				{
					this.m_bDragAxis = false;
				}
			}
		}
		
		/// <summary>
		/// Raises each component below 0.05 up to 0.05. Example: (0.02, 1, 0.3) becomes (0.05, 1,
		/// 0.3).
		/// </summary>
		private Vector3 ClampScale(Vector3 vScale)
		{
			Vector3 result = vScale;
			if (vScale.x < this.m_fMinScale)
			{
				result.x = this.m_fMinScale;
			}
			if (vScale.y < this.m_fMinScale)
			{
				result.y = this.m_fMinScale;
			}
			if (vScale.z < this.m_fMinScale)
			{
				result.z = this.m_fMinScale;
			}
			return result;
		}
		
		/// <summary>
		/// Starts a drag only when Tick has already found a hovered handle; true tells the caller
		/// the click was consumed.
		/// </summary>
		public bool OnLButtonDown(Vector3 pos)
		{
			if (!this.m_bShowAxis)
			{
				return false;
			}
			if (Axis3D.EHoverType.None != this.m_eHoverAxis)
			{
				this.BeginDrag();
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The flag is read before EndDrag clears it, so the return says whether a drag had been
		/// running.
		/// </summary>
		public bool OnLButtonUp(Vector3 pos)
		{
			if (!this.m_bShowAxis)
			{
				return false;
			}
			bool bDragAxis = this.m_bDragAxis;
			this.EndDrag();
			return bDragAxis;
		}
		
		public bool OnRButtonDown(Vector3 pos)
		{
			return false;
		}
		
		public bool OnRButtonUp(Vector3 pos)
		{
			return false;
		}
		
		/// <summary>
		/// Uses Input.GetAxis mouse deltas, not pos. Rotation uses whichever delta is larger in
		/// magnitude. Example: Mouse X 0.4 and Mouse Y -0.1 give d 0.4 and an angle of -2. Returns
		/// false when only a GameObject is targeted; that case goes through OnGameObjectMouseMove.
		/// </summary>
		public bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
		{
            
			if (this.m_bDragAxis)
			{
				float axis = Input.GetAxis("Mouse X");
				float axis2 = Input.GetAxis("Mouse Y");
				float d = (Mathf.Abs(axis) > Mathf.Abs(axis2)) ? axis : axis2;
				if (this.m_obj3D == null)
				{
					return false;
				}
				Axis3D.EHoverType hoverAxis = Axis3D.EHoverType.None;
				EmLight light = this.m_obj3D as EmLight;
				bool flag = light != null;
				// Current absolute scale; only the dragged component is changed below, and the
				// others keep their present values.
				Vector3 absVector = this.GetAbsVector((!flag) ? this.m_obj3D.GetScale() : light.GetScaleForAxis());
				Vector3 axis3 = Vector3.zero;
				float angle = 0f;
				Vector3 vOffset = default(Vector3);
				// Scale step per unit of mouse delta: 1 for lights, 0.1 for other objects.
				float num = flag ? 1f : 0.1f;
				if (this.IsRotateYEnable())
				{
					axis3 = this.m_obj3D.GetTransform().up;
					angle = -d * 5f;
				}
				else if (this.IsRotateXEnable())
				{
					axis3 = this.m_obj3D.GetTransform().right;
					angle = -d * 5f;
				}
				else if (this.IsRotateZEnable())
				{
					axis3 = this.m_obj3D.GetTransform().forward;
					angle = -d * 5f;
				}
				else if (this.IsMoveXEnable())
				{
					// getX reports whether world X projects more horizontally (1, so Mouse X
					// drives it) or vertically (2, so Mouse Y drives it), and gives a sign. The
					// sign makes dragging along the drawn arrow on screen move the object forward
					// along it. Example: fSign 1 and Mouse X 0.4 move it 0.1.
					float d2 = 0f;
					int x = this.getX(this.m_obj3D.GetTransform(), out d2, false);
					if (1 == x)
					{
						vOffset = new Vector3(axis * 0.25f * d2, 0f, 0f);
					}
					else if (2 == x)
					{
						vOffset = new Vector3(axis2 * 0.25f * d2, 0f, 0f);
					}
				}
				else if (this.IsMoveYEnable())
				{
					float d3 = 0f;
					int y = this.getY(this.m_obj3D.GetTransform(), out d3, false);
					if (1 == y)
					{
						vOffset = new Vector3(0f, axis * 0.25f * d3, 0f);
					}
					else if (2 == y)
					{
						vOffset = new Vector3(0f, axis2 * 0.25f * d3, 0f);
					}
				}
				else if (this.IsMoveZEnable())
				{
					float d4 = 0f;
					int z = this.getZ(this.m_obj3D.GetTransform(), out d4, false);
					if (1 == z)
					{
						vOffset = new Vector3(0f, 0f, axis * 0.25f * d4);
					}
					else if (2 == z)
					{
						vOffset = new Vector3(0f, 0f, axis2 * 0.25f * d4);
					}
				}
				else if (this.IsScaleXEnable())
				{
					// Scale uses the object's own axis (isSelf true). Example for a non-light: abs
					// x 2, Mouse X 0.5 and sign 1 give 2.05.
					hoverAxis = Axis3D.EHoverType.X;
					float d5 = 0f;
					int x2 = this.getX(this.m_obj3D.GetTransform(), out d5, true);
					if (1 == x2)
					{
						absVector.x += axis * num * d5;
					}
					else if (2 == x2)
					{
						absVector.x += axis2 * num * d5;
					}
				}
				else if (this.IsScaleYEnable())
				{
					hoverAxis = Axis3D.EHoverType.Y;
					float d6 = 0f;
					int y2 = this.getY(this.m_obj3D.GetTransform(), out d6, true);
					if (1 == y2)
					{
						absVector.y += axis * num * d6;
					}
					else if (2 == y2)
					{
						absVector.y += axis2 * num * d6;
					}
				}
				else if (this.IsScaleZEnable())
				{
                    
					hoverAxis = Axis3D.EHoverType.Z;
					float d7 = 0f;
					int z2 = this.getZ(this.m_obj3D.GetTransform(), out d7, true);
					if (1 == z2)
                    {
						absVector.z += axis * num * d7;
                    }
					else if (2 == z2)
					{
						absVector.z += axis2 * num * d7;
					}
				}
				// Runs on every drag step; in rotate and scale modes vOffset is zero, so the
				// position is set unchanged.
				this.m_obj3D.SetPosition(this.m_obj3D.GetPosition() + vOffset);
				// Rotation is skipped for point lights.
				if ((this.IsRotateXEnable() || this.IsRotateYEnable() || this.IsRotateZEnable()) && (!(this.m_obj3D is EmLight) || !(this.m_obj3D as EmLight).IsPointLight()))
				{
					this.m_obj3D.SetRotation(angle, axis3);
				}
				if (this.IsScaleXEnable() || this.IsScaleYEnable() || this.IsScaleZEnable())
				{
					absVector = this.ClampScale(absVector);
					// Example: origin abs x 2 and new abs x 2.05 give a delta of 0.025, which
					// DrawScale and the hover test use.
					float x3 = (absVector.x - this.m_vOriginAbsScale.x) / this.m_vOriginAbsScale.x;
					float y3 = (absVector.y - this.m_vOriginAbsScale.y) / this.m_vOriginAbsScale.y;
					float z3 = (absVector.z - this.m_vOriginAbsScale.z) / this.m_vOriginAbsScale.z;
					this.m_vDScaleInOnceDrag = new Vector3(x3, y3, z3);

					// Lights take scale through SetScaleForAxis with the hovered axis. Area lights
					// get z forced to 1, point lights get all three, and spot lights get only x.
					// Other light types get nothing, and the method still returns true.
					if (light != null)
					{
						switch (light.GetLightType())
						{
							case UnityEngine.LightType.Area:
								light.SetScaleForAxis(new Vector3(absVector.x, absVector.y, 1f), hoverAxis);
								break;
							case UnityEngine.LightType.Point:
								light.SetScaleForAxis(new Vector3(absVector.x, absVector.y, absVector.z), hoverAxis);
								break;
							case UnityEngine.LightType.Spot:
								light.SetScaleForAxis(new Vector3(absVector.x, 1f, 1f), hoverAxis);
								break;
						}
						return true;
					}
					// Other objects, apart from cupboard items and groups, call DetachAll before
					// scaling.
					if (!(this.m_obj3D is CupboardItem) && !(this.m_obj3D is MinoLix.Game.Main.Group))
					{
						this.m_obj3D.DetachAll();
					}

					// The original signs are reapplied. Example: sign (-1, 1, 1) and abs (2.05, 1,
					// 1) set the scale to (-2.05, 1, 1).
					this.m_obj3D.SetScale(new Vector3(absVector.x * this.m_vOriginSignScale.x, absVector.y * this.m_vOriginSignScale.y, absVector.z * this.m_vOriginSignScale.z));
					return true;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Drag handler for a plain GameObject target. Only move is supported, with the same axis
		/// and sign choice and 0.25 factor as the Object3D path, and nothing is recorded for undo.
		/// </summary>
		public bool OnGameObjectMouseMove()
		{
			if (this.m_bDragAxis)
			{
				float axis = Input.GetAxis("Mouse X");
				float axis2 = Input.GetAxis("Mouse Y");
				Vector3 vOffset = Vector3.zero;
				if (this.IsMoveXEnable())
				{
					float d = 0f;
					int x = this.getX(this.m_gameObj.transform, out d, false);
					if (1 == x)
					{
						vOffset = new Vector3(axis * 0.25f * d, 0f, 0f);
					}
					else if (2 == x)
					{
						vOffset = new Vector3(axis2 * 0.25f * d, 0f, 0f);
					}
				}
				else if (this.IsMoveYEnable())
				{
					float d2 = 0f;
					int y = this.getY(this.m_gameObj.transform, out d2, false);
					if (1 == y)
					{
						vOffset = new Vector3(0f, axis * 0.25f * d2, 0f);
					}
					else if (2 == y)
					{
						vOffset = new Vector3(0f, axis2 * 0.25f * d2, 0f);
					}
				}
				else if (this.IsMoveZEnable())
				{
					float d3 = 0f;
					int z = this.getZ(this.m_gameObj.transform, out d3, false);
					if (1 == z)
					{
						vOffset = new Vector3(0f, 0f, axis * 0.25f * d3);
					}
					else if (2 == z)
					{
						vOffset = new Vector3(0f, 0f, axis2 * 0.25f * d3);
					}
				}
				// Like the Object3D path, the offset is applied in world space, along the drawn
				// axis arrow.
				this.m_gameObj.transform.position += vOffset;
				return true;
			}
			return false;
		}
		
		public bool OnMButtonDown(Vector3 pos)
		{
			return false;
		}
		
		public bool OnMButtonUp(Vector3 pos)
		{
			return false;
		}
		
		public bool OnMouseScroll(float delta)
		{
			return false;
		}
		
		public bool OnKeyDown(KeyCode key, PressedKey eKeyStat)
		{
			return false;
		}
		
		/// <summary>
		/// Only Space with no modifier key state switches mode. Object groups are excluded and the
		/// key is not consumed for them.
		/// </summary>
		public bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
		{
			if (!this.m_bShowAxis)
			{
				return false;
			}
			if (eKeyStat == PressedKey.KeyState_Nothing)
			{
				if (key == KeyCode.Space)
				{
					if (!(this.m_obj3D is ObjectGroup))
					{
						this.ChangeMode();
						return true;
					}
					return false;
				}
			}
			return false;
		}
		
		public bool OnKeyHold(KeyCode key, PressedKey eKeyStat)
		{
			return false;
		}
		
		/// <summary>
		/// Hover is recomputed each frame only while shown and not dragging, so a drag keeps its
		/// axis even if the cursor leaves the handle. A missing camera throws instead of silently
		/// failing.
		/// </summary>
		public void Tick(float deltaTime)
		{
			if (!this.m_bShowAxis || this.m_bDragAxis || null == this.m_Transform)
			{
				return;
			}
			this.m_eHoverAxis = Axis3D.EHoverType.None;
			Camera camera = Sington<CameraManager>.Instance().GetCamera();
			if (null == camera)
			{
				throw new Exception("[Axis3D.Tick] Camera is missing...");
			}
			Ray ray = camera.ScreenPointToRay(Input.mousePosition);
			// Rings are tested in the order Y, Z, X, and the first hit wins where rings overlap on
			// screen.
			if (this.IsRotateState())
			{
				if (this.IsHoverOnRotateYGreen(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.Y;
					return;
				}
				if (this.IsHoverOnRotateZBlue(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.Z;
					return;
				}
				if (this.IsHoverOnRotateXRed(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.X;
					return;
				}
				return;
			}
			else if (this.IsScaleState())
			{
				if (this.IsHoverOnScaleAxisX(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.X;
					return;
				}
				if (this.IsHoverOnScaleAxisY(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.Y;
					return;
				}
				if (this.IsHoverOnScaleAxisZ(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.Z;
					return;
				}
			}
			else if (this.IsMoveState())
			{
				if (this.IsHoverOnMoveAxisX(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.X;
					return;
				}
				if (this.IsHoverOnMoveAxisY(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.Y;
					return;
				}
				if (this.IsHoverOnMoveAxisZ(ray))
				{
					this.m_eHoverAxis = Axis3D.EHoverType.Z;
					return;
				}
			}
		}
		
		/// <summary>
		/// Projects the object position and position plus one unit along the axis to screen space.
		/// If both screen differences are within 0.01 (the axis points at the camera), it returns 0
		/// with sign 0, and the drag does nothing on that axis. Otherwise it returns 1 for a mostly
		/// horizontal axis and 2 for a mostly vertical one, with the sign of the screen direction.
		/// </summary>
		private int getZ(Transform thisTrans, out float fSign, bool isSelf)
		{
			Vector3 a = isSelf ? thisTrans.forward : Vector3.forward;
			Camera camera = Sington<CameraManager>.Instance().GetCamera();
			Vector3 vector = camera.WorldToScreenPoint(thisTrans.position);
			Vector3 vector2 = camera.WorldToScreenPoint(thisTrans.position + a);
			float num = Mathf.Abs(vector.x - vector2.x);
			float num2 = Mathf.Abs(vector.y - vector2.y);
			if (CGMath.IsZeroFloat(num, 0.01f) && CGMath.IsZeroFloat(num2, 0.01f))
			{
				fSign = 0f;
				return 0;
			}
			if (Mathf.Abs(vector.x - vector2.x) >= Mathf.Abs(vector.y - vector2.y))
			{
				fSign = -Mathf.Sign(vector.x - vector2.x);
				return 1;
			}
			fSign = -Mathf.Sign(vector.y - vector2.y);
			return 2;
		}
		
		/// <summary>
		/// X counterpart of getZ, using local right when isSelf is true and world right otherwise.
		/// </summary>
		private int getX(Transform thisTrans, out float fSign, bool isSelf)
		{
			Vector3 a = isSelf ? thisTrans.right : Vector3.right;
			Camera camera = Sington<CameraManager>.Instance().GetCamera();
			Vector3 vector = camera.WorldToScreenPoint(thisTrans.position);
			Vector3 vector2 = camera.WorldToScreenPoint(thisTrans.position + a);
			float num = Mathf.Abs(vector.x - vector2.x);
			float num2 = Mathf.Abs(vector.y - vector2.y);
			if (CGMath.IsZeroFloat(num, 0.01f) && CGMath.IsZeroFloat(num2, 0.01f))
			{
				fSign = 0f;
				return 0;
			}
			if (num >= num2)
			{
				fSign = -Mathf.Sign(vector.x - vector2.x);
				return 1;
			}
			fSign = -Mathf.Sign(vector.y - vector2.y);
			return 2;
		}
		
		/// <summary>
		/// Y counterpart of getZ, using local up when isSelf is true and world up otherwise.
		/// </summary>
		private int getY(Transform thisTrans, out float fSign, bool isSelf)
		{
			Vector3 a = isSelf ? thisTrans.up : Vector3.up;
			Camera camera = Sington<CameraManager>.Instance().GetCamera();
			Vector3 vector = camera.WorldToScreenPoint(thisTrans.position);
			Vector3 vector2 = camera.WorldToScreenPoint(thisTrans.position + a);
			float num = Mathf.Abs(vector.x - vector2.x);
			float num2 = Mathf.Abs(vector.y - vector2.y);
			if (CGMath.IsZeroFloat(num, 0.01f) && CGMath.IsZeroFloat(num2, 0.01f))
			{
				fSign = 0f;
				return 0;
			}
			if (num >= num2)
			{
				fSign = -Mathf.Sign(vector.x - vector2.x);
				return 1;
			}
			fSign = -Mathf.Sign(vector.y - vector2.y);
			return 2;
		}
		
		/// <summary>
		/// Opens the undo action on the manager EndDrag will close. Lights, and groups whose first
		/// child is a light, go to AMT_Light2D, where scale records a light attribute action.
		/// Cupboard items go to AMT_Cupboard, using Group actions when the item belongs to a group.
		/// Every other object goes to AMT_3D.
		/// </summary>
		private void AddAction()
		{
			if (this.m_obj3D == null)
			{
				return;
			}
			ObjectGroup objectGroup = this.m_obj3D as ObjectGroup;
			bool flag = objectGroup != null && objectGroup.ChildrenCount > 0 && objectGroup.Children[0] is EmLight;
			if (this.m_obj3D is EmLight || flag)
			{
				ActionManager actionManager = ActionManager.Get(ActionType.AMT_Light2D);
				switch (this.m_AxisType)
				{
					case Axis3D.EAxisType.AT_Move:
						actionManager.Begin<Obj3DMoveAction>(this.m_obj3D, new object[0]);
						return;
					case Axis3D.EAxisType.AT_Rotate:
						actionManager.Begin<Obj3DRotateAction>(this.m_obj3D, new object[0]);
						return;
					case Axis3D.EAxisType.AT_Scale:
						{
							EmLight light = this.m_obj3D as EmLight;
							List<EmLight> EmLights = new List<EmLight>();
							EmLights.Add(light);
							actionManager.Begin<LightAttributeSetAction>(EmLights, new object[0]);
							return;
						}
					default:
						return;
				}
			}
			else
			{
				if (this.m_obj3D is CupboardItem)
				{
					ActionManager actionManager2 = ActionManager.Get(ActionType.AMT_Cupboard);
					CupboardItem cupboardItem = this.m_obj3D as CupboardItem;
					if (cupboardItem.BelongGroup != null)
					{
						switch (this.m_AxisType)
						{
							case EAxisType.AT_Move:
								actionManager2.Begin<GroupMoveAction>(cupboardItem, new object[0]);
								return;
							case EAxisType.AT_Scale:
								actionManager2.Begin<GroupScaleAction>(cupboardItem, new object[0]);
								return;
							case EAxisType.AT_Rotate:
								actionManager2.Begin<GroupRotateAction>(cupboardItem, new object[0]);
								return;
						}
					}
					else
					{
						switch (this.m_AxisType)
						{
							case Axis3D.EAxisType.AT_Move:
								actionManager2.Begin<Obj3DMoveAction>(this.m_obj3D, new object[0]);
								return;
							case Axis3D.EAxisType.AT_Rotate:
								actionManager2.Begin<Obj3DRotateAction>(this.m_obj3D, new object[0]);
								return;
							case Axis3D.EAxisType.AT_Scale:
								actionManager2.Begin<Obj3DScaleAction>(this.m_obj3D, new object[0]);
								return;
						}
					}
				}
				else
				{
					ActionManager actionManager3 = ActionManager.Get(ActionType.AMT_3D);
					switch (this.m_AxisType)
					{
						case Axis3D.EAxisType.AT_Move:
							actionManager3.Begin<Obj3DMoveAction>(this.m_obj3D, new object[0]);
							return;
						case Axis3D.EAxisType.AT_Rotate:
							actionManager3.Begin<Obj3DRotateAction>(this.m_obj3D, new object[0]);
							return;
						case Axis3D.EAxisType.AT_Scale:
							actionManager3.Begin<Obj3DScaleAction>(this.m_obj3D, new object[0]);
							return;
					}
				}
				return;
			}
		}
		
		/// <summary>
		/// Reacts only to events from the current target, and only to unselect or delete, by hiding
		/// the gizmo.
		/// </summary>
		public void OnNotify(object sender, ObservedEvent e)
		{
			Object3D object3D = sender as Object3D;
			if (object3D != null && object3D == this.m_obj3D && (e is Obj3DUnselected || e is ObjDeleteEvent))
			{
				this.HideAxis();
			}
		}
		
		private Vector3 GetAbsVector(Vector3 vSrc)
		{
			return new Vector3(Mathf.Abs(vSrc.x), Mathf.Abs(vSrc.y), Mathf.Abs(vSrc.z));
		}
		
		/// <summary>
		/// Zero counts as positive, so a component of 0 yields +1.
		/// </summary>
		private Vector3 GetSignVector(Vector3 vSrc)
		{
			int num = (vSrc.x >= 0f) ? 1 : -1;
			int num2 = (vSrc.y >= 0f) ? 1 : -1;
			int num3 = (vSrc.z >= 0f) ? 1 : -1;
			return new Vector3((float)num, (float)num2, (float)num3);
		}
	}
}
