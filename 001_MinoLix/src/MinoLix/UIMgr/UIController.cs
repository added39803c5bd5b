using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.UIMgr
{
    /// <summary>
    /// Owns the views. InitMainUI finds the UI root of the scene ("UIRoot"; the scene data is
    /// not written here, so it is loaded as a prefab placeholder when missing); Bind finds a canvas
    /// under it by name, puts the view component on it and binds the model. ShowView shows a view
    /// with a show manner: at most one view is the Main view and one the StateMain view, and
    /// showing another in that role hides the former one. Input goes to the visible views, popups
    /// first, then the other views in the order they were shown (latest first), then StateMain,
    /// then Main.
    /// </summary>
    public class UIController : Sington<UIController>
    {
        private const string m_strUIRootName = "UIRoot";

        private GameObject m_objUIRoot = null;
        private Dictionary<Type, ViewPresenter> m_dicViews = new Dictionary<Type, ViewPresenter>();
        private List<ViewPresenter> m_lstViews = new List<ViewPresenter>();
        private List<ViewPresenter> m_lstShown = new List<ViewPresenter>();
        private List<ViewPresenter> m_lstPendingInit = new List<ViewPresenter>();
        private ViewPresenter m_MainView = null;
        private ViewPresenter m_StateMainView = null;
        private int m_nScreenWidth = 0;
        private int m_nScreenHeight = 0;

        /// <summary>
        /// The view shown in the StateMain role, or an empty stand-in view when there is none.
        /// </summary>
        public ViewPresenter StateMainView
        {
            get { return null != m_StateMainView ? m_StateMainView : EmptyView.View(1); }
        }

        /// <summary>
        /// Finds the UI root of the scene, loading it when the scene has none. Calling it again
        /// keeps the root found first.
        /// </summary>
        public void InitMainUI()
        {
            if (null != m_objUIRoot)
            {
                return;
            }
            m_objUIRoot = GameObject.Find(m_strUIRootName);
            if (null == m_objUIRoot)
            {
                GameObject prefab = Resources.Load<GameObject>(m_strUIRootName);
                m_objUIRoot = null != prefab ? UnityEngine.Object.Instantiate(prefab) : new GameObject();
                m_objUIRoot.name = m_strUIRootName;
            }
            m_nScreenWidth = Screen.width;
            m_nScreenHeight = Screen.height;
        }

        /// <summary>
        /// Binds view TView to the canvas named canvasName under the UI root and to model (null for
        /// none); its PostInit runs at the next Tick, once the whole batch is bound, or when it is
        /// first shown. The view starts hidden (ShowView shows it); bShow false also
        /// switches its canvas off, true leaves the canvas on as the scene holds it (a web view keeps
        /// loading its page). Binding a type again replaces the earlier binding. Returns the view;
        /// null when the canvas is missing (logged).
        /// </summary>
        public TView Bind<TView>(string canvasName, UIModel model = null, bool bShow = true) where TView : ViewPresenter
        {
            InitMainUI();
            Transform canvasTrans = m_objUIRoot.transform.Find(canvasName);
            if (null == canvasTrans)
            {
                Debug.LogError("[UIController.Bind] canvas " + canvasName + " is missing.");
                return null;
            }
            GameObject canvas = canvasTrans.gameObject;
            TView view = canvas.GetComponent<TView>();
            if (null == view)
            {
                view = canvas.AddComponent<TView>();
            }
            ViewPresenter old;
            if (m_dicViews.TryGetValue(typeof(TView), out old))
            {
                m_lstViews.Remove(old);
                m_lstShown.Remove(old);
            }
            m_dicViews[typeof(TView)] = view;
            m_lstViews.Add(view);
            view.Init(model, canvas.GetComponent<Canvas>());
            m_lstPendingInit.Add(view);
            if (!bShow)
            {
                canvas.SetActive(false);
            }
            return view;
        }

        /// <summary>
        /// The bound view of type T (or of a type derived from T); null when none is bound.
        /// </summary>
        public T GetView<T>() where T : ViewPresenter
        {
            return GetView(typeof(T)) as T;
        }

        /// <summary>
        /// The model bound to view TView; null when the view is not bound or has no model.
        /// </summary>
        public UIModel GetModel<TView>() where TView : ViewPresenter
        {
            TView view = GetView<TView>();
            return null == view ? null : view.GetModel();
        }

        /// <summary>
        /// The model of view TView as TModel; null when missing or of another type.
        /// </summary>
        public TModel GetModel<TView, TModel>() where TView : ViewPresenter where TModel : UIModel
        {
            return GetModel<TView>() as TModel;
        }

        /// <summary>
        /// Shows or hides the bound view of type viewType. Main and StateMain take that role (the
        /// former holder is hidden; hiding the holder clears the role); Popup shows it as a popup,
        /// which takes input before the other views; OverLapped and Replace show a Normal view.
        /// An unbound type is logged and ignored.
        /// </summary>
        public void ShowView(Type viewType, bool bShow, ShowManner eManner)
        {
            ViewPresenter view = GetView(viewType);
            if (null == view)
            {
                Debug.LogError("[UIController.ShowView] view " + viewType + " is not bound.");
                return;
            }
            ViewType eType = ViewType.Normal;
            if (eManner == ShowManner.Main)
            {
                eType = ViewType.Main;
                SwapRole(ref m_MainView, view, bShow);
            }
            else if (eManner == ShowManner.StateMain)
            {
                eType = ViewType.StateMain;
                SwapRole(ref m_StateMainView, view, bShow);
            }
            else if (eManner == ShowManner.Popup)
            {
                eType = ViewType.Popup;
            }
            view.Show(bShow, eType);
            m_lstShown.Remove(view);
            if (bShow)
            {
                m_lstShown.Add(view);
            }
        }

        /// <summary>
        /// Moves view T to the screen position vPos, as the view allows (ValidPosition).
        /// </summary>
        public void SetViewPosition<T>(Vector2 vPos) where T : ViewPresenter
        {
            T view = GetView<T>();
            if (null != view)
            {
                view.SetPosition(vPos);
            }
        }

        /// <summary>
        /// Runs the PostInit of the views bound since the last Tick and the OnShow of the views
        /// shown since then, tells the visible views when the screen size changed, then ticks the
        /// visible views.
        /// </summary>
        public void Tick(float deltaTime)
        {
            ViewPresenter[] pending = m_lstPendingInit.ToArray();
            m_lstPendingInit.Clear();
            foreach (ViewPresenter view in pending)
            {
                try
                {
                    view.RunPostInit();
                }
                catch (System.Exception e)
                {
                    // As Unity logs an exception thrown by one script's start-up and goes on with
                    // the others: the view stays bound.
                    Debug.LogError("[UIController] " + view.GetType().Name + " failed to initialise: " + e);
                }
            }
            ViewPresenter.RunPendingShows();
            if (Screen.width != m_nScreenWidth || Screen.height != m_nScreenHeight)
            {
                m_nScreenWidth = Screen.width;
                m_nScreenHeight = Screen.height;
                foreach (ViewPresenter view in m_lstViews.ToArray())
                {
                    if (view.IsVisible())
                    {
                        view.OnResolutionChanged(m_nScreenWidth, m_nScreenHeight);
                    }
                }
            }
            foreach (ViewPresenter view in m_lstViews.ToArray())
            {
                if (view.IsVisible())
                {
                    view.Tick(deltaTime);
                }
            }
        }

        /// <summary>
        /// Lets the visible views draw their overlays after the camera rendered.
        /// </summary>
        public void OnRender()
        {
            foreach (ViewPresenter view in m_lstViews.ToArray())
            {
                if (view.IsVisible())
                {
                    view.OnRender();
                    view.OnRenderUI();
                }
            }
        }

        /// <summary>
        /// Offers an input event to the visible, capturing views in input order; true as soon as
        /// one uses it. A visible popup keeps the event from the views under it. The StateMain view
        /// gets it whether capturing or not: an editor view turns its capture off while one of its
        /// drawing or dragging tools runs and goes on handling the tool's clicks.
        /// </summary>
        public bool ProcessEvent(Func<IEventProcessor, bool> handler)
        {
            ViewPresenter[] shown = m_lstShown.ToArray();
            bool bPopup = false;
            for (int i = shown.Length - 1; i >= 0; i--)
            {
                ViewPresenter view = shown[i];
                if (view.GetViewType() != ViewType.Popup || !view.IsVisible())
                {
                    continue;
                }
                bPopup = true;
                if (view.IsCapture() && handler(view))
                {
                    return true;
                }
            }
            if (bPopup)
            {
                return true;
            }
            for (int i = shown.Length - 1; i >= 0; i--)
            {
                ViewPresenter view = shown[i];
                if (view == m_StateMainView || view == m_MainView || !view.IsVisible() || !view.IsCapture())
                {
                    continue;
                }
                if (handler(view))
                {
                    return true;
                }
            }
            if (null != m_StateMainView && m_StateMainView.IsVisible() && handler(m_StateMainView))
            {
                return true;
            }
            return null != m_MainView && m_MainView.IsVisible() && m_MainView.IsCapture() && handler(m_MainView);
        }

        private ViewPresenter GetView(Type viewType)
        {
            ViewPresenter view;
            if (m_dicViews.TryGetValue(viewType, out view))
            {
                return view;
            }
            for (int i = 0; i < m_lstViews.Count; i++)
            {
                if (viewType.IsInstanceOfType(m_lstViews[i]))
                {
                    return m_lstViews[i];
                }
            }
            return null;
        }

        private void SwapRole(ref ViewPresenter holder, ViewPresenter view, bool bShow)
        {
            if (bShow)
            {
                if (null != holder && holder != view)
                {
                    holder.Show(false, holder.GetViewType());
                    m_lstShown.Remove(holder);
                }
                holder = view;
            }
            else if (holder == view)
            {
                holder = null;
            }
        }
    }
}
