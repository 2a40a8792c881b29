/*
 * Lists the folder names of one Exchange mailbox over EWS by posting a SOAP FindFolder request.
 * Connect must run first: it settles the EWS URL and builds the HTTP client that GetFolders then
 * uses, and before Connect that client is null. LINQ to XML builds the envelope and reads the
 * answer here. Http does the sending, the credential and proxy setup, and the status checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Linq;
using AutoMate.Plugins.Email.Constructs;

namespace AutoMate.Plugins.Email.Exchange
{
    /// <summary>A mailbox reached through Exchange Web Services.</summary>
    public class ExchangeClient
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        private static readonly XNamespace Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";

        private readonly ExchangeServerConstruct construct;
        private HttpClient client;

        public ExchangeClient(ExchangeServerConstruct construct)
        {
            this.construct = construct;
        }

        /// <summary>Finds the EWS URL when auto-discovery is asked for, else takes ExternalEWSUrl.</summary>
        public void Connect()
        {
            // Discovery runs first, and the check below still requires a non-blank ExternalEWSUrl
            // afterwards. A discovery that leaves it blank therefore fails here, not at the first
            // request.
            if (construct.UseAutoDiscovery) Discover.AutoDiscoverEWSUrl(construct);
            if (string.IsNullOrWhiteSpace(construct.ExternalEWSUrl))
                throw new InvalidOperationException(string.Format("No EWS URL was found for {0}.", construct.EmailAddress));
            client = Http.CreateClient(construct);
        }

        /// <summary>The display names of every folder under the mailbox's message folder root.</summary>
        public List<string> GetFolders()
        {
            var header = new XElement(Soap + "Header");
            // With impersonation on, the header asks the server to act as the mailbox at
            // EmailAddress. Otherwise the Header element stays empty.
            if (construct.Impersonate)
                header.Add(new XElement(Types + "ExchangeImpersonation",
                    new XElement(Types + "ConnectingSID", new XElement(Types + "PrimarySmtpAddress", construct.EmailAddress))));

            // A Deep traversal from msgfolderroot also returns nested folders, flattened into one
            // list. The Default shape is enough because only DisplayName is read.
            var envelope = new XElement(Soap + "Envelope", header,
                new XElement(Soap + "Body",
                    new XElement(Messages + "FindFolder", new XAttribute("Traversal", "Deep"),
                        new XElement(Messages + "FolderShape", new XElement(Types + "BaseShape", "Default")),
                        new XElement(Messages + "ParentFolderIds", new XElement(Types + "DistinguishedFolderId", new XAttribute("Id", "msgfolderroot"))))));

            // Http.Read throws on a 401 or any non-success status, so only a successful body gets
            // parsed.
            XDocument answer = XDocument.Parse(Http.Read(Http.Send(client, HttpMethod.Post, new Uri(construct.ExternalEWSUrl), envelope.ToString())));

            // EWS can report an error inside a successful HTTP answer, so the body is checked as
            // well. MessageText is used when present, otherwise ResponseCode.
            XElement error = answer.Descendants(Messages + "FindFolderResponseMessage").FirstOrDefault(m => (string)m.Attribute("ResponseClass") == "Error");
            if (error != null)
                throw new InvalidOperationException((string)error.Element(Messages + "MessageText") ?? (string)error.Element(Messages + "ResponseCode"));

            // Every child of every Folders element counts, whatever its type, and a child without
            // DisplayName is dropped. A nested folder shows only its own name.
            return answer.Descendants(Types + "Folders").Elements().Select(f => (string)f.Element(Types + "DisplayName")).Where(n => n != null).ToList();
        }
    }
}
