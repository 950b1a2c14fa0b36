using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalroVex.MercuryCommonViewModels.Utilities
{
    /// <summary>
    /// Helpers for the observable collections the view models bind to.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds each item in order; every addition raises its own CollectionChanged.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
