/*
 * Keeps an in-memory table of tile and layout data pairs keyed by string, saves it to a text file
 * beside the house file, and reloads it from a folder. SaveTileDataPacks writes each entry as a
 * four-line record. LoadTileDataPacks reads records back with the same four-line stride, so every
 * Serialize output must fit on one line. Two console commands import a tile definition from an XML
 * file, convert it through JSON into TileData, and hand it to the floor or wall-face model
 * builders.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.DataMgr;
using Newtonsoft.Json.Linq;
using MinoLix.Tool;
using MinoLix.HUD;
using PritaDex.Utility;
using MinoLix.Utility;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// Pairs one TileData with its LayoutData; the save routine serializes both fields, so neither
    /// may be null when a pack is stored.
    /// </summary>
    public class TileDataPack
    {
        public TileData TileData;
        public LayoutData LayoutData;

        public TileDataPack()
        {
        }
    }

    public class TileDataManager : Sington<TileDataManager>
    {
        /// <summary>
        /// Shared table that every method below reads or writes; its keys become the record headers
        /// in the saved file.
        /// </summary>
        public Dictionary<string, TileDataPack> m_dicSaveTDPack = new Dictionary<string, TileDataPack>();

        /// <summary>
        /// 添加/更新存储
        /// </summary>
        public void AddSaveTileDataPack(string key, TileDataPack pack)
        {
            // An existing key is overwritten rather than rejected, so adding the same key twice
            // keeps only the later pack.
            if (m_dicSaveTDPack.ContainsKey(key))
            {
                m_dicSaveTDPack[key] = pack;
                return;
            }
            m_dicSaveTDPack.Add(key, pack);
        }

        /// <summary>
        /// 删除存储
        /// </summary>
        public void RemoveSaveTileDataPack(string key)
        {
            // Removing an unknown key does nothing.
            if (m_dicSaveTDPack.ContainsKey(key))
            {
                m_dicSaveTDPack.Remove(key);
            }
        }

        public void ClearAll()
        {
            m_dicSaveTDPack.Clear();
        }

        /// <summary>
        /// 得到键对应的存储值
        /// </summary>
        public TileDataPack GetTileDataPack(string key)
        {
            // An unknown key gives null instead of throwing, so callers must check the result.
            if (m_dicSaveTDPack.ContainsKey(key))
            {
                return m_dicSaveTDPack[key];
            }
            return null;
        }

        public string SaveTileDataPacks(string HousePath)
        {
            // The file goes into the folder that holds HousePath, under the fixed name in
            // fileName; LoadTileDataPacks must be given that same folder.
            string fullPath = Path.Combine(Path.GetDirectoryName(HousePath), fileName);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, TileDataPack> kvp in m_dicSaveTDPack)
            {
                // Each record is the key, the tile line, the layout line and a blank line, so
                // every record is exactly four lines for the loader.
                sb.AppendLine(kvp.Key);
                sb.AppendLine(kvp.Value.TileData.Serialize());
                sb.AppendLine(kvp.Value.LayoutData.Serialize());
                sb.AppendLine();
            }

            // With no packs the builder stays empty; any old file is then deleted and an empty
            // string is returned instead of a path.
            if (sb.Length > 0)
            {
                File.WriteAllText(fullPath, sb.ToString());
                return fullPath;
            }
            else
            {
                if(File.Exists(fullPath))
                    EmFile.Delete(fullPath);
            }
            return "";
        }

        public bool LoadTileDataPacks(string folderPath)
        {
            // Clearing first means that after a missing or broken file the table is empty or
            // partly filled, and never mixed with earlier entries.
            ClearAll();
            string fullPath = Path.Combine(folderPath, fileName);
            if (File.Exists(fullPath))
            {
                try
                {
                    var lines = File.ReadAllLines(fullPath);
                    // Integer division drops any trailing partial record; for example, 9 lines
                    // give two records and the ninth line is ignored.
                    for (int i = 0; i < lines.Length / 4; ++i)
                    {
                        // Trim strips stray whitespace or carriage returns around each line before
                        // it is parsed.
                        string key = lines[i * 4 + 0].Trim();
                        string td = lines[i * 4 + 1].Trim();
                        string layout = lines[i * 4 + 2].Trim();

                        TileData tileData = TileData.DeSerialize(td);
                        LayoutData layoutData = LayoutData.DeSerialize(layout);
                        AddSaveTileDataPack(key, new TileDataPack { TileData = tileData, LayoutData = layoutData });
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged; packs read before the failing record stay in the
                    // table, and the method still returns true.
                    UnityEngine.Debug.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            }
            return true;
        }

        private string fileName = "TileDataPacks.txt";
        
        [Console]
        static void ImportFloorTileData()
        {
            string file = null;
            int result = StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "导入地砖文本数据", "xml文件|*.xml||", ref file);
            // A result of 0 from the file dialog ends the command with no further action.
            if (result == 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(file))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver set, the document does not fetch external entities or DTDs
                // while loading.
                doc.XmlResolver = null;
                doc.Load(file);
                XmlNode tileNode = doc.SelectSingleNode("tile");
                if (tileNode == null)
                {
                    UIHelper.Instance().LogMessage("数据解析错误", MessageColor.Black);
                    return;
                }

                // SerializeXmlNode wraps the element under its own name, giving a JSON object
                // whose key is "tile"; that value is serialized again and then read as TileData.
                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeXmlNode(tileNode));
                if (!dic.ContainsKey("tile"))
                {
                    UIHelper.Instance().LogMessage("数据解析错误", MessageColor.Black);
                    return;
                }

                TileData data = JsonConvert.DeserializeObject<TileData>(JsonConvert.SerializeObject(dic["tile"]));
                if (data == null)
                {
                    UIHelper.Instance().LogMessage("数据解析错误", MessageColor.Black);
                    return;
                }

                TileStyleInfo tileStyleInfo = new TileStyleInfo();
                tileStyleInfo.TileData = data;
                // TileParamsData is dereferenced without a null check, so the imported XML must
                // supply it.
                tileStyleInfo.TileType = data.TileParamsData.Type;

                // The imported tile style goes to whichever area the area operation currently has
                // as its operation area.
                Game.AreaOpe.AreaOperation.Instance().CreateCustomModel(Game.AreaOpe.AreaOperation.Instance().CurOperationArea, tileStyleInfo);
            }
        }

        [Console]
        static void ImportWallFaceTileData()
        {
            string file = null;
            int result = StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, "导入墙砖文本数据", "xml文件|*.xml||", ref file);
            if (result == 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(file))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(file);
                XmlNode tileNode = doc.SelectSingleNode("tile");
                if (tileNode == null)
                {
                    UIHelper.Instance().LogMessage("数据解析错误", MessageColor.Black);
                    return;
                }

                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeXmlNode(tileNode));
                if (!dic.ContainsKey("tile"))
                {
                    UIHelper.Instance().LogMessage("数据解析错误", MessageColor.Black);
                    return;
                }

                TileData data = JsonConvert.DeserializeObject<TileData>(JsonConvert.SerializeObject(dic["tile"]));
                if (data == null)
                {
                    UIHelper.Instance().LogMessage("数据解析错误", MessageColor.Black);
                    return;
                }

                TileStyleInfo tileStyleInfo = new TileStyleInfo();
                tileStyleInfo.TileData = data;
                tileStyleInfo.TileType = data.TileParamsData.Type;

                // A selected waist line takes priority; otherwise the tile is applied to the
                // selected wall-face area.
                var waist = WallFace.WallFaceOperation.Instance().SelectedWaistLine;
                if (waist != null)
                {
                    WallFace.WallFaceAreaMgr.Instance().CreateCustomModel(waist, tileStyleInfo);
                }
                else
                {
                    WallFace.WallFaceAreaMgr.Instance().CreateCustomModelByTileStyleInfo(WallFace.WallFaceOperation.Instance().SelectedArea, tileStyleInfo);
                }
            }
        }
    }
}
