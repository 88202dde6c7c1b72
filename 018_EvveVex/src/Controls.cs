using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace EvveVex
{
    /// <summary>
    /// Lays its children out in rows, left to right, Spacing apart, and starts a new row where a
    /// child does not fit. A child added with a star takes its share of the room left in its row;
    /// one added with a width gets that width.
    /// </summary>
    public class StarPanel : Panel
    {
        public static readonly DependencyProperty StarProperty = DependencyProperty.RegisterAttached("Star", typeof(double), typeof(StarPanel),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public double Spacing { get; set; }

        public void Add(UIElement element, double star = double.NaN, double width = double.NaN)
        {
            element.SetValue(StarProperty, star);
            if (!double.IsNaN(width) && element is FrameworkElement)
                ((FrameworkElement)element).Width = width;
            Children.Add(element);
        }

        private static double Star(UIElement element)
        {
            double star = (double)element.GetValue(StarProperty);
            return double.IsNaN(star) || star < 0 ? 0 : star;
        }

        // The visible children by rows that fit the width
        private List<List<UIElement>> Rows(double width)
        {
            var rows = new List<List<UIElement>>();
            List<UIElement> row = null;
            double used = 0;
            foreach (UIElement child in InternalChildren.Cast<UIElement>().Where(c => c.Visibility != Visibility.Collapsed))
            {
                double need = child.DesiredSize.Width;
                if (row == null || (row.Count > 0 && used + Spacing + need > width))
                {
                    rows.Add(row = new List<UIElement>());
                    used = 0;
                }
                used += (row.Count > 0 ? Spacing : 0) + need;
                row.Add(child);
            }
            return rows;
        }

        protected override Size MeasureOverride(Size available)
        {
            foreach (UIElement child in InternalChildren)
                child.Measure(new Size(double.PositiveInfinity, available.Height));
            List<List<UIElement>> rows = Rows(available.Width);
            double width = rows.Select(r => r.Sum(c => c.DesiredSize.Width) + Spacing * (r.Count - 1)).DefaultIfEmpty().Max();
            double height = rows.Sum(r => r.Max(c => c.DesiredSize.Height)) + Spacing * Math.Max(0, rows.Count - 1);
            return new Size(double.IsInfinity(available.Width) ? width : Math.Min(width, available.Width), height);
        }

        protected override Size ArrangeOverride(Size final)
        {
            double y = 0;
            List<List<UIElement>> rows = Rows(final.Width);
            foreach (List<UIElement> row in rows)
            {
                // A single row takes the whole height
                double height = rows.Count == 1 ? final.Height : row.Max(c => c.DesiredSize.Height);
                double stars = row.Sum(c => Star(c));
                double rest = Math.Max(0, final.Width - row.Sum(c => c.DesiredSize.Width) - Spacing * (row.Count - 1));
                double x = 0;
                foreach (UIElement child in row)
                {
                    double width = child.DesiredSize.Width + (stars > 0 ? rest * Star(child) / stars : 0);
                    child.Arrange(new Rect(x, y, width, height));
                    x += width + Spacing;
                }
                y += height + Spacing;
            }
            return final;
        }
    }

    /// <summary>
    /// A button that opens its context menu under itself when clicked.
    /// </summary>
    public class ContextMenuButton : Button
    {
        protected override void OnClick()
        {
            base.OnClick();
            if (ContextMenu != null)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
            }
        }

        public void PerformClick()
        {
            OnClick();
        }
    }

    /// <summary>
    /// Shows one of its children, the selected one (the first while none is chosen), in the same
    /// place.
    /// </summary>
    public class Selector : Grid
    {
        private object _selected;
        private bool _none;

        public object SelectedItem
        {
            get { return _selected ?? (_none ? null : Children.Cast<object>().FirstOrDefault()); }
            set
            {
                _selected = value;
                _none = value == null;
                Show();
            }
        }

        public void Select(UIElement child)
        {
            SelectedItem = child;
        }

        // -1 shows none
        public void Select(int index)
        {
            SelectedItem = index >= 0 && index < Children.Count ? Children[index] : null;
        }

        private void Show()
        {
            object selected = SelectedItem;
            foreach (UIElement child in Children)
                child.Visibility = child == selected ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnVisualChildrenChanged(DependencyObject added, DependencyObject removed)
        {
            base.OnVisualChildrenChanged(added, removed);
            Show();
        }
    }

    /// <summary>
    /// Lays its children out left to right, each as wide as given in Widths (the columns of a
    /// list), the children beyond the widths as wide as they want.
    /// </summary>
    public class WidthsPanel : Panel
    {
        private double[] _widths;

        public double[] Widths
        {
            get { return _widths; }
            set
            {
                _widths = value;
                InvalidateMeasure();
            }
        }

        public void SetWidths(double[] widths)
        {
            Widths = widths;
        }

        private double ColumnWidth(int index, UIElement child)
        {
            return child.Visibility == Visibility.Collapsed ? 0 : _widths != null && index < _widths.Length ? _widths[index] : child.DesiredSize.Width;
        }

        protected override Size MeasureOverride(Size available)
        {
            double width = 0, height = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                UIElement child = InternalChildren[i];
                child.Measure(new Size(_widths != null && i < _widths.Length ? _widths[i] : double.PositiveInfinity, available.Height));
                width += ColumnWidth(i, child);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size final)
        {
            double x = 0;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                double width = ColumnWidth(i, InternalChildren[i]);
                InternalChildren[i].Arrange(new Rect(x, 0, width, final.Height));
                x += width;
            }
            return final;
        }
    }

    /// <summary>
    /// A date box whose Date is a plain date (today while none is chosen).
    /// </summary>
    public class DatePicker : System.Windows.Controls.DatePicker
    {
        public event Action DateChanged;

        public DateTime Date
        {
            get { return (SelectedDate ?? DateTime.Today).Date; }
            set { SelectedDate = value.Date; }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            if (DateChanged != null)
                DateChanged();
        }
    }

    /// <summary>
    /// Shows an image (its Content) as large as fits, keeping its shape.
    /// </summary>
    public class ImagePresenter : Decorator
    {
        private object _content;

        public ImagePresenter()
        {
            Child = new Image { Stretch = Stretch.Uniform };
        }

        public object Content
        {
            get { return _content; }
            set
            {
                _content = value;
                var image = Rich.MakeImage(value, double.NaN, double.NaN);
                Child = image as UIElement ?? new Image { Stretch = Stretch.Uniform };
            }
        }
    }

    /// <summary>
    /// Holds a control (a column header) whose width the user changes by dragging its right edge.
    /// </summary>
    public class ResizableSite : ContentControl
    {
        public ResizableSite()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var thumb = new FrameworkElementFactory(typeof(Thumb));
            thumb.SetValue(WidthProperty, 4.0);
            thumb.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            thumb.SetValue(CursorProperty, Cursors.SizeWE);
            thumb.SetValue(OpacityProperty, 0.0);
            thumb.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler((s, e) => Width = Math.Max(8, ActualWidth + e.HorizontalChange)));
            grid.AppendChild(thumb);
            Template = new ControlTemplate(typeof(ResizableSite)) { VisualTree = grid };
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
        }
    }

    /// <summary>
    /// A remove button: the first click asks (the button turns red), a second click calls Remove;
    /// leaving the button drops the question.
    /// </summary>
    public class ConfirmRemoveButton : Button
    {
        private static readonly TransString Confirm = "#Remove?";
        public Action Remove;
        private bool _asked;

        public ConfirmRemoveButton()
        {
            Content = "×";
            Padding = new Thickness(4, 0, 4, 0);
            MouseLeave += (s, e) => Ask(false);
        }

        private void Ask(bool ask)
        {
            _asked = ask;
            this.Trans().Background = ask ? Brushes.Red : null;
            this.Trans().ToolTip = ask ? Confirm : null;
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (!_asked)
            {
                Ask(true);
                return;
            }
            Ask(false);
            if (Remove != null)
                Remove();
        }
    }

    /// <summary>
    /// A control with a header and content that draws the elements it puts in Visuals itself,
    /// each over the whole control.
    /// </summary>
    public class ComplexControl : HeaderedContentControl
    {
        public readonly UIElementCollection Visuals;

        public ComplexControl()
        {
            Template = new ControlTemplate(typeof(ComplexControl));
            Visuals = new UIElementCollection(this, this);
        }

        protected override int VisualChildrenCount
        {
            get { return Visuals.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return Visuals[index];
        }

        protected override IEnumerator LogicalChildren
        {
            get { return Visuals.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size available)
        {
            var size = new Size();
            foreach (UIElement visual in Visuals)
            {
                visual.Measure(available);
                size = new Size(Math.Max(size.Width, visual.DesiredSize.Width), Math.Max(size.Height, visual.DesiredSize.Height));
            }
            return size;
        }

        protected override Size ArrangeOverride(Size final)
        {
            foreach (UIElement visual in Visuals)
                visual.Arrange(new Rect(final));
            return final;
        }
    }

    /// <summary>
    /// A list of rows, one control per shown row, made by CreateItemControl. Rows show the items
    /// of the list given to SetItems by index; MarkItem notes which parts of a row changed and
    /// UpdateItems redraws the marked rows. The widths of the header (the panel beside the list
    /// in its parent) are the column widths of the rows.
    /// </summary>
    public class GridList : UserControl
    {
        public interface IItemControl
        {
            // Shows the item at the index; mask tells which parts changed (-1: all)
            void Update(int index, object item, int mask);

            void SetWidths(double[] widths);
        }

        public class ItemControlValue
        {
            public IItemControl Value;
        }

        public event Action<ItemControlValue> CreateItemControl;
        public event SelectionChangedEventHandler SelectionChanged;
        public event MouseButtonEventHandler ListBoxDoubleClick;
        public event TextCompositionEventHandler ListBoxTextInput;

        public readonly GridListBox ListBox;
        private readonly ObservableCollection<int> _rows = new ObservableCollection<int>();
        private readonly Dictionary<int, IItemControl> _shown = new Dictionary<int, IItemControl>();
        private readonly Dictionary<int, int> _marks = new Dictionary<int, int>();
        private IList _items;
        private double[] _widths;

        public GridList()
        {
            ListBox = new GridListBox(this) { ItemsSource = _rows, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            VirtualizingStackPanel.SetIsVirtualizing(ListBox, true);
            ListBox.SelectionChanged += (s, e) => { if (SelectionChanged != null) SelectionChanged(this, e); };
            ListBox.MouseDoubleClick += (s, e) => { if (ListBoxDoubleClick != null) ListBoxDoubleClick(this, e); };
            ListBox.PreviewTextInput += (s, e) => { if (ListBoxTextInput != null) ListBoxTextInput(this, e); };
            Content = ListBox;
            LayoutUpdated += (s, e) => CheckWidths();
        }

        public int SelectedIndex
        {
            get { return ListBox.SelectedIndex; }
            set { ListBox.SelectedIndex = value; }
        }

        public void SetItems(IList items, int index)
        {
            _items = items;
            _marks.Clear();
            _rows.Clear();
            Sync();
            MarkAllItems();
            UpdateItems();
            if (index >= 0 && index < _rows.Count)
                ViewItem(index);
        }

        // Rows as many as the items
        private void Sync()
        {
            int count = _items == null ? 0 : _items.Count;
            while (_rows.Count > count)
                _rows.RemoveAt(_rows.Count - 1);
            while (_rows.Count < count)
                _rows.Add(_rows.Count);
        }

        public void MarkItem(int index, int mask)
        {
            int old;
            _marks.TryGetValue(index, out old);
            _marks[index] = old | mask;
        }

        // Marks the row and all below it, e.g. after an insert
        public void MarkBelow(int index)
        {
            foreach (int shown in _shown.Keys.Where(i => i >= index).ToList())
                MarkItem(shown, -1);
        }

        public void MarkAllItems()
        {
            MarkBelow(0);
        }

        // Redraws the marked rows
        public void UpdateItems()
        {
            Sync();
            foreach (KeyValuePair<int, int> mark in _marks.ToList())
            {
                IItemControl control;
                if (_shown.TryGetValue(mark.Key, out control))
                    Update(control, mark.Key, mark.Value);
            }
            _marks.Clear();
        }

        public void UpdateAll()
        {
            MarkAllItems();
            UpdateItems();
        }

        // Rows follow the items' count and the marked rows are drawn
        public void DoCheck()
        {
            UpdateItems();
        }

        public void ViewItem(int index)
        {
            if (index >= 0 && index < _rows.Count)
                ListBox.ScrollIntoView(_rows[index]);
        }

        private void Update(IItemControl control, int index, int mask)
        {
            object item = _items != null && index < _items.Count ? _items[index] : null;
            control.Update(index, item, mask);
        }

        internal IItemControl Show(int index)
        {
            IItemControl control = null;
            if (CreateItemControl != null)
            {
                var value = new ItemControlValue();
                CreateItemControl(value);
                control = value.Value;
            }
            if (control == null)
                return null;
            _shown[index] = control;
            if (_widths != null)
                control.SetWidths(_widths);
            Update(control, index, -1);
            return control;
        }

        internal void Hide(IItemControl control)
        {
            foreach (int index in _shown.Where(p => p.Value == control).Select(p => p.Key).ToList())
                _shown.Remove(index);
        }

        // The column widths from the header panel beside the list
        private void CheckWidths()
        {
            var parent = Parent as Panel;
            var header = parent == null ? null : parent.Children.OfType<Panel>().FirstOrDefault();
            if (header == null)
                return;
            double[] widths = header.Children.Cast<UIElement>().Select(c => c.Visibility == Visibility.Collapsed ? 0 : c.RenderSize.Width).ToArray();
            if (_widths != null && widths.SequenceEqual(_widths))
                return;
            _widths = widths;
            foreach (IItemControl control in _shown.Values)
                control.SetWidths(widths);
        }
    }

    /// <summary>
    /// The list box of a GridList: its items are row numbers, each shown by a row control.
    /// </summary>
    public class GridListBox : ListBox
    {
        private readonly GridList _owner;

        internal GridListBox(GridList owner)
        {
            _owner = owner;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((ListBoxItem)element).Content = _owner.Show((int)item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            var container = (ListBoxItem)element;
            _owner.Hide(container.Content as GridList.IItemControl);
            container.Content = null;
            base.ClearContainerForItemOverride(element, item);
        }

        // Scrolls to the row and gives it the focus
        public void FocusItem(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;
            ScrollIntoView(Items[index]);
            var container = ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (container != null)
                container.Focus();
        }
    }
}
