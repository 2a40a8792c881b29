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
            
            ActivityChanged += new ActivityChangedEventHandler(GetAllHeadersEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(GetAllHeadersEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(GetAllHeadersEditor_ActivityValidating);
            serverControl.DisableMessageSeq += serverControl_DisableMessageSeq;
        }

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
            get { return (DeleteSingleMessageBinder)DataContext; }
            set { DataContext = value; }
        }

        private void GetAllHeadersEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            args.IsValid = false;

            if (!serverControl.Validate())
                return;

            if (rdbMessageId.IsChecked.GetValueOrDefault() && false == Validate(txtMessageId, !string.IsNullOrEmpty( txtMessageId.Text), AutoMate.Resources.Plugins.Email.R.ErrorEmailMissingMessageId))
                return;


            if (rdbMessageSeq.IsChecked.GetValueOrDefault() && false == Validate(txtMessageId, !string.IsNullOrEmpty(txtMessageId.Text),
                AutoMate.Resources.Plugins.Email.R.ErrorEmailMissingMessageSeq))
                return;

           
            args.IsValid = true;
        }

        private void GetAllHeadersEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            serverControl.Save();
            Binder.Save(args.Parameters,this);

        }

        private void GetAllHeadersEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            Binder = args.Binder as DeleteSingleMessageBinder;
            serverControl.Load();
            expConnection.IsExpanded = true;
            emailExpander.IsExpanded = true;
        }
    }
}
