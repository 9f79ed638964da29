/*
 * An extension that copies the items of any sequence, in order, into a new ObservableCollection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TaldeNex.RalbeZo.Framework.Helpers
{
    public static class CollectionHelper
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }
    }
}
