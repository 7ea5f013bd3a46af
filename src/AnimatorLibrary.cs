/*
 * Declares a class whose only member is a constructor that does nothing.
 */
namespace XnaAnimationCreator
{
    class AnimatorLibrary
    {
        #region constructor
        public AnimatorLibrary()
        {
        }
        #endregion
    }
}
