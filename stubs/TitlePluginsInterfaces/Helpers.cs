// Stand-in for the titling host's helpers for plug-ins: storyboard loading and checks, layout
// parameters from the database and from CSV files, text dependencies, the layout check result
// window and the view model base of the settings dialogs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TablesManagerNS;

namespace TitlePluginsInterfaces
{
    public static class TitleWindowHelper
    {
        public static void EnumAllChildElementsOfType<T>(DependencyObject parent, Action<T> action) where T : DependencyObject
        {
            if (parent == null)
                return;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); ++i)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                    action(t);
                EnumAllChildElementsOfType(child, action);
            }
        }

        /// <summary>Adds the value when the window has an element of that name (or there is no window yet).</summary>
        public static void AddXamlParam(TitlePluginBase plugin, TitleWindowCommon wnd, Dictionary<string, string> xamlParams, string name, string value)
        {
            if (wnd == null || wnd.HasElement(name))
                xamlParams[name] = value;
        }

        public static void CheckStoryboardInternal(UserControl ctrl, string name, List<AbsentElementDesc> absentElements, bool required = true)
        {
            absentElements.Add(new AbsentElementDesc($"<Storyboard x:Key='{name}' />", ctrl.TryFindResource(name) is Storyboard, required));
        }

        public static bool TryLoadStoryboardInternal(UserControl ctrl, string name, out Storyboard sb, out TimeSpan duration)
        {
            sb = ctrl.TryFindResource(name) as Storyboard;
            duration = TimeSpan.Zero;
            if (sb == null)
                return false;
            var natural = sb.Duration.HasTimeSpan ? sb.Duration : sb.CreateClock().NaturalDuration;
            duration = natural.HasTimeSpan ? natural.TimeSpan : TimeSpan.Zero;
            return true;
        }

        public static void LoadStoryboardInternal(UserControl ctrl, string name, out Storyboard sb, out TimeSpan duration)
        {
            if (!TryLoadStoryboardInternal(ctrl, name, out sb, out duration))
                throw new TitlePluginException("There is no storyboard '{0}' in the layout", name);
        }

        /// <summary>Closed when a required element is absent, otherwise Ready.</summary>
        public static void GetPluginState(List<AbsentElementDesc> elements, out PluginState state)
        {
            state = elements.Any(e => e.Required && !e.Present) ? PluginState.Closed : PluginState.Ready;
        }
    }

    /// <summary>Game values as "Game_{name}", team values as "Team_{team id}_{name}" (and "Team_N_{name}" for the selected team).</summary>
    public class StandartXamlParamsSource
    {
        public static readonly string s_gameParamTemplate = "Game_{0}";
        public static readonly string s_teamParamTemplate = "Team_{0}_{1}";

        readonly TablesManager _tablesManager;
        readonly TitlePluginBase _plugin;

        public StandartXamlParamsSource(TablesManager tablesManager, TitlePluginBase plugin)
        {
            _tablesManager = tablesManager;
            _plugin = plugin;
        }

        public void LoadAndPrepareParams(TitleWindowCommon wnd, string selectedTeamId, Dictionary<string, string> xamlParams)
        {
            foreach (var kvp in _tablesManager.GameInfoDict)
                Add(wnd, xamlParams, string.Format(s_gameParamTemplate, kvp.Key), kvp.Value);
            var teams = new Dictionary<string, Dictionary<string, string>>();
            _tablesManager.GetTeamsInfoWithIDs(teams);
            foreach (var team in teams)
                foreach (var kvp in team.Value)
                {
                    Add(wnd, xamlParams, string.Format(s_teamParamTemplate, team.Key, kvp.Key), kvp.Value);
                    if (team.Key == selectedTeamId)
                        Add(wnd, xamlParams, string.Format(s_teamParamTemplate, Constants.s_teamNXamlId, kvp.Key), kvp.Value);
                }
        }

        void Add(TitleWindowCommon wnd, Dictionary<string, string> xamlParams, string name, string value)
        {
            if (!xamlParams.ContainsKey(name))
                TitleWindowHelper.AddXamlParam(_plugin, wnd, xamlParams, name, value);
        }
    }

    /// <summary>Layout values from a CSV file: each line holds a name and its value.</summary>
    public class CSVXamlParamsSource
    {
        readonly TitlePluginBase _plugin;
        ILogger _logger;

        public CSVXamlParamsSource(TitlePluginBase plugin)
        {
            _plugin = plugin;
        }

        public void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        public void LoadAndPrepareParams(string fileName, string delimiter, char quote, TitleWindowCommon wnd, Dictionary<string, string> xamlParams)
        {
            try
            {
                foreach (var line in File.ReadAllLines(fileName))
                {
                    var fields = Split(line, delimiter, quote);
                    if (fields.Count >= 2 && fields[0] != "" && !xamlParams.ContainsKey(fields[0]))
                        TitleWindowHelper.AddXamlParam(_plugin, wnd, xamlParams, fields[0], fields[1]);
                }
            }
            catch (IOException e)
            {
                _logger?.LogText("Unable to read CSV file " + fileName + ". " + e.Message);
            }
        }

        static List<string> Split(string line, string delimiter, char quote)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; ++i)
            {
                if (line[i] == quote)
                {
                    if (quoted && i + 1 < line.Length && line[i + 1] == quote)
                        field.Append(line[++i]);
                    else
                        quoted = !quoted;
                }
                else if (!quoted && string.CompareOrdinal(line, i, delimiter, 0, delimiter.Length) == 0)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    i += delimiter.Length - 1;
                }
                else
                    field.Append(line[i]);
            }
            fields.Add(field.ToString());
            return fields;
        }
    }

    public interface ITextBlockDependencyLoader
    {
        void LoadDependencies(TitleWindowCommon[] windows, Dictionary<string, string> values);
    }

    /// <summary>Fills "{Name}" references in the layouts' texts with the values of those names.</summary>
    public class RegexDepndencyLoader : ITextBlockDependencyLoader
    {
        static readonly Regex s_reference = new Regex(@"\{(\w+)\}");

        public void LoadDependencies(TitleWindowCommon[] windows, Dictionary<string, string> values)
        {
            foreach (var wnd in windows.Where(w => w != null))
            {
                UserControl ctrl;
                wnd.GetUserControl(out ctrl);
                if (ctrl == null)
                    continue;
                Action fill = () => TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(ctrl, tb =>
                {
                    if (!string.IsNullOrEmpty(tb.Text))
                        tb.Text = s_reference.Replace(tb.Text, m => values.TryGetValue(m.Groups[1].Value, out var v) ? v : m.Value);
                });
                if (ctrl.Dispatcher.CheckAccess())
                    fill();
                else
                    ctrl.Dispatcher.Invoke(fill);
            }
        }
    }

    /// <summary>Shows the result of a layout check.</summary>
    public class CheckingResultWindow : Window
    {
        public CheckingResultWindow(List<AbsentElementDesc> elements, string fileName)
        {
            Title = "Layout check: " + Path.GetFileName(fileName);
            Width = 500;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Content = new ListBox
            {
                ItemsSource = elements.Select(e => (e.Present ? "OK       " : e.Required ? "MISSING  " : "absent   ") + e.Description).ToList()
            };
        }
    }

    public abstract class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errors.Count > 0;

        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errors;
            return propertyName != null && _errors.TryGetValue(propertyName, out errors) ? errors : null;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);
        protected void OnPropertyChanged(string propertyName) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected void AddError(string propertyName, string error)
        {
            List<string> errors;
            if (!_errors.TryGetValue(propertyName, out errors))
                _errors.Add(propertyName, errors = new List<string>());
            errors.Add(error);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        protected void ClearErrors(string propertyName)
        {
            if (_errors.Remove(propertyName))
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
