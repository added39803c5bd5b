/*
 * Drives interactive editing of the current floor's operation layer: drawing wall lines, drawing
 * axis-aligned rectangles, measuring, and dragging an existing vertex or segment. A caller starts
 * a mode with BeginOperation, BeginDragPoint or BeginDragLine, passes pointer positions in meters
 * to Update on each move, calls FinishDragging on each click or release, and calls EndOperation to
 * clear the state and hide the length views. Update snaps the position through the layer's
 * AdjustPoint or AdjustLine, validates it, and stores it in m_vFirst or m_vSecond through SetPoint
 * according to the click mode. Structural edits sit between FloorBaseStructureChangeAction.Begin
 * and End, with End(false) after a committed change and End(true) otherwise, and layer.PostChanged
 * hands the layer to the end callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Draw2D;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.Actions;
using MinoLix.Game.WinDoor;
using MinoLix.Game.HouseManager;

namespace MinoLix.OM
{
/// <summary>
/// One shared instance through Sington, and all operation state lives in single fields, so one edit
/// operation is active at a time.
/// </summary>
public sealed class OpVertexManager : Sington<OpVertexManager>
{
	/// <summary>
	/// BeginOperation accepts only DragNewLine, DragNewPoly and Measure; the two drag modes are set
	/// by BeginDragPoint and BeginDragLine; DragNone is set by EndOperation after measuring, and
	/// Update returns false for it.
	/// </summary>
	public enum OperationMode
	{
		OP_DragNone = 0,
		OP_DragNewLine,
		OP_DragNewPoly,
		OP_DragPoint,
		OP_DragLine,
		OP_DragRing,
		OP_Measure,
	}

	/// <summary>
	/// CM_First waits for the first point, and SetPoint moves both points together; CM_Second fixes
	/// the first point while the second follows the pointer; CM_ConfirmedOnePoint is rectangle
	/// drawing after the width was typed, where only the y of the second point follows the pointer.
	/// </summary>
	public enum ClickMode
	{
		CM_First=0,
		CM_Second,
		CM_ConfirmedOnePoint,
	}
	
	/// <summary>
	/// Gates Update, which returns false while it is unset; Check throws when FinishDragging is
	/// called without it.
	/// </summary>
	private bool m_bInOperation = false;
	private OperationLayer.OnEndOperation m_cbOnEndOperation= null;
	/// <summary>
	/// Called after each successful move step of a point or line drag, with the current layer;
	/// BeginOperation clears it.
	/// </summary>
	private OperationLayer.OnEndOperation m_cbOnDragOperation = null;
	/// <summary>
	/// Validity of the last Update; FinishDragging commits nothing while it is false.
	/// </summary>
	private bool m_bValidPoint = false;	
	/// <summary>
	/// Anchor point in meters; m_vSecond below is the moving end, and the rectangle modes treat the
	/// two as opposite corners.
	/// </summary>
	private UnityEngine.Vector2 m_vFirst = UnityEngine.Vector2.zero;
    private UnityEngine.Vector2 m_vSecond = UnityEngine.Vector2.zero;
	private OpVertexManager.OperationMode m_eOpMode = OpVertexManager.OperationMode.OP_DragNewLine;
    private OpVertexManager.ClickMode m_eClickMode = OpVertexManager.ClickMode.CM_First;	
	/// <summary>
	/// Snap vertices from the last Update's AdsorbInfo, published through the getters.
	/// </summary>
	private OperationVertex m_HorizontalAdsorbPoint = null;
	private OperationVertex m_VerticalAdsorbPoint = null;
	/// <summary>
	/// Set only when a drag step really moved geometry; FinishDragging uses it to choose
	/// PostChanged plus End(false) over End(true).
	/// </summary>
	private bool m_bDragHappened = false;
	/// <summary>
	/// Defers FloorBaseStructureChangeAction.Begin to the first drag step, so one action spans the
	/// whole drag and is closed in FinishDragging.
	/// </summary>
	private bool m_bBeginDragAction = false;
	
	/// <summary>
	/// Snapping layer read only by DragNewInnerLine.
	/// </summary>
	private OperationLayer m_LayerInnerWall = new OperationLayer();
	/// <summary>
	/// Snap targets of the latest DragPoint step; FinishDragging merges into m_AdsorbPoint, or else
	/// splits m_AdsorbSegment with the dragged vertex.
	/// </summary>
	private Segment m_AdsorbSegment = null;
	private OperationVertex m_AdsorbPoint = null;
	private OperationVertex m_DraggingPoint = null;
	private Segment m_DraggingSegment = null;
	/// <summary>
	/// Result of AdjustLine during a line drag; EndOperation clears it.
	/// </summary>
	private OperationVertex m_LineAdsorbPoint = null;
	private Ring m_DraggingRing = null;
	
	/// <summary>
	/// Resolved on every access from the house's current floor, so switching floors mid-operation
	/// changes the target layer.
	/// </summary>
	public OperationLayer CurFloorOpLayer
	{
		get {return Sington<House>.Instance().GetCurrentFloor().OpLayer;}
	}
	
	public OpVertexManager.ClickMode EClickMode
	{
		get
		{
			return m_eClickMode;
		}
		set
		{
			m_eClickMode = value;
		}
	}
	
	/// <summary>
	/// Other modes return at once and leave every field as it was; the drag callback is cleared
	/// because these modes never call it.
	/// </summary>
	public void BeginOperation(OpVertexManager.OperationMode eMode, OperationLayer.OnEndOperation cbOnEndOperation =null)
	{
		if(eMode != OpVertexManager.OperationMode.OP_DragNewLine 
		&& eMode != OpVertexManager.OperationMode.OP_DragNewPoly
		&& eMode != OpVertexManager.OperationMode.OP_Measure)
		{
			return;
		}		
		m_bInOperation = true;
		m_cbOnEndOperation = cbOnEndOperation;
		m_cbOnDragOperation = null;
		m_eOpMode = eMode;
        EClickMode = OpVertexManager.ClickMode.CM_First;		
		// Sentinel until the first Update writes the pointer position through SetPoint in
		// CM_First.
		m_vFirst = CGMath.INVALID_VECTOR2;
	}
	
	/// <summary>
	/// Starts in CM_Second so the next FinishDragging goes straight to the commit branch; old snap
	/// targets are cleared so a new drag cannot merge into a vertex from an earlier one.
	/// </summary>
	public void BeginDragPoint(OperationVertex vertex, OperationLayer.OnEndOperation cbOnEndOperation = null, OperationLayer.OnEndOperation cbOnDragOperation = null)
	{
		m_bDragHappened = false;
		m_bInOperation = true;
		m_bBeginDragAction = true;
		m_DraggingPoint = vertex;
		m_cbOnEndOperation = cbOnEndOperation;
		m_cbOnDragOperation = cbOnDragOperation;
		m_eOpMode = OpVertexManager.OperationMode.OP_DragPoint;
		EClickMode = OpVertexManager.ClickMode.CM_Second;
		m_AdsorbPoint = null;
		m_AdsorbSegment = null;
	}
	
	/// <summary>
	/// Same set-up as BeginDragPoint; the point snap targets are left alone because DragLine does
	/// not read them, and m_vSecond keeps its value as DragLine's fallback.
	/// </summary>
	public void BeginDragLine(Segment seg, OperationLayer.OnEndOperation cbOnEndOperation = null, OperationLayer.OnEndOperation cbOnDragOperation = null)
	{
		m_bDragHappened = false;
		m_bInOperation = true;
		m_bBeginDragAction = true;
		m_DraggingSegment = seg;
		m_cbOnEndOperation = cbOnEndOperation;
		m_cbOnDragOperation = cbOnDragOperation;
		m_eOpMode = OpVertexManager.OperationMode.OP_DragLine;
		EClickMode = OpVertexManager.ClickMode.CM_Second;		
	}
	
	/// <summary>
	/// The mode stays as it was except Measure, which becomes DragNone, so the IsDraw queries still
	/// report the last drawing mode after the operation ends.
	/// </summary>
	public void EndOperation()
	{
        m_LineAdsorbPoint = null;
        m_bInOperation = false;
		if(IsDrawMeasure())
		{
			m_eOpMode = OpVertexManager.OperationMode.OP_DragNone;
		}
        Sington<UIHelper>.Instance().ShowDrawLineModelBox(false);
        Sington<UIHelper>.Instance().ShowWallLengthInputView(false);
        Sington<UIHelper>.Instance().ShowLengthInputView(false,null,null);
        Sington<UIHelper>.Instance().ShowLengthLabelView(false, null, "");
	}
	
	/// <summary>
	/// Marks the enclosing ring dirty first, because the lookup reads the segment's endpoint
	/// positions while the segment is still in the layer.
	/// </summary>
	public void DeleteSegment(OperationLayer layer, Segment seg, OperationLayer.OnEndOperation cbOnEndOperation=null)
	{
		CheckRingDirtyBySegment(layer, seg);
		layer.DeleteSegment(seg);
		layer.PostChanged(cbOnEndOperation);
	}
	
	/// <summary>
	/// Unlike DeleteSegment, the deletion is wrapped in a structure change action closed with
	/// End(false).
	/// </summary>
	public void DeletePoint(OperationLayer layer, OperationVertex point, OperationLayer.OnEndOperation cbOnEndOperation=null)
	{
		FloorBaseStructureChangeAction.Begin(Sington<House>.Instance().GetCurrentFloor());
		CheckRingDirtyByPoint(layer, point);
		layer.DeletePoint(point);
		layer.PostChanged(cbOnEndOperation);
		FloorBaseStructureChangeAction.End(false);
	}
	
	/// <summary>
	/// Marks at most one ring, the one CheckRingDirty picks for the vertex position.
	/// </summary>
	private void CheckRingDirtyByPoint(OperationLayer layer, OperationVertex opeVertex)
	{
		Ring ring = CheckRingDirty(layer, opeVertex.GetVector());
		if(ring != null)
		{
			ring.MarkDirty();
		}
	}
	
	/// <summary>
	/// The end point is tested only when the start lies in no closed ring, so at most one ring is
	/// marked.
	/// </summary>
	private void CheckRingDirtyBySegment(OperationLayer layer, Segment seg)
	{
		Vector2 startPoint = seg.GetStart().GetVector();
		Vector2 endPoint = seg.GetEnd().GetVector();
		Ring ring = CheckRingDirty(layer, startPoint);
		if(ring != null)
		{
			ring.MarkDirty();
			return;
		}
		ring = CheckRingDirty(layer, endPoint);
		if(ring != null)
		{
			ring.MarkDirty();
		}
	}
	
	/// <summary>
	/// Collects the closed rings whose polygon holds the point within 0.001; none gives null and
	/// one gives that ring.
	/// </summary>
	private Ring CheckRingDirty(OperationLayer layer, Vector2 point)
	{
		if(layer == null)
		{
			return null;
		}
		List<Ring> rings = layer.GetLayerClosedRingList();
		List<Ring> pointInRings = new List<Ring>();
		for(int i=0;i<rings.Count;i++)
		{			
			Ring ring = rings[i];			
			if(CGMath.IsPointInPolygon(point, ring.GetPolyon(false), 0.001f))
			{
				pointInRings.Add(ring);
			}
		}
		if(0==pointInRings.Count)
		{
			return null;
		}
		else if(1==pointInRings.Count)
		{
			return pointInRings[0];
		}
		//find outter ring
		Ring dirtyRing = null;
		for(int i=0;i< pointInRings.Count;i++)
		{
			Ring ringA = pointInRings[i];
			bool bOutter = false;
			for(int j=0;j< pointInRings.Count;j++)
			{
				if(i!=j)
				{
					Ring ringB = pointInRings[j];
					if(layer.TestRingContain(ringB,ringA))
					{
						bOutter = true;
					}
				}
			}

			if(!bOutter)
			{
				dirtyRing = ringA;
				break;
			}
		}
		return dirtyRing;
	}
	
	/// <summary>
	/// Splits a wall segment at a point and copies the old wall's settings onto each resulting
	/// wall.
	/// </summary>
	public void BreakSegment(OperationLayer layer, Segment seg, Vector2 point, List<WinDoorBase> windoors =null,OperationLayer.OnEndOperation cbOnEndOperation = null)
	{
		FloorBaseStructureChangeAction.Begin(Sington<House>.Instance().GetCurrentFloor());
		Wall oldWall = Sington<House>.Instance().GetCurrentFloor().GetWall(seg);
		// Face infos are read before layer.BreakSegment and PostChanged run, so they describe the
		// wall as it was before the split.
		List<FaceInfo> faceInfos = oldWall.GetFaceInfos();
		List<Segment> resultSegs = null;
		layer.BreakSegment(seg, point, out resultSegs);
		layer.PostChanged(cbOnEndOperation);
		if(resultSegs!=null)
		{
			for(int i =0;i<resultSegs.Count;i++)
			{
				Wall newWall = Sington<House>.Instance().GetCurrentFloor().GetWall(resultSegs[i]);
				//inherit height info to new wall
				bool bSpecial = oldWall.IsSpecial();
				newWall.SetSpecialWall(bSpecial);
				float height = oldWall.GetHeight();
				newWall.SetSpecialHeight(height);
				//break informations to new Wall
				for(int j = 0;j< faceInfos.Count;j++)
				{
					// A face is copied only when the new wall returns a 2D segment for that face's
					// normal projected to 2D, so each side gets only the faces that match it.
					if(newWall.GetSegment2D(CGMath.Vector3ToVector2(faceInfos[j].m_vNormal))!=null)
					{
						newWall.AddFace(faceInfos[j].m_vNormal,faceInfos[j].m_Material,faceInfos[j].m_Owner);
					}
				}
			}
		}
		FloorBaseStructureChangeAction.End(false);
	}
	
	/// <summary>
	/// Sets a segment to a new length by moving one end along the segment's direction while the
	/// other end stays fixed; returns false when the layer refuses.
	/// </summary>
	public bool StretchSegment(OperationLayer layer, Segment seg, float fNewLength, OperationLayer.OnEndOperation cbOnEndOperation = null)
	{
		if(!layer.IsSegmentStretchable(seg))
		{
			return false;
		}
		
		OperationVertex p0 = seg.GetStart();
		OperationVertex p1 = seg.GetEnd();		
		
		OperationVertex s = null,t = null;
		// The end with exactly one link is moved as t; otherwise the start moves and the end is
		// fixed. Example: s=(0,0), t=(2,0) and fNewLength 3 give dir (1,0) and peakPoint (3,0).
		if(1 == p1.GetLinkedCount())
		{
			t = p1;
			s = p0;
		}
		else
		{
			t = p0;
			s = p1;
		}
		Vector2 dir = (t - s).normalized;
		Vector2 peakPoint = s.GetVector() + dir * fNewLength;
		AdsorbInfo info = layer.AdjustPoint(t.GetVector(), ref peakPoint, true, true);
		// Snapping may pull peakPoint sideways; a cross product above 0.0001 between the new and
		// old directions means the length change would also turn the segment, so it is refused.
		if(!CGMath.IsZeroFloat(CGMath.VectorCross((peakPoint - s.GetVector()).normalized, (t-s).normalized), 0.0001f))
		{
			return false;
		}
		if(layer.TestCanMove(t, peakPoint))
		{		
			OperationVertex ovCombinePoint = null;
			// Horizontal and vertical snapping both hitting the same vertex means peakPoint sits
			// on that vertex, so t is merged into it; otherwise a snapped segment is split at t.
			if((null!=info.HorOpPoint)&&(info.HorOpPoint == info.VerOpPoint))
			{ 
				ovCombinePoint = info.HorOpPoint;
			}
			Segment segAdsorb = info.AdsorbSeg;
			layer.UpdatePointPosition(t, peakPoint);
			if(null != ovCombinePoint)
			{ 
				layer.CombinePoints(t, ovCombinePoint); 
			} 
			else if(null != segAdsorb)            
			{ 
				layer.SplitSegmentWithPoint(segAdsorb, t); 
			} 
			// PostChanged runs only when a callback is given, so a caller that passes none must
			// post the change itself.
			if(null != cbOnEndOperation)
			{
				layer.PostChanged(cbOnEndOperation);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns TestCanExtent's result for the new thickness and posts the change only when a
	/// callback is given.
	/// </summary>
	public bool ThickeningSegment(OperationLayer layer, Segment seg, float fNewThickness, OperationLayer.OnEndOperation cbOnEndOperation = null)
	{
		if(layer.TestCanExtent(seg,fNewThickness))
		{
			if(null != cbOnEndOperation)
			{
				layer.PostChanged(cbOnEndOperation);
			}
		    return true;
		}
        return false;
	}
	
	/// <summary>
	/// Copies the second point into the first and returns to CM_First; in that mode the next
	/// Update's SetPoint replaces both points with the pointer position.
	/// </summary>
	public void Restart()
	{
		m_vFirst = m_vSecond;
        EClickMode = OpVertexManager.ClickMode.CM_First;
        Sington<UIHelper>.Instance().ShowWallLengthInputView(false);
        Sington<UIHelper>.Instance().ShowLengthInputView(false,null,null);
        Sington<UIHelper>.Instance().ShowLengthLabelView(false, null, "");		
	}
	
	public bool IsOperating()
	{
		return m_bInOperation;
	}
	
	public bool IsPointValid()
	{
		return m_bValidPoint;
	}
	
	/// <summary>
	/// True only once the first point of a line is fixed.
	/// </summary>
	public bool IsDraggingNewLine()
	{
		return OpVertexManager.OperationMode.OP_DragNewLine == m_eOpMode && OpVertexManager.ClickMode.CM_Second == EClickMode;
	}
	
	public bool IsDrawNewLine()
	{
		return OpVertexManager.OperationMode.OP_DragNewLine == m_eOpMode;
	}
	
	public bool IsDrawNewPolygon()
	{
		return OpVertexManager.OperationMode.OP_DragNewPoly == m_eOpMode;
	}
	
	public bool IsDrawMeasure()
	{
		return OpVertexManager.OperationMode.OP_Measure == m_eOpMode;
	}
	
	public bool IsMeasure()
	{
		return OpVertexManager.OperationMode.OP_Measure == m_eOpMode && OpVertexManager.ClickMode.CM_Second == EClickMode;
	}
	
	/// <summary>
	/// Also true in CM_ConfirmedOnePoint, while the typed width holds and the height still follows
	/// the pointer.
	/// </summary>
	public bool IsDraggingNewPoly()
	{
		return OpVertexManager.OperationMode.OP_DragNewPoly == m_eOpMode 
			&& (OpVertexManager.ClickMode.CM_Second == EClickMode || OpVertexManager.ClickMode.CM_ConfirmedOnePoint == EClickMode);
	}

	public bool IsDraggingPoint()
	{
		return OpVertexManager.OperationMode.OP_DragPoint == m_eOpMode;
	}

	public bool IsDragginLine()
	{
		return OpVertexManager.OperationMode.OP_DragLine == m_eOpMode;
	}
	
	/// <summary>
	/// Processes one pointer move; returns false when no operation is active, when a line point is
	/// invalid or for an unknown mode, and otherwise info.bValid with snapping or true without it.
	/// m_bValidPoint starts true and the mode helpers can only narrow it.
	/// </summary>
	public bool Update(Vector2 vMeterPos, bool bAdsorb = true)
	{
		if(!m_bInOperation)
		{
			m_bValidPoint = false;
			return false;
		}
		// The unsnapped position is kept so that Mouse2DAdj being false discards the snapping
		// below.
		Vector2 vOrginPos = vMeterPos;
		AdsorbInfo info = new AdsorbInfo();
		m_bValidPoint = true;
		switch(m_eOpMode)
		{
			case OpVertexManager.OperationMode.OP_DragNewLine:
				if(bAdsorb)
				{
					DragNewLine(ref vMeterPos, ref info, ref m_bValidPoint);
				}
				else
				{
					// Without snapping only the line from the first point is checked; info stays
					// default, so the snap vertices are not updated here.
					m_bValidPoint = CurFloorOpLayer.IsNewLineValid(m_vFirst,vMeterPos);
				}
				
				WallLengthInputView wallinputView = Sington<UIController>.Instance().GetView<WallLengthInputView>();
				if(m_bValidPoint)
				{
					wallinputView.SetVector(m_vFirst, vMeterPos);
				}
				else
				{
					// For an invalid point the second point and the length view follow the raw
					// cursor converted from screen space, so the preview keeps tracking while
					// FinishDragging refuses to commit.
					Vector2 mouse = Sington<UIController>.Instance().GetView<Draw2DView>().ScreenToMeter(Input.mousePosition);
					wallinputView.SetVector(m_vFirst, mouse);
					vMeterPos = mouse;
					SetPoint(vMeterPos);
					if(bAdsorb)
					{
						m_HorizontalAdsorbPoint = info.HorOpPoint;
						m_VerticalAdsorbPoint = info.VerOpPoint;
					}
					return false;
				}
				break;
			case OpVertexManager.OperationMode.OP_Measure:
				// Measuring uses the same snapping and line checks as wall drawing; the label
				// shows only once the first point is fixed.
				DragNewLine(ref vMeterPos, ref info, ref m_bValidPoint);
				if(EClickMode == OpVertexManager.ClickMode.CM_Second)
				{
					Sington<UIHelper>.Instance().ShowLengthLabelView(true,Sington<UIController>.Instance().GetView<Draw2DView>().MeterToScreen,"Prefab/Models/MeasureLabelPanel");
					Sington<UIController>.Instance().GetView<LengthLabelView>().SetVector(m_vFirst,vMeterPos,0);
				}
				else
				{
					Sington<UIHelper>.Instance().ShowLengthLabelView(false,null,"");
				}
				break;
			case OpVertexManager.OperationMode.OP_DragNewPoly:
				DragNewPoly(ref vMeterPos,ref info, ref m_bValidPoint);
				break;
			case OpVertexManager.OperationMode.OP_DragPoint:
				// A vertex attached to any curved segment is not moved; a line drags only when it
				// is Normal and neither end touches a curved segment.
				if(!IsLinkedCurverSegment(m_DraggingPoint))
				{
					DragPoint(ref vMeterPos,ref info);
				}
				break;
			case OpVertexManager.OperationMode.OP_DragLine:
				if(m_DraggingSegment.StructType == SegmentStructType.Normal && !IsLinkedCurverSegment(m_DraggingSegment.GetStart()) && !IsLinkedCurverSegment(m_DraggingSegment.GetEnd()))
				{
					DragLine(ref vMeterPos);
				}
				break;
			default:
				return false;
		}
		vMeterPos = Sington<House>.Instance().Mouse2DAdj?vMeterPos:vOrginPos;
		// SetPoint decides, by click mode, whether this position becomes the first point, the
		// second point or only the second point's y.
		SetPoint(vMeterPos);
		if(bAdsorb)
		{
			m_HorizontalAdsorbPoint = info.HorOpPoint;
			m_VerticalAdsorbPoint = info.VerOpPoint;
			return info.bValid;
		}
		else
		{
			return true;
		}
	}
	
	/// <summary>
	/// Handles a click or release. Check throws when no operation is active; an invalid point ends
	/// drag modes and leaves drawing modes waiting for a valid click.
	/// </summary>
	public void FinishDragging()
	{
		Check("FinishDragging");
		if(!m_bValidPoint)
		{
			if(OpVertexManager.OperationMode.OP_DragPoint == m_eOpMode || OpVertexManager.OperationMode.OP_DragLine == m_eOpMode)
			{				
				EndOperation();
			}
			return;
		}
		// The first click fixes the point and moves to CM_Second; measuring matches neither branch
		// and only changes the click mode. The 0.0001 offsets give the views a vector of nonzero
		// length until the pointer moves.
		if(OpVertexManager.ClickMode.CM_First == EClickMode)
		{
			EClickMode = OpVertexManager.ClickMode.CM_Second;
			if(m_eOpMode == OpVertexManager.OperationMode.OP_DragNewPoly)
			{
				Draw2DView view2D = Sington<UIController>.Instance().GetView<Draw2DView>();
				Sington<UIHelper>.Instance().ShowLengthInputView(true,view2D.MeterToScreen,SetLength);
				Sington<UIHelper>.Instance().ShowLengthLabelView(true,view2D.MeterToScreen,"");
				Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(m_vSecond, m_vSecond + new Vector2(0.0001f,0));
				Sington<UIController>.Instance().GetView<LengthLabelView>().SetVector(m_vSecond,m_vSecond + new Vector2(0,0.0001f));
				return;
			}
			else if(m_eOpMode == OpVertexManager.OperationMode.OP_DragNewLine)
			{
				Sington<UIHelper>.Instance().ShowWallLengthInputView(true);
		        Sington<UIController>.Instance().GetView<WallLengthInputView>().SetVector(m_vSecond, m_vSecond + new Vector2(0.0001f,0));
				return;
			}
		}
		else
		{
			House curHouse = Sington<House>.Instance();
			Floor curFloor = curHouse.GetCurrentFloor();
			OperationLayer curLayer =  CurFloorOpLayer;			
			// In CM_Second a Measure click matches no case and changes nothing.
			switch(m_eOpMode)
			{
				case OpVertexManager.OperationMode.OP_DragNewLine:
                    Sington<UIController>.Instance().GetView<WallLengthInputView>().EndEdit();
                    FloorBaseStructureChangeAction.Begin(curFloor);
                    // A negative result closes the action with End(true); 0 keeps CM_Second and
                    // chains the next wall from m_vSecond; any positive result also moves m_vFirst
                    // but returns to CM_First and hides the wall length input.
                    int nRet = curLayer.AddLine(m_vFirst,m_vSecond, true);
					if(nRet >= 0)
					{
						curLayer.PostChanged(m_cbOnEndOperation);
						FloorBaseStructureChangeAction.End(false);
						if(0==nRet)
						{
							m_vFirst = m_vSecond;
						}
						else
						{
							EClickMode = OpVertexManager.ClickMode.CM_First;
							m_vFirst = m_vSecond;	
							Sington<UIHelper>.Instance().ShowWallLengthInputView(false);							
						}
					}
					else
					{
						FloorBaseStructureChangeAction.End(true);
					}					
					break;
				case OpVertexManager.OperationMode.OP_DragNewPoly:
					FloorBaseStructureChangeAction.Begin(curFloor);
					// The two points are opposite corners of the rectangle; on failure the click
					// mode stays CM_Second so the user can pick another corner.
					if(curLayer.AddPolygon(m_vFirst,m_vSecond))
					{
						curLayer.PostChanged(m_cbOnEndOperation);
						FloorBaseStructureChangeAction.End(false);
						EClickMode = OpVertexManager.ClickMode.CM_First;
						m_vFirst = m_vSecond;						
						Sington<UIHelper>.Instance().ShowLengthInputView(false,null,null);
        				Sington<UIHelper>.Instance().ShowLengthLabelView(false, null, "");						
					}
					else
					{
						FloorBaseStructureChangeAction.End(true);
					}
					break;
				case OpVertexManager.OperationMode.OP_DragPoint:
					// The action closed here was opened by DragPoint on the first Update. A moved
					// vertex is merged into the snap vertex, or else splits the snap segment.
					if(m_bDragHappened)
					{
						if(null != m_AdsorbPoint)
						{
							curLayer.CombinePoints(m_DraggingPoint, m_AdsorbPoint);
						}
						else if(null != m_AdsorbSegment)
						{
							curLayer.SplitSegmentWithPoint(m_AdsorbSegment, m_DraggingPoint);
						}
						curLayer.PostChanged(m_cbOnEndOperation);
						FloorBaseStructureChangeAction.End(false);
						m_bDragHappened = false;
					}
					else
					{
						FloorBaseStructureChangeAction.End(true);
					}
					EndOperation();
					break;
				case OpVertexManager.OperationMode.OP_DragLine:
					// DragLine's action, opened in DragLine, is closed the same way as for points.
					m_HorizontalAdsorbPoint = null;					
					if(m_bDragHappened)
					{
						curLayer.PostChanged(m_cbOnEndOperation);
						FloorBaseStructureChangeAction.End(false);
						m_bDragHappened = false;
					}
					else
					{
						FloorBaseStructureChangeAction.End(true);
					}
					EndOperation();
					break;
			}
		}
	}
	
	/// <summary>
	/// Called with a typed length from the length input view. The first value fixes the width with
	/// the sign of the current direction: m_vFirst.x 1, m_vSecond.x 0.5 and a length of 2 give
	/// m_vSecond.x -1. The second value fixes the height the same way and commits the rectangle.
	/// </summary>
	private void SetLength(float fLength)
	{
		if(EClickMode == ClickMode.CM_Second)
		{
			EClickMode = ClickMode.CM_ConfirmedOnePoint;
			fLength = (m_vSecond.x > m_vFirst.x)?fLength:-fLength;
			m_vSecond.x = m_vFirst.x +fLength;
			SetLengthViewVectorSecond();
		}
		else if(EClickMode == ClickMode.CM_ConfirmedOnePoint)
		{
			fLength = (m_vSecond.y > m_vFirst.y)?fLength:-fLength;
			m_vSecond.y = m_vFirst.y + fLength; 
			
			House house = Sington<House>.Instance();
			FloorBaseStructureChangeAction.Begin(house.GetCurrentFloor());
			if(CurFloorOpLayer.AddPolygon(m_vFirst, m_vSecond))
			{
				CurFloorOpLayer.PostChanged(m_cbOnEndOperation);
				FloorBaseStructureChangeAction.End(false);
			}
			else
			{
				FloorBaseStructureChangeAction.End(true);
			}
			
			// Returns to CM_First even when AddPolygon fails, so the typed sizes are dropped
			// either way.
			EClickMode = ClickMode.CM_First;
			Sington<UIHelper>.Instance().ShowLengthInputView(false,null,null);
			Sington<UIHelper>.Instance().ShowLengthLabelView(false,null,"");
		}
	}
	
	public Vector2 GetFirstDragPoint()
	{
		return m_vFirst;
	}
	
	public Vector2 GetSecondDragPoint()
	{
		return m_vSecond;
	}
	
	public OperationVertex GetHorizontalAdsorbPoint()
	{
		return m_HorizontalAdsorbPoint;
	}
	
	public OperationVertex GetVerticalAdsorbPoint()
	{
		return m_VerticalAdsorbPoint;
	}
	
	public OperationVertex GetLineAdsorbPoint()
	{
		return m_LineAdsorbPoint;
	}
	
	/// <summary>
	/// Throws when no operation is active, so FinishDragging must follow a Begin call and come
	/// before EndOperation.
	/// </summary>
	private void Check(string funcName)
	{
		if(!m_bInOperation)
		{
			throw new Exception("AddVectex can only be called between BeginOperation and EndOperation");
		}
	}
	
	/// <summary>
	/// In CM_ConfirmedOnePoint the x typed through SetLength is kept and only y follows the
	/// pointer.
	/// </summary>
	private void SetPoint(Vector2 vPoint)
	{
		if(OpVertexManager.ClickMode.CM_First == EClickMode)
		{
			m_vFirst = vPoint;
			m_vSecond = m_vFirst;
		}
		else if(OpVertexManager.ClickMode.CM_ConfirmedOnePoint == EClickMode)
		{
			m_vSecond.y = vPoint.y;
			SetLengthViewVectorSecond();
		}
		else
		{
			m_vSecond = vPoint;
			if(m_eOpMode == OpVertexManager.OperationMode.OP_DragNewPoly)
			{
				SetLengthViewVectorFirst();
			}
		}
	}
	
	/// <summary>
	/// first is the corner on the horizontal edge and second the corner on the vertical edge; the
	/// input view goes on the horizontal edge and the label on the vertical one, with the endpoint
	/// order swapped between First/Third and Second/Fourth quadrants of m_vSecond against m_vFirst.
	/// </summary>
	private void SetLengthViewVectorFirst()
	{
		Vector2 first = new Vector2(m_vSecond.x, m_vFirst.y);
		Vector2 second = new Vector2(m_vFirst.x, m_vSecond.y);
		switch(CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
		{
			case Quadrant.First:
			case Quadrant.Third:
				Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(m_vFirst,first);
				Sington<UIController>.Instance().GetView<LengthLabelView>().SetVector(second,m_vFirst);
				break;
			case Quadrant.Second:
			case Quadrant.Fourth:
				Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(first,m_vFirst);
				Sington<UIController>.Instance().GetView<LengthLabelView>().SetVector(m_vFirst,second);
				break;
		}
	}

	/// <summary>
	/// After the width is confirmed the roles swap: the input view moves to the vertical edge for
	/// the height and the label shows the horizontal edge, with the same quadrant-based ordering.
	/// </summary>
	private void SetLengthViewVectorSecond()
	{
		Vector2 first = new Vector2(m_vFirst.x, m_vSecond.y);
		Vector2 second = new Vector2(m_vSecond.x, m_vFirst.y);
		switch(CGMath.GetPointQuadrantRelativeAnotherPoint(m_vSecond, m_vFirst))
		{
			case Quadrant.First:
			case Quadrant.Third:
				Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(first,m_vFirst);
				Sington<UIController>.Instance().GetView<LengthLabelView>().SetVector(m_vFirst,second);
				break;
			case Quadrant.Second:
			case Quadrant.Fourth:
				Sington<UIController>.Instance().GetView<LengthInputView>().SetVector(m_vFirst,first);
				Sington<UIController>.Instance().GetView<LengthLabelView>().SetVector(second,m_vFirst);
				break;
		}
	}

	/// <summary>
	/// Returns the layer's index of the vertex at the given position.
	/// </summary>
	private int CalculateInnerLine(OperationLayer layer, Vector2 end)
	{
		return layer.GetVertexIndex(end);
	}
	
	/// <summary>
	/// For the Start end of a dragged segment, finds the neighbours before and after End in Start's
	/// link order and returns directions so that vForward has a positive dot product with
	/// vSegNormal and vBack a negative one. A neighbour whose direction is perpendicular to
	/// vSegNormal within 0.0001 gives no segment and the plain normal; otherwise a Segment with
	/// 0.12 is built along that neighbour.
	/// </summary>
	private void GetDragLineStartInfo(OperationVertex Start, OperationVertex End, Vector2 vSegNormal, out Segment MoveForward, out Segment MoveBack, out Vector2 vForward, out Vector2 vBack)
	{
		int index = Start.GetLinkedIndex(End);
		OperationVertex preVertex = Start.GetPreLinked(index);
		OperationVertex nextVertex = Start.GetNextLinked(index);
		if(preVertex == nextVertex)
		{
			// End is Start's only link, so the end simply moves along the normal both ways.
			if(preVertex == End)
			{
				MoveForward = null;
				MoveBack = null;
				vForward = vSegNormal;
				vBack = -vSegNormal;
			}
			else
			{
				Vector2 dirNext = nextVertex - Start;
				Vector2 normalNext = dirNext.normalized;
				float fDot = Vector2.Dot(normalNext, vSegNormal);
				if(CGMath.IsZeroFloat(fDot, 0.0001f))
				{
					MoveForward = null;
					MoveBack = null;
					vForward = vSegNormal;
					vBack = -vSegNormal;
				}
				else 
					if(fDot > 0.0001f)
				{
					MoveForward = new Segment(Start, nextVertex, 0.12f);
					MoveBack = null;
					vForward = normalNext;
					vBack = -normalNext;
				}
				else
				{
					MoveBack = new Segment(Start, preVertex, 0.12f);
					MoveForward = null;
					vBack = normalNext;
					vForward = -normalNext;
				}
			}
		}
        else
		{
			// Two distinct neighbours: each is handled on its own, and a direction is negated when
			// its sign against the normal is wrong, with the new segment's endpoints ordered to
			// match.
			Vector2 dirNext = nextVertex - Start;
			vForward = dirNext.normalized;
			Vector2 dirPre = preVertex - Start;
			vBack = dirPre.normalized;
			float fDotNext = Vector2.Dot(vForward, vSegNormal);
			float fDotPre = Vector2.Dot(vBack, vSegNormal);
			if(CGMath.IsZeroFloat(fDotNext, 0.0001f))
			{
				vForward = vSegNormal;
				MoveForward = null;
			}
			else 
				if(fDotNext > 0.0001f)
			{
				MoveForward = new Segment(Start, nextVertex, 0.12f);
			}
			else
			{
				MoveForward = new Segment(nextVertex, Start, 0.12f);
				vForward = -vForward;
			}
			if(CGMath.IsZeroFloat(fDotPre, 0.0001f))
			{
				vBack = -vSegNormal;
				MoveBack = null;
			}
			else 
				if(fDotPre > 0.0001f)
			{
				MoveBack = new Segment(preVertex, Start, 0.12f);
				vBack = -vBack;
			}
			else
			{
				MoveBack = new Segment(Start, preVertex, 0.12f);
			}
		}
	}
	
	/// <summary>
	/// In CM_First no anchor is passed, so the point snaps only to existing geometry; in CM_Second
	/// it snaps relative to the first point and the line between them must also pass
	/// IsNewLineValid.
	/// </summary>
	private void DragNewLine(ref Vector2 vMeterPos, ref AdsorbInfo info, ref bool bValid)
	{
		OperationLayer curLayer = CurFloorOpLayer;
		bool bUseFirst = (OpVertexManager.ClickMode.CM_Second == EClickMode);
		Vector2 vFirst = (bUseFirst)?m_vFirst:CGMath.INVALID_VECTOR2;
		info = curLayer.AdjustPoint(vFirst, ref vMeterPos, bUseFirst, false);
		bValid &= info.bValid;
		if(bUseFirst && bValid)
		{
			bValid &= curLayer.IsNewLineValid(m_vFirst,vMeterPos);
		}
	}
	
	/// <summary>
	/// Snaps against the separate inner wall layer but checks the line against the current floor
	/// layer, passing m_vFirst even before the first point is fixed.
	/// </summary>
	private void DragNewInnerLine(ref Vector2 vMeterPos, ref AdsorbInfo info, ref bool bValid)
	{
		bool bUseFirst = (OpVertexManager.ClickMode.CM_Second == EClickMode);
		info = m_LayerInnerWall.AdjustPoint(m_vFirst, ref vMeterPos, bUseFirst, false);
		bValid &= info.bValid;
		if(bUseFirst && bValid)
		{
			bValid &= CurFloorOpLayer.IsLineValid(m_vFirst,vMeterPos);
		}
	}
	
	/// <summary>
	/// With the first point fixed, checks the four rectangle edges in order and stops at the first
	/// invalid one. Example: first (0,0) and pointer (3,2) test (0,0)-(3,0), (3,0)-(3,2),
	/// (3,2)-(0,2) and (0,2)-(0,0).
	/// </summary>
	private void DragNewPoly(ref Vector2 vMeterPos, ref AdsorbInfo info, ref bool bValid)
	{
		OperationLayer curLayer =  CurFloorOpLayer;
		bool bUseFirst = (OpVertexManager.ClickMode.CM_Second == EClickMode);
		Vector2 vFirst = (bUseFirst)?m_vFirst:CGMath.INVALID_VECTOR2;
		info = curLayer.AdjustPoint(vFirst, ref vMeterPos, bUseFirst, false);
		bValid &= info.bValid;
		if(bUseFirst && bValid)
		{
			Vector2 vThirdPoint = new Vector2(vMeterPos.x, m_vFirst.y);
			Vector2 vForthPoint = new Vector2(m_vFirst.x, vMeterPos.y);
			bValid &= curLayer.IsLineValid(m_vFirst, vThirdPoint);
			if(bValid)
			{
				bValid &= curLayer.IsLineValid(vThirdPoint,vMeterPos);
				if(bValid)
				{
					bValid &= curLayer.IsLineValid(vMeterPos,vForthPoint);
					if(bValid)
					{
						bValid &= curLayer.IsLineValid(vForthPoint,m_vFirst);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Snaps relative to the vertex's current position and does nothing unless TestCanMove allows
	/// the new position.
	/// </summary>
	private void DragPoint(ref Vector2 vMeterPos, ref AdsorbInfo info)
	{
		OperationLayer curLayer =  CurFloorOpLayer;
		if(m_bBeginDragAction)
		{
			FloorBaseStructureChangeAction.Begin(Sington<House>.Instance().GetCurrentFloor());
			m_bBeginDragAction = false;
		}
		info = curLayer.AdjustPoint(m_DraggingPoint.GetVector(), ref vMeterPos, true, true);
		if(curLayer.TestCanMove(m_DraggingPoint, vMeterPos))
		{
			// A vertex hit by both horizontal and vertical snapping becomes the merge target;
			// otherwise an earlier target is kept only while the vertex found at the pointer
			// within 0.001 is still that vertex.
			if(null != info.HorOpPoint && info.HorOpPoint == info.VerOpPoint)
			{
				m_AdsorbPoint = info.HorOpPoint;
			}
			else
			{
				List<OperationVertex> vertexList = curLayer.GetLayerVertexList();
				int nAdjustIndex = curLayer.GetVertexIndex(vMeterPos, 0.001f);
				if(nAdjustIndex < 0 || nAdjustIndex >= vertexList.Count || vertexList[nAdjustIndex] != m_AdsorbPoint)
				{
					m_AdsorbPoint = null;
				}
			}
			m_AdsorbSegment = info.AdsorbSeg;
			// A vertex with two or more links that snaps onto something is not moved, and its
			// targets are cleared so FinishDragging will not merge it; other vertices move and
			// keep their targets for the merge.
			if(m_DraggingPoint.GetLinkedCount() < 2 || (null == m_AdsorbPoint && null == m_AdsorbSegment))
			{
				curLayer.UpdatePointPosition(m_DraggingPoint, vMeterPos);
			}
			else
			{
				m_AdsorbPoint = null;
				m_AdsorbSegment = null;
			}
			CheckRingDirtyByPoint(curLayer, m_DraggingPoint);
            if (m_cbOnDragOperation != null)
            {
				m_cbOnDragOperation(curLayer);
			}
			m_bDragHappened = true;
		}
	}
	
	/// <summary>
	/// Moves the segment only along its normal: vTransform is the pointer projected onto the line
	/// through the midpoint along vSegNormal, minus the midpoint, and AdjustLine may snap it and
	/// clear bContinue.
	/// </summary>
	private void DragLine(ref Vector2 vMeterPos)
	{
		OperationLayer curLayer = CurFloorOpLayer;
		OperationVertex Start = m_DraggingSegment.GetStart();
		OperationVertex End = m_DraggingSegment.GetEnd();
		Vector2 vSegNormal = CGMath.VectorNormal((End - Start));
		Vector2 vMiddlePos = (Start.GetVector() + End.GetVector()) * 0.5f;
		Vector2 vTransform = (CGMath.ProjectPointToLine(vMiddlePos, vSegNormal, vMeterPos))- vMiddlePos;
		bool bContinue = true;
		m_LineAdsorbPoint = curLayer.AdjustLine(m_DraggingSegment,ref vTransform, ref bContinue, false);
		
		// A zero offset moves nothing and puts the pointer back to the last position, so Update
		// stores the old second point.
		if(CGMath.IsZeroVector2(vTransform))
		{
			vMeterPos = m_vSecond;
			return;
		}
		if(m_bBeginDragAction)
		{
			FloorBaseStructureChangeAction.Begin(Sington<House>.Instance().GetCurrentFloor());
			m_bBeginDragAction = false;
		}
		if(curLayer.TestMove(m_DraggingSegment, vTransform, bContinue))
		{
			CheckRingDirtyBySegment(curLayer, m_DraggingSegment);
			if(m_cbOnDragOperation != null)
			{
				m_cbOnDragOperation(curLayer);
			}
			m_bDragHappened = true;
		}
		// The raw pointer is kept as the fallback for the next zero-offset step.
		m_vSecond = vMeterPos;
	}
	
	/// <summary>
	/// True when the segment from the vertex to any linked vertex is Curver; Update uses it to
	/// block point and line drags.
	/// </summary>
	private bool IsLinkedCurverSegment(OperationVertex vertex)
	{
		List<OperationVertex> linkedVertices = vertex.GetLinkedVertices();
		for(int i=0; i < linkedVertices.Count; i++)
		{
			if(CurFloorOpLayer.GetSegment(vertex,linkedVertices[i]).StructType == SegmentStructType.Curver)
			{
				return true;
			}
		}
		return false;
	}
}
}
