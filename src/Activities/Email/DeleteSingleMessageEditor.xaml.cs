/*
 * Edits a delete-single-message activity through a binder held as the pane's data context. On
 * ActivityChanged it takes the new binder, loads the server control and expands both sections. On
 * ActivityChanging it saves the server control, then the binder. Validation reports failure unless
 * the server control and the message field both pass.
 */
using AutoMate.Plugins.Email.Binders.Email;
using AutoMate.Plugins.Email.Activities.Email;
using AutoMate.Plugins.UI;
using System.Windows;

using AutoMate.Plugins.Email.UI.Controls;
using AutoMate.Plugins.UI.WPF.Controls;


namespace AutoMate.Plugins.Email.UI.Activities.Email
{
    [ActivityPresentationAttribute(Presents = typeof(DeleteSingleMessageActivity))]
    public partial class DeleteSingleMessageEditor : AutoMate.Plugins.UI.WPF.ActivityPropertyPane
    {
        public DeleteSingleMessageEditor()
        {
            InitializeComponent();
            
            ActivityChanged += new ActivityChangedEventHandler(DeleteSingleMessageEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(DeleteSingleMessageEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(DeleteSingleMessageEditor_ActivityValidating);
            serverControl.DisableMessageSeq += serverControl_DisableMessageSeq;
        }

        /// <summary>
        /// A false value forces the selection to message ID before disabling the sequence option,
        /// so a disabled option is never left checked; true only re-enables it.
        /// </summary>
        private void serverControl_DisableMessageSeq(bool isEnabled)
        {
            if (!isEnabled)
            {
                rdbMessageSeq.IsChecked = false;
                rdbMessageId.IsChecked = true;
            }
            rdbMessageSeq.IsEnabled = isEnabled;
        }

        public DeleteSingleMessageBinder Binder
        {
            // The hard cast throws if DataContext holds another type; null passes through.
            get { return (DeleteSingleMessageBinder)DataContext; }
            set { DataContext = value; }
        }

        private void DeleteSingleMessageEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Starting invalid makes every early return below report failure.
            args.IsValid = false;

            if (!serverControl.Validate())
                return;

            if (rdbMessageId.IsChecked.GetValueOrDefault() && false == Validate(txtMessageId, !string.IsNullOrEmpty( txtMessageId.Text), AutoMate.Resources.Plugins.Email.R.ErrorEmailMissingMessageId))
                return;


            // Both the ID and sequence cases check the same text box; only the error message
            // differs.
            if (rdbMessageSeq.IsChecked.GetValueOrDefault() && false == Validate(txtMessageId, !string.IsNullOrEmpty(txtMessageId.Text),
                AutoMate.Resources.Plugins.Email.R.ErrorEmailMissingMessageSeq))
                return;

           
            args.IsValid = true;
        }

        private void DeleteSingleMessageEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            serverControl.Save();
            // The binder writes into args.Parameters and receives this pane.
            Binder.Save(args.Parameters,this);

        }

        private void DeleteSingleMessageEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            // The as cast leaves Binder null when the host supplies a different binder type.
            Binder = args.Binder as DeleteSingleMessageBinder;
            serverControl.Load();
            expConnection.IsExpanded = true;
            emailExpander.IsExpanded = true;
        }
    }
}
