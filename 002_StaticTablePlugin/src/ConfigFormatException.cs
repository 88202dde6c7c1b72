/*
 * Exception used to report a malformed plugin configuration. Its overloads either take a ready
 * message or build one with string.Format, optionally wrapping an inner exception.
 */
using System;
using System.Runtime.Serialization;
using TitlePluginsInterfaces;

namespace StaticTablePlugin
{
    /// <summary>
    /// Exception class thrown in case of config format exception
    /// </summary>
    [Serializable]
    public class ConfigFormatException : TitlePluginException
    {
        public ConfigFormatException() : base() { }
        public ConfigFormatException(string message) : base(message) { }
        /// <summary>
        /// The format string and args go straight to string.Format, so a placeholder index beyond
        /// args throws FormatException.
        /// </summary>
        public ConfigFormatException(string format, params object[] args) : base(string.Format(format, args)) { }
        public ConfigFormatException(string message, Exception innerException) : base(message, innerException) { }
        public ConfigFormatException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        { }
        /// <summary>
        /// Serialization constructor required by [Serializable].
        /// </summary>
        protected ConfigFormatException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
