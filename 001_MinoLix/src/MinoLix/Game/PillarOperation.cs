/*
 * Runs the interactive add, copy and move of pillars on the current floor. Begin or BeginCopy sets
 * the operation kind and selects or spawns the dragged pillar. Each Update moves that pillar by
 * the cursor plus a grab offset, refreshes its outline quad and rechecks overlap flags for every
 * flue and pillar. EndOperation then either records the change as an action or, for a cancelled
 * add, deletes the spawned pillar. The dragged pillar, offset and quad are shared state, so calls
 * are expected in the order Begin, Update any number of times, then EndOperation.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Actions;
using MinoLix.Tool;
using MinoLix.FilePathMgr;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game
{
    internal class PillarOperation : Sington<PillarOperation>
    {
        /// <summary>
        /// Kept from Begin or BeginCopy so EndOperation knows whether to record a create or close a
        /// move.
        /// </summary>
        private EStructure2DOperation m_eType = EStructure2DOperation.None;
        protected bool m_bInOperation = false;

        /// <summary>
        /// Pillar being placed or moved. When null, Update and UpdateDrawData do nothing.
        /// </summary>
        protected Pillar m_DragInstance = null;
        /// <summary>
        /// Offset from the cursor to the pillar's position, captured at Begin so a moved pillar
        /// keeps its grab point. E.g. a pillar at (5,5) grabbed at (4,6) gives (1,-1), so a cursor
        /// at (10,10) puts it at (11,9).
        /// </summary>
        private Vector2 m_vDPos = Vector3.zero;
        
        /// <summary>
        /// Buffer reused by GetQuad2DSize. Every call returns this same list instance and
        /// overwrites its contents.
        /// </summary>
        private List<Vector2> m_lstQuad2DSize = new List<Vector2>();
        /// <summary>
        /// Outline quad created by the first UpdateDrawData and updated in place after that.
        /// </summary>
        private Quad2D m_DrawData = null;
        
        // Textures
        private Texture2D m_Image = null;
        private Texture2D m_HoverImage = null;
        private Texture2D m_ErrorImage = null;

        public bool IsOperating()
        {
            return m_bInOperation;
        }

        public bool IsDragginItem()
        {
            return m_DragInstance != null;
        }

        /// <summary>
        /// For Move, picks the first pillar under vPos; if none is hit, no new pillar is selected
        /// but the operation flag is still set. For Add, spawns a new pillar at vPos with zero
        /// offset.
        /// </summary>
        public void Begin(EStructure2DOperation eType, Vector2 vPos)
        {
            m_eType = eType;
            m_bInOperation = true;

            if (EStructure2DOperation.Move == eType)
            {
                if(SelectPillar(vPos))
                {
                    m_vDPos = m_DragInstance.Get2DPos() - vPos;
                    UpdateDrawData(m_DragInstance.Get2DPos());                  // Update the drawdata when pillar selected

                    // The move action starts only after a pillar has been selected, so
                    // EndOperation(true) can close it through PillarMoveAction.End.
                    PillarMoveAction.Begin(m_DragInstance);
                }
            }
            else if(EStructure2DOperation.Add == eType)
            {
                m_vDPos = Vector2.zero;
                NewPillar(vPos);
                UpdateDrawData(vPos);
            }
        }

        /// <summary>
        /// Copy spawns with the source pillar's asset, size and scale; the create step is recorded
        /// by EndOperation(true).
        /// </summary>
        public void BeginCopy(Vector2 vPos, Pillar pillar)
        {
            m_eType = EStructure2DOperation.Add;
            m_bInOperation = true;
            m_vDPos = Vector2.zero;

            NewPillar(vPos, pillar);
            UpdateDrawData(vPos);                                               // Update the drawdata when Add pillar
        }

        /// <summary>
        /// bDispose true commits: Add records the spawned pillar as a create action and Move ends
        /// the move action. bDispose false with Add deletes the spawned pillar; for Move nothing is
        /// undone here.
        /// </summary>
        public void EndOperation(bool bDispose, bool isMouseMove = false)
        {
            if (bDispose)
            {
                if (EStructure2DOperation.Add == m_eType)
                {
                    PillarCreateAction.DoAction(m_DragInstance);
                }
                else if (EStructure2DOperation.Move == m_eType)
                {
                    PillarMoveAction.End();
                }
            }
            else
            {
                if (EStructure2DOperation.Add == m_eType)
                {
                    DeletePillar(m_DragInstance);
                }
            }

            // Reset operation flag
            m_bInOperation = false;
        }

        /// <summary>
        /// Puts the dragged pillar at the cursor plus the grab offset. It then recomputes IsValid
        /// for that pillar and for every flue and pillar on the floor, so a neighbour's flag also
        /// clears once the pillar moves away from it.
        /// </summary>
        public void Update(Vector2 vPos)
        {
            if(m_DragInstance != null)
            {
                UpdateDrawData(vPos + m_vDPos);
                m_DragInstance.SetPos(vPos + m_vDPos);
                m_DragInstance.IsValid = IsValidLogicobj(m_DragInstance);

                Floor currentFloor = House.Instance().GetCurrentFloor();
                List<Flue> lstFlues = currentFloor.GetFlues();
                for (int i = 0; i < lstFlues.Count; i++)
                {
                    lstFlues[i].IsValid = IsValidLogicobj(lstFlues[i]);
                }

                List<Pillar> lstPillar = currentFloor.GetPillars();
                for (int i = 0; i < lstPillar.Count; i++)
                {
                    lstPillar[i].IsValid = IsValidLogicobj(lstPillar[i]);
                }
            }
        }

        /// <summary>
        /// Each texture getter takes its texture from DefaultProperty on the first call and returns
        /// the cached reference afterwards.
        /// </summary>
        public Texture2D GetImage()
        {
            if (m_Image == null)
            {
                m_Image = DefaultProperty.NORMAL_PILLAR_TEXTURE;
            }
            return m_Image;
        }

        public Texture2D GetHoverImage()
        {
            if (m_HoverImage == null)
            {
                m_HoverImage = DefaultProperty.HOVER_PILLAR_TEXTURE;
            }
            return m_HoverImage;
        }

        public Texture2D GetErrorImage()
        {
            if(m_ErrorImage == null)
            {
                m_ErrorImage = DefaultProperty.ERROR_PILLAR_TEXTURE;
            }
            return m_ErrorImage;
        }

        public void ClearSelected()
        {
            m_DragInstance = null;
        }

        public Pillar GetCurrentPillar()
        {
            return m_DragInstance;
        }

        public EStructure2DOperation GetCurrentType()
        {
            return m_eType;
        }

        public Quad2D GetDrawQuad()
        {
            return m_DrawData;
        }

        /// <summary>
        /// Spawns a pillar with an empty asset path and the default size at the origin, without
        /// adding it to any floor.
        /// </summary>
        public Pillar CreateEmptyPillar(Floor owner)
        {
            return Object3D.Spawn<Pillar>(owner, "",
                                            DefaultProperty.PILLAR_SIZE,
                                            Vector3.zero,
                                            Quaternion.identity,
                                            Vector3.one);
        }

        /// <summary>
        /// If the dragged pillar is deleted, its edit box and 2D menu are hidden and the selection
        /// is cleared before the owning floor removes it.
        /// </summary>
        public void DeletePillar(Pillar pillar)
        {
            if(pillar == m_DragInstance)
            {
                UIHelper.Instance().ShowPillarEditBox(false);
                UIHelper.Instance().ShowDraw2DMenuView(false, Vector2.zero, pillar);
                m_DragInstance = null;
            }

            pillar.GetOwner<Floor>().DeletePillar(pillar);
        }

        #region private functions
        /// <summary>
        /// Axis-aligned overlap test of the object against every other flue and pillar on the
        /// current floor; a null object counts as valid. It returns false at the first overlap. The
        /// comparison is strict, so touching edges are allowed: self at x=0 with half-size 1 and
        /// another at x=2 with half-size 1 give |0-2|=2, which is not less than 2.
        /// </summary>
        private bool IsValidLogicobj(LogicObject logObj)
        {
            if(logObj != null)
            {
                Floor currentFloor = House.Instance().GetCurrentFloor();
                List<LogicObject> logicObjs = new List<LogicObject>();
                List<Flue> lstFlues = currentFloor.GetFlues();
                List<Pillar> lstPillar = currentFloor.GetPillars();

                for (int i = 0; i < lstFlues.Count; i++)
                {
                    logicObjs.Add(lstFlues[i]);
                }

                for (int i = 0; i < lstPillar.Count; i++)
                {
                    logicObjs.Add(lstPillar[i]);
                }

                float halfSizeX = 0;
                float halfSizeY = 0;

                Vector2 selfOrigin = Vector2.zero;

                Flue selfFlue = logObj as Flue;
                if(selfFlue != null)
                {
                    Vector2 vFlueSize = selfFlue.GetSize();
                    halfSizeX = vFlueSize.x * 0.5f;
                    halfSizeY = vFlueSize.y * 0.5f;
                    selfOrigin = selfFlue.Get2DPos();
                }
                else
                {
                    Pillar selfPillar = logObj as Pillar;
                    if (selfPillar != null)
                    {
                        // For pillars, GetOtherSizeY is used for both footprint axes.
                        Vector2 vPillarSize = new Vector2(selfPillar.GetOtherSizeY(), selfPillar.GetOtherSizeY());
                        halfSizeX = vPillarSize.x * 0.5f;
                        halfSizeY = vPillarSize.y * 0.5f;
                        selfOrigin = selfPillar.Get2DPos();
                    }
                }

                for (int i = 0; i < logicObjs.Count; i++)
                {
                    if(logObj != logicObjs[i])
                    {
                        // Init Vertices
                        Flue flue = logicObjs[i] as Flue;
                        
                        Vector2 vObjSize = Vector2.zero;
                        Vector2 vOrigin = Vector2.zero;
                        if (flue != null)
                        {
                            vOrigin = flue.Get2DPos();
                            vObjSize = flue.GetSize();
                        }
                        else
                        {
                            // The list holds only flues and pillars, so anything that is not a
                            // Flue is a Pillar here.
                            Pillar pillar = logicObjs[i] as Pillar;
                            vOrigin = pillar.Get2DPos();
                            vObjSize = new Vector2(pillar.GetOtherSizeY(), pillar.GetOtherSizeY());
                        }

                        float objhalfSizeX = vObjSize.x * 0.5f;
                        float objhalfSizeY = vObjSize.y * 0.5f;

                        // Test colibration
                        if (Mathf.Abs(selfOrigin.x - vOrigin.x) < (halfSizeX + objhalfSizeX) &&
                            Mathf.Abs(selfOrigin.y - vOrigin.y) < (halfSizeY + objhalfSizeY))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Pillars are tested in floor order, so where hits overlap the lowest index wins.
        /// </summary>
        private bool SelectPillar(Vector2 vPos)
        {
            List<Pillar> lstPillars = House.Instance().GetCurrentFloor().GetPillars();
            for (int i = 0; i < lstPillars.Count; i++)
            {
                if (lstPillars[i].HitTest2D(vPos))
                {
                    m_DragInstance = lstPillars[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With a source pillar, copies its asset path, size and scale but sets the height to the
        /// floor height. Without one, uses the default asset and size and stretches the pillar
        /// vertically.
        /// </summary>
        private void NewPillar(Vector2 vPos, Pillar pillar = null)
        {
            Floor owner = House.Instance().GetCurrentFloor();
            string strAssetPath = FilePathManager.GetStreamingAssetPath(DefaultProperty.PILLAR_PATH);

            Vector3 vSize = DefaultProperty.PILLAR_SIZE;

            if (pillar != null)
            {
                strAssetPath = pillar.GetSpawnInfo().GetAssetPath();
                vSize = pillar.GetSpawnInfo().GetSize();
                vSize.y = owner.GetHeight();
            }

            m_DragInstance = Object3D.Spawn<Pillar>(owner, strAssetPath,
                                        vSize,
                                        CGMath.Vector2ToVector3(vPos, owner.GetStartHeight()),
                                        Quaternion.identity,
                                        Vector3.one);

            if (pillar != null)
            {
                m_DragInstance.SetScale(pillar.GetScale());
            }
            else
            {
                // Scales the body so that body plus the other part fills the floor height. E.g.
                // floor height 3, other size 0.5 and body 1 give a factor of 2.5.
                float factor = (owner.GetHeight() - m_DragInstance.GetOtherSizeY()) / m_DragInstance.GetBodySizeY();
                Vector3 scale = new Vector3(1f, factor, 1f);
                m_DragInstance.SetScale(scale);
            }

            // Added to the floor at once so it takes part in overlap checks while dragging; a
            // cancelled Add removes it again through DeletePillar.
            owner.AddPillar(m_DragInstance);
        }

        private void UpdateDrawData(Vector2 vPos)
        {
            if (m_DragInstance != null)
            {
                // Real size z scales one diagonal of the outline and real size x scales the other.
                List<Vector2> vLst = GetQuad2DSize(m_DragInstance.GetSpawnInfo().GetRealSize().z, m_DragInstance.GetSpawnInfo().GetRealSize().x);
                if (m_DrawData != null)
                {
                    m_DrawData.UpdateVertices(vPos, vLst[0], vLst[1], vLst[2], vLst[3]);
                }
                else
                {
                    m_DrawData = new Quad2D(vPos, vLst[0], vLst[1], vLst[2], vLst[3]);
                }
            }
        }

        /// <summary>
        /// Returns four offsets: the first two on the y axis at ±0.5·scaleZ and the last two on the
        /// x axis at ±0.5·scaleX. E.g. scaleZ 2 and scaleX 4 give (0,1), (0,-1), (-2,0) and (2,0).
        /// </summary>
        public List<Vector2> GetQuad2DSize(float scaleZ = 1.0f, float scaleX = 1.0f)
        {
            m_lstQuad2DSize.Clear();

            Vector2 vLowerLeft = new Vector2(0, 0.5f);
            Vector2 vLowerRight = new Vector2(0, -0.5f);
            Vector2 vUpperLeft = new Vector2(-0.5f, 0f);
            Vector2 vUpperRight = new Vector2(0.5f, 0f);

            m_lstQuad2DSize.Add(vLowerLeft * scaleZ);
            m_lstQuad2DSize.Add(vLowerRight * scaleZ);
            m_lstQuad2DSize.Add(vUpperLeft * scaleX);
            m_lstQuad2DSize.Add(vUpperRight * scaleX);

            return m_lstQuad2DSize;
        }
        #endregion
    }
}
