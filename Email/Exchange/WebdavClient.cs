/*
 * Lists the sub-folders of one mailbox over WebDAV. Connect builds the HTTP client, so it must run
 * before GetFolders. GetFolders sends a PROPFIND of depth 1 to MailBoxURL and keeps the
 * collections found in the multistatus answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using AutoMate.Plugins.Email.Constructs;

namespace AutoMate.Plugins.Email.Exchange
{
    /// <summary>A mailbox reached through Exchange's WebDAV interface at MailBoxURL.</summary>
    public class WebdavClient
    {
        private static readonly XNamespace Dav = "DAV:";

        private readonly ExchangeServerConstruct construct;
        private HttpClient client;

        public WebdavClient(ExchangeServerConstruct construct)
        {
            this.construct = construct;
        }

        public void Connect()
        {
            client = Http.CreateClient(construct);
        }

        /// <summary>The display names of the mailbox's sub-folders, from a PROPFIND of depth 1.</summary>
        public List<string> GetFolders()
        {
            var mailbox = new Uri(construct.MailBoxURL);
            var request = new XElement(Dav + "propfind",
                new XElement(Dav + "prop", new XElement(Dav + "displayname"), new XElement(Dav + "iscollection")));

            XDocument answer = XDocument.Parse(Http.Read(Http.Send(client, new HttpMethod("PROPFIND"), mailbox, request.ToString(), "1")));

            var folders = new List<string>();
            foreach (XElement response in answer.Descendants(Dav + "response"))
            {
                // An href may be relative or absolute. Resolving it against the mailbox URI lets
                // both be compared by path.
                var href = new Uri(mailbox, (string)response.Element(Dav + "href"));
                XElement properties = response.Descendants(Dav + "prop").FirstOrDefault();
                // A depth-1 answer also lists the mailbox itself, and it is skipped here. Trimming
                // the trailing slashes makes /exchange/box and /exchange/box/ compare equal.
                if (properties == null || href.AbsolutePath.TrimEnd('/') == mailbox.AbsolutePath.TrimEnd('/')) continue;
                // Only entries whose iscollection is exactly "1" count as folders. A missing
                // displayname adds null to the list.
                if ((string)properties.Element(Dav + "iscollection") == "1")
                    folders.Add((string)properties.Element(Dav + "displayname"));
            }
            return folders;
        }
    }
}
