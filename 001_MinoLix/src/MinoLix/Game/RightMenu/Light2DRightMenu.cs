/*
 * Right-click menu for lights and light groups in the lights editor. PreShow sets each item's
 * active flag from one of three cases: a multi-selection with a light clicked, an ObjectGroup, or
 * anything else. Show then copies every flag onto the item's game object, so it relies on PreShow
 * having run for the same userData. The handlers forward the clicked light or group to
 * LightsEditOperation, Axis3D, SelectionManager, GroupActionMgr or UIHelper, and most do nothing
 * when userData is of the wrong type.
 */
using MinoLix.Game.Main;
using MinoLix.Game.States;
using MinoLix.LightsEdit;
using MinoLix.StatMgr;
using MinoLix.Tool;
using UnityEngine;
namespace MinoLix.Game.RightMenu
{
    class Light2DRightMenu : RightMenuContent
    {
        /// <summary>
        /// Items for light editing: delete, copy, linked copy, layer order and lock/unlock, plus
        /// alignment and equal spacing for multi-select.
        /// </summary>
        RightMenuItem m_Delete; //  删除
        RightMenuItem m_CopyItem;  //  复制
        RightMenuItem m_CorrelationCopyItem;  //  关联复制
        RightMenuItem m_MoveUpLayerItem;  //  上移一层
        RightMenuItem m_MoveDownLayer;  //  下移一层
        RightMenuItem m_MoveTopLayerItem;  //  移到顶层
        RightMenuItem m_MoveBottomLayerItem;  //  移到底层
        RightMenuItem m_HorizontalAlignItem;  //  水平对齐
        RightMenuItem m_VerticalAlignItem;  //  垂直对齐
        RightMenuItem m_HorizontalSeparationDistanceItem;  //  水平等距
        RightMenuItem m_VerticalSeparationDistanceItem;  //  垂直等距
        RightMenuItem m_FixedLayerItem;  //锁定层
        RightMenuItem m_ReleaseLayerItem;  //解锁层


        /// <summary>
        /// Gizmo items shared by single lights and groups, followed by the group items: group,
        /// group-and-upload, ungroup, upload and group delete.
        /// </summary>
        RightMenuItem m_AxisMoveItem;   //移动
        RightMenuItem m_AxisRotateItem;  //旋转
        RightMenuItem m_AxisScaleItem;  //缩放
        RightMenuItem m_GroupItem;     //打组
        RightMenuItem m_GroupAndUpload;
        RightMenuItem m_UnGroup;       //解组
        RightMenuItem m_Upload;         //上传
        RightMenuItem m_ObjGroupDelete; //删除

        public Light2DRightMenu()
        {
            // m_Delete and m_ObjGroupDelete share a label but act on different targets. The first
            // acts on a light or a selection, the second on an ObjectGroup, and every PreShow
            // branch leaves exactly one of them active.
            m_Delete = AddItem(null, "删除", OnDelete);
            m_CopyItem = AddItem(null, "复制", OnCopy);
            m_CorrelationCopyItem = AddItem(null, "关联复制", OnCorrelationCopy);
            m_MoveUpLayerItem = AddItem(null, "移到上一层", OnMoveUpLayer);
            m_MoveDownLayer = AddItem(null, "移到下一层", OnMoveDownLayer);
            m_MoveTopLayerItem = AddItem(null, "移到顶层", OnMoveTopLayer);
            m_MoveBottomLayerItem = AddItem(null, "移到底层", OnMoveBottomLayer);
            m_FixedLayerItem = AddItem(null, "锁定层", OnFixedLayer);
            m_ReleaseLayerItem = AddItem(null, "解锁层", OnReleaseFixedLayer);
            m_HorizontalAlignItem = AddItem(null, "水平对齐", OnHorizontalAlign);
            m_VerticalAlignItem = AddItem(null, "垂直对齐", OnVerticalAlign);
            m_HorizontalSeparationDistanceItem = AddItem(null, "水平等距", OnHorizontalSeparationDistance);
            m_VerticalSeparationDistanceItem = AddItem(null, "垂直等距", OnVerticalSeparationDistance);

            m_AxisMoveItem = AddItem(null, "移动", OnMoverAxis);
            m_AxisRotateItem = AddItem(null, "旋转", OnRotateAxis);
            m_AxisScaleItem = AddItem(null, "缩放", OnScaleAxis);
            m_GroupItem = AddItem(null, "打组", OnGroup);
            m_GroupAndUpload = AddItem(null, "打组并上传", OnGroupAndUpload);
            m_UnGroup = AddItem(null, "解组", OnUnGroup);
            m_Upload = AddItem(null, "上传", OnUpload);
            m_ObjGroupDelete = AddItem(null, "删除", OnObjGroupDelete);
        }

        public override void PreShow(RightMenuParamter value)
        {
            // The base call runs before any flag is set, so the flags below override whatever the
            // base sets.
            base.PreShow(value);

            // This is null when userData is a group or anything other than an EmLight.
            var light = value.userData as Game.EmLight;

            
           
            // Multi-select case: only the bulk items stay active, namely delete, the four
            // align/spacing items, group and group-and-upload. The return skips the other cases.
            if(Sington<LightsEditOperation>.Instance().MultiSelect && light != null)
            {
                m_Delete.SetActive(true);
                m_HorizontalAlignItem.SetActive(true);
                m_VerticalAlignItem.SetActive(true);
                m_HorizontalSeparationDistanceItem.SetActive(true);
                m_VerticalSeparationDistanceItem.SetActive(true);
                m_GroupItem.SetActive(true);
                m_GroupAndUpload.SetActive(true);

                m_CopyItem.SetActive(false);  //  复制
                m_CorrelationCopyItem.SetActive(false);  //  关联复制
                m_MoveUpLayerItem.SetActive(false);  //  上移一层
                m_MoveDownLayer.SetActive(false);  //  下移一层
                m_MoveTopLayerItem.SetActive(false);  //  移到顶层
                m_MoveBottomLayerItem.SetActive(false);  //  移到底层
                m_FixedLayerItem.SetActive(false);  //锁定层
                m_ReleaseLayerItem.SetActive(false);  //解锁层

                m_AxisMoveItem.SetActive(false);
                m_AxisRotateItem.SetActive(false);
                m_AxisScaleItem.SetActive(false);
                m_ObjGroupDelete.SetActive(false);

                m_UnGroup.SetActive(false);
                m_Upload.SetActive(false);

                return;

            }
            else if(value.userData is ObjectGroup)
            {
                // Group case, reached only when the multi-select case did not apply. The move and
                // rotate gizmos, group delete, ungroup and upload are active; scale and every
                // single-light item are off.
                m_AxisMoveItem.SetActive(true);
                m_AxisRotateItem.SetActive(true);
                m_AxisScaleItem.SetActive(false);
                m_ObjGroupDelete.SetActive(true);
                m_Delete.SetActive(false);
                m_HorizontalAlignItem.SetActive(false);
                m_VerticalAlignItem.SetActive(false);
                m_HorizontalSeparationDistanceItem.SetActive(false);
                m_VerticalSeparationDistanceItem.SetActive(false);
                m_GroupItem.SetActive(false);
                m_GroupAndUpload.SetActive(false);

                m_CopyItem.SetActive(false);  //  复制
                m_CorrelationCopyItem.SetActive(false);  //  关联复制
                m_MoveUpLayerItem.SetActive(false);  //  上移一层
                m_MoveDownLayer.SetActive(false);  //  下移一层
                m_MoveTopLayerItem.SetActive(false);  //  移到顶层
                m_MoveBottomLayerItem.SetActive(false);  //  移到底层
                m_FixedLayerItem.SetActive(false);  //锁定层
                m_ReleaseLayerItem.SetActive(false);  //解锁层

                m_UnGroup.SetActive(true);
                m_Upload.SetActive(true);
            }
            else
            {
                // Single-item case: per-light items are on, bulk and group items are off. If
                // userData is not an EmLight, the rotate, scale, lock and unlock flags are not
                // touched here and keep the values from the previous PreShow.
                m_Delete.SetActive(true);
                m_ObjGroupDelete.SetActive(false);
                m_HorizontalAlignItem.SetActive(false);
                m_VerticalAlignItem.SetActive(false);
                m_HorizontalSeparationDistanceItem.SetActive(false);
                m_VerticalSeparationDistanceItem.SetActive(false);
                m_GroupItem.SetActive(false);
                m_GroupAndUpload.SetActive(false);

                m_UnGroup.SetActive(false);
                m_Upload.SetActive(false);

                // Layer-order items appear only in LightsEditTopViewState; lock and unlock are
                // decided separately below.
                if (Sington<StateMgr>.Instance().GetCurState() is LightsEditTopViewState)
                {
                    m_MoveUpLayerItem.SetActive(true);  //  上移一层
                    m_MoveDownLayer.SetActive(true);  //  下移一层
                    m_MoveTopLayerItem.SetActive(true);  //  移到顶层
                    m_MoveBottomLayerItem.SetActive(true);  //  移到底层
                }
                else
                {
                     m_MoveUpLayerItem.SetActive(false);  //  上移一层
                     m_MoveDownLayer.SetActive(false);  //  下移一层
                     m_MoveTopLayerItem.SetActive(false);  //  移到顶层
                     m_MoveBottomLayerItem.SetActive(false);  //  移到底层
                }

                m_CopyItem.SetActive(true);  //  复制
                m_CorrelationCopyItem.SetActive(true);  //  关联复制

                m_AxisMoveItem.SetActive(true);
                if (light!=null)
                {
                    // Example: an Area light gets move, rotate and scale, and a Point light gets
                    // only move. Any other light type gets move and rotate.
                    if (light.GetLightType() == LightType.Area)
                    {
                        m_AxisScaleItem.SetActive(true);
                    }
                    else
                    {
                        m_AxisScaleItem.SetActive(false);
                    }

                    if (light.GetLightType() == LightType.Point)
                    {
                        m_AxisRotateItem.SetActive(false);
                    }
                    else
                    {
                        m_AxisRotateItem.SetActive(true);
                    }
               
                    //锁定后如果修改的进来的，层将不可移动
                    if (Sington<LightsEditOperation>.Instance().IsInFixedLayer(light))
                    {
                        // Lock and unlock are mutually exclusive: a light already in the fixed
                        // layer offers unlock, and any other light offers lock.
                        m_ReleaseLayerItem.SetActive(true);
                        m_FixedLayerItem.SetActive(false); //锁定层
                    }
                    else
                    {
                        m_FixedLayerItem.SetActive(true); //锁定层
                        m_ReleaseLayerItem.SetActive(false);  //解锁层
                    }
                }
            }
        }

        public override void Show(RightMenuParamter value)
        {
            // Applies the flags from PreShow to the item objects. A new item needs both a flag in
            // PreShow and a line here to be shown or hidden.
            base.Show(value);
            m_Delete.GetItemObj().SetActive(m_Delete.GetActive());

            m_CopyItem.GetItemObj().SetActive(m_CopyItem.GetActive());
            m_CorrelationCopyItem.GetItemObj().SetActive(m_CorrelationCopyItem.GetActive());
            m_MoveUpLayerItem.GetItemObj().SetActive(m_MoveUpLayerItem.GetActive()); 
            m_MoveDownLayer.GetItemObj().SetActive(m_MoveDownLayer.GetActive());
            m_MoveTopLayerItem.GetItemObj().SetActive(m_MoveTopLayerItem.GetActive());
            m_MoveBottomLayerItem.GetItemObj().SetActive(m_MoveBottomLayerItem.GetActive());
            m_HorizontalAlignItem.GetItemObj().SetActive(m_HorizontalAlignItem.GetActive());
            m_VerticalAlignItem.GetItemObj().SetActive(m_VerticalAlignItem.GetActive());
            m_HorizontalSeparationDistanceItem.GetItemObj().SetActive(m_HorizontalSeparationDistanceItem.GetActive());
            m_VerticalSeparationDistanceItem.GetItemObj().SetActive(m_VerticalSeparationDistanceItem.GetActive());
            m_FixedLayerItem.GetItemObj().SetActive(m_FixedLayerItem.GetActive()); 
            m_ReleaseLayerItem.GetItemObj().SetActive(m_ReleaseLayerItem.GetActive());


            m_AxisMoveItem.GetItemObj().SetActive(m_AxisMoveItem.GetActive());
            m_AxisRotateItem.GetItemObj().SetActive(m_AxisRotateItem.GetActive());
            m_AxisScaleItem.GetItemObj().SetActive(m_AxisScaleItem.GetActive());
            m_GroupItem.GetItemObj().SetActive(m_GroupItem.GetActive());
            m_GroupAndUpload.GetItemObj().SetActive(m_GroupAndUpload.GetActive());
            m_UnGroup.GetItemObj().SetActive(m_UnGroup.GetActive());
            m_Upload.GetItemObj().SetActive(m_Upload.GetActive());
            m_ObjGroupDelete.GetItemObj().SetActive(m_ObjGroupDelete.GetActive());
        }

        private void OnMoverAxis(RightMenuParamter data)
        {
            // A light takes priority over a group. In either case SpawnManager.GlobalShowLight is
            // set before the gizmo is shown, and a group is also selected in SelectionManager
            // first.
            var light = data.userData as Game.EmLight;

            if (light != null)
            {
                SpawnManager.GlobalShowLight = true;
                Sington<Axis3D>.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Move);
            }
            else
            {
                var group = data.userData as ObjectGroup;
                if (group != null)
                {
                    SpawnManager.GlobalShowLight = true;
                    Sington<SelectionManager>.Instance().Select(group);
                    Sington<Axis3D>.Instance().ShowAxis(group, Axis3D.EAxisType.AT_Move);
                }
            }
        }

        /// <summary>
        /// Same light-then-group dispatch as OnMoverAxis, but with the rotate gizmo.
        /// </summary>
        private void OnRotateAxis(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;

            if (light != null)
            {
                SpawnManager.GlobalShowLight = true;
                Sington<Axis3D>.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Rotate);
            }
            else
            {
                var group = data.userData as ObjectGroup;
                if (group != null)
                {
                    SpawnManager.GlobalShowLight = true;
                    Sington<SelectionManager>.Instance().Select(group);
                    Sington<Axis3D>.Instance().ShowAxis(group, Axis3D.EAxisType.AT_Rotate);
                }
            }
        }

        /// <summary>
        /// Scale has no group branch; PreShow keeps it off for groups and for lights that are not
        /// Area lights.
        /// </summary>
        private void OnScaleAxis(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;

            if (light != null)
            {
                SpawnManager.GlobalShowLight = true;
                Sington<Axis3D>.Instance().ShowAxis(light, Axis3D.EAxisType.AT_Scale);
            }
        }

        private void OnDelete(RightMenuParamter data)
        {
            // With a multi-selection, delList is replaced by SelectionManager's Selected list;
            // otherwise it holds just the clicked light.
            var delList = new System.Collections.Generic.List<MinoLix.Game.Object3D>();
            var light = data.userData as Game.EmLight;

            if (Sington<SelectionManager>.Instance().HasMultiSelected)
            {
                delList = Sington<SelectionManager>.Instance().Selected;
            }
            else
            {
                delList.Add(light);
            }

            // Nothing is deleted when userData is not an EmLight, even with a multi-selection
            // active.
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnDeleteLight(delList);
            }
        }

        private void OnCopy(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                // The false argument makes a plain copy; OnCorrelationCopy passes true for the
                // linked copy.
                Sington<LightsEditOperation>.Instance().OnCopyLight(light,false);
            }
        }

        private void OnCorrelationCopy(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnCopyLight(light, true);
            }
        }

        /// <summary>
        /// Each of the four layer handlers forwards the light to the matching LightsEditOperation
        /// call; PreShow shows them only in the top view state.
        /// </summary>
        private void OnMoveUpLayer(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnMoveUpLayer(light);
            }
        }

        private void OnMoveDownLayer(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnMoveDownLayer(light);
            }
        }

        private void OnMoveTopLayer(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnMoveTopLayer(light);
            }
        }

        private void OnMoveBottomLayer(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnMoveBottomLayer(light);
            }
        }

        /// <summary>
        /// Lock and unlock forward to LightsEditOperation; PreShow offers whichever one matches
        /// IsInFixedLayer for this light.
        /// </summary>
        private void OnFixedLayer(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnFixedLayer(light);
            }
        }

        private void OnReleaseFixedLayer(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null)
            {
                Sington<LightsEditOperation>.Instance().OnReleaseFixedLayer(light);
            }
        }

        /// <summary>
        /// The alignment and spacing calls take no argument and act on the current selection. They
        /// run only when the clicked light is part of that selection.
        /// </summary>
        private void OnHorizontalAlign(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null && Sington<SelectionManager>.Instance().Selected.Contains(light))
            {
                Sington<LightsEditOperation>.Instance().OnHorizontalAlign();
            }
        }

        private void OnVerticalAlign(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null && Sington<SelectionManager>.Instance().Selected.Contains(light))
            {
                Sington<LightsEditOperation>.Instance().OnVerticalAlign();
            }
        }

        /// <summary>
        /// Same guard as the align handlers: the clicked light must be in SelectionManager's
        /// Selected list.
        /// </summary>
        private void OnHorizontalSeparationDistance(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null && Sington<SelectionManager>.Instance().Selected.Contains(light))
            {
                Sington<LightsEditOperation>.Instance().OnHorizontalSeparationDistance();
            }
        }

        private void OnVerticalSeparationDistance(RightMenuParamter data)
        {
            var light = data.userData as Game.EmLight;
            if (light != null && Sington<SelectionManager>.Instance().Selected.Contains(light))
            {
                Sington<LightsEditOperation>.Instance().OnVerticalSeparationDistance();
            }
        }

        /// <summary>
        /// The data argument is ignored. Both group items open the same web view and differ only in
        /// the second argument: 0 here, 1 for group-and-upload.
        /// </summary>
        private void OnGroup(RightMenuParamter data)
        {
            Sington<Tool.UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(true, 0);
        }

        private void OnGroupAndUpload(RightMenuParamter data)
        {
            Sington<Tool.UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(true, 1);
        }

        private void OnUnGroup(RightMenuParamter data)
        {
            // userData is passed to UnPackHSLight as it stands, which is null when it is not an
            // ObjectGroup.
            ObjectGroup group = data.userData as ObjectGroup;
            Sington<GroupActionMgr>.Instance().UnPackHSLight(group);
        }

        private void OnUpload(RightMenuParamter data)
        {
            ObjectGroup group = data.userData as ObjectGroup;
            if (group == null)
            {
                return;
            }
            // Same web view and argument 1 as group-and-upload, with the clicked group passed as a
            // third argument.
            Sington<Tool.UIHelper>.Instance().ShowHSLightObjGroupUploadWebView(true, 1,group);
        }

        /// <summary>
        /// Group delete goes through OnDeleteLightGroup rather than the per-light delete list used
        /// by OnDelete.
        /// </summary>
        private void OnObjGroupDelete(RightMenuParamter data)
        {
            ObjectGroup objGroup = data.userData as ObjectGroup;
            if (objGroup != null)
            {
                Sington<LightsEditOperation>.Instance().OnDeleteLightGroup(objGroup);
            }
        }

    }
}
