using System.Collections.Generic;

namespace MinoLix.UIMgr
{
    /// <summary>
    /// The data behind one or more views. UIController.Bind attaches each view bound with this
    /// model; PostChanged tells all of them (ApplyModelChanged) that the data changed.
    /// </summary>
    public class UIModel
    {
        private List<ViewPresenter> m_lstViews = new List<ViewPresenter>();

        /// <summary>
        /// This model as TModel; null when it is another model type.
        /// </summary>
        public TModel Cast<TModel>() where TModel : UIModel
        {
            return this as TModel;
        }

        /// <summary>
        /// Calls ApplyModelChanged on every view bound to this model, in binding order.
        /// </summary>
        public void PostChanged()
        {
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
