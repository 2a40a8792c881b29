// Stand-in for the host's plug-in SDK (AutoMate.Plugins.UI.WPF.Controls): the input controls the
// panes use, each able to show a validation message.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WpfTextBox = System.Windows.Controls.TextBox;
using WpfPasswordBox = System.Windows.Controls.PasswordBox;

namespace AutoMate.Plugins.UI.WPF.Controls
{
    /// <summary>A control that can show why its value was refused.</summary>
    public interface IValidatingControl
    {
        void FailValidation(string errorMessage);
    }

    /// <summary>Shows a refused value: the message as the control's tool tip, and a red border.</summary>
    internal static class Failure
    {
        internal static void Show(Control control, string errorMessage)
        {
            var style = new Style(control.GetType());
            style.Setters.Add(new Setter(Control.BorderBrushProperty, Brushes.Red));
            style.Setters.Add(new Setter(Control.BorderThicknessProperty, new Thickness(2)));
            control.Style = style;
            control.ToolTip = new ToolTip { Content = errorMessage, IsOpen = true };
            control.BringIntoView();
        }
    }

    /// <summary>A text box with a button that opens the expression builder.</summary>
    public class TextBox : UserControl, IValidatingControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(TextBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly RoutedEvent ButtonClickEvent = EventManager.RegisterRoutedEvent(
            "ButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextBox));

        public TextBox()
        {
            var box = new WpfTextBox();
            box.SetBinding(WpfTextBox.TextProperty, new System.Windows.Data.Binding("Text")
            {
                Source = this,
                Mode = System.Windows.Data.BindingMode.TwoWay,
                UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
            });
            var button = new Button { Content = "...", MinWidth = 24 };
            button.Click += (s, e) => RaiseEvent(new RoutedEventArgs(ButtonClickEvent, this));
            var panel = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            panel.Children.Add(button);
            panel.Children.Add(box);
            Content = panel;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event RoutedEventHandler ButtonClick
        {
            add { AddHandler(ButtonClickEvent, value); }
            remove { RemoveHandler(ButtonClickEvent, value); }
        }

        public void FailValidation(string errorMessage) { Failure.Show(this, errorMessage); }
    }

    /// <summary>An editable combo box: a user may pick an item or type a value.</summary>
    public class ComboBox : System.Windows.Controls.ComboBox, IValidatingControl
    {
        public ComboBox()
        {
            IsEditable = true;
        }

        public void FailValidation(string errorMessage) { Failure.Show(this, errorMessage); }
    }

    /// <summary>A password box; WPF's own is sealed, so this one wraps it.</summary>
    public class PasswordBox : UserControl, IValidatingControl
    {
        private readonly WpfPasswordBox box = new WpfPasswordBox();

        public PasswordBox()
        {
            Content = box;
        }

        public string Password
        {
            get { return box.Password; }
            set { box.Password = value ?? string.Empty; }
        }

        public void FailValidation(string errorMessage) { Failure.Show(this, errorMessage); }
    }

    /// <summary>A date and time given as an expression the host evaluates when the activity runs.</summary>
    public class ExpressionDateTime : UserControl
    {
        private readonly WpfTextBox box = new WpfTextBox();

        public ExpressionDateTime()
        {
            Content = box;
        }

        public string Expression
        {
            get { return box.Text; }
            set { box.Text = value ?? string.Empty; }
        }

        public void Reset()
        {
            box.Text = string.Empty;
        }
    }
}
