/*
 * Edits an end-session activity in a WPF property pane. Loading an activity makes its binder the
 * DataContext, applying changes has the binder save the pane's values into the parameters, and
 * validation requires a session name.
 */
using AutoMate.Plugins.Email.Activities.Exchange;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Resources.Plugins.Email;

namespace AutoMate.Plugins.Email.UI.Activities.Exchange
{
    [ActivityPresentation(Presents = typeof(EndSessionActivity))]
    public partial class EndSessionEditor : ActivityPropertyPane
    {
        public EndSessionEditor()
        {
            InitializeComponent();

            ActivityChanged += EndSessionEditor_ActivityChanged;
            ActivityChanging += EndSessionEditor_ActivityChanging;
            ActivityValidating += EndSessionEditor_ActivityValidating;
        }

        public EndSessionBinder Binder
        {
            // A direct cast, so a DataContext of another type throws, while a null DataContext
            // gives null.
            get { return (EndSessionBinder)DataContext; }
            set { DataContext = value; }
        }

        private void EndSessionEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Starts invalid so the early return on a failed session check leaves the activity
            // invalid.
            args.IsValid = false;
            if (!Validate(cmbSession, !string.IsNullOrEmpty(cmbSession.Text), R.ErrorExchangeMissingSession)) return;
            args.IsValid = true;
        }

        private void EndSessionEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            Binder.Save(args.Parameters, this);
        }

        private void EndSessionEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // The as-cast sets DataContext to null when args.Binder is not an EndSessionBinder.
            Binder = args.Binder as EndSessionBinder;
            expServer.IsExpanded = true;
        }
    }
}
