/*
 * Keeps a bindable list that sorts by one or several properties by rearranging its own items, not
 * by exposing a sorted view. Single-column requests from ApplySortCore become a one-entry
 * description collection passed to ApplySort. ApplySort builds a
 * DataGridElementComparerCollection, reorders the items and stores the comparer in sorts, and
 * every sort-state property reads back from it. RemoveSortCore clears sorts but leaves the items
 * in their sorted order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace NorlaDor
{
    class DataGridBindingList<T> : BindingList<T>, IBindingListView
    {
        /// <summary>
        /// Null means unsorted. Otherwise it holds the last sort that finished, and IsSortedCore,
        /// SortDirectionCore, SortPropertyCore and SortDescriptions are all answered from it.
        /// </summary>
        private DataGridElementComparerCollection<T> sorts;

        protected override bool IsSortedCore
        {
            get { return sorts != null; }
        }

        protected override void RemoveSortCore()
        {
            sorts = null;
        }

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        protected override ListSortDirection SortDirectionCore
        {
            get { return sorts == null ? ListSortDirection.Ascending : sorts.PrimaryDirection; }
        }

        protected override PropertyDescriptor SortPropertyCore
        {
            get { return sorts == null ? null : sorts.PrimaryProperty; }
        }

        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            ApplySort(new ListSortDescriptionCollection(new[] { new ListSortDescription(prop, direction) }));
        }



        #region IBindingListView Members

        public void ApplySort(ListSortDescriptionCollection sortCollection)
        {
            var prevRaiseListChangedEvents = RaiseListChangedEvents;
            // Off so that each SetItem below raises no ListChanged event of its own. The finally
            // block restores the old setting and raises one reset for the whole reorder, even when
            // the comparer throws.
            RaiseListChangedEvents = false;
            try
            {
                var comparer = new DataGridElementComparerCollection<T>(sortCollection);

                // The list is sorted as a copy and written back, so bound controls keep the same
                // list instance. List<T>.Sort is not stable, so items equal on every key may trade
                // places.
                var items = new List<T>(this);
                items.Sort(comparer);
                var i = 0;
                foreach (var item in items)
                    SetItem(i++, item);

                // Set only after every item is written, so a throwing comparer leaves the previous
                // sort state in place.
                sorts = comparer;
            }
            finally
            {
                RaiseListChangedEvents = prevRaiseListChangedEvents;
                ResetBindings();
            }
        }

        string IBindingListView.Filter
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        void IBindingListView.RemoveFilter()
        {
            throw new NotImplementedException();
        }

        ListSortDescriptionCollection IBindingListView.SortDescriptions
        {
            get { return sorts == null ? null : sorts.Sorts; }
        }

        bool IBindingListView.SupportsAdvancedSorting
        {
            get { return true; }
        }

        bool IBindingListView.SupportsFiltering
        {
            get { return false; }
        }

        #endregion
    }
}
