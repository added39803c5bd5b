/*
 * Holds the wave line strip areas of one tile and keeps their materials and scales in step with a
 * TileData record. Each area is either a corner or a non-corner area, according to its IsCorner
 * flag. PaveStyle.wujiaozhuan uses a single material slot for the non-corner areas, while
 * PaveStyle.youjiaozhuan uses two: corners first, then non-corner areas. The material change
 * methods edit the areas and then call GetMatData, which rebuilds TileData.MatData from the first
 * area of each group. SerializeOut stores TileData as a tile data pack under a new guid, and
 * SerializeIn looks that pack up again.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.DataMgr;
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
using MinoLix.TileSpace;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace MinoLix.Game.HouseManager
{
    public class WaveLines : ICoroutineTool
    {
        /// <summary>
        /// The live list; GetAreas returns this same reference, so callers see later additions and
        /// DeleteMe's Clear.
        /// </summary>
        private List<Area> m_WaveLines = new List<Area>();
        /// <summary>
        /// Default style; the PaveStyle getter also reports it whenever there are no wave line
        /// areas.
        /// </summary>
        private PaveStyle m_PaveStyle = PaveStyle.wujiaozhuan;
        /// <summary>
        /// Describes the strip tile: initial length and width, scales and material infos.
        /// </summary>
        private TileData m_tileData = new TileData();
        private TileStyleInfo m_StyleInfo = new TileStyleInfo();
        private string m_TileDataPackGuid = string.Empty;

        public WaveLines()
        {
        }

        public void AddWaveLine(Area area)
        {
            this.m_WaveLines.Add(area);
        }

        public void ChangeCornerAreasMaterial(string matGuid)
        {
            List<Area> cornerAreas = this.GetCornerAreas();
            for (int i = 0; i < cornerAreas.Count; i++)
            {
                // Each corner area gets its own new EmMaterial built from the same guid.
                cornerAreas[i].ChangeMaterial(new EmMaterial(matGuid), null);
            }
            this.GetMatData();
        }

        /// <summary>
        /// Expects at least one non-corner area. For wujiaozhuan only lstMatId[0] is read;
        /// otherwise [0] is used for corners and [1] for non-corner areas, the same order
        /// GetMatIdList returns.
        /// </summary>
        public void ChangeMaterial(List<string> lstMatId)
        {
            List<Area> noCornerAreas = this.GetNoCornerAreas();
            List<Area> cornerAreas = this.GetCornerAreas();
            if (this.m_PaveStyle == PaveStyle.wujiaozhuan)
            {
                // Only the first area's asset id is checked; when it already matches, the whole
                // group is left as it is.
                if (!noCornerAreas[0].AreaMaterial.AssetID.Equals(lstMatId[0]))
                {
                    for (int i = 0; i < noCornerAreas.Count; i++)
                    {
                        noCornerAreas[i].ChangeMaterial(new EmMaterial(lstMatId[0]), null);
                    }
                }
            }
            else
            {
                // Corner areas are optional, so an empty corner group is skipped.
                if ((cornerAreas.Count > 0) && !cornerAreas[0].AreaMaterial.AssetID.Equals(lstMatId[0]))
                {
                    for (int j = 0; j < cornerAreas.Count; j++)
                    {
                        cornerAreas[j].ChangeMaterial(new EmMaterial(lstMatId[0]), null);
                    }
                }
                if (!noCornerAreas[0].AreaMaterial.AssetID.Equals(lstMatId[1]))
                {
                    for (int k = 0; k < noCornerAreas.Count; k++)
                    {
                        noCornerAreas[k].ChangeMaterial(new EmMaterial(lstMatId[1]), null);
                    }
                }
            }
            this.GetMatData();
        }

        public void ChangeNoCornerAreasMaterial(string matGuid)
        {
            List<Area> noCornerAreas = this.GetNoCornerAreas();
            for (int i = 0; i < noCornerAreas.Count; i++)
            {
                noCornerAreas[i].ChangeMaterial(new EmMaterial(matGuid), null);
            }
            this.GetMatData();
        }

        public void DeleteMe()
        {
            for (int i = 0; i < this.m_WaveLines.Count; i++)
            {
                // Each area is deleted before the list is cleared, so Exist is false afterwards.
                this.m_WaveLines[i].DeleteMe();
            }
            this.m_WaveLines.Clear();
        }

        public List<Area> GetAreas()
        {
            return this.m_WaveLines;
        }

        public float GetAcreage()
        {
            // An empty or null list gives 0 rather than a sum.
            if ((this.m_WaveLines == null) || (this.m_WaveLines.Count == 0))
            {
                return 0f;
            }
            float num = 0f;
            for (int i = 0; i < this.m_WaveLines.Count; i++)
            {
                num += this.m_WaveLines[i].GetAcreage();
            }
            return num;
        }

        public List<Area> GetCornerAreas()
        {
            List<Area> list = new List<Area>();
            for (int i = 0; i < this.m_WaveLines.Count; i++)
            {
                if (this.m_WaveLines[i].IsCorner)
                {
                    list.Add(this.m_WaveLines[i]);
                }
            }
            return list;
        }

        public MatData GetMatData()
        {
            List<Area> noCornerAreas = this.GetNoCornerAreas();
            if (this.m_PaveStyle == PaveStyle.wujiaozhuan)
            {
                List<MatData.MatInfo> list = new List<MatData.MatInfo>();
                if (noCornerAreas.Count > 0)
                {
                    // Only the first non-corner area is sampled, on the premise that every area in
                    // a group shares one material.
                    list.Add(new MatData.MatInfo { Guid = noCornerAreas[0].AreaMaterial.AssetID, Material = noCornerAreas[0].AreaMaterial });
                }
                List<MatData.MatInfo> list1 = list;
                this.TileData.MatData.MatInfos = list1;
            }
            else if (this.m_PaveStyle == PaveStyle.youjiaozhuan)
            {
                List<Area> cornerAreas = this.GetCornerAreas();
                List<MatData.MatInfo> infoList = new List<MatData.MatInfo>();
                if (cornerAreas.Count > 0)
                {
                    // Corners go into slot 0 and non-corner areas into slot 1; with no corners the
                    // non-corner material takes slot 0.
                    infoList.Add(new MatData.MatInfo { Guid = cornerAreas[0].AreaMaterial.AssetID, Material = cornerAreas[0].AreaMaterial });
                }
                if (noCornerAreas.Count > 0)
                {
                    infoList.Add(new MatData.MatInfo { Guid = noCornerAreas[0].AreaMaterial.AssetID, Material = noCornerAreas[0].AreaMaterial });
                }
                // Any other pave style leaves MatInfos as it was, but the existing MatData is
                // still returned.
                this.TileData.MatData.MatInfos = infoList;
            }
            return this.TileData.MatData;
        }

        public List<string> GetMatIdList()
        {
            List<string> list = new List<string>();
            if (this.TileData != null)
            {
                // Material infos are built lazily from the areas the first time they are needed.
                if (!this.TileData.MatData.HasMat)
                {
                    this.GetMatData();
                }
                List<MatData.MatInfo> list2 = this.TileData.MatData.MatInfos;
                for (int i = 0; i < list2.Count; i++)
                {
                    // Empty guids are dropped, so the result can have fewer entries than MatInfos.
                    if (!string.IsNullOrEmpty(list2[i].Guid))
                    {
                        list.Add(list2[i].Guid);
                    }
                }
            }
            return list;
        }

        public List<Area> GetNoCornerAreas()
        {
            List<Area> list = new List<Area>();
            for (int i = 0; i < this.m_WaveLines.Count; i++)
            {
                if (!this.m_WaveLines[i].IsCorner)
                {
                    list.Add(this.m_WaveLines[i]);
                }
            }
            return list;
        }

        public bool SerializeIn(XmlDocument doc, XmlNode waveRoot, Area Owner)
        {
            string nodeValue = XmlWrapper.GetNodeValue(waveRoot, "PaveStyle");
            if (string.IsNullOrEmpty(nodeValue))
            {
                UnityEngine.Debug.LogWarning("[Area.SerializeIn] Invalid PaveStyle!");
            }
            else
            {
                // Enum.Parse throws on a non-empty value that names no PaveStyle member.
                this.PaveStyle = (PaveStyle) Enum.Parse(typeof(PaveStyle), nodeValue);
            }
            XmlNodeList list = waveRoot.SelectNodes("WaveLine");
            if ((list != null) && (list.Count > 0))
            {
                foreach (XmlNode node2 in list)
                {
                    Area area1 = new Area();
                    area1.SerializeIn(doc, node2);
                    // Each area is owned by the tile's inner area, not by this object.
                    area1.SetOwner(Owner);
                    this.AddWaveLine(area1);
                }
            }
            string str2 = XmlWrapper.GetNodeValue(waveRoot, "TileDataPackGuid");
            if (!string.IsNullOrEmpty(str2))
            {
                this.TileDataPackGuid = str2;
                TileDataPack tileDataPack = Sington<TileDataManager>.Instance().GetTileDataPack(this.TileDataPackGuid);
                if (tileDataPack == null)
                {
                    // Returning false makes TileArea.SerializeIn delete the wave lines loaded
                    // above.
                    return false;
                }
                // A copy, so later scale and material edits do not change the shared pack.
                this.TileData = tileDataPack.TileData.Copy();
            }
            else
            {
                string tileGuid = XmlWrapper.GetNodeValue(waveRoot, "TileInfoId");
                if (!string.IsNullOrEmpty(tileGuid))
                {
                    this.StyleInfo.Guid = tileGuid;
                    // Older data with only a TileInfoId fills TileData later through a coroutine,
                    // so TileData stays at its default until that coroutine finishes.
                    this.StartCoroutine(Sington<AreaOperation>.Instance().InitializeWaveLineTileData(this, this.StyleInfo));
                }
            }
            return true;
        }

        public void SerializeOut(XmlDocument doc, XmlNode waveRoot)
        {
            XmlWrapper.CreateNode(doc, waveRoot, "PaveStyle", this.PaveStyle.ToString());
            if (this.TileData != null)
            {
                // Each save makes a new guid and registers a copy of TileData under it, so saving
                // twice registers two packs.
                this.TileDataPackGuid = Guid.NewGuid().ToString();
                XmlWrapper.CreateNode(doc, waveRoot, "TileDataPackGuid", this.TileDataPackGuid);
                Sington<TileDataManager>.Instance().AddSaveTileDataPack(this.TileDataPackGuid, new TileDataPack { TileData = this.TileData.Copy(), LayoutData = new LayoutData() });
            }
            for (int i = 0; i < this.m_WaveLines.Count; i++)
            {
                XmlNode newChild = doc.CreateNode(XmlNodeType.Element, "WaveLine", null);
                this.m_WaveLines[i].SerializeOut(doc, newChild);
                waveRoot.AppendChild(newChild);
            }
        }

        public UnityEngine.Coroutine StartCoroutine(IEnumerator routine)
        {
            // WaveLines is not a component, so coroutines run on the SystemManager singleton's
            // component.
            return SingtonWithComponent<SystemManager>.Instance().StartCoroutine(routine);
        }

        public string TileDataPackGuid
        {
            get
            {
                return this.m_TileDataPackGuid;
            }
            set
            {
                this.m_TileDataPackGuid = value;
            }
        }

        public TileStyleInfo StyleInfo
        {
            get
            {
                return this.m_StyleInfo;
            }
            set
            {
                this.m_StyleInfo = value;
            }
        }

        public TileData TileData
        {
            get
            {
                return this.m_tileData;
            }
            set
            {
                this.m_tileData = value;
            }
        }

        public float XScale
        {
            get
            {
                return this.TileData.XScale;
            }
            set
            {
                this.TileData.XScale = value;
                List<Area> noCornerAreas = this.GetNoCornerAreas();
                // With a nonzero InitLength this reduces to 1 / value: for InitLength 600 and
                // value 2, 600 / 2 = 300, then 300 / 600 = 0.5. Only non-corner areas change.
                float num = this.TileData.InitLength / value;
                num = (1f * num) / this.TileData.InitLength;
                for (int i = 0; i < noCornerAreas.Count; i++)
                {
                    noCornerAreas[i].VScale = num;
                }
            }
        }

        public float YScale
        {
            get
            {
                return this.TileData.YScale;
            }
            set
            {
                this.TileData.YScale = value;
                List<Area> noCornerAreas = this.GetNoCornerAreas();
                for (int i = 0; i < noCornerAreas.Count; i++)
                {
                    // Example: InitWidth 300 and value 2 give UScale 150 on each non-corner area.
                    noCornerAreas[i].UScale = this.TileData.InitWidth / value;
                }
                noCornerAreas = this.GetCornerAreas();
                for (int j = 0; j < noCornerAreas.Count; j++)
                {
                    // Corner areas scale evenly in both directions: value 2 gives UScale and
                    // VScale of 0.5.
                    noCornerAreas[j].UScale = 1f / value;
                    noCornerAreas[j].VScale = 1f / value;
                }
            }
        }

        public bool Exist
        {
            get
            {
                // Wave lines count as present as soon as one area is in the list.
                return (this.m_WaveLines.Count > 0);
            }
        }

        public PaveStyle PaveStyle
        {
            get
            {
                if (this.Exist)
                {
                    return this.m_PaveStyle;
                }
                // With no areas the stored style is ignored, so callers always see wujiaozhuan.
                return PaveStyle.wujiaozhuan;
            }
            set
            {
                this.m_PaveStyle = value;
            }
        }
    }
}
