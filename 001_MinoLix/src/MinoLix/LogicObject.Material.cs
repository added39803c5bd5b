using MinoLix.Game;

namespace MinoLix
{
    /// <summary>
    /// The material hooks of every object of the house model.
    /// </summary>
    public partial class LogicObject : IMaterialChange
    {
        #region Material
        /// <summary>
        /// Loads the material if it is not loaded yet and applies it through ChangeMaterialPure
        /// once it is ready; false for a null material.
        /// </summary>
        public virtual bool ChangeMaterial(EmMaterial mat, object data = null)
        {
            return Sington<MaterialManager>.Instance().AsyncLoadMaterial(mat, this, ChangeMaterialPure, data);
        }

        /// <summary>
        /// Applies a loaded material; the base has no surface to paint.
        /// </summary>
        protected virtual void ChangeMaterialPure(EmMaterial mat, object data)
        {
        }
        #endregion
    }
}
