using System.Collections.ObjectModel;

namespace brireRo
{
    /// <summary>
    /// Exposes the scanned tree to the view as a collection that always starts with exactly one
    /// top-level entry, the wrapped root.
    /// </summary>
    public class FamilyTreeViewModelDeepList
    {
        private readonly ObservableCollection<ViewModelDeep> _quickscanList;
        private readonly ViewModelDeep _rootDeepScanNodes;

        public FamilyTreeViewModelDeepList(DeepScanNodes rootDeepScanNodes)
        {
            this._rootDeepScanNodes = new ViewModelDeep(rootDeepScanNodes);
            // Must run after the line above, because it reads the field just assigned; in the other order
            // the list would hold null.
            this._quickscanList = new ObservableCollection<ViewModelDeep>( new[] { _rootDeepScanNodes});
        }

        public ObservableCollection<ViewModelDeep> QuickScanList
        {
            get { return this._quickscanList; }
        }
    }
}
