// Stand-in for the GSMComm PDU converter (GsmComm.PduConverter), which no package registry serves.
// A plain short message: its decoded text and the service centre time stamp, as SelmeVel reads them.
using System;

namespace GsmComm.PduConverter
{
    /// <summary>
    /// Time stamp of a short message: the sender's wall-clock time and its zone offset.
    /// </summary>
    public class SmsTimestamp
    {
        private readonly DateTimeOffset _time;

        public SmsTimestamp(DateTimeOffset time)
        {
            _time = time;
        }

        /// <summary>
        /// Wall-clock time of the time stamp, without a zone (DateTimeKind.Unspecified).
        /// </summary>
        public DateTime ToDateTime()
        {
            return _time.DateTime;
        }

        /// <summary>
        /// Zone offset of the time stamp.
        /// </summary>
        public TimeSpan TimeZoneOffsetSpan
        {
            get { return _time.Offset; }
        }
    }

    /// <summary>
    /// A received short message.
    /// </summary>
    public class SmsPdu
    {
        private readonly SmsTimestamp _timestamp;

        public SmsPdu(string userDataText, SmsTimestamp timestamp)
        {
            UserDataText = userDataText;
            _timestamp = timestamp;
        }

        /// <summary>
        /// Decoded text of the message.
        /// </summary>
        public string UserDataText { get; private set; }

        public SmsTimestamp GetTimestamp()
        {
            return _timestamp;
        }
    }
}
