/*
 * Keeps a list of named objects of one type. Adding an object whose name is already present swaps
 * it in at the same position, and Add, Remove and Compact raise OnItemAdded and OnItemRemoved
 * around each change. Objects are written as a block between <headerTag> and </headerTag> lines.
 * They are read back by creating fresh instances and handing the reader to each one when its
 * FileTag line appears, and reading bypasses both the events and the name check. Name lookups
 * differ in case handling: Exist and Remove(string) ignore case, while Add, Remove(T) and
 * GetByName compare exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace XnaAnimationCreator
{
    /// <summary>
    /// The new() constraint lets ReadInfoFromFile create a blank instance for each block it meets.
    /// </summary>
    public class GalveviaCollection<T> : IEnumerable<T> where T : IGalveviaObject, new() //we'll store only classes with this interface.
    {
        public delegate void GalveviaCollectionDelegate(T sender);
        public event GalveviaCollectionDelegate OnItemRemoved;
        public event GalveviaCollectionDelegate OnItemAdded;
        private List<T> _items = new List<T>();

        /// <summary>
        /// An index at or past Count returns default(T) rather than throwing.
        /// </summary>
        public T this[int index] { get { if (index < _items.Count) return _items[index]; return default(T); } }
        public T this[string index] { get { return GetByName(index); } }
        public int Count { get { return _items.Count; } }
        public void Add(T arg)
        {
            for (int i = 0; i < _items.Count; i++) //Replaces an item if name exists..
            {
                // Passing the same instance that is already stored does nothing, so no event
                // fires.
                if ((object)_items[i] == (object)arg)
                    return;
                if (arg.Name == _items[i].Name)
                {
                    // Both events fire before the slot is overwritten, so handlers still see the
                    // old item in the collection.
                    if (OnItemRemoved != null)
                        OnItemRemoved(_items[i]);

                    if (OnItemAdded != null)
                        OnItemAdded(arg);

                    _items[i] = arg;
                    return;

                }
            }
            _items.Add(arg);
            if (OnItemAdded != null)
                OnItemAdded(arg);
        }
        public void Remove(string name)
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited; every
            // case-insensitive match is removed, each after its OnItemRemoved call.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (String.Compare(_items[i].Name, name, true) == 0)
                {
                    if (OnItemRemoved != null)
                        OnItemRemoved(_items[i]);

                    _items.RemoveAt(i);
                }
            }
        }
        public void Remove(T arg)
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (_items[i].Name == arg.Name)
                {
                    if (OnItemRemoved != null)
                        OnItemRemoved(_items[i]);

                    _items.RemoveAt(i);
                }
            }
        }
        public void Compact()
        {
            // Drops every item flagged ShouldBeDeleted, such as a Clock that reached its tick
            // count, raising OnItemRemoved for each before it leaves the list.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (_items[i].ShouldBeDeleted)
                {
                    if (OnItemRemoved != null)
                        OnItemRemoved(_items[i]);

                    _items.RemoveAt(i);
                }
            }
        }
        public void WriteInfoInFile(TextWriter w, String headerTag)
        {
            w.WriteLine("<" + headerTag + ">");
            foreach (T item in _items)
            {
                item.WriteInfoInFile(w);
            }
            w.WriteLine("</" + headerTag + ">");
        }
        public void ReadInfoFromFile(TextReader r, String headerTag)
        {
            // Clearing raises no OnItemRemoved for the old items.
            _items.Clear();
            String line;
            T item = new T();

            while ((line = r.ReadLine()) != null)
            {
                // Lines are upper-cased, so the closing tag matches only if headerTag is passed in
                // upper case; the opening header and any other line fall through and are skipped.
                line = line.ToUpper().Trim();
                if (line == "</" + headerTag + ">")
                    return;
                if (line == "<" + item.FileTag.ToUpper() + ">")
                {
                    // The item consumes lines up to its own closing tag; a new instance is made
                    // after each add, so entries never share an object.
                    item.ReadInfoFromFile(r);
                    _items.Add(item);
                    item = new T();
                }
            }
        }
        public bool Exist(String name)
        {
            foreach (T item in _items)
            {
                if (String.Compare(item.Name, name, true) == 0)
                    return true;
            }
            return false;
        }
        public T GetByName(String name)
        {
            foreach (T item in _items)
            {
                // Two-argument Compare is case-sensitive, unlike Exist; the first match wins, and
                // no match yields default(T).
                if (String.Compare(item.Name, name) == 0)
                    return item;
            }
            return default(T);
        }
        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion
    }
}
