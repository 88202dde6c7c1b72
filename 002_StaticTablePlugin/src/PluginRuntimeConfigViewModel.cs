/*
 * Holds the runtime settings edited in PluginRuntimeConfigView: a start-up flag copied to and from
 * PluginConfigModel, and replace entries built from a dictionary and written back into a
 * name-to-value dictionary. FromReplacesViewModels should run before AppendToReplaces, because the
 * collection starts empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using TitlePluginsInterfaces;

namespace StaticTablePlugin
{
    public class PluginRuntimeConfigViewModel : ViewModelBase
    {
        private static readonly PropertyChangedEventArgs _pcea_showOnStart = new PropertyChangedEventArgs(nameof(ShowOnStart));

        public ObservableCollection<ReplaceViewModel> ReplacesViewModels => _replacesViewModels;
        private readonly ObservableCollection<ReplaceViewModel> _replacesViewModels = new ObservableCollection<ReplaceViewModel>();

        public bool ShowOnStart
        {
            get => _bShowOnStart;
            set
            {
                _bShowOnStart = value;
                OnPropertyChanged(_pcea_showOnStart);
            }
        }
        private bool _bShowOnStart;

        public void FromPluginConfigModel(PluginConfigModel configModel)
        {
            ShowOnStart = configModel.ShowRuntimeConfigurationOnStart;
        }

        public void ToPluginConfigModel(PluginConfigModel configModel)
        {
            configModel.ShowRuntimeConfigurationOnStart = ShowOnStart;
        }

        public void FromReplacesViewModels(Dictionary<string, ReplaceViewModel> replacesViewModels)
        {
            if (replacesViewModels == null)
            {
                throw new System.ArgumentNullException("replaces must not be null");
            }

            // Clearing first means a repeated call replaces the list rather than appending to it.
            // The entries are the Clone results of the dictionary's values, in its enumeration
            // order.
            _replacesViewModels.Clear();
            foreach (var replace in replacesViewModels.Values)
            {
                _replacesViewModels.Add((ReplaceViewModel)replace.Clone());
            }
        }

        public void AppendToReplaces(Dictionary<string, string> replaces)
        {
            foreach (var replaceVm in _replacesViewModels)
            {
                // Existing keys are overwritten and new ones are added. If two entries share a
                // DesignName, the later one wins; values A then B leave B.
                if (replaces.ContainsKey(replaceVm.DesignName))
                {
                    replaces[replaceVm.DesignName] = replaceVm.SelectedDesignValue;
                }
                else
                {
                    replaces.Add(replaceVm.DesignName, replaceVm.SelectedDesignValue);
                }
            }
        }
    }
}
