using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public partial class MapElement
    {
        #region Getters and Setters for Geometria App

        /// <summary>
        /// Pisos que aplican sus propiedades a este elemento
        /// </summary>
        private Piso _pisos = new Piso();
        /// <summary>
        /// Always returns the same instance, created with the element and never replaced.
        /// </summary>
        public Piso Pisos
        {
            get { return _pisos; }
        }
        #endregion
    }
}
