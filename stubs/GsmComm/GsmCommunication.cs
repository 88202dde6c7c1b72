// Stand-in for the GSMComm modem library (GsmComm.GsmCommunication), which no package registry serves.
// The GSM modem on a serial port is a device and is not rebuilt: the modem's message memory is kept
// in this process per port name (PhoneMemory), messages come into it through PhoneMemory.Receive,
// and GsmCommMain reads and deletes them the way a modem's message list does. From outside the
// program a message comes in as a file: <GSMCOMM_MODEM_DIR>/<port>/*.txt (default folder
// <temp>/GsmComm), its text the message, its write time the time stamp; the modem takes it into
// its SIM memory (and removes the file) when the program next reads the port.
using GsmComm.PduConverter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GsmComm.GsmCommunication
{
    /// <summary>
    /// Status filter for reading messages.
    /// </summary>
    public enum PhoneMessageStatus
    {
        ReceivedUnread,
        ReceivedRead
    }

    /// <summary>
    /// Which messages to delete.
    /// </summary>
    public enum DeleteScope
    {
        Read
    }

    /// <summary>
    /// Message storages of the phone.
    /// </summary>
    public static class PhoneStorageType
    {
        public const string Sim = "SM";
    }

    /// <summary>
    /// A message read from the phone's memory.
    /// </summary>
    public class DecodedShortMessage
    {
        internal DecodedShortMessage(SmsPdu data)
        {
            Data = data;
            Status = PhoneMessageStatus.ReceivedUnread;
        }

        public SmsPdu Data { get; private set; }
        internal PhoneMessageStatus Status { get; set; }
    }

    /// <summary>
    /// Stand-in for the modem's message memory, per port name and storage.
    /// </summary>
    public static class PhoneMemory
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, List<DecodedShortMessage>> _memory = new Dictionary<string, List<DecodedShortMessage>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A message arrives at the modem on the port: it is stored unread.
        /// </summary>
        public static void Receive(string portName, string storage, SmsPdu pdu)
        {
            lock (_lock)
            {
                Messages(portName, storage).Add(new DecodedShortMessage(pdu));
            }
        }

        /// <summary>
        /// Folder of the messages that arrive at the port from outside: a port name such as
        /// "COM3" or "/dev/ttyUSB0" gives the folder "COM3" or "ttyUSB0".
        /// </summary>
        private static string InboxFolder(string portName)
        {
            string root = Environment.GetEnvironmentVariable("GSMCOMM_MODEM_DIR");
            if (String.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "GsmComm");
            }
            return Path.Combine(root, Path.GetFileName(portName.Replace('\\', '/')));
        }

        /// <summary>
        /// The message files of the port's folder arrive at the modem, oldest first.
        /// </summary>
        private static void ReceiveFiles(string portName)
        {
            DirectoryInfo inbox = new DirectoryInfo(InboxFolder(portName));
            if (!inbox.Exists)
            {
                return;
            }
            foreach (FileInfo file in inbox.GetFiles("*.txt").OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name))
            {
                DateTimeOffset time = new DateTimeOffset(file.LastWriteTime);
                string text;
                try
                {
                    text = File.ReadAllText(file.FullName);
                    file.Delete();
                }
                catch (IOException)
                {
                    // Still being written: it is taken on a later read.
                    continue;
                }
                Receive(portName, PhoneStorageType.Sim, new SmsPdu(text, new SmsTimestamp(time)));
            }
        }

        internal static DecodedShortMessage[] Read(string portName, string storage, PhoneMessageStatus status)
        {
            lock (_lock)
            {
                ReceiveFiles(portName);
                DecodedShortMessage[] result = Messages(portName, storage)
                    .Where(m => m.Status == status).ToArray();
                // As on a modem, listing unread messages marks them read.
                foreach (DecodedShortMessage message in result)
                {
                    message.Status = PhoneMessageStatus.ReceivedRead;
                }
                return result;
            }
        }

        internal static void Delete(string portName, string storage, DeleteScope scope)
        {
            lock (_lock)
            {
                Messages(portName, storage).RemoveAll(m => m.Status == PhoneMessageStatus.ReceivedRead);
            }
        }

        private static List<DecodedShortMessage> Messages(string portName, string storage)
        {
            string key = portName + "|" + storage;
            List<DecodedShortMessage> list;
            if (!_memory.TryGetValue(key, out list))
            {
                list = new List<DecodedShortMessage>();
                _memory.Add(key, list);
            }
            return list;
        }
    }

    /// <summary>
    /// Connection to the modem on a serial port.
    /// </summary>
    public class GsmCommMain
    {
        private readonly string _portName;
        private bool _open;

        public GsmCommMain(string portName, int baudRate)
        {
            _portName = portName;
        }

        public void Open()
        {
            if (String.IsNullOrWhiteSpace(_portName))
            {
                throw new InvalidOperationException("No port name is set.");
            }
            _open = true;
        }

        public bool IsOpen()
        {
            return _open;
        }

        public void Close()
        {
            _open = false;
        }

        public DecodedShortMessage[] ReadMessages(PhoneMessageStatus status, string storage)
        {
            CheckOpen();
            return PhoneMemory.Read(_portName, storage, status);
        }

        public void DeleteMessages(DeleteScope scope, string storage)
        {
            CheckOpen();
            PhoneMemory.Delete(_portName, storage, scope);
        }

        private void CheckOpen()
        {
            if (!_open)
            {
                throw new InvalidOperationException("The port is not open.");
            }
        }
    }
}
