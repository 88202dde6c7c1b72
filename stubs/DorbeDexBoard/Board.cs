// Stand-in for the scoreboard console on the serial line, which is not here. It opens a
// pseudo-terminal (Linux), whose other end PortName the driver opens as its COM port, and sends
// the board's updates there as NauBee frames (see ZenviLix.DorbeDex for the frame layout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DorbeDexBoard
{
	public sealed class Board : IDisposable
	{
		public const int CmdRelay = 0x00, CmdDigit = 0x40, CmdDot = 0x80, CmdText = 0xC0;
		const byte Sof = 0x71, Esc = 0x7B, Ack = 0x75;

		readonly int _master;

		/// <summary>Radio channel (11..26) and group the frames are sent on.</summary>
		public int Channel { get; set; } = 11;
		public int Group { get; set; } = 0xFF;
		public bool Multicast { get; set; }

		public string PortName { get; }

		public Board()
		{
			_master = posix_openpt(2 | 0x100); // O_RDWR | O_NOCTTY
			var name = new byte[128];
			var termios = new byte[256];
			if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0 || ptsname_r(_master, name, (IntPtr)name.Length) != 0
				|| tcgetattr(_master, termios) != 0)
			{
				throw new IOException("No pseudo-terminal: error " + Marshal.GetLastWin32Error());
			}
			cfmakeraw(termios);
			tcsetattr(_master, 0, termios);
			PortName = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));
		}

		/// <summary>One digit byte: value 0..15, dot, star and relay flags.</summary>
		public static byte Digit(int value, bool dot = false, bool star = false, bool relay = false)
		{
			return (byte)(value | (dot ? 0x10 : 0) | (star ? 0x20 : 0) | (relay ? 0x40 : 0));
		}

		public static byte Dot(int color, int speed)
		{
			return (byte)(color | speed << 4);
		}

		public void SendText(int address, string text)
		{
			Send(CmdText, address, Encoding.GetEncoding(28591).GetBytes(text));
		}

		/// <summary>Sends one frame; corrupt flips its CRC, as a disturbed line would.</summary>
		public void Send(int command, int address, byte[] data, bool corrupt = false)
		{
			var payload = new List<byte> { (byte)(Channel - 11), (byte)Group, (byte)(Multicast ? 0x40 : 0), (byte)(command | data.Length), (byte)address };
			payload.AddRange(data);
			int crc = 0xFF;
			foreach (byte b in payload)
			{
				crc ^= b;
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x80) != 0 ? ((crc << 1) ^ 0x8D) & 0xFF : (crc << 1) & 0xFF;
				}
			}
			payload.Add((byte)(corrupt ? ~crc : crc));

			var frame = new List<byte> { Sof };
			foreach (byte b in payload)
			{
				if (b == Sof || b == Esc || b == Ack)
				{
					frame.Add(Esc);
					frame.Add((byte)(b ^ 0x20));
				}
				else
				{
					frame.Add(b);
				}
			}
			var bytes = frame.ToArray();
			write(_master, bytes, (IntPtr)bytes.Length);
		}

		public void Dispose()
		{
			close(_master);
		}

		[DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
		[DllImport("libc", SetLastError = true)] static extern int grantpt(int fd);
		[DllImport("libc", SetLastError = true)] static extern int unlockpt(int fd);
		[DllImport("libc", SetLastError = true)] static extern int ptsname_r(int fd, byte[] buf, IntPtr len);
		[DllImport("libc", SetLastError = true)] static extern int tcgetattr(int fd, byte[] termios);
		[DllImport("libc", SetLastError = true)] static extern int tcsetattr(int fd, int when, byte[] termios);
		[DllImport("libc")] static extern void cfmakeraw(byte[] termios);
		[DllImport("libc", SetLastError = true)] static extern IntPtr write(int fd, byte[] buf, IntPtr count);
		[DllImport("libc")] static extern int close(int fd);
	}
}
