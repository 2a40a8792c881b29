/*
 * Edits the settings of an Exchange connection, held in an ExchangeServerBinder that serves as the
 * DataContext, and reports input errors through the ActivityPropertyPane that contains the
 * control. Validate checks only the fields that the chosen connection type, protocol,
 * authentication and proxy options require, and stops at the first empty one. Passwords are copied
 * by hand between the binder and the password boxes, so Load should run after Binder is set and
 * Save before the binder is used. The Discover button and GetExchangeFolders both build an
 * ExchangeServerConstruct from the current field values and contact the server, showing any
 * exception in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.Email.Constructs;
using AutoMate.Plugins.Email.Exchange;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Utilities.v10;
using System.Threading.Tasks;


namespace AutoMate.Plugins.Email.UI.Controls
{
    /// <summary>
    /// Interaction logic for ExchangeServerControl.xaml
    /// </summary>
    public partial class ExchangeServerControl : UserControl
    {
        /// <summary>
        /// Cached pane that Editor finds; stays null until the first successful search.
        /// </summary>
        private AutoMate.Plugins.UI.WPF.ActivityPropertyPane mContainer;

        /// <summary>
        /// Identifies the Editor to the attached control.
        /// </summary>
        private AutoMate.Plugins.UI.WPF.ActivityPropertyPane Editor
        {
            get
            {
                // Walks up the logical tree from Parent until it finds an ActivityPropertyPane and
                // caches it. If none is found, null is returned and stored, so the next call
                // searches again.
                if (mContainer != null) return mContainer;
                DependencyObject ancestor = Parent;
                while (ancestor != null && !(ancestor is AutoMate.Plugins.UI.WPF.ActivityPropertyPane))
                    ancestor = LogicalTreeHelper.GetParent(ancestor);
                return mContainer = ancestor as AutoMate.Plugins.UI.WPF.ActivityPropertyPane;
            }
        }

        public ExchangeServerControl()
        {
            this.InitializeComponent();
            mContainer = null;
        }

        /// <summary>
        /// Each check passes the pane a control, whether that control's value is non-empty, and an
        /// error resource; the first false result ends validation. With the Exchange connection
        /// type only a session is required; every other type goes through the protocol-specific
        /// checks below and then the shared folder, timeout and proxy checks.
        /// </summary>
        public bool Validate()
        {
            if (Binder.ConnectionType == ConnectionType.Exchange)
            {
                if (!Editor.Validate(this.cmbSession, !string.IsNullOrEmpty(this.cmbSession.Text), R.ErrorExchangeMissingSession))
                    return false;
            }
            else
            {
                if (!Editor.Validate(this.txtEmailAddress, !string.IsNullOrEmpty(this.txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress))
                    return false;


                if (Binder.ProtocolType == ExchangeProtocol.EWS)
                {
                    // When the binder uses default credentials, an empty username or password is
                    // accepted.
                    if (!Binder.EWSUseDefault)
                    {
                        //check for username & password
                        if (!Editor.Validate(this.txtExchangeUsername, !string.IsNullOrEmpty(this.txtExchangeUsername.Text), R.ErrorEmailMissingUsername))
                            return false;

                        if (!Editor.Validate(this.txtExchangePassword, !string.IsNullOrEmpty(this.txtExchangePassword.Password), R.ErrorEmailMissingPassword))
                            return false;
                    }

                    // With auto-discovery on, the server may stay empty because Discover or the
                    // client fills it in.
                    if (!Binder.AutoDiscover)
                    {
                        //check for exchange server, this can be set via auto-discovery
                        if (!Editor.Validate(this.txtExchangeServer, !string.IsNullOrEmpty(this.txtExchangeServer.Text), R.ErrorEmailMissingServer))
                            return false;
                    }
                }
                else
                {
                    if (!Editor.Validate(this.txtWebDavServer, !string.IsNullOrEmpty(this.txtWebDavServer.Text), R.ErrorEmailMissingServer))
                        return false;

                    // Every WebDAV authentication choice except the one at index 1 needs a domain,
                    // a username and a password.
                    if (cmbWebDavAuthTypes.SelectedIndex != 1)
                    {
                        if (!Editor.Validate(this.txtWebDavDomainName, !string.IsNullOrEmpty(this.txtWebDavDomainName.Text), R.ErrorEmailMissingDomainName))
                            return false;

                        if (!Editor.Validate(this.txtWebDavUsername, !string.IsNullOrEmpty(this.txtWebDavUsername.Text), R.ErrorEmailMissingUsername))
                            return false;

                        if (!Editor.Validate(this.txtWebDavPassword, !string.IsNullOrEmpty(this.txtWebDavPassword.Password), R.ErrorEmailMissingPassword))
                            return false;
                    }
                }

                if (!Editor.Validate(this.txtCurrentFolder, !string.IsNullOrEmpty(this.txtCurrentFolder.Text), R.ErrorEmailMissingCurrentFolder))
                    return false;

                if (!Editor.Validate(this.txtTimeout, !string.IsNullOrEmpty(this.txtTimeout.Text), R.ErrorEmailMissingTimeout))
                    return false;

                // Proxy choices at index 0 and 1 need no server or port; each later choice
                // requires both.
                if (this.cmbProxyType.SelectedIndex >= 2)
                {
                    if (!Editor.Validate(this.txtProxyServer, !string.IsNullOrEmpty(this.txtProxyServer.Text), R.ErrorEmailMissingProxyServer))
                        return false;

                    if (!Editor.Validate(this.txtProxyPort, !string.IsNullOrEmpty(this.txtProxyPort.Text), R.ErrorEmailMissingProxyPort))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets/sets the data context (ExchangeServerBinder object).
        /// </summary>
        public ExchangeServerBinder Binder
        {
            // Typed view of DataContext; setting it rebinds every XAML binding in the control to
            // the new binder.
            get { return (ExchangeServerBinder)this.DataContext; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Initializes the server interface manually.
        /// </summary>
        public void Load()
        {
            // Both password boxes receive the same binder Password because the protocols share one
            // field; Save writes back only the box for the active protocol.
            this.txtWebDavPassword.Password = this.Binder.Password;
            this.txtExchangePassword.Password = this.Binder.Password;
            this.txtProxyPassword.Password = this.Binder.ProxyPassword;
        }
        /// <summary>
        /// Saves the server properties binder.
        /// </summary>
        public void Save()
        {
            // If the protocol is neither WebDav nor EWS, Password is left as it was. The proxy
            // password is always written back.
            if (Binder.ProtocolType == ExchangeProtocol.WebDav) this.Binder.Password = this.txtWebDavPassword.Password;
            else if (Binder.ProtocolType == ExchangeProtocol.EWS) this.Binder.Password = this.txtExchangePassword.Password;

            //set proxy password
			this.Binder.ProxyPassword = this.txtProxyPassword.Password;
        }

		#region --EWS Url Construct--
		/// <summary>
		/// build our ewsurl construct from the given url
		/// </summary>
		/// <param name="externalEWSUrl">the url to deconstruct</param>
		/// <returns>EWSUrlConstruct on success, default on failure</returns>
		private static EWSUrlConstruct BuildEWSUrlConstruct(string externalEWSUrl)
		{
			EWSUrlConstruct result = new EWSUrlConstruct();

			if (!string.IsNullOrWhiteSpace(externalEWSUrl))
			{
				string[] split = externalEWSUrl.Split(new char[] { ':', '/' }, StringSplitOptions.RemoveEmptyEntries);
				if (split.Length == 4)
				{
					// Falls back to Http when the scheme text does not convert to an HttpProtocol
					// value.
					result.Protocol = StringUtilities.StringToEnum<HttpProtocol>(split[0], HttpProtocol.Http);
					result.Server = split[1];
					result.EmailAddress = split[3];
				}
			}


			return result;
		}
		#endregion

		/// <summary>
		/// Requires the email address, plus a username and password unless default credentials are
		/// used, before any network call is made.
		/// </summary>
		private void btnDiscover_Click(object sender, RoutedEventArgs e)
        {

            if (!Editor.Validate(this.txtEmailAddress, !string.IsNullOrEmpty(this.txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress))
                return;

            if (!Binder.EWSUseDefault)
            {
                if (!Editor.Validate(this.txtExchangeUsername, !string.IsNullOrEmpty(this.txtExchangeUsername.Text), R.ErrorEmailMissingUsername))
                    return;

                if (!Editor.Validate(this.txtExchangePassword, !string.IsNullOrEmpty(this.txtExchangePassword.Password), R.ErrorEmailMissingPassword))
                    return;
            }

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                ExchangeServerConstruct serverConstruct = new ExchangeServerConstruct();

                serverConstruct.EmailAddress = this.txtEmailAddress.Text;
                serverConstruct.UseAutoDiscovery = true;
                serverConstruct.AllowRedirection = true;

                if (Binder.IgnoreCertificate) serverConstruct.IgnoreServerCertificate = true;

                if (Binder.Impersonate) serverConstruct.Impersonate = true;

                if (!Binder.EWSUseDefault)
                {
                    // With explicit credentials the authentication type is Standard, and with default
                    // credentials it is Default. GetExchangeFolders uses the same mapping.
                    serverConstruct.AuthenticationType = WebDavAuthentication.Standard.ToString();
                    serverConstruct.UserName = this.txtExchangeUsername.Text;
                    serverConstruct.Password = this.txtExchangePassword.Password;
                    serverConstruct.DomainName = this.txtExchangeDomainName.Text;
                }
                else
                {
                    serverConstruct.AuthenticationType = WebDavAuthentication.Default.ToString();
                }


                //get proxy settings
                ProxyConstruct proxyConstruct = new ProxyConstruct();
                // Discovery always uses the system proxy here and ignores the proxy
                // fields on the Advanced panel, unlike GetExchangeFolders.
                proxyConstruct.Type = ProxyType.System;

                serverConstruct.Proxy = proxyConstruct;


                // Discovery runs on a pool thread, but GetResult blocks the UI thread until it
                // finishes, so the wait cursor stays up and the window does not respond meanwhile.
                // Any exception from discovery is rethrown as it was thrown and shown by the catch below.
                using (Task task = Task.Factory.StartNew(() => Discover.AutoDiscoverEWSUrl(serverConstruct)))
                {
                    task.GetAwaiter().GetResult();
                }
                
                
                // The discovered URL is read back from serverConstruct.ExternalEWSUrl after the
                // call. If it is empty, the failure is reported against the server field by
                // passing false to Editor.Validate.
                if (!string.IsNullOrWhiteSpace(serverConstruct.ExternalEWSUrl))
                {
                    // The protocol enum value is used directly as the combo index, so the combo
                    // items must stay in the same order as HttpProtocol.
                    EWSUrlConstruct parsedEWSUrl = BuildEWSUrlConstruct(serverConstruct.ExternalEWSUrl);

                    //load protocol & server into gui fields
                    cmbExchangeUrlProtocol.SelectedIndex = (int)parsedEWSUrl.Protocol;
                    txtExchangeServer.Text = parsedEWSUrl.Server;
                }
                else
                {
                    //provide notification of discovery failure
                    if (!Editor.Validate(this.txtExchangeServer, false, R.ErrorAutoDiscoveryFailed1)) return;
                }

            }
            catch (Exception ex)
            {
                // Discovery and connection errors end up here as a plain message box and leave the
                // fields unchanged.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs on every exit from the try, including the early return after a failed
                // discovery, so the wait cursor is always cleared.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Asks for confirmation first. It returns an empty list when the user answers No or when
        /// any step throws. Settings are read from the controls themselves rather than from the
        /// binder, except for the auto-discover, default-credential, certificate and impersonation
        /// flags.
        /// </summary>
        public List<string> GetExchangeFolders()
        {
            List<string> folders = new List<string>();

            MessageBoxResult resp = MessageBox.Show("This will query exchange server in order to retrieve folders. Do you want to continue?", "Confirm", MessageBoxButton.YesNo);
            if (resp == MessageBoxResult.Yes)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;


                    //get proxy settings
                    ExchangeProtocol protocol = (ExchangeProtocol)cmbProtocolType.SelectedIndex;

                    ProxyConstruct proxyConstruct = new ProxyConstruct();
                    proxyConstruct.Type = (ProxyType)cmbProxyType.SelectedIndex;
                    // Only proxy types from Http upward carry a server, port and credentials.
                    // System and lower types are sent with just their type.
                    if (proxyConstruct.Type >= ProxyType.Http)
                    {
                        proxyConstruct.Server = txtProxyServer.Text;
                        // A non-numeric port throws a FormatException here, which the catch shows
                        // before the method returns an empty list.
                        proxyConstruct.Port = Convert.ToInt32(txtProxyPort.Text);
                        proxyConstruct.Username = txtProxyUsername.Text;
                        proxyConstruct.Password = txtProxyPassword.Password;
                    }



                    if (protocol == ExchangeProtocol.WebDav)
                    {
                        ExchangeServerConstruct serverConstruct = new ExchangeServerConstruct();
                        string mailbox = string.Format("{0}://{1}/exchange/{2}", cmbExchangeUrlProtocol.Text.ToLower(), this.txtWebDavServer.Text, this.txtEmailAddress.Text);
                        serverConstruct.MailBoxURL = mailbox;
                        serverConstruct.UserName = this.txtWebDavUsername.Text;
                        serverConstruct.Password = this.txtWebDavPassword.Password;
                        serverConstruct.DomainName = this.txtWebDavDomainName.Text;
                        // The WebDAV authentication type is passed as the combo's display text.
                        serverConstruct.AuthenticationType = this.cmbWebDavAuthTypes.Text;
                        serverConstruct.Proxy = proxyConstruct;

                        // Connect runs before GetFolders, and both throw into the shared catch on
                        // failure.
                        WebdavClient client = new WebdavClient(serverConstruct);

                        client.Connect();

                        folders = client.GetFolders();
                    }
                    else //EWS
                    {
                        ExchangeServerConstruct serverConstruct = new ExchangeServerConstruct();

                        serverConstruct.EmailAddress = this.txtEmailAddress.Text;

                        if (Binder.AutoDiscover)
                        {
                            //auto discover
                            serverConstruct.UseAutoDiscovery = true;
                            serverConstruct.AllowRedirection = true;
                        }
                        else
                        {
                            string mailbox = string.Format("{0}://{1}/EWS/Exchange.asmx", cmbExchangeUrlProtocol.Text.ToLower(), this.txtExchangeServer.Text);
                            serverConstruct.ExternalEWSUrl = mailbox;
                        }

                        // Credentials are copied even when default authentication is chosen; the
                        // AuthenticationType set below decides which credentials apply.
                        serverConstruct.UserName = this.txtExchangeUsername.Text;
                        serverConstruct.Password = this.txtExchangePassword.Password;
                        serverConstruct.DomainName = this.txtExchangeDomainName.Text;

                        if (Binder.EWSUseDefault)
                            serverConstruct.AuthenticationType = WebDavAuthentication.Default.ToString();
                        else
                            serverConstruct.AuthenticationType = WebDavAuthentication.Standard.ToString();

                        serverConstruct.Proxy = proxyConstruct;

                        if (Binder.IgnoreCertificate) serverConstruct.IgnoreServerCertificate = true;

                        if (Binder.Impersonate) serverConstruct.Impersonate = true;

                        serverConstruct.Proxy = proxyConstruct;

                        // Folder names come back from the client as a list of strings that
                        // replaces the empty list.
                        ExchangeClient client = new ExchangeClient(serverConstruct);

                        client.Connect();

                        folders = client.GetFolders();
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


            return folders;
        }

        /// <summary>
        /// Runs when focus leaves the email field. It only fills an empty username, so a username
        /// the user has already typed is never overwritten.
        /// </summary>
        private void txtEmailAddress_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (Binder.ProtocolType == ExchangeProtocol.EWS)
            {
                //if email address has value and @ is in email address,
                //automatically set username to email
                if (string.IsNullOrWhiteSpace(txtExchangeUsername.Text) && !string.IsNullOrWhiteSpace(txtEmailAddress.Text) && txtEmailAddress.Text.Contains("@"))
                {
                    txtExchangeUsername.Text = txtEmailAddress.Text;

                }
            }
        }


    }
}
