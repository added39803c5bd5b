/*
 * Keeps one house plan reachable through House.Instance(): an ordered list of floors, a current
 * floor, plan metadata in a HouseInfo, and side lists of outer groups, cupboard items, staged
 * objects and deleted objects. Editing code changes it through IObserver.OnNotify, which routes
 * add, delete, move and attach events for furniture, cupboard items, object groups and lights to
 * the floor and room that hold them, and marks the plan dirty. Create rebuilds the CSG house
 * geometry from the floors' brush data only while the recreate flag is set; Destroy,
 * DestroyExceptObject3D and MarkRecreate set that flag again. SaveXml writes the plan as an XML
 * Root with DocInfo, default properties, Floors, Outer and CameraVisualNodes, and LoadXml reads it
 * back as a coroutine, one floor at a time.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using PritaDex.Utility;

using PritaDex.Tween;
using MinoLix.Main;
using MinoLix.UIMgr;
using MinoLix.Adjuster;
using MinoLix.DataMgr;
using MinoLix.Network;
using MinoLix.ResManager;
using MinoLix.Tool;
using MinoLix.Net;
using MinoLix.NetOperator;
using MinoLix.DropCeilings;
using MinoLix.WebPage;
using MinoLix.Game.Main;
using MinoLix.DatabaseTableObj;
using MinoLix.TileSpace;
using MinoLix.Game.WinDoor;
using MinoLix.WallFace;
using MinoLix.RenderView;
using MinoLix.Framwork;
using MinoLix.Impl;

namespace MinoLix.Game.HouseManager
{
	/// <summary>
	/// Acts as a Sington singleton and as an IObserver; OnNotify near the end of the class is the
	/// entry point through which Object3D events change the floor lists held here.
	/// </summary>
	public class House : Sington<House>, IObserver
	{
		/// <summary>
		/// Plan metadata written to and read from the DocInfo node. ResetHouseInfo replaces it,
		/// SerializeInHouseInfo fills it, and UpdateHouseInfo recomputes its m_fArea before every
		/// save or copy.
		/// </summary>
		protected HouseInfo m_HouseInfo = new HouseInfo();
		/// <summary>
		/// Changed only through SetHouseId and cleared by ResetHouseInfo; SerializeInHouseInfo
		/// stores the file guid here when the current user reopens their own 3D plan without
		/// IsLocalOpen.
		/// </summary>
		protected string m_str3DGuid = "";
		
		/// <summary>
		/// All floors in creation order, including ones flagged deleted. Order matters because
		/// UpdateFloorStartHeight stacks each floor on the one before it, while GetFloorIndex
		/// counts only live entries.
		/// </summary>
		protected List<Floor> m_Floors = new List<Floor>();

		/// <summary>
		/// Staging lists filled by the AddTemp methods with owners cleared; UpdateOwner shifts
		/// their members by an offset and then empties the furniture and object-group lists.
		/// </summary>
		protected List<Furniture> m_OuterTempFurnitures = new List<Furniture>();
		protected List<CupboardItem> m_OuterCupboardItems = new List<CupboardItem>();
		/// <summary>
		/// Groups held outside any floor. They are written under Outer/Groups, destroyed in
		/// Destroy, returned by GetAllGroup ahead of each floor's groups, and re-placed onto floors
		/// by UpdateOwner.
		/// </summary>
		protected List<MinoLix.Game.Main.Group> m_OuterGroups = new List<MinoLix.Game.Main.Group>();
		protected List<ObjectGroup> m_OuterTempObjGroups = new List<ObjectGroup>();
		protected List<MinoLix.Game.Main.Group> m_OuterTempGroups = new List<MinoLix.Game.Main.Group>();

		/// <summary>
		/// Objects removed through ObjDeleteEvent. They stay alive so an ObjRecoverEvent can bring
		/// them back, and Destroy hands whatever is left here to SpawnManager.
		/// </summary>
		protected List<Object3D> m_DeletedObj3Ds = new List<Object3D>();
		/// <summary>
		/// The floor whose geometry Create builds and to which unplaced objects fall back. It is
		/// null after Destroy or DestroyExceptObject3D until CreateFloor, CopyFloor or loading sets
		/// it.
		/// </summary>
		protected Floor m_CurrentFloor;

		/// <summary>
		/// Unsaved-changes flag. IsDirty also reports true while the plan has no file guid,
		/// whatever this flag says.
		/// </summary>
		protected bool m_bDirty = false;
		/// <summary>
		/// Starts true so the first Create builds the geometry. Create clears it at its end;
		/// Destroy, DestroyExceptObject3D and MarkRecreate set it again.
		/// </summary>
		protected bool m_bRecreate = true;

		/// <summary>
		/// Instantiated once by InitBoundary and reused afterwards, then rescaled and re-centred on
		/// each Create.
		/// </summary>
		protected GameObject m_objBoundary;
		/// <summary>
		/// Added to both the width and the depth of the boundary box, so a 100 by 60 plan gets a
		/// 110 by 70 boundary.
		/// </summary>
		protected const float BOUNDARY_EXTENT = 10;

		/// <summary>
		/// GetDefaultFloorImagePath appends the floor index to this prefix, so index 2 yields
		/// Background_2 in the user cache directory.
		/// </summary>
		protected const string FLOOR_IMAGE_PREFIX = "Background_";
		protected const string FLOOR_TEMP_IMAGE_PREFIX = "Background_Temp";

		/// <summary>
		/// ShowHalfWall destroys any scene object with this name before adding a brush of the same
		/// name, and removes the brush again by this name.
		/// </summary>
		protected const string HALF_WALL_HOLE_NAME = "HalfWall";

		/// <summary>
		/// Visibility switches restored by ResetShowStatus: furniture shown, drop ceiling and
		/// DecLight hidden.
		/// </summary>
		private bool m_bIsShowFurniture = true;
		protected string m_strPackagePath = "";

		/// <summary>
		/// Material names that ForceCreateNew clears together through ClearDefaultMaterialInfo;
		/// this class only stores them and hands them out through the properties.
		/// </summary>
		private string m_strFloorMaterial;
		private string m_strCeilMaterial;
		private string m_strWallMaterial;
		private string m_strAreaMaterial;
		private string m_strDropCeilingMaterial;

		protected string m_strLoadingPath = "";//当前正在加载或保存的文件的路径
		private bool m_bIsLocalOpen = false;//本地打开的文件是否属于另存为或者从其他用户时的情况

		/// <summary>
		/// Exposed read-only through UnrealSun. It is created with the house and is not replaced by
		/// Destroy or ForceCreateNew.
		/// </summary>
		protected UnrealSun m_UnrealSun = new UnrealSun();
		private bool m_bIsShowDropCeiling = false;
		private bool m_bIsShowDecLight = false;

		private bool m_bMouse2DAdj = true;
		/// <summary>
		/// While true, LoadXml keeps existing 3D objects by calling DestroyExceptObject3D instead
		/// of Destroy; OnFinishReplaceModel sets it back to false.
		/// </summary>
		private bool m_bIsReplaceHouseModel = false;
		/// <summary>
		/// Metadata and floor bound captured before a model replacement. OnFinishReplaceModel
		/// copies the guid and author fields back from here and uses the bound to compute the
		/// offset for staged objects.
		/// </summary>
		private HouseInfo m_tempHouseInfo;
		private Rect m_tempRectBound;
		private bool m_bInitCamera = false;
		/// <summary>
		/// Camera data saved as one Json node per entry under CameraVisualNodes. Destroy clears it,
		/// and SerializeInCameraVisuals replaces it on load.
		/// </summary>
		protected List<CameraVisualStruct> m_cameraVisualDatas = new List<CameraVisualStruct>();
		/// <summary>
		/// Optional callback fired by ResetFloorHeight; nothing happens when no handler is
		/// attached.
		/// </summary>
		public CommonAction SetFloorHeightCall;
		/// <summary>
		/// When true, Create gathers brushes, drop ceilings and tile zones from every floor instead
		/// of only the current one.
		/// </summary>
		private bool m_IsShowAllFloor = false;
		/// <summary>
		/// Coroutines registered here so Destroy can stop them. Destroy skips null entries and does
		/// not empty the list.
		/// </summary>
		protected List<Coroutine> lstGroupCoroutine = new List<Coroutine>();
		public List<Coroutine> GroupCoroutine
		{
			get
			{
				return lstGroupCoroutine;
			}
			set
			{
				lstGroupCoroutine = value;
			}
		}
		public UnrealSun UnrealSun
		{
			get
			{
				return m_UnrealSun;
			}
		}

		public bool IsShowAllFloor
		{
			get
			{
				return m_IsShowAllFloor;
			}
			set
			{
				m_IsShowAllFloor = value;
			}
		}
		public bool InitCamera
		{
			get{ return m_bInitCamera;}
			set{ m_bInitCamera = value;}
		}

		public bool Mouse2DAdj
		{
			get{return m_bMouse2DAdj; }
			set{m_bMouse2DAdj = value;}
		}

		public bool ClearCanvas
		{
			get;set;
		}
		public Rect TempRectBound
		{
			get{ return m_tempRectBound;}
			set{ m_tempRectBound = value;}
		}
		public HouseInfo TempHouseInfo
		{
			get{ return m_tempHouseInfo;}
			set{ m_tempHouseInfo = value;}
		}
		public HouseInfo HouseInfos
		{
			get{ return m_HouseInfo;}
			set{ m_HouseInfo = value;}
		}
		public bool IsReplaceHouseModel
		{
			get{ return m_bIsReplaceHouseModel;}
			set{ m_bIsReplaceHouseModel = value;}
		}
		public bool IsShowFurniture
		{
			get{ return m_bIsShowFurniture;}
			set{m_bIsShowFurniture = value;}
		}
		public bool IsShowDropCeiling
		{
			get {return m_bIsShowDropCeiling;}
			set{ m_bIsShowDropCeiling = value;}
		}

		public bool IsShowDecLight
		{
			get {return m_bIsShowDecLight;}
			set{ m_bIsShowDecLight = value;}
		}
		public bool IsLocalOpen//本地打开的文件是否属于另存为或者从其他用户时的情况
		{
			get{return m_bIsLocalOpen;}
			set{m_bIsLocalOpen = value;}
		}
		public List<CameraVisualStruct> CameraVisualDatas
		{
			get{return m_cameraVisualDatas;}
			set{m_cameraVisualDatas = value;}
		}
		public string FloorMaterial
		{
			get{return m_strFloorMaterial;}
			set{m_strFloorMaterial = value;}			
		}
		public string CeilMaterial
		{
			get{return m_strCeilMaterial;}
			set{m_strCeilMaterial = value;}
		}
		public string WallMaterial
		{
			get{return m_strWallMaterial;}
			set{m_strWallMaterial = value;}
		}
		public string AreaMaterial
		{
			get{return m_strAreaMaterial;}
			set{m_strAreaMaterial = value;}
		}
		public string DropCeilingMaterial
		{
			get{return m_strDropCeilingMaterial;}
			set{m_strDropCeilingMaterial = value;}
		}

		public void ResetFloorHeight(float height)
		{
			if(SetFloorHeightCall != null)
			{
				SetFloorHeightCall(height);
			}
		}

		/// <summary>
		/// Restores the same values these three fields start with.
		/// </summary>
		public void ResetShowStatus()
		{
			m_bIsShowDecLight = false;
			m_bIsShowDropCeiling = false;
			m_bIsShowFurniture = true;
		}

		public string GetLoadingPath()//获取当前正在加载或保存的文件的路径
		{
			return m_strLoadingPath;
		}

		public void SetLoadingPath(string path)//设置当前正在加载或保存的文件的路径
		{
			m_strLoadingPath = path;
		}

		/// <summary>
		/// Coroutine that fills m_strInitHouseGuid. For a 2D plan with a pending open-house id in
		/// the auto-save view, that id is used and then reset so it applies only once. Otherwise a
		/// new 2D-type id is requested from the server.
		/// </summary>
		public IEnumerator InitHouseGuid()
		{	
			AutoSaveWebView saveView = UIController.Instance().GetView<AutoSaveWebView>();
			string strFileGuid = saveView.GetOpenHouseId();
			if(HouseType.e_2DType == GetHouseType() && !string.IsNullOrEmpty(strFileGuid))
			{
				m_HouseInfo.m_strInitHouseGuid = strFileGuid;
				saveView.ResetOpenHouseId();
				yield break;
			}

			GuidGetter getter = GuidGetter.CreateGuidAsync(HouseType.e_2DType);
			// Suspends the coroutine until the network request finishes.
			yield return new AsyncNetOp(getter);
			string strGuid = getter.GetServerGuid();
			// An empty result is only logged; the empty string is still stored below.
			if(string.IsNullOrEmpty(strGuid))
			{
				Debug.LogWarning("[PostImageUploaded] Can not get server guid.");
			}

			m_HouseInfo.m_strInitHouseGuid = strGuid;
		}

		/// <summary>
		/// Same flow as InitHouseGuid for 3D plans. It writes m_strInitPlanGuid and requests a
		/// 3D-type id when no pending id applies.
		/// </summary>
		public IEnumerator InitPlanGuid()
		{
			AutoSaveWebView saveView = UIController.Instance().GetView<AutoSaveWebView>();
			string strFileGuid = saveView.GetOpenHouseId();
			if(HouseType.e_3DType == GetHouseType() && !string.IsNullOrEmpty(strFileGuid))
			{
				m_HouseInfo.m_strInitPlanGuid = strFileGuid;
				saveView.ResetOpenHouseId();
				yield break;
			}

			GuidGetter getter = GuidGetter.CreateGuidAsync(HouseType.e_3DType);
			yield return new AsyncNetOp(getter);
			string strGuid = getter.GetServerGuid();
			if(string.IsNullOrEmpty(strGuid))
			{
				Debug.LogWarning("[PostImageUploaded] Can not get server guid.");
			}

			m_HouseInfo.m_strInitPlanGuid = strGuid;
		}
		/// <summary>
		/// Refreshes the summed floor area before copying, so the copy's m_fArea matches the
		/// current floors.
		/// </summary>
		public HouseInfo GetHouseInfoCopy()
		{
			UpdateHouseInfo();
			return new HouseInfo(m_HouseInfo);
		}
		public HouseType GetHouseType()
		{
			return m_HouseInfo.m_eHouseType;
		}
		public string GetHouseFileGuid()
		{
			return m_HouseInfo.m_strFileGuid;
		}
		public string GetHouseName()
		{
			return m_HouseInfo.m_strName;
		}
		/// <summary>
		/// Copies the fields into the existing HouseInfo object instead of replacing the reference.
		/// Pass bDirty as false when the change should not set the unsaved flag.
		/// </summary>
		public void SetHouseInfo(HouseInfo info, bool bDirty = true)
		{
			m_HouseInfo.Copy(info);
			if(bDirty)
			{
				MarkDirty(true);
			}
		}

		public void SetHouseId(string strGuid)
		{
			m_str3DGuid = strGuid;
		}

		public string GetHouseId()
		{
			return m_str3DGuid;
		}

		/// <summary>
		/// Appends a new floor at the top of the stack, recomputes every start height so it sits
		/// above the previous floor, and makes it current.
		/// </summary>
		public Floor CreateFloor()
		{
			Floor floor = new Floor();
			m_Floors.Add(floor);
			UpdateFloorStartHeight();

			m_CurrentFloor = floor;
			return m_CurrentFloor;
		}

		/// <summary>
		/// Builds the new floor from the source floor's OpLayer only and adds it like CreateFloor:
		/// at the end of the list, stacked on top, and current.
		/// </summary>
		public Floor CopyFloor(Floor floor)
		{
			Floor newFloor = new Floor(floor.OpLayer);
			m_Floors.Add(newFloor);
			UpdateFloorStartHeight();
			m_CurrentFloor = newFloor;
			return m_CurrentFloor;
		}

		/// <summary>
		/// Marks the highest live floor deleted, but only while at least one other live floor
		/// remains, so the last floor is never removed. Example: with floors [A, B deleted, C] and
		/// C current, the scan picks C then A; C is deleted and A becomes current. The current
		/// floor is returned either way.
		/// </summary>
		public Floor DeleteFloor()
		{
			Floor firstFloor = null;
			Floor secondFloor = null;

			// Walks from the end so firstFloor is the highest live floor and secondFloor the live
			// one below it; the loop stops as soon as both are found.
			for(int i = m_Floors.Count - 1; i > -1; i--)
			{
				// we cannot delete a floor which is already in Delete state
				if(!m_Floors[i].IsDeleted())
				{
					if(firstFloor == null)
					{
						firstFloor = m_Floors[i];
					}
					else if(secondFloor == null)
					{
						secondFloor = m_Floors[i];
					}
				}

				if(firstFloor != null && secondFloor != null)
				{
					break;
				}
			}

			if(firstFloor != null && secondFloor != null)
			{
				// Deleting a floor is a real change, so the plan is marked dirty.
				m_bDirty = true;
				firstFloor.DeleteMe();
				// The current floor changes only when it is the one just deleted.
				if(firstFloor == m_CurrentFloor)
				{
					m_CurrentFloor = secondFloor;
				}
			}

			return m_CurrentFloor;
		}

		/// <summary>
		/// Counts live floors only; m_Floors.Count also includes deleted ones.
		/// </summary>
		public int GetFloorCount()
		{
			int nCount = 0;
			for(int i = 0; i < m_Floors.Count; i++)
			{
				if(!m_Floors[i].IsDeleted())
				{
					nCount++;
				}
			}

			return nCount;
		}

		/// <summary>
		/// Returns the internal list itself, deleted floors included, so changes made to it by
		/// callers change the house.
		/// </summary>
		public List<Floor> GetFloors()
		{
			return m_Floors;
		}

		public List<Floor> GetValidFloors()
		{
			List<Floor> lstNotDeletedFloors = new List<Floor>();
			for(int i = 0; i < m_Floors.Count; i++)
			{
				if(!m_Floors[i].IsDeleted())
				{
					lstNotDeletedFloors.Add(m_Floors[i]);
				}
			}

			return lstNotDeletedFloors;
		}

		/// <summary>
		/// Ignores floors that are not in this house or are already deleted; otherwise it switches
		/// and lets the floor refresh its data.
		/// </summary>
		public void SwitchFloor(Floor floor)
		{
			if(m_Floors.Contains(floor) == true && !floor.IsDeleted())
			{
				m_CurrentFloor = floor;
				m_CurrentFloor.UpdateFloorData();
			}
		}

		public Floor GetCurrentFloor()
		{
			return m_CurrentFloor;
		}

		/// <summary>
		/// Position among live floors only. Example: in [A, B deleted, C], C has index 1; a
		/// deleted, foreign or null floor gives -1.
		/// </summary>
		public int GetFloorIndex(Floor floor)
		{
			List<Floor> validFloors = m_Floors.Where(item => item != null && !item.IsDeleted()).ToList();

			return validFloors.FindIndex(test => test == floor);
		}

		public int GetCurrentFloorIndex()
		{
			Floor curFloor = GetCurrentFloor();
			return GetFloorIndex(curFloor);
		}

        /// <summary>
        /// Per-floor image path in the user cache directory; index 0 gives Background_0.
        /// </summary>
        public static string GetDefaultFloorImagePath(int nFloorIndex)
        {
	        return Path.Combine(UserHelper.Instance().GetCacheDirectory(), string.Format("{0}{1}", FLOOR_IMAGE_PREFIX, nFloorIndex));
        }
			
		/// <summary>
		/// One shared temporary image path, not numbered per floor.
		/// </summary>
		public static string GetTempFloorImagePath()
		{
			return Path.Combine(UserHelper.Instance().GetCacheDirectory(), FLOOR_TEMP_IMAGE_PREFIX);
		}

		/// <summary>
		/// Adds the furniture at most once and clears its owner; UpdateOwner later moves it and
		/// empties this list.
		/// </summary>
		public void AddTempFurniture(Furniture fur)
		{
			StaticFuncs.ListAddUnique(ref m_OuterTempFurnitures, fur);
			fur.SetOwner(null);
		}

		public void AddTempObjGroup(ObjectGroup objgrp)
		{
			StaticFuncs.ListAddUnique(ref m_OuterTempObjGroups, objgrp);
			objgrp.SetOwner(null);
		}

		public void AddTempGroup(MinoLix.Game.Main.Group grp)
		{
			StaticFuncs.ListAddUnique(ref m_OuterTempGroups, grp);
			grp.SetOwner(null);
		}

		/// <summary>
		/// Moves staged objects by offset. Furniture and object groups shift by offset plus
		/// (tempDis, 0, 0), take IsNotify as their notify flag, and their lists are then cleared.
		/// Outer groups shift by offset plus (-50, 0, 0) and go through AddOuterGroup, which picks
		/// a floor and room from the new position; m_OuterGroups itself is not emptied here.
		/// </summary>
		public void UpdateOwner(Vector3 offset , bool IsNotify , float tempDis = 0 )
		{
			Vector3 vNewPos = Vector3.zero;
			Vector3 vOffsetX = new Vector3(tempDis,0,0);
			for(int i = m_OuterTempFurnitures.Count - 1; i >= 0; --i)
			{
				vNewPos = m_OuterTempFurnitures[i].GetPosition() + offset +vOffsetX;

				// The flag is set before SetPosition so it is already in place when the move
				// happens.
				m_OuterTempFurnitures[i].IsNotifyAction = IsNotify;
				m_OuterTempFurnitures[i].SetPosition(vNewPos);
			}

			m_OuterTempFurnitures.Clear();

			for(int i = m_OuterGroups.Count - 1; i >= 0; --i)
			{
				Vector3 vOffsetX1 = new Vector3(-50,0,0);
				vNewPos = m_OuterGroups[i].GetPosition() + offset +vOffsetX1;
				m_OuterGroups[i].SetPosition(vNewPos);

				// Ownership is decided after the move, so the room lookup uses the new position.
				AddOuterGroup(m_OuterGroups[i]);
			}

			for(int i = m_OuterTempObjGroups.Count - 1; i >= 0; --i)
			{
				vNewPos = m_OuterTempObjGroups[i].GetPosition() + offset+vOffsetX;
				
				m_OuterTempObjGroups[i].IsNotifyAction = IsNotify;
				m_OuterTempObjGroups[i].SetPosition(vNewPos);
			}

			m_OuterTempObjGroups.Clear();
		}

		/// <summary>
		/// Tears down what the plan holds: the house CSG models, registered coroutines, outer
		/// groups and cupboard items, the deleted backlog, and every floor through ForceDestroy.
		/// The plan is left dirty and flagged for recreation, so the next Create rebuilds geometry.
		/// Camera visuals are cleared but m_HouseInfo is kept; ForceCreateNew and LoadXml reset it
		/// separately.
		/// </summary>
		public void Destroy(bool bImmediately)
		{
			Debug.Log("House Destroy");
			CsgModelFactory.Get("HouseBsp").DestroyObject(bImmediately);
            CsgModelFactory.Get("HouseBspTowall").DestroyObject(bImmediately);

			foreach(Coroutine cr in GroupCoroutine)
			{
				if(cr != null)
				{
					SystemManager.Instance().StopCoroutine(cr);
				}
			}

			for(int i = 0; i < m_OuterGroups.Count; i++)
			{
				Sington<SpawnManager>.Instance().Destroy(m_OuterGroups[i]);
			}
			m_OuterGroups.Clear();

			for(int i = 0; i < m_OuterCupboardItems.Count; i++)
			{
				Sington<SpawnManager>.Instance().Destroy(m_OuterCupboardItems[i]);
			}
			m_OuterCupboardItems.Clear();

			// Objects still waiting in the deleted backlog can no longer be recovered once the
			// house is destroyed, so they are released here and the list is cleared below.
			for(int i = 0; i < m_DeletedObj3Ds.Count; i++)
			{
				Sington<SpawnManager>.Instance().Destroy(m_DeletedObj3Ds[i]);
			}

			// m_CurrentFloor stays null from here until a floor is created or loaded, so
			// GetCurrentFloor callers in between receive null.
			m_CurrentFloor = null;
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_Floors[i].ForceDestroy();
			}
			m_Floors.Clear();

			m_DeletedObj3Ds.Clear();

			m_cameraVisualDatas.Clear();

			m_bDirty = true;
			m_bRecreate = true;

			// Lets Unity free assets that no scene object references any more after the teardown.
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Order matters: Destroy empties m_Floors, CreateFloor adds one fresh floor that becomes
		/// current, and ResetHouseInfo then gives the new plan fresh metadata.
		/// </summary>
		public void ForceCreateNew()
		{
			Destroy(true);
			CreateFloor();
			ResetHouseInfo();

			ClearDefaultMaterialInfo();
		}

		/// <summary>
		/// Starts a plan owned by the current user: file and house author are the user's uid,
		/// creation time is now, and the city is the user's default. The stored 3D id is cleared as
		/// well.
		/// </summary>
		public void ResetHouseInfo()
		{
			m_HouseInfo = new HouseInfo();
			m_str3DGuid = "";
			m_HouseInfo.m_strFileAuthor = UserHelper.Instance().GetUid().ToString();
			m_HouseInfo.m_strHouseAuthor = m_HouseInfo.m_strFileAuthor;
			m_HouseInfo.m_strCreateTime = StaticFuncs.GetFullTimeString();
			m_HouseInfo.m_strCity = UserHelper.Instance().GetDefaultCity();
		}

		/// <summary>
		/// Stacks the floors: each one starts at the previous floor's start plus its height plus
		/// two LAYER_THICKNESS. With thickness t, a floor at 0 with height 280 puts the next floor
		/// at 280 + 2t. Floor 0's start height is never changed here, and deleted floors still take
		/// part in the chain.
		/// </summary>
		public void UpdateFloorStartHeight()
		{
			for(int i = 1; i < m_Floors.Count; ++i)
			{
				Floor frontFloor = m_Floors[i - 1];
				m_Floors[i].SetStartHeight(frontFloor.GetStartHeight() + frontFloor.GetHeight() + 2 * DefaultProperty.LAYER_THICKNESS);
			}
		}

		public void MarkDirty(bool bDirty = true)
		{
			m_bDirty = bDirty;
		}

		public void MarkRecreate()
		{
			m_bRecreate = true;
		}

		/// <summary>
		/// A plan without a file guid counts as dirty even after MarkDirty(false), as happens right
		/// after another user's plan is loaded.
		/// </summary>
		public bool IsDirty()
		{
			return m_bDirty || string.IsNullOrEmpty(m_HouseInfo.m_strFileGuid);
		}

		public bool IsWillRecreate()
		{
			return m_bRecreate;
		}

		/// <summary>
		/// Rebuilds the 3D house only when m_bRecreate is set. It clears the three CSG models and
		/// all ceilings, gathers brush data from the current floor, or from all floors when
		/// IsShowAllFloor is set, and feeds it to HouseBsp and HouseBspToWall. It then adds cover
		/// brushes from the current floor and refreshes drop ceilings, tile zones, line markers and
		/// the boundary, with the waiting view pushed for the whole rebuild.
		/// </summary>
		public void Create()
		{
			if(!m_bRecreate)
			{
				return;
			}
			Sington<WaitingViewMgr>.Instance().PushWaitingStack();
			CsgModelFactory.Get("HouseBsp").DestroyObject(true);
            CsgModelFactory.Get("HouseBspToWall").DestroyObject(true);
            CsgModelFactory.Get("CoverBsp").DestroyObject(true);
            Sington<CeilingManager>.Instance().DestroyAll();

            // Room brushes and wall brushes are kept in separate lists because they go into
            // separate CSG models.
            List<BrushData> lstDatas = new List<BrushData>();
            List<BrushData> lstDatasToWall = new List<BrushData>();
			//Add Hole
			for(int i = 0; i < m_Floors.Count; i++)
			{
				if(m_Floors[i] == m_CurrentFloor || m_IsShowAllFloor)
				{
					List<BrushData> lstData = m_Floors[i].GetBrushDatas();
					lstDatas.AddRange(lstData);
					List<BrushData> lstDataToWall = m_Floors[i].GetWallBrushDatas();
					lstDatasToWall.AddRange(lstDataToWall);
				}
			}

			//Add Windoor
			for( int i = 0; i < m_Floors.Count; i++)
			{
				if(m_Floors[i] == m_CurrentFloor || m_IsShowAllFloor)
				{
					// Floors refresh their own brushes after the brush lists are gathered and
					// before those lists reach the CSG models.
					m_Floors[i].UpdateBrushes(null, false);
				}
			}

			// Null entries returned by the floors are skipped.
			for (int i = 0; i < lstDatas.Count; ++i)   
			{
				BrushData data = lstDatas[i];
				if(data!= null)
					CsgModelFactory.Get("HouseBsp").AddBrush(data);
			}

			for (int i = 0; i < lstDatasToWall.Count; ++i)
			{
				BrushData data = lstDatasToWall[i];
				if (data != null)
					CsgModelFactory.Get("HouseBspToWall").AddBrush(data);
			}

			// Each model rebuilds once, after all of its brushes are added.
			CsgModelFactory.Get("HouseBsp").UpdateBrushes(true);
            CsgModelFactory.Get("HouseBspToWall").UpdateBrushes(true);
 
			// Covers come from the current floor only, even in all-floors mode, so this block
			// needs m_CurrentFloor set whenever floors exist.
			if(m_Floors.Count > 0)
			{
				List<BrushData> lstCoverData = m_CurrentFloor.GetCoverData();
				if(lstCoverData.Count > 0)
				{
					for(int i = 0; i < lstCoverData.Count; i++)
					{
						CsgModelFactory.Get("CoverBsp").AddBrush(lstCoverData[i]);
					}
					CsgModelFactory.Get("CoverBsp").UpdateBrushes(true);
				}
			}

			// Drop-ceiling brushes and tile-zone objects are refreshed after the CSG models have
			// been rebuilt.
			for(int i = 0; i < m_Floors.Count; i++)
			{
				if(m_Floors[i] == m_CurrentFloor || m_IsShowAllFloor)
				{
					List<Room> rooms = m_Floors[i].GetRooms();

					for(int ix = 0; ix < rooms.Count; ix++)
					{
						List<DropCeiling> drops = rooms[ix].GetDropCeils();
						for(int iy = 0; iy < drops.Count; iy++)
						{
							drops[iy].UpdateBrush();
						}
					}
				}
			}

			for(int i = 0; i < m_Floors.Count; i++)
			{
				if(m_Floors[i] == m_CurrentFloor || m_IsShowAllFloor)
				{
					List<Room> rooms = m_Floors[i].GetRooms();
					for(int ix = 0; ix < rooms.Count; ix++)
					{
						List<Area> areas = rooms[ix].GetAllArea();
						for(int iy = 0; iy < areas.Count; iy++)
						{
							// Only areas that have a tile zone have tile objects to rebuild.
							if(areas[iy] != null && areas[iy].TileZone != null)
							{
								areas[iy].RebuildTileZoneObj();
							}
						}
					}
				}
			}

			// Skirting and ceiling lines are only flagged here; their operations rebuild them
			// later.
			Sington<SkirtingLineOperation>.Instance().MarkDirty();
            Sington<CeilingLineOperation>.Instance().MarkDirty();

            InitBoundary();

			Sington<WaitingViewMgr>.Instance().PopWaitingStack();

			// Cleared last, so a Create that throws part way leaves the flag set and the next call
			// runs the rebuild again.
			m_bRecreate = false;
		}

		/// <summary>
		/// Loads the boundary prefab on first use, then scales and centres it on the union of every
		/// floor's bound, deleted floors included, padded by BOUNDARY_EXTENT. Example: when the
		/// floor bounds lie inside the starting values, bounds (0,0)-(10,8) and (2,-1)-(12,6) give
		/// (0,-1)-(12,8), a scale of (22, 1, 19) and a centre of (6, 3.5) in plan coordinates.
		/// </summary>
		private void InitBoundary()
		{
			// InitBoundary
			if(null == m_objBoundary)
			{
				m_objBoundary = GameObject.Instantiate(Resources.Load<GameObject>(DefaultProperty.HOUSE_BOUNDARY_PATH));
			}
			
			if(m_objBoundary != null)
			{
				// vMin starts at the negation of CGMath.INVALID_VECTOR2 and vMax at the vector
				// itself; each floor bound then updates them through Min and Max.
				Vector2 vMin = new Vector2(0,0) - CGMath.INVALID_VECTOR2, vMax = CGMath.INVALID_VECTOR2;
				for(int i = 0; i < m_Floors.Count; i++)
				{
					Rect bound = m_Floors[i].GetBound();
					vMin.x = Mathf.Min(bound.min.x, vMin.x);
					vMin.y = Mathf.Min(bound.min.y, vMin.y);
					vMax.x = Mathf.Max(bound.max.x, vMax.x);
					vMax.y = Mathf.Max(bound.max.y, vMax.y);
				}
				
				Vector3 vScale = new Vector3(Mathf.Abs(vMax.x -  vMin.x) + BOUNDARY_EXTENT, 1, Mathf.Abs(vMax.y -  vMin.y) + BOUNDARY_EXTENT);
				m_objBoundary.transform.localScale = vScale;
				
				Vector2 vPos = (vMin + vMax) * 0.5f;
				m_objBoundary.transform.localPosition = CGMath.Vector2ToVector3(vPos);
				
				m_objBoundary.SetActive(true);
			}
			else
			{
				Debug.LogWarning("[House.InitBoundary] House boundary is not found!");
			}
		}

		public void RemoveUnusedFaces()
		{
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_Floors[i].RemoveUnusedFaces();
			}
		}

		/// <summary>
		/// Writes the whole plan into an empty XmlDocument: a declaration, a Root element with
		/// DocInfo metadata, the default properties, one Floor element per live floor, the
		/// Outer/Groups section and the camera visual nodes. The document must be empty, because an
		/// XmlDocument accepts only one root element and this method appends its own.
		/// </summary>
		public void SerializeOut(XmlDocument doc, XmlNode parent)
		{
			//Create declaration after head
			XmlNode root = doc.CreateXmlDeclaration("1.0", "utf-8", "");
			doc.AppendChild(root);
			//Create root Node
			root = doc.CreateNode(XmlNodeType.Element, "Root", null);
			doc.AppendChild(root);
			//Create DocInfo
			XmlNode nodeDocInfo = doc.CreateNode(XmlNodeType.Element, "DocInfo", null);
			root.AppendChild(nodeDocInfo);
			
			//Insert user data
			UpdateHouseInfo();
			XmlWrapper.CreateNode(doc, nodeDocInfo, "Version", m_HouseInfo.m_strVersion);
			// The plan type is stored as its enum's integer value; SerializeInHouseInfo reads it
			// back with int.Parse.
			XmlWrapper.CreateNode(doc, nodeDocInfo, "Type", ((int)m_HouseInfo.m_eHouseType).ToString());

			XmlWrapper.CreateNode(doc, nodeDocInfo, "Name", m_HouseInfo.m_strName);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "Describe", m_HouseInfo.m_strDesc);

			XmlWrapper.CreateNode(doc, nodeDocInfo, "Province", m_HouseInfo.m_strProvince);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "City", m_HouseInfo.m_strCity);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "CityArea", m_HouseInfo.m_strCityArea);
			
			XmlWrapper.CreateNode(doc, nodeDocInfo, "ProvinceId", m_HouseInfo.m_strProvinceId);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "CityId", m_HouseInfo.m_strCityId);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "CityAreaId", m_HouseInfo.m_strCityAreaId);
			
			XmlWrapper.CreateNode(doc, nodeDocInfo, "Community", m_HouseInfo.m_strCommunity);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "FlatBuilding", m_HouseInfo.m_strLoupan);

			// Written with three decimals, so an area of 85.5 is saved as 85.500.
			XmlWrapper.CreateNode(doc, nodeDocInfo, "Area", m_HouseInfo.m_fArea.ToString("f3"));
			
			XmlWrapper.CreateNode(doc, nodeDocInfo, "FileGuid", m_HouseInfo.m_strFileGuid);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "HouseGuid", m_HouseInfo.m_strHouseGuid);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "FromGuid", m_HouseInfo.m_strFromGuid);
			
			XmlWrapper.CreateNode(doc, nodeDocInfo, "FileAuthor", m_HouseInfo.m_strFileAuthor);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "HouseAuthor", m_HouseInfo.m_strHouseAuthor);
			
			XmlWrapper.CreateNode(doc, nodeDocInfo, "CreateTime", m_HouseInfo.m_strCreateTime);
			XmlWrapper.CreateNode(doc, nodeDocInfo, "ModifyTime", m_HouseInfo.m_strModifyTime);
			
			XmlWrapper.CreateNode(doc, nodeDocInfo, "HallCount", m_HouseInfo.m_nHallCount.ToString());
			XmlWrapper.CreateNode(doc, nodeDocInfo, "BathRoomCount", m_HouseInfo.m_nBathRoomCount.ToString());
			XmlWrapper.CreateNode(doc, nodeDocInfo, "RoomCount", m_HouseInfo.m_nRoomCount.ToString());
			XmlWrapper.CreateNode(doc, nodeDocInfo, "OutDoorType", m_HouseInfo.m_OutDoorData.Type.ToString());
			XmlWrapper.CreateColorNode(doc, nodeDocInfo, "Wall2DColor", m_HouseInfo.m_cWall2DColor);

			DefaultProperty.SerializeOut(doc, root);

			XmlNode nodeFloors = doc.CreateNode(XmlNodeType.Element, "Floors", null);
			root.AppendChild(nodeFloors);
			for(int i = 0, nLen = m_Floors.Count; i < nLen; ++i)
			{
				// Deleted floors are left out, so a reloaded plan contains only live floors.
				if(!m_Floors[i].IsDeleted())
				{
					XmlNode nodeFloor = doc.CreateNode(XmlNodeType.Element, "Floor", null);
					nodeFloors.AppendChild(nodeFloor);
					
					m_Floors[i].SerializeOut(doc, nodeFloor);
				}
			}

			//Create Outer
			XmlNode nodeOuter = XmlWrapper.CreateSubNode(doc, root, "Outer");
			//Group
			XmlNode nodeGroups = XmlWrapper.CreateSubNode(doc, nodeOuter, "Groups");
			for(int i = 0, nLen = m_OuterGroups.Count; i < nLen; i++)
			{
				// Deleted outer groups are left out of the file in the same way.
				if(!m_OuterGroups[i].IsDeleted())
				{
					XmlNode nodeGroup = XmlWrapper.CreateSubNode(doc, nodeGroups, "Group");
					m_OuterGroups[i].SerializeOut(doc, nodeGroup);
				}
			}

			// Create Camera Visual Data

			XmlNode nodeCameraVisuals = doc.CreateNode(XmlNodeType.Element, "CameraVisualNodes", null);
			root.AppendChild(nodeCameraVisuals);

			SerializeOutCameraVisuals( doc , nodeCameraVisuals );
		}

		/// <summary>
		/// Reads the document in dependency order: metadata first, because SerializeInOuterObject3D
		/// checks the plan type and version; floors next, waiting on each floor's coroutine; then
		/// outer objects, which attach to the current floor; and camera visuals last. A document
		/// without a Root element throws.
		/// </summary>
		protected IEnumerator SerializeIn(XmlDocument doc, XmlElement parent)
		{
			// Cleared before any floor starts reading, so model loading begins from an empty
			// process.
			Sington<InitModelProcess>.Instance().Clear();
			XmlNode rootNode = doc.SelectSingleNode("Root");
			if(rootNode != null)
			{
				SerializeInHouseInfo(rootNode);

				m_Floors.Clear();
				yield return SerializeInFloors(doc, rootNode);
				SerializeInOuterObject3D(doc, rootNode);

				SerializeInCameraVisuals( rootNode );
			}
			else
			{
				throw new System.Exception("Invaild Root Node !");
			}
		}

		/// <summary>
		/// Replaces the camera list with the Json nodes found. Any exception while reading is
		/// swallowed and reported only as false, and entries added before the failure stay in the
		/// list.
		/// </summary>
		protected bool SerializeInCameraVisuals( XmlNode rootNode )
		{
			try
			{
				m_cameraVisualDatas = new List<CameraVisualStruct>();

				XmlNode nodeCameraVisuals = rootNode.SelectSingleNode("CameraVisualNodes");

				if( nodeCameraVisuals != null )
				{
					XmlNodeList nodeJsons = nodeCameraVisuals.SelectNodes("Json");
					for(int i = 0, nCountJ = nodeJsons.Count; i < nCountJ; ++i)
					{
						XmlNode nodeJson = nodeJsons[i];

						CameraVisualStruct newCameraVisuals = new CameraVisualStruct();

						string strJson = nodeJson.InnerText;
						newCameraVisuals.SerializeIn( strJson );

						m_cameraVisualDatas.Add( newCameraVisuals );
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Writes one Json element per entry; an empty or null list writes nothing and still
		/// reports success.
		/// </summary>
		protected bool SerializeOutCameraVisuals( XmlDocument doc , XmlNode parent )
		{
			if( m_cameraVisualDatas == null || m_cameraVisualDatas.Count == 0 )
			{
				return true;
			}

			for( int i = 0 ; i < m_cameraVisualDatas.Count ; ++i )
			{
				XmlWrapper.CreateNode( doc , parent , "Json" , m_cameraVisualDatas[ i ].SerializeOut() );
			}

			return true;
		}

		/// <summary>
		/// Rebuilds m_Floors from the Floor nodes in document order. Each new floor is made current
		/// and appended, and start heights are recomputed before its content is read, so floor n
		/// starts above floor n-1 as it has already been loaded. After all floors, the first one
		/// becomes current. Zero Floor nodes throw.
		/// </summary>
		protected IEnumerator SerializeInFloors(XmlDocument doc, XmlNode rootNode)
		{
            XmlNodeList lstNodesFloor = rootNode.SelectSingleNode("Floors").SelectNodes("Floor");
			
			if(lstNodesFloor == null || lstNodesFloor.Count == 0)
			{
				throw new System.Exception("Invalid Floor Node");
			}

			m_Floors.Clear();
			foreach(XmlNode node in lstNodesFloor)
			{
				Floor floor = new Floor();
				m_CurrentFloor = floor;
				m_Floors.Add(floor);
				UpdateFloorStartHeight();
				yield return floor.SerializeInCoroutine(doc, node);
			}

			if(m_Floors.Count > 0)
			{
				m_CurrentFloor = m_Floors[0];
			}
		}

		/// <summary>
		/// Copies each DocInfo field into m_HouseInfo, then decides ownership. Type and Area go
		/// through int.Parse and float.Parse and throw when missing or malformed. Empty hall and
		/// bathroom counts become 0, while an empty room count leaves the existing value.
		/// </summary>
		protected void SerializeInHouseInfo(XmlNode rootNode)
		{
            XmlNode nodeDocInfo = rootNode.SelectSingleNode("DocInfo");
            string strType = XmlWrapper.GetNodeValue(nodeDocInfo, "Type");
            string strArea = XmlWrapper.GetNodeValue(nodeDocInfo, "Area");

            m_HouseInfo.m_eHouseType = (HouseType)int.Parse(strType);
            m_HouseInfo.m_strVersion = XmlWrapper.GetNodeValue(nodeDocInfo, "Version");
            m_HouseInfo.m_strName = XmlWrapper.GetNodeValue(nodeDocInfo, "Name");
            m_HouseInfo.m_strDesc = XmlWrapper.GetNodeValue(nodeDocInfo, "Describe");
            m_HouseInfo.m_strProvince = XmlWrapper.GetNodeValue(nodeDocInfo, "Province");
            m_HouseInfo.m_strCity = XmlWrapper.GetNodeValue(nodeDocInfo, "City");
            m_HouseInfo.m_strCityArea = XmlWrapper.GetNodeValue(nodeDocInfo, "CityArea");
            m_HouseInfo.m_strProvinceId = XmlWrapper.GetNodeValue(nodeDocInfo, "ProvinceId");
            m_HouseInfo.m_strCityId = XmlWrapper.GetNodeValue(nodeDocInfo, "CityId");
            m_HouseInfo.m_strCityAreaId = XmlWrapper.GetNodeValue(nodeDocInfo, "CityAreaId");
            m_HouseInfo.m_strCommunity = XmlWrapper.GetNodeValue(nodeDocInfo, "Community");
            m_HouseInfo.m_strLoupan = XmlWrapper.GetNodeValue(nodeDocInfo,"FlatBuilding");
            m_HouseInfo.m_fArea = float.Parse(strArea);
            m_HouseInfo.m_strFileGuid = XmlWrapper.GetNodeValue(nodeDocInfo, "FileGuid");
            m_HouseInfo.m_strHouseGuid = XmlWrapper.GetNodeValue(nodeDocInfo, "HouseGuid");
            m_HouseInfo.m_strFromGuid = XmlWrapper.GetNodeValue(nodeDocInfo, "FromGuid");
            m_HouseInfo.m_strFileAuthor = XmlWrapper.GetNodeValue(nodeDocInfo,"FileAuthor");
            m_HouseInfo.m_strHouseAuthor = XmlWrapper.GetNodeValue(nodeDocInfo, "HouseAuthor");
            m_HouseInfo.m_strCreateTime = XmlWrapper.GetNodeValue(nodeDocInfo, "CreateTime");
            m_HouseInfo.m_strModifyTime = XmlWrapper.GetNodeValue(nodeDocInfo, "ModifyTime");
            Debug.LogFormat("Load House Name = {0} , FileGuid = {1} , HouseGuid = {2} , FromGuid = {3}",m_HouseInfo.m_strName,m_HouseInfo.m_strFileGuid, m_HouseInfo.m_strHouseGuid,m_HouseInfo.m_strFromGuid);
			// Only Day, Night and Hide are recognised; any other text leaves the outdoor type
			// unchanged.
			string outDoorType = XmlWrapper.GetNodeValue(nodeDocInfo, "OutDoorType");
			InitOutDoorType(outDoorType);

			string strRoomCount = XmlWrapper.GetNodeValue(nodeDocInfo, "RoomCount");
			string strHallCount = XmlWrapper.GetNodeValue(nodeDocInfo, "HallCount");
			string strBathCount = XmlWrapper.GetNodeValue(nodeDocInfo, "BathRoomCount");
			Color32 color;
			// Wall2DColor is optional; the existing colour stays when it cannot be read.
			if(XmlWrapper.GetColor(nodeDocInfo, "Wall2DColor", out color))
			{
			    m_HouseInfo.m_cWall2DColor = color;
			}
      if (!string.IsNullOrEmpty(strRoomCount))
				m_HouseInfo.m_nRoomCount = int.Parse(strRoomCount);
			if (string.IsNullOrEmpty(strHallCount))
				m_HouseInfo.m_nHallCount = 0;  
			else
				m_HouseInfo.m_nHallCount = int.Parse(strHallCount);
			if (string.IsNullOrEmpty(strBathCount))
				m_HouseInfo.m_nBathRoomCount = 0;
			else
				m_HouseInfo.m_nBathRoomCount = int.Parse(strBathCount);

			// An empty city falls back to the user's default city.
			if(string.IsNullOrEmpty(m_HouseInfo.m_strCity))
			{
				m_HouseInfo.m_strCity = UserHelper.Instance().GetDefaultCity();
			}
		    string strUID = UserHelper.Instance().GetUid().ToString();
            // A file written by another user becomes a new copy: its file guid moves into
            // FromGuid, the file guid is emptied so IsDirty reports true, and the current user
            // becomes file author. For a 2D plan the house guid is also cleared and the house
            // author reset. MarkDirty(false) only clears the flag.
            if(strUID != m_HouseInfo.m_strFileAuthor)
            {
                m_HouseInfo.m_strFromGuid = m_HouseInfo.m_strFileGuid;
                m_HouseInfo.m_strFileGuid = "";

                m_HouseInfo.m_strFileAuthor = strUID;
                if (m_HouseInfo.m_eHouseType == HouseType.e_2DType)
                {
                    m_HouseInfo.m_strHouseGuid = "";
                    m_HouseInfo.m_strHouseAuthor = m_HouseInfo.m_strFileAuthor;
                }

				IsLocalOpen = false;

                MarkDirty(false);
            }
			else
			{
				// For the user's own 3D plan, IsLocalOpen chooses between the same copy treatment
				// and keeping the file guid as the house id through SetHouseId; IsLocalOpen is
				// reset afterwards either way. The user's own 2D plan keeps every field as read.
				if(m_HouseInfo.m_eHouseType == HouseType.e_3DType)
				{
					if (IsLocalOpen)
					{
						m_HouseInfo.m_strFromGuid = m_HouseInfo.m_strFileGuid;
						m_HouseInfo.m_strFileGuid = "";

						m_HouseInfo.m_strFileAuthor = strUID;
						if (m_HouseInfo.m_eHouseType == HouseType.e_2DType)
						{
							m_HouseInfo.m_strHouseGuid = "";
							m_HouseInfo.m_strHouseAuthor = m_HouseInfo.m_strFileAuthor;
						}

						MarkDirty(false);
					}
					else
					{
						SetHouseId(m_HouseInfo.m_strFileGuid);
					}
						
					IsLocalOpen = false;
                }
			}
        }

		/// <summary>
		/// Outer objects are read only for 3D plans. Groups and object groups are always read;
		/// outer furniture and lights only when the version parses as a number below 1.2. Example:
		/// 1.1 reads them, while 1.2 or a non-numeric version skips them.
		/// </summary>
		protected void SerializeInOuterObject3D(XmlDocument doc, XmlNode rootNode)
		{
			if(HouseType.e_3DType == m_HouseInfo.m_eHouseType)
			{
				XmlNode outerNode = rootNode.SelectSingleNode("Outer");
				if(outerNode != null)
				{
					SerializeInOuterGroups(doc, outerNode);
					SerializeInOuterObjGroups(doc, outerNode);
					float fVersion = 0;
					if(float.TryParse(m_HouseInfo.m_strVersion, out fVersion) && fVersion < 1.2f)
					{
						SerializeInOuterFurnitures(doc, outerNode);
						SerializeInOuterLights(doc, outerNode);
					}
				}
			}
		}

		/// <summary>
		/// Each furniture node needs type and name attributes. Unknown types are skipped with a
		/// warning, and pieces that read successfully go to the current floor, which after
		/// SerializeInFloors is the first floor.
		/// </summary>
		protected void SerializeInOuterFurnitures(XmlDocument doc, XmlNode outerNode)
		{
			XmlNode fursNode = outerNode.SelectSingleNode("Furnitures");
			if(fursNode != null)
			{
				XmlNodeList lstNodeFurniture = fursNode.SelectNodes("Furniture");
				foreach(XmlNode node in lstNodeFurniture)
				{
					string strType = node.Attributes["type"].Value;
					string strName = node.Attributes["name"].Value;
					
					Furniture fur = Furniture.Create(strType);
					if(fur == null)
					{
						Debug.LogWarning("[House.SerializeIn] Furniture of invalid type found.");
						continue;
					}
					
					fur.SetName(strName);
					if(fur.SerializeIn(doc, node))
					{
						GetCurrentFloor().AddFurniture(fur);
					}
				}
			}
		}

		/// <summary>
		/// Only nodes whose type attribute is Group are read; each read builds a new Group, which
		/// this method does not keep in any list.
		/// </summary>
		protected void SerializeInOuterGroups(XmlDocument doc, XmlNode outerNode)
		{
			XmlNode groupsNode = outerNode.SelectSingleNode("Groups");
			if(groupsNode != null)
			{
				XmlNodeList lstNodeGroup = groupsNode.SelectNodes("Group");
				foreach(XmlNode node in lstNodeGroup)
				{
					if(node.Attributes["type"] == null)
					{
						Debug.Log("group attribute");
					}
					string strType = node.Attributes["type"].Value;
					if(strType == "Group")
					{
						new MinoLix.Game.Main.Group().SerializeIn(doc, node);
					}
					else
					{
						Debug.LogWarning("[House.SerializeIn] Group of invalid type found.");
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Each node is read into the shared ObjectGroupTemplate instance, and a group is
		/// instantiated from it only when that read succeeds. The ownership code below skips
		/// objects whose type is the template type itself.
		/// </summary>
		protected void SerializeInOuterObjGroups(XmlDocument doc, XmlNode outerNode)
		{
			XmlNode objGroupsNode = outerNode.SelectSingleNode("ObjGroups");
			if(objGroupsNode != null)
			{
				XmlNodeList lstNodeGroup = objGroupsNode.SelectNodes("ObjGroup");
				foreach(XmlNode node in lstNodeGroup)
				{
					if(ObjectGroupTemplate.Instance.SerializeIn(doc, node))
					{
						ObjectGroupTemplate.Instantiate();
					}
				}
			}
		}

		/// <summary>
		/// Light types must parse as integers from 0 to 3; anything else, or a spawn that returns
		/// null, is skipped with a warning. Lights that read successfully go to the current floor.
		/// </summary>
		protected void SerializeInOuterLights(XmlDocument doc, XmlNode outerNode)
		{
			XmlNode lightsNode = outerNode.SelectSingleNode("Lights");
			if(lightsNode != null)
			{
				XmlNodeList lstNodeLight = lightsNode.SelectNodes("Light");
				foreach(XmlNode node in lstNodeLight)
				{
					string strType = XmlWrapper.GetNodeValue(node, "Type");
					int nType = -1;
					if(!int.TryParse(strType, out nType) || nType < 0 || nType > 3) 
					{
						Debug.LogWarning("[House.SerializeIn] Invalid light type found.");
						continue;
					}
					
					LightType eType = (LightType)nType;
					EmLight light = Object3D.Spawn<EmLight>(null, string.Empty, Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(eType), PlaceType.Floor);
					if(light == null)
					{
						Debug.LogWarning("[House.SerializeIn] Light creating fails.");
						continue;
					}
					
					if(light.SerializeIn(doc, node))
					{
						GetCurrentFloor().AddLight(light);
					}
				}
			}
		}

		/// <summary>
		/// Builds a fresh document, serializes into it and writes it to path. TileDataManager is
		/// cleared first. Any exception is logged with its stack trace and turned into false.
		/// </summary>
		public bool SaveXml(string path)
		{
			try
			{
				TileDataManager.Instance().ClearAll();
				XmlDocument doc = new XmlDocument();
				SerializeOut(doc, null);
				doc.Save(path);
			}
			catch(System.Exception e)
			{
				Debug.LogError("Error In House.Instance().SaveXml() : " + e.Message + "\r\n" + e.StackTrace);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Coroutine that replaces the plan with the one at path. In replace-model mode, existing
		/// 3D objects survive through DestroyExceptObject3D. A frame passes after the teardown and
		/// again after parsing. Name counters are cleared before reading and raised to the highest
		/// loaded counts afterwards, so new objects continue numbering after the loaded ones.
		/// </summary>
		public IEnumerator LoadXml(string path)
		{
			if(!IsReplaceHouseModel)
				Destroy(false);
			else
				DestroyExceptObject3D(false);
			yield return 0;

			ClearLogicObjectNameCounts();
			ResourceManager.Instance().ClearCoroutineQueue();

            // Metadata is reset before reading, so fields the file lacks keep fresh defaults for
            // the current user.
            ResetHouseInfo();
				
			XmlDocument doc = new System.Xml.XmlDocument();
			// The reader is closed as soon as the document is parsed, before the floor-by-floor
			// read starts.
			System.Xml.XmlReader reader = System.Xml.XmlReader.Create(path);
			doc.Load(reader);
			reader.Close();
			yield return 0;
			yield return SerializeIn(doc, null);

			UpdateLogicObjectNameCounts();
		}

		public void ClearLogicObjectNameCounts()
		{
			LogicObject.ClearInstanceCount();
		}

		/// <summary>
		/// For each object kind, finds the highest name count among the loaded objects and passes
		/// it to LogicObject; -1 is passed when there are none. Example: furniture counts 3, 7 and
		/// 5 pass 7.
		/// </summary>
		public void UpdateLogicObjectNameCounts()
		{
			int nMaxCount = -1;

			List<Furniture> lstFurs = GetAllFurnitures(false);
			foreach(Furniture fur in lstFurs)
			{
				int nCount = fur.GetCurrentNameCount();
				if(nCount > nMaxCount)
				{
					nMaxCount = nCount;
				}
			}
			LogicObject.UpdateInstanceCount(typeof(Furniture), nMaxCount);

			nMaxCount = -1;
			List<EmLight> lstLights = GetAllLights(false);
			foreach(EmLight light in lstLights)
			{
				int nCount = light.GetCurrentNameCount();
				if(nCount > nMaxCount)
				{
					nMaxCount = nCount;
				}
			}
			LogicObject.UpdateInstanceCount(typeof(EmLight), nMaxCount);

			nMaxCount = -1;
			List<Flue> lstFlues = GetAllFlues();
			foreach(Flue flue in lstFlues)
			{
				int nCount = flue.GetCurrentNameCount();
				if(nCount > nMaxCount)
				{
					nMaxCount = nCount;
				}
			}
			LogicObject.UpdateInstanceCount(typeof(Flue), nMaxCount);

			nMaxCount = -1;
			List<Pillar> lstPillars = GetAllPillars();
			foreach(Pillar pillar in lstPillars)
			{
				int nCount = pillar.GetCurrentNameCount();
				if(nCount > nMaxCount)
				{
					nMaxCount = nCount;
				}
			}
			LogicObject.UpdateInstanceCount(typeof(Pillar), nMaxCount);

			// Window and door counts are kept per DragType, under the runtime type of the first
			// item found; a DragType with no items is left untouched.
			for(int i = 0; i < (int)(DragType.Max); i++)
			{
				nMaxCount = -1;
				DragType eType = (DragType)i;
				List<WinDoorBase> lstWinDoors = GetAllWinDoorsByDragType(eType);
				foreach(WinDoorBase om in lstWinDoors)
				{
				    int nCount = om.GetCurrentNameCount();
				    if(nCount > nMaxCount)
				    {
				    	nMaxCount = nCount;
				    }
				}
				if(lstWinDoors.Count > 0)
					LogicObject.UpdateInstanceCount(lstWinDoors[0].GetType(), nMaxCount);
			}
		}

		/// <summary>
		/// Lighter teardown used by replace-model loading. It clears the two house models and the
		/// floors through Floor.DestroyExceptObject3D, but leaves outer groups, outer cupboard
		/// items, registered coroutines and the cover model alone and does not unload assets. The
		/// deleted backlog is only forgotten, not destroyed.
		/// </summary>
		public void DestroyExceptObject3D(bool bImmediately)
		{
			CsgModelFactory.Get("HouseBsp").DestroyObject(bImmediately);
            CsgModelFactory.Get("HouseBspToWall").DestroyObject(bImmediately);

			m_CurrentFloor = null;
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_Floors[i].DestroyExceptObject3D();
			}
			m_Floors.Clear();

			m_DeletedObj3Ds.Clear();

			m_cameraVisualDatas.Clear();

			m_bDirty = true;
			m_bRecreate = true;
		}

		/// <summary>
		/// Hides or shows the outer-ceiling and ceiling-side polygons of HouseBsp and toggles the
		/// cover model; nothing happens without a current floor.
		/// </summary>
		public void ShowCeiling(bool bVisible)
		{
		    if(null != GetCurrentFloor())
            {
                CsgModelFactory.Get("HouseBsp").PolygonHidden(PolygonFlag.OuterCeiling, !bVisible);
                CsgModelFactory.Get("HouseBsp").PolygonHidden(PolygonFlag.CeilingSide, !bVisible);
				CsgModelFactory.Get("CoverBsp").ShowCsgModel(bVisible);  
			}
		}

		/// <summary>
		/// Cuts the current floor's walls down with a subtractive brush in HouseBspToWall, or
		/// removes that brush again by name.
		/// </summary>
		public void ShowHalfWall(bool bHalf)
		{
			Floor owner = GetCurrentFloor();
			if(owner != null)
			{
				if(bHalf)
				{
					// An existing scene object with this name is destroyed before the new brush is
					// added.
					GameObject objHalfWallHole = GameObject.Find(HALF_WALL_HOLE_NAME);
					if(objHalfWallHole != null)
					{
						GameObject.DestroyImmediate(objHalfWallHole);
					}

					BrushData halfWallHole = new BrushData();
					halfWallHole.name = HALF_WALL_HOLE_NAME;
					halfWallHole.m_eCsgMode = Sellelia.SabreCSG.CSGMode.Subtract;
					halfWallHole.m_Material = DefaultProperty.WALL_MATERIAL;
					halfWallHole.m_objOwner = owner;
					halfWallHole.m_eFlag = BrushFlag.HalfWallHole;
					halfWallHole.m_cbOnCreate = null;

					// The brush face is a rectangle over the floor bound, 0.5 above the top of the
					// floor. Example: start 0 and height 280 give a face at 280.5 and a thickness
					// of -140.5; 280.5 - 140.5 = 140, half the floor height.
					Rect bound = owner.GetBound();
					float fHeight = owner.GetStartHeight() + owner.GetHeight() + 0.5f;
					halfWallHole.m_FacePoints.Add(CGMath.Vector2ToVector3(bound.min, fHeight));
					halfWallHole.m_FacePoints.Add(CGMath.Vector2ToVector3(new Vector2(bound.max.x, bound.min.y), fHeight));
					halfWallHole.m_FacePoints.Add(CGMath.Vector2ToVector3(bound.max, fHeight));
					halfWallHole.m_FacePoints.Add(CGMath.Vector2ToVector3(new Vector2(bound.min.x, bound.max.y), fHeight));
					halfWallHole.m_fThickness = -owner.GetHeight() * 0.5f - 0.5f;

                    CsgModelFactory.Get("HouseBspToWall").AddBrush(halfWallHole);
                    CsgModelFactory.Get("HouseBspToWall").UpdateBrushes(false);
				}
				else
				{
                    CsgModelFactory.Get("HouseBspToWall").RemoveBrush(HALF_WALL_HOLE_NAME);
                    CsgModelFactory.Get("HouseBspToWall").UpdateBrushes(true);
				}
			}
		}
		
		/// <summary>
		/// Files an object group under a floor by position: a containing room's floor, with the
		/// room as owner, else the floor whose height band holds it, else the current floor. Groups
		/// for which IsHSLightObjectGroup is true go to the lights list, the rest to the ordinary
		/// list. Null and the shared template instance are ignored.
		/// </summary>
		private void UpdateObjectGroupOwner(ObjectGroup objgrp)
		{
			if(objgrp == null)
			{
				return;
			}
			if(typeof(ObjectGroupTemplate) == objgrp.GetType())
			{
				return;
			}

			Floor floor = null;
			Room room = GetObjectOwner(objgrp, out floor);
			if(room != null)
			{
				objgrp.SetOwner(room);
				if(objgrp.IsHSLightObjectGroup())
				{
					room.GetOwner<Floor>().AddLightsObjectGroup(objgrp);
				}
				else
				{
					room.GetOwner<Floor>().AddObjectGroup(objgrp);
				}
			}
			else if(floor != null)
			{
				if(objgrp.IsHSLightObjectGroup())
				{
					floor.AddLightsObjectGroup(objgrp);
				}
				else
				{
					floor.AddObjectGroup(objgrp);
				}
			}
			else
			{
				if(objgrp.IsHSLightObjectGroup())
				{
					GetCurrentFloor().AddLightsObjectGroup(objgrp);
				}
				else
				{
					GetCurrentFloor().AddObjectGroup(objgrp);
				}
			}
		}

		/// <summary>
		/// Each floor is asked in turn and the loop stops at the first that reports removal; the
		/// other Delete helpers below follow the same pattern.
		/// </summary>
		public void DeleteGroup(MinoLix.Game.Main.Group group, bool bSave = true)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				if(m_Floors[i].DeleteGroup(group))
				{
					break;
				}
			}
		}

		public void DeleteObjectGroup(ObjectGroup objgrp)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				if(m_Floors[i].DeleteObjectGroup(objgrp))
				{
					break;
				}
			}
		}

		public void DeleteLightsObjectGroup(ObjectGroup objgrp)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				if(m_Floors[i].DeleteLightsObjectGroup(objgrp))
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// Outer groups are deleted and the list emptied first, then each floor clears its own
		/// groups.
		/// </summary>
		public void ClearAllGroup()
		{
			foreach(MinoLix.Game.Main.Group group in m_OuterGroups)
			{
				group.DeleteMe();
			}
			m_OuterGroups.Clear();
			for(int i = 0 ; i != m_Floors.Count ; i++)
			{
				m_Floors[i].ClearAllGroup();
			}
		}

		public void ClearAllObjGroup()
		{
			for(int i = 0 ; i != m_Floors.Count ; i++)
			{
				m_Floors[i].ClearAllObjectGroups();
			}
		}

		public void ClearAllCupboardItem()
		{
			for(int i = 0 ; i != m_Floors.Count ; i++)
			{
				m_Floors[i].ClearAllCupboardItem();
			}
		}

		public void ShowFurnitures(bool bShow)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				m_Floors[i].ShowFurnituresExcludeCeiling(bShow);
			}
		}

		public void ShowObjGroup(bool bShow)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				m_Floors[i].ShowObjGroups(bShow);
			}
		}

		public void ShowDropCellingFurnitures(bool bShow)
		{
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_Floors[i].ShowDropCeiling(bShow);
			}
		}

		public void ShowCeilingFurnitures(bool bShow)
		{
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_Floors[i].ShowCeiling(bShow);
			}
		}

		/// <summary>
		/// Outer groups are toggled through their main item's game object, floor groups through
		/// Floor.ShowGroups.
		/// </summary>
		public void ShowCupboardGroups(bool bShow)
		{
			for(int i = 0; i < m_OuterGroups.Count; i++)
			{
				m_OuterGroups[i].MainItem.GetGameObject().gameObject.SetActive(bShow);
			}
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_Floors[i].ShowGroups(bShow);
			}
		}

		/// <summary>
		/// Flattens floor furniture and the children of every object group into one Object3D list.
		/// </summary>
		public List<Object3D> GetAllFurnituresIncludeGroup(bool bIgnoreVisible = false)
		{
			List<Object3D> list = new List<Object3D>();
			List<Furniture> furnitures = GetAllFurnitures(bIgnoreVisible);
			foreach(Furniture f in furnitures)
			{
				list.Add(f);
			}
			List<ObjectGroup> objGrps = GetAllObjGroup(bIgnoreVisible);
			foreach(ObjectGroup o in objGrps)
			{
				list.AddRange(o.Children);
			}
			return list;
		}

		public List<Furniture> GetAllFurnitures(bool bIgnoreVisible = false)
		{
			List<Furniture> list = new List<Furniture>();
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				list.AddRange(m_Floors[i].GetAllFurnitures(bIgnoreVisible));
			}
			return list;
		}

		public List<ObjectGroup> GetAllObjGroup(bool bIgnoreVisible = false)
		{
			List<ObjectGroup> list = new List<ObjectGroup>();
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				list.AddRange(m_Floors[i].GetAllObjGroups(bIgnoreVisible));
			}
			return list;
		}

		public List<SkirtingLine> GetAllSkirtingLine()
		{
			List<SkirtingLine> list = new List<SkirtingLine>();
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				list.AddRange(m_Floors[i].GetAllSkirtingLine());
			}
			return list;
		}

		public List<Pillar> GetAllPillars()
		{
			List<Pillar> list = new List<Pillar>();
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				list.AddRange(m_Floors[i].GetPillars());
			}
			return list;
		}

		public List<Flue> GetAllFlues()
		{
			List<Flue> list = new List<Flue>();
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				list.AddRange(m_Floors[i].GetFlues());
			}
			return list;
		}

		/// <summary>
		/// Outer cupboard items are filtered here, keeping those not deleted and, unless
		/// bIgnoreVisible, visible; floor items are filtered by the floors.
		/// </summary>
		public List<CupboardItem> GetAllCupboardItems(bool bIgnoreVisible = false)
		{
			List<CupboardItem> list = new List<CupboardItem>();
			List<CupboardItem> lstNotDeletedCups = m_OuterCupboardItems.Where(fur => !fur.IsDeleted() && (bIgnoreVisible || fur.IsVisible())).ToList();
			list.AddRange(lstNotDeletedCups);
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				list.AddRange(m_Floors[i].GetAllCupboardItems(bIgnoreVisible));
			}
			return list;
		}

		/// <summary>
		/// Combines each floor's lights with the children of its light object groups; each child is
		/// added after an as-cast to EmLight.
		/// </summary>
		public List<EmLight> GetAllLights(bool bIgnoreVisible = false)
		{
			List<EmLight> list = new List<EmLight>();

			for (int i = 0; i < m_Floors.Count; i++)
			{
				list.AddRange(m_Floors[i].GetAllLights(bIgnoreVisible));
				for (int j = 0; j < m_Floors[i].GetAllLightsObjGroups(bIgnoreVisible).Count; j++)
				{
					List<Object3D> child = m_Floors[i].GetAllLightsObjGroups(bIgnoreVisible)[j].Children;
					if (child != null)
					{
						for (int k = 0; k < child.Count; k++)
						{
							EmLight light = child[k] as EmLight;
							list.Add(light);
						}
					}
				}
			}
			
			return list;
		}

		/// <summary>
		/// Collects meshes for export in order: object-group children; each group's table boards,
		/// table feet and main item; outer cupboard items that pass IsExportable and are active in
		/// the hierarchy; the collected table boards and feet whose tag is not Tableboard; then
		/// each floor's own exportable meshes.
		/// </summary>
		public List<Object3D> GetExportableMeshes(bool bIgnoreVisible = false)
		{
			List<Object3D> lst = new List<Object3D>();
			List<CupboardItem> lstNotTableboardCup = new List<CupboardItem>();

			List<CupboardItem> lstOuterFurs = m_OuterCupboardItems.Where(cup => cup.IsExportable(bIgnoreVisible)).ToList();
			List<Object3D> lstOuterObjGrps = new List<Object3D>();
			List<ObjectGroup> allObjGroups = GetAllObjGroup();
			for(int i = 0; i < allObjGroups.Count; i++)
			{
				ObjectGroup objgrp = allObjGroups[i];
				lstOuterObjGrps.AddRange(objgrp.Children);
			}
			lst.AddRange(lstOuterObjGrps);

			foreach (MinoLix.Game.Main.Group gp in GetAllGroup())
			{
				List<CupboardItem> lstCupboards = new List<CupboardItem>();
				lstCupboards.AddRange(gp.GetTableBoards());
				lstCupboards.AddRange(gp.GetTableFoots());
				foreach (CupboardItem obj3d in lstCupboards)
				{
					// The NoExport tag is set on the scene object, so it stays after this call
					// returns.
					obj3d.GetTransform().tag = "NoExport";
					lstNotTableboardCup.Add(obj3d);
				}
				lstCupboards.Add(gp.MainItem);
				
				for (int i = 0; i < lstCupboards.Count; i++)
				{
					lst.Add(lstCupboards[i]);
				} 

			}

			foreach(CupboardItem cup in lstOuterFurs)
			{
				if(cup.GetTransform().gameObject.activeInHierarchy)
				{
					lst.Add(cup);
				}
			}

			foreach(CupboardItem cup in lstNotTableboardCup)
			{
				if (cup.GetTransform().tag != "Tableboard")
				{
					lst.Add(cup);
				}	
			}

			for(int i = 0; i <  m_Floors.Count; i++)
			{
				List<Object3D> FCup = m_Floors[i].GetExportableMeshes(bIgnoreVisible);
				lst.AddRange(FCup);
			}
			return lst;
		}

		/// <summary>
		/// Live outer groups first, then each floor's live groups.
		/// </summary>
		public List<MinoLix.Game.Main.Group> GetAllGroup()
		{
			List<MinoLix.Game.Main.Group> lst = new List<MinoLix.Game.Main.Group>();
			if(m_OuterGroups != null && m_OuterGroups.Count > 0)
			{
				List<MinoLix.Game.Main.Group> lstNotDeletedFurs = m_OuterGroups.Where(g => !g.IsDeleted()).ToList();
				lst.AddRange(lstNotDeletedFurs);
			}
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				List<MinoLix.Game.Main.Group> lstNotDeletedFurs = m_Floors[i].GetGroups().Where(g => !g.IsDeleted()).ToList();
				lst.AddRange(lstNotDeletedFurs);
			}
			return lst;
		}

		/// <summary>
		/// Roam includes the cover model; TopView and OverLook take only the two house models; any
		/// other value returns an empty list.
		/// </summary>
		public List<GameObject> GetBrushMeshes(HouseBspCollectionEnum type)
		{
			Debug.LogWarning(type.ToString());
			List<GameObject> lst = new List<GameObject>();
			if (type == HouseBspCollectionEnum.Roam)
			{
                lst.AddRange(CsgModelFactory.Get("HouseBsp").GetBrushMeshes());
                lst.AddRange(CsgModelFactory.Get("HouseBspToWall").GetBrushMeshes());
                lst.AddRange(CsgModelFactory.Get("CoverBsp").GetBrushMeshes());
			}
			else if (type == HouseBspCollectionEnum.TopView || type == HouseBspCollectionEnum.OverLook)
			{
                lst.AddRange(CsgModelFactory.Get("HouseBsp").GetBrushMeshes());
                lst.AddRange(CsgModelFactory.Get("HouseBspToWall").GetBrushMeshes());
			}

			return lst;
		}

		public List<WinDoorBase> GetAllWinDoorsByDragType(DragType dragType)
		{
			List<WinDoorBase> lst = new List<WinDoorBase>();
			for(int i = 0; i < m_Floors.Count; i++)
			{
				lst.AddRange(m_Floors[i].GetAllWinDoorsByDragType(dragType));
			}
			return lst;
		}

		public List<GameObject> GetAllTileTileZoneObjs()
		{
			List<GameObject> lst = new List<GameObject>();
			lst.AddRange(GetFloorTileZoneObjs());
			lst.AddRange(GetWallTileZoneObjs());

			return lst;
		}

		public List<GameObject> GetFloorTileZoneObjs()
		{
			List<GameObject> lst = new List<GameObject>();
			List<TileZone> tileZone = GetFloorTileZone();
			for(int i = 0; i < tileZone.Count; i++)
			{
				lst.Add(tileZone[i].U3DObject);
			}
			return lst;
		}

		/// <summary>
		/// Walks every floor, room and area, keeping the areas that have a tile zone.
		/// </summary>
		public List<TileZone> GetFloorTileZone()
		{
			List<TileZone> lst = new List<TileZone>();
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				List<Room> floor = m_Floors[i].GetRooms();
				for(int j = 0; j < floor.Count; j++)
				{
					List<Area> rooms = floor[j].GetAllArea();
					
					for(int k = 0; k < rooms.Count; k++)
					{
						if(rooms[k].TileZone != null)
						{
							lst.Add(rooms[k].TileZone);
						}

					}
				}
			}
			return lst;
		}

		/// <summary>
		/// Same walk for wall faces: floors, rooms, wall-face groups, then each non-null face that
		/// has a tile zone.
		/// </summary>
		public List<GameObject> GetWallTileZoneObjs()
		{
			List<GameObject> lst = new List<GameObject>();
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				List<Room> floor = m_Floors[i].GetRooms();
				for(int j = 0; j < floor.Count; j++)
				{
					List<WallFaceAreaGroup> wallFaceGroups = floor[j].GetWallFaceAreaGroupList();
					
					for(int k = 0; k < wallFaceGroups.Count; k++)
					{
						List<WallFaceArea> walls = wallFaceGroups[k].GetAllWallFaceArea();
						for(int m = 0; m < walls.Count; m++)
						{
							WallFaceArea wall = walls[m];
							if(wall != null && wall.TileZone != null)
							{
								lst.Add(wall.TileZone.U3DObject);
							}
						}

					}
				}
			}
			return lst;
		}
		
		/// <summary>
		/// Calls Render on each light that GetAllLights(false) returns.
		/// </summary>
		public void DrawLights()
		{
			List<EmLight> lstLights = GetAllLights(false);
			for(int i = 0; i < lstLights.Count; i++)
			{
				lstLights[i].Render();
			}
		}

		public void AutoLights(bool bReset = false)
		{
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_Floors[i].AutoLights(bReset);
			}
		}

		/// <summary>
		/// Applies the transparency setting to each polygon that HouseBspToWall flags as OuterWall.
		/// </summary>
		public void UpdateOuterWallTransparency(bool bTransparent)
		{
		    BrushManager brushMgr = CsgModelFactory.Get("HouseBspToWall");
		    List<FlagPolygon> fplgs = brushMgr.GetPolygons(PolygonFlag.OuterWall);
            for(int i = 0; i < fplgs.Count; i++)
			{
                brushMgr.PolygonTransparency(fplgs[i], bTransparent);
			}
		}

		public void EnableWinDoorShadow(bool bEnable)
		{
			for(int i = 0; i < m_Floors.Count; i++)
			{
				List<WinDoorBase> lUg = m_Floors[i].GetWinDoors();
				for(int j = 0; j < lUg.Count; j++)
				{
					lUg[j].EnableShadow(bEnable);
				}
			}
		}

		/// <summary>
		/// Covers only furniture held directly by floors that is non-null and not deleted;
		/// object-group children are not included.
		/// </summary>
		public void EnableFurnitureShadow(bool bEnable)
		{
			List<Furniture> lstFurs = new List<Furniture>();
			for(int i = 0; i < m_Floors.Count; i++)
			{
				List<Furniture> lstNotDeletedFurs = m_Floors[i].GetFurnitures().Where(fur => fur != null && !fur.IsDeleted()).ToList();
				lstFurs.AddRange(lstNotDeletedFurs);
			}

			for(int i = 0; i < lstFurs.Count; i++)
			{
				lstFurs[i].EnableShadow(bEnable);
			}
		}

		/// <summary>
		/// Needs a current floor.
		/// </summary>
		public void ShowCeilingStuff(bool bVisible)
		{
			GetCurrentFloor().ShowCeilingStuff(bVisible);
		}

		public void UpdataHouseInfoParameter()
		{
			UpdateHouseInfo();
		}

		/// <summary>
		/// Returns the first room on the current floor that contains the point, or null; the 3D
		/// position is reduced to plan coordinates first.
		/// </summary>
		public Room GetRoomWithPos(Vector3 vPos)
		{
			List<Room> lstRooms = House.Instance().GetCurrentFloor().GetRooms();
			Vector2 vPoint = CGMath.Vector3ToVector2(vPos);
			for(int i = 0; i < lstRooms.Count; ++i)
			{
				if(lstRooms[i].IsPointInRoom(vPoint))
				{
					return lstRooms[i];
				}
			}

			return null;
		}

		/// <summary>
		/// ForceCreateNew calls this so a new plan starts with no default materials.
		/// </summary>
		public void ClearDefaultMaterialInfo()
		{
			m_strFloorMaterial = null;
			m_strCeilMaterial = null;
			m_strWallMaterial = null;
			m_strAreaMaterial = null;
			m_strDropCeilingMaterial = null;
		}

		/// <summary>
		/// Stores the type in the plan metadata and loads the matching outdoor scene at once.
		/// </summary>
		public void SetOutDoorType(OutDoorType type)
		{
			m_HouseInfo.m_OutDoorData.Type = type;
			Sington<LevelManager>.Instance().LoadOutDoor(type);
		}

		public OutDoorType GetOutDoorType()
		{
			return m_HouseInfo.m_OutDoorData.Type;
		}

		/// <summary>
		/// Builds a goods entry from a resource guid. The local image name is the last URL segment
		/// with any query removed: a URL ending in pic.jpg?x=1 gives pic.jpg under the goods image
		/// path. The resource must exist, and its URL file name must contain a dot.
		/// </summary>
		public GoodsItem ResCovertToGoodsItem(string guid)
		{
			Resource res = ResourceManager.Instance().GetResourcesByGuid(guid);
			GoodsItem gi = new GoodsItem();
			gi.CategoryId = res.cid2;
			gi.CategoryPath = res.cid0 + "/" + res.cid1 + "/" + res.cid2;
			gi.Name = res.Name;
			gi.ImgUrl = res.ImgUrl;

			string[] imgName = res.ImgUrl.Split(new char[] { '/' });
			string[] tagName = imgName[imgName.Length - 1].Split(new char[] { '.' });
			string[] tagName_Ext = tagName[1].Split(new char[] { '?' });
			string localPath = Path.Combine(UserHelper.Instance().GetGoodImagePath(), tagName[0]+"." +tagName_Ext[0]);
			gi.LocalPath = localPath;
			gi.GoodsGuid = "0";
			gi.ResGuid = res.Guid;

			gi.X = res.X;
			gi.Y = res.Y;
			gi.Z = res.Z;

			gi.UpdateTime = res.UpdateTime;
			gi.CreateTime = 0;
			gi.Position = res.Position;

			return gi;
		}

		/// <summary>
		/// Builds a price breakdown per live floor, named F1, F2 and so on. Furniture, including
		/// object-group children, is counted by resource guid, skipping deleted pieces and pieces
		/// without spawn info or a resource guid. Floor and wall tiles are priced by area per
		/// material, and a floor is added only when it produced room entries.
		/// </summary>
		public HouseQuotation CollectHouseQuotation()
		{
			HouseQuotation hq = new HouseQuotation();
			List<Floor> floors = GetValidFloors();

			for(int i = 0; i < floors.Count; i++)
			{
				Floor floor = floors[i];
				FloorQuotation fq = new FloorQuotation("F" + (i + 1));

				List<Furniture> furs = floor.GetFurnitures();
				List<ObjectGroup> grps = floor.GetObjectGroups();
				for(int j = 0; j < grps.Count; j++)
				{
					ObjectGroup grp = grps[j];
					if(grp.IsDeleted())
					{
						continue;
					}
					List<Object3D> lstChilds = grp.Children;
					for(int k = 0; k < lstChilds.Count; k++)
					{
						Object3D obj = lstChilds[k];
						if(obj is Furniture)
						{
							furs.Add(obj as Furniture);
						}
					}
				}

				for(int j = 0; j < furs.Count; j++)
				{
					Furniture fur = furs[j];
					if(fur.IsDeleted())
					{
						continue;
					}
					Room rm = fur.GetOwner<Room>();
					
					SpawnInfo spinfo = fur.GetSpawnInfo();
					if(spinfo == null)
					{
						continue;
					}
					Resource res = spinfo.GetUserData() as Resource;
					if(res == null || string.IsNullOrEmpty(res.Guid))
					{
						continue;
					}
					fq.AddFurniture(rm, res.Guid, fur.GetRealSize());
				}

				List<Room> rooms = floor.GetRooms();
				for(int j = 0; j < rooms.Count; j++)
				{
					Room rm = rooms[j];
					float area = rm.GetRealtimeAcreage();
					List<Area> areas = rm.GetAllArea();
					for(int k = 0; k < areas.Count; k++)
					{
						Area a = areas[k];
						// Each sub-area's acreage is taken off the room total, so only the
						// remainder gets the room floor material. Example: a 20 m² room with a 6
						// m² area using two material guids adds 3 m² per guid and bills 14 m² with
						// the room material.
						float an = a.GetRealtimeAcreage();
						area -= an;

						// Scale comes from the tile data when a tile zone exists, otherwise from
						// the reciprocal of the UV scale, so a UScale of 0.5 becomes 2.
						Vector2 v = Vector2.one;
						if(a.TileZone != null)
						{
							v = new Vector2(a.TileData.XScale, a.TileData.YScale);
						}
						else
						{
							v = new Vector2(1.0f / a.UScale, 1.0f / a.VScale);
						}

						List<string> guids = a.GetMatGuids();
						for(int u = 0; u < guids.Count; u++)
						{
							if(!string.IsNullOrEmpty(guids[u]))
							{
								fq.AddFloorTileQuotation(rm, guids[u], an / guids.Count, v);
							}
						}
					}
					// Remainders of 0.01 or less are not billed.
					if(area > 0.01f)
					{
						if(!string.IsNullOrEmpty(rm.HSFloorMaterial.AssetID))
						{
							fq.AddFloorTileQuotation(rm, rm.HSFloorMaterial.AssetID, area, Vector2.one);
						}
					}

					List<WallFaceAreaGroup> groupwalls = rm.GetAllWallFaceAreaGroup();
					for(int k = 0; k < groupwalls.Count; k++)
					{
						List<WallFaceArea> wallAreas = groupwalls[k].GetAllWallFaceArea();
						for(int l = 0; l < wallAreas.Count; l++)
						{
							WallFaceArea wfa = wallAreas[l];
							Vector2 v = new Vector2(wfa.TileData.XScale, wfa.TileData.YScale);
							float an = wfa.GetRealtimeAcreage();
							List<string> guids = wfa.GetMatGuids();
							for(int u = 0; u < guids.Count; u++)
							{
								if(!string.IsNullOrEmpty(guids[u]))
								{
									fq.AddWallTileQuotation(rm, guids[u], an / guids.Count, v);
								}
							}
						}
					}
				}

				// For each wall, only the first face with an owner room and a material asset is
				// billed, with an area of the wall segment length along that face's normal times
				// the wall height.
				List<Wall> walls = floor.GetWalls();
				for(int k = 0; k < walls.Count; k++)
				{
					Wall wall = walls[k];
					List<FaceInfo> infos = wall.GetFaceInfos();
					for(int u = 0; u < infos.Count; u++)
					{
						FaceInfo info = infos[u];
						if(info.m_Owner == null || info.m_Material == null || string.IsNullOrEmpty(info.m_Material.AssetID))
						{
							continue;
						}
						Room rm = info.m_Owner;
						Vector3 v = info.m_vNormal;
						float an = wall.GetSegment2D(CGMath.Vector3ToVector2(v).normalized).GetLength() * wall.GetHeight();
						fq.AddWallTileQuotation(rm, info.m_Material.AssetID, an, Vector2.one);
						break;
					}
				}

				if(fq.dictRoomQuotation.Count > 0)
				{
					hq.AddFloorQuotation(fq);
				}
			}
			return hq;
		}

		/// <summary>
		/// Sums GetAcreage(true) over every entry of m_Floors into m_fArea.
		/// </summary>
		private void UpdateHouseInfo()
		{
			m_HouseInfo.m_fArea = 0;
			for(int i = 0; i < m_Floors.Count; i++)
			{
				m_HouseInfo.m_fArea += m_Floors[i].GetAcreage(true);
			}
		}

		/// <summary>
		/// Finds the floor and room holding an object. The vertical centre comes from the pivot:
		/// floor-pivoted objects add half their scaled height, ceiling- and wall-pivoted ones
		/// subtract it. A floor matches when that centre lies between its start and start plus
		/// height. Example: a floor-pivoted object at y 0 with size 80 and scale 1 has centre 40,
		/// inside a floor spanning 0 to 280.
		/// </summary>
		public Room GetObjectOwner(Object3D obj, out Floor floor)
		{
			floor = null;
			if(obj == null)
			{
				return null;
			}

			for(int i = 0; i < m_Floors.Count; i++)
			{
				if(m_Floors[i].IsDeleted())
				{
					continue;
				}

				float fBottom = m_Floors[i].GetStartHeight();
				float fTop = m_Floors[i].GetHeight() + fBottom;
				SpawnInfo spinfo = obj.GetSpawnInfo();
				PlaceType ePlaceType = spinfo.GetPlaceType();
				float fCenterY = obj.GetPosition().y;
				if(Object3D.IsFloorPivot(ePlaceType))
				{
					fCenterY += spinfo.GetSize().y * spinfo.GetAbsScale().y * 0.5f;
				}
				else if(Object3D.IsCeilingPivot(ePlaceType) || Object3D.IsWallPivot(ePlaceType))
				{
					fCenterY -= spinfo.GetSize().y * spinfo.GetAbsScale().y * 0.5f;
				}

				if(fCenterY < fBottom || fCenterY > fTop)
				{
					continue;
				}

				// floor is set as soon as the height band matches. If no room claims the object,
				// the loop moves on and a later matching floor overwrites it, so a null room can
				// come back with floor set.
				floor = m_Floors[i];
				Vector2 vPos2D = CGMath.Vector3ToVector2(obj.GetPosition());
				List<Room> rooms = m_Floors[i].GetRooms();
				for(int j = 0; j < rooms.Count; j++)
				{
					// A point within 0.0001 of a room edge counts as inside.
					if(rooms[j].IsPointInRoomByScanLine(vPos2D, false) || rooms[j].IsPointOnLine(vPos2D, 0.0001f))
					{
						return rooms[j];
					}
				}

				// An object outside every room still belongs to a room when its bounds touch a
				// window or door whose wall faces or forms part of that room.
				Bounds objBounds = obj.GetBounds();
				List<WinDoorBase> winDoors = m_Floors[i].GetWinDoors();
				for(int j = 0; j < winDoors.Count; j++)
				{
					if(winDoors[j].GetBounds().Intersects(objBounds))
					{
						Wall wall = winDoors[j].GetOwner<Wall>();
						for(int k = 0; k < rooms.Count; k++)
						{
							if(wall.FaceToRoom(rooms[k]) || wall.IsPartOfRoom(rooms[k]))
							{
								return rooms[k];
							}
						}
					}
				}
			}

			return null;
		}

		public bool IsPos2DInRoom(Vector2 vPos2D)
		{
			List<Room> lstRooms = House.Instance().GetCurrentFloor().GetRooms();
			for(int i = 0; i < lstRooms.Count; i++)
			{
				if(lstRooms[i].IsPointInRoomByScanLine(vPos2D, false) || lstRooms[i].IsPointOnLine(vPos2D, 0.0001f))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same placement rule as for object groups: room, then height-matched floor, then current
		/// floor; only a room match sets the owner.
		/// </summary>
		private void UpdateFurnitureOwner(Furniture fur)
		{
			if(fur == null)
			{
				return;
			}

			Floor floor = null;
			Room room = GetObjectOwner(fur, out floor);
			if(room != null)
			{
				fur.SetOwner(room);
				room.GetOwner<Floor>().AddFurniture(fur);
			}
			else if(floor != null)
			{
				floor.AddFurniture(fur);
			}
			else
			{
				GetCurrentFloor().AddFurniture(fur);
			}
		}

		/// <summary>
		/// Places a group by its main item's position, with the same fallback order.
		/// </summary>
		private void AddOuterGroup(MinoLix.Game.Main.Group grp)
		{
			if(grp == null)
			{
				return;
			}

			Floor floor = null;
			Room room = GetObjectOwner(grp.MainItem, out floor);
			if(room != null)
			{
				grp.SetOwner(room);
				room.GetOwner<Floor>().AddGroup(grp);
			}
			else if(floor != null)
			{
				floor.AddGroup(grp);
			}
			else
			{
				GetCurrentFloor().AddGroup(grp);
			}
		}

		/// <summary>
		/// Same placement rule for cupboard items that belong to no group.
		/// </summary>
		private void AddOuterCupboardItem(CupboardItem cup)
		{
			if(cup == null)
			{
				return;
			}

			Floor floor = null;
			Room room = GetObjectOwner(cup, out floor);
			if(room != null)
			{
				cup.SetOwner(room);
				room.GetOwner<Floor>().AddCupboardItem(cup);
			}
			else if(floor != null)
			{
				floor.AddCupboardItem(cup);
			}
			else
			{
				GetCurrentFloor().AddCupboardItem(cup);
			}
		}

		public void RemoveGroupFromOuter(MinoLix.Game.Main.Group group)
		{
			m_OuterGroups.Remove(group);
		}

		private void DeleteFurniture(Furniture fur)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				if(m_Floors[i].DeleteFurniture(fur))
				{
					break;
				}
			}
		}

		private void DeleteCupboardItem(CupboardItem cup)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				if(m_Floors[i].DeleteCupboardItems(cup))
				{
					break;
				}
			}
		}

		private void UpdateLightOwner(EmLight light)
		{
			if(light == null)
			{
				return;
			}

			Floor floor = null;
			Room room = GetObjectOwner(light, out floor);
			if(room != null)
			{
				light.SetOwner(room);
				room.GetOwner<Floor>().AddLight(light);
			}
			else if(floor != null)
			{
				floor.AddLight(light);
			}
			else
			{
				GetCurrentFloor().AddLight(light);
			}
		}

		private void DeleteLight(EmLight light)
		{
			for(int i = 0 ; i < m_Floors.Count ; i++)
			{
				if(m_Floors[i].DeleteLight(light))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Handles add and recover events. Types are tested in the order ObjectGroup, CupboardItem,
		/// Furniture, EmLight, so an object matching more than one is handled by the first. Objects
		/// that already have a room owner go to that room's floor; others are placed by position. A
		/// cupboard item inside a group brings its whole group in. On recover, the object leaves
		/// the deleted backlog so Destroy no longer destroys it.
		/// </summary>
		private void ProcessAddObject3D(Object3D obj3D, bool bRecover)
		{
			ObjectGroup objgrp = obj3D as ObjectGroup;
			Furniture fur = obj3D as Furniture;
			CupboardItem cup = obj3D as CupboardItem;
			if(objgrp != null)
			{
				if(typeof(ObjectGroupTemplate) == objgrp.GetType())
				{
					return;
				}

				if(objgrp.GetOwner<Room>() != null)
				{
					Floor floor = objgrp.GetOwner<Room>().GetOwner<Floor>();
					if(objgrp.IsHSLightObjectGroup())
					{
						floor.AddLightsObjectGroup(objgrp);
					}
					else
					{
						floor.AddObjectGroup(objgrp);
					}
				}
				else
				{
					UpdateObjectGroupOwner(objgrp);
				}
			}
			else if(cup != null)
			{
				MinoLix.Game.Main.Group grp = cup.BelongGroup;
				if(grp != null)
				{
					AddOuterGroup(grp);
				}
				else
				{
					AddOuterCupboardItem(cup);
				}
			}
			else if(fur != null)
			{
				if(fur.GetOwner<Room>() != null)
				{
					fur.GetOwner<Room>().GetOwner<Floor>().AddFurniture(fur);
				}
				else
				{
					UpdateFurnitureOwner(fur);
				}
			}
			else
			{
				EmLight light = obj3D as EmLight;
				if(light != null)
				{
					if(light.GetOwner<Room>() != null)
					{
						light.GetOwner<Room>().GetOwner<Floor>().AddLight(light);
					}
					else
					{
						UpdateLightOwner(light);
					}
				}
			}

			if(bRecover && obj3D != null && m_DeletedObj3Ds.Contains(obj3D))
			{
				m_DeletedObj3Ds.Remove(obj3D);
			}
			MarkDirty(true);
		}

		/// <summary>
		/// Handles delete events: removes the object from the floor lists, or for a cupboard item
		/// in a group removes the whole group, then appends it to the deleted backlog, from which a
		/// recover event can return it.
		/// </summary>
		private void ProcessDeleteObject3D(Object3D obj3D)
		{
			ObjectGroup objgrp = obj3D as ObjectGroup;
			Furniture fur = obj3D as Furniture;
			CupboardItem cup = obj3D as CupboardItem;
			Floor floor = null;
			if(objgrp != null)
			{
				Room room = objgrp.GetOwner<Room>();
				if(room != null)
				{
					floor = room.GetOwner<Floor>();
				}
				else
				{
					floor = GetCurrentFloor();
				}

				// Object groups are removed from both the lights list and the ordinary list,
				// without checking which one holds them.
				if(floor != null)
				{
					DeleteLightsObjectGroup(objgrp);
				}
				DeleteObjectGroup(objgrp);
			}
			else if(cup != null)
			{
				MinoLix.Game.Main.Group grp = cup.BelongGroup;
				if(grp != null)
				{
					DeleteGroup(grp, true);
				}
				else
				{
					DeleteCupboardItem(cup);
				}
			}
			else if(fur != null)
			{
				DeleteFurniture(fur);
			}
			else
			{
				EmLight light = obj3D as EmLight;
				if(light != null)
				{
					DeleteLight(light);
				}
			}

			if(obj3D != null)
			{
				StaticFuncs.ListAdd(ref m_DeletedObj3Ds, obj3D, -1);
			}
			MarkDirty(true);
		}

		/// <summary>
		/// Re-places the object by its current position using the same rules as adding.
		/// </summary>
		private void ProcessMoveObj3D(Object3D obj3D)
		{
			ObjectGroup objgrp = obj3D as ObjectGroup;
			Furniture fur = obj3D as Furniture;
			CupboardItem cup = obj3D as CupboardItem;
			if(objgrp != null)
			{
				UpdateObjectGroupOwner(objgrp);
			}
			else if(cup != null)
			{
				MinoLix.Game.Main.Group grp = cup.BelongGroup;
				if(grp != null)
				{
					AddOuterGroup(grp);
				}
				else
				{
					AddOuterCupboardItem(cup);
				}
			}
			else if(fur != null)
			{
				UpdateFurnitureOwner(fur);
			}
			else
			{
				EmLight light = obj3D as EmLight;
				if(light != null)
				{
					UpdateLightOwner(light);
				}
			}
			MarkDirty(true);
		}

		/// <summary>
		/// Dispatches Object3D events. Skirting lines and senders that are not Object3D are
		/// ignored. Mesh init, recover, detach from a real group and light instantiation count as
		/// adds; delete and attach to a real group count as deletes; move and owner update re-place
		/// the object; rotation, scale and light property changes only mark the plan dirty; select
		/// and unselect recolour lights and light groups.
		/// </summary>
		void IObserver.OnNotify(object sender, ObservedEvent e)
		{
			Type msgType = e.GetType();
			Object3D obj3D = sender as Object3D;
			if(obj3D != null && IsIgnoredTypeOnNotify(obj3D.GetType()))
			{
				return;
			}

			if(obj3D == null)
			{
				return;
			}

			if(msgType == typeof(Obj3DMeshInited) || msgType == typeof(ObjRecoverEvent) || IsDetachFromGroupNotify(msgType, obj3D) || IsLightInstantiateNotify(msgType, obj3D))
			{
				ProcessAddObject3D(obj3D, msgType == typeof(ObjRecoverEvent));
			}
			else if(msgType == typeof(ObjDeleteEvent))
			{
				ProcessDeleteObject3D(obj3D);
			}
			else if(IsAttach2GroupNotify(msgType, obj3D))
			{
				// Attaching to a group removes the object from the floor lists like a delete, but
				// it is taken straight off the deleted backlog so Destroy does not destroy it.
				ProcessDeleteObject3D(obj3D);
				m_DeletedObj3Ds.Remove(obj3D);
			}
			else if(msgType == typeof(Obj3DMoved) || msgType == typeof(Obj3DUpdateOwner))
			{
				ProcessMoveObj3D(obj3D);
			}
			else if(msgType == typeof(Obj3DRotated) || msgType == typeof(Obj3DScaled))
			{
				MarkDirty(true);
			}
			else if(msgType == typeof(LightIntensity) || msgType == typeof(LightWidth) || msgType == typeof(LightLength) || msgType == typeof(LightColor) || msgType == typeof(LightRange))
			{
				MarkDirty(true);
			}
			else if(msgType == typeof(Obj3DSelected))
			{
				// Selection tints every material of a light, or of each child of a light object
				// group, with this highlight colour; Obj3DUnselected sets them back to white.
				Color selectedColor = new Color32(255, 255, 71, 255);
				ObjectGroup objgrp = obj3D as ObjectGroup;
				if(obj3D is EmLight)
				{
					List<Material> mats = obj3D.GetAllMaterials();
					for(int i = 0; i < mats.Count; i++)
					{
						mats[i].color = selectedColor;
					}
				}
				else if(objgrp != null && objgrp.IsHSLightObjectGroup())
				{
					List<Object3D> children = objgrp.Children;
					for(int i = 0; i < children.Count; i++)
					{
						List<Material> mats = children[i].GetAllMaterials();
						for(int j = 0; j < mats.Count; j++)
						{
							mats[j].color = selectedColor;
						}
					}
				}
			}
			else if(msgType == typeof(Obj3DUnselected))
			{
				Color normalColor = new Color32(255, 255, 255, 255);
				ObjectGroup objgrp = obj3D as ObjectGroup;
				if(obj3D is EmLight)
				{
					List<Material> mats = obj3D.GetAllMaterials();
					for(int i = 0; i < mats.Count; i++)
					{
						mats[i].color = normalColor;
					}
				}
				else if(objgrp != null && objgrp.IsHSLightObjectGroup())
				{
					List<Object3D> children = objgrp.Children;
					for(int i = 0; i < children.Count; i++)
					{
						List<Material> mats = children[i].GetAllMaterials();
						for(int j = 0; j < mats.Count; j++)
						{
							mats[j].color = normalColor;
						}
					}
				}
			}
		}

		/// <summary>
		/// Skirting lines are the only Object3D type whose events are ignored.
		/// </summary>
		protected bool IsIgnoredTypeOnNotify(Type objType)
		{
			return objType == typeof(SkirtingLine);
		}

		/// <summary>
		/// Moves into or out of the shared ObjectGroupTemplate are not treated as attach or detach
		/// events.
		/// </summary>
		private bool IsAttach2GroupNotify(Type msgType, Object3D obj3D)
		{
			return msgType == typeof(Obj3DAttach2Group) && obj3D.GetAttached() != ObjectGroupTemplate.Instance;
		}

		private bool IsDetachFromGroupNotify(Type msgType, Object3D obj3D)
		{
			return msgType == typeof(Obj3DDetachFromGroup) && obj3D.GetAttached() != ObjectGroupTemplate.Instance;
		}

		private bool IsLightInstantiateNotify(Type msgType, Object3D obj3D)
		{
			return msgType == typeof(Obj3DInstantiate) && obj3D is EmLight;
		}

		/// <summary>
		/// Returns Vector2.up * 2, the point (0, 2) in plan coordinates, converted to 3D.
		/// </summary>
		public Vector3 GetInitSunPos()
		{
			return CGMath.Vector2ToVector3(Vector2.up * 2);
		}

		private void InitOutDoorType(string type)
		{
			if(type == "Day")
			{
				m_HouseInfo.m_OutDoorData.Type = OutDoorType.Day;
			}
			else if(type == "Night")
			{
				m_HouseInfo.m_OutDoorData.Type = OutDoorType.Night;
			}
			else if(type == "Hide")
			{
				m_HouseInfo.m_OutDoorData.Type = OutDoorType.Hide;
			}
		}

		/// <summary>
		/// Returns the object with the lowest y, keeping the first on ties; an empty list gives
		/// null.
		/// </summary>
		private Object3D GetLowestObj(List<Object3D> m_lstObjs)
		{
			Object3D m_LowestObj = null;

			foreach (Object3D o3d in m_lstObjs)
			{
				if (null == m_LowestObj)
					m_LowestObj = o3d;

				if (o3d.GetPosition().y < m_LowestObj.GetPosition().y)
					m_LowestObj = o3d;
			}

			return m_LowestObj;
		}

		/// <summary>
		/// Ends a model replacement: copies the guid and author fields back from TempHouseInfo,
		/// then moves the staged objects. The offset is the old bound centre minus the new one,
		/// plus a shift left by half the summed widths. Example: a new bound centred at (0,0) and
		/// 400 wide with an old bound centred at (100,50) and 300 wide gives (100,50) + (-350,0) =
		/// (-250,50).
		/// </summary>
		public void OnFinishReplaceModel()
		{
			Debug.Log("OnFinishReplaceModel");
			IsReplaceHouseModel = false;

			HouseInfos.m_strFileAuthor = TempHouseInfo.m_strFileAuthor;
			HouseInfos.m_strFileGuid = TempHouseInfo.m_strFileGuid;
			HouseInfos.m_strFromGuid = TempHouseInfo.m_strFromGuid;
			HouseInfos.m_strHouseAuthor = TempHouseInfo.m_strHouseAuthor;
			HouseInfos.m_strHouseGuid = TempHouseInfo.m_strHouseGuid;

		    Rect rect = GetCurrentFloor().GetBound();
			Vector2 vCenterOffset = TempRectBound.center - rect.center;//原先房间偏移
		  
			Vector2 vRight = rect.center + Vector2.right * (rect.width + TempRectBound.width) / 2;
			Vector2 vUKitchenOffset = rect.center - vRight ;//U型厨房偏移

			Vector3 m_Offset = CGMath.Vector2ToVector3(vCenterOffset + vUKitchenOffset);

			UpdateOwner(m_Offset, true, 0.1f);
		}

		/// <summary>
		/// Deactivates the root objects of every object kind on all floors except the current one,
		/// deleted floors included.
		/// </summary>
		public void HideAnotherFloorObject()
		{
			for (int i = 0; i < m_Floors.Count; i++)
			{
				if (m_Floors[i] != m_CurrentFloor)
				{
					HideOrShowFurnitures(m_Floors[i], false);
					HideOrShowSkirtingLine(m_Floors[i], false);
					HideOrShowWinDoors(m_Floors[i], false);
					HideOrShowPillars(m_Floors[i], false);
					HideOrShowRails(m_Floors[i], false);
					HideOrShowCupboardItems(m_Floors[i], false);
					HideOrShowGroups(m_Floors[i], false);
					HideOrShowLights(m_Floors[i], false);
				}
			}
		}

		/// <summary>
		/// Activates the current floor's objects and needs a current floor.
		/// </summary>
		public void ShowCurrentFloorObject()
		{
			HideOrShowFurnitures(m_CurrentFloor, true);
			HideOrShowSkirtingLine(m_CurrentFloor, true);
			HideOrShowWinDoors(m_CurrentFloor, true);
			HideOrShowPillars(m_CurrentFloor, true);
			HideOrShowRails(m_CurrentFloor, true);
			HideOrShowCupboardItems(m_CurrentFloor, true);
			HideOrShowGroups(m_CurrentFloor, true);
			HideOrShowLights(m_CurrentFloor, true);
		}

		public void ShowOrHideCurrentFloorObject(bool isShow)
		{
			HideOrShowFurnitures(m_CurrentFloor, isShow);
			HideOrShowSkirtingLine(m_CurrentFloor, isShow);
			HideOrShowWinDoors(m_CurrentFloor, isShow);
			HideOrShowPillars(m_CurrentFloor, isShow);
			HideOrShowRails(m_CurrentFloor, isShow);
			HideOrShowCupboardItems(m_CurrentFloor, isShow);
			HideOrShowGroups(m_CurrentFloor, isShow);
			HideOrShowLights(m_CurrentFloor, isShow);
		}

		/// <summary>
		/// Only furniture that is not deleted is toggled.
		/// </summary>
		private void HideOrShowFurnitures(Floor floor, bool isShow)
		{
			List<Furniture> allNotDeletedFurniture = floor.GetAllNotDeletedFurnitures();
			for (int index = 0; index < allNotDeletedFurniture.Count; index++)
			{
				allNotDeletedFurniture[index].GetRoot().SetActive(isShow);
			}
		}

		private void HideOrShowSkirtingLine(Floor floor, bool isShow)
		{
			List<SkirtingLine> allSkirtingLine = floor.GetAllSkirtingLine();
			for (int index = 0; index < allSkirtingLine.Count; index++)
			{
				allSkirtingLine[index].GetRoot().SetActive(isShow);
			}
		}

		private void HideOrShowWinDoors(Floor floor, bool isShow)
		{
			List<WinDoorBase> winDoors = floor.GetWinDoors();
			for (int index = 0; index < winDoors.Count; index++)
			{
				winDoors[index].GetRoot().SetActive(isShow);
			}
		}

		private void HideOrShowPillars(Floor floor, bool isShow)
		{
			List<Pillar> pillars = floor.GetPillars();
			for (int index = 0; index < pillars.Count; index++)
			{
				pillars[index].GetRoot().SetActive(isShow);
			}
		}

		private void HideOrShowRails(Floor floor, bool isShow)
		{
			List<Rail> rails = floor.GetRails();
			for (int index = 0; index < rails.Count; index++)
			{
				rails[index].GetRoot().SetActive(isShow);
			}
		}

		private void HideOrShowCupboardItems(Floor floor, bool isShow)
		{
			List<CupboardItem> cupboardItems = floor.GetCupboardItems();
			for (int index = 0; index < cupboardItems.Count; index++)
			{
				cupboardItems[index].GetRoot().SetActive(isShow);
			}
		}

		private void HideOrShowGroups(Floor floor, bool isShow)
		{
			List<MinoLix.Game.Main.Group> groups = floor.GetGroups();
			for (int index = 0; index < groups.Count; index++)
			{
				groups[index].GetRoot().SetActive(isShow);
			}
		}

		private void HideOrShowLights(Floor floor, bool isShow)
		{
			List<EmLight> lights = floor.GetAllLights(true);
			for (int index = 0; index < lights.Count; index++)
			{
				lights[index].GetRoot().SetActive(isShow);
			}
		}

		/// <summary>
		/// Console command that logs the outer cupboard items and those of the current floor.
		/// </summary>
		[Console]
		public static void cup()
		{
			foreach(CupboardItem obj in House.Instance().m_OuterCupboardItems)
			{
				Debug.Log("outer cup ==" + obj.GetName());
			}
			foreach(CupboardItem obj in House.Instance().GetCurrentFloor().GetCupboardItems())
			{
				Debug.Log("cup ==" + obj.GetName());
			}
		}

		[Console]
		public static void grplog()
		{
			foreach (MinoLix.Game.Main.Group obj in House.Instance().GetAllGroup())
			{
				Debug.Log("fur name ==" + obj.GetName());
			}
		}

		[Console]
		public static void objgrplog()
		{
			foreach (ObjectGroup obj in House.Instance().GetAllObjGroup())
			{
				Debug.Log("ObjectGroup name ==" + obj.GetName());
			}
		}

		[Console]
		public static void isreplace()
		{
			Debug.Log("IsReplaceHouseModel== " + House.Instance().IsReplaceHouseModel);
			Debug.Log("m_nBathRoomCount " + House.Instance().HouseInfos.m_nBathRoomCount);
			Debug.Log("m_nHallCount " + House.Instance().HouseInfos.m_nHallCount);
			Debug.Log("m_nRoomCount " + House.Instance().HouseInfos.m_nRoomCount);
			Debug.Log("m_strFileAuthor " + House.Instance().HouseInfos.m_strFileAuthor);

			Debug.Log("m_strFileGuid " + House.Instance().HouseInfos.m_strFileGuid);
			Debug.Log("m_strFromGuid " + House.Instance().HouseInfos.m_strFromGuid);
			Debug.Log("m_strHouseAuthor " + House.Instance().HouseInfos.m_strHouseAuthor);

			Debug.Log("m_strHouseGuid " + House.Instance().HouseInfos.m_strHouseGuid);
			Debug.Log("m_strInitHouseGuid " + House.Instance().HouseInfos.m_strInitHouseGuid);
			Debug.Log("m_strInitPlanGuid " + House.Instance().HouseInfos.m_strInitPlanGuid);
			Debug.Log("m_houseType " + House.Instance().HouseInfos.m_eHouseType);
			Debug.Log("m_str3DGuid " + House.Instance().m_str3DGuid);
			
		}

		/// <summary>
		/// Writes a summary of the plan and each floor to stuff.txt in the working directory,
		/// replacing any earlier file.
		/// </summary>
		[Console]
		private static void LogStuff()
		{
			using (FileStream fs = new FileStream("stuff.txt", FileMode.Create))
			{
				using (StreamWriter sw = new StreamWriter(fs))
				{
					sw.WriteLine("House name: " + House.Instance().m_HouseInfo.m_strName);
					sw.WriteLine("outer group count: " + House.Instance().m_OuterGroups.Count);
					sw.WriteLine("Floor count: " + House.Instance().m_Floors.Count);
					for(int i = 0; i < House.Instance().m_Floors.Count; i++)
					{
						Floor floor = House.Instance().m_Floors[i];
						sw.WriteLine("----floor " + i + " : " + floor.GetName() + " information----");
						sw.WriteLine("furniture count: " + floor.GetFurnitures().Count);
						sw.WriteLine("light count: " + floor.GetAllLights(true).Count);
						sw.WriteLine("windoor count: " + floor.GetWinDoors().Count);
						sw.WriteLine("wall hole count: " + floor.GetWallHoles().Count);
						sw.WriteLine("pillar count: " + floor.GetPillars().Count);
						sw.WriteLine("flue count: " + floor.GetFlues().Count);
						sw.WriteLine("rail count: " + floor.GetRails().Count);
						sw.WriteLine("room count: " + floor.GetRoomsCount());
					}
				}
			}
		}

		/// <summary>
		/// Logs per-room counts of furniture, object groups, groups and walls for the current
		/// floor.
		/// </summary>
		[Console]
		public static void PrintRoomInfo()
		{
			List<Room> rooms = House.Instance().GetCurrentFloor().GetRooms();
			for(int i = 0 ; i < rooms.Count; i++)
			{
				Debug.Log("-----------------------Room"+ i + "-----------------------");
				List<Furniture> furs = rooms[i].GetRoomFurnitures(false);
				Debug.Log("Furs  count =" + furs.Count);
				List<ObjectGroup> objGrps = rooms[i].GetRoomObjGroups();
				Debug.Log("ObjGrps  count =" + objGrps.Count);
				List<MinoLix.Game.Main.Group> grps = rooms[i].GetRoomGroups() ;
				Debug.Log("Grps  count =" + grps.Count);
				List<Wall> walls = rooms[i].GetWalls();
				Debug.Log("Wall  count =" + walls.Count);
			}
		}

		/// <summary>
		/// Logs the plan's list sizes, including the staging lists, and the object counts of each
		/// floor.
		/// </summary>
		[Console]
		private static void LogPrint()
		{
			Debug.Log("House name: " + House.Instance().m_HouseInfo.m_strName);
			Debug.Log("outer furniture count: " + House.Instance().m_OuterTempFurnitures.Count);
			Debug.Log("outer objgroup count: " + House.Instance().m_OuterTempObjGroups.Count);
			Debug.Log("outer group count: " + House.Instance().m_OuterGroups.Count);
			Debug.Log("Floor count: " + House.Instance().m_Floors.Count);
			Debug.Log("all cupboard count: " + House.Instance().GetAllCupboardItems().Count);
			for(int i = 0; i < House.Instance().m_Floors.Count; i++)
			{
				Floor floor = House.Instance().m_Floors[i];
				Debug.Log("----floor " + i + " : " + floor.GetName() + " information----");
				Debug.Log("furniture count: " + floor.GetFurnitures().Count);
				Debug.Log("objgroup count: " + floor.GetAllObjGroups().Count);
				Debug.Log("group count: " + floor.GetGroups().Count);
				Debug.Log("light count: " + floor.GetAllLights(true).Count);
				Debug.Log("windoor count: " + floor.GetWinDoors().Count);
				Debug.Log("wall hole count: " + floor.GetWallHoles().Count);
				Debug.Log("pillar count: " + floor.GetPillars().Count);
				Debug.Log("flue count: " + floor.GetFlues().Count);
				Debug.Log("rail count: " + floor.GetRails().Count);
				Debug.Log("room count: " + floor.GetRoomsCount());
			}
		}
	}
}
