/*
 * Checks sorting of DataGridBindingList<T> through the IBindingList and IBindingListView
 * interfaces. It covers single-column and multi-column order, the reported sort state, the life of
 * SortDescriptions and the change notifications, using a fresh four-row list in each test.
 */
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace NorlaDor.Tests
{
    public class DataGridBindingListTests
    {
        private class Row
        {
            public Row(int job, string serial)
            {
                Job = job;
                Serial = serial;
            }

            public int Job { get; set; }

            public string Serial { get; set; }
        }

        private static readonly PropertyDescriptorCollection Properties = TypeDescriptor.GetProperties(typeof(Row));

        /// <summary>
        /// Jobs 2, 1, 2, 1 and serials B, C, A, A give ties in both columns. A one-column sort
        /// therefore leaves equal rows, and a second column has ties to break.
        /// </summary>
        private static DataGridBindingList<Row> Rows()
        {
            var rows = new DataGridBindingList<Row>();
            rows.Add(new Row(2, "B"));
            rows.Add(new Row(1, "C"));
            rows.Add(new Row(2, "A"));
            rows.Add(new Row(1, "A"));
            return rows;
        }

        [Fact]
        public void SortByOneColumnDescendingAsTheGridAsksIt()
        {
            IBindingList rows = Rows();
            rows.ApplySort(Properties["Serial"], ListSortDirection.Descending);

            // The two A rows tie, so only serials are compared and the order between those two
            // rows is left unchecked.
            Assert.Equal(new[] { "C", "B", "A", "A" }, rows.Cast<Row>().Select(r => r.Serial));
            Assert.True(rows.IsSorted);
            Assert.Equal(ListSortDirection.Descending, rows.SortDirection);
            Assert.Equal("Serial", rows.SortProperty.Name);
        }

        [Fact]
        public void SecondColumnBreaksTiesOfTheFirst()
        {
            var rows = Rows();
            rows.ApplySort(new ListSortDescriptionCollection(new[]
            {
                new ListSortDescription(Properties["Job"], ListSortDirection.Ascending),
                new ListSortDescription(Properties["Serial"], ListSortDirection.Descending)
            }));

            // Trace: ascending Job puts 1C and 1A before 2B and 2A, then descending Serial orders
            // each group, C before A and B before A. SortDirection reports the direction of the
            // first description.
            Assert.Equal(new[] { "1C", "1A", "2B", "2A" }, rows.Select(r => r.Job + r.Serial));
            Assert.Equal(ListSortDirection.Ascending, ((IBindingList)rows).SortDirection);
        }

        [Fact]
        public void SortDescriptionsAreNullUntilASortIsAppliedAndAfterItIsRemoved()
        {
            var rows = Rows();
            IBindingListView view = rows;
            Assert.Null(view.SortDescriptions);

            view.ApplySort(new ListSortDescriptionCollection(new[] { new ListSortDescription(Properties["Job"], ListSortDirection.Ascending) }));
            Assert.Equal("Job", Assert.Single(view.SortDescriptions.Cast<ListSortDescription>()).PropertyDescriptor.Name);

            view.RemoveSort();
            Assert.Null(view.SortDescriptions);
        }

        [Fact]
        public void ListChangedIsRaisedOnceAsAResetAfterSorting()
        {
            var rows = Rows();
            var changes = new System.Collections.Generic.List<ListChangedType>();
            rows.ListChanged += (sender, e) => changes.Add(e.ListChangedType);

            ((IBindingList)rows).ApplySort(Properties["Job"], ListSortDirection.Ascending);

            // Sorting raises a single Reset rather than one change per moved row, and event
            // raising is still on afterwards.
            Assert.Equal(ListChangedType.Reset, Assert.Single(changes));
            Assert.True(rows.RaiseListChangedEvents);
        }
    }
}
