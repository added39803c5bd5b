/*
 * Builds and manages a cabinet group in a Unity scene: one main CupboardItem, sub items held under
 * a "SubObject" node beneath it, and optional table board and table foot slabs. A group is created
 * either from a JSON resource description (Create) or from saved XML (SerializeIn, which hands off
 * to a coroutine that first fetches any resource missing from the local database). Both routes end
 * in SpawnItems, which places each sub from its stored relative transform and calls BindItems to
 * wire ownership and capture GroupDetailInfo. Once every item reports initialized, table pieces
 * are spawned and a hole is cut into the top slab with a boolean mesh operation. SerializeOut
 * calls RefreshGroupInfo to re-sync relative data before writing XML, and the OnMove overrides
 * drag the main item and snap it beside neighbouring groups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.FilePathMgr;
using MinoLix.DatabaseTableObj;
using PritaDex.Utility;
using System.Xml;
using MinoLix.DataMgr;
using LitJson;
using MinoLix.Core;
using MinoLix.HUD;
using MinoLix.Impl;

namespace MinoLix.Game.Main
{
    /// <summary>
    /// The group's own m_GameObject is the scene root. Once sub items exist, MainItem sits beneath
    /// it and the subs sit beneath MainItem's SubObject child, so moving or rotating MainItem
    /// carries the subs and any table pieces parented to it. Each item bound or spawned here gets
    /// BelongGroup set back to this group.
    /// </summary>
    public class Group : MovableObject
    {
        /// <summary>
        /// Snapshot of the layout: main GUID, main materials and one SingleDetailInfo per sub,
        /// holding its transform relative to SubObject as ten-decimal strings. It is built by
        /// SetGroupInfo, rebuilt by SerializeIn and refreshed by RefreshGroupInfo. It goes stale
        /// while items move, which is why SerializeOut refreshes it first.
        /// </summary>
        public GroupDetailInfo GroupInfo;   // 组合信息
        /// <summary>
        /// Child of MainItem with identity local values, created in SetGroupInfo. Sub items sit
        /// under it, so their local values equal their pose in the main item's own frame.
        /// RefreshGroupInfo finds it again by the name "SubObject", so that name must not change.
        /// </summary>
        public GameObject SubObjectParent
        {
            get;
            set;
        }
        /// <summary>
        /// Anchor of the whole group: RotateAround, the drag methods and SerializeOut read or write
        /// the group pose through this item, and the subs and table pieces follow it as children.
        /// </summary>
        public CupboardItem MainItem
        {
            get;
            set;
        }
        /// <summary>
        /// After binding, several methods iterate this list directly (CheckMeshInited, SetPickable,
        /// IsFlume, RefreshGroupInfo, IsGroupAnimating), so it is expected to be a list, possibly
        /// empty.
        /// </summary>
        public List<CupboardItem> SubItems
        {
            get;
            set;
        }
        /// <summary>
        /// 当前的hit目标 
        /// </summary>
        public CupboardItem HitItem
        {
            get; set;
        }

        /// <summary>
        /// Holds the base slabs from SpawnTableFoot. BindItems replaces both table lists with empty
        /// ones, so pieces spawned before a rebind stop being tracked.
        /// </summary>
        private List<CupboardItem> m_tablefootItems = new List<CupboardItem>();
        public List<CupboardItem> TableFootItems
        {
            get
            {
                return m_tablefootItems;
            }
            set
            {
                m_tablefootItems = value;
            }
        }
        /// <summary>
        /// Holds the top slab and the two edge strips from SpawnTableBoard. BoolenCut waits until
        /// every entry here reports IsItemInited before cutting the hole.
        /// </summary>
        private List<CupboardItem> m_tableboardItems = new List<CupboardItem>();
        public List<CupboardItem> TableBoardItems
        {
            get
            {
                return m_tableboardItems;
            }
            set
            {
                m_tableboardItems = value;
            }
        }
        /// <summary>
        /// 橱柜挖孔
        /// </summary>
        public GameObject TableHoleObj
        {
            // Set by DigHole to the boolean-result object that replaces the hidden top-slab mesh.
            // It stays null when no sub item matches IsFlume.
            get; set;
        }
        /// <summary>
        /// 存在台面
        /// </summary>
        public bool IsExistTableBoard
        {
            get; set;
        }
        /// <summary>
        /// 存在台脚
        /// </summary>
        public bool IsExistTableFoot
        {
            get;set;
        }
        /// <summary>
        /// 组合是否被网格化
        /// </summary>
        public bool IsMeshInit
        {
            get; set;
        }

        /// <summary>
        /// Binds immediately, so mainItem must be non-null and subItems a list. The parameterless
        /// constructor below leaves binding to SpawnItems.
        /// </summary>
        public Group(CupboardItem mainItem, List<CupboardItem> subItems)
        {
            BindItems(mainItem, subItems);
        }
        // only use for load
        public Group()
        {
        }
        /// <summary>
        /// 物体绑定
        /// </summary>
        /// <param name="main"></param>
        /// <param name="subs"></param>
        public void BindItems(CupboardItem main, List<CupboardItem> subs)
        {
            // Each call creates a fresh root GameObject, points BelongGroup of the main item and
            // every sub at this group, and attaches a MonoActor to the root. That actor is how
            // GetHitCupboard and SetPickable resolve a hit transform's root back to this Group.
            // Layout capture in SetGroupInfo runs only with at least one sub. With an empty list,
            // the main item is not parented under the root, no SubObject node is made, and
            // GroupInfo keeps whatever value it had.
            m_GameObject = new GameObject(m_strName);

            m_tableboardItems = new List<CupboardItem>();
            m_tablefootItems = new List<CupboardItem>();

            MainItem = main;
            MainItem.BelongGroup = this;

            SubItems = subs;
            if (SubItems != null)
                for (int i = 0; i < SubItems.Count; i++)
                {
                    subs[i].BelongGroup = this;
                }

            m_GameObject.AddComponent<MonoActor>().SetObject3D(this);

            if(subs.Count > 0)
                SetGroupInfo(main, subs);
        }

        private void SetGroupInfo(CupboardItem main, List<CupboardItem> subs)
        {
            try
            {
                // All reparenting here keeps world pose, so nothing moves visually. Giving
                // SubObject identity local values makes each sub's local position, rotation and
                // scale match its pose in the main item's frame.
                MainItem.GetTransform().SetParent(m_GameObject.transform, true);
                SubObjectParent = new GameObject("SubObject");
                SubObjectParent.transform.SetParent(MainItem.GetTransform(), true);
                SubObjectParent.transform.localPosition = Vector3.zero;
                SubObjectParent.transform.localRotation = Quaternion.identity;
                SubObjectParent.transform.localScale = Vector3.one;
                for (int i = 0; i < subs.Count; i++)
                {
                    subs[i].GetTransform().SetParent(SubObjectParent.transform, true);
                    subs[i].BelongGroup = this;
                }
                GroupInfo = new GroupDetailInfo();
                GroupInfo.MainMaterials = MainItem.GetMatPartsInfoList();
                // 设置子object相对主object的信息
                for (int i = 0; i < subs.Count; i++)
                {
                    // The user data is cast with "as", so a sub without Resource data gives null
                    // here. The Guid read then throws, and the catch below only logs it, leaving
                    // GroupInfo partly filled.
                    Resource subsResource = subs[i].GetSpawnInfo().GetUserData() as Resource;

                    SingleDetailInfo singlerInfo = new SingleDetailInfo();
                    singlerInfo.m_GUID = subsResource.Guid;
                    // Ten decimals keep the relative pose nearly lossless through the string round
                    // trip used by the XML and JSON formats. SingleDetailInfo's getters parse
                    // these strings back in SpawnItems.
                    singlerInfo.m_strRelativePosition = subs[i].GetTransform().localPosition.ToString("f10");
                    singlerInfo.m_strRelativeRotation = subs[i].GetTransform().localRotation.ToString("f10");
                    singlerInfo.m_strRelativeScale = subs[i].GetTransform().localScale.ToString("f10");
                    singlerInfo.m_lstMatCount = subs[i].GetMatPartsInfoList().Count.ToString();
                    singlerInfo.m_lstMats = subs[i].GetMatPartsInfoList();
                    // 浮动配件
                    CupboardItem attach = subs[i];
                    // Attach data is copied only when both the GUID and the distance strings are
                    // non-empty. Otherwise the entry keeps its default attach fields, and SetLayer
                    // will not nest that sub on reload.
                    if (null != attach && attach.AttachObjGuid != "" && attach.AttachDistance != "")
                    {
                        singlerInfo.m_attachGUID = subs[i].AttachObjGuid;
                        singlerInfo.m_attachDis = subs[i].AttachDistance;
                    }
                    GroupInfo.SingleDetailInfos.Add(singlerInfo);
                }
                // 获取主物体的guid
                Resource mainResource = MainItem.GetSpawnInfo().GetUserData() as Resource;
                GroupInfo.MainGuid = mainResource.Guid;
            }
            catch (System.Exception fail)
            {
                Debug.LogError("[Group] Exception get in spawn Group: " + fail.Message + "\ncallstack: " + fail.StackTrace);
            }
        }
        /// <summary>
        /// 根据信息文件生成 输入中心点
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="info"></param>
        /// <param name="vPos"></param>
        /// <param name="vRot"></param>
        /// <param name="vScale"></param>
        public void SpawnItems(LogicObject owner,GroupDetailInfo info, Vector3 vPos, Quaternion vRot, Vector3 vScale)
        {
            // 生成主体
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            // Looks up the main Resource by Guid in the local database and spawns it at vPos and
            // vRot, with the scale parsed from info.GetMainObjScale(). Every GUID must already
            // have a database row. LoadGroupRes tries to fetch absent ones before calling this,
            // while Create calls it directly.
            string tableName = TableBase.GetTableName<Resource>();
            dicWhere.Add("Guid", info.MainGuid);
            Resource mainRes = Sington<DatabaseOption.DatabaseHelper>.Instance().SelectDataOne<Resource>(
                tableName, dicWhere);
            CupboardItem mainItem = Object3D.Spawn<CupboardItem>(owner,mainRes.GetAssetPathByLevel(), mainRes.GetSize(),
                vPos, vRot, info.GetMainObjScale(), mainRes.DeepCopy(), (PlaceType)mainRes.Position);
            mainItem.MaterialSerializeIn(info.MainMaterials);

            mainItem.IsMainCup = true;

            // Collected subs are bound only after the loop. BindItems then parents them under
            // SubObject and rebuilds GroupInfo from the spawned transforms, and SetLayer re-nests
            // attached subs afterwards. SetLayer has to come second, or BindItems would move the
            // nested subs back under SubObject.
            List<CupboardItem> subsItemList = new List<CupboardItem>();
            for (int i = 0; i < info.SingleDetailInfos.Count; i++)
            {
                SingleDetailInfo singleInfo = info.SingleDetailInfos[i];
                // 生成子物体
                dicWhere.Clear();
                dicWhere.Add("Guid", singleInfo.m_GUID);
                Resource subsRes = Sington<DatabaseOption.DatabaseHelper>.Instance().SelectDataOne<Resource>(
                    tableName, dicWhere);

                // This TRS uses the main pose. MultiplyVector applies its rotation and scale but
                // not its translation, which is why vPos is added separately. Example: main scale
                // (2,1,1), identity rotation and relative position (0.5,0,0.1) give an offset of
                // (1,0,0.1).
                Matrix4x4 mat = Matrix4x4.TRS(vPos, vRot, info.GetMainObjScale());

                // The relative rotation is applied in the main item's frame because vRot is on the
                // left. The sub's scale is the per-axis product: main (2,1,1) times relative
                // (0.5,1,1) gives (1,1,1).
                Quaternion rotation = vRot * singleInfo.GetRelativeRotation();
                Vector3 position = vPos + mat.MultiplyVector(singleInfo.GetRelativePosition());
                Vector3 MainScale = info.GetMainObjScale();
                Vector3 subScale = singleInfo.GetRelativeScale();
                Vector3 scale = new Vector3(MainScale.x*subScale.x, MainScale.y*subScale.y, MainScale.z*subScale.z);
                // Subs get a null owner, unlike the main item, which receives the owner argument.
                CupboardItem subItem = Object3D.Spawn<CupboardItem>(null, subsRes.GetAssetPathByLevel(), subsRes.GetSize(),
                    position, rotation, scale, subsRes.DeepCopy(), (PlaceType)subsRes.Position);
                // The attach fields are carried onto the spawned sub so that SetLayer, run after
                // binding, can find the item each floating part hangs on.
                subItem.AttachDistance = info.SingleDetailInfos[i].m_attachDis;
                subItem.AttachObjGuid = info.SingleDetailInfos[i].m_attachGUID;
                subItem.MaterialSerializeIn(singleInfo);
                subItem.IsMainCup = false;
                subsItemList.Add(subItem);
            }
            // 绑定组合
            BindItems(mainItem, subsItemList);
            // 确认层级
            SetLayer(SubItems);
        }
        /// <summary>
        /// 加载台面 和 台脚
        /// </summary>
        /// <returns></returns>
        IEnumerator LoadTableBoard(bool bTable, bool bFoot)
        {
            // Polls once per frame until MainItem and every sub report IsItemInited, and only then
            // adds the requested table board and table foot pieces. There is no frame limit, so an
            // item that never initializes keeps this coroutine waiting and nothing is spawned.
            while (true)
            {
                if (CheckMeshInited())
                    break;
                yield return 0;
            }
            if (bTable)
                SpawnTableBoard();   // 生成
            if (bFoot)
                SpawnTableFoot();
        }
        
        /// <summary>
        /// Builds a list of the main item plus all subs. AddRange needs SubItems non-null. A group
        /// with no subs passes as soon as the main item is initialized.
        /// </summary>
        bool CheckMeshInited()
        {
            List<CupboardItem> cupItems = new List<CupboardItem>();
            cupItems.Add(MainItem);
            cupItems.AddRange(SubItems);
            for (int i = 0; i < cupItems.Count; i++)
            {
                if (!cupItems[i].IsItemInited)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// 生成台面
        /// </summary>
        public void SpawnTableBoard()
        {
            // Skipped for wall-mounted main items. Builds three pieces, each spawned at the
            // origin, then rotated to MainItem, positioned and scaled in world space, and parented
            // with world pose kept. The pieces are a top slab stretched over the main item's
            // footprint, a strip on the forward edge, and a strip on the back edge raised on top
            // of the slab. All three go into TableBoardItems, and the hole cut is started last.
            if (MainItem == null || MainItem.GetSpawnInfo().GetPlaceType() == PlaceType.Wall) return;

            string strAssetMain = FilePathManager.GetStreamingAssetPath(@"TableBoard/taimian_0_a01_500500.assetbundle");
            string strAssetSub  = FilePathManager.GetStreamingAssetPath(@"TableBoard/taimianqds_0_a01_50020.assetbundle");
            string strAssetHD = FilePathManager.GetStreamingAssetPath(@"TableBoard/taimianhds_0_a01_50050.assetbundle"); 

            // Sizes handed to Spawn. The x and z scale factors below divide by the size read back
            // from each piece's spawn info.
            Vector3 mainSize = new Vector3(0.5f, 0.02f, 0.5f);
            Vector3 subSize = new Vector3(0.5f, 0.02f, 0.02f);
            Vector3 subhdSize = new Vector3(0.5f, 0.02f, 0.01f);

            CupboardItem mainTableBoard = Object3D.Spawn<CupboardItem>(null, strAssetMain, mainSize, Vector3.zero, Quaternion.identity,
                Vector3.one, null, PlaceType.Floor) as CupboardItem;
            mainTableBoard.IsTableBoard = true;
            mainTableBoard.IsNotifyAction = false;

            // groupSize is spawn size times spawn scale, not the live transform scale. The slab
            // centre rises by the full main height plus half the slab thickness. Example: main
            // height 0.8 and slab thickness 0.02 give a y offset of 0.81.
            Vector3 groupSize = GetRealSize(MainItem);
            Vector3 tableSize = mainTableBoard.GetSpawnInfo().GetSize();
            mainTableBoard.SetRotation(MainItem.GetRotation());
            Vector3 position = MainItem.GetPosition();
            position.y += groupSize.y;
            position.y += tableSize.y * 0.5f;
            mainTableBoard.SetPosition(position);

            // Only x and z are stretched to the footprint: a 1.2 by 0.6 main with a 0.5 by 0.5
            // slab gives scale (2.4, 1, 1.2). SetParent keeps world pose by default, so the world
            // size set here survives parenting.
            Vector3 scale = new Vector3(groupSize.x / tableSize.x, 1, groupSize.z / tableSize.z);
            mainTableBoard.GetTransform().localScale = scale;
            mainTableBoard.GetTransform().SetParent(MainItem.GetTransform());
            mainTableBoard.GetTransform().tag = "Tableboard";

            mainTableBoard.BelongGroup = this;
            AddTableBoard(mainTableBoard);

            // Pulls each edge strip 1 mm inwards, so its inner face sits just inside the main
            // item's edge. Example: for depth 0.6 and strip depth 0.02, the forward offset is 0.3
            // + 0.01 - 0.001 = 0.309.
            float z = 0.001f;

            CupboardItem tableBoard = Object3D.Spawn<CupboardItem>(null, strAssetSub, subSize, Vector3.zero, Quaternion.identity,
                Vector3.one, null, PlaceType.Floor) as CupboardItem;
            tableBoard.IsTableBoard = true;
            tableBoard.IsNotifyAction = false;

            Vector3 tableSizeSub = tableBoard.GetSpawnInfo().GetSize();
            tableBoard.SetRotation(MainItem.GetRotation());
            Vector3 positionSub = MainItem.GetPosition();
            positionSub.y += groupSize.y;
            positionSub.y += tableSizeSub.y * 0.5f;
            // TransformVector includes the main item's scale, so the result is normalized to get a
            // unit direction along its local +z.
            Vector3 forward = MainItem.GetTransform().TransformVector(Vector3.forward).normalized;
            positionSub += forward * (groupSize.z / 2f + tableSizeSub.z / 2f - z);

            tableBoard.SetPosition(positionSub);

            // Strips are stretched only along x; their depth and thickness stay at the spawned
            // size.
            Vector3 scaleSub = new Vector3(groupSize.x / tableSizeSub.x, 1, 1);
            tableBoard.GetTransform().localScale = scaleSub;
            tableBoard.GetTransform().SetParent(MainItem.GetTransform());

            tableBoard.BelongGroup = this;
            AddTableBoard(tableBoard);

            
            
            CupboardItem tableHDBoard = Object3D.Spawn<CupboardItem>(null, strAssetHD, subhdSize, Vector3.zero, Quaternion.identity,
               Vector3.one, null, PlaceType.Floor) as CupboardItem;
            tableHDBoard.IsTableBoard = true;
            tableHDBoard.IsNotifyAction = false;

            Vector3 tableSizeHD = tableHDBoard.GetSpawnInfo().GetSize();
            tableHDBoard.SetRotation(MainItem.GetRotation());
            Vector3 positionHD = MainItem.GetPosition();
            positionHD.y += groupSize.y;
            // The back strip sits on top of the slab: its centre is raised by the slab thickness
            // (tableSize.y) plus half its own height.
            positionHD.y += tableSizeHD.y * 0.5f + tableSize.y;
            Vector3 backward = MainItem.GetTransform().TransformVector(Vector3.back).normalized;
            positionHD += backward * (groupSize.z / 2f + tableSizeHD.z / 2f - z);

            tableHDBoard.SetPosition(positionHD);

            Vector3 scaleHD = new Vector3(groupSize.x / tableSizeHD.x, 1, 1);
            tableHDBoard.GetTransform().localScale = scaleHD;
            tableHDBoard.GetTransform().SetParent(MainItem.GetTransform());

            tableHDBoard.BelongGroup = this;
            AddTableBoard(tableHDBoard);
            IsExistTableBoard = true;

            // The cut runs in a coroutine because the three board meshes may not be initialized
            // when this method returns.
            StartCoroutine(BoolenCut(mainTableBoard));
        }
        /// <summary>
        /// 生成台脚
        /// </summary>
        public void SpawnTableFoot()
        {
            // Skipped for wall-mounted main items. Uses the same asset as the top slab as a base:
            // the main item, and everything under it, is lifted by the slab's real thickness, and
            // the slab takes the main item's old position. Example: main at y=0 with a slab
            // thickness of 0.02 moves to y=0.02 and the slab is placed at y=0. The slab goes into
            // TableFootItems, so BoolenCut never waits on it.
            if (MainItem == null || MainItem.GetSpawnInfo().GetPlaceType() == PlaceType.Wall) return;

            string strAssetMain = FilePathManager.GetStreamingAssetPath(@"TableBoard/taimian_0_a01_500500.assetbundle");

            Vector3 mainSize = new Vector3(0.5f, 0.02f, 0.5f);
            CupboardItem tableBoard = Object3D.Spawn<CupboardItem>(null, strAssetMain, mainSize, Vector3.zero, Quaternion.identity,
                Vector3.one, null, PlaceType.Floor) as CupboardItem;
            tableBoard.IsTableBoard = true;
            tableBoard.IsNotifyAction = false;

            Vector3 groupSize = GetRealSize(MainItem);
            // Unlike SpawnTableBoard, this size includes the slab's spawn scale through
            // GetRealSize.
            Vector3 tableSize = GetRealSize(tableBoard);
            tableBoard.SetRotation(MainItem.GetRotation());
            Vector3 tmpPosMain = MainItem.GetPosition();
            Vector3 tmpPosSub = tmpPosMain;
            tmpPosSub.y += tableSize.y;
            MainItem.SetPosition(tmpPosSub);
            tableBoard.SetPosition(tmpPosMain);

            Vector3 scale = new Vector3(groupSize.x / tableSize.x, 1, groupSize.z / tableSize.z);
            tableBoard.GetTransform().localScale = scale;
            tableBoard.GetTransform().SetParent(MainItem.GetTransform());

            tableBoard.BelongGroup = this;
            IsExistTableFoot = true;
            AddTableFoot(tableBoard);
        }
        /// <summary>
        /// 获得实际真实大小
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Vector3 GetRealSize(Object3D obj)
        {
            // Returns the per-axis product of spawn size and spawn scale. Example: size
            // (0.5,0.8,0.6) with scale (2,1,1) gives (1,0.8,0.6).
            Vector3 size = obj.GetSpawnInfo().GetSize();
            Vector3 Scale = obj.GetSpawnInfo().GetScale();
            Vector3 realSize;
            realSize.x = size.x * Scale.x;
            realSize.y = size.y * Scale.y;
            realSize.z = Scale.z * size.z;
            return realSize;
        }
        /// <summary>
        /// 延迟布尔运算
        /// </summary>
        /// <param name="tableMain">台面</param>
        /// <returns></returns>
        IEnumerator BoolenCut(CupboardItem tableMain)
        {
            // Waits frame by frame until every table board piece is initialized, then cuts the
            // hole into the top slab. The loop has no limit, so an entry that never initializes
            // keeps this coroutine alive.
            while (true)
            {
                if (CheckTableboardMeshInited(TableBoardItems))
                    break;
                yield return 0;
            }
            DigHole(tableMain);
        }

        bool CheckTableboardMeshInited(List<CupboardItem> lstTbs)
        {
            for (int i = 0; i < lstTbs.Count; i++)
            {
                if (!lstTbs[i].IsItemInited)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// 挖孔
        /// </summary>
        /// <param name="tableBoard">台面</param>
        private void DigHole(CupboardItem tableBoard)
        {
            // Does nothing for a null board or when no sub item matches IsFlume. Otherwise a
            // temporary cube with the matched item's pose and size is subtracted from the board's
            // first leaf mesh using BooleanRT. The original mesh object is then hidden, and the
            // result takes its place in TableHoleObj.
            if (tableBoard == null)
                return;
            // 是否有水槽 如果有 计算出挖空位置
            Object3D targetItem = tableBoard as Object3D;
            CupboardItem flumeItem = IsFlume(this);
            if (flumeItem != null)
            {
                // flumeSize already includes the item's spawn scale and is multiplied again by
                // MainItem's local scale. Example: a 0.8-wide item under a main scaled 1.5 in x
                // gives a 1.2-wide cutter.
                Vector3 flumeSize = GetRealSize(flumeItem);
                Vector3 cupboardScale = MainItem.GetTransform().localScale;
                Vector3 realSizeFlume = new Vector3(flumeSize.x * cupboardScale.x, flumeSize.y * cupboardScale.y,
                    flumeSize.z * cupboardScale.z);
                // 水槽 pos rot
                Vector3 flumePos = flumeItem.GetTransform().position;
                Vector3 flumeRot = flumeItem.GetTransform().eulerAngles;
                // 挖孔物体坐标
                GameObject targetObj = GameObject.CreatePrimitive(PrimitiveType.Cube);
                // A primitive cube is one unit on each side, so with no parent its localScale
                // equals its world size. It takes the matched item's world position and Euler
                // angles.
                targetObj.transform.position = flumePos ;
                targetObj.transform.localScale = realSizeFlume;
                targetObj.transform.eulerAngles = flumeRot;

                // Only the first leaf MeshRenderer under the board is cut; GetMeshRenderObject
                // decides which one that is.
                Transform targetMeshTransform = GetMeshRenderObject(targetItem.GetTransform().gameObject).transform;
               
                Transform targetParent = targetMeshTransform.parent;
                Transform holeCupboardTransform = targetObj.transform;
                // 设置布尔对象参数
                GameObject obj = new GameObject();
                // The result object copies the mesh object's parent, position, scale and angles so
                // the cut mesh appears where the original did. BooleanRT is set to compute obj1
                // minus obj2 with overwrite on.
                obj.transform.SetParent(targetParent);
                obj.transform.position = targetMeshTransform.position;
                obj.transform.localScale = targetMeshTransform.localScale;
                obj.transform.localEulerAngles = targetMeshTransform.localEulerAngles;
                MeshRenderer re = obj.AddComponent<MeshRenderer>();
                // 生成布尔对象 
                BooleanRT.BooleanRT boolean = obj.AddComponent<BooleanRT.BooleanRT>();
                boolean.overwrite = true;
                boolean.type = BooleanRT.BooleanType.Difference;
                boolean.obj1 = targetMeshTransform;
                boolean.obj2 = holeCupboardTransform;
                boolean.ExecuteOnClick();

                // 删除临时的水槽挖孔物体
                GameObject.Destroy(targetObj);
                // Unity defers Destroy to the end of the frame; the cube is only needed for the
                // ExecuteOnClick call above. The original mesh object is deactivated rather than
                // destroyed, and the board's transform is tagged "NoExport".
                targetMeshTransform.gameObject.SetActive(false);
                targetItem.GetTransform().tag = "NoExport";
                // 将挖空的台面网格对象赋值给GROUP对象
                TableHoleObj = obj;
                
                // 重新计算挖孔切面的切线
                Sellelia.SabreCSG.MeshExtensions.GenerateTangents(obj.GetComponent<MeshFilter>().sharedMesh);
                // 设置台面材质
                Material[] mats = re.materials;
                // Renderer.materials returns per-renderer instances, so edits take effect only
                // when the array is assigned back. Slot 0 gets a fixed name and slot 1 the shared
                // wall material, so the result is expected to carry at least two material slots.
                mats[0].name = "taimian_0_A01_500500.taimian_0_A01_500500_mat_1";
                mats[1] = DefaultProperty.WALL_MATERIAL.material;
                re.materials = mats;
            }
        }
        /// <summary>
        /// Depth-first search that returns the first leaf (an object with no children) carrying a
        /// MeshRenderer, visiting children in index order. An object with children is never
        /// returned itself, even if it has a renderer. Returns null for a null input or when no
        /// leaf qualifies.
        /// </summary>
        private GameObject GetMeshRenderObject(GameObject obj)
        {
            if (null == obj)
                return null;

            int childCount = obj.transform.childCount;
            if (0 == childCount && null != obj.GetComponent<MeshRenderer>())
                return obj;

            for (int i = 0; i < childCount; i++)
            {
                Transform childTransfm = obj.transform.GetChild(i);
                GameObject childObj = GetMeshRenderObject(childTransfm.gameObject);
                if (null != childObj)
                    return childObj;
            }
            return null;
        }
        /// <summary>
        /// Returns the first sub item whose Resource user data has cid2 equal to the fixed code
        /// compared below, or null when none matches. It needs group.SubItems non-null and Resource
        /// user data on each sub.
        /// </summary>
        private CupboardItem IsFlume(Group group)
        {
            List<CupboardItem> cupItems = group.SubItems;
            foreach (Object3D item in cupItems)
            {
                Resource res = item.GetSpawnInfo().GetUserData() as Resource;
                if (res.cid2 == "1842")
                {
                    return item as CupboardItem;
                }
            }
            return null;
        }
        /// <summary>
        /// An item already present is ignored, so adding the same board twice does not duplicate
        /// it.
        /// </summary>
        public void AddTableBoard(CupboardItem cup)
        {
            if (!TableBoardItems.Contains(cup))
            {
                TableBoardItems.Add(cup);
            }
        }
        /// <summary>
        /// Returns the live list rather than a copy, so changes made by a caller alter the group's
        /// own state.
        /// </summary>
        public List<CupboardItem> GetTableBoards()
        {
            return TableBoardItems;
        }

        /// <summary>
        /// Same duplicate check as AddTableBoard, applied to the foot list.
        /// </summary>
        public void AddTableFoot(CupboardItem cup)
        {
            if (!TableFootItems.Contains(cup))
            {
                TableFootItems.Add(cup);
            }
        }
        /// <summary>
        /// Returns the live list, as GetTableBoards does.
        /// </summary>
        public List<CupboardItem> GetTableFoots()
        {
            return TableFootItems;
        }
        /// <summary>
        /// 锁定层级
        /// </summary>
        /// <param name="subObjs"></param>
        public static void SetLayer(List<CupboardItem> subObjs)
        {
            // Compares every ordered pair of distinct, non-null items. When cp's Resource Guid
            // equals cp2's AttachObjGuid and the current world distance is within 0.1 of the
            // parsed AttachDistance, cp2 is parented to cp with world pose kept. Example: a stored
            // "0.35" with an actual distance of 0.30 gives 0.05, so cp2 is reparented; an actual
            // 0.50 gives -0.15, so it is left alone. Unparsable distances are skipped. If several
            // items with the target Guid match, the last one in list order ends up as the parent.
            foreach (CupboardItem cp in subObjs)
            {
                foreach (CupboardItem cp2 in subObjs)
                {
                    if (cp == cp2)
                        continue;
                    if (cp == null)
                        continue;
                    if (cp2 == null)
                        continue;
                    string guid = (cp.GetSpawnInfo().GetUserData() as Resource).Guid;
                    string attachGuid = cp2.AttachObjGuid;
                    if (guid == attachGuid)
                    {
                        float distance = Vector3.Distance(cp.GetTransform().position, cp2.GetTransform().position);
                        float realDistance = 0;
                        // 超出主体距离 
                        if (float.TryParse(cp2.AttachDistance, out realDistance))
                        {
                            float distVal = realDistance - distance;
                            if (distVal >= -0.1 && distVal <= 0.1)
                            {
                                cp2.GetTransform().SetParent(cp.GetTransform());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites only the descriptive fields and requires GroupInfo to exist already.
        /// GroupGuid and the layout entries are left untouched, which is why Create restores
        /// GroupGuid separately.
        /// </summary>
        public void SetCupboardInfo(string name, string type, string brand,
             float width, float height, float depth, float angle, float clearance,
             string mainObjScale)
        {
            GroupInfo.Name = name;
            GroupInfo.Type = type;
            GroupInfo.Brand = brand;
            GroupInfo.Width = width;
            GroupInfo.Height = height;
            GroupInfo.Depth = depth;
            GroupInfo.Angle = angle;
            GroupInfo.Clearance = clearance;
            GroupInfo.MainObjScale = mainObjScale;
        }
        #region 可删除/回恢 的虚接口
        /// <summary>
        /// Deactivating the root hides every item parented beneath it without destroying anything,
        /// so Recover can reactivate the same objects.
        /// </summary>
        public override void DeleteMe()
        {
            base.DeleteMe();
            m_GameObject.SetActive(false);
        }
        public override void Recover()
        {
            base.Recover();
            m_GameObject.SetActive(true);
        }
        /// <summary>
        /// Collects the main item, subs, table boards and feet. For each, it resolves the Object3D
        /// through the MonoActor on the item's root and forwards Enable to it. Items whose root has
        /// no MonoActor are skipped.
        /// </summary>
        public override void SetPickable(bool Enable)
        {
            List<CupboardItem> lstCup = new List<CupboardItem>();
            lstCup.Add(MainItem);
            lstCup.AddRange(SubItems);
            lstCup.AddRange(TableBoardItems);
            lstCup.AddRange(TableFootItems);

            foreach (CupboardItem item in lstCup)
            {
                MonoActor monoActor = item.GetRoot().transform.GetComponent<MonoActor>();
                Object3D reObj = monoActor != null ? monoActor.GetObject3D() : null;
                if (reObj != null)
                {
                    reObj.SetPickable(Enable);
                }
            }
        }
        #endregion
        /// <summary>
        /// 创建单个组合
        /// </summary>
        /// <param name="res"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        /// <returns></returns>
        public static Group Create(GroupResource res, Vector3 pos, Quaternion rot)
        {
            // Returns null for a null res. Parses GroupDescription as JSON; the keys MainGUID,
            // width, height, depth, angle, clearance, MainScale, count and list are required, and
            // list needs at least count entries. SpawnItems then builds and binds the items at pos
            // and rot. Any failure is shown as a UI message and rethrown, so the caller still
            // receives the original exception.
            if (res == null)
                return null;

            Group group = new Group();
            try
            {
                GroupDetailInfo info = new GroupDetailInfo();
                JsonData json = JsonMapper.ToObject(res.GroupDescription);
                // 只需保存某些属性 因为整体位置通过PutObject生成时获得
                info.Name = res.Name;
                info.GroupGuid = res.Guid;
                info.MainGuid = json["MainGUID"].ToString();
                info.Width = float.Parse(json["width"].ToString());
                info.Height = float.Parse(json["height"].ToString());
                info.Depth = float.Parse(json["depth"].ToString());
                info.Angle = float.Parse(json["angle"].ToString());
                info.Clearance = float.Parse(json["clearance"].ToString());
                info.MainObjScale = json["MainScale"].ToString();

                // count drives the loop, so list entries beyond it are ignored, and fewer entries
                // than count make the indexer fail into the catch below.
                int count = System.Convert.ToInt32(json["count"].ToString());
                List<SingleDetailInfo> lstInfo = new List<SingleDetailInfo>();
                for (int i = 0; i < count; i++)
                {
                    // The entry is serialized back to a string so that LitJson can map it onto
                    // SingleDetailInfo's fields by name.
                    SingleDetailInfo singleInfo = JsonMapper.ToObject<SingleDetailInfo>(JsonMapper.ToJson(json["list"][i]));

                    List<MatPartInfo> lstMat = new List<MatPartInfo>();
                    JsonData childJ = json["list"][i];
                    if (childJ.ContainsKey("m_lstMatCount"))
                    {
                        int matCount = System.Convert.ToInt32(childJ["m_lstMatCount"].ToString());
                        if (matCount != 0)
                        {
                            for (int j = 0; j < matCount; j++)
                            {
                                MatPartInfo matInfo = JsonMapper.ToObject<MatPartInfo>(JsonMapper.ToJson(childJ["m_lstMats"][j]));
                                lstMat.Add(matInfo);
                            }
                        }
                    }
                    lstInfo.Add(singleInfo);
                }
                info.SingleDetailInfos = lstInfo;
                /// 生成组合
                group.SpawnItems(null, info,pos, rot, Vector3.one);
                // SpawnItems replaced GroupInfo through SetGroupInfo, so the description fields
                // and the GroupGuid from the JSON and the resource are written back afterwards.
                group.SetCupboardInfo(info.Name, res.GroupType, res.GroupBrand, info.Width, info.Height, info.Depth, info.Angle, info.Clearance, info.MainObjScale);
                group.GroupInfo.GroupGuid = info.GroupGuid;
                return group;
            }
            catch (System.Exception)
            {
                Sington<Tool.UIHelper>.Instance().LogMessage("橱柜数据解析错误", MessageColor.Black);
                throw;
            }
        }
        /// <summary>
        /// Computes pivot position, size, rotation, place type and owner for a set of objects about
        /// to form a group. With fewer than two objects, it returns zero size and position,
        /// identity rotation, Floor and a null owner. nMainIndex is clamped into range, so the
        /// default of -1 selects the first object. That object supplies the place type, the owner
        /// and, for walls, the yaw.
        /// </summary>
        public static void CaculateSpawnInfo(List<Object3D> objs,
            out Vector3 vSize, out Vector3 vPosition, out Quaternion rotation, out PlaceType eType, out LogicObject owner,
            int nMainIndex = -1)
        {
            vSize = Vector3.zero;
            vPosition = Vector3.zero;
            rotation = Quaternion.identity;
            eType = PlaceType.Floor;
            owner = null;
            if (objs.Count < 2)
            {
                return;
            }
            nMainIndex = Mathf.Clamp(nMainIndex, 0, objs.Count - 1);
            Object3D obj = objs[nMainIndex];
            eType = obj.GetSpawnInfo().GetPlaceType();
            owner = obj.GetOwner<LogicObject>();
            // This is a union of world-axis bounds; its centre is the starting point for every
            // pivot below.
            Bounds subBounds = objs[0].GetBounds();      // 总包围盒
            for (int n = 1; n < objs.Count; ++n)
            {
                Bounds partBounds = objs[n].GetBounds();
                subBounds.Encapsulate(partBounds);
            }
            vPosition = subBounds.center;
            vSize = subBounds.size;
            // The floor pivot is the bottom centre: a box centred at y=1 with height 0.8 gives
            // y=0.6. The ceiling branch mirrors this to the top centre. Types that are neither
            // floor, ceiling nor wall keep the centre and identity rotation.
            if (Object3D.IsFloorPivot(eType))
            {
                Vector3 oldOffset = Vector3.down;
                oldOffset.Scale(new Vector3(1, subBounds.size.y * 0.5f, 1));
                vPosition = subBounds.center + oldOffset;
                return;
            }
            else if (Object3D.IsCeilingPivot(eType))
            {
                Vector3 oldOffset = Vector3.up;
                oldOffset.Scale(new Vector3(1, subBounds.size.y * 0.5f, 1));
                vPosition = subBounds.center + oldOffset;
                return;
            }
            else if (Object3D.IsWallPivot(eType))
            {
                // Size is measured in a frame where the first object's forward is turned onto
                // world forward. The same correction is applied to every object before its bounds
                // are taken, so vSize follows the group's own axes instead of the world-axis box.
                Bounds group = new Bounds();
                Quaternion rotWithY = new Quaternion();
                for (int i = 0; i < objs.Count; ++i)
                {
                    Object3D part = objs[i];
                    SpawnInfo info = part.GetSpawnInfo();
                    Matrix4x4 trans = info.GetTransformMatrix();
                    Vector3 size = info.GetSize();
                    if (i == 0)
                    {
                        // 调整第一个物体的朝向为默认的朝向(向前)
                        rotWithY = Quaternion.FromToRotation(trans.MultiplyVector(Vector3.forward), Vector3.forward);
                        // Pre-multiplying applies the correction after each object's own
                        // transform, i.e. as a world-space turn about the origin.
                        trans = Matrix4x4.TRS(Vector3.zero, rotWithY, Vector3.one) * trans;
                        group = part.CaculateBounds(size, trans);
                    }
                    else
                    {
                        trans = Matrix4x4.TRS(Vector3.zero, rotWithY, Vector3.one) * trans;
                        Bounds bb = part.CaculateBounds(size, trans);
                        group.Encapsulate(bb);
                    }
                }
                vSize = group.size;
                Vector3 oldOffset = Vector3.zero;
                // Rotation keeps only the main object's yaw. The pivot is the world-box centre
                // moved half the depth back and half the height up in that yaw. Example: size
                // (1,0.8,0.4) at yaw 0 gives the centre plus (0,0,-0.2) plus (0,0.4,0).
                rotation = Quaternion.AngleAxis(obj.GetRotation().eulerAngles.y, Vector3.up);
                // 前后往上浮偏移
                oldOffset = Vector3.back;
                oldOffset.Scale(new Vector3(1, 1, vSize.z * 0.5f));
                oldOffset = rotation * oldOffset;
                // 上浮偏移
                Vector3 oldOffset2 = Vector3.up;
                oldOffset2.Scale(new Vector3(1, vSize.y * 0.5f, 1));
                oldOffset2 = rotation * oldOffset2;
                vPosition = subBounds.center + oldOffset + oldOffset2;
            }
        }
        /// <summary>
        /// 旋转轴
        /// </summary>
        /// <returns></returns>
        public override Vector3 GetRotateAxis()
        {
            // Wall groups spin about the main item's current forward, floor groups about world up,
            // and ceiling types about world down. Any other place type yields Vector3.zero.
            PlaceType placeType = MainItem.GetSpawnInfo().GetPlaceType();
            switch (placeType)
            {
                case PlaceType.Wall:
                    return MainItem.GetTransform().forward;
                case PlaceType.Floor:
                    return Vector3.up;
                case PlaceType.Ceiling:
                case PlaceType.DropCeiling:
                    return Vector3.down;
            }
            return Vector3.zero;
        }
        /// <summary>
        /// 旋转角度
        /// </summary>
        /// <returns></returns>
        public override float GetAxisAngle()
        {
            // Returns 0 with no root object or for other place types. Otherwise it reads the local
            // Euler angle that matches GetRotateAxis: z for wall, y for the rest. Unity reports
            // these angles in the 0 to 360 range.
            if (null == m_GameObject)
                return 0;

            PlaceType placeType = MainItem.GetSpawnInfo().GetPlaceType();
            switch (placeType)
            {
                case PlaceType.Wall:
                    return MainItem.GetTransform().localRotation.eulerAngles.z;
                case PlaceType.Floor:
                case PlaceType.Ceiling:
                case PlaceType.DropCeiling:
                    return MainItem.GetTransform().localRotation.eulerAngles.y;
            }
            return 0;
        }
        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="fAngle"></param>
        public void RotateAround(float fAngle)
        {
            // Passes the angle and the axis from GetRotateAxis to MainItem, which carries the subs
            // and table pieces parented beneath it.
            if (null == m_GameObject)
                return;

            MainItem.SetRotation(fAngle, GetRotateAxis());
        }
        /// <summary>
        /// 序列化输出
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        public override void SerializeOut(XmlDocument doc, XmlNode parent)
        {
            // Only logs and returns when the main item or its GameObject is gone. RefreshGroupInfo
            // runs first so that relative transforms, materials and attach distances match the
            // scene. The pose written is MainItem's, not the root's. Node names here must match
            // those SerializeIn reads, including "ExitTB".
            if (MainItem == null || MainItem.IsGONull())
            {
                Debug.Log("Group SerializeOut");
                return;
            }
            RefreshGroupInfo();
            // embed the physical data containter
            HouseManager.Room owner = GetOwner<HouseManager.Room>();
            string ownerName = owner != null ? owner.GetName() : "";
            // An unowned group writes an empty owner name.
            XmlWrapper.CreateNode(doc, parent, "owner", ownerName);
            string type = StaticFuncs.GetPureTypeName(GetType());
            XmlWrapper.CreateAttribute(doc, parent, "type", type);
            XmlWrapper.CreateAttribute(doc, parent, "name", m_strName);
            XmlWrapper.CreateVector3Node(doc, parent, "Location", MainItem.GetPosition());
            XmlWrapper.CreateRotationNode(doc, parent, "Rotation", MainItem.GetRotation());
            XmlWrapper.CreateVector3Node(doc, parent, "Scale", MainItem.GetScale());

            List<SingleDetailInfo> list = GroupInfo.SingleDetailInfos;
            // 是否有台面与台脚
            XmlWrapper.CreateNode(doc, parent, "ExitTB", IsExistTableBoard == true ? "1" : "0");
            // Both flags are written as "1" or "0", and SerializeIn treats only "1" as true.
            XmlWrapper.CreateNode(doc, parent, "ExistFoot", IsExistTableFoot == true ? "1" : "0");
            // 组合信息
            XmlWrapper.CreateNode(doc, parent, "Name", GroupInfo.Name);
            XmlWrapper.CreateNode(doc, parent, "Type", GroupInfo.Type);
            XmlWrapper.CreateNode(doc, parent, "Brand", GroupInfo.Brand);
            XmlWrapper.CreateNode(doc, parent, "GroupGUID", GroupInfo.GroupGuid);
            XmlWrapper.CreateNode(doc, parent, "MainGUID", GroupInfo.MainGuid);
            XmlWrapper.CreateNode(doc, parent, "Width", GroupInfo.Width.ToString());
            XmlWrapper.CreateNode(doc, parent, "Height", GroupInfo.Height.ToString());
            XmlWrapper.CreateNode(doc, parent, "Depth", GroupInfo.Depth.ToString());
            XmlWrapper.CreateNode(doc, parent, "Angle", GroupInfo.Angle.ToString());
            XmlWrapper.CreateNode(doc, parent, "Clearance", GroupInfo.Clearance.ToString());
            XmlWrapper.CreateNode(doc, parent, "MainScale", GroupInfo.MainObjScale);
            // 材质
            XmlWrapper.CreateNode(doc, parent, "MainMatCount", GroupInfo.MainMaterials.Count.ToString());
            // MainMatCount is written before the MainMatNode entries. On reading, the count only
            // decides whether to look for nodes; every node present is then taken.
            if (GroupInfo.MainMaterials.Count != 0)
            {
                foreach (var materials in GroupInfo.MainMaterials)
                {
                    XmlNode mainMatNode = XmlWrapper.CreateSubNode(doc, parent, "MainMatNode");
                    XmlWrapper.CreateNode(doc, mainMatNode, "ID", materials.ID);
                    XmlWrapper.CreateNode(doc, mainMatNode, "SubID", materials.SubID);
                    XmlWrapper.CreateNode(doc, mainMatNode, "AssetID", materials.AssetId);
                    XmlWrapper.CreateNode(doc, mainMatNode, "PartName", materials.PartName);
                    XmlWrapper.CreateNode(doc, mainMatNode, "IsMulti", materials.IsMulti.ToString());
                    XmlWrapper.CreateNode(doc, mainMatNode, "Name", materials.Name);
                    XmlWrapper.CreateNode(doc, mainMatNode, "Bussiness", materials.Bussiness);
                }
            }
            
            // One SingleDetailInfo node is written per entry of the list RefreshGroupInfo just
            // rebuilt, in SubItems order. Subs without Resource data are absent from it.
            for (int i = 0; i < list.Count; i++)
            {
                XmlNode sigleDetailinfo = XmlWrapper.CreateSubNode(doc, parent, "SingleDetailInfo");
                XmlWrapper.CreateNode(doc, sigleDetailinfo, "GUID", list[i].m_GUID);
                XmlWrapper.CreateNode(doc, sigleDetailinfo, "RelativePosition", list[i].m_strRelativePosition);
                XmlWrapper.CreateNode(doc, sigleDetailinfo, "RelativeRotation", list[i].m_strRelativeRotation);
                XmlWrapper.CreateNode(doc, sigleDetailinfo, "RelativeScale", list[i].m_strRelativeScale);

                XmlWrapper.CreateNode(doc, sigleDetailinfo, "AttachGUID", list[i].m_attachGUID);
                XmlWrapper.CreateNode(doc, sigleDetailinfo, "AttachDis", list[i].m_attachDis);

                XmlWrapper.CreateNode(doc, sigleDetailinfo, "MatCount", list[i].m_lstMatCount);
                if (list[i].m_lstMats.Count != 0)
                {
                    foreach (var materials in list[i].m_lstMats)
                    {
                        XmlNode subMatsNode = XmlWrapper.CreateSubNode(doc, sigleDetailinfo, "SubMatsNode");
                        XmlWrapper.CreateNode(doc, subMatsNode, "ID", materials.ID);
                        XmlWrapper.CreateNode(doc, subMatsNode, "SubID", materials.SubID);
                        XmlWrapper.CreateNode(doc, subMatsNode, "AssetID", materials.AssetId);
                        XmlWrapper.CreateNode(doc, subMatsNode, "PartName", materials.PartName);
                        XmlWrapper.CreateNode(doc, subMatsNode, "IsMulti", materials.IsMulti.ToString());
                        XmlWrapper.CreateNode(doc, subMatsNode, "Name", materials.Name);
                        XmlWrapper.CreateNode(doc, subMatsNode, "Bussiness", materials.Bussiness);
                    }
                }
            }
        }
        /// <summary>
        /// 序列化输入
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public override bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            // Rebuilds GroupInfo from XML without creating any scene object; spawning is left to
            // LoadGroupRes. Width, Height, Depth, Angle and Clearance go through float.Parse, so a
            // value it cannot read throws out of this method.
            GroupInfo = new GroupDetailInfo();
            GroupInfo.SingleDetailInfos = new List<SingleDetailInfo>();

            // 读取pos rot
            Vector3 pos = Vector3.zero;
            XmlWrapper.GetVector3(parent, "Location", out pos);
            Quaternion rot = Quaternion.identity;
            XmlWrapper.GetRotation(parent, "Rotation", out rot);
            Vector3 scale = Vector3.one;
            XmlWrapper.GetVector3(parent, "Scale", out scale);

            // 是否有台面与台脚
            bool existTB = XmlWrapper.GetNodeValue(parent, "ExitTB") == "1" ? true : false;
            // Only the exact text "1" counts as true for either flag; any other value reads as
            // false.
            bool existFoot = XmlWrapper.GetNodeValue(parent, "ExistFoot") == "1" ? true : false;

            GroupInfo.Name = XmlWrapper.GetNodeValue(parent, "Name");
            GroupInfo.Type = XmlWrapper.GetNodeValue(parent, "Type");
            GroupInfo.Brand = XmlWrapper.GetNodeValue(parent, "Brand");
            GroupInfo.GroupGuid = XmlWrapper.GetNodeValue(parent, "GroupGUID");
            GroupInfo.MainGuid = XmlWrapper.GetNodeValue(parent, "MainGUID");
            GroupInfo.Width = float.Parse(XmlWrapper.GetNodeValue(parent, "Width"));
            GroupInfo.Height = float.Parse(XmlWrapper.GetNodeValue(parent, "Height"));
            GroupInfo.Depth = float.Parse(XmlWrapper.GetNodeValue(parent, "Depth"));
            GroupInfo.Angle = float.Parse(XmlWrapper.GetNodeValue(parent, "Angle"));
            GroupInfo.Clearance = float.Parse(XmlWrapper.GetNodeValue(parent, "Clearance"));
            GroupInfo.MainObjScale = XmlWrapper.GetNodeValue(parent, "MainScale");
            // <=V1.0.5兼容
            int Count;
            // Main materials are read only when the MainMatCount node exists and parses as an int.
            // MaterialCount takes the stored number, but MainMaterials gets one entry per
            // MainMatNode actually present, which may differ from it.
            if (null != (parent.SelectSingleNode("MainMatCount")) && XmlWrapper.GetInt(parent, "MainMatCount", out Count))
            {
                GroupInfo.MaterialCount = Count;
                if (Count != 0)
                {
                    XmlNodeList matsNodeList = parent.SelectNodes("MainMatNode");
                    if (matsNodeList != null)
                    {
                        
                        List<MatPartInfo> subMats = new List<MatPartInfo>();
                        foreach (XmlNode item in matsNodeList)
                        {
                            MatPartInfo info = new MatPartInfo();
                            info.AssetId = XmlWrapper.GetNodeValue(item, "AssetID");
                            info.ID = XmlWrapper.GetNodeValue(item, "ID");
                            info.SubID = XmlWrapper.GetNodeValue(item, "SubID");
                            info.Name = XmlWrapper.GetNodeValue(item, "Name");
                            info.PartName = XmlWrapper.GetNodeValue(item, "PartName");
                            info.Bussiness = XmlWrapper.GetNodeValue(item, "Bussiness");
                            string isIM = XmlWrapper.GetNodeValue(item, "IsMulti");
                            // Any value other than "false" in any letter case, including a missing
                            // one, is read as true.
                            info.IsMulti = string.Equals(isIM, "false", System.StringComparison.OrdinalIgnoreCase) ? false : true;
                            subMats.Add(info);
                        }
                        GroupInfo.MainMaterials = subMats;
                    }
                }
            }

            XmlNodeList nodeResourceList = parent.SelectNodes("SingleDetailInfo");
            if (nodeResourceList == null)
            {
                Debug.LogWarning("[SingleDetailInfo.SerializeIn] Resource node not found!");
                return false;
            }
            List<SingleDetailInfo> lstSDA = new List<SingleDetailInfo>();
            foreach (XmlNode node in nodeResourceList)
            {
                SingleDetailInfo info = new SingleDetailInfo();
                info.m_GUID = XmlWrapper.GetNodeValue(node, "GUID");
                info.m_strRelativePosition = XmlWrapper.GetNodeValue(node, "RelativePosition");
                info.m_strRelativeRotation = XmlWrapper.GetNodeValue(node, "RelativeRotation");
                info.m_strRelativeScale = XmlWrapper.GetNodeValue(node, "RelativeScale");

                info.m_attachGUID = XmlWrapper.GetNodeValue(node, "AttachGUID");
                info.m_attachDis = XmlWrapper.GetNodeValue(node, "AttachDis");
                // 读取配件信息
                XmlNode countNode = node.SelectSingleNode("MatCount");
                string count = XmlWrapper.GetNodeValue(node, "MatCount");
                // There are three cases. A missing or empty MatCount leaves m_lstMats and
                // m_lstMatCount at their defaults. "0" sets the count string to "0" without
                // reading any list. Any other number reads every SubMatsNode and rewrites the
                // count to the number of nodes found. A non-numeric value makes Convert.ToInt32
                // throw.
                if (countNode != null && !string.IsNullOrEmpty(count))
                {
                    if (System.Convert.ToInt32(count) != 0)
                    {
                        XmlNodeList matsNodeList = node.SelectNodes("SubMatsNode");
                        if (matsNodeList != null)
                        {
                            List<MatPartInfo> subMats = new List<MatPartInfo>();
                            foreach (XmlNode item in matsNodeList)
                            {
                                MatPartInfo singleMat = new MatPartInfo();
                                singleMat.AssetId = XmlWrapper.GetNodeValue(item, "AssetID");
                                singleMat.ID = XmlWrapper.GetNodeValue(item, "ID");
                                singleMat.SubID = XmlWrapper.GetNodeValue(item, "SubID");
                                singleMat.Name = XmlWrapper.GetNodeValue(item, "Name");
                                singleMat.PartName = XmlWrapper.GetNodeValue(item, "PartName");
                                singleMat.Bussiness = XmlWrapper.GetNodeValue(item, "Bussiness");
                                string isM = XmlWrapper.GetNodeValue(item, "IsMulti");
                                singleMat.IsMulti = string.Equals(isM, "false", System.StringComparison.OrdinalIgnoreCase) ? false : true;
                                subMats.Add(singleMat);
                            }
                            info.m_lstMats = subMats;
                            info.m_lstMatCount = subMats.Count.ToString();
                        }
                    }
                    else
                    {
                        info.m_lstMatCount = "0";
                    }
                }
                lstSDA.Add(info);
            }
            GroupInfo.SingleDetailInfos = lstSDA;
            // 加载子资源 生成组合
            Coroutine coro = SingtonWithComponent<SystemManager>.Instance().
                StartCoroutine(LoadGroupRes(GroupInfo, pos, rot, scale,existTB,existFoot));
            // The loader runs on the SystemManager singleton component, and its handle is stored
            // in House.GroupCoroutine. This method returns true before any resource is loaded, so
            // the group has no items yet when it returns.
            Sington<HouseManager.House>.Instance().GroupCoroutine.Add(coro);
            return true;
        }
        /// <summary>
        /// 生成异步组合资源
        /// </summary>
        /// <param name="info"></param>
        /// <param name="pos"></param>
        /// <param name="rot"></param>
        /// <returns></returns>
        IEnumerator LoadGroupRes(GroupDetailInfo info, Vector3 pos, Quaternion rot, Vector3 scale,bool bTable, bool bFoot)
        {
            // For the main GUID and then each sub GUID, the local database row is used if present.
            // Otherwise it requests the resource info over the network and waits, then on success
            // downloads the asset and waits again. If a resource is still unavailable, the
            // coroutine stops without spawning anything and without logging. It reads GroupInfo
            // rather than the info argument, and SerializeIn passes the same object.
            Dictionary<string, object> dicWhere = new Dictionary<string, object>();
            string tableName = TableBase.GetTableName<Resource>();
            dicWhere.Add("Guid", GroupInfo.MainGuid);
            Resource final = Sington<DatabaseOption.DatabaseHelper>.Instance().
                SelectDataOne<Resource>(tableName, dicWhere);

            if (null == final)
            {
                DownloadResInfo resInfo = DownloadResInfo.PostRequestDownloadResInfo(GroupInfo.MainGuid);
                yield return new Net.AsyncNetOp(resInfo);

                if (resInfo.IsUploadSuccess())
                {
                    final = resInfo.GetResource();
                    DownloadRes res = DownloadRes.PostDowloadRes(final);
                    yield return new Net.AsyncNetOp(res);
                }
            }
            if (null == final)
                yield break;
            for (int i = 0; i < GroupInfo.SingleDetailInfos.Count; i++)
            {
                SingleDetailInfo singleInfo = GroupInfo.SingleDetailInfos[i];
                // 检查子物体资源
                dicWhere.Clear();
                dicWhere.Add("Guid", singleInfo.m_GUID);
                Resource subsRes = Sington<DatabaseOption.DatabaseHelper>.Instance().SelectDataOne<Resource>(
                    tableName, dicWhere);

                if (null == subsRes)
                {
                    DownloadResInfo resInfo = DownloadResInfo.PostRequestDownloadResInfo(singleInfo.m_GUID);
                    yield return new Net.AsyncNetOp(resInfo);

                    if (resInfo.IsUploadSuccess())
                    {
                        subsRes = resInfo.GetResource();
                        DownloadRes res = DownloadRes.PostDowloadRes(subsRes);
                        yield return new Net.AsyncNetOp(res);
                    }
                }
                if (null == subsRes)
                    yield break;
            }

            // Spawning starts only after every GUID has a resource. The table board and table foot
            // flags read from the XML are then applied by LoadTableBoard, once all item meshes are
            // initialized.
            SpawnItems(null, info, pos, rot, scale);
            StartCoroutine(LoadTableBoard(bTable, bFoot));
        }
        /// <summary>
        /// 判断成组物体动画状态
        /// </summary>
        /// <returns></returns>
        public bool IsGroupAnimating()
        {
            // Returns true as soon as any sub carries a CupboardAnimation component and reports
            // IsAnimating. The main item is not checked, and an empty sub list returns false.
            foreach (Object3D it in SubItems)
            {
                CupboardItem c = it as CupboardItem;
                if (c != null && it.GetTransform().GetComponent<CupboardAnimation>() != null && c.IsAnimating)
                    return true;
            }
            return false; 
        }
        #region 数据前处理
        /// <summary>
        /// 刷新历史数据 v1.0.5
        /// </summary>
        public void RefreshGroupInfo()
        {
            // 缩放信息
            GroupInfo.MainObjScale = MainItem.GetTransform().localScale.ToString("f10");
            // Brings GroupInfo in line with the scene before saving. Each sub's current parent is
            // first stored in cup.Parent, because SetLayer may have nested attached subs under
            // other subs. All subs are then moved under SubObject with world pose kept, so their
            // local values are relative to the main item again; those values are recorded, and
            // each sub is returned to its stored parent. Reordering these steps would record
            // offsets relative to the wrong parent or lose the nesting.
            GroupInfo.MainMaterials = MainItem.GetMatPartsInfoList();
            // 材质个数
            GroupInfo.MaterialCount = GroupInfo.MainMaterials.Count;
            // 组合直接父节点
            foreach (CupboardItem cup in SubItems)
            {
                cup.Parent = cup.GetTransform().parent;
            }
            // 取消直接父子关系
            Transform subParent = MainItem.GetTransform().Find("SubObject").gameObject.transform;
            // Relies on the SubObject child that SetGroupInfo created under MainItem.
            foreach (CupboardItem cup in SubItems)
            {
                cup.GetTransform().SetParent(subParent, true);
            }
            // 刷新组合XYZ 放大缩小值
            foreach (CupboardItem cup in SubItems)
            {
                Vector3 singleScale = cup.GetTransform().localScale;
                Vector3 singlePos = cup.GetTransform().localPosition;
                Quaternion singleRot = cup.GetTransform().localRotation;
                // Spawn info is given the same SubObject-relative values that are written into
                // SingleDetailInfos below.
                cup.GetSpawnInfo().SetLocationInfo(singlePos, singleRot, singleScale);
            }
            // 刷新组合列表
            GroupInfo.SingleDetailInfos.Clear();
            for (int i = 0; i < SubItems.Count; i++)
            {
                Resource subsResource = SubItems[i].GetSpawnInfo().GetUserData() as Resource;
                if (subsResource != null)
                {
                    SingleDetailInfo singlerInfo = new SingleDetailInfo();
                    singlerInfo.m_GUID = subsResource.Guid;
                    singlerInfo.m_strRelativePosition = SubItems[i].GetTransform().localPosition.ToString("f10");
                    singlerInfo.m_strRelativeRotation = SubItems[i].GetTransform().localRotation.ToString("f10");
                    singlerInfo.m_strRelativeScale = SubItems[i].GetTransform().localScale.ToString("f10");
                    var materials = SubItems[i].GetMatPartsInfoList();
                    singlerInfo.m_lstMatCount = materials.Count.ToString();
                    singlerInfo.m_lstMats = materials;
                    // 浮动配件
                    CupboardItem attach = SubItems[i];
                    // The stored attach distance is recomputed as the live world distance to the
                    // parent saved above, which is the item SetLayer attached the sub to. On
                    // reload, SetLayer accepts the attachment again when the measured distance is
                    // within 0.1 of this value.
                    if (null != attach && attach.AttachObjGuid != "" && attach.AttachDistance != "")
                    {
                        singlerInfo.m_attachGUID = SubItems[i].AttachObjGuid;
                        singlerInfo.m_attachDis = Vector3.Distance(attach.GetTransform().position,
                            attach.Parent.position).ToString("f10");
                    }
                    GroupInfo.SingleDetailInfos.Add(singlerInfo);
                }
            }
            foreach (CupboardItem cup in SubItems)
            {
                cup.GetTransform().SetParent(cup.Parent, true);
            }
        }
        #endregion
        #region 组合移动重载
        /// <summary>
        /// 拖动开始
        /// </summary>
        /// <param name="vHit">鼠标点击射线检测的点</param>
        /// <returns></returns>
        public override bool OnMoveBegin(Ray initRay, Vector3 vHit)
        {
            // 暂时隐藏主件更改通知
            MainItem.IsNotifyAction = false;

            // 组合判断层级时不能层层判断  只判断主物体-主物体即可
            m_vOriginalOffset = Vector3.zero;
            // Change notifications on the main item stay off for the whole drag and are restored
            // in OnMoveEnd. The offset keeps the grabbed point under the cursor: a main item at
            // (2,0,1) grabbed at (1.5,0,1) gives an offset of (0.5,0,0). Wall groups re-raycast
            // from the mouse with CanHitLayers and keep a zero offset if that ray misses.
            m_LastMoveOn = null;
            if (MainItem.GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
            {
                Ray ray =
                    Sington<CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
                if (HitCheck.HSRaycast(ray, out m_HitResult, CanHitLayers()))
                {
                    m_vOriginalOffset = MainItem.GetPosition() - m_HitResult.HitInfo.point;
                }
            }
            else
            {
                m_vOriginalOffset = MainItem.GetPosition() - vHit;
            }
            return true;
        }
        /// <summary>
        /// 移动中
        /// </summary>
        /// <returns></returns>
        public override bool OnMoving()
        {
            // Returns false, with nothing moved, when the mouse barely moved, the ray misses, the
            // hit polygon is neither wall nor floor, or the new spot is within 1 mm of the current
            // one. Otherwise the candidate position goes through the adjoin-to-wall test, then
            // through neighbour snapping or the placement-specific adjust method, and is applied
            // to MainItem only when a change is reported.
            if (CGMath.IsZeroVector(Sington<InputController>.Instance().GetMouseMoveDelta(), 1f))
            {
                return false;
            }
            Ray ray =
                    Sington<CameraMgr.CameraManager>.Instance().GetCamera().ScreenPointToRay(Input.mousePosition);
            if (HitCheck.HSRaycast(ray, out m_HitResult, HitCheck.DragCheckLayers))
            {
                // A hit with no polygon passes this filter.
                if (null != m_HitResult.HitPolyon && m_HitResult.HitPolyon.PolyFlag != PolygonFlag.Wall &&
                    m_HitResult.HitPolyon.PolyFlag != PolygonFlag.Floor)
                {
                    return false;
                }
                Vector3 vPos = m_HitResult.HitInfo.point;
                PlaceType ePlaceType = MainItem.GetSpawnInfo().GetPlaceType();
                bool bChanged;
                if (ePlaceType == PlaceType.Wall)
                {
                    vPos = m_HitResult.HitInfo.point + m_vOriginalOffset;
                }
                else
                {
                    // Non-wall drags keep sliding on the previous plane while the hit normal stays
                    // within 0.1 of it. The mouse ray is intersected with that plane through the
                    // grabbed point, so the offset survives. Otherwise the offset is cleared and
                    // the main item jumps to the hit point.
                    bool isAdjust = false;
                    if (CanMoveOnPlane())
                    {
                        // 目标的平面不变的话 不需要调整偏移
                        Vector3 vLastPlaneNormal = Vector3.zero;
                        if (GetHitResultNormal(m_HitResult, out vLastPlaneNormal))
                        {
                            Vector3 vCurPlaneNormal = m_HitResult.HitInfo.normal;
                            if (CGMath.IsZeroVector(vLastPlaneNormal - vCurPlaneNormal, 0.1f))
                            {
                                Vector3 pointOnPlane = MainItem.GetPosition() - m_vOriginalOffset;
                                Vector3 intersect = Vector3.zero;
                                if (CGMath.LinePlaneIntersect(ray.origin, ray.direction,
                                    new Plane(vLastPlaneNormal, pointOnPlane), out intersect) > 0)
                                {
                                    vPos = intersect + m_vOriginalOffset;
                                    isAdjust = true;
                                }
                            }
                        }
                    }
                    if (!isAdjust)
                    {
                        m_vOriginalOffset = Vector3.zero;
                    }
                }
                // 检测的位置是否有动
                if (Vector3.Distance(vPos, MainItem.GetPosition()) <= 0.001f)
                    return false;

                // 左右橱柜插入检测
                if (TestAdjoinFloorObjToWall(m_HitResult, vPos))
                {
                    // When the adjoin test handles the move, only the offset is recomputed from
                    // the current main position and true is returned; this method sets no position
                    // in that case.
                    m_vOriginalOffset = (MainItem.GetPosition() - m_HitResult.HitInfo.point);
                    return true;
                }

                bChanged = true;
                bool bLHit, bRHit;
                float lDis, rDis;
                CupboardItem lMain, rMain;
                // Looks for another group within 0.2 m to the left or right of the main item.
                // Floor and Wall groups that find one snap beside it through
                // AdjustCupboardLocation instead of the normal surface adjustment. Ceiling types
                // never snap, and any other place type applies vPos as it is.
                Object3D hitObj = GetHitCupboard(MainItem, out bLHit, out bRHit, out lDis, out rDis, out lMain, out rMain);
                Quaternion qOutRot = MainItem.GetRotation();
                if (ePlaceType == PlaceType.Floor)
                {
                    if (bLHit || bRHit) 
                    {
                        bChanged = AdjustCupboardLocation(m_HitResult, hitObj,
                            m_vOriginalOffset, ref vPos, ref qOutRot, bLHit, bRHit, lDis, rDis, lMain, rMain);
                    }
                    else
                    {
                        bChanged = AdjustFloorLocation(m_HitResult, ref vPos, ref qOutRot);
                    }
                }
                else if (ePlaceType == PlaceType.Wall)
                {
                    if (bLHit || bRHit)
                    {
                        bChanged = AdjustCupboardLocation(m_HitResult, hitObj,
                            m_vOriginalOffset, ref vPos, ref qOutRot, bLHit, bRHit, lDis, rDis, lMain, rMain);
                    }
                    else
                    {
                        bChanged = AdjustWallLocation(m_HitResult, ref vPos, ref qOutRot, ray);
                    }
                }
                else if (ePlaceType == PlaceType.Ceiling || ePlaceType == PlaceType.DropCeiling)
                {
                    bChanged = AdjustCeilingLocation(m_HitResult, ref vPos, ref qOutRot);
                }
                if (bChanged)
                {
                    MainItem.SetPosition(vPos);
                    MainItem.SetRotation(qOutRot);
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Re-applies the current pose after notifications are switched back on, so the setters run
        /// once more with IsNotifyAction true for the final position.
        /// </summary>
        public override void OnMoveEnd()
        {
            // 恢复到正常情况
            MainItem.IsNotifyAction = true;
            // 组合触发子物件恢复到正常范围
            MainItem.SetPosition(MainItem.GetPosition());
            MainItem.SetRotation(MainItem.GetRotation());
        }
        /// <summary>
        /// 橱柜类型调整位置
        /// </summary>
        /// <param name="hit"></param>
        /// <param name="vPos"></param>
        /// <param name="qRot"></param>
        /// <returns></returns>
        private bool AdjustCupboardLocation(
            HitResult hit, Object3D hObj, Vector3 Offset, ref Vector3 vPos, ref Quaternion qRot,
             bool isLeft, bool isRight,
            float lDis, float rDis,
            CupboardItem lMain,
            CupboardItem rMain)
        {
            // Defaults to the cursor position plus the offset. When the main item and the
            // neighbour share Floor or Wall placement, the main item takes the neighbour's
            // rotation. If their depth edges are also within 1 degree of parallel, it is placed
            // edge to edge: on a left hit it moves along the neighbour's right axis by half the
            // sum of both widths, so widths 0.6 and 0.8 put it 0.7 from the neighbour's centre. A
            // right hit mirrors this. Every path returns true.
            vPos = hit.HitInfo.point + Offset;

            if (hObj != null)
            {
                CupboardItem cup = MainItem;
                CupboardItem hitCup = isRight ? rMain : lMain;

                if (cup != null && hitCup != null)
                {
                    PlaceType ptH = cup.GetSpawnInfo().GetPlaceType();
                    PlaceType pt = hitCup.GetSpawnInfo().GetPlaceType();
                    if ((ptH == PlaceType.Floor && pt == PlaceType.Floor) ||
                        (ptH == PlaceType.Wall && pt == PlaceType.Wall))
                    {
                        // 检测是否平行
                        Vector3[] hArray;
                        Vector3[] rArray;
                        Vector3 leftStart = GetStartPoint(hitCup, out hArray);
                        Vector3 rightStart = GetStartPoint(cup, out rArray);
                        // t1 and t2 run from corner 0 to corner 4, the top +x edge from +z to -z.
                        // That gives each object's local -z direction turned by its yaw.
                        Vector3 t1 = (hArray[4] - leftStart).normalized;
                        Vector3 t2 = (rArray[4] - rightStart).normalized;

                        qRot = hitCup.GetRotation();

                        if (Vector3.Angle(t1, t2) >= -1f && Vector3.Angle(t1, t2) <= 1f)
                        {
                            // 固定偏移值
                            Vector3 sizeHitted = hitCup.GetSpawnInfo().GetSize();
                            Vector3 scaleHitted = hitCup.GetScale();
                            sizeHitted = new Vector3(
                                sizeHitted.x * scaleHitted.x,
                                sizeHitted.y * scaleHitted.y,
                                sizeHitted.z * scaleHitted.z);

                            Vector3 size = MainItem.GetSpawnInfo().GetSize();
                            Vector3 scale = MainItem.GetScale();
                            size = new Vector3(
                                size.x * scale.x,
                                size.y * scale.y,
                                size.z * scale.z);

                            if (isLeft)
                            {
                                Vector3 set = hitCup.GetRoot().transform.TransformVector(Vector3.right).normalized;
                                vPos = hitCup.GetPosition() + set * (sizeHitted.x + size.x) / 2f;

                                // 解决吸附时光线无限选择最大Group值
                                if (hit.HitObject3D == null)
                                {
                                    // When the cursor ray hit no Object3D, the raw cursor position
                                    // replaces the snapped one once it is 1 m or more from the
                                    // main item's current position; closer than that, the snapped
                                    // position stands. Returning here skips the right-side branch.
                                    Vector3 tmpPosLeft = MainItem.GetPosition();
                                    Vector3 tmpPosTrue = hit.HitInfo.point + Offset;

                                    if (Vector3.Distance(tmpPosLeft, tmpPosTrue) >= 1.0f)
                                        vPos = tmpPosTrue;

                                    return true;
                                }
                            }

                            if (isRight)
                            {
                                Vector3 set = hitCup.GetRoot().transform.TransformVector(Vector3.left).normalized;
                                vPos = hitCup.GetPosition() + set * (sizeHitted.x + size.x) / 2;

                                // 解决吸附时光线无限选择最大Group值
                                if (hit.HitObject3D == null)
                                {
                                    Vector3 tmpPosRight = MainItem.GetPosition();
                                    Vector3 tmpPosTrue = hit.HitInfo.point + Offset;

                                    if (Vector3.Distance(tmpPosRight, tmpPosTrue) >= 1.0f)
                                        vPos = tmpPosTrue;

                                    return true;
                                }
                            }

                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// 获取碰撞到的物体
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="lMain"></param>
        /// <param name="rMain"></param>
        /// <returns></returns>
        private Object3D GetHitCupboard(Object3D obj, out bool bLHit, out bool bRHit, 
            out float lDis, out float rDis, out CupboardItem lMain, out CupboardItem rMain)
        {
            // Casts five rays from each side along the main item's local x axis. Left rays start
            // at the -x face centre and its four corners, right rays at the +x face centre and its
            // four corners. A hit counts only if the hit transform's root MonoActor resolves to a
            // Group and the distance is under 0.2 m, and the first such ray wins. Right rays are
            // evaluated only when nothing was found on the left, so at most one side is reported.
            Vector3[] vArray;
            Object3D hitObj = null;
            GetStartPoint(obj, out vArray);
            // lt is the midpoint of corners 1 (-x, top, +z) and 6 (-x, bottom, -z), which is the
            // centre of the -x face. rt uses corners 0 and 7 in the same way for the +x face.
            Vector3 lt = (vArray[1] + vArray[6]) / 2;
            Vector3 rt = (vArray[0] + vArray[7]) / 2;
            Vector3 lt1 = (vArray[1]);
            Vector3 lt2 = (vArray[2]);
            Vector3 lt3 = (vArray[5]);
            Vector3 lt4 = (vArray[6]);
            Vector3 rt1 = (vArray[0]);
            Vector3 rt2 = (vArray[4]);
            Vector3 rt3 = (vArray[3]);
            Vector3 rt4 = (vArray[7]);

            Vector3 left = (lt - rt).normalized;
            Vector3 right = (rt - lt).normalized;
            // Unity normalizes a Ray's direction, so the factor of 1000 does not change the cast;
            // the range comes from the 1000 passed to Physics.Raycast.
            Ray leftRay = new Ray(lt, left * 1000);
            Ray rightRay = new Ray(rt, right * 1000);
            Ray leftRay1 = new Ray(lt1, left * 1000);
            Ray leftRay2 = new Ray(lt2, left * 1000);
            Ray leftRay3 = new Ray(lt3, left * 1000);
            Ray leftRay4 = new Ray(lt4, left * 1000);
            Ray rightRay1 = new Ray(rt1, right * 1000);
            Ray rightRay2 = new Ray(rt2, right * 1000);
            Ray rightRay3 = new Ray(rt3, right * 1000);
            Ray rightRay4 = new Ray(rt4, right * 1000);

            List<Ray> lhitRays = new List<Ray>();
            List<Ray> rhitRays = new List<Ray>();
            lhitRays.Add(leftRay);
            lhitRays.Add(leftRay1);
            lhitRays.Add(leftRay2);
            lhitRays.Add(leftRay3);
            lhitRays.Add(leftRay4);
            rhitRays.Add(rightRay);
            rhitRays.Add(rightRay1);
            rhitRays.Add(rightRay2);
            rhitRays.Add(rightRay3);
            rhitRays.Add(rightRay4);
            bLHit = false;
            bRHit = false;
            lDis = 0f;
            rDis = 0f;
            lMain = null;
            rMain = null;
            float disThreshold = 0.2f;
            for (int i = 0; i < lhitRays.Count; i++)
            {
                RaycastHit lhitInfo;
                if (Physics.Raycast(lhitRays[i], out lhitInfo, 1000, HitCheck.DefaultCheckedLayers))
                {
                    MonoActor monoActor = lhitInfo.transform.root.GetComponent<MonoActor>();
                    Object3D monoObj = monoActor != null ? monoActor.GetObject3D() : null;
                    Group group = monoObj != null && monoObj is Group ? monoObj as Group : null;
                    if (group != null)
                    {
                        // 临界点限制
                        if (lhitInfo.distance < disThreshold)
                        {
                            hitObj = group.MainItem;
                            bLHit = true;
                            lMain = group.MainItem;
                            lDis = lhitInfo.distance;
                            break;
                        }
                    }
                    else
                    {
                        bLHit = false;
                    }
                }
            }
            for (int i = 0; i < rhitRays.Count; i++)
            {
                RaycastHit rhitInfo;
                if (Physics.Raycast(rhitRays[i], out rhitInfo, 1000, HitCheck.DefaultCheckedLayers))
                {
                    if (!bLHit)
                    {
                        MonoActor monoActor = rhitInfo.transform.root.GetComponent<MonoActor>();
                        Object3D monoObj = monoActor != null ? monoActor.GetObject3D() : null;
                        Group group = monoObj != null && monoObj is Group ? monoObj as Group : null;
                        if (group != null)
                        {
                            // 临界点限制
                            if (rhitInfo.distance < disThreshold)
                            {
                                hitObj = group.MainItem;
                                bRHit = true;
                                rMain = group.MainItem;
                                rDis = rhitInfo.distance;
                                break;
                            }
                        }
                        else
                        {
                            bRHit = false;
                        }
                    }
                }
            }
            return hitObj;
        }

        /// <summary>
        /// Fills the eight corners of the object's box. The spawn position is taken as the bottom
        /// centre, with y running from 0 to the height, the size is spawn size times GetScale, and
        /// the box is turned by the local y angle only. Indices: 0 (+x,top,+z), 1 (-x,top,+z), 2
        /// (-x,bottom,+z), 3 (+x,bottom,+z), 4 (+x,top,-z), 5 (-x,top,-z), 6 (-x,bottom,-z), 7
        /// (+x,bottom,-z). Returns corner 0.
        /// </summary>
        private Vector3 GetStartPoint(Object3D obj, out Vector3[] vPointArray)
        {
            vPointArray = new Vector3[8];
            // 获取大小和偏移位置
            Vector3 size = obj.GetSpawnInfo().GetSize();
            Vector3 scale = obj.GetScale();
            size = new Vector3(
                size.x * scale.x,
                size.y * scale.y,
                size.z * scale.z);

            // 真实大小
            float x = size.x / 2;
            float z = size.z / 2;

            Vector3 offsetV1 = new Vector3(+x, size.y, +z);
            Vector3 offsetV2 = new Vector3(+x, size.y, -z);
            Vector3 offsetV3 = new Vector3(-x, size.y, +z);
            Vector3 offsetV4 = new Vector3(-x, size.y, -z);
            Vector3 offsetV1s = new Vector3(+x, 0, +z);
            Vector3 offsetV2s = new Vector3(+x, 0, -z);
            Vector3 offsetV3s = new Vector3(-x, 0, +z);
            Vector3 offsetV4s = new Vector3(-x, 0, -z);
            // Only the local yaw is used; pitch and roll are ignored, and a parent's rotation is
            // not included.
            float rotationY = obj.GetTransform().localRotation.eulerAngles.y;
            Vector3 pointPos = obj.GetSpawnInfo().GetPosition();
            vPointArray[0] = pointPos + VectorRotWithY(offsetV1, rotationY);
            vPointArray[1] = pointPos + VectorRotWithY(offsetV3, rotationY);
            vPointArray[2] = pointPos + VectorRotWithY(offsetV3s, rotationY);
            vPointArray[3] = pointPos + VectorRotWithY(offsetV1s, rotationY);
            vPointArray[4] = pointPos + VectorRotWithY(offsetV2, rotationY);
            vPointArray[5] = pointPos + VectorRotWithY(offsetV4, rotationY);
            vPointArray[6] = pointPos + VectorRotWithY(offsetV4s, rotationY);
            vPointArray[7] = pointPos + VectorRotWithY(offsetV2s, rotationY);

            return vPointArray[0];
        }

        /// <summary>
        /// Rotates about +y using Unity's convention: x' = x·cos a + z·sin a and z' = -x·sin a +
        /// z·cos a, with y unchanged. Example: with a = 90, (1,0,0) becomes (0,0,-1), the same
        /// result as Quaternion.Euler(0,90,0) applied to it.
        /// </summary>
        private Vector3 VectorRotWithY(Vector3 origin, float angle)
        {
            Matrix4x4 rotMatrix = new Matrix4x4();
            rotMatrix.m00 = Mathf.Cos(angle * Mathf.Deg2Rad);
            rotMatrix.m02 = Mathf.Sin(angle * Mathf.Deg2Rad);
            rotMatrix.m11 = 1;
            rotMatrix.m33 = 1;
            rotMatrix.m20 = -Mathf.Sin(angle * Mathf.Deg2Rad);
            rotMatrix.m22 = Mathf.Cos(angle * Mathf.Deg2Rad);
            return rotMatrix.MultiplyPoint(origin);
        }

        #endregion
    }
}
