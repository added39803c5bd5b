/*
 * Runs the lighting-edit screen: button and toggle handlers create lights, apply preset
 * time-of-day layouts, save and re-apply custom light groups, switch between the H-ray and V-ray
 * render modes and change the view state. Each bulk change to the floor's lights is recorded as a
 * LightResetAction on the AMT_Light2D stack, between a paired Begin and End, so that undo and redo
 * can restore both the lights and the toggles. m_bIsClickAmblientLight records whether the lights
 * still match a preset. Edit events from observed lights or the sun clear it and mark the layout
 * Custom. Exit and render ask to save a dirty house, and a No answer restores the snapshot taken
 * by TempSaveInitLights.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Main;
using MinoLix.Game.States;
using MinoLix.Actions;
using MinoLix.HUD;
using MinoLix.Main;
using MinoLix.MessageBox;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace MinoLix.LightsEdit
{
    //灯光编辑界面
    class LightsEditView : ViewPresenter, IObserver
    {
        /// <summary>
        /// Scene references assigned in the Inspector. The handlers below use them without null
        /// checks.
        /// </summary>
        [SerializeField] GameObject m_CustomItem;
        [SerializeField] Text m_LigthTypeText;
        [SerializeField] Toggle m_OutDoorToggle;
        [SerializeField] GameObject m_PointLight;
        [SerializeField] GameObject m_AreaLight;
        [SerializeField] GameObject m_SpotLight;
        [SerializeField] GameObject m_ResetLight;
        [SerializeField] GameObject m_UnDoBtn;
        [SerializeField] GameObject m_ReDoBtn;
        [SerializeField] GameObject m_SaveBtn;
        [SerializeField] GameObject m_ExitBtn;
        [SerializeField] GameObject m_EnterRenderViewBtn;
        [SerializeField] GameObject m_ShowBtn;
        [SerializeField] GameObject m_ShowSubPanel;
        [SerializeField] Toggle m_ShowFurnitureToggle;
        [SerializeField] Toggle m_ShowDecorativeLightingToggle;
        [SerializeField] Toggle m_ShowDropCellingToggle;
        [SerializeField] Toggle m_ShowLightModelToggle;
        [SerializeField] GameObject m_RoamBtn;
        [SerializeField] GameObject m_OverLookBtn;
        [SerializeField] GameObject m_TopViewBtn;
        [SerializeField] Toggle m_ServerToggle;
        [SerializeField] Toggle m_VrayToggle;
        [SerializeField] GameObject m_ShowCustomList;
        [SerializeField] GameObject m_CustomListPanel;
        [SerializeField] GameObject m_CustomListCloseBtn;
        [SerializeField] GameObject m_SaveCustomLightsBtn;
        [SerializeField] GameObject m_ShowLightGroupList;

        /// <summary>
        /// Sprite pairs that OnOutSideValueChange and OnModelLightValueChange swap onto a toggle's
        /// "Background" image for its on and off states.
        /// </summary>
        [SerializeField] Sprite m_OutSideSprite;
        [SerializeField] Sprite m_NoOutSideSprite;
        [SerializeField] Sprite m_LightModelSprite;
        [SerializeField] Sprite m_NoLightModelSprite;

        /// <summary>
        /// Controls of the V-ray panel: the outdoor toggle, the three light-creation buttons and
        /// the seven layout toggles. UpdateToggle turns on the one layout toggle that matches a
        /// type and turns off the rest.
        /// </summary>
        [SerializeField] Toggle m_VrayOutDoorToggle;
        [SerializeField] GameObject m_VrayPointLight;
        [SerializeField] GameObject m_VrayAreaLight;
        [SerializeField] GameObject m_VraySpotLight;
        [SerializeField] Toggle m_VrayMorningToggle;
        [SerializeField] Toggle m_VrayNooningToggle;
        [SerializeField] Toggle m_VrayDuskToggle;
        [SerializeField] Toggle m_VrayColdToggle;
        [SerializeField] Toggle m_VrayNeutralToggle;
        [SerializeField] Toggle m_VrayWarmToggle;
        [SerializeField] Toggle m_VrayCusToggle;
      
        /// <summary>
        /// State that was active before this screen, set through SetPreState. Exit and Save return
        /// to it, and GetPreStateType falls back to RoamState while it is null.
        /// </summary>
        private BaseState m_PreState = null;

        /// <summary>
        /// True while the floor's lights still match an applied preset or render-mode reset.
        /// Creating a light or any observed edit event sets it false. A preset handler re-runs the
        /// layout that is already selected only while this is false. Every reset action stores this
        /// flag at its begin and at its end.
        /// </summary>
        private bool m_bIsClickAmblientLight = false;
        /// <summary>
        /// Last LightResetAction opened by a preset-toggle handler. It is kept so its end flag and
        /// layout type can be filled in after OnClearEndAction.
        /// </summary>
        private LightResetAction m_ResetAction = null;
        private List<EmLight> m_InitLights = new List<EmLight>();
        /// <summary>
        /// Custom group applied most recently through an Apply button. It is null after a preset
        /// layout or RecoverBeforLights, so the next Apply of any group passes
        /// IsApplideCustomLights.
        /// </summary>
        private LightLogicGroup m_CurrenterGroup = null;
        /// <summary>
        /// Value that m_CurrenterGroup held before the latest IsApplideCustomLights call.
        /// GetOldLightGroup hands it out as a copy.
        /// </summary>
        private LightLogicGroup m_LastGroup = null;
        /// <summary>
        /// Layout type passed to UpdateOutDoorByDay on the No branch of OnConfirmSuccessToRender.
        /// </summary>
        private LightsAutoLayout.LightsLayoutType m_TempLightOptype;

        /// <summary>
        /// The getter returns a Copy of the current group rather than the stored object. The setter
        /// stores the given reference itself, with no copy.
        /// </summary>
        public LightLogicGroup CurrentLightGroup
        {
            get
            {
                if(m_CurrenterGroup != null)
                {
                   return m_CurrenterGroup.Copy();
                }
                return null;
            }

            set
            {
                m_CurrenterGroup = value;
            }
        }

        /// <summary>
        /// Returns a Copy of the group that was current before the latest Apply attempt, or null
        /// when there was none.
        /// </summary>
        public LightLogicGroup GetOldLightGroup()
        {
            if (m_LastGroup != null)
            {
                return m_LastGroup.Copy();
            }
            return null;
        }

        /// <summary>
        /// Binds each control to its handler through UIEventListener once, at initialization. The
        /// V-ray outdoor toggle and the plain outdoor toggle share OnClickOutDoorToggle, so either
        /// one runs the same sky logic.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_VrayOutDoorToggle.gameObject).onClick = OnClickOutDoorToggle;
            UIEventListener.Get(m_ShowLightModelToggle.gameObject).onClick = OnClickLightModelToggle;
            UIEventListener.Get(m_VrayAreaLight).onClick = OnClickAreaLightBtn;
            UIEventListener.Get(m_VrayPointLight).onClick = OnClickPointLightBtn;
            UIEventListener.Get(m_VraySpotLight).onClick = OnClickSpotLightBtn;
            UIEventListener.Get(m_VrayMorningToggle.gameObject).onClick = OnClickMorningToggle;
            UIEventListener.Get(m_VrayNooningToggle.gameObject).onClick = OnClickNooningToggle;
            UIEventListener.Get(m_VrayDuskToggle.gameObject).onClick = OnClickDuskToggle;
            UIEventListener.Get(m_VrayColdToggle.gameObject).onClick = OnClickColdToggle;
            UIEventListener.Get(m_VrayNeutralToggle.gameObject).onClick = OnClickNeutralToggle;
            UIEventListener.Get(m_VrayWarmToggle.gameObject).onClick = OnClickWarmToggle;
            UIEventListener.Get(m_VrayCusToggle.gameObject).onClick = OnClickCustomToggle;
              
            UIEventListener.Get(m_UnDoBtn).onClick = OnClickUndoBtn;
            UIEventListener.Get(m_ReDoBtn).onClick = OnClickRedoBtn;
            UIEventListener.Get(m_EnterRenderViewBtn).onClick = OnClickEnterRenderViewBtn;
            UIEventListener.Get(m_ExitBtn).onClick = OnClickExitBtn;
            UIEventListener.Get(m_SaveBtn).onClick = OnClickSaveBtn;

            // The save, undo and redo buttons show a hover tip built from their child named
            // "Image" and hide it when the pointer leaves.
            UIEventListener.Get(m_SaveBtn).onEnter = OnEnterDoSave;
            UIEventListener.Get(m_SaveBtn).onExit = OnExitDoSave;

            UIEventListener.Get(m_UnDoBtn).onEnter = OnEnterUndo;
            UIEventListener.Get(m_UnDoBtn).onExit = OnExitUndo;

            UIEventListener.Get(m_ReDoBtn).onEnter = OnEnterReDoBtn;
            UIEventListener.Get(m_ReDoBtn).onExit = OnExitReDoBtn;
           
            UIEventListener.Get(m_RoamBtn).onClick = OnClickRoamBtn;
            UIEventListener.Get(m_OverLookBtn).onClick = OnClickOverLookBtn;
            UIEventListener.Get(m_TopViewBtn).onClick = OnClickTopViewBtn;
            UIEventListener.Get(m_ShowBtn).onEnter = EnterShowBtn;
            UIEventListener.Get(m_ShowBtn).onExit = EnterShowBtn;

            UIEventListener.Get(m_OutDoorToggle.gameObject).onClick = OnClickOutDoorToggle;
            UIEventListener.Get(m_ServerToggle.gameObject).onClick = OnClickServerToggle;
            UIEventListener.Get(m_VrayToggle.gameObject).onClick = OnClickVrayToggle;
            UIEventListener.Get(m_ShowFurnitureToggle.gameObject).onClick = ClickShowFurnitureToggle;
            UIEventListener.Get(m_ShowDecorativeLightingToggle.gameObject).onClick = ClickShowDecorativeLightingToggle;
            UIEventListener.Get(m_ShowDropCellingToggle.gameObject).onClick = ClickShowDropCellingToggle;
            UIEventListener.Get(m_ShowCustomList).onClick = ClickShowCustomList;
            UIEventListener.Get(m_CustomListCloseBtn).onClick = ClickCustomListCloseBtn;
            UIEventListener.Get(m_SaveCustomLightsBtn).onClick = ClickSaveCustomLightsBtn;
            UIEventListener.Get(m_ShowLightGroupList).onClick = ClickShowLightGroupList;
         
        }

        /// <summary>
        /// Prepares the screen each time it becomes visible. The light undo stack is cleared first,
        /// so actions recorded during an earlier visit cannot be undone here. The UI is then synced
        /// from the house, the top view rebuilds its light lists, and the preset flag starts true
        /// unless the floor's operation type is Custom.
        /// </summary>
        protected override void OnShow()
        {

            base.OnShow();

            ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
            InitUI();

            Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
            ShowAllLightModel();

            // Example: entering with the floor's operation type at Dusk makes this true, so
            // clicking the Dusk toggle again does nothing until a light is edited.
            m_bIsClickAmblientLight = IsPrefabLightOperationType();

            // The label follows the floor's render type. Any other applied type leaves the text as
            // it was.
            LightAppliedType lightAppliedType = House.Instance().GetCurrentFloor().CurrentLightAppliedType;
            switch (lightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    m_LigthTypeText.text = "H-ray渲染";
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    m_LigthTypeText.text = "V-ray渲染";
                    break;
            }

            // The toggle states and the custom group rows are rebuilt from the floor's light-group
            // manager, not from state kept in this view.
            SwitchUIToggleState();
            AddInitCustomItem();
        }

        /// <summary>
        /// Syncs the outdoor toggle, the undo and redo buttons, the light-model toggle and the
        /// render-mode toggle with the house and spawn settings. ChangeToggleAlpha reads isOn, so
        /// it must run after isOn is set.
        /// </summary>
        private void InitUI()
        {
            InitOutDoorUI();
            UpdateRedoUndo();
            m_ShowLightModelToggle.isOn = SpawnManager.GlobalShowLight;
            ChangeToggleAlpha(m_ShowLightModelToggle);
            InitRenderModeToggle();
        }

        /// <summary>
        /// The V-ray outdoor toggle ends up on only when the house's outdoor type is Day or Night
        /// and the level is not forcing the sky hidden. Example: Night with ForceHideOutDoorSky
        /// false gives on, and Day with it true gives off.
        /// </summary>
        private void InitOutDoorUI()
        {
            m_VrayOutDoorToggle.isOn = false;

            OutDoorType outDoorType = House.Instance().GetOutDoorType();

            if (outDoorType == OutDoorType.Day)
                if (LevelManager.Instance().ForceHideOutDoorSky == false)
                    m_VrayOutDoorToggle.isOn = true;

            if (outDoorType == OutDoorType.Night)
                if (LevelManager.Instance().ForceHideOutDoorSky == false)
                    m_VrayOutDoorToggle.isOn = true;

            ChangeToggleAlpha(m_VrayOutDoorToggle);
            UpdateRedoUndo();
        }

        /// <summary>
        /// Polls SpawnManager.GlobalShowLight every frame, so any change to it shows on the toggle
        /// within one frame. The toggle and its alpha are written only when they differ, so a
        /// steady frame costs one comparison.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            if(m_ShowLightModelToggle.isOn != SpawnManager.GlobalShowLight)
            {
                m_ShowLightModelToggle.isOn = SpawnManager.GlobalShowLight;
                ChangeToggleAlpha(m_ShowLightModelToggle);
            }
        }

        //重置ui Toggle
        private void UpdateToggle(LightsAutoLayout.LightsLayoutType layoutType)
        {
            // Turns on the toggle for layoutType and turns off the other six. A value not listed
            // leaves the toggles as they are. In every case the type is then written to the
            // floor's light-group manager, which is the value IsUndoRedo and
            // IsPrefabLightOperationType read.
            switch(layoutType)
            {
                case LightsAutoLayout.LightsLayoutType.EarlyMorning:
                    m_VrayMorningToggle.isOn = true;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.Noontime:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = true;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.Dusk:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = true;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightCold:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = true;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightMiddle:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = true;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightWarmth:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = true;
                    m_VrayCusToggle.isOn = false;
                    break;
                case LightsAutoLayout.LightsLayoutType.Custom:
                    m_VrayMorningToggle.isOn = false;
                    m_VrayNooningToggle.isOn = false;
                    m_VrayDuskToggle.isOn = false;
                    m_VrayColdToggle.isOn = false;
                    m_VrayNeutralToggle.isOn = false;
                    m_VrayWarmToggle.isOn = false;
                    m_VrayCusToggle.isOn = true;
                    break;
            }


            House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType = layoutType;
        }

        /// <summary>
        /// Reads the operation type from the floor's manager and displays it. The six preset
        /// toggles are cleared, and then the matching toggle, or the custom toggle for Custom, is
        /// turned on. Unlike UpdateToggle, it does not write the type back.
        /// </summary>
        private void SwitchUIToggleState()
        {
            m_VrayMorningToggle.isOn = false;
            m_VrayNooningToggle.isOn = false;
            m_VrayDuskToggle.isOn = false;
            m_VrayColdToggle.isOn = false;
            m_VrayNeutralToggle.isOn = false;
            m_VrayWarmToggle.isOn = false;

            switch (House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType)
            {
                case LightsAutoLayout.LightsLayoutType.EarlyMorning:
                    m_VrayMorningToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.Noontime:
                    m_VrayNooningToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.Dusk:
                    m_VrayDuskToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightCold:
                    m_VrayColdToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightMiddle:
                    m_VrayNeutralToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.NightWarmth:
                    m_VrayWarmToggle.isOn = true;
                    break;
                case LightsAutoLayout.LightsLayoutType.Custom:
                    m_VrayCusToggle.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Saves the floor's current lights as a new custom group for the active render type and
        /// adds a row for it. Plain lights and object-group lights are captured in separate lists,
        /// so a light inside an object group is not stored twice.
        /// </summary>
        private void AddCustomItem()
        {
            Floor curFloor = House.Instance().GetCurrentFloor();
            List<EmLight> hsLights = curFloor.GetAllLights(false);
            // The number in the group name comes from the list container's child count, which
            // includes the m_CustomItem template. Example: the template plus two saved rows gives
            // 3, so a V-ray group is named with the suffix "灯光3".
            int hsIndex = m_CustomItem.transform.parent.childCount;
            string renderType = "";

            LightLogicGroup emLightsGroup = new LightLogicGroup();
            //物件化光源组
            List<ObjectGroup> curFloorObjectGroup = curFloor.GetAllLightsObjGroups(false);
            List<EmLight> eLights = new List<EmLight>();
            List<ObjectGroup> eObjectGroup = null;

            // Lights that belong to an object group are skipped here. Each other light goes
            // through EmLight.CopyLights, DeleteMe is called on the result, and the result is kept
            // for the group.
            for (int i = 0; i < hsLights.Count; ++i)
            {
                if(!ObjectGroupTemplate.IsObjectGroupItem(hsLights[i]))
                {
                    EmLight cloneLight = EmLight.CopyLights(hsLights[i]);
                    eLights.Add(cloneLight);
                    cloneLight.DeleteMe();
                }       
            }

            //物件化光源组
            eObjectGroup = new List<ObjectGroup>();
            // Each light object group goes through ObjectGroup.CopyObjectGroup. A null result is
            // dropped, and any other result has DeleteMe called on it and is kept.
            for (int i = 0; i < curFloorObjectGroup.Count; ++i)
            {
                ObjectGroup cloneLight = ObjectGroup.CopyObjectGroup(curFloorObjectGroup[i]);
                if(cloneLight != null)
                {
                    cloneLight.DeleteMe();
                    eObjectGroup.Add(cloneLight);
                }                
            }

            // The group joins the H-ray or the V-ray list of the manager and takes the current
            // operation type. For any other applied type it joins neither list and renderType
            // stays empty, yet it still gets a row below.
            switch (curFloor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    {
                        renderType = "Hray";                   
                        curFloor.CurrentHSLightGroupMgr.GetHrayLightGroupLst().Add(emLightsGroup);
                        emLightsGroup.OperationType = curFloor.CurrentHSLightGroupMgr.CurrentLightOperationType;
                    }
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    {
                        renderType = "Vray";                 
                        curFloor.CurrentHSLightGroupMgr.GetVrayLightGroupLst().Add(emLightsGroup);
                        emLightsGroup.OperationType = curFloor.CurrentHSLightGroupMgr.CurrentLightOperationType;
                    }
                    break;
            }

            // Local time to the minute. It is stored on the group and shown in the row's TimeText.
            string createTimeStr = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            string lightGroupName = "自定义" + renderType + "灯光" + (hsIndex++);

            emLightsGroup.GroupName = lightGroupName;
            emLightsGroup.GroupCreateTime = createTimeStr;
            emLightsGroup.HSLights.AddRange(eLights);
            //物件化光源组
            emLightsGroup.HSLightObjectGroup.AddRange(eObjectGroup);
            // The floor's current sun parameters are stored alongside the lights in the group.
            emLightsGroup.UnrealSun = curFloor.GetCurrentUnrealSunParameters();
            AddCustomeLightUIItem(emLightsGroup, createTimeStr);
        }
 
        /// <summary>
        /// Rebuilds the rows from the manager's list for the active render type, after removing all
        /// active rows. Any other render type leaves the panel empty.
        /// </summary>
        private void AddInitCustomItem()
        {
            ClearAllCutomItems();

            Floor curFloor = House.Instance().GetCurrentFloor();

            List< LightLogicGroup> hrayGroupLst = null;
            switch (curFloor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    hrayGroupLst = curFloor.CurrentHSLightGroupMgr.GetHrayLightGroupLst();
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    hrayGroupLst = curFloor.CurrentHSLightGroupMgr.GetVrayLightGroupLst();
                    break;
            }

            if (hrayGroupLst != null)
            {
                for (int i = 0; i < hrayGroupLst.Count; ++i)
                {
                    AddCustomeLightUIItem(hrayGroupLst[i], hrayGroupLst[i].GroupCreateTime);
                }
            }
        }

        /// <summary>
        /// Clones the m_CustomItem template under the same parent and activates the clone. The
        /// group object itself is stored as user data on the name field and on the delete and apply
        /// buttons. Renaming, deleting and applying therefore act on the same instance that the
        /// manager's list holds.
        /// </summary>
        private void AddCustomeLightUIItem(LightLogicGroup lightGroup, string time)
        {
            GameObject gObj = UnityEngine.GameObject.Instantiate(m_CustomItem);
            gObj.transform.SetParent(m_CustomItem.transform.parent);
            gObj.SetActive(true);    

            InputField input = gObj.GetComponentInChildren<InputField>();
            input.text = lightGroup.GroupName;
            UIEventListener.AddInputOnEndEditWithData(input.gameObject, OnGroupNameInputField, lightGroup);
            // "DeleteBtn", "ApplyBtn" and "TimeText" must be direct children of the row, because
            // Transform.Find with a plain name searches only immediate children.
            UIEventListener deleteListener = UIEventListener.Get(gObj.transform.Find("DeleteBtn").gameObject);
            deleteListener.onClick = OnClickDeleteCustomItem;
            deleteListener.m_UserData = lightGroup;

            UIEventListener applyListener = UIEventListener.Get(gObj.transform.Find("ApplyBtn").gameObject);
            applyListener.onClick = OnClickApplyCustomItem;
            applyListener.m_UserData = lightGroup;

            gObj.transform.Find("TimeText").GetComponent<Text>().text = time;
        }
   
        /// <summary>
        /// Leaving the screen unregisters this view from every light and from the sun. It also
        /// clears the light selection and closes both the custom list and the group-list web view.
        /// </summary>
        protected override void OnHide()
        {

            base.OnHide();
            RemoveSelectedLightObserver();
            Sington<LightsEditOperation>.Instance().SelectLight(null);
            m_CustomListPanel.SetActive(false);
            UIHelper.Instance().ShowHSLightGroupListWebView(false);
        }

        /// <summary>
        /// Receives change events from lights and from the sun. An unselect event clears the sender
        /// light's IsSelected. Any listed transform, creation, deletion or property event from a
        /// light or the sun means the scene no longer matches a preset. In that case the flag is
        /// cleared and the layout is marked Custom through UpdateToggle.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            EmLight light = sender as EmLight;
            UnrealSun sun = sender as UnrealSun;
            if (e is Obj3DUnselected)
            {
                light.IsSelected = false;
            }

            if (light != null || sun != null)
            {
                // The list covers move, rotate, scale, instantiate and delete, the basic light
                // properties, the four sun events, the V-ray light parameters and the exclude
                // lists.
                if (e is Obj3DInstantiate
                || e is Obj3DMoved
                || e is Obj3DRotated
                || e is Obj3DScaled
                || e is ObjDeleteEvent
                || e is LightIntensity
                || e is LightWidth
                || e is LightLength
                || e is LightColor
                || e is LightRange
                || e is LightHeight
                || e is LightAngle

                || e is UnrealSunAngleXEvent
                || e is UnrealSunIntensityEvent
                || e is UnrealSunColorEvent
                || e is UnrealSunAngleYEvent

                || e is LightTemperature
                || e is LightShadowBias
                || e is LightCutoff
                || e is LightSubdivs
                || e is LightUnits
                || e is LightColorMode
                || e is LightIsCastShadows
                || e is LightIsDoubleSided
                || e is LightIsInvisible
                || e is LightIsSkylightPortal
                || e is LightIsNoDecay
                || e is LightIsStoreWithIrradianceMap
                || e is LightIsAffectDiffuse
                || e is LightIsAffectSpecular
                || e is LightIsAffectReflections
                || e is LightIntensityAt
                || e is LightEmitLength
                || e is LightEmitWidth
                || e is LightEmitRadius
                || e is LightContrast
                || e is LightSoftenDiffuseEdge
                || e is LightShadowGenerator
                || e is LightIntensityType
                || e is LightEmitLightType
                || e is HSLightIsAmbientOnly

                || e is LightExecludeNameList
                || e is LightExecludeIndexList)
                {
                    m_bIsClickAmblientLight = false;
                    UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
                }
            }
        }

        /// <summary>
        /// Mouse button and move events are returned unhandled.
        /// </summary>
        public override bool OnLButtonDown(Vector3 pos)
        {
            return false;
        }

        public override bool OnLButtonUp(Vector3 pos)
        {
            return false;
        }

        public override bool OnMouseMove(Vector3 pos, PressedKey ePressedKey)
        {
            return false;
        }

        /// <summary>
        /// Scroll over the custom list panel is consumed here, so it does not also reach the base
        /// handler. Scroll anywhere else goes to the base class.
        /// </summary>
        public override bool OnMouseScroll(float delta)
        {
            if(ViewPresenter.ScreenPointTest(m_CustomListPanel.GetComponent<RectTransform>(), Input.mousePosition))
            {
                return true;
            }

            return base.OnMouseScroll(delta);
        }

        //创建小面光源
        private void OnClickAreaLightBtn(GameObject obj)
        {   
            // Creates an area light at the horizontal center of the floor's bounds, 0.1 below the
            // top of the floor, rotated 90° about X. Example: start height 3.0 and floor height
            // 2.8 give y = 5.7. The light is listed and selected only if CreateLight returned one.
            // Either way the layout becomes Custom.
            Floor curFloor = House.Instance().GetCurrentFloor();
            Vector3 createPos = CGMath.Vector2ToVector3(curFloor.GetBound().center, 0);
            LightInfo lightInfo = new LightInfo(LightType.Area);

            createPos = new Vector3(createPos.x, curFloor.GetHeight() - 0.1f + curFloor.GetStartHeight(), createPos.z);
            EmLight light = Sington<LightsEditOperation>.Instance().CreateLight("", Vector3.zero, createPos, Quaternion.Euler(90f, 0, 0), Vector3.one, lightInfo, PlaceType.Floor);
            if (light != null)
            {
                Sington<UIController>.Instance().GetView<LightsEditTopView>().AddLightToList(light);
                SetectedLight(light);
            }         
            m_bIsClickAmblientLight = false;
            UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
        }

        //创建聚光灯
        private void OnClickSpotLightBtn(GameObject obj)
        {
            // Same placement as the area light but with a spot LightInfo. The terms of y are added
            // in a different order with the same result.
            Floor curFloor = House.Instance().GetCurrentFloor();
            Vector3 createPos = CGMath.Vector2ToVector3(curFloor.GetBound().center,0);
            LightInfo lightInfo = new LightInfo(LightType.Spot);

            createPos = new Vector3(createPos.x, curFloor.GetHeight() + curFloor.GetStartHeight() - 0.1f, createPos.z);
            EmLight light = Sington<LightsEditOperation>.Instance().CreateLight("", Vector3.zero, createPos, Quaternion.Euler(90f, 0, 0), Vector3.one, lightInfo, PlaceType.Floor);
            if (light != null)
            {
                Sington<UIController>.Instance().GetView<LightsEditTopView>().AddLightToList(light);
                SetectedLight(light);
            }
            m_bIsClickAmblientLight = false;
            UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
        }

        //切换状态时 取消所有灯光的观察者
        private void RemoveSelectedLightObserver()
        {
            // On each light, deselection through SelectMe(false) runs before RemoveObserver. This
            // runs before every preset layout and on hide.
            Floor curFloor = House.Instance().GetCurrentFloor();
            List<EmLight> allLights = curFloor.GetAllLights(false);
            for (int i = 0; i < allLights.Count; ++i)
            {
                if (allLights[i].IsSelected == true)
                    allLights[i].SelectMe(false);
                allLights[i].RemoveObserver(this);
            }
            House.Instance().UnrealSun.RemoveObserver(this);
        }

        //创建泛光灯
        private void OnClickPointLightBtn(GameObject obj)
        {
            // Point lights go to the top view's SpotAndPointLayer, while area and spot lights go
            // through AddLightToList. Placement is the same as for the other two.
            Floor curFloor = House.Instance().GetCurrentFloor();
            Vector3 createPos = CGMath.Vector2ToVector3(curFloor.GetBound().center, 0);
            LightInfo pointLightInfo = new LightInfo(LightType.Point);

            createPos = new Vector3(createPos.x, curFloor.GetHeight() + curFloor.GetStartHeight() - 0.1f, createPos.z);
            EmLight light = Sington<LightsEditOperation>.Instance().CreateLight("", Vector3.zero, createPos, Quaternion.Euler(90f, 0, 0), Vector3.one, pointLightInfo, PlaceType.Floor);
            if (light != null)
            {
                Sington<UIController>.Instance().GetView<LightsEditTopView>().SpotAndPointLayer.AddLight(light);
                SetectedLight(light);
            }
            m_bIsClickAmblientLight = false;

            UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
        }

        /// <summary>
        /// Hands the light to the editing operation only when SelectionManager accepts the
        /// selection. A refused selection leaves the edited light unchanged.
        /// </summary>
        private void SetectedLight(EmLight light)
        {
            if (Sington<SelectionManager>.Instance().Select(light))
            {
                Sington<LightsEditOperation>.Instance().SelectLight(light);
            }
        }

        /// <summary>
        /// Swaps the outdoor toggle's "Background" sprite between the outside and no-outside
        /// images. Nothing happens when that child is missing.
        /// </summary>
        private void OnOutSideValueChange(bool isOn)
        {
            Transform tra = m_OutDoorToggle.transform.Find("Background");
            if (tra != null)
            {
                if (isOn)
                {
                    tra.GetComponent<Image>().sprite = m_OutSideSprite;
                }
                else
                {
                    tra.GetComponent<Image>().sprite = m_NoOutSideSprite;
                }
            }

        }

        private void OnModelLightValueChange(bool isOn)
        {
            Transform tra = m_OutDoorToggle.transform.Find("Background");
            if (tra != null)
            {
                if (isOn)
                {
                    tra.GetComponent<Image>().sprite = m_LightModelSprite;
                }
                else
                {
                    tra.GetComponent<Image>().sprite = m_NoLightModelSprite;
                }
            }

        }

        /// <summary>
        /// Shows one of the toggle's two graphics. When on, the background gets alpha 0 and the
        /// check graphic alpha 1, and when off the reverse. Only alpha changes, so RGB stays as set
        /// in the scene.
        /// </summary>
        private void ChangeToggleAlpha(Toggle tgl)
        {
            if (tgl.isOn == true)
            {
                Color tmpColor = tgl.targetGraphic.color;
                tmpColor.a = 0.0f;
                tgl.targetGraphic.color = tmpColor;

                
                tmpColor = tgl.graphic.color;
                tmpColor.a = 1.0f;
                tgl.graphic.color = tmpColor;
            }
            else
            {
                Color tmpColor = tgl.targetGraphic.color;
                tmpColor.a = 1.0f;
                tgl.targetGraphic.color = tmpColor;

                tmpColor = tgl.graphic.color;
                tmpColor.a = 0.0f;
                tgl.graphic.color = tmpColor;
            }
        }

        /// <summary>
        /// Sets ForceHideOutDoorSky to the inverse of the V-ray outdoor toggle, whichever of the
        /// two toggles fired. ShowLevel(true, true) runs only when that toggle is on and the
        /// current state is LightsEditRoamState. Overlook and top view always get ShowLevel(false,
        /// true).
        /// </summary>
        private void OnClickOutDoorToggle(GameObject obj)
        {
            ChangeToggleAlpha(m_OutDoorToggle);
            LevelManager.Instance().ForceHideOutDoorSky = !m_VrayOutDoorToggle.isOn;
            BaseState curBaseState = StateMgr.Instance().GetCurState();
            if (m_VrayOutDoorToggle.isOn == true && curBaseState is LightsEditRoamState)
                LevelManager.Instance().ShowLevel(true, true);
            else
                LevelManager.Instance().ShowLevel(false, true);
        }

        //显示创建的灯的模型
        private void OnClickLightModelToggle(GameObject obj)
        {
            // Writes the toggle to the global flag that Tick reads back, which keeps the two
            // equal.
            SpawnManager.GlobalShowLight = m_ShowLightModelToggle.isOn;
            ChangeToggleAlpha(m_ShowLightModelToggle);
        }

        /// <summary>
        /// Turns on the toggle for the floor's current render type. For any other type, neither
        /// toggle is touched.
        /// </summary>
        private void InitRenderModeToggle()
        {
            Floor curFloor = House.Instance().GetCurrentFloor();

            if (curFloor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary)
                m_VrayToggle.isOn = true;
            else if (curFloor.CurrentLightAppliedType == LightAppliedType.AppliedRenderServer)
                m_ServerToggle.isOn = true;
        }

        //hray渲染
        private void OnClickServerToggle(GameObject obj)
        {
            // Does nothing when H-ray is already active. Otherwise the V-ray toggle is turned back
            // on so the displayed mode stays unchanged, and the actual switch waits for Yes in
            // OnServerModeChanged, because it rebuilds the lights.
            Floor curFloor = House.Instance().GetCurrentFloor();

            if (curFloor.CurrentLightAppliedType != LightAppliedType.AppliedRenderServer)
            {
                m_VrayToggle.isOn = true;
                UIHelper.Instance().ShowMessageBox("提示", "该操作会重置当前灯光，是否继续?", MessageBoxStyle.MB_YESNO,
                    OnServerModeChanged, true);
            }
        }

        /// <summary>
        /// Mirror of OnClickServerToggle, switching toward V-ray and restoring the server toggle
        /// until the user confirms.
        /// </summary>
        private void OnClickVrayToggle(GameObject obj)
        {
            Floor curFloor = House.Instance().GetCurrentFloor();

            if (curFloor.CurrentLightAppliedType != LightAppliedType.Applied3dMaxVary)
            {
                m_ServerToggle.isOn = true;
                UIHelper.Instance().ShowMessageBox("提示", "该操作会重置当前灯光，是否继续?", MessageBoxStyle.MB_YESNO,
                    OnVrayModeChanged, true);
            }
        }

        /// <summary>
        /// The dialog closes for any button. Only "YesBtn" sets the preset flag and rebuilds the
        /// lights for H-ray.
        /// </summary>
        private void OnServerModeChanged(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            if (obj.name == "YesBtn")
            {
                m_bIsClickAmblientLight = true;
                SetAutoLightsByRenderMode(LightAppliedType.AppliedRenderServer);
            }
        }

        /// <summary>
        /// Same as OnServerModeChanged, with V-ray as the target mode.
        /// </summary>
        private void OnVrayModeChanged(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            if (obj.name == "YesBtn")
            {
                m_bIsClickAmblientLight = true;
                SetAutoLightsByRenderMode(LightAppliedType.Applied3dMaxVary);
            }
        }

        //点击进入渲染界面按钮
        private void OnClickEnterRenderViewBtn(GameObject btn)
        {
            // A dirty house gets a save prompt. Otherwise the view goes straight to
            // Render_RoamState and the light undo history is dropped.
            if (Sington<House>.Instance().IsDirty() == true)
            {
                UIHelper.Instance().ShowMessageBox("提示", "是否保存当前设置？", MessageBoxStyle.MB_YESNO,
                    OnConfirmSuccessToRender, true);
            }
            else
            {
                StateMgr.Instance().GotoStateAsync(typeof(Render_RoamState),null);
                ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
            }
        }

        //根据相应的时段设置室外渲染方式
        private void SwitchVrayOutDoorByDay()
        {
            // Sets Day outdoor when the V-ray outdoor toggle is on and Hide otherwise. Unlike
            // UpdateOutDoorByDay, it does not read ForceHideOutDoorSky.
            if(m_VrayOutDoorToggle.isOn == true)
            {
                House.Instance().SetOutDoorType(OutDoorType.Day);

            }
            else
            {
                House.Instance().SetOutDoorType(OutDoorType.Hide);
            }
        }

        /// <summary>
        /// Night counterpart of SwitchVrayOutDoorByDay, with the same toggle test.
        /// </summary>
        private void SwitchVrayOutDoorByNight()
        {
            if (m_VrayOutDoorToggle.isOn == true)
            {
                House.Instance().SetOutDoorType(OutDoorType.Night);

            }
            else
            {
                House.Instance().SetOutDoorType(OutDoorType.Hide);
            }
        }

        private void OnClickDeleteCustomItem(GameObject obj)
        {
            // The delete button and its group are packed into objAry and given to the dialog.
            // OnDeleteCustomItem reads them back from the user data of the clicked dialog button's
            // listener.
            LightLogicGroup emLightsGroup =  obj.GetComponent<UIEventListener>().m_UserData as LightLogicGroup;
            object[] objAry = { obj, emLightsGroup };
            UIHelper.Instance().ShowMessageBox("提示", "确定要删除此组灯光吗？", MessageBoxStyle.MB_YESNO,
              OnDeleteCustomItem, objAry, true);
        }

        private void OnClickApplyCustomItem(GameObject obj)
        {
            // Applies a saved group only when IsApplideCustomLights accepts it. The copy runs
            // between OnClearBeginAction and OnClearEndAction, so the lights held before are
            // recorded in one reset action.
            LightLogicGroup emLightsGroup = obj.GetComponent<UIEventListener>().m_UserData as LightLogicGroup;
            if (IsApplideCustomLights(emLightsGroup) == true)
            {
                LightResetAction action = OnClearBeginAction();

                Floor curFloor = House.Instance().GetCurrentFloor();
                curFloor.CurrentHSLightGroupMgr.ApplyCopyLights(curFloor, emLightsGroup);

                OnClearEndAction();
                // The action is still referenced after End, so its end flag can be set here. It
                // receives the flag's current value, which applying does not change.
                action.m_EndIsOp = m_bIsClickAmblientLight;

                //重新刷出所有灯光的list
                Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                // An applied custom group counts as a Custom layout. The selection is then cleared
                // and both sun editing views are hidden.
                UpdateToggle(LightsAutoLayout.LightsLayoutType.Custom);
                //隐藏灯光编辑面板
                Sington<LightsEditOperation>.Instance().SelectLight(null);
                UIHelper.Instance().ShowSunLightEditPanelView(false);
                UIHelper.Instance().ShowVraySunSettingWebView(false, null);
            }
        }

        /// <summary>
        /// On "YesBtn", the row is destroyed and the group is removed from the list of the current
        /// render type. The row is the delete button's parent. "NoBtn", or any other name, only
        /// closes the dialog.
        /// </summary>
        private void OnDeleteCustomItem(GameObject obj)
        {
            switch(obj.name)
            {
                case "YesBtn":
                    object[] datas = obj.GetComponent<UIEventListener>().m_UserData as object[];
                    GameObject gObj = datas[0] as GameObject;
                    LightLogicGroup emLightsGroup = datas[1] as LightLogicGroup;

                    if (gObj != null)
                    {
                        GameObject.Destroy(gObj.transform.parent.gameObject);
                        Floor curFloor = House.Instance().GetCurrentFloor();

                        switch (curFloor.CurrentLightAppliedType)
                        {
                            case LightAppliedType.AppliedRenderServer:
                                curFloor.CurrentHSLightGroupMgr.GetHrayLightGroupLst().Remove(emLightsGroup);
                                break;
                            case LightAppliedType.Applied3dMaxVary:
                                curFloor.CurrentHSLightGroupMgr.GetVrayLightGroupLst().Remove(emLightsGroup);
                                break;
                        }
                    }
                    break;
                case "NoBtn":
                    break;
            }

            UIHelper.Instance().HideMessageBox();
        }

        /// <summary>
        /// The rename writes straight onto the bound group object. That object is the same instance
        /// stored in the manager's list, so the list entry changes with it.
        /// </summary>
        private void OnGroupNameInputField(string value, object userData)
        {
            LightLogicGroup emLightsGroup = userData as LightLogicGroup;
            emLightsGroup.GroupName = value;
        }

        /// <summary>
        /// Applies the early-morning preset. It runs when the floor's type is not already
        /// EarlyMorning (IsUndoRedo true) or when edits have cleared the preset flag. Example: with
        /// the type at EarlyMorning and the flag true, both tests are false and nothing happens.
        /// </summary>
        private void OnClickMorningToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.EarlyMorning) 
                || m_bIsClickAmblientLight == false)
            {
                HideLightEditPanel();
                RemoveSelectedLightObserver();
                // Only when the user's drop-ceiling toggle is off: the ceiling furniture is shown
                // for the duration of AutoLightsTest and hidden again right after. With the toggle
                // on, it stays shown.
                DropCellingController(true);
                Sington<SelectionManager>.Instance().Clear();
                // The current lights are captured into a reset action before AutoLightsTest
                // replaces them.
                m_ResetAction = OnClearBeginAction();

                LightAppliedType curRenderType = Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;

                // Any render type other than the render server is laid out as V-ray.
                if(curRenderType == LightAppliedType.AppliedRenderServer)
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                // The flag is set true before the action closes, so m_EndIsOp records the preset
                // state. Together with m_EndLayoutType, these are the end values the action holds
                // for its StateCall, UpdateLogicState.
                m_bIsClickAmblientLight = true;

                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.EarlyMorning;

                Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();

                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.EarlyMorning);

                // Clearing the applied custom group lets IsApplideCustomLights accept the next
                // Apply of any group.
                m_CurrenterGroup = null;
            }
        }


        /// <summary>
        /// Rebuilds lights for a newly chosen render mode. Inside one reset action, it stores the
        /// new applied type on the floor and runs the early-morning layout for it. It then closes
        /// the panels, rebuilds the light list and sets the outdoor to Day or Hide. The action's
        /// snapshot is taken before the type changes.
        /// </summary>
        private void SetAutoLightsByRenderMode(LightAppliedType lightAppliedType)
        {
            LightResetAction action = OnClearBeginAction();

            //切换渲染方式
            Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType = lightAppliedType;

            if (lightAppliedType == LightAppliedType.AppliedRenderServer)
            {
                Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.AppliedRenderServer);
            }
            else
            {
                Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.EarlyMorning, LightAppliedType.Applied3dMaxVary);
            }

            OnClearEndAction();
            action.m_EndIsOp = m_bIsClickAmblientLight;

            HideLightEditPanel();
            Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();

            SwitchVrayOutDoorByDay();
        }

        /// <summary>
        /// Same flow as OnClickMorningToggle for Noontime. The differences: HideLightEditPanel runs
        /// after the layout rather than before, and the reset action is opened before the selection
        /// is cleared.
        /// </summary>
        private void OnClickNooningToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.Noontime)
                || m_bIsClickAmblientLight == false)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                m_ResetAction = OnClearBeginAction();
                Sington<SelectionManager>.Instance().Clear();

                LightAppliedType curRenderType = Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;

                if (curRenderType == LightAppliedType.AppliedRenderServer)
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Noontime, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Noontime, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;

                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.Noontime;

                HideLightEditPanel();
                Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.Noontime);

                m_CurrenterGroup = null;
            }
        }


        /// <summary>
        /// Dusk preset, following the same sequence as OnClickNooningToggle.
        /// </summary>
        private void OnClickDuskToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.Dusk)
               || m_bIsClickAmblientLight == false)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                m_ResetAction = OnClearBeginAction();
                Sington<SelectionManager>.Instance().Clear();

                LightAppliedType curRenderType = Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (curRenderType == LightAppliedType.AppliedRenderServer)
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Dusk, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.Dusk, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;

                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.Dusk;

                HideLightEditPanel();
                Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.Dusk);

                m_CurrenterGroup = null;
            }
        }


        /// <summary>
        /// NightCold preset, following the same sequence. UpdateOutDoorByDay maps the night types
        /// to Night outdoor.
        /// </summary>
        private void OnClickColdToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.NightCold)
               || m_bIsClickAmblientLight == false)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                m_ResetAction = OnClearBeginAction();
                Sington<SelectionManager>.Instance().Clear();

                LightAppliedType curRenderType = Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (curRenderType == LightAppliedType.AppliedRenderServer)
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightCold, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightCold, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;

                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.NightCold;

                HideLightEditPanel();
                Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.NightCold);

                m_CurrenterGroup = null;
            }
        }


        /// <summary>
        /// NightWarmth preset, following the same sequence as the other night presets.
        /// </summary>
        private void OnClickWarmToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.NightWarmth)
               || m_bIsClickAmblientLight == false)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                m_ResetAction = OnClearBeginAction();
                Sington<SelectionManager>.Instance().Clear();

                LightAppliedType curRenderType = Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (curRenderType == LightAppliedType.AppliedRenderServer)
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightWarmth, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightWarmth, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;

                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.NightWarmth;

                HideLightEditPanel();
                Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.NightWarmth);

                m_CurrenterGroup = null;
            }
        }


        /// <summary>
        /// NightMiddle preset, following the same sequence as the other night presets.
        /// </summary>
        private void OnClickNeutralToggle(GameObject obj)
        {
            if (IsUndoRedo(LightsAutoLayout.LightsLayoutType.NightMiddle)
              || m_bIsClickAmblientLight == false)
            {
                RemoveSelectedLightObserver();
                DropCellingController(true);
                m_ResetAction = OnClearBeginAction();
                Sington<SelectionManager>.Instance().Clear();

                LightAppliedType curRenderType = Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType;
                if (curRenderType == LightAppliedType.AppliedRenderServer)
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightMiddle, LightAppliedType.AppliedRenderServer);
                }
                else
                {
                    Sington<LightsAutoLayout>.Instance().AutoLightsTest(LightsAutoLayout.LightsLayoutType.NightMiddle, LightAppliedType.Applied3dMaxVary);
                }

                DropCellingController(false);
                m_bIsClickAmblientLight = true;

                OnClearEndAction();
                m_ResetAction.m_EndIsOp = m_bIsClickAmblientLight;
                m_ResetAction.m_EndLayoutType = LightsAutoLayout.LightsLayoutType.NightMiddle;

                HideLightEditPanel();
                Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType.NightMiddle);

                m_CurrenterGroup = null;
            }

        }

        //自定义ui ToggleOn
        private void OnClickCustomToggle(GameObject obj)
        {
            // Marks the house dirty and records Custom as the operation type. The lights are left
            // as they are, and no reset action is opened, so nothing enters the undo stack.
            House.Instance().MarkDirty(true);
            Floor curFloor = House.Instance().GetCurrentFloor();
            Sington<SelectionManager>.Instance().Clear();
            curFloor.CurrentHSLightGroupMgr.CurrentLightOperationType = LightsAutoLayout.LightsLayoutType.Custom;
            Sington<UIHelper>.Instance().LogMessage("当前灯光状态已设为自定义", MessageColor.Black);
        }

        /// <summary>
        /// Clears the edited light and hides both sun editing views.
        /// </summary>
        private void HideLightEditPanel()
        {
            Sington<LightsEditOperation>.Instance().SelectLight(null);
            UIHelper.Instance().ShowSunLightEditPanelView(false);
            UIHelper.Instance().ShowVraySunSettingWebView(false, null);
        }

        public void SetPreState(BaseState state)
        {
            m_PreState = state;
        }

        public Type GetPreStateType()
        {
            if (m_PreState == null)
                return typeof(RoamState);

            return m_PreState.GetType();
        }

        /// <summary>
        /// Same prompt as the render button, but after saving or discarding the target is the state
        /// from GetPreStateType.
        /// </summary>
        private void OnClickExitBtn(GameObject exitBtn)
        {
            if (Sington<House>.Instance().IsDirty() == true)
            {
                UIHelper.Instance().ShowMessageBox("提示", "是否保存当前设置？", MessageBoxStyle.MB_YESNO,
                    OnConfirmSuccess, true);
            }
            else
            {
                StateMgr.Instance().GotoStateAsync(GetPreStateType(),null);
                ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
            }
        }

        /// <summary>
        /// Yes deletes any existing cache file at the generated path, drops the light undo history
        /// and moves to SaveState, which carries the previous state as its follow-up. No drops the
        /// history, restores the lights saved by TempSaveInitLights and returns without saving.
        /// m_OldLightGroup is set only by TempSaveInitLights, which therefore must have run before
        /// No is chosen.
        /// </summary>
        private void OnConfirmSuccess(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            switch (obj.name)
            {
                case "YesBtn":
                    {
                        //先储存推进保存状态队列再存储文件
                        string filePath = UserHelper.Instance().GenerateCacheFilePath();
                        // A null or empty path skips the delete but still goes on to SaveState
                        // with that path.
                        if (!String.IsNullOrEmpty(filePath))
                        {
                            if (System.IO.File.Exists(filePath))
                            {
                                EmFile.Delete(filePath);
                            }
                        }

                        ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
                       StateMgr.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(GetPreStateType(),
                             HouseType.e_3DType, filePath, false, null));
                    }
                    break;
                case "NoBtn":
                    {
                        ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
                        RecoverBeforLights();

                        Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                        // The outdoor and the toggles are reset from the restored group's
                        // operation type, so the house leaves with the lighting look it had on
                        // entry.
                        UpdateOutDoorByDay(m_OldLightGroup.OperationType);
                        UpdateToggle(m_OldLightGroup.OperationType);
                        StateMgr.Instance().GotoStateAsync(GetPreStateType(),null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Like OnConfirmSuccess, except that SaveState and the No branch both lead to
        /// Render_RoamState and the outdoor is reset from m_TempLightOptype.
        /// </summary>
        private void OnConfirmSuccessToRender(GameObject obj)
        {
            UIHelper.Instance().HideMessageBox();
            switch (obj.name)
            {
                case "YesBtn":
                    {
                        //先储存推进保存状态队列再存储文件
                        string filePath = UserHelper.Instance().GenerateCacheFilePath();
                        if (!String.IsNullOrEmpty(filePath))
                        {
                            if (System.IO.File.Exists(filePath))
                            {
                                EmFile.Delete(filePath);
                            }
                        }

                        ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
                        StateMgr.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(typeof(Render_RoamState),
                              HouseType.e_3DType, filePath, false, null));
                    }
                    break;
                case "NoBtn":
                    {
                        ActionManager.Get(ActionType.AMT_Light2D).Clear(null);
                        RecoverBeforLights();

                        Sington<UIController>.Instance().GetView<LightsEditTopView>().InitLightLayer();
                        UpdateOutDoorByDay(m_TempLightOptype);
                        StateMgr.Instance().GotoStateAsync(typeof(Render_RoamState), null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Saves only when the house is dirty and a cache path was generated. A dirty house with an
        /// empty path does nothing at all. A clean house logs a message and returns to the previous
        /// state straight away.
        /// </summary>
        private void OnClickSaveBtn(GameObject saveBtn)
        {
            if(Sington<House>.Instance().IsDirty()==true)
            {
                //先储存推进保存状态队列再存储文件
                string filePath = UserHelper.Instance().GenerateCacheFilePath();
                if (!String.IsNullOrEmpty(filePath))
                {
                    if (System.IO.File.Exists(filePath))
                    {
                        EmFile.Delete(filePath);
                    }

                    StateMgr.Instance().GotoStateAsync(typeof(SaveState), new SavingOptions(GetPreStateType(),
                     HouseType.e_3DType, filePath, false, null));
                }
            }
            else
            {
                UIHelper.Instance().LogMessage("灯光已保存~", MessageColor.Black);
                StateMgr.Instance().GotoStateAsync(GetPreStateType(), null);
            }
        }

        /// <summary>
        /// Each view button first sets its own highlight and then requests the state change.
        /// </summary>
        private void OnClickRoamBtn(GameObject btn)
        {
            SetStateBtnSpriteState(btn);
            SwitchToPerspective();
        }

        private void OnClickOverLookBtn(GameObject btn)
        {
            SetStateBtnSpriteState(btn);
            SwitchToOverLook();
        }

        private void OnClickTopViewBtn(GameObject btn)
        {
            SetStateBtnSpriteState(btn);
            SwitchToTopView();
        }

        /// <summary>
        /// Shows the clicked button with its highlighted sprite and the other two with their
        /// disabled sprites, so one of the three looks active. A button outside the three only gets
        /// its own highlight.
        /// </summary>
        private void SetStateBtnSpriteState(GameObject btn)
        {
            SpriteState spriteState = btn.GetComponent<Button>().spriteState;
            btn.GetComponent<Image>().sprite = spriteState.highlightedSprite;
            if (btn == m_RoamBtn)
            {
                Button overLookButton = m_OverLookBtn.GetComponent<Button>();
                Button topViewButton = m_TopViewBtn.GetComponent<Button>();

                Image overLookImage = m_OverLookBtn.GetComponent<Image>();
                Image topViewImage = m_TopViewBtn.GetComponent<Image>();

                SpriteState overLookBtnSpriteState = overLookButton.spriteState;
                SpriteState topViewSpriteState = topViewButton.spriteState;

                overLookImage.sprite = overLookBtnSpriteState.disabledSprite;
                topViewImage.sprite = topViewSpriteState.disabledSprite;

            }
            else if(btn == m_OverLookBtn)
            {
                Button roamButton = m_RoamBtn.GetComponent<Button>();
                Button topViewButton = m_TopViewBtn.GetComponent<Button>();

                Image roamImage = m_RoamBtn.GetComponent<Image>();
                Image topViewImage = m_TopViewBtn.GetComponent<Image>();

                SpriteState roamSpriteState = roamButton.spriteState;
                SpriteState topViewSpriteState = topViewButton.spriteState;

                roamImage.sprite = roamSpriteState.disabledSprite;
                topViewImage.sprite = topViewSpriteState.disabledSprite;

            }
            else if(btn == m_TopViewBtn)
            {
                Button overLookButton = m_OverLookBtn.GetComponent<Button>();
                Button roamButton = m_RoamBtn.GetComponent<Button>();

                Image overLookImage = m_OverLookBtn.GetComponent<Image>();
                Image roamImage = m_RoamBtn.GetComponent<Image>();

                SpriteState roamSpriteState = roamButton.spriteState;
                SpriteState overLookSpriteState = overLookButton.spriteState;

                overLookImage.sprite = overLookSpriteState.disabledSprite;
                roamImage.sprite = roamSpriteState.disabledSprite;
            }
        }

        /// <summary>
        /// Does nothing when already in overlook. Otherwise it starts the async state change and
        /// switches the light-creation buttons off.
        /// </summary>
        public void SwitchToOverLook()
        {
            if (!(StateMgr.Instance().GetCurState() is LightsEditOverlookState))
            {
                StateMgr.Instance().GotoStateAsync(typeof(LightsEditOverlookState), null);
                MakeEnableCreateLightBtn(false);
            }
        }

        /// <summary>
        /// Passes false as the state argument, where the other two view switches pass null.
        /// </summary>
        public void SwitchToPerspective()
        {
            if (!(StateMgr.Instance().GetCurState() is LightsEditRoamState))
            {
                StateMgr.Instance().GotoStateAsync(typeof(LightsEditRoamState), false);
                MakeEnableCreateLightBtn(false);
            }
        }

        /// <summary>
        /// Among the three view switches, only this one turns the Button components of the point,
        /// area, spot and reset buttons back on.
        /// </summary>
        public void SwitchToTopView()
        {
            if (!(StateMgr.Instance().GetCurState() is LightsEditTopViewState))
            {
                StateMgr.Instance().GotoStateAsync(typeof(LightsEditTopViewState), null);
                MakeEnableCreateLightBtn(true);
            }
        }

        /// <summary>
        /// Toggles each Button component's enabled flag, not its interactable flag.
        /// </summary>
        private void MakeEnableCreateLightBtn(bool bEnable)
        {
            m_PointLight.GetComponent<Button>().enabled = bEnable;
            m_AreaLight.GetComponent<Button>().enabled = bEnable;
            m_SpotLight.GetComponent<Button>().enabled = bEnable;
            m_ResetLight.GetComponent<Button>().enabled = bEnable;
        }

        

        /// <summary>
        /// Bound to both pointer enter and exit. Starting hidden, the panel appears when the
        /// pointer enters and hides again when it leaves.
        /// </summary>
        private void EnterShowBtn(GameObject btn)
        {
            m_ShowSubPanel.SetActive(!m_ShowSubPanel.activeSelf);
        }

        //点击显示家具图意
        private void ClickShowFurnitureToggle(GameObject btn)
        {
            ShowFurnitures(m_ShowFurnitureToggle.isOn);
        }

        //点击显示吊顶装饰灯具
        private void ClickShowDecorativeLightingToggle(GameObject btn)
        {
            ShowDecorativeLighting(m_ShowDecorativeLightingToggle.isOn);
        }

        //点击显示隐藏吊顶
        private void ClickShowDropCellingToggle(GameObject btn)
        {
            ShowDropCelling(m_ShowDropCellingToggle.isOn);
        }

        /// <summary>
        /// Opening the custom list closes the group-list web view, and ClickShowLightGroupList does
        /// the reverse, so after either click at most one of the two is open.
        /// </summary>
        private void ClickShowCustomList(GameObject btn)
        {
            m_CustomListPanel.SetActive(true);
            UIHelper.Instance().ShowHSLightGroupListWebView(false);
        }

        private void ClickCustomListCloseBtn(GameObject btn)
        {
            m_CustomListPanel.SetActive(false);
        }

        private void ClickSaveCustomLightsBtn(GameObject btn)
        {
            AddCustomItem();
        }

        private void ClickShowLightGroupList(GameObject btn)
        {
            UIHelper.Instance().ShowHSLightGroupListWebView(true);
            m_CustomListPanel.SetActive(false);
        }

        /// <summary>
        /// Destroys every active row under the list container. Children whose own active flag is
        /// off are kept. Destroy takes effect after the current frame, so childCount and the
        /// indexes stay valid through the loop.
        /// </summary>
        private void ClearAllCutomItems()
        {
           
            int childCount = m_CustomItem.transform.parent.childCount;
            for(int i=0; i< childCount; ++i)
            {
                Transform childTra = m_CustomItem.transform.parent.GetChild(i);
                if (childTra.gameObject.activeSelf == true)
                {
                    GameObject.Destroy(childTra.gameObject);
                }
            }
        }

        /// <summary>
        /// Sets the toggle, the house's furniture, object-group and cupboard visibility, and the
        /// IsShowFurniture flag together.
        /// </summary>
        public void ShowFurnitures(bool bShow)
        {
            m_ShowFurnitureToggle.isOn = bShow;
            Sington<House>.Instance().ShowFurnitures(bShow);
            Sington<House>.Instance().ShowObjGroup(bShow);
            Sington<House>.Instance().ShowCupboardGroups(bShow);
            Sington<House>.Instance().IsShowFurniture = bShow;
        }

        public void ShowDropCelling(bool bShow)
        {
            m_ShowDropCellingToggle.isOn = bShow;
            Sington<House>.Instance().ShowDropCellingFurnitures(bShow);
            Sington<House>.Instance().IsShowDropCeiling = bShow;
        }

        /// <summary>
        /// Acts only while the user's drop-ceiling toggle is off. A drop ceiling the user chose to
        /// show is never hidden by a preset run.
        /// </summary>
        private void DropCellingController(bool isShow)
        {
            if(m_ShowDropCellingToggle.isOn == false)
            {
                Sington<House>.Instance().ShowDropCellingFurnitures(isShow);
                Sington<House>.Instance().IsShowDropCeiling = isShow;
            }

        }

        /// <summary>
        /// Sets the toggle, the ceiling furniture visibility and IsShowDecLight together.
        /// </summary>
        public void ShowDecorativeLighting(bool bShow)
        {
            m_ShowDecorativeLightingToggle.isOn = bShow;
            Sington<House>.Instance().ShowCeilingFurnitures(bShow);
            Sington<House>.Instance().IsShowDecLight = bShow;
        }

        #region  copy light
        //房间转换到灯光状态时保存上一个灯光状态的位置
        private LightLogicGroup m_OldLightGroup = null;
        /// <summary>
        /// Outdoor type captured at the same moment as m_OldLightGroup. UpdateOutDoorByDay puts it
        /// back for the Custom layout.
        /// </summary>
        private OutDoorType m_OldOutDoorType = OutDoorType.Hide;

        /// <summary>
        /// Passes the floor's current plain lights and light object groups to the reset action as
        /// an object array of two lists.
        /// </summary>
        private LightResetAction OnClearBeginAction()
        {
            Floor curFloor = House.Instance().GetCurrentFloor();
            List<EmLight> emLights = curFloor.GetAllLights(false);
            List<ObjectGroup> emObjectGroup = curFloor.GetAllLightsObjGroups(false);

            object[] objAry = { emLights ,emObjectGroup};
            return OnClearLightsBeginAction(objAry);
        }

        private void OnClearEndAction()
        {
            OnClearLightsEndAction();
        }

        /// <summary>
        /// End closes the open action and then calls UpdateRedoUndo to refresh the buttons.
        /// </summary>
        private void OnClearLightsEndAction()
        {
            ActionManager.Get(ActionType.AMT_Light2D).End(UpdateRedoUndo);
        }

        /// <summary>
        /// Opens a LightResetAction. When one is returned, its StateCall is connected to
        /// UpdateLogicState and the current preset flag is stored as its start value. A null result
        /// is returned as is. Every caller follows with OnClearEndAction.
        /// </summary>
        private LightResetAction OnClearLightsBeginAction(object obj)
        {
            LightResetAction action = ActionManager.Get(ActionType.AMT_Light2D).Begin<LightResetAction>(obj);
            if (action != null)
            {
                action.StateCall = UpdateLogicState;
                action.m_InitIsOp = m_bIsClickAmblientLight;
            }
            return action;
        }

        /// <summary>
        /// Undo runs only while the button is interactable, which UpdateRedoUndo keeps in step with
        /// the stack.
        /// </summary>
        private void OnClickUndoBtn(GameObject obj)
        {
            Button btn = m_UnDoBtn.GetComponent<Button>();
            if (btn.interactable == true)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Undo(UpdateRedoUndo);
            }

        }

        /// <summary>
        /// Redo follows the same rule as undo, using the redo button's interactable flag.
        /// </summary>
        private void OnClickRedoBtn(GameObject obj)
        {
            Button btn = m_ReDoBtn.GetComponent<Button>();
            if (btn.interactable == true)
            {
                ActionManager.Get(ActionType.AMT_Light2D).Redo(UpdateRedoUndo);
            }
        }

        private void OnEnterDoSave(GameObject obj)
        {
            ShowTips(obj);
        }

        private void OnExitDoSave(GameObject obj)
        {
            HideTips(obj);
        }

        private void OnEnterUndo(GameObject obj)
        {
            ShowTips(obj);
        }

        private void OnExitUndo(GameObject obj)
        {
            HideTips(obj);
        }

        private void OnEnterReDoBtn(GameObject obj)
        {
            ShowTips(obj);
        }

        private void OnExitReDoBtn(GameObject obj)
        {
            HideTips(obj);
        }

        /// <summary>
        /// StateCall of every reset action. It restores the preset flag and shows the layout
        /// toggle, and UpdateToggle also writes the layout type to the floor's manager.
        /// </summary>
        void UpdateLogicState(bool IsClickAmblientLight,LightsAutoLayout.LightsLayoutType layoutType)
        {
            m_bIsClickAmblientLight = IsClickAmblientLight;
            UpdateToggle(layoutType);
        }

        /// <summary>
        /// Returns true when optype differs from the floor's current operation type. Example:
        /// current Noontime and optype Dusk give true, so the Dusk handler goes ahead.
        /// </summary>
        private bool IsUndoRedo(LightsAutoLayout.LightsLayoutType optype)
        {
            LightsAutoLayout.LightsLayoutType curOptype = Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType;

            if (curOptype == optype)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True for every operation type except Custom.
        /// </summary>
        private bool IsPrefabLightOperationType()
        {
            LightsAutoLayout.LightsLayoutType curOptype = Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType;

            if (curOptype == LightsAutoLayout.LightsLayoutType.Custom)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Day types set Day outdoor and night types set Night, both only when the sky is not
        /// forced hidden and the V-ray outdoor toggle is on. Otherwise they set Hide. Custom
        /// restores the outdoor type saved by TempSaveInitLights. Any other layout leaves the
        /// outdoor as it is.
        /// </summary>
        private void UpdateOutDoorByDay(LightsAutoLayout.LightsLayoutType layout)
        {
            switch (layout)
            {
                case LightsAutoLayout.LightsLayoutType.EarlyMorning:
                case LightsAutoLayout.LightsLayoutType.Noontime:
                case LightsAutoLayout.LightsLayoutType.Dusk:
                    {
                        if (LevelManager.Instance().ForceHideOutDoorSky == false && m_VrayOutDoorToggle.isOn == true)
                        {
                            House.Instance().SetOutDoorType(OutDoorType.Day);
                        }
                        else
                        {
                            House.Instance().SetOutDoorType(OutDoorType.Hide);
                        }
                    }
                    break;
                case LightsAutoLayout.LightsLayoutType.NightCold:
                case LightsAutoLayout.LightsLayoutType.NightMiddle:
                case LightsAutoLayout.LightsLayoutType.NightWarmth:
                    {
                        if (LevelManager.Instance().ForceHideOutDoorSky == false && m_VrayOutDoorToggle.isOn == true)
                        {
                            House.Instance().SetOutDoorType(OutDoorType.Night);
                        }
                        else
                        {
                            House.Instance().SetOutDoorType(OutDoorType.Hide);
                        }
                    }
                    break;
                case LightsAutoLayout.LightsLayoutType.Custom:
                    {
                        //b.光照效果选择自定义，必须是加载时室外渲染的方式
                        switch (m_OldOutDoorType)
                        {
                            case OutDoorType.Day:
                                House.Instance().SetOutDoorType(OutDoorType.Day);
                                break;
                            case OutDoorType.Night:
                                House.Instance().SetOutDoorType(OutDoorType.Night);
                                break;
                            case OutDoorType.Hide:
                                House.Instance().SetOutDoorType(OutDoorType.Hide);
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Records the previous group in m_LastGroup. It then accepts lightGroup and makes it
        /// current when nothing is applied or when it is not Equal to the applied one. Example:
        /// applying A and then A again gives true and then false, so the second click changes
        /// nothing.
        /// </summary>
        private bool IsApplideCustomLights(LightLogicGroup lightGroup)
        {
            m_LastGroup = m_CurrenterGroup;
            if(m_CurrenterGroup == null)
            { 
                m_CurrenterGroup = lightGroup;
                return true;
            }

            if(m_CurrenterGroup.Equals(lightGroup) == false)
            {
                m_CurrenterGroup = lightGroup;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes the snapshot group current in the manager and applies it through the call for the
        /// active render type. It then clears m_CurrenterGroup so that any custom group can be
        /// applied next.
        /// </summary>
        private void RecoverBeforLights()
        {
            Floor curFloor = House.Instance().GetCurrentFloor();
            curFloor.CurrentHSLightGroupMgr.SetCurrenterLightLogicGroup(m_OldLightGroup, curFloor);

            switch (curFloor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    curFloor.CurrentHSLightGroupMgr.ApplideHrayLightGroup(curFloor);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    curFloor.CurrentHSLightGroupMgr.ApplideVrayLightGroup(curFloor);
                    break;
            }

            m_CurrenterGroup = null;
        }

        /// <summary>
        /// Enables redo only while RedoCount is above zero and undo only while UndoCount is. It is
        /// passed as the callback to End, Undo and Redo, so the buttons follow every stack change.
        /// </summary>
        public void UpdateRedoUndo()
        {
            Button rb = m_ReDoBtn.GetComponent<Button>();
            Button ub = m_UnDoBtn.GetComponent<Button>();

            ActionManager am = ActionManager.Get(ActionType.AMT_Light2D);
            if (am.RedoCount > 0)
            {
                rb.interactable = true;

            }
            else
            {
                rb.interactable = false;

            }

            if (am.UndoCount > 0)
            {
                ub.interactable = true;
            }
            else
            {
                ub.interactable = false;
            }
        }
        #endregion

        public void ShowAllLightModel()
        {
        }

        /// <summary>
        /// Stores a Copy of the floor's current group for the active render type, together with the
        /// outdoor type, as the restore point. It is not called in this view, yet the No branches
        /// of the exit and render prompts need it to have run.
        /// </summary>
        public void TempSaveInitLights()
        {
            LightAppliedType curRenderType = House.Instance().GetCurrentFloor().CurrentLightAppliedType;
            LightLogicGroup curGroup = House.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.GetCurrenterLightLogicGroup(curRenderType);
            m_OldLightGroup = curGroup.Copy();

            m_OldOutDoorType = House.Instance().GetOutDoorType();
        }

        /// <summary>
        /// Shows the sprite of the hovered button's child "Image" at that child's world position,
        /// cast to 2D.
        /// </summary>
        private void ShowTips(GameObject obj)
        {
            Transform tra =  obj.transform.Find("Image");
            UIHelper.Instance().ShowAlertImgView(true, tra.GetComponent<Image>().sprite, (Vector2)tra.position);
        }

        /// <summary>
        /// Hides the shared tip image, whichever button raised it.
        /// </summary>
        private void HideTips(GameObject obj)
        {
            UIHelper.Instance().ShowAlertImgView(false, null, Vector2.zero);
        }
    }
}
