/*
 * Holds the pane values of each Exchange activity, layered as connection, server, then object-list
 * binders, with ActivityBinder's Save and Load moving every public property by name.
 * ExchangeConnectionBinder sets EWS and Https, which differ from the enums' first members an unset
 * property would read as. ObjectProperties is the one value kept outside Get and Set: a fixed
 * collection that Save copies out and Load refills in place.
 */
using System.Collections.ObjectModel;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Data;
using AutoMate.Plugins.Email.Util.Exchange;

namespace AutoMate.Plugins.Email.Binders.Exchange
{
    /// <summary>A binder whose pane edits a list of object properties in an ObjectsEditor.</summary>
    public interface IMultiObjectBinder
    {
        /// <summary>
        /// Implemented here only by the ExchangeObjectsBinder family; binders built directly on
        /// ExchangeServerBinder have no such list.
        /// </summary>
        ObservableCollection<Property> ObjectProperties { get; }
    }

    /// <summary>The connection values of a mailbox on an Exchange server.</summary>
    public abstract class ExchangeConnectionBinder : ConnectionBinder
    {
        /// <summary>
        /// Runs before every derived constructor; Timeout 100 here differs from the mail binders'
        /// 60.
        /// </summary>
        protected ExchangeConnectionBinder()
        {
            ProtocolType = ExchangeProtocol.EWS;
            ExchangeUrlProtocol = HttpProtocol.Https;
            CurrentFolder = "Inbox";
            Timeout = "100";
        }

        public ExchangeProtocol ProtocolType { get => Get<ExchangeProtocol>(); set => Set(value); }
        public string EmailAddress { get => Get<string>(); set => Set(value); }
        public string CurrentFolder { get => Get<string>(); set => Set(value); }
        public string Timeout { get => Get<string>(); set => Set(value); }
    }

    /// <summary>The values of the shared ExchangeServerControl: a connection of its own, or a session.</summary>
    public class ExchangeServerBinder : ExchangeConnectionBinder
    {
        public ConnectionType ConnectionType { get => Get<ConnectionType>(); set => Set(value); }
        public string Session { get => Get<string>(); set => Set(value); }
        public bool IgnoreCertificate { get => Get<bool>(); set => Set(value); }
    }

    public abstract class ExchangeObjectsBinder : ExchangeServerBinder, IMultiObjectBinder
    {
        /// <summary>
        /// Readonly and never passed through Set, so editing its items does not raise the binder's
        /// PropertyChanged. Save writes a List&lt;object&gt; copy; Load, finding no setter, clears
        /// this same instance and adds the saved items, which must be Property objects for the
        /// collection to accept them.
        /// </summary>
        private readonly ObservableCollection<Property> objectProperties = new ObservableCollection<Property>();

        public ObservableCollection<Property> ObjectProperties { get { return objectProperties; } }
    }

    /// <summary>
    /// This ExchangeObjectType is a SlimExchangeObjectType, unset as Calendar; the other binders
    /// use ExchangeObjectType, unset as Appointment.
    /// </summary>
    public class CreateObjectBinder : ExchangeObjectsBinder
    {
        public SlimExchangeObjectType ExchangeObjectType { get => Get<SlimExchangeObjectType>(); set => Set(value); }
        public string ResultVariable { get => Get<string>(); set => Set(value); }
    }

    public class ModifyObjectBinder : ExchangeObjectsBinder
    {
        public ExchangeObjectType ExchangeObjectType { get => Get<ExchangeObjectType>(); set => Set(value); }
        public string ObjectId { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// FilterType starts at Basic, the property filter, until the pane switches it to Advanced and
    /// Query.
    /// </summary>
    public class DeleteObjectsBinder : ExchangeObjectsBinder
    {
        public ExchangeObjectType ExchangeObjectType { get => Get<ExchangeObjectType>(); set => Set(value); }
        public FilterType FilterType { get => Get<FilterType>(); set => Set(value); }
        public string Query { get => Get<string>(); set => Set(value); }
    }

    public class GetObjectsBinder : ExchangeObjectsBinder
    {
        /// <summary>
        /// Runs after ExchangeConnectionBinder's constructor, so it starts with EWS, Https, Inbox
        /// and Timeout 100 besides SaveMode.
        /// </summary>
        public GetObjectsBinder()
        {
            SaveMode = "Overwrite";
        }

        public ExchangeObjectType ExchangeObjectType { get => Get<ExchangeObjectType>(); set => Set(value); }
        public string ResultDataset { get => Get<string>(); set => Set(value); }
        public FilterType FilterType { get => Get<FilterType>(); set => Set(value); }
        public string Query { get => Get<string>(); set => Set(value); }
        /// <summary>Gets each occurrence of a recurring appointment between StartDate and EndDate.</summary>
        public bool Reoccurrences { get => Get<bool>(); set => Set(value); }
        /// <summary>
        /// Kept as text; Load turns a saved non-string value into text with the invariant culture.
        /// </summary>
        public string StartDate { get => Get<string>(); set => Set(value); }
        public string EndDate { get => Get<string>(); set => Set(value); }
        public bool SaveAttachments { get => Get<bool>(); set => Set(value); }
        public string AttachDestination { get => Get<string>(); set => Set(value); }
        /// <summary>Overwrite, Rename or Skip an attachment that is already there.</summary>
        public string SaveMode { get => Get<string>(); set => Set(value); }
    }

    public class MoveObjectsBinder : ExchangeObjectsBinder
    {
        public ExchangeObjectType ExchangeObjectType { get => Get<ExchangeObjectType>(); set => Set(value); }
        public string ResultDataset { get => Get<string>(); set => Set(value); }
        /// <summary>The destination folder.</summary>
        public string Folders { get => Get<string>(); set => Set(value); }
        public FilterType FilterType { get => Get<FilterType>(); set => Set(value); }
        public string Query { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Derives from ExchangeServerBinder, not ExchangeObjectsBinder, so it has no property list;
    /// ObjectId alone picks the object.
    /// </summary>
    public class MoveSingleObjectBinder : ExchangeServerBinder
    {
        public string ObjectId { get => Get<string>(); set => Set(value); }
        /// <summary>The destination folder.</summary>
        public string Folders { get => Get<string>(); set => Set(value); }
    }

    public class DeleteSingleObjectBinder : ExchangeServerBinder
    {
        public string ObjectId { get => Get<string>(); set => Set(value); }
    }

    /// <summary>
    /// Has no ConnectionType or Session, so a session is defined only by its own connection values.
    /// </summary>
    public class CreateSessionBinder : ExchangeConnectionBinder
    {
        public string SessionName { get => Get<string>(); set => Set(value); }
    }

    public class EndSessionBinder : ActivityBinder
    {
        public string Session { get => Get<string>(); set => Set(value); }
    }
}
