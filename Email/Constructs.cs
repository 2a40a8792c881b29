namespace AutoMate.Plugins.Email.Constructs
{
    /// <summary>How to reach an Exchange server, and what discovery found.</summary>
    public class ExchangeServerConstruct
    {
        public string EmailAddress { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DomainName { get; set; }
        /// <summary>A WebDavAuthentication name: Standard or Default.</summary>
        public string AuthenticationType { get; set; }
        public bool UseAutoDiscovery { get; set; }
        public bool AllowRedirection { get; set; }
        public bool IgnoreServerCertificate { get; set; }
        public bool Impersonate { get; set; }
        public ProxyConstruct Proxy { get; set; }
        /// <summary>The WebDAV mailbox, e.g. https://server/exchange/user@domain.</summary>
        public string MailBoxURL { get; set; }
        public string ExternalEWSUrl { get; set; }
        public string Version { get; set; }
    }

    public class ProxyConstruct
    {
        public Actions.ProxyType Type { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>The parts of an EWS URL of the form protocol://server/EWS/Exchange.asmx.</summary>
    public class EWSUrlConstruct
    {
        public Actions.HttpProtocol Protocol { get; set; }
        public string Server { get; set; }
        public string EmailAddress { get; set; }
    }
}

namespace AutoMate.Plugins.Email.Data
{
    /// <summary>A file to attach to a message.</summary>
    public class AttachFile
    {
        public string Name { get; set; }
    }

    /// <summary>A custom header of a message.</summary>
    public class NameValueData
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>An Exchange object's property to set, or a filter on one.</summary>
    public class Property
    {
        public string Name { get; set; }
        public string Operator { get; set; }
        public string Value { get; set; }
    }
}
