/*
 * Runs the application's main loop on top of BaseGameLoop. Init starts the subsystems, PostInit
 * enters InitState, each Tick advances events, autosave and the minimap, and OnExit shuts the
 * subsystems down. The minimap texture is redrawn lazily: UpdateMapTexture only raises a flag, and
 * the next Tick outside Draw2DState renders room areas and floor tiles through the map camera.
 * MapPos2WorldPos and WorldPosMapPos2 use the pixel-per-meter value captured at that render.
 * ProcessDrag resolves a dragged Resource: AdjustLocation picks a per-PlaceType Adjust routine
 * that turns the HitResult into owner, position and rotation for the caller's callback, or a hint
 * message is shown.
 */
using MinoLix.BoxGroup;
using MinoLix.Cameras;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DropCeilings;
using MinoLix.FloorTile;
using MinoLix.Game;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.Game.LightGroup;
using MinoLix.Game.RightMenu;
using MinoLix.Game.States;
using MinoLix.Game.WinDoor;
using MinoLix.HUD;
using MinoLix.LightGroup;
using MinoLix.Main;
using MinoLix.ModelExport;
using MinoLix.Setting;
using MinoLix.Tool;
using MinoLix.UICommon;
using MinoLix.UIMgr;
using MinoLix.WallFace;
using System;
using System.IO;
using UnityEngine;
using MinoLix.Net;
using System.Net;
using MinoLix.Impl;

namespace MinoLix.Game
{
    /// <summary>
    /// 主游戏循环
    /// </summary>
    public class MainGameLoop : BaseGameLoop
    {
        /// <summary>
        /// Resources path of the render texture the map camera draws into, loaded on first access
        /// to MapTexture.
        /// </summary>
        const string m_strMapTexurePath = "Textures/MapRenderTexture";
        /// <summary>
        /// Cached texture; it stays null until MapTexture is read, and stays null again if the load
        /// finds nothing, so the next read retries the load.
        /// </summary>
        RenderTexture m_MapTexture; //地图RT
        /// <summary>
        /// Dirty flag set by UpdateMapTexture and cleared by UpdateMapTexturePure, so several
        /// requests within one frame cause a single render.
        /// </summary>
        bool m_bUpdateMapTexture = false;
        public RenderTexture MapTexture
        {
            get {
                if (null == m_MapTexture)
                {
                    m_MapTexture = Resources.Load<RenderTexture>(m_strMapTexurePath);
                }
                return m_MapTexture;
            }
        }

        /// <summary>
        /// Map pixels per world unit as seen on screen. m_fScaleMapToScreen is only ever assigned 1
        /// here, so this equals m_fMapPixelPerMeter, e.g. 100 / 1 = 100.
        /// </summary>
        public float MapPixelPerMeter
        {
            get { return m_fMapPixelPerMeter/m_fScaleMapToScreen; }
        }

        public float ScaleMapToScreen
        {
            get { return m_fScaleMapToScreen; }
        }

        /// <summary>
        /// Installed as the extra-render callback around cameraMap.Render() in
        /// UpdateMapTexturePure. It draws the bare 2D view, then every area's materials per room in
        /// creation order, then all floor tile zones after them, each through the view's
        /// MeterToScreen mapping.
        /// </summary>
        void RenderMapTexture()
        {
            //room area
            MinoLix.Draw2D.Draw2DView view = Sington<UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>();
            // Draws the plain 2D plan first so that the area and tile drawing below is placed on
            // top of it.
            view.DrawPure();
            FloorTileEditView viewFloorTile = Sington<UIController>.Instance().GetView<FloorTileEditView>();
            Floor floor = Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor();
            // With no current floor the area pass is skipped, but the house-wide tile zones below
            // are still drawn.
            if (floor != null)
            {
                var rooms = floor.GetRooms();
                for (int i = 0; i < rooms.Count; i++)
                {
                    // Areas are fetched in their creation order, so areas created later are drawn
                    // after earlier ones.
                    var areas = rooms[i].GetAllAreaByCreateIndex();
                    for (int j = 0; j < areas.Count; j++)
                    {
                        viewFloorTile.DrawAreaMats(areas[j], view.MeterToScreen);
                    }
                }
            }
            //tiles
            var tileZones = Sington<MinoLix.Game.HouseManager.House>.Instance().GetFloorTileZone();
            for (int i = 0; i < tileZones.Count; i++)
            {
                viewFloorTile.DrawTiles(tileZones[i], view.MeterToScreen);
            }
        }

        /// <summary>
        /// Only marks the map as stale; the actual render happens in the next Tick, which lets
        /// callers request it freely during edits.
        /// </summary>
        public void UpdateMapTexture()
        {
            m_bUpdateMapTexture = true;
        }

        /// <summary>
        /// Called every Tick. It does nothing unless a render is pending and the current state is
        /// not Draw2DState, so a request made while in that state waits until the state changes.
        /// </summary>
        void UpdateMapTexturePure()
        {
            if (Sington<MinoLix.StatMgr.StateMgr>.Instance().GetCurState() is Draw2DState)
            {
                return;
            }

            if (!m_bUpdateMapTexture)
            {
                return;
            }
            // The flag is cleared before the camera check, so if the map camera is missing the
            // request is dropped and only a new UpdateMapTexture call retries it.
            m_bUpdateMapTexture = false;
            bool bSetActive = false;
            Camera cameraMap = SingtonWithComponent<SystemManager>.Instance().MapCamera;
            if (null == cameraMap)
            {
                Debug.LogError("[UpdateMapTexture] Map Camera is missing.");
                return;
            }
            // A camera whose GameObject is inactive would not render, so it is switched on for
            // this render and remembered so it can be switched off again afterwards.
            if (!cameraMap.gameObject.activeSelf)
            {
                cameraMap.gameObject.SetActive(true);
                bSetActive = true;
            }
            // 3D rendering is turned off and the previous setting kept, and the previous
            // extra-render callback is saved, so the map camera only draws the 2D content from
            // RenderMapTexture.
            bool bRenderSet = SingtonWithComponent<SystemManager>.Instance().Enable3DRender(false);
            OnExtraRender cbBackup = SingtonWithComponent<SystemManager>.Instance().SetExtraRender(RenderMapTexture);
            MinoLix.Draw2D.Draw2DView view = Sington<MinoLix.UIMgr.UIController>.Instance().GetView<MinoLix.Draw2D.Draw2DView>();
            // Points the 2D view at the map camera and centres it, so the plan is framed in the
            // texture and its pixel-per-meter value can be read for later coordinate conversions.
            view.ExtraRenderCamera = cameraMap;
            view.AdjustToCenter(true);
            m_fMapPixelPerMeter = view.GetModel().Cast<MinoLix.Draw2D.Draw2DModel>().GetPixelPerMeter();
            m_fScaleMapToScreen = 1f;
            cameraMap.Render();
            // Restores the view, then the callback, then the 3D setting and the camera state,
            // roughly the reverse of setup, so normal on-screen rendering resumes unchanged after
            // the one-off render.
            view.RecoverBackup();
            view.ExtraRenderCamera = null;

            SingtonWithComponent<SystemManager>.Instance().SetExtraRender(cbBackup);
            SingtonWithComponent<SystemManager>.Instance().Enable3DRender(bRenderSet);
            if (bSetActive)
            {
                cameraMap.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the right-click menu on every state change, so a menu opened for one state cannot
        /// remain over another.
        /// </summary>
        public override void DuringStateChanging(MinoLix.StatMgr.BaseState oldState, MinoLix.StatMgr.BaseState newState)
        {
            base.DuringStateChanging(oldState, newState);
            Sington<RightMenuImplement>.Instance().HideMenu();
        }

        /// <summary>
        /// Starts at 100 and is replaced by DefaultProperty.PIXEL_PER_METER in Init and by the 2D
        /// model's value on each map render.
        /// </summary>
        float m_fMapPixelPerMeter = 100;
        float m_fScaleMapToScreen = 1f;
        /// <summary>
        /// Converts a map position to a world plane point relative to the current floor's centre. Y
        /// is negated because map Y grows the other way. Example with scale 1 and 100 pixels per
        /// meter: map (200, 100) becomes (2, -1) added to the floor centre.
        /// </summary>
        public Vector2 MapPos2WorldPos(Vector2 vPosInMap)
        {
            Vector2 vMeter = Vector2.zero;
            vMeter.x = vPosInMap.x * m_fScaleMapToScreen;
            vMeter.y = -vPosInMap.y * m_fScaleMapToScreen;
            vMeter = vMeter / m_fMapPixelPerMeter;
            // Needs a current floor; the centre comes from Floor.GetCenter reduced to 2D by
            // CGMath.Vector3ToVector2.
            return CGMath.Vector3ToVector2(Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetCenter())+vMeter;
        }

        /// <summary>
        /// Inverse of MapPos2WorldPos. With scale 1 and 100 pixels per meter, a point 2 right of
        /// and 1 along the negative map Y from the floor centre gives ((2)*100, -(-1)*100) = (200,
        /// 100), the same map point again.
        /// </summary>
        public Vector2 WorldPosMapPos2(Vector3 vPosInWorld)
        {
            Vector2 vPlane = CGMath.Vector3ToVector2(vPosInWorld);
            Vector2 vFloorCenter = CGMath.Vector3ToVector2(Sington<MinoLix.Game.HouseManager.House>.Instance().GetCurrentFloor().GetCenter());
            Vector2 vMeter = (vPlane - vFloorCenter)* m_fMapPixelPerMeter;
            Vector2 vMapPos = Vector2.zero;
            vMapPos.x = vMeter.x / m_fScaleMapToScreen;
            vMapPos.y = -vMeter.y / m_fScaleMapToScreen;
            return vMapPos;
        }
        /// <summary>
        /// Runs after the base setup and before PostInit. It sets the initial pixel-per-meter
        /// value, then starts the console, JS bindings, web requests, threading helper and server
        /// time that the later states rely on.
        /// </summary>
        public override void Init()
        {
            base.Init();
            m_fMapPixelPerMeter = DefaultProperty.PIXEL_PER_METER;
            Sington<Console>.Instance().Init();
            GlobalJSFunctions.Init();
            MinoLix.Net.EmWebRequest.InitWebRequest();
            // Raises the .NET per-host limit on concurrent HTTP connections to 512, so many
            // parallel requests are not held back by the default limit.
            ServicePointManager.DefaultConnectionLimit = 512;
            ThreadHelper.Init();
            HttpHeader.InitServerTime();
        }

        /// <summary>
        /// Enters InitState only after Init has prepared every subsystem, so the state machine
        /// starts with them available.
        /// </summary>
        public override void PostInit()
        {
            base.PostInit();
            MinoLix.Utility.Win32Wrapper.InterceptMessage();
            Sington<MinoLix.StatMgr.StateMgr>.Instance().GotoState(typeof(InitState), null);
        }

        /// <summary>
        /// Runs once per frame. Pending map renders run after event and autosave ticks, so changes
        /// made by those ticks are included in the same frame's render.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
            Sington<EventTicker>.Instance().Tick();
            Sington<SettingOperation>.Instance().AutoSaveTick();
            UpdateMapTexturePure();
        }

        /// <summary>
        /// Tears down the services started in Init, along with the material pool, database and
        /// logger.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            HttpHeader.ResetServerTime();
            Sington<MaterialPool>.Instance().Clear();
            ThreadHelper.UnInit();
            Sington<DatabaseHelper>.Instance().Close();
            global::Logger.Close();
            EmWebRequest.UnInitWebRequest(30000);
        }

        /// <summary>
        /// Returns null when the SystemManager's game loop is not a MainGameLoop, because of the as
        /// cast.
        /// </summary>
        public static MainGameLoop Get()
        {
            return SingtonWithComponent<SystemManager>.Instance().GetGameLoop() as MainGameLoop;
        }

        /// <summary>
        /// Entry point for dragging a resource over the scene. It returns silently when the
        /// resource, the hit collider or the callback is missing. Doors and windows take the
        /// polygon or material-change route below, and every other placement type goes through
        /// AdjustLocation.
        /// </summary>
        public void ProcessDrag(HitResult hit, Resource dragRes, OnDragResource cbOnDrag, OnDragCall dragCall = null)
        {
            if (dragRes == null)
            {
                return;
            }
            if (null == hit.HitInfo.collider)
            {
                return;
            }
            if (cbOnDrag == null)
            {
                return;
            }
            if (dragRes.Position != (int)PlaceType.DoorAndWindow)
            {
                // The optional extra callback runs for every non-door/window drag except HVAC and
                // wall-stick items, and it runs before placement is resolved.
                if (dragRes.Position != (int)PlaceType.HVAC &&
                    dragRes.Position != (int)PlaceType.WallStick &&
                    dragCall != null)
                {
                    dragCall();
                }
                LogicObject owner = null;
                Vector3 vPos = Vector3.zero;
                Quaternion qRot = Quaternion.identity;
                // On success the callback gets false as its second argument with the owner,
                // position and rotation from AdjustLocation. On failure only a hint is logged and
                // the callback is not called.
                if (AdjustLocation(hit, dragRes, out owner, out vPos, out qRot))
                {
                    cbOnDrag(dragRes, false, owner, vPos, qRot, hit.HitObject3D);
                }
                else
                {
                    // Picks a placement hint from the resource's PlaceType, such as a request to
                    // put it on the floor, on a wall, or on a ceiling or drop ceiling. Types
                    // AdjustLocation does not handle fall to the generic hint.
                    switch ((PlaceType)dragRes.Position)
                    {
                        case PlaceType.Floor:
                            Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("请将该物体放置在地板上！",MessageColor.Black);
                            break;
                        case PlaceType.Wall:
                            Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("请将该物体放置在墙上！", MessageColor.Black);
                            break;
                        case PlaceType.Ceiling:
                        case PlaceType.DropCeiling:
                            Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("请将该物体放置在天花板或吊顶上！", MessageColor.Black);
                            break;
                        case PlaceType.DoorAndWindow:
                            string strMessage = DragWindoorMessage(dragRes);
                            Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage(strMessage,MessageColor.Black);
                            break;
                        default:
                            Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("请将该物体放置在合适的位置！", MessageColor.Black);
                            break;
                    }
                }
            }
            else
            {
                //窗和门  
                FlagPolygon poly = hit.HitPolyon;
                // A door or window dropped on a polygon hands that polygon to the callback with
                // true and no position or rotation, so no Adjust routine is applied here.
                if (poly != null)
                {
                    cbOnDrag(dragRes, true, poly, Vector3.zero, default(Quaternion), null);
                }
                else
                {
                    Object3D hitObject = hit.HitObject3D;
                    // Otherwise the hit object is accepted only if it allows material changes and
                    // is not a CeilingLine. It is wrapped with the hit's material index so the
                    // callback can apply the resource as a material. Any other hit does nothing.
                    if (hitObject != null && hitObject.IsOpenMatChange&&!(hitObject is CeilingLine))
                    {
                        Debug.Log(hitObject.GetName());
                        Object3DMaterialChange changed = new Object3DMaterialChange(hitObject, hit.MaterialIndex);
                        cbOnDrag(dragRes, true, changed, Vector3.zero, default(Quaternion), null);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a light group's placement for a given size by delegating to
        /// AdjustLightObjGroupLocation. That routine's result is ignored, so the outputs are always
        /// filled in.
        /// </summary>
        public void PressDragLightObjGroup(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRo)
        {
            owner = null;
            vPos = Vector3.zero;
            qRo = Quaternion.identity;
            AdjustLightObjGroupLocation(hit, vSize, out owner, out vPos, out qRo);
        }

        /// <summary>
        /// Builds the hint for a door/window resource that did not land on a matching object, keyed
        /// by the same ids GetWindoorMapId produces. int.Parse throws if MapId is not a whole
        /// number.
        /// </summary>
        string DragWindoorMessage(Resource res)
        {
            string strMessage = "";
            switch (int.Parse(res.MapId))
            {
                case 110400:
                    strMessage = "请将该物体放置在单开门上！";
                    break;

                case 110500:
                    strMessage = "请将该物体放置在双开门上！";
                    break;

                case 110600:
                    strMessage = "请将该物体放置在移门上！";
                    break;

                case 110700:
                    strMessage = "请将该物体放置在普通窗上！";
                    break;

                case 110800:
                    strMessage = "请将该物体放置在落地窗上！";
                    break;

                case 110900:
                    strMessage = "请将该物体放置在飘窗上！";
                    break;

                default:
                    strMessage = "请将该物体放置在合适的位置！";
                    break;
            }
            return strMessage;
        }

        /// <summary>
        /// Maps a door or window's drag type to the id compared against Resource.MapId. Types
        /// without a case give 0.
        /// </summary>
        int GetWindoorMapId(WinDoorBase obj)
        {
            DragType eType = obj.GetDragInfo().m_eType;
            int mapID = 0;
            switch (eType)
            {
                case DragType.SingleDoor:
                    mapID = 110400;
                    break;

                case DragType.DoubleDoor:
                    mapID = 110500;
                    break;

                case DragType.MoveableDoor:
                    mapID = 110600;
                    break;

                case DragType.NormalWindow:
                    mapID = 110700;
                    break;

                case DragType.FrenchWindow:
                    mapID = 110800;
                    break;

                case DragType.BayWindow:
                    mapID = 110900;
                    break;

                default:
                    mapID = 0;
                    break;
            }
            return mapID;
        }

        /// <summary>
        /// Accepts a door/window drop only on a WinDoorBase whose mapped id equals the resource's
        /// MapId. For example, a DoubleDoor maps to 110500, so MapId "110500" passes and "110400"
        /// fails.
        /// </summary>
        bool AdjustWindoor(HitResult hit, Resource res)
        {
            if (!(hit.HitObject3D is WinDoorBase))
            {
                return false;
            }
            if(GetWindoorMapId((WinDoorBase)hit.HitObject3D) != int.Parse(res.MapId))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Floor placement always succeeds. It starts from the hit point with no owner and no
        /// rotation, and adjusts height, owner and rotation according to what was hit.
        /// </summary>
        bool AdjustFloorLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;
            if (hit.HitObject3D == null && hit.HitPolyon != null)
            {
                // When a wall face is hit, the item stands on the floor next to the wall. An inner
                // wall face picks its owner by the face normal, and outer faces use the floor as
                // owner. Height is the floor's start height.
                if (hit.HitPolyon.PolyFlag == PolygonFlag.Wall||
                    hit.HitPolyon.PolyFlag == PolygonFlag.OuterWall ||
                    hit.HitPolyon.PolyFlag == PolygonFlag.OuterWallSide)
                {//加在墙上的情况
                    Wall wall = hit.HitPolyon.ObjRelated as Wall;
                    if (hit.HitPolyon.PolyFlag == PolygonFlag.Wall)
                    {
                        owner = wall.GetFaceOwner(hit.HitPolyon.GetNormal());
                        vPos.y = hit.HitPolyon.ObjRelated.GetOwner<Floor>().GetStartHeight();
                    }
                    else
                    {
                        owner = wall.GetOwner<Floor>();
                        vPos.y = (owner as Floor).GetStartHeight();
                    }  


                    Quaternion forward = Quaternion.LookRotation(Vector3.forward);
                    Quaternion towards = Quaternion.LookRotation(hit.HitPolyon.GetNormal());

                    // A 360-degree limit lets RotateTowards reach the target, so qRot turns +Z
                    // onto the wall normal. The half-size offset is then rotated by it. With the
                    // normal along +X, an item of size x=2, z=1 gets offset (1,0,1) turned into
                    // (1,0,-1).
                    qRot = Quaternion.RotateTowards(forward, towards, 360);
                    Vector3 pointOffset = new Vector3(vSize.x*0.5f, 0, vSize.z *0.5f);
                    Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, qRot, Vector3.one);
                    vPos = vPos + m.MultiplyVector(pointOffset);
                 
                }
                else if (hit.HitPolyon.PolyFlag == PolygonFlag.Ceiling)
                {
                    owner = hit.HitPolyon.ObjRelated;
                    // A ceiling polygon still drops the item to the floor's start height, with the
                    // ceiling's related object as owner.
                    vPos.y = hit.HitPolyon.ObjRelated.GetOwner<Floor>().GetStartHeight();
                }else if (hit.HitPolyon.PolyFlag == PolygonFlag.WallHole)
                {
                    // A wall-hole polygon only changes height when its normal points straight up,
                    // and it sets no owner.
                    if(CGMath.IsZeroVector(hit.HitPolyon.GetNormal() - Vector3.up))
                    {
                        vPos.y = hit.HitInfo.point.y;
                    }
                }
                else
                {
                    owner = hit.HitPolyon.ObjRelated;
                    
                }
                
            }
            else if (hit.HitObject3D != null)
            {
                // When the hit object is a drop ceiling, the item goes to the current floor's
                // start height. Otherwise it only takes the hit height when the hit normal is
                // exactly up, i.e. it rests on top of the object.
                if(hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.DropCeiling)
                {
                   vPos.y = Sington<House>.Instance().GetCurrentFloor().GetStartHeight();
                }
                else if(Vector3.Dot(hit.HitInfo.normal, Vector3.up).Equals(1))
                {
                   vPos.y = hit.HitInfo.point.y;
                }
            }
            return true;
        }

        /// <summary>
        /// Wall placement is refused for polygons other than inner or outer wall faces and for
        /// custom meshes not owned by a WallFaceArea. Every other case, including hitting nothing,
        /// returns true at the hit point.
        /// </summary>
        bool AdjustWallLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;
            if (hit.HitObject3D == null && hit.HitPolyon != null)
            {
                if (hit.HitPolyon.PolyFlag != PolygonFlag.Wall&&
                    hit.HitPolyon.PolyFlag != PolygonFlag.OuterWall)
                {
                    return false;
                }
                owner = hit.HitPolyon.ObjRelated;

                Quaternion forward = Quaternion.LookRotation(Vector3.forward);
                Quaternion towards = Quaternion.LookRotation(hit.HitPolyon.GetNormal());

                qRot = Quaternion.RotateTowards(forward, towards, 360);
            }
            else if (hit.HitObject3D != null)
            {
                // The rotation is copied from the hit object. The top-face and side-face checks
                // below only apply to wall-placed objects, and both return true just like the end
                // of the method.
                qRot = hit.HitObject3D.GetRotation();
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
                {
                    // A normal within a dot of 0.9999 of up counts as the top face, and the item
                    // sits at the hit height. A normal parallel to the X axis, where the cross
                    // product is zero, counts as a side face.
                    if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0.9999f)
                    {//顶面
                        vPos.y = hit.HitInfo.point.y;
                        return true;
                    }
                    if (CGMath.IsZeroVector(Vector3.Cross(hit.HitInfo.normal, Vector3.right)))
                    {//侧面
                        return true;
                    }
                }
            }
            else if (hit.HitCustomMesh != null)
            {
                if (hit.HitCustomMesh.Owner is WallFaceArea)
                {//墙面上
                    WallFaceArea wfa = hit.HitCustomMesh.Owner as WallFaceArea;
                    Quaternion forward = Quaternion.LookRotation(Vector3.forward);
                    Quaternion towards = Quaternion.LookRotation(wfa.GetNormal());

                    qRot = Quaternion.RotateTowards(forward, towards, 360);
                    vPos = hit.HitInfo.point;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 天花板上放置的物品
        /// </summary>
        bool AdjustCeilingLocation(HitResult hit, Vector3 vSize, PlaceType eType, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;

            if (hit.HitObject3D == null && hit.HitPolyon != null)
            {
                PolygonFlag flag = hit.HitPolyon.PolyFlag;
                if (flag != PolygonFlag.Ceiling && flag != PolygonFlag.Floor && flag != PolygonFlag.Area && !DropCeiling.CanMoveInDropCeiling(flag))
                {
                    return false;
                }

                float thickness = 0f;
                owner = hit.HitPolyon.ObjRelated;
                Floor floor = null;
                // Resolves the floor from the owner: a room's floor, an area's tile's room's
                // floor, or the current floor for drop ceilings and anything else. Drop ceilings
                // also supply their thickness.
                if (owner is Room)
                {
                    floor = (owner as Room).GetOwner<Floor>();
                }
                else if (owner is Area)
                {
                    floor = Sington<AreaOperation>.Instance().GetTile(owner as Area).GetOwner<Room>().GetOwner<Floor>();
                }
                else if (owner is DropCeiling)
                {
                    floor = Sington<House>.Instance().GetCurrentFloor();
                    thickness = (float)(owner as DropCeiling).Thickness;
                }
                else if (owner is SimpleDropCeiling)
                {
                    floor = Sington<House>.Instance().GetCurrentFloor();
                    thickness = (float)(owner as SimpleDropCeiling).Data.Thickness;
                }
                else
                {
                    floor = Sington<House>.Instance().GetCurrentFloor();
                }

                if(floor != null)
                {
                    // Example: start height 0, height 2.8 and drop-ceiling thickness 0.2 give y =
                    // 0 + 2.8 - 0.2 = 2.6, the ceiling's underside.
                    vPos.y = floor.GetStartHeight() + floor.GetHeight()- thickness;
                }
            }
            else if (hit.HitObject3D != null && eType == PlaceType.DropCeiling)
            {
                PlaceType eHitType = hit.HitObject3D.GetSpawnInfo().GetPlaceType();
                // An item dropped on a ceiling or drop-ceiling object keeps the hit height. Any
                // other object sends it to the full floor height of its room, or of the current
                // floor when it has no room.
                if (eHitType == PlaceType.Ceiling || eHitType == PlaceType.DropCeiling)
                {
                    vPos.y = hit.HitInfo.point.y;
                }
                else
                {
                    owner = hit.HitObject3D.GetOwner<Room>();
                    if(owner != null)
                    {
                        Floor floor = (owner as Room).GetOwner<Floor>();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                    else
                    {
                        Floor floor = Sington<House>.Instance().GetCurrentFloor();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                }
            }
            else if (hit.HitCustomMesh != null && hit.HitCustomMesh.Owner is Area)
            {
                // For an area mesh, the tile's room gives the owner and the ceiling height.
                // Without a tile or room, the hit point is kept with no owner.
                TileArea tile = Sington<AreaOperation>.Instance().GetTile((hit.HitCustomMesh.Owner as Area));
                if (tile != null)
                {
                    owner = tile.GetOwner<Room>();
                    if (owner != null)
                    {
                        Floor floor = (owner as Room).GetOwner<Floor>();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Cupboard door faces and drawers accept only inner wall polygons. For objects, the
        /// rotation and room owner are taken from the hit object, and top faces set the hit height.
        /// All other cases return true.
        /// </summary>
        bool AdjustCupboardLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;
            if (hit.HitObject3D == null && hit.HitPolyon != null)
            {
                if (hit.HitPolyon.PolyFlag != PolygonFlag.Wall)
                {
                    return false;
                }
                owner = hit.HitPolyon.ObjRelated;

                Quaternion forward = Quaternion.LookRotation(Vector3.forward);
                Quaternion towards = Quaternion.LookRotation(hit.HitPolyon.GetNormal());

                qRot = Quaternion.RotateTowards(forward, towards, 360);
            }
            else if (hit.HitObject3D != null)
            {
                qRot = hit.HitObject3D.GetRotation();
                owner = hit.HitObject3D.GetOwner<Room>();
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() != PlaceType.Invalid)
                {
                    if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0.9999f)
                    {//顶面
                        vPos.y = hit.HitInfo.point.y;
                        return true;
                    }
                    if (CGMath.IsZeroVector(Vector3.Cross(hit.HitInfo.normal, Vector3.right)))
                    {//侧面
                        return true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Handles are positioned only against objects, taking their rotation and room. Any other
        /// hit keeps the defaults, and the method always returns true.
        /// </summary>
        bool AdjustDoorLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;
            if (hit.HitObject3D != null)
            {
                qRot = hit.HitObject3D.GetRotation();
                owner = hit.HitObject3D.GetOwner<Room>();
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() != PlaceType.Invalid)
                {
                    if (Vector3.Dot(hit.HitInfo.normal, Vector3.up) > 0.9999f)
                    {//顶面
                        vPos.y = hit.HitInfo.point.y;
                        return true;
                    }
                    if (CGMath.IsZeroVector(Vector3.Cross(hit.HitInfo.normal, Vector3.right)))
                    {//侧面
                        return true;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Succeeds only when a Pillar is hit. It has no outputs, so AdjustLocation's defaults
        /// apply: no owner, the hit point, and identity rotation.
        /// </summary>
        bool AdjustPillarLocation(HitResult hit)
        {
            if (hit.HitObject3D != null)
            {
                if (hit.HitObject3D is Pillar)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 灯组放置的位置
        /// </summary>
        bool AdjustLightObjGroupLocation(HitResult hit, Vector3 vSize, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity;

            if (hit.HitObject3D == null && hit.HitPolyon != null)
            {
                if (hit.HitPolyon.PolyFlag == PolygonFlag.Wall||
                    hit.HitPolyon.PolyFlag == PolygonFlag.OuterWall ||
                    hit.HitPolyon.PolyFlag == PolygonFlag.OuterWallSide)
                {//加在墙上的情况
                    Wall wall = hit.HitPolyon.ObjRelated as Wall;
                    if (hit.HitPolyon.PolyFlag == PolygonFlag.Wall)
                    {
                        owner = wall.GetFaceOwner(hit.HitPolyon.GetNormal());
                        // The wall's own floor gives the start height, while the current floor
                        // gives the height, before subtracting 0.1.
                        vPos.y = hit.HitPolyon.ObjRelated.GetOwner<Floor>().GetStartHeight()+ Sington<House>.Instance().GetCurrentFloor().GetHeight() - 0.1f;
                    }
                    else
                    {
                        owner = wall.GetOwner<Floor>();
                        vPos.y = (owner as Floor).GetStartHeight() + Sington<House>.Instance().GetCurrentFloor().GetHeight() - 0.1f;
                    }

                    // Rotation stays identity here, so the half-size offset is applied along world
                    // X and Z without turning it to the wall.
                    qRot = Quaternion.identity;
                    Vector3 pointOffset = new Vector3(vSize.x * 0.5f, 0, vSize.z * 0.5f);
                    Matrix4x4 m = Matrix4x4.TRS(Vector3.zero, qRot, Vector3.one);
                    vPos = vPos + m.MultiplyVector(pointOffset);

                }
                else if (hit.HitPolyon.PolyFlag == PolygonFlag.Ceiling)
                {
                    owner = hit.HitPolyon.ObjRelated;
                    vPos.y = hit.HitPolyon.ObjRelated.GetOwner<Floor>().GetStartHeight() + Sington<House>.Instance().GetCurrentFloor().GetHeight() - 0.1f;
                }else if(hit.HitPolyon.PolyFlag == PolygonFlag.WallHole)
                {
                    if(CGMath.IsZeroVector(hit.HitPolyon.GetNormal() - Vector3.up))
                    {
                        vPos.y = hit.HitInfo.point.y;
                    }
                }
                else
                {
                    var floor = Sington<House>.Instance().GetCurrentFloor();
                    vPos.y = floor.GetStartHeight() + floor.GetHeight() - 0.1f;
                }

            }
            else if (hit.HitObject3D != null)
            {
                if (hit.HitObject3D.GetSpawnInfo().GetPlaceType() == PlaceType.DropCeiling)
                {
                    // Below a drop ceiling the item is lowered by the drop ceiling's bounds height
                    // too. Example: start 0, height 2.8, bounds height 0.3 give 2.8 - 0.3 - 0.1 =
                    // 2.4.
                    vPos.y = Sington<House>.Instance().GetCurrentFloor().GetStartHeight()+
                        Sington<House>.Instance().GetCurrentFloor().GetHeight()-hit.HitObject3D.GetBounds().size.y - 0.1f;
                }
                else
                {
                    owner = hit.HitObject3D.GetOwner<Room>();
                    if (owner!=null&&owner.GetOwner<Floor>()!=null)
                    {
                        vPos.y = owner.GetOwner<Floor>().GetStartHeight() + owner.GetOwner<Floor>().GetHeight() - 0.1f;
                    }
                    else
                    {
                        var floor = Sington<House>.Instance().GetCurrentFloor();
                        vPos.y = floor.GetStartHeight() + floor.GetHeight() - 0.1f;
                    }
                }

            }
            else if (hit.HitCustomMesh != null)
            {
                // Walks the mesh owner up through TileArea and Room to Floor. bFloor turns true
                // once a room is found, and the ceiling height comes from that room's floor if it
                // has one, otherwise from the current floor.
                bool bFloor = false;
                owner = hit.HitCustomMesh.Owner;
                if (owner != null)
                {
                    owner = owner.GetOwner<TileArea>();
                }
                if (owner != null)
                {
                    owner = owner.GetOwner<Room>();
                }
                if (owner != null)
                {
                    owner = owner.GetOwner<Floor>();
                    bFloor = true;
                }

                if (owner != null &&bFloor)
                {
                    vPos.y = (owner as Floor).GetStartHeight() + (owner as Floor).GetHeight() - 0.1f;
                }
                else
                {
                    var floor = Sington<House>.Instance().GetCurrentFloor();
                    vPos.y = floor.GetStartHeight() + floor.GetHeight() - 0.1f;
                }

                return true;
            }
            return true;
        }


        /// <summary>
        /// Sets the defaults (no owner, hit point, identity rotation) before dispatching, so
        /// routines that do not write the outputs, like AdjustPillarLocation and AdjustWindoor,
        /// leave these values.
        /// </summary>
        bool AdjustLocation(HitResult hit, Resource dragRes, out LogicObject owner, out Vector3 vPos, out Quaternion qRot)
        {
            owner = null;
            vPos = hit.HitInfo.point;
            qRot = Quaternion.identity; PlaceType ePlaceType = (PlaceType)dragRes.Position;
            // The resource's X, Y and Z dimensions become the size used for half-size offsets;
            // only X and Z are used by the shown routines.
            Vector3 vSize = new Vector3((float)dragRes.X, (float)dragRes.Y, (float)dragRes.Z);
            if (ePlaceType == PlaceType.Floor)
            {
                return AdjustFloorLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (ePlaceType == PlaceType.Wall)
            {
                return AdjustWallLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (ePlaceType == PlaceType.Ceiling || ePlaceType == PlaceType.DropCeiling)
            {
                return AdjustCeilingLocation(hit, vSize, ePlaceType, out owner, out vPos, out qRot);
            }
            else if (ePlaceType == PlaceType.FCL_DoorFace || ePlaceType == PlaceType.FCL_Drawer)
            {
                return AdjustCupboardLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (ePlaceType == PlaceType.FCL_Handle)
            {
                return AdjustDoorLocation(hit, vSize, out owner, out vPos, out qRot);
            }
            else if (ePlaceType == PlaceType.Pillar)
            {
                return AdjustPillarLocation(hit);
            }
            else if(ePlaceType == PlaceType.DoorAndWindow)
            {
                return AdjustWindoor(hit, dragRes);
            }
            else
            {
                Debug.LogWarning("[MainGameLoop.AdjustLocation] invalid PlaceType found: " + ePlaceType);
                return false;
            }
        }

        /// <summary>
        /// Static helper taking no arguments. It reports how many Animator components exist in the
        /// loaded scenes and writes their GameObject names to animators.txt.
        /// </summary>
        [Console]
        public static void Animates()
        {
            var animController = GameObject.FindObjectsOfType<UnityEngine.Animator>();
            if (animController.Length <= 0)
            {
                
                Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("没有动画组件", MessageColor.Black);
                return;
            }
            else
            {
                Sington<MinoLix.Tool.UIHelper>.Instance().LogMessage("动画组件共有" + animController.Length + "个", MessageColor.Black);
            }

            // The file path is relative, so it lands in the process's working directory.
            // FileMode.Create overwrites any earlier list, and the early return above leaves the
            // file untouched when no animators exist.
            using (FileStream fs = new FileStream("animators.txt", FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    foreach (var item in animController)
                    {
                        sw.WriteLine(item.gameObject.name);
                    }
                }
            }
        }
    }
}
