/*
 * Wraps an EvmeraPathPerson as a bindable tree node, building child view models for the entry's
 * whole Children subtree once, at construction. Getters and setters delegate to the wrapped entry,
 * and a setter raises PropertyChanged only when the value actually changes. Selecting a node also
 * writes shared global state: it sets EvmeraGlobal.TopPathValue, clears EvmeraGlobal.GnodeDetails,
 * and asks EvmeraGlobal.TreePagexaml to search its quick-scan or deep-scan tree, chosen by
 * ScanName, for a matching node.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace brireRo
{
    /// <summary>
    /// View model for one folder-tree entry. Every property reads and writes straight through to
    /// the wrapped EvmeraPathPerson, so two view models over the same entry see the same values.
    /// </summary>
    public class PathViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the private constructor when this node is built as a child; stays null for nodes
        /// built through the public constructor.
        /// </summary>
        private readonly PathViewModel _parent;
        public EvmeraPathPerson _PathPerson;
        public ImageSource TempSysIcon;
        
        public bool IsSelected
        {
            get
            {
                return _PathPerson.IsSelected;
            }
            set
            {
                if (value != _PathPerson.IsSelected)
                {
                    try
                    {
                        _PathPerson.IsSelected = value;

                        NotifyPropertyChanged("IsSelected");
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("IsSelected");
                    }
                }
                // This check runs after the change test, so setting true on a node that is already
                // selected repeats the global lookup even though no PropertyChanged is raised.
                if (_PathPerson.IsSelected == true)
                {
                    try
                    {
                        // TopPathValue is set for any selected node, even when ScanName matches
                        // neither branch below and no lookup happens.
                        EvmeraGlobal.TopPathValue = true;

                        if(_PathPerson.ScanName=="QuickScan")
                        {
                            // GnodeDetails is cleared before each lookup in either tree.
                            EvmeraGlobal.GnodeDetails.Clear();

                            // A probe object carries only this entry's Name, dwSelfNum and
                            // CurrentAddress into the search.
                            EvmeraPerson rTemp = new EvmeraPerson();

                            rTemp.Name = _PathPerson.Name;
                            rTemp.dwSelfNum = _PathPerson.dwSelfNum;
                            rTemp.CurrentAddress = _PathPerson.CurrentAddress;

                            EvmeraGlobal.TreePagexaml.GotNode = false;
                            
                            // The search starts from the children of the first quick-scan root; if
                            // that root collection is empty, the indexing throws and the catch
                            // below shows a message box instead.
                            EvmeraGlobal.TreePagexaml.IsselectedFromIndex(EvmeraGlobal.TreePagexaml._familyTree._quickscan[0]._children, rTemp);
                        }
                        else if (_PathPerson.ScanName == "DeepScan")
                        {
                            EvmeraGlobal.GnodeDetails.Clear();

                            DeepScanNodes temp = new DeepScanNodes();

                            temp.Name = _PathPerson.Name;
                            temp.dwSelfNum = _PathPerson.dwSelfNum;
                            temp.CurrentAddress = _PathPerson.CurrentAddress;

                            EvmeraGlobal.TreePagexaml.GotNode = false;
                            // The deep-scan branch mirrors the quick-scan one but uses a
                            // DeepScanNodes probe and the deep-scan tree's _ChildrenDeep.
                            EvmeraGlobal.TreePagexaml.IsselectedFromIndexDeep(EvmeraGlobal.TreePagexaml._familyTreeDeepSCan._quickscan[0]._ChildrenDeep, temp);

                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("_PathPerson.IsSelected");
                    }
                }
            }
        }
        public string Name
        {
            get
            {
                return _PathPerson.Name;
            }

            set
            {
                if (value != _PathPerson.Name)
                {
                    _PathPerson.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public Visibility IsVisibility
        {
            get
            {
                return _PathPerson.IsVisibility;
            }

            set
            {
                if (value != _PathPerson.IsVisibility)
                {
                    _PathPerson.IsVisibility = value;
                    NotifyPropertyChanged("IsVisibility");
                }
            }
        }
        public string ScanName
        {
            get
            {
                return _PathPerson.ScanName;
            }

            set
            {
                if (value != _PathPerson.ScanName)
                {
                    _PathPerson.ScanName = value;
                    NotifyPropertyChanged("ScanName");
                }
            }
        }
        /// <summary>
        /// CurrentAddress, SelfNum and Path are read-only here, so bindings cannot change them
        /// through this view model.
        /// </summary>
        public IntPtr CurrentAddress
        {
            get
            {
                return _PathPerson.CurrentAddress;
            }
        }

        public UInt32 SelfNum
        {
            get
            {
                return _PathPerson.dwSelfNum;
            }
        }
        public String Path
        {
            get
            {
                return _PathPerson.path;
            }
        }
        /// <summary>
        /// Holds a snapshot taken at construction, so entries added to _PathPerson.Children later
        /// do not appear unless this collection is changed directly.
        /// </summary>
        public ObservableCollection<PathViewModel> _childrenList;

        public ObservableCollection<PathViewModel> ChildrenList
        {
            get
            {
                return _childrenList;
            }
        }

        public PathViewModel(EvmeraPathPerson PathPerson)
            : this(PathPerson, null)
        {
        }

        private PathViewModel(EvmeraPathPerson PathPerson, PathViewModel parent)
        {
            _PathPerson = PathPerson;
            _parent = parent;

            // Each child is built with this node as its parent, and that child's constructor
            // repeats the step for its own children, so the whole subtree is mirrored.
            _childrenList = new ObservableCollection<PathViewModel>(
                (from child in _PathPerson.Children
                 select new PathViewModel(child, this)).ToList<PathViewModel>());

        }

        /// <summary>
        /// Raises PropertyChanged with the name "Students", whatever collection sent the event.
        /// </summary>
        public void Students_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("Students");
        }

        public void DoubleClickMethod()
        {
        }

        public void Submit()
        {

        }
        public ICommand SubmitCommand
        {
            get
            {
                // The command is created on first access and cached, so every later read returns
                // the same RelayCommand instance.
                if (_SubmitCommand == null)
                    _SubmitCommand = new RelayCommand(param => this.Submit(), null);
                return _SubmitCommand;
            }
        }
        private ICommand _SubmitCommand;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        private DeepScanNodes topPath;
    } 
}
