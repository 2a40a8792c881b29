/*
 * Backs the property pane for the get-all-messages activity. Loading sets the binder as
 * DataContext, loads the server control and opens two expanders. Saving runs the server control's
 * Save before the binder's. Validation checks, in order, the server control, the result dataset
 * name and, only when the binder's SaveAttachments is true, the attachment destination, stopping
 * at the first failure. The server control's DisableHasBeenRead event is forwarded to the filter
 * control.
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
    /// <summary>
    /// Interaction logic for GetAllMessagesEditor.xaml
    /// </summary>
    [ActivityPresentationAttribute(Presents = typeof(GetAllMessagesActivity))]
    public partial class GetAllMessagesEditor : ActivityPropertyPane
    {
        public GetAllMessagesEditor()
        {
            InitializeComponent();
            ActivityChanged += new ActivityChangedEventHandler(GetAllMessagesEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(GetAllMessagesEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(GetAllMessagesEditor_ActivityValidating);
            serverControl.DisableHasBeenRead += new Controls.EmailServerControl.DisableHasBeenReadEventHandler(serverControl_DisableHasBeenRead);
        }

        void serverControl_DisableHasBeenRead(bool isEnabled)
        {
            // Forwards the flag as is.
            filterControl.DisableHasBeenRead = isEnabled;
        }

        /// <summary>
        /// Strongly typed property for the binder
        /// </summary>
        public GetAllMessagesBinder Binder
        {
            get { return (GetAllMessagesBinder)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Handles validation of the activity properties.
        /// </summary>
        void GetAllMessagesEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Stays false unless every check below passes.
            args.IsValid = false;

            if (!serverControl.Validate())
                return;

            if (!Validate(txtResultDataset, !string.IsNullOrEmpty(txtResultDataset.Text), R.ErrorEmailMissingDataset))
                return;


            // Reads the binder rather than a control, so Binder must already be set by the changed
            // handler; when SaveAttachments is false, an empty destination is accepted.
            if (Binder.SaveAttachments)
            {
                // Example: with SaveAttachments true and txtAttachDestination empty, validation
                // fails with R.ErrorEmailMissingAttachmentFolder.
                if (!Validate(txtAttachDestination, !string.IsNullOrEmpty(txtAttachDestination.Text), R.ErrorEmailMissingAttachmentFolder))
                    return;
            }

            args.IsValid = true;
        }

        /// <summary>
        /// Handles processing when configuration changes are to be saved to the binder.
        /// </summary>
        void GetAllMessagesEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            serverControl.Save();
            Binder.Save(args.Parameters, this);
        }

        /// <summary>
        /// Handles processing to load the configuration control
        /// </summary>
        void GetAllMessagesEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // Assigned before serverControl.Load runs; `as` yields null for any other binder type.
            Binder = args.Binder as GetAllMessagesBinder;
            serverControl.Load();
            expConnection.IsExpanded = true;
            emailExpander.IsExpanded = true;
        }
    }
}
