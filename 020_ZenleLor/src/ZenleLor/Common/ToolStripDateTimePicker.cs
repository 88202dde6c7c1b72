/*
 * Hosts a DateTimePicker as a tool strip item, forwarding format, value, size and context menu to
 * the inner control. The host subscribes to the control, which hooks its validating, validated,
 * close-up and focus events, and private handlers raise matching events from the item with the
 * item as sender. Unsubscribing removes the same four handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace ZenleLor.Common
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.All)]
    [DesignerCategory("code")]
    [DefaultProperty("Items")]
    public class ToolStripDateTimePicker : ToolStripControlHost
    {
        public ToolStripDateTimePicker()
            : base(new DateTimePicker())
        {
        }

        /// <summary>
        /// The picker only uses CustomFormat when Format is Custom.
        /// </summary>
        public string CustomFormat
        {
            get { return DateTimePickerControl.CustomFormat; }
            set { DateTimePickerControl.CustomFormat = value; }
        }

        [DefaultValue(DateTimePickerFormat.Short)]
        public DateTimePickerFormat Format
        {
            get { return DateTimePickerControl.Format; }
            set { DateTimePickerControl.Format = value; }
        }

        [Browsable(false)]
        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        protected override Size DefaultSize
        {
            get
            {
                return base.DefaultSize;
            }
        }

        /// <summary>
        /// Size and Width read and write the picker directly, so the item's size follows the
        /// control.
        /// </summary>
        public new Size Size
        {
            set { this.DateTimePickerControl.Size = value; }
            get { return this.DateTimePickerControl.Size; }
        }

        public new int Width
        {
            set { this.DateTimePickerControl.Width = value; }
            get { return this.DateTimePickerControl.Width; }
        }

        public DateTimePicker DateTimePickerControl
        {
            get { return Control as DateTimePicker; }
        }

        public DateTime Value
        {
            get { return DateTimePickerControl.Value; }
            set { DateTimePickerControl.Value = value; }
        }

        /// <summary>
        /// Reads and writes the inner picker's own context menu.
        /// </summary>
        public ContextMenuStrip ContextMenuStrip
        {
            get { return DateTimePickerControl.ContextMenuStrip; }
            set { DateTimePickerControl.ContextMenuStrip = value; }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Calling the base first keeps the host's own event hooks in place.
            base.OnSubscribeControlEvents(control);
            DateTimePicker dtp = (DateTimePicker)control;
            dtp.Validating += new CancelEventHandler(OnValidating);
            dtp.Validated += new EventHandler(OnValidated);
            dtp.CloseUp += new EventHandler(this.OnCloseUp);
            dtp.GotFocus += new EventHandler(OnGotFocus);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            DateTimePicker dtp = (DateTimePicker)control;
            // Removing a fresh delegate works because delegates compare equal by target and
            // method.
            dtp.Validating -= new CancelEventHandler(OnValidating);
            dtp.Validated -= new EventHandler(OnValidated);
            dtp.CloseUp -= new EventHandler(this.OnCloseUp);
            dtp.GotFocus -= new EventHandler(OnGotFocus);
        }

        public event System.ComponentModel.CancelEventHandler Validating;
        public event System.EventHandler Validated;
        /// <summary>
        /// CloseUp fires when the picker's drop-down calendar closes.
        /// </summary>
        public event System.EventHandler CloseUp;
        public event System.EventHandler GotFocus;

        private void OnValidating(object sender, CancelEventArgs e)
        {
            // With no subscribers the event is simply dropped.
            if (Validating != null)
                Validating(this, e);
        }
        private void OnValidated(object sender, EventArgs e)
        {
            if (Validated != null)
                Validated(this, e);
        }
        private void OnCloseUp(object sender, EventArgs e)
        {
            if (CloseUp != null)
                CloseUp(this, e);
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            if (GotFocus != null)
                GotFocus(this, e);
        }
    }
}
