/*
 * Backs the property pane for the delete-all-messages activity by wiring three base-class events
 * to local handlers. ActivityChanged installs the incoming binder as DataContext, loads the server
 * control and opens both expanders. ActivityValidating accepts the settings only when the server
 * control validates. ActivityChanging saves the server control and then has the binder write
 * args.Parameters. The server control's DisableHasBeenRead event is relayed to the filter control,
 * so the two controls stay in step without referencing each other.
 */
using AutoMate.Plugins.Email.Activities.Email;
using AutoMate.Plugins.Email.Binders.Email;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using System.Windows;
using AutoMate.Resources.Plugins.Email;

namespace AutoMate.Plugins.Email.UI.Activities.Email
{
    /// <summary>
    /// Interaction logic for DeleteAllMessagesEditor.xaml
    /// </summary>
    [ActivityPresentationAttribute(Presents = typeof(DeleteAllMessagesActivity))]
    public partial class DeleteAllMessagesEditor : ActivityPropertyPane
    {
        public DeleteAllMessagesEditor()
        {
            InitializeComponent();
            ActivityChanged += new ActivityChangedEventHandler(DeleteAllMessagesEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(DeleteAllMessagesEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(DeleteAllMessagesEditor_ActivityValidating);
            serverControl.DisableHasBeenRead += new Controls.EmailServerControl.DisableHasBeenReadEventHandler(serverControl_DisableHasBeenRead);

        }

        /// <summary>
        /// Passes the flag through unchanged to the filter control's DisableHasBeenRead property.
        /// </summary>
        void serverControl_DisableHasBeenRead(bool isEnabled)
        {
            filterControl.DisableHasBeenRead = isEnabled;
        }

        /// <summary>
        /// Strongly typed property for the binder
        /// </summary>
        public DeleteAllMessagesBinder Binder
        {
            // A direct cast: a null DataContext gives null, and a DataContext of another type
            // throws InvalidCastException.
            get { return (DeleteAllMessagesBinder)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Handles validation of the activity properties.
        /// </summary>
        void DeleteAllMessagesEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Starts invalid so that the early return below leaves the activity rejected.
            args.IsValid = false;

            if (!serverControl.Validate())
                return;

            args.IsValid = true;
        }

        /// <summary>
        /// Handles processing when configuration changes are to be saved to the binder.
        /// </summary>
        void DeleteAllMessagesEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            serverControl.Save();
            Binder.Save(args.Parameters, this);
        }

        /// <summary>
        /// Handles processing to load the configuration control
        /// </summary>
        void DeleteAllMessagesEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // `as` gives null for a binder of another type, and Binder.Save in the changing
            // handler depends on this being set.
            Binder = args.Binder as DeleteAllMessagesBinder;
            serverControl.Load();
            expConnection.IsExpanded = true;
            filterExpander.IsExpanded = true;
        }
    }
}
