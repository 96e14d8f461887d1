using System.Collections.ObjectModel;

namespace brireRo
{
    /// <summary>
    /// Exposes the deep-scan tree to the tree view as a collection whose one entry is the wrapped
    /// root.
    /// </summary>
    public class DeepScanFamilyModel
    {
        public readonly ObservableCollection<DeepScanViewModel> _quickscan;
        private readonly DeepScanViewModel _rootDeepScanNodes;

        public DeepScanFamilyModel(DeepScanNodes rootDeepScanNodes)
        {
            _rootDeepScanNodes = new DeepScanViewModel(rootDeepScanNodes);
            _quickscan = new ObservableCollection<DeepScanViewModel>(new[] { _rootDeepScanNodes });
        }

        public ObservableCollection<DeepScanViewModel> QuickScan
        {
            get { return _quickscan; }
        }
    }
}
