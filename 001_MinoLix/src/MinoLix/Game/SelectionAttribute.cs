/*
 * A class attribute, inherited by subclasses, that carries a SelectMask set by its only
 * constructor; the field's All default is always replaced.
 */
namespace MinoLix.Game
{
    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = true)]
    public sealed class SelectionAttribute : System.Attribute
    {
        private SelectMask m_mask = SelectMask.All;
        public SelectMask Mask
        {
            get { return m_mask; }
            private set { m_mask = value; }
        }

        /// <summary>
        /// Constructor of the attribute.
        /// </summary>
        public SelectionAttribute(SelectMask mask)
        {
            this.Mask = mask;
        }
    }
}
