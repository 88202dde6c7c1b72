/*
 * Turns enum values shown in bindings into display names from application resources, one resource
 * key per value. Conversion is one-way, and anything it cannot name is shown as a visible marker
 * string instead of failing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using BelleNex.Audio;

namespace BelleNex
{
	[ValueConversion(sourceType: typeof(string), targetType: typeof(object))]
	[SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
	public sealed class NameConverter : IValueConverter
	{
		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null throws rather than being shown as text.
			if(value == null)
			{
				throw new ArgumentNullException("value");
			}
			string result = null;
			// Each known enum type has its own switch. An unlisted value of a known type, a
			// missing resource or any other type leaves result null.
			if(value is ProcessingState)
			{
				switch((ProcessingState)value)
				{
					case ProcessingState.Activating: result = (string)App.Current.Resources["displayName_ProcessingState_Activating"]; break;
					case ProcessingState.Inactive: result = (string)App.Current.Resources["displayName_ProcessingState_Inactive"]; break;
					case ProcessingState.Deactivating: result = (string)App.Current.Resources["displayName_ProcessingState_Deactivating"]; break;
					case ProcessingState.Active: result = (string)App.Current.Resources["displayName_ProcessingState_Active"]; break;
					default: break;
				}
			}
			else if(value is FolderProcessingMode)
			{
				switch((FolderProcessingMode)value)
				{
					case FolderProcessingMode.Flat: result = (string)App.Current.Resources["displayName_FolderProcessingMode_Flat"]; break;
					case FolderProcessingMode.Deep: result = (string)App.Current.Resources["displayName_FolderProcessingMode_Deep"]; break;
				}
			}
			else if(value is SoundNormalizationMode)
			{
				switch((SoundNormalizationMode)value)
				{
					case SoundNormalizationMode.Max: result = (string)App.Current.Resources["displayName_SoundNormalizationMode_Max"]; break;
					case SoundNormalizationMode.Rms: result = (string)App.Current.Resources["displayName_SoundNormalizationMode_Rms"]; break;
					case SoundNormalizationMode.BS1770_23: result = (string)App.Current.Resources["displayName_SoundNormalizationMode_BS1770_23"]; break;
				}
			}
			else if(value is FolderProcessingStatus)
			{
				switch((FolderProcessingStatus)value)
				{
					case FolderProcessingStatus.Idle: result = (string)App.Current.Resources["displayName_FolderProcessingStatus_Idle"]; break;
					case FolderProcessingStatus.Scanning: result = (string)App.Current.Resources["displayName_FolderProcessingStatus_Scanning"]; break;
					case FolderProcessingStatus.ProcessingFile: result = (string)App.Current.Resources["displayName_FolderProcessingStatus_ProcessingFile"]; break;
					case FolderProcessingStatus.Waiting: result = (string)App.Current.Resources["displayName_FolderProcessingStatus_Waiting"]; break;
				}
			}
			if(result == null)
			{
				// Doubled braces are literal, so an int 5 becomes {Not Converted Value: "5"}.
				result = string.Format("{{Not Converted Value: \"{0}\"}}", value);
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
