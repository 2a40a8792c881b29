/*
 * Edits the settings of the modify-object activity in a WPF property pane whose DataContext is a
 * ModifyObjectBinder. ActivityChanged loads the binder and the server control, ActivityValidating
 * requires valid server settings and an object ID, and ActivityChanging saves the server control
 * and then the binder. The object type combo clears the property rows when the type changes and
 * keeps the current folder in line with it.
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
	[ActivityPresentation(Presents = typeof (AutoMate.Plugins.Email.Activities.Exchange.ModifyObjectActivity))]
	public partial class ModifyObjectEditor : ActivityPropertyPane
	{
		public ModifyObjectEditor()
		{
			InitializeComponent();
			ActivityChanged += ModifyObjectEditor_ActivityChanged;
			ActivityChanging += ModifyObjectEditor_ActivityChanging;
			ActivityValidating += ModifyObjectEditor_ActivityValidating;
			// Unlike the get and move panes, the object editor here shows neither the operator
			// column nor the filter.
			objEditor.ShowOperatorColumn = false;
			objEditor.ShowFilter = false;
		}

		public ModifyObjectBinder Binder
		{
			// The binder is kept as the DataContext, so XAML bindings and these handlers share one
			// object.
			get { return (ModifyObjectBinder) DataContext; }
			set { DataContext = value; }
		}

		private void ModifyObjectEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
		{
			// Starting as invalid makes each early return report failure; the server check runs
			// before the object ID check.
			args.IsValid = false;
			if (!serverControl.Validate()) return;
			if (!Validate(txtObjectId, !String.IsNullOrEmpty(txtObjectId.Text), R.ErrorEmailMissingObjectId)) return;
			args.IsValid = true;
		}

		private void ModifyObjectEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
		{
			// The server control is saved before Binder.Save, so its settings are stored first.
			serverControl.Save();
			Binder.Save(args.Parameters, this);
		}

		private void ModifyObjectEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
		{
			Binder = args.Binder as ModifyObjectBinder;
			serverControl.Load();
			expConnection.IsExpanded = true;
			expObject.IsExpanded = true;
		}

		private void cmbExchangeObjectType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// RemovedItems is empty on the first selection made during loading, so saved rows
			// survive; later, rows are cleared only when the new value differs from the object
			// editor's current type.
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
				// Example: choosing Task while the folder is "Inbox" sets "Tasks"; any other
				// folder name is left unchanged.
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
