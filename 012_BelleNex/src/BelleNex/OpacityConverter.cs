/*
 * Maps bound values to one of two configurable opacities: Opacity1 for true or for any int, and
 * Opacity0 for false, null and anything else.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace BelleNex
{
	// Преобразовывает bool в Opacity.
	[ValueConversion(sourceType: typeof(bool), targetType: typeof(double))]
	[SuppressMessage("Microsoft.MSInternal", "CA908:AvoidTypesThatRequireJitCompilationInPrecompiledAssemblies")]
	public sealed class OpacityConverter : IValueConverter
	{
		#region Properties
		public double Opacity0
		{
			get;
			set;
		}

		public double Opacity1
		{
			get;
			set;
		}
		#endregion

		#region IValueConverter Members
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(value == null)
			{
				return Opacity0;
			}
			// A boxed int? with a value is a plain boxed int, so this matches every int, including
			// 0, and HasValue is always true here.
			if(value is int?)
			{
				int? v = value as int?;
				return v.HasValue ? Opacity1 : Opacity0;
			}
			bool? v1 = value as bool?;
			if(v1 != null)
			{
				return (bool)v1 ? Opacity1 : Opacity0;
			}
			return Opacity0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		#endregion
	}
}
