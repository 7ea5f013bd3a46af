using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;

namespace XnaAnimatorCreator
{
    /// <summary>
    /// Keeps saveable objects looked up by name. Add replaces an entry that has the same name
    /// instead of adding a second one.
    /// </summary>
    public class GalveviaCollection<T> : IEnumerable<T> where T : IGalveviaObject, new()
    {
        List<T> _items = new List<T>();

        public delegate void GalveviaCollectionDelegate(T sender);

        /// <summary>que se llama cuando un elemento es elimnado</summary>
        public event GalveviaCollectionDelegate OnItemRemoved;
        /// <summary>que se llama cuando un elemento es agregado</summary>
        public event GalveviaCollectionDelegate OnItemAdded;

        /// <summary>obtiene un elemento de la lista por su indice</summary>
        public T this[int index] { get { if (index < _items.Count) return _items[index]; return default(T); } }
        /// <summary>obtiene un elemento de la lista por su nombre</summary>
        public T this[string index] { get { return GetByName(index); } }

        /// <summary>cantidad de items que existen en la coleccion</summary>
        public int Count { get { return _items.Count; } }

        /// <summary>
        /// adiciona un elemento a la lista. si existe alguno con este mismo nombre se reemplaza
        /// </summary>
        public void Add(T arg)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                // Case is ignored here, as in Remove(string), Exist and GetByName, so "Door"
                // replaces "DOOR".
                if (string.Compare(arg.Name, _items[i].Name, true) == 0)
                {
                    // Both events fire before the slot is overwritten, so handlers still find the
                    // old item in the collection.
                    if (OnItemRemoved != null) OnItemRemoved(_items[i]);
                    if(OnItemAdded!=null)OnItemAdded(arg);
                    _items[i] = arg;
                    return;
                }
            }
            _items.Add(arg);
            if (OnItemAdded != null) OnItemAdded(arg);
        }
        /// <summary>
        /// elimina los objetos que tengan este nombre
        /// </summary>
        public void Remove(string name)
        {
            // Walking backwards keeps RemoveAt from shifting indexes the loop has not reached yet.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (string.Compare(_items[i].Name, name, true) == 0)
                {
                    if (OnItemRemoved != null) OnItemRemoved(_items[i]);
                    _items.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// elimina el/los objeto de la lista
        /// </summary>
        public void Remove(T arg)
        {
            // Removes every entry with the same exact name and raises OnItemRemoved before each
            // removal.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (_items[i].Name == arg.Name)
                {
                    if (OnItemRemoved != null) OnItemRemoved(_items[i]);
                    _items.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// elimina los elemetnos que debe ser borrados
        /// </summary>
        public void Compact()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (_items[i].ShouldBeDeleted)
                {
                    if (OnItemRemoved != null) OnItemRemoved(_items[i]);
                    _items.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// escribe en el stream la informacion de las texturas
        /// </summary>
        public void WriteInfoInFile(TextWriter w, string headerTag)
        {
            w.WriteLine("<" + headerTag + ">");
            foreach (T item in _items)
                item.WriteInfoInFile(w);
            w.WriteLine("</" + headerTag + ">");
        }
        /// <summary>
        /// lee las texturas, se debe llamar la primera vez
        /// </summary>
        public void ReadInfoFromFile(TextReader r, string headerTag)
        {
            // Reading stops at the closing header tag or at the end of the reader. Each line is
            // upper-cased before the compare, so headerTag must be upper case. "ITEMS" matches
            // "</items>", but "Items" never matches and reading runs to the end.
            _items.Clear();
            string linea = "";
            // This instance supplies FileTag for the compare. A fresh one is made after each add,
            // so no two entries share an object.
            T item = new T();
            while ((linea = r.ReadLine()) != null)
            {
                linea = linea.ToUpper().Trim();
                if (linea == "</" + headerTag + ">")
                    return;
                else if (linea == "<" + item.FileTag.ToUpper() + ">")
                {
                    // The item reads up to its own closing tag. Lines outside an item tag are
                    // skipped.
                    item.ReadInfoFromFile(r);
                    _items.Add(item);
                    item = new T();
                }
            }
        }
        /// <summary>
        /// devuelve true si el objeto existe
        /// </summary>
        public bool Exist(string name)
        {
            foreach (T item in _items)
            {
                if (string.Compare(item.Name, name, true) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// devuelve el objeto de nombre indicado, si no lo encuentra devuelve null
        /// </summary>
        public T GetByName(string name)
        {
            foreach (T item in _items)
            {
                if (string.Compare(item.Name, name, true) == 0)
                    return item;
            }
            // For reference types this is null.
            return default(T);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
