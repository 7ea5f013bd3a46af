/*
 * Keeps search nodes waiting to be expanded in a list sorted by ascending F, with at most one node
 * per position.
 */
using System.Collections.Generic;

namespace XnaAnimationCreator
{
    public class OpenSet
    {
        List<CNodo> _nodos = new List<CNodo>();

        internal List<CNodo> Nodos
        {
            get { return _nodos; }
        }

        /// <summary>
        /// An existing node at the same position is replaced only when the new G is lower;
        /// otherwise the new node is dropped. Insertion goes before the first node with a strictly
        /// greater F, so equal scores stay in arrival order.
        /// </summary>
        public void AddOActualizar(CNodo n)
        {
            for (int i = 0; i < _nodos.Count; i++)
            {
                if (n.Pos == _nodos[i].Pos)
                {
                    if (n.G < _nodos[i].G)
                    {
                        _nodos.RemoveAt(i);
                        // The recursive call no longer finds the position and so takes the sorted
                        // insert.
                        AddOActualizar(n);
                    }
                    return;
                }
            }

            for (int i = 0; i < _nodos.Count; i++)
            {
                if (n.F < _nodos[i].F)
                {
                    _nodos.Insert(i, n);
                    return;
                }
            }

            _nodos.Add(n);
        }

        /// <summary>
        /// Returns the lowest-F node, or null when the set is empty.
        /// </summary>
        public CNodo GetNextAndRemove()
        {
            if (_nodos.Count > 0)
            {
                CNodo next = _nodos[0];
                _nodos.RemoveAt(0);
                return next;
            }
            return null;
        }

        public bool IsEmpty()
        {
            if (_nodos.Count == 0) return true;
            return false;
        }

        public bool Exist(CNodo n)
        {
            foreach (CNodo nod in _nodos)
            {
                if (n.Pos == nod.Pos)
                { return true; }
            }
            return false;
        }

        public bool Exist(Microsoft.Xna.Framework.Point pos)
        {
            foreach (CNodo nod in _nodos)
            {
                if (pos == nod.Pos)
                { return true; }
            }
            return false;
        }



        public void AddOActualizaLista(List<CNodo> nodos)
        {
            foreach (CNodo n in nodos)
            {
                AddOActualizar(n);
            }
        }



    }
}
