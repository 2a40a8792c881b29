/*
 * Modal dialog for entering one property condition: a name, an optional operator and a value. The
 * caller sets Property, which becomes the DataContext, along with Editor, Binder and
 * ShowOperatorColumn, then calls Init with the allowed names and their types before ShowDialog. OK
 * validates name, operator and value in that order, through Editor, and closes with a true result
 * only when all checks pass. The button next to the value field uses the selected name's type to
 * offer true/false, enum names or a prompt text.
 */
using System;
using System.Windows;
using System.ComponentModel;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Plugins.Email.Data;
using System.Collections.Generic;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Resources.Plugins.Email;
using System.Windows.Controls;

namespace AutoMate.Plugins.Email.UI.Controls
{
    /// <summary>
    /// Interaction logic for PropertyEditor.xaml
    /// </summary>
    public partial class PropertyEditor : Window
    {
        public PropertyEditor()
        {
            this.InitializeComponent();
            // The operator choices are filled once at construction, independent of the property
            // names passed to Init.
            cmbOperator.ItemsSource = Plugins.Email.Binders.Exchange.Utilities.GetEnumNames();
        }

        public Property Property
        {
            get { return (Property)this.DataContext; }
            set { this.DataContext = value; }
        }

        private SortedDictionary<string, Type> _PropertyNames = new SortedDictionary<string, Type>();
        public void Init(SortedDictionary<string, Type> pNames)
        {
            _PropertyNames = pNames;
            // The names come from the SortedDictionary keys, so they appear sorted. Hidden keeps
            // the operator row's layout space, whereas Collapsed would remove it.
            cmbName.ItemsSource = _PropertyNames.Keys;
            if (ShowOperatorColumn)
                operatorGrid.Visibility = System.Windows.Visibility.Visible;
            else
                operatorGrid.Visibility = System.Windows.Visibility.Hidden;

        }


        private bool _ShowOperatorColumn;
        public bool ShowOperatorColumn
        {
            get { return _ShowOperatorColumn; }
            set { _ShowOperatorColumn = value; }
        }

        private ActivityPropertyPane editor;
        public ActivityPropertyPane Editor
        {
            get { return this.editor; }
            set { editor = value; }
        }

        private ActionPresentation action;
        public ActionPresentation Action
        {
            get { return action; }
            set { action = value; }
        }

        private IMultiObjectBinder binder;
        public IMultiObjectBinder Binder
        {
            get { return binder; }
            set { binder = value; }
        }

		bool Validate(IValidatingControl control, bool validationPassed, string errorMessage)
		{
			// When the check passes, nothing happens. On failure, a control that is not a
			// UserControl just returns false. A UserControl is first scrolled into view and laid
			// out, then FailValidation shows the message.
			if (validationPassed)
				return true;

			var element = control as UserControl;
			if (element == null)
				return false;

			element.BringIntoView();
			element.UpdateLayout();
			control.FailValidation(errorMessage);
			return false;
		}

		public bool Validate()
		{
			// Each check stops at the first failure, so only one error is shown at a time. Editor
			// must be set, or this line throws.
			if (!Editor.Validate(cmbName,
				!string.IsNullOrWhiteSpace(cmbName.Text),
				R.ErrorEmailMissingName))
			{
				return false;
			}
			
			// The operator is only required when its column is shown.
			if (ShowOperatorColumn)
			{
				if (!Editor.Validate(cmbOperator,
												  !string.IsNullOrWhiteSpace(cmbOperator.Text),
												  R.ErrorEmailMissingOperator))
				{
					return false;
				}
			}

			if (!Editor.Validate(txtValue,
											  !string.IsNullOrWhiteSpace(txtValue.Text),
											  R.ErrorEmailMissingValue))
			{
				return false;
			}
			
			return true;
		}

        public void OK_Click(object sender, RoutedEventArgs e)
        {
            if (Validate())
            {
                // Setting DialogResult to true is what lets the caller's ShowDialog return true
                // and accept the edited Property.
                DialogResult = true;
                Close();
            }
        }

        public void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // discards the edit.
            Close();
        }

        private void TextBox_ButtonClick(object sender, RoutedEventArgs e)
        {			
            Editor.LaunchExpressionBuilder(sender);
        }

        private void contextMenu_Click(object sender, RoutedEventArgs e)
        {
            // Copies the clicked menu entry's header into the value box. Choosing "false", for
            // example, sets the value text to "false".
            string text = (e.OriginalSource as System.Windows.Controls.MenuItem).Header.ToString();

            if (!string.IsNullOrWhiteSpace(text))
            {
                txtValue.Text = text;
            }
        }

        private void btnCustom_Clicked(object sender, RoutedEventArgs e)
        {
            if (cmbName.SelectedIndex != -1)
            {
                // The menu is cleared on each click so entries from a previously chosen type don't
                // pile up.
                contextMenu.Items.Clear();

                if (_PropertyNames.ContainsKey(cmbName.Text))
                {
                    Type val = _PropertyNames[cmbName.Text];

                    if (val.Name.Equals("Boolean"))
                    {
                        contextMenu.Items.Add("true");
                        contextMenu.Items.Add("false");

                        contextMenu.PlacementTarget = btnCustom;
                        contextMenu.IsOpen = true;
                    }
                    else if (val.BaseType.Name.Equals("Enum"))
                    {
                        foreach (string menuItemText in Enum.GetNames(val))
                        {
                            contextMenu.Items.Add(menuItemText);
                        }

                        contextMenu.PlacementTarget = btnCustom;
                        contextMenu.IsOpen = true;

                    }
                    else if (val.Name.Equals("DateTime"))
                    {
                        // DateTime and all other non-Boolean, non-enum types get no menu; a prompt
                        // text is written into the value box instead.
                        txtValue.Text = R.EnterDateTime;
                    }
                    else
                    {
                        txtValue.Text = R.EnterString;
                    }
                }
            }
        }
    }
}
