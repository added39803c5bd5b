using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.UIMgr
{
    /// <summary>
    /// Base of every view: a component on its canvas object, bound by UIController.Bind to a model.
    /// PostInit runs once, after the whole batch of bindings (where views hook their controls with
    /// UIEventListener and look up the other views); Show turns the canvas on (PreShow at once,
    /// OnShow at the next UI tick, after the caller's own lines) or off (OnHide). While visible
    /// and capturing, a view is offered the mouse and key events before the current state; a
    /// handler returns true when it used the event. Tick, OnRender and OnRenderUI run only while the view is visible.
    /// </summary>
    public class ViewPresenter : MonoBehaviour, IEventProcessor
    {
        protected UIModel m_Model = null;
        protected Canvas m_Canvas = null;
        /// <summary>
        /// The view's own rectangle; GetSize and the screen tests use it.
        /// </summary>
        protected RectTransform m_objTransform = null;

        private bool m_bVisible = false;
        private bool m_bCapture = true;
        private ViewType m_eViewType = ViewType.Normal;
        private bool m_bPostInitDone = false;
        private bool m_bShowPending = false;
        private static List<ViewPresenter> s_lstPendingShow = new List<ViewPresenter>();

        /// <summary>
        /// A camera the view draws its overlays for while it renders off screen (the map render);
        /// null for the screen.
        /// </summary>
        public Camera ExtraRenderCamera { get; set; }

        /// <summary>
        /// Called by UIController.Bind: keeps the model and the canvas; PostInit runs later
        /// (RunPostInit).
        /// </summary>
        internal void Init(UIModel model, Canvas canvas)
        {
            m_Model = model;
            m_Canvas = canvas;
            m_objTransform = transform as RectTransform;
            if (null != model)
            {
                model.AddView(this);
            }
        }

        /// <summary>
        /// Runs PostInit the first time it is called; later calls do nothing.
        /// </summary>
        internal void RunPostInit()
        {
            if (m_bPostInitDone)
            {
                return;
            }
            m_bPostInitDone = true;
            PostInit();
        }

        /// <summary>
        /// Runs the OnShow of every view shown since the last call and still visible, in the order
        /// they were shown; views an OnShow shows get theirs in the same call. An OnShow that throws
        /// is logged and the others still run, as Unity runs each script's callback.
        /// </summary>
        internal static void RunPendingShows()
        {
            while (s_lstPendingShow.Count > 0)
            {
                ViewPresenter[] views = s_lstPendingShow.ToArray();
                s_lstPendingShow.Clear();
                foreach (ViewPresenter view in views)
                {
                    if (view.m_bShowPending && view.m_bVisible)
                    {
                        view.m_bShowPending = false;
                        try
                        {
                            view.OnShow();
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs once after binding; the serialized fields are set by then.
        /// </summary>
        protected virtual void PostInit()
        {
        }

        public UIModel GetModel()
        {
            return m_Model;
        }

        /// <summary>
        /// Shows (PreShow, activate; OnShow at the next UI tick, so the caller's next lines run
        /// first) or hides (OnHide, deactivate) the view. A view shown before its PostInit ran gets
        /// it first. Showing a visible view or hiding a hidden one does nothing; hiding a view
        /// before its OnShow ran drops that OnShow.
        /// </summary>
        public virtual void Show(bool active, ViewType eType)
        {
            RunPostInit();
            if (active == m_bVisible)
            {
                return;
            }
            m_eViewType = eType;
            if (active)
            {
                PreShow();
                m_bVisible = true;
                gameObject.SetActive(true);
                m_bShowPending = true;
                s_lstPendingShow.Add(this);
            }
            else
            {
                m_bVisible = false;
                m_bShowPending = false;
                OnHide();
                gameObject.SetActive(false);
            }
        }

        public bool IsVisible()
        {
            return m_bVisible;
        }

        /// <summary>
        /// How the view was last shown.
        /// </summary>
        public ViewType GetViewType()
        {
            return m_eViewType;
        }

        protected virtual void PreShow() { }
        protected virtual void OnShow() { }
        protected virtual void OnHide() { }

        /// <summary>
        /// Whether the view is offered input events; on by default.
        /// </summary>
        public virtual void EnableCapture(bool bEnable)
        {
            m_bCapture = bEnable;
            OnEnableCapture(bEnable);
        }

        public bool IsCapture()
        {
            return m_bCapture;
        }

        protected virtual void OnEnableCapture(bool bEnable) { }

        /// <summary>
        /// Size of the view's rectangle in canvas units.
        /// </summary>
        public virtual Vector2 GetSize()
        {
            return null == m_objTransform ? Vector2.zero : m_objTransform.sizeDelta;
        }

        /// <summary>
        /// Size of the whole canvas in canvas units: the screen divided by the canvas scale.
        /// </summary>
        protected Vector2 CanvasSize()
        {
            float fScale = (null == m_Canvas || m_Canvas.scaleFactor <= 0f) ? 1f : m_Canvas.scaleFactor;
            return new Vector2(Screen.width / fScale, Screen.height / fScale);
        }

        /// <summary>
        /// Moves the view to vPos (screen position) after ValidPosition adjusted it.
        /// </summary>
        public void SetPosition(Vector2 vPos)
        {
            if (null == m_objTransform)
            {
                return;
            }
            Vector2 v = ValidPosition(vPos);
            m_objTransform.position = new Vector3(v.x, v.y, m_objTransform.position.z);
        }

        /// <summary>
        /// Where the view may stand when asked to stand at vPos; the base allows anywhere.
        /// </summary>
        protected virtual Vector2 ValidPosition(Vector2 vPos)
        {
            return vPos;
        }

        /// <summary>
        /// The model bound to this view has changed (UIModel.PostChanged).
        /// </summary>
        public virtual void ApplyModelChanged() { }

        /// <summary>
        /// The length unit setting changed; isOnShow is true when called while showing.
        /// </summary>
        public virtual void UpdateUnit(bool isOnShow) { }

        /// <summary>
        /// The screen size changed to width x height pixels.
        /// </summary>
        public virtual void OnResolutionChanged(float width, float height) { }

        public virtual void Tick(float deltaTime) { }
        public virtual void OnRender() { }
        public virtual void OnRenderUI() { }
        public virtual bool OnLButtonDown(Vector3 pos) { return false; }
        public virtual bool OnLButtonUp(Vector3 pos) { return false; }
        public virtual bool OnRButtonDown(Vector3 pos) { return false; }
        public virtual bool OnRButtonUp(Vector3 pos) { return false; }
        public virtual bool OnMouseMove(Vector3 pos, PressedKey ePressedKey) { return false; }
        public virtual bool OnMButtonDown(Vector3 pos) { return false; }
        public virtual bool OnMButtonUp(Vector3 pos) { return false; }
        public virtual bool OnMouseScroll(float delta) { return false; }
        public virtual bool OnKeyDown(KeyCode key, PressedKey eKeyStat) { return false; }
        public virtual bool OnKeyUp(KeyCode key, PressedKey eKeyStat) { return false; }
        public virtual bool OnKeyHold(KeyCode key, PressedKey eKeyStat) { return false; }

        /// <summary>
        /// True when the screen point lies inside rect and rect's object is active in the scene.
        /// A null rect gives false.
        /// </summary>
        public static bool ScreenPointTest(RectTransform rect, Vector3 pos)
        {
            if (null == rect || !rect.gameObject.activeInHierarchy)
            {
                return false;
            }
            return RectTransformUtility.RectangleContainsScreenPoint(rect, pos, null);
        }

        /// <summary>
        /// ScreenPointTest on the object's RectTransform; false for null or a non-UI object.
        /// </summary>
        public static bool ScreenPointTest(GameObject obj, Vector3 pos)
        {
            return null != obj && ScreenPointTest(obj.transform as RectTransform, pos);
        }
    }
}
