/*
 * Provides the WPF property pane for an Exchange create-object activity, with a binder held as its
 * DataContext. When the host changes the activity, the pane reads the new binder and loads the
 * server settings. Before the host accepts it, the pane checks the server settings and then the
 * property list. When it changes, the pane saves the server control first and then the binder into
 * the activity's parameters. A button fills the property list with a fixed set of placeholder
 * entries for the chosen object type. Changing the type in the combo box clears those entries,
 * updates the property editor's type and moves a standard folder to match.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Controls;
using AutoMate.Plugins.Email;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Utilities.v10;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.Email.Util.Exchange;

namespace AutoMate.Plugins.Email.UI.Activities.Exchange
{
    /// <summary>
    /// Interaction logic for CreateObjectEditor.xaml
    /// </summary>
    [ActivityPresentation(Presents = typeof(Plugins.Email.Activities.Exchange.CreateObjectActivity))]
    public partial class CreateObjectEditor : AutoMate.Plugins.UI.WPF.ActivityPropertyPane
    {
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CreateObjectEditor()
        {
            // Creates the named XAML elements, so it must run before objEditor is configured or
            // any handler can run.
            InitializeComponent();

            this.ActivityChanged += new ActivityChangedEventHandler(CreateObjectEditor_ActivityChanged);
            this.ActivityChanging += new ActivityChangingEventHandler(CreateObjectEditor_ActivityChanging);
            this.ActivityValidating += new ActivityValidateEventHandler(CreateObjectEditor_ActivityValidating);

            // Hides the operator column and the filter of the property editor, leaving plain name
            // and value entries.
            objEditor.ShowOperatorColumn = false;
            objEditor.ShowFilter = false;

        }

        /// <summary>
        /// Exchange Create Object Binder
        /// </summary>
        public Binders.Exchange.CreateObjectBinder Binder
        {
            // Storing the binder as DataContext makes it the source for the XAML bindings of the
            // pane.
            set { base.DataContext = value; }

            // The cast throws if DataContext holds an object of another type.
            get { return (Binders.Exchange.CreateObjectBinder)base.DataContext; }
        }

        void CreateObjectEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
        {
            // Starts as invalid so that either early return rejects the activity; the server
            // settings are checked before the property editor.
            args.IsValid = false;

            if (!serverControl.Validate())
                return;

            if (!objEditor.Validate(this))
                return;

            // Reached only when both controls pass validation.
            args.IsValid = true;
        }

        void CreateObjectEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
        {
            // The server control is saved before the binder writes its values into
            // args.Parameters.
            serverControl.Save();

            Binder.Save(args.Parameters, this);
        }

        void CreateObjectEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
        {

            //run all binder dependant code here
            Binder = args.Binder as Binders.Exchange.CreateObjectBinder;
            // Runs only after the new binder is in DataContext, so the server control loads
            // against the current activity.
            serverControl.Load();

            // Both sections are opened again each time an activity is loaded.
            expConnection.IsExpanded = true;
            expObject.IsExpanded = true;

        }

        private void btnLoadRequiredProperties_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first makes the list hold only the placeholder set; any type other than the
            // three below leaves it empty.
            Binder.ObjectProperties.Clear();

            // Calendar gets five entries, Tasks four and Contacts eleven, each named by its
            // property and holding a resource prompt string instead of a real value.
            if (Binder.ExchangeObjectType == SlimExchangeObjectType.Calendar)
            {
                Plugins.Email.Data.Property subj = new Data.Property();
                subj.Name = "Subject";
                subj.Value = R.EnterString;
                Binder.ObjectProperties.Add(subj);

                Plugins.Email.Data.Property startTime = new Data.Property();
                startTime.Name = "StartTime";
                // Date-time properties get the date-time prompt, and all other entries get the
                // string prompt.
                startTime.Value = R.EnterDateTime;
                Binder.ObjectProperties.Add(startTime);

                Plugins.Email.Data.Property endTime = new Data.Property();
                endTime.Name = "EndTime";
                endTime.Value = R.EnterDateTime;
                Binder.ObjectProperties.Add(endTime);

                Plugins.Email.Data.Property body = new Data.Property();
                body.Name = "Body";
                body.Value = R.EnterString;
                Binder.ObjectProperties.Add(body);

                Plugins.Email.Data.Property location = new Data.Property();
                location.Name = "Location";
                location.Value = R.EnterString;
                Binder.ObjectProperties.Add(location);
            }
            else if (Binder.ExchangeObjectType == SlimExchangeObjectType.Tasks)
            {
                Plugins.Email.Data.Property subj = new Data.Property();
                subj.Name = "Subject";
                subj.Value = R.EnterString;
                Binder.ObjectProperties.Add(subj);

                Plugins.Email.Data.Property startDate = new Data.Property();
                startDate.Name = "StartDate";
                startDate.Value = R.EnterDateTime;
                Binder.ObjectProperties.Add(startDate);

                Plugins.Email.Data.Property dueDate = new Data.Property();
                dueDate.Name = "DueDate";
                dueDate.Value = R.EnterDateTime;
                Binder.ObjectProperties.Add(dueDate);

                Plugins.Email.Data.Property body = new Data.Property();
                body.Name = "Body";
                body.Value = R.EnterString;
                Binder.ObjectProperties.Add(body);
                
            }
            else if (Binder.ExchangeObjectType == SlimExchangeObjectType.Contacts)
            {
                // Unlike the other two types, contacts get no Subject or Body entries, only name,
                // work, email, phone and address fields.
                Plugins.Email.Data.Property first = new Data.Property();
                first.Name = "First";
                first.Value = R.EnterString;
                Binder.ObjectProperties.Add(first);

                Plugins.Email.Data.Property last = new Data.Property();
                last.Name = "Last";
                last.Value = R.EnterString;
                Binder.ObjectProperties.Add(last);

                Plugins.Email.Data.Property company = new Data.Property();
                company.Name = "Company";
                company.Value = R.EnterString;
                Binder.ObjectProperties.Add(company);

                Plugins.Email.Data.Property jobTitle = new Data.Property();
                jobTitle.Name = "JobTitle";
                jobTitle.Value = R.EnterString;
                Binder.ObjectProperties.Add(jobTitle);

                Plugins.Email.Data.Property email = new Data.Property();
                email.Name = "Email";
                email.Value = R.EnterString;
                Binder.ObjectProperties.Add(email);

                Plugins.Email.Data.Property businessPhone = new Data.Property();
                businessPhone.Name = "BusinessPhone";
                businessPhone.Value = R.EnterString;
                Binder.ObjectProperties.Add(businessPhone);

                Plugins.Email.Data.Property street = new Data.Property();
                street.Name = "Street";
                street.Value = R.EnterString;
                Binder.ObjectProperties.Add(street);

                Plugins.Email.Data.Property city = new Data.Property();
                city.Name = "City";
                city.Value = R.EnterString;
                Binder.ObjectProperties.Add(city);

                Plugins.Email.Data.Property state = new Data.Property();
                state.Name = "State";
                state.Value = R.EnterString;
                Binder.ObjectProperties.Add(state);

                Plugins.Email.Data.Property zip = new Data.Property();
                zip.Name = "ZIPOrPostalCode";
                zip.Value = R.EnterString;
                Binder.ObjectProperties.Add(zip);

                Plugins.Email.Data.Property country = new Data.Property();
                country.Name = "CountryOrRegion";
                country.Value = R.EnterString;
                Binder.ObjectProperties.Add(country);

            }
        }

        //reset the values when the user changes the type; restoring the saved type on load removes no item
        private void cmbExchangeObjectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            // The list is cleared only when an item was deselected, something is selected, and its
            // text differs, ignoring case, from the editor's current type. For example, with the
            // editor on Contact, picking Task clears the list, while a selection matching Contact
            // keeps it.
            if (e.RemovedItems.Count > 0 && cmbExchangeObjectType.SelectedValue != null &&
                !cmbExchangeObjectType.SelectedValue.ToString().Equals(objEditor.ExchangeObjectType.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                Binder.ObjectProperties.Clear();
            }

            //bind the exchange object type
            ExchangeObjectType newExchObj = (ExchangeObjectType)cmbExchangeObjectType.SelectedIndex;
            // The selected index is cast to the enum and then parsed again from its name, with
            // Appointment as the default, so the combo items must be in the same order as the enum
            // values.
            ExchangeObjectType set = StringUtilities.StringToEnum<ExchangeObjectType>(newExchObj.ToString(), ExchangeObjectType.Appointment);
            // Assigned only after the check above, which compares against the editor's previous
            // type.
            objEditor.ExchangeObjectType = set;

            //then move the folder with the type, only while it is one of the type folders or Inbox
            if (cmbExchangeObjectType.SelectedValue != null && (
                Binder.CurrentFolder.Equals("Calendar", StringComparison.InvariantCultureIgnoreCase) ||
                Binder.CurrentFolder.Equals("Contacts", StringComparison.InvariantCultureIgnoreCase) ||
                Binder.CurrentFolder.Equals("Tasks", StringComparison.InvariantCultureIgnoreCase) ||
                Binder.CurrentFolder.Equals("Inbox", StringComparison.InvariantCultureIgnoreCase)))
            {
                // For example, with CurrentFolder set to "Inbox", choosing Contact moves it to
                // "Contacts". A folder such as "Archive" fails the check above and is left
                // unchanged.
                if (set == ExchangeObjectType.Appointment)
                {
                    Binder.CurrentFolder = "Calendar";
                }
                else if (set == ExchangeObjectType.Contact)
                {
                    Binder.CurrentFolder = "Contacts";
                }
                else if (set == ExchangeObjectType.Task)
                {
                    Binder.CurrentFolder = "Tasks";
                }
                else
                {
                    // Any type other than Appointment, Contact or Task sends the folder back to
                    // Inbox.
                    Binder.CurrentFolder = "Inbox";
                }
            }

        }
        
    }
}
