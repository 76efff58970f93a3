using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Pegasus.Client.Core.Controls
{
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Adds the items one by one, raising an Add for each, so handlers attach to every item and
        /// WPF takes the change.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }
}
