// Stand-in for Sanford.Multimedia.Midi (not served by a registry): the MIDI input and output
// devices, their capabilities and the messages 014 uses, handed on to NAudio.Midi's MidiIn and
// MidiOut. Those reach the Windows multimedia MIDI API; where it is missing (Mono on Linux) the
// device calls throw, as the original library does there. An input device raises its events on
// the thread that made it (through its synchronization context), as the original does.
using System;
using System.Threading;
using NAudio.Midi;

namespace Sanford.Multimedia
{
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(Exception error) { Error = error; }

		public Exception Error { get; private set; }
	}
}

namespace Sanford.Multimedia.Midi
{
	public enum ChannelCommand
	{
		NoteOff = 0x80,
		NoteOn = 0x90,
		PolyPressure = 0xA0,
		Controller = 0xB0,
		ProgramChange = 0xC0,
		ChannelPressure = 0xD0,
		PitchWheel = 0xE0
	}

	public enum MessageType
	{
		Channel,
		SystemExclusive,
		SystemCommon,
		SystemRealtime,
		Meta
	}

	/// <summary>A short message packed as the driver gives it: status, data 1, data 2 from the low byte up.</summary>
	public abstract class ShortMessage
	{
		protected ShortMessage(int message) { Message = message; }

		public int Message { get; private set; }
		public int Status { get { return Message & 0xFF; } }
		public abstract MessageType MessageType { get; }
	}

	public sealed class ChannelMessage : ShortMessage
	{
		public ChannelMessage(int message) : base(message) { }

		/// <summary>
		/// Out-of-range values are masked here rather than rejected, so channel 17 packs as channel
		/// 1 and a data value of 200 packs as 72, whereas Sanford.Multimedia.Midi throws
		/// ArgumentOutOfRangeException for a channel or data value outside its range.
		/// </summary>
		public ChannelMessage(ChannelCommand command, int midiChannel, int data1, int data2)
			: base(((int)command | (midiChannel & 0x0F)) | ((data1 & 0x7F) << 8) | ((data2 & 0x7F) << 16)) { }

		public ChannelCommand Command { get { return (ChannelCommand)(Status & 0xF0); } }
		public int MidiChannel { get { return Status & 0x0F; } }
		public int Data1 { get { return (Message >> 8) & 0x7F; } }
		public int Data2 { get { return (Message >> 16) & 0x7F; } }
		public override MessageType MessageType { get { return MessageType.Channel; } }
	}

	public sealed class SysCommonMessage : ShortMessage
	{
		public SysCommonMessage(int message) : base(message) { }

		public override MessageType MessageType { get { return MessageType.SystemCommon; } }
	}

	public sealed class SysRealtimeMessage : ShortMessage
	{
		public SysRealtimeMessage(int message) : base(message) { }

		public override MessageType MessageType { get { return MessageType.SystemRealtime; } }
	}

	public sealed class SysExMessage
	{
		public SysExMessage(byte[] data) { Data = data; }

		public byte[] Data { get; private set; }
		public MessageType MessageType { get { return MessageType.SystemExclusive; } }
	}

	public class ChannelMessageEventArgs : EventArgs
	{
		public ChannelMessageEventArgs(ChannelMessage message) { Message = message; }
		public ChannelMessage Message { get; private set; }
	}

	public class SysCommonMessageEventArgs : EventArgs
	{
		public SysCommonMessageEventArgs(SysCommonMessage message) { Message = message; }
		public SysCommonMessage Message { get; private set; }
	}

	public class SysRealtimeMessageEventArgs : EventArgs
	{
		public SysRealtimeMessageEventArgs(SysRealtimeMessage message) { Message = message; }
		public SysRealtimeMessage Message { get; private set; }
	}

	public class SysExMessageEventArgs : EventArgs
	{
		public SysExMessageEventArgs(SysExMessage message) { Message = message; }
		public SysExMessage Message { get; private set; }
	}

	public struct MidiInCaps
	{
		public string name;
	}

	public struct MidiOutCaps
	{
		public string name;
	}

	public class InputDevice : IDisposable
	{
		readonly MidiIn device;
		readonly SynchronizationContext context = SynchronizationContext.Current;

		public event EventHandler<ChannelMessageEventArgs> ChannelMessageReceived;
		public event EventHandler<SysCommonMessageEventArgs> SysCommonMessageReceived;
		public event EventHandler<SysExMessageEventArgs> SysExMessageReceived;
		public event EventHandler<SysRealtimeMessageEventArgs> SysRealtimeMessageReceived;
		public event EventHandler<ErrorEventArgs> Error;

		public InputDevice(int deviceID)
		{
			DeviceID = deviceID;
			device = new MidiIn(deviceID);
			device.MessageReceived += (s, e) => Raise(() => Dispatch(e.RawMessage));
			device.SysexMessageReceived += (s, e) => Raise(() => SysExMessageReceived?.Invoke(this, new SysExMessageEventArgs(new SysExMessage(e.SysexBytes))));
			device.ErrorReceived += (s, e) => Raise(() => Error?.Invoke(this, new ErrorEventArgs(new InvalidOperationException("MIDI input error, message " + e.RawMessage.ToString("X")))));
		}

		public int DeviceID { get; private set; }

		void Raise(Action raise)
		{
			if (context != null)
				context.Post(delegate { raise(); }, null);
			else
				raise();
		}

		public static int DeviceCount { get { return MidiIn.NumberOfDevices; } }

		public static MidiInCaps GetDeviceCapabilities(int deviceID)
		{
			return new MidiInCaps { name = MidiIn.DeviceInfo(deviceID).ProductName };
		}

		/// <summary>Sorts a short message by its status byte: below F0 a channel message, F8 and up real time, else system common.</summary>
		void Dispatch(int raw)
		{
			int status = raw & 0xFF;
			if (status < 0xF0)
				ChannelMessageReceived?.Invoke(this, new ChannelMessageEventArgs(new ChannelMessage(raw)));
			else if (status >= 0xF8)
				SysRealtimeMessageReceived?.Invoke(this, new SysRealtimeMessageEventArgs(new SysRealtimeMessage(raw)));
			else
				SysCommonMessageReceived?.Invoke(this, new SysCommonMessageEventArgs(new SysCommonMessage(raw)));
		}

		public void StartRecording() { device.Start(); }

		public void StopRecording() { device.Stop(); }

		public void Close() { device.Close(); }

		public void Dispose() { device.Dispose(); }
	}

	public class OutputDevice : IDisposable
	{
		readonly MidiOut device;

		public OutputDevice(int deviceID)
		{
			DeviceID = deviceID;
			device = new MidiOut(deviceID);
		}

		public int DeviceID { get; private set; }

		public static int DeviceCount { get { return MidiOut.NumberOfDevices; } }

		public static MidiOutCaps GetDeviceCapabilities(int deviceID)
		{
			return new MidiOutCaps { name = MidiOut.DeviceInfo(deviceID).ProductName };
		}

		public void Send(ChannelMessage message) { device.Send(message.Message); }

		public void Close() { device.Close(); }

		public void Dispose() { device.Dispose(); }
	}
}
