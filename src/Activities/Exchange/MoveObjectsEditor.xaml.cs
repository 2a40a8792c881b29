/*
 * Edits the settings of the move-objects activity in a WPF property pane whose DataContext is a
 * MoveObjectsBinder. ActivityChanged loads the binder and the server control, ActivityValidating
 * checks the server settings, result dataset, destination folder and, for the Advanced filter, the
 * query, and ActivityChanging saves the server control and then the binder. The Load button fills
 * the destination folder list from the server on request. The object type combo clears the
 * property rows when the type changes and keeps the current folder in line with it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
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
	[ActivityPresentation(Presents = typeof (AutoMate.Plugins.Email.Activities.Exchange.MoveObjectsActivity))]
	public partial class MoveObjectsEditor : ActivityPropertyPane
	{
		/// <summary>
		/// Bound once as the folder combo's ItemsSource, so refilling this collection updates the
		/// list without rebinding.
		/// </summary>
		public ObservableCollection<string> FolderCollection = new ObservableCollection<string>();

		public MoveObjectsEditor()
		{
			InitializeComponent();
			cmbFolders.ItemsSource = FolderCollection;
			ActivityChanged += MoveObjectsEditor_ActivityChanged;
			ActivityChanging += MoveObjectsEditor_ActivityChanging;
			ActivityValidating += MoveObjectsEditor_ActivityValidating;
			objEditor.ShowOperatorColumn = true;
			objEditor.ShowFilter = true;
		}

		public MoveObjectsBinder Binder
		{
			get { return (MoveObjectsBinder) DataContext; }
			set { DataContext = value; }
		}

		private void MoveObjectsEditor_ActivityValidating(object sender, ActivityValidateEventArgs args)
		{
			// Starting as invalid makes each early return report failure; the checks stop at the
			// first empty required field.
			args.IsValid = false;
			if (!serverControl.Validate()) return;
			if (!Validate(txtResultDataset, !String.IsNullOrEmpty(txtResultDataset.Text), R.ErrorEmailMissingDataset)) return;
			// The destination check reads the combo's text, not its selected item.
			if (!Validate(cmbFolders, !String.IsNullOrEmpty(cmbFolders.Text), R.ErrorEmailMissingDestinationFolder)) return;
			if (Binder.FilterType == FilterType.Advanced)
			{
				if (!Validate(txtQuery, !String.IsNullOrEmpty(txtQuery.Text), R.ErrorEmailMissingQuery)) return;
			}
			args.IsValid = true;
		}

		private void MoveObjectsEditor_ActivityChanging(object sender, ActivityChangingEventArgs args)
		{
			serverControl.Save();
			Binder.Save(args.Parameters, this);
		}

		private void MoveObjectsEditor_ActivityChanged(object sender, ActivityChangedEventArgs args)
		{
			Binder = args.Binder as MoveObjectsBinder;
			serverControl.Load();
			expConnection.IsExpanded = true;
			expObject.IsExpanded = true;
		}

		private void btnLoad_Click(object sender, RoutedEventArgs e)
		{
			// Clearing first replaces the list instead of adding duplicates when Load is clicked
			// again.
			FolderCollection.Clear();
			foreach (var folder in serverControl.GetExchangeFolders())
			{
				FolderCollection.Add(folder);
			}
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
				// Example: choosing Appointment while the folder is "Tasks" sets "Calendar"; a
				// folder named "Archive" is left unchanged.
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
