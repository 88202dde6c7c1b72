// Stand-in for the titling host's title window bases: a window is the user's layout (a XAML file
// whose root is a UserControl holding a Canvas named "mainCanvas") loaded at run time; named
// TextBlocks and Images take values by name and named Storyboard resources are played frame by
// frame by seeking them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Loads a layout from a XAML file whose root must be a UserControl holding a Canvas named
    /// "mainCanvas", measures and arranges it, then calls the derived window's ResetCtrls,
    /// FillRestrictedNames and LoadCtrls hooks in that order. The setters find elements by name and
    /// run on the control's Dispatcher, and they do nothing until a layout has been loaded.
    /// TitleWindowBaseExt collects every StoryboardDesc&lt;T&gt; field of the window, across its
    /// base types, by reflection and loads their storyboards with the layout. For a slot, Find
    /// prefers the storyboard whose Key matches the tag, then a keyless one, then the first of that
    /// type. SetAnimationFrames restarts and pauses a slot's storyboard only when its type changes,
    /// then seeks it to CurrFrame times Constants.s_frameDuration milliseconds. TableWindowBase
    /// pairs the places CellA_i and CellB_i until either is missing, and gives each place its own
    /// copy of the cell layout, reloading the last cell file whenever the places are found again.
    /// </summary>
    public abstract class TitleWindowCommon
    {
        protected const string s_mainCanvas = "mainCanvas";
        protected UserControl _titleWndCtrl;
        protected Canvas mainCanvas;
        protected readonly List<string> _restrictedNames = new List<string>();
        protected ILogger _logger;

        protected UserControl m_titleWndCtrl => _titleWndCtrl;

        public void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        public void GetUserControl(out UserControl ctrl)
        {
            ctrl = _titleWndCtrl;
        }

        protected static UserControl LoadUserControl(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new TitlePluginException("Xaml file isn't selected");
            using (var stream = File.OpenRead(fileName))
            {
                var context = new ParserContext { BaseUri = new Uri(Path.GetFullPath(fileName)) };
                var ctrl = XamlReader.Load(stream, context) as UserControl;
                if (ctrl == null)
                    throw new TitlePluginException("The root of '{0}' is not a UserControl", fileName);
                return ctrl;
            }
        }

        /// <summary>Loads the layout, finds its main canvas and lets the window take its parts.</summary>
        public void LoadXaml(string fileName)
        {
            var ctrl = LoadUserControl(fileName);
            ResetCtrls();
            _titleWndCtrl = ctrl;
            mainCanvas = ctrl.FindName(s_mainCanvas) as Canvas;
            if (mainCanvas == null)
                throw new TitlePluginException("There is no Canvas '{0}' in '{1}'", s_mainCanvas, fileName);
            ctrl.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            ctrl.Arrange(new Rect(ctrl.DesiredSize));
            FillRestrictedNames();
            LoadCtrls(ctrl);
        }

        protected abstract void ResetCtrls();
        protected abstract void LoadCtrls(UserControl ctrl);
        protected abstract void FillRestrictedNames();

        protected void Invoke(Action action)
        {
            if (_titleWndCtrl == null)
                return;
            if (_titleWndCtrl.Dispatcher.CheckAccess())
                action();
            else
                _titleWndCtrl.Dispatcher.Invoke(action);
        }

        public bool HasElement(string name)
        {
            bool found = false;
            Invoke(() => found = FindElement(name) != null);
            return found;
        }

        object FindElement(string name)
        {
            try { return _titleWndCtrl.FindName(name); }
            catch (ArgumentException) { return null; }
        }

        public void SetTextBlockText(string name, string text)
        {
            Invoke(() => { if (FindElement(name) is TextBlock tb) tb.Text = text ?? ""; });
        }

        public void SetImage(string name, string path)
        {
            Invoke(() => { if (FindElement(name) is Image image) image.Source = LoadImage(path); });
        }

        public void SetImageBrush(string name, string path)
        {
            Invoke(() => { if (FindElement(name) is ImageBrush brush) brush.ImageSource = LoadImage(path); });
        }

        static ImageSource LoadImage(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? new BitmapImage(new Uri(Path.GetFullPath(path))) : null;
        }

        /// <summary>Sets each value on the element of its name: text, image or image brush.</summary>
        public void SetSeveralParams(Dictionary<string, string> values)
        {
            var copy = values.ToList();
            Invoke(() =>
            {
                foreach (var kvp in copy)
                {
                    var element = FindElement(kvp.Key);
                    if (element is TextBlock tb)
                        tb.Text = kvp.Value ?? "";
                    else if (element is Image image)
                        image.Source = LoadImage(kvp.Value);
                    else if (element is ImageBrush brush)
                        brush.ImageSource = LoadImage(kvp.Value);
                }
            });
        }
    }

    /// <summary>Window base of the older plug-ins, which keep their storyboards themselves.</summary>
    public abstract class TitleWindowBase : TitleWindowCommon
    {
        public void CheckXaml(string fileName, List<AbsentElementDesc> absentElements, ref PluginState state)
        {
            CheckXamlInternal(fileName, absentElements, out state);
        }

        protected override void ResetCtrls() => ResetCtrlsInternal();
        protected override void LoadCtrls(UserControl ctrl) => LoadCtrlsInternal(ctrl);

        protected abstract void CheckXamlInternal(string fileName, List<AbsentElementDesc> absentElements, out PluginState state);
        protected abstract void LoadCtrlsInternal(UserControl ctrl);
        protected abstract void ResetCtrlsInternal();
    }

    /// <summary>
    /// Window base of the newer plug-ins: the StoryboardDesc fields of the derived window name the
    /// layout's storyboards; they are loaded with the layout and played by SetAnimationFrames.
    /// </summary>
    public abstract class TitleWindowBaseExt<T> : TitleWindowCommon
    {
        readonly List<StoryboardDesc<T>> _storyboards = new List<StoryboardDesc<T>>();
        T[] _playedTypes = new T[0];

        IEnumerable<StoryboardDesc<T>> DeclaredStoryboards()
        {
            for (var type = GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (field.FieldType == typeof(StoryboardDesc<T>) && field.GetValue(this) is StoryboardDesc<T> desc)
                        yield return desc;
        }

        /// <summary>Lists the named elements and storyboards the layout lacks.</summary>
        public void CheckXaml(string fileName, List<AbsentElementDesc> absentElements, ref PluginState state)
        {
            absentElements.Clear();
            var ctrl = LoadUserControl(fileName);
            absentElements.Add(new AbsentElementDesc($"<Canvas x:Name='{s_mainCanvas}' />", ctrl.FindName(s_mainCanvas) is Canvas, true));
            foreach (var desc in DeclaredStoryboards())
                TitleWindowHelper.CheckStoryboardInternal(ctrl, desc.Name, absentElements, desc.Required);
            CheckXamlInternal(ctrl, absentElements);
            TitleWindowHelper.GetPluginState(absentElements, out state);
        }

        protected override void ResetCtrls()
        {
            _storyboards.Clear();
            foreach (var desc in DeclaredStoryboards())
                desc.Sb = null;
            ResetCtrlsInternal();
        }

        protected override void LoadCtrls(UserControl ctrl)
        {
            foreach (var desc in DeclaredStoryboards())
            {
                Storyboard sb;
                TimeSpan duration;
                if (desc.Required)
                    TitleWindowHelper.LoadStoryboardInternal(ctrl, desc.Name, out sb, out duration);
                else
                    TitleWindowHelper.TryLoadStoryboardInternal(ctrl, desc.Name, out sb, out duration);
                desc.Sb = sb;
                desc.SbDuration = duration;
                _storyboards.Add(desc);
            }
            LoadCtrlsInternal(ctrl, _storyboards);
        }

        StoryboardDesc<T> Find(T type, object tag)
        {
            var ofType = _storyboards.Where(d => EqualityComparer<T>.Default.Equals(d.SbType, type)).ToList();
            return ofType.FirstOrDefault(d => tag != null && Equals(d.Key, tag)) ?? ofType.FirstOrDefault(d => d.Key == null) ?? ofType.FirstOrDefault();
        }

        public TimeSpan GetStoryboardDuration(T type) => GetStoryboardDuration(type, null);

        public TimeSpan GetStoryboardDuration(T type, object tag) => Find(type, tag)?.SbDuration ?? TimeSpan.Zero;

        /// <summary>Shows the frame of each storyboard slot (seeks its storyboard to CurrFrame).</summary>
        public void SetAnimationFrames(StoryboardState<T>[] sbStates)
        {
            if (_playedTypes.Length != sbStates.Length)
                _playedTypes = new T[sbStates.Length];
            for (int i = 0; i < sbStates.Length; ++i)
            {
                var state = sbStates[i];
                if (state == null)
                    continue;
                var sb = Find(state.SbType, state.Tag)?.Sb;
                if (!EqualityComparer<T>.Default.Equals(_playedTypes[i], state.SbType))
                {
                    _playedTypes[i] = state.SbType;
                    if (sb != null)
                    {
                        sb.Begin(mainCanvas, state.Behavior, true);
                        sb.Pause(mainCanvas);
                    }
                    OnSbTypeChangedInternal(i);
                }
                sb?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(state.CurrFrame * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
                SetAnimationFrameInternal(i, state);
            }
            SetAnimationFramesInternal(sbStates);
        }

        protected virtual void CheckXamlInternal(UserControl ctrl, List<AbsentElementDesc> absentElements) { }
        protected virtual void LoadCtrlsInternal(UserControl ctrl, List<StoryboardDesc<T>> storyboards) { }
        protected virtual void ResetCtrlsInternal() { }
        protected virtual void SetAnimationFramesInternal(StoryboardState<T>[] sbStates) { }
        protected virtual void SetAnimationFrameInternal(int index, StoryboardState<T> sbState) { }
        protected virtual void OnSbTypeChangedInternal(int index) { }
    }

    /// <summary>
    /// Window of a table layout: the layout holds cell places, ContentControls named "CellA_{i}" and
    /// "CellB_{i}" (i from 0): A shows the outgoing page and B the incoming one. Each place gets a copy
    /// of the cell layout, whose named elements take the values of one row.
    /// </summary>
    public abstract class TableWindowBase<T> : TitleWindowBaseExt<T>
    {
        readonly List<ContentControl> _cellPlacesA = new List<ContentControl>();
        readonly List<ContentControl> _cellPlacesB = new List<ContentControl>();
        string _cellXamlFile;

        public int CellsCount => Math.Min(_cellPlacesA.Count, _cellPlacesB.Count);

        protected void LoadCellPlaces(UserControl ctrl)
        {
            _cellPlacesA.Clear();
            _cellPlacesB.Clear();
            for (int i = 0; ctrl.FindName("CellA_" + i) is ContentControl a && ctrl.FindName("CellB_" + i) is ContentControl b; ++i)
            {
                _cellPlacesA.Add(a);
                _cellPlacesB.Add(b);
            }
            if (_cellXamlFile != null)
                LoadCellXaml(_cellXamlFile);
        }

        public void LoadCellXaml(string fileName)
        {
            _cellXamlFile = fileName;
            foreach (var place in _cellPlacesA.Concat(_cellPlacesB))
                place.Content = LoadUserControl(fileName);
        }

        static void SetCellParams(ContentControl place, Dictionary<string, string> values)
        {
            if (!(place.Content is UserControl cell))
                return;
            foreach (var kvp in values)
            {
                object element;
                try { element = cell.FindName(kvp.Key); }
                catch (ArgumentException) { continue; }
                if (element is TextBlock tb)
                    tb.Text = kvp.Value ?? "";
                else if (element is Image image && File.Exists(kvp.Value ?? ""))
                    image.Source = new BitmapImage(new Uri(Path.GetFullPath(kvp.Value)));
            }
        }

        public void SetCellAParams(int index, Dictionary<string, string> values) => Invoke(() => SetCellParams(_cellPlacesA[index], values));
        public void SetCellBParams(int index, Dictionary<string, string> values) => Invoke(() => SetCellParams(_cellPlacesB[index], values));
        public void SetVisibilityCellA(int index, Visibility visibility) => Invoke(() => _cellPlacesA[index].Visibility = visibility);
        public void SetVisibilityCellB(int index, Visibility visibility) => Invoke(() => _cellPlacesB[index].Visibility = visibility);
    }
}
