/*
 * Combines list access with change notifications, so bound views follow edits.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace JaldaVo
{
    public interface IObservableList<T> : IList<T>, INotifyCollectionChanged
    {
    }
}
