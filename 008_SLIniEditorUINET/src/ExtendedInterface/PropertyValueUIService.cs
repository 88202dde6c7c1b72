/*
 * Supplies a property grid with the small glyphs shown beside property values, built by handlers
 * combined into one multicast delegate; NotifyPropertyValueUIItemsChanged tells listeners to ask
 * again. SimpleSite hands out only services registered by type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace ExtendedInterface.Windows.Forms
{
    /// <summary>
    /// Gives the property grid the glyphs (PropertyValueUIItem) that the handlers add for a
    /// property.
    /// </summary>
    public class PropertyValueUIService : IPropertyValueUIService
    {
        PropertyValueUIHandler _handlers;

        public event EventHandler PropertyUIValueItemsChanged;

        public void AddPropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
            // Adding the same handler twice makes it run twice per query.
            _handlers += newHandler;
        }

        public void RemovePropertyValueUIHandler(PropertyValueUIHandler newHandler)
        {
            _handlers -= newHandler;
        }

        public PropertyValueUIItem[] GetPropertyUIValueItems(ITypeDescriptorContext context, PropertyDescriptor propDesc)
        {
            var items = new ArrayList();
            // Each handler appends to the same list; with no handlers the result is an empty
            // array, and every added item must be a PropertyValueUIItem or the conversion throws.
            _handlers?.Invoke(context, propDesc, items);
            return (PropertyValueUIItem[])items.ToArray(typeof(PropertyValueUIItem));
        }

        public void NotifyPropertyValueUIItemsChanged()
        {
            PropertyUIValueItemsChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>A site that only serves the services added to it.</summary>
    public class SimpleSite : ISite
    {
        readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public void AddService<T>(T service)
        {
            // Keyed by the compile-time T: AddService<IPropertyValueUIService>(svc) is found by
            // that interface, while AddService(svc) is found only by the type svc is declared as.
            _services[typeof(T)] = service;
        }

        public object GetService(Type serviceType)
        {
            return _services.TryGetValue(serviceType, out var service) ? service : null;
        }

        public IComponent Component => null;

        public IContainer Container => null;

        public bool DesignMode => false;

        public string Name { get; set; }
    }
}
