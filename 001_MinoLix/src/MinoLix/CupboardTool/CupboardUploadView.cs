/*
 * Drives the cupboard upload dialog on top of CupboardUploadModel. On show, it starts coroutines
 * that fetch the category and brand lists, fills the dropdowns when each request succeeds, and
 * writes a default name and the model's dimensions into the inputs. The picture comes either from
 * a user-chosen file or from a 512×512 capture. That capture uses a temporary camera that sees
 * only the cupboard parts moved onto one layer. Confirming maps the dropdown text to ids, checks
 * that the current selection forms a single cupboard, then builds and uploads the group, deletes
 * it from the house and closes the dialog.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using MinoLix.DatabaseTableObj;
using System;
using MinoLix.Tool;
using MinoLix.Game.HouseManager;
using MinoLix.Utility;
using MinoLix.ResManager;
using MinoLix.Manager.ConfigMgr;
using System.Collections;
using MinoLix.Impl;
using MinoLix.Net;
using PritaDex.Utility;
using MinoLix.Game.States;
using System.IO;
using MinoLix.NatureLanguage;

namespace MinoLix.CupboardTool
{
    class CupboardUploadView : ViewPresenter
    {
        [SerializeField] InputField m_InputName;
        [SerializeField] Dropdown m_Dropdown1;
        [SerializeField] GameObject m_BtnUploadPic;
        [SerializeField] GameObject m_BtnGeneratePic;
        [SerializeField] Image m_Image;
        [SerializeField] Dropdown m_BrandDropdown;
        [SerializeField] GameObject m_BtnCancel;
        [SerializeField] GameObject m_BtnOk;
        [SerializeField] InputField m_InputWidth;
        [SerializeField] InputField m_InputHeight;
        [SerializeField] InputField m_InputDepth;
        [SerializeField] InputField m_InputAngle;
        [SerializeField] InputField m_InputClearance;

        private CupboardUploadModel model;
        private Game.Main.Group m_CurGroup;
        private CupboardBrandRequest m_RequestBrand;
        private CupboardCategoryRequest m_RequestCategory;
        /// <summary>
        /// The layer that the cupboard parts are moved onto during capture; the capture camera's
        /// culling mask is built from it.
        /// </summary>
        private int m_CupboardLayer = 13;
        /// <summary>
        /// The layer written back onto the cupboard parts once the capture is taken.
        /// </summary>
        private int m_PreLayer;

        protected override void PostInit()
        {
            base.PostInit();
            // The model is cast once here, and the click and end-edit handlers all use this field.
            model = m_Model.Cast<CupboardUploadModel>();
            UIEventListener.Get(m_BtnUploadPic).onClick = OnClickBtnUploadPic;
            UIEventListener.Get(m_BtnCancel).onClick = OnClickBtnCancel;
            UIEventListener.Get(m_BtnOk).onClick = OnClickBtnOk;
            UIEventListener.Get(m_BtnGeneratePic).onClick = OnClickGeneratePic;
        }

        private void OnClickBtnUploadPic(GameObject obj)
        {
            //上传图片
            string path = null;
            // A return value of 0 from the file dialog is treated as a cancel, and an empty path
            // also aborts before any loading.
            if (StaticFuncs.DisplayFileSelect(PcWindowsSetting.ParentHandle, Sington<NatureLanguageManager>.Instance().GetText(521), "图片文件(*.jpg*.png)|*.jpg;*.png||", ref path) == 0)
            {
                return;
            }
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The callback fetches the model through UIController and stores the chosen path with
            // the loaded texture, so the upload later sends this file.
            Sington<LoadImg>.Instance().ReloadTexture(path, (filePath, texture, objt) =>
            {
                if (texture != null)
                {
                    Sington<UIController>.Instance().GetModel<CupboardUploadView, CupboardUploadModel>().SetTexture(path, texture);
                    Sprite spr2 = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    m_Image.sprite = spr2;
                }
                else
                {
                    Sington<UIHelper>.Instance().LogMessage(Sington<NatureLanguageManager>.Instance().GetText(522), MinoLix.HUD.MessageColor.Black);
                }
            }, null);
        }

        private void OnClickBtnCancel(GameObject obj)
        {
            // Deletes the cached capture file and clears the preview before the dialog is hidden.
            ClearGeneratePic();
            Sington<UIHelper>.Instance().ShowCupboardUpload(false, null);
        }

        private void OnClickBtnOk(GameObject obj)
        {
            Debug.Log(m_Dropdown1.options[m_Dropdown1.value].text);
            // Type and brand must be resolved from the dropdown text before SpawnGroup, which
            // reads the stored ids.
            model.SetCupboardType(m_Dropdown1.options[m_Dropdown1.value].text);
            model.SetCupboardBrand(m_BrandDropdown.options[m_BrandDropdown.value].text);
            // "f10" formats each scale component with ten decimals, and this string is stored as
            // the main scale.
            model.SetMainScale(model.GetCurMainObj().GetSpawnInfo().GetScale().ToString("f10"));
            List<Object3D> objs = Sington<SelectionManager>.Instance().Selected;
            // Validation runs on the SelectionManager's current selection, not on the parts stored
            // in the model.
            if (!IsRightCupboard(objs))
            {
                Sington<UIHelper>.Instance().LogMessage("橱柜上传失败：橱柜结构有问题", MinoLix.HUD.MessageColor.Black);
                return;
            }
            m_CurGroup = model.SpawnGroup();
            model.UploadCupboardInfo(m_CurGroup);
            Sington<UIHelper>.Instance().LogMessage("橱柜上传成功", MinoLix.HUD.MessageColor.Black);
            // The group exists only to be uploaded, so it is removed from the house right after
            // the upload request is created.
            Sington<House>.Instance().DeleteGroup(m_CurGroup, false);
            Sington<UIHelper>.Instance().ShowCupboardUpload(false, null);
        }

        /// <summary>
        /// Counts the CupboardItems placed on the wall or as regular items. When the count first
        /// reaches 2, it subtracts one for every selected object, of any type, whose category id is
        /// "1842". The selection passes only if the final count is exactly 1. Example: two counted
        /// cabinets, one of them in that category, give 2−1=1, which passes. Three counted cabinets
        /// with one such item reach 1 after the second and then 2 after the third, which fails. An
        /// empty or null selection fails.
        /// </summary>
        private bool IsRightCupboard(List<Object3D> objs)
        {
            if (objs == null)
            {
                return false;
            }
            int num = 0;
            bool reduced = false;
            foreach (Object3D obj in objs)
            {
                if (obj is CupboardItem)
                {
                    CupboardItem cupboard = obj as CupboardItem;
                    if (cupboard.GetSpawnInfo().GetPlaceType() == PlaceType.Wall
                        || cupboard.GetSpawnInfo().GetPlaceType() == PlaceType.Regular)
                    {
                        num++;
                        // Runs once, when the second cabinet is counted, so items with category
                        // "1842" are taken off a single time.
                        if (num >= 2 && !reduced)
                        {
                            reduced = true;
                            //计算除了强制挂墙的柜体个数，如果不大于1个就刚刚好只是墙柜
                            foreach(Object3D o in objs)
                            {    
                                // Expects every selected object to carry Resource user data with a
                                // guid known to the ResourceManager.
                                Resource res = o.GetSpawnInfo().GetUserData() as Resource;
                                var goodsIteam = Sington<ResourceManager>.Instance().GetGoodsItemByGuid(res.Guid);
                                if (goodsIteam.CategoryId == "1842")
                                {
                                    num--;
                                }
                            }
                        }     
                    }
                }
            }
            if (num == 1)
            {
                return true;
            }
            return false;
        }

        private void OnEndInputCupboardName(string value)
        {
            Debug.Log(value);
            model.SetCupboardName(value);
        }

        /// <summary>
        /// The angle is only logged here, so the model's m_fAngle is not changed by this input.
        /// </summary>
        private void OnEndInputAngle(string value)
        {
            Debug.Log(value);
        }

        /// <summary>
        /// Input that does not parse as a float leaves the previous clearance in the model.
        /// </summary>
        private void OnEndInputClearance(string value)
        {
            Debug.Log(value);
            float clearance;
            if (float.TryParse(value, out clearance))
            {
                model.m_fClearance = clearance;
            }
        }

        /// <summary>
        /// The default name is also written to the model directly, so the upload has a name even if
        /// the field is never edited.
        /// </summary>
        private void InitData()
        {
            // 三围
            m_InputName.text = "橱柜01";
            model.SetCupboardName(m_InputName.text);
            // These values come from the model's InitData, so they are the main item's unscaled
            // size.
            m_InputWidth.text = model.m_fWidth.ToString();
            m_InputHeight.text = model.m_fHeight.ToString();
            m_InputDepth.text = model.m_fDepth.ToString();
            m_InputAngle.text = model.m_fAngle.ToString();
            m_InputClearance.text = model.m_fClearance.ToString();
        }

        protected override void OnShow()
        {
            base.OnShow();
            ShowCategory();
            ShowBrand();
            UIEventListener.AddInputOnEndEdit(m_InputName.gameObject);
            UIEventListener.AddInputOnEndEdit(m_InputAngle.gameObject);
            UIEventListener.AddInputOnEndEdit(m_InputClearance.gameObject);
            // Fields are filled before the end-edit handlers below are attached.
            InitData();

            UIEventListener.AddInputOnEndEdit(m_InputName.gameObject, OnEndInputCupboardName);
            UIEventListener.AddInputOnEndEdit(m_InputAngle.gameObject, OnEndInputAngle);
            UIEventListener.AddInputOnEndEdit(m_InputClearance.gameObject, OnEndInputClearance);
        }

        #region 橱柜品牌

        public void ShowBrand()
        {
            StartCoroutine(BrandRequestData());
        }

        /// <summary>
        /// If an earlier brand request is still running, this coroutine exits and leaves that
        /// request in place. Otherwise it creates a request bound to the model and waits for it. It
        /// fills the dropdown only on success, then clears the field so the next show can start a
        /// new request.
        /// </summary>
        IEnumerator BrandRequestData()
        {
            if (m_RequestBrand != null && m_RequestBrand.IsFinished() == false)
            {
                yield break;
            }
            m_RequestBrand = ThreadHelper.CreateUploader<CupboardBrandRequest>(Sington<URLconfig>.Instance().CupboardBrandListUrl, m_Model.Cast<CupboardUploadModel>());
            yield return new AsyncNetOp(m_RequestBrand);
            RequestBrandData();
            m_RequestBrand = null;
        }

        private void RequestBrandData()
        {
            // Keeps this method harmless if it is called when no request is in flight.
            if (m_RequestBrand == null)
            {
                return;
            }
            var state = m_RequestBrand.GetState();
            if (state == UploadMgr.UploadState.Success)
            {
                InitBrandDropdown();
            }
        }

        /// <summary>
        /// Rebuilds the options from the model's brand list and selects the first entry. The
        /// caption is set from brand 0, so at least one brand is expected.
        /// </summary>
        private void InitBrandDropdown()
        {
            m_BrandDropdown.ClearOptions();
            for (int i = 0; i < model.m_CupboardBrand.Count; ++i)
            {
                Dropdown.OptionData optionData = new Dropdown.OptionData();
                optionData.text = model.m_CupboardBrand[i].BrandName;
                m_BrandDropdown.options.Add(optionData);
            }
            m_BrandDropdown.value = 0;
            m_BrandDropdown.captionText.text = model.m_CupboardBrand[0].BrandName;
        }
        #endregion

        #region 橱柜类型
        public void ShowCategory()
        {
            StartCoroutine(CategoryRequestData());
        }

        /// <summary>
        /// Works like BrandRequestData, but for the category list and the type dropdown.
        /// </summary>
        IEnumerator CategoryRequestData()
        {
            if (m_RequestCategory != null && m_RequestCategory.IsFinished() == false)
            {
                yield break;
            }
            m_RequestCategory = ThreadHelper.CreateUploader<CupboardCategoryRequest>(Sington<URLconfig>.Instance().CupboardToolCategoryListUrl, m_Model.Cast<CupboardUploadModel>());
            yield return new AsyncNetOp(m_RequestCategory);
            RequestCategoryData();
            m_RequestCategory = null;
        }

        private void RequestCategoryData()
        {
            if (m_RequestCategory == null)
            {
                return;
            }
            var state = m_RequestCategory.GetState();
            if (state == UploadMgr.UploadState.Success)
            {
                InitCategoryDropdown();
            }
        }

        /// <summary>
        /// Rebuilds the type options from the model's category list. The caption is taken from
        /// category 0, so the list must not be empty.
        /// </summary>
        private void InitCategoryDropdown()
        {
            m_Dropdown1.ClearOptions();
            for (int i = 0; i < model.m_GoodsCategroy.Count; ++i)
            {
                Dropdown.OptionData optionData = new Dropdown.OptionData();
                optionData.text = model.m_GoodsCategroy[i].CategoryName;
                m_Dropdown1.options.Add(optionData);
            }
            m_Dropdown1.value = 0;
            m_Dropdown1.captionText.text = model.m_GoodsCategroy[0].CategoryName;
        }
        #endregion
        /// <summary>
        /// Takes a fixed-name capture in the cache directory. It moves the cupboard parts to the
        /// capture layer, places a prefab camera relative to the main item, shoots 512×512, and
        /// destroys the camera and target. It then restores the layer, waits for the file and loads
        /// it as the preview and upload image.
        /// </summary>
        private void OnClickGeneratePic(GameObject obj)
        {
            string cacheDir = Sington<UserHelper>.Instance().GetCacheDirectory();
            string imgPath = Path.Combine(cacheDir, "ScreenShotImg.jpg");

            GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefab/UI/ShotCamera")) as GameObject;
            Camera cam = go.GetComponent<Camera>();

            SetLayer(m_CupboardLayer);

            // TransformVector includes the transform's scale, so with unit scale this is the
            // item's facing direction in world space.
            Vector3 dir = model.GetCurMainObj().GetTransform().TransformVector(Vector3.forward);
            Vector3 scale = model.GetCurMainObj().GetSpawnInfo().GetScale();
            Vector3 size = model.GetCurMainObj().GetSpawnInfo().GetSize();
            // Scaled height. Example: size.y 0.8 and scale.y 1 give 0.8.
            float height = size.y * scale.y;
            GameObject centerPos = UnityEngine.Object.Instantiate(new GameObject());
            // Restricting the mask to one layer keeps every other scene object out of the shot.
            cam.cullingMask = 1 << m_CupboardLayer;
            // Wall items are shot from 5 scaled depths in front, 10% of the width aside and half a
            // height below, aimed half a height below their origin. Other items are shot from 2
            // depths in front, a full width aside and 1.8 heights up, aimed half a height up.
            // Example: scaled size 1×0.8×0.6 at the origin facing +z, with unit scale, puts the
            // camera at (1, 1.44, 1.2) aimed at (0, 0.4, 0).
            if (model.GetCurMainObj().GetSpawnInfo().GetPlaceType() == PlaceType.Wall)
            {
                cam.transform.position = model.GetCurMainObj().GetPosition() + dir * 5 * size.z * scale.z + new Vector3(size.x * scale.x * 0.1f, -height / 2.0f, 0.0f);
                centerPos.transform.position = model.GetCurMainObj().GetPosition() + new Vector3(0, -height * 0.5f, 0);
            }
            else
            {
                cam.transform.position = model.GetCurMainObj().GetPosition() + dir * 2 * size.z * scale.z + new Vector3(size.x * scale.x, 1.8f * height, 0.0f);
                centerPos.transform.position = model.GetCurMainObj().GetPosition() + new Vector3(0, height * 0.5f, 0);
            }
            cam.transform.LookAt(centerPos.transform);
            GameClient.TakeScreenShot(cam, imgPath, 512, 512, null);
            UnityEngine.Object.Destroy(cam.gameObject);
            UnityEngine.Object.Destroy(centerPos);

            SetLayer(m_PreLayer);
            // Blocks the calling thread until the capture file exists, so the load below reads the
            // new image.
            while (true)
            {
                if (File.Exists(imgPath))
                {
                    break;
                }
            }
            // Copy captured by the load callback and stored in the model as the upload image path.
            string path = imgPath;
            Sington<LoadImg>.Instance().ReloadTexture(imgPath, (filePath, texture, objt) =>
            {
                if (texture != null)
                {
                    Sington<UIController>.Instance().GetModel<CupboardUploadView, CupboardUploadModel>().SetTexture(path, texture);
                    Sprite spr2 = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    m_Image.sprite = spr2;
                }
                else
                {
                    Sington<UIHelper>.Instance().LogMessage("导入图片失败", MinoLix.HUD.MessageColor.Black);
                }
            }, null);
        }

        private void ClearGeneratePic()
        {
            string cacheDir = Sington<UserHelper>.Instance().GetCacheDirectory();
            // The same path that OnClickGeneratePic writes to, so cancelling removes the last
            // capture.
            string imgPath = Path.Combine(cacheDir, "ScreenShotImg.jpg");
            EmFile.Delete(imgPath);
            m_Image.sprite = null;
        }

        /// <summary>
        /// Puts every transform under the main item and under each sub-item on the given layer. The
        /// parts come from the model, so SetSelectCupboardParts must have run first.
        /// </summary>
        private void SetLayer(int layer)
        {
            GameObject zoomObejct = model.GetCurMainObj().GetTransform().gameObject;
            zoomObejct.layer = 13;
            Transform[] transforms = zoomObejct.GetComponentsInChildren<Transform>();
            foreach (Transform t in transforms)
            {
                t.gameObject.layer = layer;
            }
            foreach (CupboardItem item in model.GetCurSubObjs())
            {
                Transform[] tfs = item.GetTransform().gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform t in tfs)
                {
                    t.gameObject.layer = layer;
                }
            }
        }
    }
}
