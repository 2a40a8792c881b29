/*
 * Holds the pane values of each e-mail activity as binders layered on MailConnectionBinder or
 * ActivityBinder; every public property, inherited ones included, is what Save writes and Load
 * reads back by name. Constructors run base first, so a derived constructor's defaults are
 * assigned last: an EmailServerBinder gets Security None and AuthTypes Auto from
 * MailConnectionBinder, then Port 110. An enum property left unset reads as its enum's first
 * member, such as ProtocolType Pop3 and ConnectionType Edit.
 */
using AutoMate.Plugins.Email.Actions;

namespace AutoMate.Plugins.Email.Binders.Email
{
    /// <summary>The values of the shared EmailServerControl: a connection of its own, or a session.</summary>
    public class EmailServerBinder : MailConnectionBinder
    {
        /// <summary>
        /// Port 110 is the standard POP3 port, matching ProtocolType's unset value Pop3. These
        /// defaults go through Set, so Get returns them rather than null before the pane changes
        /// anything.
        /// </summary>
        public EmailServerBinder()
        {
            Port = "110";
            CurrentFolder = "Inbox";
            Timeout = "60";
        }

        public string EmailAddress { get => Get<string>(); set => Set(value); }
        public string CurrentFolder { get => Get<string>(); set => Set(value); }
        public string Timeout { get => Get<string>(); set => Set(value); }

        public ConnectionType ConnectionType { get => Get<ConnectionType>(); set => Set(value); }
        public GetEmailProtocol ProtocolType { get => Get<GetEmailProtocol>(); set => Set(value); }
        public string Session { get => Get<string>(); set => Set(value); }
    }

    /// <summary>The server and the EmailFilterControl's values, shared by the panes that filter messages.</summary>
    public abstract class EmailFilterBinder : EmailServerBinder
    {
        /// <summary>
        /// Runs after EmailServerBinder's constructor, so every filter binder also starts with Port
        /// 110, Inbox and Timeout 60.
        /// </summary>
        protected EmailFilterBinder()
        {
            HasAttachments = "Any";
            HasRead = "Any";
        }

        public string From { get => Get<string>(); set => Set(value); }
        public string To { get => Get<string>(); set => Set(value); }
        public string Subject { get => Get<string>(); set => Set(value); }
        public string Cc { get => Get<string>(); set => Set(value); }
        public string Body { get => Get<string>(); set => Set(value); }
        /// <summary>Any, Yes or No.</summary>
        public string HasAttachments { get => Get<string>(); set => Set(value); }
        /// <summary>Any, Yes or No.</summary>
        public string HasRead { get => Get<string>(); set => Set(value); }
        public bool IfNewer { get => Get<bool>(); set => Set(value); }
        public bool IfOlder { get => Get<bool>(); set => Set(value); }
    }

    /// <summary>
    /// Save writes every inherited property too, so the saved parameters hold all filter and
    /// connection keys, with null for any string never set.
    /// </summary>
    public class GetAllHeadersBinder : EmailFilterBinder
    {
        public string ResultDataset { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Has no values of its own: the messages it acts on are chosen by the inherited server and
    /// filter values alone.
    /// </summary>
    public class DeleteAllMessagesBinder : EmailFilterBinder
    {
    }

    public class ArchiveAllMessagesBinder : EmailFilterBinder
    {
        /// <summary>
        /// Runs after both base constructors, so the server and filter defaults stay and SaveMode
        /// is added.
        /// </summary>
        public ArchiveAllMessagesBinder()
        {
            SaveMode = "Overwrite";
        }

        public string ResultDataset { get => Get<string>(); set => Set(value); }
        public string Destination { get => Get<string>(); set => Set(value); }
        /// <summary>Overwrite, Rename or Skip a file that is already there.</summary>
        public string SaveMode { get => Get<string>(); set => Set(value); }
    }

    public class GetAllMessagesBinder : EmailFilterBinder
    {
        public GetAllMessagesBinder()
        {
            SaveMode = "Overwrite";
        }

        public string ResultDataset { get => Get<string>(); set => Set(value); }
        public bool SaveAttachments { get => Get<bool>(); set => Set(value); }
        public string AttachDestination { get => Get<string>(); set => Set(value); }
        /// <summary>Overwrite, Rename or Skip an attachment that is already there.</summary>
        public string SaveMode { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Derives from EmailServerBinder rather than the filter binder, so its saved parameters carry
    /// no From, To or other filter keys.
    /// </summary>
    public class GetSingleMessageBinder : EmailServerBinder
    {
        public GetSingleMessageBinder()
        {
            SaveMode = "Overwrite";
        }

        public string ResultDataset { get => Get<string>(); set => Set(value); }
        /// <summary>True: MessageId holds a sequence number; false: a message ID.</summary>
        public bool MessageSeq { get => Get<bool>(); set => Set(value); }
        public string MessageId { get => Get<string>(); set => Set(value); }
        public bool SaveAttachments { get => Get<bool>(); set => Set(value); }
        public string AttachDestination { get => Get<string>(); set => Set(value); }
        /// <summary>Overwrite, Rename or Skip an attachment that is already there.</summary>
        public string SaveMode { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Holds the server values and one message's identifier, with no filter values.
    /// </summary>
    public class DeleteSingleMessageBinder : EmailServerBinder
    {
        /// <summary>True: MessageId holds a sequence number; false: a message ID.</summary>
        public bool MessageSeq { get => Get<bool>(); set => Set(value); }
        public string MessageId { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Derives from MailConnectionBinder rather than EmailServerBinder, so it declares its own
    /// EmailAddress, CurrentFolder and Timeout and has no ConnectionType or Session: it cannot
    /// itself use a session.
    /// </summary>
    public class CreateSessionBinder : MailConnectionBinder
    {
        /// <summary>
        /// Port 25 is the standard SMTP port, matching ProtocolType's unset value SMTP.
        /// SmtpAuthTypes starts at Auto beside the inherited AuthTypes, so each keeps a choice of
        /// its own.
        /// </summary>
        public CreateSessionBinder()
        {
            Port = "25";
            SmtpAuthTypes = "Auto";
            CurrentFolder = "Inbox";
            Timeout = "60";
        }

        public string EmailAddress { get => Get<string>(); set => Set(value); }
        public string CurrentFolder { get => Get<string>(); set => Set(value); }
        public string Timeout { get => Get<string>(); set => Set(value); }

        public EmailProtocol ProtocolType { get => Get<EmailProtocol>(); set => Set(value); }
        public string SessionName { get => Get<string>(); set => Set(value); }
        public bool SmtpUseAuth { get => Get<bool>(); set => Set(value); }
        public string SmtpAuthTypes { get => Get<string>(); set => Set(value); }
        public string SmtpUsername { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Derives straight from ActivityBinder, so Save writes only Session and none of the connection
    /// values.
    /// </summary>
    public class EndSessionBinder : ActivityBinder
    {
        public string Session { get => Get<string>(); set => Set(value); }
    }

    public class SendMessageBinder : MailConnectionBinder
    {
        /// <summary>
        /// Port 25, as for a session; ProtocolType stays at SendEmailProtocol's first member, SMTP.
        /// </summary>
        public SendMessageBinder()
        {
            Port = "25";
            Priority = "Normal";
            Sensitivity = "Normal";
        }

        public ConnectionType ConnectionType { get => Get<ConnectionType>(); set => Set(value); }
        public SendEmailProtocol ProtocolType { get => Get<SendEmailProtocol>(); set => Set(value); }
        public string Session { get => Get<string>(); set => Set(value); }
        /// <summary>
        /// Two separate switches, one per protocol, both false until set.
        /// </summary>
        public bool SmtpUseAuth { get => Get<bool>(); set => Set(value); }
        public bool WebDavUseAuth { get => Get<bool>(); set => Set(value); }
        public string From { get => Get<string>(); set => Set(value); }
        public string To { get => Get<string>(); set => Set(value); }
        public string Cc { get => Get<string>(); set => Set(value); }
        public string Bcc { get => Get<string>(); set => Set(value); }
        public string ReplyTo { get => Get<string>(); set => Set(value); }
        public string Subject { get => Get<string>(); set => Set(value); }
        public string Body { get => Get<string>(); set => Set(value); }
        /// <summary>
        /// Body and BodyFile are both saved whatever UseBodyFile holds.
        /// </summary>
        public bool UseBodyFile { get => Get<bool>(); set => Set(value); }
        public string BodyFile { get => Get<string>(); set => Set(value); }
        /// <summary>The attached files' names, separated by semicolons.</summary>
        public string Attach { get => Get<string>(); set => Set(value); }
        /// <summary>Header names and values, alternating, separated by semicolons.</summary>
        public string CustomHeaders { get => Get<string>(); set => Set(value); }
        public string XMailer { get => Get<string>(); set => Set(value); }
        /// <summary>Normal, Low or High.</summary>
        public string Priority { get => Get<string>(); set => Set(value); }
        /// <summary>Normal, Personal, Private or Confidential.</summary>
        public string Sensitivity { get => Get<string>(); set => Set(value); }
    }
}
