/*
 * Property pane for the create-session activity: ActivityChanged puts the activity's binder in
 * DataContext and fills the password boxes, ActivityValidating checks the required fields for the
 * chosen protocol, authentication and proxy settings, and ActivityChanging copies the passwords
 * back before the binder saves into the activity parameters. The binder has to be loaded first,
 * since every other handler reads it through Binder. A discover button looks up the EWS URL from
 * the email address and, on success, fills the server protocol and host fields. Leaving the email
 * box can fill an empty EWS username.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.Email.Constructs;
using AutoMate.Plugins.Email.Exchange;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Utilities.v10;
using System.Threading.Tasks;

namespace AutoMate.Plugins.Email.UI.Activities.Exchange
{
    /// <summary>
    /// Interaction logic for CreateSessionEditor.xaml
    /// </summary>
    [ActivityPresentation(Presents = typeof(Plugins.Email.Activities.Exchange.CreateSessionActivity))]
    public partial class CreateSessionEditor : ActivityPropertyPane
    {
        public CreateSessionEditor()
        {
            InitializeComponent();

            // Together these handlers run the pane's cycle: Changed loads a binder, Validating
            // gates on the required fields, and Changing writes the edits back.
            ActivityChanged += new ActivityChangedEventHandler(CreateSessionEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(CreateSessionEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(CreateSessionEditor_ActivityValidating);
        }

        /// <summary>
        /// Activity Binder
        /// </summary>
        public CreateSessionBinder Binder
        {
            // The binder lives in DataContext so the XAML bindings on the pane's controls read and
            // write it directly; the cast throws if DataContext holds a non-null object of any
            // other type.
            get { return (CreateSessionBinder)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Validates the Activity Settings
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        void CreateSessionEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // IsValid starts false, so every early return below leaves the activity invalid and
            // only reaching the end sets it true; the checks stop at the first failing field.
            args.IsValid = false;

            if (!Validate(txtSessionName, !string.IsNullOrEmpty(txtSessionName.Text), R.ErrorExchangeMissingSession)) return;
            if (!Validate(txtEmailAddress, !string.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return;

            // The protocol comes straight from the combo box index, so the item order in XAML must
            // match the ExchangeProtocol values; any value other than WebDav takes the else
            // branch.
            ExchangeProtocol protocol = (ExchangeProtocol)cmbProtocolType.SelectedIndex;

            if (protocol == ExchangeProtocol.WebDav)
            {
                if (!Validate(txtWebDavServer, !string.IsNullOrEmpty(txtWebDavServer.Text), R.ErrorEmailMissingServer)) return;

                // Domain, username and password are required for every WebDav authentication
                // choice except index 1.
                if (cmbWebDavAuthTypes.SelectedIndex != 1)
                {
                    if (!Validate(txtWebDavDomainName, !string.IsNullOrEmpty(txtWebDavDomainName.Text), R.ErrorEmailMissingDomainName)) return;
                    if (!Validate(txtWebDavUsername, !string.IsNullOrEmpty(txtWebDavUsername.Text), R.ErrorEmailMissingUsername)) return;
                    if (!Validate(txtWebDavPassword, !string.IsNullOrEmpty(txtWebDavPassword.Password), R.ErrorEmailMissingPassword)) return;
                }
            }
            else
            {
                // With EWSUseDefault set, no username or password is checked.
                if (!Binder.EWSUseDefault)
                {
                    if (!Validate(txtExchangeUsername, !string.IsNullOrEmpty(txtExchangeUsername.Text), R.ErrorEmailMissingUsername)) return;
                    if (!Validate(txtExchangePassword, !string.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) return;
                }

                // With AutoDiscover set, the server box may stay empty.
                if (!Binder.AutoDiscover)
                {
                    if (!Validate(txtExchangeServer, !string.IsNullOrEmpty(txtExchangeServer.Text), R.ErrorEmailMissingServer)) return;
                }
            }

            if (!Validate(txtCurrentFolder, !string.IsNullOrEmpty(txtCurrentFolder.Text), R.ErrorEmailMissingCurrentFolder)) return;
            if (!Validate(txtTimeout, !string.IsNullOrEmpty(txtTimeout.Text), R.ErrorEmailMissingTimeout)) return;

            // Proxy server and port are required only for proxy-type indexes 2 and above; indexes
            // 0 and 1 need neither.
            if (cmbProxyType.SelectedIndex >= 2)
            {
                if (!Validate(txtProxyServer, !string.IsNullOrEmpty(txtProxyServer.Text), R.ErrorEmailMissingProxyServer)) return;
                if (!Validate(txtProxyPort, !string.IsNullOrEmpty(txtProxyPort.Text), R.ErrorEmailMissingProxyPort)) return;
            }

            args.IsValid = true;
        }

        /// <summary>
        /// Exchanges the Editor for the Activity Arguments
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        void CreateSessionEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            // PasswordBox values are not data bound, so they are copied into the binder by hand
            // before Save; only the box for the active protocol is read, and any other protocol
            // value leaves Binder.Password unchanged.
            if (Binder.ProtocolType == ExchangeProtocol.WebDav)
                Binder.Password = txtWebDavPassword.Password;
            else if (Binder.ProtocolType == ExchangeProtocol.EWS)
                Binder.Password = txtExchangePassword.Password;

            Binder.ProxyPassword = txtProxyPassword.Password;

            Binder.Save(args.Parameters, this);
        }

        /// <summary>
        /// Exchanges the Activity Arguments for the Editor
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        private void CreateSessionEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            Binder = args.Binder as CreateSessionBinder;

            // One stored password feeds both the WebDav and the EWS box, so switching protocol in
            // the pane shows the same value.
            txtWebDavPassword.Password = Binder.Password;
            txtExchangePassword.Password = Binder.Password;
            txtProxyPassword.Password = Binder.ProxyPassword;
        }

        /// <summary>
        /// Auto Discover The Exchange Server URL
        /// </summary>
        /// <param name="sender">Button Sending</param>
        /// <param name="e">Routed Arguments</param>
        private void btnDiscover_Click(object sender, RoutedEventArgs e)
        {
            // Discovery needs the email address and, unless default credentials are used, a
            // username and password; these are the same checks that validation runs.
            if (!Validate(txtEmailAddress, !string.IsNullOrEmpty(txtEmailAddress.Text),
                R.ErrorEmailMissingEmailAddress)) return;

            if (!Binder.EWSUseDefault)
            {
                if (!Validate(txtExchangeUsername, !string.IsNullOrEmpty(txtExchangeUsername.Text),
                    R.ErrorEmailMissingUsername)) return;
                if (!Validate(txtExchangePassword, !string.IsNullOrEmpty(txtExchangePassword.Password),
                    R.ErrorEmailMissingPassword)) return;
            }

            try
            {
                // The wait cursor covers the blocking discovery call and is cleared in finally,
                // including on the early return and on exceptions.
                Mouse.OverrideCursor = Cursors.Wait;
                // Certificate checks stay on and redirection is allowed; Impersonate and the
                // credentials are copied from the binder and the text boxes below.
                ExchangeServerConstruct serverConstruct = new ExchangeServerConstruct
                    {
                        EmailAddress = this.txtEmailAddress.Text,
                        UseAutoDiscovery = true,
                        AllowRedirection = true,
                        IgnoreServerCertificate = false
                    };

                if (Binder.Impersonate)
                    serverConstruct.Impersonate = true;

                if (Binder.EWSUseDefault)
                    serverConstruct.AuthenticationType = WebDavAuthentication.Default.ToString();
                else
                {
                    serverConstruct.AuthenticationType = WebDavAuthentication.Standard.ToString();
                    serverConstruct.UserName = this.txtExchangeUsername.Text;
                    serverConstruct.Password = this.txtExchangePassword.Password;
                    serverConstruct.DomainName = this.txtExchangeDomainName.Text;
                }

                // Discovery here goes through the system proxy whatever proxy type the pane is set
                // to.
                ProxyConstruct proxyConstruct = new ProxyConstruct();
                proxyConstruct.Type = ProxyType.System;
                serverConstruct.Proxy = proxyConstruct;

                // The lookup runs on a pool task, but GetResult blocks this UI thread until it
                // ends and rethrows any failure into the catch below; the results come back
                // through serverConstruct's properties.
                using (var task = Task.Factory.StartNew(() => Discover.AutoDiscoverEWSUrl(serverConstruct)))
                {
                    task.GetAwaiter().GetResult();
                }

                // Success needs both an external URL and a version; the parsed protocol is cast to
                // the combo index, so its item order must match HttpProtocol.
                if (!string.IsNullOrWhiteSpace(serverConstruct.ExternalEWSUrl) &&
                    !string.IsNullOrWhiteSpace(serverConstruct.Version))
                {
                    EWSUrlConstruct externalUrl = BuildEWSUrlConstruct(serverConstruct.ExternalEWSUrl);
                    cmbExchangeUrlProtocol.SelectedIndex = (int)externalUrl.Protocol;
                    txtExchangeServer.Text = externalUrl.Server;
                }
                else
                {
                    // Passing false forces the auto-discovery error onto the server field.
                    if (!Validate(txtExchangeServer, false, R.ErrorAutoDiscoveryFailed1)) return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private static EWSUrlConstruct BuildEWSUrlConstruct(string externalEWSUrl)
        {
            EWSUrlConstruct retUrl = new EWSUrlConstruct();

            if (!string.IsNullOrWhiteSpace(externalEWSUrl))
            {
                string[] parts = externalEWSUrl.Split(new char[] { ':', '/' },
                StringSplitOptions.RemoveEmptyEntries);

                if (parts.Length == 4)
                {
                    retUrl.Protocol = StringUtilities.StringToEnum<HttpProtocol>(parts[0], HttpProtocol.Https);
                    retUrl.Server = parts[1];
                    retUrl.EmailAddress = parts[3];
                }
            }

            return retUrl;
        }

        /// <summary>
        /// For EWS only, leaving the email box copies an address containing '@' into the username,
        /// and only while the username is blank, so a typed username is never overwritten.
        /// </summary>
        private void txtEmailAddress_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (Binder.ProtocolType == ExchangeProtocol.EWS)
            {
                if (string.IsNullOrWhiteSpace(txtExchangeUsername.Text) &&
                    !string.IsNullOrWhiteSpace(txtEmailAddress.Text) &&
                    txtEmailAddress.Text.Contains("@"))
                {
                    txtExchangeUsername.Text = txtEmailAddress.Text;
                }
            }
        }
    }
}
