/*
 * Adds the phone number, COM port name and baud rate to the shared XML persistence. They are
 * written and read as attributes before the base class handles the folder and timeout.
 */
using SLGSM.Common.Helpers;
using System;
using System.Xml.Linq;

namespace SelmeVel.Models
{
    /// <summary>
    /// Модель одиночного мониторинга СМС
    /// </summary>
    internal partial class SingleSmsMonitoringModel : Base.SmsMonitoringModelBase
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
            // Each assignment goes through a setter that also copies the value into PhoneModel and
            // revalidates it, so loading reconfigures the phone model too.
            PhoneNumber = XmlHelper.GetAttributeValue(customElement, _pcea_phoneNumber.PropertyName);
            ComPortName = XmlHelper.GetAttributeValue(customElement, _pcea_comPortName.PropertyName);
            int comPortBaudRate = 0;
            // An unparsable baud rate becomes 0 and goes through the baud-rate validation like any
            // other value.
            Int32.TryParse(XmlHelper.GetAttributeValue(customElement, _pcea_comPortBaudRate.PropertyName), out comPortBaudRate);
            ComPortBaudRate = comPortBaudRate;
            //
            base.Load(customElement);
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
            customElement.Add(new XAttribute(_pcea_phoneNumber.PropertyName, PhoneNumber));
            customElement.Add(new XAttribute(_pcea_comPortName.PropertyName, ComPortName));
            customElement.Add(new XAttribute(_pcea_comPortBaudRate.PropertyName, ComPortBaudRate));
            //
            base.Save(customElement);
        }
    }
}
