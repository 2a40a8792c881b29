/*
 * Property pane for the delete-objects activity. ActivityChanged stores the binder in DataContext,
 * loads the shared server control and expands both sections. ActivityValidating checks the server
 * control first, then the query when the advanced filter is chosen. ActivityChanging saves the
 * server control before the binder writes the activity parameters. Changing the object type
 * retargets the object editor, may clear the chosen properties and may move the current folder to
 * that type's default.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Utilities.v10;

namespace AutoMate.Plugins.Email.UI.Activities.Exchange
{
    /// <summary>
    /// Interaction logic for DeleteObjectsEditor.xaml
    /// </summary>
    [ActivityPresentation(Presents = typeof(Plugins.Email.Activities.Exchange.DeleteObjectsActivity))]
    public partial class DeleteObjectsEditor : ActivityPropertyPane
    {
        public DeleteObjectsEditor()
        {
            InitializeComponent();

            ActivityChanged += new ActivityChangedEventHandler(DeleteObjectsEditor_ActivityChanged);
            ActivityChanging += new ActivityChangingEventHandler(DeleteObjectsEditor_ActivityChanging);
            ActivityValidating += new ActivityValidateEventHandler(DeleteObjectsEditor_ActivityValidating);

            // The object editor is set to show its operator column and its filter.
            objEditor.ShowOperatorColumn = true;
            objEditor.ShowFilter = true;
        }


        /// <summary>
        /// Activity Binder
        /// </summary>
        public DeleteObjectsBinder Binder
        {
            // The binder lives in DataContext so XAML bindings read and write it; the cast throws
            // for a non-null object of another type.
            get { return (DeleteObjectsBinder)DataContext; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Validates the Activity Settings
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        void DeleteObjectsEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Starts invalid so each early return fails the check; the connection settings are
            // checked before the query.
            args.IsValid = false;

            if (!serverControl.Validate()) return;

            // A query is required only with the advanced filter; other filter types pass without
            // one.
            if (Binder.FilterType == FilterType.Advanced)
            {
                if (!Validate(txtQuery, !string.IsNullOrEmpty(txtQuery.Text), R.ErrorEmailMissingQuery)) return;
            }

            args.IsValid = true;
        }


        /// <summary>
        /// Exchanges the Editor for the Activity Arguments
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        void DeleteObjectsEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            // The server control saves first, so its section is stored before Binder.Save writes
            // args.Parameters.
            serverControl.Save();
            Binder.Save(args.Parameters, this);
        }

        /// <summary>
        /// Exchanges the Activity Arguments for the Editor
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="args">Event Arguments</param>
        private void DeleteObjectsEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {
            Binder = args.Binder as DeleteObjectsBinder;

            serverControl.Load();
            expConnection.IsExpanded = true;
            expObject.IsExpanded = true;
        }

        /// <summary>
        /// Handles Changing The Object Type
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">Event Arguments</param>
        private void cmbExchangeObjectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Properties are cleared only on a real change: RemovedItems is empty on the first
            // selection, and a new value equal to the editor's current type keeps them.
            if (e.RemovedItems.Count > 0 && cmbExchangeObjectType.SelectedValue != null &&
                !cmbExchangeObjectType.SelectedValue.ToString().Equals(objEditor.ExchangeObjectType.ToString(),
                StringComparison.InvariantCultureIgnoreCase))
            {
                Binder.ObjectProperties.Clear();
            }

            // The index cast relies on the combo item order matching ExchangeObjectType; the
            // string round trip falls back to Appointment if the name does not parse.
            ExchangeObjectType newObjectType = (ExchangeObjectType)cmbExchangeObjectType.SelectedIndex;

            ExchangeObjectType exchangeObjectType = StringUtilities.StringToEnum<ExchangeObjectType>(
                newObjectType.ToString(), ExchangeObjectType.Appointment);

            objEditor.ExchangeObjectType = exchangeObjectType;

            // The folder moves with the type only while it is one of the type folders or Inbox.
            if ((cmbExchangeObjectType.SelectedValue != null) && (
                Binder.CurrentFolder.Equals("Calendar", StringComparison.InvariantCultureIgnoreCase) ||
                Binder.CurrentFolder.Equals("Contacts", StringComparison.InvariantCultureIgnoreCase) ||
                Binder.CurrentFolder.Equals("Tasks", StringComparison.InvariantCultureIgnoreCase) ||
                Binder.CurrentFolder.Equals("Inbox", StringComparison.InvariantCultureIgnoreCase)
                ))
            {
                // For example, choosing Contact while the folder is Calendar sets Contacts, and
                // choosing any type other than Appointment, Contact or Task sets Inbox; a custom
                // folder name stays as it is because the check above fails.
                if (exchangeObjectType == ExchangeObjectType.Appointment)
                {
                    Binder.CurrentFolder = "Calendar";
                }
                else if (exchangeObjectType == ExchangeObjectType.Contact)
                {
                    Binder.CurrentFolder = "Contacts";
                }
                else if (exchangeObjectType == ExchangeObjectType.Task)
                {
                    Binder.CurrentFolder = "Tasks";
                }
                else
                {
                    Binder.CurrentFolder = "Inbox";
                }
            }
        }
    }
}
