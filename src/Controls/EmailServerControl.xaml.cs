/*
 * A WPF panel that edits the server settings of an email action, bound through DataContext to an
 * EmailServerBinder and checked by the enclosing ActivityPropertyPane. Load copies the stored
 * secrets into the password boxes and detaches the protocol and security handlers, which
 * Server_Loaded attaches again; Save copies the active secrets back. Protocol and security changes
 * reset port, timeout, folder and authentication choices and raise two events that tell
 * neighbouring panels whether message-sequence and read-state filtering apply. The Discover button
 * runs EWS autodiscovery on a worker task and fills in the Exchange server from the URL it finds.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Binders.Email;
using AutoMate.Plugins.Email.Constructs;
using AutoMate.Plugins.Email.Exchange;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Utilities.v10;
using ComboBox = AutoMate.Plugins.UI.WPF.Controls.ComboBox;

namespace AutoMate.Plugins.Email.UI.Controls
{
	/// <summary>
	/// Interaction logic for EmailServerControl.xaml
	/// </summary>
	public partial class EmailServerControl : UserControl
	{
		/// <summary>
		/// The argument is an enabled flag despite the event's name: true means the
		/// message-sequence option applies, as it does for POP and IMAP.
		/// </summary>
		public delegate void DisableMessageSeqEventHandler(bool isEnabled);
		public event DisableMessageSeqEventHandler DisableMessageSeq;
		
		/// <summary>
		/// Raised with false only while the incoming tab shows POP, and with true otherwise.
		/// </summary>
		public delegate void DisableHasBeenReadEventHandler(bool isEnabled);
		public event DisableHasBeenReadEventHandler DisableHasBeenRead;

		/// <summary>
		/// Cache for Editor; it is cleared after InitializeComponent so the pane is looked up only
		/// once the control sits in a tree.
		/// </summary>
		private AutoMate.Plugins.UI.WPF.ActivityPropertyPane mContainer;
		
		/// <summary>
		/// Walks up the logical tree to the nearest ActivityPropertyPane. A found pane is cached,
		/// but a null result is not, so the walk repeats on the next call.
		/// </summary>
		private AutoMate.Plugins.UI.WPF.ActivityPropertyPane Editor
		{
			get
			{
				if (mContainer != null)
					return mContainer;

				DependencyObject d = this.Parent;
				while (d != null && !(d is AutoMate.Plugins.UI.WPF.ActivityPropertyPane))
					d = LogicalTreeHelper.GetParent(d);
				return (mContainer = d as AutoMate.Plugins.UI.WPF.ActivityPropertyPane);
			}
		}

		public EmailServerControl()
		{
			InitializeComponent();

			// Fills the authentication list with the POP3 choices, since POP is the first protocol
			// entry.
			LoadPop3Authentication();

			mContainer = null;
		}

		/// <summary>
		/// Attaching here rather than in the constructor keeps the initial binding of the combos
		/// from running the handlers, which would overwrite the saved port and timeout.
		/// </summary>
		private void Server_Loaded(object sender, EventArgs e)
		{
			cmbProtocolType.SelectionChanged += cmbProtocolType_SelectionChanged;
			cmbSecurity.SelectionChanged += cmbSecurity_SelectionChanged;
		}
		
		/// <summary>
		/// Returns false at the first empty required field, so only one field is flagged per call.
		/// Only emptiness is checked, not number formats.
		/// </summary>
		public bool Validate()
		{
			if (Binder.ConnectionType == ConnectionType.Exchange)
			{
				if (!Editor.Validate(cmbSession, (!string.IsNullOrEmpty(cmbSession.Text)), R.ErrorExchangeMissingSession))
					return false;
			}
			else
			{
				// Casting the index relies on the combo listing protocols in GetEmailProtocol
				// order; an index outside POP, IMAP and WebDAV, including -1, takes the final
				// Exchange branch.
				GetEmailProtocol protocolType = (GetEmailProtocol)cmbProtocolType.SelectedIndex;

				if (protocolType == GetEmailProtocol.Pop3)
				{
					if (!Editor.Validate(txtServer, (!string.IsNullOrEmpty(txtServer.Text)), R.ErrorEmailMissingServer))
						return false;
					if (!Editor.Validate(txtPort, (!string.IsNullOrEmpty(txtPort.Text)), R.ErrorEmailMissingPort))
						return false;
					if (!Editor.Validate(txtUsername, (!string.IsNullOrEmpty(txtUsername.Text)), R.ErrorEmailMissingUsername))
						return false;
					if (!Editor.Validate(txtPassword, (!string.IsNullOrEmpty(txtPassword.Password)), R.ErrorEmailMissingPassword))
						return false;
				}
				else if (protocolType == GetEmailProtocol.Imap)
				{
					if (!Editor.Validate(txtServer, (!string.IsNullOrEmpty(txtServer.Text)), R.ErrorEmailMissingServer))
						return false;
					if (!Editor.Validate(txtPort, (!string.IsNullOrEmpty(txtPort.Text)), R.ErrorEmailMissingPort))
						return false;
					if (!Editor.Validate(txtUsername, (!string.IsNullOrEmpty(txtUsername.Text)), R.ErrorEmailMissingUsername))
						return false;
					if (!Editor.Validate(txtPassword, (!string.IsNullOrEmpty(txtPassword.Password)), R.ErrorEmailMissingPassword))
						return false;
				}
				else if (protocolType == GetEmailProtocol.WebDav)
				{
					if (!Editor.Validate(txtEmailAddress, (!string.IsNullOrEmpty(txtEmailAddress.Text)), R.ErrorEmailMissingEmailAddress))
						return false;	
					if (!Editor.Validate(txtWebDavServer, (!string.IsNullOrEmpty(txtWebDavServer.Text)), R.ErrorEmailMissingServer))
						return false;
					// Index 1 of the WebDAV auth list is Default, the current user's, which needs no credentials.
					if (cmbWebDavAuthTypes.SelectedIndex != 1) // For Standard authentication 
					{// Validate Domain name, username and password
						if (!Editor.Validate(txtWebDavDomainName, (!string.IsNullOrEmpty(txtWebDavDomainName.Text)), R.ErrorEmailMissingDomainName))
							return false;
						if (!Editor.Validate(txtWebDavUsername, (!string.IsNullOrEmpty(txtWebDavUsername.Text)), R.ErrorEmailMissingUsername))
							return false;

						if (!Editor.Validate(txtWebDavPassword, (!string.IsNullOrEmpty(txtWebDavPassword.Password)), R.ErrorEmailMissingPassword))
							return false;
					}
				}
				else
				{
					if (!Editor.Validate(txtEmailAddress, (!string.IsNullOrEmpty(txtEmailAddress.Text)), R.ErrorEmailMissingEmailAddress))
						return false;
					// With default credentials the username and password may stay empty; with
					// AutoDiscover the server may stay empty.
					if (!Binder.EWSUseDefault)
					{
						if (!Editor.Validate(txtExchangeUsername, (!string.IsNullOrEmpty(txtExchangeUsername.Text)), R.ErrorEmailMissingUsername))
							return false;

						if (!Editor.Validate(txtExchangePassword, (!string.IsNullOrEmpty(txtExchangePassword.Password)), R.ErrorEmailMissingPassword))
							return false;
					}

					if (!Binder.AutoDiscover)
					{
						if (!Editor.Validate(txtExchangeServer, (!string.IsNullOrEmpty(txtExchangeServer.Text)), R.ErrorEmailMissingServer))	
							return false;
					}
				}

				// Every protocol except POP needs a current folder.
				if (cmbProtocolType.SelectedIndex != 0) // not POP
				{
					if (!Editor.Validate(txtCurrentFolder, (!string.IsNullOrEmpty(txtCurrentFolder.Text)), R.ErrorEmailMissingCurrentFolder))
						return false;
				}
				if (!Editor.Validate(txtTimeout, (!string.IsNullOrEmpty(txtTimeout.Text)), R.ErrorEmailMissingTimeout)) 
					return false;

				// Proxy indexes 0 and 1 need no proxy host; every higher index needs server and
				// port.
				if (cmbProxyType.SelectedIndex >= 2)
				{
					if (!Editor.Validate(txtProxyServer, (!string.IsNullOrEmpty(txtProxyServer.Text)), R.ErrorEmailMissingProxyServer))
						return false;
					if (!Editor.Validate(txtProxyPort, (!string.IsNullOrEmpty(txtProxyPort.Text)), R.ErrorEmailMissingProxyPort))
						return false;
				}
			}

			return true;
		}

		#region Properties

		/// <summary>
		/// An explicit cast, so a DataContext of another type throws and a null one gives null.
		/// </summary>
		public EmailServerBinder Binder
		{
			get { return (EmailServerBinder)DataContext; }
			set	{ DataContext = value;	}
		}

		#endregion

		/// <summary>
		/// PasswordBox.Password can't be data-bound, so secrets are copied by hand. All three boxes
		/// get the same stored password, since Save writes back only the box of the saved protocol.
		/// </summary>
		public void Load()
		{
			txtPassword.Password = Binder.Password;
			txtWebDavPassword.Password = Binder.Password;
			txtExchangePassword.Password = Binder.Password;
			txtPassphrase.Password = Binder.Passphrase;	
			txtProxyPassword.Password = Binder.ProxyPassword;

			// Remove eventhandlers for combo boxes
			cmbProtocolType.SelectionChanged -= cmbProtocolType_SelectionChanged;
			cmbSecurity.SelectionChanged -= cmbSecurity_SelectionChanged;

			// The protocol handler is off while the saved values arrive, so what it sets beside
			// the values is set here from the saved protocol.
			if (Binder.ProtocolType == GetEmailProtocol.Imap)
				LoadImapAuthentication();
			// Because the enum is compared with <=, POP and IMAP must be its two lowest values.
			lblCurrentFolder.IsEnabled = Binder.ProtocolType != GetEmailProtocol.Pop3;
			txtCurrentFolder.IsEnabled = Binder.ProtocolType != GetEmailProtocol.Pop3;
			RaiseDisableMessageSeq(Binder.ProtocolType <= GetEmailProtocol.Imap);
		}
		/// <summary>
		/// Any protocol other than WebDAV and Exchange takes the general password box and also
		/// saves the passphrase; the proxy password is saved in every case.
		/// </summary>
		public void Save()
		{
			if (Binder.ProtocolType == GetEmailProtocol.WebDav)
				Binder.Password = txtWebDavPassword.Password;
			else if (Binder.ProtocolType == GetEmailProtocol.Exchange)
				Binder.Password = txtExchangePassword.Password;
			else
			{
				Binder.Password = txtPassword.Password;
				Binder.Passphrase = txtPassphrase.Password;	
			}
			Binder.ProxyPassword = txtProxyPassword.Password;
		}

		/// <summary>
		/// Indexes above 1 get a timeout of 100 and keep their authentication list. POP and IMAP
		/// swap the list, pick its first entry and get a timeout of 60.
		/// </summary>
		private void cmbProtocolType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cmbProtocolType.SelectedIndex > 1) //IMAP/EWS
			{
				RaiseDisableMessageSeq(false);
				txtTimeout.Text = "100";
				lblCurrentFolder.IsEnabled = true;
				txtCurrentFolder.IsEnabled = true;
			}
			else
			{
				RaiseDisableMessageSeq(true);
				if (cmbProtocolType.SelectedIndex == 0) //POP
				{
					lblCurrentFolder.IsEnabled = false;
					txtCurrentFolder.IsEnabled = false;
					LoadPop3Authentication();
				}
				else
				{
					lblCurrentFolder.IsEnabled = true;
					txtCurrentFolder.IsEnabled = true;
					LoadImapAuthentication();
				}
				// The ItemsSource was just replaced, so the first entry is selected.
				cmbAuthTypes.SelectedIndex = 0;
				txtTimeout.Text = "60";
			}
			SetHasBeenRead();
			SetPort();
		}

		private void SetHasBeenRead()
		{
			if (cmbProtocolType.SelectedIndex == 0) //POP
			{
				RaiseDisableHasBeenRead(false);
			}
			else
			{
				RaiseDisableHasBeenRead(true);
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
		/// Only POP and IMAP get a port; other protocols keep whatever txtPort holds. Security
		/// index 2 gives 995 or 993, the ports registered for POP3 and IMAP over TLS; any other
		/// index, including -1, gives 110 or 143. Example: IMAP with security 2 sets 993.
		/// </summary>
		private void SetPort()
		{
			if (cmbProtocolType.SelectedIndex == 0) { //POP
				if(cmbSecurity.SelectedIndex != 2)
				{
					txtPort.Text = "110";
				} else {
					txtPort.Text = "995";
				}
			} else if (cmbProtocolType.SelectedIndex == 1) { //Imap
				if (cmbSecurity.SelectedIndex != 2)
				{
					txtPort.Text = "143";
				} else {
					txtPort.Text = "993";
				}
			}
		}

		void cmbSecurity_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SetPort();
		}

		/// <summary>
		/// Public and null-checked, so it does nothing while no panel subscribes.
		/// </summary>
		public void RaiseDisableMessageSeq(bool isEnabled)
		{
			if (DisableMessageSeq != null)
			{
				DisableMessageSeq(isEnabled);
			}
		}

		public void RaiseDisableHasBeenRead(bool isEnabled)
		{
			if (DisableHasBeenRead != null)
			{
				DisableHasBeenRead(isEnabled);
			}
		}

		private static EWSUrlConstruct BuildEWSUrlConstruct(string externalEWSUrl)
		{
			EWSUrlConstruct ewsUrlConstruct = new EWSUrlConstruct();

			if (!string.IsNullOrWhiteSpace(externalEWSUrl))
			{
				string[] EWSUrlSplit = externalEWSUrl.Split(new char[] {':', '/'}, StringSplitOptions.RemoveEmptyEntries);

				if (EWSUrlSplit.Length == 4)
				{
					ewsUrlConstruct.Protocol = StringUtilities.StringToEnum<HttpProtocol>(EWSUrlSplit[0], default(HttpProtocol));
					ewsUrlConstruct.Server = EWSUrlSplit[1];
					ewsUrlConstruct.EmailAddress = EWSUrlSplit[3];
				}
			}
			return ewsUrlConstruct;
		}

		/// <summary>
		/// Checks the same fields as the Exchange branch of Validate, except the server, which
		/// discovery is meant to find.
		/// </summary>
		private void btnDiscover_Click(object sender, RoutedEventArgs e)
		{
			if (!Editor.Validate(txtEmailAddress, (!string.IsNullOrEmpty(txtEmailAddress.Text)), R.ErrorEmailMissingEmailAddress))
				return;

			if (!Binder.EWSUseDefault)
			{
				if (!Editor.Validate(txtExchangeUsername, (!string.IsNullOrEmpty(txtExchangeUsername.Text)), R.ErrorEmailMissingUsername))
					return;

				if (!Editor.Validate(txtExchangePassword, (!string.IsNullOrEmpty(txtExchangePassword.Password)), R.ErrorEmailMissingPassword))
					return;
			}
			try
			{
				ExchangeServerConstruct serverConstruct;

				Mouse.OverrideCursor = Cursors.Wait;

				// The proxy is set to System here whatever proxy the form shows.
				serverConstruct = new ExchangeServerConstruct
					                    {
						EmailAddress = txtEmailAddress.Text,
						UseAutoDiscovery = true,
						AllowRedirection = true, 
						IgnoreServerCertificate = false
					};
				// Impersonate is only ever set to true here; otherwise the construct keeps its own
				// value.
				if (Binder.Impersonate)
				{
					serverConstruct.Impersonate = true;
				}
				if (Binder.EWSUseDefault)
				{
					serverConstruct.AuthenticationType = WebDavAuthentication.Default.ToString();
				}
				else
				{
					serverConstruct.AuthenticationType = WebDavAuthentication.Standard.ToString();
					serverConstruct.UserName = txtExchangeUsername.Text;
					serverConstruct.Password = txtExchangePassword.Password;
					serverConstruct.DomainName = txtExchangeDomainName.Text;
				}

				var proxyConstruct = new ProxyConstruct {Type = ProxyType.System};
				serverConstruct.Proxy = proxyConstruct;

				// GetResult blocks the UI thread until discovery ends, so the wait cursor set above is
				// the only feedback. Errors from the task reach the catch as they were thrown, so the
				// message box shows their own message.
				using (var discoverTask = Task.Factory.StartNew(() => Discover.AutoDiscoverEWSUrl(serverConstruct)))
				{
					discoverTask.GetAwaiter().GetResult();
				}

				// The task's return value is ignored; the found URL is read back from
				// serverConstruct, which the discovery call fills in.
				if (!string.IsNullOrWhiteSpace(serverConstruct.ExternalEWSUrl))
				{
					var ewsUrlConstruct = BuildEWSUrlConstruct(serverConstruct.ExternalEWSUrl);
					// Uses the enum value as the combo index, so the protocol combo must list
					// HttpProtocol values in order.
					cmbExchangeUrlProtocol.SelectedIndex = (int)ewsUrlConstruct.Protocol;
					txtExchangeServer.Text = ewsUrlConstruct.Server;
				}
				else
				{
					// Passing false always fails, which flags the server box with the
					// autodiscovery message. The return still runs the finally block, so the
					// cursor is reset.
					if (!Editor.Validate(txtExchangeServer, false, R.ErrorAutoDiscoveryFailed1))
						return;
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(exception.Message);
			}
			finally
			{
				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Only the incoming tab (index 0) applies the protocol rule; every other tab enables the
		/// read-state filter.
		/// </summary>
		private void sessionTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (sessionTab.SelectedIndex == 0) //Incoming
			{
				SetHasBeenRead();
			}
			else
			{
				RaiseDisableHasBeenRead(true);
			}
		}
	}

}
