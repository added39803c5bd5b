/*
 * Keeps per-guid display data for goods in the 3D editor and shows it on one shared detail panel
 * and one shared tip panel. The data lives either in this view's two dictionaries or in a
 * caller-supplied GoodItemDetailModel. The AddGoodItem overloads build each entry from the item's
 * world position, and the Show methods later look an entry up, fill the widgets, position the
 * panel and toggle it. PostInit has to run before any ShowGoodItemInfo call, because it resolves
 * the text and image widgets that those calls write into. Product images are fetched by a
 * coroutine that assigns the sprite only once loading finishes.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using State = UnityEngine.SerializeField;
using Player = UnityEngine.Vector2;
using MinoLix.Impl;
using MinoLix.Net;
using MinoLix.UIMgr;
using MinoLix.DatabaseTableObj;
using MinoLix.Tool;
using UnityObject = UnityEngine.Object;

namespace MinoLix.Edit3D
{
    class GoodItemDetailView : SidePanelViewPresenter
    {
        /// <summary>
        /// Root of the detail panel; PostInit finds its text and image children by fixed paths
        /// under it.
        /// </summary>
        [State] GameObject m_GoodItemInfoPanel;
        [State] GameObject m_GoodItemTipPanel;
        /// <summary>
        /// Keyed by guid; the first model added for a guid is kept and later adds are ignored.
        /// </summary>
        Dictionary<string, GoodDetailModel> m_dicGoodItemDetails = new Dictionary<string, GoodDetailModel>();
        Dictionary<string, GoodTipModel> m_dicGoodItemTips = new Dictionary<string, GoodTipModel>();

        /// <summary>
        /// These widget references are not serialized and stay null until PostInit resolves them.
        /// </summary>
        Text m_GoodName;
        Text m_GoodBrand;
        Text m_GoodPrice;
        Image m_GoodImg;
        [State] Text m_GoodTip;
        /// <summary>
        /// Each lookup uses a hard-coded hierarchy path, so a renamed child makes Find return null
        /// and the following .gameObject throws.
        /// </summary>
        protected override void PostInit()
        {
            base.PostInit();
            Transform detailPanelTransform = m_GoodItemInfoPanel.transform.Find("GoodsDetailPanel");
            Transform textPanelTransform = detailPanelTransform.Find("TextPanel");
            GameObject goodNameObj = detailPanelTransform.Find("GoodsNameText").gameObject;
            GameObject goodBrandObj = textPanelTransform.Find("BrandPanel/GoodsBrandText").gameObject;
            GameObject goodPriceObj = textPanelTransform.Find("PricePanel/GoodsPriceText").gameObject;
            GameObject goodImgObj = detailPanelTransform.Find("GoodsImg").gameObject;
            m_GoodName = goodNameObj.GetComponent<Text>();
            m_GoodBrand = goodBrandObj.GetComponent<Text>();
            m_GoodPrice = goodPriceObj.GetComponent<Text>();
            m_GoodImg = goodImgObj.GetComponent<Image>();
        }

        /// <summary>
        /// A null info still stores an empty model with a zero position and null strings. X is
        /// fixed at 260 and y is the world y plus 120, so an item at y 35 gives (260, 155). If
        /// copying throws, the exception is logged and the partly filled model is still stored.
        /// </summary>
        public void AddGoodItem(string guid, GameObject item, GoodsInfo info)
        {
            if (m_dicGoodItemDetails.ContainsKey(guid))
            {
                return;
            }

            GoodDetailModel uiModel = new GoodDetailModel();
            if (info != null)
            {
                try
                {
                    // The Vector3 position converts implicitly to this Vector2 alias, dropping z.
                    Player playerPosition = item.transform.position;
                    uiModel.Position = new Vector2(260, playerPosition.y + 120);
                    uiModel.GoodName = info.Name;
                    uiModel.GoodBrand = info.Brand;
                    uiModel.GoodPrice = info.Price;
                    uiModel.ImgPath = info.ImgPath;
                    uiModel.ImgUrl = info.ImgUrl;
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
            m_dicGoodItemDetails.Add(guid, uiModel);
        }

        /// <summary>
        /// The tip sits 40 units right of the item, so an item at (100, 50) gives (140, 50).
        /// Nothing here is wrapped in a try, so a null item throws before anything is stored.
        /// </summary>
        public void AddGoodItem(string guid, GameObject item, string tip)
        {
            if (m_dicGoodItemTips.ContainsKey(guid))
            {
                return;
            }

            GoodTipModel uiModel = new GoodTipModel();
            Player playerPosition = item.transform.position;
            uiModel.Position = new Vector2(playerPosition.x + 40, playerPosition.y);
            uiModel.Tip = tip;
            m_dicGoodItemTips.Add(guid, uiModel);
        }

        /// <summary>
        /// Works like the first overload but writes into the caller's model and uses sign directly
        /// as the x coordinate instead of the fixed 260.
        /// </summary>
        public void AddGoodItem(GoodItemDetailModel uiModel, string guid, GameObject item, GoodsInfo info, int sign)
        {
            if (uiModel.DicGoodsItemDetails.ContainsKey(guid))
            {
                return;
            }

            GoodDetailModel detailInfo = new GoodDetailModel();
            if (info != null)
            {
                try
                {
                    Player playerPosition = item.transform.position;
                    detailInfo.Position = new Vector2(sign, playerPosition.y + 120);
                    detailInfo.GoodName = info.Name;
                    detailInfo.GoodBrand = info.Brand;
                    detailInfo.GoodPrice = info.Price;
                    detailInfo.ImgPath = info.ImgPath;
                    detailInfo.ImgUrl = info.ImgUrl;
                }
                catch (Exception e)
                {
                    Debug.Log(e.ToString());
                }
            }
            uiModel.DicGoodsItemDetails.Add(guid, detailInfo);
        }

        /// <summary>
        /// Unlike the detail overload, sign here is added to the item's x as an offset rather than
        /// used as the coordinate itself.
        /// </summary>
        public void AddGoodItem(GoodItemDetailModel uiModel, string guid, GameObject item, string tip, int sign)
        {
            if (uiModel.DicGoodsItemTips.ContainsKey(guid))
            {
                return;
            }

            GoodTipModel info = new GoodTipModel();
            Player playerPosition = item.transform.position;
            info.Position = new Vector2(playerPosition.x + sign, playerPosition.y);
            info.Tip = tip;
            uiModel.DicGoodsItemTips.Add(guid, info);
        }

        /// <summary>
        /// After the download op finishes, the texture is loaded from ImgPath if the download
        /// succeeded or a file is already cached there. The sprite covers the whole texture with a
        /// centred pivot, and a null texture leaves the previous sprite in place.
        /// </summary>
        IEnumerator DownloadGoodsInfoImg(string url, string ImgPath, Image img)
        {
            var download = ImageDownload.ImgDownload(url, ImgPath, 5000, null);
            yield return new AsyncNetOp(download);
            if (download.IsDownloadSuccess || File.Exists(ImgPath))
            {
                Sington<Tool.LoadImg>.Instance().LoadTexture(ImgPath, (string path, Texture2D texture, object obj) =>
                {
                    // obj is the Image passed as the last argument to LoadTexture.
                    if (texture != null)
                    {
                        (obj as Image).sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                }, img);
            }
        }

        /// <summary>
        /// Returns false for an unknown guid or a null entry. Hiding ignores which guid was passed:
        /// it closes the shared panel and the UIHelper view whenever the guid is known.
        /// </summary>
        public bool ShowGoodItemInfo(string guid, bool bShow)
        {
            if (!m_dicGoodItemDetails.ContainsKey(guid))
            {
                return false;
            }

            if (m_dicGoodItemDetails[guid] == null)
            {
                return false;
            }

            if (!bShow)
            {
                Sington<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemInfoPanel.SetActive(false);
                return true;
            }

            Sington<UIHelper>.Instance().ShowGoodItemDetailView(true);
            GoodDetailModel detailInfo = m_dicGoodItemDetails[guid];
            m_GoodName.text = detailInfo.GoodName;
            m_GoodBrand.text = detailInfo.GoodBrand;
            m_GoodPrice.text = detailInfo.GoodPrice;

            // The coroutine is hosted on the Edit3DView instance, and the panel shows the old
            // sprite until the new image loads.
            Sington<UIController>.Instance().GetView<Edit3DView>().StartCoroutine(DownloadGoodsInfoImg(
                detailInfo.ImgUrl, detailInfo.ImgPath, m_GoodImg));

            // The stored position becomes the panel's anchored position, so the offsets chosen in
            // AddGoodItem are in anchored UI units.
            m_GoodItemInfoPanel.GetComponent<RectTransform>().anchoredPosition = detailInfo.Position;

            m_GoodItemInfoPanel.SetActive(true);
            return true;
        }

        public bool ShowGoodItemTip(string guid, bool bShow)
        {
            if (!m_dicGoodItemTips.ContainsKey(guid))
            {
                return false;
            }

            if (m_dicGoodItemTips[guid] == null)
            {
                return false;
            }

            if (!bShow)
            {
                Sington<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemTipPanel.SetActive(false);
                return true;
            }

            Sington<UIHelper>.Instance().ShowGoodItemDetailView(true);
            RectTransform rectTrans = m_GoodItemTipPanel.GetComponent<RectTransform>();
            GoodTipModel tipResult = m_dicGoodItemTips[guid];
            rectTrans.anchoredPosition = tipResult.Position;
            // Width is at least 30: "Sofa" gives 4 × 12 = 48, while "ab" gives 24 and is raised to
            // 30.
            int strWidth = GetStringWidth(tipResult.Tip);
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, strWidth > 30 ? strWidth : 30);
            m_GoodTip.text = tipResult.Tip;

            m_GoodItemTipPanel.SetActive(true);
            return true;
        }

        /// <summary>
        /// Same flow as the guid-only overload, except the entry is read from the caller's model.
        /// </summary>
        public bool ShowGoodItemInfo(GoodItemDetailModel uiModel, string guid, bool bShow)
        {
            if (!uiModel.DicGoodsItemDetails.ContainsKey(guid))
            {
                return false;
            }

            if (uiModel.DicGoodsItemDetails[guid] == null)
            {
                return false;
            }

            if (!bShow)
            {
                Sington<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemInfoPanel.SetActive(false);
                return true;
            }

            Sington<UIHelper>.Instance().ShowGoodItemDetailView(true);
            GoodDetailModel detailInfo = uiModel.DicGoodsItemDetails[guid];
            m_GoodName.text = detailInfo.GoodName;
            m_GoodBrand.text = detailInfo.GoodBrand;
            m_GoodPrice.text = detailInfo.GoodPrice;
            Sington<UIController>.Instance().GetView<Edit3DView>().StartCoroutine(DownloadGoodsInfoImg(
                detailInfo.ImgUrl, detailInfo.ImgPath, m_GoodImg));

            m_GoodItemInfoPanel.GetComponent<RectTransform>().anchoredPosition = detailInfo.Position;

            m_GoodItemInfoPanel.SetActive(true);
            return true;
        }

        /// <summary>
        /// With isRight false, the panel is moved left by the computed text width. For example, x
        /// 140 and "Sofa" (48) give x 92.
        /// </summary>
        public bool ShowGoodItemTip(GoodItemDetailModel uiModel, string guid, bool bShow, bool isRight)
        {
            if (!uiModel.DicGoodsItemTips.ContainsKey(guid))
            {
                return false;
            }

            if (uiModel.DicGoodsItemTips[guid] == null)
            {
                return false;
            }

            if (!bShow)
            {
                Sington<UIHelper>.Instance().ShowGoodItemDetailView(false);
                m_GoodItemTipPanel.SetActive(false);
                return true;
            }

            Sington<UIHelper>.Instance().ShowGoodItemDetailView(true);
            RectTransform rectTrans = m_GoodItemTipPanel.GetComponent<RectTransform>();
            GoodTipModel tipResult = uiModel.DicGoodsItemTips[guid];

            int strWidth = GetStringWidth(tipResult.Tip);

            if (!isRight)
            {
                // The unclamped width is used for this shift, even when the size below is raised
                // to 30.
                rectTrans.anchoredPosition = new Vector3(tipResult.Position.x - strWidth, tipResult.Position.y);
            }
            else
            {
                rectTrans.anchoredPosition = tipResult.Position;
            }
            rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, strWidth > 30 ? strWidth : 30);
            m_GoodTip.text = tipResult.Tip;

            m_GoodItemTipPanel.SetActive(true);
            return true;
        }

        /// <summary>
        /// True if the guid has either a detail entry or a tip entry.
        /// </summary>
        public bool ContainItem(string guid)
        {
            return m_dicGoodItemDetails.ContainsKey(guid) || m_dicGoodItemTips.ContainsKey(guid);
        }

        public bool ContainItem(string guid, GoodItemDetailModel uiModel)
        {
            return uiModel.DicGoodsItemDetails.ContainsKey(guid) || uiModel.DicGoodsItemTips.ContainsKey(guid);
        }

        /// <summary>
        /// Approximates pixel width: characters above code 127 count 18 and all others count 12, so
        /// "A中" gives 30. A null title throws.
        /// </summary>
        private int GetStringWidth(string title)
        {
            int realValue = 0;
            for (int i = 0; i < title.Length; i++)
            {
                if (title[i] > 127)
                {
                    realValue += 18;
                }
                else
                {
                    realValue += 12;
                }
            }
            return realValue;
        }
    }

    /// <summary>
    /// Plain data holder; GoodPrice is a preformatted string shown as is.
    /// </summary>
    class GoodDetailModel
    {
        public Vector2 Position { get; set; }
        public string GoodName { get; set; }
        public string GoodBrand { get; set; }
        public string GoodPrice { get; set; }
        public string ImgUrl { get; set; }
        public string ImgPath { get; set; }
    }

    class GoodTipModel
    {
        public Vector2 Position { get; set; }
        public string Tip { get; set; }
    }
}
