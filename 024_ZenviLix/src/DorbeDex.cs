using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace ZenviLix
{
	/// <summary>
	/// Kind of board data that a NauBee frame updated. The values are the board memory indexes.
	/// Two generations of callers name them differently; DORBEDEX_REF builds the first one.
	/// </summary>
	public enum EventType
	{
#if DORBEDEX_REF
		Digit = DefineConstants.DIGIT_INDEX,
		Dot = DefineConstants.DOT_INDEX,
		Relay = DefineConstants.RELAY_INDEX
#else
		DigitsEvent = DefineConstants.DIGIT_INDEX,
		DotsEvent = DefineConstants.DOT_INDEX,
		RelaysEvent = DefineConstants.RELAY_INDEX
#endif
	}

	public enum Protocols
	{
		NauBeeProtocol
	}

	/// <summary>
	/// NauBee radio channels. A frame carries the channel as its index, channel - CHANNEL_INDEX_OFFSET.
	/// </summary>
	public enum NauBeeChannels
	{
		Channel11 = DefineConstants.CHANNEL_INDEX_OFFSET, Channel12, Channel13, Channel14, Channel15, Channel16,
		Channel17, Channel18, Channel19, Channel20, Channel21, Channel22, Channel23, Channel24, Channel25, Channel26
	}

	/// <summary>
	/// Scoreboard driver: listens to the NauBee data on a serial port, keeps the board's digits,
	/// dots, relays and texts, and raises an event for every frame it takes.
	///
	/// Frame: SOF, then channel index, group, control (ACK_REQ | MULTICAST), command (CMD_Digit,
	/// CMD_Dot, CMD_Text or CMD_MCB in bits 7-6, data count in bits 5-0), first address, data,
	/// CRC-8 of all bytes after SOF. A byte equal to SOF, ESC or ACK is sent as ESC, byte ^ 0x20.
	/// Digit byte: value in bits 0-3, dot 0x10, star 0x20, relay 0x40. Dot byte: colour
	/// in bits 0-3, speed in bits 4-7. CMD_MCB frames carry the relay codes of the main board.
	/// </summary>
	public class DorbeDex
	{
		public delegate void NauBeeDataUpdateEventHandler(EventType Type, int[] Adresses);
		public delegate void NauBeeTextUpdateEventHandler(int Adress, string Text);

		public event NauBeeDataUpdateEventHandler NauBeeDigitDotRelayUpdate;
		public event NauBeeTextUpdateEventHandler NauBeeTextUpdate;

		const int AllGroups = 0xFF;
		const int HeaderLength = 5;
		const int BoardSize = 0x100;

		readonly NauBeeChannels _channel;
		readonly bool _passive;
		readonly int _group;
		readonly int _teamDispLength;
		readonly Stream _port;
		readonly object _sync = new object();

		readonly int[] _digits = new int[BoardSize];
		readonly int[] _dots = new int[BoardSize];
		readonly int[] _relays = new int[BoardSize];

		readonly List<byte> _frame = new List<byte>();
		bool _inFrame;
		bool _escaped;

		public DorbeDex(string comPort, NauBeeChannels channel, bool passive, int group, int teamDispLength)
			: this(Protocols.NauBeeProtocol, comPort, channel, passive, group, teamDispLength)
		{
		}

		public DorbeDex(Protocols protocol, string comPort, NauBeeChannels channel, bool passive, int group, int teamDispLength)
		{
			_channel = channel;
			_passive = passive;
			_group = group;
			_teamDispLength = teamDispLength;
			for (int i = 0; i < BoardSize; i++)
			{
				_digits[i] = DefineConstants.BLANK_DIGIT;
			}

			_port = OpenPort(comPort);
			var reader = new Thread(ReadPort) { IsBackground = true, Name = "DorbeDex " + comPort };
			reader.Start();
		}

		static Stream OpenPort(string comPort)
		{
			var port = new SerialPort(comPort, DefineConstants.UART2_BAUDRATE, Parity.None, 8, StopBits.One);
			try
			{
				port.Open();
				return port.BaseStream;
			}
			catch (IOException) when (File.Exists(comPort))
			{
				// A pseudo-terminal has no modem lines, and Mono's SerialPort fails setting DTR on it:
				// such a line is read as the device file.
				return new FileStream(comPort, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
			}
		}

#if DORBEDEX_REF
		public void GetDigit(int addr, ref int digit, ref bool dot, ref bool star, ref bool relay)
#else
		public void GetDigit(int addr, out int digit, out bool dot, out bool star, out bool relay)
#endif
		{
			int b;
			lock (_sync)
			{
				b = _digits[addr];
			}
			digit = b & 0x0F;
			dot = (b & 0x10) != 0;
			star = (b & 0x20) != 0;
			relay = (b & 0x40) != 0;
		}

#if DORBEDEX_REF
		public void GetDot(int addr, ref int color, ref int speed)
#else
		public void GetDot(int addr, out int color, out int speed)
#endif
		{
			int b;
			lock (_sync)
			{
				b = _dots[addr];
			}
			color = b & DefineConstants.COLORS_DEF;
			speed = b >> 4;
		}

#if DORBEDEX_REF
		public void GetRelay(int addr, ref int code)
#else
		public void GetRelay(int addr, out int code)
#endif
		{
			lock (_sync)
			{
				code = _relays[addr];
			}
		}

		void ReadPort()
		{
			var buf = new byte[DefineConstants.MAX_PACKET_SIZE];
			try
			{
				int n;
				while ((n = _port.Read(buf, 0, buf.Length)) > 0)
				{
					for (int i = 0; i < n; i++)
					{
						Receive(buf[i]);
					}
				}
			}
			catch (IOException)
			{
				// the line is gone
			}
			catch (ObjectDisposedException)
			{
			}
		}

		void Receive(byte b)
		{
			if (b == DefineConstants.SOF)
			{
				_frame.Clear();
				_inFrame = true;
				_escaped = false;
				return;
			}
			if (!_inFrame)
			{
				return;
			}
			if (b == DefineConstants.ESC)
			{
				_escaped = true;
				return;
			}
			if (_escaped)
			{
				b ^= 0x20;
				_escaped = false;
			}
			_frame.Add(b);
			if (_frame.Count >= HeaderLength && _frame.Count == HeaderLength + (_frame[3] & 0x3F) + 1)
			{
				_inFrame = false;
				Process(_frame.ToArray());
			}
		}

		static byte Crc8(byte[] data, int length)
		{
			int crc = DefineConstants.CRC8_INIT_VALUE;
			for (int i = 0; i < length; i++)
			{
				crc ^= data[i];
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x80) != 0 ? ((crc << 1) ^ DefineConstants.CRC8_POLYNOM) & 0xFF : (crc << 1) & 0xFF;
				}
			}
			return (byte)crc;
		}

		void Process(byte[] f)
		{
			int count = f[3] & 0x3F;
			int address = f[4];
			if (Crc8(f, f.Length - 1) != f[f.Length - 1]
				|| f[0] != (int)_channel - DefineConstants.CHANNEL_INDEX_OFFSET
				|| ((f[2] & DefineConstants.MULTICAST) == 0 && _group != AllGroups && f[1] != _group)
				|| address + count > BoardSize)
			{
				return;
			}

			if (!_passive && (f[2] & DefineConstants.ACK_REQ) != 0)
			{
				_port.WriteByte(DefineConstants.ACK);
				_port.Flush();
			}

			int[] board;
			int index;
			switch (f[3] & 0xC0)
			{
				case DefineConstants.CMD_Digit:
					board = _digits;
					index = DefineConstants.DIGIT_INDEX;
					break;
				case DefineConstants.CMD_Dot:
					board = _dots;
					index = DefineConstants.DOT_INDEX;
					break;
				case DefineConstants.CMD_MCB:
					board = _relays;
					index = DefineConstants.RELAY_INDEX;
					break;
				default:
					string text = Encoding.GetEncoding(28591).GetString(f, HeaderLength, count);
					if (text.Length > _teamDispLength)
					{
						text = text.Substring(0, _teamDispLength);
					}
					NauBeeTextUpdate?.Invoke(address, text);
					return;
			}

			if (count == 0)
			{
				return;
			}
			var addresses = new int[count];
			lock (_sync)
			{
				for (int i = 0; i < count; i++)
				{
					board[address + i] = f[HeaderLength + i];
					addresses[i] = address + i;
				}
			}
			NauBeeDigitDotRelayUpdate?.Invoke((EventType)index, addresses);
		}
	}
}
