/*
 * Holds the HTTP code the Exchange clients share. CreateClient builds one HttpClient from the
 * construct's sign-in, proxy and certificate settings. Send sends an XML body, with an optional
 * WebDAV Depth header, and blocks for the answer. Read turns that answer into text or an
 * exception. Callers nest them as Read(Send(client, ...)), so Read disposes each response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Constructs;

namespace AutoMate.Plugins.Email.Exchange
{
    /// <summary>The HTTP side that discovery, EWS and WebDAV share.</summary>
    internal static class Http
    {
        /// <summary>
        /// A client that signs in, goes through a proxy and checks the server's certificate as the
        /// construct says. Redirects are left to the caller.
        /// </summary>
        internal static HttpClient CreateClient(ExchangeServerConstruct construct)
        {
            // Redirects are not followed, so a 3xx answer reaches Read as a non-success status and
            // throws there.
            var handler = new HttpClientHandler { AllowAutoRedirect = false };

            WebDavAuthentication authentication;
            // A failed parse does not throw; it leaves authentication at the enum's zero value.
            Enum.TryParse(construct.AuthenticationType, true, out authentication);
            // Default signs in as the current Windows user. Any other type sends UserName,
            // Password and DomainName.
            if (authentication == WebDavAuthentication.Default)
                handler.UseDefaultCredentials = true;
            else
                handler.Credentials = new NetworkCredential(construct.UserName, construct.Password, construct.DomainName);

            ProxyConstruct proxy = construct.Proxy;
            if (proxy == null || proxy.Type == ProxyType.None)
            {
                handler.UseProxy = false;
            }
            else if (proxy.Type >= ProxyType.Http)
            {
                var webProxy = new WebProxy(new Uri(string.Format("{0}://{1}:{2}", proxy.Type.ToString().ToLowerInvariant(), proxy.Server, proxy.Port)));
                if (!string.IsNullOrEmpty(proxy.Username))
                    webProxy.Credentials = new NetworkCredential(proxy.Username, proxy.Password);
                handler.Proxy = webProxy;
            }

            // With this set, any server certificate is accepted, including one that fails
            // validation.
            if (construct.IgnoreServerCertificate)
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;

            return new HttpClient(handler);
        }

        internal static HttpResponseMessage Send(HttpClient client, HttpMethod method, Uri uri, string xml, string depth = null)
        {
            var request = new HttpRequestMessage(method, uri) { Content = new StringContent(xml, Encoding.UTF8, "text/xml") };
            // Only the WebDAV PROPFIND passes a depth; EWS calls leave the header out.
            if (depth != null) request.Headers.Add("Depth", depth);
            // Blocks the calling thread until the whole answer has been read. The response is
            // returned undisposed, for Read to dispose.
            return client.SendAsync(request).GetAwaiter().GetResult();
        }

        /// <summary>The answer's text; a refusal or any other failure throws with a message a pane can show.</summary>
        internal static string Read(HttpResponseMessage response)
        {
            // The response is disposed whether Read returns text or throws.
            using (response)
            {
                // A 401 is checked before the general status check so that a refusal gets its own
                // exception type, distinct from other failures.
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                    throw new UnauthorizedAccessException(string.Format("{0} refused the credentials (401).", response.RequestMessage.RequestUri));
                if (!response.IsSuccessStatusCode)
                    throw new HttpRequestException(string.Format("{0} answered {1} {2}.", response.RequestMessage.RequestUri, (int)response.StatusCode, response.ReasonPhrase));
                return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            }
        }
    }
}
