/*
 * Hosts a ComboBox as a tool strip item, forwarding size, selected value, drop-down style and
 * data-binding properties straight to the inner control so the designer and binding code can work
 * on the item itself. The host subscribes to the control, which hooks four control events, and
 * private handlers raise them again from the item with the item as sender. Unsubscribing removes
 * the same four handlers.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ZenleLor.Common
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.All)]
    [DesignerCategory("code")]
    [DefaultProperty("Items")]
    [LookupBindingProperties("DataSource", "DisplayMember", "ValueMember", "SelectedValue")]
    public class ToolStripCmbBox : ToolStripControlHost
    {
        public ToolStripCmbBox()
            : base(new ComboBox())
        {
        }

        protected override Size DefaultSize
        {
            get
            {
                return base.DefaultSize;
            }
        }

        /// <summary>
        /// Size and Width read and write the combo box directly, so the item's size follows the
        /// control.
        /// </summary>
        [Browsable(true)]
        public new Size Size
        {
            set { this.CmbBoxControl.Size = value; }
            get { return this.CmbBoxControl.Size; }
        }

        [Browsable(true)]
        public new int Width
        {
            set { this.CmbBoxControl.Width = value; }
            get { return this.CmbBoxControl.Width; }
        }

        /// <summary>
        /// Hidden from the property grid; unlike the check box item, this does not rename the inner
        /// control.
        /// </summary>
        [Browsable(false)]
        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }
        public ComboBox CmbBoxControl
        {
            // The constructor always passes a ComboBox, so this cast holds.
            get { return (ComboBox)Control; }
        }

        [Browsable(true)]
        public object SelectedValue
        {
            get
            {
                return this.CmbBoxControl.SelectedValue;
            }
            set
            {
                this.CmbBoxControl.SelectedValue = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(ComboBoxStyle.DropDown)]
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return CmbBoxControl.DropDownStyle;
            }
            set
            {
                CmbBoxControl.DropDownStyle = value;
            }
        }

        /// <summary>
        /// AttributeProvider(IListSource) makes the designer offer list sources, and
        /// RefreshProperties repaints the grid after a change.
        /// </summary>
        [Category("CatData"),
        DefaultValue(null),
        RefreshProperties(RefreshProperties.Repaint),
        AttributeProvider(typeof(IListSource)),
        Description("ListControlDataSourceDescr")]
        public object DataSource
        {
            get { return this.CmbBoxControl.DataSource; }
            set { this.CmbBoxControl.DataSource = value; }
        }

        [Category("CatData"),
        DefaultValue(""),
        Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor)),
        TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter"),
        Description("ListControlDisplayMemberDescr")]
        public string DisplayMember
        {
            get { return this.CmbBoxControl.DisplayMember; }
            set { this.CmbBoxControl.DisplayMember = value; }
        }

        [Category("CatData"),
        DefaultValue(""), 
        Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor)),
        Description("ListControlValueMemberDescr")]
        public string ValueMember
        {
            get { return this.CmbBoxControl.ValueMember; }
            set { this.CmbBoxControl.ValueMember = value; }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Calling the base first keeps the host's own event hooks in place.
            base.OnSubscribeControlEvents(control);
            ComboBox cmb = (ComboBox)control;
            cmb.Validating += new CancelEventHandler(OnValidating);
            cmb.Validated += new EventHandler(OnValidated);
            cmb.DropDownClosed += new EventHandler(this.OnDropDownClosed);
            cmb.GotFocus += new EventHandler(this.OnGotFocus);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            ComboBox cmb = (ComboBox)control;
            // Removing a fresh delegate works because delegates compare equal by target and
            // method.
            cmb.Validating -= new CancelEventHandler(OnValidating);
            cmb.Validated -= new EventHandler(OnValidated);
            cmb.DropDownClosed -= new EventHandler(this.OnDropDownClosed);
            cmb.GotFocus -= new EventHandler(this.OnGotFocus);
        }

        /// <summary>
        /// Raised with this item as sender instead of the inner ComboBox.
        /// </summary>
        [Browsable(true)]
        public event System.ComponentModel.CancelEventHandler Validating;
        [Browsable(true)]
        public event System.EventHandler Validated;
        [Browsable(true)]
        public event System.EventHandler DropDownClosed;
        [Browsable(true)]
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
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            if (DropDownClosed != null)
                DropDownClosed(this, e);
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            if (GotFocus != null)
                GotFocus(this, e);
        }
    }
}
