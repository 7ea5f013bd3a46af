/*
 * Declares an empty internal class named MapLibrary.
 */
namespace XnaAnimationCreator
{
    class MapLibrary
    {
    }
}
