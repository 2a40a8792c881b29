// The order of each enum's members is the order of the combo items whose SelectedIndex the panes
// cast to it.
namespace AutoMate.Plugins.Email.Actions
{
    public enum EmailProtocol { SMTP, POP3, IMAP, WebDav, Exchange }

    public enum GetEmailProtocol { Pop3, Imap, WebDav, Exchange }

    public enum SendEmailProtocol { SMTP, WebDav, Exchange }

    /// <summary>Edit: the activity's own connection; Exchange: a session created earlier.</summary>
    public enum ConnectionType { Edit, Exchange }

    public enum ExchangeProtocol { WebDav, EWS }

    /// <summary>Standard: the user name, password and domain given; Default: the current user's.</summary>
    public enum WebDavAuthentication { Standard, Default }

    /// <summary>System uses the machine's proxy settings; Http, Socks4 and Socks5 the server given.</summary>
    public enum ProxyType { None, System, Http, Socks4, Socks5 }

    public enum HttpProtocol { Http, Https }

    public enum ExchangeObjectType { Appointment, Contact, Task, Email }

    /// <summary>Basic: the property filter; Advanced: a query.</summary>
    public enum FilterType { Basic, Advanced }
}

namespace AutoMate.Plugins.Email.Util.Exchange
{
    /// <summary>The object types an activity can create.</summary>
    public enum SlimExchangeObjectType { Calendar, Contacts, Tasks }
}
