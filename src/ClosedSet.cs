/*
 * Records every node the search has expanded, in order, and rebuilds the final path from the last
 * one.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace XnaAnimationCreator
{
    public class ClosedSet
    {
        List<CNodo> _nodos = new List<CNodo>();
        
        public void Add(CNodo n)
        {
            _nodos.Add(n);
        }

        /// <summary>
        /// Linear scan comparing positions.
        /// </summary>
        public bool Exist(Point position)
        {
            foreach (CNodo n in _nodos)
            {
                if (position == n.Pos)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Walks CameFrom links from the last added node, inserting at the front so the list runs
        /// from start to goal; an empty set throws.
        /// </summary>
        public List<Point> GetCamino()
        {
            List<Point> lPoint = new List<Point>();
            CNodo nodo = _nodos[_nodos.Count - 1];
            lPoint.Insert(0, nodo.Pos);
            while (nodo != null)
            {
                nodo = nodo.CameFrom ;
                if (nodo != null)
                lPoint.Insert(0, nodo.Pos);
            }

            return lPoint;
        }


    }
}
