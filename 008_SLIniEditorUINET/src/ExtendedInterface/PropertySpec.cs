/*
 * Describes one property for PropertyBag; its type, editor and converter are kept as type names
 * and resolved with Type.GetType only when asked for, the converter once and then cached, the
 * editor anew on each request.
 */
using System;
using System.ComponentModel;

namespace ExtendedInterface.Windows.Forms
{
    /// <summary>
    /// One property of a PropertyBag: name, type, category, description, default value, and the
    /// editor and converter named by type name.
    /// </summary>
    public class PropertySpec
    {
        public PropertySpec(string name, string displayName, Type type, string category, string description, object defaultValue, string editorTypeName, string converterTypeName)
        {
            Name = name;
            DisplayName = displayName;
            // type must not be null; the assembly-qualified name lets Type.GetType find it again
            // later.
            TypeName = type.AssemblyQualifiedName;
            Category = category;
            Description = description;
            DefaultValue = defaultValue;
            EditorTypeName = editorTypeName;
            ConverterTypeName = converterTypeName;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public string TypeName { get; }

        public string Category { get; }

        public string Description { get; }

        /// <summary>
        /// A null default means the grid offers no reset.
        /// </summary>
        public object DefaultValue { get; set; }

        public string EditorTypeName { get; }

        public string ConverterTypeName { get; }

        public Attribute[] Attributes { get; set; }

        TypeConverter _converter;

        /// <summary>The converter named, else the type's own.</summary>
        public TypeConverter Converter
        {
            get
            {
                if (_converter == null)
                {
                    // Built once: a named converter needs a public parameterless constructor, and
                    // Type.GetType with true throws when a name cannot be resolved.
                    _converter = ConverterTypeName != null
                        ? (TypeConverter)Activator.CreateInstance(Type.GetType(ConverterTypeName, true))
                        : TypeDescriptor.GetConverter(Type.GetType(TypeName, true));
                }
                return _converter;
            }
        }

        public virtual bool IsReadOnly => false;

        public virtual bool IsBrowsable => true;

        /// <summary>The editor named, or null.</summary>
        public virtual object GetEditor(Type editorBaseType)
        {
            // A new editor instance is created on every call, and an unresolved name throws.
            return EditorTypeName != null ? Activator.CreateInstance(Type.GetType(EditorTypeName, true)) : null;
        }
    }
}
