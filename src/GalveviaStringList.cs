using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace XnaAnimationCreator
{
    //NO TIENE SERIALIZACION, NI TIENE NADA QUE HEREDAR
    //SOLO AGREGA ELEMENTOS SI NO ESTA Y TRATA DE EVITAR CASE SENSITIVE  
    public class GalveviaStringList : IEnumerable
    {
        private List<string> _lista = new List<string>();

        public void Add(string nombre) //SI NO EXISTE 
        {
            // Duplicates are checked ignoring case, like Exists, Contains and Remove.
            if (Contains(nombre) == false)
            {
                _lista.Add(nombre);
            }
        }
        public bool Exists(string str)
        {
            foreach (String s in _lista)
            {
                if (String.Compare(str, s, true) == 0)
                    return true;
            }
            return false;
        }
        public IEnumerator GetEnumerator()
        {
            return _lista.GetEnumerator();
        }
        /// <summary>
        /// Removes every case-insensitive match, scanning backwards so removals do not shift
        /// indexes yet to be checked.
        /// </summary>
        public void Remove(string nombre)
        {
            for (int i = _lista.Count - 1; i >= 0; i--)
            {
                if (String.Compare(_lista[i], nombre, true) == 0)
                {
                    _lista.RemoveAt(i);
                }
            }
        }
        public void Clear() { _lista.Clear(); }

        public bool Contains(string s)
        {
            for (int i = 0; i < _lista.Count; i++)
            {
                if (String.Compare(_lista[i], s, true) == 0)
                    return true;
            }
            return false;

        }

        public int Count { get { return _lista.Count; } }
    }
}
