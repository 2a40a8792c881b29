namespace AutoMate.Plugins.Email
{
    /// <summary>The e-mail and Exchange plug-in: its two actions and their activities.</summary>
    public class EmailPlugin
    {
    }
}

namespace AutoMate.Plugins.Email.Actions
{
    /// <summary>Sends, gets, deletes and archives e-mail over SMTP, POP3, IMAP, WebDAV or Exchange.</summary>
    public class EmailAction
    {
    }

    /// <summary>Creates, gets, modifies, moves and deletes Exchange objects.</summary>
    public class ExchangeAction
    {
    }
}

namespace AutoMate.Plugins.Email.Activities.Email
{
    public class CreateSessionActivity { }
    public class EndSessionActivity { }
    public class SendMessageActivity { }
    public class GetAllHeadersActivity { }
    public class GetAllMessagesActivity { }
    public class GetSingleMessageActivity { }
    public class DeleteAllMessagesActivity { }
    public class DeleteSingleMessageActivity { }
    public class ArchiveAllMessagesActivity { }
}

namespace AutoMate.Plugins.Email.Activities.Exchange
{
    public class CreateSessionActivity { }
    public class EndSessionActivity { }
    public class CreateObjectActivity { }
    public class GetObjectsActivity { }
    public class ModifyObjectActivity { }
    public class MoveObjectsActivity { }
    public class MoveSingleObjectActivity { }
    public class DeleteObjectsActivity { }
    public class DeleteSingleObjectActivity { }
}
