using System.Collections.ObjectModel;

namespace brireRo
{
    /// <summary>
    /// Exposes the quick-scan tree to the tree view as a collection whose one entry is the
    /// wrapped root.
    /// </summary>
    public class EvmeraFamilyTreeViewModel
    {
        public readonly ObservableCollection<EvmeraPersonViewModel> _quickscan;
        private readonly EvmeraPersonViewModel _rootPerson;

        public EvmeraFamilyTreeViewModel(EvmeraPerson rootPerson)
        {
            _rootPerson = new EvmeraPersonViewModel(rootPerson);
            _quickscan = new ObservableCollection<EvmeraPersonViewModel>(new[] { _rootPerson });
        }
    }
}
