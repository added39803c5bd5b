/*
 * Holds the plan-view placement state of one wall-mounted item (door, window, wall hole or rail):
 * its textures, base size and scale, position, attached segment, drawn quad and two drag handles.
 * The type constructor fills the defaults from DefaultProperty. AttachSegment and
 * AttachSegmentPure place the item on a segment, then rebuild the quad and the handles.
 * UpdatePoint works the other way, turning moved handles back into a position and an x scale.
 * SetInvalidData records a rejected spot with its own quad, and the getters choose between valid
 * and invalid data by m_bValid. The handles exist only after UpdateDrawData or SetInvalidData has
 * run, so UpdatePoint needs one of them first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.OM;
using MinoLix.Game.HouseManager;
using MinoLix.Game;

namespace MinoLix.Game.WinDoor
{
    public class Drag2DInfo
    {
        /// <summary>
        /// Fills textures, base size, resource path and base height from DefaultProperty for the
        /// given type. Scale starts at one and m_bValid stays false, so until AttachSegment runs
        /// the getters read the invalid-side data. Any type not listed below throws.
        /// </summary>
        public Drag2DInfo(DragType eType)
        {
            m_eType = eType;

            switch (m_eType)
            {
                case DragType.SingleDoor:
                    {
                        m_Image = DefaultProperty.NORMAL_SINGLE_DOOR_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_SINGLE_DOOR_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_SINGLE_DOOR_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_SINGLE_DOOR_TEXTURE;

                        m_vSize = DefaultProperty.SINGLE_DOOR_SIZE;
                        m_strResPath = DefaultProperty.SINGLE_DOOR_PATH;

                        m_fBaseHeight = 0.0f;
                    }
                    break;
                case DragType.DoubleDoor:
                    {
                        m_Image = DefaultProperty.NORMAL_DOUBLE_DOOR_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_DOUBLE_DOOR_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_DOUBLE_DOOR_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_DOUBLE_DOOR_TEXTURE;

                        m_vSize = DefaultProperty.DOUBLE_DOOR_SIZE;
                        m_strResPath = DefaultProperty.DOUBLE_DOOR_PATH;

                        m_fBaseHeight = 0.0f;
                    }
                    break;
                case DragType.MoveableDoor:
                    {
                        m_Image = DefaultProperty.NORMAL_MOVE_DOOR_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_MOVE_DOOR_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_MOVE_DOOR_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_MOVE_DOOR_TEXTURE;

                        m_vSize = DefaultProperty.MOVE_DOOR_SIZE0;
                        m_strResPath = DefaultProperty.MOVE_DOOR_PATH0;

                        m_fBaseHeight = 0.0f;
                    }
                    break;
                case DragType.NormalWindow:
                    {
                        m_Image = DefaultProperty.NORMAL_WINDOW_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_WINDOW_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_WINDOW_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_WINDOW_TEXTURE;

                        m_vSize = DefaultProperty.WINDOW_SIZE;
                        m_strResPath = DefaultProperty.WINDOW_PATH;

                        // Base heights differ per type: 0.9 for a normal window, 0.5 for bay
                        // windows and wall holes, 0.15 for rails, and zero for doors and French
                        // windows. Get3DPosition combines this value with the plan position.
                        m_fBaseHeight = 0.9f;
                    }
                    break;
                case DragType.BayWindow:
                    {
                        m_Image = DefaultProperty.NORMAL_BAY_WINDOW_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_BAY_WINDOW_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_BAY_WINDOW_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_BAY_WINDOW_TEXTURE;

                        m_vSize = DefaultProperty.BAY_WINDOW_SIZE0;
                        m_strResPath = DefaultProperty.BAY_WINDOW_PATH0;

                        m_fBaseHeight = 0.5f;
                    }
                    break;
                case DragType.FrenchWindow:
                    {
                        m_Image = DefaultProperty.NORMAL_FRENCH_WINDOW_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_FRENCH_WINDOW_TEXTURE;
                        m_SelectedImage = DefaultProperty.SELECTED_FRENCH_WINDOW_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_FRENCH_WINDOW_TEXTURE;

                        m_vSize = DefaultProperty.FRENCH_WINDOW_SIZE;
                        m_strResPath = DefaultProperty.FRENCH_WINDOW_PATH;
                        m_fBaseHeight = 0;
                    }
                    break;
                case DragType.WallHole:
                    {
                        m_Image = DefaultProperty.NORMAL_WALLHOLE_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                        // Wall holes and rails reuse the hover texture as their selected texture.
                        m_SelectedImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_WALLHOLE_TEXTURE;


                        // A wall hole has no resource path and a unit base size, so its width,
                        // height and thickness come from m_vScale alone.
                        m_vSize = Vector3.one;
                        m_strResPath = null;
                        m_fBaseHeight = 0.5f;
                    }
                    break;
                case DragType.Rail:
                    {
                        m_Image = DefaultProperty.NORMAL_RAILING_TEXTURE;
                        m_HoverImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                        m_SelectedImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                        m_InvalidImage = DefaultProperty.ERROR_RAILING_TEXTURE;


                        m_vSize = DefaultProperty.RAIL_SIZE;
                        m_strResPath = DefaultProperty.RAIL_PATH;
                        m_fBaseHeight = 0.15f;
                    }
                    break;
                default:
                    throw new Exception("Invalid windoor type : " + eType.ToString());
            }
        }


        /// <summary>
        /// Copies type, textures, geometry, attachment and resource fields. Without bDeepCopy, the
        /// validity flags, invalid position, quads and handles stay at their defaults. m_bValid is
        /// then false, so GetDrawQuad returns the still-null invalid quad until AttachSegment or
        /// SetInvalidData runs.
        /// </summary>
        public Drag2DInfo(Drag2DInfo copy, bool bDeepCopy = true)
        {
            m_eType = copy.m_eType;
            m_Image = copy.m_Image;
            m_HoverImage = copy.m_HoverImage;
            m_SelectedImage = copy.m_SelectedImage;
            m_InvalidImage = copy.m_InvalidImage;
            m_vSize = copy.m_vSize;
            m_vScale = copy.m_vScale;
            m_bConvex = copy.m_bConvex;
            m_fBaseHeight = copy.m_fBaseHeight;
            m_strResPath = copy.m_strResPath;
            m_vPos = copy.m_vPos;
            m_Attached = copy.m_Attached;
            m_resGuid = copy.m_resGuid;
            m_upWallHeight = copy.m_upWallHeight;

            m_DragItemNormal = copy.m_DragItemNormal;
            m_StartPoint = copy.m_StartPoint;
            m_DoorType = copy.m_DoorType;
            // With bDeepCopy, the handle and quad fields are assigned rather than rebuilt. The
            // textures are then reset from DefaultProperty for the listed types; any other type
            // keeps the copied textures.
            if (bDeepCopy)
            {
                m_DragStart = copy.m_DragStart;
                m_DragEnd = copy.m_DragEnd;
                m_DrawData = copy.m_DrawData;
                m_bValid = copy.m_bValid;
                m_InvalidDrawData = copy.m_InvalidDrawData;
                m_vInvalidPos = copy.m_vInvalidPos;
                m_bInvalidOnWall = copy.m_bInvalidOnWall;
                switch (m_eType)
                {
                    case DragType.SingleDoor:
                        {
                            m_Image = DefaultProperty.NORMAL_SINGLE_DOOR_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_SINGLE_DOOR_TEXTURE;
                            m_SelectedImage = DefaultProperty.SELECTED_SINGLE_DOOR_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_SINGLE_DOOR_TEXTURE;
                        }
                        break;
                    case DragType.DoubleDoor:
                        {
                            m_Image = DefaultProperty.NORMAL_DOUBLE_DOOR_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_DOUBLE_DOOR_TEXTURE;
                            m_SelectedImage = DefaultProperty.SELECTED_DOUBLE_DOOR_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_DOUBLE_DOOR_TEXTURE;
                        }
                        break;
                    case DragType.MoveableDoor:
                        {
                            m_Image = DefaultProperty.NORMAL_MOVE_DOOR_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_MOVE_DOOR_TEXTURE;
                            m_SelectedImage = DefaultProperty.SELECTED_MOVE_DOOR_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_MOVE_DOOR_TEXTURE;
                        }
                        break;
                    case DragType.NormalWindow:
                        {
                            m_Image = DefaultProperty.NORMAL_WINDOW_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_WINDOW_TEXTURE;
                            m_SelectedImage = DefaultProperty.SELECTED_WINDOW_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_WINDOW_TEXTURE;
                        }
                        break;
                    case DragType.BayWindow:
                        {
                            m_Image = DefaultProperty.NORMAL_BAY_WINDOW_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_BAY_WINDOW_TEXTURE;
                            m_SelectedImage = DefaultProperty.SELECTED_BAY_WINDOW_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_BAY_WINDOW_TEXTURE;
                        }
                        break;
                    case DragType.FrenchWindow:
                        {
                            m_Image = DefaultProperty.NORMAL_FRENCH_WINDOW_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_FRENCH_WINDOW_TEXTURE;
                            m_SelectedImage = DefaultProperty.SELECTED_FRENCH_WINDOW_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_FRENCH_WINDOW_TEXTURE;
                          
                        }
                        break;
                    case DragType.WallHole:
                        {
                            m_Image = DefaultProperty.NORMAL_WALLHOLE_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                            m_SelectedImage = DefaultProperty.HOVER_WALLHOLE_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_WALLHOLE_TEXTURE;
                        }
                        break;
                    case DragType.Rail:
                        {
                            m_Image = DefaultProperty.NORMAL_RAILING_TEXTURE;
                            m_HoverImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                            m_SelectedImage = DefaultProperty.HOVER_RAILING_TEXTURE;
                            m_InvalidImage = DefaultProperty.ERROR_RAILING_TEXTURE;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        #region static
        /// <summary>
        /// Compares the string against each listed DragType name and spawns the matching item class
        /// at the origin with unit scale and a fresh Drag2DInfo of that type. A string that matches
        /// no name returns null. Wall holes spawn with PlaceType.Floor, rails with
        /// PlaceType.Handrail, and the others with PlaceType.DoorAndWindow.
        /// </summary>
        public static LogicObject CreateEmpty(string type)
        {
            LogicObject obj = null;
            if (type == DragType.SingleDoor.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.SingleDoor);
                obj = Object3D.Spawn<SingleDoor>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.DoubleDoor.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.DoubleDoor);
                obj = Object3D.Spawn<DoubleDoor>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.MoveableDoor.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.MoveableDoor);
                obj = Object3D.Spawn<MoveableDoor>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.NormalWindow.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.NormalWindow);
                obj = Object3D.Spawn<NormalWindow>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.BayWindow.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.BayWindow);
                obj = Object3D.Spawn<BayWindow>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.FrenchWindow.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.FrenchWindow);
                obj = Object3D.Spawn<FrenchWindow>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.DoorAndWindow);
            }
            else if (type == DragType.WallHole.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.WallHole);
                obj = Object3D.Spawn<WallHole>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.Floor);
            }
            else if (type == DragType.Rail.ToString())
            {
                Drag2DInfo info = new Drag2DInfo(DragType.Rail);
                obj = Object3D.Spawn<Rail>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, info, PlaceType.Handrail);
            }
            return obj;
        }

        #endregion

        public Segment GetAttachSeg()
        {
            return m_Attached;
        }

        /// <summary>
        /// Takes the other item's width but keeps this item's own base size. With a copied width of
        /// 1.8 and m_vSize.x of 1.2, scale x becomes 1.5, signed like the copy's scale x so
        /// mirroring carries over. m_vSize.x must be non-zero. If segment and position already
        /// match within 0.01, AttachSegment returns early and the quad is not rebuilt for the new
        /// scale.
        /// </summary>
        public void Copy3DData(Drag2DInfo copy)
        {
            float signX = Mathf.Sign(copy.m_vScale.x);
            float width = copy.GetWidth();
            m_vScale.x = (width / m_vSize.x) * signX;
            m_vScale.y = copy.m_vScale.y;
            m_vScale.z = copy.m_vScale.z;
            AttachSegment(copy.m_Attached, copy.m_vPos);
        }

        /// <summary>
        /// The error texture is used only when the item is invalid and the rejected spot was on a
        /// wall; an invalid spot off any wall still draws the normal texture.
        /// </summary>
        public Texture2D GetImage()
        {
            if (!m_bValid && m_bInvalidOnWall)
                return m_InvalidImage;
            else
                return m_Image;
        }

        /// <summary>
        /// Counts an invalid placement as valid when it was not on a wall, in line with GetImage.
        /// </summary>
        public bool IsValid()
        {
            return m_bValid || !m_bInvalidOnWall;
        }

        public bool IsDoor()
        {
            return (m_eType == DragType.SingleDoor || m_eType == DragType.DoubleDoor || m_eType == DragType.MoveableDoor);
        }

        public bool IsWindow()
        {
            return (m_eType == DragType.NormalWindow || m_eType == DragType.BayWindow || m_eType == DragType.FrenchWindow);
        }

        public Texture2D GetHoverImage()
        {
            return m_HoverImage;
        }

        public Texture2D GetSelectedImage()
        {
            return m_SelectedImage;
        }

        /// <summary>
        /// Chooses by m_bValid alone, unlike IsValid, so an off-wall invalid spot still draws at
        /// m_vInvalidPos.
        /// </summary>
        public Vector2 GetDrawPosition()
        {
            if (!m_bValid)
                return m_vInvalidPos;
            else
                return m_vPos;
        }

        public OperationVertex GetDragStart()
        {
            return m_DragStart;
        }
    
        public OperationVertex GetDragEnd()
        {
            return m_DragEnd;
        }

        public float GetBaseHeight()
        {
            return m_fBaseHeight;
        }

        public Vector3 GetScale()
        {
            return m_vScale;
        }

        public void SetScale(Vector3 vScale)
        {
            m_vScale = vScale;
        }

        /// <summary>
        /// Width, height and thickness take absolute values, so a negative scale used for mirroring
        /// still yields a positive size.
        /// </summary>
        public float GetWidth()
        {
            return Mathf.Abs(m_vScale.x * m_vSize.x);
        }

        public float GetHeight()
        {
            return  Mathf.Abs(m_vScale.y * m_vSize.y);
        }

        public float GetThick()
        {
            return Mathf.Abs(m_vScale.z *  m_vSize.z);
        }

        /// <summary>
        /// Keeps the sign of scale z, so a flipped wall hole returns a negative thickness.
        /// </summary>
        public float GetWallHoleThick()
        {
            return m_vScale.z * m_vSize.z;
        }

        public Vector3 Get3DPosition()
        {
            return CGMath.Vector2ToVector3(m_vPos, m_fBaseHeight);
        }

        public Vector3 GetSize()
        {
            return m_vSize;
        }

        public void SetSize(Vector3 vSize)
        {
            m_vSize = vSize;
        }
     
        public void SetvPos(Vector2 vPos)
        {
            m_vPos = vPos;
        }

        public Vector2 GetvPos()
        {
            return m_vPos;
        }

        public void SetBaseHeight(float height)
        {
            m_fBaseHeight = height;
        }


        /// <summary>
        /// Returns the quad built by SetInvalidData while invalid, and otherwise the one built by
        /// UpdateDrawData. Either may be null before its builder has run.
        /// </summary>
        public Quad2D GetDrawQuad()
        {
            if (!m_bValid)
                return m_InvalidDrawData;
            else
                return m_DrawData;
        }

        /// <summary>
        /// Rebuilds the valid quad around m_vPos from the corner offsets for the attached segment,
        /// reusing the existing Quad2D when there is one. It then re-places the drag handles along
        /// the quad's right direction, so they sit at the item's two ends.
        /// </summary>
        public void UpdateDrawData()
        {
            Vector2 vUp = Vector2.zero;
            Vector2 vDown = Vector2.zero;
            Vector2 vLeft = Vector2.zero;
            Vector2 vRight = Vector2.zero;
            CaculateCorners(m_Attached, out vUp, out vDown, out vLeft, out vRight);
            if (null != m_DrawData)
            {
                m_DrawData.UpdateVertices(m_vPos, vUp, vDown, vLeft, vRight);
            }
            else
            {
                m_DrawData = new Quad2D(m_vPos, vUp, vDown, vLeft, vRight);
            }
            InitDragData(m_vPos, vRight.normalized);
        }

        /// <summary>
        /// Skips the rebuild only when the segment is the same object and the position is within
        /// 0.01 of the current one. A call that only follows a scale change therefore leaves the
        /// old quad and handles; AttachSegmentPure always rebuilds.
        /// </summary>
        public void AttachSegment(Segment seg, Vector2 vPos)
        {
            if (CGMath.IsSameVector(vPos, m_vPos, 0.01f) && seg == m_Attached)
            {
                return;
            }
            AttachSegmentPure(seg, vPos);
        }

        /// <summary>
        /// Marks the placement valid before rebuilding. On a curved segment the depth direction
        /// becomes the negated segment normal. On other segments m_DragItemNormal keeps its
        /// previous value, which CaculateCorners uses as the depth direction.
        /// </summary>
        public void AttachSegmentPure(Segment seg, Vector2 vPos)
        {
            m_Attached = seg;
            m_vPos = vPos;
            m_bValid = true;

            if (m_Attached != null && m_Attached.StructType == SegmentStructType.Curver)
            {
                m_DragItemNormal = -m_Attached.GetNormal();
            }
            UpdateDrawData();
        }

        /// <summary>
        /// Records a rejected placement without touching m_Attached or m_vPos. The invalid quad is
        /// built at vPos using seg's thickness. A null seg marks the spot as off any wall, which
        /// GetImage and IsValid read.
        /// </summary>
        public void SetInvalidData(Segment seg, Vector2 vPos)
        {
            m_vInvalidPos = vPos;
            m_bInvalidOnWall = (seg != null);

            Vector2 vUp = Vector2.zero;
            Vector2 vDown = Vector2.zero;
            Vector2 vLeft = Vector2.zero;
            Vector2 vRight = Vector2.zero;

            CaculateCorners(seg, out vUp, out vDown, out vLeft, out vRight);

            if (null != m_InvalidDrawData)
            {
                m_InvalidDrawData.UpdateVertices(m_vInvalidPos, vUp, vDown, vLeft, vRight);
            }
            else
            {
                m_InvalidDrawData = new Quad2D(m_vInvalidPos, vUp, vDown, vLeft, vRight);
            }

            // The handles stay centered on m_vPos, the last valid position, turned only to the
            // invalid quad's right direction. m_bValid is cleared last, so the getters switch to
            // the invalid data.
            InitDragData(m_vPos, vRight.normalized);
            m_bValid = false;
        }

        /// <summary>
        /// Produces four offsets from the center: vDown reaches back by half the wall thickness,
        /// vUp reaches forward by a type-dependent depth, and vLeft and vRight reach half the width
        /// sideways. Without a segment it uses half of DefaultProperty.WALL_THICKNESS, with fixed
        /// down and right directions.
        /// </summary>
        private void CaculateCorners(Segment seg, out Vector2 vUp, out Vector2 vDown, out Vector2 vLeft, out Vector2 vRight)
        {
            float offset = 0.0f;
            float fWidth = GetWidth();
            float fHalfWidth = fWidth * 0.5f;
            Vector2 vDir = Vector2.down;
            Vector2 vNormal = Vector2.right;

            if (null == seg)
            {
                offset = DefaultProperty.WALL_THICKNESS * 0.5f;
            }
            else
            {
                offset = seg.GetExtent() * 0.5f;
                // The sign of scale z flips the depth side, and the extra sign of scale x mirrors
                // the sideways axis, so a flipped or mirrored item draws toward the other side.
                vDir = m_DragItemNormal * Mathf.Sign(GetScale().z);
                vNormal = CGMath.VectorNormal(vDir) * Mathf.Sign(GetScale().x) * Mathf.Sign(GetScale().z);
            }

            // Worked depths with a 0.24 wall, so offset 0.12: a single door 0.9 wide reaches 0.78,
            // and a double door 1.6 wide reaches (1.6 - 0.12) * 0.5 = 0.74. A bay window uses its
            // thickness minus the offset, and other types use the offset.
            float fUp = offset;
            if (m_eType == DragType.SingleDoor)
            {
                fUp = fWidth - offset;
            }
            else if (DragType.DoubleDoor == m_eType)
            {
                fUp = (fWidth - offset) * 0.5f;
            }
            else if (DragType.BayWindow == m_eType)
            {
                fUp = GetThick() - offset;
            }

            // The depth never drops below the offset: a bay window 0.05 thick gives 0.05 - 0.12 =
            // -0.07, which is raised to 0.12.
            fUp = fUp < offset ? offset : fUp;

            vUp = vDir * fUp;
            vDown = -vDir * offset;
            vLeft = -vNormal * fHalfWidth;
            vRight = vNormal * fHalfWidth;
        }

        /// <summary>
        /// Puts the start handle half a width behind vPos along vDir and the end handle half a
        /// width ahead. Existing OperationVertex objects are reused through SetVector rather than
        /// replaced. For a 0.9 width at (2,0) along (1,0), the handles land at (1.55,0) and
        /// (2.45,0).
        /// </summary>
        private void InitDragData(Vector2 vPos, Vector2 vDir)
        {
            float halfLength = GetWidth() * 0.5f;
            if (null != m_DragStart)
            {
                m_DragStart.SetVector(vPos - vDir * halfLength);
            }
            else
            {
                m_DragStart = new OperationVertex(vPos - vDir * halfLength, true);
            }
            if (null != m_DragEnd)
            {
                m_DragEnd.SetVector(vPos + vDir * halfLength);
            }
            else
            {
                m_DragEnd = new OperationVertex(vPos + vDir * halfLength, false);
            }
        }
        /// <summary>
        /// Clears the invalid state without rebuilding anything, so the getters fall back to the
        /// existing valid quad and m_vPos.
        /// </summary>
        public void ResetValid()
        {
            m_bValid = true;
            m_bInvalidOnWall = false;
        }

        /// <summary>
        /// Reverses InitDragData after a handle moves: the handles' midpoint becomes the position
        /// and their distance the width. With handles at (0,0) and (1.8,0), m_vSize.x 0.9 and a
        /// negative scale x, the position becomes (0.9,0) and scale x becomes -2. Both handles must
        /// already exist, and m_vSize.x must be non-zero.
        /// </summary>
        public void UpdatePoint()
        {
            m_vPos = m_DragStart.GetVector() + m_DragEnd.GetVector();
            m_vPos *= 0.5f;
            float signX = Mathf.Sign(m_vScale.x);
            float width = Vector2.Distance(m_DragStart.GetVector(), m_DragEnd.GetVector());
            float scaleX = (width / m_vSize.x) * signX;
            m_vScale.x = scaleX;
            UpdateDrawData();
        }

        /// <summary>
        /// Checks whether this item, centered at vNewPos, would overlap any other door, window,
        /// wall hole or rail the floor lists for this wall. A null wall, an empty list, or a list
        /// holding only this item allows the move.
        /// </summary>
        public bool TestCanMove(Wall wall, Vector2 vNewPos)
        {
            if (null == wall)
            {
                return true;
            }

            List<WinDoorBase> winDoors = wall.GetOwner<Floor>().GetWinDoors(wall);
            List<WallHole> wallHoles = wall.GetOwner<Floor>().GetWallHoles(wall);
            List<Rail> rails = wall.GetOwner<Floor>().GetRails(wall);
            List<Draggable2DItem> items = new List<Draggable2DItem>();

            for (int i = 0; i < winDoors.Count; i++)
            {
                items.Add(winDoors[i]);
            }
            for (int i = 0; i < wallHoles.Count; i++)
            {
                items.Add(wallHoles[i]);
            }
            for (int i = 0; i < rails.Count; i++)
            {
                items.Add(rails[i]);
            }

            if (items.Count < 1 || (1 == items.Count && items[0].GetDragInfo() == this))
            {
                return true;
            }

            // Each item becomes an interval along this wall's direction, centered on its position
            // and as long as its width. The other items' stored m_vPos values are measured along
            // this wall's direction too.
            Vector2 vDir = wall.GetSegment().GetDir();
            float fHalfWidth = this.GetWidth() * 0.5f;
            Vector2 vDirHalfWidth = vDir * fHalfWidth;
            Vector2 vStart = vNewPos - vDirHalfWidth;
            Vector2 vEnd = vNewPos + vDirHalfWidth;

            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].GetDragInfo() != this)
                {
                    Drag2DInfo info = items[i].GetDragInfo();
                    vDirHalfWidth = vDir * info.GetWidth() * 0.5f;
                    Vector2 vStartTemp = info.m_vPos - vDirHalfWidth;
                    Vector2 vEndTemp = info.m_vPos + vDirHalfWidth;

                    float f = 0.0f;
                    // Any overlap rejects the move, and the value returned in f is not used. For
                    // example, along (1,0) this item 0.9 wide at (2,0) spans 1.55 to 2.45, while
                    // another 1.0 wide at (3,0) spans 2.5 to 3.5, so these intervals share no
                    // point.
                    if (CGMath.SegmentOverlapTest(vStart, vEnd, vStartTemp, vEndTemp, out f))
                    {
                        return false;
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Returns an empty string for types outside the SingleDoor to FrenchWindow range. Inside
        /// it, the enum's integer value is used directly as the index into the six names below.
        /// </summary>
        public static string GetWinDoorTypeName(DragType eType)
        {
            if (eType < DragType.SingleDoor || eType > DragType.FrenchWindow)
            {
                return "";
            }

            int index = (int)eType;
            return s_WinDoorTypeName[index];
        }

        private static string[] s_WinDoorTypeName = new string[]
            {
                "单开门", "双开门", "移门", "普通窗", "飘窗", "落地窗"
            };

        internal DragType m_eType;
        internal Vector2 m_vPos = Vector2.zero;
        /// <summary>
        /// Base dimensions from DefaultProperty; the real width, height and thickness are these
        /// multiplied by m_vScale.
        /// </summary>
        internal Vector3 m_vSize = Vector3.zero;
        /// <summary>
        /// Negative x or z marks mirroring or flipping; the size getters use magnitudes.
        /// </summary>
        internal Vector3 m_vScale = Vector3.one;
        internal Texture2D m_Image;
        internal Texture2D m_HoverImage;
        internal Texture2D m_SelectedImage;
        internal Texture2D m_InvalidImage;
        internal OperationVertex m_DragStart;
        internal OperationVertex m_DragEnd;
        /// <summary>
        /// Segment the valid placement sits on. When null, the corners fall back to the default
        /// wall thickness.
        /// </summary>
        internal Segment m_Attached;
        internal bool m_bConvex;
        internal float m_fBaseHeight;
        internal Quad2D m_DrawData;
        internal string m_strResPath = "";
        internal string m_resGuid;
        internal float m_upWallHeight;
        /// <summary>
        /// Depth direction of the drawn quad. It is assigned here only from a curved segment's
        /// negated normal or by copying, and stays zero otherwise.
        /// </summary>
        internal Vector2 m_DragItemNormal = Vector2.zero;
        internal Vector2 m_StartPoint = Vector2.zero;

        internal DoorType m_DoorType;
        /// <summary>
        /// False until AttachSegmentPure runs; SetInvalidData clears it and ResetValid sets it.
        /// </summary>
        internal bool m_bValid;
        internal Quad2D m_InvalidDrawData;
        internal Vector2 m_vInvalidPos = Vector2.zero;
        /// <summary>
        /// True when the last rejected spot was on a wall; only then does an invalid item report
        /// itself invalid.
        /// </summary>
        internal bool m_bInvalidOnWall;
    }
}
