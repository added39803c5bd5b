/*
 * Handles the 2D floor-plan editor's toolbar actions (clear, save, delete a cut point, import a
 * plan image) and renders the current floor of the House singleton each frame with immediate-mode
 * GLDraw calls. Every drawing helper reads geometry stored in meters and passes each point through
 * MeterToScreen before drawing, so the view's scale and offset must be current before any helper
 * runs. Room and wall labels live in the DescribeManager singleton: they are created lazily the
 * first time an element is drawn and then refreshed on later frames. Hover and selection come from
 * Draw2DModel and pick colors and draw order, and screenshot and map flags suppress editing aids.
 */
using MinoLix.DescribeMgr;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.InnerLine;
using MinoLix.Game.PlanEditor;
using MinoLix.Game.RightMenu;
using MinoLix.Game.States;
using MinoLix.Game.WinDoor;
using PritaDex.OM.GPCWrapper;
using MinoLix.HUD;
using MinoLix.ImportImage;
using MinoLix.Main;
using MinoLix.MessageBox;
using MinoLix.OM;
using MinoLix.Setting;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Utility;
using PritaDex.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Draw2D
{
	public partial class Draw2DView : ViewPresenter
	{
        #region 事件处理

        /// <summary>
        /// 清空
        /// </summary>
        /// <param name="obj"></param>
        void OnClearCanvas(GameObject obj)
        {

            // The right-click menu is hidden first so it does not stay open over either message
            // box.
            RightMenuImplement.Instance().HideMenu();
            //清空当前的图纸
            if (!House.Instance().GetCurrentFloor().IsEmpty())
            {

                // The clear itself happens only in OnClearCallBack, once the user answers the
                // yes/no box; returning here keeps the "no rooms" notice from also appearing.
                UIHelper.Instance().ShowMessageBox("警告", "确定要清空画布?", MessageBoxStyle.MB_YESNO, OnClearCallBack, true);
                return;
            }
            UIHelper.Instance().ShowMessageBox("提示", "您还没有创建任何房间！", MessageBoxStyle.MB_OK, null, true);
        }

        /// <summary>
        /// 保存当前户型
        /// </summary>
        /// <param name="obj"></param>
        void OnSaveBtn(GameObject obj)
        {
            // Toolbar save and other callers share SaveIn2DState, so they follow the same empty
            // and dirty checks.
            SaveIn2DState();
        }
        //保存户型
        public void SaveIn2DState()
        {
            // An empty floor is rejected before the dirty check, so it is never written even when
            // it has unsaved changes.
            if (House.Instance().GetCurrentFloor().IsEmpty())
            {
                UIHelper.Instance().LogMessage("空户型不能保存.", MessageColor.Black);
                return;
            }
            //是否需要保存
            if (House.Instance().IsDirty())
            {
                // A house that is not dirty falls through with no message, and an empty path also
                // skips the save without feedback.
                string path = UserHelper.Instance().GenerateCacheFilePath();
                if (!string.IsNullOrEmpty(path))
                {
                    // Any existing cache file is removed before the save state writes a new one to
                    // the same path.
                    if (File.Exists(path))
                        EmFile.Delete(path);
                    //重置保存时间
                    SettingOperation.Instance().ResetAutoSaveTime();
                    // SavingOptions carries the state to return to (Draw2DState), the house type
                    // and the target path; the write happens asynchronously inside SaveState.
                    StateMgr.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(Draw2DState), HouseType.e_2DType, path));
                }
            }
        }

        /// <summary>
        /// Reports which wall dimension-line mode DrawWalls is currently using.
        /// </summary>
        public WallDesLineType GetCurrentWalldesLineType() { return m_wallLineType; }


        
        /// <summary>
        /// 删除一个房间切割线点
        /// </summary>
        /// <param name="obj"></param>
        void OnDeletePoint(OperationVertex obj)
        {
            // A null vertex is ignored, so nothing is deleted and the hover and selection state
            // stay as they are.
            if (obj != null)
            {
                Floor floor = House.Instance().GetCurrentFloor();
                // OnFinishFloorDraw is passed as the completion callback so the floor can be
                // rebuilt after the point is removed.
                OpVertexManager.Instance().DeletePoint(floor.OpLayer, obj, UIController.Instance().GetView<Draw2DView>().OnFinishFloorDraw);
                // Hover and selection are cleared afterwards so the model no longer points at the
                // deleted vertex.
                Draw2DModel.ClearHover();
                Draw2DModel.ClearSelected();
            }
        }

        /// <summary>
        /// 导入户型图按钮点击
        /// </summary>
        /// <param name="obj"></param>
        void ClickHouseModelPic(GameObject obj)
        {
            // Stays null unless the file dialog fills it through the ref parameter.
            string strBgImgPath = null;
            // A return value of 0 means the dialog was cancelled; any other value goes on to the
            // path checks.
            int ret = StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "选择户型图", "图片文件(*.jpg *.png)|*.jpg;*.png||", ref strBgImgPath);
            //用户取消了选择
            if (ret == 0)
            {
                return;
            }
            // A path that is empty or points at a missing file is dropped without any message.
            if (!string.IsNullOrEmpty(strBgImgPath) && File.Exists(strBgImgPath))
            {
                //先暂时动态创建一个新的专门用于图片识别的户型，否则会修改当前编辑的户型
                string strBgImagePath = House.GetTempFloorImagePath();
                // The chosen file's extension is appended, so a .png pick produces a temp copy
                // ending in .png.
                strBgImagePath += Path.GetExtension(strBgImgPath);
                if (File.Exists(strBgImagePath))
                {
                    // An earlier temp copy with the same name is deleted first, so the copy below
                    // does not hit an existing file.
                    EmFile.Delete(strBgImagePath);
                }
                // The temp copy is the path handed to the import model, while the texture itself
                // is loaded from the user's original file.
                EmFile.Copy(strBgImgPath, strBgImagePath);
                // The callback runs once loading finishes; only a non-null texture moves the
                // editor into ImportImageState.
                LoadImg.Instance().LoadTexture(strBgImgPath, (filePath, texture, objt) =>
                {
                    if (texture != null)
                    {
                        //设置背景图
                        UIController.Instance().GetModel<ImportImageView, ImportImageModel>().SetTexture(strBgImagePath, texture);
                        //跳转到导入户型图状态
                        StateMgr.Instance().GotoStateAsync(typeof(ImportImageState));
                    }
                    else
                    {
                        // On failure the editor stays in the current state and only logs a
                        // message.
                        UIHelper.Instance().LogMessage("导入户型图失败", MessageColor.Black);
                    }
                });
            }
        }
        /// <summary>
        /// On every capture change, enabling or disabling, the remembered toggle is switched off
        /// and forgotten, so a later change does nothing until another toggle is stored.
        /// </summary>
        protected override void OnEnableCapture(bool bEnable)
        {
            // Null when no toggle is remembered, which makes repeated calls harmless.
            if (m_EnableToggle != null)
            {
                m_EnableToggle.isOn = false;
                m_EnableToggle = null;
            }
        }
        #endregion
        #region 绘制户型
        /// <summary>
        /// 绘制网格.
        /// </summary>
        private void DrawGrid()
		{
			// All grid lines are stored in m_DrawLines and drawn in a single batched call.
			GLDraw.DrawLine2Ds(m_DrawLines);
		}
        /// <summary>
        /// 绘制单个三角形
        /// </summary>
        /// <param name="tristrip"></param>
		private void DrawMeterTristri(Tristrip tristrip, Color clor)
		{
			// Each strip is converted on its own and drawn as a separate triangle strip in one
			// flat color.
			for (int i = 0; i < tristrip.NofStrips; ++i)
			{
				Vector2[] vertices = tristrip.Strip[i].ToPoints();
				for (int j = 0; j < vertices.Length; ++j)
				{
					// The points returned by ToPoints are overwritten in place with their
					// screen-space positions before drawing.
					vertices[j] = MeterToScreen(vertices[j]);
				}
				GLDraw.DrawTritrip2D(vertices, clor);
			}
		}
        
        /// <summary>
        /// 绘制户型图房间
        /// </summary>
        /// <param name="includeTrans"></param>
        private void DrawRooms(bool includeTrans = true)
		{
            // The type check is done once per frame; RoomDescribe shows a name or proportion only
            // when the house is in 2D mode and the matching flag is also set.
            List<Room> rooms = House.Instance().GetCurrentFloor().GetRooms();
            bool bState = House.Instance().GetHouseType() == HouseType.e_2DType;
			for (int i = 0; i < rooms.Count; ++i)
			{
				Room room = rooms[i];
				// Rooms without an inner polygon get no label and no fill.
				if (null != room.GetInnerPolygon())
				{
                    // A label is created only the first time a room is seen, so the flags passed
                    // at creation are not applied again on later frames.
                    if (!DescribeManager.Instance().CheckRoomDescribe(room))
                    {
                        RoomDescribe textdescribe = new RoomDescribe(room, ShowName && bState, ShowProportion && bState);
                        DescribeManager.Instance().AddRoomDescribe(room, textdescribe);
                    }
					// The floor fill is drawn only when draw data exists and the room layer is
					// switched on, but the label update below runs either way.
					Tristrip tris = room.GetDrawData();
					if (null != tris && m_bRoomState)
					{
                        // The textured fill uses the room's UV base and floor material, and its
                        // transparency depends on includeTrans.
                        DrawMeterTristri(tris, room.UvBase, room.HSFloorMaterial.material, includeTrans);
						// The selection tint is laid over the texture only when transparency is
						// included.
						if (room.IsSelected && includeTrans)
						{
							DrawMeterTristri(tris, m_IsSelectedColor);
						}
					}
                    // Room info is reset every frame so the area written below is freshly
                    // computed; for example an area of 12.3456 is shown as "12.35".
                    room.ResetRoomInfo();
                    DescribeManager.Instance().SetRoomName(room, room.RoomName);
                    DescribeManager.Instance().ShowRoomName(room, m_bShowName);
                    DescribeManager.Instance().SetRoomAcreage(room, room.GetAcreage().ToString("f2"));
                    DescribeManager.Instance().ShowRoomAcreage(room, m_bShowProportion);
                    // The label position is converted from meters to screen space every frame, so
                    // labels follow panning and zooming.
                    DescribeManager.Instance().SetPosition(room,MeterToScreen(room.Position));

                }
            }
            // Room labels are visible only while the current state is Draw2DState, which hides
            // them in other states.
            var curState = StateMgr.Instance().GetCurState() as Draw2DState;
            DescribeManager.Instance().ShowRoomDescribe(curState != null);
        }
        /// <summary>
        /// 绘制户型图墙
        /// </summary>
		private void DrawWalls()
		{
			List<Wall> walls = House.Instance().GetCurrentFloor().GetWalls();
			Wall hoverWall = Draw2DModel.GetHoverWall();
			Wall selectedWall = Draw2DModel.GetSelectedWall();
            var curState = StateMgr.Instance().GetCurState() as Draw2DState;
            // In screenshot mode the dimension-label visibility is left as it is.
            if(!m_bScreenShoot)
                DescribeManager.Instance().ShowSegDescribe(curState != null&& m_wallLineType!= DescribeMgr.WallDesLineType.DontDisplay);
            for (int i = 0; i < walls.Count; ++i)
			{
				Tristrip tristrip = walls[i].GetDrawData();
				Color color = m_cNormalWallColor;
				// In map mode every wall is black. Otherwise the priority is hover or selected in
				// the model, then main wall, then special wall, then the normal color.
				if (!m_bDrawForMap)
				{
					if (selectedWall == walls[i] || hoverWall == walls[i])
					{
						color = m_cHoverWallColor;
					}
					else if (walls[i].IsMain())
					{
						color = m_cMainWallColor;
					}
					else if (walls[i].IsSpecial())
					{
						color = m_cSpecialWallColor;
					}
				}
				else
				{
					color =Color.black;
				}
				// The wall's own IsSelected flag overrides every color above, including map black,
				// except in screenshot mode.
				if(walls[i].IsSelected && !m_bScreenShoot)
				{
					color = m_IsSelectedColor;
				}
                // Opacity is the inverse of the transparency setting, so a setting of 0.3 draws
                // walls at alpha 0.7.
                color.a = 1 - m_fWallTransparentValue;
                DrawMeterTristri(tristrip,color);
                // The center marker is drawn only for the model-selected wall when it is an arc
                // (Curver) and no screenshot is being taken.
                if (walls[i] == Draw2DModel.GetSelectedWall() && !m_bScreenShoot && walls[i].GetSegment().StructType == SegmentStructType.Curver)
                {
                    DrawCirlceCenterPoint(walls[i]);
                }
                // Wall outline segments are converted to screen space and drawn as one batch per
                // wall in the wall-line color.
                List<Segment2D> lines = walls[i].GetDrawLines();
                var colorline = new List<ColorSegment2D>();
                for (int j = 0; j < lines.Count; ++j)
                {
                    ColorSegment2D line = new ColorSegment2D(lines[j], m_cWallLineColor);
                    line.m_vStart = MeterToScreen(line.m_vStart);
                    line.m_vEnd = MeterToScreen(line.m_vEnd);
                    colorline.Add(line);
                }
                GLDraw.DrawLine2Ds(colorline.ToArray());
            }
           // Map mode skips this second pass, so no dimension labels are created or drawn.
           if(!m_bDrawForMap)
            for (int i = 0; i < walls.Count; ++i)
            {
                // A dimension describe is created once per wall, its interval ends are copied from
                // the wall, and the current line mode is applied to all labels.
                if (!DescribeManager.Instance().CheckSegDescribe(walls[i]))
                {
                    WallSegmentDescribe textdescribe = new WallSegmentDescribe(walls[i], walls[i].GetSegment(), col, m_wallLineType);
                    DescribeManager.Instance().AddSegmentDescribe(walls[i], textdescribe);
                    DescribeManager.Instance().SetSegDesInter(walls[i], walls[i].InterStart, walls[i].InterEnd);
                    DescribeManager.Instance().UpdateSegDesByType(m_wallLineType);
                }

                // When dimensions are shown, each describe line is drawn in gray, though drawing
                // is skipped during screenshots.
                if (m_wallLineType != WallDesLineType.DontDisplay)
                {
                    var linelist = DescribeManager.Instance().GetSegDescript(walls[i]);
                    var drawline = new List<ColorSegment2D>();
                    for (int j = 0; j < linelist.Count; ++j)
                    {
                        ColorSegment2D line = new ColorSegment2D(new Segment2D(linelist[j].m_vStart, linelist[j].m_vEnd), Color.gray);
                        line.m_vStart = MeterToScreen(line.m_vStart);
                        line.m_vEnd = MeterToScreen(line.m_vEnd);
                        drawline.Add(line);
                    }
                    if (!m_bScreenShoot) GLDraw.DrawLine2Ds(drawline.ToArray());
                }
            }
        }
        /// <summary>
        /// 绘制贝兹曲线墙
        /// </summary>
        /// <param name="wall"></param>
        private void DrawCurverWallCtrlPoints(Wall wall)
        {
            // Draws the control polygon of a Bezier wall: each control point as a green disc,
            // consecutive points joined, and the chain tied to the segment's start and end.
            Segment seg = wall.GetSegment();
            Floor floor = House.Instance().GetCurrentFloor();
            List<OperationVertex> ctrlpoints = seg.m_CurverCtrlPoints;
            // The disc radius is the layer's point radius in meters times pixels per meter, so it
            // stays the same size on screen as the point handles.
            float radius = floor.OpLayer.GetPointRadius() * Draw2DModel.GetPixelPerMeter();
            for (int i = 0; i < ctrlpoints.Count; ++i)
            {
                GLDraw.DrawRoundFace2D(MeterToScreen(ctrlpoints[i].GetVector()), radius, Color.green, 64);
                // Neighboring control points are joined, so n points give n-1 links.
                if (i + 1 < ctrlpoints.Count)
                {
                    GLDraw.DrawLine2D(MeterToScreen(ctrlpoints[i].GetVector()),
                        MeterToScreen(ctrlpoints[i + 1].GetVector()), Color.green);
                }
                // With two or more points, only the first links to the segment start and only the
                // last links to the segment end.
                if (ctrlpoints.Count >= 2)
                {
                    if (i == 0)
                    {
                        GLDraw.DrawLine2D(MeterToScreen(ctrlpoints[i].GetVector()),
                        MeterToScreen(seg.GetStart().GetVector()), Color.green);
                    }
                    else if (i == ctrlpoints.Count- 1)
                    {
                        GLDraw.DrawLine2D(MeterToScreen(ctrlpoints[i].GetVector()),
                     MeterToScreen(seg.GetEnd().GetVector()), Color.green);
                    }
                }
                else
                {
                    // With exactly one control point it links to both ends, which forms the
                    // quadratic control triangle.
                    GLDraw.DrawLine2D(MeterToScreen(ctrlpoints[i].GetVector()),
                        MeterToScreen(seg.GetStart().GetVector()), Color.green);
                    GLDraw.DrawLine2D(MeterToScreen(ctrlpoints[i].GetVector()),
                     MeterToScreen(seg.GetEnd().GetVector()), Color.green);
                }
            }
        }

        /// <summary>
        /// 绘制圆弧墙圆心
        /// </summary>
        /// <param name="wall"></param>
        private void DrawCirlceCenterPoint(Wall wall)
        {
            Segment seg = wall.GetSegment();
            
            Floor floor = House.Instance().GetCurrentFloor();
            float radius = floor.OpLayer.GetPointRadius() * Draw2DModel.GetPixelPerMeter();
            // The arc center is drawn red at 1.5 times the point-handle radius so it stands out
            // from ordinary vertex handles.
            GLDraw.DrawRoundFace2D(MeterToScreen(seg.CircleCurverCtrlPoint.GetVector()), radius*1.5f, Color.red, 64);
        }

        /// <summary>
        /// 绘制门窗
        /// </summary>
        private void DrawWinDoors()
        {
            List<WinDoorBase> windoors = House.Instance().GetCurrentFloor().GetWinDoors();
            // The items are copied into a new list of the base type because DrawDragItem removes
            // entries from the list it receives.
            List<Draggable2DItem> items = new List<Draggable2DItem>();
            for (int i = 0; i < windoors.Count; i++)
                items.Add(windoors[i]);
            DrawDragItem(items);
        }
        /// <summary>
        /// 绘制洞口
        /// </summary>
        private void DrawWallHole()
        {
            List<WallHole> wallHoles = House.Instance().GetCurrentFloor().GetWallHoles();
            // Same copy-to-base-list pattern as DrawWinDoors.
            List<Draggable2DItem> items = new List<Draggable2DItem>();
            for (int i = 0; i < wallHoles.Count; i++)
                items.Add(wallHoles[i]);
            DrawDragItem(items);
        }
        /// <summary>
        /// 绘制内陷线
        /// </summary>
        private void DrawRail()
        {
            List<Rail> rails = House.Instance().GetCurrentFloor().GetRails();
            // Same copy-to-base-list pattern as DrawWinDoors.
            List<Draggable2DItem> items = new List<Draggable2DItem>();
            for (int i = 0; i < rails.Count; i++)
                items.Add(rails[i]);
            DrawDragItem(items);
        }
        /// <summary>
        /// 绘制承重柱
        /// </summary>
        private void DrawPillars()
        {
            var pillars = House.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < pillars.Count; i++)
            {
                Pillar pillar = pillars[i];
                // The pillar footprint is built from the real size's z and x components, in that
                // order, and the four corners are returned relative to its 2D position.
                List<Vector2> result = PillarOperation.Instance().GetQuad2DSize(pillars[i].GetSpawnInfo().GetRealSize().z,
                    pillars[i].GetSpawnInfo().GetRealSize().x);
                Quad2D curBox = new Quad2D(pillars[i].Get2DPos(), result[0], result[1], result[2], result[3]);
                List<Vector2> uvdata = null, outdata = null;
                // MeterToScreen is passed as a converter so the quad comes back as screen-space
                // vertices with matching UVs.
                curBox.GetRenderData(out uvdata, out outdata,MeterToScreen);
                // An invalid pillar uses the error image unless one of the hover conditions below
                // replaces it.
                var texture = pillar.IsValid? PillarOperation.Instance().GetImage():PillarOperation.Instance().GetErrorImage();
                // The pillar currently being placed always gets the hover image, even if invalid.
                // A selected pillar gets it only when valid and not in a screenshot.
                if ((pillar.IsSelected && pillar.IsValid && !m_bScreenShoot) || pillar == PillarOperation.Instance().GetCurrentPillar())
                {
                    texture = PillarOperation.Instance().GetHoverImage();
                }
                else
                {
                    var hover = Draw2DModel.HoverObj as Pillar;
                    if (hover != null && hover == pillar)
                        texture = PillarOperation.Instance().GetHoverImage();
                }
                GLDraw.DrawQuad2D(uvdata, outdata, texture);
            }
        }

        /// <summary>
        /// 绘制烟道
        /// </summary>
        private void DrawFlues()
        {
            // Each flue is drawn by FlueOperation, which gets the meter-to-screen converter.
            var flues = House.Instance().GetCurrentFloor().GetFlues();
            for (int i = 0; i < flues.Count; i++)
            {
                FlueOperation.Instance().DrawFlue(flues[i], MeterToScreen);
            }
        }

        /// <summary>
        /// 绘制网格
        /// </summary>
        /// <param name="tristrip"></param>
        /// <param name="uvBase"></param>
        /// <param name="mat"></param>
        private void DrawMeterTristri(Tristrip tristrip, Vector2 uvBase, Material mat, bool includeTrans = true, Quaternion quaternion = default(Quaternion), Vector2 uvScale = default(Vector2))
		{
			// A room with no floor material is skipped entirely.
			if (null == mat)
			{
				return;
			}
			// One shared pooled material is reconfigured for every call, so each fill overwrites
			// the texture, color and scale set by the previous one.
			UnityEngine.Material m_material = Sington<MaterialPool>.Instance().GetMaterial(DefaultProperty.DRAGUI_MATERIAL);
			m_material.SetTexture("_MainTex", mat.mainTexture);
			// With includeTrans the fill alpha is 1 - m_fFloorTransparency, for example 0.25 gives
			// 0.75. Without it the fill is fully opaque.
			float transV = includeTrans ? (1 - m_fFloorTransparency) : 1.0f;
			Color color = mat.color; 
			color.a = transV;
			m_material.SetColor("_Color", color);
			m_material.mainTextureScale = mat.mainTextureScale;
			List<Vector3> Vers = new List<Vector3>();
			for (int i = 0; i < tristrip.NofStrips; ++i)
			{
				Vector2[] vertices = tristrip.Strip[i].ToPoints();
				Vector2[] texUV = new Vector2[vertices.Length];
				Vector3[] tmp = new Vector3[vertices.Length];
				// The UV origin is the room's UV base, so texture tiling is anchored to that point
				// rather than to the screen.
				Vector3 baseUV = new Vector3(uvBase.x, uvBase.y);
				for (int j = 0; j < vertices.Length; ++j)
				{
					// UVs are computed from the meter-space vertex before it is converted, so the
					// texture scale does not change with zoom.
					texUV[j] = CalculateUV(baseUV, vertices[j], quaternion);
					// The default zero uvScale means no scaling; any other value multiplies u and
					// v separately.
					if (!uvScale.Equals(default(Vector2)))
					{
						texUV[j].x *= uvScale.x;
						texUV[j].y *= uvScale.y;
					}
					vertices[j] = MeterToScreen(vertices[j]);
					tmp[j] = (Vector3)vertices[j];
				}
				// The last argument to DrawTexture2D selects the draw path: 0 for a material
				// without a main texture, 1 for one with a texture.
				if (null == mat.mainTexture)
				{
					//父类渲染
					GLDraw.DrawTexture2D(tmp, texUV, m_material, 0);
				}
				else
				{
                    Vector3[] inputs = new Vector3[tmp.Length];
                    for (int index = 0; index < tmp.Length; ++index)
                    {
                        Vector3 viewPort = Camera.main.ScreenToViewportPoint(tmp[index]);
                        inputs[index] = Camera.main.projectionMatrix.MultiplyPoint(viewPort);
                    }
					Vers.AddRange(tmp);
                    //自己渲染
                    GLDraw.DrawTexture2D(tmp, texUV, m_material, 1);
				}
			}
		}
		/// <summary>
		/// Writes each vector with six decimals, one per line, to a text file and returns that
		/// file's full path.
		/// </summary>
		public static string SavaProcess(Vector3[] vUV)
		{
			DateTime datetime = System.DateTime.Now;
			string yesday = datetime.AddDays(-1).ToString("yyyyMMdd");
			string fileName = "MyFileSend" + yesday + ".txt";
			string path = @"F:\WorkSapce\Test\";
			if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			string fileSendName = path + @"" + fileName;
			StreamWriter sw = new StreamWriter(fileSendName, false);
			for (int i = 0; i < vUV.Length; i++)
			{
				sw.Write(vUV[i].ToString("f6") + "\r\n");
			}
			sw.Close();
			sw.Dispose();
			return fileSendName;
		}
		/// <summary>
		/// Returns the meter offset from basePoint to "to" as a UV. Because (0,1) crossed with
		/// Vector3.back is (-1,0), u = base.x - to.x and v = to.y - base.y; for base (1,1) and to
		/// (3,2) this gives (-2,1) before the rotation.
		/// </summary>
		private Vector2 CalculateUV(Vector2 basePoint, Vector2 to, Quaternion quaternion = default(Quaternion))
		{
			Vector2 from = new Vector2(0,1);
			Vector2 uv = Vector2.zero;
			Vector3 axis = Vector3.back;
			Vector2 other = Vector3.Cross(from, axis);
			float distance = Vector2.Distance(to, basePoint);
			// When "to" equals basePoint both direction and distance are zero, so the UV is (0,0).
			Vector2 direction = (to - basePoint).normalized;
			uv.x = (distance * Vector3.Dot(direction, other));
			uv.y = (distance * Vector3.Dot(direction, from));
			// The offset is rotated by the quaternion; with the default all-zero quaternion
			// Unity's multiplication returns the vector unchanged.
			return quaternion * uv;
		}
		/// <summary>
		/// Draws the ordinary items first and the hovered and selected items last, so the focused
		/// ones are drawn over their neighbors.
		/// </summary>
		private void DrawDragItem(List<Draggable2DItem> windoors)
        {
            var hoverItem = Draw2DModel.GetHoverDragItem();
            var selectItem = Draw2DModel.GetSelectedDragItem();
            // Removing a hover or selection that is not in the list, including null, leaves the
            // list unchanged.
            windoors.Remove(hoverItem);
            windoors.Remove(selectItem);
            
            for (int i = 0; i < windoors.Count; i++)
            {
                Drag2DInfo info = windoors[i].GetDragInfo();
                DrawDragWinDoor(info, windoors[i]);
            }
            // The hover item is drawn only if it is a LogicObject that has not been deleted, so a
            // stale hover reference after a delete is skipped.
            var tWinDoor = hoverItem as LogicObject;
            //先绘制，后绘制hover的。否则会引起深度检测上的错误
            if (tWinDoor != null && !tWinDoor.IsDeleted())
            {
                Drag2DInfo info = hoverItem.GetDragInfo();
                DrawDragWinDoor(info, hoverItem);
            }
            // The selected item is drawn after the hover item, so it ends up topmost when the two
            // differ.
            tWinDoor = selectItem as LogicObject;
            //先绘制，后绘制selected的。否则会引起深度检测上的错误
            if (tWinDoor != null && !tWinDoor.IsDeleted())
            {
                Drag2DInfo info = selectItem.GetDragInfo();
                DrawDragWinDoor(info, selectItem);
            }
        }
		/// <summary>
		/// 绘制点.
		/// </summary>
		private void DrawDraggedPoints()
		{
			// Each vertex of the operation layer is drawn as a disc, using the hover color when it
			// is hovered or selected.
			var floor = House.Instance().GetCurrentFloor();
			List<OperationVertex> points = floor.OpLayer.GetLayerVertexList();
			List<Segment> segments = floor.OpLayer.GetLayerSegmentList();
			List<Ring> closedLoops;
			closedLoops = floor.OpLayer.GetLayerClosedRingList();
			OperationVertex hoverPoint = Draw2DModel.GetHoverPoint();
			OperationVertex selectedPoint = Draw2DModel.GetSelectedPoint();
			// Point radius is converted from meters to pixels, which keeps handles a constant size
			// relative to the plan.
			float radius = floor.OpLayer.GetPointRadius() * Draw2DModel.GetPixelPerMeter();
			for (int i = 0; i < points.Count; ++i)
			{
				Color color = m_cNormalPointColor;
				if (selectedPoint == points[i] || hoverPoint == points[i])
				{
					color = m_cHoverPointColor;
				}
				GLDraw.DrawRoundFace2D(MeterToScreen(points[i].GetVector()), radius, color);
			}
		}

		/// <summary>
		/// Draws the pending inner-line segments as dashed lines, and in Extension mode a preview
		/// of the wall polygons the extension would create.
		/// </summary>
		private void DrawDragInnerLine()
		{
			List<Segment> segs = InnerLineOperation.Instance().Segs;
			for (int i = 0; i < segs.Count; ++i)
			{
				GLDraw.DrawDashLine2D(MeterToScreen(segs[i].GetStart().GetVector()), MeterToScreen(segs[i].GetEnd().GetVector()),
					 m_cDraggingLineNormalColor, 10);
			}
			if(InnerLineOperation.Instance().DragMode == InnerLineOperation.DragLineMode.Extension)
			{
				// The preview appears only when a temporary extension point can be made at half
				// the extension thickness.
				if(InnerLineOperation.Instance().TempExtensionPoint(InnerLineOperation.Instance().ExtensionThinck* 0.5f) != null)
				{
					List<Polygon> polygons = InnerLineOperation.Instance().GetPolygons();
					for(int i = 0; i < polygons.Count; ++i)
					{
						DrawMeterTristri(polygons[i].ToTristrip(), m_cTempWallColor);
					}
				}
			}
		}

		/// <summary>
		/// Draws a crosshair at the cursor point while an inner-line operation is active; while
		/// dragging it also draws the dashed rubber-band line and snap guides.
		/// </summary>
		private void DrawDragingInnerLine()
		{
			if(InnerLineOperation.Instance().IsOperating())
			{
				// The snap tolerance is converted to pixels and used to carry each guide line just
				// past its snap point.
				float tolerance = House.Instance().GetCurrentFloor().OpLayer.GetPointTolerace() * Draw2DModel.GetPixelPerMeter();
				DrawCrossHair(MeterToScreen(InnerLineOperation.Instance().m_vSecond));
				if (InnerLineOperation.Instance().IsDragging())
				{
					// The rubber-band line uses the normal color when IsValidPoint accepts the
					// first-to-second pair and the error color otherwise.
					GLDraw.DrawDashLine2D(MeterToScreen(InnerLineOperation.Instance().m_vFirst), MeterToScreen(InnerLineOperation.Instance().m_vSecond),
					InnerLineOperation.Instance().IsValidPoint(new OperationVertex(InnerLineOperation.Instance().m_vFirst),
					new OperationVertex(InnerLineOperation.Instance().m_vSecond)) ? m_cDraggingLineNormalColor : m_cDraggingLineErrorColor, 10);
					OperationVertex horAdsorb = InnerLineOperation.Instance().GetHorizontalAdsorbPoint();
					OperationVertex verAdsorb = InnerLineOperation.Instance().GetVerticalAdsorbPoint();
					Vector2 lineEnd = MeterToScreen(InnerLineOperation.Instance().m_vSecond);
					if (horAdsorb != null)
					{
						Vector2 start = MeterToScreen(horAdsorb.GetVector());
						// The guide runs from the cursor to the snap point and then tolerance
						// pixels beyond it.
						Vector2 dir = (start - lineEnd).normalized;
						GLDraw.DrawLine2D(lineEnd, start + dir * tolerance, m_cAdsorbLineColor);
					}
					if (verAdsorb != null)
					{
						Vector2 start = MeterToScreen(verAdsorb.GetVector());
						Vector2 dir = (start - lineEnd).normalized;
						GLDraw.DrawLine2D(lineEnd, start + dir * tolerance, m_cAdsorbLineColor);
					}
					OperationVertex nearAdsHor = InnerLineOperation.Instance().GetHorizontalAdsorbPoint();
					OperationVertex nearAdsVer = InnerLineOperation.Instance().GetVerticalAdsorbPoint();
					if (nearAdsHor != null)
					{
						Vector2 start = MeterToScreen(nearAdsHor.GetVector());
						Vector2 dir = (start - lineEnd).normalized;
						GLDraw.DrawLine2D(lineEnd, start + dir * tolerance, m_cAdsorbLineColor);
					}
					if (nearAdsVer != null)
					{
						Vector2 start = MeterToScreen(nearAdsVer.GetVector());
						Vector2 dir = (start - lineEnd).normalized;
						GLDraw.DrawLine2D(lineEnd, start + dir * tolerance, m_cAdsorbLineColor);
					}
				}
			}
		}

		/// <summary>
		/// 绘制测量.
		/// </summary>
		private void DrawMeasure()
		{
			// Draws the measuring line between the two drag points with an arrowhead at each end,
			// followed by snap guides.
			OpVertexManager opManager = OpVertexManager.Instance();
			Vector2 dest_ = MeterToScreen(opManager.GetSecondDragPoint());
			Vector2 src_ = opManager.GetFirstDragPoint();
			// The first drag point is checked against the invalid marker in meters before
			// conversion; if it is invalid nothing is drawn.
			if (src_ == CGMath.INVALID_VECTOR2)
			{
				return;
			}
			Vector2 src = MeterToScreen(src_);
			GLDraw.DrawLine2D(src, dest_, Color.black);
			Vector2 rotation = dest_ - src;
			Vector2 vNormal = CGMath.VectorNormal(rotation).normalized;
			// Each arrowhead is a triangle with its tip on the endpoint and a base 20 pixels along
			// the line and 10 pixels to either side, for example a base 20 px long at 20 px from
			// the tip.
			GLDraw.DrawTriangle2D(src, src + rotation.normalized * 20 + vNormal * 10, src + rotation.normalized * 20 - vNormal * 10, Color.black);
			GLDraw.DrawTriangle2D(dest_, dest_ - rotation.normalized * 20 + vNormal * 10, dest_ - rotation.normalized * 20 - vNormal * 10, Color.black);

			float tolerance = opManager.CurFloorOpLayer.GetPointTolerace() * Draw2DModel.GetPixelPerMeter();
			OperationVertex verticalPoint = opManager.GetLineAdsorbPoint();
			// A perpendicular snap onto a line takes priority over the horizontal and vertical
			// point snaps, which are drawn only when it is absent.
			if (verticalPoint != null)
			{
				Wall wall = Draw2DModel.GetHoverWall();
				if (wall != null)
				{
					Vector2 dirX = wall.GetSegment().GetDir();
					// The guide extends 50 floor units each way along the hovered wall's direction
					// before conversion, so it spans well past the visible wall.
					Vector2 start = verticalPoint.GetVector() + dirX * 50;
					Vector2 end = verticalPoint.GetVector() - dirX * 50;
					GLDraw.DrawLine2D(MeterToScreen(start), MeterToScreen(end), m_cAdsorbLineColor);
				}
			}
			else
			{
				OperationVertex horAdsPoint = opManager.GetHorizontalAdsorbPoint();
				OperationVertex verAdsPoint = opManager.GetVerticalAdsorbPoint();
				if (horAdsPoint != null)
				{
					Vector2 start = MeterToScreen(horAdsPoint.GetVector());
					// As in the inner-line guides, each line starts at the measure end point and
					// ends tolerance pixels past the snap point.
					Vector2 dir = (start - dest_).normalized;
					GLDraw.DrawLine2D(dest_, start + dir * tolerance, m_cAdsorbLineColor);
				}
				if (verAdsPoint != null)
				{
					Vector2 start = MeterToScreen(verAdsPoint.GetVector());
					Vector2 dir = (start - dest_).normalized;
					GLDraw.DrawLine2D(dest_, start + dir * tolerance, m_cAdsorbLineColor);
				}
			}
		}
		#endregion
    }
}
