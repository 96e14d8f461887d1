/*
 * Wraps a root search node in a SearchViewModel and exposes that wrapper through an observable
 * list.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace brireRo
{
    public class FamilyTreeSearchViewModelList
    {
        private readonly ObservableCollection<SearchViewModel> _quickscanList;

        private readonly SearchViewModel _rootSearchNodes;

        public FamilyTreeSearchViewModelList(EvmeraSearchNodes rootSearchNodes)
        {
            _rootSearchNodes = new SearchViewModel(rootSearchNodes);
            // The list starts with exactly one item, the wrapped root, and nothing in this class
            // adds more.
            _quickscanList = new ObservableCollection<SearchViewModel>(
                new[] { _rootSearchNodes });

        }

        public ObservableCollection<SearchViewModel> QuickScanList
        {
            get { return _quickscanList; }
        }
    }
}
