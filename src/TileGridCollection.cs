/*
 * Holds a list of tile grids and finds them by name or by nearness to a point. Every name lookup
 * ignores case, and Add refuses a second grid whose name matches an existing one that way, so
 * names stay unique. Enumeration walks the list in insertion order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public class TileGridCollection : System.Collections.IEnumerable
    {
        private List<TileGrid> _list = new List<TileGrid>();

        /// <summary>
        /// Returns the first grid whose name matches index ignoring case, or null when none does; a
        /// null index throws when ToUpper is called on it.
        /// </summary>
        public TileGrid this[string index]
        {
            get
            {
                foreach (TileGrid item in _list)
                    if (string.Compare(item.Name, index.ToUpper(), true) == 0)
                        return item;
                return null;
            }
        }

        public void Add(TileGrid tile)
        {
            // Uniqueness uses the same case-insensitive comparison, so adding "Floor" after
            // "FLOOR" throws.
            if (ExistName(tile.Name))
                throw new Exception("El nombre " + tile + " ya existe");

            this._list.Add(tile);
        }

        public bool ExistName(string name)
        {
            foreach (TileGrid item in _list)
                if (string.Compare(item.Name, name, true) == 0)
                    return true;
            return false;
        }

        public TileGrid GetByName(string name)
        {
            foreach (TileGrid item in _list)
                if (string.Compare(item.Name, name, true) == 0)
                    return item;
            return null;
        }

        public TileGrid GetTileGridByPosition(Point position, double detectionDistance)
        {
            // Returns the first grid in insertion order whose origin is within detectionDistance
            // of position, inclusive, which is not necessarily the closest one; null if none is.
            foreach (TileGrid item in _list)
                if (Linea.GetDistance(item.Origin, position) <= detectionDistance)
                    return item;
            return null;
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        #endregion
    }
}
