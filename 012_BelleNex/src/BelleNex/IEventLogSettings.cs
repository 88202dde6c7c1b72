/*
 * Contract for event-log settings that raise property-change notifications, report per-property
 * errors through IDataErrorInfo, and offer EnsureIsValid as a boolean check.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace BelleNex
{
    [SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces", Justification = "To prevent import of invalid parameters")]
    public interface IEventLogSettings : INotifyPropertyChanged, IDataErrorInfo
    {
        String FilePath { get; set; }
        int MaxRecords { get; set; }
        String MaxRecordsValueString { get; set; }
        bool WriteExtendedErrors { get; set; }

        bool EnsureIsValid();
    }
}
