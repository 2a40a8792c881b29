/*
 * Edits the settings of an email session activity: it shows them in a WPF pane, checks them when
 * the host validates, and writes them back when the activity changes. The host raises three
 * events, wired in the constructor: ActivityChanged loads a binder that becomes the pane's
 * DataContext, ActivityValidating checks that the required fields for the chosen protocol are
 * filled, and ActivityChanging copies the password boxes into the binder and saves it. Password
 * boxes are copied by hand in both directions, while other fields go through the binder. The
 * protocol and security combo boxes fill in default ports, timeouts and authentication lists, and
 * the discover button looks up the Exchange server from the email address.
 */
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Constructs;
using AutoMate.Plugins.Email.Exchange;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Utilities.v10;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoMate.Plugins.Email.UI.Activities.Email
{
    /// <summary>
    /// Interaction logic for CreateSessionEditor.xaml
    /// </summary>
    [ActivityPresentation(Presents=typeof(Plugins.Email.Activities.Email.CreateSessionActivity))]
    public partial class CreateSessionEditor : ActivityPropertyPane
    {
        public CreateSessionEditor()
        {
            InitializeComponent(); 
            
            // The SMTP authentication list is set once here. cmbAuthTypes starts with the POP3
            // list, and the protocol selection handler swaps it to the IMAP list and back.
            cmbSmtpAuthTypes.ItemsSource = AutoMate.Plugins.Email.Binders.Email.Utilities.GetSmtpAuthentication();
            LoadPop3Authentication();
            
            // Each handler below reads Binder, so the pane does nothing useful until
            // ActivityChanged has supplied one.
            this.ActivityChanged += new ActivityChangedEventHandler(CreateSessionEditor_ActivityChanged);
            this.ActivityChanging += new ActivityChangingEventHandler(CreateSessionEditor_ActivityChanging);
            this.ActivityValidating += new ActivityValidateEventHandler(CreateSessionEditor_ActivityValidating);
        }

                
        /// <summary>
        /// Gets or sets the Activity Binder to use.
        /// </summary>
        public AutoMate.Plugins.Email.Binders.Email.CreateSessionBinder Binder
        {
            get
            {
                // The binder lives only in DataContext, so XAML bindings and this property always
                // refer to the same object. The explicit cast throws if DataContext holds some
                // other type.
                return (Plugins.Email.Binders.Email.CreateSessionBinder)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        private void CreateSessionEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // IsValid starts false, and each check that fails returns at once, so only the first
            // missing field is reported. Only the last line sets it true.
            args.IsValid = false;
            // The index is cast straight to the enum, so the items in cmbProtocolType must stay in
            // the enum's order.
            EmailProtocol protocol = (EmailProtocol)cmbProtocolType.SelectedIndex;

            if (!this.Validate(txtSessionName, !String.IsNullOrEmpty(txtSessionName.Text), R.ErrorExchangeMissingSession)) { return; }

            // Server and port are required for all three mail protocols. Credentials differ: SMTP
            // needs them only when authentication is on, while POP3 and IMAP always need them.
            if (protocol == EmailProtocol.IMAP || protocol == EmailProtocol.POP3 || protocol == EmailProtocol.SMTP)
            {
                if (!this.Validate(txtServer, !String.IsNullOrEmpty(txtServer.Text), R.ErrorEmailMissingServer)) { return; }
                if (!this.Validate(txtPort, !String.IsNullOrEmpty(txtPort.Text), R.ErrorEmailMissingPort)) { return; }

                if (protocol == EmailProtocol.SMTP)
                {
                    if (Binder.SmtpUseAuth)
                    {
                        if (!this.Validate(txtSmtpUsername, !String.IsNullOrEmpty(txtSmtpUsername.Text), R.ErrorEmailMissingUsername)) { return; }
                        if (!this.Validate(txtSmtpPassword, !String.IsNullOrEmpty(txtSmtpPassword.Password), R.ErrorEmailMissingPassword)) { return; }
                    }
                }
                else
                {
                    if (!this.Validate(txtUsername, !String.IsNullOrEmpty(txtUsername.Text), R.ErrorEmailMissingUsername)) { return; }
                    if (!this.Validate(txtPassword, !String.IsNullOrEmpty(txtPassword.Password), R.ErrorEmailMissingPassword)) { return; }
                }
            }
            else if (protocol == EmailProtocol.WebDav)
            {
                if (!this.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) { return; }
                if (!this.Validate(txtWebDavServer, !String.IsNullOrEmpty(txtWebDavServer.Text), R.ErrorEmailMissingServer)) { return; }
                // Only the item at index 1 of the WebDAV authentication list skips the domain,
                // username and password checks.
                if (cmbWebDavAuthTypes.SelectedIndex != 1)
                {
                    if (!this.Validate(txtWebDavDomainName, !String.IsNullOrEmpty(txtWebDavDomainName.Text), R.ErrorEmailMissingDomainName)) { return; }
                    if (!this.Validate(txtWebDavUsername, !String.IsNullOrEmpty(txtWebDavUsername.Text), R.ErrorEmailMissingUsername)) { return; }
                    if (!this.Validate(txtWebDavPassword, !String.IsNullOrEmpty(txtWebDavPassword.Password), R.ErrorEmailMissingPassword)) { return; }
                }
            }
            else
            {
                // Any protocol other than the four named above falls through to the Exchange
                // checks. The server is required only when auto discovery is off, and credentials
                // only when default credentials are off.
                if (!this.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) { return; }

                if (!Binder.EWSUseDefault)
                {
                    if (!this.Validate(txtExchangeUsername, !String.IsNullOrEmpty(txtExchangeUsername.Text), R.ErrorEmailMissingUsername)) { return; }
                    if (!this.Validate(txtExchangePassword, !String.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) { return; }
                }

                if (!Binder.AutoDiscover)
                {
                    if (!this.Validate(txtExchangeServer, !String.IsNullOrEmpty(txtExchangeServer.Text), R.ErrorEmailMissingServer)) { return; }
                }
            }

            // The proxy server and port are required only for proxy type indexes 2 and above.
            // Lower indexes need no proxy fields.
            if (cmbProxyType.SelectedIndex >= 2)
            {
                if (!this.Validate(txtProxyServer, !String.IsNullOrEmpty(txtProxyServer.Text), R.ErrorEmailMissingProxyServer)) { return; }
                if (!this.Validate(txtProxyPort, !String.IsNullOrEmpty(txtProxyPort.Text), R.ErrorEmailMissingProxyPort)) { return; }
            }

            args.IsValid = true;
        }

        private void CreateSessionEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            // The binder holds a single Password, so it is taken from the one password box that
            // matches the current protocol. Text typed into the other boxes is dropped.
            if (Binder.ProtocolType == EmailProtocol.SMTP) Binder.Password = txtSmtpPassword.Password;
            else if (Binder.ProtocolType == EmailProtocol.WebDav) Binder.Password = txtWebDavPassword.Password;
            else if (Binder.ProtocolType == EmailProtocol.Exchange) Binder.Password = txtExchangePassword.Password;
            else Binder.Password = txtPassword.Password;

            // WPF PasswordBox.Password cannot be data bound, so these values are copied by hand
            // before Save, and Save then sees the current entries.
            Binder.ProxyPassword = txtProxyPassword.Password;
            Binder.Passphrase = txtPassphrase.Password;

            Binder.Save(args.Parameters, this);
        }

        private void CreateSessionEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // Setting Binder replaces the DataContext, which rebinds every bound field on the pane
            // to the new activity.
            Binder = args.Binder as Plugins.Email.Binders.Email.CreateSessionBinder;

            // The shared password goes into all four protocol boxes, so it is already filled in
            // whichever protocol panel the user opens.
            txtSmtpPassword.Password = Binder.Password;
            txtPassword.Password = Binder.Password;
            txtWebDavPassword.Password = Binder.Password;
            txtExchangePassword.Password = Binder.Password;
            txtProxyPassword.Password = Binder.ProxyPassword;
            txtPassphrase.Password = Binder.Passphrase;

            this.serverExpander.IsExpanded = true;
        }

        private void btnDiscover_Click(object sender, RoutedEventArgs e)
        {
            // These are the same email and credential checks as in the Exchange validation branch,
            // run first so discovery is never started without them.
            if (!this.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) { return; }

            if (!Binder.EWSUseDefault)
            {
                if (!this.Validate(txtExchangeUsername, !String.IsNullOrEmpty(txtExchangeUsername.Text), R.ErrorEmailMissingUsername)) { return; }
                if (!this.Validate(txtExchangePassword, !String.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) { return; }
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                ExchangeServerConstruct serverConstruct = new ExchangeServerConstruct();
                serverConstruct.EmailAddress = txtEmailAddress.Text;
                // Discovery always runs with auto discovery and redirection on, server certificate
                // checks kept, and the system proxy. None of the pane's proxy fields are used
                // here.
                serverConstruct.UseAutoDiscovery = true;
                serverConstruct.AllowRedirection = true;
                serverConstruct.IgnoreServerCertificate = false;

                if (Binder.Impersonate) serverConstruct.Impersonate = true;

                // With default credentials on, no username, password or domain is passed.
                // Otherwise all three come from the Exchange text boxes, and the domain may be
                // empty.
                if (Binder.EWSUseDefault) serverConstruct.AuthenticationType = WebDavAuthentication.Default.ToString();
                else
                {
                    serverConstruct.AuthenticationType = WebDavAuthentication.Standard.ToString();
                    serverConstruct.UserName = txtExchangeUsername.Text;
                    serverConstruct.Password = txtExchangePassword.Password;
                    serverConstruct.DomainName = txtExchangeDomainName.Text;
                }

                ProxyConstruct proxyConstruct = new ProxyConstruct();
                proxyConstruct.Type = ProxyType.System;
                serverConstruct.Proxy = proxyConstruct;

                // GetResult blocks the UI thread until discovery finishes, which is why the wait cursor
                // is set. A failure inside the task is rethrown as it was thrown, so the message
                // shown below is its own.
                using (System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Factory.StartNew(() => Discover.AutoDiscoverEWSUrl(serverConstruct)))
                {
                    task.GetAwaiter().GetResult();
                }

                // Discovery reports its result by filling ExternalEWSUrl on the construct that was
                // passed to it. If that is empty or blank, the server field is marked with the
                // discovery-failed message.
                if (!String.IsNullOrWhiteSpace(serverConstruct.ExternalEWSUrl))
                {
                    EWSUrlConstruct ewsConstruct = BuildEWSUrlConstruct(serverConstruct.ExternalEWSUrl);
                    // The HttpProtocol value is used as the combo index, so that combo's items
                    // must follow the enum's order.
                    cmbExchangeUrlProtocol.SelectedIndex = (int)ewsConstruct.Protocol;
                    txtExchangeServer.Text = ewsConstruct.Server;
                }
                else
                {
                    if (!this.Validate(txtExchangeServer, false, R.ErrorAutoDiscoveryFailed1)) { return; }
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

        private static EWSUrlConstruct BuildEWSUrlConstruct(String externalEWSUrl)
        {
            EWSUrlConstruct construct = new EWSUrlConstruct();

            if (!String.IsNullOrWhiteSpace(externalEWSUrl))
            {
                String[] url = externalEWSUrl.Split(new char[] { ':', '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (url.Length == 4)
                {
                    // A scheme that does not match a HttpProtocol name falls back to Http.
                    construct.Protocol = StringUtilities.StringToEnum<HttpProtocol>(url[0], HttpProtocol.Http);
                    construct.Server = url[1];
                    construct.EmailAddress = url[3];
                }
            }

            return construct;
        }

        private void cmbProtocolType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes 0 to 2 are SMTP, POP3 and IMAP, the same order SetPort relies on. Any higher
            // index gets only folder enabling and a longer timeout, and its port is left alone.
            if (cmbProtocolType.SelectedIndex <= 2)
            {
                if (cmbProtocolType.SelectedIndex == 0)
                {
                    this.lblCurrentFolder.IsEnabled = false;
                    this.txtCurrentFolder.IsEnabled = false;
                }
                else if (cmbProtocolType.SelectedIndex == 1)
                {
                    this.lblCurrentFolder.IsEnabled = false;
                    this.txtCurrentFolder.IsEnabled = false;
                    // SMTP (index 0) does not reload cmbAuthTypes, because it uses
                    // cmbSmtpAuthTypes, so the list keeps whichever of the POP3 or IMAP sets was
                    // last loaded.
                    LoadPop3Authentication();
                }
                else
                {
                    this.lblCurrentFolder.IsEnabled = true;
                    this.txtCurrentFolder.IsEnabled = true;
                    LoadImapAuthentication();
                }

                // Changing between SMTP, POP3 and IMAP always resets both authentication choices
                // to their first item, the timeout to 60, and the port to that protocol's default.
                // Any values the user typed for these are overwritten.
                cmbAuthTypes.SelectedIndex = 0;
                cmbSmtpAuthTypes.SelectedIndex = 0;

                this.txtTimeout.Text = "60";
                SetPort();
            }
            else
            {
                this.lblCurrentFolder.IsEnabled = true;
                this.txtCurrentFolder.IsEnabled = true;
                this.txtTimeout.Text = "100";
            }

        }

        private void LoadImapAuthentication()
        {
            cmbAuthTypes.ItemsSource = Plugins.Email.Binders.Email.Utilities.GetImapAuthentication();
        }

        private void LoadPop3Authentication()
        {
            cmbAuthTypes.ItemsSource = Plugins.Email.Binders.Email.Utilities.GetPop3Authentication();
        }

        /// <summary>
        /// The port depends on both combos: security index 2 picks the SSL port, and any other
        /// index picks the plain one. For example, IMAP with index 2 gives 993. Protocol indexes
        /// above 2 leave the port unchanged.
        /// </summary>
        private void SetPort()
        {
            if (cmbProtocolType.SelectedIndex == 0) // SMTP
            {
                if (cmbSecurity.SelectedIndex != 2)
                {
                    this.txtPort.Text = "25";
                }
                else // SSL
                {
                    this.txtPort.Text = "465";
                }
            }
            else if (cmbProtocolType.SelectedIndex == 1) // POP3
            {
                if (cmbSecurity.SelectedIndex != 2)
                {
                    this.txtPort.Text = "110";
                }
                else // SSL
                {
                    this.txtPort.Text = "995";
                }
            }
            else if (cmbProtocolType.SelectedIndex == 2) // IMAP
            {
                if (cmbSecurity.SelectedIndex != 2)
                {
                    this.txtPort.Text = "143";
                }
                else // SSL
                {
                    this.txtPort.Text = "993";
                }
            }
        }

        private void cmbSecurity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Restoring the saved security removes no item, so the saved port stays.
            if (e.RemovedItems.Count > 0)
                SetPort();
        }
    }
}
