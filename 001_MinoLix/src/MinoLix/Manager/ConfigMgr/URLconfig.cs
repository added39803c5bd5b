/*
 * Turns section and key entries of the URLConfig file into read-only properties, which are strings
 * except for the integer render server port. ConfigFileMgr is asked once per field inside
 * InitInfo, the sole writer of the fields. The getters only return their field and never touch the
 * configuration again, so a changed file shows up only after InitInfo runs again. The class has no
 * access modifier, so it is internal to its assembly.
 */
using UnityEngine;
using LitJson;

namespace MinoLix.Manager.ConfigMgr
{
    /// <summary>
    /// Singleton holder of the backend endpoint addresses, all read from the "URLConfig"
    /// configuration file. InitInfo runs when the singleton is first created, so every property
    /// is filled before any request code reads it.
    /// </summary>
    class URLconfig : Sington<URLconfig>
    {
        public URLconfig()
        {
            // Because the constructor fills the fields, the ConfigFileMgr singleton must already
            // be able to answer before URLconfig is first created.
            InitInfo();
        }

        /// <summary>
        /// 登录接口路径
        /// </summary>
        private string m_strLoginUrl;
        private string m_strTokenLoginUrl;
        private string m_strLoginOutUrl;
        private string m_strBluePrintListUrl;
        private string m_strBluePrintDetailsUrl;
        private string m_strBluePrintRemoveUrl;
        private string m_strHouseModelDetailsUrl;
        private string m_strHouseModelListsUrl;
        private string m_strResourceListUrl;
        private string m_strResourceInfoUrl;
        private string m_strCategoryListUrl;
        private string m_strCupboardToolCategoryListUrl;
        private string m_strNewCupboardCategoryListUrl;
        private string m_strUserInfoUrl;
        private string m_strImageNumUrl;
        private string m_strShareNumUrl;
        private string m_strUpload3DImageUrl;
        private string m_strUpload2DImageUrl;
        private string m_strUpload3DHouseUrl;
        private string m_strUpload2DHouseUrl;
        private string m_strRoomTypeUrl;
        private string m_strModify3DHouseUrl;
        private string m_strModify2DHouseUrl;
        private string m_strHouseModelSearchUrl;
        private string m_strRenderPicListUrl;
        private string m_strRenderPicDeleteUrl;
        private string m_strPanoramaPicListUrl;
        private string m_strPanoramaPicDeleteUrl;
        private string m_strPanoramaShowUrl;
        private string m_GetssourlUrl;
        private string m_PanoramaMgrUrl;
        private string m_strRenderServerUrl;
        /// <summary>
        /// Despite the str prefix this is an int, filled through the out argument of GetIntValue in
        /// InitInfo.
        /// </summary>
        private int m_strRenderServerPort;
        private string m_BackStageUrl;
        private string m_BluePrintOrderUrl;
        private string m_strResourcesInfoByIdUrl;
        private string m_UploadCupboardInfoUrl;
        private string m_UploadObjGroupInfoUrl;
        private string m_strCupboardBrandListUrl;
        private string m_strCupboardListUrl;
        private string m_DownloadCupboardInfoUrl;
        private string m_strHome2DGuidUrl;
        private string m_strHome3DGuidUrl;
        private string m_GoodsInfoDetailUrl;
        private string m_TileStyleListUrl;
        private string m_TileStyleDetailUrl;
        private string m_UploadTileStyle;
        private string m_MaterialListUrl;
        private string m_TileStyleBrandUrl;
        private string m_TileStyleStyleUrl;
        private string m_strServerTimeUrl;
        private string m_CheckVersionUrl;
        private string m_DownloadAPPUrl;
        private string m_strUserUpdateUrl;
        private string m_strUserUpdatePwdUrl;
        private string m_WebPageConfigUrl;
        private string m_RenderImageInfoUrl;
        private string m_RenderPanoramaImageInfoUrl;
        private string m_strUserLoginOutUrl;
        private string m_AddressPidInfoUrl;
        private string m_BugReportUploadUrl;
        private string m_strGoodsListUrl;
        private string m_normalTaskPostUrl;
        private string m_cube360TaskPostUrl;
        private string m_RenderingTaskUrl;
        private string m_RenderNormalImageTaskFailedUrl;
        private string m_RenderPanoramaTaskFailedUrl;
        private string m_MapIdUrl;
        private string m_HSLightsGroupAddUrl;
        
        /// <summary>
        /// All four scene task entries below are read from the Render section.
        /// </summary>
        private string m_maxSceneTaskPostUrl;
        private string m_maxSceneTaskDeleteUrl;
        private string m_maxSceneTaskFailedUrl;
        private string m_maxSceneInfoUrl;

        /// <summary>
        /// Public and repeatable: calling it again re-reads every entry and overwrites all fields.
        /// The order of lookups does not matter, since each field is set from its own section and
        /// key and none depends on another.
        /// </summary>
        public void InitInfo()
        {
            // Login section: password login, token login, logout and server time addresses.
            m_strLoginUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Login", "LoginUrl");
            m_strTokenLoginUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Login", "TokenLoginUrl");
            m_strLoginOutUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Login", "LoginOutUrl");
            this.m_strServerTimeUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Login", "ServerTimeUrl");
            // User section, including UserLoginOutUrl, which is a separate entry from the Login
            // section's LoginOutUrl.
            m_strUserInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserInfo");
            m_strImageNumUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "ImageNumUrl");
            m_strShareNumUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "ShareNumUrl");
            this.m_GetssourlUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "Getssourl");
            this.m_BackStageUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "BackStageRootUrl");
            this.m_strUserUpdateUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserUpdateUrl");
            this.m_strUserUpdatePwdUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserUpdatePwdUrl");
            this.m_strUserLoginOutUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "User", "UserLoginOutUrl");

            // MyBluePrint section. Its DetailsInfo key shares a name with the HouseModel section's
            // key, but the two are looked up separately.
            m_strBluePrintListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "BluePrintList");
            m_strBluePrintDetailsUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "DetailsInfo");
            m_strBluePrintRemoveUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "BluePrintRemove");
            m_strUpload3DImageUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "Upload3DImage");
            m_strUpload3DHouseUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "Upload3DHouse");
            m_strModify3DHouseUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "Modify3DHouse");
            m_BluePrintOrderUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MyBluePrint", "BluePrintOrder");

            // HouseModel section; the list address comes from the MyList key.
            m_strHouseModelDetailsUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "DetailsInfo");
            m_strHouseModelListsUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "MyList");
            m_strUpload2DImageUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Upload2DImage");
            m_strRoomTypeUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "RoomTypeUrl");
            m_strUpload2DHouseUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Upload2DHouse");
            m_strModify2DHouseUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Modify2DHouse");
            m_strHouseModelSearchUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "SearchList");
            m_strHome2DGuidUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Home2DGuidUrl");
            m_strHome3DGuidUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HouseModel", "Home3DGuidUrl");

            // First part of the Resources section; the cupboard entries of the same section are
            // read further down.
            m_strResourceInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "ResourceDetails");
            m_strCategoryListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "CategoryList");
            m_strResourceListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "ResourceList");
            this.m_strGoodsListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "GoodsListUrl");

            // Render section: picture and panorama lists, deletes, task posts, and the scene task
            // addresses.
            m_strRenderPicListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderPicList");
            m_strRenderPicDeleteUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderPicDelete");
            m_strRenderServerUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderServerUrl");
            this.m_RenderImageInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderNormalImageInfoUrl");
            this.m_RenderPanoramaImageInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderPanoramaImageInfoUrl");
            m_strPanoramaPicListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "PanoramaPicList");
            m_strPanoramaPicDeleteUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "PanoramaPicDelete");
            m_strPanoramaShowUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "PanoramaShowUrl");
            m_PanoramaMgrUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "PanoramaMgrUrl");
            this.m_normalTaskPostUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "NormalPostUrl");
            this.m_cube360TaskPostUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "Cube360PostUrl");
            this.m_maxSceneTaskPostUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "MaxScenePostUrl");
            this.m_maxSceneTaskDeleteUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "MaxSceneDelete");
            this.m_maxSceneTaskFailedUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "MaxSceneTaskFailedUrl");
            this.m_maxSceneInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "MaxSceneInfoUrl");
            

            // The port is the only integer entry; GetIntValue writes it through an out argument
            // instead of returning it.
            Sington<ConfigFileMgr>.Instance().GetIntValue("URLConfig", "Render", "RenderServerPort", out m_strRenderServerPort);
            this.m_RenderingTaskUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderingTaskUrl");
            this.m_RenderNormalImageTaskFailedUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderNormalImageTaskFailedUrl");
            this.m_RenderPanoramaTaskFailedUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Render", "RenderPanoramaTaskFailedUrl");

            // The remaining Resources entries, then the Group, ObjGroup, GoodsInfo and FloorTool
            // sections.
            m_strCupboardToolCategoryListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "CupboardToolCategoryList");
            m_strNewCupboardCategoryListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "NewCupboardCategoryList");
            m_strCupboardBrandListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "CupboardBrand");
            m_strCupboardListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "CupboardList");
            m_strResourcesInfoByIdUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Resources", "ResourcesInfoById");
            m_UploadCupboardInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Group", "UploadCupboardInfo");
            m_DownloadCupboardInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Group", "DownloadCupboardInfo");
            m_UploadObjGroupInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "ObjGroup", "UploadObjGroupInfo");
            this.m_GoodsInfoDetailUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "GoodsInfo", "GoodsInfoDetail");
            m_TileStyleDetailUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "TileStyleDetailUrl");
            m_TileStyleListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "TileStyleListUrl");
            m_UploadTileStyle = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "UploadTileStyle");
            m_MaterialListUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "MaterialListUrl");
            m_TileStyleBrandUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "TileStyleBrandUrl");
            m_TileStyleStyleUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "FloorTool", "TileStyleStyleUrl");

            m_CheckVersionUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "VersionInfo", "CheckVersionUrl");
            m_DownloadAPPUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "VersionInfo", "DownloadAPPUrl");

            // The last entries each come from their own small section: WebPage, Address,
            // BugReportUpload, MapId and HSLightGroup.
            m_WebPageConfigUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "WebPage", "WebPageConfigUrl");
            m_AddressPidInfoUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "Address", "AddressPidInfoUrl");
            m_BugReportUploadUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "BugReportUpload", "BugReportUploadUrl");
            this.m_MapIdUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "MapId", "MapIdUrl");
            this.m_HSLightsGroupAddUrl = Sington<ConfigFileMgr>.Instance().GetValue("URLConfig", "HSLightGroup", "AddLightsGroupUrl");
        }
        /// <summary>
        /// Value of the GoodsListUrl key in the Resources section, as read by InitInfo.
        /// </summary>
        public string GoodsListUrl
        {
            get
            {
                return this.m_strGoodsListUrl;
            }
        }
        /// <summary>
        /// From the User section's UserLoginOutUrl key; LoginOutUrl further down is a different
        /// entry from the Login section.
        /// </summary>
        public string UserLoginOutUrl
        {
            get
            {
                return this.m_strUserLoginOutUrl;
            }
        }
        /// <summary>
        /// From the User section, key UserUpdatePwdUrl.
        /// </summary>
        public string UserUpdatePwdUrl
        {
            get
            {
                return this.m_strUserUpdatePwdUrl;
            }
        }
        /// <summary>
        /// From the User section, key UserUpdateUrl.
        /// </summary>
        public string UserUpdateUrl
        {
            get
            {
                return this.m_strUserUpdateUrl;
            }
        }
        /// <summary>
        /// Read from the Login section rather than a section of its own, under the key
        /// ServerTimeUrl.
        /// </summary>
        public string ServerTimeUrl
        {
            get
            {
                return this.m_strServerTimeUrl;
            }
        }
        /// <summary>
        /// HouseModel section, key Home2DGuidUrl; paired with Home3DGuidUrl from the same section.
        /// </summary>
        public string Home2DGuidUrl
        {
            get
            {
                return this.m_strHome2DGuidUrl;
            }
        }
        /// <summary>
        /// HouseModel section, key Home3DGuidUrl.
        /// </summary>
        public string Home3DGuidUrl
        {
            get
            {
                return this.m_strHome3DGuidUrl;
            }
        }
        /// <summary>
        /// The only entry of the BugReportUpload section.
        /// </summary>
        public string BugReportUploadUrl
        {
            get
            {
                return this.m_BugReportUploadUrl;
            }
        }
        /// <summary>
        /// MyBluePrint section, key BluePrintOrder.
        /// </summary>
        public string BluePrintOrderUrl
        {
            get
            {
                return this.m_BluePrintOrderUrl;
            }
        }
        /// <summary>
        /// The only entry of the Address section, key AddressPidInfoUrl.
        /// </summary>
        public string AddressPidInfoUrl
        {
            get
            {
                return this.m_AddressPidInfoUrl;
            }
        }
        /// <summary>
        /// Reads the User section's BackStageRootUrl key, whose name differs from this property's.
        /// </summary>
        public string BackStageUrl
        {
            get
            {
                return this.m_BackStageUrl;
            }
        }
        /// <summary>
        /// Resources section, key ResourcesInfoById; InitInfo reads it alongside the cupboard
        /// entries.
        /// </summary>
        public string ResourcesInfoByIdUrl
        {
            get
            {
                return this.m_strResourcesInfoByIdUrl;
            }
        }
        /// <summary>
        /// Render section, key NormalPostUrl.
        /// </summary>
        public string NormalTaskPostUrl
        {
            get
            {
                return this.m_normalTaskPostUrl;
            }
        }
        /// <summary>
        /// Render section, key Cube360PostUrl.
        /// </summary>
        public string Cube360TaskPostUrl
        {
            get
            {
                return this.m_cube360TaskPostUrl;
            }
        }
        /// <summary>
        /// Render section, key MaxScenePostUrl.
        /// </summary>
        public string MaxSceneTaskPostUrl
        {
            get
            {
                return this.m_maxSceneTaskPostUrl;
            }
        }
        /// <summary>
        /// Render section, key MaxSceneDelete.
        /// </summary>
        public string MaxSceneTaskDeleteUrl
        {
            get
            {
                return this.m_maxSceneTaskDeleteUrl;
            }
        }
        /// <summary>
        /// VersionInfo section, key CheckVersionUrl.
        /// </summary>
        public string CheckVersionUrl
        {
            get
            {
                return this.m_CheckVersionUrl;
            }
        }
        public string WebPageConfigUrl
        {
            get
            {
                // Every read writes the address to the Unity log before returning it.
                Debug.Log(m_WebPageConfigUrl);
                return this.m_WebPageConfigUrl;
            }
        }
        /// <summary>
        /// VersionInfo section, key DownloadAPPUrl.
        /// </summary>
        public string DownloadAPPUrl
        {
            get
            {
                return this.m_DownloadAPPUrl;
            }
        }
        /// <summary>
        /// Login section, key LoginOutUrl; distinct from UserLoginOutUrl, which comes from the User
        /// section.
        /// </summary>
        public string LoginOutUrl
        {
            get
            {
                return this.m_strLoginOutUrl;
            }
        }
        /// <summary>
        /// Integer from the Render section's RenderServerPort key, filled by GetIntValue; it goes
        /// with RenderServerUrl.
        /// </summary>
        public int RenderServerPort
        {
            get
            {
                return this.m_strRenderServerPort;
            }
        }

        /// <summary>
        /// Render section, key RenderServerUrl; the port is kept apart in RenderServerPort.
        /// </summary>
        public string RenderServerUrl
        {
            get
            {
                return this.m_strRenderServerUrl;
            }
        }

        /// <summary>
        /// Render section, key PanoramaMgrUrl.
        /// </summary>
        public string PanoramaMgrUrl
        {
            get
            {
                return this.m_PanoramaMgrUrl;
            }
        }

        /// <summary>
        /// User section, key Getssourl.
        /// </summary>
        public string GetssourlUrl
        {
            get
            {
                return this.m_GetssourlUrl;
            }
        }
        /// <summary>
        /// Render section, key RenderPicDelete.
        /// </summary>
        public string RenderPicDeleteUrl
        {
            get
            {
                return this.m_strRenderPicDeleteUrl;
            }
        }

        /// <summary>
        /// Backed by m_RenderImageInfoUrl, which InitInfo reads from the Render section's
        /// RenderNormalImageInfoUrl key.
        /// </summary>
        public string RenderNormalImageInfoUrl
        {
            get
            {
                return this.m_RenderImageInfoUrl;
            }
        }
        /// <summary>
        /// Render section, key RenderPanoramaImageInfoUrl.
        /// </summary>
        public string RenderPanoramaImageInfoUrl
        {
            get
            {
                return this.m_RenderPanoramaImageInfoUrl;
            }
        }

        /// <summary>
        /// Render section, key RenderingTaskUrl.
        /// </summary>
        public string RenderingTaskUrl
        {
            get
            {
                return this.m_RenderingTaskUrl;
            }
        }
        /// <summary>
        /// Render section, key RenderNormalImageTaskFailedUrl.
        /// </summary>
        public string RenderNormalImageTaskFailedUrl
        {
            get
            {
                return this.m_RenderNormalImageTaskFailedUrl;
            }
        }
        /// <summary>
        /// Render section, key RenderPanoramaTaskFailedUrl.
        /// </summary>
        public string RenderPanoramaTaskFailedUrl
        {
            get
            {
                return this.m_RenderPanoramaTaskFailedUrl;
            }
        }
        /// <summary>
        /// Render section, key MaxSceneTaskFailedUrl.
        /// </summary>
        public string MaxSceneTaskFailedUrl
        {
            get
            {
                return this.m_maxSceneTaskFailedUrl;
            }
        }

        /// <summary>
        /// Render section, key MaxSceneInfoUrl; the last of the four scene task entries.
        /// </summary>
        public string MaxSceneInfoUrl
        {
            get
            {
                return this.m_maxSceneInfoUrl;
            }
        }
        /// <summary>
        /// 获取创建渲染图列表的URL信息
        /// </summary>
        public string RenderPicListUrl
        {
            // Render section, key RenderPicList.
            get
            {
                return this.m_strRenderPicListUrl;
            }
        }
        /// <summary>
        /// 获取创建全景图片列表的URL信息
        /// </summary>
        public string PanoramaPicListUrl
        {
            // Render section, key PanoramaPicList.
            get
            {
                return this.m_strPanoramaPicListUrl;
            }
        }
        /// <summary>
        /// 获取全景图片删除的URL信息
        /// </summary> 
        public string PanoramaPicDeleteUrl
        {
            // Render section, key PanoramaPicDelete.
            get
            {
                return this.m_strPanoramaPicDeleteUrl;
            }
        }
        /// <summary>
        /// 获取全景图片在线浏览的URL信息
        /// </summary>
        public string PanoramaShowUrl
        {
            // Render section, key PanoramaShowUrl.
            get
            {
                return this.m_strPanoramaShowUrl;
            }
        }
        /// <summary>
        /// 获取素材信息URL
        /// </summary>
        public string ResourceInfoUrl
        {
            // Resources section, key ResourceDetails, whose name differs from this property's.
            get
            {
                return this.m_strResourceInfoUrl;
            }
        }
        /// <summary>
        /// HouseModel section, key Modify2DHouse.
        /// </summary>
        public string Modify2DHouseUrl
        {
            get
            {
                return this.m_strModify2DHouseUrl;
            }
        }
        /// <summary>
        /// Read from the MyBluePrint section, key Modify3DHouse, while its 2D counterpart sits
        /// under HouseModel.
        /// </summary>
        public string Modify3DHouseUrl
        {
            get
            {
                return this.m_strModify3DHouseUrl;
            }
        }
        /// <summary>
        /// 获取上传2D户型图URL
        /// </summary>
        public string Upload2DHouseUrl
        {
            // HouseModel section, key Upload2DHouse.
            get
            {
                return this.m_strUpload2DHouseUrl;
            }
        }
        /// <summary>
        /// 获取3D户型图URL
        /// </summary>
        public string Upload3DHouseUrl
        {
            // MyBluePrint section, key Upload3DHouse.
            get
            {
                return this.m_strUpload3DHouseUrl;
            }
        }
        /// <summary>
        /// 获取户型2D图片URL
        /// </summary>
        public string Upload2DImageUrl
        {
            // HouseModel section, key Upload2DImage.
            get
            {
                return this.m_strUpload2DImageUrl;
            }
        }
        /// <summary>
        /// 获取户型图3D图片URL
        /// </summary>
        public string Upload3DImageUrl
        {
            // MyBluePrint section, key Upload3DImage. The 3D upload entries sit under MyBluePrint
            // and the 2D ones under HouseModel.
            get
            {
                return this.m_strUpload3DImageUrl;
            }
        }
        /// <summary>
        /// 获取户型类型列表URL
        /// </summary>
        public string RoomTypeUrl
        {
            // HouseModel section, key RoomTypeUrl.
            get
            {
                return this.m_strRoomTypeUrl;
            }
        }
        /// <summary>
        /// 获取用户信息URL
        /// </summary>
        public string UserInfoUrl
        {
            // User section, key UserInfo.
            get
            {
                return this.m_strUserInfoUrl;
            }
        }
        /// <summary>
        /// 户型图分享数目URL
        /// </summary>
        public string ShareNumUrl
        {
            // User section, key ShareNumUrl.
            get
            {
                return this.m_strShareNumUrl;
            }
        }
        /// <summary>
        /// 户型图图片数目URL
        /// </summary>
        public string ImageNumUrl
        {
            // User section, key ImageNumUrl.
            get
            {
                return this.m_strImageNumUrl;
            }
        }
        /// <summary>
        /// 获取素材目录信息
        /// </summary>
        public string CategoryListUrl
        {
            // Resources section, key CategoryList.
            get
            {
                return this.m_strCategoryListUrl;
            }
        }
        /// <summary>
        /// Resources section, key CupboardToolCategoryList.
        /// </summary>
        public string CupboardToolCategoryListUrl
        {
            get
            {
                return this.m_strCupboardToolCategoryListUrl;
            }
        }
        /// <summary>
        /// Resources section, key NewCupboardCategoryList.
        /// </summary>
        public string NewCupboardCategoryListUrl
        {
            get
            {
                return this.m_strNewCupboardCategoryListUrl;
            }
        }
        /// <summary>
        /// Resources section, key CupboardBrand, whose name differs from this property's.
        /// </summary>
        public string CupboardBrandListUrl
        {
            get
            {
                return this.m_strCupboardBrandListUrl;
            }
        }
        /// <summary>
        /// 获取素材文件列表信息
        /// </summary>
        public string ResourceListUrl
        {
            // Resources section, key ResourceList.
            get
            {
                return this.m_strResourceListUrl;
            }
        }
        /// <summary>
        /// 获取登录请求的URL地址
        /// </summary>
        public string LoginUrl
        {
            // Login section, key LoginUrl.
            get
            {
                return m_strLoginUrl;
            }
        }
        /// <summary>
        /// 获取token登录请求的URL地址
        /// </summary>
        public string TokenLoginUrl
        {
            // Login section, key TokenLoginUrl.
            get
            {
                return this.m_strTokenLoginUrl;
            }
        }
        /// <summary>
        /// 获取户型列表请求的URL地址
        /// </summary>
        public string HouseModelListsUrl
        {
            // HouseModel section, key MyList.
            get
            {
                return m_strHouseModelListsUrl;
            }
        }
        /// <summary>
        /// 获取户型搜索请求的URL地址
        /// </summary>
        public string HouseModelSearchUrl
        {
            // HouseModel section, key SearchList.
            get
            {
                return m_strHouseModelSearchUrl;
            }
        }
        /// <summary>
        /// 获取报价单列表请求的URL地址
        /// </summary>
        public string BluePrintListUrl
        {
            // MyBluePrint section, key BluePrintList.
            get
            {
                return m_strBluePrintListUrl;
            }
        }
        /// <summary>
        /// 获取报价单详情请求的URL地址
        /// </summary>
        public string BluePrintDetailsUrl
        {
            // MyBluePrint section, key DetailsInfo.
            get
            {
                return m_strBluePrintDetailsUrl;
            }
        }
        /// <summary>
        /// 获取报价单删除请求的URL地址    
        /// </summary>
        public string BluePrintRemoveUrl
        {
            // MyBluePrint section, key BluePrintRemove.
            get
            {
                return m_strBluePrintRemoveUrl;
            }
        }
        /// <summary>
        /// 获取户型详情请求的URL地址
        /// </summary>
        public string HouseModelDetailsUrl
        {
            // HouseModel section, key DetailsInfo; the same key name as BluePrintDetailsUrl, but
            // in a different section.
            get
            {
                return m_strHouseModelDetailsUrl;
            }
        }
        /// <summary>
        /// Group section, key UploadCupboardInfo.
        /// </summary>
        public string UploadCupboardInfoUrl
        {
            get
            {
                return m_UploadCupboardInfoUrl;
            }
        }
        /// <summary>
        /// Comes from the ObjGroup section, not the Group section used by the two cupboard info
        /// entries.
        /// </summary>
        public string UploadObjGroupInfoUrl
        {
            get
            {
                return m_UploadObjGroupInfoUrl;
            }
        }
        /// <summary>
        /// Group section, key DownloadCupboardInfo.
        /// </summary>
        public string DownloadCupboardInfoUrl
        {
            get
            {
                return m_DownloadCupboardInfoUrl;
            }
        }
        /// <summary>
        /// Resources section, key CupboardList.
        /// </summary>
        public string CupboardListUrl
        {
            get
            {
                return this.m_strCupboardListUrl;
            }
        }
        /// <summary>
        /// The only entry of the GoodsInfo section, key GoodsInfoDetail.
        /// </summary>
        public string GoodsInfoDetailUrl
        {
            get
            {
                return this.m_GoodsInfoDetailUrl;
            }
        }

        /// <summary>
        /// FloorTool section, key TileStyleListUrl.
        /// </summary>
        public string TileStyleListUrl
        {
            get
            {
                return m_TileStyleListUrl;
            }
        }
        /// <summary>
        /// FloorTool section, key TileStyleDetailUrl.
        /// </summary>
        public string TileStyleDetailUrl
        {
            get
            {
                return m_TileStyleDetailUrl;
            }
        }
        /// <summary>
        /// FloorTool section, key UploadTileStyle.
        /// </summary>
        public string UploadTileStyle
        {
            get
            {
                return m_UploadTileStyle;
            }
        }

        /// <summary>
        /// FloorTool section, key MaterialListUrl.
        /// </summary>
        public string MaterialListUrl
        {
            get
            {
                return m_MaterialListUrl;
            }
        }
        /// <summary>
        /// FloorTool section, key TileStyleBrandUrl.
        /// </summary>
        public string TileStyleBrandUrl
        {
            get
            {
                return m_TileStyleBrandUrl;
            }
        }
        /// <summary>
        /// FloorTool section, key TileStyleStyleUrl.
        /// </summary>
        public string TileStyleStyleUrl
        {
            get
            {
                return m_TileStyleStyleUrl;
            }
        }
        /// <summary>
        /// The only entry of the MapId section, key MapIdUrl.
        /// </summary>
        public string MapIdUrl
        {
            get
            {
                return this.m_MapIdUrl;
            }
        }
        /// <summary>
        /// The only entry of the HSLightGroup section, key AddLightsGroupUrl, whose name differs
        /// from this property's.
        /// </summary>
        public string HSLightsGroupAddUrl
        {
            get
            {
                return this.m_HSLightsGroupAddUrl;
            }
        }
    }
}
