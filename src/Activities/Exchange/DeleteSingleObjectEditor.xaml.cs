using System;
using System.Windows;
using System.Windows.Controls;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Plugins.UI.WPF.Controls;

namespace AutoMate.Plugins.Email.UI.Activities.Exchange
{
    /// <summary>
    /// Interaction logic for DeleteSingleObjectEditor.xaml
    /// </summary>
    [ActivityPresentation(Presents = typeof(Plugins.Email.Activities.Exchange.DeleteSingleObjectActivity))]
    public partial class DeleteSingleObjectEditor : ActivityPropertyPane
    {
        public DeleteSingleObjectEditor()
        {
            InitializeComponent();

            ActivityChanged += new ActivityChangedEventHandler(DeleteSingleObjectEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(DeleteSingleObjectEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(DeleteSingleObjectEditor_ActivityValidating);
        }


        /// <summary>
        /// Activity Binder
        /// </summary>
        public DeleteSingleObjectBinder Binder
        {
            get { return (DeleteSingleObjectBinder)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Validates the Activity Settings
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        void DeleteSingleObjectEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            args.IsValid = false;

            if (!serverControl.Validate()) return;

            if (!Validate(txtObjectId, !string.IsNullOrEmpty(txtObjectId.Text), R.ErrorEmailMissingObjectId)) return;

            args.IsValid = true;
        }


        /// <summary>
        /// Exchanges the Editor for the Activity Arguments
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        void DeleteSingleObjectEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            serverControl.Save();
            Binder.Save(args.Parameters, this);
        }

        /// <summary>
        /// Exchanges the Activity Arguments for the Editor
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        private void DeleteSingleObjectEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            Binder = args.Binder as DeleteSingleObjectBinder;

            serverControl.Load();
            expConnection.IsExpanded = true;
            expObject.IsExpanded = true;
        }
    }
}
