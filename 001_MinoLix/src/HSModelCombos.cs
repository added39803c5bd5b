/*
 * Gathers the current house into a tree of info objects, serializes it to LitJson data, and
 * separately downloads a list of resources by GUID. ModelCombos reads the House singleton and
 * builds one FloorInfo per floor; each FloorInfo builds a RoomInfo per room. Each RoomInfo fills
 * its walls, furniture, object groups, groups and material GUID lists once, in its constructor,
 * and the Get...Json methods only convert those lists. MultiDownloads is a coroutine that first
 * requests resource info for every GUID, then downloads each resource, reporting progress and a
 * final success flag through its callback.
 */
using System;
using System.Collections.Generic;

using MinoLix;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Main;
using MinoLix.Net;
using MinoLix.RenderSetting;
using MinoLix.Game;
using MinoLix.TileSpace;
using LitJson;
using MinoLix.Impl;
using MinoLix.Tool;
using UnityEngine;
using MinoLix.DataMgr;
using MinoLix.HUD;
using MinoLix.UIMgr;
using MinoLix.Game.WinDoor;

/// <summary>
/// Per-part material record; RoomInfo reads AssetId from each entry to collect material GUIDs.
/// </summary>
public class MatPartInfo
{
    public bool IsMulti;
    public string ID = "";
    public string SubID = "";
    public string PartName = "";
    public string AssetId = "";
    public string Name = "";
    public string Bussiness = "";
}
/// <summary>
/// One floor: its start height as a string and one RoomInfo per room, filled when constructed.
/// </summary>
public class FloorInfo
{
    public String m_fStartHeight = "";
    private List<RoomInfo> m_lstRoomInfo = new List<RoomInfo>();

    public FloorInfo(Floor floor)
    {
        m_fStartHeight = floor.GetStartHeight().ToString();
        List<Room>  rooms = floor.GetRooms();

        for ( int i = 0; i < rooms.Count; i++ )
        {
            RoomInfo roomInfo = new RoomInfo(rooms[i]);

            m_lstRoomInfo.Add(roomInfo);
        }
    }

    public JsonData GetFloorJson()
    {
        JsonData floorData = new JsonData();

        floorData["startHeight"] = m_fStartHeight;

        // A floor with no rooms gets no rooms key at all, not an empty array.
        if ( m_lstRoomInfo.Count != 0 )
        {
            floorData["rooms"] = new JsonData();
            foreach (RoomInfo roomInfo in m_lstRoomInfo)
            {
                floorData["rooms"].Add( roomInfo.GetRoomJsonData() );
            }
        }
        
        return floorData;
    }
}

/// <summary>
/// One room's data; every list here is filled only in the constructor.
/// </summary>
public class RoomInfo
{
    private string RoomTag = "";

    private List<ObjGroupDataInfo> m_objGroupInfo = new List<ObjGroupDataInfo>();
    private List<SingleDetailInfo> m_lstFursInfo = new List<SingleDetailInfo>(); 
    private List<GroupDetailInfo> m_lstCupGroup = new List<GroupDetailInfo>();
    private List<WallInfo> m_lstWall = new List<WallInfo>(); 

    /// <summary>
    /// Material GUIDs from furniture, object groups and groups, each kept once, followed by the
    /// room floor material.
    /// </summary>
    private List<string> m_lstMatGuid = new List<string>();

    /// <summary>
    /// Tile-zone and wave-line area material GUIDs, non-empty and each kept once; window and door
    /// GUIDs are kept the same way in their own list.
    /// </summary>
    private List<string> m_TileZoneMaterialsGuid = new List<string>();
    private List<string> m_WindoorMaterialsGuid = new List<string>();  

    public RoomInfo(Room room)
    {
        RoomTag = room.RoomName;

        List<Furniture> lstFurnitures = room.GetRoomFurnitures(false);
        List<ObjectGroup> lstObjGroup = room.GetRoomObjGroups();
        List<Group> lstGroup = room.GetRoomGroups();

        foreach (var item in lstFurnitures)
        {
            var single = item.GetDataInfo();
            // A null data info is skipped here, together with its material loop.
            if ( single == null )
            {
                continue;
            }
            m_lstFursInfo.Add(single);

            foreach (MatPartInfo info in single.m_lstMats)
            {
                if ( !m_lstMatGuid.Contains(info.AssetId) )
                {
                    m_lstMatGuid.Add(info.AssetId);
                }
            }
        }
        foreach (var item in lstObjGroup)
        {
            var objGroup = item.DataInfo;
            if ( objGroup == null )
            {
                continue;
            }
            m_objGroupInfo.Add(objGroup);

            foreach (var single in objGroup.SingleInfos)
            {
                foreach (MatPartInfo info in single.m_lstMats)
                {
                    if ( !m_lstMatGuid.Contains(info.AssetId) )
                    {
                        m_lstMatGuid.Add(info.AssetId);
                    }
                }
            }
        }
        // Every group is added with its GroupInfo, and its single infos' material GUIDs are merged
        // into the same list as above.
        foreach (var item in lstGroup)
        {
            m_lstCupGroup.Add(item.GroupInfo);

            foreach (var single in item.GroupInfo.SingleDetailInfos)
            {
                foreach (MatPartInfo info in single.m_lstMats)
                {
                    if ( !m_lstMatGuid.Contains(info.AssetId) )
                    {
                        m_lstMatGuid.Add(info.AssetId);
                    }
                }
            }
        }

        // The room's floor material GUID is appended after all furniture and group materials.
        var RoomFloorMaterial = room.HSFloorMaterial;
        m_lstMatGuid.Add(RoomFloorMaterial.AssetID);


        List<Wall> lstWall = room.GetWalls();
        foreach (var item in lstWall)
        {
            WallInfo wallInfo = new WallInfo(item,room);
            m_lstWall.Add(wallInfo);
        }

        List<TileZone> tiles = room.GetRoomTileZones();
        if (tiles != null)
        {
            foreach (var item in tiles)
            {
                MatData info = item.TileData.MatData;
                for (int i = 0; i < info.MatInfos.Count; i++)
                {
                    string assetId = info.MatInfos[i].Guid;
                    // Empty GUIDs are dropped and each GUID is stored once.
                    if (!string.IsNullOrEmpty(assetId) && !m_TileZoneMaterialsGuid.Contains(assetId))
                    {
                        m_TileZoneMaterialsGuid.Add(assetId);
                    }
                }

            }
        }
        // Wave-line area materials share the tile-zone list, so a GUID found in both sources is
        // stored once.
        List<Area> areas = room.GetWaveLineArea();
        if (areas != null)
        {
            foreach (var item in areas)
            {
                string assetId = item.AreaMaterial.AssetID;
                if (!string.IsNullOrEmpty(assetId) && !m_TileZoneMaterialsGuid.Contains(assetId))
                {
                    m_TileZoneMaterialsGuid.Add(assetId);
                }
            }
        }

        // Windows and doors come from this room's own floor.
        List<WinDoorBase> WinDoorBases = room.GetOwner<Floor>().GetWinDoorsFromRoom(room);
        if (WinDoorBases != null)
        {
            foreach (WinDoorBase windoor in WinDoorBases)
            {
                List<Object3DMaterialInfo> infos = windoor.GetChangeMaterialInfos();
                for (int i = 0; i < infos.Count; i++)
                {
                    string assetId = infos[i].Material.AssetID;
                    if (!string.IsNullOrEmpty(assetId) && !m_WindoorMaterialsGuid.Contains(assetId))
                    {
                        m_WindoorMaterialsGuid.Add(assetId);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The keys walls, furs, objGrp and grp appear only when their list is non-empty, while
    /// matGuidList is always assigned.
    /// </summary>
    public JsonData GetRoomJsonData()
    {
        JsonData roomJson = new JsonData();

        roomJson["tag"] = RoomTag.ToString();

        if ( m_lstWall.Count != 0 )
        {
            roomJson["walls"] = new JsonData();
            foreach (var wallInfo in m_lstWall)
            {
                roomJson["walls"].Add(wallInfo.GetWallJsonData());
            }
        }

        if ( m_lstFursInfo.Count != 0 )
        {
            roomJson["furs"] = new JsonData();
            foreach (var singleInfo in m_lstFursInfo)
            {
                roomJson["furs"].Add(singleInfo.GetSingleJson());
            }
        }

        if ( m_objGroupInfo.Count != 0 )
        {
            roomJson["objGrp"] = new JsonData();
            foreach (var dataInfo in m_objGroupInfo)
            {
                roomJson["objGrp"].Add(dataInfo.ToJsonData());
            }
        }

        if ( m_lstCupGroup.Count != 0 )
        {
            roomJson["grp"] = new JsonData();
            foreach (var dataInfo in m_lstCupGroup)
            {
                roomJson["grp"].Add(dataInfo.GetGroupJson());
            }
        }
        // Order in matGuidList is tile-zone and area GUIDs, then window and door GUIDs, then
        // furniture and floor GUIDs; a GUID found in two of these lists appears once per list.
        roomJson["matGuidList"] = new JsonData();

        if ( m_TileZoneMaterialsGuid.Count > 0 )
        {
            foreach (string matId in m_TileZoneMaterialsGuid)
            {
                roomJson["matGuidList"].Add(matId);
            }
        }
        if (m_WindoorMaterialsGuid.Count > 0)
        {
            foreach (string matId in m_WindoorMaterialsGuid)
            {
                roomJson["matGuidList"].Add(matId);
            }
        }
        if ( m_lstMatGuid.Count > 0 )
        {
            foreach (string matId in m_lstMatGuid)
            {
                roomJson["matGuidList"].Add(matId);
            }
        }


        return roomJson;
    }
}


/// <summary>
/// A wall's inner endpoints as three-decimal strings plus one material GUID; these public fields
/// are what GetWallJsonData emits.
/// </summary>
public class WallInfo
{
    /* Wall Data */
    public string Fst = "";
    public string Sec = "";

    public string MatGuid = "";

    public WallInfo( Wall wall, Room room )
    {
        Fst = wall.InterStart.ToString("f3");
        Sec = wall.InterEnd.ToString("f3");

        // Faces without a material are skipped; when several faces have one, the last wins, so
        // faces A, null, B give B's GUID.
        foreach (var face in wall.GetFaces(room))
        {
            if ( face == null || face.m_Material == null )
            {
                continue;
            }

            MatGuid = face.m_Material.AssetID;
        }
    }

    public JsonData GetWallJsonData()
    {
        // Round-trips through LitJson so the public fields Fst, Sec and MatGuid become JsonData
        // keys.
        JsonData wallData = JsonMapper.ToObject(JsonMapper.ToJson(this));

        return wallData;
    }
}

/// <summary>
/// Built from the House singleton in its constructor; CombosGuid starts empty and is not set here.
/// </summary>
public class ModelCombos
{
    /* House Data */
    public int FloorCount = 0;


    public string FileGuid = "";
    public string HouseGuid = "";
    public string Author = "";
    public string CombosGuid = "";

    public List<FloorInfo> m_lstFloorInfo = new List<FloorInfo>();

    public ModelCombos() {
        InitData();
    }

    /// <summary>
    /// Appends to m_lstFloorInfo, so calling it again after construction adds each floor a second
    /// time.
    /// </summary>
    public void InitData() {
        HouseInfo houseInfo = Sington<House>.Instance().HouseInfos;

        FileGuid = houseInfo.m_strFileGuid;
        HouseGuid = houseInfo.m_strHouseGuid; 
        Author = houseInfo.m_strHouseAuthor;

        // FloorCount comes from GetFloorCount, separately from the list of floors read below.
        FloorCount = Sington<House>.Instance().GetFloorCount();

        List<Floor> lstFloors = Sington<House>.Instance().GetFloors();

        for ( int i = 0; i < lstFloors.Count; i++ )
        {
            FloorInfo floorInfo = new FloorInfo(lstFloors[i]);
            m_lstFloorInfo.Add(floorInfo);
        }
    }

    public JsonData GetModelCombosJson()
    {
        JsonData jsonData = new JsonData();

        jsonData["fileGuid"] = FileGuid;
        jsonData["houseGuid"] = HouseGuid;
        jsonData["author"] = Author;
        jsonData["comboGuid"] = CombosGuid;
        jsonData["floorCount"] = FloorCount;

        if ( m_lstFloorInfo.Count != 0 )
        {
            jsonData["floors"] = new JsonData();
            foreach (var floorInfo in m_lstFloorInfo)
            {
                jsonData["floors"].Add(floorInfo.GetFloorJson());
            }
        }

        return jsonData;
    }
}

/// <summary>
/// Meant to be iterated as a coroutine; the callback gets the group GUID and whether every download
/// succeeded.
/// </summary>
public class MultiDownloads
{
    public List<string> m_lstResGuid;
    public string       m_objGroupGuid;
    private Action<String, bool> m_onEndDownload;

    /// <summary>
    /// Progress fraction from 0 to 1; it is -1 until the first successful download.
    /// </summary>
    public float m_downloadPercentage = -1;

    public MultiDownloads(string guid, List<string> lstResGuid, Action<String, bool> onEndDownload)
    {
        m_objGroupGuid = guid;
        m_lstResGuid = lstResGuid;
        m_onEndDownload = onEndDownload;

    }

    /// <summary>
    /// Phase one requests info for each GUID in order and stops at the first failure, reporting
    /// false; phase two then runs the prepared downloads one by one.
    /// </summary>
    public System.Collections.IEnumerator BeginMultiDownloads()
    {
        DownloadRes[] downloadres = new DownloadRes[m_lstResGuid.Count];
        for (int i = 0; i < m_lstResGuid.Count; i++)
        {
            DownloadResInfo downloadResInfo = DownloadResInfo.PostRequestDownloadResInfo(m_lstResGuid[i]);
            // Each yield waits on one request, so the info requests run one after another.
            yield return new AsyncNetOp(downloadResInfo);

            if ( downloadResInfo.IsUploadSuccess() )
            {
                Resource res = downloadResInfo.GetResource();
                downloadres[i] = DownloadRes.PostDowloadRes(res, "");
            }
            else
            {
                if ( m_onEndDownload != null )
                {
                    m_onEndDownload(m_objGroupGuid,false);
                }
                Sington<UIHelper>.Instance().LogMessage("资源信息请求失败！ : " + downloadResInfo.GetErrorMsg(), MessageColor.Black);
                // Ends the coroutine here, so no download from phase two starts.
                yield break;
            }
        }

        // downloadCnt counts down on each success, so the final flag is true only when none
        // failed.
        int downloadCnt = m_lstResGuid.Count;
        for (int i = 0; i < m_lstResGuid.Count; i++)
        {
            yield return new AsyncNetOp(downloadres[i]);
            if ( downloadres[i].IsDownloadSuccess() )
            {
                // Progress uses the index, so with 4 resources a success at i = 2 sets 0.75 even
                // if an earlier one failed.
                m_downloadPercentage = (float)(i + 1) / (float)(m_lstResGuid.Count);
                downloadCnt--;
            }
            else
            {
                Sington<UIHelper>.Instance().LogMessage("资源下载失败！ : " + downloadres[i].GetErrorMsg(), MessageColor.Black);
            }
        }

        // With an empty GUID list both loops are skipped and the callback receives true.
        if ( m_onEndDownload != null )
        {
            m_onEndDownload(m_objGroupGuid,(downloadCnt == 0));
        }

        yield break;
    }


    /// <summary>
    /// Scales the fraction to percent: 0.75 becomes 75, and the initial -1 becomes -100.
    /// </summary>
    public float GetPercentage()
    {
        return m_downloadPercentage * 100;
    }
}
