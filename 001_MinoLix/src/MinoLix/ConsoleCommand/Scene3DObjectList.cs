/*
 * Console command that writes a text list of the resource IDs and names used by the current scene.
 * It first walks every MonoActor for its spawn resource and changed materials. It then covers
 * every wall face of the current floor, and finally each room's floor and ceiling material. One
 * list of seen material IDs is shared across all these passes, so a material appears once however
 * many places use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.ResManager;
using MinoLix.Tool;

namespace MinoLix.ConsoleCommand
{
    class Scene3DObjectList
    {
        [Console]
        static void ExportObjectList()
        {
            string path = null;

            // A zero result from the save dialog ends the command without a message.
            if (PritaDex.Utility.StaticFuncs.DisplaySaveDialog(Utility.PcWindowsSetting.ParentHandle, "保存为", "", "", "txt", "txt文件|*.txt", ref path) == 0)
                return;
            if (string.IsNullOrEmpty(path))
            {
                Sington<UIHelper>.Instance().LogMessage("选择路径错误", HUD.MessageColor.Black);
                return;
            }

            MonoActor[] actorArray = UnityEngine.Object.FindObjectsOfType<MonoActor>();
            StringBuilder sb = new StringBuilder(2048);

            Resource tempRes = null;
            List<Object3DMaterialInfo> mat_list = null;
            // Material asset IDs already handled. Spawn resources are not added here, so an
            // actor's own resource line can repeat across actors.
            List<string> res_id = new List<string>();

            for (int i = 0; i < actorArray.Length; i++)
            {
                Object3D obj3D = actorArray[i].GetObject3D();
                // An actor whose spawn user data is not a Resource adds no line of its own, but
                // its materials are still listed.
                tempRes = obj3D.GetSpawnInfo().GetUserData() as DatabaseTableObj.Resource;
                if (tempRes != null)
                    sb.AppendLine(string.Format("ResID : {0}   ResName : {1} ", tempRes.Guid, tempRes.Name));

                mat_list = obj3D.GetChangeMaterialInfos();
                if (mat_list.Count != 0)
                {
                    for (int j = 0; j < mat_list.Count; j++)
                    {
                        string matId = mat_list[j].Material.AssetID;
                        if (!res_id.Contains(matId))
                        {
                            // The ID is recorded even when the lookup below finds no resource, so
                            // an unknown ID is tried once and then skipped without output.
                            res_id.Add(matId);
                            Resource matRes = Sington<ResourceManager>.Instance().GetResourcesByGuid(matId);
                            if (matRes != null)
                                sb.AppendLine(string.Format("ResID : {0}   ResName : {1} ", matRes.Guid, matRes.Name));
                        }
                    }
                }
            }

            //房间地面墙面
            House house = Sington<House>.Instance();
            Floor curFloor = house.GetCurrentFloor();
            //墙上所有面
            List<Wall> wallList = curFloor.GetWalls();
            // Walls come before rooms, so if a wall face and a room floor share an asset ID, only
            // the wall pass writes its line.
            for (int i = 0; i < wallList.Count; i++)
            {
                List<FaceInfo> faceList = wallList[i].GetAllFaces();
                for (int j = 0; j < faceList.Count; j++)
                {
                    EmMaterial matRes = faceList[j].m_Material;
                    if (!res_id.Contains(matRes.AssetID))
                    {
                        res_id.Add(matRes.AssetID);
                        Resource matRes2 = Sington<ResourceManager>.Instance().GetResourcesByGuid(matRes.AssetID);
                        if (matRes2 != null)
                            sb.AppendLine(string.Format("ResID : {0}   ResName : {1} ", matRes2.Guid, matRes2.Name));
                    }
                }
            }

            List<Room> roomList = curFloor.GetRooms();
            for (int i = 0; i < roomList.Count; i++)
            {
                EmMaterial room_floor = roomList[i].HSFloorMaterial;
                if (!res_id.Contains(room_floor.AssetID))
                {
                    res_id.Add(room_floor.AssetID);
                    Resource matRes = Sington<ResourceManager>.Instance().GetResourcesByGuid(room_floor.AssetID);
                    if (matRes != null)
                        sb.AppendLine(string.Format("ResID : {0}   ResName : {1} ", matRes.Guid, matRes.Name));
                }
            }

            // Ceilings get their own loop after all floors, so the output lists every floor
            // material before any ceiling material.
            for (int i = 0; i < roomList.Count; i++)
            {
                EmMaterial room_ceilling = roomList[i].HSCeilingMaterial;
                if (!res_id.Contains(room_ceilling.AssetID))
                {
                    res_id.Add(room_ceilling.AssetID);
                    Resource matRes = Sington<ResourceManager>.Instance().GetResourcesByGuid(room_ceilling.AssetID);
                    if (matRes != null)
                        sb.AppendLine(string.Format("ResID : {0}   ResName : {1} ", matRes.Guid, matRes.Name));
                }
            }

            WriteTxt(path, sb.ToString());
            Sington<UIHelper>.Instance().LogMessage("导出成功", HUD.MessageColor.Black);
        }

        static void WriteTxt(string path, string content)
        {
            // FileMode.Create overwrites an existing file, and disposing the writer flushes the
            // text before the stream closes.
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.Write(content);
            }
        }
    }
}
