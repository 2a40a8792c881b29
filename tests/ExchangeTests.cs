using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Constructs;
using AutoMate.Plugins.Email.Exchange;
using ExchangeServer;

/// <summary>Discovery and the folder clients against the stand-in Exchange server on the loopback address.</summary>
public class ExchangeTests : IDisposable
{
    private readonly StandInExchangeServer server;

    public ExchangeTests()
    {
        server = new StandInExchangeServer(FreePort(), "jane", "pa55", new[] { "Inbox", "Inbox/Projects", "Sent Items", "Calendar" });
        server.Start();
    }

    public void Dispose() => server.Dispose();

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private ExchangeServerConstruct Construct(string password = "pa55") => new ExchangeServerConstruct
    {
        EmailAddress = $"jane@localhost:{server.Port}",
        AuthenticationType = WebDavAuthentication.Standard.ToString(),
        UserName = "jane",
        Password = password,
        DomainName = "CORP",
        Proxy = new ProxyConstruct { Type = ProxyType.None },
    };

    [Fact]
    public void DiscoveryFillsTheEwsUrlAndVersion()
    {
        var construct = Construct();

        Discover.AutoDiscoverEWSUrl(construct);

        Assert.Equal($"http://localhost:{server.Port}/EWS/Exchange.asmx", construct.ExternalEWSUrl);
        Assert.Equal("14.1.218", construct.Version);
    }

    [Fact]
    public void DiscoveryWithAWrongPasswordIsRefused()
    {
        var error = Assert.Throws<UnauthorizedAccessException>(() => Discover.AutoDiscoverEWSUrl(Construct("wrong")));
        Assert.Contains("401", error.Message);
    }

    [Fact]
    public void DiscoveryWhereNothingListensLeavesTheUrlEmpty()
    {
        var construct = Construct();
        // Port 1 on the loopback address has nothing listening, so discovery ends with no URL
        // rather than an exception.
        construct.EmailAddress = "jane@127.0.0.1:1";

        Discover.AutoDiscoverEWSUrl(construct);

        Assert.Null(construct.ExternalEWSUrl);
    }

    [Fact]
    public void DiscoveryFollowsARedirectOnlyWhenAllowed()
    {
        int port = FreePort();
        using var redirector = new HttpListener();
        redirector.Prefixes.Add($"http://127.0.0.1:{port}/");
        redirector.Start();
        _ = Task.Run(async () =>
        {
            while (redirector.IsListening)
            {
                HttpListenerContext context = await redirector.GetContextAsync();
                context.Response.Redirect($"http://127.0.0.1:{server.Port}/autodiscover/autodiscover.xml");
                context.Response.StatusCode = 307;
                context.Response.Close();
            }
        });
        var refused = Construct();
        refused.EmailAddress = $"jane@127.0.0.1:{port}";
        var allowed = Construct();
        allowed.EmailAddress = refused.EmailAddress;
        allowed.AllowRedirection = true;

        Discover.AutoDiscoverEWSUrl(refused);
        Discover.AutoDiscoverEWSUrl(allowed);

        // Only the construct with AllowRedirection set follows the 307, and its URL names the host
        // that the redirect pointed to.
        Assert.Null(refused.ExternalEWSUrl);
        Assert.Equal($"http://127.0.0.1:{server.Port}/EWS/Exchange.asmx", allowed.ExternalEWSUrl);
    }

    [Fact]
    public void EwsListsEveryFolderUnderTheRoot()
    {
        var construct = Construct();
        construct.UseAutoDiscovery = true;
        construct.Impersonate = true;
        var client = new ExchangeClient(construct);

        client.Connect();

        // Each name is the last segment of its path, so Inbox/Projects appears as Projects, and
        // the names keep the server's order.
        Assert.Equal(new[] { "Inbox", "Projects", "Sent Items", "Calendar" }, client.GetFolders());
    }

    [Fact]
    public void EwsWithoutAUrlOrAWrongPasswordFails()
    {
        var construct = Construct();
        construct.EmailAddress = "jane@127.0.0.1:1";
        construct.UseAutoDiscovery = true;
        Assert.Throws<InvalidOperationException>(() => new ExchangeClient(construct).Connect());

        var refused = Construct("wrong");
        refused.ExternalEWSUrl = $"http://127.0.0.1:{server.Port}/EWS/Exchange.asmx";
        var client = new ExchangeClient(refused);
        // With an explicit URL, Connect succeeds even with a wrong password; the refusal appears
        // only on the first request, the one that lists folders.
        client.Connect();
        Assert.Throws<UnauthorizedAccessException>(() => client.GetFolders());
    }

    [Fact]
    public void WebdavListsTheMailboxsFolders()
    {
        var construct = Construct();
        construct.MailBoxURL = $"http://127.0.0.1:{server.Port}/exchange/jane@localhost";
        var client = new WebdavClient(construct);

        client.Connect();

        // Unlike the EWS listing, the WebDAV listing here holds only the top-level folders.
        Assert.Equal(new[] { "Inbox", "Sent Items", "Calendar" }, client.GetFolders());
    }
}
