/*
 * A drop-down editor for numeric grid properties, shown as a track-bar dialog next to the property
 * being edited. EditValue collects the INumEditable targets, either one or one for each selected
 * bag, and sets the track bar from the first target's precision, range and value. It keeps the
 * editor service and targets in fields while the dialog is open, so that track_Scroll can write
 * each move of the slider to every target. The dialog's final value is returned, and the fields
 * are cleared afterwards.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using ExtendedInterface.Windows.Forms;

namespace SLIniEditorUI_NET
{
    public class TitleNumEditor<T> : UITypeEditor where T : IConvertible
    {
        private IWindowsFormsEditorService _windowsFormsEditorService;
        /// <summary>
        /// These fields are only set while EditValue has its dialog open. The event handlers read
        /// them, and EditValue clears them when it ends.
        /// </summary>
        private INumEditable<T>[] _propSpecs;

        /// <summary>
        /// In this base version the spec object itself must implement INumEditable&lt;T&gt;.
        /// Subclasses such as SLIniNumEditor override this lookup. A null return means there is
        /// nothing to edit.
        /// </summary>
        public virtual INumEditable<T>[] FindPropertySpec(ITypeDescriptorContext context)
        {
            ArrayList arrlist = new ArrayList();

            PropertyBag bag = context.Instance as PropertyBag;
            if (bag != null)
            {
                int idx = bag.Properties.IndexOf(context.PropertyDescriptor.Name);

                if (idx != -1 && bag.Properties[idx] is INumEditable<T>)
                {
                    arrlist.Add(bag.Properties[idx]);
                }
            }
            else if (context.Instance is System.Array)
            {
                //フォーム側で設定した場合
                foreach (PropertyBag anitem in (System.Array)context.Instance)
                {
                    int idx = anitem.Properties.IndexOf(context.PropertyDescriptor.Name);

                    if (idx != -1 && anitem.Properties[idx] is INumEditable<T>)
                    {
                        arrlist.Add(anitem.Properties[idx]);
                    }
                }
            }

            if (arrlist.Count == 0)
                return null;

            return (INumEditable<T>[])arrlist.ToArray(typeof(INumEditable<T>));
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a context, an instance, a provider or any targets, the incoming value is
            // returned unchanged.
            if (context != null && context.Instance != null && provider != null)
            {
                _propSpecs = FindPropertySpec(context);
                _windowsFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

                if (_windowsFormsEditorService != null && _propSpecs != null && _propSpecs.Length != 0)
                {
                    TrackBarExDouble userTracker = new TrackBarExDouble();
                    userTracker.BackColor = SystemColors.Control;

                    // Precision, Minimum and Maximum are set between BeginInit and EndInit, and
                    // they come only from the first target even when several bags are selected.
                    userTracker.BeginInit();

                    userTracker.Precision = _propSpecs[0].Precision;

                    userTracker.Minimum = Convert.ToDouble(_propSpecs[0].Min);

                    userTracker.Maximum = Convert.ToDouble(_propSpecs[0].Max);

                    userTracker.EndInit();

                    // A current value that is not of type T, such as the Different text shown for
                    // mixed values, falls back to the first target's default.
                    if (value != null && value is T)
                    {
                        userTracker.Value = Convert.ToDouble(value);
                    }
                    else
                    {
                        userTracker.Value = Convert.ToDouble(_propSpecs[0].DefaultValue);
                    }
                    userTracker.buttonOk.Click += new EventHandler(buttonOk_Click);

                    // Each ValueChanged event is written straight to the targets, so the grid
                    // updates while the slider moves, before the dialog closes.
                    userTracker.ValueChanged += new EventHandler(track_Scroll);

                    // The editor service is cast to a Control. The popup is anchored to its
                    // focused child control when there is one, or to the service control itself.
                    Control tMain = (Control)_windowsFormsEditorService;
                    Control control = null;

                    foreach (Control c in tMain.Controls)
                    {
                        if (c.Focused)
                        {
                            control = c;
                            break;
                        }
                    }

                    if (control == null)
                        control = tMain;

                    // The dialog's right edge lines up with the anchor's right edge, 1 pixel below
                    // it. After converting to screen coordinates, negative positions are clamped
                    // to 0.
                    Point point = new Point(control.Right - userTracker.Width, control.Bottom + 1);
                    point = control.Parent.PointToScreen(point);

                    userTracker.Location = new Point(Math.Max(0, point.X), Math.Max(0, point.Y));

                    // The dialog is modal, so execution waits here until it closes and then reads
                    // the slider's final value.
                    userTracker.ShowDialog(tMain.FindForm());

                    value = userTracker.Value;

                    // The handlers are detached and the dialog is disposed, so a finished editor
                    // gets no further events.
                    userTracker.buttonOk.Click -= new EventHandler(buttonOk_Click);
                    userTracker.ValueChanged -= new EventHandler(track_Scroll);
                    userTracker.Dispose();

                    _windowsFormsEditorService = null;
                    _propSpecs = null;
                }
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if(_windowsFormsEditorService != null)
            {

                Control tMain = (Control)_windowsFormsEditorService;
            }
        }

        /// <summary>
        /// Every target gets the same slider value as a double. One target that throws is skipped,
        /// so the others are still updated.
        /// </summary>
        private void track_Scroll(object sender, System.EventArgs e)
        {
            TrackBarExDouble tbTestTrackBar = sender as TrackBarExDouble;

            if (tbTestTrackBar != null)
            {
                object tmp =  Convert.ToDouble(tbTestTrackBar.Value);
                foreach (INumEditable<T> item in _propSpecs)
                {
                    try
                    {
                        item.Value = tmp;
                    }
                    catch
                    {
                    }
                }
            }
        }

    }
}
