/*
 * Property pane that edits an archive-all-messages activity through the host's activity events.
 * ActivityChanged installs the binder as DataContext, loads the server control and expands both
 * sections. ActivityValidating checks the server settings, the result dataset and the destination
 * in that order. ActivityChanging saves the server control, then has the binder write the pane
 * into the activity parameters. A server-control event keeps the filter's has-been-read option in
 * step.
 */
using System.Windows;
using AutoMate.Plugins.Email.Activities.Email;
using AutoMate.Plugins.Email.Binders.Email;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
using R = AutoMate.Resources.Plugins.Email.R;

namespace AutoMate.Plugins.Email.UI.Activities.Email
{
    [ActivityPresentation(Presents = typeof(ArchiveAllMessagesActivity))]
    public partial class ArchiveAllMessagesEditor : ActivityPropertyPane
    {
        public ArchiveAllMessagesEditor()
        {
            InitializeComponent();
            // Handlers are attached in the constructor, so they exist before the host raises any
            // activity event.
            ActivityChanged += ArchiveAllMessagesEditor_ActivityChanged;
            ActivityChanging += ArchiveAllMessagesEditor_ActivityChanging;
            ActivityValidating += ArchiveAllMessagesEditor_ActivityValidating;

            serverControl.DisableHasBeenRead += serverControl_DisableHasBeenRead;
        }

        /// <summary>
        /// The server control's flag is passed unchanged to the filter control.
        /// </summary>
        void serverControl_DisableHasBeenRead(bool isEnabled)
        {
            filterControl.DisableHasBeenRead = isEnabled;
        }

        public ArchiveAllMessagesBinder Binder
        {
            // A DataContext of another type throws InvalidCastException here. A null DataContext
            // comes back as null.
            get { return (ArchiveAllMessagesBinder)DataContext; }
            set { DataContext = value; }
        }

        void ArchiveAllMessagesEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // The pane starts out invalid, so any early return rejects it. The first failing check
            // stops the rest.
            args.IsValid = false;
            if (!serverControl.Validate()) return;
            if (!Validate(txtResultDataset, !string.IsNullOrEmpty(txtResultDataset.Text), R.ErrorEmailMissingDataset)) return;

            if (!Validate(txtDestination, !string.IsNullOrEmpty(txtDestination.Text), R.ErrorEmailMissingDestination)) return;

            args.IsValid = true;
        }

        void ArchiveAllMessagesEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            // Server settings are saved before the binder writes into args.Parameters.
            serverControl.Save();

            Binder.Save(args.Parameters, this);
        }


        void ArchiveAllMessagesEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // If args.Binder is not an ArchiveAllMessagesBinder, the as-cast sets DataContext to
            // null.
            Binder = args.Binder as ArchiveAllMessagesBinder;

            serverControl.Load();

            expConnection.IsExpanded = true;
            emailExpander.IsExpanded = true;
        }
    }

}
