/*
 * Shows a form for editing a house record's name, community, province, city, area and room, hall
 * and bathroom counts, and stores the result back through the House singleton. Each time the form
 * is shown, its fields are filled from the current house info. When that record has no address, it
 * falls back to the last confirmed address kept in a three-line temp file. The name and community
 * fall back to the last confirmed values held in fields. The address dropdowns cascade: the
 * province list is requested with parent id "0", picking a province requests its cities, and
 * picking a city requests its areas. Each response is routed to the right dropdown by the tag set
 * in PostInit. Confirming validates the inputs, writes the record and the temp file, and runs the
 * success callback, while cancel and close run the cancel callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extention;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Net;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.HUD;

namespace MinoLix.Draw2D
{
    public class HouseInfoEditorView : ViewPresenter
    {
        [SerializeField]
        private InputField  m_HouseNameInput   = null;
        [SerializeField]
        private InputField  m_CommunityNameInput = null;
        [SerializeField]
        private InputDropDown m_CityDropdown = null;
        [SerializeField]
        private InputDropDown m_ProvinceDropdown = null;
        [SerializeField]
        private InputDropDown m_AreaDropdown = null;
        [SerializeField]
        private InputDropDown m_RoomInput = null;
        [SerializeField]
        private InputDropDown m_HallInput = null;
        [SerializeField]
        private InputDropDown m_BathroomInput = null;
        [SerializeField]
        private Button      m_EnterBtn      = null;
        [SerializeField]
        private Button       m_CancelBtn     = null;
        [SerializeField]
        private Button       m_CloseBtn      = null;


        /// <summary>
        /// Snapshot of the form's texts, taken only when Enter is clicked and read by
        /// InputValueCheck and the record update that follows.
        /// </summary>
        private string        m_strHouseName;
        private string        m_strCommunityName;
        private string        m_strCityArea;
        private string        m_strCity;
        private string        m_strProvince;
        private string        m_strRoomCount;
        private string        m_strHallCount;
        private string        m_strBathRoomCount;
        /// <summary>
        /// The record being edited; it is fetched again on every show and handed to SetHouseInfo on
        /// confirm.
        /// </summary>
        private HouseInfo     m_HouseInfo;

        /// <summary>
        /// Held as object and cast back to Action in Exit, so anything that is not an Action,
        /// including null, means no callback runs.
        /// </summary>
        private object        m_successExitCallBack;
        private object        m_cancelExitCallBack;

        /// <summary>
        /// Ids of the current address selection, written into the record on confirm. They come from
        /// the record, the temp file, the first entry of a response, or a name match in the change
        /// handlers.
        /// </summary>
        private string m_provinceId;
        private string m_cityId;
        private string m_areaId;


        /// <summary>
        /// Last confirmed address ids. OnShow loads them from the temp file but never clears them,
        /// so a missing or malformed file leaves the values from an earlier confirm in place.
        /// </summary>
        private string m_oldProvinceId;
        private string m_oldCityId;
        private string m_oldAreaId;

        /// <summary>
        /// Last confirmed name and community. They are set only on confirm and never written to the
        /// temp file, so they serve as fallbacks only for the lifetime of this view object.
        /// </summary>
        string m_oldHouseName = string.Empty;
        string m_oldCommunityName = string.Empty;
        string m_oldProvince = string.Empty;
        string m_oldCity = string.Empty;
        string m_oldArea = string.Empty;

        private string m_addressPidInfoUrl;

        /// <summary>
        /// Id-to-name maps from the last successful response at each level; each stays null until
        /// its first response arrives. Keys are sent as the parent id of the next level, and values
        /// are the display names shown as options.
        /// </summary>
        private Dictionary<string, string> m_cityDictionary;
        private Dictionary<string, string> m_provinceDictionary;
        private Dictionary<string, string> m_areaDictionary;


        protected override void PostInit()
        {
            UIEventListener.Get(m_EnterBtn.gameObject).onClick = OnClickEnterBtn;
            UIEventListener.Get(m_CancelBtn.gameObject).onClick = OnClickCancelBtn;
            UIEventListener.Get(m_CloseBtn.gameObject).onClick = OnClickCloseBtn;

            // Province and city changes each start a request for the level below, while an area
            // change only records the matching id.
            m_ProvinceDropdown.onValueUpdated.AddListener(OnProvinceDropValueChange);

            m_CityDropdown.onValueUpdated.AddListener(OnCityDropValueChange);
            m_AreaDropdown.onValueUpdated.AddListener(OnAreaDropValueChange);

            // RequestAddressData switches on these tags to decide which dictionary, dropdown text
            // and id a response updates, so they must match its case labels.
            m_ProvinceDropdown.UserData = "province";
            m_CityDropdown.UserData = "city";
            m_AreaDropdown.UserData = "area";

            // Read once here; every address request posts to this URL.
            m_addressPidInfoUrl = Sington<URLconfig>.Instance().AddressPidInfoUrl;
        }

        /// <summary>
        /// 显示户型信息
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            // Clearing the snapshot and ids keeps values from a previous show out of this one.
            m_strCity = null;
            m_strBathRoomCount = null;
            m_strHallCount = null;
            m_strHouseName = null;
            m_strProvince = null;
            m_strRoomCount = null;
            m_strCommunityName = null;

            m_provinceId = null;
            m_cityId = null;
            m_areaId = null;

            m_CommunityNameInput.text = "";
            m_HouseNameInput.text = "";
            m_BathroomInput.Text = "";
            m_HallInput.Text = "";
            m_RoomInput.Text = "";

            m_HouseInfo = Sington<House>.Instance().GetHouseInfoCopy();

            // The lists are refilled from the dictionaries cached on earlier shows, so options
            // exist before the new requests return. On the first show the dictionaries are null
            // and the lists stay empty.
            m_CityDropdown.ClearOptions();
            m_ProvinceDropdown.ClearOptions();
            m_AreaDropdown.ClearOptions();


            if (m_provinceDictionary != null)
            {
                m_ProvinceDropdown.AddOptions(m_provinceDictionary.Values.ToList<string>());
            }
            if (m_cityDictionary != null)
            {
                m_CityDropdown.AddOptions(m_cityDictionary.Values.ToList<string>());
            }
            if (m_areaDictionary != null)
            {
                m_AreaDropdown.AddOptions(m_areaDictionary.Values.ToList<string>());
            }

            // The file holds three lines of "id name" for province, city and area, as written by
            // OnClickEnterBtn. A file with any other line count is ignored. For example, the line
            // "12 Alpha" yields id "12" and name "Alpha"; only the text up to the next space is
            // kept as the name.
            string tempFilePath = Sington<UserHelper>.Instance().GetHouseInfoTempFilePath();
            if (File.Exists(tempFilePath))
            {
                string[] tempLines = File.ReadAllLines(tempFilePath);
                if (tempLines.Length == 3)
                {
                    string[] elements = tempLines[0].Split(
                        new char[] { ' ' });
                    m_oldProvinceId = elements[0];
                    m_oldProvince = elements[1];

                    elements = tempLines[1].Split(
                        new char[] { ' ' });
                    m_oldCityId = elements[0];
                    m_oldCity = elements[1];

                    elements = tempLines[2].Split(
                        new char[] { ' ' });
                    m_oldAreaId = elements[0];
                    m_oldArea = elements[1];
                }
            }

            // Load from house info
            if (!string.IsNullOrEmpty(m_HouseInfo.m_strProvinceId))
            {
                // The record's own address wins when it has a province id. The texts are set
                // before the requests, so RequestAddressData keeps them if they appear in the
                // returned lists instead of switching to the first entry.
                m_ProvinceDropdown.Text = m_HouseInfo.m_strProvince;
                m_CityDropdown.Text = m_HouseInfo.m_strCity;
                m_AreaDropdown.Text = m_HouseInfo.m_strCityArea;

                m_provinceId = m_HouseInfo.m_strProvinceId;
                m_cityId = m_HouseInfo.m_strCityId;
                m_areaId = m_HouseInfo.m_strCityAreaId;

                // -- request address info
                StartCoroutine(RequestAddressInfo("0", m_ProvinceDropdown));
                // All three requests start at once rather than one after another. The city and
                // area lists use the stored parent ids, so they do not wait for the province
                // response.
                StartCoroutine(RequestAddressInfo(m_provinceId, m_CityDropdown));
                StartCoroutine(RequestAddressInfo(m_cityId, m_AreaDropdown));
            }
            // Load from temp file 
            else if (!string.IsNullOrEmpty(m_oldProvinceId))
            {
                // With no address in the record, the last confirmed address from the temp file is
                // shown and used as the parent ids.
                m_ProvinceDropdown.Text = m_oldProvince;
                m_CityDropdown.Text = m_oldCity;
                m_AreaDropdown.Text = m_oldArea;

                m_provinceId = m_oldProvinceId;
                m_cityId = m_oldCityId;
                m_areaId = m_oldAreaId;

                // 启动请求
                StartCoroutine(RequestAddressInfo("0", m_ProvinceDropdown));
                StartCoroutine(RequestAddressInfo(m_oldProvinceId, m_CityDropdown));
                StartCoroutine(RequestAddressInfo(m_oldCityId, m_AreaDropdown));
            }
            else
            {
                // default request
                StartCoroutine(RequestAddressInfo("0", m_ProvinceDropdown));
            }


            // Load house name
            if (m_HouseInfo.m_strName != "未命名" && !string.IsNullOrEmpty(m_HouseInfo.m_strName))
            {
                // The record's name is used unless it is empty or the unnamed placeholder.
                // Otherwise the last confirmed name is used, and if that is empty too the
                // placeholder is shown.
                m_HouseNameInput.text = m_HouseInfo.m_strName;
            }
            else if (!string.IsNullOrEmpty(m_oldHouseName))
            {
                m_HouseNameInput.text = m_oldHouseName;
            }
            else
            {
                m_HouseNameInput.text = "未命名";
            }

            if (!string.IsNullOrEmpty(m_HouseInfo.m_strCommunity))
            {
                // If both the record and the last confirmed value are empty, the field stays blank
                // from the reset above, and InputValueCheck will reject confirm until it is
                // filled.
                m_CommunityNameInput.text = m_HouseInfo.m_strCommunity;
            }
            else if (!string.IsNullOrEmpty(m_oldCommunityName))
            {
                m_CommunityNameInput.text = m_oldCommunityName;
            }

            // Load room info
            m_RoomInput.Text = m_HouseInfo.m_nRoomCount.ToString();
            // The counts always come from the record; they have no fallback.
            m_HallInput.Text = m_HouseInfo.m_nHallCount.ToString();
            m_BathroomInput.Text = m_HouseInfo.m_nBathRoomCount.ToString();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // On the default path, OnShow does not set the dropdown texts, so whatever is left
            // here reappears next time. Clearing all three when city or area is blank stops a
            // half-chosen address from carrying over.
            if (string.IsNullOrEmpty(m_AreaDropdown.Text) || string.IsNullOrEmpty(m_CityDropdown.Text))
            {
                m_ProvinceDropdown.Text = "";
                m_CityDropdown.Text = "";
                m_AreaDropdown.Text = "";
            }
        }

        /// <summary>
        /// 省份的值改变时事件
        /// </summary>
        void OnProvinceDropValueChange(GameObject obj)
        {
            // Ignored until the province list has arrived, and when the text is empty.
            if (m_provinceDictionary == null)
            {
                return;
            }
            InputDropDown idd = obj.GetComponent<InputDropDown>();
            if (string.IsNullOrEmpty(idd.Text))
            {
                return;
            }
            // Finds the id by matching the display name against the cached values. If no name
            // matches, the city request goes out with "0" and m_provinceId keeps its previous
            // value.
            string pid = "0";
            foreach (KeyValuePair<string, string> kvp in m_provinceDictionary)
            {
                if (kvp.Value == idd.Text)
                {
                    pid = kvp.Key;
                    m_provinceId = pid;
                    break;
                }
            }
            StartCoroutine(RequestAddressInfo(pid, m_CityDropdown));
        }

        /// <summary>
        /// Posts the parent id, waits for the network operation to finish, then passes the request
        /// and its target dropdown to RequestAddressData. Several requests can be in flight at
        /// once, and each is applied when it completes.
        /// </summary>
        public IEnumerator RequestAddressInfo(string pid, InputDropDown idd)
        {
            AddressInfoRequest req = AddressInfoRequest.PostRequest(m_addressPidInfoUrl, pid);
            yield return new AsyncNetOp(req);
            RequestAddressData(req, idd);
        }

        void RequestAddressData(AddressInfoRequest req, InputDropDown idd)
        {
            // A successful response replaces the options and the cached dictionary of the level
            // named by the dropdown's tag.
            if (req.GetState() == MinoLix.Net.NetRequest.State.Success)
            {
                Dictionary<string, string> dic = req.GetAddressInfo();
                string dropName = idd.UserData.ToString();

                switch (dropName)
                {
                    case "province":
                        {
                            idd.ClearOptions();
                            idd.AddOptions(dic.Values.ToList<string>());
                            m_provinceDictionary = dic;

                            // update options
                            if ((string.IsNullOrEmpty(m_ProvinceDropdown.Text) || !m_provinceDictionary.Values.Contains(m_ProvinceDropdown.Text)) && m_provinceDictionary.Count > 0)
                            {
                                // If the current text is empty or not among the new names, the
                                // first entry in the dictionary's order becomes both the text and
                                // the id; otherwise both are left as they are. An empty response
                                // selects nothing.
                                m_provinceId = m_provinceDictionary.Keys.ElementAt<string>(0);
                                m_ProvinceDropdown.Text = m_provinceDictionary.Values.ElementAt<string>(0);
                            }
                        }
                        break;
                    case "city":
                        {
                            idd.ClearOptions();
                            idd.AddOptions(dic.Values.ToList<string>());
                            m_cityDictionary = dic;

                            // update options
                            if ((string.IsNullOrEmpty(m_CityDropdown.Text) || !m_cityDictionary.Values.Contains(m_CityDropdown.Text)) && m_cityDictionary.Count > 0)
                            {
                                // Same rule as the province level, applied to the city text and
                                // id.
                                m_CityDropdown.Text = m_cityDictionary.Values.ElementAt<string>(0);
                                m_cityId = m_cityDictionary.Keys.ElementAt<string>(0);
                            }
                        }
                        break;
                    case "area":
                        {
                            idd.ClearOptions();
                            idd.AddOptions(dic.Values.ToList<string>());
                            m_areaDictionary = dic;

                            // update options
                            if ((string.IsNullOrEmpty(m_AreaDropdown.Text) || !m_areaDictionary.Values.Contains(m_AreaDropdown.Text)) && m_areaDictionary.Count > 0)
                            {
                                // Same rule again, applied to the area text and id.
                                m_AreaDropdown.Text = m_areaDictionary.Values.ElementAt<string>(0);
                                m_areaId = m_areaDictionary.Keys.ElementAt<string>(0);
                            }
                        }
                        break;
                }
            }
            else
            {
                // On failure a message is shown, and the dropdown, its cached dictionary and the
                // ids are left unchanged.
                Sington<UIHelper>.Instance().LogMessage("地址请求失败，请检查网络！", MessageColor.Black);
            }
        }

        /// <summary>
        /// 城市改变事件
        /// </summary>
        void OnCityDropValueChange(GameObject obj)
        {
            // Ignored until the city list has arrived, and when the text is empty.
            if (m_cityDictionary == null)
            {
                return;
            }
            InputDropDown idd = obj.GetComponent<InputDropDown>();
            if (string.IsNullOrEmpty(idd.Text))
            {
                return;
            }
            // The matched city id becomes the parent id of the area request. If no name matches,
            // "0" is sent and m_cityId is unchanged.
            string pid = "0";
            foreach (KeyValuePair<string, string> kvp in m_cityDictionary)
            {
                if (kvp.Value == idd.Text)
                {
                    pid = kvp.Key;
                    m_cityId = pid;
                    break;
                }
            }
            StartCoroutine(RequestAddressInfo(pid, m_AreaDropdown));
        }

        /// <summary>
        /// Area is the last level, so this handler only records the matching id and starts no
        /// request.
        /// </summary>
        void OnAreaDropValueChange(GameObject obj)
        {
            if (m_areaDictionary == null)
            {
                return;
            }
            InputDropDown idd = obj.GetComponent<InputDropDown>();
            if (string.IsNullOrEmpty(idd.Text))
            {
                return;
            }
            string pid = "0";
            foreach (KeyValuePair<string, string> kvp in m_areaDictionary)
            {
                if (kvp.Value == idd.Text)
                {
                    pid = kvp.Key;
                    m_areaId = pid;
                    break;
                }
            }
        }

        void OnClickEnterBtn(GameObject obj)
        {
            // The snapshot must be taken before InputValueCheck, which reads the address fields
            // from it.
            m_strHouseName  = m_HouseNameInput.text;
            m_strCommunityName = m_CommunityNameInput.text;
            m_strProvince   = m_ProvinceDropdown.Text;
            m_strCity       = m_CityDropdown.Text;
            m_strCityArea   = m_AreaDropdown.Text;
            m_strHallCount  = m_HallInput.Text;
            m_strRoomCount  = m_RoomInput.Text;
            m_strBathRoomCount = m_BathroomInput.Text;

            // Name, community, province, city and area must be non-empty. The counts are not
            // checked here.
            if (!InputValueCheck())
            {
                Sington<UIHelper>.Instance().LogMessage("户型信息的必填信息未填写完整", MessageColor.Black);
                return;
            }
            // Only the exact text "0" is rejected; names such as "00" pass this check.
            if(m_HouseNameInput.text.Equals("0"))
            {
                Sington<UIHelper>.Instance().LogMessage("户型名称不能为0", MessageColor.Black);
                return;
            }

            // Rejects any character that the platform disallows in file names; for example, a name
            // containing '/' is refused.
            char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();
            if (invalidChars != null && m_HouseNameInput.text.IndexOfAny(invalidChars) != -1)
            {
                Sington<UIHelper>.Instance().LogMessage("户型名称存在不和法字符", MessageColor.Black);
                return;
            }

            m_HouseInfo.m_strName       = m_strHouseName;
            m_HouseInfo.m_strCommunity  = m_strCommunityName;
            m_HouseInfo.m_strCity       = m_strCity;
            m_HouseInfo.m_strProvince   = m_strProvince;
            m_HouseInfo.m_strCityArea   = m_strCityArea;

            m_HouseInfo.m_strCityId      = m_cityId;
            m_HouseInfo.m_strProvinceId  = m_provinceId;
            m_HouseInfo.m_strCityAreaId  = m_areaId;


            // These become the fallbacks for the next show and the content of the temp file
            // written below.
            m_oldHouseName = m_strHouseName;
            m_oldCommunityName = m_strCommunityName;
            m_oldProvince = m_strProvince;
            m_oldCity = m_strCity;
            m_oldArea = m_strCityArea;

            m_oldProvinceId     = m_provinceId;
            m_oldCityId         = m_cityId;
            m_oldAreaId         = m_areaId;

            // A count is overwritten only when its text parses as an int. For example, "3" stores
            // 3, while an empty or non-numeric text keeps the record's previous count.
            int nValue;
            if (int.TryParse(m_strRoomCount, out nValue))
                m_HouseInfo.m_nRoomCount = nValue;

            if (int.TryParse(m_strHallCount, out nValue))
                m_HouseInfo.m_nHallCount = nValue;

            if (int.TryParse(m_strBathRoomCount, out nValue))
                m_HouseInfo.m_nBathRoomCount = nValue;

            // SetHouseInfo receives false when the current floor reports empty and true otherwise.
            if(Sington<House>.Instance().GetCurrentFloor().IsEmpty())
            {
                Sington<House>.Instance().SetHouseInfo(m_HouseInfo, false);
            }
            else
            {
                Sington<House>.Instance().SetHouseInfo(m_HouseInfo, true);
            }

            // This runs after SetHouseInfo, so the record already holds the new name when the
            // global view is told of the change.
            Sington<UIController>.Instance().GetView<Draw2DGlobalView>().ApplyHouseNameChange();

            Sington<UIHelper>.Instance().ShowHouseInfoEditorView(false);
            // File.Create replaces any existing file. The three lines use the single-space "id
            // name" format that OnShow parses.
            using (FileStream fsaa = File.Create(Sington<UserHelper>.Instance().GetHouseInfoTempFilePath()))
            {
                using (StreamWriter sw = new StreamWriter(fsaa))
                {
                    sw.WriteLine(m_oldProvinceId + " " + m_oldProvince);
                    sw.WriteLine(m_oldCityId + " " + m_oldCity);
                    sw.WriteLine(m_oldAreaId + " " + m_oldArea);
                }
            }
            // The success callback runs last, after the view is hidden and the temp file is
            // written.
            Exit(true);
        }

        void OnClickCancelBtn(GameObject obj)
        {
            // Cancel leaves the record, the temp file and the last confirmed values untouched.
            Sington<UIHelper>.Instance().ShowHouseInfoEditorView(false);
            Exit(false);
        }

        void OnClickCloseBtn(GameObject obj)
        {
            Sington<UIHelper>.Instance().ShowHouseInfoEditorView(false);
            // Close behaves exactly like cancel.
            Exit(false);
        }

        /// <summary>
        /// 退出户型编辑界面
        /// </summary>
        private void Exit(bool bRes)
        {
            // True selects the success callback and false selects the cancel callback. Each is
            // invoked only if one of the right type was registered.
            if (bRes)
            {
                var UIUserMyHouseView = m_successExitCallBack as Action;
                if (UIUserMyHouseView != null)
                    UIUserMyHouseView();
            }          
            else
            {
                var cancelView = m_cancelExitCallBack as Action;
                if (cancelView != null)
                    cancelView();
            }                       

        }

        /// <summary>
        /// 户型数据输入检查
        /// </summary>
        private bool InputValueCheck()
        {
            // Checks the live name and community inputs, but checks the snapshot for the address,
            // so it is only meaningful after OnClickEnterBtn has taken the snapshot.
            if (string.IsNullOrEmpty(m_HouseNameInput.text) ||
                string.IsNullOrEmpty(m_CommunityNameInput.text) ||
                string.IsNullOrEmpty(m_strProvince) ||
                string.IsNullOrEmpty(m_strCity) ||
                string.IsNullOrEmpty(m_strCityArea))
                return false;
            return true;
        }

        /// <summary>
        /// 验证户型信息是否有为空的信息
        /// </summary>
        public bool HouseInfoCheck()
        {
            // Checks the stored House record rather than the form. Area and the counts are not
            // part of this check.
            var houseInfo = Sington<House>.Instance().GetHouseInfoCopy();
            if (string.IsNullOrEmpty(houseInfo.m_strName) ||
                string.IsNullOrEmpty(houseInfo.m_strCommunity) ||
                  string.IsNullOrEmpty(houseInfo.m_strProvince) ||
                string.IsNullOrEmpty(houseInfo.m_strCity))
                     return false;
            return true;
        }

        public void RegistSuccessExitCallBack(Action userFunc)
        {
            // Replaces any earlier registration, so only one success callback is kept.
            m_successExitCallBack = userFunc;
        }

        public void RegistCancelExitCallBack(Action userFunc)
        {
            // Replaces any earlier registration, so only one cancel callback is kept.
            m_cancelExitCallBack = userFunc;
        }
    }
}
