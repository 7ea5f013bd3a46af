/*
 * Appends each element of source to dest in order. Source is left unchanged and nothing checks for
 * duplicates already in dest.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ProjectMercury.Emitters;


namespace XnaAnimationCreator
{
    public partial class MapElement
    {
        #region FunctionsForExtrasOfMap

        public static void AddListToOther(List<MapElement> source, List<MapElement> dest)
        {
            foreach (MapElement me in source)
                dest.Add(me);
        }

        #endregion
    }
}
