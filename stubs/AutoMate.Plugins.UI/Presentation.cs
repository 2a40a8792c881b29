// Stand-in for the host's plug-in SDK (AutoMate.Plugins.UI): the registration attributes, the
// presentation base classes and the pane events, with only the members the plug-in calls.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace AutoMate.Plugins.UI
{
    /// <summary>Names the plug-in class an assembly's presentation belongs to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute
    {
        public Type DefinedBy { get; set; }
    }

    /// <summary>Names the user-interface technology a presentation is written for.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginPresentationAttribute : Attribute
    {
        public Type Ui { get; set; }
    }

    /// <summary>Links an action presentation to the action it presents.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionPresentationAttribute : Attribute
    {
        public Type Presents { get; set; }
    }

    /// <summary>Links a property pane to the activity it edits.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityPresentationAttribute : Attribute
    {
        public Type Presents { get; set; }
    }

    /// <summary>Base of a plug-in's presentation registration.</summary>
    public class AmPresentation
    {
    }

    /// <summary>An action's icons in the four sizes the host shows.</summary>
    public abstract class ActionPresentation
    {
        public abstract Icon ActionIcon16 { get; }
        public abstract Icon ActionIcon32 { get; }
        public abstract Icon ActionIcon48 { get; }
        public abstract Icon ActionIcon64 { get; }
    }

    public static class IconHelper
    {
        public static Icon GetSize16(Icon icon) { return new Icon(icon, 16, 16); }
        public static Icon GetSize32(Icon icon) { return new Icon(icon, 32, 32); }
        public static Icon GetSize48(Icon icon) { return new Icon(icon, 48, 48); }
        public static Icon GetSize64(Icon icon) { return new Icon(icon, 64, 64); }
    }

    public delegate void ActivityChangedEventHandler(object sender, ActivityChangedEventArgs args);
    public delegate void ActivityChangingEventHandler(object sender, ActivityChangingEventArgs args);
    public delegate void ActivityValidateEventHandler(object sender, ActivityValidateEventArgs args);

    /// <summary>Hands a pane the binder of the activity it shows.</summary>
    public class ActivityChangedEventArgs : EventArgs
    {
        public object Binder { get; set; }
    }

    /// <summary>Asks a pane to write its values into the activity's parameters.</summary>
    public class ActivityChangingEventArgs : EventArgs
    {
        public IDictionary<string, object> Parameters { get; set; }
    }

    /// <summary>Asks a pane whether its values may be saved.</summary>
    public class ActivityValidateEventArgs : EventArgs
    {
        public bool IsValid { get; set; }
    }
}
