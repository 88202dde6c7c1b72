using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace SLTitlePreviewCtrl
{
	/// <summary>
	/// Converts between sound device driver GUIDs and their descriptions.
	/// </summary>
	class DirectSoundNameTypeConverter : TypeConverter
	{
		#region Private Members

		/// <summary>
		/// DevicesCollection instance which holds the list of available sound devices on the machine.
		/// </summary>
		PrivaDor.DirectSound.DevicesCollection _DXSoundDevices;

		/// <summary>
		/// GUID which represents no sound device (mute).
		/// </summary>
		static Guid _noSoundGuid = new Guid("{F95F126E-95B5-42db-8E31-D7832B57B140}");

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Gets the GUID which represents no sound device.
        /// </summary>
        public static Guid NoSoundGuid
		{
			get
			{
				return _noSoundGuid;
			}
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Any Guid is valid, including one belonging to no device present on this machine.
		/// </summary>
		public override bool IsValid(ITypeDescriptorContext typeDescriptorContext, object value)
		{
			if(value is Guid)
			{
				return true;
			}

			return false;
		}
		// check for conversion
		/// <summary>
		/// Checks if the TypeConverter can convert an object to string type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		public override bool CanConvertTo(	ITypeDescriptorContext context, 
			System.Type destinationType)
		{
			if(destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo (context, destinationType);
		}

		/// <summary>
		/// Checks if a TypeConverter can convert a string to a specific type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="sourceType"></param>
		/// <returns></returns>
		public override bool CanConvertFrom(	ITypeDescriptorContext context, 
			System.Type sourceType)
		{
			if(sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom (context, sourceType);
		}

		/// <summary>
		// Performs conversion from a string to another type,
		// in this case a GUID (driver GUID) based on device 
		// description.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="info"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		public override object ConvertFrom(	ITypeDescriptorContext context, 
			CultureInfo info, 
			object value)
		{
			if(value is string)
			{
				try
				{
					string sDescription = value as string;

					// "None" is the display text ConvertTo produces for NoSoundGuid, so the two
					// methods round-trip the mute entry without enumerating devices.
					if(sDescription == "None")
					{
						return NoSoundGuid;
					}
					else
					{
						if(_DXSoundDevices == null)
						{
							_DXSoundDevices = new PrivaDor.DirectSound.DevicesCollection();
						}

						if(_DXSoundDevices != null)
						{
							//Ensure the devices are available
							_DXSoundDevices.Reset();

							foreach (PrivaDor.DirectSound.DeviceInformation deviceInformation in _DXSoundDevices)
							{
								if(deviceInformation.Description == sDescription)
								{
									return deviceInformation.DriverGuid;
								}
							}
						}
					}
				}
				catch{}
			}
			// Reached for a non-string value, and for a string that is neither "None" nor the
			// description of any current device, in which case the base converter throws
			// NotSupportedException.
			return base.ConvertFrom (context, info, value);
		}

		public override object ConvertTo(	ITypeDescriptorContext context, 
			CultureInfo culture, 
			object value,
			Type destinationType)
		{
			try
			{
				if(value is Guid && destinationType == typeof(string))
				{
					Guid driverGuid = (Guid)value;
					// A GUID matching no present device, such as one saved on another machine, is
					// also shown as "None".
					string sDescription = "None";
					if(driverGuid != NoSoundGuid)
					{
						if(_DXSoundDevices == null)
						{
							_DXSoundDevices = new PrivaDor.DirectSound.DevicesCollection();
						}
						if(_DXSoundDevices != null)
						{
							_DXSoundDevices.Reset();
							foreach(PrivaDor.DirectSound.DeviceInformation device in _DXSoundDevices)
							{
								if(device.DriverGuid == driverGuid)
								{
									sDescription = device.Description;
									break;
								}
							}
						}
					}
					return sDescription;
				}
			}
			catch(Exception)
			{
			}

			return base.ConvertTo (context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(	ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(	ITypeDescriptorContext context)
		{
			// Holds a list of available sound devices
			ArrayList arrGuids = new ArrayList();

			if(_DXSoundDevices == null)
			{
				_DXSoundDevices = new PrivaDor.DirectSound.DevicesCollection();
			}
			// The mute entry is always first, ahead of the enumerated devices.
			arrGuids.Add(NoSoundGuid);

			if(_DXSoundDevices != null)
			{
				_DXSoundDevices.Reset();
				foreach(PrivaDor.DirectSound.DeviceInformation device in _DXSoundDevices)
				{
					arrGuids.Add(device.DriverGuid);
				}
			}	
		
			return new StandardValuesCollection(arrGuids);
		}


		/// <summary>
		/// Exclusive means the grid offers only the listed GUIDs in a drop-down and does not allow
		/// free text.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

        #endregion Public Methods
	}
}
