using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using AutoMate.Plugins.Email.Actions;

namespace AutoMate.Plugins.Email.Binders
{
    /// <summary>
    /// An activity's values as its pane shows them. Save writes every public property into the
    /// activity's parameters by name; Load reads them back, so a saved activity reopens as it was.
    /// </summary>
    public abstract class ActivityBinder : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            return values.TryGetValue(name, out value) ? (T)value : default(T);
        }

        protected void Set<T>(T value, [CallerMemberName] string name = null)
        {
            if (Equals(Get<T>(name), value)) return;
            values[name] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private IEnumerable<PropertyInfo> Properties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0);
        }

        /// <summary>Writes every property into the parameters; a list is written as a copy of its items.</summary>
        public void Save(IDictionary<string, object> parameters, object sender)
        {
            foreach (PropertyInfo property in Properties())
            {
                object value = property.GetValue(this, null);
                parameters[property.Name] = value is IList ? ((IList)value).Cast<object>().ToList() : value;
            }
        }

        /// <summary>Reads back the properties that the parameters name; text is converted to the property's type.</summary>
        public void Load(IDictionary<string, object> parameters)
        {
            foreach (PropertyInfo property in Properties())
            {
                object value;
                if (!parameters.TryGetValue(property.Name, out value)) continue;

                if (property.CanWrite)
                {
                    property.SetValue(this, Convert(value, property.PropertyType), null);
                }
                else if (property.GetValue(this, null) is IList list && value is IEnumerable items)
                {
                    list.Clear();
                    foreach (object item in items) list.Add(item);
                }
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.Parse(type, value.ToString(), true);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The connection values every Exchange and e-mail server pane shares.</summary>
    public abstract class ConnectionBinder : ActivityBinder
    {
        /// <summary>The one password of the chosen protocol; the panes copy it from their password boxes.</summary>
        public string Password { get => Get<string>(); set => Set(value); }
        public string WebDavServer { get => Get<string>(); set => Set(value); }
        public WebDavAuthentication WebDavAuthentication { get => Get<WebDavAuthentication>(); set => Set(value); }
        public string WebDavDomainName { get => Get<string>(); set => Set(value); }
        public string WebDavUsername { get => Get<string>(); set => Set(value); }
        public string ExchangeUsername { get => Get<string>(); set => Set(value); }
        public string ExchangeDomainName { get => Get<string>(); set => Set(value); }
        public HttpProtocol ExchangeUrlProtocol { get => Get<HttpProtocol>(); set => Set(value); }
        public string ExchangeServer { get => Get<string>(); set => Set(value); }
        /// <summary>Signs in to EWS with the current user's credentials.</summary>
        public bool EWSUseDefault { get => Get<bool>(); set => Set(value); }
        /// <summary>Finds the EWS URL from the e-mail address when the activity runs.</summary>
        public bool AutoDiscover { get => Get<bool>(); set => Set(value); }
        public bool Impersonate { get => Get<bool>(); set => Set(value); }
        public ProxyType ProxyType { get => Get<ProxyType>(); set => Set(value); }
        public string ProxyServer { get => Get<string>(); set => Set(value); }
        public string ProxyPort { get => Get<string>(); set => Set(value); }
        public string ProxyUsername { get => Get<string>(); set => Set(value); }
        public string ProxyPassword { get => Get<string>(); set => Set(value); }
    }

    /// <summary>The connection values of a mail server reached over SMTP, POP3 or IMAP.</summary>
    public abstract class MailConnectionBinder : ConnectionBinder
    {
        protected MailConnectionBinder()
        {
            Security = "None";
            AuthTypes = "Auto";
        }

        public string Server { get => Get<string>(); set => Set(value); }
        public string Port { get => Get<string>(); set => Set(value); }
        /// <summary>None, TLS or SSL.</summary>
        public string Security { get => Get<string>(); set => Set(value); }
        /// <summary>The authentication chosen from the protocol's list in Utilities.</summary>
        public string AuthTypes { get => Get<string>(); set => Set(value); }
        public string Username { get => Get<string>(); set => Set(value); }
        public string Certificate { get => Get<string>(); set => Set(value); }
        public string Passphrase { get => Get<string>(); set => Set(value); }
    }
}
