/*
 * Drives an on-screen gizmo for one MovableObject. The gizmo is either a floor ring that turns the
 * object about the vertical axis or an arrow that raises and lowers it. InitAxis binds the object
 * and sizes or places the gizmo through UpdateAxis. Unity's OnMouseDown, OnMouseDrag and OnMouseUp
 * then pick the mode by raycast, open an undo action, apply the drag, and close the action. Ring
 * drags snap to 45° steps and show the angle in a shared text panel and a shader parameter, while
 * every drag keeps the object within the current floor's height range.
 */
using PritaDex;
using UnityEngine;
using UnityEngine.UI;
using MinoLix;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Main;
using MinoLix.CameraMgr;
using MinoLix.UIMgr;
using MinoLix.Edit3D;
using MinoLix.Actions;

namespace MinoLix
{
    /// <summary>
    /// 辅助坐标轴
    /// </summary>
    public class AssistAxis : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_AxisArrow;
        [SerializeField]
        private GameObject m_AxisCircle;
        private MovableObject m_Obj3D;
        private AssistHoverType m_eHoverAxis;
        /// <summary>
        /// Set by OnMouseUp and cleared by IsAssistAxisReleased, so each finished drag is reported
        /// once.
        /// </summary>
        private bool m_bReleaseDrag = false;

        //旋转提示
        private Transform m_DescribePanel;
        private Text m_DescribeText;
        /// <summary>
        /// Static, so one rotation text panel is loaded lazily and shared by every AssistAxis.
        /// </summary>
        static private GameObject m_RotText3D = null;
        //旋转量
        float m_cirRotote = 0;

        //地板 旋转光圈控制
        MeshRenderer m_circleMeshRenderer;
        //指定是箭头类型
        bool m_bCircle = false;

        // 旋转圈逻辑
        Vector3 m_rotStartPoint = Vector3.zero;
        Plane m_cirPlane;
        /// <summary>
        /// Rotation carrying m_rotStartPoint to the current mouse vector; it is applied on top of
        /// m_rotateInitQua.
        /// </summary>
        Quaternion m_rotateDeltaQua;
        Quaternion m_rotateInitQua;

        //设定轴线离中心的高度
        private const float m_DefaultArrowUpDistance = 0.5f;
        //额外距离
        private const float m_fBlankLeaving = 0.05f;

        /// <summary>
        /// 是否发生了单选拖拽 以判断取消多选旋转
        /// </summary>
        /// <returns></returns>
        public bool IsAssistAxisReleased()
        {
            // Read-and-clear: a second call without a new OnMouseUp returns false.
            bool bRelease = m_bReleaseDrag;
            m_bReleaseDrag = false;
            return bRelease;
        }

        /// <summary>
        /// 初始化辅助坐标轴
        /// </summary>
        /// <param name="ownerObj"></param>
        public void InitAxis(MovableObject ownerObj, bool isCircle)
        {
            m_bCircle = isCircle;
            m_Obj3D = ownerObj;
            // Requires m_AxisCircle to carry a MeshRenderer; its second material later receives
            // the swept angle.
            m_circleMeshRenderer = m_AxisCircle.GetComponent<MeshRenderer>();

            UpdateAxis();
        }
        /// <summary>
        /// 更新辅助坐标轴
        /// </summary>
        public void UpdateAxis()
        {
            if (m_Obj3D != null)
            {
                Vector3 vInitSize = m_Obj3D.GetSpawnInfo().GetSize();
                Vector3 vObjScale = m_Obj3D.GetScale();

                if (m_bCircle)
                {
                    // Half footprint width and depth; the ring must reach the rectangle's corner.
                    // Example: size 2 by 1 at scale 1 gives halves 1 and 0.5, radius sqrt(1.25) ≈
                    // 1.118, plus 0.05, doubled to a diameter of about 2.34.
                    float fRealWidth = vInitSize.x * vObjScale.x * 0.5f;
                    float fRealLength = vInitSize.z * vObjScale.z * 0.5f;
                    float diameter = (Mathf.Sqrt(Mathf.Pow(fRealWidth, 2) + Mathf.Pow(fRealLength, 2)) + m_fBlankLeaving) * 2;
                    m_AxisCircle.transform.localScale = new Vector3(diameter, 1, diameter);
                }
                else
                {
                    // The arrow sits above the object's position by its scaled height plus 0.5.
                    Vector3 vPos = m_Obj3D.GetPosition();
                    float fRealHeight = vInitSize.y * vObjScale.y;
                    float arrY = vPos.y + fRealHeight + m_DefaultArrowUpDistance;
                    m_AxisArrow.transform.position = new Vector3(vPos.x, arrY, vPos.z);

                    Vector3 vCamForward = Sington<CameraManager>.Instance().GetCamera().transform.forward;
                    // Points opposite the camera's horizontal heading, so the arrow faces back
                    // toward the viewer.
                    Vector3 vArrowForward = new Vector3(-vCamForward.x, 0.0f, -vCamForward.z).normalized;
                    // 摄像机方向向量与XZ平面垂直，此时辅助坐标轴保持当前指向
                    if (!CGMath.IsZeroVector(vArrowForward, 0.0001f))
                    {
                        Quaternion qua = Quaternion.LookRotation(vArrowForward, Vector3.up);
                        m_AxisArrow.transform.rotation = qua;
                    }
                }
            }
        }

        /// <summary>
        /// 鼠标射线是否射中 环
        /// </summary>
        /// <param name="ray"></param>
        /// <returns></returns>
        public bool IsHoverOnRotateCircle(Ray ray)
        {
            RaycastHit hitInfo;
            // Only the nearest hit within 10000 units on the checked layers counts, so anything in
            // front of the ring makes this false.
            if (Physics.Raycast(ray, out hitInfo, 10000f, HitCheck.DefaultCheckedLayers))
            {
                if (hitInfo.transform.name == "AssistCircle")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 鼠标射线是否射中 坐标轴
        /// </summary>
        public bool IsHoverOnMoveArrow(Ray ray)
        {
            RaycastHit hitInfo;
            //collider所在layer 
            if (Physics.Raycast(ray, out hitInfo, 10000f, HitCheck.DefaultCheckedLayers)
                && hitInfo.transform.name == "AssistArrow")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 鼠标拖拽坐标轴
        /// </summary>
        private void OnMouseDown()
        {
            Camera camera3D = Sington<CameraManager>.Instance().GetCamera();
            Ray ray = camera3D.ScreenPointToRay(Input.mousePosition);
            if (IsHoverOnRotateCircle(ray))
            {
                m_eHoverAxis = AssistHoverType.Rotate;
                //起始点记录
                m_rotStartPoint = GetCircleAndMouseIntersection() - m_AxisCircle.transform.position;
                // Rotation at press time; each drag frame rebuilds the result from it, so rounding
                // does not accumulate.
                m_rotateInitQua = m_Obj3D.GetRotation();
            }
            else if (IsHoverOnMoveArrow(ray))
            {
                // If neither collider is hit, m_eHoverAxis keeps its value, None after any
                // OnMouseUp, and AddAction begins nothing.
                m_eHoverAxis = AssistHoverType.Move;
            }

            // Loaded on the first press of any AssistAxis.
            if (null == m_RotText3D)
            {
                m_RotText3D = Load3DText();
            }
            m_cirRotote = 0;
            // Expects the prefab to contain a Panel with a Text child.
            m_DescribePanel = m_RotText3D.transform.Find("Panel");
            m_DescribeText = m_DescribePanel.Find("Text").GetComponent<Text>();

            //旋转提示
            if (m_bCircle)
            {
                RefreshRotText();
                m_RotText3D.SetActive(true);
            }
            else if (m_RotText3D.activeSelf)
            {
                m_RotText3D.SetActive(false);
            }

            // Must follow the mode choice, because AddAction picks the action type from
            // m_eHoverAxis; OnMouseUp ends it.
            AddAction();
        }

        /// <summary>
        /// 旋转提示
        /// </summary>
        private void RefreshRotText()
        {
            Vector3 vMousePos = Input.mousePosition;
            Vector3 vOffset = new Vector3(40, -30);
            // The panel follows the cursor 40 px right and 30 px down in screen coordinates.
            m_DescribePanel.position = vMousePos + vOffset;
            // The angle is printed with no decimals, so 20.4 shows as 20.
            string text = "已旋转 " + m_cirRotote.ToString("f0") + " 度";
            m_DescribeText.text = text;
            // The ring's second material draws the swept angle, so the renderer needs at least two
            // materials.
            m_circleMeshRenderer.materials[1].SetFloat("_Angle", m_cirRotote);
        }

        private void OnMouseUp()
        {
            m_RotText3D.SetActive(false);

            m_cirRotote = 0;
            m_eHoverAxis = AssistHoverType.None;
            m_bReleaseDrag = true;
            if (m_bCircle)
            {
                m_circleMeshRenderer.materials[1].SetFloat("_Angle", 0);
            }

            // Cupboard items close the cupboard undo list and refresh the matching editor view's
            // undo/redo buttons; any other object closes the 3D list.
            CupboardItem cbItem = m_Obj3D as CupboardItem;
            if (cbItem != null)
            {
                if (cbItem?.BelongGroup != null)
                    ActionManager.Get(ActionType.AMT_Cupboard).End(Sington<UIController>.Instance().GetView<CupboardTool.CupboardEditView>().UpdateUndoRedo);
                else
                    ActionManager.Get(ActionType.AMT_Cupboard).End(Sington<UIController>.Instance().GetView<CupboardTool.NewCupboardEditView>().UpdateUndoRedo);

                return;
            }
            ActionManager.Get(ActionType.AMT_3D).End(Sington<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
        }

        /// <summary>
        /// 鼠标 单击-按下-移动
        /// </summary>
        private void OnMouseDrag()
        {
            Vector3 deltaPos = Vector3.zero;
            if (IsRotateEnable())
            {
                //第二次朝向减去第一次朝向 得到偏移量的朝向
                Vector3 endPoint = GetCircleAndMouseIntersection() - m_AxisCircle.transform.position;
                m_rotateDeltaQua = Quaternion.FromToRotation(m_rotStartPoint, endPoint);
            }
            else if (IsMoveEnable())
            {
                float distance = 0f;
                float mouseX = Input.GetAxis("Mouse X");
                float mouseY = Input.GetAxis("Mouse Y");
                // getY reports which screen axis world up mostly projects onto, and its sign, so
                // the mouse axis along that direction drives height. Example: up projecting to (0,
                // +80) px gives flag 2 and sign +1, so Mouse Y of 2 raises the object by 2 × 0.25
                // = 0.5.
                int iFlag = getY(m_Obj3D.GetTransform(), out distance);
                if (iFlag == 1)
                    deltaPos = new Vector3(0, mouseX * 0.25f * distance, 0);
                else if (iFlag == 2)
                    deltaPos = new Vector3(0, mouseY * 0.25f * distance, 0);
            }

            // Runs in every mode; when there is no move the position is only clamped into the
            // current floor's height range.
            Vector3 vObjPos = m_Obj3D.GetPosition() + deltaPos;
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            float fMinHeight = floor.GetStartHeight();
            float fMaxHeight = floor.GetHeight();
            vObjPos.y = Mathf.Clamp(vObjPos.y, fMinHeight, fMaxHeight);

            m_Obj3D.SetPosition(vObjPos);

            if (m_bCircle)
            {
                // Snaps the delta's yaw to 45° steps and stores the angle that is shown.
                AdjustRotCircle(m_Obj3D, ref m_rotateDeltaQua, 5);
                //模型旋转 (初始朝向 * 偏移朝向)
                m_Obj3D.SetRotation(m_rotateDeltaQua * m_rotateInitQua);
                RefreshRotText();
            }
        }

        private Vector3 GetCircleAndMouseIntersection()
        {
            Ray ray = Sington<CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            // Horizontal plane through the ring centre, rebuilt on each call because the ring may
            // have moved.
            m_cirPlane.SetNormalAndPosition(Vector3.up, m_AxisCircle.transform.position);

            float fDist = 0f;
            Vector3 vIntersection = Vector3.zero;
            // Plane.Raycast fails when the ray is parallel to or points away from the plane; the
            // result is then Vector3.zero.
            if (m_cirPlane.Raycast(ray, out fDist))
            {
                vIntersection = ray.GetPoint(fDist);
            }
            return vIntersection;
        }


        private void AdjustRotCircle(MovableObject obj, ref Quaternion quaDelta, int range)
        {
            Vector3 v = quaDelta.eulerAngles;
            // Only the yaw is snapped, to the nearest multiple of 45° when it is within 5°.
            // Example: 42 becomes 45, 93 becomes 90, 358 becomes 360, and 20 stays 20.
            m_cirRotote = CaculateAdjustValue(v.y, 45, 5, 5);
            //限定方向
            quaDelta.eulerAngles = new Vector3(v.x, m_cirRotote, v.z);
        }

        /// <summary>
        /// 角度靠近range的整数倍时吸附到该角度
        /// </summary>
        /// <param name="angle"></param>
        private float CaculateAdjustValue(float angle, int range, float forwoardAdsorb, float backAdsorb)
        {
            // For the non-negative euler angles passed here, the remainder lies in [0, range).
            float tmp = angle % range;
            if (tmp <= backAdsorb)
            {
                angle -= tmp;
            }
            else if (range - tmp <= forwoardAdsorb)
            {
                angle += (range - tmp);
            }
            return angle;
        }

        public bool IsRotateEnable()
        {
            return m_eHoverAxis == AssistHoverType.Rotate;
        }

        public bool IsMoveEnable()
        {
            return m_eHoverAxis == AssistHoverType.Move;
        }

        private int getY(Transform thisTrans, out float fSign, bool isSelf = false)
        {
            // Compares where the object and a point one unit along the up axis land on screen; the
            // axis is world up, or the object's own when isSelf.
            Vector3 vAxisY = isSelf ? thisTrans.up : Vector3.up;
            Camera camera3D = Sington<CameraManager>.Instance().GetCamera();
            Vector3 v3ZeroPos = camera3D.WorldToScreenPoint(thisTrans.position);
            Vector3 v3AxisYPos = camera3D.WorldToScreenPoint(thisTrans.position + vAxisY);
            float distanceX = Mathf.Abs(v3ZeroPos.x - v3AxisYPos.x);
            float distanceY = Mathf.Abs(v3ZeroPos.y - v3AxisYPos.y);

            // Under 0.01 px in both directions means the axis points straight at the camera; 0
            // tells the caller not to move.
            if (CGMath.IsZeroFloat(distanceX, 0.01f) && CGMath.IsZeroFloat(distanceY, 0.01f))
            {
                fSign = 0;
                return 0;
            }

            // The dominant screen direction wins, and fSign is +1 when the axis projects toward
            // positive screen x or y.
            if (distanceX >= distanceY)
            {
                fSign = -Mathf.Sign(v3ZeroPos.x - v3AxisYPos.x);
                return 1;
            }
            else
            {
                fSign = -Mathf.Sign(v3ZeroPos.y - v3AxisYPos.y);
                return 2;
            }
        }

        /// <summary>
        /// 添加Action
        /// </summary>
        private void AddAction()
        {
            // Grouped cupboard items record on the group's main item in the cupboard list;
            // everything else records on the object itself in the 3D list.
            Group group = (m_Obj3D as CupboardItem)?.BelongGroup;
            if (group != null)
            {
                ActionManager mgr = ActionManager.Get(ActionType.AMT_Cupboard);
                switch (m_eHoverAxis)
                {
                    case AssistHoverType.Rotate:
                        mgr.Begin<GroupRotateAction>(group.MainItem);
                        break;
                    case AssistHoverType.Move:
                        mgr.Begin<GroupMoveAction>(group.MainItem);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                ActionManager mgr = ActionManager.Get(ActionType.AMT_3D);
                switch (m_eHoverAxis)
                {
                    case AssistHoverType.Rotate:
                        mgr.Begin<Obj3DRotateAction>(m_Obj3D);
                        break;
                    case AssistHoverType.Move:
                        mgr.Begin<Obj3DMoveAction>(m_Obj3D);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 加载空间旋转文字
        /// </summary>
        GameObject Load3DText()
        {
            // Scaled to 0.03 and turned 90° about x to lie flat; it stays hidden until a ring
            // press shows it.
            GameObject obj = Instantiate(Resources.Load<GameObject>("Prefab/UI/AssistAxisDescribe"));
            obj.transform.localScale = new Vector3(0.03f, 0.03f, 0.03f);
            obj.transform.localEulerAngles = new Vector3(90, 0, 0);
            obj.SetActive(false);
            return obj;
        }

        public void OnHide()
        {
            // Only ring axes show the text and the angle, so arrow axes leave both untouched.
            if (m_RotText3D != null && m_bCircle)
            {
                m_circleMeshRenderer.materials[1].SetFloat("_Angle", 0);
                m_RotText3D.SetActive(false);
            }
        }

        private enum AssistHoverType
        {
            None = 0, //无
            Rotate,   //旋转
            Move,     //移动
        }
    }
}
