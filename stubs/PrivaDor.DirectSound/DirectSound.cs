// Stand-in for the PrivaDor.DirectSound wrapper (DirectSound output devices), with the members the
// preview control calls. This machine has no DirectSound: the device list is empty, and a device
// or buffer cannot be opened.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace PrivaDor.DirectSound
{
	public enum CooperativeLevel { Normal = 1, Priority = 2, WritePrimary = 4 }

	[Flags]
	public enum LockFlag { None = 0, FromWriteCursor = 1, Entire = 2 }

	[Flags]
	public enum BufferPlayFlags { Default = 0, Looping = 1 }

	[Flags]
	public enum BufferStatus { Playing = 1, BufferLost = 2, Looping = 4 }

	public class DeviceInformation
	{
		public Guid DriverGuid { get; set; }
		public string Description { get; set; }
	}

	/// <summary>The sound output devices of this machine: none.</summary>
	public class DevicesCollection : IEnumerable<DeviceInformation>
	{
		readonly List<DeviceInformation> devices = new List<DeviceInformation>();

		public int Count => devices.Count;

		public void Reset() => devices.Clear();

		public IEnumerator<DeviceInformation> GetEnumerator() => devices.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class Device : IDisposable
	{
		public Device(Guid driverGuid)
		{
			// Every GUID fails here with ArgumentException, so no Device is ever made, whereas the
			// DirectSound wrapper opens the output device the GUID names.
			throw new ArgumentException("No sound device " + driverGuid);
		}

		public void SetCooperativeLevel(IntPtr owner, CooperativeLevel level) { }

		public void Dispose() { }
	}

	public class WaveFormat
	{
		public short Channels { get; set; }
		public int SamplesPerSecond { get; set; }
		public short BitsPerSample { get; set; }
		public short BlockAlign => (short)(Channels * BitsPerSample / 8);
		public int AverageBytesPerSecond => SamplesPerSecond * BlockAlign;

		public static WaveFormat CreateIeeeFloatWaveFormat(int sampleRate, int channels) =>
			new WaveFormat { SamplesPerSecond = sampleRate, Channels = (short)channels, BitsPerSample = 32 };
	}

	public class BufferDescription : IDisposable
	{
		public BufferDescription(WaveFormat format) => Format = format;

		public WaveFormat Format { get; }
		public int BufferBytes { get; set; }
		public bool GlobalFocus { get; set; }
		public bool DeferLocation { get; set; }
		public bool CanGetCurrentPosition { get; set; }

		public void Dispose() { }
	}

	/// <summary>A buffer on a device; as no device opens here, none is made.</summary>
	public class SecondaryBuffer : IDisposable
	{
		public SecondaryBuffer(BufferDescription description, Device device)
		{
			throw new ArgumentNullException(nameof(device), "No sound device");
		}

		public event EventHandler Disposing;
		public WaveFormat Format => throw new InvalidOperationException();
		public BufferStatus Status => throw new InvalidOperationException();
		public int PlayPosition => throw new InvalidOperationException();

		public bool RestoreBuffer() => throw new InvalidOperationException();
		public void Write(int offset, byte[] data, LockFlag flags) => throw new InvalidOperationException();
		public void Write(int offset, Stream data, int count, LockFlag flags) => throw new InvalidOperationException();
		public void SetCurrentPosition(int position) => throw new InvalidOperationException();
		public void GetCurrentPosition(ref int playPosition, ref int writePosition) => throw new InvalidOperationException();
		public void Play(int priority, BufferPlayFlags flags) => throw new InvalidOperationException();
		public void Stop() { }

		public void Dispose() => Disposing?.Invoke(this, EventArgs.Empty);
	}
}
