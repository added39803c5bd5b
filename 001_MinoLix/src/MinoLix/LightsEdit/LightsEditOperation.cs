/*
 * Coordinates light editing: which single light or light group is selected, which edit panels are
 * shown for it, and the undoable edits made to lights. Selecting a light clears the group
 * selection and selecting a group clears the light selection, so at most one of the two is held.
 * Create, copy, delete, move, align and layer reorder edits run between Begin and End on the
 * AMT_Light2D ActionManager. Each End gets the LightsEditView's UpdateRedoUndo callback. Alignment
 * and spacing read the SelectionManager's selected list and act only while MultiSelect is set. A
 * copied colour is kept here until it is pasted.
 */
using MinoLix.Game;
using MinoLix.Game.States;
using System.Collections.Generic;
using MinoLix.Tool;
using MinoLix.Game.RightMenu;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.Game.HSLightLayers;
using MinoLix.Game.HSLights2D;
using MinoLix.StatMgr;
using MinoLix.Actions;
using UnityEngine;

namespace MinoLix.LightsEdit
{
    public class LightsEditOperation : Sington<LightsEditOperation>
    {
        /// <summary>
        /// 可以粘贴的颜色
        /// </summary>
        Color32 m_Color;

        /// <summary>
        /// 当前选择的光源
        /// </summary>
        EmLight m_SelectedLight;

        /// <summary>
        /// 是否多个光源选中
        /// </summary>
        bool m_bMultiSelect;

        /// <summary>
        /// 光源组
        /// </summary>
        ObjectGroup m_SelectedLightGroup;

        /// <summary>
        /// 可以粘贴的标志
        /// </summary>
        bool m_bReadyCopy;

        /// <summary>
        /// 选择光源回调
        /// </summary>
        /// <param name="light"></param>
        public void SelectLight(EmLight light)
        {
            // Reselecting the same light, or passing null when nothing is selected, returns at
            // once, so panels are not hidden and shown again.
            if (m_SelectedLight == light)
            {
                return;
            }

            // Panels and the right menu of the previous light are closed before the field is
            // replaced.
            if (m_SelectedLight != null)
            {
                HideLightEditPanelView(m_SelectedLight);
                RightMenuImplement.Instance().HideMenu();
            }

            // Assigned before SelectLightGroup(null) so that call's SelectLight(null) sees a null
            // light and returns without further work.
            m_SelectedLight = light;

            if (m_SelectedLight != null)
            {
                // Light and group selection exclude each other. Passing null does not call back
                // into SelectLight, so the two methods cannot recurse endlessly.
                SelectLightGroup(null);

                UIHelper.Instance().ShowSunLightEditPanelView(false);
                // The settings web view opens only when the current floor uses Applied3dMaxVary
                // and MultiSelect is false.
                if (House.Instance().GetCurrentFloor().CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary && !MultiSelect)
                {
                    UIHelper.Instance().ShowVrayLightSettingWebView(true, m_SelectedLight);
                }

                // A type-specific panel opens only when exactly one object is selected. Light
                // types other than Spot, Area and Point get no panel.
                if (SelectionManager.Instance().HasSingleSelected)
                {
                    switch (m_SelectedLight.LightType)
                    {
                        case LightType.Spot:
                            UIHelper.Instance().ShowSpotLightEditPanelView(true, m_SelectedLight);
                            break;

                        case LightType.Area:
                            UIHelper.Instance().ShowAreaLightEditPanelView(true, m_SelectedLight);
                            break;

                        case LightType.Point:
                            UIHelper.Instance().ShowPointLightEditPanelView(true, m_SelectedLight);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 选择光源组回调
        /// </summary>
        /// <param name="group"></param>
        public void SelectLightGroup(ObjectGroup group)
        {
            // Same early return as in SelectLight: an unchanged group, or null when no group is
            // held, does nothing.
            if (m_SelectedLightGroup == group)
            {
                return;
            }

            if (m_SelectedLightGroup != null)
            {
                UIHelper.Instance().ShowLightsHeightPanelView(false);
                RightMenuImplement.Instance().HideMenu();
            }

            m_SelectedLightGroup = group;

            // 如果为非空，
            if (m_SelectedLightGroup != null)
            {
                // Clears any light selection and its panels before the height panel is shown.
                SelectLight(null);

                UIHelper.Instance().ShowVraySunSettingWebView(false, null);
                UIHelper.Instance().ShowSunLightEditPanelView(false);
                UIHelper.Instance().ShowLightsHeightPanelView(true);
            }
        }

        /// <summary>
        /// 是否显示灯光高度面板
        /// </summary>
        /// <param name="lst"></param>
        /// <returns></returns>
        public bool IsShowLightHeightPanel(List<Object3D> lst)
        {
            // Compares each object's y with the next one's, wrapping the last round to the first.
            // For heights 2.0, 2.005 and 2.0 every pair differs by less than 0.01, so the result
            // is true. An empty or one-item list also gives true.
            for (int i = 0; i < lst.Count; i++)
            {
                int j = (i + 1) % lst.Count;
                if (!CGMath.IsZeroFloat(lst[i].GetPosition().y - lst[j].GetPosition().y, 0.01f))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 隐藏对应的编辑面板
        /// </summary>
        /// <param name="light"></param>
        public void HideLightEditPanelView(EmLight light)
        {
            // A null light is ignored, so callers may pass the current selection even when it is
            // empty.
            if (light != null)
            {
                UIHelper.Instance().ShowVrayLightSettingWebView(false, null);
                switch (light.LightType)
                {
                    case LightType.Spot:
                        UIHelper.Instance().ShowSpotLightEditPanelView(false, null);
                        break;

                    case LightType.Area:
                        UIHelper.Instance().ShowAreaLightEditPanelView(false, null);
                        break;

                    case LightType.Point:
                        UIHelper.Instance().ShowPointLightEditPanelView(false, null);
                        break;
                }

                // Detaches the top view from the light as well as closing the panels.
                LightsEditTopView topView = UIController.Instance().GetView<LightsEditTopView>();
                light.RemoveObserver(topView);
            }
        }

        /// <summary>
        /// 创建光源
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="size"></param>
        /// <param name="vPos"></param>
        /// <param name="qRot"></param>
        /// <param name="vScale"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public EmLight CreateLight(string localPath, Vector3 size, Vector3 vPos, Quaternion qRot, Vector3 vScale, object userData = null, PlaceType placeType = PlaceType.Floor)
        {
            // Starts a LightsCreateAction with no room. If Begin returns null, nothing is spawned,
            // End is not called, and the method returns null.
            LightsCreateAction loLightCreate = OnCreate(null);
            EmLight loLight = null;
            if (loLightCreate != null)
            {
                loLight = loLightCreate.Spawn<EmLight>(localPath, size, vPos, qRot, vScale, userData, placeType);
                // Closes the create action even when Spawn gave null; OnCreatEnd passes that
                // outcome to End.
                OnCreatEnd(loLight);
            }
            return loLight;
        }

        /// <summary>
        /// 复制光源
        /// </summary>
        /// <param name="copyLight"></param>
        /// <param name="bCorrelation"></param>
        public void OnCopyLight(EmLight copyLight, bool bCorrelation = false)
        {
            LightsEditView lightEditView = UIController.Instance().GetView<LightsEditView>();
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            // The copy action is begun and ended at once. The copied object is read from the
            // action only after End.
            Obj3DCopyAction loActionCopyObj = am.Begin<Obj3DCopyAction>(copyLight);
            am.End(lightEditView.UpdateRedoUndo);
            if (loActionCopyObj.Copied != null)
            {
                EmLight light = loActionCopyObj.Copied as EmLight;
                if (light != null)
                {
                    // The copy always joins the top view's list, but it is selected, linked and
                    // made active only when Select returns true.
                    UIController.Instance().GetView<LightsEditTopView>().AddLightToList(light);
                    bool bNeedSelect = SelectionManager.Instance().Select(light);
                    if (bNeedSelect)
                    {
                        // With bCorrelation, the copy is registered as associated with its source
                        // light in the current floor's light group manager.
                        if (bCorrelation)
                        {
                            // 克隆灯光的关联
                            House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(copyLight, light);
                        }

                        // In the top-view state the new light goes straight into a 2D operation at
                        // the mouse position the right menu recorded. In other states the move
                        // axis is shown on it instead.
                        if (StateMgr.Instance().GetCurState() is LightsEditTopViewState)
                        {
                            Lights2DOperation.Instance().BeginOperation(light, RightMenuImplement.Instance().MousePosOnShow);
                        }
                        else
                        {
                            Axis3D.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Move);
                        }
                        SelectLight(light);
                    }
                }
            }
        }

        /// <summary>
        /// 删除光源
        /// </summary>
        /// <param name="selects"></param>
        public void OnDeleteLight(List<Object3D> selects)
        {
            LightsEditView lightEditView = UIController.Instance().GetView<LightsEditView>();
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);

            // Selection is cleared before deleting so no deleted object stays selected.
            SelectionManager.Instance().Clear();
            for (int i = 0;i < selects.Count;i++)
            {
                // The LightsEditView observes each object only for the span of the delete action
                // and is removed straight after End.
                selects[i].AddObserver(UIController.Instance().GetView<LightsEditView>());
            }
            am.Begin<LightDeleteAction>(selects);
            am.End(lightEditView.UpdateRedoUndo);
            for (int i = 0; i < selects.Count; i++)
            {
                selects[i].RemoveObserver(UIController.Instance().GetView<LightsEditView>());
            }
            // Drops the current light and hides its panels, since it may have been among those
            // deleted.
            SelectLight(null);
        }

        /// <summary>
        /// 删除光群
        /// </summary>
        /// <param name="obj"></param>
        public void OnDeleteLightGroup(ObjectGroup obj)
        {
            LightsEditView lightEditView = UIController.Instance().GetView<LightsEditView>();
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            // The delete action takes a list, so the single group is wrapped in a one-item list.
            List<ObjectGroup> lst = new List<ObjectGroup>();
            lst.Add(obj);
            var loGroupDelete = am.Begin<ObjGroupDeleteAction>(lst);
            ActionManager.Get(ActionType.AMT_Light2D).End(lightEditView.UpdateRedoUndo);
            if (loGroupDelete != null)
            {
                // Hooks the parameterless InitHSLightLayer overload onto the action's callback.
                // The subscription is made after End, and only when Begin returned an action.
                loGroupDelete.m_ActionCall += InitHSLightLayer;
            }
            // Clears the group selection and hides the height panel and right menu.
            SelectLightGroup(null);
        }

        /// <summary>
        /// 上移动
        /// </summary>
        /// <param name="light"></param>
        public void OnMoveUpLayer(EmLight light)
        {
            // Area lights are reordered in the area layer; Point and Spot lights share one layer.
            // Other types, or a null layer, return without starting an action.
            LightType lightType = light.GetLightType();
            switch (lightType)
            {
                case LightType.Area:
                    LightLayer layer = UIController.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    // The whole layer's light list is passed to the layer action before the
                    // reorder, and the action is ended after it, so one action spans the change.
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveUpLayer(light);
                    OnMoveLayerUp(layer.GetLights());
                    break;

                case LightType.Point:
                case LightType.Spot:
                    layer = UIController.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveUpLayer(light);
                    OnMoveLayerUp(layer.GetLights());
                    break;
            }
        }

        /// <summary>
        /// 下移动
        /// </summary>
        /// <param name="light"></param>
        public void OnMoveDownLayer(EmLight light)
        {
            // Same pattern as OnMoveUpLayer, but the light moves one step down in its layer.
            LightType lightType = light.GetLightType();
            switch (lightType)
            {
                case LightType.Area:
                    LightLayer layer = UIController.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveDownLayer(light);
                    OnMoveLayerUp(layer.GetLights());

                    break;

                case LightType.Point:
                case LightType.Spot:
                    layer = UIController.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveDownLayer(light);
                    OnMoveLayerUp(layer.GetLights());

                    break;
            }
        }

        /// <summary>
        /// 置顶
        /// </summary>
        /// <param name="light"></param>
        public void OnMoveTopLayer(EmLight light)
        {
            // Same pattern, moving the light to the top of its layer.
            LightType lightType = light.GetLightType();
            switch (lightType)
            {
                case LightType.Area:
                    LightLayer layer = UIController.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveTopLayer(light);
                    OnMoveLayerUp(layer.GetLights());

                    break;

                case LightType.Point:
                case LightType.Spot:
                    layer = UIController.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveTopLayer(light);
                    OnMoveLayerUp(layer.GetLights());

                    break;
            }
        }

        /// <summary>
        /// 置底
        /// </summary>
        /// <param name="light"></param>
        public void OnMoveBottomLayer(EmLight light)
        {
            // Same pattern, moving the light to the bottom of its layer.
            LightType lightType = light.GetLightType();
            switch (lightType)
            {
                case LightType.Area:
                    LightLayer layer = UIController.Instance().GetView<LightsEditTopView>().AreaLightLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveBottomLayer(light);
                    OnMoveLayerUp(layer.GetLights());

                    break;

                case LightType.Point:
                case LightType.Spot:
                    layer = UIController.Instance().GetView<LightsEditTopView>().SpotAndPointLayer;
                    if (layer == null)
                    {
                        return;
                    }
                    OnMoveLayerDown(layer.GetLights());
                    layer.MoveBottomLayer(light);
                    OnMoveLayerUp(layer.GetLights());

                    break;
            }
        }

        /// <summary>
        /// 光源创建初始行为
        /// </summary>
        /// <param name="room"></param>
        /// <returns></returns>
        LightsCreateAction OnCreate(Room room)
        {
            // Begins the create action; OnCreatEnd must end it, as CreateLight does.
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            return am.Begin<LightsCreateAction>(room);
        }

        /// <summary>
        /// 光源创建结束行为
        /// </summary>
        /// <param name="light"></param>
        void OnCreatEnd(EmLight light)
        {
            LightsEditView lightEditView = UIController.Instance().GetView<LightsEditView>();
            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            // The first argument is true when no light was spawned.
            am.End(light == null, lightEditView.UpdateRedoUndo);
        }

        /// <summary>
        /// 固定层
        /// </summary>
        /// <param name="light"></param>
        public void OnFixedLayer(EmLight light)
        {
            UIController.Instance().GetView<LightsEditTopView>().FixedLayer.AddLight(light);
        }

        /// <summary>
        /// 释放固定层
        /// </summary>
        /// <param name="light"></param>
        public void OnReleaseFixedLayer(EmLight light)
        {
            // Removes the light from the list that the fixed layer's GetLights returns. Unlike the
            // layer moves, no action is recorded.
            UIController.Instance().GetView<LightsEditTopView>().FixedLayer.GetLights().Remove(light);
        }

        /// <summary>
        /// 多个水平对齐
        /// </summary>
        public void OnHorizontalAlign()
        {
            if (m_bMultiSelect)
            {
                // The SelectionManager's list is used in place; its order decides which object is
                // the reference.
                List<Object3D> lstSelected = SelectionManager.Instance().Selected;

                OnMoveDown(lstSelected);

                // The last selected object is the reference. The others take its z and keep their
                // x and y; with a last object at z=5 and another at (1, 0, 3), that one moves to
                // (1, 0, 5).
                int iLastNum = lstSelected.Count - 1; 
                float fLastZ = lstSelected[iLastNum].GetPosition().z;

                for (int i = 0;i < iLastNum;i++)
                {
                    Vector3 vPos = lstSelected[i].GetPosition();
                    lstSelected[i].SetPosition(new Vector3(vPos.x, vPos.y, fLastZ));
                }

                OnMoveUp(lstSelected);
            }
        }

        /// <summary>
        /// 多个垂直对齐
        /// </summary>
        public void OnVerticalAlign()
        {
            if (m_bMultiSelect)
            {
                List<Object3D> lstSelected = SelectionManager.Instance().Selected;

                OnMoveDown(lstSelected);

                // Like OnHorizontalAlign, but every object except the last takes the last one's x
                // and keeps its y and z.
                int iLastNum = lstSelected.Count - 1;
                float fLastX = lstSelected[iLastNum].GetPosition().x;

                for (int i = 0; i < iLastNum; i++)
                {
                    Vector3 vPos = lstSelected[i].GetPosition();
                    lstSelected[i].SetPosition(new Vector3(fLastX, vPos.y, vPos.z));
                }

                OnMoveUp(lstSelected);
            }
        }

        /// <summary>
        /// 多个水平等间距
        /// </summary>
        public void OnHorizontalSeparationDistance()
        {
            if (m_bMultiSelect)
            {
                List<Object3D> lstSelected = SelectionManager.Instance().Selected;

                OnMoveDown(lstSelected);
                // Sorted in a copy so the selection's own order is left as it is; the move action
                // is still begun and ended on the selection.
                List<Object3D> lstTemp = new List<Object3D>();
                lstTemp.AddRange(lstSelected);

                HorizontalBubbleSort(lstTemp);
                int iLast = lstTemp.Count - 1;
                // With x values 0, 1 and 6 after sorting, the step is (6 - 0) / 2 = 3, so the
                // middle object moves to x=3. The first and last keep their places, and with only
                // two objects nothing moves.
                float fDistance = (lstTemp[iLast].GetPosition().x - lstTemp[0].GetPosition().x) / (lstTemp.Count - 1);
                Vector3 vFirstPos = lstTemp[0].GetPosition();
                for (int i = 1; i < iLast; i++)
                {
                    Vector3 vPos = lstTemp[i].GetPosition();
                    lstTemp[i].SetPosition(new Vector3(vFirstPos.x + fDistance * i, vPos.y, vPos.z));
                }

                OnMoveUp(lstSelected);
            }
        }

        /// <summary>
        /// 多个垂直等间距
        /// </summary>
        public void OnVerticalSeparationDistance()
        {
            if (m_bMultiSelect)
            {
                List<Object3D> lstSelected = SelectionManager.Instance().Selected;

                OnMoveDown(lstSelected);
                List<Object3D> lstTemp = new List<Object3D>();
                lstTemp.AddRange(lstSelected);

                // Same method as horizontal spacing, on z. The list is sorted ascending, so the
                // value inside Mathf.Abs is not negative.
                VerticalBubbleSort(lstTemp);

                int iLast = lstTemp.Count - 1;
                float fDistance = Mathf.Abs(lstTemp[iLast].GetPosition().z - lstTemp[0].GetPosition().z) / (lstTemp.Count - 1);
                Vector3 vFirstPos = lstTemp[0].GetPosition();
                for (int i = 1; i < iLast; i++)
                {
                    Vector3 vPos = lstTemp[i].GetPosition();
                    lstTemp[i].SetPosition(new Vector3(vPos.x, vPos.y, vFirstPos.z + fDistance * i));
                }

                OnMoveUp(lstSelected);
            }
        }

        /// <summary>
        /// Forwards to the top view, which owns the fixed layer.
        /// </summary>
        public bool IsInFixedLayer(EmLight light)
        {
            return UIController.Instance().GetView<LightsEditTopView>().IsInFixedLayer(light);
        }

        /// <summary>
        /// Hands the lights and logic groups to the top view, which builds its layers from them.
        /// </summary>
        public void InitHSLightLayer(List<EmLight> lstLights, List<ObjectGroup> logicGroup)
        {
            UIController.Instance().GetView<LightsEditTopView>().SetHSLightLayer(lstLights, logicGroup);
        }

        /// <summary>
        /// Area lights go to the area layer and Point and Spot lights to the shared layer; other
        /// types are not added.
        /// </summary>
        public void AddHSLightLayer(EmLight light)
        {
            LightType lightType = light.GetLightType();

            switch (lightType)
            {
                case LightType.Area:
                    UIController.Instance().GetView<LightsEditTopView>().AreaLightLayer.AddLight(light);
                    break;

                case LightType.Point:
                case LightType.Spot:
                    UIController.Instance().GetView<LightsEditTopView>().SpotAndPointLayer.AddLight(light);
                    break;
            }
        }

        /// <summary>
        /// 水平排序
        /// </summary>
        /// <param name="lstObj"></param>
        void HorizontalBubbleSort(List<Object3D> lstObj)
        {
            Object3D temp = null;

            // Each outer pass moves the smallest remaining x down to index i. The strict less-than
            // never swaps equal x values, so their order is kept; for instance 5, 2, 2 becomes 2,
            // 2, 5.
            for (int i = 0; i < lstObj.Count - 1; i++)
            {
                for (int j = lstObj.Count - 1; j > i; j--)
                {
                    if (lstObj[j].GetPosition().x < lstObj[j - 1].GetPosition().x)
                    {
                        temp = lstObj[j];
                        lstObj[j] = lstObj[j - 1];
                        lstObj[j - 1] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// 垂直排序
        /// </summary>
        /// <param name="lstObj"></param>
        void VerticalBubbleSort(List<Object3D> lstObj)
        {
            Object3D temp = null;

            // Same sort on z, ascending. The spacing code relies on index 0 holding the smallest
            // z.
            for (int i = 0; i < lstObj.Count - 1; i++)
            {
                for (int j = lstObj.Count - 1; j > i; j--)
                {
                    if (lstObj[j].GetPosition().z < lstObj[j-1].GetPosition().z)
                    {
                        temp = lstObj[j];
                        lstObj[j] = lstObj[j-1];
                        lstObj[j-1] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a move action over the given object or list. It must be closed by OnMoveUp after
        /// the positions are changed, so the change falls between Begin and End.
        /// </summary>
        void OnMoveDown(object light)
        {
            if (light != null)
            {
                ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
                am.Begin<Obj3DMoveAction>(light);
            }
        }

        /// <summary>
        /// Closes the action opened by OnMoveDown; a null argument neither begins nor ends, so the
        /// pair stays matched.
        /// </summary>
        void OnMoveUp(object light)
        {
            if (light != null)
            {
                ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
                am.End(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Opens a layer action over a layer's light list before it is reordered; OnMoveLayerUp
        /// closes it.
        /// </summary>
        void OnMoveLayerDown(object light)
        {
            if (light != null)
            {
                ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
                am.Begin<LightsLayerAction>(light);
            }
        }

        /// <summary>
        /// Ends the action opened by OnMoveLayerDown and refreshes the view's redo and undo state.
        /// </summary>
        void OnMoveLayerUp(object light)
        {
            if (light != null)
            {
                ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
                am.End(UIController.Instance().GetView<LightsEditView>().UpdateRedoUndo);
            }
        }

        /// <summary>
        /// Run through the group delete action's callback so the top view rebuilds its layers.
        /// </summary>
        void InitHSLightLayer()
        {
            UIController.Instance().GetView<LightsEditTopView>().InitLightLayer();
        }

        #region 属性

        /// <summary>
        /// The setter stores the light directly and skips the panel handling that SelectLight does.
        /// </summary>
        public EmLight SelectedLight
        {
            get { return m_SelectedLight; }
            set { m_SelectedLight = value; }
        }

        public bool MultiSelect
        {
            get { return m_bMultiSelect; }
            set { m_bMultiSelect = value; }
        }

        /// <summary>
        /// Read-only; a group can be changed only through SelectLightGroup, which keeps it
        /// exclusive with the selected light.
        /// </summary>
        public ObjectGroup SelectedLightGroup
        {
            get { return m_SelectedLightGroup; }
        }

        #endregion

        #region 复制/粘贴颜色
        /// <summary>
        /// 复制颜色
        /// </summary>
        /// <param name="color"></param>
        public void CopyColor(Color32 color)
        {
            // A later copy replaces the stored colour; the flag stays true.
            m_Color = color;
            m_bReadyCopy = true;
        }

        /// <summary>
        /// 粘贴颜色
        /// </summary>
        /// <param name="outColor"></param>
        /// <returns></returns>
        public bool PasteColor(out Color32 outColor)
        {
            // Starts from white so the out value is set even when nothing has been copied; the
            // return value tells the caller whether the colour is real.
            outColor = Color.white;
            if (m_bReadyCopy)
            {
                outColor = m_Color;
            }
            return m_bReadyCopy;
        }
        #endregion

    }

}
