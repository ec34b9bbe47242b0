/*
 * Keeps a List<T> behind a ReaderWriterLock and raises CollectionChanged for every change. Each
 * handler that belongs to a DispatcherObject is moved onto that object's WPF dispatcher thread.
 * Queries take the shared reader lock and changes take the exclusive writer lock. Events are
 * raised while the writer lock is still held, so each handler has run or been queued before
 * another thread can change the list.
 */
using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace JaldaVo
{
    public class ObservableList<T> : IObservableList<T>
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// Walks the invocation list one handler at a time so each can go to its own thread. A
        /// handler is called directly when its Target is not a DispatcherObject, as with static
        /// handlers whose Target is null, or when its dispatcher is the current thread.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged == null)
            {
                return;
            }

            foreach (NotifyCollectionChangedEventHandler handler in CollectionChanged.GetInvocationList())
            {
                DispatcherObject dispatcherObject = handler.Target as DispatcherObject;
                if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                {
                    // Reset is delivered with synchronous Invoke, so the caller blocks until the
                    // handler has run on the dispatcher thread. Every other action is queued with
                    // BeginInvoke, and this method returns without waiting.
                    if (args.Action == NotifyCollectionChangedAction.Reset)
                    {
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, args);
                    }
                    else
                    {
                        dispatcherObject.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, handler, this, args);
                    }
                }
                else
                {
                    handler(this, args);
                }
            }
        }
        /// <summary>
        /// Backing store; every member except the enumerators and IsReadOnly reaches it through
        /// sync.
        /// </summary>
        IList<T> collection = new List<T>();
        /// <summary>
        /// Readers share the lock and writers hold it alone. Every acquire passes Timeout.Infinite,
        /// so callers wait without limit.
        /// </summary>
        ReaderWriterLock sync = new ReaderWriterLock();

        public ObservableList()
        {
        }

        public void Add(T item)
        {
            sync.AcquireWriterLock(Timeout.Infinite);
            try
            {
                collection.Add(item);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            }
            finally
            {
                sync.ReleaseWriterLock();
            }
        }

        public void AddRange(List<T> list)
        {
            // Holds the writer lock across the whole batch, so no other thread sees or changes the
            // list midway. A null list throws inside the try, and the lock is still released.
            sync.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Reports each item of the batch in its own Add event.
                foreach (T item in list)
                {
                    collection.Add(item);
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
                }
            }
            finally
            {
                sync.ReleaseWriterLock();
            }
        }

        public void Clear()
        {
            sync.AcquireWriterLock(Timeout.Infinite);
            try
            {
                collection.Clear();
                // Reset carries no removed items, and it is the one action OnCollectionChanged
                // delivers synchronously.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            finally
            {
                sync.ReleaseWriterLock();
            }
        }

        public bool Contains(T item)
        {
            sync.AcquireReaderLock(Timeout.Infinite);
            try
            {
                return collection.Contains(item);
            }
            finally
            {
                sync.ReleaseReaderLock();
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Takes the writer lock rather than the reader lock, so copying also shuts out
            // concurrent readers.
            sync.AcquireWriterLock(Timeout.Infinite);
            try
            {
                collection.CopyTo(array, arrayIndex);
            }
            finally
            {
                sync.ReleaseWriterLock();
            }
        }

        public int Count
        {
            get
            {
                sync.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    return collection.Count;
                }
                finally
                {
                    sync.ReleaseReaderLock();
                }
            }
        }

        public bool IsReadOnly
        {
            get { return collection.IsReadOnly; }
        }

        public bool Remove(T item)
        {
            sync.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Finds the index first because the Remove event carries the position the item
                // had. An absent item returns false and raises nothing. With duplicates, IndexOf
                // and Remove both act on the first match.
                int index = collection.IndexOf(item);
                if (index == -1)
                    return false;
                bool result = collection.Remove(item);
                if (result)
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
                return result;
            }
            finally
            {
                sync.ReleaseWriterLock();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return collection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return collection.GetEnumerator();
        }

        #region IList<T> Members

        public int IndexOf(T item)
        {
            sync.AcquireReaderLock(System.Threading.Timeout.Infinite);
            try
            {
                return collection.IndexOf(item);
            }
            finally
            {
                sync.ReleaseReaderLock();
            }
        }

        public void Insert(int index, T item)
        {
            sync.AcquireWriterLock(Timeout.Infinite);
            try
            {
                collection.Insert(index, item);
                // The Add event here carries the insert index, while Add reports only the item.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            }
            finally
            {
                sync.ReleaseWriterLock();
            }
        }

        public void RemoveAt(int index)
        {
            sync.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // An index at or past Count is ignored silently: with Count 3, RemoveAt(3) returns
                // with no change and no event.
                if (collection.Count == 0 || collection.Count <= index)
                    return;

                // The item is read before removal so the Remove event can name it.
                T item = collection[index];

                collection.RemoveAt(index);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            }
            finally
            {
                sync.ReleaseWriterLock();
            }

        }

        public T this[int index]
        {
            get
            {
                sync.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    // The getter has no range guard, so a bad index throws from the inner list.
                    return collection[index];
                }
                finally
                {
                    sync.ReleaseReaderLock();
                }
            }
            set
            {
                sync.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    // This is the same silent guard as RemoveAt: setting index 5 on a two-item
                    // list does nothing.
                    if (collection.Count == 0 || collection.Count <= index)
                        return;

                    // The old item is kept so the Replace event reports both the new and the
                    // replaced value at that index.
                    T oldItem = collection[index];
                    collection[index] = value;
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
                }
                finally
                {
                    sync.ReleaseWriterLock();
                }
            }
        }

        #endregion

    }
}
