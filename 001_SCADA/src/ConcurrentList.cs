/*
 * A list shared between threads: every member locks the same private object, so each single call
 * sees and leaves the inner List<T> consistent. GetAndRemoveAt and GetAndRemoveRange read and
 * remove inside one lock, so two threads cannot take the same items. Separate calls are not atomic
 * together, and the list can change between a Count check and a later GetAt. Most out-of-range
 * reads give default(T) or an empty result, and out-of-range removals do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SCADA
{
    /// <summary>
    /// 同步的List
    /// </summary>
    public class ConcurrentList<T>
    {
        private readonly List<T> _list;
        /// <summary>
        /// 同步锁对象
        /// </summary>
        private readonly object _syncRoot;
        public ConcurrentList()
        {
            _syncRoot = new object();

            _list = new List<T>();
        }
        public T this[int index]
        {
            get
            {
                lock (_syncRoot)
                {
                    // Unlike List<T>, an index outside 0..Count-1 returns default(T), so a null or
                    // zero result can mean either a stored default or a missing entry.
                    if (index < 0 || index >= _list.Count)
                        return default(T);

                    return _list[index];
                }
            }
        }

        public int Count
        {
            get
            {
                int result = 0;
                lock (_syncRoot)
                {
                    result = _list.Count;
                }
                return result;
            }
        }

        public void Add(T item)
        {
            lock (_syncRoot)
            {
                _list.Add(item);
            }
        }
        public void Insert(int index, T item)
        {
            lock (_syncRoot)
            {
                _list.Insert(index, item);
            }
        }

        public void AddRange(IEnumerable<T> items)
        {
            lock (_syncRoot)
            {
                _list.AddRange(items);
            }
        }

        public T GetAt(int index)
        {
            lock (_syncRoot)
            {
                if (_list.Count <= 0 || index >= _list.Count)
                    return default(T);

                return _list[index];
            }
        }

        /// <summary>
        /// Reading and removing under one lock means the item is gone before any other thread can
        /// read it; an index at or past the end returns default(T) and removes nothing.
        /// </summary>
        public T GetAndRemoveAt(int index)
        {
            lock (_syncRoot)
            {
                if (_list.Count <= 0 || index >= _list.Count)
                    return default(T);

                T temp = _list[index];
                _list.RemoveAt(index);
                return temp;
            }
        }

        public void RemoveAt(int index)
        {
            lock (_syncRoot)
            {
                if (_list.Count <= 0 || index >= _list.Count)
                    return;

                _list.RemoveAt(index);
            }
        }

        public void Remove(T item)
        {
            lock (_syncRoot)
            {
                if (_list.Count <= 0)
                    return;

                _list.Remove(item);
            }
        }

        public void CopyTo(int index, T[] array, int arrayIndex, int count)
        {
            lock (_syncRoot)
            {
                // When index + count passes Count nothing is copied, and array keeps its previous
                // contents.
                if (_list.Count <= 0 || (index + count) > _list.Count)
                    return;

                _list.CopyTo(index, array, arrayIndex, count);
            }
        }

        public T[] GetAndRemoveRange(int index, int count)
        {
            lock (_syncRoot)
            {
                // A range that does not fit returns an empty array and leaves the list untouched.
                // Otherwise the items are copied out before RemoveRange: index 1 and count 2 on
                // [a, b, c, d] return [b, c] and leave [a, d].
                if (_list.Count <= 0 || (index + count) > _list.Count)
                    return new T[0];

                T[] temp = new T[count];

                _list.CopyTo(index, temp, 0, count);

                _list.RemoveRange(index, count);
                return temp;
            }

        }

        public void RemoveRange(int index, int count)
        {
            lock (_syncRoot)
            {
                if (_list.Count <= 0 || (index + count) > _list.Count)
                    return;

                _list.RemoveRange(index, count);
            }
        }

        public T Find(Predicate<T> match)
        {
            lock (_syncRoot)
            {
                return _list.Count <= 0 ? default(T) : _list.Find(match);
            }
        }
        public List<T> FindAll(Predicate<T> match)
        {
            lock (_syncRoot)
            {
                // An empty list gives null, but a non-empty list with no match gives an empty
                // list, so callers must handle both.
                return _list.Count <= 0 ? null : _list.FindAll(match);
            }
        }
        public int BinarySearch(int index, int count, T item, IComparer<T> comparer)
        {
            lock (_syncRoot)
            {
                if ((index < 0) || (index + count > _list.Count))
                    return -1;

                return _list.BinarySearch(index, count, item, comparer);
            }
        }

        public void RemoveAll(Predicate<T> match)

        {
            lock (_syncRoot)
            {
                if (_list.Count <= 0)
                    return;

                _list.RemoveAll(match);
            }
        }

        public void Clear()
        {
            lock (_syncRoot)
            {
                if (_list.Count <= 0)
                    return;

                _list.Clear();
            }
        }

        internal List<T> GetAll()
        {
            lock (_syncRoot)
            {
                // ToList builds a new list under the lock, so the caller can enumerate or change
                // it without the lock; for reference types the items themselves are shared.
                return _list?.Select(t => { return t; })?.ToList();
            }
        }
    }
}
