using System.Collections.Generic;
using System.Threading;
using MinoLix.Game;

namespace MinoLix.UIMgr
{
    /// <summary>
    /// The data behind one or more views. UIController.Bind attaches each view bound with this
    /// model; PostChanged tells all of them (ApplyModelChanged) that the data changed. Models are
    /// made on the main thread; a PostChanged from another thread (a network reply) reaches the
    /// views on the main thread, at the game loop's next EventTicker tick.
    /// </summary>
    public class UIModel
    {
        private List<ViewPresenter> m_lstViews = new List<ViewPresenter>();
        private readonly Thread m_MainThread = Thread.CurrentThread;

        /// <summary>
        /// This model as TModel; null when it is another model type.
        /// </summary>
        public TModel Cast<TModel>() where TModel : UIModel
        {
            return this as TModel;
        }

        /// <summary>
        /// Calls ApplyModelChanged on every view bound to this model, in binding order; from
        /// another thread the calls are posted to the main thread.
        /// </summary>
        public void PostChanged()
        {
            if (Thread.CurrentThread != m_MainThread)
            {
                Sington<EventTicker>.Instance().Post(PostChanged);
                return;
            }
            for (int i = 0; i < m_lstViews.Count; i++)
            {
                m_lstViews[i].ApplyModelChanged();
            }
        }

        internal void AddView(ViewPresenter view)
        {
            if (!m_lstViews.Contains(view))
            {
                m_lstViews.Add(view);
            }
        }
    }
}
