/*
 * Presents a list of PropertySpec entries to a property grid as if they were real properties of
 * one object. Through ICustomTypeDescriptor the bag hands out one PropertySpecDescriptor per
 * browsable spec. Each read or write on a descriptor becomes a GetValue or SetValue event on the
 * bag, so the handlers, not the bag, hold the values. PropertyTable adds a separate table of
 * values keyed by name.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ExtendedInterface.Windows.Forms
{
    public delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);

    public class PropertySpecEventArgs : EventArgs
    {
        public PropertySpecEventArgs(PropertySpec property, object value)
        {
            Property = property;
            Value = value;
        }

        public PropertySpec Property { get; }

        /// <summary>
        /// A GetValue handler writes its answer here; for SetValue it carries the new value in.
        /// </summary>
        public object Value { get; set; }
    }

    public class PropertySpecCollection : Collection<PropertySpec>
    {
        /// <summary>Index of the property with that name, or -1.</summary>
        public int IndexOf(string name)
        {
            // Linear scan with ordinal, case-sensitive comparison; with duplicate names the first
            // index is returned.
            for (int i = 0; i < Count; i++)
                if (this[i].Name == name)
                    return i;
            return -1;
        }
    }

    /// <summary>
    /// An object whose properties are the PropertySpecs it holds: a property grid shows them, and
    /// their values are got and set through the GetValue and SetValue events.
    /// </summary>
    public class PropertyBag : ICustomTypeDescriptor
    {
        public PropertySpecCollection Properties { get; } = new PropertySpecCollection();

        /// <summary>
        /// Raised on every read; with no handler the read yields null, since the arguments start
        /// with a null Value.
        /// </summary>
        public event PropertySpecEventHandler GetValue;

        public event PropertySpecEventHandler SetValue;

        protected virtual void OnGetValue(PropertySpecEventArgs e)
        {
            GetValue?.Invoke(this, e);
        }

        protected virtual void OnSetValue(PropertySpecEventArgs e)
        {
            SetValue?.Invoke(this, e);
        }

        public class PropertySpecDescriptor : PropertyDescriptor
        {
            readonly PropertyBag bag;
            public readonly PropertySpec spec;

            public PropertySpecDescriptor(PropertySpec spec, PropertyBag bag)
                : base(spec.Name, spec.Attributes)
            {
                this.spec = spec;
                this.bag = bag;
            }

            public override Type ComponentType => bag.GetType();

            /// <summary>
            /// TypeName is assembly-qualified, so Type.GetType can resolve types from other
            /// assemblies; an unresolved name gives null.
            /// </summary>
            public override Type PropertyType => Type.GetType(spec.TypeName);

            /// <summary>
            /// A spec can be made read-only either by overriding IsReadOnly or by carrying
            /// ReadOnlyAttribute(true) in its Attributes.
            /// </summary>
            public override bool IsReadOnly => spec.IsReadOnly || Attributes.Contains(ReadOnlyAttribute.Yes);

            public override bool IsBrowsable => spec.IsBrowsable;

            public override string DisplayName => spec.DisplayName ?? spec.Name;

            public override string Category => spec.Category ?? base.Category;

            public override string Description => spec.Description ?? base.Description;

            public override TypeConverter Converter => spec.Converter;

            public override object GetEditor(Type editorBaseType)
            {
                return spec.GetEditor(editorBaseType) ?? base.GetEditor(editorBaseType);
            }

            public override object GetValue(object component)
            {
                var e = new PropertySpecEventArgs(spec, null);
                // The component argument is ignored; the value comes only from whatever the
                // GetValue handlers put into e.Value.
                bag.OnGetValue(e);
                return e.Value;
            }

            public override void SetValue(object component, object value)
            {
                bag.OnSetValue(new PropertySpecEventArgs(spec, value));
                OnValueChanged(component, EventArgs.Empty);
            }

            public override bool CanResetValue(object component)
            {
                // Reset is offered only with a non-null default that differs from the current
                // value: default 5 and value 7 gives true, value 5 gives false; this read raises
                // GetValue.
                return spec.DefaultValue != null && !spec.DefaultValue.Equals(GetValue(component));
            }

            public override void ResetValue(object component)
            {
                SetValue(component, spec.DefaultValue);
            }

            /// <summary>A value other than the default is shown in bold.</summary>
            public override bool ShouldSerializeValue(object component)
            {
                return CanResetValue(component);
            }
        }

        /// <summary>
        /// Passing true as noCustomTypeDesc makes TypeDescriptor give the default reflection answer
        /// instead of calling back into this implementation, which would recurse.
        /// </summary>
        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);

        string ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => null;

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            // The attribute filter is not used; only IsBrowsable selects specs, and new
            // descriptors are built on each call.
            var props = Properties.Where(spec => spec.IsBrowsable).Select(spec => (PropertyDescriptor)new PropertySpecDescriptor(spec, this));
            return new PropertyDescriptorCollection(props.ToArray());
        }

        /// <summary>
        /// The bag owns every descriptor, so the component passed to GetValue and SetValue is this
        /// bag.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;
    }

    /// <summary>A PropertyBag that also keeps values by property name.</summary>
    public class PropertyTable : PropertyBag
    {
        /// <summary>
        /// Hashtable gives null for a missing key, and the setter adds or replaces.
        /// </summary>
        readonly Hashtable _values = new Hashtable();

        public object this[string key]
        {
            get => _values[key];
            set => _values[key] = value;
        }
    }
}
