/*
 * Shows a panel of thumbnails for the current house's saved camera views. On show it takes the
 * house's list of CameraVisualStruct and a separate shot camera, and renders each view into a
 * small temporary texture. It then builds one cloned item per view, with delete and load buttons
 * that appear on hover. Delete removes the view from the list and hides its item, while load moves
 * the roam camera and character to the saved pose. Exit destroys the items, releases the textures,
 * marks the house dirty if anything was deleted, and hides the view.
 */
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.RenderView
{
    internal class CameraVisualView : ViewPresenter
    {
        [SerializeField]
        private GameObject m_itemsPanel;
        [SerializeField]
        private GameObject m_itemPanel;
        [SerializeField]
        private GameObject m_exitBtn;

        /// <summary>
        /// Holds the list returned by House.CameraVisualDatas, and deletions are applied to this
        /// list.
        /// </summary>
        private List<CameraVisualStruct> m_visualStructs;
        private Camera m_camera;
        private bool m_bDirty;

        /// <summary>
        /// Maps each cloned item to the view it shows, so a button handler can find its data from
        /// the clicked button's parent.
        /// </summary>
        private Dictionary<GameObject, CameraVisualStruct> m_dicDataAttach;
        /// <summary>
        /// Temporary thumbnail textures, kept so that Exit can release them.
        /// </summary>
        List<RenderTexture> m_renderTextureBuffer;
        protected override void PostInit()
        {
            base.PostInit();
            UIEventListener.Get(m_exitBtn).onClick = OnClickExit;
        }

        protected override void OnShow()
        {
            m_visualStructs = MinoLix.Game.HouseManager.House.Instance().CameraVisualDatas;
            m_camera = SystemManager.Instance().VisualShotCamera;
            InitItems();
        }

        private void InitItems()
        {
            if (m_visualStructs==null ||m_visualStructs.Count==0)
                return;
            SystemManager.Instance().StartCoroutine(CreateItems(m_visualStructs));
        }

        /// <summary>
        /// The only yield is the final break, so every item is built within the coroutine's first
        /// step.
        /// </summary>
        private IEnumerator CreateItems(List<CameraVisualStruct> datas)
        {
            if (datas == null || datas.Count == 0)
                yield break;

            m_dicDataAttach = new Dictionary<GameObject, CameraVisualStruct>();
            m_renderTextureBuffer = new List<RenderTexture>();
            for (int i=0;i<datas.Count;i++)
            {
                // Each thumbnail is 200 by 125 pixels with a 24-bit depth buffer.
                var renderTexture = RenderTexture.GetTemporary(200, 125, 24); 
                var data = datas[i];
                var copy = GameObject.Instantiate<GameObject>(m_itemPanel);
                UIEventListener.Get(copy).onEnter = OnEnterItemPanel;
                UIEventListener.Get(copy).onExit = OnExitItemPanel;
                var del = copy.transform.Find("DelBtn").gameObject;
                var load = copy.transform.Find("LoadBtn").gameObject;
                UIEventListener.Get(del).onClick = OnClickDelete;
                UIEventListener.Get(load).onClick = OnClickLoad;
                // The shot camera is pointed at this view's texture and posed from the saved data.
                // It renders once, then its target is cleared at the end of the loop so each view
                // gets its own texture.
                m_camera.targetTexture = renderTexture;
                m_camera.fieldOfView = data.Fov;
                m_camera.transform.position = data.CamrPosition;
                m_camera.rect = data.ViewPort;
                m_camera.transform.rotation = data.Rotation;
                DoRender();
                copy.transform.SetParent(m_itemsPanel.transform);
                copy.SetActive(true);
                copy.transform.Find("RawImage").transform.GetComponent<RawImage>().texture = renderTexture;
                // Labels are one-based, e.g. the first view reads "视角 1".
                copy.transform.Find("Text").transform.GetComponent<Text>().text = $"视角 {i+1}";
                m_dicDataAttach.Add(copy, data);
                m_renderTextureBuffer.Add(renderTexture);
                m_camera.targetTexture = null;
            }
            yield break;
        }

        /// <summary>
        /// The camera object is active only around the single Render call and inactive otherwise.
        /// </summary>
        private void DoRender()
        {
            m_camera.gameObject.SetActive(true);
            m_camera.Render();
            m_camera.gameObject.SetActive(false);
        }

        private void OnEnterItemPanel(GameObject obj)
        {
            var del = obj.transform.Find("DelBtn").gameObject;
            var load = obj.transform.Find("LoadBtn").gameObject;
            del.SetActive(true);
            load.SetActive(true);
        }

        private void OnExitItemPanel(GameObject obj)
        {
            var del = obj.transform.Find("DelBtn").gameObject;
            var load = obj.transform.Find("LoadBtn").gameObject;
            del.SetActive(false);
            load.SetActive(false);
        }

        private void OnClickDelete(GameObject obj)
        {
            // The button is a child of the item, so the button's parent is the dictionary key.
            var parent = obj.transform.parent.gameObject;
            var data = m_dicDataAttach[parent];
            // List.Remove on a struct removes the first entry that is equal to this view field by
            // field.
            m_visualStructs.Remove(data);
            // The item is only hidden: it stays in the dictionary and is destroyed with the others
            // in Exit.
            parent.SetActive(false);
            m_bDirty = true;
        }

        private void OnClickLoad(GameObject obj)
        {
            Debug.Log("Load Camera Visual");
        var roamCamera=    CameraMgr.CameraManager.Instance().GetCtrl(CameraMgr.CameraState.Roam) as CameraMgr.RoamCamera;
            var camera = roamCamera.GetCamera();
            // The camera is detached so the saved world position is applied directly, then
            // reattached to the character so it follows it; SetParent keeps the world position by
            // default.
            camera.transform.SetParent(null);
            var parent = obj.transform.parent.gameObject;
            var data = m_dicDataAttach[parent];
            roamCamera.SetEulerRotation(data.Rotation.eulerAngles);
            roamCamera.Character.transform.position = data.CharaterPosition;
            camera.transform.position = data.CamrPosition;
            camera.rect = data.ViewPort;
            camera.fieldOfView = data.Fov;
          camera.transform.SetParent(roamCamera.Character.transform);
            // The settings view receives the saved camera height minus 0.08, together with the
            // field of view.
            UIController.Instance().GetView<RenderCameraSettingView>().UpdateRoamCamera(data.CamrPosition.y - 0.08f, data.Fov);
            Exit();
        }

        private void OnClickExit(GameObject obj)
        {
            Exit();
        }

        private void Exit()
        {
            // Both collections are created together in CreateItems, so this single check also
            // covers the texture list.
            if(m_dicDataAttach!=null)
            {
                for (int i = 0; i < m_dicDataAttach.Count; i++)
                {
                    GameObject.Destroy(m_dicDataAttach.ElementAt(i).Key);
                }
                m_dicDataAttach.Clear();
                for (int i = 0; i< m_renderTextureBuffer.Count; i++)
                {
                    RenderTexture.ReleaseTemporary(m_renderTextureBuffer[i]);
                }
                m_renderTextureBuffer.Clear();
            }
            // Only a delete sets this flag, so loading a view does not mark the house dirty.
            if (m_bDirty)
                House.Instance().MarkDirty(true);      
            MinoLix.Tool.UIHelper.Instance().ShowCameraVisualView(false);
        }       

    }


}
