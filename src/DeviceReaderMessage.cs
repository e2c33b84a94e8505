using _3S.ElreVia.Core.Messages;

namespace _3S.ElreVia.DeviceReader
{
    /// <summary>
    /// Category of the device reader's entries in the host's message list.
    /// </summary>
    internal class DeviceReaderMessageCategory : IMessageCategory
    {
        internal static readonly DeviceReaderMessageCategory Singleton = new DeviceReaderMessageCategory();

        public string Text
        {
            get { return Strings.DeviceReader; }
        }
    }

    /// <summary>
    /// One entry of the device reader in the host's message list.
    /// </summary>
    internal class DeviceReaderMessage : IMessage
    {
        private readonly Severity _severity;
        private readonly string _text;

        public DeviceReaderMessage(Severity severity, string text)
        {
            _severity = severity;
            _text = text;
        }

        public Severity Severity
        {
            get { return _severity; }
        }

        public string Text
        {
            get { return _text; }
        }
    }
}
