/*
 * Persists the shared monitoring settings, the SMS file folder and the refresh timeout, as
 * attributes on an element the caller supplies. The property names serve as attribute names, so
 * Load reads back exactly what Save writes.
 */
using SLGSM.Common.Helpers;
using SLGSM.Common.ViewModels.Base;
using System;
using System.Xml.Linq;

namespace SelmeVel.Models.Base
{
    /// <summary>
    /// Базовый класс мониторинга СМС
    /// </summary>
    internal abstract partial class SmsMonitoringModelBase : ViewModelBase, ICloneable
    {
        /// <summary>
        /// Загрузка с XML
        /// </summary>
        public override void Load(XElement customElement)
        {
            if (customElement == null)
            {
                return;
            }
            // Assigning through the property setters re-runs validation and raises change
            // notifications.
            SmsFileFolder = XmlHelper.GetAttributeValue(customElement, _pcea_smsFileFolder.PropertyName);
            int refreshTimeout = 0;
            // If the attribute text does not parse, refreshTimeout stays 0. The setter's
            // validation then reports 0 as outside the 1 to 10 range.
            Int32.TryParse(XmlHelper.GetAttributeValue(customElement, _pcea_refreshTimeout.PropertyName), out refreshTimeout);
            RefreshTimeout = refreshTimeout;
        }

        /// <summary>
        /// Сохранение в XML
        /// </summary>
        public override void Save(XElement customElement)
        {
            //
            if (customElement == null)
            {
                return;
            }
            //
            customElement.Add(new XAttribute(_pcea_smsFileFolder.PropertyName, SmsFileFolder));
            customElement.Add(new XAttribute(_pcea_refreshTimeout.PropertyName, RefreshTimeout));

        }

        public abstract object Clone();

    }
}
