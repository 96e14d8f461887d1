/*
 * Adds click-to-sort to a ListView's GridView columns: a header click passes the column's binding
 * path to one shared CustomSorter, which toggles a direction remembered per path, and installs it
 * on the items' default view. Items are compared by reading that named property through
 * reflection.
 */
namespace brireRo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public partial class ListViewSorter : ListView
    {
        private CustomSorter _customSorter = new CustomSorter();
        private ListSortDirection _sortDirection = ListSortDirection.Ascending;

        public ListViewSorter()
        {
            InitializeComponent();
        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is GridViewColumnHeader columnHeader)
                Sort(columnHeader);
        }

        private void Sort(GridViewColumnHeader columnHeader)
        {
            // Only columns whose DisplayMemberBinding is a Binding can be sorted; columns shown
            // through templates are ignored.
            if (columnHeader.Column.DisplayMemberBinding is Binding b)
            {
                ICollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource);
                // The cast requires the default view to be a ListCollectionView, which WPF creates
                // for an IList ItemsSource.
                ListCollectionView lcv = (ListCollectionView)dataView;
                _customSorter.SortPropertyName = b.Path.Path;
                // Assigning CustomSort makes the view re-sort using the direction just toggled by
                // the setter above.
                lcv.CustomSort = _customSorter;
            }
        }


        public class CustomSorter : IComparer
        {
            private string _sortPropertyName;
            private Dictionary<string, ListSortDirection> _dictOfSortDirections = new Dictionary<string, ListSortDirection>();

            public string SortPropertyName
            {
                get { return _sortPropertyName; }
                set
                {
                    _sortPropertyName = value;

                    // if new file property is given
                    if (!_dictOfSortDirections.ContainsKey(_sortPropertyName))
                    {
                        _dictOfSortDirections.Add(_sortPropertyName, ListSortDirection.Ascending);
                    }

                    // Every assignment flips the direction, so a new property is added as
                    // Ascending and flipped at once: the first click on a column sorts Descending,
                    // the second Ascending.
                    _dictOfSortDirections[_sortPropertyName] = _dictOfSortDirections[_sortPropertyName] == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                }
            }

            public int Compare(object x, object y)
            {
                // The property is looked up on x's type only and then read from both items; if it
                // is missing, all items compare equal.
                PropertyInfo propertyInfo = x.GetType().GetProperty(_sortPropertyName);
                if (propertyInfo != null)
                {
                    object xValue = propertyInfo.GetValue(x);
                    object yValue = propertyInfo.GetValue(y);

                    // note: you could test also for null (x == null)
                    if (!(xValue is IComparable) || !(yValue is IComparable))
                        return 0;

                    // Descending order comes from swapping the operands rather than negating the
                    // result.
                    ListSortDirection direction = _dictOfSortDirections[_sortPropertyName];
                    if (direction == ListSortDirection.Ascending)
                        return ((IComparable)xValue).CompareTo(yValue);
                    else
                        return ((IComparable)yValue).CompareTo(xValue);
                }
                return 0;
            }
        }
    }
}
