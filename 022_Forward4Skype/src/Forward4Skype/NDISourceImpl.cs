using System.Xml.Serialization;

namespace Forward4Skype
{
    /// <summary>
    /// An NDI source for a receiver, kept in the settings as XML. Name is the source's NDI name,
    /// "MACHINE (Stream)"; IpAddress is optional.
    /// </summary>
    public class NDISourceImpl
    {
        public string Name { get; set; } = string.Empty;

        public string IpAddress { get; set; } = string.Empty;

        [XmlIgnore]
        public bool Valid => !string.IsNullOrWhiteSpace(Name);

        /// <summary>
        /// The stream part of the name: "Stream" for "MACHINE (Stream)", else the whole name.
        /// </summary>
        [XmlIgnore]
        public string StreamName
        {
            get
            {
                int open = Name.IndexOf('(');
                int close = Name.LastIndexOf(')');
                return (open >= 0 && close > open) ? Name.Substring(open + 1, close - open - 1).Trim() : Name;
            }
        }

        /// <summary>
        /// Receiver init parameters, one key='value' pair per line like the sender's.
        /// </summary>
        [XmlIgnore]
        public string FullParam => "ndi_name='" + Name + "'\n" + "ip_address='" + IpAddress + "'";

        public override string ToString()
        {
            return Name;
        }
    }
}
