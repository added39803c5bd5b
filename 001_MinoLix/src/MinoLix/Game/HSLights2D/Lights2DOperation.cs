/*
 * Turns pointer drags in the top-view camera into edits of a light, an object group, a
 * multi-selection or the sun, plus rotation through handles. Each Begin method stores the target
 * and a screen-space offset from the pointer and raises a flag. Update, given the pointer's screen
 * position, converts pointer plus offset back to world space and applies it; most End methods
 * lower the flag and drop the target. Update serves a set CurrentLight before the multi-selection,
 * and that before the group. A sun drag only moves a screen preview until EndSunOperation commits
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game.HouseManager;
using MinoLix.CameraMgr;

namespace MinoLix.Game.HSLights2D
{
    public class Lights2DOperation : Sington<Lights2DOperation>
    {

        /// <summary>
        /// Target of single-light moves, handle rotation, area-light resizing and UI handle
        /// rotation; while it is non-null Update ignores the multi-selection and the group.
        /// </summary>
        private EmLight m_CurrentLight;

        private ObjectGroup m_objectGroup;

        /// <summary>
        /// Objects moved together by a multi-select drag; m_vlstDPos holds their offsets at the
        /// same indices.
        /// </summary>
        private List<Object3D> m_LstObj;
        private bool m_bIsOperation = false;
        private bool m_bIsAreaCtrlOpertion = false;

        private bool m_bIsObjectGroupOperation = false;
        private bool m_bIsMultiSelectOperation = false;
        private bool m_bIsRectSelect = false;

        /// <summary>
        /// Screen position the rotation handle is being dragged to (pointer plus m_vDHandlePos);
        /// UpdateRotation and UpdateGroupRotation compare it with the handle's real screen
        /// position.
        /// </summary>
        private Vector3 m_HandlePos = Vector3.zero;

        private Vector2 m_UIHandlePos = Vector2.zero;

        private Vector2 m_SunDirPos = Vector2.zero;

        private Quaternion m_CurrRotation = Quaternion.identity;

        private Vector2 m_vRoomCenter = Vector2.zero;

        private bool m_bIsHandleOperation = false;
        private bool m_bIsUIHandleOperation = false;
        private bool m_bIsGroupHandleOperation = false;
        private bool m_bIsSunOperation = false;

        /// <summary>
        /// Target's screen position minus the pointer, taken at Begin time so the target keeps its
        /// place relative to the cursor instead of jumping onto it. Example: light on screen at
        /// (200,150), pointer at (190,160) gives (10,-10); moving the pointer to (300,300) puts the
        /// light at the world point under (310,290).
        /// </summary>
        private Vector3 m_vDPos = Vector3.zero;
        private Vector3 m_vDHandlePos = Vector3.zero;
        private Vector3 m_vDSunPos = Vector3.zero;
        private Vector2 m_vDUIHandlePos = Vector3.zero;

        /// <summary>
        /// Pointer position at the previous area-light step; UpdateAreaLightWidthAndLengh moves it
        /// forward on each call.
        /// </summary>
        private Vector3 m_vCtrlStartPos = Vector3.zero;
        private int m_AreaLightPointIndex = -1;         //当前区域光点索引，-1表示不处理
        private Vector3 m_vCtrlPos = Vector3.zero;

        /// <summary>
        /// Snap result of the latest spot or point light drag step, replaced on each such step in
        /// Update; its IsPress is cleared at the start of every Update and in EndOperatoin and
        /// EndObjectGroupOperatoin.
        /// </summary>
        private AdsorbData m_AdsorbData;

        private List<Vector3> m_vlstDPos;

        private bool m_IsPressAdsorbData = false;

        private List<Vector2> m_listPoints;

        /// <summary>
        /// Screen-space position of the dragged sun; the sun itself is only moved from this in
        /// EndSunOperation.
        /// </summary>
        private Vector3 m_CurrSunPos = Vector3.zero;

        /// <summary>
        /// BeginHandleOperation reads this light without setting it, so it must already hold one
        /// from BeginOperation, another Begin call or this setter.
        /// </summary>
        public EmLight CurrentLight
        {
            get { return m_CurrentLight; }
            set { m_CurrentLight = value; }
        }

        /// <summary>
        /// BeginGroupHandleOperation reads the group without setting it, so it must be set here or
        /// by BeginObjectGroupOperation first.
        /// </summary>
        public ObjectGroup LightGroup
        {
            get { return m_objectGroup; }
            set { m_objectGroup = value; }
        }

        public bool IsRectSelect
        {
            get { return m_bIsRectSelect; }
        }

        public bool IsOperation
        {
            get { return m_bIsOperation; }
        }

        public bool IsObjectGroupOperation
        {
            get { return m_bIsObjectGroupOperation; }
        }

        public bool IsAreaLightCtrlOperation
        {
            get { return m_bIsAreaCtrlOpertion; }
        }

        public bool IsMultiSelectOperation
        {
            get { return m_bIsMultiSelectOperation; }
        }


        public bool IsHandleOperation
        {
            get { return m_bIsHandleOperation; }
        }

        public bool IsUIHandleOperation
        {
            get { return m_bIsUIHandleOperation; }
        }

        public bool IsGroupHandleOperation
        {
            get { return m_bIsGroupHandleOperation; }
        }

        public bool IsSunOperation
        {
            get { return m_bIsSunOperation; }
        }
       

        public Vector3 HandlePos { get { return m_HandlePos; } }

        public Vector2 UIHandlePos { get { return m_UIHandlePos; } }

        public Vector2 SunDirPos { get { return m_SunDirPos; } }

        public Vector3 CurrSunPos { get { return m_CurrSunPos; } }

        public Quaternion CurrRotation
        {
            get { return m_CurrRotation; }
            set { m_CurrRotation = value; }
        }

        public Vector2 RoomCenter
        {
            get { return m_vRoomCenter; }
            set { m_vRoomCenter = value; }
        }

        public AdsorbData CurrentAdsorbData
        {
            get { return m_AdsorbData; }
        }

        public bool IsPressAdsorbData
        {
            get { return m_IsPressAdsorbData; }
        }

        /// <summary>
        /// Also switches SelectionManager into rectangle-select mode; EndRectSelect switches it
        /// back.
        /// </summary>
        public void BeginRectSelect()
        {
            m_bIsRectSelect = true;
            Sington<SelectionManager>.Instance().SetRectSelecte(true);
        }

        /// <summary>
        /// vPos is the pointer's screen position. The light is stored even without a top-view
        /// camera, but the flag then stays false and Update won't move it.
        /// </summary>
        public void BeginOperation(EmLight light,Vector3 vPos)
        {
            m_CurrentLight = light;
            Camera camera = GetCameraOfTopViwe();
            if(null != camera)
            {
                m_bIsOperation = true;
                m_vDPos = camera.WorldToScreenPoint(m_CurrentLight.GetPosition()) - vPos;
            }
        }

        /// <summary>
        /// index and point name the area-light point being dragged; point and vPos are screen
        /// positions, turned into world space on every step by UpdateAreaLightWidthAndLengh.
        /// </summary>
        public void BeginAreaLightCtrlOperation(EmLight light, Vector3 vPos, int index, Vector3 point)
        {
            m_CurrentLight = light;
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                m_bIsAreaCtrlOpertion = true;
                m_vCtrlStartPos = vPos;
                m_AreaLightPointIndex = index;
                m_vCtrlPos = point;
            }
        }

        public void BeginObjectGroupOperation(ObjectGroup obj, Vector3 vPos)
        {
            m_objectGroup = obj;
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                m_bIsObjectGroupOperation = true;
                m_vDPos = camera.WorldToScreenPoint(m_objectGroup.GetPosition()) - vPos;
            }
        }

        public void BeginMultiSelectOperation(List<Object3D> lstObj, Vector3 vPos)
        {
            m_LstObj = lstObj;
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                // One offset per object in the order of lstObj; Update pairs m_LstObj[i] with
                // m_vlstDPos[i], and the list is kept as passed, not copied.
                m_vlstDPos = new List<Vector3>();
                m_bIsMultiSelectOperation = true;
                for (int i = 0; i < lstObj.Count; ++i)
                {
                    m_vlstDPos.Add(camera.WorldToScreenPoint(lstObj[i].GetPosition()) - vPos);
                }
              
            }
        }

        public void BeginSunOperation(Vector3 vPos,Vector2 roomCenter)
        {
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                m_bIsSunOperation = true;
                m_vRoomCenter = roomCenter;
                m_vDSunPos = camera.WorldToScreenPoint(Sington<House>.Instance().UnrealSun.Postion) - vPos;
                // Offset plus pointer gives back the sun's current screen position, so the preview
                // starts exactly on the sun.
                m_CurrSunPos = m_vDSunPos + vPos;
            }
        }

        public void BeginHandleOperation(Vector3 vPos)
        {
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                // The handle starts from its current screen position; Update then moves
                // m_HandlePos with the pointer.
                m_vDHandlePos = camera.WorldToScreenPoint(m_CurrentLight.GetHandle3DPos()) - vPos;
                m_HandlePos = vPos + m_vDHandlePos;
                m_bIsHandleOperation = true;
            }
        }

        public void BeginGroupHandleOperation(Vector3 vPos)
        {
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                m_vDHandlePos = camera.WorldToScreenPoint(m_objectGroup.GetHandle3DPos()) - vPos;
                m_HandlePos = vPos + m_vDHandlePos;
                m_bIsGroupHandleOperation = true;
            }
        }

        /// <summary>
        /// Works in 2D screen space without the camera; m_UIHandlePos starts at the handle head
        /// computed by GetHandleHeadCenterPoint.
        /// </summary>
        public void BeginUIHandleOperation(Vector2 vPos,Vector2 centerPos,Vector3[] points,EmLight light)
        {
            m_CurrentLight = light;
            m_bIsUIHandleOperation = true;

            m_vDUIHandlePos = GetHandleHeadCenterPoint(centerPos, points) - vPos;
            m_UIHandlePos = vPos + m_vDUIHandlePos;
        }

        public void EndRectSelect()
        {
            m_bIsRectSelect = false;
            Sington<SelectionManager>.Instance().SetRectSelecte(false);
        }

        /// <summary>
        /// Clearing the light also stops any handle or area-light step in Update, which runs those
        /// only while CurrentLight is set.
        /// </summary>
        public void EndOperatoin()
        {
            m_bIsOperation = false;
            m_CurrentLight = null;
            m_AdsorbData.IsPress = false;
        }

        public void EndAreaLightCtrlOperatoin()
        {
            m_bIsAreaCtrlOpertion = false;
            m_CurrentLight = null;
        }

        public void EndObjectGroupOperatoin()
        {
            m_bIsObjectGroupOperation = false;
            m_objectGroup = null;
            m_AdsorbData.IsPress = false;
        }

        public void EndMultiSelectOperatoin()
        {
            m_bIsMultiSelectOperation = false;
            m_LstObj = null;
        }

        /// <summary>
        /// Converts the previewed screen position back to world space and moves the sun only if it
        /// changed beyond the 0.001 tolerance given to CGMath.IsZeroVector, then calls SetSun with
        /// its AngleX and the current floor's bound centre lifted to 3D with 0.
        /// </summary>
        public void EndSunOperation()
        {
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                House house = Sington<House>.Instance();
                Floor floor = house.GetCurrentFloor();
                Vector3 finalPosition = camera.ScreenToWorldPoint(m_CurrSunPos);
                if(!CGMath.IsZeroVector(house.UnrealSun.Postion - finalPosition, 0.001f))
                {
                    house.UnrealSun.Postion = finalPosition;
                    house.UnrealSun.SetSun(house.UnrealSun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
                }
                m_bIsSunOperation = false;
            }
        }

        public void EndHandleOperatoin()
        {
            m_bIsHandleOperation = false;
            m_CurrentLight = null;
        }

        public void EndGroupHandleOperation()
        {
            m_bIsGroupHandleOperation = false;
            m_objectGroup = null;
        }

        public void EndUIHandleOperatoin()
        {
            m_bIsUIHandleOperation = false;
        }

        public void UpateUIHandle(Vector2 vPos,Vector2 vCenter)
        {
            if(m_bIsUIHandleOperation)
            {
                // Keeps the offset taken in BeginUIHandleOperation; UpdateUIHandleRotation later
                // overwrites m_UIHandlePos from the object's position.
                m_UIHandlePos = vPos + m_vDUIHandlePos;
            }
        }

        /// <summary>
        /// Call with the pointer's screen position on each move. Without a top-view camera nothing
        /// changes apart from clearing the snap flag.
        /// </summary>
        public void Update(Vector3 vPos)
        {
            Camera camera = GetCameraOfTopViwe();
            m_AdsorbData.IsPress = false;
            if (null != camera)
            {
                if(m_CurrentLight != null)
                {
                    if(m_bIsOperation)
                    {
                        Vector3 finalPos = camera.ScreenToWorldPoint(vPos + m_vDPos);
                        // finalPos keeps the light's height but is used only for light types other
                        // than spot and point; those are placed from the snapped screen position
                        // below.
                        finalPos.y = m_CurrentLight.GetPosition().y;
                        if(m_CurrentLight.GetLightType() == LightType.Spot || m_CurrentLight.GetLightType() == LightType.Point)
                        {
                            List<Vector3> lstNearlyPos = new List<Vector3>();
                            Vector3 vTargetAbsPos;
                            // Snaps the light's screen x and/or y to other spot or point lights;
                            // when nothing snaps, vTargetAbsPos is the unsnapped pointer plus
                            // offset, so the light still follows the cursor.
                            bool bIsInnerPress = HasTargetPos(vPos + m_vDPos, m_CurrentLight, lstNearlyPos, out vTargetAbsPos);
                            m_AdsorbData = new AdsorbData();
                            m_AdsorbData.IsPress = bIsInnerPress;

                            if (bIsInnerPress)
                            {
                                m_AdsorbData.NearlyPositions = lstNearlyPos;
                                m_AdsorbData.TargetPosition = vTargetAbsPos;
                            }
                            m_CurrentLight.SetPosition(camera.ScreenToWorldPoint(vTargetAbsPos));
                        }
                        else
                        {
                            m_CurrentLight.SetPosition(finalPos);
                        }
                    }

                    // Each of these checks its own flag, so a handle rotation or area resize can
                    // run in the same call as a move.
                    if(m_bIsHandleOperation)
                    {
                        m_HandlePos = vPos + m_vDHandlePos;
                        UpdateRotation();
                    }

                    if(m_bIsAreaCtrlOpertion)
                    {
                        UpdateAreaLightWidthAndLengh(vPos);
                    }
                }
                else if(null != m_LstObj)
                {
                    if(m_bIsMultiSelectOperation)
                    {
                        for (int i = 0; i < m_LstObj.Count; ++i)
                        {
                            m_LstObj[i].SetPosition(camera.ScreenToWorldPoint(vPos + m_vlstDPos[i]));
                        }
                    }
                }
                else if(m_objectGroup != null)
                {
                    // When both group flags are raised, rotation runs before the move.
                    if (m_bIsGroupHandleOperation)
                    {
                        m_HandlePos = vPos + m_vDHandlePos;
                        UpdateGroupRotation();
                    }

                    if (m_bIsObjectGroupOperation)
                    {
                        m_objectGroup.SetPosition(camera.ScreenToWorldPoint(vPos + m_vDPos));
                    }
                  
                }

                if(m_bIsSunOperation)
                {
                    // Runs whichever target is set, since the sun needs none.
                    m_CurrSunPos = vPos + m_vDSunPos;
                }
            }
        }

        /// <summary>
        /// Works in screen space on the spot and point lights of the current floor. With more than
        /// two of them the dragged light is removed, then x and y are matched in separate passes,
        /// the last matching light in list order winning each, and nearlyPos gets up to two
        /// entries. With exactly two, only the other light is tested and an x match takes
        /// precedence over y. With fewer than two, or no camera, it returns false with vPos
        /// unchanged. z is always taken from vPos.
        /// </summary>
        private bool HasTargetPos(Vector3 vPos, EmLight light, List<Vector3> nearlyPos, out Vector3 targetAbsPos)
        {
            
            bool bReuslt = false;
            nearlyPos.Clear();

            Camera camera = GetCameraOfTopViwe();
            Vector3 vHorPos = Vector3.zero;
            Vector3 vVerPos = Vector3.zero;

            float resultX = vPos.x;
            float resultY = vPos.y;
            float resultZ = vPos.z;
            if (null != camera)
            {
                List<EmLight> lstTemp = Sington<House>.Instance().GetCurrentFloor().GetAllSpotAndPointLights(false);
                if (lstTemp.Count > 2)
                {
                    bool bHasNearlyX = false;
                    bool bHasNearlyY = false;
                    lstTemp.Remove(light);
                    for (int i = 0; i < lstTemp.Count; ++i)
                    {
                        Vector3 val = camera.WorldToScreenPoint(lstTemp[i].GetPosition());
                        // Snapping x here and y in the next pass lets the two axes snap to
                        // different lights.
                        if (CGMath.IsZeroFloat(vPos.x - val.x, 10))
                        {
                            vHorPos = val;
                            resultX = val.x;
                            bReuslt = true;
                            bHasNearlyX = true;
                        }
                    }
                    if (bHasNearlyX)
                    {
                        nearlyPos.Add(vHorPos);
                    }
                    for (int i = 0; i < lstTemp.Count; ++i)
                    {
                        Vector3 val = camera.WorldToScreenPoint(lstTemp[i].GetPosition());
                        if (CGMath.IsZeroFloat(vPos.y - val.y, 10))
                        {
                            vVerPos = val;
                            resultY = val.y;
                            bReuslt = true;
                            bHasNearlyY = true;
                        }
                    }
                    if (bHasNearlyY)
                    {
                        nearlyPos.Add(vVerPos);
                    }
                }
                else if (lstTemp.Count == 2)
                {
                    for (int i = 0; i < lstTemp.Count; ++i)
                    {
                        if (light != lstTemp[i])
                        {
                            Vector3 val = camera.WorldToScreenPoint(lstTemp[i].GetPosition());
                            if (CGMath.IsZeroFloat(vPos.x - val.x, 10))
                            {
                                vHorPos = val;
                                resultX = val.x;
                                bReuslt = true;
                            }
                            else if (CGMath.IsZeroFloat(vPos.y - val.y, 10))
                            {
                                vHorPos = val;
                                resultY = val.y;
                                bReuslt = true;
                            }
                        }
                    }
                    // Added even without a match, then holding Vector3.zero; Update reads
                    // nearlyPos only when the result is true.
                    nearlyPos.Add(vHorPos);
                }
              
            }
            targetAbsPos = new Vector3(resultX, resultY, resultZ);
            return bReuslt;
        }

        /// <summary>
        /// 更新旋转角度
        /// </summary>
        private void UpdateRotation()
        {
            Camera camera = GetCameraOfTopViwe();
            if(null != camera)
            {
                //相机空间将灯光位置转为屏幕坐标
                Vector3 lightToScreen = camera.WorldToScreenPoint(m_CurrentLight.GetPosition());
                //灯光操作手柄屏幕空间坐标
                Vector3 handlePos = camera.WorldToScreenPoint(m_CurrentLight.GetHandle3DPos());

                Vector3 nowDir = handlePos - lightToScreen;
                //鼠标操作后的操作手柄屏幕空间坐标
                Vector3 newDir = m_HandlePos - lightToScreen;
                //两个向量的夹角大于5度才会做相应的旋转
                if ((int)Vector3.Angle(nowDir, newDir) > 5)
                {
                    //求模
                    int am = (int)Mathf.Round(m_CurrentLight.GetRotation().eulerAngles.y);
                    //求余
                    int result = am % 5;

                    // Turns one 5-degree step per call onto the 5-degree grid, the cross product's
                    // sign choosing the side. Example: yaw 37 gives result 2, so a positive cross
                    // sets 37-(5+2)=30 and otherwise 37+(5-2)=40; yaw 35 gives 30 or 40. A fast
                    // drag therefore catches up over several Update calls.
                    if (CGMath.VectorCross(nowDir,newDir) > 0)
                    {
                        int needDetal1 = am - (5 + result);
                        // Keeps pitch, sets the yaw and zeroes roll.
                        m_CurrentLight.SetRotation(Quaternion.Euler(m_CurrentLight.GetRotation().eulerAngles.x, needDetal1, 0));
                    }
                    else
                    {
                        int needDetal1 = am + (5 - result);
                        m_CurrentLight.SetRotation(Quaternion.Euler(m_CurrentLight.GetRotation().eulerAngles.x, needDetal1, 0));
                    }
                }
            }
        }
        /// <summary>
        /// 更新箱子旋转
        /// </summary>
        private void UpdateGroupRotation()
        {
            Camera camera = GetCameraOfTopViwe();
            if (null != camera)
            {
                //相机空间将灯光位置转为屏幕坐标
                Vector3 lightToScreen = camera.WorldToScreenPoint(m_objectGroup.GetPosition());
                //灯光操作手柄屏幕空间坐标
                Vector3 handlePos = camera.WorldToScreenPoint(m_objectGroup.GetHandle3DPos());

                Vector3 nowDir = handlePos - lightToScreen;
                //鼠标操作后的操作手柄屏幕空间坐标
                Vector3 newDir = m_HandlePos - lightToScreen;
                //两个向量的夹角大于5度才会做相应的旋转
                if ((int)Vector3.Angle(nowDir, newDir) > 5)
                {
                    //求模
                    int am = (int)Mathf.Round(m_objectGroup.GetRotation().eulerAngles.y);
                    //求余
                    int result = am % 5;

                    if (CGMath.VectorCross(nowDir, newDir) > 0)
                    {
                        int needDetal1 = am - (5 + result);
                        // Same stepping as UpdateRotation, but the group's roll is kept rather
                        // than zeroed.
                        m_objectGroup.SetRotation(Quaternion.Euler(m_objectGroup.GetRotation().eulerAngles.x, needDetal1, m_objectGroup.GetRotation().eulerAngles.z));
                    }
                    else
                    {
                        int needDetal1 = am + (5 - result);
                        m_objectGroup.SetRotation(Quaternion.Euler(m_objectGroup.GetRotation().eulerAngles.x, needDetal1, m_objectGroup.GetRotation().eulerAngles.z));
                    }
                }
            }
        }

        /// <summary>
        /// 更新UI旋转角度
        /// </summary>
        /// <param name="vCenter"></param>
        /// <param name="points"></param>
        /// <param name="obj"></param>
        public void UpdateUIHandleRotation(Vector2 vCenter, Vector3[] points, GameObject obj)
        {
            // GetHandleHeadCenterPoint subtracts the same vector from any centre, so m_UIHandlePos
            // ends up at the head computed around the object's position (x and y only), and newDir
            // below reduces to that position minus vCenter.
            m_vDUIHandlePos = GetHandleHeadCenterPoint(obj.transform.position, points) - vCenter;
            m_UIHandlePos = vCenter + m_vDUIHandlePos;

            //像素空间UI手柄座标，每次改变角度都得重新计算。
            Vector2 UIHandleHeadCenterPoint = GetHandleHeadCenterPoint(vCenter, points);

            // Reference direction runs from points[2] to points[1]; only the sign of its cross
            // product with newDir is used.
            Vector2 dir = (points[1] - points[2]).normalized;
            Vector2 newDir = m_UIHandlePos - UIHandleHeadCenterPoint;
            //求模
            int am = (int)Mathf.Round(obj.transform.eulerAngles.z);
            // Steps 2 degrees per call. Example: object z at 30 and a positive cross gives 28, so
            // the object turns to z 28 and the light's pitch becomes 360-28=332, its yaw kept and
            // roll zeroed.
            if (CGMath.VectorCross(dir, newDir) > 0)
            {
                int needDetal1 = am - 2;
                m_CurrentLight.SetRotation(Quaternion.Euler(360 - needDetal1, m_CurrentLight.GetRotation().eulerAngles.y,0));
                obj.transform.rotation = Quaternion.Euler(0, 0, needDetal1);
            }
            else
            {
                int needDetal1 = am + 2;
                m_CurrentLight.SetRotation(Quaternion.Euler(360 - needDetal1, m_CurrentLight.GetRotation().eulerAngles.y, 0));
                obj.transform.rotation = Quaternion.Euler(0, 0, needDetal1);
            }
        }

        /// <summary>
        /// 区域光宽高更新
        /// </summary>
        /// <param name="vPos"></param>
        private void UpdateAreaLightWidthAndLengh(Vector3 vPos)
        {
            // Converts the current pointer, the previous pointer and the control point to world
            // space for ChangeAreaLight, then stores vPos so each call covers only the movement
            // since the last. Only Update calls it, after its camera check.
            Camera camera = GetCameraOfTopViwe();
            Vector3 newPos = camera.ScreenToWorldPoint(vPos);
            Vector3 currentPos = camera.ScreenToWorldPoint(m_vCtrlStartPos);
            Vector3 pointPos = camera.ScreenToWorldPoint(m_vCtrlPos);
            m_CurrentLight.ChangeAreaLight(newPos, currentPos, m_AreaLightPointIndex, pointPos);
            m_vCtrlStartPos = vPos;
        }

        /// <summary>
        /// Returns the camera only when CameraManager's current camera is a TopViewCamera with a
        /// Camera; otherwise logs and returns null, which most callers check.
        /// </summary>
        private Camera GetCameraOfTopViwe()
        {
            TopViewCamera topViewCamera = Sington<CameraManager>.Instance().Current as TopViewCamera;
            if (topViewCamera != null)
            {
                Camera camera = topViewCamera.GetCamera();
                if (null != camera)
                {
                    return camera;
                }
                else
                {
                    Debug.Log("The Camera of TopViewCamera is Null");
                    return null;
                }
            }
            else
            {
                Debug.Log("The TopViewCamera is Null");
                return null;
            }
        }

        /// <summary>
        /// 绘制箭头
        /// </summary>
        /// <param name="vCenter"></param>
        /// <param name="angle"></param>
        /// <param name="points"></param>
        public void DrawArrow(Vector2 vCenter, float angle, Vector3[] points)
        {
            // The dashed line runs from vCenter-0.5*dir to the head at vCenter-1.5*dir, so its
            // length equals that of dir, with a circle of radius 10 drawn at the head.
            Vector2 headPos = GetHandleHeadCenterPoint(vCenter, points);
            Vector2 dir = (points[2] - points[1]);
            Vector2 lineEndPos = headPos;
            Color finalcolor = Color.blue;

            GLDraw.DrawDashLine2D(vCenter - dir * 0.5f, lineEndPos, finalcolor, 4);
            GLDraw.DrawCircle2D(lineEndPos, 10, finalcolor);
        }

        /// <summary>
        /// 判断鼠标是否经过Handle
        /// </summary>
        /// <param name="vPos"></param>
        /// <param name="vCenter"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public bool IsHoverUIHandle(Vector2 vPos,Vector2 vCenter, Vector3[] points)
        {
            // The hover area is a Quad2D made from the head centre and the four 7.5 offsets of
            // GetHandleHeadPoints, tested with a scanline point-in-polygon check.
            List<Vector2> list = GetHandleHeadPoints();
            Quad2D quad = new Quad2D(GetHandleHeadCenterPoint(vCenter, points), list[0], list[1], list[2], list[3]);

            if (CGMath.IsPointInPolygonByScanline(vPos, quad.GetVertices()))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 获取鼠标交互点位置
        /// </summary>
        /// <param name="vCenter"></param>
        /// <returns></returns>
        public Vector2 GetHandleHeadCenterPoints(Vector2 vCenter)
        {
            Vector2 offset = Vector2.zero;
            if(null != m_listPoints)
            {
                // Without m_listPoints the point is vCenter itself; with it, vCenter moves 50
                // units in the direction from point 2 towards point 3.
                offset = (m_listPoints[3] - m_listPoints[2]).normalized * 50;
            }
            return vCenter + offset;
        }

        /// <summary>
        /// 获取鼠标交互点位置
        /// </summary>
        /// <param name="vCenter"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        public Vector2 GetHandleHeadCenterPoint(Vector2 vCenter, Vector3[] points)
        {
            // Places the head 1.5 times the points[1]-to-points[2] vector behind vCenter. Example:
            // vCenter (100,100), points[1] (0,0) and points[2] (0,10) give (100,85). The z of the
            // points is dropped by the Vector2 conversion.
            Vector2 dir2 = (points[2] - points[1]);
            return vCenter - dir2 * 1.5f;
        }

        /// <summary>
        /// 获取方向UI手柄的点坐标,返回的是本地坐标
        /// </summary>
        /// <returns></returns>
        public List<Vector2> GetHandleHeadPoints()
        {
            // Order is top, bottom, left, right, each 7.5 from the origin; IsHoverUIHandle reads
            // them by that index.
            Vector2 top = new Vector2(0, +7.5f);
            Vector2 bom = new Vector2(0, -7.5f);
            Vector2 left = new Vector2(-7.5f, 0);
            Vector2 right = new Vector2(7.5f, 0);
            List<Vector2> lstPoints = new List<Vector2>();
            lstPoints.Add(top);
            lstPoints.Add(bom);
            lstPoints.Add(left);
            lstPoints.Add(right);
            return lstPoints;
        }

        /// <summary>
        /// 多选智能灯光
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="lstLight"></param>
        public void MultipleSelectOperation(Rect rect,out List<EmLight> lstLight)
        {
            // Tests each light of the current floor by its sample points from GetLightPoint in
            // screen space. The first point inside rect, for a light that isn't an object-group
            // item, calls Select only if the light isn't selected yet, adds it and stops that
            // light's loop. Each point that fails before that runs the else branch, so an area
            // light may pass through it several times before a later point matches.
            lstLight = new List<EmLight>();
            Camera camera = GetCameraOfTopViwe();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            List<EmLight> list = floor.GetAllLights(false);
            
            for (int i = 0; i < list.Count; ++i)
            {
                List<Vector3> target = GetLightPoint(list[i]);
                for (int j = 0; j < target.Count; ++j)
                {
                    Vector3 point = camera.WorldToScreenPoint(target[j]);
                    if (rect.Contains(point) && !ObjectGroupTemplate.IsObjectGroupItem(list[i]))
                    {
                        if (!list[i].IsSelected)
                        {
                            Sington<SelectionManager>.Instance().Select(list[i]);
                        }
                        lstLight.Add(list[i]);
                        break;
                    }
                    else
                    {
                        // Calls Select for a light that is currently selected and drops it from
                        // lstLight.
                        if (list[i].IsSelected)
                        {
                            Sington<SelectionManager>.Instance().Select(list[i]);
                        }
                        if (lstLight.Contains(list[i]))
                        {
                            lstLight.Remove(list[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取可以判断灯光是否进入选择范围的点集
        /// </summary>
        /// <param name="light"></param>
        /// <returns></returns>
        private List<Vector3> GetLightPoint(EmLight light)
        {
            // The position always comes first. An area light adds each corner and the midpoint of
            // each edge, the last corner pairing with the first, so four corners give 1+8=9
            // points. Other types use only the position.
            List<Vector3> lstTarget = new List<Vector3>();
            lstTarget.Add(light.GetPosition());
            switch (light.GetLightType())
            {
                case LightType.Area:
                    Vector3[] list = light.GetAreaLightPoints();
                    for(int i = 0;i < list.Length;++i)
                    {
                        int next = (i + 1) % list.Length;
                        lstTarget.Add(list[i]);
                        lstTarget.Add((list[i] + list[next]) * 0.5f);
                    }
                    break;
                case LightType.Spot:
                    break;
                case LightType.Directional:
                    break;
                case LightType.Point:
                    break;
            }
            return lstTarget;
        }

        public Rect GetRectData(Vector2 firstPoint, Vector2 secondPoint)
        {
            // Uses all four corners of the two drag points and takes min and max, so the rect is
            // the same whichever corner the drag starts from. Example: (50,80) and (10,20) give
            // min (10,20) and max (50,80).
            Vector2[] vertices = { firstPoint, new Vector2(firstPoint.x, secondPoint.y), secondPoint ,new Vector2(secondPoint.x, firstPoint.y)};
            Rect rectValue;
            rectValue = new Rect();
            Vector2 index = new Vector2(100000000f, 100000000f);
            Vector2 vector3 = -index;
            foreach (Vector2 num in vertices)
            {
                index.x = Mathf.Min(index.x, num.x);
                index.y = Mathf.Min(index.y, num.y);
                vector3.x = Mathf.Max(vector3.x, num.x);
                vector3.y = Mathf.Max(vector3.y, num.y);
            }
            rectValue.min = index;
            rectValue.max = vector3;
            return rectValue;
        }

        /// <summary>
        /// Order is min, (max x, min y), (min x, max y), max: a triangle strip that fills the rect,
        /// as GLDraw.DrawTritrip2D takes it, not an outline going round it.
        /// </summary>
        public Vector2[] GetRectPoints(Rect rect)
        {
            Vector2 vMin = rect.min;
            Vector2 vMax = rect.max;

            Vector2[] vPoints = new Vector2[4];
            vPoints[0] = vMin;
            vPoints[2] = new Vector2(vMin.x, vMax.y);
            vPoints[3] = vMax;
            vPoints[1] = new Vector2(vMax.x, vMin.y);
            return vPoints;
        }

        public List<Vector2> GetQuadPoints(float angle)
        {
            List<Vector2> list = new List<Vector2>();

            // Diamond in local coordinates, 20 up and down and 15 left and right, in order top,
            // bottom, left, right, rotated about the origin by angle through CGMath.RotateVectors.
            Vector2 TopPos = new Vector2(0, 20.0f);
            Vector2 BottomPos = new Vector2(0, -20.0f);
            Vector2 LeftPos = new Vector2(-15, 0);
            Vector2 RightPos = new Vector2(15, 0);
            list.Add(TopPos);
            list.Add(BottomPos);
            list.Add(LeftPos);
            list.Add(RightPos);
            return CGMath.RotateVectors(list, Vector2.zero, angle);
        }

    }
}
