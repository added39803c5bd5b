/*
 * Creates and tracks the on-screen thickness panels for drop ceilings. Initialize must run first:
 * it stores the meters-to-screen converter and instantiates the canvas prefab once, keeping its
 * InputPanel as a template. Each AddDescribe clones that template under the canvas and binds it to
 * a new DropCeilingDescribe. The describe is recorded by ceiling in one map, while the cloned
 * panel objects go into a second map so Clear can destroy them. RemoveDescribe also prunes the
 * ceiling's outline segment describes held by DescribeManager.
 */
using MinoLix.Game.HouseManager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MinoLix.DropCeilings;
using MinoLix.UIMgr;
using MinoLix.OM;

namespace MinoLix.DescribeMgr
{
    public class DropCeilDescribrMgr : Sington<DropCeilDescribrMgr>
    {
        private GameObject m_goCanvas;
        private GameObject m_goPanel;

        public delegate Vector2 DelMeterToScreen(Vector2 ptInOpLayer);
        /// <summary>
        /// Must be set by Initialize before any describe is positioned; MeterToScreen calls it
        /// without a null check.
        /// </summary>
        DelMeterToScreen m_delMeterToScreen;

        public delegate void OnClickEditArea();

        /// <summary>
        /// One describe per ceiling; AddDescribe uses Dictionary.Add, so adding the same ceiling
        /// twice throws ArgumentException.
        /// </summary>
        Dictionary<MinoLix.DropCeilings.DropCeiling, DropCeilingDescribe> m_Dic
            = new Dictionary<MinoLix.DropCeilings.DropCeiling, DropCeilingDescribe>();

        Dictionary<MinoLix.DropCeilings.DropCeiling, List<GameObject>> m_dicListObj
            = new Dictionary<MinoLix.DropCeilings.DropCeiling, List<GameObject>>();
        
        public void Initialize(DelMeterToScreen delMeterToScreen)
        {
            m_delMeterToScreen = delMeterToScreen;
            // Only the first call loads the prefab; later calls just replace the converter.
            if (m_goCanvas == null && m_goPanel == null)
            {
                m_goCanvas = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/UI/DropCeilingDescribe"));
                m_goPanel = m_goCanvas.transform.Find("InputPanel").gameObject;
            }
        }

        // 根据天花板几何信息创建一个注释面板
        public void AddDescribe(DropCeiling dropCeil, DropCeilingDescribe.OnClickEditArea onClickEditArea = null)
        {
            if (null == dropCeil)
            {
                return;
            }
            m_goCanvas.SetActive(true);
            // MeterToScreen is passed as a method group because the describe's delegate type is a
            // different type, even though both have the same signature.
            DropCeilingDescribe dropCeilDescribe = new DropCeilingDescribe(dropCeil, MeterToScreen);
            m_Dic.Add(dropCeil, dropCeilDescribe);
            GameObject clonePanel = GameObject.Instantiate(m_goPanel);

            if(m_dicListObj.ContainsKey(dropCeil))
            {
                m_dicListObj[dropCeil].Add(clonePanel);
            }
            else
            {
                List<GameObject> listGo = new List<GameObject>();
                listGo.Add(clonePanel);
                m_dicListObj.Add(dropCeil, listGo);
            }
            // Passing false keeps the clone's local layout instead of preserving its world
            // position under the new parent.
            clonePanel.transform.SetParent(m_goCanvas.transform, false);
            dropCeilDescribe.BindView(clonePanel);
        }


       public DropCeilingDescribe GetDescribe(DropCeiling ceil)
        {
            DropCeilingDescribe describe = null;
            m_Dic.TryGetValue(ceil, out describe);
            return describe;
        }

        // 移除天花板注释
        // dropCeiling: 天花板
        public void RemoveDescribe(Room room,DropCeiling dropCeil)
        {
            // Does nothing unless the ceiling is registered and a room is given. After destroying
            // the panel, it collects the layer segments between consecutive ring vertices that
            // belong to exactly one ring. Each segment describe in DescribeManager's list whose
            // segment is null or equals one of those is then removed and destroyed. Describes on
            // segments shared with another ring stay.
            if (!m_Dic.ContainsKey(dropCeil)||room == null)
            {
                return;
            }
            m_Dic[dropCeil].Destroy();
            m_Dic.Remove(dropCeil);

            List<WallSegmentDescribe> dropCeilSegDesList = Sington<DescribeManager>.Instance().GetDropCeiliDescribeWithDropCeil(dropCeil);
            List<OperationVertex> opVList = dropCeil.GetRing().GetVertexArray();
            List<WallSegmentDescribe> removedSegDesList = new List<WallSegmentDescribe>();

            OperationLayer opLayerRoom = room.GetDropCeilsLayer();
            // Consecutive pairs only, so n vertices give n-1 segments to look up.
            int iLen = opVList.Count - 1;
            List<Segment> listSeg = new List<Segment>();
            for (int i = 0; i < iLen; i++)
            {
                Segment seg = opLayerRoom.GetSegment(opVList[i], opVList[i + 1]);
                if (null != seg && 1 == seg.GetReleatedRingsCount())
                listSeg.Add(seg);
            }

            for (int i = 0; i < dropCeilSegDesList.Count; ++i)
            {
                Segment seg = dropCeilSegDesList[i].GetSegment();
                if (seg == null)
                {
                    removedSegDesList.Add(dropCeilSegDesList[i]);
                    continue;
                }

                for (int j = 0; j < listSeg.Count; j++)
                {
                    Segment seg_ = listSeg[j];
                    if (seg.Equals(seg_))
                    {
                        removedSegDesList.Add(dropCeilSegDesList[i]);
                        break;
                    }
                }
            }

            // Removal runs as a separate pass so the list scanned above is not changed mid-loop.
            for(int i = 0; i < removedSegDesList.Count; ++i)
            {
                dropCeilSegDesList.Remove(removedSegDesList[i]);
                removedSegDesList[i].OnDestroy();
            }
        }


        // 清除场景中所有注释面板
        public void Clear()
        {
              // Destroys every tracked panel, then empties both maps; no describe method is
              // called.
              foreach (var item in m_dicListObj)
              {
                List<GameObject> listGo  = m_dicListObj[item.Key];
                for (int i = 0; i < listGo.Count; i++)
                {
                    GameObject.Destroy(listGo[i]);

                }
              }
            m_dicListObj.Clear();
            // 清除对应关系
            m_Dic.Clear();
        }

        public void Clear(DropCeiling dropCeiling)
        {
            // Destroys the panels tracked for this ceiling and drops it from both maps; an
            // unregistered ceiling leaves them unchanged.
            for (int i = 0; i < m_Dic.Count; i++)
            {
                if (m_Dic.ContainsKey(dropCeiling))
                {
                    foreach (GameObject go in m_dicListObj[dropCeiling])
                    {
                        GameObject.Destroy(go);
                    }
                    m_dicListObj.Remove(dropCeiling);
                }
                m_Dic.Remove(dropCeiling);
            }
        }


        public void ShowDescribe(DropCeiling dropCeil, bool bShow)
        {
            // An unknown ceiling is ignored; Show repositions the panel before toggling it.
            if (!m_Dic.ContainsKey(dropCeil))
            {
                return;
            }
            m_Dic[dropCeil].Show(bShow);
        }

        Vector2 MeterToScreen(Vector2 ptInOpLayer)
        {
            
            return m_delMeterToScreen(ptInOpLayer);
        }
    }
}
