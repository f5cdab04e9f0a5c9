/*
 * Compares two items by the value one property descriptor reads from each, using the non-generic
 * default comparer, and negates the result for descending order; DataGridElementComparerCollection
 * chains several of these.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace NorlaDor
{
    class DataGridElementComparer<T> : IComparer<T>
    {
        private readonly bool descending;
        private readonly PropertyDescriptor property;

        public bool Descending { get { return descending; } }

        public PropertyDescriptor Property { get { return property; } }

        public DataGridElementComparer(PropertyDescriptor property, bool descending)
        {
            if (property == null)
                throw new ArgumentNullException("property");
            this.descending = descending;
            this.property = property;
        }

        public int Compare(T x, T y)
        {

             // Comparer.Default orders null before any non-null value and throws ArgumentException
             // when neither value implements IComparable.
             var r = System.Collections.Comparer.Default.Compare(property.GetValue(x), property.GetValue(y));
            return descending ? 0 - r : r;
        }
    }
}
