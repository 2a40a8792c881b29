// Stand-in for the desktop automation host: it does the host's part for the plug-in's panes and no
// more. It lists the activities that have a pane, opens the chosen one with its binder, raises the
// pane's events, and keeps the saved parameters so that reopening an activity rebuilds its binder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using AutoMate.Plugins.Email.Binders;
using AutoMate.Plugins.Email.UI;
using AutoMate.Plugins.UI;
using AutoMate.Plugins.UI.WPF;

namespace Host
{
    public class HostWindow : Window
    {
        private readonly Dictionary<Type, IDictionary<string, object>> saved = new Dictionary<Type, IDictionary<string, object>>();
        private readonly ContentControl paneHost = new ContentControl();
        private readonly TextBox parameters = new TextBox { IsReadOnly = true, Height = 160, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        private ActivityPropertyPane pane;
        private Type activity;

        [STAThread]
        public static void Main()
        {
            new Application().Run(new HostWindow());
        }

        public HostWindow()
        {
            Title = "Plug-in host (stand-in)";
            Width = 900;
            Height = 700;

            Assembly plugin = typeof(EmailPluginPresentation).Assembly;
            Type[] types = plugin.GetTypes();

            var icons = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (Type type in types.Where(t => t.GetCustomAttribute<ActionPresentationAttribute>() != null))
            {
                var action = (ActionPresentation)Activator.CreateInstance(type);
                var image = Imaging.CreateBitmapSourceFromHIcon(action.ActionIcon32.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                icons.Children.Add(new Image { Source = image, Width = 32, Height = 32, Margin = new Thickness(4), ToolTip = type.GetCustomAttribute<ActionPresentationAttribute>().Presents.Name });
            }

            var activities = new ListBox { Width = 260, DisplayMemberPath = "Key" };
            activities.ItemsSource = types
                .Select(t => new { Pane = t, Attribute = t.GetCustomAttribute<ActivityPresentationAttribute>() })
                .Where(p => p.Attribute != null)
                .Select(p => new KeyValuePair<string, Type[]>(p.Attribute.Presents.FullName.Replace("AutoMate.Plugins.Email.Activities.", ""), new[] { p.Attribute.Presents, p.Pane }))
                .OrderBy(p => p.Key)
                .ToList();
            activities.SelectionChanged += (s, e) => Open(((KeyValuePair<string, Type[]>)activities.SelectedItem).Value);

            var ok = new Button { Content = "OK", MinWidth = 75, Margin = new Thickness(4) };
            ok.Click += (s, e) => Save();

            var right = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            DockPanel.SetDock(parameters, Dock.Bottom);
            right.Children.Add(ok);
            right.Children.Add(parameters);
            right.Children.Add(new ScrollViewer { Content = paneHost });

            var layout = new DockPanel();
            DockPanel.SetDock(icons, Dock.Top);
            DockPanel.SetDock(activities, Dock.Left);
            layout.Children.Add(icons);
            layout.Children.Add(activities);
            layout.Children.Add(right);
            Content = layout;
        }

        /// <summary>Creates the activity's pane and binder (Binders.*.XBinder for Activities.*.XActivity).</summary>
        private void Open(Type[] activityAndPane)
        {
            activity = activityAndPane[0];
            string binderName = activity.FullName.Replace(".Activities.", ".Binders.");
            binderName = binderName.Substring(0, binderName.Length - "Activity".Length) + "Binder";
            var binder = (ActivityBinder)Activator.CreateInstance(activity.Assembly.GetType(binderName, true));

            IDictionary<string, object> values;
            if (saved.TryGetValue(activity, out values)) binder.Load(values);

            pane = (ActivityPropertyPane)Activator.CreateInstance(activityAndPane[1]);
            paneHost.Content = pane;
            pane.RaiseActivityChanged(binder);
            Show(values);
        }

        private void Save()
        {
            if (pane == null || !pane.RaiseActivityValidating()) return;
            var values = new Dictionary<string, object>();
            pane.RaiseActivityChanging(values);
            saved[activity] = values;
            Show(values);
        }

        private void Show(IDictionary<string, object> values)
        {
            parameters.Text = values == null ? "" : string.Join(Environment.NewLine, values.Select(v => v.Key + " = " + v.Value));
        }
    }
}
