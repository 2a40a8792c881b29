/*
 * Backs the property pane for the get-single-message activity, where a message is picked either by
 * ID or by sequence number through two radio buttons. Loading installs the binder as DataContext,
 * loads the server control and opens two expanders. Saving runs the server control's Save before
 * the binder's. Validation requires the server control, the result dataset, the message field for
 * whichever mode is checked and, when SaveAttachments is on, the attachment folder. The server
 * control's DisableMessageSeq event can force ID mode and lock the sequence option.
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
    /// Interaction logic for GetSingleMessageEditor.xaml
    /// </summary>
    [ActivityPresentationAttribute(Presents = typeof(GetSingleMessageActivity))]
    public partial class GetSingleMessageEditor : ActivityPropertyPane
    {
        public GetSingleMessageEditor()
        {
            InitializeComponent();
            ActivityChanged += new ActivityChangedEventHandler(GetSingleMessageEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(GetSingleMessageEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(GetSingleMessageEditor_ActivityValidating);
            serverControl.DisableMessageSeq += new Controls.EmailServerControl.DisableMessageSeqEventHandler(serverControl_DisableMessageSeq);
        }

        //Easier ways to do this, but in case we change this control, this make sure its at least consistent
        void serverControl_DisableMessageSeq(bool isEnabled)
        {
            // When disabled, the selection moves off sequence so a disabled option is never left
            // checked: false leaves sequence unchecked, ID checked and sequence disabled.
            if (! isEnabled)
            {
                rdbMessageSeq.IsChecked = false;
                rdbMessageId.IsChecked = true;
            }
            // With true, only the enabled state changes and the current selection is kept.
            rdbMessageSeq.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Strongly typed property for the binder
        /// </summary>
        public GetSingleMessageBinder Binder
        {
            get { return (GetSingleMessageBinder)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Handles validation of the activity properties.
        /// </summary>
        void GetSingleMessageEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Defaults to invalid so any early return rejects the settings.
            args.IsValid = false;

            if (!serverControl.Validate())
                return;

            if (!Validate(txtResultDataset, !string.IsNullOrEmpty(txtResultDataset.Text), R.ErrorEmailMissingDataset))
                return;

            // IsChecked is bool?, so comparing to true treats null as unchecked.
            if (rdbMessageId.IsChecked == true)
            {
                if (!Validate(txtMessageId, !string.IsNullOrEmpty(txtMessageId.Text), R.ErrorEmailMissingMessageId))
                    return;
            }

            if (rdbMessageSeq.IsChecked == true)
            {
                // Sequence mode reads the same txtMessageId box; only the error message differs.
                if (!Validate(txtMessageId, !string.IsNullOrEmpty(txtMessageId.Text), R.ErrorEmailMissingMessageSeq))
                    return;
            }


            // Checked last; an empty destination passes when SaveAttachments is false.
            if (Binder.SaveAttachments)
            {
                if (!Validate(txtAttachDestination, !string.IsNullOrEmpty(txtAttachDestination.Text), R.ErrorEmailMissingAttachmentFolder))
                    return;
            }

            args.IsValid = true;
        }

        /// <summary>
        /// Handles processing when configuration changes are to be saved to the binder.
        /// </summary>
        void GetSingleMessageEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            serverControl.Save();
            Binder.Save(args.Parameters, this);
        }

        /// <summary>
        /// Handles processing to load the configuration control
        /// </summary>
        void GetSingleMessageEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            Binder = args.Binder as GetSingleMessageBinder;
            serverControl.Load();
            expConnection.IsExpanded = true;
            emailExpander.IsExpanded = true;
        }
    }
}
