/*
 * Supplies the plug-in's user-facing text and its two action icons as static properties. The
 * strings are fixed English text that panes show as prompts and validation messages. Both icons
 * come from one embedded resource, which is opened again and turned into a new Icon on every read,
 * so each caller gets its own object.
 */
using System.Drawing;

namespace AutoMate.Resources.Plugins.Email
{
    /// <summary>
    /// The plug-in's messages and icons. Both action icons are a blank placeholder until the art is
    /// supplied.
    /// </summary>
    public static class R
    {
        /// <summary>
        /// Both getters call Blank, so ActionEmail and ActionExchange look identical.
        /// </summary>
        public static Icon ActionEmail { get { return Blank(); } }
        public static Icon ActionExchange { get { return Blank(); } }

        public static string EnterString { get { return "<Enter text>"; } }
        public static string EnterDateTime { get { return "<Enter date and time>"; } }

        /// <summary>
        /// The messages contain no placeholders, so they are shown as they are, without a
        /// string.Format step.
        /// </summary>
        public static string ErrorAutoDiscoveryFailed1 { get { return "Auto-discovery found no Exchange server for this address. Enter the server."; } }
        public static string ErrorEmailMissingAttachmentFolder { get { return "Enter the folder to save attachments to."; } }
        public static string ErrorEmailMissingBodyFile { get { return "Enter the body file."; } }
        public static string ErrorEmailMissingCurrentFolder { get { return "Enter the folder."; } }
        public static string ErrorEmailMissingDataset { get { return "Enter the dataset name."; } }
        public static string ErrorEmailMissingDestination { get { return "Enter the destination."; } }
        public static string ErrorEmailMissingDestinationFolder { get { return "Enter the destination folder."; } }
        public static string ErrorEmailMissingDomainName { get { return "Enter the domain."; } }
        public static string ErrorEmailMissingEmailAddress { get { return "Enter the e-mail address."; } }
        public static string ErrorEmailMissingFrom { get { return "Enter the sender."; } }
        public static string ErrorEmailMissingMessageId { get { return "Enter the message ID."; } }
        public static string ErrorEmailMissingMessageSeq { get { return "Enter the message sequence number."; } }
        public static string ErrorEmailMissingName { get { return "Enter the property name."; } }
        public static string ErrorEmailMissingObjectId { get { return "Enter the object ID."; } }
        public static string ErrorEmailMissingOperator { get { return "Choose the operator."; } }
        public static string ErrorEmailMissingPassword { get { return "Enter the password."; } }
        public static string ErrorEmailMissingPort { get { return "Enter the port."; } }
        public static string ErrorEmailMissingProperty { get { return "Add at least one property."; } }
        public static string ErrorEmailMissingProxyPort { get { return "Enter the proxy port."; } }
        public static string ErrorEmailMissingProxyServer { get { return "Enter the proxy server."; } }
        public static string ErrorEmailMissingQuery { get { return "Enter the query."; } }
        public static string ErrorEmailMissingServer { get { return "Enter the server."; } }
        public static string ErrorEmailMissingTimeout { get { return "Enter the timeout."; } }
        public static string ErrorEmailMissingTo { get { return "Enter the recipient."; } }
        public static string ErrorEmailMissingUsername { get { return "Enter the username."; } }
        public static string ErrorEmailMissingValue { get { return "Enter the value."; } }
        /// <summary>
        /// EndSessionEditor shows this on the session combo box through Validate when its text is
        /// empty.
        /// </summary>
        public static string ErrorExchangeMissingSession { get { return "Enter the session name."; } }

        /// <summary>
        /// Nothing is cached here: every call builds a fresh Icon.
        /// </summary>
        private static Icon Blank()
        {
            // The name must match the embedded resource exactly. If it does not,
            // GetManifestResourceStream returns null and the Icon constructor throws.
            using (var stream = typeof(R).Assembly.GetManifestResourceStream("AutoMate.Resources.Plugins.Email.Blank.ico"))
                return new Icon(stream);
        }
    }
}
