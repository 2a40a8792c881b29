/*
 * Edits the settings of the get-objects activity in a WPF property pane whose DataContext is a
 * GetObjectsBinder. The host raises ActivityChanged to load a binder into the pane,
 * ActivityValidating to check required fields, and ActivityChanging to write the pane back through
 * Binder.Save. Start and end date expressions are copied between the binder and their boxes by
 * hand, and only for recurring appointments. Changing the object type clears the property rows and
 * can switch the current folder to match.
 */
using System;
using System.Windows.Controls;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.Email.UI.Controls;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Resources.Plugins.Email;
using AutoMate.Utilities.v10;

namespace AutoMate.Plugins.Email.UI.Activities.Exchange
{
	[ActivityPresentation(Presents = typeof (AutoMate.Plugins.Email.Activities.Exchange.GetObjectsActivity))]
	public partial class GetObjectsEditor : ActivityPropertyPane
	{
		public GetObjectsEditor()
		{
			InitializeComponent();
			ActivityChanged += GetObjectsEditor_ActivityChanged;
			ActivityChanging += GetObjectsEditor_ActivityChanging;
			ActivityValidating += GetObjectsEditor_ActivityValidating;
			objEditor.ShowOperatorColumn = true;
			objEditor.ShowFilter = true;
		}

		public GetObjectsBinder Binder
		{
			// The binder is kept as the DataContext, so XAML bindings and these handlers share one
			// object.
			get { return (GetObjectsBinder) DataContext; }
			set { DataContext = value; }
		}

		private void GetObjectsEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
		{
			// Starting as invalid makes each early return report failure; the checks run in order
			// and stop at the first empty required field.
			args.IsValid = false;
			if (!serverControl.Validate()) return;
			if (!Validate(txtResultDataset, !String.IsNullOrEmpty(txtResultDataset.Text), R.ErrorEmailMissingDataset)) return;
			// The attachment folder is required only when attachments are saved, and the query
			// only when the filter is Advanced.
			if (Binder.SaveAttachments)
			{
				if (!Validate(txtAttachDestination, !String.IsNullOrEmpty(txtAttachDestination.Text), R.ErrorEmailMissingAttachmentFolder)) return;
			}
			if (Binder.FilterType == FilterType.Advanced)
			{
				if (!Validate(txtQuery, !String.IsNullOrEmpty(txtQuery.Text), R.ErrorEmailMissingQuery)) return;
			}
			args.IsValid = true;
		}

		private void GetObjectsEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
		{
			serverControl.Save();
			if (Binder.ExchangeObjectType == ExchangeObjectType.Appointment)
			{
				if (Binder.Reoccurrences)
				{
					// The dates are copied before Binder.Save so that the saved parameters include
					// them; for other object types or non-recurring appointments the binder keeps
					// the dates it already holds.
					Binder.StartDate = txtStartDate.Expression;
					Binder.EndDate = txtEndDate.Expression;
				}
			}
			Binder.Save(args.Parameters, this);
		}

		private void GetObjectsEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
		{
			Binder = args.Binder as GetObjectsBinder;
			serverControl.Load();
			// The date boxes are cleared first so that a previous activity's expressions do not
			// remain when the new one is not a recurring appointment.
			txtStartDate.Reset();
			txtEndDate.Reset();
			if (Binder.ExchangeObjectType == ExchangeObjectType.Appointment)
			{
				if (Binder.Reoccurrences)
				{
					txtStartDate.Expression = Binder.StartDate;
					txtEndDate.Expression = Binder.EndDate;
				}
			}
			expConnection.IsExpanded = true;
			expObject.IsExpanded = true;
		}

		private void cmbExchangeObjectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// RemovedItems is empty on the first selection made during loading, so saved rows
			// survive; later, rows are cleared only when the new value differs from the type the
			// object editor still holds.
			if (e.RemovedItems.Count > 0 && cmbExchangeObjectType.SelectedValue != null && !cmbExchangeObjectType.SelectedValue.ToString().Equals(objEditor.ExchangeObjectType.ToString(), StringComparison.InvariantCultureIgnoreCase))
			{
				Binder.ObjectProperties.Clear();
			}
			// The cast depends on the combo's items following the declaration order of
			// ExchangeObjectType.
			var tmp = (ExchangeObjectType)cmbExchangeObjectType.SelectedIndex;
			var type = StringUtilities.StringToEnum(tmp.ToString(), ExchangeObjectType.Appointment);
			objEditor.ExchangeObjectType = type;
			// The folder moves with the type only while it is one of the type folders or Inbox.
			if (cmbExchangeObjectType.SelectedValue != null && (
				Binder.CurrentFolder.Equals("Calendar", StringComparison.InvariantCultureIgnoreCase) || Binder.CurrentFolder.Equals("Contacts", StringComparison.InvariantCultureIgnoreCase) ||
				Binder.CurrentFolder.Equals("Tasks", StringComparison.InvariantCultureIgnoreCase) || Binder.CurrentFolder.Equals("Inbox", StringComparison.InvariantCultureIgnoreCase)))
			{
				// Example: switching from Appointment to Contact with the folder "calendar" sets
				// "Contacts", while a folder named "Projects" is left unchanged.
				if (type == ExchangeObjectType.Appointment)
				{
					Binder.CurrentFolder = "Calendar";
				}
				else if (type == ExchangeObjectType.Contact)
				{
					Binder.CurrentFolder = "Contacts";
				}
				else if (type == ExchangeObjectType.Task)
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
