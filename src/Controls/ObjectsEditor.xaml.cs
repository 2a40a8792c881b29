/*
 * Lists the property conditions held by an IMultiObjectBinder taken from DataContext, and lets the
 * user add, edit and delete them through a PropertyEditor dialog. ExchangeObjectType and
 * ShowFilter decide which property-name dictionary the dialog offers. ShowOperatorColumn switches
 * the list between two views and is copied into each dialog. Edits work on a copy, and the
 * binder's ObjectProperties collection changes only when the dialog returns true. Validate reports
 * an error through the enclosing ActivityPropertyPane when no properties exist. The error styling
 * is cleared again when the list loses focus.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AutoMate.Plugins.UI.WPF;
using AutoMate.Plugins.Email.Actions;
using AutoMate.Plugins.Email.Binders.Exchange;
using AutoMate.Plugins.UI.WPF.Controls;
using AutoMate.Plugins.Email.Data;
using System.Collections.Generic;
using AutoMate.Resources.Plugins.Email;

namespace AutoMate.Plugins.Email.UI.Controls
{
    /// <summary>
    /// Interaction logic for ObjectsEditor.xaml
    /// </summary>
    public partial class ObjectsEditor : UserControl
    {
        public ObjectsEditor()
        {
            this.InitializeComponent();
        }
        
        private bool _ShowOperatorColumn = true;
        public bool ShowOperatorColumn
        {
            get
            {
                return _ShowOperatorColumn;
            }
            set
            {
                // Selects the list view from XAML resources: "defaultView" when the operator
                // column is shown, "secondView" when it is not.
                _ShowOperatorColumn = value;
                if (_ShowOperatorColumn)
                    lstObjects.View = this.FindResource("defaultView") as ViewBase;
                else
                    lstObjects.View = this.FindResource("secondView") as ViewBase;
            }
        }

        private bool _ShowFilter = false;
        public bool ShowFilter
        {
            get
            {
                return _ShowFilter;
            }
            set
            {
                _ShowFilter = value;
            }
        }

       

        private ExchangeObjectType _ExchangeObjectType = ExchangeObjectType.Appointment;
        public ExchangeObjectType ExchangeObjectType
        {
            get
            {
                return _ExchangeObjectType;
            }
            set
            {
                _ExchangeObjectType = value;
            }
        }

        /// <summary>
        /// Undoes the error display left on a control by failed validation. It hides and closes any
        /// ToolTip, then drops the control's Style.
        /// </summary>
        public void ClearPlainValidation(Control control)
        {
            ToolTip tooltip = (ToolTip)control.ToolTip;

            if (tooltip != null)
            {
                tooltip.Visibility = Visibility.Hidden;
                tooltip.IsOpen = false;
            }

            control.Style = null;
        }

        public bool Validate(ActivityPropertyPane parent)
        {
            // Passes the condition "at least one property" and the missing-property message to the
            // parent pane. The method returns false when the binder has no properties.
            if (!parent.ValidatePlain(lstObjects,
                                              Binder.ObjectProperties.Count > 0,
                                              R.ErrorEmailMissingProperty))
            {
                return false;
            }

            return true;
        }

        public IMultiObjectBinder Binder
        {
            // The binder is whatever object is set as DataContext. If DataContext holds another
            // type, this cast throws; if DataContext is null, the property returns null.
            get { return (IMultiObjectBinder)this.DataContext; }
        }

        ActivityPropertyPane Editor
        {
            get
            {
                // Walks up the logical tree from the direct parent until it reaches an
                // ActivityPropertyPane, and returns null if the root is reached first.
                DependencyObject element = this.Parent;
                while (element != null && !(element is ActivityPropertyPane))
                    element = LogicalTreeHelper.GetParent(element);

                return element as ActivityPropertyPane;
            }
        }

        private void EditItem(Property objectProperty)
        {
            if (objectProperty != null)
            {
                // The dialog edits a fresh copy of Name, Operator and Value, so cancelling leaves
                // the listed property unchanged.
                Property select = new Property();
                select.Name = objectProperty.Name;
                select.Operator = objectProperty.Operator;
                select.Value = objectProperty.Value;
                
                var editor = new PropertyEditor
                {
                    Owner = Window.GetWindow(this),
                    Editor = Editor,
                    Binder = this.Binder,
                    ShowOperatorColumn = this.ShowOperatorColumn,
                    Property = select
                };

                // ShowOperatorColumn is assigned in the initializer above before Init runs, which
                // is required because Init reads it.
                editor.Init(GetPropertyNames());
                if (editor.ShowDialog() == true && editor.Property != null)
                {
                    // The edited property replaces the original at the selected position, so list
                    // order is kept. For example, editing the third item removes index 2 and
                    // inserts the result at index 2.
                    Int32 index = lstObjects.SelectedIndex;
                    Binder.ObjectProperties.RemoveAt(index);
                    Binder.ObjectProperties.Insert(index, editor.Property);
                }
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var editor = new PropertyEditor
            {
                Owner = Window.GetWindow(this),
                Editor = Editor,
                Binder = Binder,
                ShowOperatorColumn = this.ShowOperatorColumn,
                Property = new Property()
            };

            editor.Init(GetPropertyNames());

            if (editor.ShowDialog() == true && editor.Property != null)
                Binder.ObjectProperties.Add(editor.Property);
        }

        public SortedDictionary<string, Type> GetPropertyNames()
        {
            // Each known object type maps to its own name dictionary, and ShowFilter is passed
            // through. Any other value falls back to the appointment names, as Appointment does.
            if (ExchangeObjectType == ExchangeObjectType.Appointment)
            {
                return Plugins.Email.Binders.Exchange.Utilities.GetAppointmentNames(ShowFilter);
            }

            if (ExchangeObjectType == ExchangeObjectType.Contact)
            {
                return Plugins.Email.Binders.Exchange.Utilities.GetContactNames(ShowFilter);
            }

            if (ExchangeObjectType == ExchangeObjectType.Task)
            {
                return Plugins.Email.Binders.Exchange.Utilities.GetTaskNames(ShowFilter);
            }

           if (ExchangeObjectType == ExchangeObjectType.Email)
            {
                return Plugins.Email.Binders.Exchange.Utilities.GetEmailNames(ShowFilter);
            }

            return Plugins.Email.Binders.Exchange.Utilities.GetAppointmentNames(ShowFilter);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            EditItem(lstObjects.SelectedItem as Property);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedItem();
        }

        private void DeleteSelectedItem()
        {
            Property objectProperty = lstObjects.SelectedItem as Property;
            if (objectProperty != null)
            {
                // The index is saved before removal so the item that moves into that slot becomes
                // selected. Deleting item 1 of 4, for instance, selects the former item 2, now at
                // index 1.
                int index = lstObjects.SelectedIndex;

                Binder.ObjectProperties.Remove(objectProperty);
                if (lstObjects.Items.Count >= index)
                    lstObjects.SelectedIndex = index;
            }
        }

        protected void ListView_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditItem(lstObjects.SelectedItem as Property);
        }

        private void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSelectedItem();
        }

        private void ListView_LostFocus(object sender, RoutedEventArgs e)
        {
            // Clears any error styling from Validate once the user leaves the list.
            ClearPlainValidation(lstObjects);
        }
    }

}
