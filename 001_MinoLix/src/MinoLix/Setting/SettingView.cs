/*
 * Runs a settings dialog that stages choices for length unit, auto-save, camera field of view,
 * screen resolution, render level, furniture shadows and mesh detail, and writes them to
 * DefaultProperty when Confirm is pressed. PostInit binds the click handlers and fills the
 * resolution list. OnShow reloads the controls from DefaultProperty each time the dialog opens and
 * resets the staged fields m_Unit, m_defaultFov, m_startFov and m_RenderLevel. The FOV slider and
 * the model-shadow toggle act on the scene at once, so Cancel puts the camera back to the FOV
 * captured on show. Confirm applies each staged value, switches materials through TriCount and
 * then hides the dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using MinoLix.UIMgr;
using PritaDex.Utility;
using MinoLix.Game;
using MinoLix.DatabaseTableObj;
using MinoLix.DB;
using MinoLix.Platforms;
using MinoLix.TransactionsServerLayer;
using MinoLix.Tool;
using PritaDex.Framework;
using MinoLix.PlayerControl;
using MinoLix.CameraMgr;
using MinoLix.HUD;
namespace MinoLix.Setting
{

    //设置界面，执行单位修改，保存自动保存时间，修改本地摄像机默认Fov等等操作
    public class SettingView : ViewPresenter
    {

        /*==================界面上组件===================*/
        [SerializeField]
        private Toggle m_tglMillimeter = null;//毫米 类型
        [SerializeField]
        private Toggle m_tglMeter = null;//米 类型
        [SerializeField]
        private GameObject m_btnCertain = null;//确定按钮
        [SerializeField]
        private GameObject m_btnCancel = null;//取消按钮
        [SerializeField]
        private GameObject m_btnClose = null;//x按钮
        [SerializeField]
        private InputField m_txtAutoSaveInterval = null;//自动保存时间
        [SerializeField]
        private Toggle m_tglAutoSave = null;//自动保存开关
        [SerializeField]
        private Dropdown m_Resolution;
        [SerializeField]
        private Toggle m_tglLowRender = null;//低质量渲染
        [SerializeField]
        private Toggle m_tglNormalRender = null;//标准渲染
        [SerializeField]
        private Toggle m_tglLightShadows = null;//灯光阴影
        [SerializeField]
        private Toggle m_tglModelShadows = null;//模型阴影
        [SerializeField]
        private Slider m_FovSlider = null;//fov滑动条
        [SerializeField]
        private InputField m_txtFov = null;//fov输入
        [SerializeField]
        private Toggle m_tglCharatorController = null;//避免家具碰撞 TC
        [SerializeField]
        private Toggle m_tglLowMesh = null;//精简模式
        [SerializeField]
        private Toggle m_tglMesh = null;//标准模式
        [SerializeField]
        private Text m_txtMeshLevelTip = null;//提示 重启应用
        /*==============================================*/

        private Unit m_Unit = Unit.mm;//选中的单位

        /// <summary>
        /// Follows the slider live and is written to DefaultProperty.DEFAULT_FOV only on Confirm.
        /// </summary>
        private int m_defaultFov = 60;//选中的设置Fov
        /// <summary>
        /// Captured on each show so Cancel can restore the camera after slider moves have already
        /// changed it.
        /// </summary>
        private int m_startFov = 60;//初始化的Fov

        /// <summary>
        /// Staged by the two render toggles and read by Confirm; the toggles only ever pick low or
        /// middle, so PL_HIGH can only come from the stored RENDERMODEL.
        /// </summary>
        private PerformanceLevel m_RenderLevel = PerformanceLevel.PL_MIDDLE;//选中的性能选项

        //初始化
        protected override void PostInit()
        {
            // Handlers and dropdown options are set here, while the values the controls show are
            // loaded in OnShow.
            base.PostInit();
            //绑定确定按钮事件
            UIEventListener.Get(m_btnCertain).onClick = OnClickCertainButton;
            //绑定取消按钮事件
            UIEventListener.Get(m_btnCancel).onClick = OnClickCancelButton;
            //绑定X按钮事件
            UIEventListener.Get(m_btnClose).onClick = OnClickCancelButton;
            //绑定毫米单位事件
            UIEventListener.Get(m_tglMillimeter.gameObject).onClick = OnClickMillimeterToggle;
            //绑定米事件
            UIEventListener.Get(m_tglMeter.gameObject).onClick = OnClickMeterToggle;
            //绑定是否开启自动保存事件
            UIEventListener.Get(m_tglAutoSave.gameObject).onClick = OnClickAutoSaveToggle;
            //绑定低质量事件
            UIEventListener.Get(m_tglLowRender.gameObject).onClick = OnClickLowRenderToggle;
            //绑定标准质量事件
            UIEventListener.Get(m_tglNormalRender.gameObject).onClick = OnClickNormalRenderToggle;
            //绑定家具阴影事件
            UIEventListener.Get(m_tglLightShadows.gameObject).onClick = OnClickLightShadowsToggle;
            //绑定模型阴影事件
            UIEventListener.Get(m_tglModelShadows.gameObject).onClick = OnClickModelShadowsToggle;
            //初始化下拉框
            InitResolutionDropDownData();
        }

        //显示
        protected override void OnShow()
        {
            base.OnShow();
            //初始化单位
            InitUnit();
            //初始化自动保存
            InitAutoSave();
            //初始化默认Fov
            InitDefaultFov();
            //初始化下拉选项框
            InitResolutionDropDownValue();
            //初始化精细调整选项
            m_tglCharatorController.isOn = DefaultProperty.IGNORELAYERCOLLISION;

            // The stored int is cast to PerformanceLevel; low hides the model-shadow row (the
            // toggle's parent object), matching TriCount(1), which turns furniture shadow casting
            // off, while middle shows it and high leaves both toggles as they were.
            m_RenderLevel = (PerformanceLevel)DefaultProperty.RENDERMODEL;
            switch ((PerformanceLevel)DefaultProperty.RENDERMODEL)
            {
                case PerformanceLevel.PL_LOW:
                    m_tglLowRender.isOn = true;
                    m_tglNormalRender.isOn = false;
                    m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(false);
                    break;
                case PerformanceLevel.PL_MIDDLE:
                    m_tglLowRender.isOn = false;
                    m_tglNormalRender.isOn = true;
                    m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(true);
                    break;
                case PerformanceLevel.PL_HIGH:
                    {
                        break;
                    }
            }

            // Only 1 and 2 set a toggle; any other stored value leaves both mesh toggles in their
            // current state.
            switch (DefaultProperty.PresetMeshLevel)
            {
                case 1:
                    //low
                    m_tglLowMesh.isOn = true;
                    break;
                case 2:
                    //high
                    m_tglMesh.isOn = true;
                    break;
            }
        }

        //初始化下拉选项框数据
        private void InitResolutionDropDownData()
        {
            // Options are added in list order, so dropdown index i stands for RESOLUTION_LIST[i],
            // which UpdateResolution depends on when it maps the selection back.
            List<Vector2> rList = DefaultProperty.RESOLUTION_LIST;
            Dropdown.OptionDataList rDataList = new Dropdown.OptionDataList();
            for (int i = 0; i < rList.Count; i++)
            {
                Vector2 item = rList[i];

                // A negative width marks the full-screen entry; every other entry shows as
                // width*height, e.g. (1280, 720) gives "1280*720".
                if (item.x < 0)
                {
                    rDataList.options.Add(new Dropdown.OptionData("全屏显示"));
                }
                else
                {
                    rDataList.options.Add(new Dropdown.OptionData(string.Format("{0}*{1}", item.x, item.y)));
                }
            }

            // Assigning the list replaces any options the dropdown already had instead of
            // appending to them.
            m_Resolution.options = rDataList.options;
        }

        private void InitResolutionDropDownValue()
        {
            // If the current resolution is not in the list the dropdown falls back to index 0; if
            // it appears more than once the last match wins.
            int index = 0;
            Vector2 curScreen = DefaultProperty.VCURRENT_RESOLUTION;//当前

            List<Vector2> rList = DefaultProperty.RESOLUTION_LIST;

            for (int i = 0; i < rList.Count; i++)
            {
                if (rList[i] == curScreen)
                {
                    index = i;
                }
            }

            m_Resolution.value = index;
        }

        //点击确定按钮
        private void OnClickCertainButton(GameObject obj)
        {

            //第一步写入持久化数据并且立杆生效
            //单位
            if (DefaultProperty.UNIT != m_Unit)
            {
                // The unit is written and UpdateUnit called only when the staged unit differs from
                // the stored one.
                DefaultProperty.UNIT = m_Unit;
                Sington<SettingOperation>.Instance().UpdateUnit();
            }

            //外挂碰撞
            SystemSettings.OpenFurCollision(m_tglCharatorController.isOn);

            //自动保存
            DefaultProperty.ISOPENAUTOSAVE = m_tglAutoSave.isOn;
            // Parses the field text, which OnEndInputAutoSaveInterval rewrites to the stored
            // interval whenever an edit does not parse or falls outside 1 to 60.
            DefaultProperty.AUTOSAVEINTERVAL = float.Parse(m_txtAutoSaveInterval.text);

            //Fov
            if (DefaultProperty.DEFAULT_FOV != m_defaultFov)
            {
                // The camera already shows m_defaultFov from the slider; this stores it and calls
                // UpdateCameraFov only when it differs from the stored value.
                DefaultProperty.DEFAULT_FOV = m_defaultFov;
                Sington<SettingOperation>.Instance().UpdateCameraFov();
            }

            //选中的屏幕
            UpdateResolution();

            //选中的性能
            switch (m_RenderLevel)
            {
                case PerformanceLevel.PL_LOW:
                    // Each branch sets SystemManager's level and stores it as its int value;
                    // TriCount(1) swaps furniture to the simplified shader and TriCount(2) puts
                    // back Standard, while high changes no materials.
                    SingtonWithComponent<SystemManager>.Instance().PLevel = PerformanceLevel.PL_LOW;
                    DefaultProperty.RENDERMODEL = Convert.ToInt32(SingtonWithComponent<SystemManager>.Instance().PLevel);
                    TriCount(1);
                    break;
                case PerformanceLevel.PL_MIDDLE:
                    SingtonWithComponent<SystemManager>.Instance().PLevel = PerformanceLevel.PL_MIDDLE;
                    DefaultProperty.RENDERMODEL = Convert.ToInt32(SingtonWithComponent<SystemManager>.Instance().PLevel);
                    TriCount(2);
                    break;
                case PerformanceLevel.PL_HIGH:
                    SingtonWithComponent<SystemManager>.Instance().PLevel = PerformanceLevel.PL_HIGH;
                    DefaultProperty.RENDERMODEL = Convert.ToInt32(SingtonWithComponent<SystemManager>.Instance().PLevel);
                    break;
            }

            //正常标准
            if(m_tglNormalRender.isOn)
            {
                // When the standard toggle is on this runs after TriCount(2), so the light and
                // model shadow toggles decide the final shadow state; otherwise the shadow casting
                // that TriCount(1) turned off stays off.
                CloseLightsAndObjsShadows();
            }


            //外插版本读取
            {
                // iMeshLevel stays 0 when neither mesh toggle is on, and sText stays null when the
                // chosen toggle has no child Text, in which case the tip formats with an empty
                // slot.
                int iMeshLevel = 0;
                string sAppendText = "(已设置为{0},重启后应用)";
                string sText = null;

                if(m_tglLowMesh.isOn)
                {
                    iMeshLevel = 1;
                    Text text = m_tglLowMesh.transform.GetComponentInChildren<Text>();
                    if(text != null)
                        sText = text.text;
                }
                else if(m_tglMesh.isOn)
                {
                    iMeshLevel = 2;
                    Text text = m_tglMesh.transform.GetComponentInChildren<Text>();
                    if(text != null)
                        sText = text.text;
                }

                m_txtMeshLevelTip.text = string.Format(sAppendText, sText);

                if(iMeshLevel != DefaultProperty.PresetMeshLevel)
                {
                    DefaultProperty.PresetMeshLevel = iMeshLevel;
                }

                // The tip is visible only while PresetMeshLevel differs from MeshLevel, e.g. with
                // MeshLevel 2 and the low toggle chosen, 1 is stored and the tip shows; choosing
                // standard again stores 2 and hides it.
                bool bChange = ( DefaultProperty.PresetMeshLevel != DefaultProperty.MeshLevel );
                m_txtMeshLevelTip.gameObject.SetActive(bChange);
            }

            //第二隐藏界面
            Sington<UIHelper>.Instance().ShowSettingView(false);
        }


        //点击取消按钮
        private void OnClickCancelButton(GameObject obj)
        {
            //还原默认Fov
            Sington<CameraManager>.Instance().SetRoamCameraFOV(m_startFov);

            //隐藏窗口
            Sington<UIHelper>.Instance().ShowSettingView(false);
        }

        //点击毫米单位按钮
        private void OnClickMillimeterToggle(GameObject obj)
        {
            // Unit toggles only stage the value; nothing is stored until Confirm.
            m_Unit = Unit.mm;
        }

        //点击米单位按钮
        private void OnClickMeterToggle(GameObject obj)
        {
            m_Unit = Unit.m;
        }

        //点击自动保存开关
        private void OnClickAutoSaveToggle(GameObject obj)
        {
            // Reads isOn after the click, so the interval field is shown only while auto-save is
            // switched on.
            m_txtAutoSaveInterval.gameObject.SetActive(m_tglAutoSave.isOn);
        }

        //输入了自动保存

        void OnEndInputAutoSaveInterval(string value)
        {
            float v = 0;

            bool bRet = float.TryParse(value, out v);

            // Accepted range is 1 to 60; e.g. "0.5" or "abc" puts back the stored interval and
            // shows a message, while "015" is accepted and rewritten as "15".
            if (!bRet || v > 60 || v < 1)
            {
                float value1 = DefaultProperty.AUTOSAVEINTERVAL;
                m_txtAutoSaveInterval.text = value1.ToString();
                Sington<UIHelper>.Instance().LogMessage("自动保存时间设置范围为1分钟-60分钟", MessageColor.Black);
            }
            else
            {
                m_txtAutoSaveInterval.text = v.ToString();
            }

        }

        //初始化单位
        private void InitUnit()
        {
            //选中单位
            m_Unit = DefaultProperty.UNIT;

            if (m_Unit == Unit.mm)
            {
                m_tglMillimeter.isOn = true;
                m_tglMeter.isOn = false;
            }
            else if (m_Unit == Unit.m)
            {
                m_tglMillimeter.isOn = false;
                m_tglMeter.isOn = true;
            }
        }

        //初始化默认Fov
        private void InitDefaultFov()
        {
            //添加
            UIEventListener.AddInputOnEndEdit(m_txtFov.gameObject,null);
            // The handlers are registered as null while the slider and text are seeded below, and
            // the real handlers are bound only after seeding.
            UIEventListener.AddSliderOnValueChanged(m_FovSlider.gameObject,null);

            //设置默认值
            m_defaultFov = DefaultProperty.DEFAULT_FOV;
            m_startFov = m_defaultFov;//记录一次
            m_FovSlider.value = m_defaultFov;
            m_txtFov.text = m_defaultFov.ToString();

            //重新映射
            UIEventListener.AddInputOnEndEdit(m_txtFov.gameObject, OnEndInputDefaultFov);
            UIEventListener.AddSliderOnValueChanged(m_FovSlider.gameObject, OnDefaultFovSliderValueChanged);
        }

        //滑动条事件
        private void OnDefaultFovSliderValueChanged(float value)
        {
            // The float slider value is truncated to int, e.g. 72.8 becomes 72, and pushed to the
            // roam camera at once, before any Confirm.
            m_defaultFov = (int)value;
            m_txtFov.text = m_defaultFov.ToString();
            //设置摄像机Fov
            Sington<CameraManager>.Instance().SetRoamCameraFOV(m_defaultFov);
        }

        //输入默认Fov输入更改
        private void OnEndInputDefaultFov(string value)
        {
            int v = 0;
            bool bRet = int.TryParse(value, out v);

            // Bounds come from the slider's own min and max; an invalid entry resets the text to
            // the stored DEFAULT_FOV, not to the slider's position, and a valid one is written
            // only to the slider, whose value-changed handler then updates m_defaultFov, the text
            // and the camera.
            if (!bRet || v > m_FovSlider.maxValue || v < m_FovSlider.minValue)
            {
                m_txtFov.text = DefaultProperty.DEFAULT_FOV.ToString();
                Sington<UIHelper>.Instance().LogMessage("视角设置范围为" + m_FovSlider.minValue + " - " + m_FovSlider.maxValue, MessageColor.Black);
            }
            else
            {
                m_FovSlider.value = v;
            }

        }

        //初始化自动保存
        private void InitAutoSave()
        {
            //添加事件
            UIEventListener.AddInputOnEndEdit(m_txtAutoSaveInterval.gameObject, null);

            //设置初始值
            m_tglAutoSave.isOn = DefaultProperty.ISOPENAUTOSAVE;
            // The field is hidden when auto-save starts off, the same rule OnClickAutoSaveToggle
            // applies on each click.
            m_txtAutoSaveInterval.text = DefaultProperty.AUTOSAVEINTERVAL.ToString();
            m_txtAutoSaveInterval.gameObject.SetActive(m_tglAutoSave.isOn);

            //绑定事件
            UIEventListener.AddInputOnEndEdit(m_txtAutoSaveInterval.gameObject, OnEndInputAutoSaveInterval);
        }

        //更新缩放
        private void UpdateResolution()
        {
            // The dropdown index picks the entry straight from RESOLUTION_LIST, and SetResolution
            // runs only when that entry differs from the current resolution.
            Vector2 screen = DefaultProperty.RESOLUTION_LIST[m_Resolution.value];

            if (screen != DefaultProperty.VCURRENT_RESOLUTION)
            {
                Sington<UIHelper>.Instance().SetResolution(screen);
            }
        }

        //低渲染质量
        private void OnClickLowRenderToggle(GameObject obj)
        {
            //置为低质量
            m_RenderLevel = PerformanceLevel.PL_LOW;
            //隐藏模型阴影选项
            m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(false);
        }

        //标准渲染质量
        private void OnClickNormalRenderToggle(GameObject obj)
        {
            //置为中等质量
            m_RenderLevel = PerformanceLevel.PL_MIDDLE;
            //显示模型阴影选项
            m_tglModelShadows.gameObject.transform.parent.gameObject.SetActive(true);
        }

        //点击灯光阴影开关
        private void OnClickLightShadowsToggle(GameObject obj)
        {

        }

        private void CloseLightsAndObjsShadows()
        {
            // Only spot, directional and point lights are switched, to soft or no shadows by the
            // light toggle; area lights keep whatever setting they had.
            Light[] lights = FindObjectsOfType<Light>();
            for (int i = 0; i < lights.Length;i++)
            {
                LightType tp=lights[i].type;
                if(tp==LightType.Spot|| tp == LightType.Directional || tp == LightType.Point)
                {
                    //这3种才支持光影技术
                    if (m_tglLightShadows.isOn)
                    {
                        lights[i].shadows = LightShadows.Soft;
                    }
                    else
                    {
                        lights[i].shadows = LightShadows.None;
                    }
                }
            }

            // A renderer counts as furniture when it or one of its ancestors holds a MonoActor;
            // all others are left untouched.
            MeshRenderer[] allMeshRender = FindObjectsOfType<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in allMeshRender)
            {
                //只对家具做开关
                if (meshRenderer.gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    // This reads the model-shadow toggle, so on Confirm the furniture shadow
                    // casting follows the model setting.
                    if (m_tglModelShadows.isOn)
                    {
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    }
                    else
                    {
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                }
            }
        }
        //点击模型阴影开关
        private void OnClickModelShadowsToggle(GameObject obj)
        {
            // Applies to the scene as soon as the toggle is clicked, reading isOn after the click,
            // unlike most other options, which wait for Confirm.
            MeshRenderer[] allMeshRender = FindObjectsOfType<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in allMeshRender)
            {
                //只对家具做开关
                if (meshRenderer.gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    if (m_tglModelShadows.isOn)
                    {
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    }
                    else
                    {
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                }
            }
        }

        /// <summary>
        /// 切换精简模式
        /// nChangeMat==0,不修改，1替换材质，2恢复材质
        /// </summary>
        public static void TriCount(int nChangeMat=0)
        {
            System.Collections.Generic.List<UnityEngine.Material> allOldMaterials= new System.Collections.Generic.List<UnityEngine.Material>();

            // Walks every MeshRenderer in the scene, but only furniture renderers are changed;
            // with 0 no material or shadow setting is touched.
            MeshRenderer[] allMeshRender = FindObjectsOfType<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in allMeshRender)
            {
                Material[] thisMaterials = meshRenderer.materials;
                foreach (Material onemat in thisMaterials)
                {
                    PritaDex.Utility.StaticFuncs.ListAddUnique<UnityEngine.Material>(ref allOldMaterials,onemat);
                }
                //对家具做替换操作
                if (meshRenderer.gameObject.GetComponentInParent<MonoActor>() != null)
                {
                    //分支1，材质替换
                    if(nChangeMat==1)
                    {
                        // Low mode also stops furniture from casting shadows; each material's
                        // shader is swapped to Custom/TextureColor and the array is assigned back
                        // to the renderer.
                        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        Material[] onemeshmaterials = meshRenderer.materials;
                        foreach (Material material in onemeshmaterials)
                        {
                            material.shader = Shader.Find("Custom/TextureColor");
                        }
                        meshRenderer.materials = onemeshmaterials;
                    }
                    else if (nChangeMat==2)
                    {
                        //分支2,材质恢复
                        Material[] onemeshmaterials = meshRenderer.materials;
                        foreach (Material material in onemeshmaterials)
                        {
                            // Restore sets the Standard shader on each furniture material and
                            // leaves shadow casting for CloseLightsAndObjsShadows to set.
                            material.shader = Shader.Find("Standard");
                        }
                        meshRenderer.materials = onemeshmaterials;
                    }
                    
                }
            }

            //点光源的需要关掉阴影，给其它合批的模型使用

            Light[] lights = FindObjectsOfType<Light>();
            
            // With 1, every light ends with no shadows: area and point lights are switched inside
            // the switch, and the line after it covers every other type.
            if (nChangeMat == 1)//修改阴影模式
            {
                for (int i = 0; i < lights.Length; i++)
                {
                    switch (lights[i].type)
                    {
                        case LightType.Area:
                            lights[i].shadows = LightShadows.None;
                            continue;
                        case LightType.Point:
                            lights[i].shadows = LightShadows.None;
                            continue;
                    }
                    lights[i].shadows = LightShadows.None;
                }
            }
        }
    }
}
