// Stand-in for the host's plug-in SDK (AutoMate.Plugins.UI.WPF): the WPF base of a property pane.
// The host creates a pane, hands it a binder, asks it to validate and then to save.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using AutoMate.Plugins.UI.WPF.Controls;

namespace AutoMate.Plugins.UI.WPF
{
    /// <summary>Marks a presentation written for WPF.</summary>
    public class WpfUi
    {
    }

    public class ActivityPropertyPane : UserControl
    {
        public event ActivityChangedEventHandler ActivityChanged;
        public event ActivityChangingEventHandler ActivityChanging;
        public event ActivityValidateEventHandler ActivityValidating;

        /// <summary>Shows the pane the activity's binder.</summary>
        public void RaiseActivityChanged(object binder)
        {
            ActivityChanged?.Invoke(this, new ActivityChangedEventArgs { Binder = binder });
        }

        /// <summary>Asks the pane whether its values may be saved; a pane that does not answer is valid.</summary>
        public bool RaiseActivityValidating()
        {
            var args = new ActivityValidateEventArgs { IsValid = true };
            ActivityValidating?.Invoke(this, args);
            return args.IsValid;
        }

        /// <summary>Asks the pane to write its values into the activity's parameters.</summary>
        public void RaiseActivityChanging(IDictionary<string, object> parameters)
        {
            ActivityChanging?.Invoke(this, new ActivityChangingEventArgs { Parameters = parameters });
        }

        /// <summary>Shows the message on the control when the check failed; returns the check.</summary>
        public bool Validate(IValidatingControl control, bool validationPassed, string errorMessage)
        {
            if (!validationPassed) control.FailValidation(errorMessage);
            return validationPassed;
        }

        /// <summary>Does what Validate does for a plain WPF control, through its ToolTip and Style.</summary>
        public bool ValidatePlain(Control control, bool validationPassed, string errorMessage)
        {
            if (!validationPassed) Failure.Show(control, errorMessage);
            return validationPassed;
        }

        /// <summary>
        /// Stand-in for the host's expression builder: a small window that edits the text of the
        /// box that asked and writes it back.
        /// </summary>
        public void LaunchExpressionBuilder(object sender)
        {
            var box = sender as Controls.TextBox;
            if (box == null) return;

            var editor = new System.Windows.Controls.TextBox { Text = box.Text, AcceptsReturn = true, MinHeight = 80 };
            var ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75 };
            var panel = new DockPanel { Margin = new Thickness(10) };
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(editor);
            var window = new Window
            {
                Title = "Expression",
                Width = 400,
                SizeToContent = SizeToContent.Height,
                Owner = Window.GetWindow(this),
                Content = panel
            };
            ok.Click += (s, e) => window.DialogResult = true;
            if (window.ShowDialog() == true) box.Text = editor.Text;
        }
    }
}
