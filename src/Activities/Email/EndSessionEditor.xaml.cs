/*
 * Property pane for the end-session activity. The host hands it a binder through ActivityChanged,
 * and that binder becomes the DataContext the XAML binds to. ActivityValidating requires a session
 * name in the combo box, and ActivityChanging writes the values back through the binder.
 */
using AutoMate.Plugins.Email.Activities.Email;
using AutoMate.Plugins.Email.Binders.Email;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using System.Windows;
using AutoMate.Resources.Plugins.Email;
using System.Windows.Controls;
using AutoMate.Plugins.UI.WPF.Controls;

namespace AutoMate.Plugins.Email.UI.Activities.Email
{
    [ActivityPresentationAttribute(Presents = typeof(EndSessionActivity))]
    public partial class EndSessionEditor : ActivityPropertyPane
    {
        public EndSessionEditor()
        {
            InitializeComponent();
            ActivityChanged += new ActivityChangedEventHandler(EndSessionEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(EndSessionEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(EndSessionEditor_ActivityValidating);
        }

        /// <summary>
        /// Strongly typed property for the binder
        /// </summary>
        public EndSessionBinder Binder
        {
            // The cast throws if the DataContext holds some other non-null object.
            get { return (EndSessionBinder)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Handles validation of the activity properties.
        /// </summary>
        void EndSessionEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Starting at false means an early return leaves the pane invalid; only passing the
            // check reaches true.
            args.IsValid = false;

            // When the session text is empty, Validate shows the message on cmbSession and returns
            // false.
            if (!Validate(cmbSession, !string.IsNullOrEmpty(cmbSession.Text), R.ErrorExchangeMissingSession))
                return;

            args.IsValid = true;
        }

        /// <summary>
        /// Handles processing when configuration changes are to be saved to the binder.
        /// </summary>
        void EndSessionEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            // This relies on ActivityChanged having set Binder first. The pane passes itself along
            // with the parameters.
            Binder.Save(args.Parameters, this);
        }

        /// <summary>
        /// Handles processing to load the configuration control
        /// </summary>
        void EndSessionEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // The as cast turns a binder of another type into null instead of throwing.
            Binder = args.Binder as EndSessionBinder;
            // The server section is expanded each time an activity is loaded.
            expServer.IsExpanded = true;
        }
    }
}
