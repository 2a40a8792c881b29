// Stand-in for an Exchange server, on 127.0.0.1 only: it answers Autodiscover (plain XML) with its
// own EWS URL and version, EWS FindFolder and WebDAV PROPFIND from the folders it is given, and 401
// to wrong credentials (Basic authentication, with or without a domain before the user name).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ExchangeServer
{
    public class StandInExchangeServer : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
        private static readonly XNamespace Dav = "DAV:";
        private const string AutodiscoverSchema = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006";
        private const string OutlookSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";

        private readonly HttpListener listener = new HttpListener();
        private readonly string user;
        private readonly string password;
        private readonly IReadOnlyList<string> folders;
        private readonly string serverVersion;

        public StandInExchangeServer(int port, string user, string password, IEnumerable<string> folders, string serverVersion = "738180DA")
        {
            Port = port;
            this.user = user;
            this.password = password;
            this.folders = folders.ToList();
            this.serverVersion = serverVersion;
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Prefixes.Add($"http://localhost:{port}/");
        }

        public int Port { get; }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException)
            {
                return;
            }

            using (HttpListenerResponse response = context.Response)
            {
                if (!SignedIn(context.Request))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"Exchange\"");
                    return;
                }

                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                XElement answer;
                if (context.Request.HttpMethod == "POST" && path.Equals("/autodiscover/autodiscover.xml", StringComparison.OrdinalIgnoreCase))
                {
                    // The request body is not read here, so any e-mail address gets this server's
                    // own EWS URL, whereas real Autodiscover answers for the address sent in the
                    // request.
                    answer = Autodiscover(context.Request.Url.Authority);
                }
                else if (context.Request.HttpMethod == "POST" && path.Equals("/EWS/Exchange.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    answer = FindFolder(XDocument.Parse(body));
                    // Any EWS request other than FindFolder gets a 500 with an empty body here,
                    // whereas real EWS supports many other operations.
                    if (answer == null) response.StatusCode = 500;
                }
                else if (context.Request.HttpMethod == "PROPFIND" && path.StartsWith("/exchange/", StringComparison.OrdinalIgnoreCase))
                {
                    // Any Depth other than "0" returns only the top-level folders, even a missing
                    // Depth or infinity, which WebDAV treats as the whole tree. The mailbox name
                    // in the path is not checked either.
                    answer = PropFind(path, context.Request.Headers["Depth"] != "0");
                    response.StatusCode = 207;
                }
                else
                {
                    response.StatusCode = 404;
                    return;
                }

                byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "" : answer.ToString());
                response.ContentType = "text/xml; charset=utf-8";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        private bool SignedIn(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            int colon = credentials.IndexOf(':');
            if (colon < 0) return false;
            string name = credentials.Substring(0, colon);
            name = name.Substring(name.LastIndexOf('\\') + 1);
            return name == user && credentials.Substring(colon + 1) == password;
        }

        private XElement Autodiscover(string authority)
        {
            XNamespace a = AutodiscoverSchema, o = OutlookSchema;
            return new XElement(a + "Autodiscover",
                new XElement(o + "Response",
                    new XElement(o + "Account",
                        new XElement(o + "AccountType", "email"),
                        new XElement(o + "Action", "settings"),
                        new XElement(o + "Protocol",
                            new XElement(o + "Type", "EXCH"),
                            new XElement(o + "ServerVersion", serverVersion),
                            new XElement(o + "EwsUrl", $"http://{authority}/EWS/Exchange.asmx")))));
        }

        /// <summary>The folders for a FindFolder from the message folder root; null for any other request.</summary>
        private XElement FindFolder(XDocument request)
        {
            XElement find = request.Descendants(Messages + "FindFolder").FirstOrDefault();
            if (find == null) return null;
            bool deep = (string)find.Attribute("Traversal") == "Deep";
            // ParentFolderIds and any impersonation header are ignored here, whereas real EWS
            // searches under the named parent folder for the impersonated mailbox.
            IEnumerable<string> names = deep ? folders : folders.Where(f => !f.Contains('/'));

            return new XElement(Soap + "Envelope",
                new XElement(Soap + "Body",
                    new XElement(Messages + "FindFolderResponse",
                        new XElement(Messages + "ResponseMessages",
                            new XElement(Messages + "FindFolderResponseMessage", new XAttribute("ResponseClass", "Success"),
                                new XElement(Messages + "ResponseCode", "NoError"),
                                new XElement(Messages + "RootFolder", new XAttribute("TotalItemsInView", names.Count()),
                                    new XElement(Types + "Folders", names.Select(name =>
                                        new XElement(Types + "Folder",
                                            new XElement(Types + "FolderId", new XAttribute("Id", Convert.ToBase64String(Encoding.UTF8.GetBytes(name)))),
                                            new XElement(Types + "DisplayName", name.Substring(name.LastIndexOf('/') + 1)))))))))));
        }

        /// <summary>The mailbox and, at depth 1, its top-level folders.</summary>
        private XElement PropFind(string path, bool children)
        {
            string mailbox = path.TrimEnd('/');
            var responses = new List<XElement> { Resource(mailbox + "/", mailbox.Substring(mailbox.LastIndexOf('/') + 1)) };
            if (children)
                responses.AddRange(folders.Where(f => !f.Contains('/')).Select(f => Resource($"{mailbox}/{Uri.EscapeDataString(f)}/", f)));
            return new XElement(Dav + "multistatus", new XAttribute(XNamespace.Xmlns + "D", Dav), responses);
        }

        private static XElement Resource(string href, string name)
        {
            return new XElement(Dav + "response",
                new XElement(Dav + "href", href),
                new XElement(Dav + "propstat",
                    new XElement(Dav + "prop", new XElement(Dav + "displayname", name), new XElement(Dav + "iscollection", "1")),
                    new XElement(Dav + "status", "HTTP/1.1 200 OK")));
        }
    }
}
