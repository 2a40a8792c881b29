/*
 * A WPF property pane for the send-message activity that moves settings between a
 * SendMessageBinder and the on-screen controls. When an activity is loaded, its stored values fill
 * the controls, and before saving, password boxes, attachment rows and header rows are written
 * back into the binder. Validation checks only the fields that the chosen connection type,
 * protocol, proxy choice and body-file option require. Attachments are stored as one
 * semicolon-joined string, and headers as alternating name and value parts with inner semicolons
 * escaped. Loading splits those strings again. A discover button runs Exchange autodiscovery from
 * the From address and fills in the server field.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using AutoMate.Plugins;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Utilities.v10;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Activities.Email;
using AutoMate.Plugins.Email.Binders.Email;
using AutoMate.Plugins.Email.Constructs;
using AutoMate.Plugins.Email.Data;
using AutoMate.Plugins.Email.Exchange;
using AutoMate.Resources.Plugins.Email;

namespace AutoMate.Plugins.Email.UI.Activities.Email
{
    /// <summary>
    /// Interaction logic for SendMessageEditor.xaml
    /// </summary>
    [ActivityPresentation(Presents = typeof(SendMessageActivity))]
    public partial class SendMessageEditor : ActivityPropertyPane
    {
        public SendMessageEditor()
        {
            InitializeComponent();

            // The validating and changing handlers read Binder, which only ActivityChanged
            // assigns, so they depend on an activity having been loaded first.
            ActivityChanged += SendMessageEditor_ActivityChanged;
            ActivityChanging += SendMessageEditor_ActivityChanging;
            ActivityValidating += SendMessageEditor_ActivityValidating;

            cmbAuthTypes.ItemsSource = Plugins.Email.Binders.Email.Utilities.GetSmtpAuthentication();
            // The first authentication type returned is preselected, so the combo never starts
            // empty.
            cmbAuthTypes.SelectedIndex = 0;

            // Both grids get a reference back to this pane.
            attachmentGrid.ParentPropertyPane = this;
            headersDataGrid.ParentPropertyPane = this;
        }

        public SendMessageBinder Binder
        {
            get
            {
                // A DataContext of any other type makes this cast throw InvalidCastException, and
                // a null DataContext gives a null Binder.
                return (SendMessageBinder)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        private void SendMessageEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {            
            // The result starts as invalid, and each Validate call that returns false ends the
            // method at once. Only a run that passes every applicable check reaches the final
            // assignment to true, so at most one failing field is reported per attempt.
            args.IsValid = false;

            // An Exchange connection only needs a session, and an Edit connection branches on
            // protocol. Any other connection type goes straight to the proxy and address checks.
            if (Binder.ConnectionType == ConnectionType.Exchange)
            {
                if (!Validate(cmbSession, !string.IsNullOrEmpty(cmbSession.Text), R.ErrorExchangeMissingSession)) return;
            }
            else if (Binder.ConnectionType == ConnectionType.Edit)
            {
                if (Binder.ProtocolType == SendEmailProtocol.SMTP)
                {
                    if (!Validate(txtServer, !string.IsNullOrEmpty(txtServer.Text), R.ErrorEmailMissingServer)) return;
                    if (!Validate(txtPort, !string.IsNullOrEmpty(txtPort.Text), R.ErrorEmailMissingPort)) return;

                    if (Binder.SmtpUseAuth)
                    {
                        if (!Validate(txtUsername, !string.IsNullOrEmpty(txtUsername.Text), R.ErrorEmailMissingUsername)) return;
                        if (!Validate(txtPassword, !string.IsNullOrEmpty(txtPassword.Password), R.ErrorEmailMissingPassword)) return;
                    }
                }
                else if (Binder.ProtocolType == SendEmailProtocol.WebDav)
                {
                    if (!Validate(txtWebDavServer, !string.IsNullOrEmpty(txtWebDavServer.Text), R.ErrorEmailMissingServer)) return;

                    // WebDav credentials are required only when authentication is on and the
                    // authentication type is not Default.
                    if (Binder.WebDavUseAuth && Binder.WebDavAuthentication != WebDavAuthentication.Default)
                    {
                        if (!Validate(txtWebDavDomainName, !string.IsNullOrEmpty(txtWebDavDomainName.Text), R.ErrorEmailMissingDomainName)) return;
                        if (!Validate(txtWebDavUsername, !string.IsNullOrEmpty(txtWebDavUsername.Text), R.ErrorEmailMissingUsername)) return;
                        if (!Validate(txtWebDavPassword, !string.IsNullOrEmpty(txtWebDavPassword.Password), R.ErrorEmailMissingPassword)) return;
                    }
                }
                else
                {
                    // The remaining protocol uses the Exchange fields. Credentials are needed
                    // unless EWSUseDefault is set, and the server is needed unless AutoDiscover is
                    // set.
                    if (!Binder.EWSUseDefault)
                    {
                        if (!Validate(txtExchangeUsername, !string.IsNullOrEmpty(txtExchangeUsername.Text), R.ErrorEmailMissingUsername)) return;
                        if (!Validate(txtExchangePassword, !string.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) return;
                    }

                    if (!Binder.AutoDiscover)
                    {
                        if (!Validate(txtExchangeServer, !string.IsNullOrEmpty(txtExchangeServer.Text), R.ErrorEmailMissingServer)) return;
                    }
                }
            }

            // Only proxy selections at index 2 or above require a proxy server and port.
            if (cmbProxyType.SelectedIndex >= 2)
            {
                if (!Validate(txtProxyServer, !string.IsNullOrEmpty(txtProxyServer.Text), R.ErrorEmailMissingProxyServer)) return;
                if (!Validate(txtProxyPort, !string.IsNullOrEmpty(txtProxyPort.Text), R.ErrorEmailMissingProxyPort)) return;
            }

            // From and To are checked for every connection type.
            if (!Validate(txtFrom, !string.IsNullOrEmpty(txtFrom.Text), R.ErrorEmailMissingFrom)) return;
            if (!Validate(txtTo, !string.IsNullOrEmpty(txtTo.Text), R.ErrorEmailMissingTo)) return;

            if (Binder.UseBodyFile)
            {
                if (!Validate(txtBodyFile, !string.IsNullOrEmpty(txtBodyFile.Text), R.ErrorEmailMissingBodyFile)) return;
            }

            args.IsValid = true;
        }

        private void SendMessageEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            // Binder keeps a single Password, so it is taken from whichever password box belongs
            // to the current protocol. The other two boxes are discarded, and the passphrase is
            // saved only for SMTP.
            if (Binder.ProtocolType == SendEmailProtocol.SMTP)
            {
                Binder.Password = txtPassword.Password;
                Binder.Passphrase = txtPassphrase.Password;
            }
            else if (Binder.ProtocolType == SendEmailProtocol.WebDav)
                Binder.Password = txtWebDavPassword.Password;
            else Binder.Password = txtExchangePassword.Password;

            Binder.ProxyPassword = txtProxyPassword.Password;

            // Clearing both strings first means that emptied grids also clear previously saved
            // values.
            Binder.Attach = string.Empty;
            Binder.CustomHeaders = string.Empty;

            if (attachmentGrid.AttachmentsCollection.Count > 0)
            {
                List<string> attachNames = new List<string>();

                foreach (AttachFile attachment in attachmentGrid.AttachmentsCollection)
                {
                    // Rows with a blank name are dropped, so the names "a.txt", "" and "b.txt"
                    // become "a.txt;b.txt".
                    if (!string.IsNullOrWhiteSpace(attachment.Name))
                        attachNames.Add(attachment.Name);
                }

                Binder.Attach = string.Join(";", attachNames.ToArray());
            }

            if (headersDataGrid.NameValueList.Count > 0)
            {
                List<string> headers = new List<string>();

                foreach (NameValueData nameValue in headersDataGrid.NameValueList)
                {
                    // Semicolons inside a name or value are escaped as "\;", and a null value
                    // becomes empty. A header named "X;A" with value "v" becomes "X\;A;v", so the
                    // joined string alternates name, value, name, value.
                    if (!string.IsNullOrWhiteSpace(nameValue.Name))
                        headers.Add(string.Format("{0};{1}", nameValue.Name.Replace(";", @"\;"), (nameValue.Value ?? string.Empty).Replace(";", @"\;")));
                }

                Binder.CustomHeaders = string.Join(";", headers.ToArray());
            }

            // Save receives the activity's parameters only after every binder field above has been
            // updated.
            Binder.Save(args.Parameters, this);
        }

        private void SendMessageEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // If args.Binder is not a SendMessageBinder, Binder becomes null and the next line
            // throws NullReferenceException.
            Binder = args.Binder as SendMessageBinder;

            // The one stored password fills all three protocol boxes, which mirrors how
            // ActivityChanging saves it.
            txtPassword.Password = Binder.Password;
            txtWebDavPassword.Password = Binder.Password;
            txtExchangePassword.Password = Binder.Password;
            txtPassphrase.Password = Binder.Passphrase;
            txtProxyPassword.Password = Binder.ProxyPassword;

            // Each grid is reset only when its stored string is non-blank, so a blank value leaves
            // any existing rows in place.
            if (!string.IsNullOrWhiteSpace(Binder.Attach))
            {
                attachmentGrid.Reset();
                string[] attachments = Binder.Attach.Split(new char[] { ';' });

                foreach (string attachment in attachments)
                {
                    AttachFile attachmentFile = new AttachFile()
                    {
                        Name = attachment
                    };
                    attachmentGrid.AttachmentsCollection.Add(attachmentFile);
                }
            }

            if (!string.IsNullOrWhiteSpace(Binder.CustomHeaders))
            {
                headersDataGrid.Reset();

                // The split happens only at semicolons not preceded by a backslash. For example,
                // "X\;A;v;Y;w" gives "X\;A", "v", "Y" and "w", and unescaping those parts yields
                // two pairs.
                string[] headers = Regex.Split(Binder.CustomHeaders, @"(?<!\\);");

                for (int i = 0; i < headers.Length; i++)
                {
                    NameValueData nameValue = new NameValueData();
                    nameValue.Name = headers[i].Replace(@"\;", ";");
                    // The index moves forward to take the value. A trailing name with no value
                    // keeps a null Value, and the loop's own increment then ends the loop.
                    i++;
                    if (i != headers.Length) nameValue.Value = headers[i].Replace(@"\;", ";");

                    headersDataGrid.NameValueList.Add(nameValue);
                }
            }

            expConnection.IsExpanded = true;
            serverExpander.IsExpanded = true;
            emailExpander.IsExpanded = true;
        }

        private void btnDiscover_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The email section is expanded so that the From field checked next is visible.
            if (!emailExpander.IsExpanded) 
            {
                emailExpander.IsExpanded = true;
            }

            if (!Validate(txtFrom, !string.IsNullOrEmpty(txtFrom.Text), R.ErrorEmailMissingFrom)) return;

            if (!Binder.EWSUseDefault)
            {
                if (!Validate(txtExchangeUsername, !string.IsNullOrEmpty(txtExchangeUsername.Text), R.ErrorEmailMissingUsername)) return;
                if (!Validate(txtExchangePassword, !string.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) return;
            }
            
            try
            {
                // The wait cursor is cleared in the finally block, which also runs on the early
                // return and on exceptions.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                ExchangeServerConstruct serverConstruct = new ExchangeServerConstruct();
                serverConstruct.EmailAddress = txtFrom.Text;
                serverConstruct.UseAutoDiscovery = true;
                serverConstruct.AllowRedirection = true;
                serverConstruct.IgnoreServerCertificate = false;

                if (Binder.Impersonate) serverConstruct.Impersonate = true;

                // Default authentication sends no credentials. Standard authentication sends the
                // username, password and an unvalidated domain name.
                if (Binder.EWSUseDefault) serverConstruct.AuthenticationType = WebDavAuthentication.Default.ToString();
                else
                {
                    serverConstruct.AuthenticationType = WebDavAuthentication.Standard.ToString();
                    serverConstruct.UserName = txtExchangeUsername.Text;
                    serverConstruct.Password = txtExchangePassword.Password;
                    serverConstruct.DomainName = txtExchangeDomainName.Text;
                }

                ProxyConstruct proxyConstruct = new ProxyConstruct();
                // Discovery always uses the system proxy and ignores the proxy settings in this
                // pane.
                proxyConstruct.Type = ProxyType.System;
                serverConstruct.Proxy = proxyConstruct;

                using (var workingTask = Task.Factory.StartNew(() => { Discover.AutoDiscoverEWSUrl(serverConstruct); }))
                {
                    // Blocking on the task keeps the UI thread waiting until discovery finishes.
                    // GetResult rethrows the task's own exception, not an AggregateException, and
                    // the catch below shows its message.
                    workingTask.GetAwaiter().GetResult();
                }

                // Discovery reports its result by setting ExternalEWSUrl on the same construct
                // object.
                if (!string.IsNullOrWhiteSpace(serverConstruct.ExternalEWSUrl))
                {
                    EWSUrlConstruct ewsUrlConstruct = BuildEWSUrlConstruct(serverConstruct.ExternalEWSUrl);
                    // The protocol value is used as the combo index directly, so the combo's items
                    // must follow the enum's order.
                    cmbExchangeUrlProtocol.SelectedIndex = (int)ewsUrlConstruct.Protocol;
                    txtExchangeServer.Text = ewsUrlConstruct.Server;
                }
                else
                {
                    // Passing false forces the autodiscovery-failed error onto the server field.
                    if (!Validate(txtExchangeServer, false, R.ErrorAutoDiscoveryFailed1)) return;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Builds an EWS url construct from an externalEWSURL
        /// </summary>
        /// <param name="externalEWSUrl">The string representing an externalEWSURL</param>
        /// <returns>An EWSUrlConstruct holding the protocol, server and last part of the url</returns>
        private static EWSUrlConstruct BuildEWSUrlConstruct(string externalEWSUrl)
        {
            // need to split out the EWS server address from the form: "protocol://Server/EWS/Exchange.asmx"
            var EWSUrlConstruct = new EWSUrlConstruct();
            if (!string.IsNullOrWhiteSpace(externalEWSUrl))
            {
                var serverParts = externalEWSUrl.Split(new char[] { ':', '/' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (serverParts.Length == 4)
                {
                    // HttpProtocol.Http is passed to StringToEnum as the fallback value.
                    EWSUrlConstruct.Protocol = AutoMate.Utilities.v10.StringUtilities.StringToEnum(serverParts[0], HttpProtocol.Http);
                    EWSUrlConstruct.Server = serverParts[1];
                    // EmailAddress receives the fourth part, which is "Exchange.asmx" in the
                    // example above.
                    EWSUrlConstruct.EmailAddress = serverParts[3];
                }                
            }
            // For blank or unmatched input the construct comes back unfilled, and the caller still
            // applies its protocol and server to the controls.
            return EWSUrlConstruct;
        }
    }
}
