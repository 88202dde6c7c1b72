using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EvveVex
{
    /// <summary>
    /// The saved place of a window: position, size and whether it was maximized.
    /// </summary>
    public class WindowPlace : Item
    {
        [AutoInit] public Item<double> Left;
        [AutoInit] public Item<double> Top;
        [AutoInit] public Item<double> Width;
        [AutoInit] public Item<double> Height;
        [AutoInit] public Item<bool> Maximized;

        // A place is known once a size was saved
        public bool IsSet
        {
            get { return Width.Val > 0 && Height.Val > 0; }
        }
    }

    /// <summary>
    /// The settings module of the program's windows: the saved place of each window by name.
    /// SetInfo joins a window to its save info, which puts it at its saved place and keeps the
    /// place when the window closes or the settings are saved.
    /// </summary>
    public class AppWindows : AppModule
    {
        public static readonly AppWindows Instance = new AppWindows();
        // Notes the places of the open windows
        private readonly List<Action> _stores = new List<Action>();

        public AppWindows()
        {
            Comment = "Windows";
        }

        // The saved place of the window of the name
        public WindowPlace Place(string name)
        {
            var member = _Members.FirstOrDefault(m => m.Name.Str == name);
            var place = member == null ? null : member.Item as WindowPlace;
            if (place != null)
                return place;
            place = new WindowPlace();
            if (member != null)
            {
                place.SetFrom(member.Item);
                _Members.RemoveAll(m => m.Name.Str == name);
            }
            AddMember(name, place);
            return place;
        }

        // Open windows note their places before the tree is read for saving
        public override IEnumerable<MemberName<IItem>> GetMembers()
        {
            foreach (Action store in _stores.ToArray())
                store();
            return base.GetMembers();
        }

        public static void SetInfo(Window window, WindowSaveInfo info)
        {
            Action store = info.Store;
            if (!Instance._stores.Contains(store))
                Instance._stores.Add(store);
            info.Attach(window);
        }
    }

    /// <summary>
    /// A window of the program: the one open instance, its title and its saved place.
    /// </summary>
    public abstract class WindowSaveInfo
    {
        public readonly string Name;
        private TransString _title;
        // The views of the window and their panes
        private readonly Dictionary<FrameworkElement, string> _views = new Dictionary<FrameworkElement, string>();

        protected WindowSaveInfo(string name)
        {
            Name = name;
        }

        // The open window, else null
        public Window CreatedItem { get; private set; }

        public WindowPlace Place
        {
            get { return AppWindows.Instance.Place(Name); }
        }

        // The window's title, translated
        public TransString TitleVal
        {
            get { return _title; }
            set
            {
                _title = value;
                if (CreatedItem != null && value != null)
                    CreatedItem.Trans().Title = value;
            }
        }

        protected abstract Window New();

        internal void Attach(Window window)
        {
            if (CreatedItem == window)
                return;
            CreatedItem = window;
            WindowPlace place = Place;
            if (place.IsSet)
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                window.Left = place.Left;
                window.Top = place.Top;
                window.Width = place.Width;
                window.Height = place.Height;
                if (place.Maximized)
                    window.WindowState = WindowState.Maximized;
            }
            if (_title != null)
                window.Trans().Title = _title;
            window.Closing += (s, e) => Store();
            window.Closed += (s, e) =>
            {
                if (CreatedItem == window)
                    CreatedItem = null;
            };
        }

        // Notes the place of the open window
        internal void Store()
        {
            Window window = CreatedItem;
            if (window == null)
                return;
            WindowPlace place = Place;
            Rect bounds = window.WindowState == WindowState.Normal ? new Rect(window.Left, window.Top, window.Width, window.Height) : window.RestoreBounds;
            if (bounds.IsEmpty || double.IsNaN(bounds.Width) || double.IsNaN(bounds.Height))
                return;
            place.Left.Val = bounds.Left;
            place.Top.Val = bounds.Top;
            place.Width.Val = bounds.Width;
            place.Height.Val = bounds.Height;
            place.Maximized.Val = window.WindowState == WindowState.Maximized;
        }

        // Makes the window where it is not open, without showing it: its texts translated and
        // the views made for it in their panes
        public Window CreateItem()
        {
            if (CreatedItem == null)
            {
                Window window = New();
                new WPFTranslation(window);
                AppWindows.SetInfo(window, this);
                foreach (var view in _views)
                    GetPanes().Put(view.Value, view.Key);
            }
            return CreatedItem;
        }

        // Puts the view in its pane: now where the window is open, else when it is made (a
        // window made before the main window is shown can't take that window as its owner)
        internal void PutView(string pane, FrameworkElement view)
        {
            _views[view] = pane;
            if (CreatedItem != null)
                GetPanes().Put(pane, view);
        }

        // Makes the window where it is not open and shows it (in front, with activate)
        public Window Create(bool activate = false)
        {
            Window window = CreateItem();
            window.Show();
            if (activate)
            {
                if (window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;
                window.Activate();
            }
            return window;
        }

        public Window Show()
        {
            return Create(true);
        }

        // The panes that views are put in, made in the window the first time a view asks
        internal Panes GetPanes()
        {
            Window window = CreateItem();
            // A window without a saved place grows to show its views
            if (!Place.IsSet && window.Height < 480)
                window.Height = 480;
            return Panes.Of(window);
        }
    }

    public class WindowSaveInfo<T> : WindowSaveInfo where T : Window, new()
    {
        public WindowSaveInfo(string name = null)
            : base(name ?? typeof(T).Name)
        {
        }

        public T Instance
        {
            get { return (T)CreatedItem; }
        }

        protected override Window New()
        {
            return new T();
        }

        public new T CreateItem()
        {
            return (T)base.CreateItem();
        }

        public new T Create(bool activate = false)
        {
            return (T)base.Create(activate);
        }

        public new T Show()
        {
            return (T)base.Show();
        }
    }

    /// <summary>
    /// A view of the program (a control) shown in a pane of a window: "Top", "Bottom", "Left",
    /// "Right" or "RightBottom".
    /// </summary>
    public class ViewSaveInfo<T> where T : FrameworkElement, new()
    {
        public readonly string Name;
        public readonly WindowSaveInfo WindowInfo;
        public string PositionPane = "Top";

        public ViewSaveInfo(string name, WindowSaveInfo windowInfo)
        {
            Name = name ?? typeof(T).Name;
            WindowInfo = windowInfo;
        }

        // The view, once made
        public T Instance { get; private set; }

        // Makes the view where it is not made, its texts translated, and puts it in its pane
        public T Create()
        {
            if (Instance == null)
                new WPFTranslation(Instance = new T());
            WindowInfo.PutView(PositionPane, Instance);
            return Instance;
        }

        // Shows the view and its window
        public T Show()
        {
            Create();
            Instance.Visibility = Visibility.Visible;
            WindowInfo.Show();
            Instance.BringIntoView();
            return Instance;
        }
    }

    /// <summary>
    /// The panes of a window around its own content: the content on top, "Left" and a right
    /// column ("Right" over "RightBottom") at the sides, "Top" over "Bottom" in the middle.
    /// </summary>
    internal class Panes
    {
        private static readonly string[] Names = { "Top", "Bottom", "Left", "Right", "RightBottom" };
        private readonly Dictionary<string, Decorator> _panes = new Dictionary<string, Decorator>();

        private Panes(Window window)
        {
            var content = window.Content as UIElement;
            window.Content = null;
            var dock = new DockPanel { LastChildFill = true };
            if (content != null)
            {
                DockPanel.SetDock(content, Dock.Top);
                dock.Children.Add(content);
            }
            foreach (string name in Names)
                _panes[name] = new Border { Visibility = Visibility.Collapsed };
            var left = _panes["Left"];
            left.Width = 260;
            DockPanel.SetDock(left, Dock.Left);
            dock.Children.Add(left);
            var right = Column(_panes["Right"], _panes["RightBottom"]);
            right.Width = 300;
            DockPanel.SetDock(right, Dock.Right);
            dock.Children.Add(right);
            dock.Children.Add(Column(_panes["Top"], _panes["Bottom"]));
            window.Content = dock;
            window.Resources[typeof(Panes)] = this;
        }

        // Two panes, one over the other, sharing the height
        private static Grid Column(UIElement top, UIElement bottom)
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(bottom, 1);
            Grid.SetRowSpan(top, 2);
            grid.Children.Add(top);
            grid.Children.Add(bottom);
            // The upper pane takes the whole column while the lower one is empty
            bottom.IsVisibleChanged += (s, e) => Grid.SetRowSpan(top, bottom.IsVisible ? 1 : 2);
            return grid;
        }

        public static Panes Of(Window window)
        {
            return window.Resources[typeof(Panes)] as Panes ?? new Panes(window);
        }

        public void Put(string pane, FrameworkElement view)
        {
            Decorator decorator;
            if (!_panes.TryGetValue(pane ?? "", out decorator))
                throw new ArgumentException("No pane " + pane);
            if (decorator.Child != view)
            {
                // A view of a window that was closed moves to the new one
                var old = view.Parent as Decorator;
                if (old != null)
                    old.Child = null;
                decorator.Child = view;
            }
            decorator.Visibility = Visibility.Visible;
        }
    }
}
