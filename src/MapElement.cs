/*
 * Holds the core state of a map element. The constructor fills in neutral defaults (origin
 * position, unit scale, no flip or rotation, full opacity, visible, middle height) and stores the
 * owning map, which the other partial files pass on to behaviors and copies.
 */
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public partial class MapElement
    {
        #region Attributes

        private XNAMap _ownerMap;

        #endregion

        #region Constructors
        public MapElement(XNAMap ownerMap)
        {
            Position = new Point(0, 0);
            ScaleX = 1.0;
            ScaleY = 1.0;
            FlipHorizontal = false;
            InvertVertical = false;
            AngleGrad = 0.0;
            NombreSprite = "";
            Opacity = 1.0;
            Nombre = "";
            Visible = true;
            _ownerMap = ownerMap;
            HeightPos = MapaFlag.EnumHeightPos.Middle;
        }                
        #endregion

        #region Properties
        public XNAMap OwnerMap
        {
            get { return _ownerMap; }
        }

        /// <summary>
        /// Stays -1 until it is assigned, for example by an ID line read in ReadInfoFromFile.
        /// </summary>
        private int _id = -1;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        #endregion
    }
}
