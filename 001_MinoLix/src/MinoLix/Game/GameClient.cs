/*
 * Saves, uploads and loads house designs as packed archives, and renders camera screenshots for
 * them. A local save writes the house XML and tile data packs into the cache directory, packs them
 * with the screenshot into one file and deletes the loose files. An upload runs in stages: it
 * sends the screenshot, then the dispatcher calls PostImageUploaded. That starts a coroutine which
 * settles the file guid, packs the XML and tiles with the returned URLs as links, and starts the
 * house upload, whose result arrives in PostHouseUploaded. Loading unpacks into the cache
 * directory, loads tiles and XML, then downloads background images named by the archive's links.
 * Outcomes reach the caller through its CommonListener, whose IsSuccess is cleared on failure.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BooleanRT;
using MinoLix.AutoSaveMgr;
using MinoLix.CameraMgr;
using MinoLix.Edit3D;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;
using MinoLix.Impl;
using MinoLix.Manager;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Net;
using MinoLix.TileSpace;
using MinoLix.Tool;
using MinoLix.UIMgr;

namespace MinoLix.Game
{
    /// <summary>
    /// The class holds no instance fields. Its coroutines share state only through the House,
    /// TileDataManager and UserHelper singletons and the files in the cache directory.
    /// </summary>
    public class GameClient : Sington<GameClient>
    {
        /// <summary>
        /// Save, upload and load all resolve this same name against the cache directory, so they
        /// all read and write one XML path.
        /// </summary>
        private const string HOUSE_FILENAME = "House.xml";
        private const string SCREENSHOT_FILENAME = "ScreenShot.jpg";
        /// <summary>
        /// The SavingOptions capture renders at 1000x850 and point-scales to this size. Both sizes
        /// are 20:17, so the image keeps its proportions.
        /// </summary>
        private const int SCREENSHOT_WIDTH = 400;
        private const int SCREENSHOT_HEIGHT = 340;

        public int GetScreenShotWidth()
        {
            return SCREENSHOT_WIDTH;
        }

        public int GetScreenShotHeight()
        {
            return SCREENSHOT_HEIGHT;
        }

        public static string GetScreenshotName()
        {
            // The screenshot lives in the same cache directory as the house XML and tile packs.
            return Path.Combine(Sington<UserHelper>.Instance().GetCacheDirectory(), SCREENSHOT_FILENAME);
        }

        #region Save game and pack files

        /// <summary>
        /// Save game and save files after everything is ready.
        /// </summary>
        /// <param name="strPath">Game file path</param>
        /// <param name="strScreenShot">Game screenshot file path</param>
        /// <returns>Not important</returns>
        public IEnumerator SaveGamePure(string strPath, string strScreenShot, SimpleListener cbPreSave = null, CommonListener cbPostSave = null)
        {
            if (null != cbPreSave)
                cbPreSave.Fire();
            
            // A stale XML is removed first, so the later File.Exists check only sees a file
            // written by this call.
            string strHouseFile = Path.Combine(Sington<UserHelper>.Instance().GetCacheDirectory(), HOUSE_FILENAME);
            if (File.Exists(strHouseFile))
                EmFile.Delete(strHouseFile);

            // Two copies are taken. One gets the requested house type and is written out; the
            // other puts the live house back afterwards. The save therefore changes the file but
            // not the in-memory house info.
            HouseInfo oldHouseInfo = Sington<House>.Instance().GetHouseInfoCopy();
            HouseInfo houseInfo = Sington<House>.Instance().GetHouseInfoCopy();
            // SavingOptions can only come from the post-save listener's user data. Without it, the
            // current house type is kept.
            SavingOptions option = cbPostSave != null ? cbPostSave.GetUserData() as SavingOptions : null;
            if (option != null)
                houseInfo.m_eHouseType = option.eHouseType;

            Sington<House>.Instance().SetHouseInfo(houseInfo, false);

            // If SaveXml fails the house info is restored to oldHouseInfo, and the listener is
            // fired as unsuccessful.
            if (!Sington<House>.Instance().SaveXml(strHouseFile))
            {
                Sington<House>.Instance().SetHouseInfo(oldHouseInfo, false);
                if (null != cbPostSave)
                {
                    cbPostSave.IsSuccess = false;
                    cbPostSave.Fire();
                }
                yield break;
            }
            // The old info is restored on success as well, so the chosen house type exists only in
            // the saved XML.
            Sington<House>.Instance().SetHouseInfo(oldHouseInfo, false);

            // Only files that exist are packed. A missing screenshot is left out of the archive
            // instead of failing the save.
            List<string> Files = new List<string>();
            if (File.Exists(strHouseFile))
            {
                Files.Add(strHouseFile);
            }
            if (File.Exists(strScreenShot))
            {
                Files.Add(strScreenShot);
            }

            // Tile packs are written based on the house file path. The returned path is packed
            // only if a file was actually produced.
            string strTilePackFile = Sington<TileDataManager>.Instance().SaveTileDataPacks(strHouseFile);
            if (File.Exists(strTilePackFile))
            {
                Files.Add(strTilePackFile);
            }

            // A local save stores no links, unlike an upload, which records the image URLs.
            if (!HPackCompress.PackFiles(strPath, Files, new List<LinkInfo>()))
            {
                if (null != cbPostSave)
                {
                    cbPostSave.IsSuccess = false;
                    cbPostSave.Fire();
                }
                Debug.LogWarning("[PostImageUploaded] pack files failed.");
                yield break;
            }

            // Loose files, including the caller's screenshot, are deleted only after packing
            // succeeds. On failure they stay in place.
            for (int i = 0; i < Files.Count; i++)
            {
                EmFile.Delete(Files[i]);
            }

            if (null != cbPostSave)
            {
                cbPostSave.Fire();
            }

            Sington<UIHelper>.Instance().LogMessage("保存成功！", MessageColor.Black);
            // Unity treats a yielded non-instruction value as "resume next frame"; the value 1
            // itself carries no meaning.
            yield return 1;
        }

        /// <summary>
        /// Save game and upload files to know sever urls.
        /// </summary>
        /// <param name="strPath">The save file path.</param>
        /// <param name="strScreenShot">The screenshot file path.</param>
        /// <param name="cbPreSave">Routine when start saving</param>
        /// <param name="cbPostSave">Routine when finish saving</param>
        /// <returns>Not important</returns>
        public IEnumerator UploadGame(string strPath, string strScreenShot, SimpleListener cbPreSave = null, CommonListener cbPostSave = null)
        {
            if (null != cbPreSave)
                cbPreSave.Fire();
            
            // This clears the same cache XML that WaitForPostImageUploaded later writes through
            // uploadEvent.HousePath.
            string strHouseFile = Path.Combine(Sington<UserHelper>.Instance().GetCacheDirectory(), HOUSE_FILENAME);
            if (File.Exists(strHouseFile))
                EmFile.Delete(strHouseFile);

            SavingOptions option = cbPostSave != null ? cbPostSave.GetUserData() as SavingOptions : null;

            // The 2D image URL is the default. Only SavingOptions with an explicit 3D house type
            // switch to the 3D URL, so a call without options takes the 2D route.
            string uploadUrl = Sington<URLconfig>.Instance().Upload2DImageUrl;
            if (null != option && HouseType.e_3DType == option.eHouseType)
            {
                // The event carries the archive path, screenshot, XML path and listener across the
                // asynchronous upload. Registering it routes completion to PostImageUploaded.
                UploadImgFileEvent e1 = new UploadImgFileEvent(strPath, strScreenShot, strHouseFile, cbPostSave);
                Sington<EventDispatcher>.Instance().RegistEventListener(e1, PostImageUploaded);

                uploadUrl = Sington<URLconfig>.Instance().Upload3DImageUrl;
                // For 3D the third uploader argument is an empty string, where the 2D branch
                // passes the current floor's background image path.
                ThreadHelper.CreateUploader<UploadImageFile>(uploadUrl, strScreenShot, "", e1);
            }
            else
            {
                UploadImgFileEvent e1 = new UploadImgFileEvent(strPath, strScreenShot, strHouseFile, cbPostSave);
                Sington<EventDispatcher>.Instance().RegistEventListener(e1, PostImageUploaded);
                ThreadHelper.CreateUploader<UploadImageFile>(uploadUrl, strScreenShot,
                                                           Sington<House>.Instance().GetCurrentFloor().GetBackgroundImgPath(), e1);
            }


            // This returns as soon as the upload is started. The rest of the save runs later from
            // PostImageUploaded, so a caller waiting on this coroutine does not wait for the save
            // to finish.
            yield return 0;
        }

        /// <summary>
        /// A dispatcher callback cannot yield. It hands the work to a coroutine on the
        /// SystemManager component so the follow-up can wait on network operations.
        /// </summary>
        void PostImageUploaded(EventBase eb)
        {
            SingtonWithComponent<SystemManager>.Instance().StartCoroutine(EnumPostImageUploaded(eb));
        }
        

        /// <summary>
        /// Unity's coroutine runner steps into a yielded IEnumerator, so this waits for the whole
        /// nested routine.
        /// </summary>
        IEnumerator EnumPostImageUploaded(EventBase eb)
        {
            yield return WaitForPostImageUploaded(eb);

        }

        /// <summary>
        /// Runs after the screenshot upload finishes. Every failure path marks the listener
        /// unsuccessful, fires it and resets OpenOrder.
        /// </summary>
        IEnumerator WaitForPostImageUploaded(EventBase eb)
        {
            // Receiving any other event type here is a wiring error and throws.
            UploadImgFileEvent uploadEvent = eb as UploadImgFileEvent;
            if (null == uploadEvent)
            {
                throw new InvalidOperationException("[PostImageUploaded] you need to set an UploadImgFileEvent instance.");
            }

            if (!uploadEvent.Success)
            {
                if (uploadEvent.SaveLoadListener != null)
                {
                    uploadEvent.SaveLoadListener.IsSuccess = false;
                    uploadEvent.SaveLoadListener.Fire();
                }
                Sington<UIHelper>.Instance().LogMessage("上传存档截图失败，请重试 ！" + uploadEvent.ErrorMessage, MessageColor.Black);
                Debug.LogWarning("[PostImageUploaded] upload image failed: " + uploadEvent.ErrorMessage);
				Sington<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;
                yield break;
            }
			
            // The uploaded image path is handed to the auto-save manager before any later step can
            // fail.
            Sington<AutoSaveManager>.Instance().SaveScreenShot(uploadEvent.ImagePath);
			
            // As in SaveGamePure, one copy gets the requested type and one keeps the original.
            // Here, though, the modified copy is committed (true) and oldInfo serves as the
            // rollback.
            HouseInfo oldInfo = Sington<House>.Instance().GetHouseInfoCopy();
            HouseInfo houseInfo = Sington<House>.Instance().GetHouseInfoCopy();
            if (uploadEvent.SaveLoadListener != null)
            {
                SavingOptions option = uploadEvent.SaveLoadListener.GetUserData() as SavingOptions;
                if (null != option)
                    houseInfo.m_eHouseType = option.eHouseType;
            }

            // A house that is not new keeps its guid. A new house reuses the guid of the house or
            // plan it was created from, when one exists for its current type. Otherwise a fresh
            // guid is requested from the server for the type from SavingOptions. Example: a new 2D
            // house with m_strInitHouseGuid set is saved under that guid with no server call.
            string strFileGuid = oldInfo.m_strFileGuid;
            if (oldInfo.IsNew())
            {
                if (oldInfo.m_eHouseType == HouseType.e_2DType && !string.IsNullOrEmpty(oldInfo.m_strInitHouseGuid))
                {
                    strFileGuid = oldInfo.m_strInitHouseGuid;

                }
                else if (oldInfo.m_eHouseType == HouseType.e_3DType && !string.IsNullOrEmpty(oldInfo.m_strInitPlanGuid))
                {
                    strFileGuid = oldInfo.m_strInitPlanGuid;
                }
                else
                {
                    GuidGetter getter = GuidGetter.CreateGuidAsync(houseInfo.m_eHouseType);
                    // The coroutine suspends here until the asynchronous guid request completes.
                    yield return new AsyncNetOp(getter);
                    strFileGuid = getter.GetServerGuid();
                    // Without a server guid the save stops before any house info has been changed,
                    // so no rollback is needed.
                    if (string.IsNullOrEmpty(strFileGuid))
                    {
                        if (uploadEvent.SaveLoadListener != null)
                        {
                            uploadEvent.SaveLoadListener.IsSuccess = false;
                            uploadEvent.SaveLoadListener.Fire();
                        }
                        Sington<UIHelper>.Instance().LogMessage("无法获取服务器资源，请重试 ！" + uploadEvent.ErrorMessage, MessageColor.Black);
                        Debug.LogWarning("[PostImageUploaded] Can not get server guid.");
						Sington<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;
                        yield break;
                    }
                }
            }
            houseInfo.m_strFileGuid = strFileGuid;
            // The house info is committed with the new guid before packing. A pack failure
            // restores oldInfo, and so does a failed SaveXml.
            Sington<House>.Instance().SetHouseInfo(houseInfo, true);
            if (!Sington<House>.Instance().SaveXml(uploadEvent.HousePath))
            {
                Sington<House>.Instance().SetHouseInfo(oldInfo, true);
                if (uploadEvent.SaveLoadListener != null)
                {
                    uploadEvent.SaveLoadListener.IsSuccess = false;
                    uploadEvent.SaveLoadListener.Fire();
                }
                Debug.LogWarning("[PostImageUploaded] save house xml failed.");
                Sington<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;
                yield break;
            }

            // Tile packs are written based on the XML path, mirroring SaveGamePure.
            string strTilePackFile = Sington<TileDataManager>.Instance().SaveTileDataPacks(uploadEvent.HousePath);

            List<string> Files = new List<string>();
            if (File.Exists(uploadEvent.HousePath))
            {
                Files.Add(uploadEvent.HousePath);
            }
            if (File.Exists(strTilePackFile))
            {
                Files.Add(strTilePackFile);
            }

            // Each URL returned by the image upload becomes a link. The second one (i == 1) gets
            // type 100 plus the current floor index, so floor index 2 gives 102; all others get 0.
            // LoadGame downloads links of type 100 or more as background images.
            List<LinkInfo> links = new List<LinkInfo>();
            for (int i = 0; i < uploadEvent.Urls.Count; i++)
            {
                int nIndex = 0;
                if (1 == i)
                {
                    nIndex = 100 + Sington<House>.Instance().GetFloorIndex(Sington<House>.Instance().GetCurrentFloor());
                }
                LinkInfo linkInfo = new LinkInfo(uploadEvent.Urls[i], nIndex);
                links.Add(linkInfo);
            }

            if (!HPackCompress.PackFiles(uploadEvent.Path, Files,  links))
            {
                Sington<House>.Instance().SetHouseInfo(oldInfo, true);
                if (uploadEvent.SaveLoadListener != null)
                {
                    uploadEvent.SaveLoadListener.IsSuccess = false;
                    uploadEvent.SaveLoadListener.Fire();
                }
                Sington<UIHelper>.Instance().LogMessage("保存存档文件失败，请重试 ！" + uploadEvent.ErrorMessage, MessageColor.Black);
                Debug.LogWarning("[PostImageUploaded] pack files failed.");
				Sington<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;
                yield break;
            }

            // Only the XML and tile pack are deleted here; the screenshot file is not in this list
            // and stays.
            for (int i = 0; i < Files.Count; i++)
            {
                EmFile.Delete(Files[i]);
            }
            
            // The archive path is recorded in the info that is handed to the house uploader below.
            houseInfo.m_strSavePath = uploadEvent.Path;
            if (HouseType.e_2DType == houseInfo.m_eHouseType ||
                HouseType.e_3DType == houseInfo.m_eHouseType)
            {
                // A house that already had a guid counts as a modification and goes to the Modify
                // URL. A new one goes to the Upload URL.
                bool bIsModify = true;
                if (oldInfo.IsNew())
                {
                    bIsModify = false;
                }
                // The event keeps oldInfo so that PostHouseUploaded can roll back on failure and
                // tell first uploads from modifications.
                UploadHouseFileEvent e1 = new UploadHouseFileEvent(oldInfo, uploadEvent.SaveLoadListener);
                Sington<EventDispatcher>.Instance().RegistEventListener(e1, PostHouseUploaded);
                if (HouseType.e_2DType == houseInfo.m_eHouseType)
                {
                    ThreadHelper.CreateUploader<UploadHouseFile>(bIsModify ? Sington<URLconfig>.Instance().Modify2DHouseUrl : Sington<URLconfig>.Instance().Upload2DHouseUrl,
                                                                    houseInfo, strFileGuid, uploadEvent.Data, e1);
                }
                else if (HouseType.e_3DType == houseInfo.m_eHouseType)
                {
                    // 3D houses are uploaded with UploadHouseProgramFile instead of
                    // UploadHouseFile, through the 3D URLs.
                    ThreadHelper.CreateUploader<UploadHouseProgramFile>(bIsModify ? Sington<URLconfig>.Instance().Modify3DHouseUrl : Sington<URLconfig>.Instance().Upload3DHouseUrl,
                                                                    houseInfo, strFileGuid, uploadEvent.Data, e1);
                }
            }
            else
            {
                // Any other house type stops after packing. The listener fires without a server
                // upload.
                if (null != uploadEvent.SaveLoadListener)
                {
                    uploadEvent.SaveLoadListener.Fire();
                }
            }
        }

        private void PostHouseUploaded(EventBase eb)
        {
            UploadHouseFileEvent houseUploadEvent = eb as UploadHouseFileEvent;
            if (null == houseUploadEvent)
            {
                throw new InvalidOperationException("[PostHouseUploaded] you need to set an UploadHouseFileEvent instance.");
            }

            // A failed upload puts back oldInfo, undoing the guid and type committed before
            // packing.
            if (!houseUploadEvent.m_bSuccess)
            {
                Sington<House>.Instance().SetHouseInfo(houseUploadEvent.m_OldHouseInfo, true);
                if (null != houseUploadEvent.saveLoadListener)
                {
                    houseUploadEvent.saveLoadListener.IsSuccess = false;
                    houseUploadEvent.saveLoadListener.Fire();
                }
                Sington<UIHelper>.Instance().LogMessage("上传存档文件失败，请重试 ！" + houseUploadEvent.m_strErrorMessage, MessageColor.Black);
                Debug.LogWarning("[PostHouseUploaded] upload hpack file failed: " + houseUploadEvent.m_strErrorMessage);
                return;
            }

            // On success the house is marked clean, and a message is logged whose wording depends
            // on whether the house is 3D.
            Sington<House>.Instance().MarkDirty(false);

			HouseInfo curHouse = Sington<House>.Instance().GetHouseInfoCopy();
			string desc = (HouseType.e_3DType == curHouse.m_eHouseType ? "方案" : "户型");
			Sington<UIHelper>.Instance().LogMessage(desc + "保存成功.", MessageColor.Black);

            // Without a listener, the method returns before the guid update and before the
            // auto-save file is deleted.
            if (null == houseUploadEvent.saveLoadListener)
            {
                return;
            }

            // For a first upload made with SavingOptions, the guid reported by the server replaces
            // the one used when packing. 3D houses also take it as their house id.
            if (houseUploadEvent.saveLoadListener.GetUserData() is SavingOptions && houseUploadEvent.m_OldHouseInfo.IsNew())
            {
                HouseInfo houseInfo = Sington<House>.Instance().GetHouseInfoCopy();
                houseInfo.m_strFileGuid = houseUploadEvent.m_strHouseGuid;
                Sington<House>.Instance().SetHouseInfo(houseInfo, true);
                if (HouseType.e_3DType == houseInfo.m_eHouseType)
                {
                    Sington<House>.Instance().SetHouseId(houseInfo.m_strFileGuid);
                }
                Sington<House>.Instance().MarkDirty(false);
            }

            houseUploadEvent.saveLoadListener.Fire();
			// The auto-save file is removed only after a successful upload that had a listener.
			Sington<AutoSaveManager>.Instance().DeleteAutoSaveFile(true);
        }
        #endregion

        #region Load game and unpack files

        /// <summary>
        /// Load game and decompresses files.
        /// </summary>
        /// <param name="strPath">The load file path.</param>
        /// <param name="operation">Whether delete file when load fail.</param>
        /// <param name="cbPreLoad">Listener when start loading.</param>
        /// <param name="cbPostLoad">Listener when finish loading.</param>
        /// <returns>Not important</returns>
        public IEnumerator LoadGame(string strPath, HpackOperation operation, SimpleListener cbPreLoad = null, CommonListener cbPostLoad = null)
        {
            if (null != cbPreLoad)
                cbPreLoad.Fire();

            // The coroutine yields one frame after the pre-load listener fires, so its effects can
            // show before the unpack runs.
            yield return 1;

            string strPathDir = Sington<UserHelper>.Instance().GetCacheDirectory();
            List<LinkInfo> links = null;
            // The archive is unpacked into the cache directory, where the house XML and tile packs
            // are then expected under their fixed names.
            if (!HPackCompress.UnpackFiles(strPathDir, strPath
                                            , out links))
            {
                if (null != cbPostLoad)
                {
                    cbPostLoad.IsSuccess = false;
                    cbPostLoad.Fire();
                }

                if (operation == HpackOperation.DeleteFile)
                {
                    // Path.Combine returns strPath unchanged when it is absolute, so both absolute
                    // and cache-relative archive paths resolve here.
                    string hpackFilename = Path.Combine(strPathDir, strPath);
                    if (File.Exists(hpackFilename))
                    {
                        EmFile.Delete(hpackFilename);
                    }
                }

                Sington<UIHelper>.Instance().LogMessage("加载文件失败，请重试!", MessageColor.Black);
            }
            else
            {
                // Loading tile datas...
                Sington<TileDataManager>.Instance().LoadTileDataPacks(strPathDir);

                string strFilename = Path.Combine(strPathDir, HOUSE_FILENAME);

                // House.LoadXml is an iterator. It is stepped through InternalLoadXmlRoutine so
                // that exceptions thrown while loading are caught and logged instead of ending
                // this coroutine.
                yield return InternalLoadXmlRoutine(Sington<House>.Instance().LoadXml(strFilename), cbPostLoad);

                // Links with type 100 or above are treated as background images, following the
                // numbering used when uploading; each is downloaded in turn before the listener
                // fires.
                for (int i = 0; i < links.Count; i++)
                {
                    if (links[i].m_nType >= 100)
                    {
                        string url = links[i].GetUrl();
                        yield return DowloadBgImg(url);
                    }
                }


                // The listener fires even after the XML load reported an error; IsSuccess tells
                // the caller which case occurred.
                if (null != cbPostLoad)
                {
                    cbPostLoad.Fire();
                }
            }
        }

        /// <summary>
        /// C# forbids yield return inside a try that has a catch. So only MoveNext is guarded, and
        /// Current is yielded outside the try. A LoadFloorException deletes the floor, marks
        /// failure and keeps stepping; any other exception marks failure and stops the load.
        /// </summary>
        protected IEnumerator InternalLoadXmlRoutine(IEnumerator coroutine, CommonListener cbPostLoad)
        {
            while (true)
            {
                try
                {
                    if (!coroutine.MoveNext())
                    {
                        break;
                    }
                }
                catch (LoadFloorException e)
                {
                    Sington<House>.Instance().DeleteFloor();
                    Sington<UIHelper>.Instance().LogMessage("此户型文件数据存在错误，无法打开!", MessageColor.Black);
                    Debug.LogError(e.Message+"\r\n"+e.StackTrace);
                    if (null != cbPostLoad)
                    {
                        cbPostLoad.IsSuccess = false;
                    }
                }
                catch (Exception e)
                {
                    Sington<UIHelper>.Instance().LogMessage("此户型文件数据存在错误，无法打开!", MessageColor.Black);
                    Debug.LogError(e.Message + "\r\n" + e.StackTrace);
                    if (null != cbPostLoad)
                    {
                        cbPostLoad.IsSuccess = false;
                    }
                    break;
                }
                yield return coroutine.Current;
            }
        }

        private IEnumerator DowloadBgImg(string url)
        {
            // The event is registered before the download starts so that BackgroundImgCall
            // receives the result. ImgPath is filled in below, before the download begins.
            ImageDownloadEvent e = new ImageDownloadEvent(null, "");
            Sington<EventDispatcher>.Instance().RegistEventListener(e, BackgroundImgCall);
            string imgPath = House.GetDefaultFloorImagePath(Sington<House>.Instance().GetCurrentFloorIndex());
            // The file keeps the URL's last dot-separated part as its extension. For example, a
            // URL ending in "bg.png" saves to the floor's default image path plus ".png".
            string[] temp = url.Split('.');
            imgPath = imgPath + "." + temp[temp.Length - 1];
            e.ImgPath = imgPath;
            ImageDownload imgDown = ImageDownload.ImgDownload(url, imgPath, 30000, e);
            yield return new AsyncNetOp(imgDown);
        }

        private void BackgroundImgCall(EventBase eb)
        {
            ImageDownloadEvent imgEvent = eb as ImageDownloadEvent;
            ResMessages ret = imgEvent.ResponseMsg;
            // On success the file is reloaded as a texture, and a non-null texture and its path
            // are set on the current floor when the reload calls back. On failure the response
            // code is logged to the user.
            if (ResMessages.RES_MESSAGE_SUCCESS == ret)
			{
				Sington<LoadImg>.Instance().ReloadTexture(imgEvent.ImgPath, delegate(string filePath, Texture2D texture, object objt)
				{
					if(null != texture)
					{
						Floor bdImgFloor = Sington<House>.Instance().GetCurrentFloor();
						bdImgFloor.SetBackgroundImg(texture);
						bdImgFloor.SetBackgroundImgPath(filePath);
					}
				}, null);
            }
            else
            {
                Sington<UIHelper>.Instance().LogMessage("背景图下载失败(~_~)：" + imgEvent.ResponseMsg, MessageColor.Black);
            }
        }
        #endregion

        #region TakeScreenShot

        /// <summary>
        /// Take a screenshot of current scene.
        /// </summary>
        /// <param name="strFilename"> file path of screenshot.</param>
        /// <param name="options">saving options</param>
        public IEnumerator TakeScreenShot(string strFilename, SimpleCallback pre, SimpleCallback post, SavingOptions options)
        {
            // The capture runs at the end of the current frame rather than right away.
            yield return new WaitForEndOfFrame();

            // An old file is removed first, so a leftover screenshot is not mistaken for a new
            // one.
            if (File.Exists(strFilename))
                EmFile.Delete(strFilename);

            // The result is reported through options.strScreenShot: the file path on success, an
            // empty string on failure. options must therefore be non-null.
            if (TakeScreenShot(Sington<CameraManager>.Instance().GetCamera(), strFilename, pre, post, options))
            {
                options.strScreenShot = strFilename;
            }
            else
            {
                options.strScreenShot = "";
            }
        }

        /// <summary>
        /// Exceptions from the capture or the file write are logged and reported as false.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, string strFilename, SimpleCallback preCallback, SimpleCallback postCallback, object userData)
        {
            try
            {
                byte[] arrFileData = null;
                if (TakeScreenShot(camera, out arrFileData, preCallback, postCallback, userData))
                    File.WriteAllBytes(strFilename, arrFileData);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("[GameClient.TakeScreenShot] fails : " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renders the camera off-screen into a temporary 1000x850 RenderTexture, reads it into a
        /// texture, point-scales it to 400x340 and encodes it as JPG. The camera target and the
        /// active RenderTexture are saved first and restored afterwards. preCallback runs after the
        /// target switch but before Render, so it can change the scene for the shot; postCallback
        /// runs after encoding.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, out byte[] arrFileData, SimpleCallback preCallback, SimpleCallback postCallback, object userData)
        {
            int renderWidth = 1000;
            int renderHeight = 850;
            float captureX = 0;
            float captureY = 0;

            RenderTexture rt = RenderTexture.GetTemporary(renderWidth, renderHeight, 24);
            RenderTexture originTexture = camera.targetTexture;
            camera.targetTexture = rt;

            if (null != preCallback)
                preCallback((object)userData);
			
            camera.Render();
            RenderTexture currentTexture = RenderTexture.active;
            // ReadPixels reads from RenderTexture.active, which is why rt is made active before
            // reading.
            RenderTexture.active = rt;
            Texture2D t2d = new Texture2D(renderWidth, renderHeight, TextureFormat.RGB24, false);
            t2d.ReadPixels(new Rect(captureX, captureY, renderWidth, renderHeight), 0, 0);
            t2d.Apply();
            
            TextureScale.Point(t2d, SCREENSHOT_WIDTH, SCREENSHOT_HEIGHT);

            camera.targetTexture = originTexture;

            RenderTexture.active = currentTexture;
            RenderTexture.ReleaseTemporary(rt);

            arrFileData = t2d.EncodeToJPG();
            // The texture is destroyed once the JPG bytes exist, since they no longer depend on
            // it.
            UnityEngine.Object.Destroy(t2d);

            if (null != postCallback)
                postCallback((object)userData);

            return null != arrFileData;
        }

        /// <summary>
        /// Same wrapper as above, but for the sized capture with an optional extra-render hook.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, string strFilename, int Width, int Height, OnExtraRender call = null)
        {
            try
            {
                byte[] arrFileData = null;
                if (TakeScreenShot(camera, Width, Height, out arrFileData, call))
                    File.WriteAllBytes(strFilename, arrFileData);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("[GameClient.TakeScreenShot] fails : " + e.Message);
                return false;
            }
            return true;
        }
        public static bool TakeScreenShot(Camera camera, string strFilename, int Width, int Height, out byte[] arrFileData)
        {
            arrFileData = null;
            try
            {

                if (TakeScreenShot(camera, Width, Height, out arrFileData))
                    File.WriteAllBytes(strFilename, arrFileData);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("[GameClient.TakeScreenShot] fails : " + e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Renders at the requested size into a temporary RenderTexture. The camera target and
        /// active RenderTexture are restored afterwards. If a hook is given, it is registered as
        /// the SystemManager extra render before Render runs.
        /// </summary>
        public static bool TakeScreenShot(Camera camera, int Width, int Height, out byte[] arrFileData, OnExtraRender call = null)
        {
            int renderWidth = Width;
            int renderHeight = Height;
            float captureX = 0;
            float captureY = 0;
            if (null!=call)
            {
                SingtonWithComponent<SystemManager>.Instance().SetExtraRender(call);
            }
            RenderTexture rt = RenderTexture.GetTemporary(renderWidth, renderHeight, 24);
            RenderTexture originTexture = camera.targetTexture;
            camera.targetTexture = rt;

            camera.Render();
            RenderTexture currentTexture = RenderTexture.active;
            RenderTexture.active = rt;
            Texture2D t2d = new Texture2D(renderWidth, renderHeight, TextureFormat.RGB24, false);
            t2d.ReadPixels(new Rect(captureX, captureY, renderWidth, renderHeight), 0, 0);
            t2d.Apply();

            TextureScale.Point(t2d, Width, Height);

            camera.targetTexture = originTexture;

            RenderTexture.active = currentTexture;
            RenderTexture.ReleaseTemporary(rt);

            arrFileData = t2d.EncodeToJPG();
            UnityEngine.Object.Destroy(t2d);

            return null != arrFileData;
        }
        #endregion
    }
}
