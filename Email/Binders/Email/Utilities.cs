/*
 * Each call builds and returns a new list, so a caller may change it without affecting later
 * calls; every list starts with "Auto", the value the mail binders give AuthTypes and
 * SmtpAuthTypes before a pane sets them.
 */
using System.Collections.Generic;

namespace AutoMate.Plugins.Email.Binders.Email
{
    /// <summary>The authentication methods each mail protocol offers, "Auto" first.</summary>
    public static class Utilities
    {
        public static List<string> GetSmtpAuthentication()
        {
            return new List<string> { "Auto", "Plain", "Login", "CRAM-MD5", "NTLM" };
        }

        public static List<string> GetPop3Authentication()
        {
            return new List<string> { "Auto", "User/Pass", "APOP", "CRAM-MD5", "NTLM" };
        }

        public static List<string> GetImapAuthentication()
        {
            return new List<string> { "Auto", "Login", "Plain", "CRAM-MD5", "NTLM" };
        }
    }
}
