/*
 * Wraps the root EvmeraPathPerson in one PathViewModel and exposes it as a collection that holds
 * just that one item, so the whole tree is reached through this single element.
 */
using System.Windows;

namespace brireRo
{
    public class FamilyTopPathViewModel
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<PathViewModel> _pathListCollection;
        private readonly PathViewModel _PathList;

        public FamilyTopPathViewModel(EvmeraPathPerson rootPathPerson)
        {

            _PathList = new PathViewModel(rootPathPerson);
            // The collection always holds exactly one element, and the class offers no way to add
            // or remove items.
            _pathListCollection = new System.Collections.ObjectModel.ObservableCollection<PathViewModel>(new PathViewModel[]    { _PathList });

        }

        public System.Collections.ObjectModel.ObservableCollection<PathViewModel> PathListCollection
        {
            get { return _pathListCollection; }
        }
    }
}
