/*
 * Combines an ordered list of sort descriptions into one comparer. The constructor turns each
 * description into a DataGridElementComparer, and Compare tries them in that order. The first
 * entry therefore acts as the primary key, and later entries only break ties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NorlaDor
{
    class DataGridElementComparerCollection<T> : IComparer<T>
    {
        readonly ListSortDescriptionCollection sorts;
        readonly DataGridElementComparer<T>[] comparers;

        internal ListSortDescriptionCollection Sorts { get { return sorts; } }

        internal DataGridElementComparerCollection(ListSortDescriptionCollection sorts)
        {
            if (sorts == null)
                throw new ArgumentNullException("sorts");
            this.sorts = sorts;

            var l = new List<DataGridElementComparer<T>>();
            foreach (ListSortDescription s in sorts)
                l.Add(new DataGridElementComparer<T>(s.PropertyDescriptor, s.SortDirection == ListSortDirection.Descending));
            comparers = l.ToArray();
        }

        /// <summary>
        /// With an empty description list, PrimaryProperty is null, PrimaryDirection is ascending,
        /// and Compare returns 0 for every pair.
        /// </summary>
        internal PropertyDescriptor PrimaryProperty { get { return comparers.Length == 0 ? null : comparers[0].Property; } }

        internal ListSortDirection PrimaryDirection { get { return comparers.Length == 0 ? ListSortDirection.Ascending : comparers[0].Descending ? ListSortDirection.Descending : ListSortDirection.Ascending; } }

        int IComparer<T>.Compare(T x, T y)
        {
            for (var i = 0; i < comparers.Length; ++i)
            {
                var r = comparers[i].Compare(x, y);
                // The first non-zero result decides. Sorting by A ascending then B descending,
                // items with A 1 and 2 are settled by A, and items that both have A 1 are settled
                // by B.
                if (r != 0) return r;
            }
            return 0;
        }
    }
}
