/*
 * Keeps the texts of WPF elements in step with the current translation. Trans() attaches one
 * TransTarget to an element through an attached property; setting Text, ToolTip or Title on it
 * stores the TransString and writes its translation into the element at once. Every target is also
 * listed by weak reference, and ApplyAll, handed to Translation.Changed, writes all stored texts
 * of the live targets again. WPFTranslation walks a logical tree once, including context menus,
 * and turns the fixed strings it finds into keyed texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EvveVex
{
    /// <summary>
    /// Texts of an element that follow the current translation: what is set through Trans() is
    /// shown translated now and set again each time the translation changes.
    /// </summary>
    public class TransTarget
    {
        /// <summary>
        /// Weak references let a target go once its element is gone; the attached property on the
        /// element is what holds it.
        /// </summary>
        private static readonly List<WeakReference<TransTarget>> All = new List<WeakReference<TransTarget>>();
        private readonly DependencyObject _element;
        private TransString _text;
        private TransString _toolTip;
        private TransString _title;

        static TransTarget()
        {
            // Runs once for the type, so ApplyAll is handed over a single time however many
            // targets exist.
            Translation.Changed.Add(ApplyAll);
        }

        /// <summary>
        /// Made only by Trans(), which stores it on the element so later calls return the same
        /// target.
        /// </summary>
        internal TransTarget(DependencyObject element)
        {
            _element = element;
            lock (All)
                All.Add(new WeakReference<TransTarget>(this));
        }

        private static void ApplyAll()
        {
            TransTarget[] targets;
            lock (All)
            {
                // Collected entries are pruned first, then the live targets are copied so Apply
                // runs outside the lock and a target made meanwhile does not change the list being
                // walked.
                All.RemoveAll(w => { TransTarget t; return !w.TryGetTarget(out t); });
                // The Where drops any target collected between the two passes.
                targets = All.Select(w => { TransTarget t; w.TryGetTarget(out t); return t; }).Where(t => t != null).ToArray();
            }
            foreach (TransTarget target in targets)
                target.Apply();
        }

        // The shown text: the content of a label or button, the text of a text block, run or box
        public TransString Text
        {
            get { return _text; }
            set { _text = value; ApplyText(); }
        }

        public TransString ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; ApplyToolTip(); }
        }

        // The title of a window
        public TransString Title
        {
            get { return _title; }
            set { _title = value; ApplyTitle(); }
        }

        // The background of the element; null gives back its own
        public Brush Background
        {
            // Null for element types that have no background property here.
            get { return BackgroundProperty == null ? null : (Brush)_element.GetValue(BackgroundProperty); }
            set
            {
                if (BackgroundProperty == null)
                    return;
                // Clearing the local value lets the element's style or default background show
                // again.
                if (value == null)
                    _element.ClearValue(BackgroundProperty);
                else
                    _element.SetValue(BackgroundProperty, value);
            }
        }

        private DependencyProperty BackgroundProperty
        {
            get
            {
                // Other element types get null, so reading gives null and setting does nothing.
                return _element is Control ? Control.BackgroundProperty
                    : _element is Panel ? Panel.BackgroundProperty
                    : _element is Border ? Border.BackgroundProperty
                    : _element is TextBlock ? TextBlock.BackgroundProperty
                    : _element is TextElement ? TextElement.BackgroundProperty : null;
            }
        }

        internal void Apply()
        {
            // Only texts that were set are written again, so an element whose tool tip was never
            // set keeps its own.
            if (_text != null)
                ApplyText();
            if (_toolTip != null)
                ApplyToolTip();
            if (_title != null)
                ApplyTitle();
        }

        private void ApplyText()
        {
            string text = _text == null ? null : _text.Translation;
            // Text properties get "" where the text is null; Header and Content take null itself.
            if (_element is TextBlock)
                ((TextBlock)_element).Text = text ?? "";
            else if (_element is Run)
                ((Run)_element).Text = text ?? "";
            else if (_element is TextBox)
                ((TextBox)_element).Text = text ?? "";
            else if (_element is ComboBox)
                ((ComboBox)_element).Text = text ?? "";
            else if (_element is HeaderedItemsControl)
                ((HeaderedItemsControl)_element).Header = text;
            else if (_element is ContentControl)
                ((ContentControl)_element).Content = text;
            else if (_element is Border)
            {
                var border = (Border)_element;
                var block = border.Child as TextBlock;
                // A child that is not a TextBlock is replaced by a new TextBlock.
                if (block == null)
                    border.Child = block = new TextBlock();
                block.Text = text ?? "";
            }
        }

        private void ApplyToolTip()
        {
            // An empty text, judged by its default, gives no tool tip instead of an empty one.
            string text = _toolTip == null || _toolTip.IsEmpty() ? null : _toolTip.Translation;
            if (_element is FrameworkElement)
                ((FrameworkElement)_element).ToolTip = text;
            else if (_element is FrameworkContentElement)
                ((FrameworkContentElement)_element).ToolTip = text;
        }

        private void ApplyTitle()
        {
            // Only a window has a title here; for other elements Title is stored but not shown.
            if (_element is Window)
                ((Window)_element).Title = _title == null ? "" : _title.Translation;
        }
    }

    public static class TransStringExtensions
    {
        private static readonly DependencyProperty TargetProperty =
            DependencyProperty.RegisterAttached("TransTarget", typeof(TransTarget), typeof(TransStringExtensions));

        // The translated texts of the element
        public static TransTarget Trans(this DependencyObject element)
        {
            // The first call makes and stores the target; later calls return it with the texts set
            // before.
            var target = (TransTarget)element.GetValue(TargetProperty);
            if (target == null)
                element.SetValue(TargetProperty, target = new TransTarget(element));
            return target;
        }

        // The text shown as it is in every language
        public static TransString Untranslatable(this string text)
        {
            return TransString.Untranslatable(text);
        }
    }

    /// <summary>
    /// Makes the fixed texts of a window or control translatable: each text, title, header and
    /// tool tip found in it is shown as the translation with the text as its key ("#Key#Text"
    /// names another key).
    /// </summary>
    public class WPFTranslation
    {
        public readonly FrameworkElement Root;

        public WPFTranslation(FrameworkElement root)
        {
            Root = root;
            Walk(root);
        }

        private static TransString Text(object value)
        {
            var text = value as string;
            // Blank or non-string values give null and are skipped; "Save" becomes "#Save", key
            // and default "Save", while "#Ok#Fine" is kept as it is.
            return string.IsNullOrWhiteSpace(text) ? null : new TransString(text[0] == '#' ? text : "#" + text);
        }

        private static void Walk(DependencyObject element)
        {
            TransString text;
            if (element is Window && (text = Text(((Window)element).Title)) != null)
                element.Trans().Title = text;
            if (element is FrameworkElement && (text = Text(((FrameworkElement)element).ToolTip)) != null)
                element.Trans().ToolTip = text;
            // A HeaderedContentControl is a ContentControl, so ApplyText would write its Content;
            // its header is therefore set once to the translation instead of through Trans().
            if (element is HeaderedItemsControl)
            {
                if ((text = Text(((HeaderedItemsControl)element).Header)) != null)
                    element.Trans().Text = text;
            }
            else if (element is HeaderedContentControl)
            {
                var headered = (HeaderedContentControl)element;
                if ((text = Text(headered.Header)) != null)
                    headered.Header = text.Translation;
            }
            // A window's text goes to its title above; a text block with several inlines is
            // skipped because setting Text would replace them.
            if (element is ContentControl && !(element is Window) && (text = Text(((ContentControl)element).Content)) != null)
                element.Trans().Text = text;
            else if (element is TextBlock && ((TextBlock)element).Inlines.Count <= 1 && (text = Text(((TextBlock)element).Text)) != null)
                element.Trans().Text = text;
            // Children that are not dependency objects, such as plain strings, are not walked.
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                if (child is DependencyObject)
                    Walk((DependencyObject)child);
            }
            var control = element as FrameworkElement;
            // The context menu is reached through the property, so it is walked here as well.
            if (control != null && control.ContextMenu != null)
                Walk(control.ContextMenu);
        }
    }
}
