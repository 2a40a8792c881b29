using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using AutoMate.Plugins.Email.Constructs;

namespace AutoMate.Plugins.Email.Exchange
{
    /// <summary>Finds a mailbox's EWS URL through Exchange Autodiscover (the plain-XML protocol).</summary>
    public static class Discover
    {
        private const string RequestSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006";
        private const string ResponseSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";
        private const int MaxRedirections = 10;

        /// <summary>
        /// Asks the mailbox's domain, then its autodiscover host, over HTTPS and then HTTP, and fills
        /// ExternalEWSUrl and Version from the first answer. Where nothing answers, ExternalEWSUrl is
        /// left as it was; a refusal of the credentials throws.
        /// </summary>
        public static void AutoDiscoverEWSUrl(ExchangeServerConstruct construct)
        {
            string address = construct.EmailAddress ?? string.Empty;
            string domain = address.Substring(address.LastIndexOf('@') + 1);
            string request = new XElement(XName.Get("Autodiscover", RequestSchema),
                new XElement(XName.Get("Request", RequestSchema),
                    new XElement(XName.Get("EMailAddress", RequestSchema), address),
                    new XElement(XName.Get("AcceptableResponseSchema", RequestSchema), ResponseSchema))).ToString();

            using (HttpClient client = Http.CreateClient(construct))
            {
                foreach (string host in new[] { "https://" + domain, "https://autodiscover." + domain, "http://" + domain, "http://autodiscover." + domain })
                {
                    string answer;
                    try
                    {
                        answer = Ask(client, new Uri(host + "/autodiscover/autodiscover.xml"), request, construct.AllowRedirection);
                    }
                    catch (HttpRequestException)
                    {
                        continue;
                    }
                    catch (TaskCanceledException)
                    {
                        continue;
                    }
                    if (answer != null && ReadSettings(answer, construct)) return;
                }
            }
        }

        /// <summary>The answer at the URL, following redirects only when allowed; null where there is none.</summary>
        private static string Ask(HttpClient client, Uri uri, string request, bool allowRedirection)
        {
            for (int redirections = 0; redirections <= MaxRedirections; redirections++)
            {
                HttpResponseMessage response = Http.Send(client, HttpMethod.Post, uri, request);
                int status = (int)response.StatusCode;
                if (status >= 300 && status < 400)
                {
                    response.Dispose();
                    if (!allowRedirection || response.Headers.Location == null) return null;
                    uri = new Uri(uri, response.Headers.Location);
                    continue;
                }
                if (status == 404) return null;
                return Http.Read(response);
            }
            return null;
        }

        /// <summary>Fills the construct from an Autodiscover answer; false for anything else, such as a web page.</summary>
        private static bool ReadSettings(string answer, ExchangeServerConstruct construct)
        {
            XDocument document;
            try
            {
                document = XDocument.Parse(answer);
            }
            catch (XmlException)
            {
                return false;
            }

            XElement[] protocols = document.Descendants().Where(e => e.Name.LocalName == "Protocol").ToArray();
            string external = Setting(protocols, "EXPR", "EwsUrl");
            string url = string.IsNullOrWhiteSpace(external) ? Setting(protocols, "EXCH", "EwsUrl") : external;
            if (string.IsNullOrWhiteSpace(url)) return false;

            construct.ExternalEWSUrl = url;
            construct.Version = Version(Setting(protocols, "EXCH", "ServerVersion"));
            return true;
        }

        private static string Setting(XElement[] protocols, string type, string name)
        {
            return protocols.Where(p => Child(p, "Type") == type).Select(p => Child(p, name)).FirstOrDefault(v => v != null);
        }

        private static string Child(XElement element, string name)
        {
            return element.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value.Trim()).FirstOrDefault();
        }

        /// <summary>
        /// ServerVersion is hexadecimal: 6 bits of major version at bit 22, 6 of minor at 16 and 15
        /// of build at 0. Anything else is kept as it was given.
        /// </summary>
        private static string Version(string serverVersion)
        {
            uint value;
            if (!uint.TryParse(serverVersion, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return serverVersion;
            return string.Format("{0}.{1}.{2}", (value >> 22) & 0x3F, (value >> 16) & 0x3F, value & 0x7FFF);
        }
    }
}
