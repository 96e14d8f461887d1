/*
 * Wraps the root EvmeraSettingsNode in one SettingsViewModel and exposes it through a collection
 * that holds only that root, so the whole settings tree is reached through that single entry.
 */
namespace brireRo
{
    public class SettingsModel
    {
        private readonly System.Collections.ObjectModel.ObservableCollection<SettingsViewModel> _settingsNodeList;
        private readonly SettingsViewModel _rootPerson;

        public SettingsModel(EvmeraSettingsNode rootPerson)
        {

            _rootPerson = new SettingsViewModel(rootPerson);
            _settingsNodeList = new System.Collections.ObjectModel.ObservableCollection<SettingsViewModel>(
                new SettingsViewModel[]    { _rootPerson });

        }

        public System.Collections.ObjectModel.ObservableCollection<SettingsViewModel> SettingsNodeList
        {
            get { return _settingsNodeList; }
        }
    }
}
